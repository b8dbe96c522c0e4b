/*
 * Fills an attendance popup. Init sets the localized labels, builds one list row per reward entry
 * for the player's current attendance id, and shows the received-reward count. It then copies that
 * count into the "GetAttendance" preference. Opening the popup stores the callback and adjusts the
 * canvas sort order, and the "Close" button closes the popup and reports "No" to that callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using RennoTro;

public class StageAttendance : Stage {

	private ListItemManager<ListItemAttendance> m_DayList = new ListItemManager<ListItemAttendance>();
	public Text sp_txt_Title { get; set; }

	public Text sp_txt_DayInfo { get; set;}

	public Text sp_txt_Daycount { get; set; }

	public GameObject sp_obj_Holder { get; set; }

	public Text sp_txt_TouchInfo { get; set; }

	public override void init ()
	{
		LocalInit ();
		SettingDayList ();
		// The preference is written only when it differs, so after init it always equals the
		// player's current received-reward count.
		if (PlayerPrefs.GetInt ("GetAttendance") != MonoSingleton<PlayerData>.instance.m_AttendanceReceiveRewardCount) {
			PlayerPrefs.SetInt("GetAttendance",MonoSingleton<PlayerData>.instance.m_AttendanceReceiveRewardCount); // 출석을 성공했다는 것을 알려주기 위해
		}
	}
	public override void OnPopupOpened (System.Collections.Hashtable hash, Action<string> callback)
	{
		PopupCallback = callback;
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
		case "Close": MonoSingleton<StageMgr>.instance.CloseCurPopup(true,false); if(PopupCallback != null){PopupCallback("No");} break;
		}
	}
		
	private void LocalInit()
	{
		this.sp_txt_Title.text = LocalizationMgr.GetMessage (11404);
		this.sp_txt_DayInfo.text = LocalizationMgr.GetMessage (11405);
		this.sp_txt_TouchInfo.text = LocalizationMgr.GetMessage (11406);
	}

	/// <summary>
	/// Index always equals i, and rows are reused. A row is added from the holder only when the
	/// list is shorter than the index being filled. Example: with 3 existing rows and 5 reward
	/// entries, rows 0 to 2 are refilled in place and two rows are added.
	/// </summary>
	private void SettingDayList()
	{
		int maxAttendanceId = MonoSingleton<PlayerData>.instance.m_AttendanceId;
		int MaxRewawrdCount = MonoSingleton<AttendanceRewardTableMgr>.instance.GetAttendanceRewardTotalStep(AttendanceRewardTableMgr.AttendanceRewawrd_Type.Day25, maxAttendanceId);
		// When the total step count is zero or less, no rows are touched and only the day count
		// text is set.
		if (MaxRewawrdCount > 0) {
			int Index = 0;
			List<AttendanceRewardInfo> vec = MonoSingleton<AttendanceRewardTableMgr>.instance.GetAttendanceRewardInfoList (AttendanceRewardTableMgr.AttendanceRewawrd_Type.Day25, maxAttendanceId);
			for(int i = 0; i < vec.Count; i++)
			{
				if(m_DayList.GetList().Count <= Index)
				{
					m_DayList.Add(sp_obj_Holder,"ListItemAttendance");
				}
				m_DayList.GetList()[Index].SettingRewardInfo(vec[i],Index);
				Index += 1;
			}
		}
		sp_txt_Daycount.text = MonoSingleton<PlayerData>.instance.m_AttendanceReceiveRewardCount.ToString ();
	}
}
