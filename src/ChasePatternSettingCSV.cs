public class ChasePatternSettingCSV
{
	public string ChaseName;                 //패턴 이름
	public int EnterPortalNumber;            //몇차 업그레이드수로 입장하는지.
	public int IncreaseATKSpeed;             //공격 속도가 올라가는 값
	public int IncreaseMonsterSpeed;           //몬스터 속도가 올라가는 값
	/// <summary>
	/// ChaseTime is a duration in seconds, according to the original field note.
	/// </summary>
	public int ChaseTime;                  //몇초 동안?
	public int ChaseStartPosition;             //추격몹 시작 위치
	public int ChaseEndPosition;             //추격몹 끝 위치
}
