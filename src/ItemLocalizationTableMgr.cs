using System.Collections.Generic;
using RennoTro;
using TangentFramework;

/// <summary>
/// Texts of the other tables' rows in every language, looked up by table name, row id and SubId
/// (a variant, such as the evolved name of an item).
/// </summary>
public class ItemLocalizationTableMgr : MonoSingleton<ItemLocalizationTableMgr>, ILoadData
{
    public enum TableName
    {
        None = 0,
        ItemName,
        ItemAbilitySkillDescription,
        AbilitySkillCaptionDescription,
        ItemEvolveDescription,
        Episode,
        EpisodeStageName,
        GachaName,
        GachaDescription,
        InAppName,
        InAppDescription,
        InAppPurchase,
        InAppPurchaseDescription,
        MedalShopDescription,
        QuestName,
        QuestDescription,
        ShopName,
        ShopDescription,
        TeamEffectName,
        TeamEffectDescription,
        TutorialText
    }

    Dictionary<System.Tuple<TableName, int, int>, ItemLocalizationInfo> m_itemLocalizationTable = new Dictionary<System.Tuple<TableName, int, int>, ItemLocalizationInfo>();

    public override void Init()
    {
    }

    public override void Quit()
    {
    }

    public void LoadData()
    {
        LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.ItemLocalization, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.ItemLocalization.ToString()] = false;

        WWWData.RequestReadFromGoogleDrive((int)DataGID.GameDataGID.ItemLocalization,
            (docs) =>
            {
                ItemLocalizationCSV[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<ItemLocalizationCSV[]>(docs.dataString) : Utils.GetInstance_Docs<ItemLocalizationCSV[]>(docs.Lines);
                if (infos.Length > 0)
                {
                    m_itemLocalizationTable = new Dictionary<System.Tuple<TableName, int, int>, ItemLocalizationInfo>();
                    foreach (ItemLocalizationCSV csvinfo in infos)
                    {
                        // A repeated key keeps the last row.
                        ItemLocalizationInfo info = new ItemLocalizationInfo(csvinfo);
                        m_itemLocalizationTable[System.Tuple.Create(info.TableName, info.Id, info.SubId)] = info;
                    }
                }
                if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.ItemLocalization.ToString()))
                {
                    LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.ItemLocalization.ToString()] = true;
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

    public void ClearData()
    {
        m_itemLocalizationTable.Clear();
    }

    ItemLocalizationInfo GetInfo(TableName table, int id, int subId)
    {
        ItemLocalizationInfo info;
        return m_itemLocalizationTable.TryGetValue(System.Tuple.Create(table, id, subId), out info) ? info : null;
    }

    static string GetText(ItemLocalizationInfo info, LocalizationMgr.ELanguage language)
    {
        switch (language)
        {
            case LocalizationMgr.ELanguage.Korean: return info.Korean;
            case LocalizationMgr.ELanguage.English: return info.English;
            case LocalizationMgr.ELanguage.Japanese: return info.Japanese;
            case LocalizationMgr.ELanguage.Chinese: return info.Chinese;
            case LocalizationMgr.ELanguage.Spanish: return info.Spanish;
            case LocalizationMgr.ELanguage.Portuguese: return info.Portuguese;
            case LocalizationMgr.ELanguage.French: return info.French;
            case LocalizationMgr.ELanguage.Russian: return info.Russian;
            case LocalizationMgr.ELanguage.German: return info.German;
        }
        return null;
    }

    /// <summary>
    /// The text in the selected language, else in the default language; string.Empty when the
    /// row or both texts are missing, so callers keep their own text.
    /// </summary>
    public string GetTranslateString(TableName table, int id, int subId = 0)
    {
        ItemLocalizationInfo info = GetInfo(table, id, subId);
        if (info == null)
            return string.Empty;
        string text = GetText(info, GameDefine.SelectedLanguage);
        if (string.IsNullOrEmpty(text))
            text = GetText(info, GameDefine.DefaultLanguage);
        return text ?? string.Empty;
    }

    /// <summary>
    /// The row's Formats: the '^' separated names of the values that fill {0}, {1} ... of its
    /// text. string.Empty when the row or its Formats are missing.
    /// </summary>
    public string GetStringFormat(TableName table, int id, int subId)
    {
        ItemLocalizationInfo info = GetInfo(table, id, subId);
        return info != null && info.Formats != null ? info.Formats : string.Empty;
    }

    /// <summary>
    /// Replaces each name from Formats by that value of the item ability at the treasure's level
    /// (the ability's DefaultLevel without a treasure): Value1, Value2, MinCoolTime, MaxCoolTime,
    /// EffectiveTime, ExecuteChance, UseAblePercent, AvailableNumber, TriggerConditionValue1/2. A
    /// percent Value2 and the cool times are shown divided by 100. Other entries stay as they are.
    /// </summary>
    public string[] GetFormatsString(string[] formats, PlayerData.UserTreasureItem treasure, ItemInfo itemInfo, int itemAbilityId, int subId)
    {
        int itemId = treasure != null ? treasure.ItemId : (itemInfo != null ? itemInfo.ItemId : 0);
        ItemAbilityInfo ability = ItemTableMgr.instance.GetItemAbilityData(itemId).Find(item => item.ItemAbilityId == itemAbilityId);
        ItemAbilityValueInfo value = ability == null ? null
            : ability.GetAbilityValueInfo(treasure != null && ability.EnhanceType == ItemTableMgr.ItemAbility_EnhanceType.ItemLevel ? treasure.EnhanceLevel : ability.DefaultLevel);
        string[] result = new string[formats.Length];
        for (int i = 0; i < formats.Length; ++i)
        {
            result[i] = formats[i];
            if (value == null)
                continue;
            switch (formats[i])
            {
                case "Value1": result[i] = value.Value1.ToString(); break;
                case "Value2": result[i] = (value.UseAblePercent > 0 ? value.Value2 * 0.01f : value.Value2).ToString(); break;
                case "MinCoolTime": result[i] = (value.MinCoolTime * 0.01f).ToString(); break;
                case "MaxCoolTime": result[i] = (value.MaxCoolTime * 0.01f).ToString(); break;
                case "EffectiveTime": result[i] = value.EffectiveTime.ToString(); break;
                case "ExecuteChance": result[i] = value.ExecuteChance.ToString(); break;
                case "UseAblePercent": result[i] = value.UseAblePercent.ToString(); break;
                case "AvailableNumber": result[i] = value.AvailableNumber.ToString(); break;
                case "TriggerConditionValue1": result[i] = value.TriggerConditionValue1.ToString(); break;
                case "TriggerConditionValue2": result[i] = value.TriggerConditionValue2.ToString(); break;
            }
        }
        return result;
    }
}
