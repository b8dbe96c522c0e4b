using UnityEngine;
using RennoTro;
using UnityEngine.UI;

/// <summary>
/// 테스터 동적 스크롤 
/// 스크립팅이 완료되기전까지는 
/// 더미코드로 유지
/// </summary>
public class DynamicScrollItemTester : MonoBehaviour
{
    public Text _txt;
    public Button _btn;

    public void OnClicked()
    {
        // Finds the list by its scene object name, so this throws if that object is missing or
        // lacks the component.
        LoopVerticalScrollRect loopRect = GameObject.Find("sp_obj_ItemMail").GetComponent<LoopVerticalScrollRect>();
        
        // 테스터버튼을 인수로 넣어 검색 및 제거한다.
        loopRect.DeleteListitem( this.gameObject );
    }
}
