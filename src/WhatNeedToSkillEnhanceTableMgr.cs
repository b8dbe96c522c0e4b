/*
 * Loads the skill-enhance requirements table and answers lookups by item ability id and enhance
 * level. LoadData registers the manager with LoadDataMgr, marks its table pending and requests the
 * table. The callback parses the rows, groups them by ItemAbilityId and marks the table complete.
 * The lookup methods read the grouped dictionary and return null while it is absent or lacks the
 * id.
 */
using RennoTro;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class WhatNeedToSkillEnhanceTableMgr : RennoTro.MonoSingleton<WhatNeedToSkillEnhanceTableMgr>, ILoadData
{
    /// <summary>
    /// Null until data arrives. ClearData replaces it with an empty dictionary.
    /// </summary>
    Dictionary<int, List<WhatNeedToSkillEnhanceInfo>> m_WhatNeedToSkillEnhanceTable;
    public WhatNeedToSkillEnhanceTableMgr()
    {
    }

    public override void Init()
    {

    }

    public override void Quit()
    {

    }

    public void LoadData()
    {
        MonoSingleton<LoadDataMgr>.instance.AddToILoadDataList(DataGID.GameDataGID.WhatNeedToSkillEnhance, this);
        MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete[DataGID.GameDataGID.WhatNeedToSkillEnhance.ToString()] = false;

        WWWData.RequestReadFromGoogleDrive((int)DataGID.GameDataGID.WhatNeedToSkillEnhance, (WWWData docs) =>
        {
            // Parses the response either as JSON text or as lines, depending on
            // GameDefine.IsTableEncodedAsJson.
            WhatNeedToSkillEnhanceInfo[] infos = GameDefine.IsTableEncodedAsJson ? TangentFramework.Utils.GetInstance_Docs<WhatNeedToSkillEnhanceInfo[]>(docs.dataString) : TangentFramework.Utils.GetInstance_Docs<WhatNeedToSkillEnhanceInfo[]>(docs.Lines);

            // A null or empty result leaves the previous table in place, but the table is still
            // marked complete so the loader's polling can finish.
            if (infos != null && infos.Length > 0)
            {
                m_WhatNeedToSkillEnhanceTable = SetWhatNeedToSkillEnhanceData(infos);
            }

            // Sets the flag only while the key is still present.
            if (MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.WhatNeedToSkillEnhance.ToString()))
            {
                MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete[DataGID.GameDataGID.WhatNeedToSkillEnhance.ToString()] = true;
            }
        });
    }

    public void BeforehandTranslate()
    {

    }
    public void SetInCludeData()
    {

    }
    public void SetGameEvent(CustomNetwork.GameEventInfo info)
    {

    }

    public WhatNeedToSkillEnhanceInfo GetSkillLevelUpInfo(int ItemAbilityId, int level)
    {
        if (m_WhatNeedToSkillEnhanceTable == null)
            return null;

        if (!m_WhatNeedToSkillEnhanceTable.ContainsKey(ItemAbilityId))
            return null;

        // Returns the first row for the id whose EnhanceLevel matches, or null if none does.
        return m_WhatNeedToSkillEnhanceTable[ItemAbilityId].Find(x => x.EnhanceLevel == level);
    }

    private Dictionary<int, List<WhatNeedToSkillEnhanceInfo>> SetWhatNeedToSkillEnhanceData(WhatNeedToSkillEnhanceInfo[] infos)
    {
        Dictionary<int, List<WhatNeedToSkillEnhanceInfo>> ownerList
           = new Dictionary<int, List<WhatNeedToSkillEnhanceInfo>>();

        // The caller passes only a non-empty array, because an empty one would throw here.
        int currOwnerId = infos[0].ItemAbilityId;

        for (int i = 0; i < infos.Length; i++)
        {
            if (!ownerList.ContainsKey(infos[i].ItemAbilityId))
            {
                currOwnerId = infos[i].ItemAbilityId;
                ownerList.Add(currOwnerId, new List<WhatNeedToSkillEnhanceInfo>());
            }

            // Rows keep their input order within each id. For example, ids 5, 7, 5 give {5: [row0,
            // row2], 7: [row1]}.
            ownerList[infos[i].ItemAbilityId].Add(infos[i]);
        }
        return ownerList;
    }

    public Dictionary<int, List<WhatNeedToSkillEnhanceInfo>> GetDataForUnitTesting()
    {
        return m_WhatNeedToSkillEnhanceTable;
    }

    public void ClearData()
    {
        m_WhatNeedToSkillEnhanceTable = new Dictionary<int, List<WhatNeedToSkillEnhanceInfo>>();
    }
    public int GetResourceItemNumber_EventFactor(WhatNeedToSkillEnhanceInfo info)
    {
        int resourceItemNumber = info.ResourceItemNumber;
        int resource_EventFactor = info.Resource_EventFactor;
        // The factor is a percentage applied with integer division: 7 items at 150 give 1050 / 100
        // = 10. A factor of 0 means no adjustment.
        return (resource_EventFactor == 0) ? resourceItemNumber : (resourceItemNumber * resource_EventFactor) / 100;
    }

    public List<WhatNeedToSkillEnhanceInfo> GetSkillEnhanceData(int itemAbilityid)
    {
        // Returns the stored list itself, so any changes a caller makes alter the table.
        if(m_WhatNeedToSkillEnhanceTable != null && m_WhatNeedToSkillEnhanceTable.ContainsKey(itemAbilityid) == true)
            return m_WhatNeedToSkillEnhanceTable[itemAbilityid];
        
        return null;
    }
}
