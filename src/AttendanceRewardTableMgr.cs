/*
 * Loads the attendance-reward sheet as a singleton and serves reward lists by reward type and
 * attendance id. LoadData registers with LoadDataMgr, marks the sheet unfinished and requests the
 * rows from WWWData; the callback groups them by type into m_attendanceRewardTable and then marks
 * the sheet finished. The query methods all read that table, so they need a load that delivered at
 * least one row, and GetAttendanceRewardTotalStep also checks that enough rows exist for the step
 * count.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using RennoTro;

public class AttendanceRewardTableMgr : MonoSingleton<AttendanceRewardTableMgr>, ILoadData
{
	/// <summary>
	/// Values in order are Day25 1, Day7 2 and Day28 3; None then takes 4 and MAX 5, so casting the
	/// int 4 in GetAttendanceRewardInfo selects None.
	/// </summary>
	public enum AttendanceRewawrd_Type : int {
        Day25 = 1,

        // <summary>
        // 一週間
        // </summary>
        Day7 = 2,

        // <summary>
        // ４週間
        // </summary>
        Day28 = 3,

        None,

        // <summary>
        // 数
        // </summary>
        MAX

    }

    /// <summary>
    /// Null until a load delivers rows; each list holds the rows of one reward type in sheet order.
    /// </summary>
    private Dictionary<AttendanceRewawrd_Type, List<AttendanceRewardInfo>> m_attendanceRewardTable = null;

	//--------------------------------------------------------
	// MonoSingleton Methods
	//--------------------------------------------------------
	public override void Init()
	{
    }
    public override void Quit()
	{
    }
	
	//--------------------------------------------------------
	// Implement of IContentLoder
	//--------------------------------------------------------
	public void LoadData()
	{
		// Please register the instance to the array of the iContentLoder of LoadDataMgr to start the DataLoad of WebRequest.
		LoadDataMgr.instance.AddToILoadDataList( DataGID.GameDataGID.AttendanceReward, this );
		// Set to false before the request, so the entry reads false until the callback below sets
		// it to true.
		LoadDataMgr.instance.m_DocsLoadComplete[ DataGID.GameDataGID.AttendanceReward.ToString() ] = false; //set docs EOF flag.
		WWWData.RequestReadFromGoogleDrive( (int)DataGID.GameDataGID.AttendanceReward, (WWWData docs) => {
			AttendanceRewardCSV[] recordList =  GameDefine.IsTableEncodedAsJson
											? TangentFramework.Utils.GetInstance_Docs< AttendanceRewardCSV[] >( docs.dataString )
											: TangentFramework.Utils.GetInstance_Docs< AttendanceRewardCSV[] >( docs.Lines );

			// With no rows the table is left as it was, but the finished flag is still set below.
			if( recordList.Length > 0 ) {
        m_attendanceRewardTable = SetAttendanceRewardData( recordList );
			}
			if( LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey( DataGID.GameDataGID.AttendanceReward.ToString() ) ) {
				LoadDataMgr.instance.m_DocsLoadComplete[ DataGID.GameDataGID.AttendanceReward.ToString() ] = true; //set docs EOF flag.
			}
		} );

	}


	public void BeforehandTranslate()
	{
	}

	public void SetInCludeData()
	{
	}

	public void SetGameEvent( CustomNetwork.GameEventInfo info )
	{
	}

	/// <summary>
	/// Rows for one type must be adjacent, because a new list starts whenever the next row's type
	/// string differs. For types A, A, B it stores A→[row0,row1] and B→[row2]; a later run of A
	/// would replace the first A list. The caller guarantees at least one row, since infos[0] is
	/// read first.
	/// </summary>
	private Dictionary<AttendanceRewawrd_Type, List<AttendanceRewardInfo>> SetAttendanceRewardData( AttendanceRewardCSV[] infos )
	{
		List<AttendanceRewardInfo> rewardInfolist = new List<AttendanceRewardInfo>();
		Dictionary<AttendanceRewawrd_Type, List<AttendanceRewardInfo>> dicReward = new Dictionary<AttendanceRewawrd_Type, List<AttendanceRewardInfo>>();
		string bufType = infos[0].Type;
		for ( int i = 0; i < infos.Length; i++ )
		{
			var rewardInfo = new AttendanceRewardInfo( infos[i] );
			rewardInfolist.Add( rewardInfo );
			if ( infos.Length - 1 == i || infos[i + 1].Type != bufType ) {
				// Keyed by the parsed type, so separate runs of different unknown names all write
				// to None and the last run wins.
				dicReward[rewardInfo.Type] = rewardInfolist;
				if ( infos.Length > i + 1 ) {
					rewardInfolist = new List<AttendanceRewardInfo>();
					bufType = infos[i + 1].Type;
				}
			}
		}
		return dicReward;
	}

	/// <summary>
	/// 報酬リストを取得
	/// </summary>
	public List<AttendanceRewardInfo> GetAttendanceRewardList( AttendanceRewawrd_Type type )
	{
    // Returns the stored list itself, not a copy, when the type exists; otherwise it returns a
    // fresh empty list.
    List<AttendanceRewardInfo> infos = new List<AttendanceRewardInfo>();
		if( m_attendanceRewardTable.ContainsKey( type ) ) {
			infos = m_attendanceRewardTable[type];
		}
		return infos;

	}
  
  /// <summary>
  /// 報酬情報を取得
  /// </summary>
  public AttendanceRewardInfo GetAttendanceRewardInfo( int id, int step, int attendanceId = 1)
  {
    List<AttendanceRewardInfo> infos = GetAttendanceRewardInfoList( (AttendanceRewawrd_Type)id, attendanceId );
    return infos.Find( item => item.Step == step );
  }

  /// <summary>
  /// 報酬リストを取得
  /// </summary>
  public List<AttendanceRewardInfo> GetAttendanceRewardInfoList( AttendanceRewawrd_Type type, int attendanceId )
  {
    List<AttendanceRewardInfo> infos = GetAttendanceRewardList( type );
    return infos.FindAll( item => item.AttendanceId == attendanceId );
  }

  /// <summary>
  /// 必要なステップ数取得
  /// </summary>
  public int GetAttendanceRewardTotalStep( AttendanceRewawrd_Type type, int attendanceId = 1 )
  {
    List<AttendanceRewardInfo> infos = GetAttendanceRewardInfoList( type, attendanceId );

		// テーブルのﾄｰﾀﾙをﾁｪｯｸ用
		if ( infos.Count > 0 )
		{
			// Reads TotalStep from the first matching row. For example, TotalStep 7 with 5 rows
			// logs the shortfall and returns 0, while 7 or more rows return 7. No matching rows
			// also gives 0.
			if ( infos.Count < infos[0].TotalStep )
			{
				CLog.Log( string.Format( "not enough AttendanceReward ItemCount TotalStep {0}, ItemCount {1}", infos[0].TotalStep, infos.Count ) );
			} else
			{
				return infos[0].TotalStep;
			}
		}
    return 0;
  }

  public Dictionary<AttendanceRewawrd_Type, List<AttendanceRewardInfo>> GetDataForUnitTesting()
  {
            return m_attendanceRewardTable;
  }

  public void ClearData()
  {
    m_attendanceRewardTable.Clear();
  }

}
