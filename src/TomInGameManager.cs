/*
 * Runs one run of the runner game by linking the battle manager, the listener event bus and the
 * data and table singletons. Awake registers the object as a listener and as
 * InGameManager.Instance. Start moves the state to INITIALIZED and the battle to Initialization.
 * StartGame resets per-run counters, sets up the camera and world centre, then broadcasts
 * "ReadyToRun". HandleEvent moves to playing on "StartToRun" and ends the game on result or
 * give-up, and the GAME_END state handler finishes the battle. Gameplay callbacks add quest
 * counters in OngoingGameDataMgr and notify the main character's condition buffs, while lookups
 * pass through to the item and episode tables.
 */
using UnityEngine;
using System.Collections.Generic;
using Tangent.Game;
using RennoTro;

/// <summary>
/// 제품용(시연) 인게임 매니저
/// </summary>
public class TomInGameManager : InGameManager, IListener
{
    //---------------Fields---------------
    public SkyboxCamera skyboxCamera;
    public Camera m_mainCamera;
    public Transform m_cameraShaker;
    // Bus drop threshold count per 'N' meters
    public AnimationCurve m_busShiftingCurve;
    /// <summary>
    /// Seconds of camera shake left. Update counts it down only while time runs and the stage
    /// countdown is idle.
    /// </summary>
    float shakingTime;
    /// <summary>
    /// Static, so it is shared by every instance and can be set before a manager exists. Null or
    /// empty means no override, and entering a portal clears it.
    /// </summary>
    static string m_startPattern;

    /// <summary>
    /// Largest offset on each axis. Update picks a random point inside plus or minus this box every
    /// frame.
    /// </summary>
    Vector3 shakingAmount;

    float m_prevRunnerZ; 

    public Transform m_bumpPosition;

    //---------------Fields---------------
    // for Mega head start(huge reward)
    float m_megaHeadStartItemStartTime; // start time to define the millisecond tau
    float m_megaHeadStartItemEndTime; // end time
    int m_megaHeadUseCount; // cumulative use count(checking ui effect)

    // about the use of the item;
    bool m_vehicleCanSuperJump;
    bool m_vehicleCanDoubleJujmp;
    bool m_vehicleCanGlide;
    int m_vehicleTrailType;

    // 현재 인게임의 중심, 전방, 상향, 측면을 바라보는 PlayerPivot
    Vector3 m_ingameCenter;
    /// <summary>
    /// Holds only the run's z progress: both setters zero x and y.
    /// GetEstimatedArrivalTimeFromPlayer measures distance from this z.
    /// </summary>
    Vector3 m_platformCenter;
    /// <summary>
    /// Orientation of the current play space. The GetInGameForward, Up and Right methods rotate the
    /// world axes by it.
    /// </summary>
    Quaternion m_ingameRot;

    /// <summary>
    /// Charge for character switches, capped at ingameSetting.maxSkillValue. Each switch spends one
    /// whole unit.
    /// </summary>
    float m_characterChargingMeter;
    //---------------Fields---------------

    bool IListener.HandleEvent(string eventName, object data)
    {
        // Names are compared exactly and case-sensitively. The method returns true for every
        // event, including ones it ignores.
        if (eventName == "InGameContinue_SelectContinue")
        {
            BattleManager.Instance.SetState(BattleManager.State.BattleRevive);
        }
        else if (eventName == "OpenUI_StageGameResult" || eventName == "InGamePause_SelectGiveUp")
        {
            EndGame();
        }
        else if (eventName == "StartToRun")
        {
            SetState(STATE.INGAME_PLAYING);
            // Also records one stamina use, passing 3 as the id argument through
            // NotifyTaskManager_OnStemina.
            NotifyTaskManager_OnStemina(3);
        }
        return true;
    }

    //---------------Properties---------------
    public static InGameSettingInfo ingameSetting
    {
        // Nothing is cached: every read asks the table again, so OnGettingCharacterChangingItem
        // looks it up twice per call.
        get { return MonoSingleton<InGameSettingTableMgr>.instance.GetGameSettingData(); }
    }
    //---------------Properties---------------


