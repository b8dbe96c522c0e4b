/*
 * Shows the startup logo sequence and then moves to the StageBI stage. init registers the stage as
 * a listener, sets the first logo slot to zero for non-Kakao builds, arms the timer and starts the
 * on-device native checks. loop then advances a timer each frame, switching from the tangent logo
 * to the CN logo and finally to StageBI. The native checks can open a one-button popup whose
 * confirmation quits the application.
 */
using System;
using RennoTro;
using UnityEngine;
using UnityEngine.UI;
public class StageCI : Stage, IListener
{
    /// <summary>
    /// Gates the final stage change; init sets it true before the timer starts.
    /// </summary>
    private bool isFinishConnectInit;
    private bool isStart;
    private float elapseTime;
    /// <summary>
    /// Logo slot lengths in seconds; the first slot is the one that is zero for non-Kakao builds.
    /// </summary>
    private float timeOfLogo1 = 1.0f;
    private float timeOfLogo2 = 1.0f;
    private float timeOfLogo3 = 1.0f;
    public GameObject sp_obj_tangent_logo { get; set; }
    public GameObject sp_obj_CN_logo { get; set; }
    public GameObject m_reporter;

    public override void init()
    {
        isFinishConnectInit = true;
        MonoSingleton<ListenerManager>.instance.AddListener(this);
        if (GameDefine.BuildType != GameDefine.eBuildType.Korea_Kakao)
            timeOfLogo1 = 0f;
        isStart = true;
        CheckAndroidHacking();
    }

    public override void OnStageActivated()
    {
    }

    public override void loop()
    {
        base.loop();
        if (isStart == false)
        {
            return;
        }
        // Runs on the first timed frame only, while elapseTime is still zero.
        if (elapseTime == 0)
        {
            if (GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
                PlayKakaoSplash();
            sp_obj_tangent_logo.SetActive(true);
        }
        elapseTime += Time.smoothDeltaTime;
        // The later threshold is tested first, and the activeSelf checks make each switch fire
        // once, because each switch hides the logo it tests.
        if (elapseTime > timeOfLogo1 + timeOfLogo2 + timeOfLogo3 && sp_obj_CN_logo.activeSelf && isFinishConnectInit == true)
        {
            sp_obj_CN_logo.SetActive(false);
            if (UTIL.IsEditor() == true)
                MonoSingleton<StageMgr>.instance.SetCurStage("StageBI");
            else
                MonoSingleton<StageMgr>.instance.SetCurStage("StageBI");
        }
        else if (elapseTime > timeOfLogo1 + timeOfLogo2 && sp_obj_tangent_logo.activeSelf)
        {
            sp_obj_tangent_logo.SetActive(false);
            sp_obj_CN_logo.SetActive(true);
        }
    }

    protected override void setVariable()
    {
        m_reporter = GameObject.Find("Reporter");
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
    }

    /// <summary>
    /// Reports every event as handled without acting on it.
    /// </summary>
    bool IListener.HandleEvent(string eventName, object data)
    {
        return true;
    }

    /// <summary>
    /// Android Cheat 검사
    /// </summary>
    void CheckAndroidHacking()
    {
        // Skipped in the editor; the debugger check runs only after the cheat-app check passes,
        // and either failure quits once its popup is confirmed.
        if (!UTIL.IsEditor())
        {
            NativeHelperContainer.otherNativeHelper.EnsureNoCheatApp((bool noCheatApp, string packageName) =>
            {
                if (!noCheatApp)
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", packageName + " " + GameDefine.PopupTextWhenFoundCheatApp), (obj) =>
                    {
                        Application.Quit();
                        
                    });
                }
                else
                {
                    NativeHelperContainer.otherNativeHelper.EnsureAppIsNotDebuggerConnected((bool isNotDebuggerConnected) => 
                    {
                        if (!isNotDebuggerConnected)
                        {
                            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", GameDefine.PopupTextWhenAppIsDebuggerConnected), (obj) =>
                            {
                                Application.Quit();
                            });
                        }
                    });
                }
            });
        }
    }

    void PlayKakaoSplash()
    {
        // Plays the splash as a full-screen movie that any input cancels.
        Handheld.PlayFullScreenMovie("KakaogameSplash.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);
    }

    void test()
    {
        MonoSingleton<ListenerManager>.instance.SendDirectEvent("test", "test1");
    }
}
