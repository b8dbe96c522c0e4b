// Stands in for Google Analytics for Unity (GoogleAnalyticsV4, AppViewHitBuilder): plain stand-in that prints each
// hit to standard output and sends nothing.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public string bundleVersion;
    string userId;

    public void SetUserIDOverride(string id)
    {
        userId = id;
        Hit("user id " + id);
    }

    public void LogScreen(AppViewHitBuilder builder)
    {
        Hit("screen " + builder.screenName + builder.metrics);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Hit("event " + eventCategory + "/" + eventAction + "/" + eventLabel + " = " + value);
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping)
    {
        Hit("transaction " + transID + " " + affiliation + " revenue " + revenue + " tax " + tax + " shipping " + shipping);
    }

    public void LogItem(string transID, string name, string sku, string category, double price, long quantity)
    {
        Hit("item " + transID + " " + name + " " + sku + " " + category + " " + price + " x" + quantity);
    }

    /// <summary>
    /// Only writes to the Unity log in this stub; the real plugin sends each hit to Google
    /// Analytics.
    /// </summary>
    void Hit(string text)
    {
        Debug.Log("GoogleAnalytics (not sent): " + text + " [version " + bundleVersion + ", user " + userId + "]");
    }
}

public class AppViewHitBuilder
{
    internal string screenName;
    internal string metrics = string.Empty;

    public AppViewHitBuilder SetScreenName(string name)
    {
        screenName = name;
        return this;
    }

    public AppViewHitBuilder SetCustomMetric(int metricIndex, string metricValue)
    {
        metrics += " metric" + metricIndex + "=" + metricValue;
        return this;
    }
}
