/*
 * Connects the game to Kakao login on an Android native layer and to Kakao REST calls relayed
 * through the game server. Public request methods ask the native activity for something (skipped
 * in the editor) and store one pending callback per operation. The native side answers through the
 * string-argument reply methods, which invoke and clear that callback. After login, the chain gets
 * the KA header, then the token, builds the shared request headers, parses the id and name, and
 * loads user info into static fields. The HTTP coroutines read those headers. The file also starts
 * Google Play Games sign-in and sets a first nickname from the platform name.
 */
using RennoTro;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using static TangentFramework.HttpNetwork;
using UnityEngine;

public class PlatformHelper : MonoBehaviour
{
    public enum KakaoFriendsType
    {
        Whole,
        Registered,
        Invitable,
    }

    public const int kakao_max_todayinvite_count = 30;
    public const int kakao_max_todaygamemsg_count = 50;
    /// <summary>
    /// Every endpoint is appended to this base, for example the user info request goes to the
    /// server URL followed by /kakao/v1/user/me.
    /// </summary>
    private static readonly string kakaoAPIDomain = GamePath.ServerUrl + "/kakao/";

    /// <summary>
    /// Filled by the login chain before SetKakao copies it into the request headers.
    /// </summary>
    public string _kakaoKAHeader = string.Empty;
    private string _kakaoToken = string.Empty;
    /// <summary>
    /// These static values are shared by every instance and are written by the login text parse and
    /// by getKakaoUserInfo.
    /// </summary>
    public static long kakaoUserId = 0L;
    public static string kakaoUUId = string.Empty;
    public static string kakaoUserName = string.Empty;
    public static int kakao_gamemsg_inviteTemplateId = 471;
    public static int kakao_gamemsg_boastTemplateId = 472;
    public static int kakao_gamemsg_newrecordIdTemplateId = 473;
    public static int kakao_remaining_invite_count = 0;
    public static int kakao_remaining_gamemsg_count = 0;
    public static int kakao_remaining_group_msg_count = 0;
    public static bool kakao_msg_blocked = false;
    public static int kakaoInvitableFriendTotalCount = 0;

    /// <summary>
    /// Holds one pending callback per operation. A new non-null callback replaces the one still
    /// waiting, so only the latest caller is answered. A null callback leaves the earlier one in
    /// place.
    /// </summary>
    System.Action<bool, string> _checkLoginKakaoCallback = null;
    System.Action _logoutKakaoCallback = null;
    System.Action<bool, string> _loginKakaoCallback = null;
    System.Action<string> _getKakaoKAHeaderCallback = null;
    System.Action<string> _getKakaoTokenCallback = null;
    /// <summary>
    /// Created by SetKakao and sent with every coroutine request, so the login chain must finish
    /// before these requests carry the token.
    /// </summary>
    Dictionary<string, string> _kakaoHeaders = null;    //카카오 서버통신용 해더

    /// <summary>
    /// Paging cursor for the invitable friend list; only the invitable branch of getKakaoFriendList
    /// moves it forward.
    /// </summary>
    int curInvitableOffset = 0;

    #region Kakao API 관련
    public void CheckLoginKakao(System.Action<bool, string> callback)
    {
        CLog.Log("called KakaoPlatformHelper::CheckLoginKakao");
        // In the editor no native call is made, so the stored callback fires only if
        // CheckLoginKakaoResult is invoked some other way.
        if (!UTIL.IsEditor())
            NativeHelperContainer.GetAndroidActivity().Call("CheckLoginKakao");
        if (callback != null)
            _checkLoginKakaoCallback = callback;
    }

    public void LoginKakao(System.Action<bool, string> callback)
    {
        CLog.Log("called KakaoPlatformHelper::LoginKakao");
        if (!UTIL.IsEditor())
            NativeHelperContainer.GetAndroidActivity().Call("LoginKakao");
        if (callback != null)
            _loginKakaoCallback = callback;
    }

    public void LogoutKakao(System.Action callback)
    {
        CLog.Log("called KakaoPlatformHelper::LogoutKakao");
        if (!UTIL.IsEditor())
            NativeHelperContainer.GetAndroidActivity().Call("LogoutKakao");
        if (callback != null)
            _logoutKakaoCallback = callback;
    }

