/*
 * A row for one attendance reward. SettingRewardInfo stores the reward and its index and fills the
 * icon, count and day text. OnListItemActivated replays that and marks the row received when its
 * index is below the player's received count. It also plays the check mark on the newest received
 * row.
 */
using RennoTro;
using UnityEngine;
using UnityEngine.UI;
using static TangentFramework.HttpNetwork;

public class ListItemAttendance : ListItem
{
	
	private AttendanceRewardInfo rewardinfo;

	private Animator CheckMackAnim;
	
	private int _index;

	public Image sp_img_Icon
	{
		get;
		set;
	}

	public Text sp_txt_Count
	{
		get;
		set;
	}

	public Text sp_txt_Day
	{
		get;
		set;
	}

	public GameObject sp_obj_Received
	{
		get;
		set;
	}
	
	public Image sp_img_CharIcon
	{
		get;
		set;
	}
	
	public GameObject sp_obj_CheckMark
	{
		get;
		set;
	}

	public override void init()
	{
		CheckMackAnim = sp_obj_CheckMark.GetComponent<Animator>();
	}

	public override void OnListItemActivated()
	{
		SettingRewardInfo(rewardinfo, _index);
		// With a received count of 3, rows 0 to 2 show as received and row 2 plays the animation.
		if (_index < MonoSingleton<PlayerData>.instance.m_AttendanceReceiveRewardCount)
		{
			IsActiveReward(true);
		}
		if (_index == MonoSingleton<PlayerData>.instance.m_AttendanceReceiveRewardCount - 1)
		{
			PlayAnimation();
		}
	}

	public void SettingRewardInfo(AttendanceRewardInfo info, int id)
	{
		rewardinfo = info;
		_index = id;
		// Without a bound icon, only the reward and index are stored.
		if (sp_img_Icon == null)
		{
			return;
		}
		bool flag = false;		
		if (!info.IsGacha)
		{
			ItemInfo itemData = MonoSingleton<ItemTableMgr>.instance.GetItemData(info.ItemId);
			// Item ids from 150001 to 200000 use the character icon and hide the normal icon.
			// Gacha rewards and other items use the normal icon.
			if (info.ItemId >= 150001 && info.ItemId < 200001)
			{
				sp_img_CharIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemData.Icon);
				flag = true;
			}
			else
			{
				sp_img_Icon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemData.Icon);
				flag = false;
			}
		}
		else
		{
			GachaInfo gachaInfo = MonoSingleton<GachaTableMgr>.instance.GetGachaInfo(info.ItemId);
			sp_img_Icon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(gachaInfo.Icon);
		}
		sp_img_Icon.gameObject.SetActive(!flag);
		sp_img_CharIcon.gameObject.SetActive(flag);
		sp_txt_Count.text = info.Value.ToString();
		// The day label comes from message 11407 formatted with the reward's step.
		sp_txt_Day.text = LocalizationMgr.GetMessage(11407, info.Step);
	}

	public void IsActiveReward(bool IsActive)
	{
		sp_obj_Received.SetActive(IsActive);
	}

	public void PlayAnimation()
	{
		// The animator stays null until init runs, or when the check mark has no Animator, and
		// then nothing plays.
		if (CheckMackAnim != null)
		{
			CheckMackAnim.Play("AttendanceMark");
		}
	}
}
