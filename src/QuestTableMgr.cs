/*
 * Loads the quest and quest reward documents, joins them, and answers quest lookups. LoadData
 * issues two independent requests. The quest callback builds m_questTable keyed by Id and, unless
 * isUnitTesting is set, passes each non-RandomDaily quest to UserBehaviorMgr. The reward callback
 * groups reward rows by quest. SetInCludeData then attaches each reward group to its quest and
 * hands non-RandomDaily quests to PlayerData, so both documents must be loaded first.
 * m_questPostConditionType fills through AddPostConditionTypeList as quests are built.
 */
using UnityEngine;
using System.Collections.Generic;
using TangentFramework;
using RennoTro;

public class QuestTableMgr : MonoSingleton<QuestTableMgr>, ILoadData
{
	/// <summary>
	/// Members after an explicit value take consecutive numbers, so inserting a member shifts the
	/// values of every member after it. None comes last here and is the fallback for type text that
	/// does not parse.
	/// </summary>
	public enum Quest_Type
	{
		RandomDaily = 0,
		FixedDaily,
		Normal,
		Weekly,
		NotQuest,
		Event,
		Tutorial,
		Guide,
		FaceBookLogin,
		FaceBookReward,
		EventBM,
		None,
	}
	
	public enum OpenLimitType
	{
		Level = 0,
		QuestId,
		None,
	}

	/// <summary>
	/// None is 0, so a default PostconditionType is None. The same numbering rule applies, so
	/// appending new members at the end keeps existing values.
	/// </summary>
	public enum PostconditionType
	{
		None = 0,
		AllItemId,
		DestroyCount_Objects,
		KillCount_Monsters,
		EnhanceCount_Treasures,
		EvolveCount_Treasures,
		CashEnhanceCount_Treasures,
		CollectCount_Treasures,
		CollectCount_Characters,
		LevelUpCount_Characters,
		BreakLimitCount_Characters,
		EvolveCount_Characters,
		ReachTime_PlayInGame,
		ReachDistance_PlayInGame,
		ReachScore_PlayInGame,
		ReachCount_PlayInGame,

		UseCount_Stamina,
		BehaviorCount_Jumping,
		BehaviorCount_Rolling,
		ReachRank,
		ReachLevel_Team,

		BuyCount_SpecificItem,
		BehaviorCount_UseSkill,
		EnhanceCount_CharacterSkills,
		ReachCount_Attendance,
		CollectCount_SpecificItem,
		BringCount_SpecificItem,
		BehaviorCount_Crash,
		EncounterPortal,

		CollectCount_SpringCoin,
		UseCount_Obtacle,
		BehaviorCount_DailyQuestComplete,
		BehaviorCount_WeeklyQuestComplete,
		Achieve_Episode,
		Tutorial_LevelUp,

		StageOpen,
		BuyCharacter,
		SelectCharacter,
		GetGachaTreasure,
		EquipTreasure,
		RecommendFreidns,
		SocialBuyHeart,
		BuyTreasureSlot,
		InGameGetGachaBox,
		UpBestScore,

		EpisodeClear,                       // CIT기준 설정
		PlayInGameDayCount,
		BehaviorCount_TagPlay,		// 태그 매치로 플레이한 횟수
		ShowObtainableItems,                // 아이템 획득처 소개 퀘스트 
		PlatFromFriendInvite,               //친구 초대
		ChangeNickName,                     //닉네임을변경한 횟수
		LimitInAppParchase,                 // 인앱 옵션 추천
		ReachCount_Gift,                    //선물수령
	}

	/// <summary>
	/// Reward lists keyed by quest id; null until the reward callback receives at least one row.
	/// </summary>
	private Dictionary<int, List<QuestRewardInfo>>				m_questrewardTable;
	
	private Dictionary<int, QuestInfo>							m_questTable;		// key는 Quest Id
	/// <summary>
	/// Maps each item id to the distinct postcondition types that mention it. It is created here
	/// rather than in a callback, so AddPostConditionTypeList works before any load.
	/// </summary>
	private Dictionary<int, List<QuestTableMgr.PostconditionType>>	m_questPostConditionType = new Dictionary<int, List<PostconditionType>>();

	/// <summary>
	/// When true, the quest callback skips the UserBehaviorMgr calls.
	/// </summary>
	public bool isUnitTesting;