    public bool IsStartPatternOverrided()
    {
        // Both null and "" count as not overridden. OnEnteringPortal clears the value with
        // SetStartPattern(null).
        return !string.IsNullOrEmpty(m_startPattern);
    }

    public bool IsTutorial()
    {
        return MonoSingleton<PlayerData>.instance.CurGamemode == PlayerData.Gamemode.AdventureRunTutorial ? true : false;
    }

    public static void SetStartPattern(string patternName)
    {
        m_startPattern = patternName;
    }

    public static string GetStartPattern()
    {
        return m_startPattern;
    }

    //---------------UnityEvents---------------
    void Awake()
    {
        // Registering here lets HandleEvent receive bus events. The static Instance is
        // overwritten, so the last manager to wake becomes the one reached through
        // InGameManager.Instance.
        MonoSingleton<ListenerManager>.instance.AddListener(this);

        InGameManager.Instance = this;
    }

    //---------------MonoBehaviour---------------
    void HandleOnStartLobby()
    {
    }

    // Use this for initialization
    void Start()
    {
        // The state changes only if it is still NONE, so a state set earlier is kept. The battle
        // manager is reset to Initialization in every case.
        if (STATE.NONE == GetState())
            SetState(STATE.INITIALIZED);

        BattleManager.Instance.SetState(BattleManager.State.Initialization);
    }

    // 시간자체를 멈추거나 할 때는 쓰지 말 것.
    public void ShakeCamera(float time, Vector3 amount)
    {
        // A new call replaces any running shake instead of adding to it. The time is in seconds
        // and is counted down by Update.
        shakingTime = time;
        shakingAmount = amount;
    }

    public void StopAllAnimations()
    {
    }

    void OnResumeRunning()
    {
        TimeManager.Resume();
    }

    void OnPauseRunning()
    {
        TimeManager.Pause();
    }

    void Update()
    {
        // While time is paused or the stage countdown runs, the else branch puts the shaker back
        // at zero but keeps shakingTime. The rest of the shake plays once play resumes.
        if(TimeManager.IsPaused() == false && shakingTime > 0.0f && StageInGameTimeCount.IsCounting() == false)
        {
            shakingTime -= Time.deltaTime;

            // Each axis is drawn uniformly between minus and plus the amount. For example, amount
            // (0.2, 0, 0) gives x in [-0.2, 0.2] with y and z at 0. The offset replaces the last
            // one rather than adding to it, so the shaker jitters around its parent's origin.
            Vector3 randomAmount = new Vector3(
                                        Mathf.Lerp(-shakingAmount.x, shakingAmount.x, Random.Range(0.0f, 1.0f)),
                                        Mathf.Lerp(-shakingAmount.y, shakingAmount.y, Random.Range(0.0f, 1.0f)),
                                        Mathf.Lerp(-shakingAmount.z, shakingAmount.z, Random.Range(0.0f, 1.0f)));
            m_cameraShaker.localPosition = randomAmount;
        }
        else
        {
            // Runs every idle frame, so the shaker rests at zero once shakingTime drops to zero or
            // below.
            m_cameraShaker.localPosition = Vector3.zero;
        }
    }

    public void PauseAndResumeTime(float pausingDuration)
    {
    }

    void OnContinueRunning()
    {
        // Used when play resumes after a continue: it sets the playing state and the battle's
        // revive state together.
        SetState(STATE.INGAME_PLAYING);
        BattleManager.Instance.SetState(BattleManager.State.BattleRevive);
    } 

    public string[] GetPlatformSequence()
    {
        string[] names = MonoSingleton<EpisodeTableMgr>.instance.GetEpisodeMapNames(MonoSingleton<PlayerData>.instance.CurEpisodeID, true);
        return names;
    }

