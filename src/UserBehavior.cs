/*
 * Tracks quest progress records and turns gameplay actions into quest-progress updates sent
 * through PlayerDataMgr. UserBehavior is one record: a quest id, its postcondition type and item
 * id, a progress number, a success flag, and for event quests an event UID. UserBehaviorMgr
 * registers table quests into a per-quest-id map and a per-type list, then overlays player
 * progress onto the per-id map. A reported action (type, amount, item id) is matched against the
 * per-type list, with each candidate swapped for its current per-id record. Candidates are
 * filtered by PlayerData.CheckUpdateQuest and split into normal and event batches. Table data must
 * be registered before actions are reported, since an unregistered type yields no updates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


using RennoTro;
using static TangentFramework.HttpNetwork;


[System.Serializable]
public class UserBehavior
{
	// 퀘스트 테이블 인덱스
	public int m_QuestId;

	/// <summary>
	/// The postcondition kind this record counts toward; setUpdateQuestList compares it with the
	/// reported action type.
	/// </summary>
	public QuestTableMgr.PostconditionType m_BehaviorType;
	/// <summary>
	/// Progress amount: the stored value when built from player data, or the increment to send when
	/// built as an update.
	/// </summary>
	public long m_Number;
	/// <summary>
	/// Set only by the player-data constructors, when the stored value has reached the table's
	/// target; every other constructor leaves it false.
	/// </summary>
	public bool m_bSuccess;
	/// <summary>
	/// The postcondition item id; 0 acts as "any item" in GetListUserBehaviorByType and
	/// setUpdateQuestList.
	/// </summary>
	public int m_ItemId;
	
	// 이벤트 퀘스트인지아닌지
	public long m_eventUID;
	/// <summary>
	/// True only for records built from a UserQuestEvent or copied from one; it decides which batch
	/// an update is sent in.
	/// </summary>
	public bool m_bEvent;
	
	public UserBehavior()
	{
	}

	public UserBehavior(QuestTableMgr.PostconditionType type, int itemid, long number)
	{
		this.m_BehaviorType = type;
		this.m_ItemId = itemid;
		this.m_Number = number;
		this.m_bEvent = false;
	}

	public UserBehavior(QuestTableMgr.PostconditionType type, int questId, int itemid, long number)
	{
		this.m_BehaviorType = type;
		this.m_QuestId = questId;
		this.m_ItemId = itemid;
		this.m_Number = number;
		this.m_bEvent = false;
	}
	
	public UserBehavior(QuestTableMgr.PostconditionType type, long number)
	{
		this.m_BehaviorType = type;
		this.m_Number = number;
		this.m_bEvent = false;
	}

	/// <summary>
	/// Starts a table quest at zero progress and not successful.
	/// </summary>
	public UserBehavior(QuestInfo quest)
	{
		this.m_QuestId = quest.Id;
		this.m_BehaviorType = quest.Postcondition.Type;
		this.m_ItemId = quest.Postcondition.Id;
		this.m_Number = 0;
		this.m_bSuccess = false;
		this.m_bEvent = false;
	}

	public UserBehavior(PlayerData.UserQuest quest, QuestInfo info ) {
		m_QuestId = quest.QuestId;
		
		m_ItemId = info.Postcondition.Id;
		
		// PlayerData는 상관없으니 퀘스트 테이블만 볼것
		m_Number = quest.Value;
		m_BehaviorType = info.Postcondition.Type;
		// Success means progress has reached the target: with a target of 10, a value of 10 or 12
		// gives true and 9 gives false.
		m_bSuccess = info.Postcondition.Value <= quest.Value;

		m_bEvent = false;
	}

	public UserBehavior(PlayerData.UserQuestEvent questevent )
	{
		m_QuestId = questevent.eventinfo.QuestId;
		m_Number = questevent.Value;
		
		// Type, item id and target are read from the quest table using the event's quest id.
		QuestInfo info = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(m_QuestId);
		m_BehaviorType = info.Postcondition.Type;
		m_ItemId = info.Postcondition.Id;
		m_bSuccess = info.Postcondition.Value <= questevent.Value;

		// UpdateUserBehavior uses this UID to read the event entry back after the server update.
		m_eventUID = questevent.UID;
		m_bEvent = true;
	}

}

#region Managers
public class UserBehaviorMgr : MonoSingleton< UserBehaviorMgr > 
{
	//게임중 업데이트
	Dictionary<int, UserBehavior> m_listUserBehavior = new Dictionary<int, UserBehavior>();
	/// <summary>
	/// Filled only by the QuestInfo overload of SetUserBehaviorData, so player-progress records
	/// never appear here; setUpdateQuestList swaps each entry for the per-id record when one is
	/// held.
	/// </summary>
	Dictionary<QuestTableMgr.PostconditionType, List<UserBehavior>> m_listUserBehaviorbyType = new Dictionary<QuestTableMgr.PostconditionType, List<UserBehavior>>();
	
	public UserBehaviorMgr()
	{ 

	}

	#region TableData
	// 테이블 데이터로 등록되는 것들..
	public void SetUserBehaviorData(QuestInfo questinfo)
	{
		// A duplicate quest id is only logged; the new table record replaces the old one in both
		// collections.
		if (m_listUserBehavior.ContainsKey(questinfo.Id))
		{
			CLog.Log(String.Format("Overlap QuestId : {0}", questinfo.Id));
		}
		UserBehavior newUserBehavior = new UserBehavior(questinfo);
		m_listUserBehavior[questinfo.Id] = newUserBehavior;
		if(!m_listUserBehaviorbyType.ContainsKey(questinfo.Postcondition.Type))
		{
			m_listUserBehaviorbyType[questinfo.Postcondition.Type] = new List<UserBehavior>();
		}
		List<UserBehavior> templist = m_listUserBehaviorbyType[questinfo.Postcondition.Type];
		// Replacing by quest id keeps one entry per quest within a type list.
		int currentindex = templist.FindIndex(item=>item.m_QuestId == questinfo.Id);
		if(currentindex == -1)
		{
			templist.Add(newUserBehavior);
		}
		else
		{
			templist[currentindex] = newUserBehavior;
		}
	}
	
	public void SetUserBehaviorData(PlayerData.UserQuest userquest)
	{
		if(userquest == null)
		{
			return;
		}

		// 보상 받을 수 있는 것만 행동 상태를 체크 한다.

		
		if( userquest.IsTakeReward == 0 )
		{
			// Only unrewarded quests are tracked; the table lookup supplies type, item id and
			// target, and a quest missing from the table is skipped.
			QuestInfo questinfo = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(userquest.QuestId);
			if ( questinfo != null )
				m_listUserBehavior[userquest.QuestId] = new UserBehavior(userquest, questinfo);
		}
		else
		{
			// Once the reward is taken the per-id record is dropped, so later actions fall back to
			// the table record for that quest.
			if(m_listUserBehavior.ContainsKey(userquest.QuestId))
				m_listUserBehavior.Remove(userquest.QuestId);
		}
	}
	
	public void SetUserBehaviorData(PlayerData.UserQuestEvent userquestevent)
	{
		if(userquestevent == null)
		{
			return;
		}

		// Same rule as for normal quests, keyed by the event's quest id, so an event and a normal
		// quest with the same id share one slot.
		if( userquestevent.IsTakeReward == 0 )
		{
			m_listUserBehavior[userquestevent.eventinfo.QuestId] = new UserBehavior(userquestevent);
		}
		else
		{
			if(m_listUserBehavior.ContainsKey(userquestevent.eventinfo.QuestId))
				m_listUserBehavior.Remove(userquestevent.eventinfo.QuestId);
		}
	}
	#endregion
	#region LobbyData
	public void OnUserBehavior(int questid,long number, int id = 0)
	{
		// Only the quest's postcondition type is used, so the update reaches every registered
		// quest of that type that matches the item id, not just this quest.
		QuestInfo questinfo = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(questid);
		if(questinfo!=null)
		{
			OnOutGameUserBehavior(questinfo.Postcondition.Type, number, id, string.Empty);
		}
	}
	
	public void OnOutGameUserBehavior(QuestTableMgr.PostconditionType type,long number, int id = 0, string name = "", bool IsActiveLoading = true)
	{
		List<UserBehavior> questlist;
		List<UserBehavior> eventquestlist;
		// Both lists are built fresh on each call and sent with the given loading flag.
		setUpdateQuestList(type, number, id, name, out questlist, out eventquestlist);
		UpdateUserBehavior(questlist,eventquestlist, IsActiveLoading);
	}
	
	/// <summary>
	/// Each in-game behavior is matched separately, then the results are merged by quest id: if two
	/// behaviors of one type add 3 and 2 to quest 100, a single update of 5 is sent.
	/// </summary>
	public void OnInGameUserBehavior(List<UserBehavior> list)
	{
		List<UserBehavior> questlist = new List<UserBehavior>();
		List<UserBehavior> eventquestlist = new List<UserBehavior>();

		for (int j = 0; j < list.Count; j++)
		{
			UserBehavior userbehavior = list[j];

			List<UserBehavior> temp_questlist;
			List<UserBehavior> temp_eventquestlist;
			setUpdateQuestList(userbehavior.m_BehaviorType, userbehavior.m_Number, userbehavior.m_ItemId, string.Empty, out temp_questlist, out temp_eventquestlist);

			if ( temp_questlist != null && temp_questlist.Count > 0 )
			{
				for( int i = 0; i< temp_questlist.Count; i++)
				{
					int currentindex = questlist.FindIndex(item=>item.m_QuestId == temp_questlist[i].m_QuestId);
					if(currentindex == -1)
					{
						questlist.Add(temp_questlist[i]);
					}
					else
					{
						// The collected entry is a new object made by setUpdateQuestList, so
						// adding here changes no registered record.
						questlist[currentindex].m_Number += temp_questlist[i].m_Number;
					}
				}
			}
			
			if ( temp_eventquestlist != null && temp_eventquestlist.Count > 0 )
			{
				for( int i =0; i< temp_eventquestlist.Count; i++)
				{
					int currentindex = eventquestlist.FindIndex(item=>item.m_QuestId == temp_eventquestlist[i].m_QuestId);
					if(currentindex == -1)
					{
						eventquestlist.Add(temp_eventquestlist[i]);
					}
					else
					{
						eventquestlist[currentindex].m_Number += temp_eventquestlist[i].m_Number;
					}
				}
			}
		}

		UpdateUserBehavior(questlist, eventquestlist);
	}
	
	public void ImmediatelyCompleteUserBehavior(int questId, Action<bool> callback = null)
	{
		// An already cleared quest or one not yet open returns without invoking the callback.
		if(MonoSingleton<PlayerData>.instance.IsClearQuest(questId))
		{
			return;
		}

		if(!MonoSingleton<PlayerData>.instance.CheckOpenLimit(questId))
		{
			return;
		}

		QuestInfo info = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(questId);
		UserBehavior questBehavior = new UserBehavior(info);
		// Progress is set to the full target so this one update meets the postcondition.
		questBehavior.m_Number = info.Postcondition.Value;

		List<UserBehavior> questlist = new List<UserBehavior>();
		questlist.Add(questBehavior);

		// Shared final step: logs the reward to analytics and passes the completion result to the
		// caller.
		AbstractPlayerDataStream.OnResult onReceiveQuest = (p1, success1) =>
		{
			GAHelper.GALogEvent(GAHelper.GAEventCategory.Quest, "GetReward", info.Type.ToString(), info.Id);

			if(callback != null)
				callback(success1);
		};
		
		// Quests with no postcondition have nothing to update and go straight to completion.
		if(info.Postcondition.Type == QuestTableMgr.PostconditionType.None )
		{
			// 로그인 보상 같은 녀석들은 바로 클리어
			MonoSingleton<PlayerDataMgr>.instance.CompleteQuest(info.Type.ToString(), info.Id, onReceiveQuest);
		}
		else
		{
			// UpdateQuest의 성공유무를 최종적으로 아웃 게임 UpdateUserBehavior에서만 체크하고 결과 활용
			AbstractPlayerDataStream.OnResult onUpdateQuest = (p, success) =>
			{
				if(success)
				{
					MonoSingleton<PlayerDataMgr>.instance.CompleteQuest(info.Type.ToString(), info.Id, onReceiveQuest);
				}
				else
				{
					if(callback != null)
						callback(false);
				}
			};
			
			// Completion is requested only after the server accepts the progress update; a failed
			// update reports false to the callback.
			MonoSingleton<PlayerDataMgr>.instance.UpdateQuest(questlist, onUpdateQuest);
		}
	}
	
	void setUpdateQuestList(QuestTableMgr.PostconditionType type,long number, int id,string name,out List<UserBehavior> questlist,out List<UserBehavior> eventquestlist)
	{
		// Both outputs start as empty lists, so callers get empty rather than null lists even for
		// an unregistered type.
		questlist = new List<UserBehavior>();
		eventquestlist = new List<UserBehavior>();
		// 스테이지 중첩하여 업데이트 처리
		List<UserBehavior> updatedata = new List<UserBehavior>();
		// 전체 퀘스트 중 조건 타입과 같은 타입들을 받음
		List<UserBehavior> pendinglist = MonoSingleton<UserBehaviorMgr>.instance.GetListUserBehaviorByType(type, id);
		
		if(pendinglist == null )
		{
			return;
		}

		for(int j = 0; j < pendinglist.Count; j++)
		{
			UserBehavior userbehavior = pendinglist[j];
			// An event quest's flag and UID are held only in the current record for its quest, so that
			// record, if one is held, is checked and copied instead of the table's.
			UserBehavior current = GetUserBehaviorData(userbehavior.m_QuestId);
			if(current != null)
			{
				userbehavior = current;
			}

			// UserBehavior.m_BehaviorType를 기준으로 조건/내용 파악
			// 같은 조건 dictionary는 정보를 갖고 UserBehavior 업데이트에 필요한 정보를 가져옴
			// 일반 UserBehavior와 UserQuest는 상관 없는 데이터 이니 타입으로만 검사하여 파악
			if (userbehavior.m_BehaviorType == type)
			{
				// PlayerData.CheckUpdateQuest decides whether the action counts for this record; a
				// record it rejects gets no update.
				bool success = MonoSingleton<PlayerData>.instance.CheckUpdateQuest(userbehavior, id, number, false, name );

				// 전체 퀘스트 검색 success true일시 클리어 로직 실행
				if(success)
				{
					int currentUpdateIndex = -1;
					// A quest with item id 0 accepts any item, so entries are merged by quest
					// alone; otherwise the reported item id must match as well.
					if(userbehavior.m_ItemId == 0)
					{
						currentUpdateIndex = updatedata.FindIndex(item=> item.m_BehaviorType == type &&
						                                          item.m_QuestId == userbehavior.m_QuestId);
					}
					else
					{
						// 퀘스트 테이블 중에 아이템을 확인하여 넘어온 Type과 같은 id 값 유무 확인 및 누적 처리
						currentUpdateIndex = updatedata.FindIndex(
							item=> item.m_BehaviorType == type &&
							item.m_QuestId == userbehavior.m_QuestId && item.m_ItemId == id
							);
					}
					
					if(currentUpdateIndex == -1)
					{
						// The update carries the reported item id and amount, not the record's
						// stored progress, and copies the event flag and UID so it is sent in the
						// right batch.
						UserBehavior newUpdate = new UserBehavior(type, userbehavior.m_QuestId, id, number);
						newUpdate.m_bEvent = userbehavior.m_bEvent;
						newUpdate.m_eventUID = userbehavior.m_eventUID;
						updatedata.Add(newUpdate);
					}
					else
					{
						updatedata[currentUpdateIndex].m_Number += number;
					}

				}
			}
		}
		// Entries are split by their event flag into the two output lists.
		for(int i = 0; i < updatedata.Count; i++)
		{
			UserBehavior update = updatedata[i];
			if(!update.m_bSuccess)
			{
				QuestInfo info = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(update.m_QuestId);
				if(update.m_bEvent)
				{
					eventquestlist.Add(update);
				}
				else
				{
					questlist.Add(update);
				}
			}
		}


	}

	/// <summary>
	/// Normal and event batches go out as separate requests, and an empty list sends nothing.
	/// </summary>
	void UpdateUserBehavior(List<UserBehavior> questlist, List<UserBehavior> eventquestlist, bool IsActiveLoading = true)
	{
		if ( questlist.Count > 0 )
		{
			MonoSingleton<PlayerDataMgr>.instance.UpdateQuest(questlist, 
			                                                  (Packet p, bool success) =>
			{
				// On success the lobby notices are refreshed, provided both the handler and the
				// notice dictionary exist.
				if(success)
				{
					// 액팅 갱신 완료
					if(UINotificationMgr.m_SetNoticeOn_Handler != null && StageLobby.instance.m_NoticeDic != null)
					{
						UINotificationMgr.m_SetNoticeOn_Handler(StageLobby.instance.m_NoticeDic);
					}
					OnSuccessNewMark();
				}
			}, IsActiveLoading);
		}

		if ( eventquestlist.Count > 0 )
		{
			MonoSingleton<PlayerDataMgr>.instance.UpdateEventQuest(eventquestlist,
			                                                       (Packet p, bool success) =>
			{
				if(success)
				{
					string eventCompleteRequestString = string.Empty;
					for( int i = 0; i < eventquestlist.Count; i++ )
					{
						// After the event update, each entry is read back by its UID and queued
						// for completion if it is unrewarded and at or above its target.
						PlayerData.UserQuestEvent questEvent = MonoSingleton<PlayerData>.instance.GetUserQuestEvent(eventquestlist[i].m_eventUID);
						QuestInfo newQuestInfo = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(eventquestlist[i].m_QuestId);
						if ( questEvent.IsTakeReward != 1 && newQuestInfo.Postcondition.Value <= questEvent.Value)
						{
							eventCompleteRequestString += eventquestlist[i].m_eventUID;
							// Qualifying UIDs are joined with commas: with qualifying UIDs 7 and 9
							// the string becomes "7,9".
							if(i < eventquestlist.Count-1)
							{
								eventCompleteRequestString += ",";
							}
						}
					}
					// The callback ignores the completion result.
					MonoSingleton<PlayerDataMgr>.instance.CompleteEventQuest(eventCompleteRequestString, (p2, success2) => {});

				}
			});
		}
	}
	#endregion

	// 액팅 갱신 완료 처리
	public void OnSuccessNewMark()
	{
		List<UserBehavior> questlist = new List<UserBehavior>();
		// The success flag is set only on records built from player progress that had already
		// reached its target.
		foreach(UserBehavior userbehavior in m_listUserBehavior.Values)
		{
			if( userbehavior.m_bSuccess )
			{
				questlist.Add(userbehavior);
			}
		}
	}

	public UserBehavior GetUserBehaviorData(int id)
	{
		if(!m_listUserBehavior.ContainsKey(id) )
		{
			// Returns null when no record is held for the id.
			return null;
		}
		return m_listUserBehavior[id];
	}

	public List<UserBehavior> GetListUserBehaviorByType(QuestTableMgr.PostconditionType type, int itemid)
	{
		if(!m_listUserBehaviorbyType.ContainsKey(type))
		{
			return null;
		}
		
		if( itemid == 0 )
		{
			// Item id 0 returns the stored list itself, so a caller that changes it changes the
			// registry.
			return m_listUserBehaviorbyType[type];
		}
		else
		{
			 // Otherwise returns a new list of entries for that item or for any item: item id 5
			 // keeps entries with item id 5 or 0.
			 return m_listUserBehaviorbyType[type].FindAll(item => item.m_ItemId == itemid || item.m_ItemId == 0);
		}
	}

	public List<QuestTableMgr.PostconditionType> GetUserBehaviorTypeList(int itemid)
	{
		List<QuestTableMgr.PostconditionType> typelist = new List<QuestTableMgr.PostconditionType>();
		// 돈의 경우 해당 될 수 있는 목록
		// Player Data 외 인게임 옵션 코인 등..
		ItemInfo item = MonoSingleton<ItemTableMgr>.instance.GetItemData(itemid);
		// An id found in the item table is handled by its item type; any other id is read as a
		// PlayerData.PlayerPropertyType value.
		if(item != null )
		{
			switch(item.ItemType)
			{
			case ItemTableMgr.ItemInfo_ItemType.InGameCoin:
				break;
			}
		}
		else
		{
			switch(itemid)
			{
			case (int)PlayerData.PlayerPropertyType.MONEY:
				break;
			case (int)PlayerData.PlayerPropertyType.VIP_POINT:
				break;
			case (int)PlayerData.PlayerPropertyType.STAR_FOR_EPISODE:
				break;
			case (int)PlayerData.PlayerPropertyType.OPEN_EPISODE:
				break;
			}
		}
		return typelist;
	}

	public void AdminHelperQuestUpdate()
	{
		// Sets every quest of the current episode to its target progress and sends the ones
		// CheckUpdateQuest accepts in one update.
		var questlist = MonoSingleton<QuestTableMgr>.instance.GetQuestListByEpisode(MonoSingleton<PlayerData>.instance.CurEpisodeID);
		List<UserBehavior> updatedata = new List<UserBehavior>();
		List<UserBehavior> eventquestlist = new List<UserBehavior>();
		
		foreach(QuestInfo questInfo in questlist)
		{
			UserBehavior questBehavior = new UserBehavior(questInfo);
			questBehavior.m_Number = questInfo.Postcondition.Value;

			// The quest's own postcondition item id is passed as the reported item, so
			// item-specific quests match themselves.
			bool success = MonoSingleton<PlayerData>.instance.CheckUpdateQuest(questBehavior, questInfo.Postcondition.Id, questBehavior.m_Number, false );
			if(!success)
			{
				continue;
			}

			if(questBehavior.m_bEvent)
			{
				eventquestlist.Add(questBehavior);
			}
			else
			{
				updatedata.Add(questBehavior);
			}
		}
		
		UpdateUserBehavior(updatedata,eventquestlist);
	}
}
#endregion
