using UnityEngine;

/// <summary>
/// One sheet row naming a water section and the portal line it belongs to.
/// </summary>
public class WaterPatternSettingCSV{

    public string WaterName;                    //이: WaterPattern의 이름
    public int EnterPortalNumber;               //입력값: Portal들을 구분하기 위해 줄이름
}
