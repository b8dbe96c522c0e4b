/*
 * Drives the first screen shown before the game loads. Init sets texts, registers this stage as a
 * listener, hides the clause, button and loading panels, and picks a login path from the build
 * type, the GameDefine flags and the saved online/offline choice. Kakao and CultureLand builds
 * connect online at once. Other builds either connect directly or show the clause and choice
 * panel. Every connection goes through ConnectInitGame, whose server reply either starts loading
 * by switching UI builders or shows an error popup that quits. While the out-game builder exists,
 * loop maps its loading step onto the slider and info text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using RennoTro;

public class StageBI : Stage, IListener {
	public Slider sp_sld_loading { get; set; }

	public Text sp_txt_loadingInfo { get; set; }

	// Loading
	public GameObject sp_obj_Loading { get; set; }

	// Buttons
	public GameObject sp_obj_Buttons { get; set; }

	public Button sp_btn_Online { get; set; }
	public Button sp_btn_Offline { get; set; }
	public Button sp_btn_Kakao { get; set; }

	public Text sp_txt_Online { get; set; }
	public Text sp_txt_Offline { get; set; }
	public Text sp_txt_Kakao { get; set; }

	// Version
	public Text sp_txt_version { get; set; }

	// Background image
	public Image sp_img_bg { get; set; }
	public Image sp_img_Kakaobg { get; set; }

	// KakaoClause
	public GameObject sp_obj_KakaoClause { get; set; }
	public GameObject sp_obj_AccessTermOn { get; set; }
	public GameObject sp_obj_InfomationAgreementOn { get; set; }

	public Text sp_txt_InfomationClause { get; set; }
	public Text sp_txt_GameClause { get; set; }

	// Tip
	public Text sp_txt_TipInfo { get; set; }
	public Text sp_txt_Dev { get; set; }

	/// <summary>
	/// Set in setVariable and left null when the builder lookup fails; loop checks it before use.
	/// </summary>
	private UIBuilderOutGame uiBuilderOutGame;
	/// <summary>
	/// Index 0 is the access-term agreement and index 1 is the information agreement, mirroring the
	/// two "On" marks.
	/// </summary>
	private bool[] kakaoClause = new bool[2]; 
	/// <summary>
	/// Seconds a tip stays up; PlayTipAnimation accumulates NowTextPlayTime up to this value.
	/// </summary>
	private float ChangeTime_TipNextText = 3.0f;
	private float NowTextPlayTime = 0;
	/// <summary>
	/// Tip indices already shown in the current cycle, so no tip repeats until every tip has
	/// appeared.
	/// </summary>
	private List<int> tipindex = new List<int>();

	/// <summary>
	/// Only the "test" event is acted on, and its data is cast to string and logged. The method
	/// returns true for every event name.
	/// </summary>
	bool IListener.HandleEvent(string eventName, object data)
	{
		if (eventName == "test") {
			string message = (string)data;
			CLog.LogError (message);
		}
		return true;
	}

	public override void init ()
	{
		SetText ();
		MonoSingleton<ListenerManager>.instance.AddListener (this);
		sp_obj_KakaoClause.SetActive (false);
		sp_obj_Buttons.SetActive (false);
		sp_obj_Loading.SetActive (false);
		sp_txt_Dev.gameObject.SetActive (false);

		// Exactly one of the two backgrounds is active: the Kakao one for Kakao builds, the normal
		// one otherwise.
		sp_img_Kakaobg.gameObject.SetActive (GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao);
		sp_img_bg.gameObject.SetActive (!(GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao));

		if(GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao || GameDefine.BuildType == GameDefine.eBuildType.Korea_CultureLand)
		{
			// These builds clear the offline shortcut flag before connecting online.
			GameDefine.offlineModeWithoutSelectButton = false;
			AccessGame(true); // Kakao는 원클릭 접속
		}
		else
		{
			sp_obj_Loading.SetActive (false);
			if(GameDefine.offlineModeWithoutSelectButton)
			{
				AccessGame(false); // 오프라인 모드 외에는 원클릭 접속
			}
			else if(GameDefine.OnlineModeWithoutSelectButton)
			{
				AccessGame(true); // 온라인 모드 외에는 원클릭 접속
			}
			else if(GameDefine.AlwaysSelectGameModeWhetherOnlineOrOffline == false) // 온/오프라인 모드 선택을 저장할 것인지 묻는 팝업 OFF 일때
			{
				// 지난 접속 방식(온/오프라인)을 로드
				int lastModeValue = (int)Local_PlayerDataStream.LoadLocalData(Local_PlayerDataStream.LocalDataSteamType.OnOfflineModePopup, -1);
				if(lastModeValue != -1) // 이전에 해당 팝업에서 선택한 결과가 있다면
				{
					// A stored 1 means online; any other stored value besides -1 means offline.
					bool online = lastModeValue == 1 ? true : false;
					AccessGame(online); // 이전 온/오프라인(최초의경우 온라인) 모드와 같은 방식으로 접속
				}
				else // 이전에 해당 팝업에서 선택한 결과가 없다면
				{
					// An empty name resets both agreement toggles and then decides between the
					// choice panel and the buttons.
					setToggleKakaoClause(string.Empty);
				}
			}
			else
			{
				setToggleKakaoClause(string.Empty);
			}
		}

		// This runs after every path, including ones that already started a connection.
		ActiveButtonbyBuildType ();
	}

	public override void OnStageActivated ()
	{
	}


	/// <summary>
	/// The step is cast to int and divided by 19, so step 0 gives 0 and step 19 fills the slider.
	/// Step 10, for example, gives about 0.53.
	/// </summary>
	public override void loop ()
	{
		base.loop ();
		if (uiBuilderOutGame != null) {
			sp_sld_loading.value = (int)uiBuilderOutGame.outGameLoadingStep / 19f;
			sp_txt_loadingInfo.text = GameDefine.GetOutGameLoadingStep_Text(uiBuilderOutGame.outGameLoadingStep);
		}
	}

	/// <summary>
	/// Uses unscaled time, so tips keep changing while the time scale is zero. On the first frame
	/// after 3 seconds pass, a new tip appears and the timer resets to 0.
	/// </summary>
	private void PlayTipAnimation()
	{
		if (NowTextPlayTime < ChangeTime_TipNextText) {
			NowTextPlayTime += Time.unscaledDeltaTime;
		} else {
			setfirsttextindex();
			NowTextPlayTime = 0;
		}
	}

	/// <summary>
	/// Draws random indices until it finds one not in tipindex, then records it and shows that tip.
	/// Once every tip is recorded, the history is cleared first. Example with 4 tips: after 2, 0, 3
	/// and 1 have shown, the next call clears the list and any index may come up.
	/// </summary>
	private void setfirsttextindex()
	{
		if (tipindex.Count >= GameDefine.GetLoadingTipTextLengh) {
			tipindex.Clear();
		}
		int num = UnityEngine.Random.Range (0, GameDefine.GetLoadingTipTextLengh);
		while(tipindex.FindIndex(x => x == num) != -1)
		{
			num = UnityEngine.Random.Range (0, GameDefine.GetLoadingTipTextLengh);
		}
		tipindex.Add (num);
		sp_txt_TipInfo.text = GameDefine.GetOutGameLoadingTip_Text(num);
	}

	/// <summary>
	/// Also writes the version label as "v" followed by GameDefine.Version.
	/// </summary>
	protected override void setVariable ()
	{
		uiBuilderOutGame = (UIBuilderOutGame)UIBuilderMgr.GetUIBuilder ("UIBuilderOutGame");
		if (uiBuilderOutGame == null) {
			CLog.LogError ("StageBI.setVariable / Can't find UIBuilder");
		}
		sp_txt_version.text = "v" + GameDefine.Version;
	}

	public override void OnBtnClickEvent (GameObject go)
	{
		base.OnBtnClickEvent (go);
		switch(go.name)
		{

		// The online and offline buttons share one path. A lastModeValue of -1 means no mode
		// choice has been saved yet.
		case "sp_btn_Online":
		case "sp_btn_Offline":
			bool online = go.name == "sp_btn_Online" ? true : false;
			int lastModeValue = (int)Local_PlayerDataStream.LoadLocalData(Local_PlayerDataStream.LocalDataSteamType.OnOfflineModePopup, -1);
			MonoSingleton<PlayerDataMgr>.instance.CreatePlayerDataSteam(online);
			if(lastModeValue == -1) // 이전에 해당 팝업에서 선택한 결과가 없다면
			{
				int offlinecoin = (int)Local_PlayerDataStream.LoadLocalData(Local_PlayerDataStream.LocalDataSteamType.Offline_Coin, -1);
				// On a first choice, online with no saved offline coin value saves 1 and connects
				// without asking. Any other first choice opens a confirmation, and only "Yes"
				// saves 1 or 0 and connects.
				if(online && offlinecoin == -1)
				{
					Local_PlayerDataStream.SaveLocalData(Local_PlayerDataStream.LocalDataSteamType.OnOfflineModePopup, 1);
					ConnectInitGame(online);
				}
				else
				{
					MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup",  UTIL.Hash("Type", "TwoBtn", "Text", online ? GameDefine.PopupTextWhenJoinOnline : GameDefine.PopupTextWhenJoinOffline ), 
					(string str) =>
					{
						if(str == "Yes")
						{
							if(online)
							{
								Local_PlayerDataStream.SaveLocalData(Local_PlayerDataStream.LocalDataSteamType.OnOfflineModePopup, 1);
							}
							else
							{
								Local_PlayerDataStream.SaveLocalData(Local_PlayerDataStream.LocalDataSteamType.OnOfflineModePopup, 0);
							}
							ConnectInitGame(online);
						}
					}, false );
				}
			}
			else
			{
				// A mode choice is already saved, so the new pick connects without being saved.
				ConnectInitGame(online);
			}
			break;
		// In the editor, login goes straight to GSPLogin with the no-specific-platform id; on a
		// device it goes through the Kakao login.
		case "sp_btn_Kakao":
			MonoSingleton<PlayerDataMgr>.instance.CreatePlayerDataSteam(true);
			if(UTIL.IsEditor())
			{
				// 유니티 에디터 용
				uiBuilderOutGame.GSPLogin( uiBuilderOutGame.GetPlatformId(GameDefine.eBuildType.GSP_NoSpecificPlatform) );
			}
			else
			{
				AccessGameWithKakao();
			}
			break;
		case "Button_AccessTerm":
		case "Button_InfomationAgreement":
			setToggleKakaoClause(go.name);
			break;
		// Both agreement buttons open the web view with a different OpenType and ignore its
		// result.
		case "sp_btn_AccessTerm": 
			MonoSingleton<StageMgr>.instance.OpenPopup("StageWebView", Hash("OpenType", "KakaoAccessTerm"), (string _str)=>{}, false );
			break;
		case "sp_btn_InfomationAgreement": 
			MonoSingleton<StageMgr>.instance.OpenPopup("StageWebView", Hash("OpenType", "KakaoInformationAgreement"), (string _str)=>{}, false );
			break;
		}
	}

	/// <summary>
	/// Creates the player data stream for the chosen mode before connecting.
	/// </summary>
	private void AccessGame(bool online)
	{
		MonoSingleton<PlayerDataMgr>.instance.CreatePlayerDataSteam(online);
		ConnectInitGame(online);
	}

	/// <summary>
	/// Shows the server loading indicator and hides it in the reply callback, where the Dev label
	/// appears only for the Dev server type. Success needs both the success flag and
	/// isServerWorking equal to 1. It then resets the clauses and starts loading. Otherwise the
	/// popup shows the server's checking message when it is non-empty, or else the default text,
	/// and its button quits the application.
	/// </summary>
	private void ConnectInitGame(bool online)
	{
		MonoSingleton<StageMgr>.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

		MonoSingleton<PlayerDataMgr>.instance.ConnectInit(
			(TangentFramework.HttpNetwork.Packet p, bool success)=>
			{
			MonoSingleton<StageMgr>.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
				CustomNetwork.ConnectInitInfo info = p as CustomNetwork.ConnectInitInfo;

			sp_txt_Dev.gameObject.SetActive(MonoSingleton<PlayerData>.instance.ServerType == GamePath.EnumServerType.Dev);

				if(success && info.isServerWorking == 1) // 서버 접속 성공
				{
					setToggleKakaoClause(string.Empty);
					startLoading();
				}
				else
				{
					string ErrorText = GameDefine.PopupErrorTextWhenCantConnectServer;
					if(!string.IsNullOrEmpty(info.checkingSeverMsg))
					{
						ErrorText = info.checkingSeverMsg;
					}
					MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash( "Type", "OneBtn", "Text", ErrorText), 
					(string str) =>{Application.Quit();}, false );
				}
			}
		);
	}

	/// <summary>
	/// In the editor this only shows the clause panel. On a device, an expired or invalid refresh
	/// token retries once, raising m_FailedKakaoLoginCount from 0 to 1; a second such failure shows
	/// a popup that quits. A logged-in result starts login, and any other result shows the clause
	/// panel.
	/// </summary>
	public void CheckLoginKakao()
	{
		if(UTIL.IsEditor())
		{
			sp_obj_KakaoClause.SetActive(true);
			sp_obj_Buttons.SetActive(false);
			sp_obj_Loading.SetActive(false);
		}
		else
		{
			NativeHelperContainer.platformHelper.CheckLoginKakao(
			(bool login, string msg)=>{
				if(login == false && msg == "expired_or_invalid_refresh_token")
				{
					if(MonoSingleton<PlayerData>.instance.m_FailedKakaoLoginCount == 0)
					{
						MonoSingleton<PlayerData>.instance.m_FailedKakaoLoginCount++;
						CheckLoginKakao();
					}
					else
					{
						MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash( "Type", "OneBtn", "Text", GameDefine.PopupTextWhenKakaoSessionIsExpiredOrInvalid), 
						(string str) =>{Application.Quit();}, false );
					}
				}
				else if(login == true /*로그인 중인 경우*/)
				{
					// 로그인 성공
					uiBuilderOutGame.StartLogin();
				}
				else
				{
					// 로그인 페이지를 보여줌
					sp_obj_KakaoClause.SetActive(true);
					sp_obj_Buttons.SetActive(false);
					sp_obj_Loading.SetActive(false);
				}

			});
		}
	}

	/// <summary>
	/// The callback's arguments are ignored. Login starts only when the stored Kakao user id is
	/// nonzero and the UUID is not the empty string; otherwise nothing happens.
	/// </summary>
	private void AccessGameWithKakao()
	{
		NativeHelperContainer.platformHelper.LoginKakao(
			(bool temp, string temp2)=>{

			if(PlatformHelper.kakaoUserId == 0 || PlatformHelper.kakaoUUId == string.Empty)
			{
				return;
			}
			else
			{
				uiBuilderOutGame.StartLogin();
			}

		});
	}

	/// <summary>
	/// Leaves only the loading panel visible and switches the active builder from init to out-game,
	/// which loop then tracks.
	/// </summary>
	private void startLoading()
	{
		sp_obj_Buttons.SetActive (false);
		sp_obj_Loading.SetActive (true);
		sp_obj_KakaoClause.SetActive (false);

		UIBuilderMgr.SetActive ("UIBuilderOutGame", true);
		UIBuilderMgr.SetActive ("UIBuilderInit", false);

	}

	/// <summary>
	/// In both branches the offline button stays hidden. Kakao builds show only the Kakao button,
	/// and other builds show only the online button.
	/// </summary>
	private void ActiveButtonbyBuildType()
	{
		if (GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao) {
			sp_btn_Kakao.gameObject.SetActive (true);
			sp_btn_Online.gameObject.SetActive (false);
			sp_btn_Offline.gameObject.SetActive (false);
		} else {
			sp_btn_Kakao.gameObject.SetActive (false);
			sp_btn_Online.gameObject.SetActive (true);
			sp_btn_Offline.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// True only when both agreement marks are active.
	/// </summary>
	private bool checClause()
	{
		if (sp_obj_AccessTermOn.activeSelf == true && sp_obj_InfomationAgreementOn.activeSelf == true) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// A clause button name flips that clause's flag and mark; any other name, including the empty
	/// string, clears both. Kakao builds then show the clause panel until both clauses are on, and
	/// show the buttons whenever the panel is hidden.
	/// </summary>
	private void setToggleKakaoClause(string name)
	{
		switch(name)
		{
		case "Button_AccessTerm": 
			kakaoClause[0] = !kakaoClause[0];
			sp_obj_AccessTermOn.SetActive(kakaoClause[0]);
			break;

		case "Button_InfomationAgreement":
			kakaoClause[1] = !kakaoClause[1];
			sp_obj_InfomationAgreementOn.SetActive(kakaoClause[1]);
			break;

		default:
			for(int i=0; i<kakaoClause.Length; i++)
			{
				kakaoClause[i] = false;
			}
			sp_obj_AccessTermOn.SetActive(false);
			sp_obj_InfomationAgreementOn.SetActive(false);
			break;
		}

		switch (GameDefine.BuildType) {
		case GameDefine.eBuildType.Korea_Kakao:
			sp_obj_KakaoClause.SetActive (!checClause ());
			sp_obj_Buttons.SetActive (!sp_obj_KakaoClause.activeSelf);
			break;

		default:
			// 지난 접속 방식(온/오프라인)을 로드
			int lastModeValue = (int)Local_PlayerDataStream.LoadLocalData(Local_PlayerDataStream.LocalDataSteamType.OnOfflineModePopup, -1);
			// The panel shows unless a mode is saved and AlwaysSelect is off. Example: a saved 0
			// with AlwaysSelect false gives false, so the buttons show instead.
			bool showChoicePanel = lastModeValue != -1 && GameDefine.AlwaysSelectGameModeWhetherOnlineOrOffline == false ? false : true; 
			// Both clauses being on, or the online-only flag on the next line, also hides the
			// panel.
			showChoicePanel = checClause() ? false : showChoicePanel;
			if(GameDefine.OnlineModeWithoutSelectButton)
			{
				showChoicePanel = false;
			}

			sp_obj_KakaoClause.SetActive (showChoicePanel);
			sp_obj_Buttons.SetActive (!sp_obj_KakaoClause.activeSelf);
			break;
		}
	}

	/// <summary>
	/// The offline button is labelled with the guest-login text.
	/// </summary>
	private void SetText()
	{
		sp_txt_InfomationClause.text = GameDefine.PopupTextAgreeUserInfomation;
		sp_txt_GameClause.text = GameDefine.PopupTextAgreeGameCause;
		sp_txt_Offline.text =  GameDefine.PopupTextGuestLogin;
	}
	}