    public override void StartGame()
    {
        // The order matters. The state changes first, then per-run counters are reset and the
        // object activated. BattleStart comes before camera setup, because GetMainCharacter reads
        // the main runner from the battle manager.
        SetState(STATE.START_INGAME);

        // The mega head start timing and use count and the switch meter start from zero each run.
        m_megaHeadStartItemStartTime = 0f;
        m_megaHeadStartItemEndTime = 0f;
        m_megaHeadUseCount = 0;
        m_characterChargingMeter = 0f;

        gameObject.SetActive(true);

        BattleManager.Instance.SetState(BattleManager.State.BattleStart);

        TomInGameCamera.Instance.Init(GetMainCharacter());

        // 컷신을 인게임 도중에 쓰는 경우는 컷신스크립트에서 Normal로 세팅하는 경우밖에 없다.
        if((BattleManager.Instance as ATBattleManager).IsCutScene() == false)
            TomInGameCamera.Instance.SetView(TomInGameCamera.VIEW.NORMAL);

        // Resets the play space to the origin with identity rotation, so forward is world +Z, and
        // refreshes the platform's visible bounds there.
        SetInGameCenterReturnNormalMode(Vector3.zero, Vector3.zero, Quaternion.identity);

        // Sent last, after camera and centres are ready. The "StartToRun" event handled in
        // HandleEvent is what moves the state to INGAME_PLAYING.
        SendEvent("ReadyToRun", null);
    }

    public void SendEvent(string eventName, object arg)
    {
        MonoSingleton<ListenerManager>.instance.SendDirectEvent(eventName, arg);
    }

    public void Release(GameObject r)
    {
        // Returns the object to the pool instead of destroying it.
        Pool.Despawn(r);
    }

    public bool CanCurrentVehicleSuperJump()
    {
        return (m_vehicleCanSuperJump);
    }
    public bool CanCurrentVehicleDoubleJump()
    {
        return (m_vehicleCanDoubleJujmp);
    }
    public bool CanCurrentVehicleGlide()
    {
        return (m_vehicleCanGlide);
    }
    public int GetCurrentVehicleTrailType()
    {
        return (m_vehicleTrailType);
    }

    public override void EndGame()
    {
        // Only changes the state. The GAME_END branch of OnStateChanged then moves the battle to
        // BattleFinish.
        SetState(STATE.GAME_END);
    }

    public override void Pause(bool pause)
    {
        if (pause == true)
        {
            TimeManager.Pause();
        }
        else
        {
            TimeManager.Resume();
        }
    }

    public void AddDistance(float s)
    {
        // The cast truncates toward zero: 2.9 adds 2 and -1.5 adds -1.
        MonoSingleton<OngoingGameDataMgr>.instance.AddDistance((int)s);
    }

    public override void AddScore(float s)
    {
        // The cast applies before doubling. For s = 7.6 with double score the result is 7 * 2 =
        // 14, not 15.
        int score = (int)s * (GetMainCharacter().IsDoubleScore() ? 2 : 1);
        MonoSingleton<OngoingGameDataMgr>.instance.AddScore(score);
    }

    public void AddPlayTime(float t)
    {
        MonoSingleton<OngoingGameDataMgr>.instance.AddPlayTime(t);
    }

    public void ActiveSkillScore(long s)
    {
        MonoSingleton<OngoingGameDataMgr>.instance.ApplyActiveSkillScore(s);
    }


