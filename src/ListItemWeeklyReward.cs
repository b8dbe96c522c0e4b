/*
 * A weekly ranking reward row. Set stores the ranking entry, writes the place text and fills two
 * reward slots, and OnListItemActivated reruns Set with the stored entry. Total rankings show raw
 * or hundredths-scaled bounds; other rankings show a single place, the minimum alone, or a min~max
 * range.
 */
using RennoTro;
using UnityEngine;
using UnityEngine.UI;

public class ListItemWeeklyReward : ListItem
{
	private RankingInfo m_info;

	public Text sp_txt_Place
	{
		get;
		set;
	}

	public Image sp_img_RewardIcon
	{
		get;
		set;
	}

	public Text sp_txt_RewardCount
	{
		get;
		set;
	}

	public Image sp_img_Reward2Icon
	{
		get;
		set;
	}

	public Text sp_txt_Reward2Count
	{
		get;
		set;
	}

	public override void init()
	{
	}

	public override void OnListItemActivated()
	{
		Set(m_info);
	}

	public override void OnBtnClickEvent(GameObject go)
	{
	}

	public void Set(RankingInfo info)
	{
		m_info = info;
		if (!(sp_txt_Place != null))
		{
			// With the text field unbound, only the entry is stored, so the next activation draws
			// it.
			return;
		}
		// Total-ranking bounds are either raw (10919) or stored in hundredths: MinValue 150 shows 1.5 with
		// 10929, and 200 shows 2 with the whole-number message 10931. A zero minimum shows the
		// upper bound alone.
		if (m_info.Type == RankingTableMgr.RankingType.Total)
		{
			string empty = string.Empty;
			int num = 0;
			float num2 = m_info.MinValue;
			float num3 = m_info.MaxValue;
			if (m_info.MinValueCalcMethod == RankingTableMgr.RankMethod.Absolute)
			{
				num = 10919;
			}
			else
			{
				num = 10929;
				num2 = m_info.MinValue * 0.01f;
				if (num2 == Mathf.Round(num2))
				{
					num = 10931;
				}
			}
			empty = LocalizationMgr.GetMessage(num, num2);
			if (m_info.MaxValueCalcMethod == RankingTableMgr.RankMethod.Absolute)
			{
				num = 10919;
			}
			else
			{
				num = 10929;
				num3 = m_info.MaxValue * 0.01f;
				if (num3 == Mathf.Round(num3))
				{
					num = 10931;
				}
			}
			if (m_info.MinValue == 0)
			{
				sp_txt_Place.text = LocalizationMgr.GetMessage(num, num3);
			}
			else
			{
				sp_txt_Place.text = empty + " ~ " + LocalizationMgr.GetMessage(num, num3);
			}
		}
		else if (m_info.MinValue == m_info.MaxValue || m_info.MinValue == 0)
		{
			// Equal bounds or a zero minimum show only the maximum; for example, 3~3 shows place
			// 3.
			sp_txt_Place.text = LocalizationMgr.GetMessage(10919, m_info.MaxValue);
		}
		else if (m_info.MaxValue >= (float)MonoSingleton<ConfigTableMgr>.instance.GetConfigData("FriendRankingRewardMax"))
		{
			// When the maximum reaches FriendRankingRewardMax, only the minimum is filled in.
			// Client version 3 and above uses one message; older versions combine 10920 with the
			// text of 10923.
			if (GameDefine.Version_Client >= 3)
			{
				sp_txt_Place.text = LocalizationMgr.GetMessage(10939, m_info.MinValue);
			}
			else
			{
				sp_txt_Place.text = LocalizationMgr.GetMessage(10920, m_info.MinValue, LocalizationMgr.GetMessage(10923));
			}
		}
		else
		{
			sp_txt_Place.text = LocalizationMgr.GetMessage(10920, m_info.MinValue, m_info.MaxValue);
		}
		foreach (RankingRewawrdInfo item in m_info.ListRankingReward)
		{
			// Coin rewards fill the first slot and Medal rewards the second. Other item types are
			// skipped, and a later reward of the same type overwrites an earlier one.
			switch (MonoSingleton<ItemTableMgr>.instance.GetItemData(item.ItemId).ItemType)
			{
			case ItemTableMgr.ItemInfo_ItemType.Coin:
				sp_txt_RewardCount.text = item.Number.ToString();
				sp_img_RewardIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<ItemTableMgr>.instance.GetItemData(item.ItemId).Icon);
				break;
			case ItemTableMgr.ItemInfo_ItemType.Medal:
				sp_txt_Reward2Count.text = item.Number.ToString();
				sp_img_Reward2Icon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<ItemTableMgr>.instance.GetItemData(item.ItemId).Icon);
				break;
			}
		}
	}

	public void OnOff(bool setActive)
	{
		base.gameObject.SetActive(setActive);
	}
}
