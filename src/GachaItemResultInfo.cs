/// <summary>
/// Holds the column order of the string lists built from gacha results.
/// </summary>
public class GachaItemResultInfo
{
    public enum ConvertType
    {
        GachaId = 0,
        ItemId = 1,
        Number = 2
    }
}
