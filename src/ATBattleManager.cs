/*
 * Runs one stage of a runner game. It builds stat parameters for the player's characters and for
 * spawned objects, and it switches between a normal running mode and three portal-entered modes
 * (chase, battle and rush), driving camera, platform, lighting, fog, sky latitude and music to
 * match. SetMode starts ChangeMode_Coroutine, which cancels reserved items, deletes enemies, hands
 * the new mode to the camera, the platform and the mode-wave actions created in SetupActionsOnce,
 * and then settles the runner after the portal. OnBattleUpdate runs each frame: it culls objects
 * near the stage end or left behind in battle, advances the day/night cycle from the distance run,
 * and toggles the ability debuff on state changes. Character swaps go through ChangeCharacter,
 * which reuses runner controllers cached in m_friends. Mode, runner and distance accumulators are
 * shared across these paths, so OnBattleStart resets them each time a stage begins.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Tangent.Game;
using TangentFramework;
using RennoTro;

/// <summary>
/// Overrides the BattleManager hooks for initialization, start, per-frame update, revive and
/// finish, and adds the mode, portal, day/night and finish logic on top of the base object creation
/// and team handling.
/// </summary>
public class ATBattleManager : BattleManager
{
    /// <summary>
    /// AddBarrenDistance casts an incoming item id straight to this enum, so only ids equal to
    /// TagDebuff or AbilityDebuff reach a debuff. None bounds the range that ClearBarrenData loops
    /// over.
    /// </summary>
    public enum BarrenType
    {
        TagDebuff = 800001,
        AbilityDebuff = 800002,
        None = 800003
    }

    /// <summary>
    /// NORMAL is plain running; CHASE, BATTLE and RUSH each have an ATModeWave and a portal type.
    /// WATER and MAX have no branch of their own in this class and take each switch's default path.
    /// </summary>
    public enum MODE
    {
        NORMAL,
        CHASE,  //도망가기
        BATTLE,
        RUSH,   //돌진
        WATER,
        MAX,
    }

    /// <summary>
    /// Adds nothing to SimpleWorker; its single instance is the mode timer whose remaining and
    /// normalized execution time are read while in a portal mode.
    /// </summary>
    public class ModeChanger : SimpleWorker
    {
    }

    /// <summary>
    /// Team ids filled by CreateTwoSides in OnInitializationBattle; runners and allies join
    /// m_ourTeam, and CreateEnemy uses m_enemyTeam.
    /// </summary>
    private int m_ourTeam;
    private int m_enemyTeam;

    /// <summary>
    /// Current main runner; TagAnimation and ReviveAnimation replace it with another cached
    /// controller.
    /// </summary>
    private TomRunnerController m_runner;
    private ATInGameCutScene m_cutScene;

    private TomInGameItem m_cutSceneEndingItem;

    /// <summary>
    /// Stage values copied from the episode table by SetCurStage; stageId also selects the normal
    /// BGM, the barren graphic effect and the day/night caption.
    /// </summary>
    private int stageId;
    private int stageHpReduce;
    private float stageSpeedVariation;

    /// <summary>
    /// Changed inside ChangeMode_Coroutine only after the entry fade, so GetMode still returns the
    /// old mode during a transition.
    /// </summary>
    private MODE m_gameMode = MODE.NORMAL;
    private ModeChanger m_modeTimer = null;
    /// <summary>
    /// Runner controllers keyed by character id, kept so a character re-entering through tag or
    /// revive reuses its object; cleared in OnBattleFinish.
    /// </summary>
    private Dictionary<int, TomRunnerController> m_friends = new Dictionary<int, TomRunnerController>();
    /// <summary>
    /// Holds only BATTLE, CHASE and RUSH after SetupActionsOnce; GetModeWave returns null for any
    /// other mode.
    /// </summary>
    private Dictionary<MODE, ATModeWave> m_ModeWave = new Dictionary<MODE, ATModeWave>();
    private Dictionary<BarrenType, BarrenDebuff> m_barrenDebuffs = new Dictionary<BarrenType, BarrenDebuff>();

    private List<TomInGameObject.TYPE> m_portalPool = new List<TomInGameObject.TYPE>();

    private PlatformBuilder.PLATFORM_ARRANGE_TYPE curNormalPlatformType = PlatformBuilder.PLATFORM_ARRANGE_TYPE.CandyKingdom;

    /// <summary>
    /// Handles of the running mode-change and character-change coroutines, kept so a new request
    /// stops the previous one before starting.
    /// </summary>
    private IEnumerator changeMode = null;
    private IEnumerator changeCharacter_co = null;
    private float timer = 0;
    private int m_modeSeqIndex = 0;

    /// <summary>
    /// Parameters cached by (prefab name, level), so every object created with the same pair gets
    /// the same Parameter instance.
    /// </summary>
    private GenericPool<Tuple<string, int>, InGameObject.Parameter> m_paramPool = new GenericPool<Tuple<string, int>, InGameObject.Parameter>();
    private bool isBarrenDebuff = false;
    /// <summary>
    /// Read only by OnBattleStart and IsCutScene; when true the stage opens with the in-game cut
    /// scene instead of starting the run directly.
    /// </summary>
    private bool cutScene = true; // 컷신으로할지 안할지를 결정 하는부분

    /// <summary>
    /// prevPortalPos and portalDistance track forward progress toward the next portal in NORMAL;
    /// prevBattlePartalPos and exitportalDistance track progress toward the exit portal in BATTLE.
    /// </summary>
    private Vector3 prevPortalPos = Vector3.zero;
    private Vector3 prevBattlePartalPos = Vector3.zero;
    private float portalDistance = 0f;
    private float exitportalDistance = 0f;

    private Vector3 prevDayAndNightPos = Vector3.zero;
    private float dayAndNightDistance = 0f;
    /// <summary>
    /// Starts at 1 and goes up by one at every day/night switch; odd counts pick one caption and
    /// even counts the other, and two counts make one in-game day.
    /// </summary>
    private int changeDayAndNightCount = 1;

    /// <summary>
    /// One counter per input type; AddInputCount ignores any type whose index is 4 or more.
    /// </summary>
    private int[] InputCount = new int[4];
    private bool isday = true;

    protected override void OnInitializationBattle()
    {
        m_teamManager.CreateTwoSides(out m_ourTeam, out m_enemyTeam);
    }

    public TomRunnerController GetMain()
    {
        return m_runner;
    }

    /// <summary>
    /// Builds a runner parameter from the character tables. Unlike GetParameter it applies no level
    /// scaling: HP comes straight from the stat table, the level is the user's enhance level, and
    /// AI and move type are never set.
    /// </summary>
    InGameObject.Parameter BuildInGameObjectParameters(int characterID)
    {
        TomRunnerController.Parameter param = null;

        ItemInfo itemData = MonoSingleton<ItemTableMgr>.instance.GetItemData(characterID);

        // The parameter subclass is picked from the character type in the item table; an
        // unrecognized type logs an error.
        if (itemData.characterType == ItemTableMgr.CharacterType.Finn)
            param = new FinnParameter();
        else if (itemData.characterType == ItemTableMgr.CharacterType.Jake)
            param = new JakeParameter();
        else if (itemData.characterType == ItemTableMgr.CharacterType.Bublegum)
            param = new PBParameter();
        else if (itemData.characterType == ItemTableMgr.CharacterType.Marceline)
            param = new PBParameter();
        else
            CLog.LogError("invalid characterID");

        CharacterEquipmentInfo characterEquipInfo = MonoSingleton<CharacterEquipmentInfoTableMgr>.instance.GetCharacterEquipData(characterID);

        // Equipment is optional; without an equipment row the weapon, missile and explosion
        // prefabs stay unset.
        if (characterEquipInfo != null)
        {
            param.SetWeapon(characterEquipInfo.EquipmentItemInfo.PrefabName);
            param.SetMissile(characterEquipInfo.BulletItemInfo.PrefabName);
            param.SetExplosion(characterEquipInfo.ExplosionPrefab);
        }

        StatInfo statInfo = MonoSingleton<ItemTableMgr>.instance.GetCharacterStat(characterID);

        float maxHp = statInfo.GetStatInfo(ItemTableMgr.StatType.HP).GetAbilityValue();
        param.InitHP(maxHp);
        param.SetLevel(MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(characterID).EnhanceLevel);

        param.SetAttack((float)statInfo.GetStatAbilityValue(ItemTableMgr.StatType.Damage));
        param.SetDefense((float)statInfo.GetStatAbilityValue(ItemTableMgr.StatType.Armor));
        param.SetCooltime(statInfo.GetAbilityMinCoolTime(ItemTableMgr.StatType.Damage), statInfo.GetAbilityMaxCoolTime(ItemTableMgr.StatType.Damage));
        param.SetDuration(statInfo.GetAbilityEffectiveTime(ItemTableMgr.StatType.Damage));
        param.SetExecutionChance(statInfo.GetExecuteChange(ItemTableMgr.StatType.Damage));
        // Table values for speed, attack range and critical chance are scaled by 0.01, e.g. a
        // speed of 650 becomes 6.5.
        param.SetMoveSpeed((float)statInfo.GetStatAbilityValue(ItemTableMgr.StatType.Speed) * 0.01f);
        param.SetHPDrainPerSec(statInfo.GetStatAbilityValue(ItemTableMgr.StatType.ReduceHPSpeed));

        // The portal system id is supplied later through SetChangeMode when a portal mode starts.
        param.SetPortalSystemData(null);

        param.SetAttackRange(statInfo.GetStatAbilityValue(ItemTableMgr.StatType.AttackRange) * 0.01f);
        param.SetCriticalChance((float)statInfo.GetStatAbilityValue(ItemTableMgr.StatType.CriticalChance) * 0.01f);

        param.SetRadius(itemData.Radius);
        return param;
    }

    /// <summary>
    /// Returns the cached parameter for (name, level) when one exists. Otherwise it looks the
    /// prefab name up in the item table, fills the parameter, and caches it even when the name is
    /// unknown, so an unknown name logs its error once and later calls get the same unfilled
    /// parameter.
    /// </summary>
    public override InGameObject.Parameter GetParameter(string name, int level)
    {
        Tuple<string, int> key = new Tuple<string, int>(name, level);
        InGameObject.Parameter param = m_paramPool.Find(key);
        if (param != null)
            return param;
        param = new InGameObject.Parameter();

        ItemInfo itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemInfoByPrefabName(name);

        if (itemInfo != null)
        {
            CharacterEquipmentInfo characterEquipInfo = MonoSingleton<CharacterEquipmentInfoTableMgr>.instance.GetCharacterEquipData(itemInfo.ItemId);

            if (characterEquipInfo != null)
            {
                if (characterEquipInfo.EquipmentItemInfo != null)
                {
                    param.SetWeapon(characterEquipInfo.EquipmentItemInfo.PrefabName);
                }
                if (characterEquipInfo.BulletItemInfo != null)
                {
                    param.SetMissile(characterEquipInfo.BulletItemInfo.PrefabName);
                }
                param.SetAI(characterEquipInfo.AI);
                param.SetExplosion(characterEquipInfo.ExplosionPrefab);

                CharacterEquipmentInfo moveType = MonoSingleton<CharacterEquipmentInfoTableMgr>.instance.GetCharacterEquipData(itemInfo.ItemId);
                // The move type falls back to Normal when there is no equipment row.
                param.SetEnemyMoveType(moveType == null ? CharacterEquipmentInfoTableMgr.MoveType.Normal : moveType.MoveType);
            }

            // Stats are read at item level 1, using the enhance type of the first listed ability
            // or None when the item has no abilities; the level is applied afterwards through
            // GetLevelWithIncreaseStatValue.
            StatInfo itemStat = MonoSingleton<ItemTableMgr>.instance.GetItemStat(itemInfo.ItemId, 1, itemInfo.ListItemAbility.Count == 0 ? ItemTableMgr.ItemAbility_EnhanceType.None : itemInfo.ListItemAbility[0].EnhanceType);

            // HP, attack, defense and critical chance scale with the requested level.
            int maxHp = GetLevelWithIncreaseStatValue(itemStat.GetStatAbilityValue(ItemTableMgr.StatType.HP), level);

            param.InitHP(maxHp);
            param.SetLevel(level);
            param.SetAttack((float)GetLevelWithIncreaseStatValue(itemStat.GetStatAbilityValue(ItemTableMgr.StatType.Damage), level));
            param.SetCooltime(itemStat.GetAbilityMinCoolTime(ItemTableMgr.StatType.Damage), itemStat.GetAbilityMaxCoolTime(ItemTableMgr.StatType.Damage));
            param.SetDuration(itemStat.GetAbilityEffectiveTime(ItemTableMgr.StatType.Damage));
            param.SetExecutionChance(itemStat.GetExecuteChange(ItemTableMgr.StatType.Damage));
            param.SetDefense((float)GetLevelWithIncreaseStatValue(itemStat.GetStatAbilityValue(ItemTableMgr.StatType.Armor), level));

      

            // Speed and attack range pass level 1, which adds nothing, so they stay at table value
            // × 0.01 rounded to two decimals, e.g. 655 → 6.55.
            float speed = Utils.RoundValue(GetLevelWithIncreaseStatValue( itemStat.GetStatAbilityValue(ItemTableMgr.StatType.Speed),1) * 0.01f, 2);
            param.SetMoveSpeed(speed);
            
            param.SetAttackRange(Utils.RoundValue(GetLevelWithIncreaseStatValue( itemStat.GetStatAbilityValue(ItemTableMgr.StatType.AttackRange),1) * 0.01f, 2));
            param.SetScore(itemStat.GetStatAbilityValue(ItemTableMgr.StatType.Score));
            
            param.SetCriticalChance(Utils.RoundValue( GetLevelWithIncreaseStatValue( itemStat.GetStatAbilityValue(ItemTableMgr.StatType.CriticalChance), level) * 0.01f, 2));
            param.SetRadius(itemInfo.Radius);
        }
        else
        {
            CLog.LogError("Invalid name:" + name);
        }

        m_paramPool.Add(key, param);
        return param;
    }

    /// <summary>
    /// Adds a per-level percentage from config: the config value × 0.0001, rounded to two decimals,
    /// is the increase for each level above 1. Example: config 500 gives 0.05, so a value of 100 at
    /// level 3 becomes 100 + (int)(100 × 2 × 0.05) = 110. Levels 0 and 1 both return the value
    /// unchanged.
    /// </summary>
    int GetLevelWithIncreaseStatValue(int value, int level)
    {
        if (level == 0)
            return value;

        int increaseStatValue = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MonsterLvWithIncreaseStatValueByPacent");


        value += (int)(value * ((level-1) * Utils.RoundValue(increaseStatValue * 0.0001f,2)));

        return value;
    }

    /// <summary>
    /// Same formula for float stats, but the increase is cast to int before it is added, e.g. 200.5
    /// at level 2 with factor 0.05 becomes 200.5 + (int)10.025 = 210.5.
    /// </summary>
    float GetLevelWithIncreaseStatValue(float value, int level)
    {
        if (level == 0)
            return value;

        int increaseStatValue = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MonsterLvWithIncreaseStatValueByPacent");


        value += (int)(value * ((level - 1) * Utils.RoundValue(increaseStatValue * 0.0001f, 2)));

        return value;
    }


    /// <summary>
    /// Caps the level at the MaxMonsterLevel config before building, e.g. with a cap of 50 a
    /// request for level 70 uses level 50. The capped level is also the cache key.
    /// </summary>
    public InGameObject CreateEnemy(string name, int level)
    {
        level = Mathf.Min(MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxMonsterLevel"), level);
        return New(name, m_enemyTeam, GetParameter(name, level));
    }

    /// <summary>
    /// Allies get no level cap.
    /// </summary>
    public InGameObject CreateAlly(string name, int level)
    {
        return New(name, m_ourTeam, GetParameter(name, level));
    }

    public MODE GetMode()
    {
        return m_gameMode;
    }

    /// <summary>
    /// Enemies are whatever is hostile to the main runner; the list is fetched once before
    /// deleting.
    /// </summary>
    public void DeleteAllEnemies()
    {
        List<InGameObject> enemies = GetAllEnemies();
        for (int i = 0; i < enemies.Count; ++i)
        {
            Delete(enemies[i]);
        }
    }

    public List<InGameObject> GetAllEnemies()
    {
        return GetHostileObjects(GetMain());
    }

    /// <summary>
    /// m_modeTimer exists only after SetupActionsOnce has run.
    /// </summary>
    public float GetRemainingTimeForCurrentMode()
    {
        return m_modeTimer.GetRemainingExecutionTime();
    }

    public ModeChanger GetModeTimer()
    {
        return m_modeTimer;
    }

    /// <summary>
    /// Registers every mode action once: the mode timer, one wave per portal mode, the cut scene,
    /// and a separate BarrenDebuff per debuff type. The cut scene stays disabled until
    /// StartCutScene.
    /// </summary>
    protected override void SetupActionsOnce()
    {
        m_modeTimer = AddToActionPool(new ModeChanger()) as ModeChanger;
        m_ModeWave[MODE.BATTLE] = AddToActionPool(new ATBattleModeWave()) as ATBattleModeWave;
        m_ModeWave[MODE.CHASE] = AddToActionPool(new ATChaseModeWave()) as ATChaseModeWave;
        m_ModeWave[MODE.RUSH] = AddToActionPool(new ATRushModeWave()) as ATRushModeWave;
        m_cutScene = AddToActionPool(new ATInGameCutScene()) as ATInGameCutScene;
        // Kept disabled so the cut scene does not run until OnBattleStart starts a phase.
        m_cutScene.Disable();

        m_barrenDebuffs[BarrenType.TagDebuff] = AddToActionPool(new BarrenDebuff()) as BarrenDebuff;
        m_barrenDebuffs[BarrenType.AbilityDebuff] = AddToActionPool(new BarrenDebuff()) as BarrenDebuff;
    }

    /// <summary>
    /// The item id doubles as the BarrenType, so ids that match neither debuff key are ignored.
    /// </summary>
    public void AddBarrenDistance(int itemid, int graphicId, float start, float end)
    {
        if (m_barrenDebuffs.ContainsKey((BarrenType)itemid))
        {
            m_barrenDebuffs[(BarrenType)itemid].AddBarrenDist(graphicId, start, end);
        }
    }

    /// <summary>
    /// Returns null for None, the only enum value with no debuff instance.
    /// </summary>
    public BarrenDebuff GetBareenData(BarrenType type)
    {
        if (m_barrenDebuffs.ContainsKey(type))
        {
            return m_barrenDebuffs[type];
        }
        return null;
    }

    /// <summary>
    /// Pushes the current m_gameMode to whichever runner is main; tag and revive call it again so
    /// the incoming runner takes the active mode.
    /// </summary>
    void ApplyModeToMainCharacter()
    {
        GetMain().SetControlMode(m_gameMode);
    }

    /// <summary>
    /// Runs a full mode switch. First comes an optional portal fade, then teardown of the old mode,
    /// platform and wave setup, lighting, sound and camera for the new mode, and finally the portal
    /// exit and the return of control. The ingameStart flag marks the first call from
    /// OnBattleStart.
    /// </summary>
    IEnumerator ChangeMode_Coroutine(MODE m, InGameObject cause, bool ingameStart = false)
    {
        // With a cause (the portal object), entering a portal mode plays the runner's enter
        // animation and fades to dark over 1 s; returning to NORMAL fades over 0.2 s. Without a
        // cause, as on start or revive, there is no delay.
        if (cause != null)
        {
            if (m != MODE.NORMAL)
            {
                TomRunnerController runner = GetMain();
                runner.OnEnteringPortal(cause.GetPosition());

                float transitionDuration = 1.0f;
                InGameLightManager.Instance.SetColor(Color.black, Color.grey, Color.black, transitionDuration);
                yield return new WaitForSeconds(transitionDuration);
            }
            else
            {
                InGameLightManager.Instance.SetColor(Color.black, Color.grey, Color.black, 0.2f);
                yield return new WaitForSeconds(0.2f);
            }
        }


        // The previous mode decides at the end whether this was an exit from a portal mode back to
        // NORMAL.
        MODE prevmode = m_gameMode;

        // && binds tighter than ||, so the runner's position is remembered when leaving NORMAL for
        // a portal mode, or at game start; the NORMAL branch later restores it through
        // ApplyRememberbyChangeMode.
        if (m != MODE.NORMAL && m_gameMode == MODE.NORMAL || ingameStart)
        {
            GetMain().RememberCurPosbyEnterPortal(ingameStart);

        }

        // 예약되있던 포탈제거
        for (PlatformBuilder.RESERVEED_TYPE i = PlatformBuilder.RESERVEED_TYPE.PORTAL; i < PlatformBuilder.RESERVEED_TYPE.NONE; ++i)
        {
            // The loop above cancels every reserved type from PORTAL up to, but not including,
            // NONE, so it depends on the enum order of RESERVEED_TYPE.
            DynamicPlatform.Instance.m_builder.CancelReservedItem(i);
        }
        DeleteAllEnemies();

        // NORMAL uses portal system id 0; each portal mode takes its id from the in-game settings.
        int portalsystemId = 0;
        if (m != MODE.NORMAL)
            portalsystemId = GetPortalSystemId(m);

        GetMain().SetChangeMode(portalsystemId, ingameStart);

        // Clears any completion callback so a timer left over from the previous mode cannot fire
        // into the new one.
        m_modeTimer.SetExecutionCompletionCallback(null);

        // Every wave is cleared, not only the previous one, before the new mode's wave is entered
        // below.
        Dictionary<MODE, ATModeWave>.Enumerator iter = m_ModeWave.GetEnumerator();

        while (iter.MoveNext())
        {
            iter.Current.Value.ClearMode();
        }

        m_gameMode = m;
        TomInGameCamera.Instance.SetMode(m);

        DynamicPlatform.Instance.SetMode(m);

        // Defaults used by NORMAL and overridden per mode; the skybox defaults to 70% of the
        // ambient color, and the colors are applied with untwirlDuration, which stays 0 in every
        // branch, so they change instantly.
        Color ambientLightColor = Color.white;
        Color pointLightColor = Color.white;
        Color skyboxColor = ambientLightColor * 0.7f;
        float fog = InGameLightManager.cameraFogStart;
        float untwirlDuration = 0f;
        bool fogEnable = false;
        bool lightEnable = false;
        float lightHeight = 5f;
        float lightRange = 100f;
        float lightIntensity = 0.5f;
        // Resets the portal progress so GetNormalizedPortalDistance starts from 1 again.
        portalDistance = 0f;
        switch (m)

        {
            // Chase rebuilds the platform 30 units behind the platform center and starts its wave
            // at that same point.
            case MODE.CHASE:
                fogEnable = true;
                lightEnable = true;
                pointLightColor = Color.black;
                Vector3 pos = ingameManager.GetPlatformCenter() - Vector3.forward * 30f;
                DynamicPlatform.Instance.ReplacePlatformByModeChange(ingameManager.GetPlatformCenter() - Vector3.forward * 30f); 
                m_ModeWave[MODE.CHASE].EnterMode(pos);

                ambientLightColor = Color.white * 0.8f;
                skyboxColor = ambientLightColor * 0.5f;
                break;
            // Battle rebuilds the platform 10 units behind center, starts its wave 70 units ahead,
            // and uses closer fog (30) with a wider, stronger point light.
            case MODE.BATTLE:
                {
                    fogEnable = true;

                    lightEnable = true;
                    Vector3 Pos = ingameManager.GetPlatformCenter() + Vector3.forward * 70f;
                    DynamicPlatform.Instance.ReplacePlatformByModeChange(ingameManager.GetPlatformCenter() - Vector3.forward * 10f); 
                    m_ModeWave[MODE.BATTLE].EnterMode(Pos);

                    pointLightColor = new Color32(0xBF, 0xC4, 0xE8, 255);
                    ambientLightColor = new Color32(0x37, 0x29, 0x6E, 255);
                    skyboxColor = new Color32(0x1E, 0x1F, 0x2E, 255);
                    fog = 30f;
                    lightHeight = 5f;
                    lightRange = 110f;
                    lightIntensity = 0.8f;
                }
                break;
            // Rush keeps the default colors but turns the point light off.
            case MODE.RUSH:
                {
                    fogEnable = true;
                    lightEnable = false;

                    DynamicPlatform.Instance.ReplacePlatformByModeChange(ingameManager.GetPlatformCenter() - Vector3.forward * 10f);
                    m_ModeWave[MODE.RUSH].EnterMode(ingameManager.GetPlatformCenter());
                }
                break;
            // NORMAL and any other mode: restore the remembered position, restart the platform,
            // and reserve the three food items. Each is placed in a random lane x of -1, 0 or 1
            // (the int Random.Range excludes its max) at center z plus that food type's generation
            // distance.
            default:
                fogEnable = true;
                lightEnable = true;
                untwirlDuration = 0f;
                pointLightColor = isday ? Color.black : Color.white;
                lightIntensity = InGameLightManager.Instance.GetNormalNightLightIntensity();
                GetMain().ApplyRememberbyChangeMode();
                DynamicPlatform.Instance.Restart(ingameManager.GetPlatformCenter() - Vector3.forward * 10f, ingameManager.GetPlatformCenter());
                Vector3 portalPos = new Vector3(UnityEngine.Random.Range(-1, 2), 0, ingameManager.GetPlatformCenter().z + DynamicPlatform.Instance.m_builder.GetReservedGenDistance(PlatformBuilder.RESERVEED_TYPE.FOOD1));
                DynamicPlatform.Instance.m_builder.SetReservedItem(PlatformBuilder.RESERVEED_TYPE.FOOD1, portalPos, TomInGameObject.TYPE.Food1);
                portalPos = new Vector3(UnityEngine.Random.Range(-1, 2), 0, ingameManager.GetPlatformCenter().z + DynamicPlatform.Instance.m_builder.GetReservedGenDistance(PlatformBuilder.RESERVEED_TYPE.FOOD2));
                DynamicPlatform.Instance.m_builder.SetReservedItem(PlatformBuilder.RESERVEED_TYPE.FOOD2, portalPos, TomInGameObject.TYPE.Food2);
                portalPos = new Vector3(UnityEngine.Random.Range(-1, 2), 0, ingameManager.GetPlatformCenter().z + DynamicPlatform.Instance.m_builder.GetReservedGenDistance(PlatformBuilder.RESERVEED_TYPE.FOOD3));
                DynamicPlatform.Instance.m_builder.SetReservedItem(PlatformBuilder.RESERVEED_TYPE.FOOD3, portalPos, TomInGameObject.TYPE.Food3);

                break;
        }

        // Applied after the platform and waves are set up, so the runner gets the new mode in its
        // new surroundings.
        ApplyModeToMainCharacter();

        // Portal modes apply their fog, colors and BGM here and switch off the frost effect.
        // Returning to NORMAL leaves light color to the day/night logic and plays the stage BGM,
        // except at game start.
        if (m != MODE.NORMAL)
        {
            InGameLightManager.Instance.SetFog(fog, 0.5f);
            InGameLightManager.Instance.SetColor(ambientLightColor, pointLightColor, skyboxColor, untwirlDuration);
            PlayInGameSoundBGM(m);
            SetBarrenEnvironment(false, false);
        }
        else
        {
            // if no start case
            if (!ingameStart)
            {
                PlayInGameNormalSoundBGM(stageId);
            }
        }
        InGameLightManager.Instance.Light = lightEnable;
        InGameLightManager.Instance.Fog(fogEnable);
        InGameLightManager.Instance.SetLight(Vector3.up * lightHeight, lightRange, lightIntensity);

        // The chase intro moves the camera to the "Dummy_cam" child of the object returned by the
        // chase wave's GetIceKing. It then pauses time for 2 s with a sepia tone and shows a
        // localized text before restoring the camera.
        if (m == MODE.CHASE)
        {
            float transitionDuration = 0.5f;
            TomInGameCamera.Instance.SetCameraTransformOverride(((ATChaseModeWave)m_ModeWave[MODE.CHASE]).GetIceKing().transform.FindChildIncludingDeactivated("Dummy_cam"), true, transitionDuration);
            yield return new WaitForSeconds(transitionDuration);
            float pausingDuration = 2f;
            TimeManager.PauseAndResumeTime(pausingDuration);
            TomInGameCamera.Instance.SepiaTone(true);
            ATEffectAnimator.SetText(LocalizationMgr.GetMessage(11113));
            yield return new WaitForSeconds(0.1f);

            TomInGameCamera.Instance.SepiaTone(false);
            TomInGameCamera.Instance.RestoreCameraTransformOverride(0.5f);
        }

        // Portal-entered changes end here. Exiting back to NORMAL places the portal 3 units left
        // of the runner at height 6, follows the runner's camera dummy, and holds normal speed
        // through a 1 s and then a 2 s wait. Entering a portal mode heals the runner by 5 and
        // finishes the portal at once.
        if (cause != null)
        {
            
            TomRunnerController runner = GetMain();
            if (m == MODE.NORMAL && prevmode != MODE.NORMAL)
            {
                //포탈타고 다시 나갈 경우임
                Vector3 pos = runner.GetPosition();
                pos.x -= 3f;
                pos.y = 6f;
                cause.SetPosition(pos);

                runner.OnExitingFromPortal();

                TomInGameCamera.Instance.SetCameraTransformOverride(runner.transform.FindChildIncludingDeactivated("Dummy_cam"));
                runner.SetNormalSpeedDuration(1.5f);

                yield return new WaitForSeconds(1.0f);
                runner.FinishPortalProcess();
                TomInGameCamera.Instance.RestoreCameraTransformOverride(0.5f);
                yield return new WaitForSeconds(2.0f);
                runner.SetNormalSpeedDuration(0.1f);
            }
            else
            {
                runner.AddHP(5f);
                runner.FinishPortalProcess();
            }
        }

        // Control returns only if the coroutine reaches its end; a later SetMode that stops it
        // runs its own copy of these lines. Abilities stay paused in every mode except NORMAL.
        GetMain().SetControllable(true);
        GetMain().OnPauseAbility(m != MODE.NORMAL, false);
    }

    /// <summary>
    /// The track name comes from the in-game manager for the given stage id.
    /// </summary>
    public void PlayInGameNormalSoundBGM(int id)
    {
        ATEffectAnimator.ChangeBGM(ingameManager.GetEpisodeStageBgmName(id));
    }

    /// <summary>
    /// Only BATTLE, RUSH and CHASE have a track here; any other mode leaves the current BGM
    /// playing.
    /// </summary>
    void PlayInGameSoundBGM(MODE m)
    {
        string strSoundBGM = string.Empty; ;

        switch (m)
        {
            case MODE.BATTLE:
                strSoundBGM = "Shooting";
                break;
            case MODE.RUSH:
                strSoundBGM = "Rush";
                break;
            case MODE.CHASE:
                strSoundBGM = "Escape";
                break;
        }

        if (strSoundBGM != string.Empty)
            ATEffectAnimator.ChangeBGM(strSoundBGM);
    }

    /// <summary>
    /// Sends the SetInGameMode event at once, then stops any transition still in progress so two
    /// mode changes never interleave; the stopped one skips its remaining steps.
    /// </summary>
    public void SetMode(MODE m, InGameObject cause, bool ingameStart = false)
    {
        MonoSingleton<ListenerManager>.instance.SendDirectEvent("SetInGameMode");

        if (changeMode != null)
        {
            StopCoroutine(changeMode);
        }
        changeMode = ChangeMode_Coroutine(m, cause, ingameStart);
        StartCoroutine(changeMode);
    }

    /// <summary>
    /// Indexes the wave table directly, so mode has to be BATTLE, CHASE or RUSH.
    /// </summary>
    public void SetBattleModePortalSize(MODE mode, bool large)
    {
        m_ModeWave[mode].SetLargePortal(large);
    }

    public ATModeWave GetModeWave(MODE mode)
    {
        if (m_ModeWave.ContainsKey(mode))
        {
            return m_ModeWave[mode];
        }
        return null;
    }

    /// <summary>
    /// Returns null if the RUSH wave is missing or is not an ATRushModeWave.
    /// </summary>
    public ATRushModeWave GetRushModeWave()
    {
        return GetModeWave(MODE.RUSH) as ATRushModeWave;
    }

    /// <summary>
    /// Sets up a stage. It clears the previous ending item, sets the return center at z = 5,
    /// creates or reuses the main runner there (which also initializes platform data), initializes
    /// every wave, and enters NORMAL with ingameStart. With no cause and NORMAL the coroutine has
    /// no yield, so it runs to completion inside SetMode, and the white colors set afterwards win.
    /// </summary>
    protected override void OnBattleStart()
    {
        Init();
        m_gameMode = MODE.NORMAL;

        int characterId = ingameManager.GetMainCharacterID();
        ItemInfo itemdata = MonoSingleton<ItemTableMgr>.instance.GetItemData(characterId);
        ClearCutSceneEndingItem();

        Vector3 pos = Vector3.forward * 5f;

        ingameManager.SetInGameCenterReturnNormalMode(pos, Vector3.zero, Quaternion.identity);

        m_runner = InitCharacter(characterId, pos, Vector3.forward);

        Dictionary<MODE, ATModeWave>.Enumerator iter = m_ModeWave.GetEnumerator();
        while (iter.MoveNext())
        {
            KeyValuePair<MODE, ATModeWave> curElem = iter.Current;
            curElem.Value.InitMode();
        }
        SetMode(m_gameMode, null, true);
        InGameLightManager.Instance.SetColor(Color.white, Color.white, Color.white, 0);
        TomInGameCamera.Instance.SepiaTone(false); // 기본으로 켜지면서 버그있음 꺼줘야한다.
        isday = true;
        TOD_Sky.Instance.SetLatitude(0f);

        // With the cut scene, the runner stops and the phase depends on the tutorial; without it,
        // abilities are set off, the day caption shows, and StartToRun is sent.
        if (cutScene)
        {
            m_runner.StopRunning();
            m_cutScene.StartCutScene(ingameManager.IsTutorial() ? ATInGameCutScene.Phase.StartPhase1 : ATInGameCutScene.Phase.StartPhase3);
        }
        else
        {
            // Calls through the global instance cast back to this class.
            m_runner.SetAbilityStat(false);
            ((ATBattleManager)BattleManager.Instance).ShowChangeDayAndNightText();
            MonoSingleton<ListenerManager>.instance.SendDirectEvent("StartToRun");
        }
        
        // Progress accumulators are reset after the first SetMode so a new stage starts every
        // distance from zero.
        dayAndNightDistance = portalDistance = 0f;
        changeDayAndNightCount = 1;
        prevPortalPos = prevDayAndNightPos = Vector3.zero;
        isBarrenDebuff = false;

        ResetInputCount();
        // Passing immediately gives an alpha coefficient of 0 for the frost effect.
        SetBarrenEnvironment(false, true);
        m_modeSeqIndex = 0;
    }

    protected override void OnBattleFinish()
    {
        // Lighting returns to white at once; cached runners are dropped, so the next stage creates
        // fresh controllers.
        InGameLightManager.Instance.SetColor(Color.white, Color.white, Color.white, 0);
        m_friends.Clear();
    }

    public TomRunnerController GetCharacter(int itemID)
    {
        TomRunnerController val;
        if (m_friends.TryGetValue(itemID, out val) == true)
            return val;
        else
            return null;
    }

    /// <summary>
    /// Returns the cached runner for the id, re-enabled and with its buffs cleared except the base
    /// stat, or creates one at TomInGameObject.andromeda and captures its base stat. Either way it
    /// is then moved to pos facing dir and given the model prefab for that id. Mid-game swaps
    /// (gameStart false) call SetAbilityStat(false); only game start reinitializes platform data.
    /// </summary>
    TomRunnerController InitCharacter(int characterID, Vector3 pos, Vector3 dir, bool gameStart = true)
    {
        TomRunnerController runner;
        if (m_friends.ContainsKey(characterID))
        {
            runner = m_friends[characterID];
            runner.gameObject.SetActive(true);
            runner.ClearBuffDataIgnoreBaseStat();
        }
        else
        {
            InGameObject main = New("Runner", characterID, m_ourTeam, BuildInGameObjectParameters(characterID));

            main.transform.position = TomInGameObject.andromeda;
            runner = main.GetComponent<TomRunnerController>();
            m_friends[characterID] = runner;
            runner.SetAbilityBaseStat();
        }

        if (!gameStart)
        {
            runner.SetAbilityStat(false);
        }

        runner.SetPosition(pos, dir, Vector3.up);
        runner.SetTagHealValue(0);

        runner.InitModel(ingameManager.GetPrefabName(characterID));
        runner.CancelAbility();
        
        // Dev-server builds also send the runner to the InGameDevView listener.
        if (MonoSingleton<PlayerData>.instance.ServerType == ServerType.Dev)
        {
            MonoSingleton<ListenerManager>.instance.SendDirectEvent("InGameDevView", runner);
        }

        if (gameStart)
        {
            DynamicPlatform.Instance.InitPlatformData();
        }
        return runner;
    }

    /// <summary>
    /// A revive first drops back to NORMAL with no cause, so there is no fade, then brings in the
    /// relay character through the revive animation.
    /// </summary>
    protected override void OnBattleRevive()
    {
        if (m_gameMode != MODE.NORMAL)
        {
            SetMode(MODE.NORMAL, null);
        }

        ChangeCharacter(ingameManager.GetRelayCharacterID(), true);
    }

    /// <summary>
    /// Casts the global InGameManager to TomInGameManager on every access.
    /// </summary>
    TomInGameManager ingameManager
    {
        get { return (TomInGameManager)InGameManager.Instance; }
    }

    /// <summary>
    /// Per-frame stage logic: item cleanup near the end in NORMAL, removal of enemies left behind
    /// in BATTLE, then day/night progress and the ability debuff in every mode.
    /// </summary>
    protected override void OnBattleUpdate()
    {
        if (m_gameMode == MODE.NORMAL)
        {
            // Destroy Items
            if (IsFinish(60))
            {
                // Once the node 60 units ahead is the last map, items within 30 units of the end
                // are deleted, except names containing MagicStone. i is not advanced after
                // DeleteMe, so the loop relies on the deleted item leaving TomInGameItem.m_items;
                // otherwise the same index is tested again.
                int i = 0;
                while (i < TomInGameItem.m_items.Count)
                {
                    if (TomInGameItem.m_items[i].name.Contains("MagicStone"))
                    {
                        ++i;
                        continue;
                    }

                   

                    if (IsFinish(TomInGameItem.m_items[i].GetPosition(),30))
                    {
                        TomInGameItem.m_items[i].DeleteMe();
                    }
                    else
                    {
                        ++i;
                    }
                }
            }
        }
        else if (m_gameMode == MODE.BATTLE)
        {
            // Any hostile more than 10 units behind the runner is set to 0 HP and deleted. During
            // a tutorial, an ATMob also raises KillMonster so the tutorial counts it.
            List<InGameObject> hostiles = BattleManager.Instance.GetHostileObjects(GetMain());
            Vector3 mainPos = GetMain().GetPosition();
            for (int i = 0; i < hostiles.Count; ++i)
            {
                if (hostiles[i].GetPosition().z < mainPos.z - 10f)
                {
                    var mob = hostiles[i] as ATMob;
                    if (mob != null && MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() != null)
                    {
                        MonoSingleton<ListenerManager>.instance.SendDirectEvent("KillMonster");
                    }
                    hostiles[i].SetHP(0);
                    hostiles[i].DeleteMe();
                }
            }
        }

        CheckDayAndNightDistance();

        // Barren Debuff method
        bool isAvaileable = CheckBarrenDebuff(BarrenType.AbilityDebuff);
        // Acts only on a change of the debuff's executing state, so OnPauseAbility and the frost
        // effect run once per transition, not every frame.
        if (isAvaileable)
        {
            BarrenDebuff data = GetBareenData(BarrenType.AbilityDebuff);
            if ((data != null) && (isBarrenDebuff != data.IsExecuting()))
            {
                isBarrenDebuff = data.IsExecuting();
                GetMain().OnPauseAbility(isBarrenDebuff, true);
                SetBarrenEnvironment(isBarrenDebuff);
            }
        }
    }

    /// <summary>
    /// Fades the barren effect in or out; the alpha coefficient is 0 when immediate and 0.5
    /// otherwise. Turning it on only shows frost when the stage's GraphicEffectId is 1; turning it
    /// off always disables frost.
    /// </summary>
    public void SetBarrenEnvironment(bool active, bool immediately = false)
    {
        float alphaCoeff = immediately ? 0.0f : 0.5f;

        if (active)
        {
            EpisodeStageInfo stageinfo = MonoSingleton<EpisodeTableMgr>.instance.GetEpisodeStageInfo(stageId);
            if (null != stageinfo)
            {
                int graphicnum = stageinfo.GraphicEffectId;
                switch (graphicnum)
                {
                    case 1:
                        {
                            ATEffectAnimator.Frosteffect(true, alphaCoeff);
                        }
                        break;
                    default: break;
                }
            }
        }
        else
        {
            ATEffectAnimator.Frosteffect(false, alphaCoeff);
        }
    }

    /// <summary>
    /// The debuff applies only while in NORMAL, running, not tagging, controllable, and before the
    /// node 31 units ahead is the last map.
    /// </summary>
    public bool CheckBarrenDebuff(BarrenType type)
    {
        if (m_gameMode != MODE.NORMAL)
        {
            return false;
        }
        if (!GetMain().running)
        {
            return false;
        }
        if (GetMain().tagging)
        {
            return false;
        }
        if (IsFinish(31f))
        {
            return false;
        }
        if (!GetMain().GetControllable())
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Loops from TagDebuff up to but excluding None, which covers both debuff instances.
    /// </summary>
    public void ClearBarrenData()
    {
        for (BarrenType i = BarrenType.TagDebuff; i < BarrenType.None; ++i)
        {
            m_barrenDebuffs[i].Clear();
        }
    }

    /// <summary>
    /// Returns 1 far from the portal, falling toward 0 as the run covers the portal distance, e.g.
    /// a distance of 200 with 50 covered gives 0.75. type reports None in NORMAL and ExitPortal
    /// otherwise.
    /// </summary>
    public float GetNormalizedPortalDistance(out TomInGameObject.TYPE type)
    {
        TomRunnerController characters = GetMain();
        if (characters)
        {
            Vector3 pos = characters.GetPosition();
            if (m_gameMode == MODE.NORMAL)
            {
                type = TomInGameObject.TYPE.None;
                float dist = DynamicPlatform.Instance.GetPortalDistance();
                portalDistance += pos.z - prevPortalPos.z;
                // The battle position is synced here too, so entering BATTLE starts its exit count
                // from the current position rather than an old one.
                prevPortalPos = prevBattlePartalPos = pos;

                PlatformNode node = DynamicPlatform.Instance.GetNode(pos);
                // Standing on the portal node resets both counters and returns 0.
                if ((node != null) && (node.name == "Portal_Phase"))
                {
                    portalDistance = exitportalDistance = 0f;
                    return portalDistance;
                }
                exitportalDistance = 0f;
                return Mathf.Clamp01((dist - portalDistance) / dist);
            }
            else if (m_gameMode == MODE.BATTLE)
            {
                type = TomInGameObject.TYPE.ExitPortal;
                float dist = DynamicPlatform.Instance.GetPortalDistance();

                exitportalDistance += pos.z - prevBattlePartalPos.z;
                prevBattlePartalPos = pos;
                return Mathf.Clamp01((dist - exitportalDistance) / dist);
            }
            else
            {
                // Chase and rush show remaining mode time instead, e.g. a timer 30% done gives
                // 0.7.
                type = TomInGameObject.TYPE.ExitPortal;
                return 1f - m_modeTimer.GetNormalizedExecutionTime();
            }
        }
        else
        {
            type = TomInGameObject.TYPE.None;
            return 1f;
        }
    }

    /// <summary>
    /// Fraction of the goal reached, e.g. z = 300 with a goal distance of 1200 gives 0.25; outside
    /// NORMAL or without a runner it returns 1.
    /// </summary>
    public float GetNormalizedGoalDistance()
    {
        TomRunnerController characters = GetMain();
        if (characters == null)
        {
            return 1f;
        }

        if (m_gameMode == MODE.NORMAL)
        {
            float dist = DynamicPlatform.Instance.GetGoalDistance();
            return Mathf.Clamp01(characters.GetPosition().z / dist);
        }
        return 1f;
    }

    /// <summary>
    /// Advances the day/night phase from forward distance and returns the normalized remainder,
    /// e.g. a phase length of 400 with 100 covered gives 0.75. A platform distance of -1 or less
    /// skips the update. Outside NORMAL it forces SetDayAndNight(1) and returns 0.
    /// </summary>
    public float CheckDayAndNightDistance()
    {
        TomRunnerController characters = GetMain();
        float normalizedvalue = 0f;

        if (characters)
        {
            Vector3 pos = characters.GetPosition();

            if (m_gameMode == MODE.NORMAL)
            {
                if (pos.z - prevDayAndNightPos.z <= 0) // 지나가지 않았으면 
                    prevDayAndNightPos.z = pos.z; // 계속길이 덮어씌워 버린다.

                float dist = DynamicPlatform.Instance.GetDayAndNightDistance();

                if (dist > -1)
                {
                    dayAndNightDistance += pos.z - prevDayAndNightPos.z;
                    normalizedvalue = Mathf.Clamp01((dist - dayAndNightDistance) / dist);
                    SetDayAndNight(normalizedvalue);
                    // Stored after accumulating, so the next frame adds only its own forward
                    // movement.
                    prevDayAndNightPos = pos;
                }
            }
            else
            {
                SetDayAndNight(1f);
            }
        }

        return normalizedvalue;
    }

    /// <summary>
    /// Both helpers cast the BATTLE wave to ATBattleModeWave.
    /// </summary>
    public int GetEnemyLevel()
    {
        return ((ATBattleModeWave)m_ModeWave[MODE.BATTLE]).GetEnemyLevel();
    }

    public Vector3 GetBackStepLimit()
    {
        return ((ATBattleModeWave)m_ModeWave[MODE.BATTLE]).GetBackStepLimit();
    }

    public void SetCurNormalPlatformType(string name)
    {
        curNormalPlatformType = PlatformPoolManager.GetPlatformGroup(name);
    }

    public PlatformBuilder.PLATFORM_ARRANGE_TYPE GetCurNormalPlatformType()
    {
        return curNormalPlatformType;
    }

    /// <summary>
    /// Stops any tag or revive animation still running before starting the new one, so only one
    /// runner swap is in flight.
    /// </summary>
    public void ChangeCharacter(int characterId, bool revival = false)
    {
        if (changeCharacter_co != null)
        {
            StopCoroutine(changeCharacter_co);
        }

        if (revival)
            changeCharacter_co = ReviveAnimation(characterId);
        else
            changeCharacter_co = TagAnimation(characterId);

        StartCoroutine(changeCharacter_co);
    }

    /// <summary>
    /// Tag swap. The incoming runner spawns 2 units behind, uncontrollable and not vulnerable,
    /// while the camera stays on the outgoing runner. Once it catches up in z, it takes the mode,
    /// control, the camera and the manager's character change. When it is 3 units ahead, the old
    /// runner is hidden and the loop ends.
    /// </summary>
    IEnumerator TagAnimation(int characterId)
    {
        Vector3 MainPos = GetMain().GetPosition();
        Vector3 revivePos = MainPos + Vector3.back * 2f;

        TomRunnerController prevrunner = m_runner;
        prevrunner.StartTag();
        prevrunner.DestroyAbility();

        TomInGameCamera.Instance.SetTarget(null);
        m_runner = InitCharacter(characterId, revivePos, Vector3.forward, false);
        TomInGameCamera.Instance.SetTarget(prevrunner);

        m_runner.SetVulnerable(false);
        m_runner.SetControllable(false);
        m_runner.Rerun(true);
        m_runner.NotifyConditionBuff(ItemTableMgr.Ability_TriggerCondition.Behavior_TagAction);
        while (true)
        {
            yield return new WaitForEndOfFrame();

            if (TomInGameCamera.Instance.GetTarget() != m_runner)
            {
                if (m_runner.GetPosition().z >= prevrunner.GetPosition().z)
                {
                    ApplyModeToMainCharacter();
                    m_runner.SetControllable(true);
                    TomInGameCamera.Instance.SetTarget(m_runner);

                    ((TomInGameManager)InGameManager.Instance).CharacterChange(m_runner);

                }
            }
            else
            {
                if (m_runner.GetPosition().z - 3f >= prevrunner.GetPosition().z)
                {
                    prevrunner.gameObject.SetActive(false);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Revive swap. The new runner starts 5 units behind the old position at ground level with no
    /// camera target. When it reaches the old z, the old runner is hidden and the new one takes the
    /// mode, control and the camera.
    /// </summary>
    IEnumerator ReviveAnimation(int characterId)
    {
        Vector3 MainPos = GetMain().GetPosition();
        MainPos.y = 0f;
        Vector3 revivePos = MainPos + Vector3.back * 5f;

        TomInGameCamera.Instance.SetTarget(null);

        TomRunnerController prevrunner = m_runner;
        m_runner = InitCharacter(characterId, revivePos, Vector3.forward, false);

        m_runner.SetVulnerable(false);
        m_runner.SetControllable(false);
        m_runner.Rerun(true);

        while (true)
        {
            yield return new WaitForEndOfFrame();

            if (m_runner.GetPosition().z >= MainPos.z)
            {
                prevrunner.gameObject.SetActive(false);
                ApplyModeToMainCharacter();
                m_runner.SetControllable(true);
                TomInGameCamera.Instance.SetTarget(m_runner);
                break;
            }
        }
    }


    /// <summary>
    /// Maps the day/night remainder to sky latitude. In daytime 120 − value × 120 runs from 0 at
    /// value 1 to 120 at value 0. At night 120 + 180 − value × 180 runs from 120 to 300. A NaN
    /// value counts as 0. BATTLE fixes latitude at 279.5 with fog 90, and other modes use 0.
    /// </summary>
    private void SetDayAndNight(float value)
    {
        if (InGameManager.Instance.GetState() == InGameManager.STATE.START_INGAME)
        {
            InGameLightManager.Instance.Light = true;
            InGameLightManager.Instance.SetFog(80f, 0.5f);
        }
        else if (InGameManager.Instance.GetState() == InGameManager.STATE.INGAME_PLAYING)
        {

            switch (m_gameMode)
            {
                case MODE.NORMAL:

                    if (isday)
                    {
                        TOD_Sky.Instance.SetLatitude(120f - (float.IsNaN(value) ? 0f : value * 120f));
                    }
                    else
                    {
                        TOD_Sky.Instance.SetLatitude(120f + (180f - (float.IsNaN(value) ? 0f : value * 180f)));
                    }

                    // Latitudes in [120, 300) count as night, so a day phase ending at exactly 120
                    // flips isday, and a night phase ending at 300 flips it back.
                    if (TOD_Sky.Instance.GetLatitude() >= 120f && TOD_Sky.Instance.GetLatitude() < 300f)
                        isday = false;
                    else
                        isday = true;

                    // At the end of a phase, if the platform allows the next one, the distance
                    // restarts and the count and caption advance.
                    if (value == 0)
                    {
                        bool check = DynamicPlatform.Instance.CheckNextDayAndNight();
                        if (check)
                        {
                            dayAndNightDistance = 0f;
                            changeDayAndNightCount++;
                            ShowChangeDayAndNightText();
                        }
                    }

                    SetWeatherAndEnvironment();
                    break;
                case MODE.BATTLE:
                    InGameLightManager.Instance.SetFog(90f, 0.5f);
                    TOD_Sky.Instance.SetLatitude(279.5f);
                    break;
                default:
                    TOD_Sky.Instance.SetLatitude(0);
                    break;
            }
        }
    }

    public bool IsDay()
    {
        return isday;
    }

    /// <summary>
    /// Started by method name so the earlier caption coroutine, also started by name, can be
    /// stopped before a new one begins.
    /// </summary>
    public void ShowChangeDayAndNightText()
    {
        MonoSingleton<ListenerManager>.instance.SendDirectEvent("SetInGameDayAndNight");

        StopCoroutine("ShowChangeDayAndNightText_Coroutine");
        StartCoroutine("ShowChangeDayAndNightText_Coroutine");
    }

    /// <summary>
    /// Colors the caption by the current platform group (white for others). daycount is the count
    /// halved and rounded up: counts 1 and 2 give day 1, counts 3 and 4 give day 2. The
    /// PlayInGameDayCount behavior is reported only on the night of day 1.
    /// </summary>
    IEnumerator ShowChangeDayAndNightText_Coroutine()
    {
        string name = DynamicPlatform.Instance.m_builder.GetCurNormalPlatformName();
        PlatformBuilder.PLATFORM_ARRANGE_TYPE type = PlatformPoolManager.GetPlatformGroup(name);
        EpisodeStageInfo episodeInfo = MonoSingleton<EpisodeTableMgr>.instance.GetEpisodeStageInfo(stageId);

        if (episodeInfo != null)
        {
            Color32 color = Color.white;

            switch (type)
            {
                case PlatformBuilder.PLATFORM_ARRANGE_TYPE.CandyKingdom:
                    color = new Color32(0xF7, 0xAB, 0xFF, 0xFF);
                    break;
                case PlatformBuilder.PLATFORM_ARRANGE_TYPE.IceKingdom:
                    color = new Color32(0x75, 0xBA, 0xFF, 0xFF);
                    break;
                case PlatformBuilder.PLATFORM_ARRANGE_TYPE.MountainKingdom:
                    color = new Color32(0xBF, 0x78, 0x5E, 0xFF);
                    break;
            }

            int daycount = (int)(changeDayAndNightCount / 2) + (changeDayAndNightCount % 2);
            if (false == IsDay() && daycount == 1)
            {
                MonoSingleton<OngoingGameDataMgr>.instance.AddUserBehavior(QuestTableMgr.PostconditionType.PlayInGameDayCount, daycount, 0);
            }

            // Odd counts use message 11115 and even counts 11116.
            int textid = ((changeDayAndNightCount % 2) == 1) ? 11115 : 11116;
            string text = string.Empty;
            if (GameDefine.SelectedLanguage == LocalizationMgr.ELanguage.Korean)
            {
                text = string.Format("{0}, {1}{2} {3}", episodeInfo.Name, daycount, LocalizationMgr.GetMessage(11117), LocalizationMgr.GetMessage(textid));
            }
            else
            {
                // Days 1 to 3 use messages 10258, 10259 and 10260; later days show the number
                // followed by message 10261.
                if (daycount < 4)
                {
                    int languageId = 10258 + (daycount - 1);

                    text = string.Format("{0}, {1} {2}", episodeInfo.Name, LocalizationMgr.GetMessage(languageId), LocalizationMgr.GetMessage(textid));
                }
                else
                {
                    text = string.Format("{0}, {1}{2} {3}", episodeInfo.Name, daycount, LocalizationMgr.GetMessage(10261), LocalizationMgr.GetMessage(textid));
                }
            }

            ATEffectAnimator.SetTextDayAndNight(color);
            yield return new WaitForSeconds(0.1f);
            ATEffectAnimator.ShowTextDayAndNight(text);
        }
    }

    /// <summary>
    /// Latitudes in [120, 280) get the white point light and fog 40 over 3 s; every other latitude
    /// gets a black point light and fog 80. The light stays enabled only while its color is not
    /// black.
    /// </summary>
    public void SetWeatherAndEnvironment()
    {
        bool isNightEffect = false;
        if (TOD_Sky.Instance.GetLatitude() >= 120f && TOD_Sky.Instance.GetLatitude() < 280f)
            isNightEffect = false;
        else
            isNightEffect = true;

        InGameLightManager.Instance.Light = InGameLightManager.Instance.GetLightColor() == Color.black ? false : true;

        if (isNightEffect)
        {
            InGameLightManager.Instance.SetFog(80f, 0.5f);
            InGameLightManager.Instance.SetColor(Color.white, Color.black, Color.white, 0.5f);
        }
        else
        {
            InGameLightManager.Instance.SetColor(Color.white, Color.white, Color.white, 3f);
            InGameLightManager.Instance.SetFog(40f, 0.5f);
        }
    }

    private void SetFogAndLighting()
    {
    }

    /// <summary>
    /// Records the episode achievement, then restarts the ending coroutine by name.
    /// </summary>
    public void FinishGame()
    {
        MonoSingleton<OngoingGameDataMgr>.instance.AddUserBehavior(QuestTableMgr.PostconditionType.Achieve_Episode, 1);
        StopCoroutine("FinishiAnimation");
        StartCoroutine("FinishiAnimation");

    }

    /// <summary>
    /// Moves the camera in three steps over about 3.5 s, plays the ending effect on the stored item
    /// if one exists, and shows a localized text before telling the runner the game is finished.
    /// </summary>
    private IEnumerator FinishiAnimation()
    {
        TomInGameCamera.Instance.SetCustomView(new Vector3(0.15f, 2f, -8f), 0.8f);
        yield return new WaitForSeconds(1.5f);
        if (m_cutSceneEndingItem != null)
            m_cutSceneEndingItem.SetEffect("FX_Obj_CutScenending", 0);
        TomInGameCamera.Instance.SetCustomView(new Vector3(0, 2f, 0f), 0.5f);
        yield return new WaitForSeconds(0.5f);
        TomInGameCamera.Instance.SetCustomView(5f, 0.3f);
        ATEffectAnimator.SetText(LocalizationMgr.GetMessage(11114));
        yield return new WaitForSeconds(1.5f);
        m_runner.FinishGame();
    }

    //Util
    public static MODE GetTargetMode(TomInGameObject.TYPE type)
    {
        // Random portals are resolved to a concrete type first; any type without a case maps to
        // BATTLE.
        if (type == TomInGameObject.TYPE.RandomPortal || type == TomInGameObject.TYPE.RandomPortal_Big)
        {
            type = GetPortalRandomType(type);
        }

        switch (type)
        {
            case TomInGameObject.TYPE.EscapePortal:
            case TomInGameObject.TYPE.EscapePortal_Big:
                return MODE.CHASE;
            case TomInGameObject.TYPE.BattlePortal:
            case TomInGameObject.TYPE.BattlePortal_Big:
                return MODE.BATTLE;
            case TomInGameObject.TYPE.RushPortal:
            case TomInGameObject.TYPE.RushPortal_Big:
                return MODE.RUSH;
            default:
                return MODE.BATTLE;
        }
    }

    /// <summary>
    /// selected is 0, 1 or 2 because the int Random.Range excludes its max. With no type it rolls a
    /// size as well. With a random portal it keeps that portal's size: 1 gives escape, 2 gives
    /// rush, and anything else gives battle.
    /// </summary>
    public static TomInGameObject.TYPE GetPortalRandomType(TomInGameObject.TYPE type = TomInGameObject.TYPE.None)
    {
        int selected = UnityEngine.Random.Range(0, 3);

        if (type == TomInGameObject.TYPE.None)
        {
            return GetPortalTypeRandomBigSize(selected);
        }

        switch (selected)
        {
            case 1:
                return (type == TomInGameObject.TYPE.RandomPortal) ? TomInGameObject.TYPE.EscapePortal : TomInGameObject.TYPE.EscapePortal_Big;
            case 2:
                return (type == TomInGameObject.TYPE.RandomPortal) ? TomInGameObject.TYPE.RushPortal : TomInGameObject.TYPE.RushPortal_Big;
            default:
                return (type == TomInGameObject.TYPE.RandomPortal) ? TomInGameObject.TYPE.BattlePortal : TomInGameObject.TYPE.BattlePortal_Big;
        }

    }

    /// <summary>
    /// selected 0 and any value without a case give a battle portal; the rolled size comes from
    /// CheckPortalSize.
    /// </summary>
    public static TomInGameObject.TYPE GetPortalTypeRandomBigSize(int selected)
    {
        switch (selected)
        {
            case 1:
                return CheckPortalSize(TomInGameObject.TYPE.EscapePortal);
            case 2:
                return CheckPortalSize(TomInGameObject.TYPE.RushPortal);
            case 3:
                return CheckPortalSize(TomInGameObject.TYPE.RandomPortal);
            default:
                return CheckPortalSize(TomInGameObject.TYPE.BattlePortal);
        }
    }

    /// <summary>
    /// Rolls 0 to 100 and returns the small portal when the roll is at or below the configured
    /// chance, else the big one. For example, with a chance of 70, a roll of 70.0 gives small and
    /// 70.5 gives big. Random portals use their own chance.
    /// </summary>
    public static TomInGameObject.TYPE CheckPortalSize(TomInGameObject.TYPE type)
    {
        float state = UnityEngine.Random.Range(0f, 100f);
        switch (type)
        {
            case TomInGameObject.TYPE.RushPortal:
                return (state <= TomInGameManager.ingameSetting.rPortalChance) ? TomInGameObject.TYPE.RushPortal : TomInGameObject.TYPE.RushPortal_Big;
            case TomInGameObject.TYPE.EscapePortal:
                return (state <= TomInGameManager.ingameSetting.rPortalChance) ? TomInGameObject.TYPE.EscapePortal : TomInGameObject.TYPE.EscapePortal_Big;
            case TomInGameObject.TYPE.RandomPortal:
                return (state <= TomInGameManager.ingameSetting.randomPortalChance) ? TomInGameObject.TYPE.RandomPortal : TomInGameObject.TYPE.RandomPortal_Big;
            default:
                return (state <= TomInGameManager.ingameSetting.rPortalChance) ? TomInGameObject.TYPE.BattlePortal : TomInGameObject.TYPE.BattlePortal_Big;
        }
    }

    /// <summary>
    /// Each portal mode's system id comes from the in-game settings; NORMAL and other modes return
    /// 0.
    /// </summary>
    public int GetPortalSystemId(MODE m)
    {
        switch (m)
        {
            case MODE.BATTLE:
                return TomInGameManager.ingameSetting.sPortalSystemId;
            case MODE.CHASE:
                return TomInGameManager.ingameSetting.ePortalSystemId;
            case MODE.RUSH:
                return TomInGameManager.ingameSetting.rPortalSystemId;
            default:
                return 0;
        }
    }

    public bool IsCutScene()
    {
        return cutScene;
    }

    /// <summary>
    /// Uses the newest platform node. It strips the "(Clone)" suffix Unity adds to instantiated
    /// objects, then requires both that pos.z + gap has reached the node's start and that the node
    /// is the episode's last map.
    /// </summary>
    public bool IsFinish(Vector3 pos, float gap)
    {
        pos.z += gap;
        PlatformNode lastone = DynamicPlatform.Instance.TheLatest();
        if (lastone == null)
        {
            return false;
        }
        string name = lastone.name;
        int index = name.IndexOf("(Clone)");
        if (index != -1)
        {
            name = name.Remove(index);
        }
        bool dist = pos.z >= lastone.GetMin().z;
        return dist && name == MonoSingleton<EpisodeTableMgr>.instance.GetCurEpisodeLastMapName();
    }

    /// <summary>
    /// Checks only the node found gap units ahead of the runner: true when it is the episode's last
    /// map, regardless of how far into it.
    /// </summary>
    public bool IsFinish(float gap = 30)
    {
        Vector3 characterpos = GetMain().GetPosition();
        characterpos.z += gap;
        PlatformNode lastone = DynamicPlatform.Instance.GetNode(characterpos);
        if (lastone == null)
        {
            return false;
        }
        string name = lastone.name;
        int index = name.IndexOf("(Clone)");
        if (index != -1)
        {
            name = name.Remove(index);
        }

        return name == MonoSingleton<EpisodeTableMgr>.instance.GetCurEpisodeLastMapName();
    }

    /// <summary>
    /// Only in NORMAL and while the last map is the next platform to be built: true once distance
    /// reaches the current node's max z minus gap, e.g. 450 for a max of 500 and a gap of 50.
    /// </summary>
    public bool CheckFinishDistance(float distance, float gap = 50)
    {
        string willbemadename = DynamicPlatform.Instance.m_builder.GetWillBeMadePlatformName();

        if (m_gameMode == MODE.NORMAL && !string.IsNullOrEmpty(willbemadename) && willbemadename == MonoSingleton<EpisodeTableMgr>.instance.GetCurEpisodeLastMapName())
        {
            PlatformNode platformElem = DynamicPlatform.Instance.GetNode(GetMain().GetPosition());
            Vector3 platformMax = platformElem.GetMax();
            platformMax.z -= gap;
            return distance >= platformMax.z;
        }
        return false;
    }

    public bool CheckFinishDistance(List<Vector3> vdist, float gap = 40)
    {
        return false;
    }

    /// <summary>
    /// Resets the item's rotation and puts it in its idle animation; an object without
    /// TomInGameItem leaves the field null.
    /// </summary>
    public void SetCutSceneEndingItem(InGameObject obj)
    {
        m_cutSceneEndingItem = obj.GetComponent<TomInGameItem>();
        if (m_cutSceneEndingItem != null)
        {
            m_cutSceneEndingItem.SetRotation(Vector3.zero);
            m_cutSceneEndingItem.PlayAnimation(ATControllableObject.eAniState.idle.ToString());
        }
    }

    /// <summary>
    /// An unknown stage id leaves the previous stage values in place.
    /// </summary>
    public void SetCurStage(int id)
    {
        EpisodeStageInfo stageinfo = MonoSingleton<EpisodeTableMgr>.instance.GetEpisodeStageInfo(id);
        if (null != stageinfo)
        {
            stageId = stageinfo.StageId;
            stageHpReduce = stageinfo.Hpr;
            stageSpeedVariation = stageinfo.SpeedVariation;
        }
    }

    private void ResetInputCount()
    {
        for (int i = 0; i < InputCount.Length; ++i)
        {
            InputCount[i] = 0;
        }
    }

    public void AddInputCount(TomInGameInputManager.InputType type)
    {
        if (InputCount.Length > (int)type)
        {
            InputCount[(int)type]++;
        }
    }

    /// <summary>
    /// Returns the live array, so changes made by a caller change the stored counts.
    /// </summary>
    public int[] GetInputCount()
    {
        return InputCount;
    }

    public int GetStageId()
    {
        return stageId;
    }

    public int GetStageHpr()
    {
        return stageHpReduce;
    }

    public float GetStageSpeedVariation()
    {
        return stageSpeedVariation;
    }

    /// <summary>
    /// Removes the item's effect and the item itself before forgetting it, so a new stage starts
    /// without the previous ending item.
    /// </summary>
    private void ClearCutSceneEndingItem()
    {
        if (m_cutSceneEndingItem != null)
        {
            m_cutSceneEndingItem.ClearEffect();
            m_cutSceneEndingItem.DeleteMe();
            m_cutSceneEndingItem = null;
        }
    }

    /// <summary>
    /// Returns false when the current character has no cached runner. Otherwise it starts from that
    /// runner's dead flag and, while all are still dead, checks each cached relay character; relay
    /// entries never created are skipped. The first living one ends the checks and the method
    /// returns true. Example: main dead, relay A dead, relay B alive gives true.
    /// </summary>
    public bool CheckAliveCharacters()
    {
        int mainCharacterID = MonoSingleton<PlayerData>.instance.GetCurCharacterID();
        bool isAllDead = false;

        if (m_friends.ContainsKey(mainCharacterID))
        {
            isAllDead = m_friends[mainCharacterID].IsDead();
        }
        else
        {
            return false;
        }

        List<PlayerData.UserCharacterItem> shuffleList = MonoSingleton<PlayerData>.instance.m_RelayCharacterList;

        for (int i = 0; i < shuffleList.Count; ++i)
        {
            if (shuffleList[i] != null)
            {
                if (isAllDead && m_friends.ContainsKey(shuffleList[i].ItemId))
                {
                    isAllDead = m_friends[shuffleList[i].ItemId].IsDead();
                }
            }
        }
        return !isAllDead;
    }
}