    public void OnEnteringPortal(TomInGameObject t)
    {
        // A portal counts as big when its type is any of the four _Big variants.
        bool big = (TomInGameObject.TYPE.BattlePortal_Big == t.m_type) || (TomInGameObject.TYPE.EscapePortal_Big == t.m_type) || (TomInGameObject.TYPE.RandomPortal_Big == t.m_type) || (TomInGameObject.TYPE.RushPortal_Big == t.m_type);

        TomInGameObject.TYPE portaltype = t.m_type;
        // The target battle mode comes from the portal type. The battle manager gets the portal
        // size before SetMode switches to that mode.
        ATBattleManager.MODE ingamemode = ATBattleManager.GetTargetMode(portaltype);

        (BattleManager.Instance as ATBattleManager).SetBattleModePortalSize(ingamemode, big);
        (BattleManager.Instance as ATBattleManager).SetMode(ingamemode, t);

        // Analytics event tagged with the mode name and the portal's z position, truncated to a
        // long.
        GAHelper.GALogEvent(GAHelper.GAEventCategory.Portal, "EnteringPortal", ATBattleManager.GetTargetMode(t.m_type).ToString(), (long)t.GetPosition().z);

        // FindAll returns a new list, so later changes to m_items do not disturb this loop.
        List<TomInGameItem> portalItemList = TomInGameItem.m_items.FindAll(item => item.IsPortal());
        for (int i = 0; i < portalItemList.Count; i++)
        {
            TomInGameItem item = portalItemList[i];
            // Each listed portal of a different type that is not a random portal is logged as
            // abandoned. Its log uses the entered portal's z, not its own.
            if(item.m_type != portaltype && item.IsPortal() && false == item.IsRandomPortal())
            {
                GAHelper.GALogEvent(GAHelper.GAEventCategory.Portal, "AbandonedPortal", ATBattleManager.GetTargetMode(item.m_type).ToString(), (long)t.GetPosition().z);
            }
        }
        // After the first portal, IsStartPatternOverrided returns false.
        SetStartPattern(null);
    }

    /// <summary>
    /// Returns the battle to NORMAL mode and passes along the item being left.
    /// </summary>
    public void OnExitingFromPortal(TomInGameItem t)
    {
        (BattleManager.Instance as ATBattleManager).SetMode(ATBattleManager.MODE.NORMAL, t);
    }

    public InGameObject AddItem(Vector3 pos, int id)
    {
        // The prefab comes from the item table entry for id, and the platform builder spawns it at
        // pos.
        InGameObject result = DynamicPlatform.Instance.m_builder.AddItem(pos, GetItemInfo(id).PrefabName, null);
        return result;
    }

    public int OnGettingItem(int itemid, TomRunnerController runner)
    {
        // Returns whatever OngoingGameDataMgr.GainItem reports for this runner.
        return MonoSingleton<OngoingGameDataMgr>.instance.GainItem(itemid, runner);
    }

    public void OnGettingItem(int itemid, int number)
    {
        MonoSingleton<OngoingGameDataMgr>.instance.GainItem(itemid, number);
    }

    public void OnNearMiss()
    {
    }

    public void OnGettingLetter()
    {
    }

    /// <summary>
    /// Both daily and weekly features report unavailable here, and the daily letter is always "".
    /// </summary>
    public bool IsDailyItemAvailable()
    {
        return false;
    }

    public string GetDailyItemLetter()
    {
        return string.Empty;
    }

    public bool IsWeeklyHuntAvailable()
    {
        return false;
    }

    public void OnExpireRunningItem(int nID)
    {
        GetMainCharacter().OnExpireRunningItem(nID);
    }

    /// <summary>
    /// Returns 0 for every id.
    /// </summary>
    public float RunningItemDuration(int nID)
    {
        return 0f;
    }

    public void TryRide()
    {
    }

    public void CancelRide()
    {
    }

    public void OnCharacterDamageEvent(TomRunnerController runner, InGameObject byWhat)
    {
        string contents = string.Empty;
        var resultitem = byWhat as TomInGameObject;

        // When byWhat is a TomInGameObject and evaluates true, its type name is logged. Otherwise
        // byWhat's own ToString text is used.
        if (resultitem)
        {
            contents = resultitem.m_type.ToString();
        }
        else
        {
            contents = byWhat.ToString();
        }
        GAHelper.GALogEvent(GAHelper.GAEventCategory.InGame, "Damaged", contents, (long)runner.GetPosition().z);
    }

    public void OnCharacterDead(TomRunnerController runner)
    {
        // Logs analytics first, then broadcasts "characterDead" with the runner as the payload.
        GAHelper.GALogEvent(GAHelper.GAEventCategory.InGame, "Death", string.Empty, (long)runner.GetPosition().z);
        SendEvent("characterDead", runner);
    }

    public void CharacterChange(TomRunnerController runner)
    {
        SendEvent("characterTag", runner);
    }

