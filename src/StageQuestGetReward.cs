/*
 * Shows a quest-complete reward popup with up to four reward slots. init must run first: it
 * creates the shared reward effect and sets the caption. OnPopupOpened keeps the callback, turns
 * the effect on and, when the hash carries "QuestInfo", fills the slots from that quest's reward
 * list through SetRewardData and SetRewardUIData. Tapping Button_Transparent closes the popup and
 * reports "Yes", and OnDisable turns the effect off again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using RennoTro;

public class StageQuestGetReward : Stage , IListener
{
	/// <summary>
	/// Quest whose ListQuestReward feeds the slots; it is only replaced when the opening hash has
	/// "QuestInfo", so otherwise the previous quest stays.
	/// </summary>
	QuestInfo iteminfo;
	/// <summary>
	/// Created once in init, switched on at every open and off in OnDisable.
	/// </summary>
	GameObject RewardEffect;
	
	/// <summary>
	/// Ignores every event and always reports it as handled.
	/// </summary>
	bool IListener.HandleEvent(string eventName, object data)
	{
		return true;
	}
	
	/// <summary>
	/// Slot index 0 maps to the "1" frame, icon and count, index 1 to "2", and so on up to index 3.
	/// </summary>
	public Image sp_img_IconItemFrame1			{ get; set; }
	public Image sp_img_ItemImage1			{ get; set; }
	public Text sp_txt_ItemCountDigit1			{ get; set; }
	
	public Image sp_img_IconItemFrame2			{ get; set; }
	public Image sp_img_ItemImage2			{ get; set; }
	public Text sp_txt_ItemCountDigit2			{ get; set; }
	
	public Image sp_img_IconItemFrame3			{ get; set; }
	public Image sp_img_ItemImage3			{ get; set; }
	public Text sp_txt_ItemCountDigit3			{ get; set; }
	
	public Image sp_img_IconItemFrame4			{ get; set; }
	public Image sp_img_ItemImage4			{ get; set; }
	public Text sp_txt_ItemCountDigit4			{ get; set; }

	public Text sp_txt_QuestRewardInfo 			{ get; set; }
	
	public override void init()
	{
		// OnPopupOpened calls SetActive on this object without a null check, so init has to run
		// before the first open.
		RewardEffect = StageLobby.instance.GetEffect_NeedToCommonEffect_Handler(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("QuestRewardEffect"), new Vector3(1, 16, 0), Vector3.one);
		InitText ();
	}

	public override void OnPopupOpened(Hashtable hash, Action<string> callback)
	{
		PopupCallback = callback;
		RewardEffect.SetActive (true);
		// Without the key the slots keep whatever they showed the last time.
		if(hash.ContainsKey("QuestInfo"))
		{
			iteminfo = hash ["QuestInfo"] as QuestInfo;
			SetRewardData();
		}
		BuildUI.Instance.SetCanvasSortOder(this.gameObject.name, false);
	}
	
	public override void OnBtnClickEvent(GameObject go)
	{
		base.OnBtnClickEvent (go);
		
		switch(go.name)
		{
		case "Button_Transparent":
			// The popup is closed before the callback runs.
			StageMgr.instance.CloseCurPopup(true, true);
			if (PopupCallback!=null)
			{
				PopupCallback("Yes");
			}
			break;
		}
	}

	private void SetRewardData()
	{
		// Example: with two rewards, slots 0 and 1 are filled and slots 2 and 3 get null and are
		// hidden; rewards past the fourth are not shown.
		for(int i=0;i<4;i++)
		{
			if(iteminfo.ListQuestReward.Count > i)
			{
				SetRewardUIData(i,iteminfo.ListQuestReward[i]);
			}
			else
			{
				SetRewardUIData(i,null);
			}
		}
	}

	private void SetRewardUIData(int index, QuestRewardInfo rewardinfo)
	{
		ItemInfo iteminfo = null;
		string itemimage = string.Empty;
		if(rewardinfo != null)
		{
			// IsGacha equal to 1 takes the icon from the gacha table, and any other value uses the
			// item table; a missing entry leaves itemimage empty.
			if(rewardinfo.IsGacha == 1)
			{
				GachaInfo gachaiteminfo =  MonoSingleton<GachaTableMgr>.instance.GetGachaInfo(rewardinfo.ItemId);
				if(gachaiteminfo != null)
				{
					itemimage = gachaiteminfo.Icon;
				}
			}
			else
			{
				iteminfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(rewardinfo.ItemId);
				if(iteminfo != null)
				{
					itemimage = iteminfo.Icon;
				}
			}
		}
		switch(index)
		{
		case 0:
			// Frame visibility follows whether a reward exists, so the activeSelf check lets only
			// real rewards reach rewardinfo.Number; an empty icon name leaves the sprite from the
			// previous open in place.
			sp_img_IconItemFrame1.gameObject.SetActive(rewardinfo != null);
			if(sp_img_IconItemFrame1.gameObject.activeSelf == true)
			{
				if(itemimage != string.Empty)
				{
					sp_img_ItemImage1.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemimage);
				}
				sp_txt_ItemCountDigit1.text = rewardinfo.Number.ToString();
			}
			break;
		case 1:
			sp_img_IconItemFrame2.gameObject.SetActive(rewardinfo != null);
			if(sp_img_IconItemFrame2.gameObject.activeSelf == true)
			{
				if(itemimage != string.Empty)
				{
					sp_img_ItemImage2.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemimage);
				}
				sp_txt_ItemCountDigit2.text = rewardinfo.Number.ToString();
			}
			break;
		case 2:
			sp_img_IconItemFrame3.gameObject.SetActive(rewardinfo != null);
			if(sp_img_IconItemFrame3.gameObject.activeSelf == true)
			{
				if(itemimage != string.Empty)
				{
					sp_img_ItemImage3.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemimage);
				}
				sp_txt_ItemCountDigit3.text = rewardinfo.Number.ToString();
			}
			break;
		case 3:
			sp_img_IconItemFrame4.gameObject.SetActive(rewardinfo != null);
			if(sp_img_IconItemFrame4.gameObject.activeSelf == true)
			{
				if(itemimage != string.Empty)
				{
					sp_img_ItemImage4.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemimage);
				}
				sp_txt_ItemCountDigit4.text = rewardinfo.Number.ToString();
			}
			break;
		}
	}
	
	private void InitText()
	{
		// Set once in init, not at every open.
		sp_txt_QuestRewardInfo.text = LocalizationMgr.GetMessage(50016);
	}

	void OnDisable()
	{
		// Guards the case where the object is disabled before init has created the effect.
		if(RewardEffect != null)
		{
			RewardEffect.SetActive (false);
		}
	}
}
