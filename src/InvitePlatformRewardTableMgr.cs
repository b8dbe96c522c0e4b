/*
 * Loads invite rewards and groups consecutive rows by Number. Lookup depends on the build.
 * Korea_Kakao builds look rewards up by Number, and other builds match on the
 * NeedInviteFriendNumber of each group's first row. LoadData sets the table only when parsing
 * yields rows, and it toggles the LoadDataMgr completion flag around the request.
 */
using System.Collections.Generic;
using System.Linq;
using RennoTro;
using TangentFramework;

public class InvitePlatformRewardInfo
{
	public int Number;
	public int RewardItemId;
	public int RewardItemNumber;
	public int NeedInviteFriendNumber;
}

public class InvitePlatformRewardTableMgr : MonoSingleton<InvitePlatformRewardTableMgr>, ILoadData
{
	#region var
	/// <summary>
	/// Null until a load yields at least one row.
	/// </summary>
	Dictionary<int/*number*/, List<InvitePlatformRewardInfo>> m_invitePlatformRewardTable;
	#endregion
	#region function

	#region ILoadData interface
	public void LoadData()
	{
		LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.InvitePlatformReward, this);
		LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.InvitePlatformReward.ToString()] = false;
		WWWData.RequestReadFromGoogleDrive((int)DataGID.GameDataGID.InvitePlatformReward, delegate(WWWData docs)
		{
            InvitePlatformRewardInfo[] _InvitePlatformRewardCSVs = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<InvitePlatformRewardInfo[]>(docs.dataString) : Utils.GetInstance_Docs<InvitePlatformRewardInfo[]>(docs.Lines);
            if (_InvitePlatformRewardCSVs.Length > 0)
            {
                m_invitePlatformRewardTable = SetInvitePlatformRewardData(_InvitePlatformRewardCSVs);
			}

			if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.InvitePlatformReward.ToString()))
				LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.InvitePlatformReward.ToString()] = true;
		});

	}
    public void BeforehandTranslate() {
    }
	public void SetInCludeData(){}
	public void SetGameEvent(CustomNetwork.GameEventInfo info) {}
	#endregion

	#region private function
	/// <summary>
	/// Stores the parsed rows themselves in per-Number lists; a later run with a Number already
	/// seen replaces the earlier list. Example: Numbers 1,1,2 give {1:[a,b], 2:[c]}. The input must
	/// be non-empty.
	/// </summary>
	Dictionary<int, List<InvitePlatformRewardInfo>> SetInvitePlatformRewardData(InvitePlatformRewardInfo[] infos)
	{
		List<InvitePlatformRewardInfo> tempInfoList = new List<InvitePlatformRewardInfo>();
		Dictionary<int, List<InvitePlatformRewardInfo>> dicInfo = new Dictionary<int, List<InvitePlatformRewardInfo>>();

		int key = infos[0].Number;
		for (int i = 0; i < infos.Length; i++)
		{
			InvitePlatformRewardInfo info = infos[i];
			tempInfoList.Add(info);

			// next key != now key
			if ((infos.Length - 1 == i) || (infos[i + 1].Number != key))
			{
				dicInfo[key] = tempInfoList;
				if (infos.Length > (i + 1))
				{
					tempInfoList = new List<InvitePlatformRewardInfo>();
					key = infos[i + 1].Number;
				}
			}
		}

		return dicInfo;
	}
	#endregion

	#region public function
	/// <summary>
	/// Returns an empty list when nothing matches. On a match it returns the table's own list, so
	/// changes to the result change the table.
	/// </summary>
	public List<InvitePlatformRewardInfo> GetInvitePlatformRewardInfo(int number)
    {
        List<InvitePlatformRewardInfo> rewardInfos = new List<InvitePlatformRewardInfo>();
        if (GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
        {
            if (m_invitePlatformRewardTable.ContainsKey(number))
                rewardInfos = m_invitePlatformRewardTable[number];
        }
        else
        {
            //초대한 친구 수에 대한 보상.
            //별도의 number가 없음.
            var rewardIt = m_invitePlatformRewardTable.GetEnumerator();
            while (rewardIt.MoveNext())
            {
                var r = rewardIt.Current.Value;
                if (r.Count == 0) continue;

                // Only a group's first row is checked, so every row in a group is treated as
                // needing the same friend count.
                if (r[0].NeedInviteFriendNumber == number)
                {
                    rewardInfos = r;
                    break;
                }
            }
        }
        return rewardInfos;
	}

	/// <summary>
	/// Kakao builds return the Numbers. Other builds return the friend count from each non-empty
	/// group's first row, so two groups with the same count both appear. Example: {1:[needs 3],
	/// 2:[needs 5]} gives [3,5] outside Kakao.
	/// </summary>
	public int[] GetInviteRewardKeyList()
	{
        List<int> keyList = new List<int>();
        foreach (var key in m_invitePlatformRewardTable.Keys)
        {
            //카카오
            if (GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
                keyList.Add(key);
            //그룹
            else
            {
                if (m_invitePlatformRewardTable[key].Count > 0)
                    keyList.Add(m_invitePlatformRewardTable[key][0].NeedInviteFriendNumber);
            }
        }

        return keyList.ToArray<int>();
    }

	// Unit Test
	public Dictionary<int, List<InvitePlatformRewardInfo>> GetDataForUnitTesting()
	{
		return m_invitePlatformRewardTable;
	}
	public void ClearData()
	{
		m_invitePlatformRewardTable.Clear();
	}
	#endregion

	#endregion
}
