/*
 * One row of the language selection list. SyncItemData parses a language name into the enum and
 * falls back to None when the name is not a member. On activation, SetData shows the enum name and
 * a flag sprite whose name is read from a "Language_" config key. Tapping the background asks for
 * confirmation, and on Yes it stores the language and quits the application.
 */
using UnityEngine;
using RennoTro;
using UnityEngine.UI;
using System;

public class ListItemSelectLanguage : ListItem {
    public Image sp_img_IconNation{get; set;}
	public Text sp_txt_Language{get; set;}
	public GameObject sp_obj_ToggleOn{get; set;}
	public GameObject sp_obj_ToggleOff{get; set;}

	private LocalizationMgr.ELanguage eLanguage;

	private StagePopupSelectLanguage.CallBack refreshCallback;

	public override void init ()
	{
	}

	public override void OnListItemActivated ()
	{
		SetData();
	}

	public override void OnBtnClickEvent (GameObject go)
	{
		base.OnBtnClickEvent (go);

		switch(go.name)
		{
		case "Image_Bg":
			MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup",UTIL.Hash("Type", "TwoBtn","Text", LocalizationMgr.GetMessage(50048)),delegate(string str) {
				if(str == "Yes")
				{
					LocalizationMgr.SetselectedLanguage(eLanguage);
					Application.Quit ();
				}
			},false);
			break;
		}
	}

	public void SyncItemData(string language, StagePopupSelectLanguage.CallBack callback)
	{
		refreshCallback = callback;
		
		// Checking before Enum.Parse avoids the exception that Parse throws for a name that is not
		// a member.
		if(TangentFramework.Utils.IsEnumParseName(typeof(LocalizationMgr.ELanguage), language))
			eLanguage = (LocalizationMgr.ELanguage)Enum.Parse(typeof(LocalizationMgr.ELanguage), language);
		else
			eLanguage = LocalizationMgr.ELanguage.None;
	}

	private void SetData()
	{
		sp_txt_Language.text = eLanguage.ToString();

		string countryIcon = MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData(string.Format("Language_{0}", eLanguage.ToString()));
		// An empty config value leaves the flag sprite as it was.
		if(countryIcon != string.Empty)
		{
			sp_img_IconNation.sprite = MonoSingleton<DataMgr>.instance.GetSprite(countryIcon);
		}
	}

	/// <summary>
	/// The on and off markers are always set opposite to each other, so exactly one of them is
	/// visible.
	/// </summary>
	public void SetToggle(bool active)
	{
		sp_obj_ToggleOn.SetActive(active);
		sp_obj_ToggleOff.SetActive(!active);
	}

	public LocalizationMgr.ELanguage GetLanguage()
	{
		return eLanguage;
	}
}