    public void GetKakaoKAHeader(System.Action<string> callback)
    {
        CLog.Log("called KakaoPlatformHelper::GetKakaoKAHeader");
        if (!UTIL.IsEditor())
            NativeHelperContainer.GetAndroidActivity().Call("GetKAHeader");
        if (callback != null)
            _getKakaoKAHeaderCallback = callback;
    }

    public void GetKakaoToken(System.Action<string> callback)
    {
        CLog.Log("called KakaoPlatformHelper::GetKakaoToken");
        if (!UTIL.IsEditor())
            NativeHelperContainer.GetAndroidActivity().Call("GetToken");
        if (callback != null)
            _getKakaoTokenCallback = callback;
    }

    /// <summary>
    /// This method and the ones below start a coroutine and return at once; the callback runs when
    /// the HTTP response arrives.
    /// </summary>
    public void UnlinkKakao(System.Action<bool> callback)
    {
        CLog.Log("called KakaoPlatformHelper::UnlinkKakao");
        StartCoroutine(unlinkKakao(callback));
    }

    public void GetKakaoUserInfo(System.Action<bool> callback)
    {
        CLog.Log("called KakaoPlatformHelper::GetKakaoUserInfo");
        StartCoroutine(getKakaoUserInfo(callback));
    }

    public void UpdateKakaoUserName(string name, System.Action<bool> callback)
    {
        CLog.Log("called KakaoPlatformHelper::UpdateKakaoUserName");
        StartCoroutine(updateKakaoUserName(name, callback));
    }

    public void GetKakaoFriendList(System.Action<bool> callback, PlatformHelper.KakaoFriendsType type = PlatformHelper.KakaoFriendsType.Whole)
    {
        CLog.Log("called KakaoPlatformHelper::GetKakaoFriendList");
        StartCoroutine(getKakaoFriendList(callback, type));
    }

    public void GetKakaoRecommendedFriendList(System.Action<bool> callback)
    {
        CLog.Log("called KakaoPlatformHelper::GetKakaoRecommendedFriendList");
        StartCoroutine(getKakaoRecommendedFriendList(callback));
    }

    public void SendKakaoMessage(string id, string templateId, System.Action<bool> callback, Hashtable hash = null)
    {
        CLog.Log("called KakaoPlatformHelper::SendKakaoMessage");
        StartCoroutine(sendKakaoMessage(id, templateId, callback, hash));
    }

    public void SendKakaoMessageToRecomandedFriend(string id, string templateId, System.Action<bool> callback)
    {
        CLog.Log("called KakaoPlatformHelper::SendKakaoMessageToRecomandedFriend");
        StartCoroutine(sendKakaoMessageToRecomandedFriend(id, templateId, callback));
    }

    /// <summary>
    /// Rebuilds the dictionary on each call. It must run after both the KA header and the token
    /// have arrived; a token "abc" becomes the value "Bearer abc".
    /// </summary>
    void SetKakao()
    {
        _kakaoHeaders = new Dictionary<string, string>();
        _kakaoHeaders.Add("Content-Type", "application/x-www-form-urlencoded;charset=utf-8");
        _kakaoHeaders.Add("Authorization", string.Format("Bearer {0}", _kakaoToken));
        _kakaoHeaders.Add("KA", _kakaoKAHeader);
    }

    /// <summary>
    /// Expects text of the form id,name. "12345,Tom" sets id 12345 and name Tom. "12345" alone sets
    /// the id, then fails on the missing name, which is logged and leaves the old name. A name
    /// containing a comma keeps only the part before it.
    /// </summary>
    void SetKakaoUserId_NameFromLoginCallbackText(string msg)
    {
        if (!string.IsNullOrEmpty(msg))
        {
            try
            {
                string[] strSplit = msg.Split(',');
                kakaoUserId = long.Parse(strSplit[0]);
                kakaoUserName = strSplit[1];
            }
            catch (Exception e)
            {
                CLog.LogError("KakaoPlatformHelper.SetKakaoUserId_NameFromLoginCallbackText error msg = " + e.Message);
            }
        }
        else
        {
            CLog.Log("KakaoPlatformHelper.SetKakaoUserId_NameFromLoginCallbackText error msg is null");
        }
    }