    public void OnEpisodeFinish(UnityEngine.Object runner)
    {
        SendEvent("episodeFinish", runner);
    }

    public void ShowHUDText(string hudtext, string color)
    {
        // Known colour names add two hex codes after commas. For example, ("Hit", "Red") sends
        // "Hit,FF2846,53000C". Matching is case-sensitive, and any other name sends the text
        // unchanged.
        switch (color)
        {
            case "Green":
                {
                    hudtext = string.Format("{0},{1},{2}", hudtext, "9AFF17", "0E4201");
                }
                break;
            case "Red":
                {
                    hudtext = string.Format("{0},{1},{2}", hudtext, "FF2846", "53000C");
                }
                break;
            case "Yellow":
                {
                    hudtext = string.Format("{0},{1},{2}", hudtext, "F5EB00", "440E00");
                }
                break;
            case "Purple":  // PVP
                {
                    hudtext = string.Format("{0},{1},{2}", hudtext, "E84EFF", "2B0028");
                }
                break;
        }

        MonoSingleton<ListenerManager>.instance.SendDirectEvent("ShowHUDText", hudtext);
    }

    void OnStateChanged(InGameManager.STATE state)
    {
        // INITIALIZED, LOBBY and START_INGAME each set 60 fps. GAME_END finishes the battle, and
        // other states change nothing.
        switch(state)
        {
            case STATE.INITIALIZED: {
            Application.targetFrameRate = 60;
            } break;
            case STATE.LOBBY:       {
            Application.targetFrameRate = 60;
            } break;
            case STATE.START_INGAME: {
                Application.targetFrameRate = 60;
                // 게임이 시작됐음을 알림. 하나의 ListenerModule은 하나의 목적에만 동작하도록 만든다.
                // 하나의 ListenerModule이 여러가지 일을 수행해서는 안된다.
                MonoSingleton<ListenerManager>.instance.SendDirectEvent("CharacterVoice_" + CharacterVoiceMgr.CharacterVoiceType.Start.ToString());
                } break;
            case STATE.GAME_END:     {
                    BattleManager.Instance.SetState(BattleManager.State.BattleFinish);
                } break;
        }
    }

    public void NotifyTaskManager_OnJump(float x)
    {
        // Adds one jump to the quest counters and fires both the count-based and the single-action
        // jump buffs.
        MonoSingleton<OngoingGameDataMgr>.instance.AddUserBehavior(QuestTableMgr.PostconditionType.BehaviorCount_Jumping, 1);

        GetMainCharacter().NotifyConditionBuff(ItemTableMgr.Ability_TriggerCondition.BehaviorCount_Jump);
        GetMainCharacter().NotifyConditionBuff(ItemTableMgr.Ability_TriggerCondition.Behavior_Jump);
    }

    public void NotifyTaskManager_OnJumpOver(TomInGameObject jumpOverObject)
    {
        MonoSingleton<OngoingGameDataMgr>.instance.AddUserBehavior(QuestTableMgr.PostconditionType.UseCount_Obtacle, 1, jumpOverObject.GetID());
        GetMainCharacter().NotifyConditionBuff(ItemTableMgr.Ability_TriggerCondition.Behavior_JumpOver);
    }

    public void NotifyTaskManager_OnAvoid(int groupId, bool attack)
    {
        // The avoid buff fires only for a non-attack avoid whose bullet group differs from the
        // last one recorded. Several bullets from group 5 trigger it once.
        if(attack == false && GetMainCharacter().GetAvoidBulletGroupId() != groupId)
        {
            GetMainCharacter().NotifyConditionBuff(ItemTableMgr.Ability_TriggerCondition.Behavior_ChaseMode_Avoid);
        }

        // Recorded even for attacks, so a later avoid in the same group does not fire the buff.
        GetMainCharacter().SetAvoidBulletGroupId(groupId);
    }

