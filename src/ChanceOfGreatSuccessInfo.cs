/// <summary>
/// One row of the ChanceOfGreatSuccess sheet: the chance out of 10000 that enhancing ItemId to
/// Level gives a great success, paying with coin or with cash.
/// </summary>
public class ChanceOfGreatSuccessInfo
{
    public int ItemId;
    public int Level;
    public int ChanceFromCoin;
    public int ChanceFromCash;
}
