/*
 * Bridges to an Android Java activity class. GetAuth starts that activity once through its static
 * Start call and caches its static instance. It then asks the activity to authenticate, passing
 * the debug flag, the name "CultureLandHelper" and the app id. That name matches the GameObject
 * name NativeHelperContainer gives this component, and results come back through the three logging
 * callback methods.
 */
using UnityEngine;

public class CultureLandHelper : MonoBehaviour
{
    private AndroidJavaObject activityInstance;

    // 개발서버용 AppID 
    private const string appId = "YOUR_CULTURELAND_APP_ID";
    // 개발용 PayKey
    private const string testPayKey = "YOUR_CULTURELAND_TEST_PAY_KEY";

    // 상용용 PayKey
    private const string livePayKey = "YOUR_CULTURELAND_LIVE_PAY_KEY";
    private string payKey = livePayKey;

    void Start()
    {

    }

    public void GetAuth()
    {
        // Only the first call creates and caches the Java instance; later calls reuse it.
        if (activityInstance == null)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("unityplugin.elsarix.cultureland.CultureLandActivity"))
            {
                cls.CallStatic("Start");
                activityInstance = cls.GetStatic<AndroidJavaObject>("instance");
            }
        }

        activityInstance.Call("GetAuth", GameDefine.isDebugMode_CultureLand, "CultureLandHelper", appId);
        // Once debug mode has switched payKey to the test key, nothing here switches it back.
        if (GameDefine.isDebugMode_CultureLand)
        {
            payKey = testPayKey;
        }
    }

    public void OnGetAuthCallBack(string result)
    {
        CLog.Log("culture land OnGetAuthCallBack result is " + result);
    }

    public void OnGetProductsCallBack(string result)
    {
        CLog.Log("culture land OnGetProductsCallBack result is " + result);
    }

    public void OnPaymentCallBack(string result)
    {
        CLog.Log("culture land OnPaymentCallBack result is " + result);
    }
}
