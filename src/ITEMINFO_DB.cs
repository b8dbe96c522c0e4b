/// <summary>
/// Ids of the item table's rows for the currencies and a few fixed items.
/// </summary>
public static class ITEMINFO_DB
{
    public const int IID_COIN = 1;
    public const int IID_CASH = 2;
    public const int IID_STAMINA = 3;
    public const int IID_STAMINA2 = 5;
    public const int IID_SOCIALPOINT = 10;
    public const int IID_EXTRACT = 12;
    public const int IID_RANDOMBOX = 300004;
}
