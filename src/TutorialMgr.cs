/*
 * Runs a step-by-step tutorial driven by TutorialTableMgr rows, each chosen by quest id and step
 * number. CheckNewTutorial picks the in-progress quest and loads step 1. ExcuteTutorialAction then
 * shows UI, sends events and arms the step. StepUp advances once the step's condition is met,
 * either through a listener event in HandleEvent or through a tap or countdown polled in Update.
 * On the last step one completion request goes to UserBehaviorMgr, and finishTutorial tears down
 * on its reply. A quest id kept in preferences lets a completion cut off by quitting be finished
 * on the next check.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using RennoTro;
using TangentFramework;
using Random = System.Random;

/// <summary>
/// TutorialMgr.
/// </summary>
public class TutorialMgr : MonoSingleton<TutorialMgr>, IListener
{
	//튜토리얼 진행 정도
	private int _curQuestId;
	/// <summary>
	/// Starts at 1 for each new quest and grows by one per StepUp; together with _curQuestId it
	/// selects the current TutorialInfo row.
	/// </summary>
	private int _curStep;
	
	private TutorialInfo _tutorialInfo;

	/// <summary>
	/// Countdown for a WaitForSeconds step: ExcuteTutorialAction sets it to Target times 0.01, so
	/// Target "150" gives 1.5, and Update subtracts Time.smoothDeltaTime until it drops below zero.
	/// </summary>
	private float _waitingSeconds;

	private Action _checkNewTutorialCallback;
	private Action _checkTutorialStepCallback;

	/// <summary>
	/// Quest id read from preferences by the last CheckNewTutorial; GetTutorialInfo drops any row
	/// whose quest matches it.
	/// </summary>
	private int _savedLocalQuestId;

	bool LastServerAccept = false;
	/// <summary>
	/// CheckTutorialServerError sets this and nothing in this class clears it; once set,
	/// HandleEvent ignores every event.
	/// </summary>
	private bool quitTutorialServerError = false;

	private StageInGame stageInGame = null;


    bool IListener.HandleEvent(string eventName, object data)
	{
		if (quitTutorialServerError)
		{
            return true;
		}
		else
		{
			// Any StartToRun event advances a GoToInGameTutorial step, whatever
			// WaitingListenerEvent holds.
			if (eventName == "StartToRun" && _tutorialInfo != null
				&& _tutorialInfo.Action == TutorialTableMgr.ActionType.GoToInGameTutorial)
			{
                StepUp();
			}

            if (_tutorialInfo != null && _tutorialInfo.Action == TutorialTableMgr.ActionType.WaitForListenerEvent && eventName == _tutorialInfo.WaitingListenerEvent)
			{
				switch(eventName)
				{
					case "InGameObjectEvent":
					case "DropInBattlePortal":
					case "KillMonster":
						// A null Target accepts any object type; otherwise data must be a
						// TomInGameObject.TYPE whose name equals Target.
						if( _tutorialInfo.Target == null || _tutorialInfo.Target == ((TomInGameObject.TYPE)data).ToString() )
							StepUp();
						break;
					case "DropInChasePortal":
						StepUp();
						break;
					case "InGameInputEvent":
						if( _tutorialInfo.Target == (string) data )
							StepUp();
						break;
					case "OutCameTutorialStart":
                        // Switches from the in-game UI builder to the out-game one before
                        // advancing.
                        UIBuilderMgr.SetActive("UIBuilderOutGame", true);
                        UIBuilderMgr.SetActive("UIBuilderInGame", false);
                        StepUp();
						break;
					case "TutorialBtnClick":
						StepUp();						
						break;
					case "CharacterSkillLevelUp":						
						StepUp();
						break;
					case "TutorialGachaBtnClick":
						// Stores the quest id before stepping so that, if the app closes before
						// the server confirms, the next CheckNewTutorial completes the quest.
						SaveToLocal(_tutorialInfo.QuestId);
						StepUp();
						break;
					case "OutGameShopOpenClick":
						StepUp();
						break;
					case "GuideQuestOpen":
						StepUp();
						break;

				}
			}
		}
		return true;
	}
	
	public override void Init()
	{
		// HandleEvent receives no tutorial events until this registration has run.
		MonoSingleton<ListenerManager>.instance.AddListener(this);
	}

	public void CheckNewTutorial(Action callback)
	{
		if (null != callback)
		{
			_checkNewTutorialCallback = callback;
		}

		int nextQuestId = MonoSingleton<TutorialTableMgr>.instance.GetInProgressTutorialId();
		
		//해당 요청에 대한 서버 응답 받기 전에 종료해 서버가 완료 유지하고 있는지 확인
		_savedLocalQuestId = LoadFromLocal();

		if (_savedLocalQuestId != 0)
		{
			// Completes the stored quest without waiting for a reply and clears the stored id,
			// though _savedLocalQuestId keeps the value for the checks below.
			MonoSingleton<UserBehaviorMgr>.instance.ImmediatelyCompleteUserBehavior(_savedLocalQuestId);
			GAHelper.GALogEvent(GAHelper.GAEventCategory.Tutorial, "Finish", string.Empty ,_savedLocalQuestId);
				
			SaveToLocal(0);
		}	
		
		//튜토리얼 한번이라도 재협
		if (nextQuestId == _savedLocalQuestId)
		{
			// Reached when the in-progress id equals the stored one, including when both are 0, so
			// the callback runs at once and no step is loaded.
			if (null != _checkNewTutorialCallback)
				_checkNewTutorialCallback();
			_checkNewTutorialCallback = null;
		}
		else
		{
			//새로운 퀘스트
			if (_curQuestId != nextQuestId && nextQuestId != 0)
			{
				// A quest restarts at step 1 only when its id differs from the current one, so a
				// repeat call for the same quest keeps the current step.
				_curQuestId = nextQuestId;
				_curStep = 1;
				LastServerAccept = false;

                GetTutorialInfo();
				GAHelper.GALogEvent(GAHelper.GAEventCategory.Tutorial, "Start", string.Empty ,nextQuestId);
				GAHelper.StageIsChanged("Tutorial_" + nextQuestId);
			}

			//이미 완료된 퀘스트 일수도 있으니 여기서 체크
			if (_tutorialInfo != null && _tutorialInfo.Action == TutorialTableMgr.ActionType.GoToInGameTutorial)
			{
				// An in-game tutorial step clears current game data and starts an
				// AdventureRunTutorial game before its action runs; the callback stays stored for
				// finishTutorial.
				Camera.main.clearFlags = CameraClearFlags.Depth;
                MonoSingleton<OngoingGameDataMgr>.instance.ClearData();
                MonoSingleton<OngoingGameDataMgr>.instance.StartGame( PlayerData.Gamemode.AdventureRunTutorial );
                ExcuteTutorialAction();
			}
			else
			{
				ExcuteTutorialAction();
				if (null != _checkNewTutorialCallback)
					_checkNewTutorialCallback();
				_checkNewTutorialCallback = null;
			}
		}
	}
	
	public bool EnsureButtonIsBlockedByTutorial(string stageName, string objName)
	{
		// A button is blocked only while a step with IsButtonBlocked is active, unless stage and
		// object name both match the step's non-empty allowed pair.
		if (_tutorialInfo == null) return false;
		if (!_tutorialInfo.IsButtonBlocked) return false;
		if (!string.IsNullOrEmpty(_tutorialInfo.AllowableButtonStage) &&
		    !string.IsNullOrEmpty(_tutorialInfo.AllowableButtonName) &&
		    _tutorialInfo.AllowableButtonStage == stageName &&
		    _tutorialInfo.AllowableButtonName == objName)
		{
			return false;
		}
			
		return true;
	}

	public TutorialInfo GetCurTutorialInfo()
	{
        return _tutorialInfo;
	}

	private void Update()
	{
		// Only ClickScreen and WaitForSeconds steps are polled here; other actions wait for
		// listener events or step on at once.
		if (_tutorialInfo == null) return;

		if (_tutorialInfo.Action == TutorialTableMgr.ActionType.ClickScreen)
		{
			HandleClickScreenActionTypeOnUpdate();
		}	
		else if (_tutorialInfo.Action == TutorialTableMgr.ActionType.WaitForSeconds)
		{
			HandleWaitForSecondsActionTypeOnUpdate();
		}		
	}
	
	private void HandleClickScreenActionTypeOnUpdate()
	{		
		if (_tutorialInfo.IsBeginning)
		{					
			// In the editor a left mouse press counts; on devices only the Began phase of the
			// first touch does.
			if (UTIL.IsEditor())
			{
				if (Input.GetMouseButtonDown(0)) StepUp();
			}
			else
			{
				if (Input.touchCount > 0)
				{
					if (Input.GetTouch(0).phase == TouchPhase.Began) StepUp();
				}
			}					
		}		
	}
	
	private void HandleWaitForSecondsActionTypeOnUpdate()
	{		
		if (_tutorialInfo.IsBeginning)
		{
			_waitingSeconds -= Time.smoothDeltaTime;
			if (_waitingSeconds < 0) StepUp();
		}		
	}
	
	private void StepUp()
	{
		if (_tutorialInfo == null) return;
	
		//StepUp할 때 Object 비활성화
		if(!String.IsNullOrEmpty(_tutorialInfo.DeactivateObjectNameWhenStepUpToNext))
			SetActive_Object(false);
		
		//InGame 마지막 이면
		if( _tutorialInfo.IsInGameLast )
		{
            // Leaving the in-game part clears game data, ends the game and sets the lobby stage,
            // and resetting the flag makes this run once per row.
            MonoSingleton<OngoingGameDataMgr>.instance.ClearData();
            InGameManager.Instance.EndGame();
            MonoSingleton<StageMgr>.instance.SetCurStage("StageLobby");
			
			_tutorialInfo.IsInGameLast = false;
		}
		
		if( _tutorialInfo.IsLast )
		{
			// LastServerAccept is reset only when a new quest starts, so one completion request is
			// sent per quest.
			if (!LastServerAccept)
			{
				LastServerAccept = true;
				MonoSingleton<UserBehaviorMgr>.instance.ImmediatelyCompleteUserBehavior(_tutorialInfo.QuestId, result =>
				{
					finishTutorial();
				});
			}			
		}
		else
		{		
			//TutorialMgr에 Step값 갱신
			_curStep++;
			
			//TutorialInfo 갱신
			GetTutorialInfo();
			
			// A None action calls StepUp again, so consecutive None rows are run through in one
			// chain; if no row exists for the new step, _tutorialInfo is null and nothing runs.
			ExcuteTutorialAction();
		}
	}

	private void finishTutorial()
	{
		// Clears the stored quest id first so a later CheckNewTutorial does not complete this
		// quest again.
		SaveToLocal(0);
        TomInGameManager.SetStartPattern(string.Empty);
		if (null != _tutorialInfo)
			GAHelper.GALogEvent(GAHelper.GAEventCategory.Tutorial, "Finish", string.Empty ,_tutorialInfo.QuestId);
		_tutorialInfo = null;

		// Stays true from here until the fade's callback sets it back to false.
		PlayerData.instance.forcePreventSetOnCharacter = true;

		if (null != _checkNewTutorialCallback)
		{
			_checkNewTutorialCallback();
		}

		MonoSingleton<StageMgr>.instance.CloseAllPopup(false);

		MonoSingleton<ListenerManager>.instance.SendDirectEvent("TutorialEnd");

		FadeScreen(() =>
		{
			PlayerData.instance.forcePreventSetOnCharacter = false;
		});
	}

	private void ExcuteTutorialAction()
	{	
		if (_tutorialInfo == null) return;		

		switch (_tutorialInfo.Pause)
		{
			case TutorialTableMgr.PauseType.Pause:
				MonoSingleton<ListenerManager>.instance.SendDirectEvent("InGame_Pause");				
				break;
			case TutorialTableMgr.PauseType.UnPause:
				MonoSingleton<ListenerManager>.instance.SendDirectEvent("InGame_UnPause");			
				break;
		}
		
		if (!String.IsNullOrEmpty(_tutorialInfo.ListenerTrigger))
		{
			MonoSingleton<ListenerManager>.instance.SendDirectEvent(_tutorialInfo.ListenerTrigger);
		}
					
		SetActive_Object(true);
		SetText();
					
		switch (_tutorialInfo.Action)
		{
			case TutorialTableMgr.ActionType.ClickScreen:
				ExcuteClickScreenAction();	
				break;
			case TutorialTableMgr.ActionType.WaitForSeconds:
				_waitingSeconds = float.Parse(_tutorialInfo.Target) * 0.01f;
				_tutorialInfo.IsBeginning = true;				
				break;	
			case TutorialTableMgr.ActionType.None:
				StepUp();
				break;
		}
	}
	
	//임시 코드
	public bool IsShowInGameTutorial()
	{
		// The StageInGame component is looked up once and cached; the method returns false while
		// the stage object is missing or inactive.
		if (stageInGame == null)
		{
			GameObject uiObj = MonoSingleton<StageMgr>.instance.GetStageObj("StageInGame");
			if (uiObj == null)
				return false;
			stageInGame = uiObj.GetComponent<StageInGame>();
		}
		
		if (stageInGame.gameObject.activeSelf == false)
			return false;
		
		return stageInGame.sp_obj_Tutorial.activeSelf;
	}

	// 클릭 스크린 액션 발생 
	private void ExcuteClickScreenAction()
	{
		if (!_tutorialInfo.IsBeginning)
		{
            _tutorialInfo.IsBeginning = true;
        }
	}

    // 튜토리얼 정보 가져오기 
    private void GetTutorialInfo()
	{
		// Returns null when the table has no row for this quest and step, or when the row's quest
		// is the one already completed from preferences.
		_tutorialInfo = MonoSingleton<TutorialTableMgr>.instance.GetTutorialInfo(_curQuestId, _curStep);

		//마지막 퀘스트라서 없을 수도 있음 
		if (_tutorialInfo != null && _savedLocalQuestId == _tutorialInfo.QuestId)
		{
			_tutorialInfo = null;		
		}			
	}
	
	private void SaveToLocal(int questId)
	{
		UTIL.PreSetInt("OngoingTutorialQuestId", questId);
	}

	private int LoadFromLocal()
	{
		// 0 means no quest is waiting for completion.
		return UTIL.PreGetInt("OngoingTutorialQuestId", 0);
	}

	private bool SetActive_Object(bool isActive)
	{
		if( string.IsNullOrEmpty(_tutorialInfo.UIStageName) )
			return false;

		//활성화 비활성화 경우에 맞지 않는 오브젝트라면 그냥 제끼기 
		string node = string.Empty;
		if (isActive)
			node = _tutorialInfo.ActivateObjectName;
		else
			node = _tutorialInfo.DeactivateObjectNameWhenStepUpToNext;

		if (string.IsNullOrEmpty(node))
			return false;

		GameObject obj = MonoSingleton<StageMgr>.instance.GetStageObj(_tutorialInfo.UIStageName);
		if (obj != null)
		{
			Stage stage = obj.GetComponent<Stage>();
	
			GameObject memberObj = null;

			// The node string can list several member names; each is read from the Stage component
			// by name and switched on or off.
			string[] Nodes = TangentFramework.Utils.ConvertToStrList(node);
			for (int i = 0; i < Nodes.Length; i++)
			{
				UTIL.GetMemberValue<GameObject>(stage, Nodes[i], out memberObj);
				memberObj.SetActive(isActive);
			}
			return true;
		}

		return false;
	}

	private void SetText()
	{
		if( string.IsNullOrEmpty(_tutorialInfo.UIStageName) )
			return;

		if( string.IsNullOrEmpty(_tutorialInfo.TextObjectName) )
			return;

		GameObject obj = MonoSingleton<StageMgr>.instance.GetStageObj(_tutorialInfo.UIStageName);
		if (obj != null)
		{
			Stage stage = obj.GetComponent<Stage>();
	
			Text textComp = null;
			UTIL.GetMemberValue<Text>(stage, _tutorialInfo.TextObjectName, out textComp);
			
			textComp.text = _tutorialInfo.Text;
		}	
	}

	// 스크린 페이드 아웃 
	private void FadeScreen(Action action)
	{
		var _faderPrefab = GameObject.Instantiate(MonoSingleton<ObjectMgr>.instance.GetObject("screenFader"));
		var fader = _faderPrefab.GetComponent<SceneFadeInOut>();
		fader._callback = action;
		fader.sceneStarting = true;
	}

	public bool CheckTutorialServerError()
	{
		if (GetCurTutorialInfo() == null)
			return false;
		
		// Acts only while a step is loaded: each call hides the out-game tutorial stage and clears
		// game data, but popups are closed and the flag set only the first time.
		GameObject outGameTutorial = MonoSingleton<StageMgr>.instance.GetStageObj("StageOutGameTutorial");
		outGameTutorial.SetActive(false);
        MonoSingleton<OngoingGameDataMgr>.instance.ClearData();

		if (!quitTutorialServerError)
		{
            MonoSingleton<StageMgr>.instance.CloseAllPopup(false);
            quitTutorialServerError = true;
		}
	
		
        return true;
	}

	public bool GetTutorialServerError()
	{
		// True only while the error flag is set and a step is still loaded.
		return (quitTutorialServerError == true && GetCurTutorialInfo() != null);
	}

}