    void kakaoErrorMsg(int errorcode)
    {
        int errorStringIndex = 0;
        // Maps four Kakao result codes to localized message ids; any other code leaves the index
        // at 0 and shows no popup.
        switch (errorcode)
        {
            case -30:
                errorStringIndex = 50063;
                break;
            case -530:
                errorStringIndex = 50060;
                break;
            case -531:
                errorStringIndex = 50064;
                break;
            case -532:
                errorStringIndex = 50057;
                break;
        }

        if (errorStringIndex != 0)
        {
            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup",
                UTIL.Hash("Type", "OneBtn",
                          "Text", LocalizationMgr.GetMessage(errorStringIndex)), (str) => { }, false);
        }
    }

    // 카카오 API 사용 Coroutine들

    IEnumerator unlinkKakao(System.Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        string url = kakaoAPIDomain + "v1/user/unlink";

        // A transport error is the only failure this method reports; the response body is not
        // read.
        WWW www = new WWW(url, form.data, _kakaoHeaders);
        yield return www;

        if (www.error == null)
        {
            if (callback != null)
                callback(true);
        }
        else
        {
            CLog.LogError(www.error);
            if (callback != null)
                callback(false);
        }
    }

    IEnumerator getKakaoUserInfo(System.Action<bool> callback)
    {
        string url = kakaoAPIDomain + "v1/user/me";

        // Passing null form data makes this a GET request.
        WWW www = new WWW(url, null, _kakaoHeaders);
        yield return www;

        if (www.error == null)
        {
            bool isSuccess = true;
            try
            {
                JsonData getData = JsonMapper.ToObject(www.text);
                // A missing field or non-numeric value throws here. It is caught below and the
                // callback then receives false.
                kakaoUserId = long.Parse(getData["id"].ToString());
                // The fields are assigned in order, so a failure partway through leaves the
                // earlier static values updated and the later ones unchanged.
                kakaoUUId = getData["uuid"].ToString();
                kakao_remaining_invite_count = int.Parse(getData["remaining_invite_count"].ToString());
                kakao_remaining_group_msg_count = int.Parse(getData["remaining_group_msg_count"].ToString());

                JsonData elements = getData["properties"];
                KakaoUserProperties infos = JsonMapper.ToObject<KakaoUserProperties>(elements.ToJson());
                // Only the exact string "true" counts as blocked.
                kakao_msg_blocked = (infos.msg_blocked == "true") ? true : false;
            }
            catch (Exception e)
            {
                CLog.LogError("KakaoPlatformHelper.getKakaoUserInfo error msg = " + e.Message);
                isSuccess = false;
            }

            if (callback != null)
                callback(isSuccess);
        }
        else
        {
            CLog.LogError(www.error);
            if (callback != null)
                callback(false);
        }
    }

    IEnumerator updateKakaoUserName(string name, System.Action<bool> callback)
    {
        string url = kakaoAPIDomain + "v1/user/update_profile";
        WWWForm form = new WWWForm();
        // A name "Tom" is sent as the properties field {"nickname":"Tom"}.
        string jsondata = MakeJsonFromHashForKakao(UTIL.Hash("nickname", name));
        form.AddField("properties", jsondata);

        WWW www = new WWW(url, form.data, _kakaoHeaders);
        yield return www;

        if (www.error == null)
        {
            if (callback != null)
                callback(true);
        }
        else
        {
            CLog.LogError(www.error);
            if (callback != null)
                callback(false);
        }
    }

    IEnumerator getKakaoFriendList(System.Action<bool> callback, PlatformHelper.KakaoFriendsType type = PlatformHelper.KakaoFriendsType.Whole)
    {
        // The invitable list is fetched page by page. With a limit of 100 and a total_count of
        // 250, calls ask for offsets 0, 100 and 200. The fourth call sees an offset of 300, which
        // is at least 250, and reports true without a request. Before the first response, the
        // total is 0, so a request is always sent.
        if ( type == PlatformHelper.KakaoFriendsType.Invitable && kakaoInvitableFriendTotalCount  != 0 && curInvitableOffset >= kakaoInvitableFriendTotalCount )
        {
            if (callback != null)
                callback(true);
        }
        else
        {
            string url = kakaoAPIDomain;
            switch (type)
            {
                case PlatformHelper.KakaoFriendsType.Whole:
                    url += "v1/friends?friend_type=talk&friend_filter=none&limit=2000";
                    break;
                case PlatformHelper.KakaoFriendsType.Registered:
                    url += "v1/friends?friend_type=talk&friend_filter=registered&limit=2000";
                    break;
                case PlatformHelper.KakaoFriendsType.Invitable:
                    url += string.Format("v1/friends?friend_type=talk&friend_filter=invitable&limit={0}&offset={1}"
                        , GameDefine.kakaoGetInvitableFriendLimitNumber, curInvitableOffset);
                    // The cursor moves forward when the URL is built, before the response arrives,
                    // whether or not the request then succeeds.
                    curInvitableOffset += GameDefine.kakaoGetInvitableFriendLimitNumber;
                    break;
            }

            WWW www = new WWW(url, null, _kakaoHeaders);
            yield return www;

            if (www.error == null)
            {
                JsonData getData = JsonMapper.ToObject(www.text);

                if (type == PlatformHelper.KakaoFriendsType.Invitable)
                {
                    // The total is read from every invitable page, and the stop check above
                    // compares the cursor against it.
                    kakaoInvitableFriendTotalCount = int.Parse(getData["total_count"].ToString());
                }

                JsonData elements = getData["elements"];
                KakaoFriendInfo[] infos = JsonMapper.ToObject<KakaoFriendInfo[]>(elements.ToJson());
                // An empty page leaves the player's friend data untouched.
                if (infos.Length > 0)
                {
                    MonoSingleton<PlayerData>.instance.SyncToKakaoFriend(infos, type);
                }

                if (callback != null)
                    callback(true);
            }
            else
            {
                CLog.LogError(www.error);
                if (callback != null)
                    callback(false);
            }
        }
    }

    IEnumerator getKakaoRecommendedFriendList(System.Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("limit", 2000);

        string url = kakaoAPIDomain + "v2/friends/recommend";

        // Sends the limit as form data; the callback reports only whether the transport succeeded.
        WWW www = new WWW(url, form.data, _kakaoHeaders);
        yield return www;

        if (www.error == null)
        {
            JsonData getData = JsonMapper.ToObject(www.text);
            JsonData elements = getData["elements"];
            KakaoFriendInfo[] infos = JsonMapper.ToObject<KakaoFriendInfo[]>(elements.ToJson());

            if (callback != null)
                callback(true);
        }
        else
        {
            CLog.LogError(www.error);
            if (callback != null)
                callback(false);
        }
    }

    IEnumerator sendKakaoMessage(string id, string templateId, System.Action<bool> callback, Hashtable hash)
    {
        WWWForm form = new WWWForm();
        // The receiver is identified by uuid, such as the kakaoUUId read from user info.
        form.AddField("receiver_id_type", "uuid");
        form.AddField("receiver_id", id);
        form.AddField("template_id", templateId);
        // The args field is added only when the hash has entries, and it is serialized with
        // MakeJsonFromHashForKakao.
        if (hash != null && hash.Count > 0)
        {
            string jsondata = MakeJsonFromHashForKakao(hash);
            form.AddField("args", jsondata);
        }

        string url = kakaoAPIDomain + "v1/api/talk/message/send";
        WWW www = new WWW(url, form.data, _kakaoHeaders);
        yield return www;

        if (www.error == null)
        {
            bool isSuccess = false;

            JsonData getData = JsonMapper.ToObject(www.text);
            int retCode = int.Parse(getData["result_code"].ToString());
            // A result_code of 0 means sent. Any other code is logged and may show the popup from
            // kakaoErrorMsg, and the callback gets false.
            if (retCode == 0)
            {
                isSuccess = true;
            }
            else
            {
                CLog.LogError(string.Format("SendKakaoRecomandMsg errorcode : {0}, templateId : {1}", retCode, templateId));
                kakaoErrorMsg(retCode);
            }

            if (callback != null)
                callback(isSuccess);
        }
        else
        {
            CLog.LogError(www.error);
            // A transport failure here shows a generic one-button popup before reporting false.
            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup",
                UTIL.Hash  ( "Type", "OneBtn",
                            "Text", LocalizationMgr.GetMessage(50065)), (str) => { }, false);
            if (callback != null)
                callback(false);
        }
    }

    string MakeJsonFromHashForKakao(Hashtable hash)
    {
        StringBuilder strValues = new StringBuilder();

        int keyIndex = 0;
        // Builds a flat JSON object in key enumeration order and writes every value as a quoted
        // string. Keys a=1 and b=2 give {"a":"1","b":"2"}. A comma follows each pair except the
        // one at index Count-1, and an empty hash gives {}.
        foreach ( var key in hash.Keys )
        {
            strValues.AppendFormat( "\"{0}\":\"{1}\"", key, hash[key]);
            
            if ( keyIndex != hash.Count-1 )
                strValues.Append(",");

            ++keyIndex;
        }

        strValues.Insert(0, "{");
        strValues.Insert(strValues.Length, "}");

        return strValues.ToString();
    }

    IEnumerator sendKakaoMessageToRecomandedFriend(string id, string templateId, System.Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("receiver_id_type", "uuid");
        form.AddField("receiver_id", id);
        form.AddField("template_id", templateId);

        string url = kakaoAPIDomain + "playgame/v2/message/send";
        WWW www = new WWW(url, form.data, _kakaoHeaders);
        yield return www;

        if (www.error == null)
        {
            bool isSuccess = false;

            JsonData getData = JsonMapper.ToObject(www.text);
            // The result code is converted from the JSON value directly here, rather than parsed
            // from its string as in sendKakaoMessage.
            int retCode = (int)getData["result_code"];
            if (retCode == 0)
            {
                isSuccess = true;
            }
            else
            {
                CLog.LogError(string.Format("SendKakaoRecomandMsg errorcode : {0}, templateId : {1}", retCode, templateId));
                kakaoErrorMsg(retCode);
            }

            if (callback != null)
                callback(isSuccess);
        }
        else
        {
            CLog.LogError(www.error);
            if (callback != null)
                callback(false);
        }
    }

    public void CheckLoginKakaoResult(string ret)
    {
        // The native reply "false" and the expired-token reply both fail the check. The
        // expired-token reply is passed on so the caller can tell the two cases apart. Any other
        // text is treated as id,name login text.
        if (ret == "false")
        {
            if (_checkLoginKakaoCallback != null)
            {
                _checkLoginKakaoCallback(false, string.Empty);
                _checkLoginKakaoCallback = null;
            }
        }
        else if ( ret == "expired_or_invalid_refresh_token")
        {
            if ( _checkLoginKakaoCallback != null)
            {
                _checkLoginKakaoCallback(false, ret);
                _checkLoginKakaoCallback = null;
            }
        }
        else
        {
            // The header and token requests are nested because each stores its own pending
            // callback, and SetKakao must see both values. The check then reports success whatever
            // result GetKakaoUserInfo gives.
            GetKakaoKAHeader((str) =>
            {
                _kakaoKAHeader = str;

                GetKakaoToken((str2) =>
                {
                    _kakaoToken = str2;

                    SetKakao();

                    SetKakaoUserId_NameFromLoginCallbackText(ret);
                    GetKakaoUserInfo((result) =>
                    {
                        if (_checkLoginKakaoCallback != null)
                        {
                            _checkLoginKakaoCallback(true, ret);
                            _checkLoginKakaoCallback = null;
                        }
                    });
                });
            });
        }
    }

    /// <summary>
    /// 안드로이드 Java Invoke Function 모음
    /// </summary>
    public void OnLoginKakaoSucceeded(string msg)
    {
        CLog.Log("login Kakao succeeded");

        // Runs the same header, token, headers and user-info chain as a successful
        // CheckLoginKakaoResult, then answers the LoginKakao caller with the native message.
        GetKakaoKAHeader((str) =>
        {
            _kakaoKAHeader = str;

            GetKakaoToken((str2) =>
            {
                _kakaoToken = str2;

                SetKakao();
                SetKakaoUserId_NameFromLoginCallbackText(msg);
                GetKakaoUserInfo((result) =>
                {
                    if (_loginKakaoCallback != null)
                    {
                        _loginKakaoCallback(true, msg);
                        _loginKakaoCallback = null;
                    }
                });
            });
        });
    }

    public void OnLoginKakaoIsFailed(string msg)
    {
        CLog.Log("login Kakao is failed. msg is = " + msg);
        if (_loginKakaoCallback != null)
        {
            _loginKakaoCallback(false, msg);
            _loginKakaoCallback = null;
        }
    }

    public void OnLogoutKakaoSucceeded(string msg)
    {
        CLog.Log("logout Kakao succeeded");
        // Each reply method clears its callback after invoking it, so a repeated native reply does
        // not fire it twice.
        if (_logoutKakaoCallback != null)
        {
            _logoutKakaoCallback();
            _logoutKakaoCallback = null;
        }
    }

    public void OnReceivedKAHeader(string msg)
    {
        if (!string.IsNullOrEmpty(msg))
        {
            CLog.Log("OnReceivedKAHeader.");
        }
        else
        {
            CLog.Log("OnReceivedKAHeader is failed");
        }

        // An empty header is still passed on, so the login chain continues and builds headers with
        // an empty KA value.
        if (_getKakaoKAHeaderCallback != null)
        {
            _getKakaoKAHeaderCallback(msg);
            _getKakaoKAHeaderCallback = null;
        }
    }

    public void OnReceivedToken(string msg)
    {
        if (!string.IsNullOrEmpty(msg))
        {
            CLog.Log("OnReceivedToken.");
        }
        else
        {
            CLog.Log("OnReceivedToken is failed");
        }

        if (_getKakaoTokenCallback != null)
        {
            _getKakaoTokenCallback(msg);
            _getKakaoTokenCallback = null;
        }
    }

    public void AndroidNativeLog(string msg)
    {
        CLog.Log(("Android Native Log : " + msg));
    }
    #endregion

    public void Init()
    {
        // Native Kakao setup runs only for the Korea_Kakao build on a device.
        if (GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao && !UTIL.IsEditor())
        {
            NativeHelperContainer.GetAndroidActivity().Call("InitKakao");
        }
    }

    public void MainPlatform_Start()
    {
        // Makes Google Play Games the Social platform, then signs in only if the user is not
        // already authenticated; the result is just logged.
        GooglePlayGames.PlayGamesPlatform.Activate();
        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    CLog.Log(string.Format("platform Login. UserName = {0}", Social.localUser.userName));
                }
                else
                {
                    CLog.LogWarning("Platform Authentication failed.");
                }
            });
        }
    }

    public void CheckNickName()
    {
        // Runs only when the player has no nickname. The Kakao build uses kakaoUserName and other
        // builds use the Social user name. Either name is cut to the configured MaxNickNameLength,
        // so with a maximum of 8, "LongPlayerName" becomes "LongPlay".
        if (MonoSingleton<PlayerData>.instance.m_NickName == string.Empty)
        {
            if (GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
            {
                if (!string.IsNullOrEmpty(kakaoUserName))
                {
                    if (kakaoUserName.Length > MonoSingleton<ConfigTableMgr>.instance.GetConfigData(ConfigData.Type.MaxNickNameLength.ToString()))
                    {
                        kakaoUserName = kakaoUserName.Substring(0, MonoSingleton<ConfigTableMgr>.instance.GetConfigData(ConfigData.Type.MaxNickNameLength.ToString()));
                    }

                    MonoSingleton<PlayerDataMgr>.instance.SetNickName(kakaoUserName, 1, (p1, success1) =>
                    {
                    }
                    );
                }
            }
            else
            {
                if (Social.localUser.authenticated && !string.IsNullOrEmpty(Social.localUser.userName))
                {
                    string userName = Social.localUser.userName.ToString();

                    if (Social.localUser.userName.Length > MonoSingleton<ConfigTableMgr>.instance.GetConfigData(ConfigData.Type.MaxNickNameLength.ToString()))
                    {
                        userName = Social.localUser.userName.Substring(0, MonoSingleton<ConfigTableMgr>.instance.GetConfigData(ConfigData.Type.MaxNickNameLength.ToString()));
                    }

                    MonoSingleton<PlayerDataMgr>.instance.SetNickName(userName, 1, (p1, success1) =>
                    {
                    }
                    );
                }
            }
        }
    }
}
