/*
 * Loads team effect rows into a list in sheet order. Utils.ConvertToIntList turns the ItemIds and
 * TargetItemIds text columns into int arrays. BeforehandTranslate swaps in localized descriptions
 * and names. Two queries read the list: one finds effects that target a given item id, and the
 * other finds effects whose every target is among the player's characters, returning results only
 * when PlayerLevel is at least 30.
 */
using static DataGID;
using System.Collections.Generic;
using TangentFramework;
using UnityEngine;

public class TeamEffectCSV
{
    public int TeamEffectId;
    /// <summary>
    /// Id lists arrive as text and are split into arrays by Utils.ConvertToIntList in the
    /// TeamEffectInfo constructor.
    /// </summary>
    public string ItemIds;
    public string TargetItemIds;
    public string Name;
    public int AbilityId;
    public int Value;
    public string Description;
};

public class TeamEffectInfo
{
    public int TeamEffectId;
    public int[] ItemIds;
    public int[] TargetItemIds;
    public string Name;
    public int AbilityId;
    public int Value;
    public string Description;

    public TeamEffectInfo(TeamEffectCSV csvinfo)
    {
        TeamEffectId = csvinfo.TeamEffectId;
        ItemIds = Utils.ConvertToIntList(csvinfo.ItemIds);
        TargetItemIds = Utils.ConvertToIntList(csvinfo.TargetItemIds);
        Name = csvinfo.Name;
        AbilityId = csvinfo.AbilityId;
        Value = csvinfo.Value;
        Description = csvinfo.Description;
    }
};

public class TeamEffectTableMgr : RennoTro.MonoSingleton<TeamEffectTableMgr>
    , ILoadData
{
    /// <summary>
    /// Plain list with no key, so duplicate TeamEffectId rows are all kept.
    /// </summary>
    private List<TeamEffectInfo> m_teamEffect;

    public void LoadData()
    {
        LoadDataMgr.instance.AddToILoadDataList(GameDataGID.TeamEffect, this);
        LoadDataMgr.instance.m_DocsLoadComplete[GameDataGID.TeamEffect.ToString()] = false;

        WWWData.Callback newTeamEffectDataDownloaded = delegate (WWWData docs)
        {
            TeamEffectCSV[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<TeamEffectCSV[]>(docs.dataString) : Utils.GetInstance_Docs<TeamEffectCSV[]>(docs.Lines);

            if (infos.Length > 0)
            {
                m_teamEffect = new List<TeamEffectInfo>();

                foreach (TeamEffectCSV csvinfo in infos)
                {
                    m_teamEffect.Add(new TeamEffectInfo(csvinfo));
                }
            }

            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(GameDataGID.TeamEffect.ToString()))
                LoadDataMgr.instance.m_DocsLoadComplete[GameDataGID.TeamEffect.ToString()] = true;
        };
        WWWData.RequestReadFromGoogleDrive((int)GameDataGID.TeamEffect,
            newTeamEffectDataDownloaded);
    }

    /// <summary>
    /// Localization is looked up by TeamEffectId with a second key of 0; an empty result keeps the
    /// sheet text.
    /// </summary>
    public void BeforehandTranslate()
    {
        foreach (TeamEffectInfo teameffectinfo in m_teamEffect)
        {
            var translatestring = ItemLocalizationTableMgr.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.TeamEffectDescription, teameffectinfo.TeamEffectId, 0);
            if (translatestring != string.Empty)
                teameffectinfo.Description = translatestring;

            translatestring = ItemLocalizationTableMgr.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.TeamEffectName, teameffectinfo.TeamEffectId, 0);
            if (translatestring != string.Empty)
                teameffectinfo.Name = translatestring;
        }
    }
    public void SetInCludeData() { }
    public void SetGameEvent(CustomNetwork.GameEventInfo info) { }
    /// <summary>
    /// The break after a match adds each effect at most once, even when itemid appears several
    /// times in TargetItemIds.
    /// </summary>
    public List<TeamEffectInfo> GetIncludedItemIdListByTargetItemId(int itemid)
    {
        var tempTeamEffectList = new List<TeamEffectInfo>();

        foreach (TeamEffectInfo teameffect in m_teamEffect)
        {
            for (var i = 0; i < teameffect.TargetItemIds.Length; ++i)
            {
                if (teameffect.TargetItemIds[i] == itemid)
                {
                    tempTeamEffectList.Add(teameffect);
                    break;
                }
            }
        }

        return tempTeamEffectList;
    }
    /// <summary>
    /// Returns an empty list below level 30. For example, targets [101, 102] qualify when the
    /// player owns characters 101 and 102, but not when only 101 is owned; an effect with no
    /// targets leaves able false and is excluded.
    /// </summary>
    public List<TeamEffectInfo> GetAbleEffectiveTeamEffectList()
    {
        var tempTeamEffectList = new List<TeamEffectInfo>();
        var userCharacterList = PlayerData.instance.GetUserCharacterList();
        if(PlayerData.instance.PlayerLevel >= 30)
        {
            for (var i = 0; i < m_teamEffect.Count; ++i)
            {
                var able = false;
                for (var j = 0; j < m_teamEffect[i].TargetItemIds.Length; ++j)
                {
                    // FindIndex scans the character list for each target id, so the cost grows
                    // with targets times owned characters.
                    if (userCharacterList.FindIndex(item => item.ItemId == m_teamEffect[i].TargetItemIds[j]) == -1)
                    {
                        able = false;
                        break;
                    }
                    else
                        able = true;
                }
                    

                if(able)
                    tempTeamEffectList.Add(m_teamEffect[i]);
            }
        }

        return tempTeamEffectList;
    }
    public List<TeamEffectInfo> GetDataForUnitTesting() { return m_teamEffect; }

    public void ClearData()
    {
        m_teamEffect.Clear();
    }
}
