/*
 * Loads a list of prohibited words and checks text against it. The LoadData callback copies each
 * row's words field into m_ProhibitedNickNameTable in document order, and GetStringContains scans
 * that list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TangentFramework;
using RennoTro;

public class ProhibitedNickNameCSV 
{
	public string words;
}

public class ProhibitedNickNameTableMgr : MonoSingleton<ProhibitedNickNameTableMgr>, ILoadData
{
	private List<string>  m_ProhibitedNickNameTable;

	public override void Init()
	{
	}

	public override void Quit()
	{
	}

	public void LoadData()
	{
		MonoSingleton<LoadDataMgr>.instance.AddToILoadDataList( DataGID.GameDataGID.ProhibitedNickName, this );
		MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete[DataGID.GameDataGID.ProhibitedNickName.ToString()] = false;
		WWWData.RequestReadFromGoogleDrive( (int)DataGID.GameDataGID.ProhibitedNickName, delegate( WWWData docs ) 
      		{
				ProhibitedNickNameCSV[] data;
				if( GameDefine.IsTableEncodedAsJson )
					data = Utils.GetInstance_Docs<ProhibitedNickNameCSV[]>(docs.dataString);
				else
					data = Utils.GetInstance_Docs<ProhibitedNickNameCSV[]>(docs.Lines);
				
				if( data.Length > 0 )
				{
					m_ProhibitedNickNameTable = new List<string>();
					// Rows are appended as read, so duplicate words stay in the list.
					foreach( ProhibitedNickNameCSV item in data )
					{
						m_ProhibitedNickNameTable.Add( item.words );
					}
				}

				if(MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.ProhibitedNickName.ToString()))
					MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete[DataGID.GameDataGID.ProhibitedNickName.ToString()]	= true;
			});
	}
	
	public void BeforehandTranslate(){ }

	public void SetInCludeData()
	{
	}

	public void SetGameEvent( CustomNetwork.GameEventInfo info )
	{
	}

	/// <summary>
	/// Returns true as soon as any listed word occurs as a substring of _str. string.Contains
	/// compares ordinally, so the match is case-sensitive. An empty list gives false.
	/// </summary>
	public bool GetStringContains(string _str)
	{
		bool isContains = false;

		foreach(string str in m_ProhibitedNickNameTable)
		{
			isContains = _str.Contains(str);
			if(isContains) break;
		}
		return isContains;
	}

	public List<string>	GetDataForUnitTesting() { return m_ProhibitedNickNameTable; }

	public void ClearData()
	{
		// Empties the list in place, so later checks return false until a reload fills it again.
		m_ProhibitedNickNameTable.Clear();
	}
}
