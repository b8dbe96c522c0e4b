/*
 * Wraps the Facebook Unity SDK for the game: Start initializes the SDK, and the other members
 * issue login, invite, app-request and Graph calls that pass the caller's callback on.
 * FacebookLogin chains several steps: a read-permission login, extraction of the user id from the
 * raw login response, and optional UI updates. It then makes a server call through PlayerDataMgr
 * that reports the new id. When that call succeeds, an uncleared Facebook-login quest is completed
 * while a loading indicator is shown, and the friend list is refreshed. Login and AppInvite need
 * FB.IsInitialized and otherwise only log an error.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using RennoTro;
using TangentFramework;
using UnityEngine;
using UnityEngine.UI;

public class FacebookHelper : MonoBehaviour
{
    public enum FaceBookFriendsType
    {
        Whole,
        Registered,
        Invitable,
    }

    private void Start()
    {
        // Login and AppInvite do nothing useful until this initialization has completed.
        FB.Init(OnInitComplete);
    }

	/// <summary>
	/// Starts a login whose result is only logged by sampleCallback.
	/// </summary>
	private void sample()
    {
        Login(sampleCallback);
    }

	private void sampleCallback(IResult result)
    {
        if (result == null)
        {
            CLog.LogError("FB / Null Response");
            return;
        }

        // Outcomes are checked in the order error, cancellation, non-empty raw result, so a
        // response carrying both an error and a raw result is logged as an error.
        if (!string.IsNullOrEmpty(result.Error))
        {
            CLog.LogError("FB / Error Response is " + result.Error);
        }
        else if (result.Cancelled)
        {
            CLog.LogError("FB / Cancelled Response:" + result.RawResult);
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            CLog.Log("FB / Success Response:" + result.RawResult);
        }
        else
        {
            CLog.LogError("FB / Empty Response");
        }

        // Reached for every non-null result, after its outcome has been logged.
        string msg = string.Format("FB / OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'", FB.IsLoggedIn, FB.IsInitialized);
        CLog.Log(msg);
    }

    public bool CheckFaceBookLogin()
    {
        return FB.IsLoggedIn;
    }

    public bool IsFaceBookConnectSuccess()
    {
        return FB.IsInitialized;
    }

    public void Login(FacebookDelegate<ILoginResult> callback)
    {
        // When the SDK is not initialized the callback is never invoked, so callers waiting on it
        // get no answer.
        if (FB.IsInitialized)
        {
            List<string> permissions = new List<string>();
            permissions.Add("public_profile");
            permissions.Add("email");
            permissions.Add("user_friends");
            FB.LogInWithReadPermissions(permissions, callback);
        }
        else
        {
            CLog.LogError("FaceBook IsInitialized Error");
        }
    }

    public void FacebookLogin(Action<bool> friendCallback, Text txt = null, int DocId = 0,GameObject FaceBookFirst = null, GameObject FaceBookNomal = null)
    {
        Login(delegate(ILoginResult result) {
            // A null result or a login that left no logged-in user skips every step below,
            // including UI and server updates.
            if (result != null && FB.IsLoggedIn) 
            {

                string fb_id = string.Empty;
                string[] Fbid = Utils.ConvertToStrList(result.RawResult);
                string[] Rawid = Utils.ConvertToStrList(result.RawResult);
                // Rawid starts as the whole list and is replaced by the split of each element
                // containing user_id, so the last such element wins.
                for (int i = 0; i < Fbid.Length;i++ )
                {
                    if (Fbid[i].Contains("user_id"))
                    {
                        Rawid = Fbid[i].Split(':');
                    }                    
                }
                // For an element such as "user_id":"123", splitting on ':' gives "user_id" and
                // "123" with their quotes, and splitting the second part on '"' gives "", 123, "",
                // so index 1 yields 123.
                Rawid = Rawid[1].Split('"');
                fb_id = Rawid[1];
                
                // The localized text is applied only when a Text is given and DocId is positive.
                if (txt != null && DocId > 0) 
                {
                    txt.text = LocalizationMgr.GetMessage(DocId);
                }

                // Both objects must be given; the first is hidden and the second shown.
                if (FaceBookFirst != null && FaceBookNomal != null) 
                {
                    FaceBookFirst.SetActive(false);
                    FaceBookNomal.SetActive(true);
                }

                MonoSingleton<PlayerDataMgr>.instance.FacebookIdIsChanged(fb_id, (p, success) => {
                    if (success)
                    {
                        var packet = p as CustomNetwork.CommonPacket;
                        // A zero isSucceeded gates only the quest step; the friend-list refresh
                        // below runs whenever the server call reports success.
                        if (packet.isSucceeded == 0)
                        {
                            List<QuestInfo> questList = MonoSingleton<QuestTableMgr>.instance.GetQuestListByType(QuestTableMgr.Quest_Type.FaceBookLogin);
                            // Only the first quest of the FaceBookLogin type is considered.
                            QuestInfo faceBookQuestInfo = questList.Count == 0 ? null : questList[0];
                            if (faceBookQuestInfo != null)
                            {
                                bool b = MonoSingleton<PlayerData>.instance.IsClearQuest(faceBookQuestInfo.Id);
                                if (!b)
                                {
                                    // The server-layer loading indicator stays on until the
                                    // completion callback hides it, whatever result2 holds.
                                    MonoSingleton<StageMgr>.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
                                    MonoSingleton<UserBehaviorMgr>.instance.ImmediatelyCompleteUserBehavior(faceBookQuestInfo.Id, result2 => 
                                    {
                                        MonoSingleton<StageMgr>.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
                                    });
                                }
                            }
                        }

                        MonoSingleton<PlayerData>.instance.UpdateFaceBooKFriendList((success2) => {
                            // friendCallback is only ever called with true, so a failed refresh or
                            // server call gives the caller no callback.
                            if(success2 == true && friendCallback != null){
                                friendCallback(success2);
                            }
                        });
                    }
                });
            }
        });
    }

    public void Logout()
    {
        FB.LogOut();
    }

    public void AppInvite(FacebookDelegate<IAppInviteResult> callback, string imageUrl = "http://i.imgur.com/zkYlB.jpg")
    {
        // As in Login, an uninitialized SDK means the callback is never invoked; imageUrl is
        // passed as the invite's image.
        if (FB.IsInitialized)
        {
            FB.Mobile.AppInvite(new Uri("https://fb.me/APP_LINK_ID"), new Uri(imageUrl), callback);// appLinkUrl, pint image
        }
        else
        {
            CLog.LogError("FaceBook IsInitialized Error");
        }
    }

    public void GetFriends(FacebookDelegate<IGraphResult> callback)
    {
        FB.API("/me/friends", HttpMethod.GET, callback);
    }

    public void GetInvitableFriends(FacebookDelegate<IGraphResult> callback)
    {
        FB.API("/me/invitable_friends", HttpMethod.GET, callback);
    }

    public void AppRequest(string requestTo, FacebookDelegate<IAppRequestResult> callback)
    {
        FB.AppRequest(
            "invite message",
            string.IsNullOrEmpty(requestTo) ? null : requestTo.Split(','),
            null,
            null,
            0,
            "requestData",
            "requestTitle",
            callback);
    }

    public void GetUserInfo(string fbId, FacebookDelegate<IGraphResult> callback)
    {
        // fbId is inserted into the Graph path unchanged.
        FB.API(string.Format("/{0}", fbId), HttpMethod.GET, callback);
    }

    public void GetUserPicture(string fbId, FacebookDelegate<IGraphResult> callback)
    {
        FB.API(string.Format("/{0}/picture", fbId), HttpMethod.GET, callback);
    }

    //init callback

    private void OnInitComplete()
    {
        string msg = string.Format("FB / OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'", FB.IsLoggedIn, FB.IsInitialized);
        CLog.Log(msg);
        // Only the presence of a current access token is logged, not the token itself.
        if (AccessToken.CurrentAccessToken != null)
            CLog.Log("FB AccessToken is present");
    }
}
