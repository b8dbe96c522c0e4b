/*
 * Creates one GameObject per native helper, attaches the matching component, and exposes each one
 * through a static field. Init must run before those fields are used. The CultureLand and Facebook
 * helpers are created only when their build conditions hold, so those two fields can stay null. It
 * also lazily caches the current Unity Android activity.
 */
using UnityEngine;

public class NativeHelperContainer
{
    public static OtherNativeHelper otherNativeHelper;
    public static PlatformHelper platformHelper;
    public static IAP_Helper iapHelper;
    public static PushHelper pushHelper;
    public static CultureLandHelper _cultureLandHelper;
    public static FacebookHelper facebookHelper;

    /// <summary>
    /// Each call builds a fresh set of GameObjects and overwrites the static fields.
    /// </summary>
    public static void Init()
    {
        attachHelperObjects();
    }


    private static AndroidJavaObject androidActivity;
    public static AndroidJavaObject GetAndroidActivity()
    {
        // The first call fetches currentActivity from UnityPlayer, and later calls return the
        // cached object.
        if (androidActivity == null)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                androidActivity = cls.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }
        return androidActivity;
    }

    private static void attachHelperObjects()
    {
        GameObject otherNativeHelperObj = new GameObject("OtherNativeHelper");
        otherNativeHelper = otherNativeHelperObj.AddComponent<OtherNativeHelper>();

        GameObject platformHelperObj = new GameObject("PlatformHelper");
        platformHelper = platformHelperObj.AddComponent<PlatformHelper>();

        GameObject iapHelperObj = new GameObject("IAP_Helper");
        iapHelper = iapHelperObj.AddComponent<IAP_Helper>();

        GameObject pushHelperObj = new GameObject("PushHelper");
        pushHelper = pushHelperObj.AddComponent<PushHelper>();


        // This helper is created only for the Korea_CultureLand build type running on Android.
        if (GameDefine.BuildType == GameDefine.eBuildType.Korea_CultureLand && Application.platform == RuntimePlatform.Android) //문화상품권은 안드로이드만 .
        {
            GameObject _cultureLandHelperObj = new GameObject("CultureLandHelper");
            _cultureLandHelper = _cultureLandHelperObj.AddComponent<CultureLandHelper>();

        }

        if (GameDefine.bUseFaceBook)
        {
            GameObject facebookHelperObj = new GameObject("FaceBookHelper");
            facebookHelper = facebookHelperObj.AddComponent<FacebookHelper>();
        }

        // Runs after every component is attached, and only PlatformHelper is initialized here.
        InitHelper();
    }

    private static void InitHelper()
    {
        platformHelper.Init();
    }
}
