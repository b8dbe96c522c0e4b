/*
 * Runs the mystery-box result popup. It groups the server's box rewards by box grade, then plays
 * one open effect and one reward list per grade, lowest grade first. OnPopupOpened fills the
 * per-grade dictionaries and GradeList, then starts the first grade. PlayEffect shows the box
 * effect and schedules SetResultReward four seconds later, and a tap can bring that forward. Each
 * confirm press plays the out animation and advances PlayId, then opens the next grade or closes
 * the popup once every grade in GradeList has been shown. A grade value is also the index into the
 * four box objects and animators, and the suffix in effect child names.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using RennoTro;

public class StagePopupResultBoxOpen : Stage, IPointerDownHandler
{
	public UnityEngine.UI.Text sp_txt_BtnTitle { get; set; }
	public GameObject sp_obj_Holder { get; set; }
	public GameObject sp_obj_ResultBox01 { get; set; }
	public GameObject sp_obj_ResultBox02 { get; set; }
	public GameObject sp_obj_ResultBox03 { get; set; }
	public GameObject sp_obj_ResultBox04 { get; set; }
	public GameObject sp_obj_MainView { get; set; }
	public Button sp_btn_ConfirmBtn { get; set; }

	private CustomNetwork.GAMERESULT ResultInfo;
	private List<GameObject> m_BoxObj = new List<GameObject>();
	private List<int> GradeList = new List<int>();
	/// <summary>
	/// Points at the list stored in RewardItem for the grade being shown, not at a copy, so
	/// clearing it also empties that dictionary entry; ItemCountList likewise points into
	/// RewardCount.
	/// </summary>
	private List<int> ItemIdList;
	private List<int> ItemCountList;
	private ListItemManager<ListItemResultRewardItem> m_RewardItemList = new ListItemManager<ListItemResultRewardItem>();
	/// <summary>
	/// Keyed by box grade; each value collects the nonzero item ids of every reward box of that
	/// grade, and RewardCount holds the matching counts.
	/// </summary>
	private Dictionary<int, List<int>> RewardItem = new Dictionary<int, List<int>>();
	private Dictionary<int, List<int>> RewardCount = new Dictionary<int, List<int>>();
	/// <summary>
	/// Index into GradeList of the grade being shown; SetReswardInfo resets it to 0 and
	/// PlayEndAnimation advances it.
	/// </summary>
	private int PlayId;
	private GameObject BoxEffect;
	private GameObject WhilteEffect;
	private Animator ViewAnim;
	private List<GameObject> BoxEffectObj = new List<GameObject>();
	private List<Animator> m_BoxAnimList = new List<Animator>();

	public override void init()
	{
		UIListInit();
		sp_txt_BtnTitle.text = LocalizationMgr.GetMessage(11210);		// 확 인
	}

	public override void OnPopupOpened(Hashtable hash, Action<string> callback)
	{
		this.PopupCallback = callback;
		if (hash.ContainsKey("CustomNetworkResultInfo"))
		{
			ResultInfo = (CustomNetwork.GAMERESULT) hash ["CustomNetworkResultInfo"];
		}

		List<int> gainItemIdList = null;
		if (hash.ContainsKey("GainItemIdList"))
		{
			gainItemIdList = hash ["GainItemIdList"] as List<int>;
		}

		SetReswardInfo (gainItemIdList);
		// Reads GradeList[PlayId] right after SetReswardInfo has reset PlayId to 0, so at least
		// one gained mystery-box grade is expected here.
		PlayEffect (GradeList [PlayId]);
		BuildUI.Instance.SetCanvasSortOder(this.gameObject.name, false);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// A tap while the gacha effect is still animating skips it: the effects are stopped and
		// hidden, and the pending delayed SetResultReward is cancelled and run at once, so the
		// list is not built twice.
		if (MonoSingleton<PlayerData>.instance.IsAnimationing() == true)
		{
			MonoSingleton<PlayerData> .instance.StopGachaEffect();
			BoxEffect.SetActive(false);
			WhilteEffect.SetActive(false);
			for(int i = 0; i < BoxEffectObj.Count; i++)
			{
				BoxEffectObj[i].SetActive(false);
			}
			CancelInvoke ("SetResultReward");
			SetResultReward ();
		}
	}

	public override void OnBtnClickEvent(GameObject go)
	{
		base.OnBtnClickEvent (go);

		switch (go.name)
		{
		case "sp_btn_ConfirmBtn":
			// The callback fires right away with "No", not after the out animation; the coroutine
			// then moves on to the next grade or closes the popup.
			StartCoroutine(PlayEndAnimation());
			if (PopupCallback != null)
			{
				PopupCallback ("No");
			}
			break;
		}
	}

	private void UIListInit()
	{
		// m_BoxObj and m_BoxAnimList are filled in the same order, so a grade value from 0 to 3
		// picks the matching box object and its Animator.
		m_BoxObj.Add (sp_obj_ResultBox01);
		m_BoxObj.Add (sp_obj_ResultBox02);
		m_BoxObj.Add (sp_obj_ResultBox03);
		m_BoxObj.Add (sp_obj_ResultBox04);

		ViewAnim = sp_obj_MainView.GetComponent<Animator> ();
		m_BoxAnimList.Add(sp_obj_ResultBox01.GetComponent<Animator>());
		m_BoxAnimList.Add(sp_obj_ResultBox02.GetComponent<Animator>());
		m_BoxAnimList.Add(sp_obj_ResultBox03.GetComponent<Animator>());
		m_BoxAnimList.Add(sp_obj_ResultBox04.GetComponent<Animator>());
	}

	private void SetResultReward()
	{
		// Shows the box object at the current grade's index; the guard compares PlayId, not the
		// grade, against the four boxes.
		if (PlayId < m_BoxObj.Count)
		{
			m_BoxObj [GradeList [PlayId]].SetActive (true);
			sp_obj_MainView.SetActive (true);
		}

		List<int> itemlist = new List<int> ();
		List<int> itemcount = new List<int> ();

		// Merges repeated item ids and sums their counts: ids [5, 7, 5] with counts [1, 2, 3] give
		// ids [5, 7] with counts [4, 2].
		for(int i = 0; i < ItemIdList.Count; i++)
		{
			if (itemlist.Contains (ItemIdList [i]))
			{
				int index = itemlist.FindIndex (item => item == ItemIdList[i]);
				itemcount [index] += ItemCountList [i];
			}
			else
			{
				itemlist.Add (ItemIdList [i]);
				itemcount.Add (ItemCountList [i]);
			}
		}

		for(int i = 0; i < itemlist.Count; i++)
		{
			// Row views are reused across grades; a new one is created under sp_obj_Holder only
			// when there are fewer rows than distinct items.
			if (m_RewardItemList.GetList ().Count <= i)
				m_RewardItemList.Add (sp_obj_Holder, typeof(ListItemResultRewardItem).Name);

			ItemInfo itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(itemlist[i]);
			m_RewardItemList.GetList()[i].SetInfo(itemInfo, itemcount[i]);
		}

		// Hides rows left over from an earlier grade that had more items.
		for(int i = itemlist.Count; i < m_RewardItemList.GetList ().Count; i++)
		{
			m_RewardItemList.GetList()[i].gameObject.SetActive (false);
		}
		// Confirm stays disabled from PlayEffect until this point, so the player cannot advance
		// before the rewards are listed.
		sp_btn_ConfirmBtn.interactable = true;
	}

	/// <summary>
	/// Appends the nonzero entries of temp to listtemp in place and returns that same list, so for
	/// a grade already present the dictionary's list grows directly.
	/// </summary>
	private List<int> ConvertList(List<int> listtemp, int[] temp)
	{
		for(int i = 0; i < temp.Length; i++)
		{
			if (temp[i] != 0)
			{
				listtemp.Add (temp [i]);
			}
		}
		return listtemp;
	}

	/// <summary>
	/// For each reward item whose table entry is a Treasure, reports its count to the quest
	/// behavior tracker under the treasure-collect condition; temp and count are read at the same
	/// index.
	/// </summary>
	private void GetTreasureItemid(int[] temp, int[] count)
	{
		for (int i = 0; i < temp.Length; i++)
		{
			ItemInfo itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData (temp [i]);
			if (itemInfo.ItemType == ItemTableMgr.ItemInfo_ItemType.Treasure)
			{
				MonoSingleton<OngoingGameDataMgr> .instance.AddUserBehavior (QuestTableMgr.PostconditionType.CollectCount_Treasures, count[i], itemInfo.ItemId);
			}
		}
	}

	private void SetReswardInfo(List<int> gainItemId)
	{
		// ItemIdList is null only before the first open; on a reopen, it and the other per-open
		// state are cleared before being rebuilt.
		if (ItemIdList != null)
		{
			ItemIdList.Clear ();
			ItemCountList.Clear();
			RewardItem.Clear ();
			RewardCount.Clear ();
			GradeList.Clear ();
		}

		// Both effect objects are fetched once and kept for later opens.
		if (BoxEffect == null)
		{
			BoxEffect = StageLobby.instance.GetEffect_NeedToCommonEffect_Handler("UI_Box_ingame", new Vector3(1, 14.6f, 0), new Vector3(5, 5, 5));
			WhilteEffect = StageLobby.instance.GetEffect_NeedToCommonEffect_Handler("FX_white_out_ingame", new Vector3(0, 9.7f, 0), Vector3.one);
		}

		List<ItemInfo> info = MonoSingleton<ItemTableMgr>.instance.GetItemInfoListByInGameItemType (TomInGameObject.TYPE.MysteryBox);

		for(int i = 0; i < ResultInfo.getrewardrandomboxs.Length; i++)
		{
			// A box's GachaId is parsed as an item id, and that item's Grade decides which grade
			// bucket receives the box's rewards.
			ItemInfo isucess = MonoSingleton<ItemTableMgr>.instance.GetItemData (int.Parse(ResultInfo.getrewardrandomboxs [i].GachaId));
			int index = GradeList.FindIndex (item => item == isucess.Grade);
			int[] ItemIdtemp = TangentFramework.Utils.ConvertToIntList(ResultInfo.getrewardrandomboxs [i].ItemId);
			int[] ItemCounttemp = TangentFramework.Utils.ConvertToIntList(ResultInfo.getrewardrandomboxs [i].Count);
			List<int> itemIdList = new List<int>();
			List<int> itemCountList = new List<int>();

			if (!RewardItem.ContainsKey (isucess.Grade))
			{
				RewardItem.Add (isucess.Grade, ConvertList(itemIdList, ItemIdtemp));
				RewardCount.Add (isucess.Grade, ConvertList(itemCountList, ItemCounttemp));
			}
			else
			{
				ConvertList (RewardItem [isucess.Grade], ItemIdtemp);
				ConvertList (RewardCount [isucess.Grade], ItemCounttemp);
			}

			GetTreasureItemid (ItemIdtemp, ItemCounttemp);
		}

		// GradeList comes from the gained item ids, not from the reward boxes: it gets the grade
		// of each mystery-box item whose id appears in gainItemId, once per grade.
		if (gainItemId != null)
		{
			for(int i = 0; i < info.Count; i++)
			{
				int index = gainItemId.FindIndex (item => item == info[i].ItemId);
				if (index > -1)
				{
					if (GradeList.FindIndex (item => item == info [i].Grade) == -1)
					{
						GradeList.Add (info [i].Grade);
					}
				}
			}
		}

		// Ascending order, so lower grades are shown first; the comparer never reports equality,
		// and GradeList holds no duplicates.
		GradeList.Sort((a, b) => {return (a < b ? -1 : 1);});
		PlayId = 0;
	}

	private void PlayEffect(int Id)
	{
		BoxEffectObj.Clear ();
		sp_btn_ConfirmBtn.interactable = false;
		// Effect parts are looked up by grade with a 1-based suffix: grade 0 selects children
		// ending in 1, and grade 2 those ending in 3.
		GameObject copy_effect_objectc1  = BoxEffect.transform.FindChild ("UI_box_ingame/Dummy002/Dummy003/UI_box_basic_up" +              (Id + 1)).gameObject;
		GameObject copy_effect_objectc2  = BoxEffect.transform.FindChild ("UI_box_ingame/Dummy002/Dummy004/UI_box_basic_skull" +           (Id + 1)).gameObject;
		GameObject copy_effect_objectc3  = BoxEffect.transform.FindChild ("UI_box_ingame/Dummy002/Dummy005/UI_box_basic_handle" +          (Id + 1)).gameObject;
		GameObject copy_effect_objectc4  = BoxEffect.transform.FindChild ("UI_box_ingame/Dummy002/Dummy006/UI_box_basic_skull_R" +        (Id + 1)).gameObject;
		GameObject copy_effect_objectc5  = BoxEffect.transform.FindChild ("UI_box_ingame/Dummy002/Dummy007/UI_box_basic_skull_L" +        (Id + 1)).gameObject;
		GameObject copy_effect_objectc6  = BoxEffect.transform.FindChild ("UI_box_ingame/Dummy002/Dummy008/UI_box_basic_gold" +           (Id + 1)).gameObject;
		GameObject copy_effect_objectc7  = BoxEffect.transform.FindChild ("UI_box_ingame/Dummy002/UI_box_basic_down" +                    (Id + 1)).gameObject;
		BoxEffectObj.Add (copy_effect_objectc1);
		BoxEffectObj.Add (copy_effect_objectc2);
		BoxEffectObj.Add (copy_effect_objectc3);
		BoxEffectObj.Add (copy_effect_objectc4);
		BoxEffectObj.Add (copy_effect_objectc5);
		BoxEffectObj.Add (copy_effect_objectc6);
		BoxEffectObj.Add (copy_effect_objectc7);

		for(int i = 0; i < BoxEffectObj.Count; i++)
		{
			BoxEffectObj [i].SetActive (true);
		}

		// The gacha effect runs, and the reward lists switch to this grade, only when rewards were
		// recorded for it.
		if (RewardItem.ContainsKey (Id))
		{
			ItemIdList = RewardItem [Id];
			ItemCountList = RewardCount [Id];

			MonoSingleton<PlayerData>.instance.GachaEffectStart (BoxEffect, WhilteEffect, null, Id, null, BoxEffectObj, false);
		}

		// SetResultReward runs after four seconds unless a tap in OnPointerDown cancels the call
		// and runs it sooner.
		Invoke ("SetResultReward", 4f);
	}

	private IEnumerator PlayEndAnimation()
	{
		sp_btn_ConfirmBtn.interactable = false;
		// Builds the out-state name: grade 0 gives "ResultBox_out" and grade 2 gives
		// "ResultBox3_out".
		string AnimName = "ResultBox";
		if (GradeList[PlayId] != 0)
			AnimName += (GradeList [PlayId] + 1);
		AnimName += "_out";

		m_BoxAnimList[GradeList [PlayId]].Play (AnimName);
		ViewAnim.Play("ResultBoxPopUp_ani_out");
		// Waits for the length of the view Animator's current state before hiding the box and the
		// view.
		yield return new WaitForSeconds (ViewAnim.GetCurrentAnimatorStateInfo(0).length);
		m_BoxAnimList[GradeList [PlayId]].gameObject.SetActive (false);
		sp_obj_MainView.SetActive (false);

		PlayId++;
		// After the last grade, marks the gacha effect as finished and closes the popup; otherwise
		// the next grade's effect starts.
		if (PlayId == GradeList.Count)
		{
			MonoSingleton<PlayerData>.instance.IsEndGachaEffect = true;
			MonoSingleton<RennoTro.StageMgr>.instance.CloseCurPopup (true, true);
		}
		else
		{
			PlayEffect (GradeList [PlayId]);
		}
	}
}
