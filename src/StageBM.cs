/*
 * Shows a purchase popup for an event passed under "Data". It resolves the event's quest to a
 * limited-package in-app item, fills in its name and price, and downloads the event image from the
 * event's URL. Init stores BuySuccess in the static m_SuccessPucharse_Handler, so invoking that
 * handler closes this popup. Closing, toggling, a successful purchase and disabling all go through
 * SetTodayShow, which records today's date when the toggle is on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using static CustomNetwork;
using RennoTro;

public class StageBM : Stage {
	public delegate void SuccessPucharse();
	private QuestEventInfo EventBM;
	private InAppPurchaseInfo InAppInfo;
	/// <summary>
	/// Being static, it holds the BuySuccess of the most recently initialized instance.
	/// </summary>
	public static SuccessPucharse m_SuccessPucharse_Handler;

	public Text sp_txt_BMName { get; set; }
	public Image sp_img_BMImg { get; set; }

	public Text sp_txt_Price { get; set; }
	public Text sp_txt_NoticeInfo { get; set; }

	public GameObject sp_obj_ToggleOff { get; set; }
	public GameObject sp_obj_ToggleOn { get; set; }

	public override void init ()
	{
		sp_txt_NoticeInfo.text = LocalizationMgr.GetMessage (12200);
		m_SuccessPucharse_Handler = BuySuccess;
	}
	public override void OnPopupOpened (System.Collections.Hashtable hash, Action<string> callback)
	{
		PopupCallback = callback;
		// Cleared on every open, so Buy does nothing unless SetBMUI finds a matching item.
		InAppInfo = null;
		if (hash.ContainsKey ("Data")) {
			EventBM =(QuestEventInfo) hash["Data"];
			if(EventBM != null)
			{
				SetBMUI();
				OpenImgNotice();
			}
		}
		BuildUI.Instance.SetCanvasSortOder(gameObject.name,false);
	}
	protected override void setVariable ()
	{
		
	}

	public override void OnBtnClickEvent (GameObject go)
	{
		base.OnBtnClickEvent (go);
		switch(go.name)
		{
		case "Button_Close": 
			SetTodayShow();
			MonoSingleton<StageMgr>.instance.CloseCurPopup(true,true); if(PopupCallback != null){PopupCallback("No");} break;
		case "Btn_Buy": 
			// Purchases are skipped in the editor. The UI loading indicator is shown while the
			// native purchase runs.
			if(!UTIL.IsEditor() && InAppInfo != null)
			{
				MonoSingleton<StageMgr>.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.UI);
				NativeHelperContainer.iapHelper.PurchaseProduct(InAppInfo.Id.ToString());
			}
		break;
		// Clicking one toggle shows the other, then the popup closes. Clicking Off therefore
		// leaves On active, which is the state SetTodayShow records.
		case "sp_obj_ToggleOff": case "sp_obj_ToggleOn": 
			sp_obj_ToggleOff.gameObject.SetActive(go.name =="sp_obj_ToggleOn");
			sp_obj_ToggleOn.gameObject.SetActive(go.name =="sp_obj_ToggleOff");
			MonoSingleton<StageMgr>.instance.CloseCurPopup(true,true); if(PopupCallback != null){PopupCallback("No");} break;
		}
	}

	private void BuySuccess()
	{
		// Only limited packages complete the event's quest behavior immediately, and that call's
		// result is ignored.
		if (InAppInfo.Type == InAppPurchaseTableMgr.InAppPurchase_Type.LimitPakage) {
			MonoSingleton<UserBehaviorMgr>.instance.ImmediatelyCompleteUserBehavior (EventBM.QuestId, (bool result2) => {
			});
		}
		SetTodayShow();
		MonoSingleton<StageMgr>.instance.CloseCurPopup(true,true); 
		if(PopupCallback != null){
			PopupCallback("No");
		} 
	}

	private void SetBMUI()
	{
		QuestInfo BMQuest = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo (EventBM.QuestId);
		if (BMQuest != null) {
			if (BMQuest.Postcondition.Type == QuestTableMgr.PostconditionType.LimitInAppParchase) {
				var infoList 
				= MonoSingleton<InAppPurchaseTableMgr>.instance.GetLimitPakageInAppPurchaseList();
				if (infoList != null) {
					InAppInfo = infoList.Find ((InAppPurchaseInfo item) => {
						return item.Id == BMQuest.Postcondition.Id;
					});
					if (InAppInfo != null) {
						sp_txt_BMName.text = InAppInfo.Name;
						// The price gets group separators, so 12000 becomes "12,000" under a
						// culture that uses commas.
						sp_txt_Price.text = LocalizationMgr.GetMessage (10613, string.Format ("{0:#,##0}", InAppInfo.PriceKr));
					}
				}
			}
		}
	}

	private void OpenImgNotice()
	{
		StartCoroutine(OpenImg());
	}

	/// <summary>
	/// Waits for the download, then builds a sprite covering the whole texture with 1 pixel per
	/// unit, using the image's own pivot.
	/// </summary>
	private IEnumerator OpenImg()
	{
        WWW www = new WWW (EventBM.LinkURL);
		yield return www;
		Rect rec = new Rect (0,0, www.texture.width, www.texture.height);
		Sprite sprite = Sprite.Create (www.texture, rec, sp_img_BMImg.rectTransform.pivot, 1);
		sp_img_BMImg.sprite = sprite;
	}

	//해당 이벤트 재호출 X
	public void SetTodayShow()
	{
		if(EventBM != null && sp_obj_ToggleOn.gameObject.activeSelf == true)
		{
			// This records today's date as yyyyMMdd under a key per event UID, and only when an
			// event is shown and the toggle is on.
			PlayerPrefs.SetString("GetEventBM_"+EventBM.UID.ToString(),System.DateTime.Now.ToString("yyyyMMdd"));
		}
	}

	void OnDisable()
	{
		// The null check keeps this from running on a stage whose properties were never set.
		if (sp_obj_ToggleOn != null) {
			SetTodayShow ();
			if (PopupCallback != null) {
				PopupCallback ("No");
			}
		}
	}
	}
