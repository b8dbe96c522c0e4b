/*
 * Converts a purchase sheet row into InAppPurchaseInfo. Type is parsed into
 * InAppPurchaseTableMgr.InAppPurchase_Type, and Items_Json is expanded into ProductItem entries.
 * BundleIdentifier is not copied, and currencyCode always starts as USD.
 */
using System.Collections.Generic;
using TangentFramework;

public class InAppPurchaseCSV
{
    public int Id;
    public string Name;
    public string Type;
    public string BundleIdentifier;
    public string AOSProductId;
    public string iOSProductId;
    public string CultureLandProductId;
    public int PriceKr;
    public float PriceUs;
    public string Items_Json;
    public int FirstPurchaseBonus;
    public int FirstPurchaseBonusValue;
    public string Icon;
    public string Description;
}

public class InAppPurchaseInfo
{
    public int Id;
    public string Name;
    public InAppPurchaseTableMgr.InAppPurchase_Type Type;
    public string AOSProductId;
    public string IOSProductId;
    public string CultureLandProductId;
    public int PriceKr;
    public float PriceUs;
    public List<ProductItem> ProductItems = new List<ProductItem>();
    public int FirstPurchaseBonus;
    public int FirstPurchaseBonusValue;
    public string Icon;
    public string Description;

    public string currencyCode;

    public InAppPurchaseInfo(InAppPurchaseCSV csvinfo)
    {
        Id = csvinfo.Id;
        Name = csvinfo.Name;
        // Type text that names no InAppPurchase_Type value becomes None.
        if (Utils.IsEnumParseName(typeof(InAppPurchaseTableMgr.InAppPurchase_Type), csvinfo.Type))
            Type = (InAppPurchaseTableMgr.InAppPurchase_Type)System.Enum.Parse(typeof(InAppPurchaseTableMgr.InAppPurchase_Type), csvinfo.Type);
        else
            Type = InAppPurchaseTableMgr.InAppPurchase_Type.None;

        AOSProductId = csvinfo.AOSProductId;
        IOSProductId = csvinfo.iOSProductId;
        CultureLandProductId = csvinfo.CultureLandProductId;
        PriceKr = csvinfo.PriceKr;
        PriceUs = csvinfo.PriceUs;
        if (csvinfo.Items_Json != null)
        {
            // Each entry under the Items key arrives as a string array; arrays with fewer than two
            // fields are skipped.
            List<string[]> value = Utils.ConvertJsonToStringList("Items", csvinfo.Items_Json);
            foreach (string[] ss in value)
            {
                if(ss.Length >= 2)
                    ProductItems.Add(new ProductItem(ss));
            }
        }
        FirstPurchaseBonus = csvinfo.FirstPurchaseBonus;
        FirstPurchaseBonusValue = csvinfo.FirstPurchaseBonusValue;
        Icon = csvinfo.Icon;
        Description = csvinfo.Description;
        currencyCode = "USD";
    }
}

public class ProductItem
{
    public int ItemId;
    public int Number;
    public bool IsGacha;

    public ProductItem(int itemId, int number, int isgacha = 0)
    {
        ItemId = itemId;
        Number = number;
        // Only 1 counts as true; any other value gives false.
        IsGacha = (isgacha == 1) ? true : false;
    }
    public ProductItem(string[] value)
    {
        ItemId = System.Convert.ToInt32(value[0]);
        Number = System.Convert.ToInt32(value[1]);
        IsGacha = (value.Length > 2 && System.Convert.ToInt32(value[2]) == 1) ? true : false;
    }
}
