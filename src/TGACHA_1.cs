// Kinds of gacha draw (the buy type of Local_PlayerDataStream.Gacha).
public static class TGACHA_1
{
    public const int RESULT_FREE = 0;
}
