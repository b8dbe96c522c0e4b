/// <summary>
/// One row of the Item sheet as read; ItemInfo turns the type names into enums.
/// CollectMethod holds several lines separated by '^'.
/// </summary>
public class ItemCSV
{
    public int ItemId;
    public string ItemType;
    public string ItemTypeName;
    public string Name;
    public string EvolveName;
    public string Description;
    public int Grade;
    public int Sort;
    public string Icon;
    public string EvloveIcon;
    public string PrefabName;
    public string InGameItemType;
    public string characterType;
    public string OriginalCharacterName;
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
    public string CollectMethod;
}
