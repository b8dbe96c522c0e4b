/*
 * Runs the in-game HUD stage. It mirrors the main runner's HP, the booster and bomb gauges, the
 * coin and score totals, the tag cooldowns, the goal distance, and the next friend to overtake.
 * init caches widgets and layout sizes, builds the HUD pools, installs the static delegate
 * handlers and registers the stage as an event listener. OnStageActivated does the per-load setup
 * once: the friend target, the booster HP split, the arrow icon and the relay bullpen. loop then
 * refreshes every widget each frame from the main character and the battle mode. BoosterHp,
 * friendsList, relaycharitemlist and m_Characterlist are shared by these paths, so init has to run
 * before activation and before the first loop.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tangent;
using TangentFramework;
using TextFx;
using UnityEngine;
using UnityEngine.UI;
using static CharacterVoiceMgr;
using static ItemTableMgr;
using static PlayerData;
using static QuestTableMgr;

/// <summary>
/// Serves both as a stage driven through init, OnStageActivated and loop, and as a listener that
/// receives named events through HandleEvent once init has registered it.
/// </summary>
public class StageInGame : RennoTro.Stage, RennoTro.IListener
{
    #region Vars
    
    private const int MaxDistaceY = 190;
    /// <summary>
    /// Base local Y of the character distance icon. loop adds distance * 380 to it, so a normalized
    /// distance of 0 gives -190, 0.5 gives 0 and 1 gives 190.
    /// </summary>
    private const int FirstPositionY = -190;
    /// <summary>
    /// Two pi, used to turn a 0–1 ring fill amount into radians.
    /// </summary>
    private const float piMulti2 = 6.283185f;
    private TextFxUGUI TextFx_Text;
    private TextFxUGUI TextFx_DayAndNightText;

    private GameObject CharIcon;
    private TomInGameManager m_ingameManager;
    private ATBattleManager m_battleManager;
    private Animator EffectAnim;
    private GameObject SkillObj;
    public UnityEngine.UI.Image sp_img_hp_bar { get; set; }
    public UnityEngine.UI.Image sp_img_skill_ring { get; set; }
    public UnityEngine.UI.Button sp_btn_skill { get; set; }
    public UnityEngine.UI.Image sp_img_Gage_BG { get; set; }
    public GameObject sp_obj_BombGage { get; set; }
    public GameObject sp_obj_BombEffect { get; set; }
    public GameObject sp_obj_NomalGage { get; set; }
    /// <summary>
    /// Width of the HP bar and the starting X of the HP indicator, both captured once in init.
    /// setHpbar slides the indicator left from that X by the empty part of the bar.
    /// </summary>
    private float hpimage_width;
    private float hpeffect_Posx;
    public UnityEngine.UI.Text sp_txt_score { get; set; }
    public UnityEngine.UI.Text sp_txt_coin { get; set; }
    public UnityEngine.UI.Text sp_txt_boxcount { get; set; }
    public UnityEngine.UI.Image sp_img_hp_boosterbar { get; set; }
    public UnityEngine.UI.Image sp_img_hpindi { get; set; }
    public UnityEngine.UI.Image sp_img_bombhpbar { get; set; }
    public UnityEngine.UI.Image sp_img_skillindi { get; set; }
    public GameObject sp_obj_TimerObj { get; set; }
    public UnityEngine.UI.Image sp_img_hp_bar_effect { get; set; }
    public UnityEngine.UI.Image sp_img_hp_bar_effect1 { get; set; }
    /// <summary>
    /// Read from the config table in init.
    /// </summary>
    private float MaxNumTimer;
    private float NowNumTimer;
    /// <summary>
    /// Byte lists parsed in init from the colour strings in the string config table.
    /// </summary>
    private byte[] redcolor;
    private byte[] whilteolor;
    /// <summary>
    /// Set by the characterDead event and cleared by the relay-select and lobby-return events.
    /// </summary>
    private bool bCharacterDead;
    public GameObject sp_obj_nobest { get; set; }
    public GameObject sp_obj_youbest { get; set; }
    public UnityEngine.UI.Text sp_txt_nickname { get; set; }
    public UnityEngine.UI.Image sp_img_photo { get; set; }
    public UnityEngine.UI.Text sp_txt_targetrank { get; set; }
    public UnityEngine.UI.Text sp_txt_targetrank_Title { get; set; }
    public UnityEngine.UI.Text sp_txt_remainscore { get; set; }
    public UnityEngine.UI.Image sp_img_CharIcon { get; set; }
    public UnityEngine.UI.Image sp_img_GameModeIcon { get; set; }
    public GameObject sp_obj__Distance { get; set; }
    public GameObject sp_obj_DoubleTabEffect { get; set; }
    public GameObject sp_obj_RingObject { get; set; }
    public GameObject sp_obj_Tutorial { get; set; }
    public UnityEngine.UI.Text sp_txt_tutorialTextBox { get; set; }
    public GameObject sp_obj_tutorial_Image_GradationBG { get; set; }
    public GameObject sp_obj_tutorial_Image_BlackBg { get; set; }
    public GameObject sp_obj_tutorial_Image_TimeBg { get; set; }
    public GameObject sp_obj_tutorial_Image_Balloon { get; set; }
    public GameObject sp_obj_tutorial_Image_Jake01 { get; set; }
    public GameObject sp_obj_tutorial_Image_Jake02 { get; set; }
    public GameObject sp_obj_tutorial_Image_Jake03 { get; set; }
    public GameObject sp_obj_tutorial_Image_Huk { get; set; }
    public GameObject sp_obj_tutorial_ani_Image_Jake03Ani { get; set; }
    public GameObject sp_obj_tutorial_ani_SwipeLeft { get; set; }
    public GameObject sp_obj_tutorial_ani_SwipeUp { get; set; }
    public GameObject sp_obj_tutorial_ani_SwipeDown { get; set; }
    public GameObject sp_obj_tutorial_ani_DragHand { get; set; }
    public GameObject sp_obj_tutorial_ani_DragMove { get; set; }

    /// <summary>
    /// Friends still ahead of the player. The last element is the current overtaking target, and
    /// settimgtarget_friend removes it once the score reaches that friend's best.
    /// </summary>
    private List<PlayerData.UserFriend> friendsList = new List<PlayerData.UserFriend>();
    /// <summary>
    /// Last normalized HP seen by setHpbar, so the indicator is moved only when HP changes.
    /// </summary>
    private float beforehp = 1f;
    /// <summary>
    /// Fraction of the HP bar reserved for the booster item. It defaults to 0.3 and init replaces
    /// it with the table value divided by 10000.
    /// </summary>
    private float boosterhp = 0.3f;
    private float delay = 0.3f;
    /// <summary>
    /// Seconds left before the next low-HP blood flash. showBloodFlicker counts it down.
    /// </summary>
    private float bloodflickerdelay = 1f;
    /// <summary>
    /// Pools filled in init: five HUD text items and three mystery box fly animations, reused
    /// rather than created per event.
    /// </summary>
    private List<ListItemInGameHUD> listInGameHUD = new List<ListItemInGameHUD>();
    private List<ListItemInGameMysteryBoxAni> listInGameMysteryBoxAni = new List<ListItemInGameMysteryBoxAni>();

    public GameObject sp_obj_QuestOn { get; set; }
    public UnityEngine.UI.Image sp_img_CompleteBg { get; set; }
    public UnityEngine.UI.Text sp_txt_QuestDes { get; set; }

    /// <summary>
    /// Static hook that other code calls to report a completed quest. init points it at this
    /// instance's OnQuestUI, so the most recently initialized stage receives the calls.
    /// </summary>
    public delegate void SetQueatSuccessOn(QuestInfo info);
    public static SetQueatSuccessOn m_SetActive_QuestUI_Handler;

    
    public GameObject sp_obj_Switcher {get;set;}
    public GameObject sp_obj_AbilityIcon01 { get; set; }
    public GameObject sp_obj_AbilityIcon02 { get; set; }
    public GameObject sp_obj_AbilityIcon03 { get; set; }
    public GameObject sp_obj_AbilityIcon04 { get; set; }
    public GameObject sp_obj_AbilityIcon05 { get; set; }
    /// <summary>
    /// Parallel lists indexed by ability slot 0–4. InitAbilityIcon appends one entry to each list
    /// per slot, so the same index addresses the same slot in every list.
    /// </summary>
    private List<GameObject> m_AbilityObj = new List<GameObject>();
    private List<UnityEngine.UI.Image> m_AbilitySkillIcon = new List<UnityEngine.UI.Image>();
    private List<UnityEngine.UI.Image> m_AbilityTreasureIcon_Frame = new List<UnityEngine.UI.Image>();
    private List<UnityEngine.UI.Image> m_AbilitySkillIcon_Shadow = new List<UnityEngine.UI.Image>();
    private List<UnityEngine.UI.Image> m_AbilityTreasureIcon = new List<UnityEngine.UI.Image>();
    private List<UnityEngine.UI.Image> m_AbilityTreasureIcon_Shadow = new List<UnityEngine.UI.Image>();
    /// <summary>
    /// Maps a slot index to the shadow image whose fillAmount shows that ability's cooldown.
    /// SetAbilityIcon fills it and SetSkillIconAmount reads it.
    /// </summary>
    private Dictionary<int, UnityEngine.UI.Image> m_CoolTimeImage = new Dictionary<int, UnityEngine.UI.Image>();

    /// <summary>
    /// Static hooks bound in init to SetAbilityIcon, SetHideCoolTimeIcon and SetSkillIconAmount, so
    /// battle code can drive the ability slots without holding this stage.
    /// </summary>
    public delegate void SetSkillIcon(int ItemAbilityId, int Index);
    public static SetSkillIcon SetSkillIcon_Handler;
    public delegate void HideSkillIcon(int MaxCount);
    public static HideSkillIcon HideSkillIcon_Handler;
    public delegate void GetSkillIcon(int Index, float amount);
    public static GetSkillIcon SetSkillIconAmount_Handler;
    public GameObject sp_obj_StartPos { get; set; }
    public GameObject sp_obj_EndPos { get; set; }

    /// <summary>
    /// Normalized HP level at which the base HP bar stops and the booster bar takes over. It is
    /// computed in OnStageActivated and again in SetupBullpen.
    /// </summary>
    private float BoosterHp;

    public UnityEngine.UI.Image sp_img_Blood { get; set; }
    public UnityEngine.UI.Image sp_img_frost { get; set; }
    public GameObject sp_obj_HUDHolder { get; set; }
    public UnityEngine.UI.Image sp_img_MysteryBox { get; set; }
    public GameObject sp_obj_MysteryBoxAniHolder { get; set; }
    public delegate void SetCount_MysteryBox(int itemid);
    public static SetCount_MysteryBox SetCount_MysteryBox_Handler;
    public UnityEngine.UI.Text sp_txt_HeartTime { get; set; }

    TomInGameObject.TYPE portalType = TomInGameObject.TYPE.None;

    /// <summary>
    /// Both are reset on each fresh activation. isBarrenTagDebuff mirrors whether the tag debuff is
    /// currently executing.
    /// </summary>
    ATBattleManager.MODE GameMode = ATBattleManager.MODE.MAX;
    bool isBarrenTagDebuff = false;

    /// <summary>
    /// Bomb gauge state: the animator, whether its warning animation is playing, and the effect's
    /// starting position and bar width, all captured in init.
    /// </summary>
    private Animator BombGameAnim;
    private bool AnimPlay;
    private float firstbombeffectxpos;
    private float firstbombeffectypos;
    private float BombImageWidth;
    /// <summary>
    /// skillRadius is taken from the indicator's starting Y on the first call to
    /// CalcPosition_sp_img_skillindi only.
    /// </summary>
    bool isFirstCalling_CalcPosition_sp_img_skillindi = true;
    float moveposx;
    float skillRadius;

    #endregion Vars


    #region IListener Event Action

    /// <summary>
    /// Dispatches on the event name. It returns true for every name, including names it does not
    /// handle.
    /// </summary>
    bool RennoTro.IListener.HandleEvent(string eventName, object data)
    {
        if (eventName == "ShowHUDText")
        {
            // The payload is cast with as, so a non-string payload arrives at ShowHUD as null.
            ShowHUD(data as string);
        }
        else if (eventName == "characterDead")
        {
            bCharacterDead = true;
            // Forwards the death as a voice event whose name is built from the enum member.
            RennoTro.MonoSingleton<RennoTro.ListenerManager>.instance.SendDirectEvent("CharacterVoice_" + CharacterVoiceType.Die.ToString());
        }
        else if (eventName == "SelectRelayCharacter")
        {
            bCharacterDead = false;
        }
        else if (eventName == "OpenUI_StageLobby_AfterInGameEnd")
        {
            bCharacterDead = false;
        }
        else if (eventName == "InGameContinue_SelectContinue")
        {
            // On continue, the arrow shows the relay character and the bullpen is rebuilt around
            // the boxed int id in data. Unboxing throws if data is not an int.
            SetArraowIcon(RennoTro.MonoSingleton<PlayerData>.instance.m_RelayCharacterId);
            SetupBullpen((int)data);
        }
        else if (eventName == "characterTag")
        {
            // 게임 캐릭터 태그 시, 캐릭터화살표 변경
            TomRunnerController saveData = data as TomRunnerController;
            // The payload must be the runner that is now in control, because GetID is called on it
            // directly.
            SetArraowIcon(saveData.GetID());
        }
        else if (eventName == "InGameDevView")
        {
            TomRunnerController saveData = data as TomRunnerController;
            // SetDevView ignores a null runner, so a wrong payload type is tolerated here.
            SetDevView(saveData);
        }

        return true;
    }

    #endregion IListener Event Action


    #region Extends

    /// <summary>
    /// The order matters here. Slot lists are built before the static handlers are bound, and
    /// managers and layout sizes are cached before any loop call reads them.
    /// </summary>
    public override void init()
    {
        InitAbilityIcon();
        SetSkillIcon_Handler = new SetSkillIcon(SetAbilityIcon);
        HideSkillIcon_Handler = new HideSkillIcon(SetHideCoolTimeIcon);
        SetSkillIconAmount_Handler = new GetSkillIcon(SetSkillIconAmount);

        // Takes Value2 of the first enhance entry of item ability 300001 as basis points. For
        // example, 3000 / 10000f gives 0.3 of the bar.
        boosterhp = RennoTro.MonoSingleton<ItemTableMgr>.instance
            .GetItemAbilityData(300001)[0].ListItemAbilityEnhanceValue[0].Value2 / 10000f;

        BombGameAnim = sp_obj_BombGage.GetComponent<Animator>();
        sp_txt_targetrank_Title.text = LocalizationMgr.GetMessage(11111);

        // The double-tap effect starts hidden and disabled. EffectOnOff turns it back on when the
        // skill ring is full.
        m_SetActive_QuestUI_Handler = OnQuestUI;
        EffectAnim = sp_obj_DoubleTabEffect.GetComponent<Animator>();
        EffectAnim.enabled = false;
        EffectAnim.gameObject.SetActive(false);

        sp_obj_DoubleTabEffect.gameObject.SetActive(false);

        // The skill button's parent is what OnOffSkillUI shows and hides.
        SkillObj = sp_btn_skill.transform.parent.gameObject;

        // From this point on, HandleEvent receives events.
        RennoTro.MonoSingleton<RennoTro.ListenerManager>.instance.AddListener(this);
        SetCount_MysteryBox_Handler = new SetCount_MysteryBox(getMysteryBox);

        // CharIcon has to be cached before setCharIconDistance, which reads it. Distance 0 places
        // the icon at FirstPositionY.
        CharIcon = sp_img_CharIcon.gameObject;
        setCharIconDistance(0f);

        // Later code calls members of these concrete types, so both managers are stored after a
        // downcast.
        m_ingameManager = InGameManager.Instance as TomInGameManager;
        m_battleManager = Tangent.Game.BattleManager.Instance as ATBattleManager;

        // These widths and positions are captured once. setHpbar computes the indicator and bomb
        // effect positions as offsets from them.
        hpimage_width = sp_img_hp_bar.rectTransform.rect.width;
        hpeffect_Posx = sp_img_hpindi.transform.localPosition.x;

        BombImageWidth = sp_img_bombhpbar.rectTransform.rect.width;
        firstbombeffectxpos = sp_obj_BombEffect.transform.localPosition.x;
        firstbombeffectypos = sp_obj_BombEffect.transform.localPosition.y;

        MaxNumTimer = RennoTro.MonoSingleton<ConfigTableMgr>.instance.GetConfigData("ShootingModeSeconds");

        // In offline mode both ranking panels stay hidden, and loop never updates the friend
        // target.
        if (!RennoTro.MonoSingleton<PlayerDataMgr>.instance.OnlineMode)
        {
            sp_obj_nobest.SetActive(false);
            sp_obj_youbest.SetActive(false);
        }

        redcolor = Utils.ConvertToByteList(RennoTro.MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("TextRedColor"));
        whilteolor = Utils.ConvertToByteList(RennoTro.MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("TextWhilteColor"));

        // Five iterations create five HUD items. The first three iterations also create the three
        // mystery box animations.
        for (int i = 0; i < 5; i++)
        {
            listInGameHUD.Add(CreateItem(sp_obj_HUDHolder, "ListItemInGameHUD", "ListItemInGameHUD").GetComponent<ListItemInGameHUD>());
            if (i < 3)
                listInGameMysteryBoxAni.Add(CreateItem(sp_obj_MysteryBoxAniHolder, "ListItemInGameMysteryBoxAni", "ListItemInGameMysteryBoxAni").GetComponent<ListItemInGameMysteryBoxAni>());
        }
        sp_img_Blood.gameObject.SetActive(false);
        sp_img_frost.gameObject.SetActive(false);
        TextFx_Text = transform.FindChild("TextAnimation/TextFx_Text").GetComponent<TextFxUGUI>();
        TextFx_DayAndNightText = transform.FindChild("TextAnimation/TextFx_DayAndNightText").GetComponent<TextFxUGUI>();
        // Hands the blood, frost and text widgets to the shared effect animator so it can play
        // screen effects on them.
        ATEffectAnimator.Instance.SetBloodImg(sp_img_Blood);
        ATEffectAnimator.Instance.SetFrostImg(sp_img_frost);
        ATEffectAnimator.Instance.SetEffectText(TextFx_Text);
        ATEffectAnimator.Instance.SetDayAndNightEffectText(TextFx_DayAndNightText);

        // devView
        if (RennoTro.MonoSingleton<PlayerData>.instance.UserCode >= 3)
        {
            // Runs only when the user code is 3 or more. Otherwise devView stays null and every
            // SetDevView call does nothing.
            GameObject objViewObj = RennoTro.BuildUI.Instance.LoadPrefabFromListOrAB(
                                "ListItemInGameDevView", "ListItemInGameDevView", false);

            GameObject devViewObj = Instantiate(objViewObj, Vector3.zero, Quaternion.identity)
                as GameObject;

            // Parents the dev view to this stage and resets its local position and scale.
            Radical.SetParent(devViewObj, this.gameObject);
            devViewObj.transform.localPosition = Vector3.zero;
            devViewObj.transform.localScale = Vector3.one;

            devView = devViewObj.GetComponent<ListItemInGameDevView>();
        }

    }

    /// <summary>
    /// Ranking panels are hidden on every activation. The rest runs only when InGameLoad is false,
    /// and setting the flag at the end makes later activations skip it until the flag is cleared
    /// elsewhere.
    /// </summary>
    public override void OnStageActivated()
    {
        sp_obj_nobest.SetActive(false);
        sp_obj_youbest.SetActive(false);

        if (!RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.InGameLoad)
        {
            if (GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
            {
                List<PlayerData.UserFriend> friendslist;
                // Without a ranking entry for the player, every friend in the rank list is a
                // target. Otherwise only friends whose Rank number is smaller than the player's
                // are kept.
                if (RennoTro.MonoSingleton<PlayerData>.instance.GetFriendMyRank() == null)
                {
                    friendslist = RennoTro.MonoSingleton<PlayerData>.instance.GetFriendRankList();
                }
                else
                {
                    friendslist = RennoTro.MonoSingleton<PlayerData>.instance.GetFriendRankList().FindAll
                    (item => RennoTro.MonoSingleton<PlayerData>.instance.GetFriendMyRank().Rank > item.Rank);
                }
                // Appends to the field without clearing it, then loads the photo of the last
                // entry, which is the first target.
                for (int i = 0; i < friendslist.Count; i++)
                {
                    friendsList.Add(friendslist[i]);
                }
                if (friendsList.Count > 0)
                {
                    SetKakaoImg(friendsList[friendsList.Count - 1]);
                }
            }

            var runner = m_ingameManager.GetMainCharacter();

            // When booster item 300001 is in use, the booster bar shows full HP and the base bar
            // stops boosterhp lower. For example, HP 1.0 and boosterhp 0.3 give a base bar and
            // BoosterHp of 0.7.
            if (RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.GetUseItemInfo(300001) != null)
            {
                sp_img_hp_boosterbar.fillAmount = runner.GetNormalizedHP();
                var hp = runner.GetNormalizedHP() - boosterhp;
                sp_img_hp_bar.fillAmount = hp;
                BoosterHp = hp;
            }

            // A relay id of 0 means no relay character is set, so the currently selected character
            // is used.
            int ingameRunningID = 0;
            if (RennoTro.MonoSingleton<PlayerData>.instance.m_RelayCharacterId == 0)
            {
                ingameRunningID = RennoTro.MonoSingleton<PlayerData>.instance.GetCurCharacterID();
            }
            else
            {
                ingameRunningID = RennoTro.MonoSingleton<PlayerData>.instance.m_RelayCharacterId;
            }

            // SetTagCharacters has to fill relaycharitemlist before SetupBullpen reads it.
            SetArraowIcon(ingameRunningID);
            setMysteryboxCount();
            SetTagCharacters();
            SetupBullpen(runner.GetID());

            runner.SetAbilityStat(true);
            SetDevView(runner);

            // Clears the per-run debuff flag and mode so loop re-reads them.
            isBarrenTagDebuff = false;
            GameMode = ATBattleManager.MODE.MAX;
        }

        RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.InGameLoad = true;
    }

    /// <summary>
    /// Forwards to the dev view only when it exists and a runner is given.
    /// </summary>
    public void SetDevView(TomRunnerController runner)
    {
        if (devView != null && runner != null)
        {
            devView.SetDevView(runner);
        }
    }

    /// <summary>
    /// Calls SetActive only when the state differs, because loop calls this every frame for several
    /// objects.
    /// </summary>
    void SetActiveNoDuplication(GameObject obj, bool active)
    {
        if (obj.activeSelf != active)
        {
            obj.SetActive(active);
        }
    }

    /// <summary>
    /// Per-frame refresh. It reads the main character and battle mode, then updates the switcher,
    /// tag cooldowns, coin, score, gauges, friend target and distance icon.
    /// </summary>
    public override void loop()
    {
        base.loop();

        // UI 데이터 매핑 처리

        TomRunnerController character = m_ingameManager.GetMainCharacter();
        ATBattleManager.MODE mode = m_battleManager.GetMode();

        ATBattleManager batman = Tangent.Game.BattleManager.Instance as ATBattleManager;

        // Only NORMAL mode shows the switcher, the normal gauge and the distance bar. Every other
        // mode shows the bomb gauge and timer instead.
        Boolean ischangemode = mode == ATBattleManager.MODE.NORMAL;
        SetActiveNoDuplication(sp_obj_Switcher, ischangemode);

        float tagCoolTime = character.GetTagCoolTime();

        // isBarrenTagDebuff follows the debuff's executing state. It keeps its last value when the
        // debuff check fails or no data is returned.
        if (batman.CheckBarrenDebuff(ATBattleManager.BarrenType.TagDebuff))
        {
            var barren = batman.GetBareenData(ATBattleManager.BarrenType.TagDebuff);

            if (barren != null)
            {
                if (isBarrenTagDebuff != barren.IsExecuting())
                {
                    isBarrenTagDebuff = barren.IsExecuting();
                }
            }
        }

        if (isBarrenTagDebuff)
        {
            // While the tag debuff runs, every bullpen item is given a cooldown of 10.
            tagCoolTime = 10;
        }

        CharmingCharacterImg(tagCoolTime);

        //coin
        sp_txt_coin.text = RennoTro.MonoSingleton<OngoingGameDataMgr>.instance
            .GetItemNumberByItemType(ItemInfo_ItemType.InGameCoin).ToString();

        //score
        sp_txt_score.text = RennoTro.MonoSingleton<OngoingGameDataMgr>.instance
            .GetScore().ToString();
       

        // The normal gauge and distance bar appear in exactly the opposite frames from the bomb
        // gauge and timer.
        SetActiveNoDuplication(sp_obj_NomalGage, ischangemode);
        SetActiveNoDuplication(sp_obj__Distance, ischangemode);
        SetActiveNoDuplication(sp_obj_BombGage, !ischangemode);
        SetActiveNoDuplication(sp_obj_TimerObj, !ischangemode);

        // HP bar
        setHpbar();

        // The friend target is re-evaluated every frame, but only online and only in that build
        // type.
        if (friendsList != null && RennoTro.MonoSingleton<PlayerDataMgr>.instance.OnlineMode
            && GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
        {
            settimgtarget_friend(RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.GetScore());
        }

        float distance = m_ingameManager.GetNormalizedGoalDistance();

        //distance bar

        if (sp_obj__Distance.activeSelf)
        {
            // The sprite is looked up again every frame while the distance bar is visible.
            string gameModeIconName = "icon_ingame_Goal";

            if (!string.IsNullOrEmpty(gameModeIconName))
            {
                sp_img_GameModeIcon.sprite =
                    RennoTro.MonoSingleton<RennoTro.DataMgr>.instance.GetSprite(gameModeIconName);
            }
        }

        IsOnTimer(mode);
        // Normalized goal distance is scaled by 380, so the icon spans -190 to 190.
        setCharIconDistance(distance * 380f);

        // Play time grows only while this stage's loop runs, so time spent paused in another stage
        // is not counted.
        m_ingameManager.AddPlayTime(Time.deltaTime);

        // devView
        SetDevView(character);
    }

    /// <summary>
    /// Looks up the platform profile by PlatformId and loads its photo asynchronously.
    /// </summary>
    private void SetKakaoImg(PlayerData.UserFriend friends)
    {
        KakaoFriendInfo m_KakaoInfo = RennoTro.MonoSingleton<PlayerData>.instance.GetPlatformFriendInfo(friends.PlatformId);
        StartCoroutine(KakaoImageGet(m_KakaoInfo));
    }

    /// <summary>
    /// A profile with no thumbnail URL gets a built-in fallback sprite. Otherwise the image is
    /// downloaded with WWW, and a sprite covering the whole texture is built with the photo
    /// widget's pivot at 1 pixel per unit.
    /// </summary>
    private IEnumerator KakaoImageGet(KakaoFriendInfo m_KakaoInfo)
    {
        Sprite sprite = null;
        if (m_KakaoInfo.profile_thumbnail_image == string.Empty)
        {
            sprite = RennoTro.MonoSingleton<RennoTro.DataMgr>.instance.GetSprite("image_katok");
            yield return null;
        }

        else
        {
            WWW w = new WWW(m_KakaoInfo.profile_thumbnail_image);
            yield return w;
            Rect rec =
             new Rect(0, 0,
                 w.texture.width, w.texture.height);

            sprite = Sprite.Create(w.texture,
                rec, sp_img_photo.rectTransform.pivot, 1.0f);
        }

        // Applied after the download finishes, so the previous photo stays visible until then.
        sp_img_photo.sprite = sprite;
    }

    private void OnOffSkillUI(bool IsOn)
    {
        SkillObj.SetActive(IsOn);
    }

    private void IsOnTimer(ATBattleManager.MODE Gamemode)
    {

    }

    protected override void setVariable()
    {
    }

    /// <summary>
    /// Clicks blocked by the tutorial return before the base handler runs. Of the listed names,
    /// only the pause button acts.
    /// </summary>
    public override void OnBtnClickEvent(GameObject go)
    {
        if (EnsureButtonIsBlockedByTutorial(go))
        {
            return;
        }

        base.OnBtnClickEvent(go);

        switch (go.name)
        {
            case "Button_Pause":
                pause();
                break;
            case "sp_btn_skill":
                break;
            case "sp_obj_Tutorial":
                break;
        }
    }

    #endregion Extends

    /// <summary>
    /// Collects the five slot roots in a fixed order. From each slot it finds the skill icon, the
    /// skill shadow, and the treasure icon, shadow and frame by their child paths.
    /// </summary>
    private void InitAbilityIcon()
    {
        m_AbilityObj.Add(sp_obj_AbilityIcon01);
        m_AbilityObj.Add(sp_obj_AbilityIcon02);
        m_AbilityObj.Add(sp_obj_AbilityIcon03);
        m_AbilityObj.Add(sp_obj_AbilityIcon04);
        m_AbilityObj.Add(sp_obj_AbilityIcon05);

        for (int i = 0; i < m_AbilityObj.Count; i++)
        {
            m_AbilitySkillIcon.Add(m_AbilityObj[i].transform.FindChild("Image_SkillIcon").gameObject.GetComponent<UnityEngine.UI.Image>());
            m_AbilitySkillIcon_Shadow.Add(m_AbilityObj[i].transform.FindChild("Image_SkillIcon/Image_SkillIcon_dis").gameObject.GetComponent<UnityEngine.UI.Image>());

            m_AbilityTreasureIcon.Add(m_AbilityObj[i].transform.FindChild("Image_tresure/Image_TreIcon").gameObject.GetComponent<UnityEngine.UI.Image>());
            m_AbilityTreasureIcon_Shadow.Add(m_AbilityObj[i].transform.FindChild("Image_tresure/Image_TreIcon_dis").gameObject.GetComponent<UnityEngine.UI.Image>());
            m_AbilityTreasureIcon_Frame.Add(m_AbilityObj[i].transform.FindChild("Image_tresure").gameObject.GetComponent<UnityEngine.UI.Image>());
        }
    }

    /// <summary>
    /// A skill slot shows its skill icon and shadow. A treasure slot shows the treasure frame and
    /// shadow instead, and the treasure icon itself is left as it was.
    /// </summary>
    private void activeskillicon(bool IsOn, int index)
    {
        m_AbilitySkillIcon[index].gameObject.SetActive(IsOn);
        m_AbilitySkillIcon_Shadow[index].gameObject.SetActive(IsOn);

        m_AbilityTreasureIcon_Frame[index].gameObject.SetActive(!IsOn);
        m_AbilityTreasureIcon_Shadow[index].gameObject.SetActive(!IsOn);
    }

    /// <summary>
    /// Chooses the slot's icon. If the main character's skill list holds the ability, the skill
    /// icon is used. Otherwise the user's treasures are searched for an item listing the ability,
    /// and the evolved icon is used when IsEvolve is 1. The sprite then goes to the slot's icon and
    /// shadow, and the shadow is registered as the cooldown image.
    /// </summary>
    private void SetAbilityIcon(int ItemAbilityId,int Index)
    {
        string icon = string.Empty;
        bool bSkill = false;

        TomRunnerController character = m_ingameManager.GetMainCharacter();
        SkillInfo skDate =
            RennoTro.MonoSingleton<ItemTableMgr>.instance.GetCharacterSkillbyItemAbilityId(ItemAbilityId);

        List<InGameAbilityValueInfo> sKSkillValueinfo = skDate.SkillList;

        InGameAbilityValueInfo inGameInfo =
            sKSkillValueinfo.Find(item => item.ItemAbilityData.ItemAbilityId == ItemAbilityId);

        bSkill = (inGameInfo != null);

        if (bSkill)
        {
            icon = inGameInfo.ItemAbilityData.Ability.Icon;
        }
        else
        {
            // Treasures with no item data are skipped.
            List<PlayerData.UserTreasureItem> treasurelist = RennoTro.MonoSingleton<PlayerData>.instance.GetUserTreasureList();
            for (int i = 0; i < treasurelist.Count; i++)
            {
                var itemInfo = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(treasurelist[i].ItemId);
                if (itemInfo == null)
                {
                    continue;
                }
                var ability =
                    itemInfo.ListItemAbility.Find(item => item.ItemAbilityId == ItemAbilityId);

                if (ability != null)
                {
                    if (treasurelist[i].IsEvolve == 1)
                        icon = itemInfo.EvloveIcon;
                    else
                        icon = itemInfo.Icon;

                    // The frame is tinted by grade through the lobby's handler, and only when a
                    // lobby instance exists.
                    if (StageLobby.instance != null)
                    {
                        StageLobby.instance.SetIcon_ItemIconColorSet_Handler(itemInfo.Grade, m_AbilityTreasureIcon_Frame[Index], null);
                    }

                    // The first matching treasure wins.
                    break;
                }
            }
        }

        UnityEngine.UI.Image abilityShadow = bSkill ?
            m_AbilitySkillIcon_Shadow[Index] : m_AbilityTreasureIcon_Shadow[Index];
        UnityEngine.UI.Image abilityicon = bSkill ?
            m_AbilitySkillIcon[Index] : m_AbilityTreasureIcon[Index];

        activeskillicon(bSkill, Index);

        m_AbilityObj[Index].SetActive(true);

        // Icon and shadow share one sprite, so the shadow's fill reads as a cooldown overlay on
        // the icon.
        abilityicon.sprite = abilityShadow.sprite =
          RennoTro.MonoSingleton<RennoTro.DataMgr>.instance.GetSprite(icon);
    
        // Adds the slot or replaces its entry, so the slot always points at the shadow of its
        // latest ability kind.
        if(!m_CoolTimeImage.ContainsKey(Index))
        {
            m_CoolTimeImage.Add(Index, abilityShadow);
        }
        else
        {
            m_CoolTimeImage[Index] = abilityShadow;
        }
    }

    /// <summary>
    /// Slots never set up are ignored. The ready notice fires only when the fill moves from nonzero
    /// to 0: 0.4 then 0 fires it, while 0 then 0 does not. It passes the icon sprite and the parent
    /// image's sprite.
    /// </summary>
    private void SetSkillIconAmount(int Index, float amount)
    {
        if (!m_CoolTimeImage.ContainsKey(Index))
        {
            return;
        }

        if (m_CoolTimeImage[Index].fillAmount != amount && amount == 0)
        {
            UnityEngine.UI.Image parent = m_CoolTimeImage[Index].transform.parent.GetComponent<UnityEngine.UI.Image>();
            ATBattleUIManager.Instance.ShowSkillIcon(m_CoolTimeImage[Index].sprite, parent.sprite);
        }

        m_CoolTimeImage[Index].fillAmount = amount;

    }

    /// <summary>
    /// Hides every slot from MaxCount upward. MaxCount 3 hides slots 3 and 4, and 5 or more hides
    /// none.
    /// </summary>
    private void SetHideCoolTimeIcon(int MaxCount)
    {
        for (int i = MaxCount; i < m_AbilityObj.Count; i++)
        {
            m_AbilityObj[i].SetActive(false);
        }
    }

    /// <summary>
    /// Unity calls this when the app loses focus. It pauses only outside a tutorial and only while
    /// this stage is the current stage or popup.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true
            && ( RennoTro.MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() == null )
            && ( RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CurStageOrPopup == "StageInGame" ) )
        {
            pause();
        }
    }

    /// <summary>
    /// Keeps the icon's X and sets its Y to the base plus the given offset.
    /// </summary>
    void setCharIconDistance(float pos)
    {
        CharIcon.transform.localPosition = new Vector2(CharIcon.transform.localPosition.x, FirstPositionY + pos);
    }
    /// <summary>
    /// NORMAL mode drives the main HP bar and every other mode drives the bomb bar. It also moves
    /// the HP indicator, the bomb effect and the heart-time text, and triggers the low-HP blood
    /// flash.
    /// </summary>
    void setHpbar()
    {
        ATBattleManager.MODE mode = m_battleManager.GetMode();

        UnityEngine.UI.Image hpbar = mode == ATBattleManager.MODE.NORMAL ? sp_img_hp_bar : sp_img_bombhpbar;

        // The bomb warning animation starts once when the bomb fill drops below 0.3. AnimPlay
        // keeps it from being re-triggered every frame.
        if (!AnimPlay && sp_img_bombhpbar.fillAmount < 0.3f)
        {
            AnimPlay = true;
            BombGameAnim.SetBool("AnimPlay", AnimPlay);
        }

        // On returning to NORMAL mode, the bomb bar is refilled and its animation stopped, so the
        // next bomb round starts clean.
        if (hpbar == sp_img_hp_bar)
        {
            if (AnimPlay == true)
            {
                AnimPlay = false;
                sp_img_bombhpbar.fillAmount = 1;
                BombGameAnim.SetBool("AnimPlay", AnimPlay);
            }
        }


        TomRunnerController character = m_ingameManager.GetMainCharacter();

        if ( character )
        {
            if (RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.GetUseItemInfo(300001) != null && sp_img_bombhpbar != hpbar)
            {
                // With the booster, the base bar is capped at BoosterHp and the booster bar shows
                // the rest. For BoosterHp 0.7, HP 0.9 gives 0.9 and 0.7, while HP 0.5 gives 0.5 on
                // both bars.
                if (character.GetNormalizedHP() > BoosterHp)
                {
                    sp_img_hp_boosterbar.fillAmount = character.GetNormalizedHP();
                    hpbar.fillAmount = BoosterHp;
                }
                else
                {
                    var hp = character.GetNormalizedHP();
                    hpbar.fillAmount = hp;
                    sp_img_hp_boosterbar.fillAmount = hp;
                }
            }
            else
            {
                if (sp_img_bombhpbar != hpbar)
                {
                    var hp = character.GetNormalizedHP();
                    hpbar.fillAmount = hp;
                    sp_img_hp_boosterbar.fillAmount = hp;
                }
                else
                {
                    // The bomb bar uses the non-percentage normalized HP rather than
                    // GetNormalizedHP.
                    hpbar.fillAmount = character.GetNormalizeNotUsePercentHP();
                }

            }

            if (beforehp != character.GetNormalizedHP())
            {
                // Shifts the indicator left by the empty part of the bar. With width 400 and HP
                // 0.75, it sits 100 units left of its starting X.
                sp_img_hpindi.transform.localPosition = new Vector3(hpeffect_Posx - (hpimage_width - (character.GetNormalizedHP() *
                    hpimage_width)), sp_img_hpindi.transform.localPosition.y);
                beforehp = character.GetNormalizedHP();
            }

            // The time portal type shows the raw HP truncated to an int. Other types hide the
            // text.
            if (character.GetPortalSystemType() == PortalChangeSystemTableMgr.Type.Time)
            {
                sp_txt_HeartTime.gameObject.SetActive(true);
                sp_txt_HeartTime.text = ((int)character.GetHP()).ToString();
            }
            else
            {
                sp_txt_HeartTime.gameObject.SetActive(false);
            }

            if (sp_img_bombhpbar == hpbar)
            {
                // The effect is hidden once the bar is effectively empty, below 0.01.
                if (hpbar.fillAmount < 0.01f)
                {
                    sp_obj_BombEffect.SetActive(false);
                }
                else
                {
                    sp_obj_BombEffect.SetActive(true);
                }

                var pos = sp_obj_BombEffect.transform.localPosition;

                // Between the start and end markers on X, the effect also moves in Y by 24/33 of
                // the horizontal step; a step of 33 units raises Y by 24. Outside that range only
                // X follows the fill.
                if (pos.x < sp_obj_StartPos.transform.localPosition.x)
                {
                    if (pos.x > sp_obj_EndPos.transform.localPosition.x)
                    {
                        moveposx = pos.x - (firstbombeffectxpos - (BombImageWidth - (character.GetNormalizedHP() *
                        BombImageWidth)));

                        sp_obj_BombEffect.transform.localPosition = new Vector3(firstbombeffectxpos - (BombImageWidth - (character.GetNormalizeNotUsePercentHP() *
                      BombImageWidth)), pos.y + (24f * moveposx / 33f), pos.z);
                    }
                    else
                    {
                        sp_obj_BombEffect.transform.localPosition = new Vector3(firstbombeffectxpos - (BombImageWidth - (character.GetNormalizeNotUsePercentHP() *
                        BombImageWidth)), pos.y, pos.z);
                    }
                }
                else
                {
                    sp_obj_BombEffect.transform.localPosition = new Vector3(firstbombeffectxpos - (BombImageWidth - (character.GetNormalizeNotUsePercentHP() *
                      BombImageWidth)), pos.y, pos.z);
                }
            }
            else
            {
                // Outside bomb mode the effect goes back to its captured start, and both trailing
                // effect bars copy the current fill.
                sp_obj_BombEffect.transform.localPosition = new Vector3(firstbombeffectxpos, firstbombeffectypos, 0);
                sp_img_hp_bar_effect.fillAmount = sp_img_hp_bar_effect1.fillAmount = hpbar.fillAmount;
            }

            if (mode == ATBattleManager.MODE.NORMAL)
            {
                showBloodFlicker(character);
            }
        }
    }

    /// <summary>
    /// Changes only the width and keeps the current height.
    /// </summary>
    public void SetGageRect(float width)
    {
        sp_img_Gage_BG.rectTransform.sizeDelta = new Vector2(width, sp_img_Gage_BG.rectTransform.rect.height);
    }

    /// <summary>
    /// While the character is alive and the base bar is at or below 0.1, a 0.5 blood flash fires
    /// each time the one-second countdown runs out. Above 0.1 the countdown resets to a full
    /// second.
    /// </summary>
    void showBloodFlicker(TomRunnerController character)
    {
        if (!character.IsDead())
        {
            if (sp_img_hp_bar.fillAmount <= 0.1f)
            {
                if (bloodflickerdelay <= 0)
                {
                    ATEffectAnimator.Bloodeffect(0.5f);
                    bloodflickerdelay = 1;
                }
                else
                {
                    bloodflickerdelay -= Time.deltaTime;
                }
            }
            else
            {
                bloodflickerdelay = 1;
            }
        }
    }

    void pause()
    {
        // Pausing requires a living character and IsFinish(30f) to be false. The pause event is
        // sent before the stage switches.
        if ( ( Tangent.Game.BattleManager.Instance as ATBattleManager).CheckAliveCharacters()
            && false == (Tangent.Game.BattleManager.Instance as ATBattleManager).IsFinish(30f))
        {
            RennoTro.MonoSingleton<RennoTro.ListenerManager>.instance.SendDirectEvent("InGame_Pause");
            RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.SetCurStage("StageInGamePause");
        }
    }

    /// <summary>
    /// Targets the last friend in the list. With a best of 5000 and a score of 4200, it shows 800
    /// remaining. Once the score reaches that best, the friend is dropped and the next photo loads,
    /// and that friend is shown on the next frame. An empty list shows the best-ranking panel.
    /// </summary>
    void settimgtarget_friend(long score)
    {
        if (friendsList.Count > 0)
        {
            SetBestRankingUI(false);

            if (score < friendsList[friendsList.Count - 1].BestScroe)
            {
                sp_txt_remainscore.text = (friendsList[friendsList.Count - 1].BestScroe - score).ToString();
                sp_txt_nickname.text = friendsList[friendsList.Count - 1].NickName;
                sp_txt_targetrank.text = friendsList[friendsList.Count - 1].Rank.ToString();
            }
            else
            {
                friendsList.RemoveAt(friendsList.Count - 1);
                if (friendsList.Count > 0)
                {
                    SetKakaoImg(friendsList[friendsList.Count - 1]);
                }
            }
        }
        else
        {
            SetBestRankingUI(true);
        }
    }

    /// <summary>
    /// During a tutorial both panels stay hidden, whatever IsOn says. Otherwise exactly one of the
    /// two panels is shown.
    /// </summary>
    void SetBestRankingUI(bool IsOn)
    {
        if (RennoTro.MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() != null)
        {
            sp_obj_youbest.SetActive(false);
            sp_obj_nobest.SetActive(false);
        }
        else
        {
            sp_obj_youbest.SetActive(IsOn);
            sp_obj_nobest.SetActive(!IsOn);
            sp_txt_remainscore.gameObject.SetActive(!IsOn);

            if (IsOn)
            {
                if (RennoTro.MonoSingleton<PlayerData>.instance.GetFriendMyRank() != null)
                {
                    sp_txt_nickname.text = RennoTro.MonoSingleton<PlayerData>.instance.GetFriendMyRank().NickName;
                }
            }
        }
    }

    /// <summary>
    /// Places the indicator on a circle whose radius is its starting Y, measured from the top. Fill
    /// 0.25 gives radian pi/2, position (radius, 0) and a Z rotation of 90 degrees.
    /// </summary>
    private void CalcPosition_sp_img_skillindi()
    {
        if (isFirstCalling_CalcPosition_sp_img_skillindi)
        {
            isFirstCalling_CalcPosition_sp_img_skillindi = false;

            skillRadius = sp_img_skillindi.gameObject.transform.localPosition.y;
        }

        float radian = sp_img_skill_ring.fillAmount * piMulti2;

        // At full fill with the indicator back at the top, the ring effect is turned on once and
        // the position update is skipped.
        if (sp_img_skill_ring.fillAmount == 1)
        {
            if (sp_img_skillindi.gameObject.transform.localPosition.y >= skillRadius)
            {
                if (!sp_obj_RingObject.activeSelf)
                    EffectOnOff(true);
                return;
            }
        }

        if (sp_obj_RingObject.activeSelf)
            EffectOnOff(false);

        float indiposx = skillRadius * Mathf.Sin(radian);
        float indiposy = skillRadius * Mathf.Cos(radian);


        sp_img_skillindi.gameObject.transform.localPosition = new Vector3(indiposx, indiposy, 0);
        Quaternion indirotation = Quaternion.Euler(new Vector3(0, 0, radian * Mathf.Rad2Deg));
        sp_img_skillindi.gameObject.transform.localRotation = indirotation;

    }

    /// <summary>
    /// Toggles the double-tap animator and the ring object together, and moves the ring object onto
    /// the skill ring.
    /// </summary>
    void EffectOnOff(bool IsOn)
    {
        EffectAnim.enabled = IsOn;
        sp_obj_DoubleTabEffect.gameObject.SetActive(IsOn);
        sp_obj_RingObject.SetActive(IsOn);
        RennoTro.UTIL.Set3DObjectPosition(sp_obj_RingObject, sp_img_skill_ring.gameObject);
    }

    /// <summary>
    /// Hides the quest popup, the ring effect and every pooled HUD text when the stage is disabled.
    /// The ring check keeps this from running before the widgets are assigned.
    /// </summary>
    void OnDisable()
    {
        if (sp_obj_RingObject != null)
        {
            sp_obj_QuestOn.SetActive(false);
            EffectOnOff(false);
        }

        for (int i = 0; i < listInGameHUD.Count; i++)
        {
            if (listInGameHUD[i] != null)
                listInGameHUD[i].ActiveHUDText(false);
        }
    }

    /// <summary>
    /// Each quest id is shown at most once per stage instance, and only while this object is the
    /// current stage. If a popup is already showing, the quest is queued once by id.
    /// </summary>
    private void OnQuestUI(QuestInfo info)
    {
        if (m_SuccessQuestlist.Find(item => item.Id == info.Id) == null
            && RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CurStageName == this.gameObject.name)
        {
            if (!sp_obj_QuestOn.activeSelf)
            {
                m_SuccessQuestlist.Add(info);

                sp_txt_QuestDes.text = info.Name;

                string IconStr = string.Empty;

                // Weekly and Normal quests have their own background keys, and every other type
                // uses the daily key.
                switch (info.Type)
                {
                    case Quest_Type.Weekly:
                        IconStr = RennoTro.MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("InGameCompleteWeeklyBG");
                        break;
                    case Quest_Type.Normal:
                        IconStr = RennoTro.MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("InGameCompleteAchBG");
                        break;
                    default:
                        IconStr = RennoTro.MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("InGameCompleteDailyBG");
                        break;
                }

                if (RennoTro.MonoSingleton<RennoTro.DataMgr>.instance.GetSprite(IconStr) != null)
                {
                    sp_img_CompleteBg.sprite = RennoTro.MonoSingleton<RennoTro.DataMgr>.instance.GetSprite(IconStr);
                }

                RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "QuestComplete");
                sp_obj_QuestOn.SetActive(true);
                // The popup hides itself after two seconds and then shows the next queued quest.
                StartCoroutine(OnComplereteUI());
            }
            else
            {
                if (m_PlayingUIlist.Find(item => item.Id == info.Id) == null)
                    m_PlayingUIlist.Add(info);
            }
        }
    }

    /// <summary>
    /// Ids already shown, and quests waiting for the popup to free up.
    /// </summary>
    private List<QuestInfo> m_SuccessQuestlist = new List<QuestInfo>();
    private List<QuestInfo> m_PlayingUIlist = new List<QuestInfo>();

    /// <summary>
    /// After the popup hides, the head of the queue is shown. That starts another coroutine, so
    /// queued quests appear one after another two seconds apart.
    /// </summary>
    private IEnumerator OnComplereteUI()
    {
        yield return new WaitForSeconds(2f);
        sp_obj_QuestOn.SetActive(false);

        if (m_PlayingUIlist.Count > 0)
        {
            OnQuestUI(m_PlayingUIlist[0]);
            m_PlayingUIlist.RemoveAt(0);
        }
    }

    /// <summary>
    /// Loads the prefab, instantiates it at the origin, parents it under the holder and resets its
    /// scale to one.
    /// </summary>
    private GameObject CreateItem(GameObject parent, string prefabName, string scriptName)
    {
        Transform parenttransform = parent.transform;
        GameObject itemPrefab = RennoTro.BuildUI.Instance.LoadPrefabFromListOrAB(
            prefabName, scriptName, false);
        GameObject itemObj = Instantiate(itemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        Radical.SetParent(itemObj.transform, parent);
        itemObj.transform.localScale = Vector3.one;
        return itemObj;
    }

    /// <summary>
    /// Ignored while the main character is not running. The text goes to the first pooled item that
    /// is not showing, and it is dropped when all five are busy.
    /// </summary>
    private void ShowHUD(string text)
    {
        if (!(Tangent.Game.BattleManager.Instance as ATBattleManager).GetMain().running)
        {
            return;
        }

        bool startnum = false;
        for (int i = 0; i < listInGameHUD.Count; i++)
        {
            if (!listInGameHUD[i].IsShowHUD())
                startnum = true;

            if (startnum)
            {
                listInGameHUD[i].ShowHUDText(text);
                break;
            }
        }
    }

    /// <summary>
    /// Uses the first idle animator of the three and flies from the main character's position to 20
    /// units right of the box icon, with the count refresh passed as the callback. When all three
    /// are busy, no animation plays.
    /// </summary>
    private void getMysteryBox(int itemid)
    {
        for (int i = 0; i < listInGameMysteryBoxAni.Count; i++)
        {
            if (!listInGameMysteryBoxAni[i].IsActive())
            {
                var pos = sp_img_MysteryBox.transform.localPosition;
                pos.x += 20f;

                listInGameMysteryBoxAni[i].PlayAnimation(itemid, m_battleManager.GetMain().GetPosition(),
                    pos, setMysteryboxCount);
                break;
            }
        }
    }

    /// <summary>
    /// Null unless init created it for a user code of 3 or more.
    /// </summary>
    ListItemInGameDevView devView;

    private void setMysteryboxCount()
    {
        sp_txt_boxcount.text = RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.GetMysteryBoxCount().ToString();
    }

    /// <summary>
    /// Picks a config key by the item's original character, and any other value uses the same key
    /// as the first case. The resolved name is used to fetch the arrow sprite.
    /// </summary>
    private void SetArraowIcon(int id)
    {
        ItemInfo item = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(id);
        string arrowIcon = string.Empty;
        switch (item.OriginalCharacterName)
        {
            case OriginalCharacter.Finn:
                arrowIcon = RennoTro.MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("ArrowIconFinn");
                break;
            case OriginalCharacter.Jake:
                arrowIcon = RennoTro.MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("ArrowIconJake");
                break;
            case OriginalCharacter.burble:
                arrowIcon = RennoTro.MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("ArrowIconBurble");
                break;
            case OriginalCharacter.Marceline:
                arrowIcon = RennoTro.MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("ArrowIconMarceline");
                break;
            default:
                arrowIcon = RennoTro.MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("ArrowIconFinn");
                break;
        }
        sp_img_CharIcon.sprite = RennoTro.MonoSingleton<RennoTro.DataMgr>.instance.GetSprite(arrowIcon);
    }

    #region COMPARE CHARACTER LIST

    /// <summary>
    /// Comparison for descending order by grade, then enhance level, then break-limit count, then
    /// item id. For example, grade 5 against grade 4 returns -1, so the first item sorts earlier.
    /// Identical keys return 0.
    /// </summary>
    public static int CompareCharacterList(UserCharacterItem Item1, UserCharacterItem Item2)
    {
        ItemInfo item1 = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(Item1.ItemId);
        ItemInfo item2 = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(Item2.ItemId);

        int[] arrInfo1 =
            new int[] { item1.Grade, Item1.EnhanceLevel, Item1.NumberBreakLimit, Item1.ItemId };

        int[] arrInfo2 =
           new int[] { item2.Grade, Item2.EnhanceLevel, Item2.NumberBreakLimit, Item2.ItemId };

        for (int i = 0; i < arrInfo1.Length; i++)
        {
            if (arrInfo1[i] > arrInfo2[i])
            {
                return -1;
            }
            else if (arrInfo1[i] < arrInfo2[i])
            {
                return 1;
            }
        }
        return 0;
    }

    #endregion COMPARE CHARACTER LIST

    /// <summary>
    /// Fills up to two switch slots with relay characters other than the running one, lays out the
    /// visible slots, resizes the gauge background, and recomputes BoosterHp for the new runner.
    /// </summary>
    private void SetupBullpen(int ingameRunningID)
    {
        // 캐릭터 채우기

        const int switch_count = 2;

        int num = 0;//other character

        int curRunningID = 0;
        if (RennoTro.MonoSingleton<PlayerData>.instance.m_RelayCharacterId == 0)
        {
            curRunningID = RennoTro.MonoSingleton<PlayerData>.instance.GetCurCharacterID();
        }
        else
        {
            curRunningID = RennoTro.MonoSingleton<PlayerData>.instance.m_RelayCharacterId;
        }

        num = 0;//other character

        // The switcher is shown when any relay entry is non-null.
        sp_obj_Switcher.SetActive(CheckTagCharOn());

        #region Play Count

        // Keeps a comma-joined list of played character ids in PlayerPrefs. The id is appended
        // with a substring test against the joined string, and the comma is saved only when an id
        // is actually added.
        string countdata = UnityEngine.PlayerPrefs.GetString("Relay_PlayedItemId");

        if (countdata != string.Empty)
        {
            countdata += ",";
        }

        if (curRunningID > 0 && !countdata.Contains(curRunningID.ToString()))
        {
            countdata += curRunningID;
            UnityEngine.PlayerPrefs.SetString("Relay_PlayedItemId", countdata);
        }

        #endregion Play Count

        for (int i = 0; i < relaycharitemlist.Count; i++)
        {
            UserCharacterItem relayChar = relaycharitemlist[i];

            // Slots are created lazily, so the pool grows only up to switch_count. A relay
            // character with 0 HP keeps its slot but stays hidden.
            if (relayChar != null && relayChar.ItemId != ingameRunningID && num < switch_count)
            {
                if (m_Characterlist.GetList().Count <= num)
                {
                    m_Characterlist.Add(sp_obj_Switcher, "ListItemInGameSwitch");
                }
                m_Characterlist.GetList()[num].Set(relayChar, OnClick);

                if (m_Characterlist.GetList()[num].GetHP() > 0)
                {
                    m_Characterlist.GetList()[num].gameObject.SetActive(true);
                }
                else
                {
                    m_Characterlist.GetList()[num].gameObject.SetActive(false);
                }

                num++;
            }
        }

        // Slots beyond the characters just assigned are hidden.
        for (int i = num; i < m_Characterlist.GetList().Count; i++)
        {
            m_Characterlist.GetList()[i].gameObject.SetActive(false);
        }

        // The first visible slot goes to x = -290 and every later visible one to x = 290.
        int clientpos = 0;
        for (int i = 0; i < m_Characterlist.GetList().Count; i++)
        {
            if (m_Characterlist.GetList()[i].gameObject.activeSelf)
            {
                if (clientpos == 0)
                    m_Characterlist.GetList()[i].transform.localPosition = Vector3.right * -290;
                else
                    m_Characterlist.GetList()[i].transform.localPosition = Vector3.right * 290;
                clientpos++;
            }
        }

        TomRunnerController character = m_ingameManager.GetMainCharacter();

        // Gauge width is the HP bar width minus one, times the runner's percent. A width of 401
        // and a percent of 0.5 give 200.
        SetGageRect((sp_img_hp_bar.rectTransform.rect.width - 1f) * character.GetNomalizedPercent(true));

        // At full HP, BoosterHp is normalized HP minus boosterhp. Otherwise leftbase = HP *
        // percent(false) / maxHP; HP 80, max 100 and percent 0.5 give 0.4. Normalized HP below
        // that sets BoosterHp to the difference, and anything else sets it to the normalized HP.
        if (character.GetHP() / character.GetMaxHP() == 1)
        {
            BoosterHp = character.GetNormalizedHP() - boosterhp;
        }
        else
        {
            float maxhp = character.GetMaxHP();

            float leftbase = (character.GetHP() * character.GetNomalizedPercent(false)) / maxhp;

            if (character.GetNormalizedHP() < leftbase)
            {
                BoosterHp = leftbase - character.GetNormalizedHP();
            }
            else
            {
                BoosterHp = character.GetNormalizedHP();
            }
        }
    }

    /// <summary>
    /// True as soon as any relay entry is non-null.
    /// </summary>
    bool CheckTagCharOn()
    {
        List<PlayerData.UserCharacterItem> relayCharList =
            RennoTro.MonoSingleton<PlayerData>.instance.m_RelayCharacterList;
        for (int i = 0; i < relayCharList.Count; i++)
        {
            if (relayCharList[i] != null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Swaps to the chosen character, rebuilds the bullpen around the new main runner's id, and
    /// then sends the change-character voice event.
    /// </summary>
    private void OnClick(ListItemInGameSwitch item)
    {
        m_ingameManager.ChangeCharacter(item.GetItemIndex());

        SetupBullpen(m_battleManager.GetMain().GetID());

        RennoTro.MonoSingleton<RennoTro.ListenerManager>.instance.SendDirectEvent("CharacterVoice_" +
            CharacterVoiceType.ChangeChar.ToString());
    }

    /// <summary>
    /// Tags in the first visible bullpen character, as if its slot were clicked.
    /// </summary>
    void RelayTag()
    {
        for (int i = 0; i < m_Characterlist.GetList().Count; i++)
        {
            if (m_Characterlist.GetList()[i].gameObject.activeSelf)
            {
                OnClick(m_Characterlist.GetList()[i]);
                break;
            }
        }
    }

    private void CharmingCharacterImg(float cooltime)
    {
        TomRunnerController character = m_ingameManager.GetMainCharacter();

        float skillIconFillAmount =
         character == null || character.GetSkillAction() == null ? 0f :
         (InGameManager.Instance as TomInGameManager).GetCharacterChargingMeter();

        for (int i = 0; i < m_Characterlist.GetList().Count; i++)
        {
            if (m_Characterlist.GetList()[i].gameObject.activeSelf)
            {
                // A visible slot is hidden once its HP reaches 0 and does not come back here.
                m_Characterlist.GetList()[i].gameObject.SetActive(m_Characterlist.GetList()[i].GetHP() > 0);
            }

            if (m_Characterlist.GetList()[i].gameObject.activeSelf)
            {
                // Visible slots get the tag cooldown, their waiting heal, and the current charging
                // meter.
                m_Characterlist.GetList()[i].SetTagCoolTime(cooltime);
                m_Characterlist.GetList()[i].TagWatingHeal();
                m_Characterlist.GetList()[i].ChamingChar(m_ingameManager.GetCharacterChargingMeter());
            }
        }
    }

    /// <summary>
    /// Index 0 holds the current character, and that entry is null if it is not in the user's list.
    /// Relay entries follow. Null relay entries are skipped without leaving gaps, so a relay list
    /// of [null, B] produces [current, B].
    /// </summary>
    private void SetTagCharacters()
    {
        relaycharitemlist.Clear();
        UserCharacterItem curcharitem = RennoTro.MonoSingleton<PlayerData>.instance.GetUserCharacterList().Find
                (item => item.ItemId == RennoTro.MonoSingleton<PlayerData>.instance.GetCurCharacterID());
        // The list was just cleared, so the current character always goes in first.
        if (relaycharitemlist.Count <= 0)
        {
            relaycharitemlist.Add(curcharitem);
        }

        for (int i = 0; i < RennoTro.MonoSingleton<PlayerData>.instance.m_RelayCharacterList.Count; i++)
        {
            UserCharacterItem relayChar = RennoTro.MonoSingleton<PlayerData>.instance.m_RelayCharacterList[i];
            if (relayChar != null)
            {
                if (relaycharitemlist.Count <= i + 1)
                {
                    relaycharitemlist.Add(relayChar);
                }
                else
                {
                    relaycharitemlist[i + 1] = relayChar;
                }
            }
        }
    }

    /// <summary>
    /// Pooled switch items shown in the bullpen, and the ordered candidates they are filled from.
    /// </summary>
    private ListItemManager<ListItemInGameSwitch> m_Characterlist = new ListItemManager<ListItemInGameSwitch>();
    private List<UserCharacterItem> relaycharitemlist = new List<UserCharacterItem>();
}
