// Error numbers that Local_PlayerDataStream reports through PlayerDataMgr.NetworkErrorMsg.
public static class ErrorCode
{
    /// <summary>
    /// Each local code is a distinct negative number counting down from -1001. The first seven
    /// cover one item kind each, from coin to treasure, and the last three cover purchase and
    /// character cases.
    /// </summary>
    public const int LOCAL_ITEM_COIN = -1001;
    public const int LOCAL_ITEM_CASH = -1002;
    public const int LOCAL_ITEM_STAMINA = -1003;
    public const int LOCAL_ITEM_SOCIALPOINT = -1004;
    public const int LOCAL_ITEM_MERTERIAL = -1005;
    public const int LOCAL_ITEM_CONSUMABLE = -1006;
    public const int LOCAL_ITEM_TREASURE = -1007;
    public const int LOCAL_BUYCHARACTER_ALREADY_EXIST = -1008;
    public const int LOCAL_CHARACTER_BREAKLIMIT_NO_CHARACTERITEM = -1009;
    public const int LOCAL_WRONG_BUYPURCHASE = -1010;
}
