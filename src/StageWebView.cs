/*
 * Popup stage that shows a web page in a UniWebView over the screen. setVariable creates the view,
 * reusing a scene object named "WebView" if there is one. OnPopupOpened picks the title, the URL
 * and which controls to show from the "OpenType" hash entry; OpenURL then loads the page once per
 * opening and sets the view's insets below the header image. Closing, whether from the close
 * button or from the view's own close request, hides the view with a 0.4-second transition and
 * then closes the popup.
 */
using UnityEngine;
using System.Collections;
using RennoTro;
using UnityEngine.UI;
using System;

public class StageWebView : RennoTro.Stage, RennoTro.IListener
{
	#region IListener member

	/// <summary>
	/// Accepts every event without acting on it; init registers this stage with ListenerManager.
	/// </summary>
	bool IListener.HandleEvent(string eventName, object data)
	{
		return true;
	}
	#endregion

	private const int DefulatHeight = 1440;

	private UniWebView _webView;
	private bool _webViewReady = false;

	private bool isInit = false;
	private string url = string.Empty;
	
	public Image sp_img_TodayOff { get; set; }
	
	public Text sp_txt_Title { get; set; }
	public Image sp_img_ShowToday { get; set; }
	
	public Text sp_txt_TodayOff { get; set; }

	public Image sp_img_ImgBg { get; set; }

	public override void init()
	{
		sp_txt_TodayOff.text = GameDefine.PopupTextTodatNotLook;

		MonoSingleton<ListenerManager>.instance.AddListener(this);
	}

	public override void OnPopupOpened(Hashtable hash, Action<string> callback = null)
	{
		PopupCallback = callback;
        // The default page comes from PlayerData; the Kakao and review types below replace it.
        url = MonoSingleton<PlayerData>.instance.m_WebViewURL;
		// Every opening loads its own page, so a page loaded by an earlier opening is not shown again.
		isInit = false;

		// Extra bottom inset in screen pixels, which OpenURL converts. Only "login" sets it, to
		// 50.
		int _pluse = 0;
		if (hash.ContainsKey("OpenType"))
		{
			if (hash["OpenType"].ToString().Equals("login"))
			{
				sp_txt_Title.text = GameDefine.PopupTextNotice;
				_pluse = 50;
			}
			else if (hash["OpenType"].ToString().Equals("option"))
			{
				sp_txt_Title.text = GameDefine.PopupTextNotice;
				// For these types the today-off toggle and its check image are hidden.
				sp_img_TodayOff.transform.parent.gameObject.SetActive(false);
				sp_img_ShowToday.gameObject.SetActive(false);
			}
			else if (hash["OpenType"].ToString().Equals("KakaoAccessTerm"))
			{
				sp_txt_Title.text = GameDefine.PopupTextGuestLoginAccessTerms;
				url = GamePath.KakaoAccessTermURL;
				
				sp_img_TodayOff.transform.parent.gameObject.SetActive(false);
				sp_img_ShowToday.gameObject.SetActive(false);
			}
			else if (hash["OpenType"].ToString().Equals("KakaoInformationAgreement"))
			{
				sp_txt_Title.text = GameDefine.PopupTextGuestLoginAccessTerms;
				url = GamePath.KakaoInformationAgreementURL;
				
				sp_img_TodayOff.transform.parent.gameObject.SetActive(false);
				sp_img_ShowToday.gameObject.SetActive(false);
			}
			// 리뷰 이벤트
			else if (hash["OpenType"].ToString().Equals("ReViewEvent"))
			{
				QuestInfo info = MonoSingleton<PlayerData>.instance.GetEventQuestInfo(QuestTableMgr.Quest_Type.Event);
				sp_txt_Title.text = info.Name;
				
				// The review URL replaces the default only from player level 3 and only when at
				// least one URL is listed.
				if(MonoSingleton<PlayerData>.instance.PlayerLevel >= 3 && StageLobby.instance.GetReVeiwURL().Count>0)
				{
					url = StageLobby.instance.GetReVeiwURL()[0];
				}
				
				sp_img_TodayOff.transform.parent.gameObject.SetActive(false);
				sp_img_ShowToday.gameObject.SetActive(false);
			}
		}
		// With an empty URL, OpenURL returns before showing anything, so the popup opens with no
		// page.
		OpenURL(_pluse);

		RennoTro.BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
	}