	public void LoadData()
	{
		MonoSingleton<LoadDataMgr>.instance.AddToILoadDataList( DataGID.GameDataGID.Quest, this );
		MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete[DataGID.GameDataGID.Quest.ToString()] = false;
		// Both flags are cleared up front, and each callback sets only its own flag.
		MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete[DataGID.GameDataGID.QuestReward.ToString()] = false;
		WWWData.RequestReadFromGoogleDrive( (int)DataGID.GameDataGID.Quest, delegate( WWWData docs ) 
      		{
				QuestCSV[] data;
				if( GameDefine.IsTableEncodedAsJson )
					data = Utils.GetInstance_Docs<QuestCSV[]>(docs.dataString);
				else
					data = Utils.GetInstance_Docs<QuestCSV[]>(docs.Lines);
				
				if( data.Length > 0 )
				{
					m_questTable = new Dictionary<int, QuestInfo>();
					foreach( QuestCSV csvinfo in data )				
					{
						// A repeated Id replaces the earlier QuestInfo, but the earlier one has
						// already been passed to UserBehaviorMgr and has already registered its
						// postcondition.
						m_questTable[csvinfo.Id] = new QuestInfo( csvinfo );
						if(!isUnitTesting)
						{
							if( m_questTable[csvinfo.Id].Type != QuestTableMgr.Quest_Type.RandomDaily )
							{
								MonoSingleton<UserBehaviorMgr>.instance.SetUserBehaviorData( m_questTable[csvinfo.Id] );
							}
						}
					}
				}
				
				if(MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.Quest.ToString()))
					MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete[DataGID.GameDataGID.Quest.ToString()]	= true;
			});
		
