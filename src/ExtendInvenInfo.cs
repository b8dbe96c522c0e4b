/*
 * Converts an inventory-extension sheet row (ExtendInvenCSV) into ExtendInvenInfo, turning the
 * Type string into ExtendInvenTableMgr.Extend_Type.
 */
using TangentFramework;

public class ExtendInvenCSV
{
    public string Type;
    public int Step;
    public int PlusInvenNumberWithExtending;
    public int LevelLimit;
    public int CoinPrices;
    public int CashPrices;
}

public class ExtendInvenInfo
{
    public ExtendInvenTableMgr.Extend_Type Type;
    public int Step;
    public int PlusInvenNumberWithExtending;
    public int LevelLimit;
    public int CoinPrices;
    public int CashPrices;

    public ExtendInvenInfo(ExtendInvenCSV csvinfo)
    {
        // Type text that does not name an Extend_Type value falls back to None, so a misspelled
        // row is grouped under None instead of throwing.
        if (Utils.IsEnumParseName(typeof(ExtendInvenTableMgr.Extend_Type), csvinfo.Type))
            Type = (ExtendInvenTableMgr.Extend_Type)System.Enum.Parse(typeof(ExtendInvenTableMgr.Extend_Type), csvinfo.Type);
        else
            Type = ExtendInvenTableMgr.Extend_Type.None;

        Step = csvinfo.Step;
        PlusInvenNumberWithExtending = csvinfo.PlusInvenNumberWithExtending;
        LevelLimit = csvinfo.LevelLimit;
        CoinPrices = csvinfo.CoinPrices;
        CashPrices = csvinfo.CashPrices;
    }
}
