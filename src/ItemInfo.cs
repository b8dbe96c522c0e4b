/*
 * Builds the runtime form of one Item sheet row from ItemCSV: type names become enums through
 * ItemTableMgr.ParseEnum, and the '^' separated CollectMethod becomes a list. The linked-row lists
 * start empty here; ItemTableMgr.SetInCludeData clears and refills them once every sheet has
 * loaded. ItemTableMgr.BeforehandTranslate may then replace Name and EvolveName with localized
 * text. CoinPricesApplyEventFactor derives the coin price after a sale.
 */
using System.Collections.Generic;

/// <summary>
/// A row of the item table with its linked rows; the List fields are filled by
/// ItemTableMgr.SetInCludeData.
/// </summary>
public class ItemInfo
{
    /// <summary>
    /// Index of each column of the string lists built for a product list.
    /// </summary>
    public enum ConvertType
    {
        ItemId = 0,
        Number = 1
    }

    public int ItemId;
    public ItemTableMgr.ItemInfo_ItemType ItemType;
    public string ItemTypeName;
    public string Name;
    public string EvolveName;
    public string Description;
    public int Grade;
    public int Sort;
    public string Icon;
    public string EvloveIcon;
    public string PrefabName;
    /// <summary>
    /// ItemTableMgr looks items up by this value, so every row whose name failed to parse shares
    /// TYPE.None and matches the same lookups.
    /// </summary>
    public TomInGameObject.TYPE InGameItemType;
    public ItemTableMgr.CharacterType characterType;
    public ItemTableMgr.OriginalCharacter OriginalCharacterName;
    /// <summary>
    /// For a character this is the piece item it is bought with;
    /// ItemTableMgr.GetCharacterIdByCharacterPieceId searches characters by it.
    /// </summary>
    public int PriceItemId;
    public int Price;
    public long CoinPrices;
    public int CoinPrices_SaleFactor;
    public long CashPrices;
    public long SalePrices;
    public long ExtractsPrices;
    public int LevelLimit;
    public int EventMark;
    public int NewMark;
    public float InGamePosY;
    public float ScaleSize;
    public float Radius;
    public float ColliderSize;
    public List<string> CollectMethod;

    /// <summary>
    /// ItemTableMgr.GetItemAbilityData returns this list instance itself, so changing what it
    /// returns changes the item.
    /// </summary>
    public List<ItemAbilityInfo> ListItemAbility = new List<ItemAbilityInfo>();
    public List<WhatNeedToEnhanceInfo> ListWhatNeedToEnhance = new List<WhatNeedToEnhanceInfo>();
    /// <summary>
    /// SetInCludeData adds a WhatNeedToEvolve row here unless its PriceType is exactly "Cash";
    /// those rows go to the Cash list.
    /// </summary>
    public List<WhatNeedToEvolveInfo> ListWhatNeedToEvolve_Coin = new List<WhatNeedToEvolveInfo>();
    public List<WhatNeedToEvolveInfo> ListWhatNeedToEvolve_Cash = new List<WhatNeedToEvolveInfo>();
    public List<WhatNeedToBreakLimitInfo> ListWhatNeedToBreakLimit = new List<WhatNeedToBreakLimitInfo>();
    public List<ChanceOfGreatSuccessInfo> ListChanceOfGreatSuccess = new List<ChanceOfGreatSuccessInfo>();
    public List<TreasureEvolveResultInfo> ListTreasureEvolveResult = new List<TreasureEvolveResultInfo>();

    /// <summary>
    /// Unknown type names become None (InGameItemType: TYPE.None) instead of throwing.
    /// </summary>
    public ItemInfo(ItemCSV csvinfo)
    {
        ItemId = csvinfo.ItemId;
        ItemType = ItemTableMgr.ParseEnum(csvinfo.ItemType, ItemTableMgr.ItemInfo_ItemType.None);
        ItemTypeName = csvinfo.ItemTypeName;
        Name = csvinfo.Name;
        EvolveName = csvinfo.EvolveName;
        Description = csvinfo.Description;
        Grade = csvinfo.Grade;
        Sort = csvinfo.Sort;
        Icon = csvinfo.Icon;
        EvloveIcon = csvinfo.EvloveIcon;
        PrefabName = csvinfo.PrefabName;
        InGameItemType = ItemTableMgr.ParseEnum(csvinfo.InGameItemType, TomInGameObject.TYPE.None);
        characterType = ItemTableMgr.ParseEnum(csvinfo.characterType, ItemTableMgr.CharacterType.None);
        OriginalCharacterName = ItemTableMgr.ParseEnum(csvinfo.OriginalCharacterName, ItemTableMgr.OriginalCharacter.None);
        PriceItemId = csvinfo.PriceItemId;
        Price = csvinfo.Price;
        CoinPrices = csvinfo.CoinPrices;
        CoinPrices_SaleFactor = csvinfo.CoinPrices_SaleFactor;
        CashPrices = csvinfo.CashPrices;
        SalePrices = csvinfo.SalePrices;
        ExtractsPrices = csvinfo.ExtractsPrices;
        LevelLimit = csvinfo.LevelLimit;
        EventMark = csvinfo.EventMark;
        NewMark = csvinfo.NewMark;
        InGamePosY = csvinfo.InGamePosY;
        ScaleSize = csvinfo.ScaleSize;
        Radius = csvinfo.Radius;
        ColliderSize = csvinfo.ColliderSize;
        // A null or empty column gives an empty list; Split keeps empty pieces, so "A^^B" yields
        // three entries with an empty middle one.
        CollectMethod = string.IsNullOrEmpty(csvinfo.CollectMethod)
            ? new List<string>() : new List<string>(csvinfo.CollectMethod.Split('^'));
    }

    /// <summary>
    /// CoinPrices_SaleFactor is a percentage of CoinPrices, 0 meaning no sale: 1000 at 80 gives 800.
    /// </summary>
    public long CoinPricesApplyEventFactor
    {
        get
        {
            // Without this check a factor of 0 would price the item at 0.
            if (CoinPrices_SaleFactor == 0)
                return CoinPrices;
            // Multiplying before dividing keeps the whole long result, and the division truncates:
            // 999 at 80 gives 79920 / 100 = 799.
            return CoinPrices * CoinPrices_SaleFactor / 100;
        }
    }
}
