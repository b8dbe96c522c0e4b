// Stands in for the UniWebView asset: plain stand-in with no browser. Load logs the URL and finishes as a page that
// did not load; Show/Hide and the tool bar only hold their state and call back at once.
using System;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
    None
}

public struct UniWebViewEdgeInsets
{
    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
    }
}

public static class UniWebViewHelper
{
    public static float screenHeight
    {
        get { return Screen.height; }
    }
}

public class UniWebView : MonoBehaviour
{
    public event Action<UniWebView, bool, string> OnLoadComplete;
    public event Func<UniWebView, bool> OnWebViewShouldClose;

    public UniWebViewEdgeInsets insets;

    public void Load(string aUrl)
    {
        Debug.Log("UniWebView: load " + aUrl);
        if (OnLoadComplete != null)
            OnLoadComplete(this, false, "No web view on this platform");
    }

    public void Show(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        if (finishAction != null)
            finishAction();
    }

    public void Hide(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        if (finishAction != null)
            finishAction();
    }

    public void ShowToolBar(bool animate)
    {
    }

    public void HideToolBar(bool animate)
    {
    }
}
