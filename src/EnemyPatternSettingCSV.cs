public class EnemyPatternSettingCSV
{
	public string PatternName;					//패턴 이름
	public int EnterPortalNumber;				//몇차 업그레이드수로 입장하는지.
	public int EndWaveNumber;					//이 패턴이 몇 웨이브에서 끝나는지.
	/// <summary>
	/// Level increases are given as a minimum and maximum pair.
	/// </summary>
	public int MinLevelIncrease;				//최소 증가되는 레벨 수치
	public int MaxLevelIncrease;				//최대 증가되는 레벨 수치
}
