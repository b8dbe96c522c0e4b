/*
 * Loads the portal change table and serves its rows by id. LoadData registers the manager with
 * LoadDataMgr and marks the document incomplete. In the request callback it converts each
 * PortalChangeSystemCSV row into a PortalChangeSystemInfo stored under its PortalChangeSystemId,
 * then marks the document complete. GetPortalChangeSystemData reads that dictionary, so it needs
 * the callback to have run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TangentFramework;
using RennoTro;

public class PortalChangeSystemCSV 
{
	public int		PortalChangeSystemId;
	public string	Type;
	public int		Value;
	public int		AbleReduceValue;
}

public class PortalChangeSystemInfo
{
	public int											PortalChangeSystemId;
	public PortalChangeSystemTableMgr.Type 				Type;
	public int											Value;
	public bool											AbleReduceValue;

	public PortalChangeSystemInfo( PortalChangeSystemCSV csvinfo )
	{
		PortalChangeSystemId	= csvinfo.PortalChangeSystemId;
		// Type text that is not a member name of Type falls back to None instead of throwing.
		if( Utils.IsEnumParseName(typeof(PortalChangeSystemTableMgr.Type), csvinfo.Type)  )
		{
			Type = (PortalChangeSystemTableMgr.Type)System.Enum.Parse( typeof(PortalChangeSystemTableMgr.Type), csvinfo.Type );
		}
		else
		{
			Type = PortalChangeSystemTableMgr.Type.None;
		}
		Value					= csvinfo.Value;
		// Any positive number means true; 0 and negative numbers mean false.
		AbleReduceValue			= ( csvinfo.AbleReduceValue > 0 ? true : false );	
	}
}

public class PortalChangeSystemTableMgr : MonoSingleton<PortalChangeSystemTableMgr>, ILoadData
{
	/// <summary>
	/// None is the value given to type text that does not parse.
	/// </summary>
	public enum Type
	{
		Hp,
		Time,
		Fixed,
		None
	}

	private Dictionary<int, PortalChangeSystemInfo>	m_PortalChangeSystemTable;

	public override void Init()
	{
	}

	public override void Quit()
	{
	}

	public void LoadData()
	{
		MonoSingleton<LoadDataMgr>.instance.AddToILoadDataList( DataGID.GameDataGID.PortalChangeSystem, this );
		MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete[DataGID.GameDataGID.PortalChangeSystem.ToString()] = false;
		WWWData.RequestReadFromGoogleDrive( (int)DataGID.GameDataGID.PortalChangeSystem, delegate( WWWData docs ) 
      		{
				PortalChangeSystemCSV[] data;
				if( GameDefine.IsTableEncodedAsJson )
					data = Utils.GetInstance_Docs<PortalChangeSystemCSV[]>(docs.dataString);
				else
					data = Utils.GetInstance_Docs<PortalChangeSystemCSV[]>(docs.Lines);

				// Empty data keeps the old dictionary. Otherwise the dictionary is rebuilt, and
				// when an id repeats, the last row with that id wins.
				if( data.Length > 0 )
				{
					m_PortalChangeSystemTable = new Dictionary<int, PortalChangeSystemInfo>();
					for( int i = 0; i < data.Length; ++i )
					{
						PortalChangeSystemCSV	csvinfo	= data[i];
						m_PortalChangeSystemTable[csvinfo.PortalChangeSystemId] = new PortalChangeSystemInfo( csvinfo );
					}
				}

				if(MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.PortalChangeSystem.ToString()))
					MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete[DataGID.GameDataGID.PortalChangeSystem.ToString()]	= true;
			});
	}
	
	public void BeforehandTranslate(){ }

	public void SetInCludeData()
	{
	}

	public void SetGameEvent( CustomNetwork.GameEventInfo info )
	{
	}

	public void ClearData()
	{
	}

	public PortalChangeSystemInfo GetPortalChangeSystemData( int id )
	{
		// Unknown ids give null; the dictionary must have been created by a load first.
		if( m_PortalChangeSystemTable.ContainsKey( id ) )
			return m_PortalChangeSystemTable[id];

		return null;
	}
}
