using UnityEngine;

/// <summary>
/// One sheet row of rush settings for a single portal line, with integer values.
/// </summary>
public class RushPatternSettingCSV {

    public string RushName;                     //이: 러시패턴의 이름 
    public int EnterPortalNumber;               //입력값: Portal들을 구분하기위해 줄이름
    public int RushTime;                        //입력값: 이: RushPattern의 지속시간
    public int IncreaseObjSpeed;                //입력값: 이: 필드이동 속도증가값
	public int IncreaseSpeed;					//입력값: 이: ATK속도, 이동몬스터 이동속도 증가값
}
