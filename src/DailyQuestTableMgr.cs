/*
 * Loads the daily quest sheet into a map from id to DailyQuestInfo. The DailyQuestInfo constructor
 * parses the date string with Convert.ToDateTime and turns the quest id list into an int array.
 * Apart from the load, the map is exposed only as the raw dictionary through
 * GetDataForUnitTesting.
 */
using System.Collections.Generic;

using UnityEngine;
using RennoTro;

// <summary>
// 毎日のクエストのマネージャー
// </summary>
public class DailyQuestTableMgr : MonoSingleton<DailyQuestTableMgr>, ILoadData
{
	/// <summary>
	/// Null until a load delivers rows; each load that returns rows replaces it with a new map.
	/// </summary>
	private Dictionary<int,DailyQuestInfo> m_dailyQuestTable = null;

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
		LoadDataMgr.instance.AddToILoadDataList( DataGID.GameDataGID.DailyQuest, this );
		LoadDataMgr.instance.m_DocsLoadComplete[ DataGID.GameDataGID.DailyQuest.ToString() ] = false; //set docs EOF flag.
		WWWData.RequestReadFromGoogleDrive( (int)DataGID.GameDataGID.DailyQuest, (WWWData docs) => {
			DailyQuestCSV[] recordList =  GameDefine.IsTableEncodedAsJson
											? TangentFramework.Utils.GetInstance_Docs< DailyQuestCSV[] >( docs.dataString )
											: TangentFramework.Utils.GetInstance_Docs< DailyQuestCSV[] >( docs.Lines );

			if( recordList.Length > 0 ) {
				m_dailyQuestTable = new Dictionary<int, DailyQuestInfo>();
				foreach( var record in recordList ) {
					// Keyed by Id, so a duplicate Id keeps its last row. A date string that
					// Convert.ToDateTime cannot parse throws here, inside the callback, before the
					// finished flag is set.
					m_dailyQuestTable[ record.Id ] = new DailyQuestInfo( record );
				}
			}
			if( LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey( DataGID.GameDataGID.DailyQuest.ToString() ) ) {
				LoadDataMgr.instance.m_DocsLoadComplete[ DataGID.GameDataGID.DailyQuest.ToString() ] = true; //set docs EOF flag.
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

  public Dictionary<int, DailyQuestInfo> GetDataForUnitTesting()
  {
            return m_dailyQuestTable;
  }

  public void ClearData()
  {
    // Clears in place, leaving an empty, non-null map.
    m_dailyQuestTable.Clear();
  }
}
