/*
 * Turns one attendance-reward row into a typed record: the type name becomes an enum value and the
 * gacha flag a bool, while ids and step counts are copied as they are.
 */
using UnityEngine;
using System;

public class AttendanceRewardInfo {

	// <summary>
	// 報酬タイプ
	// </summary>
	public AttendanceRewardTableMgr.AttendanceRewawrd_Type	Type;

	// <summary>
	// AttendanceId
	// </summary>
	public int 		AttendanceId;

	// <summary>
	// 総日数
	// </summary>
	public int TotalStep;

	// <summary>
	// 日
	// </summary>
	public int 		Step;

	// <summary>
	// ItemId
	// </summary>
	public int 		ItemId;

	// <summary>
	// Value
	// </summary>
	public int 		Value;

	// <summary>
	// 抽選
	// </summary>
	public bool IsGacha;


	public AttendanceRewardInfo( AttendanceRewardCSV csvinfo )
	{
		// Any type name that IsEnumParseName rejects becomes None, so all unknown names from the
		// sheet end up under that one type.
		if( TangentFramework.Utils.IsEnumParseName( typeof(AttendanceRewardTableMgr.AttendanceRewawrd_Type), csvinfo.Type ) ) {
			Type = (AttendanceRewardTableMgr.AttendanceRewawrd_Type)Enum.Parse( typeof(AttendanceRewardTableMgr.AttendanceRewawrd_Type), csvinfo.Type );
		} else {
			Type = AttendanceRewardTableMgr.AttendanceRewawrd_Type.None;
		}

		AttendanceId	= csvinfo.AttendanceId;
		TotalStep	= csvinfo.TotalStep;
		Step		= csvinfo.Step;
		ItemId		= csvinfo.ItemId;
		Value		= csvinfo.Value;
		// Only the value 1 counts as a gacha reward; 0, 2 or any other number gives false.
		IsGacha		= ( csvinfo.IsGacha == 1 ) ? true : false;
	}
}
