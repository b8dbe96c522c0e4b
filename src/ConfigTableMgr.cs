/*
 * Loads the general config sheet into a map from key to int and answers lookups by key name. Only
 * the Key and Value of each ConfigInfo row are kept; other fields such as EventFactor are dropped.
 */
using System.Collections.Generic;

using UnityEngine;

using RennoTro;

public class ConfigTableMgr : MonoSingleton<ConfigTableMgr>, ILoadData
{
  private Dictionary<string, int> m_configTable = null;
	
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
		LoadDataMgr.instance.AddToILoadDataList( DataGID.GameDataGID.Config, this );
		LoadDataMgr.instance.m_DocsLoadComplete[ DataGID.GameDataGID.Config.ToString() ] = false; //set docs EOF flag.
		WWWData.RequestReadFromGoogleDrive( (int)DataGID.GameDataGID.Config, (WWWData docs) => {
			ConfigInfo[] recordList =  GameDefine.IsTableEncodedAsJson
											? TangentFramework.Utils.GetInstance_Docs< ConfigInfo[] >( docs.dataString )
											: TangentFramework.Utils.GetInstance_Docs< ConfigInfo[] >( docs.Lines );

			if( recordList.Length > 0 ) {
				m_configTable = new Dictionary<string, int>();
				foreach ( var record in recordList ) {
					// A repeated key keeps the value of its last row.
					m_configTable[record.Key] = record.Value;
				}
			}
			if( LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey( DataGID.GameDataGID.Config.ToString() ) ) {
				LoadDataMgr.instance.m_DocsLoadComplete[ DataGID.GameDataGID.Config.ToString() ] = true; //set docs EOF flag.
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

	public int GetConfigData( string key )
  {
    // -1 covers both an unloaded table and an unknown key, so a config entry whose value is -1
    // looks the same as a miss.
    if( m_configTable == null || !m_configTable.ContainsKey( key ) ) { return -1; }

		return m_configTable[key];
  }

  public Dictionary<string, int> GetDataForUnitTesting()
  {
            return m_configTable;
  }

  public void ClearData()
  {
    // Clears in place; afterwards every GetConfigData call returns -1 until the map is refilled.
    m_configTable.Clear();
  }
}
