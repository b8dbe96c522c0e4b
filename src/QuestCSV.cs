/*
 * Holds the row types for the quest table and turns raw rows into QuestInfo objects. QuestInfo
 * parses enum text, open limits and the postcondition from fields read through
 * Utils.ConvertJsonToStringList. While parsing, PostconditionInfo registers its item id with the
 * QuestTableMgr singleton, so building quests also fills that manager's item-to-type map.
 * QuestRewardInfo rows are decoded directly from the reward document and attached to quests later.
 */
using UnityEngine;
using System.Collections.Generic;
using TangentFramework;
using System;
using RennoTro;

public class QuestCSV 
{
	public int 		Id;					// Quest Id
	public string	Name;				// Quest keyType
	public string	Type;				// Quest Type
	public string	OpenLimit;			// Quest 오픈 제한조건
	public int		StartCumulativeValue;		// 달성도 시작값 
	public string	Postcondition;		// Quest 진행 조건
	public string	IsIcon;				// Quest Icon적용여부
	public string	IconName;			// 적용되는 Icon Name
	public int		IconSize;			// 퀘스트 Icon Size
	public string	LobbyIcon;					// 메인화면에 보여질 Icon
	public string	LinkedPopup_LobbyIcon;		// 해당 Icon 클릭시 Open하는 팝업
	public string	Description;		// Quest Description
}

public class QuestInfo
{
	public int			Id;							// Quest Id
	public string 		Name;						// Quest keyType
	public QuestTableMgr.Quest_Type	Type;		// Quest Type
	public int			StartCumulativeValue;			// 달성도 시작값
	public PostconditionInfo Postcondition;			// Quest 진행 조건
	public int[]		IsIcon;						// Quest Icon적용여부
	public string[]		IconName;					// 적용되는 Icon Name
	public int			IconSize;					// 퀘스트 Icon Size
	public string		LobbyIcon;					// 메인화면에 보여질 Icon
	public string		LinkedPopup_LobbyIcon;		// 해당 Icon 클릭시 Open하는 팝업
	public string		Description;		// Quest Description
	
	public List<OpenLimitInfo> ListOpenLimit	= new List<OpenLimitInfo>();
	public List<QuestRewardInfo> ListQuestReward	= new List<QuestRewardInfo>();
	
	public QuestInfo(QuestCSV csvinfo)
	{
		Id						= csvinfo.Id;
		Name					= csvinfo.Name;
		// Type text that does not parse gives Quest_Type.None.
		if( Utils.IsEnumParseName(typeof(QuestTableMgr.Quest_Type), csvinfo.Type) )
		{
			Type					= (QuestTableMgr.Quest_Type)System.Enum.Parse( typeof(QuestTableMgr.Quest_Type), csvinfo.Type );
		}
		else
		{
			Type = QuestTableMgr.Quest_Type.None;
		}
		// A null OpenLimit leaves ListOpenLimit empty, and entries with fewer than two fields are
		// skipped.
		if(csvinfo.OpenLimit != null)
		{
			List<string[]>	Temp_OpenLimitList	= Utils.ConvertJsonToStringList( "OpenLimit", csvinfo.OpenLimit );

			foreach(string[] item in Temp_OpenLimitList)
			{
				if(item.Length >= 2)
					ListOpenLimit.Add(new OpenLimitInfo(item));
			}
		}
		StartCumulativeValue		= csvinfo.StartCumulativeValue;
		// Only the first postcondition entry is used. A null field or a field with no entries
		// gives a PostconditionInfo of type None.
		if(csvinfo.Postcondition != null)
		{
			List<string[]> Postcondition_cache = Utils.ConvertJsonToStringList("Postcondition", csvinfo.Postcondition);
			
			if (Postcondition_cache.Count > 0)
				Postcondition = new PostconditionInfo(Postcondition_cache[0]);
			else
				Postcondition = new PostconditionInfo();
		}
		else
			Postcondition = new PostconditionInfo();


		IsIcon						= Utils.ConvertToIntList( csvinfo.IsIcon );
		IconName					= Utils.ConvertToStrList( csvinfo.IconName );
		LobbyIcon					= csvinfo.LobbyIcon;
		LinkedPopup_LobbyIcon		= csvinfo.LinkedPopup_LobbyIcon;
		IconSize					= csvinfo.IconSize;
	}
}

public class OpenLimitInfo
{
	public QuestTableMgr.OpenLimitType			Type;
	public int[]		Value;
	
	/// <summary>
	/// Expects value[0] to be an OpenLimitType name and value[1] to be the integer list text; names
	/// that do not parse give None.
	/// </summary>
	public OpenLimitInfo(string[] value)
	{
		if( Utils.IsEnumParseName(typeof(QuestTableMgr.OpenLimitType), value[0]) )
		{
			Type			= (QuestTableMgr.OpenLimitType)System.Enum.Parse( typeof(QuestTableMgr.OpenLimitType), value[0] );
		}
		else
		{
			Type = QuestTableMgr.OpenLimitType.None;
		}
		Value			= Utils.ConvertToIntList( value[1] );
	}
}

public class PostconditionInfo
{
	public QuestTableMgr.PostconditionType		Type;
	public int									Id;         //아이템아이디
	public long									Value;      //얼마나 해아하는지
	public int									IsCumulative;
	public int									EpisodeId;
	/// <summary>
	/// Used when a quest has no postcondition; Id, Value and IsCumulative stay 0, so nothing is
	/// registered with QuestTableMgr.
	/// </summary>
	public PostconditionInfo()
	{
		Type = QuestTableMgr.PostconditionType.None;
		EpisodeId = 0;
	}
	/// <summary>
	/// Reads five positional fields: type name, item id, target value as a long, cumulative flag
	/// and episode id. An entry with fewer than five fields throws IndexOutOfRangeException.
	/// </summary>
	public PostconditionInfo(string[] value)
	{
		if( Utils.IsEnumParseName(typeof(QuestTableMgr.PostconditionType), value[0]) )
		{
			Type	= (QuestTableMgr.PostconditionType)System.Enum.Parse( typeof(QuestTableMgr.PostconditionType), value[0] );
		}
		else
		{
			Type = QuestTableMgr.PostconditionType.None;
		}
		Id			= System.Convert.ToInt32( value[1] );
		Value		= System.Convert.ToInt64( value[2] );
		IsCumulative= System.Convert.ToInt32( value[3] );
		EpisodeId	= System.Convert.ToInt32( value[4] );
		// Id 0 is not registered; any other id adds its type to QuestTableMgr's per-item list,
		// which skips duplicates.
		if(Id != 0)
			MonoSingleton<QuestTableMgr>.instance.AddPostConditionTypeList(Id, Type);
	}
}

/// <summary>
/// Decoded straight from the reward document; QuestTableMgr.SetQuestRewardData groups the rows that
/// share a QuestId.
/// </summary>
public class QuestRewardInfo
{
	public int			QuestId;		// Quest Id
	public int			ItemId;			// Reward_Id
	public int			Number;			// 아이템 개수
	public int			IsGacha;
}
