// Stand-in for the device's Kakao SDK behind the Android activity (AndroidJavaObject.Call): plain stand-in for one test
// account, written for this headless build. It answers as the native side does, by UnitySendMessage to the object
// PlatformHelper on the next frame; the log-in lasts in a file of the data folder, as the SDK keeps its token.
using System.Collections;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    static class KakaoSdk
    {
        const string Account = "880001,Kakao Runner";
        static string TokenFile { get { return Path.Combine(Application.persistentDataPath, "kakao_token"); } }

        public static void Call(string methodName)
        {
            switch (methodName)
            {
                case "CheckLoginKakao": Answer("CheckLoginKakaoResult", File.Exists(TokenFile) ? Account : "false"); break;
                case "LoginKakao": File.WriteAllText(TokenFile, "stand-in-kakao-token"); Answer("OnLoginKakaoSucceeded", Account); break;
                case "LogoutKakao": File.Delete(TokenFile); Answer("OnLogoutKakaoSucceeded", ""); break;
                case "GetKAHeader": Answer("OnReceivedKAHeader", "sdk/1.0 os/android lang/en-US"); break;
                case "GetToken": Answer("OnReceivedToken", File.Exists(TokenFile) ? File.ReadAllText(TokenFile) : ""); break;
            }
        }

        // To the newest live object of that name: NativeHelperContainer.Init runs twice, and the helper that holds the
        // callbacks (NativeHelperContainer.platformHelper) is the second.
        static void Answer(string method, string message)
        {
            GameObject target = GameObject.all.LastOrDefault(g => !g.destroyed && g.name == "PlatformHelper" && g.activeInHierarchy);
            if (target != null)
                target.GetComponent<MonoBehaviour>().StartCoroutine(Send(target, method, message));
        }

        static IEnumerator Send(GameObject target, string method, string message)
        {
            yield return null;
            target.BroadcastMessage(method, message);
        }
    }
}
