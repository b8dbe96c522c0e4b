/*
 * Shows up to three reward rows in a popup, one row per mail gift list or per coupon item.
 * OnPopupOpened turns the incoming hashtable entry into a list of item lists. SettingUI then draws
 * the first item of each list into a row, hides unused rows and empties the list so the next open
 * starts fresh. Confirm closes the popup and reports "No" to the caller.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using RennoTro;

public class StagePopupRewardList : Stage
{
	public UnityEngine.UI.Text sp_txt_Title { get; set; }
	public GameObject sp_obj_ListItem01 { get; set; }
	public GameObject sp_obj_ListItem02 { get; set; }
	public GameObject sp_obj_ListItem03 { get; set; }
	public Image sp_img_Icon01 { get; set; }
	public Image sp_img_Icon02 { get; set; }
	public Image sp_img_Icon03 { get; set; }
	public Text sp_txt_ItemCount01 { get; set; }
	public Text sp_txt_ItemCount02 { get; set; }
	public Text sp_txt_ItemCount03 { get; set; }
	public Text sp_txt_YouTitle01 { get; set; }
	public Text sp_txt_YouTitle02 { get; set; }
	public Text sp_txt_YouTitle03 { get; set; }
	public Text sp_txt_Confirm { get; set; }

	/// <summary>
	/// One entry per row; only the first item of each inner list is displayed.
	/// </summary>
	private List<List<PlayerData.UserItem>> RewardItemList = new List<List<PlayerData.UserItem>> ();
	private List<GameObject> ItemList = new List<GameObject>();
	private List<Image> ItemIcon = new List<Image>();
	private List<Text> ItemCount = new List<Text>();

	public override void init ()
	{
		// ItemList, ItemIcon and ItemCount are parallel, so index i addresses row i's object, icon
		// and count text.
		ItemList.Add (sp_obj_ListItem01);
		ItemList.Add (sp_obj_ListItem02);
		ItemList.Add (sp_obj_ListItem03);

		ItemIcon.Add (sp_img_Icon01);
		ItemIcon.Add (sp_img_Icon02);
		ItemIcon.Add (sp_img_Icon03);

		ItemCount.Add (sp_txt_ItemCount01);
		ItemCount.Add (sp_txt_ItemCount02);
		ItemCount.Add (sp_txt_ItemCount03);

		sp_txt_YouTitle01.text = LocalizationMgr.GetMessage (11008);
		sp_txt_YouTitle02.text = LocalizationMgr.GetMessage (11008);
		sp_txt_YouTitle03.text = LocalizationMgr.GetMessage (11008);
		sp_txt_Title.text = LocalizationMgr.GetMessage (11009);
		sp_txt_Confirm.text = LocalizationMgr.GetMessage (11210);
	}

	public override void OnPopupOpened (Hashtable hash, Action<string> callback)
	{
		this.PopupCallback = callback;

		if (hash.ContainsKey ("Type"))
		{
			// The "Type" entry is read as a list of mails, and each mail's giftList becomes one
			// row.
			List<PlayerData.UserMail> mailList = (List<PlayerData.UserMail>)hash ["Type"];

			for (int i = 0; i < mailList.Count; i++) {
				RewardItemList.Add (mailList [i].giftList);
			}

			SettingUI ();
			BuildUI.Instance.SetCanvasSortOder (this.gameObject.name, false);
		}
		else if (hash.ContainsKey ("Coupon"))
		{
			List<PlayerData.UserItem> couponList = (List<PlayerData.UserItem>)hash ["Coupon"];

			for (int i = 0; i < couponList.Count && i < ItemList.Count; i++) {
				// Adds each coupon item as its own row, up to the number of rows.
				RewardItemList.Add (new List<PlayerData.UserItem> { couponList [i] });
			}

			SettingUI ();
			BuildUI.Instance.SetCanvasSortOder (this.gameObject.name, false);
		}
	}

	protected override void setVariable()
	{
		// No variable to Set
	}

	public override void OnBtnClickEvent(GameObject go)
	{
		base.OnBtnClickEvent (go);

		switch (go.name)
		{
		case "Button_Confirm":
			MonoSingleton<StageMgr> .instance.CloseCurPopup (true, true);
			if (PopupCallback != null)
			{
				PopupCallback ("No");
			}
			break;
		}
	}

	private void SettingUI()
	{
		// Rows beyond the reward count are hidden; with two rewards, the third row is hidden and
		// the first two are filled.
		for(int j = RewardItemList.Count; j < ItemList.Count; j++)
		{
			ItemList [j].SetActive (false);
		}

		for (int i = 0; i < RewardItemList.Count; i++)
		{
			ItemList [i].SetActive (true);
			ItemIcon [i].sprite = MonoSingleton<DataMgr>.instance.GetSprite (MonoSingleton<ItemTableMgr>.instance.GetItemData (RewardItemList[i][0].ItemId).Icon);
			// The count text is the number, a space, then the item's table name, so a Number of 3
			// shows "3 " followed by the name.
			ItemCount [i].text = RewardItemList [i][0].Number.ToString () + " " + MonoSingleton<ItemTableMgr>.instance.GetItemData (RewardItemList [i] [0].ItemId).Name;
		}

		// Cleared because OnPopupOpened appends, so rows would otherwise pile up across opens.
		RewardItemList.Clear ();
	}
}
