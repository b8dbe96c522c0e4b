/// <summary>
/// One row of the AttendanceReward sheet as read; Type is an AttendanceRewawrd_Type name and
/// IsGacha is 1 for a gacha reward.
/// </summary>
public class AttendanceRewardCSV
{
    public string Type;
    public int AttendanceId;
    public int TotalStep;
    public int Step;
    public int ItemId;
    public int Value;
    public int IsGacha;
}
