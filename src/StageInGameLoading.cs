using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RennoTro;

/// <summary>
/// Loading screen between the run lobby and the run: shows a loading tip, starts the game through
/// the run lobby's handler, and raises Get_SetTipTextTime once the tip has been up long enough;
/// OngoingGameDataMgr waits for that flag before it enters StageInGame.
/// </summary>
public class StageInGameLoading : Stage
{
    public static bool Get_SetTipTextTime;

    public Text sp_txt_TipInfo { get; set; }

    float TipShowTime = 2.0f;

    public override void OnStageActivated()
    {
        Get_SetTipTextTime = false;
        if (GameDefine.GetLoadingTipTextLengh > 0)
        {
            sp_txt_TipInfo.text = GameDefine.GetOutGameLoadingTip_Text(Random.Range(0, GameDefine.GetLoadingTipTextLengh));
        }
        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);

        StartCoroutine(ShowTip());

        if (StageAdventureRunLobby.m_StartGame_Handler != null)
        {
            StageAdventureRunLobby.m_StartGame_Handler();
        }
    }

    IEnumerator ShowTip()
    {
        yield return new WaitForSecondsRealtime(TipShowTime);
        Get_SetTipTextTime = true;
    }
}