	public override void loop()
	{
		base.loop();
		if (Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape))
		{
			return;
		}
	}
	
	protected override void setVariable()
	{
		// _webView must exist before OpenURL runs, because OpenURL and SetInsetsClicked use it
		// without a null check.
		_webView = CreateWebView();
	}
	
	private UniWebView CreateWebView()
	{
		GameObject viewObj;
		// A found object is reused, but each call still adds a new UniWebView component to it.
		viewObj = GameObject.Find("WebView");
		if (viewObj == null)
		{
			viewObj = new GameObject("WebView");
		}
		var webView = viewObj.AddComponent<UniWebView>();
		// Only a successful load sets _webViewReady; both outcomes are logged at error level.
		webView.OnLoadComplete += (view, success, errorMessage) =>
		{
			if (success)
			{
				_webViewReady = true;
				CLog.LogError("Loading success: " + success);
			}
			else
			{
				CLog.LogError("Loading failed: " + errorMessage);
			}
		};
		
		webView.OnWebViewShouldClose += (view) =>
		{
			webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, () => {
				CLog.Log("Hide Finished.");
				MonoSingleton<StageMgr>.instance.CloseCurPopup(true,false);
			});
			webView.HideToolBar(true);
			// Returning false stops the view from closing itself. The handler hides it and closes
			// the popup once the hide finishes.
			return false;
		};
		
		return webView;
	}

	public override void OnBtnClickEvent(GameObject go)
	{
		base.OnBtnClickEvent(go);
		switch (go.name)
		{
            case "Button_Close":
                closeWebView();
				if (PopupCallback != null)
					PopupCallback("Close");
				// Runs after the callback, so the date is saved only if the today-off mark is on
				// when Close is pressed.
				SetTodayShow();
                break;
			case "Button_CheckBg":
                // Toggles the check mark, whose active state is what SetTodayShow reads.
                sp_img_TodayOff.gameObject.SetActive(!sp_img_TodayOff.gameObject.activeSelf);
				break;
			case "Button_Home":
				OpenURL();
				break;
		}
	}
	public void SetTodayShow()
	{
		if (sp_img_TodayOff.gameObject.activeSelf)
		{
			// Stores the local date as eight digits (year, month, day) under the "GetWebView" key.
			PlayerPrefs.SetString("GetWebView", System.DateTime.Now.ToString("yyyyMMdd"));
		}
	}


	public void SetInsetsClicked(int topValue, int leftValue, int bottomValue, int rightValue)
	{
		_webView.insets = new UniWebViewEdgeInsets(topValue, leftValue, bottomValue, rightValue);
	}
	public void OpenURL(int _plusbotton = 0)
	{
		if (!isInit)
		{
			if (string.IsNullOrEmpty(url))
				return;
			// The query is appended only once because isInit turns true; a second append would
			// give "?UserId=…?UserId=…". Button_Home calls this method again only to re-show and
			// resize the view with no bottom padding.
			url = url + "?UserId=" + MonoSingleton<PlayerData>.instance.m_UserId;
			_webView.Load(url);
			isInit = true;
		}

		// The parent must carry a Canvas, whose scaleFactor turns the header's canvas height into
		// screen pixels.
		Canvas thisCanvas = this.gameObject.transform.parent.GetComponent<Canvas>();
		// sV converts screen pixels to UniWebView units. Example: screenHeight 720 against
		// Screen.height 1440 gives 0.5. A 200-unit header at scaleFactor 1.5 is then 300 pixels, a
		// top inset of 150, and the login padding of 50 becomes 25.
		float sV = UniWebViewHelper.screenHeight / (float)Screen.height;
		float _h = 0;
		_h = sp_img_ImgBg.rectTransform.rect.height * thisCanvas.scaleFactor;

		SetInsetsClicked((int)(_h * sV), 0, (int)(_plusbotton * sV), 0);
		
		_webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, () => { CLog.Log("Show Finished."); });
		_webView.ShowToolBar(false);
	}

	private void closeWebView()
	{
		// The popup closes only in the hide callback, after the 0.4-second transition.
		_webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, () => { CLog.Log("Hide Finished."); MonoSingleton<StageMgr>.instance.CloseCurPopup(true, false); });
		_webView.HideToolBar(false);
    }
}