    public void NotifyTaskManager_OnRoll(float x)
    {
        MonoSingleton<OngoingGameDataMgr>.instance.AddUserBehavior(QuestTableMgr.PostconditionType.BehaviorCount_Rolling, 1);

        // 시연은 여기서 처리함.
        GetMainCharacter().NotifyConditionBuff(ItemTableMgr.Ability_TriggerCondition.BehaviorCount_Roll);
        GetMainCharacter().NotifyConditionBuff(ItemTableMgr.Ability_TriggerCondition.Behavior_Rolling);
    }

    public void NotifyTaskManager_OnBump(TomInGameObject.TYPE type, int itemid)
    {
        MonoSingleton<OngoingGameDataMgr>.instance.AddUserBehavior(QuestTableMgr.PostconditionType.BehaviorCount_Crash, 1, itemid);

        GetMainCharacter().NotifyConditionBuff(ItemTableMgr.Ability_TriggerCondition.Behavior_Crash);
    }

    public void NotifyTaskManager_OnSlide()
    {
        GetMainCharacter().NotifyConditionBuff(ItemTableMgr.Ability_TriggerCondition.Behavior_SlideAvoid);
    }

    public void NotifyTaskManager_OnDestoryMonster(int itemid)
    {
        MonoSingleton<OngoingGameDataMgr>.instance.AddUserBehavior(QuestTableMgr.PostconditionType.KillCount_Monsters, 1, itemid);

        GetMainCharacter().NotifyConditionBuff(ItemTableMgr.Ability_TriggerCondition.KillCount_Monsters);
    }

    public int NotifyTaskManager_OnDestoryMonsterAndGetValue(int itemid)
    {
        int gain = 0;
        // Unlike NotifyTaskManager_OnDestoryMonster, this adds no quest count. It only returns the
        // value from the battle-mode kill buff.
        gain += GetMainCharacter().NotifyConditionBuffAndGetValue(ItemTableMgr.Ability_TriggerCondition.Behavior_BattleMode_KillMonster);
        return gain;
    }

    public void NotifyTaskManager_OnDestroyObject(int itemid)
    {
        MonoSingleton<OngoingGameDataMgr>.instance.AddUserBehavior(QuestTableMgr.PostconditionType.DestroyCount_Objects, 1, itemid);
    }

    public void NotifyTaskManager_OnBlowObject(int itemid)
    {
    }

    public void NotifyTaskManager_OnStemina(int itemid)
    {
        // itemid goes along as the counter's extra argument. HandleEvent passes 3 when the run
        // starts.
        MonoSingleton<OngoingGameDataMgr>.instance.AddUserBehavior(QuestTableMgr.PostconditionType.UseCount_Stamina, 1, itemid);
    }

    public float GetEstimatedArrivalTimeFromPlayer(Vector3 pos)
    {
        // Seconds until the player reaches pos. For pos.z 120, centre z 100 and speed 10, it gives
        // 2. A point behind gives a negative time, and zero speed gives an infinite or NaN float.
        float distance = pos.z - m_platformCenter.z;
        TomRunnerController player = GetMainCharacter();
        float result = distance / player.GetSpeedAt(pos.z);
        return result;
    }

    public void SetInGameCenter(Vector3 platformPos, Vector3 c, Quaternion rot)
    {
        // The platform gets the unmodified platformPos, while the stored centre keeps only z.
        m_platformCenter = platformPos;
        m_platformCenter.x = 0f;
        m_platformCenter.y = 0f;

        m_ingameRot = rot;
        m_ingameCenter = c;

        DynamicPlatform.Instance.UpdatePlayerPosition(platformPos);
    }

    /// <summary>
    /// Same as SetInGameCenter, except the platform updates its visible bounds instead of the
    /// player position. StartGame uses this form.
    /// </summary>
    public void SetInGameCenterReturnNormalMode(Vector3 platformPos, Vector3 c, Quaternion rot)
    {
        m_platformCenter = platformPos;
        m_platformCenter.x = 0f;
        m_platformCenter.y = 0f;

        m_ingameRot = rot;
        m_ingameCenter = c;

        DynamicPlatform.Instance.UpdateVisibleBounds(platformPos);
    }

