/*
 * Drives the out-of-game startup as a state machine on outGameLoadingStep: patching, then loading
 * data tables, sounds, objects, sprites, resource scenes and UI, then platform login, and finally
 * handing off to the lobby stage. Update starts each phase once by moving a Start step to its
 * matching Loading or Doing step. The phase's completion callback then advances the step again;
 * that callback is a LoadDataMgr.notifyLoaded handler, the patch coroutine or onCompleteLogin.
 * Because most advances use ++, the enum's declaration order is the phase order. Login branches on
 * GameDefine.BuildType between a Kakao path and a GSP path, with popups that retry or quit on
 * failure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RennoTro;
using static TangentFramework.HttpNetwork;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static CustomNetwork;

public class UIBuilderOutGame : UIBuilder, IListener
{
	/// <summary>
	/// Steps come in pairs: a Start value that Update acts on, followed by the Loading or Doing
	/// value it waits in. Reordering or inserting values changes where each ++ lands; for example
	/// LoadingSprite++ yields StartToLoadResourceScene.
	/// </summary>
	public enum OutGameLoadingStep
	{
		None,
		StartPatch,
		DoingPatch,
		StartToLoadDocsTable,
		LoadingDocsTable,
		StartToLoadSound,
		LoadingSound,
		StartToLoadObject,
		LoadingObject,
		StartToLoadSprite,
		LoadingSprite,
		StartToLoadResourceScene,
		LoadingResourceScene,
		StartToLoadUI,
		LoadingUI,
		StartLogin,
		DoingLogin,
		StartToLoadOutGame,
		LoadingOutGame,
		Finish
	};

	/// <summary>
	/// None makes Update do nothing; firstInit sets StartPatch to begin the sequence.
	/// </summary>
	public OutGameLoadingStep outGameLoadingStep;

	/// <summary>
	/// Default drag distance in centimetres; setDragThreshold replaces it with the config value
	/// divided by 100.
	/// </summary>
	private float dragThresholdCM = 0.5f;		// To convert ~2.54cm per 1 inch
	private const float inchToCm = 2.54f;


	#region Interface Method
	/// <summary>
	/// Reports every event as handled without acting on it; the instance registers itself as a
	/// listener in firstInit.
	/// </summary>
	bool IListener.HandleEvent(string eventName, object data)
	{
		return true;
	}
	#endregion Interface Method				

	public override void firstInit()
	{
		Log log = Log.instance;

		ListenerManager.instance.AddListener(this);

		// Setting StartPatch lets the next Update start the patch coroutine.
		outGameLoadingStep = OutGameLoadingStep.StartPatch;

		gameObject.AddComponent<AOSBackBtnMgr>();

		startMainPlatform();

	}

	public override void againInit()
	{

	}

	/// <summary>
	/// Polled each frame, with branches only for Start steps, so nothing happens while waiting in a
	/// Loading or Doing step. Each branch increments the step before starting its work so the same
	/// phase is not started again on the next frame.
	/// </summary>
	void Update ()
	{

		if(outGameLoadingStep == OutGameLoadingStep.None)
		{
			return;
		}
		else if(outGameLoadingStep == OutGameLoadingStep.StartPatch)
		{
			outGameLoadingStep++;
			StartCoroutine(patch());

		}
		else if(outGameLoadingStep == OutGameLoadingStep.StartToLoadDocsTable)
		{
			outGameLoadingStep++;
			startToLoadGoogleDocs();
		}
		else if(outGameLoadingStep == OutGameLoadingStep.StartToLoadSound)
		{
			outGameLoadingStep++;
			startToLoadSound();
		}
		else if(outGameLoadingStep == OutGameLoadingStep.StartToLoadObject)
		{
			outGameLoadingStep++;
			startToLoadObject();
		}
		else if(outGameLoadingStep == OutGameLoadingStep.StartToLoadSprite)
		{
			outGameLoadingStep++;
			startToLoadSprite();
		}
		else if(outGameLoadingStep == OutGameLoadingStep.StartToLoadResourceScene)
		{
			outGameLoadingStep++;
			startToLoadResourceScene();
		}
		else if(outGameLoadingStep == OutGameLoadingStep.StartToLoadUI)
		{
			outGameLoadingStep++;
			loadUIAssetbundle();
		}
		else if(outGameLoadingStep == OutGameLoadingStep.StartLogin)
		{
			outGameLoadingStep++;

			switch (GameDefine.BuildType)
			{
				// Kakao builds hand login to the StageBI stage when it is loaded. Otherwise the
				// GSP login runs with the id GetPlatformId gives for the non-specific platform:
				// the Social.localUser id, or an empty string.
				case GameDefine.eBuildType.Korea_Kakao:
					{
						//2차 로비의 카카오 로그인
						GameObject goCurrStage = StageMgr.instance.GetStageObj("StageBI");
						if (goCurrStage != null)
						{
							StageBI stage = goCurrStage.GetComponent<StageBI>();
							stage.CheckLoginKakao();
						}
						else
						{
							GSPLogin(GetPlatformId(GameDefine.eBuildType.GSP_NoSpecificPlatform));
						}
						
					}
					break;
				default:
					StartLogin();
					break;
			}

		}
		else if(outGameLoadingStep == OutGameLoadingStep.StartToLoadOutGame)
		{
			LoadDataMgr.instance.ShowLoadTimeLog();

			setDragThreshold();		// 터치 민감도 설정
			// Moves to LoadingOutGame; the switch to StageLobby happens in the tutorial check
			// callback.
			outGameLoadingStep++;

			//우편창을 멀쩡하게 닫기 위해 일단 이리로 보내놓음
			TutorialMgr.instance.CheckNewTutorial(delegate() { 
				StageMgr.instance.SetCurStage("StageLobby"); });
		}

	}

	/// <summary>
	/// Runs the patch and waits for it, then routes on the error code. None advances to
	/// StartToLoadDocsTable, and each listed error opens a one-button popup whose button quits the
	/// app. Any other code leaves the step at DoingPatch.
	/// </summary>
	IEnumerator patch()
	{
		PatchMgr.instance.notifyComplete += () => 
		{
		};
		
		yield return StartCoroutine(PatchMgr.instance.StartPatch());
		
		if(PatchMgr.instance.GetErrorCode() == PatchMgr.enumError.None)
		{
			outGameLoadingStep = OutGameLoadingStep.StartToLoadDocsTable;
		}
		//패치 파일 다운로드 에러
		else if(PatchMgr.instance.GetErrorCode() == PatchMgr.enumError.PatchFileDownLoadError)
		{
			StageMgr.instance.OpenPopup("StageBasicPopup",
				UTIL.Hash("Type", "OneBtn",
				     "Text", GameDefine.PopupErrorTextWhenPatch(PatchMgr.instance.GetErrorCode())),
			                                  (str) => { Application.Quit(); });
		}
		//패치파일 버젼 xml파일 없음
        else if (PatchMgr.instance.GetErrorCode() == PatchMgr.enumError.FailLoad_PatchFileVersionXML)
        {
            StageMgr.instance.OpenPopup("StageBasicPopup",
                UTIL.Hash("Type", "OneBtn",
                     "Text", GameDefine.PopupErrorTextWhenPatch(PatchMgr.instance.GetErrorCode())),
                                              (str) => { Application.Quit(); });
        }
		//패치파일 버젼 xml파일 로드 에러
		else if(PatchMgr.instance.GetErrorCode() == PatchMgr.enumError.LoadError_PatchFileVersionXML)
		{
			StageMgr.instance.OpenPopup("StageBasicPopup",
				UTIL.Hash("Type", "OneBtn",
				     "Text", GameDefine.PopupErrorTextWhenPatch(PatchMgr.instance.GetErrorCode())),
			                                  (str) => { Application.Quit(); });
		}
		// 패치_버젼 XML_다운로드_에러
		else if(PatchMgr.instance.GetErrorCode() == PatchMgr.enumError.FailDownlad_PatchFileVersionXML)
		{
			StageMgr.instance.OpenPopup("StageBasicPopup",
				UTIL.Hash("Type", "OneBtn",
				     "Text", GameDefine.PopupErrorTextWhenPatch(PatchMgr.instance.GetErrorCode())),
			                                  (str) => { Application.Quit(); });
		}
		// 서버 접속 불가
		else if(PatchMgr.instance.GetErrorCode() == PatchMgr.enumError.IsNotAbleToConnectServer)
		{
			StageMgr.instance.OpenPopup("StageBasicPopup",
				UTIL.Hash("Type", "OneBtn",
				     "Text", GameDefine.PopupErrorTextWhenPatch(PatchMgr.instance.GetErrorCode())),
			                                  (str) => { Application.Quit(); });
		}
		// 이전 파일이 존재했을때 패치했을 시 
		else if(PatchMgr.instance.GetErrorCode() == PatchMgr.enumError.OldFileIsExist)
		{
			StageMgr.instance.OpenPopup("StageBasicPopup",
				UTIL.Hash("Type", "OneBtn",
				     "Text", GameDefine.PopupErrorTextWhenPatch(PatchMgr.instance.GetErrorCode())),
			                                  (str) => { Application.Quit(); });
		}
		// 새로운 App버전이 존재할 시
		else if(PatchMgr.instance.GetErrorCode() == PatchMgr.enumError.NeedToInstallNewVersionClient)
		{
			// Unlike the other errors, this button opens GamePath.MarketURL_AOS instead of
			// quitting.
			StageMgr.instance.OpenPopup("StageBasicPopup",
				UTIL.Hash("Type", "OneBtn",
				     "Text", GameDefine.PopupErrorTextWhenPatch(PatchMgr.instance.GetErrorCode())),
			                                  (str) => { Application.OpenURL(GamePath.MarketURL_AOS); });
		}
		
	}

	/// <summary>
	/// Flags the UI load to start and builds the canvas hierarchy once LoadDataMgr reports loaded;
	/// addHierachy then advances LoadingUI to StartLogin.
	/// </summary>
	void loadUIAssetbundle()
	{
		LoadDataMgr.instance.Load_UI = LoadDataMgr.enumLoadData.LoadData_Start;

		LoadDataMgr.instance.notifyLoaded += () =>
		{
			addHierachy();
		};
	}

	/// <summary>
	/// Creates the outgame, popup and in-game canvases on the main camera. OutGameCanvas and
	/// d2_InGamePopupCanvas are scaled against a 720x1280 reference resolution, matching width or
	/// height.
	/// </summary>
	void addHierachy()
	{
		BuildUI.Instance.CreateCanvas("OutGameCanvas", RenderMode.ScreenSpaceCamera, Camera.main, 0
		                              , CanvasScaler.ScaleMode.ScaleWithScreenSize, new Vector2(720, 1280), CanvasScaler.ScreenMatchMode.MatchWidthOrHeight);

		BuildUI.Instance.CreateCanvas("d5_PopupCanvas", RenderMode.ScreenSpaceCamera, Camera.main, -999);
		
		BuildUI.Instance.CreateCanvas("d7_PopupCanvas", RenderMode.ScreenSpaceCamera, Camera.main, -999);
		
		BuildUI.Instance.CreateCanvas("d8_PopupCanvas", RenderMode.ScreenSpaceCamera, Camera.main, -999);
		
		BuildUI.Instance.CreateCanvas("d9_PopupCanvas", RenderMode.ScreenSpaceCamera, Camera.main, -999);
		
		BuildUI.Instance.CreateCanvas("d20_PopupCanvas", RenderMode.ScreenSpaceCamera, Camera.main, -999);
		
		BuildUI.Instance.CreateCanvas("d300_PopupCanvas", RenderMode.ScreenSpaceCamera, Camera.main, -999); 
		
		BuildUI.Instance.CreateCanvas("InGameCanvas", RenderMode.ScreenSpaceCamera, Camera.main, -999);

		// The d10 and d11 sub-UI popup canvases are fetched rather than created here, then
		// switched to screen-space-camera rendering on d3_SubUICamera, which d2_InGamePopupCanvas
		// also uses.
		Camera cam = GameObject.Find("d3_SubUICamera").GetComponent<Camera>();

		Canvas popupCanvas1 = BuildUI.Instance.GetCanvas("d10_SubUIPopupCanvas");
		Canvas popupCanvas2 = BuildUI.Instance.GetCanvas("d11_SubUIPopupCanvas");
		popupCanvas1.renderMode = popupCanvas2.renderMode = RenderMode.ScreenSpaceCamera;
		popupCanvas1.worldCamera = popupCanvas2.worldCamera = cam;

		BuildUI.Instance.CreateCanvas("d2_InGamePopupCanvas", RenderMode.ScreenSpaceCamera, cam, -999
		                              , CanvasScaler.ScaleMode.ScaleWithScreenSize, new Vector2(720, 1280), CanvasScaler.ScreenMatchMode.MatchWidthOrHeight);

		// Each sub-UI prefab is attached under d10_SubUIPopupCanvas and then loaded once more with
		// false as the third argument.
		BuildUI.Instance.LoadAndAttachPrefab("SubUICharacterBuyingLimit", null, true, "d10_SubUIPopupCanvas");
		BuildUI.Instance.LoadPrefabFromListOrAB("SubUICharacterBuyingLimit", null, false);



		//Sub UI prefab load 
		BuildUI.Instance.LoadAndAttachPrefab("StagePopupTimeAttackOpen", null, true, "d10_SubUIPopupCanvas");
		BuildUI.Instance.LoadPrefabFromListOrAB("StagePopupTimeAttackOpen", null, false);

		BuildUI.Instance.LoadAndAttachPrefab("SubUIPlayerLevelUp", null, true, "d10_SubUIPopupCanvas");
		BuildUI.Instance.LoadPrefabFromListOrAB("SubUIPlayerLevelUp", null, false);

		BuildUI.Instance.LoadAndAttachPrefab("SubUICharacterLevelUpPotionCount", null, true, "d10_SubUIPopupCanvas");
		BuildUI.Instance.LoadPrefabFromListOrAB("SubUICharacterLevelUpPotionCount", null, false);

		//Active_Character Controller
		outGameLoadingStep++;
		// The step has just moved from LoadingUI to StartLogin, so login begins on the next
		// Update; the character controller object is created right after.
		GameObject activeCharacter = new GameObject("Active_CharacterController");
		activeCharacter.AddComponent<Active_CharacterController>();	

	}
	
	/// <summary>
	/// Each of these loaders sets its LoadDataMgr flag to start and adds a notifyLoaded handler
	/// that moves from the Loading step to the next Start step, e.g. LoadingDocsTable to
	/// StartToLoadSound.
	/// </summary>
	void startToLoadGoogleDocs()
	{
		LoadDataMgr.instance.Load_GoogleDocs = LoadDataMgr.enumLoadData.LoadData_Start;
		
		LoadDataMgr.instance.notifyLoaded += () =>
		{
			outGameLoadingStep++;
		};
	}

	void startToLoadSound()
	{
		LoadDataMgr.instance.Load_Sound = LoadDataMgr.enumLoadData.LoadData_Start;
		
		LoadDataMgr.instance.notifyLoaded += () =>
		{
			outGameLoadingStep++;
		};
	}

	void startToLoadObject()
	{
		LoadDataMgr.instance.Load_Object = LoadDataMgr.enumLoadData.LoadData_Start;
		
		LoadDataMgr.instance.notifyLoaded += () =>
		{
			outGameLoadingStep++;
		};
	}

	void startToLoadResourceScene()
	{
		LoadDataMgr.instance.Load_ResourceScene = LoadDataMgr.enumLoadData.LoadData_Start;
		
		LoadDataMgr.instance.notifyLoaded += () =>
		{
			outGameLoadingStep++;
		};
	}

	void startToLoadSprite()
	{
		LoadDataMgr.instance.Load_Sprite = LoadDataMgr.enumLoadData.LoadData_Start;
		
		LoadDataMgr.instance.notifyLoaded += () =>
		{
			outGameLoadingStep++;
		};
	}

	/// <summary>
	/// Public entry to the build-specific login choice made in checkLogin.
	/// </summary>
	public void StartLogin()
	{
		checkLogin();
	}

	/// <summary>
	/// Kakao builds log in with the non-specific platform id as main id plus the Kakao id; other
	/// builds use the GSP login with the id for the current build type. Re-entered after an account
	/// selection or a failed offline login.
	/// </summary>
	void checkLogin()
	{
		switch (GameDefine.BuildType)
		{
			case GameDefine.eBuildType.Korea_Kakao:
				KakaoLogin(GetPlatformId(GameDefine.eBuildType.GSP_NoSpecificPlatform)
				           ,GetPlatformId(GameDefine.eBuildType.Korea_Kakao));
				break;
			default:
				GSPLogin(GetPlatformId(GameDefine.BuildType));
				break;
		}
	}

	/// <summary>
	/// On success with a linked platformAccount, a two-button popup lets the player choose: Yes
	/// selects its clientId, any other answer selects this device's unique id. A successful
	/// selection runs login again. Without a linked account, login completes, through the Facebook
	/// friend fetch when Facebook is enabled. An online failure leaves the step at DoingLogin.
	/// </summary>
	public void GSPLogin(string platformId)
	{
		PlayerDataMgr.instance.CheckLogin(platformId, (Packet p, bool success) =>
		{
			// FailedOfflineLogin is checked first so a failed offline login shows its popup and
			// runs login again.
			if(!FailedOfflineLogin(success) && success)
			{
				LoginInfo loginData = p as LoginInfo;

				if(loginData.platformAccount != null)
				{
					StageMgr.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50045)), (str) =>
					                                  {
						var Id = (str == "Yes") ? loginData.platformAccount.clientId : SystemInfo.deviceUniqueIdentifier;
						PlayerDataMgr.instance.SelectPlatformAccount(Id, loginData.mainplatformid, SystemInfo.deviceUniqueIdentifier, (p1, success1) =>
						{
							if(success1)
							{
								checkLogin();
							}
						});
					});
				}
				else
				{
					if(GameDefine.bUseFaceBook)
					{
						GetFaceBookFriend();
					}
					else
					{
						onCompleteLogin();
					}
				}
			}
		});
	}

	/// <summary>
	/// Kakao login completes directly on success, without the account-selection or Facebook steps.
	/// </summary>
	private void KakaoLogin(string mainplatformId, string platformId)
	{
		PlayerDataMgr.instance.LoginWithKakao(mainplatformId, platformId, (Packet p, bool success) =>
		{
			if(!FailedOfflineLogin(success) && success)
			{
				onCompleteLogin();
			}
		});

	}

	/// <summary>
	/// Completes login immediately in the editor or when Facebook is disabled. It also does so when
	/// neither a connection nor a login is detected. Otherwise it waits for the friend list update
	/// first.
	/// </summary>
	void GetFaceBookFriend()
	{
		if(!GameDefine.bUseFaceBook || UTIL.IsEditor())
		{
			onCompleteLogin();
			return;
		}
        
		if(!NativeHelperContainer.facebookHelper.IsFaceBookConnectSuccess() && !NativeHelperContainer.facebookHelper.CheckFaceBookLogin())
		{
			onCompleteLogin();
		}
		else
		{
			PlayerData.instance.UpdateFaceBooKFriendList((success) =>
			{
				// If the friend list update fails, login still completes without the friend list.
				onCompleteLogin();
			});
		}

	}

	/// <summary>
	/// Returns true only for a failure in offline mode, after opening a popup whose button deletes
	/// all PlayerPrefs and retries login. Online failures return false, so the callers do nothing.
	/// </summary>
	bool FailedOfflineLogin(bool success)
	{
		if(!success && !PlayerDataMgr.instance.OnlineMode)
		{
			StageMgr.instance.OpenPopup("StageBasicPopup",
				UTIL.Hash("Type", "OneBtn",
				     "Text", GameDefine.PopupTextWhenFailOfflineData),
			                                  (str) => 
			{
				PlayerPrefs.DeleteAll();
				checkLogin();
			});
			return true;
		}
		return false;
	}

	/// <summary>
	/// Applies user-code gates: the Reporter object is enabled at UserCode 2 or more and disabled
	/// otherwise, and an AdminHelper is created at 3 or more. Nickname and push id checks need a
	/// positive m_UserId. The final increment moves DoingLogin to StartToLoadOutGame.
	/// </summary>
	void onCompleteLogin()
	{
		GameObject reporter = GameObject.Find("Reporter");
		if(reporter != null)
		{
			if(PlayerData.instance.UserCode >= 2)
			{
				reporter.SetActive(true);
			}
			else
			{
				reporter.GetComponent<Reporter>().ReporterDisable();
				reporter.SetActive(false);
			}
		}

        if(PlayerData.instance.UserCode >= 3)
        {
            GameObject adminHelp = new GameObject("AdminHelper");
            AdminHelper adminHelpComponent = adminHelp.AddComponent<AdminHelper>();
        }

		if(PlayerData.instance.m_UserId > 0)
		{
			NativeHelperContainer.platformHelper.CheckNickName();
			NativeHelperContainer.pushHelper.CheckPushId();
		}
        
		startIAP();
        
		outGameLoadingStep++;
	}

	/// <summary>
	/// 현재 빌드 타입에 따른 유니크 아이디 리턴
	/// </summary>
	public string GetPlatformId(GameDefine.eBuildType buildtype)
	{
		// Kakao builds return the Kakao user id as text, or the device unique id when it is 0. Any
		// other build returns the authenticated Social.localUser id, or an empty string when not
		// authenticated.
		switch (buildtype)
		{
			case GameDefine.eBuildType.Korea_Kakao:
				return (PlatformHelper.kakaoUserId == 0) ? SystemInfo.deviceUniqueIdentifier : PlatformHelper.kakaoUserId.ToString();
			default:
				if(Social.localUser.authenticated)
				{
					return Social.localUser.id;
				}
				else
				{
					break;
				}
		}

		return string.Empty;
	}

	void startMainPlatform()
	{
		// The main platform is not started in the editor, in offline mode, or for
		// Korea_CultureLand builds.
		if(UTIL.IsEditor() || !PlayerDataMgr.instance.OnlineMode || GameDefine.BuildType == GameDefine.eBuildType.Korea_CultureLand)
		{
			return;
		}
		else
		{	
			NativeHelperContainer.platformHelper.MainPlatform_Start();

		}
	}
	
	void startIAP()
	{
		// Called from onCompleteLogin, so the IAP helper starts only after login and only outside
		// the editor.
		if (UTIL.IsEditor())
		{
			return;
		}
		else
		{
			NativeHelperContainer.iapHelper.StartIAPHelper();
		}
    }

	/// <summary>
	/// The config value is in hundredths of a centimetre; 0 or -1 returns early and leaves the
	/// EventSystem threshold unchanged. Example: 50 gives 0.5 cm, and at 320 dpi 0.5 * 320 / 2.54 =
	/// 62.99, which truncates to 62 pixels.
	/// </summary>
	void setDragThreshold()
	{
		if(ConfigTableMgr.instance.GetConfigData("DragThresholdCM") == 0 || ConfigTableMgr.instance.GetConfigData("DragThresholdCM") == -1 )
		{
			return;
		}
	
		dragThresholdCM = (float)ConfigTableMgr.instance.GetConfigData("DragThresholdCM")/ 100f;

		EventSystem eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
		if (eventSystem != null)
		{
			eventSystem.pixelDragThreshold = (int)(dragThresholdCM * Screen.dpi / inchToCm);
		}
	}
}
