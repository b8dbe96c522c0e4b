/*
 * Shows a one- or two-button message popup configured by a hashtable. "Type" names a
 * BasicPopupType value that selects which panel and button labels appear, and "Text" is shown as
 * given. OK reports "Yes"; Cancel and a click on the one-button panel report "No", each after
 * closing the popup. Close does nothing, and disabling clears the message text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using RennoTro;

public class StageBasicPopup : Stage {
	private enum BasicPopupType
    {
		OneBtn,		       	// 확인
		TwoBtn,				// 확인, 취소
	}
	public Text sp_txt_text { get; set; }                           

	// OneBtn
	public Text sp_txt_onebuttonok { get; set; }                         // 확인 버튼 Text
	public GameObject sp_obj_onebuttonpopup { get; set; }                // One 버튼 팝업

	// TwoBtn
	public Text sp_txt_twobuttonok { get; set; }                         // 확인 버튼 Text
	public Text sp_txt_twobuttoncancle { get; set; }                     // 취소 버튼 Text
	public GameObject sp_obj_twobuttonpopup { get; set; }                // TwoBtn 팝업

	private BasicPopupType popupType;
	private string text = string.Empty;
	
	public override void init ()
	{
	
	}
	public override void OnPopupOpened (System.Collections.Hashtable hash, Action<string> callback)
	{
		PopupCallback = callback;
		
		// An unknown or missing Type leaves the panels as they were.
		if(hash.ContainsKey("Type") 
			&& TangentFramework.Utils.IsEnumParseName(typeof(BasicPopupType), hash["Type"].ToString()) ) 
		{
			popupType = (BasicPopupType)(int)(Enum.Parse(typeof(BasicPopupType), hash["Type"].ToString()));
			SetPopup(popupType);
		}
		
		// 팝업창의 텍스트
		if(hash.ContainsKey("Text")) {
			// Localization이 필요 없는 텍스트
			sp_txt_text.text = hash["Text"].ToString();
		}
		BuildUI.Instance.SetCanvasSortOder(gameObject.name,false);
	}

	public override void OnBtnClickEvent (GameObject go)
	{
		base.OnBtnClickEvent (go);
		switch(go.name)
		{
		case "Button_Close": break;
		case "Button_OK": MonoSingleton<StageMgr>.instance.CloseCurPopup(true,true); if(PopupCallback != null){PopupCallback("Yes");} break;
		case "Button_Cancel": MonoSingleton<StageMgr>.instance.CloseCurPopup(true,true); if(PopupCallback != null){PopupCallback("No");} break;
		case "sp_obj_onebuttonpopup": MonoSingleton<StageMgr>.instance.CloseCurPopup(true,true); if(PopupCallback != null){PopupCallback("No");} break;
		}
	}
	private void SetPopup(BasicPopupType type )
	{

		switch(type)
		{
		case BasicPopupType.OneBtn:
			SetPopUpObj(sp_txt_onebuttonok);
			break;
		case BasicPopupType.TwoBtn:
			SetPopUpObj(sp_txt_twobuttonok,false);
			break;
		default:
			CLog.LogError("PopUP Type Error!!");
			break;
		}
	}

	/// <summary>
	/// Shows exactly one of the two panels. Button labels come from messages 10000 and 10001, and
	/// the GameDefine text is used when the message is an empty string.
	/// </summary>
	private void SetPopUpObj(Text ok,bool OneBtn = true)
	{
		sp_obj_onebuttonpopup.SetActive(OneBtn);
		sp_obj_twobuttonpopup.SetActive(!OneBtn);
		string text = string.Empty;
		if (!OneBtn) {
			text = LocalizationMgr.GetMessage (10001);
			sp_txt_twobuttoncancle.text = text == string.Empty ? GameDefine.PopupTextWhenCanCelBtn : text;
		}
			
		text = LocalizationMgr.GetMessage (10000);
		ok.text = text == string.Empty ? GameDefine.PopupTextWhenOKBtn : text;
	}

	void OnDisable()
	{
		if (sp_txt_text != null) {
			sp_txt_text.text = string.Empty;
		}
	}
	}
