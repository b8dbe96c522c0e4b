/*
 * Notice popup whose three texts are set once in init; opening only raises its canvas sort order
 * and reads nothing from hash.
 */
using System;
using System.Collections;
using RennoTro;
using TangentFramework;
using UnityEngine;
using UnityEngine.UI;

public class StagePopupTimeAttackOpen : Stage
{
	public Text sp_txt_Title { get; set; }

	public Text sp_txt_info { get; set; }

	public Text sp_txt_btnTitle { get; set; }

	public override void init()
	{
		sp_txt_Title.text = LocalizationMgr.GetMessage(11200);
		sp_txt_info.text = LocalizationMgr.GetMessage(11201);
		sp_txt_btnTitle.text = LocalizationMgr.GetMessage(50033);
	}

	public override void OnPopupOpened(Hashtable hash, Action<string> callback)
	{
		BuildUI.Instance.SetCanvasSortOder(base.gameObject.name, false);
	}

	protected override void setVariable()
	{
	}

	public override void OnBtnClickEvent(GameObject go)
	{
		base.OnBtnClickEvent(go);
		switch (go.name)
		{
		// Button_Confirm2 is the only button handled; it closes the popup and then sends "No" to
		// any callback.
		case "Button_Confirm2":
			MonoSingleton<StageMgr>.instance.CloseCurPopup(true, false);
			if (PopupCallback != null)
			{
				PopupCallback("No");
			}
			break;
		}
	}
}
