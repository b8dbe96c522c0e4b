using System;

[Serializable]
public class EnemyPatternSettingInfo
{
    /// <summary>
    /// Portals from the start number through the end number use this pattern until EndWaveNumber.
    /// </summary>
    public string PatternName;                  //입력값: 이: 패턴의 이름
    public int EnterPortalStartNumber;          //입력값: Portal들을 구분하기 위해 줄이름
    public int EnterPortalEndNumber;            //입력값: Portal들을 구분하기 위해 줄이름
    public int EndWaveNumber;                   //입력값: 이: Pattern이 끝나는 WaveNumber
    /// <summary>
    /// The monster level increase is chosen between these minimum and maximum values.
    /// </summary>
    public int MinLevelIncrease;                //입력값: 이: Monster LevelUp 최솟값
    public int MaxLevelIncrease;                //입력값: 이: Monster LevelUp 최대값
}

[Serializable]
public class ChasePatternSettingInfo
{
    public string ChaseName;                    //이: 추격 패턴의 이름
    public int EnterPortalStartNumber;          //입력값: Portal들을 구분하기 위해 줄이름
    public int EnterPortalEndNumber;            //입력값: Portal들을 구분하기 위해 줄이름
    public float IncreaseATKSpeed;              //입력값: 이 패턴이 실행될 때, ATK속도 증가값
    public float IncreaseMonsterSpeed;          //입력값: 이 패턴이 실행될 때, 이동몬스터 이동속도 증가값
    public float ChaseTime;                     //입력값: 이: Chase Pattern의 지속시간
    /// <summary>
    /// Positions use 1 = Start, 2 = Middle, 3 = End.
    /// </summary>
    public int ChaseStartPosition;              //입력값: 이: ChasePattern이 시작될때 Push되는, { 1 = Start, 2 = Middle, 3 = End}
    public int ChaseEndPosition;                //입력값: 이: ChasePattern이 끝날때 Push되는, { 1 = Start, 2 = Middle, 3 = End}
}

[Serializable]
public class RushPatternSettingInfo {

    public string RushName;                     //이: 러시패턴의 이름 
    public int EnterPortalStartNumber;          //입력값: Portal들을 구분하기위해 줄이름
    public int EnterPortalEndNumber;            //입력값: Portal들을 구분하기 위해 줄이름
    public float RushTime;                      //이: RushPattern의 지속시간
    public float IncreaseObjSpeed;              //이: 필드이동 속도증가값
    public float IncreaseSpeed;                 //입력값: 이: ATK속도, 이동몬스터 이동속도 증가값
}

[Serializable]
public class WaterPatternSettingInfo {

    public string WaterName;                    //이: WaterPattern의 이름
    public int EnterPortalStartNumber;          //입력값: Portal들을 구분하기 위해 줄이름
    public int EnterPortalEndNumber;            //입력값: Portal들을 구분하기 위해 줄이름
}