    public Vector3 GetPlatformCenter()
    {
        return m_platformCenter;
    }

    public Vector3 GetInGameCenter()
    {
        return m_ingameCenter;
    }

    public Quaternion GetInGameRotation()
    {
        return m_ingameRot;
    }

    public Vector3 GetInGameForward()
    {
        // With identity rotation these return the world forward, up and right axes.
        return m_ingameRot * Vector3.forward;
    }
    public Vector3 GetInGameUp()
    {
        return m_ingameRot * Vector3.up;
    }
    public Vector3 GetInGameRight()
    {
        return m_ingameRot * Vector3.right;
    }

    public float GetCurrentSpeed()
    {
        TomRunnerController player = GetMainCharacter();
        // Before a main runner exists, speed reads as 0.
        if (player)
        {
            return player.GetCurrentSpeed();
        }
        return 0f;
    }

    public TomRunnerController GetMainCharacter()
    {
        // Each ATBattleManager call here relies on BattleManager.Instance being an
        // ATBattleManager. Otherwise the as cast yields null and the call throws
        // NullReferenceException.
        return (BattleManager.Instance as ATBattleManager).GetMain();
    }

    public string GetPrefabName(int id)
    {
        return MonoSingleton<ItemTableMgr>.instance.GetItemPrefabName(id);
    }

    public string GetRelayCharacterPrefabName()
    {
        return GetPrefabName(GetRelayCharacterID());
    }

    public string GetMainCharacterPrefabName()
    {
        return GetPrefabName(GetMainCharacterID());
    }

    public int GetMainCharacterID()
    {
        return MonoSingleton<PlayerData>.instance.GetCurCharacterID();
    }

    public int GetRelayCharacterID()
    {
        return MonoSingleton<PlayerData>.instance.GetRelayCharacterID();
    }

    public void Skill(int characterID = -1)
    {
        // The skill fires only when the runner reports it can launch and the battle is in NORMAL
        // mode.
        if (GetMainCharacter().CheckSkillLaunchable() &&  (BattleManager.Instance as ATBattleManager).GetMode() == ATBattleManager.MODE.NORMAL)
            GetMainCharacter().DoSkill();
    }

    public void OnGettingCharacterChangingItem(float c)
    {
        m_characterChargingMeter += c;
        // Clamped to the table maximum. With a maximum of 3, a meter at 2.5 gaining 1 ends at 3.
        if (m_characterChargingMeter > ingameSetting.maxSkillValue)
        {
            m_characterChargingMeter = ingameSetting.maxSkillValue;
        }
    }

    public float GetCharacterChargingMeter()
    {
        return m_characterChargingMeter;
    }

    public void ChangeCharacter(int characterID = -1)
    {
        // Needs at least one full unit. The skill after the switch fires only in NORMAL mode.
        if (m_characterChargingMeter >= 1)
        {
            SwitchCharacter(characterID);

            if((BattleManager.Instance as ATBattleManager).GetMode() == ATBattleManager.MODE.NORMAL)
                GetMainCharacter().DoSkill();
        }
    }

    /// <summary>
    /// Round-robin cursor over the owned characters that persists between calls. With three
    /// characters, successive calls pick entries 0, 1, 2, 0.
    /// </summary>
    int characterIndex = 0;
    public void SwitchCharacter(int itemID)
    {
        // A negative id picks the next owned character. An empty list makes the modulo throw
        // DivideByZeroException.
        if(itemID < 0)
        {
            var list = MonoSingleton<PlayerData>.instance.GetUserCharacterList();
            itemID = list[(characterIndex++) % list.Count].ItemId;
        }

        (BattleManager.Instance as ATBattleManager).ChangeCharacter(itemID);
        // Spends one unit. The balance check lives in ChangeCharacter, not here.
        m_characterChargingMeter--;
    }

    public bool IsDead()
    {
        return GetMainCharacter().IsDead();
    }

    public float GetNormalizedPortalDistance(out TomInGameObject.TYPE type)
    {
        return (BattleManager.Instance as ATBattleManager).GetNormalizedPortalDistance(out type);
    }