		WWWData.RequestReadFromGoogleDrive( (int)DataGID.GameDataGID.QuestReward, delegate( WWWData docs ) 
      		{
				QuestRewardInfo[] data;
				if( GameDefine.IsTableEncodedAsJson )
					data = Utils.GetInstance_Docs<QuestRewardInfo[]>(docs.dataString);
				else
					data = Utils.GetInstance_Docs<QuestRewardInfo[]>(docs.Lines);

				if( data.Length > 0 )
				{
					// Reached only with at least one row, which SetQuestRewardData needs because
					// it reads infos[0].
					m_questrewardTable	= SetQuestRewardData( data );
				}
				
				if(MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.QuestReward.ToString()))
					MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete[DataGID.GameDataGID.QuestReward.ToString()]	= true;
			});
	}
	
	public void BeforehandTranslate()
	{
		foreach(QuestInfo info in m_questTable.Values)
		{
			// Name and Description are replaced only when the lookup returns a non-empty string;
			// otherwise the document values stay. This needs m_questTable to be loaded.
			string name = MonoSingleton<ItemLocalizationTableMgr>.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.QuestName, info.Id, 0) ;

			if(name != string.Empty)
				info.Name = name;

			string description = MonoSingleton<ItemLocalizationTableMgr>.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.QuestDescription, info.Id, 0) ;
			
			if(description != string.Empty)
				info.Description = description;
		}
	}
	
	public void SetInCludeData()
	{
		// Reward groups whose quest id has no quest are ignored, and a quest with no group keeps
		// its empty list.
		foreach(int key in m_questrewardTable.Keys)
		{
			if( m_questTable.ContainsKey(key) )
				m_questTable[key].ListQuestReward	= m_questrewardTable[key];
		}

		foreach(QuestInfo questinfo in m_questTable.Values)
		{
			if ( questinfo.Type != Quest_Type.RandomDaily )
				MonoSingleton<PlayerData>.instance.AddQuest( questinfo );
		}
	}
	
	public void SetGameEvent( CustomNetwork.GameEventInfo info )
	{
	}
	
	/// <summary>
	/// Groups consecutive rows that share a QuestId; for example, ids 5, 5, 7 give {5: [r0, r1], 7:
	/// [r2]}. Each quest's rows must be adjacent: ids 5, 7, 5 leave only the last row under key 5.
	/// </summary>
	private Dictionary<int, List<QuestRewardInfo>> SetQuestRewardData( QuestRewardInfo[] infos )
	{
		List<QuestRewardInfo> list = new List<QuestRewardInfo>();
		Dictionary<int, List<QuestRewardInfo>> rewardinfo = new Dictionary<int, List<QuestRewardInfo>>();
		
		int nowquestid = infos[0].QuestId;

		for (int i=0; i<infos.Length; i++){
			QuestRewardInfo questrewardinfo = infos[i];
			
			list.Add(questrewardinfo);

			// 다음께 없거나, 다음아이템 아이디가 다른 경우
			if (infos.Length - 1 == i || infos[i+1].QuestId != nowquestid){

				// The current list is stored under its quest id, and a fresh list starts only when
				// another row follows.
				rewardinfo[nowquestid] = list;
				
				if (infos.Length > i + 1)
				{
					list = new List<QuestRewardInfo>();
					nowquestid = infos[i+1].QuestId;
				}
			}
		}

		return rewardinfo;
	}


	/* ---------------------------------------- *
	 *	컨텐츠에서 아이템 id와 Postcondition Type을 넣어줌
	 * ---------------------------------------- */
	public void AddPostConditionTypeList(int itemid, PostconditionType type)
	{
		List<PostconditionType> types = null;
		if(!m_questPostConditionType.ContainsKey(itemid))
		{
			types = new List<PostconditionType>();
		}
		else
		{
			types = m_questPostConditionType[itemid];
		}

		// Adds the type only if the item does not already list it, so repeated calls keep one
		// copy.
		int findindex = types.FindIndex(delegate(PostconditionType item) { return item == type; } );

		if(findindex == -1)
		{//인덱스가 못찾으면 리스트에 추가
			types.Add(type);
			m_questPostConditionType[itemid] = types;
		}
	}
	/* ---------------------------------------- *
	 *	Sub Functions
	 * ---------------------------------------- */
	public QuestInfo GetQuestInfo(int questid)
	{
		// Unknown ids give null.
		if (!m_questTable.ContainsKey(questid))
			return null;

		return m_questTable[questid];
	}

	public Dictionary<int, QuestInfo> GetQuestList()
	{
		// Returns the live dictionary, so changes made by callers reach the table.
		return m_questTable;
	}

	public List<QuestInfo> GetQuestListByType(Quest_Type type)
	{
		List<QuestInfo>	queslist = new List<QuestInfo>();

		foreach (QuestInfo cslci in m_questTable.Values){
			if (type == cslci.Type){
				queslist.Add(cslci);
			}
		}

		return queslist;
	}

	/// <summary>
	/// Only Normal quests are considered. Matching uses the postcondition's EpisodeId, which is 0
	/// for quests without a postcondition.
	/// </summary>
	public List<QuestInfo> GetQuestListByEpisode(int episodeid)
	{
		List<QuestInfo> questlist = GetQuestListByType(QuestTableMgr.Quest_Type.Normal);
		List<QuestInfo> plzQuest = new List<QuestInfo>();
		foreach(QuestInfo info in questlist)
		{
			if(info.Postcondition.EpisodeId == episodeid)
			{
				plzQuest.Add(info);
			}
		}
		return plzQuest;
	}

	public int GetQuestClearCountByEpisode(int episodeid)
	{
		List<QuestInfo> questlist = GetQuestListByEpisode(episodeid);

		int clearQCnt = 0;
		for(int i = 0; i < questlist.Count; i++)
		{
			// Clear state comes from PlayerData, so the count reflects the current player.
			if(MonoSingleton<PlayerData>.instance.IsClearQuest(questlist[i].Id))
			{
				clearQCnt++;
			}
		}
		return clearQCnt;
	}

	public int GetQuestClearCountByAchieveEpisode(int episodeid)
	{
		List<QuestInfo> questlist = GetQuestListByEpisode(episodeid);
		
		int clearQCnt = 0;
		for(int i = 0; i < questlist.Count; i++)
		{
			// Counts only those Normal quests of the episode whose postcondition type is
			// Achieve_Episode.
			if(questlist[i].Postcondition.Type != QuestTableMgr.PostconditionType.Achieve_Episode)
				continue;

			if(MonoSingleton<PlayerData>.instance.IsClearQuest(questlist[i].Id))
			{
				clearQCnt++;
			}
		}
		return clearQCnt;
	}

	public List<QuestTableMgr.PostconditionType> GetPostConditionTypeList(int itemid)
	{
		// Unknown item ids give null rather than an empty list.
		if(m_questPostConditionType.ContainsKey(itemid))
			return m_questPostConditionType[itemid];

		return null;
	}

	public Dictionary<int, QuestInfo> GetQuestTable()
	{
		// Returns the same live dictionary as GetQuestList.
		return m_questTable;
	}

	public Dictionary<int, List<QuestTableMgr.PostconditionType>> GetQuestPostConditionType()
	{
		return m_questPostConditionType;
	}
	public void ClearData()
	{
		// Replaces both dictionaries with empty ones and leaves the reward table as it is; with an
		// empty quest table, SetInCludeData attaches nothing.
		m_questTable = new Dictionary<int, QuestInfo>();
		m_questPostConditionType = new Dictionary<int, List<PostconditionType>>();
	}
}
