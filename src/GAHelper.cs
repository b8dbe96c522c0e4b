/*
 * Static wrappers around a GoogleAnalyticsV4 component. Awake keeps the object across scene loads
 * and stores the component in a static field. Every logging method checks that field for null, so
 * calls made before Awake are silently dropped. Screen views carry a running count of stage
 * changes.
 */
using System;
using UnityEngine;

public class GAHelper : MonoBehaviour
{
    public enum GAEventCategory
    {
        None,
        Connect,
        InGame,
        Tutorial,
        Quest,
        Character,
        Treasure,
        Shop,
        Friend,
        Portal,
    }


    static GoogleAnalyticsV4 ga = null;

    /// <summary>
    /// Shared by all calls and incremented before each screen log, so the first stage change sends
    /// 1, the second sends 2.
    /// </summary>
    private static int _changedCount = 0;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        ga = GetComponent<GoogleAnalyticsV4>();
        ga.bundleVersion = GameDefine.Version;
    }

    public static void GABusinessEvent(string transID, string productID, string currency, float amount)
    {
        if (ga != null)
        {
            // The affiliation is fixed as "Google" with zero tax and shipping, followed by one
            // item line at quantity 1 under category "CashShop".
            ga.LogTransaction(transID, "Google", amount, 0, 0);
            ga.LogItem(transID, productID, productID, "CashShop", amount, 1);
        }
    }

    public static void GASetUserID(string userId)
    {
        if (ga != null)
        {
            // The id becomes the ServerType text, an underscore, then the given id.
            string realUserId = RennoTro.MonoSingleton<PlayerData>.instance.ServerType.ToString() + "_" + userId.ToString();
            ga.SetUserIDOverride(realUserId);
        }

    }

    public static void GADesignEvent(string action, long value = 0)
    {
        GADesignEvent(action, string.Empty, value);
    }

    public static void GADesignEvent(string action, string label, long value)
    {
        if (ga != null)
        {
            ga.LogEvent("Design", action, label, value);
        }
    }

    public static void GALogEvent(GAEventCategory eventCategory, string action, string label, long value)
    {
        if (ga != null)
        {
            ga.LogEvent(eventCategory.ToString(), action, label, value);
        }
    }

    public static void StageIsChanged(string name)
    {
        ++_changedCount;

        // Only the in-game stage gets the episode suffix, e.g. episode 3 gives "StageInGame_3".
        if (name == "StageInGame")
        {
            name = name + "_" + RennoTro.MonoSingleton<PlayerData>.instance.CurEpisodeID;
        }

        GAScreen(name, _changedCount);
    }

    public static void GAScreen(string name, int value = 0)
    {
        if (ga != null)
        {
            ga.LogScreen(new AppViewHitBuilder().SetScreenName(name)
                .SetCustomMetric(value, "value"));
        }
    }
}
