/*
 * Debug screen that draws a column of IMGUI buttons, each firing one platformHelper account call
 * and logging the outcome through CLog. Start must run NativeHelperContainer.Init before any
 * button is pressed, because every handler goes through NativeHelperContainer.platformHelper. Once
 * a callback fires, most results are read from static PlatformHelper fields, not from the callback
 * arguments.
 */
using RennoTro;
using TangentFramework;
using UnityEngine;

public class KakaoTester : MonoBehaviour
{
    /// <summary>
    /// Set while a CheckLoginKakao request is pending so repeated clicks send no second request;
    /// its callback clears it.
    /// </summary>
    bool isBtnSelected = false;
    void Start()
    {
        NativeHelperContainer.Init();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnGUI()
    {
        // Buttons are 100x100 at x=100 and step down 150 pixels each, giving y=100, 250, 400, and
        // so on up to 1000 for the seventh.
        int heightValue = 100;

        if (GUI.Button(new Rect(100, heightValue, 100, 100), "CheckLoginKakao"))
        {
            if (isBtnSelected == false)
            {
                isBtnSelected = true;
                NativeHelperContainer.platformHelper.CheckLoginKakao((temp, msg) =>
                {
                    CLog.LogWarning("CheckLoginKakao = " + temp + " , " + msg);

                    isBtnSelected = false;
                });
            }
        }

        heightValue += 150;

        if (GUI.Button(new Rect(100, heightValue, 100, 100), "LoginKakao"))
        {
            NativeHelperContainer.platformHelper.LoginKakao((temp, temp2) =>
            {
                CLog.LogWarning("kakaoUserId = " + PlatformHelper.kakaoUserId);
                CLog.LogWarning("kakaoUserName = " + PlatformHelper.kakaoUserName);
            });
        }

        heightValue += 150;

        if (GUI.Button(new Rect(100, heightValue, 100, 100), "LogoutKakao"))
        {
            // Passed a null callback, so logout, unlink and the name update log nothing here.
            NativeHelperContainer.platformHelper.LogoutKakao(null);
        }

        heightValue += 150;

        if (GUI.Button(new Rect(100, heightValue, 100, 100), "UnlinkKakao"))
        {
            NativeHelperContainer.platformHelper.UnlinkKakao(null);
        }
        
        heightValue += 150;

        if (GUI.Button(new Rect(100, heightValue, 100, 100), "GetKakaoUserInfo"))
        {
            NativeHelperContainer.platformHelper.GetKakaoUserInfo((isSuccess) =>
            {
                if (isSuccess)
                {
                    CLog.LogWarning(PlatformHelper.kakaoUUId);
                }
            });
        }

        heightValue += 150;

        if (GUI.Button(new Rect(100, heightValue, 100, 100), "GetKakaoFriendList"))
        {
            NativeHelperContainer.platformHelper.GetKakaoFriendList((success)=> 
            {
                // Logs the invitable count and each nickname from
                // PlayerData.GetNoGamePlatformFriendList whatever the success value is.
                CLog.LogError("kakaoInvitableFriendTotalCount = " + PlatformHelper.kakaoInvitableFriendTotalCount);
                foreach(var user in PlayerData.instance.GetNoGamePlatformFriendList())
                {
                    CLog.LogError("nickname = " + user.profile_nickname);
                }
            }, PlatformHelper.KakaoFriendsType.Invitable);
        }

        heightValue += 150;

        if (GUI.Button(new Rect(100, heightValue, 100, 100), "update kakao name"))
        {
            NativeHelperContainer.platformHelper.UpdateKakaoUserName("test", null);
        }
    }
}
