/*
 * Reacts to the Escape key each frame once no tutorial is running and the stage and player
 * singletons exist. In battle it toggles pause. Elsewhere it closes the open popup, asks whether
 * to quit, or returns from the quest stage to the lobby.
 */
using RennoTro;
using System;
using UnityEngine;

public class AOSBackBtnMgr : MonoBehaviour
{
	private void Update()
	{
		// Unity's overloaded == operator means these checks also reject singleton objects that
		// have been destroyed.
		if (MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() == null && !(MonoSingleton<StageMgr>.instance == null) && !(MonoSingleton<PlayerData>.instance == null))
		{
			HandleAOSBackBtn();
		}
	}

	private void HandleAOSBackBtn()
	{
		// The key is ignored while the loading, result or web view stages show, while the player
		// is animating, and unless IsEndPopupOpen returns true.
		if (Input.GetKeyDown(KeyCode.Escape) && !MonoSingleton<StageMgr>.instance.GetStageObj(GameDefine.StageLoadingIndicatorName).activeSelf && MonoSingleton<StageMgr>.instance.IsEndPopupOpen() && !MonoSingleton<StageMgr>.instance.GetStageObj("StageResult").activeSelf && !MonoSingleton<StageMgr>.instance.GetStageObj("StageWebView").activeSelf && !MonoSingleton<PlayerData>.instance.IsAnimationing())
		{
			if (UIBuilderMgr.GetUIBuilder("UIBuilderInGame").isActiveAndEnabled)
			{
				// Pause handling only runs while the in-game stage is active, a character is alive
				// and IsFinish(30f) is false.
				if (MonoSingleton<StageMgr>.instance.GetStageObj("StageInGame").activeSelf && ((ATBattleManager)Tangent.Game.BattleManager.Instance).CheckAliveCharacters() && !((ATBattleManager)Tangent.Game.BattleManager.Instance).IsFinish(30f))
				{
					// A non-empty popup name means a popup is open, so Escape closes it and
					// resumes play. Otherwise Escape pauses and shows the pause stage.
					if (MonoSingleton<StageMgr>.instance.CurPopupName != string.Empty)
					{
						MonoSingleton<ListenerManager>.instance.SendDirectEvent("InGame_UnPause");
						MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
					}
					else
					{
						MonoSingleton<ListenerManager>.instance.SendDirectEvent("InGame_Pause");
						MonoSingleton<StageMgr>.instance.SetCurStage("StageInGamePause");
					}
				}
			}
			else if (!MonoSingleton<StageMgr>.instance.GetStageObj("StageBI").activeSelf)
			{
				if (MonoSingleton<StageMgr>.instance.CurPopupName != string.Empty)
				{
					MonoSingleton<StageMgr>.instance.CloseCurPopup(true, false);
				}
				else
				{
					string message = LocalizationMgr.GetMessage(50008);
					// Uses GameDefine's text when message 50008 has no localized value.
					if (message == string.Empty)
					{
						message = GameDefine.PopupTextWhenExit;
					}
					if (MonoSingleton<StageMgr>.instance.CurStageName != "StageQuest")
					{
						MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", message), delegate(string x)
						{
							// Only the "Yes" answer quits; any other reply does nothing here.
							if (x == "Yes")
							{
								Application.Quit();
							}
						}, false);
					}
					else
					{
						// On the quest stage, Escape returns to the lobby instead of offering to
						// quit.
						MonoSingleton<StageMgr>.instance.SetCurStage("StageLobby");
					}
				}
			}
		}
	}
}
