using UnityEngine;
using RennoTro;

/// <summary>
/// Pause screen of a run. StageInGame has already sent "InGame_Pause"; resuming goes through the
/// 3-2-1 countdown of StageInGameTimeCount, which returns to StageInGame and sends
/// "InGame_UnPause". Giving up ends the run and opens the result.
/// </summary>
public class StageInGamePause : Stage
{
    public override void OnStageActivated()
    {
        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
            case "Button_Resume":
                StageInGameTimeCount.type = StageInGameTimeCount.pauseType.InGame_UnPause;
                MonoSingleton<StageMgr>.instance.SetCurStage("StageInGameTimeCount");
                break;
            case "Button_GiveUp":
                MonoSingleton<ListenerManager>.instance.SendDirectEvent("InGamePause_SelectGiveUp");
                MonoSingleton<StageMgr>.instance.SetCurStage("StageResult");
                break;
        }
    }
}
