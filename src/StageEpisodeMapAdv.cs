/*
 * Lists every episode from the episode table as reusable list items and shows a reward item popup
 * on request. OnPopupOpened asks for the player's episode best scores. Only when that request
 * succeeds does it select the current episode, build the list, set the canvas order and read the
 * popup options from the hash. init stores MoreItemOpen in the static m_OpenRewardPopup, so other
 * code can open the reward popup without a reference to this stage.
 */
using RennoTro;
using System;
using System.Collections;
using System.Collections.Generic;
using static TangentFramework.HttpNetwork;
using UnityEngine;
using UnityEngine.UI;

public class StageEpisodeMapAdv : RennoTro.Stage
{
	public delegate void OpenRewardPopup(List<ItemInfo> info);

	private int SelectEpisordId;

	private ListItemManager<ListItemEpisode> m_EpisodeList = new ListItemManager<ListItemEpisode>();

	private ListItemManager<ListItemRewardItem> m_RewardItemList = new ListItemManager<ListItemRewardItem>();

	public static bool returnStageAdventureRun;

	public static OpenRewardPopup m_OpenRewardPopup = null;

	private string openPopupType = string.Empty;

	public GameObject sp_obj_EpisodeBtnHolder
	{
		get;
		set;
	}

	public Text sp_txt_BtnTitle
	{
		get;
		set;
	}

	public Text sp_txt_Title
	{
		get;
		set;
	}

	public GameObject sp_obj_RewardPopup
	{
		get;
		set;
	}

	public GameObject sp_obj_RewardItemHolder
	{
		get;
		set;
	}

	public override void init()
	{
		StageLobby.instance.SetTitleFont(sp_txt_Title);
		m_OpenRewardPopup = MoreItemOpen;
		sp_txt_Title.text = LocalizationMgr.GetMessage(10705);
		sp_txt_BtnTitle.text = LocalizationMgr.GetMessage(11210);
	}

	public override void OnPopupOpened(Hashtable hash, Action<string> callback)
	{
		PopupCallback = callback;
		MonoSingleton<PlayerDataMgr>.instance.GetMyEpisodeBestScore(delegate(Packet p, bool success)
		{
			// On failure nothing is rebuilt, so the list keeps what it showed before.
			if (success)
			{
				SelectEpisordId = MonoSingleton<PlayerData>.instance.CurEpisodeID;
				AddEpisode();
				BuildUI.Instance.SetCanvasSortOder(base.gameObject.name);
				openPopupType = string.Empty;
				// openPopupType is set only for the value "RewardPopup", and any other type leaves
				// it empty.
				if (hash != null && hash.ContainsKey("Type") && hash["Type"].Equals("RewardPopup"))
				{
					openPopupType = hash["Type"].ToString();
				}
				returnStageAdventureRun = false;
				// The static flag is reset on each successful open and set only when the key holds
				// a non-empty value, so a previous open's value does not carry over.
				if (hash != null && hash.ContainsKey("returnAdventureRunLobby") && hash["returnAdventureRunLobby"].ToString() != string.Empty)
				{
					returnStageAdventureRun = true;
				}
			}
		});
	}

	protected override void setVariable()
	{
	}

	public override void OnBtnClickEvent(GameObject go)
	{
		base.OnBtnClickEvent(go);
		switch (go.name)
		{
		case "Button_Back":
			MonoSingleton<StageMgr>.instance.CloseCurPopup(true, false);
			if (PopupCallback != null)
			{
				PopupCallback("No");
			}
			break;
		case "Button_Confirm":
			sp_obj_RewardPopup.SetActive(false);
			break;
		}
	}

	private void AddEpisode()
	{
		int num = 0;
		foreach (EpisodeInfo value in MonoSingleton<EpisodeTableMgr>.instance.GetEpisodeList().Values)
		{
			// Items are created only when the pool is shorter than the episode count, and existing
			// ones are reused: 3 pooled items and 5 episodes adds 2.
			if (m_EpisodeList.GetList().Count <= num)
			{
				m_EpisodeList.Add(sp_obj_EpisodeBtnHolder, "ListItemEpisode");
			}
			m_EpisodeList.GetList()[num].Set(value);
			num++;
		}
		// Pooled items beyond the episode count are cleared rather than removed: 5 pooled items
		// and 3 episodes clears indices 3 and 4.
		for (int i = num; i < m_EpisodeList.GetList().Count; i++)
		{
			m_EpisodeList.GetList()[i].Clear();
		}
	}

	private void MoreItemOpen(List<ItemInfo> info)
	{
		int i;
		for (i = 0; i < info.Count; i++)
		{
			if (m_RewardItemList.GetList().Count <= i)
			{
				m_RewardItemList.Add(sp_obj_RewardItemHolder, "ListItemRewardItem");
			}
			m_RewardItemList.GetList()[i].setInfo(info[i]);
		}
		// i now equals info.Count, so only the pooled items past the new reward list are cleared.
		int count = m_RewardItemList.GetList().Count;
		for (; i < count; i++)
		{
			m_RewardItemList.GetList()[i].Clear();
		}
		sp_obj_RewardPopup.SetActive(true);
		MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.ShowObtainableItems, 1L, 0, string.Empty);
	}

	private void OnDisable()
	{
		// Hides the reward popup whenever the stage is disabled, so it is not still open the next
		// time the stage is shown.
		if (sp_obj_RewardPopup != null)
		{
			sp_obj_RewardPopup.SetActive(false);
		}
	}
}