    public float CheckDayAndNightDistance()
    {
        return (BattleManager.Instance as ATBattleManager).CheckDayAndNightDistance();
    }

    public float GetNormalizedGoalDistance()
    {
        return (BattleManager.Instance as ATBattleManager).GetNormalizedGoalDistance();
    }

    public float GetRemainingTimeForCurrentMode()
    {
        return (BattleManager.Instance as ATBattleManager).GetRemainingTimeForCurrentMode();
    }

    public ItemInfo GetItemInfo(string prefabName)
    {
        return MonoSingleton<ItemTableMgr>.instance.GetItemInfoByPrefabName(prefabName);
    }

    public string GetItemPrefabName(TomInGameObject.TYPE t)
    {
        return MonoSingleton<ItemTableMgr>.instance.GetItemInfoByInGameItemType(t).PrefabName;
    }

    public ItemInfo GetItemInfo(int itemID)
    {
        return MonoSingleton<ItemTableMgr>.instance.GetItemData(itemID);
    }

    public float GetItemValue(int itemID)
    {
        ItemAbilityInfo findinfo = MonoSingleton<ItemTableMgr>.instance.GetAbilityValueInGameItem(itemID, ItemTableMgr.Ability_Effect.None);
        // Falls back to 0 when the item has no ability entry for this effect.
        return findinfo != null ? findinfo.GetAbilityValue() : 0;
    }

    public enum ItemID
    {
        Coin = 200001,
        MysteryBox = 200014,
    }

    public ItemAbilityInfo GetItemAbilityInfo(int itemID, ItemTableMgr.Ability_Effect effecttype = ItemTableMgr.Ability_Effect.None)
    {
        ItemAbilityInfo result = MonoSingleton<ItemTableMgr>.instance.GetAbilityValueInGameItem(itemID, effecttype);
        return result;
    }

    public float GetItemValue(int itemID, ItemTableMgr.Ability_Effect effecttype)
    {
        ItemAbilityInfo findinfo = MonoSingleton<ItemTableMgr>.instance.GetAbilityValueInGameItem(itemID, effecttype);
        return findinfo != null ? findinfo.GetAbilityValue() : 0;
    }
    
    public float GetItemEffectiveTimeValue(int itemID)
    {
        ItemAbilityInfo findinfo = MonoSingleton<ItemTableMgr>.instance.GetAbilityValueInGameItem(itemID, ItemTableMgr.Ability_Effect.None);
        // Reads EffectiveTime from the ability entry, or 0 when there is none.
        return findinfo != null ? findinfo.GetAbilityValueInfo().EffectiveTime : 0f;
    }

    public float GetItemEffectiveTimeValue(int itemID, ItemTableMgr.Ability_Effect effecttype)
    {
        ItemAbilityInfo findinfo = MonoSingleton<ItemTableMgr>.instance.GetAbilityValueInGameItem(itemID, effecttype);
        return findinfo != null ? findinfo.GetAbilityValueInfo().EffectiveTime : 0f;
    }

    public float GetAdditiveAbilityValue(int itemid, ItemTableMgr.Ability_Effect effectType
                                        , int value = 0
                                        , ItemTableMgr.Ability_TriggerCondition condition = ItemTableMgr.Ability_TriggerCondition.Always)
    {
        // Passes to the item table with 0 fixed as the second argument.
        return MonoSingleton<ItemTableMgr>.instance.GetAdditiveAbilityValue(itemid, 0, effectType, value, condition);
    }

    public EpisodeStageInfo GetEpisodeStageInfo(int stageid)
    {
        return MonoSingleton<EpisodeTableMgr>.instance.GetEpisodeStageInfo(stageid);
    }

    public string GetEpisodeStageBgmName(int stageId)
    {
        EpisodeStageInfo stageinfo = MonoSingleton<EpisodeTableMgr>.instance.GetEpisodeStageInfo(stageId);
        // A stage id not found in the table yields "" instead of null.
        return stageinfo == null ? string.Empty : stageinfo.StageSound;
    }
}
