// Table ids of the older InAppPurchaseTableMgr.SingleSheet.cs (kept out of the build); the same number as DataGID.GameDataGID.InAppPurchase.
public class Table
{
    public static class TableGID
    {
        public const int InAppPurchaseTableDataGID = (int)DataGID.GameDataGID.InAppPurchase;
    }
}
