/*
 * Drives a lane-based runner character every frame. OnUpdate calls UpdateRunning, which converts
 * the platform-space position m_pos (x across lanes, y height above ground, z distance along the
 * track) into world space through DynamicPlatform.Convert, uses up buffered jump and roll presses,
 * advances z and resolves ground, obstacle and item contacts. KeepSpeed then retargets the
 * SpeedController for the battle manager's control mode, HP drains while running, and death and
 * episode finish are each handled once. Up, Down and HorMove only record press times or lane
 * targets, which later frames read. HP calls go to the nested Parameter's virtual HP whenever a
 * portal system type other than None or Fixed is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TangentFramework;
using Tangent.Game;
using UnityEngine;

/// <summary>
/// Per-frame runner logic built on ATCharacter. Helper actions registered in SetupActionsOnce
/// (speed interpolation, lane snapping, drag movement, shooter AI, colour) are updated through the
/// base action pool, while this class decides each frame which of them to enable, retarget or read.
/// </summary>
public class TomRunnerController : ATCharacter
{
	/// <summary>
	/// Per-character configuration plus a second "virtual" HP set. The controller's GetHP, SetHP,
	/// GetMaxHP, IsDead and GetReduceHP read the virtual values instead of the base HP whenever the
	/// portal system type is neither None nor Fixed.
	/// </summary>
	[Serializable]
	public abstract class Parameter : InGameObject.Parameter
	{
		/// <summary>
		/// Base HP loss per second. SetAbilityBaseStat registers it as an AddReduceHPSpeed buff,
		/// and GetBaseReduceHP subtracts buff reductions from it.
		/// </summary>
		private float m_hpDrainPerSec;
		private float virtualMaxHp;
		private float virtualCurHp;
		/// <summary>
		/// Drain per second used in place of the normal drain while a portal ability is active;
		/// GetvirtualHpDrainPerSec returns it.
		/// </summary>
		private float virtualReduceValue;
		/// <summary>
		/// Gates the per-frame HP drain in OnUpdate. It is true after a null reset, otherwise it is
		/// copied from the portal table row.
		/// </summary>
		private bool ableReduce;
		private PortalChangeSystemTableMgr.Type portalSystemType = PortalChangeSystemTableMgr.Type.None;
		public void SetHPDrainPerSec(float v)
		{
			this.m_hpDrainPerSec = v;
		}
		public void SetVirtualHp(float hp)
		{
			this.virtualCurHp = hp;
		}
		/// <summary>
		/// Loads or clears the portal-mode HP set. A null row restores the non-portal state, with
		/// zeroed virtual values and drain allowed. A row picks max HP, current HP and drain
		/// according to its type, and every branch then adds the same AddTime buff bonus to both
		/// current and max HP.
		/// </summary>
		public void SetPortalSystemData(PortalChangeSystemInfo data)
		{
			if (data == null)
			{
				this.virtualMaxHp = 0f;
				this.virtualCurHp = 0f;
				this.virtualReduceValue = 0f;
				this.portalSystemType = PortalChangeSystemTableMgr.Type.None;
				this.ableReduce = true;
			}
			else
			{
				this.portalSystemType = data.Type;
				this.ableReduce = data.AbleReduceValue;
				// Values come from the manager's main character, not from the owner of this
				// Parameter instance.
				TomRunnerController mainCharacter = ((TomInGameManager)InGameManager.Instance).GetMainCharacter();
				if (this.portalSystemType == PortalChangeSystemTableMgr.Type.Hp)
				{
					// Hp type: a table value of 0 means "use the main character's base max HP".
					// Both current and max start full, e.g. value 0 with base max 200 gives
					// 200/200.
					this.virtualCurHp = (this.virtualMaxHp = ((data.Value == 0) ? ((float)mainCharacter.GetBaseMaxHP()) : ((float)data.Value)));
					// Drain copies the character's base drain only when the row allows reduction;
					// otherwise HP never drops by time in this mode.
					this.virtualReduceValue = ((!data.AbleReduceValue) ? 0f : mainCharacter.GetBaseReduceHP());
				}
				else if (this.portalSystemType == PortalChangeSystemTableMgr.Type.Time)
				{
					// Time type: the table value is in hundredths, rounded to 2 decimals, and 0
					// falls back to 60. Example: value 4500 gives 45.00, and with the fixed drain
					// of 1 per second below, that is 45 seconds of play.
					this.virtualCurHp = (this.virtualMaxHp = ((data.Value == 0) ? 60f : TangentFramework.Utils.RoundValue((float)data.Value * 0.01f, 2)));
					this.virtualReduceValue = 1f;
				}
				else
				{
					// Other types keep the character's current HP and max HP separately, so the
					// run continues at its present health unless the row overrides both with one
					// value.
					this.virtualCurHp = ((data.Value == 0) ? mainCharacter.GetBaseHP() : ((float)data.Value));
					this.virtualMaxHp = ((data.Value == 0) ? mainCharacter.GetBaseMaxHP() : ((float)data.Value));
					this.virtualReduceValue = ((!data.AbleReduceValue) ? 0f : mainCharacter.GetBaseReduceHP());
				}
				// The bonus is computed from the chosen max and added to both values. For example,
				// a max of 100 with a bonus of 10 yields 110/110 for a full bar, so the ratio is
				// unchanged.
				float baseBuffValue = mainCharacter.GetBaseBuffValue(ItemTableMgr.Ability_Effect.AddTime, this.virtualMaxHp, true);
				this.virtualCurHp += baseBuffValue;
				this.virtualMaxHp += baseBuffValue;
			}
		}
		public float GetHPDrainPerSec()
		{
			return this.m_hpDrainPerSec;
		}
		public float GetvirtualHpDrainPerSec()
		{
			return this.virtualReduceValue;
		}
		public float GetVirtualHp()
		{
			return this.virtualCurHp;
		}
		public float GetVirtualMaxHp()
		{
			return this.virtualMaxHp;
		}
		public PortalChangeSystemTableMgr.Type GetPortalSystemType()
		{
			return this.portalSystemType;
		}
		public bool GetAbleReduce()
		{
			return this.ableReduce;
		}
		/// <summary>
		/// Builds the character's active skill from a buff's main value and execution time;
		/// SetAbilityStat calls it when an AddRushFinn buff exists.
		/// </summary>
		public abstract Skill GetSkill(float value, float time);
	}

	/// <summary>
	/// Countdown driven by Time.deltaTime. Update reports true only on the frame the remaining time
	/// crosses to zero or below; later calls return false because the timer is no longer active.
	/// Example: Set(0.05) with 0.02 s frames gives false, false, then true on the third frame.
	/// </summary>
	public class Timer
	{
		private float remainTime;
		public void Set(float d)
		{
			this.remainTime = d;
		}
		public bool isActive
		{
			get
			{
				return this.remainTime > 0f;
			}
		}
		public bool Update()
		{
			bool result = false;
			if (this.isActive)
			{
				this.remainTime -= Time.deltaTime;
				result = !this.isActive;
			}
			return result;
		}
	}

	/// <summary>
	/// The integer values index m_movingTypeOn. When several flags are on, the m_movingType getter
	/// returns the lowest index, so JETPACK outranks BOARD, which outranks SHOES.
	/// </summary>
	public enum MOVING_TYPE
	{
		JETPACK = 0,
		BOARD,
		SHOES,
		FOOT,
		MAX
	}

	/// <summary>
	/// Result of a physics step. FRONT also tells UpdateRunning to skip item collection for that
	/// frame.
	/// </summary>
	private enum COLLISION_DIRECTION
	{
		FRONT,
		SIDE,
		NONE
	}

	public enum Character
	{
		Finn,
		Jake,
		PB,
		Marceline,
		None
	}

	/// <summary>
	/// Only Running and Tagging advance the character, take jump or roll effects and run KeepSpeed.
	/// </summary>
	protected enum State
	{
		Lobby,
		Running,
		Tagging,
		RunningBackward,
		Battling,
		Death,
		Finish
	}

	/// <summary>
	/// Chooses the sequence in ProcessDeathAni; OnUpdate passes only HUNGER or ATTACKED, depending
	/// on bHunger.
	/// </summary>
	protected enum DEATH_TYPE
	{
		HUNGER,
		ATTACKED,
		CRASHED
	}

	/// <summary>
	/// NONE means not in a jump. POGO and SHOES heights come from animation curves over z distance
	/// rather than from vertical speed. PARAGLIDE right after POGO descends along the pogo curve in
	/// reverse. FREEFALL is falling without a jump press.
	/// </summary>
	public enum JUMPTYPE
	{
		NONE,
		NORMAL,
		SHOES,
		POGO,
		PARAGLIDE,
		FREEFALL
	}

	/// <summary>
	/// Debug segment drawn by OnDrawGizmos, with spheres at both ends for the last entry.
	/// </summary>
	private struct Line
	{
		public Vector3 start;

		public Vector3 end;

		public float radius;
	}

	private TomRunnerController.Character characterType;

	private Skill m_skill;

	private ShooterAI m_ai;

	private bool completeSetStat;

	/// <summary>
	/// Probe radius for the forward collision check and the base unit for effect heights;
	/// stepOffset is 60% of it (0.36).
	/// </summary>
	public static readonly float sphereRadius = 0.6f;

	private bool m_battleMode;

	private ATBattleManager.MODE m_controlMode;

	protected UnityEngine.Object m_footholdObject;

	/// <summary>
	/// Interpolates the forward speed; KeepSpeed and SetSpeed set targets, GetCurrentSpeed reads
	/// the current value.
	/// </summary>
	private SpeedController m_speedController = new SpeedController();

	/// <summary>
	/// Filled by DynamicPlatform.Convert every frame and used as the track's height axis. A point
	/// at height y is groundPos + gravity * y, and the shadow and probes are offset along it.
	/// </summary>
	protected Vector3 gravity;

	private int tagHealValue;

	/// <summary>
	/// Group id of the chase-mode bullet most recently avoided; control-mode changes to CHASE or
	/// RUSH reset it to -1.
	/// </summary>
	private int chaseModeAvoidBulletGroupId = -1;

	/// <summary>
	/// Minimum seconds between two jumps, checked in ApplyJumping.
	/// </summary>
	private float jumpRepeatTime = 0.05f;

	/// <summary>
	/// How long a jump or roll press stays buffered. A press within 0.15 s before the character can
	/// act still takes effect.
	/// </summary>
	private float jumpTimeout = 0.15f;

	private float lastJumpTime = -1f;

	/// <summary>
	/// The -10 default keeps the first frames from seeing a buffered press; SetJump puts it back to
	/// -10 once the press is used.
	/// </summary>
	private float lastJumpButtonTime = -10f;

	/// <summary>
	/// Counts down only in NORMAL control mode; DoSkill restarts it from the tag cooldown setting
	/// once it has run out.
	/// </summary>
	private float skillCooltime;

	private bool isControllable = true;

	private Vector3 moveDirection = Vector3.zero;

	private float m_verticalSpeed;

	private bool jumpingReachedApex;

	private float lastJumpStartHeight;

	/// <summary>
	/// Platform-space position: x is the lateral offset (lanes are DynamicPlatform.widthPerLine
	/// apart), y is the height above the track and z is the distance along it.
	/// </summary>
	private Vector3 m_pos;

	private Vector3 m_dir;

	private Vector3 m_up;

	private readonly float pogoJumpDistance = 60f;

	private Vector3 jumpStartPosition;

	/// <summary>
	/// Moves x toward a lane target at a given speed; HorMove, MoveToNearestLine and side bumps set
	/// its target.
	/// </summary>
	private SnappingMover m_sideMoveData = new SnappingMover();

	private float width;

	private bool rolling;

	private float lastRollTime = -1f;

	private float lastRollButtonTime = -10f;

	/// <summary>
	/// Set by the forward probe when the obstacle ahead is of a slide type; IsSlide needs it
	/// together with rolling.
	/// </summary>
	private bool slidingObstacle;

	private float lookBackTimer = 1f;

	protected bool isSpeedUp;

	protected bool isRush;

	protected bool isMagnetOn;

	protected bool invincible;

	protected bool isDoubleCoin;

	protected bool isDoubleScore;

	protected bool isBumpInvincible;

	protected bool invincibleEditorMode;

	protected bool isProtect;

	protected bool invincibleButCanReduceHPByTime;

	/// <summary>
	/// Extra drain per second for daytime, read from the current episode row in OnInitialization
	/// and added in GetReduceHP.
	/// </summary>
	protected int dayReduceHpSpeed;

	protected int nightReduceHpSpeed;

	/// <summary>
	/// Steepest surface angle, in degrees, that UpdatePhysics accepts as footing.
	/// </summary>
	private float slopeLimitAngle = 45f;

	/// <summary>
	/// Hits drawn by OnDrawGizmos as 5-unit normal lines.
	/// </summary>
	private Queue<RaycastHit> m_forwardHits = new Queue<RaycastHit>();

	private Animator _animator;

	private State m_state;

	private float stateChangedTime;

	private AnimatorProcessor animatorProcessor;

	/// <summary>
	/// Total length of the current invincibility window; invincibleTime is how much of it has
	/// elapsed. Both are advanced in UpdateInvincibleTime.
	/// </summary>
	private float invincibleDuration;

	private float invincibleTime;

	private float bumpInvincibleDuration;

	private float bumpInvincibleTime;

	/// <summary>
	/// Absolute Time.time until which revival invincibility lasts; OnInitialization sets it to 0.
	/// </summary>
	private float revivalInvincibleEndTime;

	public GameObject m_shadow;

	private GameObject m_modelFromResourceManager;

	private Transform currentBoard;

	private bool gliding;

	public Transform m_biped;

	private string m_modelName;

	private List<Line> m_rayQueue = new List<Line>();

	protected float distanceGap = 10f;

	private Vector3 originalPos = Vector3.zero;

	private Vector3 forwardAtHit;

	private float idleTimer;

	private float blinkTimer;

	/// <summary>
	/// One flag per MOVING_TYPE below MAX. Several may be on at once, and m_movingType picks the
	/// winner by index.
	/// </summary>
	private bool[] m_movingTypeOn = new bool[4];

	private float normalSpeedDuration = 0.1f;

	private float autoPlayTargetX;

	private Vector3 autoPlayerAttentionTarget;

	private float runAniTimer;

	private RaycastHit m_verticalHit;

	private RaycastHit m_forwardHit;

	private Collider prevcol;

	private float prevColAngle;

	private float lastGroundedTime;

	private PlatformNode onPlatform;

	private float prevRunAnimTime;

	/// <summary>
	/// Fractional score not yet reported; UpdateForwardPosition carries the remainder between
	/// frames.
	/// </summary>
	private float m_accumulatedScore;

	private float m_accumulatedDistance;

	private long m_activeskillcalcScore;

	private bool isForwardMoving;

	private Vector3 prevPlatfromPos;

	private Quaternion originalRot;

	private Vector3 curCameraOffset;

	private float magnetRange;

	private bool paragrade;

	private string curAniState;

	private float rushreturnspeedtime = 3f;

	private float tagtime;

	/// <summary>
	/// Vector3.zero means nothing is remembered, so ApplyRememberbyChangeMode does nothing.
	/// </summary>
	private Vector3 rememberPos = Vector3.zero;

	private Vector3 remember_ingamecenter = Vector3.zero;

	private Quaternion remember_ingameRot;

	private Vector3 endPoint;

	private ColorAnimator m_colorAnimator = new ColorAnimator();

	/// <summary>
	/// The obstacle that last hit or was smashed. The same object cannot damage again until another
	/// one takes its place.
	/// </summary>
	private InGameObject m_prevCollidedObject;

	/// <summary>
	/// Group id of the last chase-mode electric wave that hit. Further hits from the same group are
	/// ignored in GetDamagedBy.
	/// </summary>
	private int m_prevCooliderGroupId;

	/// <summary>
	/// While true, portal animations drive the character: forward advance stops and gravity is not
	/// applied.
	/// </summary>
	private bool m_controlledByAnimator;

	private TomRunnerController.JUMP_DATA jumpData = new TomRunnerController.JUMP_DATA();

	/// <summary>
	/// Running death coroutine, kept so a new death sequence can stop the previous one.
	/// </summary>
	private IEnumerator DeathAni;

	private bool bHunger;

	private DragMove m_dragMove = new DragMove();

	private JUMPTYPE m_jumpType;

	private TomRunnerController.JUMPTYPE m_prevjumpType;

	[SerializeField]
	private AnimationCurve m_pogoJumpCurve;

	[SerializeField]
	private AnimationCurve m_shoesJumpCurve;

	private float jumpStartTime;

	/// <summary>
	/// Jumps made since last grounded. OnGrounded resets it to 0, ApplyJumping raises it per jump.
	/// </summary>
	private int curMultiJumpCount;

	private ATPet m_pet;

	private bool smashing;

	/// <summary>
	/// Time of the last coin pickup, used to decide whether coinPitch keeps rising.
	/// </summary>
	private float coinPitchTimer;

	private float coinPitch;

	private Transform dummyTransform;

	/// <summary>
	/// True after landing beyond a jumped-over object; reset when gravity is not applied.
	/// IsJumpOver exposes it for buff checks.
	/// </summary>
	private bool jumpOver;

	public Character m_character
	{
		get
		{
			return this.characterType;
		}
	}

	/// <summary>
	/// Plays the shooting animation and sound only when layer 1 is not already in that state, so
	/// repeated attack calls do not restart the clip.
	/// </summary>
	public override void Attack(InGameObject target, IGOAction action)
	{
		string state = "shooting_fire";
		if (!this.IsAnimating(state, 1))
		{
			this.PlayAttackSound();
			this.PlayAnimation(state, 0.2f, float.NegativeInfinity, -1);
		}
	}

	/// <summary>
	/// The sound depends on the main character's item row, not on this instance. Finn picks clip 1
	/// or 2 (Random.Range with ints excludes the upper bound), and Marceline reuses Bublegum's
	/// clip. A missing row plays nothing.
	/// </summary>
	private void PlayAttackSound()
	{
		TomRunnerController mainCharacter = ((TomInGameManager)InGameManager.Instance).GetMainCharacter();
		ItemInfo itemData = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(mainCharacter.GetID());
		if (itemData != null)
		{
			if (itemData.characterType == ItemTableMgr.CharacterType.Finn)
			{
				int num = UnityEngine.Random.Range(1, 3);
				RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "AtkFinn0" + num);
			}
			else if (itemData.characterType == ItemTableMgr.CharacterType.Jake)
			{
				RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "AtkJake");
			}
			else if (itemData.characterType == ItemTableMgr.CharacterType.Bublegum)
			{
				RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "AtkBuble");
			}
			else if (itemData.characterType == ItemTableMgr.CharacterType.Marceline)
			{
				RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "AtkBuble");
			}
		}
	}

	/// <summary>
	/// Forwards the charge amount from the in-game settings to the manager.
	/// </summary>
	private void OnGettingCharacterChangingItem()
	{
		((TomInGameManager)InGameManager.Instance).OnGettingCharacterChangingItem(TomInGameManager.ingameSetting.chargeSkillValue);
	}

	public Skill GetSkillAction()
	{
		return this.m_skill;
	}

	/// <summary>
	/// A null skill counts as not launchable.
	/// </summary>
	public bool CheckSkillLaunchable()
	{
		return this.m_skill != null && this.m_skill.IsExecutable();
	}

	/// <summary>
	/// Only restarts the tag cooldown when it has reached zero; it does not start the skill itself.
	/// </summary>
	public void DoSkill()
	{
		if (this.skillCooltime <= 0f)
		{
			this.skillCooltime = TomInGameManager.ingameSetting.tagCoolTime;
		}
	}

	public void CancelSkill()
	{
		if (this.IsSkillActive())
		{
			this.m_skill.Cancel();
		}
	}

	public void SetColor(Color c, float duration)
	{
		this.m_colorAnimator.SetColor(c, duration);
	}

	public Color GetColor()
	{
		return this.m_colorAnimator.GetColor();
	}

	/// <summary>
	/// Registers the helper actions once so the base pool updates them with this object. The AI
	/// reference is kept so SetControlMode can enable and disable it later.
	/// </summary>
	protected override void SetupActionsOnce()
	{
		base.SetupActionsOnce();
		base.AddToActionPool(this.m_colorAnimator);
		base.AddToActionPool(this.m_sideMoveData);
		base.AddToActionPool(this.m_dragMove);
		base.AddToActionPool(this.m_speedController);
		this.m_ai = new ShooterAI();
		base.AddToActionPool(this.m_ai);
		base.AddToActionPool(new SimpleLocomotion());
		this.invincibleEditorMode = false;
	}

	/// <summary>
	/// Clears every ability effect from AddHp up to, but not including, value 60, then empties the
	/// buff list. It marks the stats unset so the next SetAbilityStat call runs again.
	/// </summary>
	public void ClearBuffData()
	{
		for (ItemTableMgr.Ability_Effect ability_Effect = ItemTableMgr.Ability_Effect.AddHp; ability_Effect < (ItemTableMgr.Ability_Effect)60; ability_Effect++)
		{
			base.ClearBuffData(ability_Effect);
		}
		base.BuffList.Clear();
		this.CompleteStatusSetting(false);
	}

	/// <summary>
	/// Same sweep as ClearBuffData, but through the base-stat-preserving clear and without emptying
	/// BuffList; it also re-arms SetAbilityStat.
	/// </summary>
	public void ClearBuffDataIgnoreBaseStat()
	{
		for (ItemTableMgr.Ability_Effect ability_Effect = ItemTableMgr.Ability_Effect.AddHp; ability_Effect < (ItemTableMgr.Ability_Effect)60; ability_Effect++)
		{
			base.ClearBuffDataIgnoreBaseStat(ability_Effect);
		}
		this.CompleteStatusSetting(false);
	}

	public void CompleteStatusSetting(bool complete)
	{
		this.completeSetStat = complete;
	}

	/// <summary>
	/// Rebuilds the base stats as buffs from the Parameter. HP is filled after the AddMaxHp buff so
	/// the new maximum applies. Editor invincibility and the drain-only invincibility flag are
	/// copied from PlayerData, and HP is refilled again in editor mode.
	/// </summary>
	public void SetAbilityBaseStat()
	{
		this.ClearBuffData();
		base.AddBuffData(ItemTableMgr.Ability_Effect.AddMaxHp, base.GetID(), (float)this.GetParameter().GetMaxHP());
		this.SetHP((float)this.GetMaxHP());
		base.AddBuffData(ItemTableMgr.Ability_Effect.AddDamage, base.GetID(), this.GetParameter().GetAttack());
		base.AddBuffData(ItemTableMgr.Ability_Effect.AddArmor, base.GetID(), this.GetParameter().GetDefense());
		base.AddBuffData(ItemTableMgr.Ability_Effect.AddSpeed, base.GetID(), this.GetParameter().GetMoveSpeed());
		base.AddBuffData(ItemTableMgr.Ability_Effect.AddCriticalChance, base.GetID(), (float)this.GetParameter().GetCriticalChance());
		base.AddBuffData(ItemTableMgr.Ability_Effect.AddReduceHPSpeed, base.GetID(), this.GetParameter().GetHPDrainPerSec());
		this.SetInvincibleEditorMode(RennoTro.MonoSingleton<PlayerData>.instance.IsInvincibleEditorMode);
		this.invincibleButCanReduceHPByTime = RennoTro.MonoSingleton<PlayerData>.instance.IsInvincibleButCanReduceHPByTime;
		if (RennoTro.MonoSingleton<PlayerData>.instance.IsInvincibleEditorMode)
		{
			this.SetHP((float)this.GetMaxHP());
		}
	}

	/// <summary>
	/// Registers every conditional, chance, cooldown and tag buff along with the callbacks that
	/// apply them. Once completeSetStat is set, further calls return at once until ClearBuffData or
	/// ClearBuffDataIgnoreBaseStat clears it, so the same buffs are not added twice.
	/// </summary>
	public void SetAbilityStat(bool pause = false)
	{
		if (this.completeSetStat)
		{
			return;
		}
		// Resets the inherited cooldown index and hides skill icon slot 0 before the cooldown
		// buffs below are registered.
		this.cooltimeIndex = 0;
		if (StageInGame.HideSkillIcon_Handler != null)
		{
			StageInGame.HideSkillIcon_Handler(0);
		}
		base.AddBufDataByAvailableNumber(ItemTableMgr.Ability_Effect.GetShieldPoint, new ATInGameObjectAbility.Callback(this.SetProtect));
		// Condition buffs: each pairs an effect with a trigger, and its callback receives a value
		// and an item id (Heal, CreateItemBuff, GainItemBuff). The last argument, when given, is a
		// state check such as IsChaseMode.
		base.AddBuffDataByCondition(ItemTableMgr.Ability_Effect.AddHp, new ATInGameObjectAbility.CallbackCondition(this.Heal), ItemTableMgr.Ability_TriggerCondition.KillCount_Monsters, null);
		base.AddBuffDataByCondition(ItemTableMgr.Ability_Effect.CreateObject1, new ATInGameObjectAbility.CallbackCondition(this.CreateItemBuff), ItemTableMgr.Ability_TriggerCondition.BehaviorCount_Jump, null);
		base.AddBuffDataByCondition(ItemTableMgr.Ability_Effect.CreateObject1, new ATInGameObjectAbility.CallbackCondition(this.CreateItemBuff), ItemTableMgr.Ability_TriggerCondition.Behavior_SlideAvoid, null);
		base.AddBuffDataByCondition(ItemTableMgr.Ability_Effect.CreateObject1, new ATInGameObjectAbility.CallbackCondition(this.CreateItemBuff), ItemTableMgr.Ability_TriggerCondition.KillCount_Monsters, null);
		base.AddBuffDataByCondition(ItemTableMgr.Ability_Effect.GainScore, new ATInGameObjectAbility.CallbackCondition(this.GainItemBuff), ItemTableMgr.Ability_TriggerCondition.BehaviorCount_Roll, null);
		base.AddBuffDataByCondition(ItemTableMgr.Ability_Effect.GainCoin, new ATInGameObjectAbility.CallbackCondition(this.GainItemBuff), ItemTableMgr.Ability_TriggerCondition.KillCount_Monsters, null);
		base.AddBuffDataByCondition(ItemTableMgr.Ability_Effect.GainCoin, new ATInGameObjectAbility.CallbackCondition(this.GainItemBuff), ItemTableMgr.Ability_TriggerCondition.BehaviorCount_Jump, null);
		base.AddBuffDataByCondition(ItemTableMgr.Ability_Effect.GainScore, new ATInGameObjectAbility.CallbackCondition(this.GainItemBuff), ItemTableMgr.Ability_TriggerCondition.KillCount_Monsters, null);
		base.AddBuffDataByCondition(ItemTableMgr.Ability_Effect.GainScore, new ATInGameObjectAbility.CallbackCondition(this.GainItemBuff), ItemTableMgr.Ability_TriggerCondition.Behavior_ChaseMode_Avoid, new ATInGameObjectAbility.CheckCallback(this.IsChaseMode));
		base.AddBuffDataByCondition(ItemTableMgr.Ability_Effect.GainScore, new ATInGameObjectAbility.CallbackCondition(this.GainItemBuff), ItemTableMgr.Ability_TriggerCondition.Behavior_ChaseMode_Avoid, new ATInGameObjectAbility.CheckCallback(this.IsChaseMode));
		base.AddBuffDataByCondition(ItemTableMgr.Ability_Effect.AddDropCoin, null, ItemTableMgr.Ability_TriggerCondition.Behavior_BattleMode_KillMonster, null);
		base.AddBuffDataByCondition(ItemTableMgr.Ability_Effect.AddHp, new ATInGameObjectAbility.CallbackCondition(this.Heal), ItemTableMgr.Ability_TriggerCondition.Behavior_JumpOver, null);
		// Buffs registered through AddBuffDataByConstanceCheckCondition. Where a check callback is
		// given, it reads this controller's current state (pogo, battle, rush, night, day,
		// rolling, jumping).
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddCoinYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.None, null, null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddScoreYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.None, null, null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddCoinItemYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.None, null, null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddScoreItemYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.None, null, null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddScoreItemYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.Behavior_Pogo, new ATInGameObjectAbility.CheckCallback(this.IsPogo), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddCoinItemYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.Behavior_Pogo, new ATInGameObjectAbility.CheckCallback(this.IsPogo), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddDamage, ItemTableMgr.Ability_TriggerCondition.Behavior_BattleMode, new ATInGameObjectAbility.CheckCallback(this.IsBattleMode), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddReduceCrushDamage, ItemTableMgr.Ability_TriggerCondition.Behavior_RushMode, new ATInGameObjectAbility.CheckCallback(this.IsRushMode), null);
		// Buffs registered through AddBuffDataByConditionChance, some with an on/off callback
		// (SetMagnet, SetProtect, SetRush) and one with a value callback (ChangeScoreObject).
		base.AddBuffDataByConditionChance(ItemTableMgr.Ability_Effect.AddCoinItemYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.Behavior_Jump, new ATInGameObjectAbility.CheckCallback(this.IsNormalJumping), null, null);
		base.AddBuffDataByConditionChance(ItemTableMgr.Ability_Effect.AddScoreItemYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.Behavior_Jump, new ATInGameObjectAbility.CheckCallback(this.IsNormalJumping), null, null);
		base.AddBuffDataByConditionChance(ItemTableMgr.Ability_Effect.AddScoreItemYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.Behavior_SlideAvoid, new ATInGameObjectAbility.CheckCallback(this.IsSlide), null, null);
		base.AddBuffDataByConditionChance(ItemTableMgr.Ability_Effect.AddCoinItemYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.BehaviorCount_Roll, null, null, null);
		base.AddBuffDataByConditionChance(ItemTableMgr.Ability_Effect.AddMagnet, ItemTableMgr.Ability_TriggerCondition.BehaviorCount_Roll, null, new ATInGameObjectAbility.Callback(this.SetMagnet), null);
		base.AddBuffDataByConditionChance(ItemTableMgr.Ability_Effect.GetShieldPoint, ItemTableMgr.Ability_TriggerCondition.BehaviorCount_Roll, null, new ATInGameObjectAbility.Callback(this.SetProtect), null);
		base.AddBuffDataByConditionChance(ItemTableMgr.Ability_Effect.GetShieldPoint, ItemTableMgr.Ability_TriggerCondition.Behavior_Jump, null, new ATInGameObjectAbility.Callback(this.SetProtect), null);
		base.AddBuffDataByConditionChance(ItemTableMgr.Ability_Effect.AddMagnet, ItemTableMgr.Ability_TriggerCondition.Behavior_JumpOver, new ATInGameObjectAbility.CheckCallback(this.IsJumpOver), new ATInGameObjectAbility.Callback(this.SetMagnet), null);
		base.AddBuffDataByConditionChance(ItemTableMgr.Ability_Effect.ChangeAllBaddge, ItemTableMgr.Ability_TriggerCondition.Behavior_Jump, new ATInGameObjectAbility.CheckCallback(this.IsNormalJumping), null, new ATInGameObjectAbility.CallbackCondition(this.ChangeScoreObject));
		base.AddBuffDataByConditionChance(ItemTableMgr.Ability_Effect.AddRush, ItemTableMgr.Ability_TriggerCondition.Behavior_SlideAvoid, new ATInGameObjectAbility.CheckCallback(this.IsSlide), new ATInGameObjectAbility.Callback(this.SetRush), null);
		base.AddBuffDataByConditionChance(ItemTableMgr.Ability_Effect.AddMagnet, ItemTableMgr.Ability_TriggerCondition.Behavior_SpeedUp, new ATInGameObjectAbility.CheckCallback(this.IsRush), new ATInGameObjectAbility.Callback(this.SetMagnet), null);
		base.AddBuffDataByConditionChance(ItemTableMgr.Ability_Effect.GetShieldPoint, ItemTableMgr.Ability_TriggerCondition.Behavior_Crash, new ATInGameObjectAbility.CheckCallback(this.IsProtect), new ATInGameObjectAbility.Callback(this.SetProtect), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddArmor, ItemTableMgr.Ability_TriggerCondition.Behavior_Night, new ATInGameObjectAbility.CheckCallback(this.IsNight), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddCoinYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.Behavior_SpeedUp, new ATInGameObjectAbility.CheckCallback(this.IsRush), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddScoreYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.Behavior_SpeedUp, new ATInGameObjectAbility.CheckCallback(this.IsRush), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddCoinYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.Behavior_Jump, new ATInGameObjectAbility.CheckCallback(this.IsNormalJumping), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddScoreYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.Behavior_Rolling, new ATInGameObjectAbility.CheckCallback(this.IsRolling), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddCoinYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.Behavior_Pogo, new ATInGameObjectAbility.CheckCallback(this.IsPogo), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.GetShieldPoint, ItemTableMgr.Ability_TriggerCondition.Behavior_Jumping, new ATInGameObjectAbility.CheckCallback(this.IsNormalJumping), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddSpeed, ItemTableMgr.Ability_TriggerCondition.Behavior_Rolling, new ATInGameObjectAbility.CheckCallback(this.IsRolling), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddReduceHPSpeed, ItemTableMgr.Ability_TriggerCondition.Behavior_Night, new ATInGameObjectAbility.CheckCallback(this.IsNight), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddSpeed, ItemTableMgr.Ability_TriggerCondition.Behavior_Night, new ATInGameObjectAbility.CheckCallback(this.IsNight), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddReduceHPSpeed, ItemTableMgr.Ability_TriggerCondition.Behavior_Day, new ATInGameObjectAbility.CheckCallback(this.IsDay), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddCoinItemYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.Behavior_Day, new ATInGameObjectAbility.CheckCallback(this.IsDay), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddScoreItemYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.Behavior_Day, new ATInGameObjectAbility.CheckCallback(this.IsDay), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddScoreItemYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.Behavior_Rolling, new ATInGameObjectAbility.CheckCallback(this.IsRolling), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddCoinItemYieldDuringIngame, ItemTableMgr.Ability_TriggerCondition.Behavior_SpeedUp, new ATInGameObjectAbility.CheckCallback(this.IsRush), null);
		base.AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect.AddReduceHPSpeed, ItemTableMgr.Ability_TriggerCondition.Behavior_SpeedUp, new ATInGameObjectAbility.CheckCallback(this.IsRush), null);
		// Cooldown buffs. DoubleJump and GetShieldPoint use the Use cooldown type, the rest use
		// None. AddRushFinn's callback is ActiveSkill, which starts the character skill.
		base.AddBuffDataByCoolTime(ItemTableMgr.Ability_Effect.AddHp, CoolTimeBuff.CoolTimeType.None, ItemTableMgr.Ability_TriggerCondition.Behavior_CoolTime, new ATInGameObjectAbility.CallbackCondition(this.Heal), null);
		base.AddBuffDataByCoolTime(ItemTableMgr.Ability_Effect.ChangeAllObject, CoolTimeBuff.CoolTimeType.None, ItemTableMgr.Ability_TriggerCondition.Behavior_CoolTime, new ATInGameObjectAbility.CallbackCondition(this.ChangeObject), null);
		base.AddBuffDataByCoolTime(ItemTableMgr.Ability_Effect.ChangeAllBaddge, CoolTimeBuff.CoolTimeType.None, ItemTableMgr.Ability_TriggerCondition.Behavior_CoolTime, new ATInGameObjectAbility.CallbackCondition(this.ChangeScoreObject), null);
		base.AddBuffDataByCoolTime(ItemTableMgr.Ability_Effect.AddScoreItemYieldDuringIngame, CoolTimeBuff.CoolTimeType.None, ItemTableMgr.Ability_TriggerCondition.Behavior_CoolTime, null, null);
		base.AddBuffDataByCoolTime(ItemTableMgr.Ability_Effect.AddCoinItemYieldDuringIngame, CoolTimeBuff.CoolTimeType.None, ItemTableMgr.Ability_TriggerCondition.Behavior_CoolTime, null, null);
		base.AddBuffDataByCoolTime(ItemTableMgr.Ability_Effect.CreateObject1, CoolTimeBuff.CoolTimeType.None, ItemTableMgr.Ability_TriggerCondition.Behavior_CoolTime, new ATInGameObjectAbility.CallbackCondition(this.CreateItemBuff), null);
		base.AddBuffDataByCoolTime(ItemTableMgr.Ability_Effect.AddRush, CoolTimeBuff.CoolTimeType.None, ItemTableMgr.Ability_TriggerCondition.Behavior_CoolTime, null, new ATInGameObjectAbility.Callback(this.SetRush));
		base.AddBuffDataByCoolTime(ItemTableMgr.Ability_Effect.DoubleJump, CoolTimeBuff.CoolTimeType.Use, ItemTableMgr.Ability_TriggerCondition.Behavior_CoolTime, null, null);
		base.AddBuffDataByCoolTime(ItemTableMgr.Ability_Effect.GetShieldPoint, CoolTimeBuff.CoolTimeType.Use, ItemTableMgr.Ability_TriggerCondition.Behavior_CoolTime, null, new ATInGameObjectAbility.Callback(this.SetProtect));
		base.AddBuffDataByCoolTime(ItemTableMgr.Ability_Effect.AddRushFinn, CoolTimeBuff.CoolTimeType.None, ItemTableMgr.Ability_TriggerCondition.Behavior_CoolTime, null, new ATInGameObjectAbility.Callback(this.ActiveSkill));
		base.AddBuffDataByCoolTime(ItemTableMgr.Ability_Effect.AddMagnet, CoolTimeBuff.CoolTimeType.None, ItemTableMgr.Ability_TriggerCondition.Behavior_CoolTime, null, new ATInGameObjectAbility.Callback(this.SetMagnet));
		// Tag buffs carry this character's id; the AddDamage one uses the Parameter's attack
		// value.
		base.AddBuffDatabyTag(ItemTableMgr.Ability_Effect.AddCoinYieldDuringIngame, null, this.GetID(), 0f);
		base.AddBuffDatabyTag(ItemTableMgr.Ability_Effect.AddDamage, null, this.GetID(), this.GetParameter().GetAttack());
		base.AddBuffDatabyTag(ItemTableMgr.Ability_Effect.AddHp, new ATInGameObjectAbility.CallbackCondition(this.Heal), this.GetID(), 0f);
		if (this.GetParameter() != null)
		{
			this.m_accumulatedScore = 0f;
			// The skill exists only when an AddRushFinn buff is present. Its main value and
			// execution time are passed to GetSkill, and ReplaceAction swaps the result into the
			// action pool in place of the old skill.
			if (base.GetBuff(ItemTableMgr.Ability_Effect.AddRushFinn, 0) != null)
			{
				this.m_skill = (Skill)base.ReplaceAction(this.m_skill, this.GetParameter().GetSkill(base.GetBuff(ItemTableMgr.Ability_Effect.AddRushFinn, 0).GetMainValue(), base.GetBuff(ItemTableMgr.Ability_Effect.AddRushFinn, 0).GetExecutionTime()));
			}
		}
		// Applies the caller's pause state to the abilities just registered, then marks setup
		// complete.
		base.OnPauseAbility(pause, false);
		this.CompleteStatusSetting(true);
	}

	/// <summary>
	/// Stops drag movement only while running with drag enabled, and always stops locomotion.
	/// </summary>
	public override void StopMove()
	{
		if (this.running && this.m_dragMove.IsEnable())
		{
			this.m_dragMove.StopMoving();
		}
		this.m_locomotion.Stop();
	}

	/// <summary>
	/// Acts only on a change. Switching on moves to BATTLE control and sets the drag limit z;
	/// switching off leaves the control mode as it is.
	/// </summary>
	public void SetBattleMode(bool on, float z = 0f)
	{
		if (this.m_battleMode == on)
		{
			return;
		}
		this.m_battleMode = on;
		if (on)
		{
			this.SetControlMode(ATBattleManager.MODE.BATTLE);
			this.m_dragMove.SetMaginotZ(z);
		}
	}

	/// <summary>
	/// Drops the speed target to 0 with no blend time and shows the idle pose.
	/// </summary>
	public void StopRunning()
	{
		this.m_speedController.Set(0f, 0f);
		this.PlayAnimation("idle1", 0.2f, float.NegativeInfinity, -1);
	}

	public void SetSpeed(float s, float duration)
	{
		this.m_speedController.Set(s, duration);
	}

	/// <summary>
	/// Each mode turns drag movement, shooter AI, the weapon and the skill on or off as a set.
	/// NORMAL and CHASE also make the speed controller follow the distance-based maximum again over
	/// 0.5 s.
	/// </summary>
	public void SetControlMode(ATBattleManager.MODE mode)
	{
		this.m_controlMode = mode;
		if (mode == ATBattleManager.MODE.NORMAL)
		{
			this.m_dragMove.Disable();
			this.m_ai.Disable();
			this.m_locomotion.Stop();
			this.DetachWeapon();
			if (this.GetSkillAction() != null)
			{
				this.GetSkillAction().Enable();
			}
		}
		else if (mode == ATBattleManager.MODE.CHASE || mode == ATBattleManager.MODE.RUSH)
		{
			this.chaseModeAvoidBulletGroupId = -1;
			this.m_dragMove.Disable();
			this.m_ai.Disable();
			this.m_locomotion.Stop();
			this.DetachWeapon();
			if (this.GetSkillAction() != null)
			{
				this.GetSkillAction().Disable();
			}
		}
		else if (mode == ATBattleManager.MODE.BATTLE)
		{
			this.m_ai.Enable();
			this.m_dragMove.Enable();
			this.AttachWeapon(false);
			if (this.GetSkillAction() != null)
			{
				this.GetSkillAction().Disable();
			}
			this.m_locomotion.Stop();
		}
		if (mode == ATBattleManager.MODE.CHASE || mode == ATBattleManager.MODE.NORMAL)
		{
			this.m_speedController.SetMax(0.5f);
		}
	}

	/// <summary>
	/// Re-arms max-speed following, snaps x toward the nearest lane and plays the run animation.
	/// </summary>
	public void StartNormalRunning()
	{
		this.m_speedController.SetMax(0.5f);
		this.MoveToNearestLine();
		this.PlayAnimation("run", 0.2f, float.NegativeInfinity, -1);
	}

	/// <summary>
	/// m_footholdObject is cleared and refilled by UpdatePhysics every frame, so this reflects the
	/// last physics step.
	/// </summary>
	public bool isGrounded
	{
		get
		{
			return this.m_footholdObject != null;
		}
	}

	/// <summary>
	/// True only when the foothold is a platform node, not an obstacle or vehicle top.
	/// </summary>
	public bool isOnTheGround
	{
		get
		{
			return this.m_footholdObject is PlatformNode;
		}
	}

	public bool isGoingDown
	{
		get
		{
			return this.m_verticalSpeed < 0f;
		}
	}

	public void SetTagHealValue(int v)
	{
		this.tagHealValue = v;
	}

	public void AddTagHealValue(int v)
	{
		this.tagHealValue += v;
	}

	public int GetTagHealValue()
	{
		return this.tagHealValue;
	}

	public void SetControllable(bool b)
	{
		this.isControllable = b;
	}

	public bool GetControllable()
	{
		return this.isControllable;
	}

	/// <summary>
	/// Reports 0 outside Running and Tagging even if the speed controller still holds a value.
	/// </summary>
	public float moveSpeed
	{
		get
		{
			if (this.running || this.tagging)
			{
				return this.GetCurrentSpeed();
			}
			return 0f;
		}
	}

	/// <summary>
	/// Current speed over base speed. Example: 30 over 20 gives 1.5; negative speeds during battle
	/// back-stepping still give a positive ratio.
	/// </summary>
	public float speedRatio
	{
		get
		{
			return Mathf.Abs(this.GetCurrentSpeed() / this.GetBaseSpeed());
		}
	}

	/// <summary>
	/// Lane-change speed scales with running speed, so at twice base speed the sidestep is twice as
	/// fast.
	/// </summary>
	private float sidestepSpeed
	{
		get
		{
			return this.speedRatio * TomInGameManager.ingameSetting.sidestepSpeedMultiplier * DynamicPlatform.widthPerLine;
		}
	}

	/// <summary>
	/// Ratio divided by 1.5 and kept within 1 to 1.5: ratio 1.5 or less gives 1, ratio 3 gives 2,
	/// which is clamped to 1.5.
	/// </summary>
	private float rollSpeedFactor
	{
		get
		{
			return Mathf.Clamp(this.speedRatio / 1.5f, 1f, 1.5f);
		}
	}

	/// <summary>
	/// Grows by a tenth of the excess ratio and is capped at 1.3: ratio 2 gives 1.1, ratio 4 gives
	/// 1.3.
	/// </summary>
	private float animatorSpeed
	{
		get
		{
			return Mathf.Min(1.3f, 1f + (this.speedRatio - 1f) * 0.1f);
		}
	}

	public Vector3 GetGravity()
	{
		return this.gravity;
	}

	public override Vector3 GetPosition()
	{
		return this.m_pos;
	}

	public override Vector3 GetDirection()
	{
		return this.m_dir;
	}

	/// <summary>
	/// Re-initialises the side mover at the new x so lane snapping starts from the given position
	/// rather than from the old target.
	/// </summary>
	public override void SetPosition(Vector3 p, Vector3 dir, Vector3 up)
	{
		this.m_pos = p;
		this.m_dir = dir;
		this.m_up = up;
		this.m_sideMoveData.Init(this.m_pos.x);
	}

	/// <summary>
	/// Jetpack uses a fixed speed. Otherwise, rush adds 100% and speed-up adds the SpeedUp buff's
	/// main value as a percentage, and an active Finn skill triples the result. Example: controller
	/// 20 with SpeedUp 50 gives 20 × 1.5 = 30, or 90 during Finn's skill.
	/// </summary>
	public float GetCurrentSpeed()
	{
		if (this.isJetpackOn)
		{
			return TomInGameManager.ingameSetting.jetpackSpeed;
		}
		float num = 0f;
		if (this.isSpeedUp || this.isRush)
		{
			num = TangentFramework.Utils.RoundValue((float)(this.isRush ? 100 : base.GetBuff(ItemTableMgr.Ability_Effect.SpeedUp, 0).GetMainValue()), 2) * 0.01f;
		}
		return this.m_speedController.GetMainValue() * (1f + num) * (float)((!this.CheckActiveSkillbyType(TomRunnerController.Character.Finn)) ? 1 : 3);
	}

	/// <summary>
	/// With the default None, any active skill counts; otherwise the skill must be active and the
	/// character type must match.
	/// </summary>
	public bool CheckActiveSkillbyType(TomRunnerController.Character type = TomRunnerController.Character.None)
	{
		return this.IsSkillActive() && (type == TomRunnerController.Character.None || this.m_character == type);
	}

	/// <summary>
	/// Base speed times a ratio that ramps linearly with z from baseSpeedRatio to finalSpeedRatio.
	/// The ramp length is (final − base) / speedIncreasePerDistance, and Lerp holds the ratio at
	/// final beyond it. Example: 1 to 2 at 0.001 per unit ramps over 1000 units, so z = 500 gives
	/// 1.5× base speed.
	/// </summary>
	public float GetSpeedAt(float z)
	{
		return this.GetSpeed() * Mathf.Lerp(TomInGameManager.ingameSetting.baseSpeedRatio, TomInGameManager.ingameSetting.finalSpeedRatio, z / ((TomInGameManager.ingameSetting.finalSpeedRatio - TomInGameManager.ingameSetting.baseSpeedRatio) / TomInGameManager.ingameSetting.speedIncreasePerDistance));
	}

	/// <summary>
	/// Linear estimate that assumes the speed at the current z holds for the whole duration.
	/// </summary>
	public float GetEstimatedZAfterDuration(float duration)
	{
		float z = this.GetPosition().z;
		float speedAt = this.GetSpeedAt(z);
		return z + speedAt * duration;
	}

	/// <summary>
	/// Gives the curve-driven height for z and reports whether the curve is still running. POGO
	/// finishes after pogoJumpHeight / 3 of z travel. SHOES spans 10 units of z. PARAGLIDE after
	/// POGO maps progress back from 1 to 0 over pogoDownFallDistance and yields an absolute height
	/// rather than an offset from the start. Other jump types return true with y = 0.
	/// </summary>
	public bool GetNextPositionHeight(Vector3 pos, out float y)
	{
		y = 0f;
		if (this.m_jumpType == JUMPTYPE.PARAGLIDE && this.m_prevjumpType == JUMPTYPE.POGO)
		{
			// jumpStartPosition was reset when PARAGLIDE began, so time starts at 1 there and
			// reaches 0 after pogoDownFallDistance.
			float time = (this.jumpStartPosition.z + TomInGameManager.ingameSetting.pogoDownFallDistance - pos.z) / TomInGameManager.ingameSetting.pogoDownFallDistance;
			y = this.m_pogoJumpCurve.Evaluate(time);
			y *= TomInGameManager.ingameSetting.pogoJumpHeight;
			return time > 0f && y > 5f;
		}
		if (this.m_jumpType == JUMPTYPE.POGO)
		{
			// Example: pogoJumpHeight 30 and 5 units travelled gives (5 / 30) × 3 = 0.5, halfway
			// through the curve.
			float time2 = (pos.z - this.jumpStartPosition.z) / TomInGameManager.ingameSetting.pogoJumpHeight * 3f;
			y = this.m_pogoJumpCurve.Evaluate(time2);
			y = this.jumpStartPosition.y + y * TomInGameManager.ingameSetting.pogoJumpHeight;
			return time2 < 1f;
		}
		if (this.m_jumpType == JUMPTYPE.SHOES)
		{
			float time3 = (pos.z - this.jumpStartPosition.z) / 10f;
			y = this.m_shoesJumpCurve.Evaluate(time3);
			y = this.jumpStartPosition.y + y * TomInGameManager.ingameSetting.shoesJumpHeight;
			return time3 < 1f;
		}
		return true;
	}

	/// <summary>
	/// Compared with Time.time on each read, so it ends without any update call.
	/// </summary>
	private bool invincibleByRevival
	{
		get
		{
			return this.revivalInvincibleEndTime > Time.time;
		}
	}

	/// <summary>
	/// Looks up the Animator lazily, preferring the pooled model's children, and caches it.
	/// InitModel and ReleaseModel clear the cache so the next read finds the new model's Animator.
	/// </summary>
	private Animator animator
	{
		get
		{
			if (this._animator != null)
			{
				return this._animator;
			}
			if (this.m_modelFromResourceManager != null)
			{
				this._animator = this.m_modelFromResourceManager.GetComponentInChildren<Animator>();
			}
			else
			{
				this._animator = base.gameObject.GetComponentInChildren<Animator>();
			}
			return this._animator;
		}
	}

	protected TomInGameManager gameManager
	{
		get
		{
			return (TomInGameManager)InGameManager.Instance;
		}
	}

	/// <summary>
	/// Putting the object on the Character layer matters because CheckCollision and OverlapSphere
	/// exclude this object's own layer.
	/// </summary>
	private void Awake()
	{
		base.gameObject.layer = LayerMask.NameToLayer("Character");
		this.animatorProcessor = base.gameObject.GetComponent<AnimatorProcessor>();
	}

	private void Start()
	{
	}

	public bool running
	{
		get
		{
			return this.m_state == State.Running;
		}
	}

	public bool tagging
	{
		get
		{
			return this.m_state == State.Tagging;
		}
	}

	/// <summary>
	/// Records when the state changed; entering Death also reports to the game manager.
	/// </summary>
	protected void SetState(State s)
	{
		this.stateChangedTime = Time.time;
		this.m_state = s;
		if (s == State.Death)
		{
			this.gameManager.OnCharacterDead(this);
		}
	}

	public void StartTag()
	{
		this.SetState(State.Tagging);
	}

	/// <summary>
	/// Only acts when an AnimatorProcessor is present.
	/// </summary>
	public void CancelLooking()
	{
		if (this.animatorProcessor != null)
		{
			this.animatorProcessor.Cancel();
			this.PlayAnimation("lookaround", 0.2f, float.NegativeInfinity, -1);
		}
	}

	/// <summary>
	/// Switches to the non-looking base animation, then lets the processor turn toward the point
	/// over 3 seconds.
	/// </summary>
	public void LookAt(Vector3 pos)
	{
		if (this.animatorProcessor != null)
		{
			this.PlayAnimation("nolook", 0.2f, float.NegativeInfinity, -1);
			this.animatorProcessor.LookAt(pos, 3f);
		}
	}

	protected override void OnFirstInitialization()
	{
		base.OnFirstInitialization();
	}

	/// <summary>
	/// Resets run state for a new round: items and attachments, jump and roll buffers, animator
	/// control, score carry, collision memory and cooldown. It reloads AI cooldown and range from
	/// the Parameter, and reads the day and night drain of the current episode.
	/// </summary>
	protected override void OnInitialization()
	{
		base.OnInitialization();
		if (this.m_shadow)
		{
			this.m_shadow.SetActive(true);
		}
		this.ResetItems();
		this.SetState(State.Lobby);
		this.m_sideMoveData.Init(this.m_pos.x);
		this.revivalInvincibleEndTime = 0f;
		this.m_jumpType = JUMPTYPE.NONE;
		this.lastJumpButtonTime = -10f;
		this.lastRollButtonTime = -10f;
		this.m_controlledByAnimator = false;
		this.smashing = false;
		this.m_accumulatedScore = 0f;
		this.m_prevCollidedObject = null;
		this.m_prevCooliderGroupId = 0;
		this.skillCooltime = 0f;
		TomRunnerController.Parameter parameter = this.GetParameter();
		if (parameter != null)
		{
			this.m_ai.SetCoolTime(this.GetParameter().GetCoolTime());
			this.m_ai.SetRange(this.GetParameter().GetAttackRange());
		}
		this.rushreturnspeedtime = TomInGameManager.ingameSetting.chaseCrushtime;
		this.m_battleMode = false;
		this.paragrade = false;
		this.SetControllable(true);
		this.dayReduceHpSpeed = RennoTro.MonoSingleton<EpisodeTableMgr>.instance.GetEpisodeInfo(RennoTro.MonoSingleton<PlayerData>.instance.CurEpisodeID).DayReduceHpSpeed;
		this.nightReduceHpSpeed = RennoTro.MonoSingleton<EpisodeTableMgr>.instance.GetEpisodeInfo(RennoTro.MonoSingleton<PlayerData>.instance.CurEpisodeID).NightReduceHpSpeed;
	}

	/// <summary>
	/// Clears all moving-type flags, so m_movingType falls back to FOOT, and drops all attachments.
	/// </summary>
	private void ResetItems()
	{
		for (int i = 0; i < this.m_movingTypeOn.Length; i++)
		{
			this.m_movingTypeOn[i] = false;
		}
		base.ClearAllAttachments();
	}

	/// <summary>
	/// Reacts to game-manager state changes. Initialized, lobby and in-game start reset the runner
	/// (stopping coroutines first). In-game playing switches to Running and starts the delayed run
	/// start; game end does nothing here.
	/// </summary>
	private void OnStateChanged(InGameManager.STATE state)
	{
		switch (state)
		{
		case InGameManager.STATE.INITIALIZED:
		case InGameManager.STATE.LOBBY:
			base.StopAllCoroutines();
			this.OnInitialization();
			if (this.animator)
			{
				this.PlayAnimation("idle1", 0.2f, float.NegativeInfinity, -1);
			}
			break;
		case InGameManager.STATE.START_INGAME:
			base.StopAllCoroutines();
			this.OnInitialization();
			break;
		case InGameManager.STATE.INGAME_PLAYING:
			this.SetState(State.Running);
			base.StartCoroutine(this.StartEffectDirectingCoroutine());
			break;
		case InGameManager.STATE.GAME_END:
			break;
		}
	}

	/// <summary>
	/// Waits 0.1 s, faces forward and starts running. If item 300003 is recorded as used in the
	/// ongoing game, a Rush buff is applied through SetRush.
	/// </summary>
	private IEnumerator StartEffectDirectingCoroutine()
	{
		yield return new WaitForSeconds(0.1f);
		this.m_dir = Vector3.forward;
		this.StartNormalRunning();
		if (RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.GetUseItemInfo(300003) != null)
		{
			this.ApplyItemBuff(ItemTableMgr.Ability_Effect.Rush, new ATInGameObjectAbility.Callback(this.SetRush), 300003, true);
		}
		yield break;
	}

	/// <summary>
	/// WaitForSeconds(0) still defers the rest to a later frame. The run animation then resumes and
	/// the platform blows objects away around the revival point.
	/// </summary>
	private IEnumerator StartRevivalCoroutine()
	{
		RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "Revival");
		yield return new WaitForSeconds(0f);
		this.PlayAnimation("run", 0.2f, float.NegativeInfinity, -1);
		this.platform.Blowup(base.transform.position, 100f, 10000f);
		yield break;
	}

	/// <summary>
	/// Restarts running after death or a pause: Running state, chase-boss re-init, lane snap, white
	/// colour and 3 s of invincibility. The revival coroutine is stopped and started by name, so a
	/// second call replaces a running one.
	/// </summary>
	public void Rerun(bool revival)
	{
		base.StopAllCoroutines();
		this.SetState(State.Running);
		this.InitChaseMode();
		this.StartNormalRunning();
		this.SetColor(Color.white, 0f);
		this.SetInvincibleTime(3f);
		if (revival)
		{
			base.StopCoroutine("StartRevivalCoroutine");
			base.StartCoroutine("StartRevivalCoroutine");
		}
	}

	/// <summary>
	/// Example: with 3 s granted and 1 s elapsed, 2 s remain, so a new 1.5 s request is ignored and
	/// a 4 s request restarts the window.
	/// </summary>
	public void SetInvincibleTime(float duration)
	{
		// A longer duration replaces what is left of the current one; a shorter one is ignored.
		// Resetting the elapsed time makes the next update restart the timing from 0.
		float val = Mathf.Max(0f, this.invincibleDuration - this.invincibleTime);
		if (val < duration)
		{
			// Switching off first lets UpdateInvincibleTime switch on again on the next frame,
			// when the elapsed time is 0. SetInvincible refuses to switch off while an Invincible
			// ability is executing.
			this.SetInvincible(false);
			this.invincibleTime = 0f;
			this.invincibleDuration = duration;
		}
	}

	/// <summary>
	/// Same replace-if-longer rule as SetInvincibleTime, applied to the bump window; GetDamagedBy
	/// and SetRush use it after hits and rush endings.
	/// </summary>
	public void SetBumpInvincibleTime(float duration)
	{
		float val = Mathf.Max(0f, this.bumpInvincibleDuration - this.bumpInvincibleTime);
		if (val < duration)
		{
			this.SetBumpInvincible(false);
			this.bumpInvincibleTime = 0f;
			this.bumpInvincibleDuration = duration;
		}
	}

	/// <summary>
	/// Only acts when a pooled model is loaded. Attachments and look-at go first, then the
	/// AnimatorProcessor component is destroyed before the model goes back to the manager, and the
	/// cached Animator is cleared.
	/// </summary>
	public void ReleaseModel()
	{
		if (this.m_modelFromResourceManager != null)
		{
			base.ClearAllAttachments();
			this.CancelLooking();
			if (this.animatorProcessor)
			{
				UnityEngine.Object.DestroyImmediate(this.animatorProcessor);
			}
			this.gameManager.Release(this.m_modelFromResourceManager);
			this.m_modelFromResourceManager = null;
			this._animator = null;
		}
	}

	private bool doubleJumpEnabled
	{
		get
		{
			// True when the current multi-jump limit allows a second jump.
			return this.maxMultiJumpCount > 1;
		}
	}

	private bool superJumpEnabled
	{
		get
		{
			return this.isBoarding && this.gameManager.CanCurrentVehicleSuperJump();
		}
	}

	/// <summary>
	/// Any trail type other than 0 makes AttachBoard and DetachBoard handle the star trail effect.
	/// </summary>
	private bool bikeTrailEnabled
	{
		get
		{
			return this.gameManager.GetCurrentVehicleTrailType() != 0;
		}
	}

	private bool glidingEnabled
	{
		get
		{
			return this.isBoarding && this.gameManager.CanCurrentVehicleGlide();
		}
	}

	/// <summary>
	/// Parents the board under the character's Dummy001 child at zero offset and hides it until
	/// AttachBoard shows it.
	/// </summary>
	public void InitBoard(GameObject model)
	{
		this.currentBoard = model.transform;
		if (this.currentBoard != null)
		{
			Transform parent = Radical.FindChildIncludingDeactivated(base.transform, "Dummy001");
			this.currentBoard.parent = parent;
			this.currentBoard.localPosition = Vector3.zero;
			this.currentBoard.localRotation = Quaternion.identity;
			this.currentBoard.gameObject.SetActive(false);
		}
		else
		{
			CLog.LogError("Not found");
		}
	}

	public string GetModelName()
	{
		return this.m_modelName;
	}

	/// <summary>
	/// Swaps in a pooled character model. The current board is released, a different previous model
	/// is released, and the new one is placed at the origin of this object. The cached Animator is
	/// cleared before the animator property is read, so the new model's Animator is found. The
	/// character type comes from a substring of the model name, and anything unmatched counts as
	/// Finn.
	/// </summary>
	public void InitModel(string poolName)
	{
		this.m_modelName = poolName;
		GameObject x = Tangent.Game.Pool.Instantiate(poolName);
		if (this.currentBoard)
		{
			this.currentBoard.parent = null;
			this.gameManager.Release(this.currentBoard.gameObject);
		}
		this.SetBumpInvincible(false);
		if (this.m_modelFromResourceManager != null && this.m_modelFromResourceManager != x)
		{
			this.ReleaseModel();
		}
		x.SetActive(true);
		this.m_modelFromResourceManager = x;
		this.m_modelFromResourceManager.transform.parent = base.transform;
		this.m_modelFromResourceManager.transform.localScale = Vector3.one;
		this.m_modelFromResourceManager.transform.localPosition = Vector3.zero;
		this.m_modelFromResourceManager.transform.localRotation = Quaternion.identity;
		this._animator = null;
		this.dummyTransform = Radical.FindChildIncludingDeactivated(base.transform, "Dummy001");
		this.m_biped = Radical.FindChildIncludingDeactivated(base.transform, "Bip001");
		this.animatorProcessor = this.m_modelFromResourceManager.GetComponent<AnimatorProcessor>();
		if (this.animatorProcessor == null)
		{
			this.animatorProcessor = this.m_modelFromResourceManager.AddComponent<AnimatorProcessor>();
		}
		this.animatorProcessor.Init();
		base.transform.parent = this.gameManager.transform;
		this.animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
		this.OnModelChanged();
		if (this.m_modelFromResourceManager.name.Contains("finn"))
		{
			this.characterType = TomRunnerController.Character.Finn;
		}
		else if (this.m_modelFromResourceManager.name.Contains("jake"))
		{
			this.characterType = TomRunnerController.Character.Jake;
		}
		else if (this.m_modelFromResourceManager.name.Contains("bubblegum"))
		{
			this.characterType = TomRunnerController.Character.PB;
		}
		else if (this.m_modelFromResourceManager.name.Contains("marceline"))
		{
			this.characterType = TomRunnerController.Character.Marceline;
		}
		else
		{
			this.characterType = TomRunnerController.Character.Finn;
		}
		this.DetachWeapon();
	}

	/// <summary>
	/// Ignores this object's own layer. A radius of 0 casts a line; otherwise a sphere is swept
	/// along the same segment. With no hit, the returned RaycastHit has a null collider, which
	/// callers test.
	/// </summary>
	protected RaycastHit CheckCollision(Vector3 start, Vector3 end, float radius)
	{
		RaycastHit result;
		int layerMask = ~(1 << base.gameObject.layer);
		if (radius == 0f)
		{
			Physics.Linecast(start, end, out result, layerMask);
		}
		else
		{
			Vector3 direction = end - start;
			Physics.SphereCast(start, radius, direction, out result, direction.magnitude, layerMask);
		}
		return result;
	}

	private Collider[] OverlapSphere(Vector3 position, float radius)
	{
		int layerMask = ~(1 << base.gameObject.layer);
		return Physics.OverlapSphere(position, radius, layerMask);
	}

	protected DynamicPlatform platform
	{
		get
		{
			return DynamicPlatform.Instance;
		}
	}

	/// <summary>
	/// Focus on shows the listening pose unless a knockdown is playing and sets the idle timer to
	/// 60; focus off returns to idle with a timer of 5.
	/// </summary>
	public void SetFocus(bool on)
	{
		if (on)
		{
			if (!this.IsAnimating("knockdown", 0))
			{
				this.PlayAnimation("listen", 0.2f, float.NegativeInfinity, -1);
			}
			this.idleTimer = 60f;
		}
		else
		{
			this.PlayAnimation("idle1", 0.2f, float.NegativeInfinity, -1);
			this.idleTimer = 5f;
		}
	}

	public void SetSpeaking(bool on)
	{
		if (on)
		{
			this.PlayAnimation("speak", 0.2f, float.NegativeInfinity, -1);
		}
		else
		{
			this.PlayAnimation("speakOver", 0.2f, float.NegativeInfinity, -1);
		}
	}

	/// <summary>
	/// 0.6 × 0.6 = 0.36: a ground hit this close to the next position still counts as footing.
	/// </summary>
	protected float stepOffset
	{
		get
		{
			return TomRunnerController.sphereRadius * 0.6f;
		}
	}

	private bool isMainCharacter
	{
		get
		{
			return this.gameManager.GetMainCharacter() == this;
		}
	}

	/// <summary>
	/// One physics step in world space. A line from above nextPos down to groundPos looks for
	/// footing, and a forward line looks for obstacles. Front hits may return FRONT at once, and
	/// side hits push x back and start a bounce toward a lane. Otherwise the step finishes with the
	/// ground clamp, the grounded or airborne handlers and the vertical speed update.
	/// </summary>
	private TomRunnerController.COLLISION_DIRECTION UpdatePhysics(float deltaTime, Vector3 currentPos, ref Vector3 nextPos, ref Vector3 groundPos, Vector3 forward, Vector3 right, Vector3 groundCenter)
	{
		TomRunnerController.COLLISION_DIRECTION collision_DIRECTION = TomRunnerController.COLLISION_DIRECTION.NONE;
		this.m_footholdObject = null;
		// The part of (currentPos − nextPos) along the height axis brings the ray start back to
		// the previous height, and Bus.carHeight lifts it further so raised surfaces are found
		// from above.
		Vector3 vector = Vector3.Project(currentPos - nextPos, this.gravity);
		Vector3 from = vector + Bus.carHeight * this.gravity + nextPos;
		RaycastHit raycastHit = this.CheckCollision(from, groundPos, 0f);
		bool flag = false;
		if (raycastHit.collider != null)
		{
			this.m_verticalHit = raycastHit;
			// num is 90 minus the angle between the vector from the hit back to currentPos and
			// −gravity; the surface is standable only when this is at most slopeLimitAngle.
			float num = 90f - Vector3.Angle(currentPos - raycastHit.point, -this.gravity);
			// A new collider is refused while the last recorded angle was too steep. prevColAngle
			// keeps its old value in this branch and prevcol is updated below, so the same
			// collider is judged normally on the next frame.
			if (this.prevcol != raycastHit.collider && this.prevColAngle > this.slopeLimitAngle)
			{
				flag = false;
			}
			else
			{
				flag = (num <= this.slopeLimitAngle);
				this.prevColAngle = num;
				TomInGameObject.TYPE type = TomInGameObject.GetType(raycastHit.collider);
				// Apart from type L, an object is stood on only if its bounds height is below the
				// runner's current height.
				if (flag && type != TomInGameObject.TYPE.L)
				{
					flag = ((float)raycastHit.collider.bounds.size.y < this.GetPosition().y);
				}
			}
		}
		else
		{
			this.prevColAngle = 0f;
		}
		this.prevcol = raycastHit.collider;
		// isMinus: the current and next positions lie on opposite sides of the hit point (dot
		// product below 0.01). isCross: the next position is within stepOffset of it.
		float num2 = Vector3.Dot(currentPos - raycastHit.point, nextPos - raycastHit.point);
		bool isMinus = num2 < 0.01f;
		float f = Vector3.Distance(nextPos, raycastHit.point);
		bool isCross = f <= this.stepOffset;
		// Landing: y becomes the distance from the track ground to the hit point, nextPos is
		// rebuilt at that height and groundPos moves onto the surface.
		if (raycastHit.collider && raycastHit.distance < Vector3.Distance(from, nextPos) && (flag || isMinus || isCross))
		{
			this.m_footholdObject = TomInGameObject.GetTomInGameObject(raycastHit.collider);
			this.m_pos.y = Vector3.Distance(groundPos, raycastHit.point);
			nextPos = groundPos + this.gravity * this.m_pos.y;
			groundPos = raycastHit.point;
		}
		// The forward probe starts sphereRadius up the height axis from currentPos and runs past
		// nextPos by the same amount. With num4 = 0 it is a line cast, not a sphere cast.
		float num3 = TomRunnerController.sphereRadius;
		Vector3 vector2 = currentPos + this.gravity * num3;
		Vector3 vector3 = currentPos + this.gravity * num3;
		float num4 = 0f;
		Vector3 vector4 = nextPos - currentPos;
		float magnitude = vector4.magnitude;
		float num5 = magnitude + (num3 - num4);
		Vector3 normalized = vector4.normalized;
		vector4 = vector4.normalized * num5;
		RaycastHit raycastHit2 = this.CheckCollision(vector3, vector3 + vector4, num4);
		// Obstacles are checked only when no footing was found this step.
		if (this.m_footholdObject == null && raycastHit2.collider != null)
		{
			this.m_forwardHit = raycastHit2;
			if (!raycastHit2.collider.isTrigger)
			{
				TomInGameObject.TYPE type2 = TomInGameObject.GetType(raycastHit2.collider);
				Vector3 from2 = raycastHit2.point - vector3;
				float num6 = Vector3.Angle(forward, from2);
				float num7 = Vector3.Angle(right, from2);
				// Head-on when the object is type S, or when the hit lies within 45° of forward
				// with its normal facing back (135° or more from forward).
				bool flag2 = (type2 == TomInGameObject.TYPE.S) ? true : (num6 < 45f && Vector3.Angle(raycastHit2.normal, forward) >= 135f);
				// The side push below is skipped during skill, invincibility or rush.
				bool flag3 = !this.IsSkillActive() && !this.invincible && !this.isRush;
				if (flag2)
				{
					this.slidingObstacle = (type2 == TomInGameObject.TYPE.S || type2 == TomInGameObject.TYPE.J2 || type2 == TomInGameObject.TYPE.IceFrog);
					if (type2 != TomInGameObject.TYPE.L)
					{
						// Rolling under a sliding obstacle avoids the front collision; type L
						// never triggers it.
						if (!this.slidingObstacle || !this.rolling)
						{
							TomRunnerController.COLLISION_DIRECTION collision_DIRECTION2 = this.FrontCollision(raycastHit2.collider.transform);
							if (collision_DIRECTION2 == TomRunnerController.COLLISION_DIRECTION.FRONT)
							{
								// Returning here skips the ground clamp and the vertical speed
								// update for this frame.
								return collision_DIRECTION2;
							}
						}
					}
				}
				else if (num6 < 135f && flag3 && (num7 < 60f || num7 > 120f))
				{
					this.m_pos.x = Vector3.Dot(normalized * (raycastHit2.distance - (num3 - num4)), right) + this.prevPlatfromPos.x;
					this.m_sideMoveData.Init(this.m_pos.x);
					groundPos = groundCenter + right * this.m_pos.x;
					nextPos = groundPos + this.gravity * this.m_pos.y;
					// A normal facing left means the obstacle is on the right side, so the bounce
					// heads to the snapped lane with minX as the lower bound; the other branch
					// uses maxX as the upper bound.
					if (Vector3.Dot(raycastHit2.normal, right) < 0f)
					{
						this.PlayAnimation("Right_bump", 0f, float.NegativeInfinity, -1);
						this.m_sideMoveData.Move(Mathf.Max(this.m_sideMoveData.GetSnappingValue(), DynamicPlatform.minX), this.sidestepSpeed);
					}
					else
					{
						this.PlayAnimation("Left_bump", 0f, float.NegativeInfinity, -1);
						this.m_sideMoveData.Move(Mathf.Min(this.m_sideMoveData.GetSnappingValue(), DynamicPlatform.maxX), this.sidestepSpeed);
					}
					this.PlayCollisionSound();
					collision_DIRECTION = TomRunnerController.COLLISION_DIRECTION.SIDE;
				}
				if (this.IsSlide())
				{
					this.gameManager.NotifyTaskManager_OnSlide();
				}
			}
		}
		else
		{
			this.slidingObstacle = false;
		}
		// At or below ground height and not rising: snap to the ground and stand on the current
		// platform node.
		if (this.m_pos.y <= 0f && this.m_verticalSpeed <= 0f)
		{
			nextPos = groundPos;
			this.m_pos.y = 0f;
			this.m_footholdObject = this.GetPlatform();
		}
		// Grounded and airborne handlers run only while gravity applies; otherwise the jump-over
		// flag is cleared.
		if (this.m_applyGravity)
		{
			if (this.isGrounded)
			{
				this.OnGrounded();
			}
			else
			{
				this.OnTheAir(TomInGameObject.GetTomInGameObject(raycastHit.collider));
			}
		}
		else
		{
			this.jumpOver = false;
		}
		this.UpdateVerticalSpeed(deltaTime);
		return collision_DIRECTION;
	}

	private void OnJustGrounded()
	{
		this.CreateEffect("FX_landing_smoke", 1f);
	}

	/// <summary>
	/// A null object passes, so a landing without a jumped-over object still counts as long as the
	/// character is alive and not tagging.
	/// </summary>
	private bool checkJumpItem(TomInGameObject obj)
	{
		return !this.IsDead() && !this.tagging && (obj == null || obj.IsActiveObject);
	}

	/// <summary>
	/// Landing resets the multi-jump count and gliding. jumpData reports an object that was jumped
	/// over, which sets jumpOver and notifies the task manager. A spring item underfoot starts a
	/// POGO jump, spawns its coin pattern, records a behaviour id chosen by the current platform
	/// arrangement (other arrangements record none) and removes the spring after 0.1 s.
	/// </summary>
	private void OnGrounded()
	{
		this.lastGroundedTime = Time.time;
		this.curMultiJumpCount = 0;
		this.gliding = false;
		TomInGameObject tomInGameObject = this.jumpData.OnLanding(this.m_footholdObject, this.m_pos);
		bool flag = this.checkJumpItem(tomInGameObject);
		if (flag)
		{
			if (tomInGameObject != null)
			{
				this.jumpOver = true;
				this.gameManager.NotifyTaskManager_OnJumpOver(tomInGameObject);
			}
			TomInGameItem tomInGameItem = this.m_footholdObject as TomInGameItem;
			if (tomInGameItem != null && tomInGameItem.m_type == TomInGameObject.TYPE.Spring)
			{
				this.SetJump(JUMPTYPE.POGO);
				DynamicPlatform.Instance.m_builder.AddSpecialCoinPattern(this.m_pos, tomInGameItem.m_type, 0f, null);
				PlatformBuilder.PLATFORM_ARRANGE_TYPE curNormalPlatformType = ((ATBattleManager)BattleManager.Instance).GetCurNormalPlatformType();
				int num = 0;
				switch (curNormalPlatformType)
				{
				case PlatformBuilder.PLATFORM_ARRANGE_TYPE.CandyKingdom:
					num = 500043;
					break;
				case PlatformBuilder.PLATFORM_ARRANGE_TYPE.IceKingdom:
					num = 500072;
					break;
				case PlatformBuilder.PLATFORM_ARRANGE_TYPE.MountainKingdom:
					num = 500063;
					break;
				}
				if (num > 0)
				{
					RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.AddUserBehavior(num, 1L);
				}
				tomInGameItem.Disappear(0.1f);
			}
		}
	}

	/// <summary>
	/// After 0.1 s, applies 10000 damage as hunger damage with drain reduction.
	/// </summary>
	private IEnumerator DieTest()
	{
		yield return new WaitForSeconds(0.1f);
		this.Damaged(10000f, true, true);
		yield break;
	}

	/// <summary>
	/// Falling for more than 0.2 s after the last grounded frame turns into FREEFALL unless already
	/// jumping, on a jetpack or rolling. The jump tracker always sees the object below.
	/// </summary>
	private void OnTheAir(TomInGameObject objectBelow)
	{
		if (!this.isJumping && this.m_movingType != MOVING_TYPE.JETPACK && Time.time - this.lastGroundedTime > 0.2f && !this.rolling)
		{
			this.SetJump(JUMPTYPE.FREEFALL);
		}
		this.jumpData.OnTheAir(objectBelow, this.m_pos);
	}

	public PlatformNode GetPlatform()
	{
		return this.onPlatform;
	}

	/// <summary>
	/// Footsteps fire when the looping animation's fractional time crosses a mark between two
	/// frames, e.g. 0.55 to 0.62 crosses 0.6. The shoes clip plays a sound and the plain run clip
	/// spawns smoke. Both share prevRunAnimTime.
	/// </summary>
	private void CheckFootstepEvent()
	{
		if (this.isMainCharacter)
		{
			AnimatorStateInfo currentAnimatorStateInfo = this.animator.GetCurrentAnimatorStateInfo(0);
			if (currentAnimatorStateInfo.shortNameHash == Animator.StringToHash("shoes_run"))
			{
				float num = currentAnimatorStateInfo.normalizedTime - (float)((int)currentAnimatorStateInfo.normalizedTime);
				float[] array = new float[]
				{
					0.2f,
					0.733333349f
				};
				for (int i = 0; i < array.Length; i++)
				{
					if (this.prevRunAnimTime < array[i] && num >= array[i])
					{
						RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "ShoesRun");
					}
				}
				this.prevRunAnimTime = num;
			}
			else if (currentAnimatorStateInfo.shortNameHash == Animator.StringToHash("run"))
			{
				float num2 = currentAnimatorStateInfo.normalizedTime - (float)((int)currentAnimatorStateInfo.normalizedTime);
				float[] array2 = new float[]
				{
					0.06666667f,
					0.6f
				};
				for (int j = 0; j < array2.Length; j++)
				{
					if (this.prevRunAnimTime < array2[j] && num2 >= array2[j])
					{
						this.CreateEffect("FX_foot_smoke", 1f);
					}
				}
				this.prevRunAnimTime = num2;
			}
		}
	}

	/// <summary>
	/// Score is 10 per unit of distance; only whole points are reported and the fraction is
	/// carried. Example: 0.37 units gives 3.7, so 3 is added and 0.7 kept. Whole distance units are
	/// subtracted in every mode but are only added to the total in NORMAL mode.
	/// </summary>
	protected void UpdateForwardPosition(float deltaTime)
	{
		float num = this.moveSpeed * deltaTime;
		if (num > 0f)
		{
			this.m_accumulatedScore += num * 10f;
			this.m_accumulatedDistance += num;
			int num2 = (int)this.m_accumulatedScore;
			this.gameManager.AddScore((float)num2);
			this.m_accumulatedScore -= (float)num2;
			int num3 = (int)this.m_accumulatedDistance;
			if (((ATBattleManager)BattleManager.Instance).GetMode() == ATBattleManager.MODE.NORMAL)
			{
				this.gameManager.AddDistance(num3);
			}
			this.m_accumulatedDistance -= (float)num3;
		}
		this.m_pos.z = this.m_pos.z + num;
	}

	/// <summary>
	/// Per-frame movement: convert the old position to world space, apply buffered input and
	/// forward travel, compute the new height (curve, vertical speed or ceiling cap), convert
	/// again, run UpdatePhysics, collect items, then handle finish, invincibility timers, the
	/// transform and the shadow.
	/// </summary>
	protected virtual void UpdateRunning(float deltaTime)
	{
		this.prevPlatfromPos = this.m_pos;
		Vector3 vector;
		Vector3 groundCenter;
		Vector3 vector2;
		Vector3 vector3;
		Vector3 vector4;
		// This first conversion gives the pre-move world position used as the physics start point
		// and refreshes gravity.
		this.platform.Convert(this.m_pos, out vector, out vector2, out vector3, out vector4, out groundCenter, out this.gravity);
		if (this.running || this.tagging)
		{
			this.CheckFootstepEvent();
			this.ApplyJumping();
			this.ApplyRolling();
			if (!this.m_controlledByAnimator)
			{
				this.UpdateForwardPosition(deltaTime);
			}
			// x always follows the side mover's interpolated value.
			this.m_pos.x = this.m_sideMoveData.Get();
		}
		float num;
		if (this.m_jumpType == JUMPTYPE.POGO || this.m_jumpType == JUMPTYPE.SHOES)
		{
			float num2;
			// When the pogo or shoes curve ends, the jump becomes PARAGLIDE; SetJumpType resets
			// the start position for the descent curve.
			bool flag = !this.GetNextPositionHeight(this.m_pos, out num2);
			num = num2;
			if (flag)
			{
				this.SetJump(JUMPTYPE.PARAGLIDE);
			}
		}
		else if (this.m_prevjumpType == JUMPTYPE.POGO && this.m_jumpType == JUMPTYPE.PARAGLIDE)
		{
			float num3;
			this.GetNextPositionHeight(this.m_pos, out num3);
			num = num3;
		}
		else
		{
			num = this.m_pos.y + this.m_verticalSpeed * deltaTime;
		}
		// The float maximum means no ceiling. On a tunnel_mini node the ceiling is jumpHeight, and
		// a step that would reach it keeps y at least 0.1 below it.
		float num4 = 3.40282347E+38f;
		if (this.onPlatform != null && this.onPlatform.name == "tunnel_mini")
		{
			num4 = TomInGameManager.ingameSetting.jumpHeight;
		}
		if (num4 != 3.40282347E+38f && num4 > this.m_pos.y && num4 <= num)
		{
			this.m_pos.y = Mathf.Min(this.m_pos.y, num4 - 0.1f);
		}
		else
		{
			this.m_pos.y = num;
		}
		Vector3 vector5;
		// This second conversion, after the move, gives the target world position and the platform
		// node now underfoot.
		this.onPlatform = this.platform.Convert(this.m_pos, out vector5, out vector2, out vector3, out vector4, out groundCenter, out this.gravity);
		Vector3 groundPos = vector5 - this.gravity * this.m_pos.y;
		TomRunnerController.COLLISION_DIRECTION collision_DIRECTION = this.UpdatePhysics(deltaTime, vector, ref vector5, ref groundPos, vector2, vector4, groundCenter);
		this.forwardAtHit = vector2;
		if (this.running || this.tagging)
		{
			Vector3 end = vector5 - vector;
			float radius = TomRunnerController.sphereRadius;
			Vector3 vector6 = vector + this.gravity * radius;
			// Items are collected only by the main character, and not on a frame with a front
			// collision.
			if (this.isMainCharacter && collision_DIRECTION != TomRunnerController.COLLISION_DIRECTION.FRONT)
			{
				this.CheckItems(vector6, vector6 + end, radius);
			}
		}
		// Compares z rounded to 3 decimals, so tiny drift does not count as moving; DragMove uses
		// this to pick the standing animation.
		this.isForwardMoving = !(RennoTro.UMath.ToHalfAdjust(this.m_pos.z, 3) == RennoTro.UMath.ToHalfAdjust(this.prevPlatfromPos.z, 3));
		Vector3 position = base.transform.position;
		// Near the finish, the runner is steered toward x = 0, dropped to the ground, locked from
		// input, its abilities paused and the barren environment switched off. HorMove needs
		// isControllable, which this block clears right after, so only the first frame here
		// requests a lane step.
		if (((ATBattleManager)BattleManager.Instance).IsFinish(31f))
		{
			if (this.m_pos.x > 0f)
			{
				this.HorMove(true);
			}
			else if (this.m_pos.x < 0f)
			{
				this.HorMove(false);
			}
			if (this.m_pos.y > 0f)
			{
				this.SetPosition(new Vector3(this.GetPosition().x, 0f, this.GetPosition().z));
			}
			this.SetControllable(false);
			base.OnPauseAbility(true, true);
			((ATBattleManager)BattleManager.Instance).SetBarrenEnvironment(false, false);
		}
		// An active skill pins the height to the ground.
		if (this.IsSkillActive())
		{
			this.m_pos.y = 0f;
		}
		this.UpdateInvincibleTime();
		this.UpdatePosition(this, this.m_pos, this.m_dir, this.m_up);
		if (this.m_shadow)
		{
			// The shadow is the model's biped point projected onto the ground plane, lifted 0.2
			// along the height axis. Its scale drops from 0.7 to 0.35 as height approaches
			// jumpHeight; Lerp clamps beyond that.
			Vector3 a = groundPos + Vector3.ProjectOnPlane(this.m_biped.position - groundPos, this.gravity);
			this.m_shadow.transform.position = a + this.gravity * 0.2f;
			this.m_shadow.transform.localScale = Vector3.one * 0.7f * Mathf.Lerp(1f, 0.5f, Vector3.Distance(groundPos, base.transform.position) / TomInGameManager.ingameSetting.jumpHeight);
		}
	}

	/// <summary>
	/// Ends both timed windows at once. Ability-driven invincibility may still keep
	/// SetInvincible(false) from taking effect.
	/// </summary>
	public void ResetInvincibleTime()
	{
		this.invincibleDuration = 0f;
		this.invincibleTime = 0f;
		this.bumpInvincibleDuration = 0f;
		this.bumpInvincibleTime = 0f;
		this.SetInvincible(false);
		this.SetBumpInvincible(false);
	}

	/// <summary>
	/// Elapsed time 0 marks the first frame of a window, which switches the state on. Example: a 2
	/// s window turns on in the first frame and off once 2 s of deltaTime have accumulated.
	/// </summary>
	private void UpdateInvincibleTime()
	{
		if (this.invincibleDuration > 0f)
		{
			if (this.invincibleTime == 0f)
			{
				this.SetInvincible(true);
			}
			this.invincibleTime += Time.deltaTime;
			if (this.invincibleTime >= this.invincibleDuration)
			{
				this.invincibleTime = (this.invincibleDuration = 0f);
				this.SetInvincible(false);
			}
		}
		if (this.bumpInvincibleDuration > 0f)
		{
			if (this.bumpInvincibleTime == 0f)
			{
				this.SetBumpInvincible(true);
			}
			this.bumpInvincibleTime += Time.deltaTime;
			if (this.bumpInvincibleTime >= this.bumpInvincibleDuration)
			{
				this.bumpInvincibleTime = (this.bumpInvincibleDuration = 0f);
				this.SetBumpInvincible(false);
			}
		}
	}

	/// <summary>
	/// Updates the centre-lane reference pose before the base applies the real position.
	/// </summary>
	protected override void UpdatePosition(InGameObject obj, Vector3 pos, Vector3 forward, Vector3 up)
	{
		this.UpdateOriginalPosition(this.m_pos, this.m_dir, this.m_up);
		base.UpdatePosition(obj, pos, forward, up);
	}

	/// <summary>
	/// The world pose of the track centre at ground height for the current z; its rotation combines
	/// the track frame with the runner's facing.
	/// </summary>
	private void UpdateOriginalPosition(Vector3 pos, Vector3 forward, Vector3 up)
	{
		pos.x = 0f;
		pos.y = 0f;
		Vector3 vector;
		Vector3 groundCenter;
		Vector3 vector2;
		Vector3 vector3;
		Vector3 vector4;
		Vector3 vector5;
		DynamicPlatform.Instance.Convert(pos, out vector, out vector2, out vector3, out vector4, out groundCenter, out vector5);
		this.originalPos = vector;
		this.originalRot = Quaternion.LookRotation(vector2, vector3) * Quaternion.LookRotation(forward, up);
	}

	public Vector3 GetOriginalPos()
	{
		return this.originalPos;
	}

	public Quaternion GetOriginalRot()
	{
		return this.originalRot;
	}

	/// <summary>
	/// Classifies a collider hit. A normal more than 135° from forward is a front hit, unless the
	/// name contains "Slide" and the runner is rolling. A hit whose reversed normal is within 60°
	/// of the sideways part of the move is a side bump. Trigger colliders and null give NONE.
	/// </summary>
	private TomRunnerController.COLLISION_DIRECTION CheckCollider(Vector3 moveVector, Collider collider, Vector3 normal, Vector3 forward, Vector3 right)
	{
		if (collider != null && !collider.isTrigger)
		{
			float num = Vector3.Angle(forward, normal);
			Vector3 a = Vector3.Project(moveVector, right);
			bool flag = num > 135f;
			if (flag)
			{
				this.slidingObstacle = collider.name.Contains("Slide");
				if (!this.slidingObstacle || !this.rolling)
				{
					return this.FrontCollision(collider.transform);
				}
				if (this.IsSlide())
				{
					this.gameManager.NotifyTaskManager_OnSlide();
				}
			}
			else if (Vector3.Angle(-normal, a) < 60f)
			{
				if (Vector3.Dot(-normal, right) > 0f)
				{
					this.PlayAnimation("Right_bump", 0f, float.NegativeInfinity, -1);
				}
				else
				{
					this.PlayAnimation("Left_bump", 0f, float.NegativeInfinity, -1);
				}
				this.PlayCollisionSound();
				return TomRunnerController.COLLISION_DIRECTION.SIDE;
			}
		}
		return TomRunnerController.COLLISION_DIRECTION.NONE;
	}

	private void PlayCollisionSound()
	{
		if (this.isMainCharacter)
		{
			RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "Collision");
		}
	}

	/// <summary>
	/// Turning off is refused while a Magnet or AddMagnet ability still runs. The range is the
	/// Magnet buff's value while it executes, otherwise AddMagnet's value divided by 100. Anything
	/// below 1 becomes 10; e.g. AddMagnet 50 gives 0.5, so the range is 10.
	/// </summary>
	private void SetMagnet(bool on)
	{
		if (on && this.IsDead())
		{
			return;
		}
		if (!on && this.IsExecutingAbility(ItemTableMgr.Ability_Effect.Magnet))
		{
			return;
		}
		if (!on && this.IsExecutingAbility(ItemTableMgr.Ability_Effect.AddMagnet))
		{
			return;
		}
		this.isMagnetOn = on;
		if (this.isMagnetOn)
		{
			if (base.GetBuff(ItemTableMgr.Ability_Effect.Magnet, 0) == null || !base.GetBuff(ItemTableMgr.Ability_Effect.Magnet, 0).IsExecuting())
			{
				this.magnetRange = TangentFramework.Utils.RoundValue((float)base.GetBuff(ItemTableMgr.Ability_Effect.AddMagnet, 0).GetMainValue() * 0.01f, 2);
			}
			else
			{
				this.magnetRange = base.GetBuff(ItemTableMgr.Ability_Effect.Magnet, 0).GetMainValue();
			}
			if (this.magnetRange < 1f)
			{
				this.magnetRange = 10f;
			}
			this.AttachEffect("FX_Magnet", 0f, this.GetAttachEffectPos());
			RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "MagnetEffect");
		}
		else
		{
			base.DetachEffect("FX_Magnet");
		}
	}

	/// <summary>
	/// Turning off is refused while an Invincible ability executes. Turning on attaches the
	/// FX_Bumpinvincible effect, the same effect name bump invincibility uses. Vulnerability is
	/// recomputed either way.
	/// </summary>
	private void SetInvincible(bool on)
	{
		if (on && this.IsDead())
		{
			return;
		}
		if (!on && this.IsExecutingAbility(ItemTableMgr.Ability_Effect.Invincible))
		{
			return;
		}
		this.invincible = on;
		if (on)
		{
			float effectScale = 0f;
			float num = 1f;
			ItemInfo itemData = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(this.GetID());
			if (itemData.characterType == ItemTableMgr.CharacterType.Finn)
			{
				effectScale = 0f;
			}
			else if (itemData.characterType == ItemTableMgr.CharacterType.Jake)
			{
				effectScale = 0.25f;
				num = 0.6f;
			}
			else if (itemData.characterType == ItemTableMgr.CharacterType.Bublegum)
			{
				effectScale = 0f;
			}
			this.AttachEffect("FX_Bumpinvincible", 0f, this.GetAttachEffectPos());
		}
		else
		{
			base.DetachEffect("FX_Bumpinvincible");
		}
		this.CheckInvincibleState();
	}

	/// <summary>
	/// Only refuses to turn on while dead; the shared effect is attached or detached and
	/// vulnerability recomputed.
	/// </summary>
	private void SetBumpInvincible(bool on)
	{
		if (on && this.IsDead())
		{
			return;
		}
		this.isBumpInvincible = on;
		if (on)
		{
			this.AttachEffect("FX_Bumpinvincible", 0f, this.GetAttachEffectPos());
		}
		else
		{
			base.DetachEffect("FX_Bumpinvincible");
		}
		this.CheckInvincibleState();
	}

	private void SetInvincibleEditorMode(bool on)
	{
		this.invincibleEditorMode = on;
		this.CheckInvincibleState();
	}

	/// <summary>
	/// Turning off is refused while Rush or AddRush abilities run. A real change from on to off
	/// grants 2 s of bump invincibility so the runner is not hit the moment rush ends. Turning on
	/// fires the Behavior_SpeedUp condition and the body-speed effect.
	/// </summary>
	private void SetRush(bool on)
	{
		if (on && this.IsDead())
		{
			return;
		}
		if (!on && this.IsExecutingAbility(ItemTableMgr.Ability_Effect.Rush))
		{
			return;
		}
		if (!on && this.IsExecutingAbility(ItemTableMgr.Ability_Effect.AddRush))
		{
			return;
		}
		if (!on && this.isRush != on)
		{
			this.SetBumpInvincibleTime(2f);
		}
		this.isRush = on;
		string text = "FX_Bodyspeed";
		if (on)
		{
			this.NotifyConditionBuff(ItemTableMgr.Ability_TriggerCondition.Behavior_SpeedUp);
			this.AttachEffect(text, 0f, Vector3.zero);
		}
		else
		{
			base.DetachEffect(text);
		}
		this.CheckBlurState();
		this.CheckInvincibleState();
	}

	private void SetSpeedUp(bool on)
	{
		if (on && this.IsDead())
		{
			return;
		}
		this.isSpeedUp = on;
		if (on)
		{
			RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "SpeedUpEffect");
		}
		this.CheckBlurState();
	}

	/// <summary>
	/// The shield effect height depends on the character type (0.6 default). Turning off while a
	/// shield was up plays the break effect before isProtect is cleared.
	/// </summary>
	private void SetProtect(bool on)
	{
		if (on)
		{
			float num = 0.6f;
			ItemInfo itemData = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(this.GetID());
			if (itemData.characterType == ItemTableMgr.CharacterType.Finn)
			{
				num = 0.6f;
			}
			else if (itemData.characterType == ItemTableMgr.CharacterType.Jake)
			{
				num = 0.4f;
			}
			else if (itemData.characterType == ItemTableMgr.CharacterType.Bublegum)
			{
				num = 1.2f;
			}
			else if (itemData.characterType == ItemTableMgr.CharacterType.Marceline)
			{
				num = 1.2f;
			}
			this.AttachEffect("FX_Shield", 0f, Vector3.up * num);
		}
		else
		{
			base.DetachEffect("FX_Shield");
			if (!on && this.isProtect)
			{
				this.BreakShield();
			}
		}
		this.isProtect = on;
	}

	private void BreakShield()
	{
		this.AttachEffect("FX_Shieldchip", 1f, Vector3.up * TomRunnerController.sphereRadius);
	}

	/// <summary>
	/// Toggles the flag and the highlight of every live item marked as double coin.
	/// </summary>
	private void SetDoubleCoin(bool on)
	{
		this.isDoubleCoin = on;
		for (int i = 0; i < TomInGameItem.m_items.Count; i++)
		{
			if (TomInGameItem.m_items[i].isDoubleCoin)
			{
				TomInGameItem.m_items[i].SetDoubleEffect(on);
			}
		}
	}

	private void SetDoubleScore(bool on)
	{
		this.isDoubleScore = on;
		for (int i = 0; i < TomInGameItem.m_items.Count; i++)
		{
			if (TomInGameItem.m_items[i].isDoubleScore)
			{
				TomInGameItem.m_items[i].SetDoubleEffect(on);
			}
		}
	}

	/// <summary>
	/// Starts the skill only when switching on for a living character; speed-up, rush and
	/// invincibility buffs are cancelled first.
	/// </summary>
	private void ActiveSkill(bool on)
	{
		if (on && this.IsDead())
		{
			return;
		}
		if (on && this.m_skill != null)
		{
			this.CancelAbility();
			this.m_skill.ExcuteSkill();
		}
	}

	public void CheckInvincibleState()
	{
		// The character is vulnerable only when none of invincibility, rush, bump invincibility,
		// editor invincibility or an active skill holds.
		this.SetVulnerable(!(this.invincible || this.isRush || this.isBumpInvincible || this.invincibleEditorMode || this.IsSkillActive()));
	}

	public bool CheckBlurState()
	{
		// Radial blur runs during rush or speed-up, but never when dead.
		bool flag = (this.isRush || this.isSpeedUp) && !this.IsDead();
		ATEffectAnimator.RadialBlur(flag);
		return flag;
	}

	public void OnExpireRunningItem(int nID)
	{
	}

	/// <summary>
	/// Does nothing when dead. Marceline's weapon goes on Dummy002, others on Dummy001. With finish
	/// set, the shooting animations are skipped.
	/// </summary>
	public void AttachWeapon(bool finish = false)
	{
		if (this.IsDead())
		{
			return;
		}
		string weapon = this.GetParameter().GetWeapon();
		if (weapon != null)
		{
			if (this.m_character == TomRunnerController.Character.Marceline)
			{
				base.Attach(weapon, "Dummy002", false);
			}
			else
			{
				base.Attach(weapon, "Dummy001", false);
			}
		}
		if (!finish)
		{
			this.PlayAnimation("shooting_run", 0.2f, float.NegativeInfinity, -1);
			this.PlayAnimation("shooting_move_forward", 0.2f, float.NegativeInfinity, -1);
		}
	}

	/// <summary>
	/// Attaches only once; paragrade records that it is on.
	/// </summary>
	public void AttachParachute()
	{
		if (this.IsDead())
		{
			return;
		}
		if (!this.paragrade)
		{
			this.paragrade = true;
			base.Attach("Obj_Parachute", "Dummy001", true);
		}
	}

	public void DetachPrachute()
	{
		if (this.paragrade)
		{
			base.Detach("Obj_Parachute");
		}
		this.paragrade = false;
	}

	/// <summary>
	/// Removes the weapon if one is configured, then cross-fades to run and to blank.
	/// </summary>
	public void DetachWeapon()
	{
		string weapon = this.GetParameter().GetWeapon();
		if (weapon != null)
		{
			base.Detach(weapon);
		}
		this.PlayAnimation("run", 0.2f, float.NegativeInfinity, -1);
		this.PlayAnimation("blank", 0.2f, float.NegativeInfinity, -1);
	}

	public void PlayAnimationFromStart(string state)
	{
		this.PlayAnimation(state, 0.2f, 0f, -1);
	}

	/// <summary>
	/// Stores the unprefixed name in curAniState, so SetMovingType can replay it for the new
	/// vehicle. The state name then gets the vehicle prefix (e.g. "run" on a board becomes
	/// "board_run"). A transition of 0 cuts with Play instead of cross-fading.
	/// </summary>
	public void PlayAnimation(string state, float transitionDuration = 0.2f, float normalizedTime = float.NegativeInfinity, int layer = -1)
	{
		this.curAniState = state;
		switch (this.m_movingType)
		{
		case MOVING_TYPE.SHOES:
			state = "shoes_" + state;
			break;
		case MOVING_TYPE.BOARD:
			state = "board_" + state;
			break;
		case MOVING_TYPE.JETPACK:
			state = "jetpack_" + state;
			break;
		}
		if (this.animator)
		{
			if (transitionDuration != 0f)
			{
				this.animator.CrossFade(state, transitionDuration, layer, normalizedTime);
			}
			else
			{
				this.animator.Play(state, layer, normalizedTime);
			}
		}
	}

	/// <summary>
	/// Checks layer 0's next state, so it is true only while a transition into that state is in
	/// progress.
	/// </summary>
	public bool IsPlayAnimation(string state)
	{
		return this.animator.GetNextAnimatorStateInfo(0).IsName(state);
	}

	public void PlayAnimationWithoutMovingType(string state, float transitionDuration = 0.2f, float normalizedTime = float.NegativeInfinity, int layer = -1)
	{
		this.curAniState = state;
		if (this.animator)
		{
			if (transitionDuration != 0f)
			{
				this.animator.CrossFade(state, transitionDuration, layer, normalizedTime);
			}
			else
			{
				this.animator.Play(state, layer, normalizedTime);
			}
		}
	}

	/// <summary>
	/// Returns the lowest-index flag that is on, or FOOT when none is.
	/// </summary>
	public MOVING_TYPE m_movingType
	{
		get
		{
			for (int i = 0; i < 4; i++)
			{
				if (this.m_movingTypeOn[i])
				{
					return (MOVING_TYPE)i;
				}
			}
			return MOVING_TYPE.FOOT;
		}
	}

	private void AttachBoard()
	{
		if (this.currentBoard)
		{
			this.currentBoard.gameObject.SetActive(true);
		}
		if (this.bikeTrailEnabled)
		{
			this.AttachEffect("FX_StarTrail", 0f, default(Vector3));
		}
	}

	private void DetachBoard()
	{
		if (this.currentBoard)
		{
			this.currentBoard.gameObject.SetActive(false);
		}
		if (this.bikeTrailEnabled)
		{
			this.DetachEffect("FX_StarTrail");
		}
	}

	/// <summary>
	/// A second head start while on a jetpack only extends the jetpack coin pattern.
	/// </summary>
	public void OnMegaHeadStart(float remainSecs)
	{
		if (this.m_movingType != MOVING_TYPE.JETPACK)
		{
			this.SetMovingType(MOVING_TYPE.JETPACK, true, remainSecs);
		}
		else
		{
			DynamicPlatform.Instance.m_builder.UpdateJetpackDuration(remainSecs);
		}
	}

	/// <summary>
	/// Sets one moving-type flag and reconciles the gear. Gear of the previous winner is removed if
	/// it no longer wins, and gear of the new winner is attached. The animator's MovingType integer
	/// is synced, then a suitable animation is replayed. Starting a jetpack clears the jump type
	/// and spawns a coin pattern for the given duration.
	/// </summary>
	private void SetMovingType(MOVING_TYPE m, bool on, float duration = 0f)
	{
		MOVING_TYPE movingType = this.m_movingType;
		if (m == MOVING_TYPE.JETPACK)
		{
			ATEffectAnimator.WideFOV(on);
		}
		this.m_movingTypeOn[(int)m] = on;
		if (movingType == MOVING_TYPE.SHOES && this.m_movingType != MOVING_TYPE.SHOES)
		{
			base.Detach("LShoeForAttachment");
			base.Detach("RShoeForAttachment");
		}
		if (movingType == MOVING_TYPE.JETPACK && this.m_movingType != MOVING_TYPE.JETPACK)
		{
			base.Detach("JetpackForAttachment");
		}
		if (movingType == MOVING_TYPE.BOARD && this.m_movingType != MOVING_TYPE.BOARD)
		{
			this.DetachBoard();
		}
		switch (this.m_movingType)
		{
		case MOVING_TYPE.SHOES:
			base.Attach("LShoeForAttachment", "Dummy_Shoes_L", false);
			base.Attach("RShoeForAttachment", "Dummy_Shoes_R", false);
			break;
		case MOVING_TYPE.BOARD:
			this.AttachBoard();
			break;
		case MOVING_TYPE.JETPACK:
			this.SetJumpType(JUMPTYPE.NONE);
			DynamicPlatform.Instance.m_builder.AddSpecialCoinPattern(this.m_pos, TomInGameObject.TYPE.Jetpack, duration, null);
			break;
		}
		this.animator.SetInteger("MovingType", (int)this.m_movingType);
		// Turning off replays the last animation on the ground, or falls freely on foot in the
		// air.
		if (!on)
		{
			if (this.isGrounded)
			{
				this.PlayAnimation(this.curAniState, 0.2f, float.NegativeInfinity, -1);
			}
			else if (this.m_movingType == MOVING_TYPE.FOOT)
			{
				this.SetJump(JUMPTYPE.FREEFALL);
			}
		}
		else if (this.m_movingType == MOVING_TYPE.BOARD)
		{
			this.PlayAnimation("start", 0.2f, float.NegativeInfinity, -1);
		}
		else
		{
			this.PlayAnimation("run", 0.2f, float.NegativeInfinity, -1);
		}
	}

	private bool isShoesOn
	{
		get
		{
			return this.m_movingTypeOn[2];
		}
	}

	private bool isJetpackOn
	{
		get
		{
			return this.m_movingTypeOn[0];
		}
	}

	private TomRunnerController.Parameter GetParameter()
	{
		return (TomRunnerController.Parameter)base.GetParameter();
	}

	public void SetNormalSpeedDuration(float d)
	{
		this.normalSpeedDuration = d;
	}

	/// <summary>
	/// Sets the speed target per control mode each frame while running or tagging. BATTLE holds a
	/// distance before the nearest enemy ahead. NORMAL follows the distance ramp. CHASE keeps
	/// max-speed following alive. RUSH blends toward the ramp speed plus the wave's increase.
	/// </summary>
	private void KeepSpeed()
	{
		float z = this.GetPosition().z;
		switch (this.m_controlMode)
		{
		case ATBattleManager.MODE.BATTLE:
			// A reward wave has no enemies to keep a distance from, so speed follows the normal
			// ramp.
			if (((ATBattleManager)BattleManager.Instance).GetModeWave(this.m_controlMode).IsReward())
			{
				this.SetSpeed(this.GetSpeedAt(this.GetPosition().z), this.normalSpeedDuration);
			}
			else
			{
				// Finds the smallest z among hostile mobs ahead of the runner, skipping those
				// driven by RushAI.
				List<InGameObject> hostileObjects = BattleManager.Instance.GetHostileObjects(this);
				float num = 3.40282347E+38f;
				for (int i = 0; i < hostileObjects.Count; i++)
				{
					ATMob atmob = hostileObjects[i] as ATMob;
					if (!(atmob == null) && !atmob.CheckAIType(typeof(RushAI)))
					{
						float z2 = atmob.GetPosition().z;
						if (z2 < num && z2 > z)
						{
							num = z2;
						}
					}
				}
				float attackRange = this.GetRange();
				// The standing point is that enemy's z minus attack range ×
				// battleSpeedDownRangeRatio. num2 is how far the runner is past it. With no enemy,
				// num stays near the float maximum and num2 is hugely negative.
				num -= attackRange * TomInGameManager.ingameSetting.battleSpeedDownRangeRatio;
				float num2 = z - num;
				float backwardDistanceInBattle = TomInGameManager.ingameSetting.backwardDistanceInBattle;
				// Blend time shrinks as the gap grows: gap 2 gives 0.5 s, gap 10 or more gives 0.1
				// s.
				float num3 = Mathf.Clamp(1f / Mathf.Abs(num2), 0.1f, 1f);
				if (num2 > backwardDistanceInBattle)
				{
					// Too far forward: back off, or stop once the battle's back-step limit is
					// reached.
					if (((ATBattleManager)BattleManager.Instance).GetBackStepLimit().z >= this.GetPosition().z)
					{
						this.m_speedController.Set(0f, num3);
					}
					else
					{
						this.m_speedController.Set(-TomInGameManager.ingameSetting.backwardSpeedDuringBattle, num3);
					}
				}
				else if (num2 < 0f)
				{
					// Behind the point: speed scales from 1× to 2× speedDuringBattle as the gap
					// grows to one attack range. Example: gap 5, range 10, speed 8 gives 1.5 × 8 =
					// 12.
					float v = Mathf.Lerp(1f, 2f, -num2 / attackRange) * TomInGameManager.ingameSetting.speedDuringBattle;
					this.m_speedController.Set(v, num3);
				}
				else
				{
					this.m_speedController.Set(0f, num3);
				}
			}
			break;
		case ATBattleManager.MODE.NORMAL:
			if (this.tagging)
			{
				// Tagging brings the runner to a stop over 0.8 s.
				this.SetSpeed(0f, 0.8f);
			}
			else
			{
				this.tagtime = 0f;
				// Near the finish or when dead, the runner slows to 0 over 1.5 s.
				if (((ATBattleManager)BattleManager.Instance).IsFinish(30f) || this.IsDead())
				{
					this.SetSpeed(0f, 1.5f);
				}
				else
				{
					// A started skill keeps control of speed, so the ramp is not applied.
					if (this.m_skill == null || !this.m_skill.IsStartSkill())
					{
						this.SetSpeed(this.GetSpeedAt(this.GetPosition().z), this.normalSpeedDuration);
					}
				}
			}
			break;
		case ATBattleManager.MODE.CHASE:
			this.m_speedController.CheckMaxSpeed();
			break;
		case ATBattleManager.MODE.RUSH:
		{
			// rushreturnspeedtime is capped at chaseMinSpeed and used as the Lerp fraction
			// (clamped to 0..1) between 0 and max speed plus the rush wave's increase.
			if (this.rushreturnspeedtime > TomInGameManager.ingameSetting.chaseMinSpeed)
			{
				this.rushreturnspeedtime = TomInGameManager.ingameSetting.chaseMinSpeed;
			}
			else
			{
				this.rushreturnspeedtime += Time.deltaTime;
			}
			float increaseSpeed = ((ATBattleManager)BattleManager.Instance).GetRushModeWave().GetIncreaseSpeed();
			float v2 = Mathf.Lerp(0f, this.m_speedController.GetMaxSpeed() + increaseSpeed, this.rushreturnspeedtime);
			this.SetSpeed(v2, 0.5f);
			break;
		}
		}
	}

	/// <summary>
	/// Per frame: cooldown (NORMAL only), movement, then drain and speed while running or tagging,
	/// death, and the one-time finish sequence.
	/// </summary>
	protected override void OnUpdate()
	{
		float deltaTime = Time.deltaTime;
		if (this.skillCooltime > 0f && this.m_controlMode == ATBattleManager.MODE.NORMAL)
		{
			this.skillCooltime -= deltaTime;
		}
		this.UpdateRunning(deltaTime);
		if (this.running || this.tagging)
		{
			if (this.running)
			{
				// Reward waves outside NORMAL mode do not drain HP.
				bool flag = this.m_controlMode != ATBattleManager.MODE.NORMAL && ((ATBattleManager)BattleManager.Instance).GetModeWave(this.m_controlMode).IsReward();
				if (this.GetParameter().GetAbleReduce() && this.GetHP() > 0f && !flag && this.checkNotReduceHpAnimation())
				{
					// Drain per frame is deltaTime × GetReduceHP; e.g. 2 per second at 60 fps is
					// about 0.033 each frame. It is sent as hunger damage, so a death from it
					// plays the hunger sequence.
					this.Damaged(Time.deltaTime * this.GetReduceHP(), true, true);
				}
			}
			this.KeepSpeed();
		}
		if (this.IsDead())
		{
			// In portal ability modes, running out of virtual HP exits the portal instead of
			// killing the character.
			if (this.IsPortalSystemAbility())
			{
				((TomInGameManager)InGameManager.Instance).OnExitingFromPortal(null);
				ATEffectAnimator.Twirl(false, 1f);
			}
			else if (this.m_state != State.Death)
			{
				// The state check makes the death sequence start only once; any previous death
				// coroutine is stopped and abilities paused.
				this.SetState(State.Death);
				if (this.DeathAni != null)
				{
					base.StopCoroutine(this.DeathAni);
				}
				base.OnPauseAbility(true, true);
				this.DeathAni = this.ProcessDeathAni((!this.bHunger) ? DEATH_TYPE.ATTACKED : DEATH_TYPE.HUNGER);
				base.StartCoroutine(this.DeathAni);
			}
		}
		// The State.Finish check keeps the finish sequence to one run. It stops coroutines, plays
		// the ending animation, idles every animated child of the last episode node, and either
		// hands a cut scene to the battle manager or shows the finish message and reports the
		// episode end.
		if (((ATBattleManager)BattleManager.Instance).IsFinish(0f) && this.m_state != State.Finish)
		{
			base.StopAllCoroutines();
			if (this.m_character == TomRunnerController.Character.Marceline)
			{
				this.AttachWeapon(true);
			}
			this.SetState(State.Finish);
			this.StopRunning();
			this.PlayAnimation("CutSceneEnding", 0.2f, float.NegativeInfinity, -1);
			PlatformNode episodeLastPlatformNode = DynamicPlatform.Instance.GetEpisodeLastPlatformNode();
			if (episodeLastPlatformNode != null)
			{
				Transform transform = episodeLastPlatformNode.transform;
				for (int i = 0; i < transform.childCount; i++)
				{
					Animator component = transform.GetChild(i).GetComponent<Animator>();
					if (component != null)
					{
						component.Play("Idle");
					}
				}
			}
			if (((ATBattleManager)BattleManager.Instance).IsCutScene())
			{
				((ATBattleManager)BattleManager.Instance).FinishGame();
			}
			else
			{
				ATEffectAnimator.SetText(LocalizationMgr.GetMessage(11114));
				this.FinishGame();
			}
		}
	}

	/// <summary>
	/// No drain while the portal enter or exit animation is the current state.
	/// </summary>
	private bool checkNotReduceHpAnimation()
	{
		return !(this.curAniState == "PortalIn") && !(this.curAniState == "PortalOut");
	}

	public void FinishGame()
	{
		this.gameManager.OnEpisodeFinish(this);
	}

	/// <summary>
	/// Sends negative HP to the battle manager unless a skill, editor invincibility, tagging or the
	/// finish range blocks it. The AI is passed as the cause only for non-hunger damage. The return
	/// value is false on both paths.
	/// </summary>
	private bool Damaged(float amount, bool byHunger, bool drainReduce = false)
	{
		if (this.IsSkillActive() || this.invincibleEditorMode || this.tagging || ((ATBattleManager)BattleManager.Instance).IsFinish(30f))
		{
			return false;
		}
		this.bHunger = byHunger;
		BattleManager.Instance.UpdateHP(-amount, this, (!this.bHunger) ? this.m_ai : null, drainReduce);
		return false;
	}

	public void SetPet(ATPet pet)
	{
		this.m_pet = pet;
	}

	/// <summary>
	/// Stops, walks the character to the portal target over a distance equal to the z gap, hands
	/// control to the animator and locks input.
	/// </summary>
	public void OnEnteringPortal(Vector3 targetPos)
	{
		this.StopRunning();
		Vector3 position = this.GetPosition();
		this.Move(targetPos, Vector3.forward, Mathf.Abs(targetPos.z - position.z));
		this.SetControlledByAnimator(true);
		this.PlayAnimation("PortalIn", 0.2f, float.NegativeInfinity, -1);
		this.SetControllable(false);
	}

	/// <summary>
	/// Remembers where to return after a mode change. Except at game start, the point moves past
	/// the end of the current platform node plus 15 units; a missing node adds nothing for the node
	/// length.
	/// </summary>
	public void RememberCurPosbyEnterPortal(bool ingameStart)
	{
		TomInGameManager tomInGameManager = (TomInGameManager)InGameManager.Instance;
		PlatformNode node = DynamicPlatform.Instance.GetNode(tomInGameManager.GetPlatformCenter());
		float num = (!(node == null)) ? (node.GetMax().z - tomInGameManager.GetPlatformCenter().z) : 0f;
		this.rememberPos = tomInGameManager.GetPlatformCenter();
		if (!ingameStart)
		{
			this.rememberPos.z += num + 15f;
		}
		this.remember_ingamecenter = tomInGameManager.GetInGameCenter();
		this.remember_ingameRot = tomInGameManager.GetInGameRotation();
	}

	/// <summary>
	/// A zero rememberPos means nothing was stored and the call does nothing.
	/// </summary>
	public void ApplyRememberbyChangeMode()
	{
		if (this.rememberPos != Vector3.zero)
		{
			Vector3 pos = this.rememberPos;
			pos.y = 0f;
			this.SetPosition(pos);
			((TomInGameManager)InGameManager.Instance).SetInGameCenterReturnNormalMode(this.rememberPos, this.remember_ingamecenter, this.remember_ingameRot);
		}
	}

	/// <summary>
	/// Puts the runner on the ground, gives the animator control, locks input and hard-cuts to the
	/// exit animation.
	/// </summary>
	public void OnExitingFromPortal()
	{
		this.StopRunning();
		Vector3 position = this.GetPosition();
		position.y = 0f;
		this.SetPosition(position);
		this.SetControlledByAnimator(true);
		this.SetControllable(false);
		this.PlayAnimation("PortalOut", 0f, float.NegativeInfinity, -1);
	}

	/// <summary>
	/// Ends the portal sequence by returning control and restarting normal running.
	/// </summary>
	public void FinishPortalProcess()
	{
		this.SetControlledByAnimator(false);
		this.SetControllable(true);
		this.StartNormalRunning();
	}

	/// <summary>
	/// Scans every live item each frame. An item is taken when the probe end is within its radius
	/// (1, or 3 for portals) plus the probe radius; e.g. an item 1.4 away gives 0.4, below 0.6.
	/// During a tutorial, and for exit portals, an item is taken once the runner passes its z
	/// instead. Portals also need lane alignment. Per-type effects follow, and then the removal,
	/// effects and sounds.
	/// </summary>
	private void CheckItems(Vector3 start, Vector3 end, float radius)
	{
		if (this.IsDead())
		{
			return;
		}
		if (this.tagging)
		{
			return;
		}
		for (int i = 0; i < TomInGameItem.m_items.Count; i++)
		{
			TomInGameItem tomInGameItem = TomInGameItem.m_items[i];
			if (!(tomInGameItem == null) && tomInGameItem.IsActiveObject)
			{
				float num = (!tomInGameItem.IsPortal()) ? 1f : 3f;
				float num2 = Vector3.Distance(end, tomInGameItem.transform.position) - num;
				bool flag = RennoTro.MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() != null || tomInGameItem.m_type == TomInGameObject.TYPE.ExitPortal;
				bool flag2 = (!flag) ? (num2 < radius) : (tomInGameItem.GetPosition().z < this.GetPosition().z);
				if (flag2)
				{
					bool flag3 = flag;
					if (!flag)
					{
						if (tomInGameItem.IsPortal())
						{
							flag3 = this.CheckEnterPortal(tomInGameItem);
						}
						else
						{
							flag3 = true;
						}
					}
					int num3 = 0;
					if (flag3)
					{
						// num3 is the score the manager reports for the pickup, shown for Score
						// items.
						num3 = this.gameManager.OnGettingItem(tomInGameItem.GetID(), this);
					}
					// Disappear delay: portals and exit portals stay visible for 3 s, the rest
					// vanish after 0.1 s.
					float seconds = 0.1f;
					switch (tomInGameItem.m_type)
					{
					case TomInGameObject.TYPE.SkillItem:
						this.AttachEffect("FX_firering_get", 2f, this.GetAttachEffectPos());
						RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "RingItemGet");
						this.OnGettingCharacterChangingItem();
						break;
					case TomInGameObject.TYPE.EscapePortal:
					case TomInGameObject.TYPE.BattlePortal:
					case TomInGameObject.TYPE.RushPortal:
					case TomInGameObject.TYPE.EscapePortal_Big:
					case TomInGameObject.TYPE.BattlePortal_Big:
					case TomInGameObject.TYPE.RushPortal_Big:
					case TomInGameObject.TYPE.RandomPortal:
					case TomInGameObject.TYPE.RandomPortal_Big:
						// Entering a portal drops barren mode, locks input, cancels an active
						// skill, pauses abilities, removes the parachute and hands over to the
						// manager.
						if (flag3)
						{
							((ATBattleManager)BattleManager.Instance).SetBarrenEnvironment(false, false);
							this.SetControllable(false);
							if (this.IsSkillActive())
							{
								this.m_skill.Cancel();
							}
							base.OnPauseAbility(true, false);
							this.DetachPrachute();
							this.gameManager.OnEnteringPortal(tomInGameItem);
						}
						seconds = 3f;
						break;
					case TomInGameObject.TYPE.ExitPortal:
						if (this.m_controlMode != ATBattleManager.MODE.NORMAL)
						{
							this.StopRunning();
							this.gameManager.OnExitingFromPortal(tomInGameItem);
							seconds = 3f;
							RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "PortalExit");
						}
						break;
					case TomInGameObject.TYPE.Coin2:
					case TomInGameObject.TYPE.Coin1:
					{
						// Coins taken within 0.3 s of each other raise the sound pitch by 0.01 up
						// to 1.5; a longer gap resets it to 1. Example: 21 quick coins reach 1.2.
						bool flag4 = Time.time - this.coinPitchTimer < 0.3f;
						this.coinPitchTimer = Time.time;
						if (flag4)
						{
							this.coinPitch = Mathf.Min(this.coinPitch + 0.01f, 1.5f);
						}
						else
						{
							this.coinPitch = 1f;
						}
						Vector3 attachEffectPos = this.GetAttachEffectPos();
						if (this.IsSkillActive())
						{
							attachEffectPos = this.m_biped.localPosition;
						}
						RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "Coin", this.coinPitch);
						this.AttachEffect("FX_coin_gain", 0f, attachEffectPos);
						break;
					}
					case TomInGameObject.TYPE.SpeedUp:
					{
						// A speed-up item gives nothing while the skill is ready to launch.
						bool flag5 = false;
						if (this.m_skill != null && this.m_skill.IsExecutable())
						{
							flag5 = true;
						}
						if (!flag5)
						{
							RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "ItemSpecialGet");
							this.ApplyItemBuff(ItemTableMgr.Ability_Effect.SpeedUp, new ATInGameObjectAbility.Callback(this.SetSpeedUp), tomInGameItem.GetID(), true);
						}
						break;
					}
					case TomInGameObject.TYPE.Magnet:
						RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "ItemSpecialGet");
						this.ApplyItemBuff(ItemTableMgr.Ability_Effect.Magnet, new ATInGameObjectAbility.Callback(this.SetMagnet), tomInGameItem.GetID(), true);
						break;
					case TomInGameObject.TYPE.Food:
					case TomInGameObject.TYPE.Food1:
					case TomInGameObject.TYPE.Food2:
					case TomInGameObject.TYPE.Food3:
					{
						// Heal amount is the item's AddHp value plus the AddFoodHp buff bonus
						// computed from it.
						float num4 = this.gameManager.GetItemValue(tomInGameItem.GetID(), ItemTableMgr.Ability_Effect.AddHp);
						num4 += this.GetBaseBuffValue(ItemTableMgr.Ability_Effect.AddFoodHp, num4, true);
						((TomInGameManager)InGameManager.Instance).ShowHUDText(string.Format("Heal +{0}", num4), "Red");
						this.Heal(num4, 0);
						break;
					}
					case TomInGameObject.TYPE.Score:
						((TomInGameManager)InGameManager.Instance).ShowHUDText(string.Format("Score +{0}", num3), "Yellow");
						RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "InGameScoreGet");
						break;
					case TomInGameObject.TYPE.Rush:
						this.ApplyItemBuff(ItemTableMgr.Ability_Effect.Rush, new ATInGameObjectAbility.Callback(this.SetRush), tomInGameItem.GetID(), true);
						break;
					case TomInGameObject.TYPE.RandomBox:
					case TomInGameObject.TYPE.MysteryBox:
						break;
					case TomInGameObject.TYPE.Shoes:
						break;
					case TomInGameObject.TYPE.Jetpack:
						break;
					case TomInGameObject.TYPE.Spring:
						// Springs are not consumed here; OnGrounded starts the pogo jump when
						// landing on one.
						flag3 = false;
						break;
					case TomInGameObject.TYPE.DailyItem:
						this.gameManager.OnGettingLetter();
						break;
					case TomInGameObject.TYPE.WeeklyItem:
						break;
					case TomInGameObject.TYPE.CashItem:
						break;
					case TomInGameObject.TYPE.FlyingDoubleScore:
					case TomInGameObject.TYPE.DoubleScore:
						this.ApplyItemBuff(ItemTableMgr.Ability_Effect.DoubleScore, new ATInGameObjectAbility.Callback(this.SetDoubleScore), tomInGameItem.GetID(), false);
						break;
					case TomInGameObject.TYPE.FlyingItem:
					case TomInGameObject.TYPE.DoubleCoin:
						this.ApplyItemBuff(ItemTableMgr.Ability_Effect.DoubleCoin, new ATInGameObjectAbility.Callback(this.SetDoubleCoin), tomInGameItem.GetID(), false);
						break;
					}
					if (flag3)
					{
						// Bridges stay in place; other picked-up items are unparented and fade
						// out.
						if (tomInGameItem.m_type != TomInGameObject.TYPE.LeftBridge && tomInGameItem.m_type != TomInGameObject.TYPE.RightBridge && tomInGameItem.m_type != TomInGameObject.TYPE.MiniBridge)
						{
							tomInGameItem.transform.parent = null;
							tomInGameItem.Disappear(seconds);
						}
						if (tomInGameItem.m_type != TomInGameObject.TYPE.Coin1 && tomInGameItem.m_type != TomInGameObject.TYPE.Coin2)
						{
							Vector3 attachEffectPos2 = this.GetAttachEffectPos();
							if (this.IsSkillActive())
							{
								attachEffectPos2 = this.m_biped.localPosition;
							}
							this.AttachEffect("FX_giftset", 0f, attachEffectPos2);
						}
						if (tomInGameItem.m_type == TomInGameObject.TYPE.BattlePortal || tomInGameItem.m_type == TomInGameObject.TYPE.BattlePortal_Big)
						{
							RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "PortalShooting");
						}
						else if (tomInGameItem.m_type == TomInGameObject.TYPE.EscapePortal || tomInGameItem.m_type == TomInGameObject.TYPE.EscapePortal_Big)
						{
							RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "PortalChase");
						}
						else if (tomInGameItem.m_type != TomInGameObject.TYPE.Score && tomInGameItem.m_type != TomInGameObject.TYPE.Magnet && tomInGameItem.m_type != TomInGameObject.TYPE.SpeedUp && tomInGameItem.m_type != TomInGameObject.TYPE.SkillItem && tomInGameItem.m_type != TomInGameObject.TYPE.ExitPortal && tomInGameItem.m_type != TomInGameObject.TYPE.Spring && tomInGameItem.m_type != TomInGameObject.TYPE.Coin1 && tomInGameItem.m_type != TomInGameObject.TYPE.Coin2)
						{
							RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "ItemGet");
						}
					}
				}
				else if (this.isMagnetOn)
				{
					// Magnetised items are pulled to a point ahead of the runner by moveSpeed ×
					// 0.1, in the runner's local space.
					Vector3 localPos = base.transform.InverseTransformPoint(end);
					localPos.z += this.moveSpeed * 0.1f;
					if (this.isMagnetOn && num2 < this.magnetRange)
					{
						if (tomInGameItem.IsMagnetizable())
						{
							tomInGameItem.SetMagnetized(base.transform, localPos);
						}
					}
					else if (this.m_jumpType == JUMPTYPE.SHOES && tomInGameItem.IsMagnetizable())
					{
						Vector3 position = tomInGameItem.GetPosition();
						// During a shoes jump, items exactly in the runner's lane and below it,
						// within the probe radius in z, are pulled in.
						if (position.x == this.m_pos.x && position.y < this.m_pos.y && radius > Mathf.Abs(position.z - this.m_pos.z) - num)
						{
							tomInGameItem.SetMagnetized(base.transform, localPos);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Effect height is 1.5 × sphereRadius (0.9) for most characters, 0.6 for Jake and 0 for None.
	/// </summary>
	private Vector3 GetAttachEffectPos()
	{
		switch (this.characterType)
		{
		case TomRunnerController.Character.Finn:
		case TomRunnerController.Character.PB:
		case TomRunnerController.Character.Marceline:
			return Vector3.up * TomRunnerController.sphereRadius * 1.5f;
		case TomRunnerController.Character.Jake:
			return Vector3.up * TomRunnerController.sphereRadius;
		default:
			return Vector3.zero;
		}
	}

	/// <summary>
	/// True when the runner's x is within half a lane of the portal's x; e.g. lane width 2 and
	/// portal x 2 accept x between 1 and 3, exclusive.
	/// </summary>
	private bool CheckEnterPortal(TomInGameItem item)
	{
		float x = item.GetPosition().x;
		float num = DynamicPlatform.widthPerLine / 2f;
		return x + num > this.GetPosition().x && x - num < this.GetPosition().x;
	}

	/// <summary>
	/// Being destroyed by an action turns any jump into free fall.
	/// </summary>
	protected override void OnDestroyedByAction(Tangent.Game.Action cause)
	{
		base.OnDestroyedByAction(cause);
		this.CancelJump();
	}

	/// <summary>
	/// Editor-only drawing: green normals for the stored forward hits, blue lines for queued rays
	/// and wire spheres at both ends of the last ray.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.color = Color.green;
		foreach (RaycastHit current in this.m_forwardHits)
		{
			Gizmos.DrawLine(current.point, current.point + current.normal * 5f);
		}
		Gizmos.color = Color.blue;
		for (int i = 0; i < this.m_rayQueue.Count; i++)
		{
			Line line = this.m_rayQueue[i];
			Gizmos.DrawLine(line.start, line.end);
			if (i == this.m_rayQueue.Count - 1)
			{
				Gizmos.DrawWireSphere(line.start, line.radius);
				Gizmos.DrawWireSphere(line.end, line.radius);
			}
		}
	}

	public void AddExplosionEffect()
	{
		this.AttachEffect("FX_Smoke_explosion", 5f, Vector3.up * TomRunnerController.sphereRadius);
	}

	/// <summary>
	/// Front collisions count only for the main character, outside every invincibility mode and
	/// jetpack flight, and not from the same object twice in a row.
	/// </summary>
	private bool checkFrontCollision(InGameObject target)
	{
		if (!this.isMainCharacter)
		{
			return false;
		}
		if (this.invincibleButCanReduceHPByTime)
		{
			return false;
		}
		if (this.invincibleEditorMode)
		{
			return false;
		}
		if (this.invincibleByRevival)
		{
			return false;
		}
		if (this.m_movingType == MOVING_TYPE.JETPACK)
		{
			return false;
		}
		if (this.m_prevCollidedObject == target)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Resolves a head-on hit in priority order. Skill, invincibility or rush knock the obstacle
	/// away and remember it. Bump invincibility ignores it. Riding a board blows up the area and
	/// ends the ride instead of dealing damage. Otherwise the camera shakes (harder for a moving
	/// bus), the task manager is told and damage is applied. Only the last case returns FRONT.
	/// </summary>
	private TomRunnerController.COLLISION_DIRECTION FrontCollision(Transform target)
	{
		ATInGameObject atinGameObject = ATInGameObject.GetATInGameObject(target);
		bool flag = this.checkFrontCollision(atinGameObject);
		if (!flag)
		{
			return TomRunnerController.COLLISION_DIRECTION.NONE;
		}
		if (this.IsSkillActive() || this.invincible || this.isRush)
		{
			TomInGameObject tomInGameObject = TomInGameObject.GetTomInGameObject(target);
			this.m_prevCollidedObject = atinGameObject;
			if (tomInGameObject != null)
			{
				tomInGameObject.AddForceAtPosition(2000f, base.transform.position, 0.001f);
				RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "Crush_Object");
			}
			return TomRunnerController.COLLISION_DIRECTION.NONE;
		}
		if (this.isBumpInvincible)
		{
			return TomRunnerController.COLLISION_DIRECTION.NONE;
		}
		if (this.isBoarding)
		{
			this.platform.Blowup(base.transform.position, 100f, 5000f);
			RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "Crush");
			this.AddExplosionEffect();
			this.gameManager.CancelRide();
			return TomRunnerController.COLLISION_DIRECTION.NONE;
		}
		this.PlayCollisionSound();
		Bus bus = Bus.CheckIfBus(target);
		bool flag2 = bus != null && bus.GetSpeed() != 0f;
		this.gameManager.ShakeCamera(0.3f, flag2 ? (Vector3.one * 0.1f) : (Vector3.one * 0.05f));
		if (this.isMainCharacter && atinGameObject != null && atinGameObject != this.m_prevCollidedObject)
		{
			TomInGameObject.TYPE type = TomInGameObject.GetType(atinGameObject);
			this.gameManager.NotifyTaskManager_OnBump(type, atinGameObject.GetID());
		}
		this.GetDamagedBy(atinGameObject);
		return TomRunnerController.COLLISION_DIRECTION.FRONT;
	}

	/// <summary>
	/// Covers revival, bump, item invincibility, tagging and drain-only invincibility; skill, rush
	/// and editor mode are handled separately by CheckInvincibleState.
	/// </summary>
	public bool isInvincible
	{
		get
		{
			return this.invincibleByRevival || this.isBumpInvincible || this.invincible || this.tagging || this.invincibleButCanReduceHPByTime;
		}
	}

	public override void DotDamage(float executionTime, float repeatingTime, float damage)
	{
		if (!this.isInvincible)
		{
			base.DotDamage(executionTime, repeatingTime, damage);
		}
	}

	/// <summary>
	/// Damage from a collision or attack. The same object in a row, invincibility and bump
	/// invincibility are skipped. An active shield absorbs the hit and grants 1 s of bump
	/// invincibility. In CHASE mode an electric wave's group can hit only once, and some wave kinds
	/// miss a rolling runner. Damage is attack minus defense, reduced by the crush buff outside
	/// BATTLE and CHASE. Returns true only when the damage path completes.
	/// </summary>
	public bool GetDamagedBy(InGameObject what)
	{
		float num = 0f;
		if (what != this.m_prevCollidedObject)
		{
			if (!this.isInvincible)
			{
				if (!this.invincibleEditorMode)
				{
					if (!this.isBumpInvincible)
					{
						this.m_prevCollidedObject = what;
						this.gameManager.OnCharacterDamageEvent(this, what);
						if (this.isProtect)
						{
							this.CancelBuff(ItemTableMgr.Ability_Effect.GetShieldPoint, true);
							this.SetBumpInvincibleTime(1f);
						}
						else
						{
							// A pending shield buff effect blocks the hit and plays the break
							// effect without damage.
							bool flag = this.CheckBuffEffect(ItemTableMgr.Ability_Effect.GetShieldPoint);
							if (!flag)
							{
								if (what != null)
								{
									ATBattleManager.MODE controlMode = this.m_controlMode;
									if (controlMode != ATBattleManager.MODE.BATTLE)
									{
										if (controlMode != ATBattleManager.MODE.CHASE)
										{
											num = what.GetAttack() - this.GetDefense();
											num -= this.GetBaseBuffValue(ItemTableMgr.Ability_Effect.AddReduceCrushDamage, num, false);
										}
										else
										{
											ATElectricWave atelectricWave = what as ATElectricWave;
											if (atelectricWave != null)
											{
												// A wave from the same group as the previous hit is
												// ignored, so one wave damages at most once.
												if (atelectricWave.GetGroupId() != this.m_prevCooliderGroupId)
												{
													this.m_prevCooliderGroupId = atelectricWave.GetGroupId();
												}
												else
												{
													return false;
												}
												if (atelectricWave.GetMoveType() == ATElectricWave.MyAI.MoveType.HOR_DOUBLESTATIC && this.rolling)
												{
													return false;
												}
												if (atelectricWave.GetMoveType() == ATElectricWave.MyAI.MoveType.BIGICEBALL && this.rolling && this.GetPosition().x != 0f)
												{
													return false;
												}
												this.CheckChaseBump();
											}
											num = what.GetAttack() - this.GetDefense();
										}
									}
									else
									{
										num = what.GetAttack() - this.GetDefense();
									}
								}
								// Non-positive damage, e.g. defense above attack, does nothing.
								if (num > 0f)
								{
									this.Damaged(num, false, false);
								}
								// After a hit in NORMAL mode the runner gets the configured bump
								// invincibility if it is above 0 and the runner is still alive.
								if (this.m_controlMode == ATBattleManager.MODE.NORMAL && this.GetHP() > 0f)
								{
									float configData = RennoTro.MonoSingleton<ConfigTableMgr>.instance.GetConfigData("BumpInvincibleTime");
									if (configData > 0f)
									{
										this.SetBumpInvincibleTime(configData);
									}
								}
								return true;
							}
							this.BreakShield();
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// CRASHED hides the shadow and keeps the body at the manager's bump point for 3 s with a
	/// random offset (up to 0.25) and a random roll. ATTACKED and HUNGER step back 1 unit, play
	/// their animation without a vehicle prefix and wait 4 or 5 s.
	/// </summary>
	protected IEnumerator ProcessDeathAni(TomRunnerController.DEATH_TYPE deathType)
	{
		this.PlayAnimation("blank", 0.2f, float.NegativeInfinity, -1);
		if (deathType == TomRunnerController.DEATH_TYPE.CRASHED)
		{
			if (this.m_shadow)
			{
				this.m_shadow.SetActive(false);
			}
			RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "Squash");
			this.PlayAnimationWithoutMovingType("bumpwall", 0.2f, float.NegativeInfinity, -1);
			ATEffectAnimator.FlyToCamera();
			float flyingTime = Time.time + 3f;
			Vector3 posOffset = UnityEngine.Random.insideUnitSphere * 0.25f;
			posOffset.y = 0f;
			float zRot = UnityEngine.Random.Range(0f, 180f);
			while (Time.time < flyingTime)
			{
				base.transform.position = this.gameManager.m_bumpPosition.TransformPoint(posOffset);
				base.transform.rotation = this.gameManager.m_bumpPosition.rotation * Quaternion.AngleAxis(zRot, Vector3.forward);
				yield return 0;
			}
			yield break;
		}
		if (deathType == TomRunnerController.DEATH_TYPE.ATTACKED)
		{
			this.m_pos.z -= 1f;
			this.PlayAnimationWithoutMovingType("object_fail", 0.2f, float.NegativeInfinity, -1);
			yield return new WaitForSeconds(4f);
			yield break;
		}
		if (deathType == TomRunnerController.DEATH_TYPE.HUNGER)
		{
			this.m_pos.z -= 1f;
			this.PlayAnimationWithoutMovingType("Timeover", 0.2f, float.NegativeInfinity, -1);
			yield return new WaitForSeconds(5f);
			yield break;
		}
		yield break;
	}

	public void SetControlledByAnimator(bool b)
	{
		this.m_controlledByAnimator = b;
	}

	/// <summary>
	/// Gravity applies except on a jetpack, during a pogo, under animator control or during a
	/// skill.
	/// </summary>
	private bool m_applyGravity
	{
		get
		{
			return this.m_movingType != MOVING_TYPE.JETPACK && this.m_jumpType != JUMPTYPE.POGO && !this.m_controlledByAnimator && !this.IsSkillActive();
		}
	}

	/// <summary>
	/// Integrates vertical speed. Reaching 0 while jumping marks the apex, landing ends the jump,
	/// gliding falls at 10% gravity and a pogo descent at half gravity. A jetpack instead moves
	/// toward its target height at 5× the remaining gap: with a 2-unit gap and a 1000 × dt step
	/// large enough, the speed is 10.
	/// </summary>
	private void UpdateVerticalSpeed(float deltaTime)
	{
		if (this.m_applyGravity)
		{
			if (this.isControllable)
			{
				if (this.isJumping && !this.jumpingReachedApex && (double)this.m_verticalSpeed <= 0.0)
				{
					this.jumpingReachedApex = true;
				}
				if (this.isGrounded && this.m_verticalSpeed <= 0f)
				{
					this.m_verticalSpeed = 0f;
					if (this.isJumping)
					{
						this.SetJump(JUMPTYPE.NONE);
						this.OnJustGrounded();
					}
				}
				else if (this.glidingEnabled && this.m_verticalSpeed < 0f && !this.rolling)
				{
					this.gliding = true;
					this.m_verticalSpeed -= TomInGameManager.ingameSetting.gravityScale * 0.1f * deltaTime;
				}
				else if (this.m_prevjumpType == JUMPTYPE.POGO && this.m_jumpType == JUMPTYPE.PARAGLIDE)
				{
					this.m_verticalSpeed -= TomInGameManager.ingameSetting.gravityScale / 2f * deltaTime;
				}
				else
				{
					this.m_verticalSpeed -= TomInGameManager.ingameSetting.gravityScale * deltaTime;
				}
			}
		}
		else if (this.m_movingType == MOVING_TYPE.JETPACK)
		{
			float jetpackJumpHeight = TomInGameManager.ingameSetting.jetpackJumpHeight;
			this.m_verticalSpeed = Mathf.MoveTowards(0f, jetpackJumpHeight - this.m_pos.y, 1000f * deltaTime) * 5f;
		}
		else
		{
			this.m_verticalSpeed = 0f;
		}
	}

	public TomRunnerController.JUMPTYPE GetJumpType()
	{
		return this.m_jumpType;
	}

	public TomRunnerController.JUMPTYPE GetPrevJumpType()
	{
		return this.m_prevjumpType;
	}

	private bool isJumping
	{
		get
		{
			return this.m_jumpType != JUMPTYPE.NONE;
		}
	}

	private void CancelJump()
	{
		this.SetJump(JUMPTYPE.FREEFALL);
	}

	/// <summary>
	/// Widens the field of view when the main character enters POGO and restores it on leaving.
	/// Every call records the start time and position and keeps the old type as the previous one,
	/// which the pogo descent logic reads.
	/// </summary>
	private void SetJumpType(TomRunnerController.JUMPTYPE t)
	{
		if (this.isMainCharacter)
		{
			if (this.m_jumpType == JUMPTYPE.POGO && t != JUMPTYPE.POGO)
			{
				ATEffectAnimator.WideFOV(false);
			}
			else if (t == JUMPTYPE.POGO && this.m_jumpType != JUMPTYPE.POGO)
			{
				ATEffectAnimator.WideFOV(true);
			}
		}
		this.jumpStartTime = Time.time;
		this.jumpStartPosition = this.m_pos;
		this.m_prevjumpType = this.m_jumpType;
		this.m_jumpType = t;
	}

	/// <summary>
	/// Ignored on a jetpack. Any jump except FREEFALL cancels rolling. NORMAL computes a launch
	/// speed for jumpHeight, while SHOES and POGO zero it because curves drive the height. Ending a
	/// jump (NONE) removes the parachute and resumes the run animation if moving on the ground. The
	/// pending jump press is cleared once a jump starts.
	/// </summary>
	private void SetJump(TomRunnerController.JUMPTYPE type)
	{
		if (this.m_movingType == MOVING_TYPE.JETPACK)
		{
			return;
		}
		this.SetJumpType(type);
		if (this.isJumping)
		{
			if (this.m_jumpType != JUMPTYPE.FREEFALL)
			{
				this.lastRollTime = 0f;
				this.rolling = false;
			}
			switch (type)
			{
			case JUMPTYPE.NORMAL:
				if (this.curMultiJumpCount <= 1)
				{
					// Random.Range(1, 3) picks jump1 or jump2; later multi-jumps hard-cut to
					// jump3.
					this.PlayAnimation("jump" + UnityEngine.Random.Range(1, 3), 0.2f, float.NegativeInfinity, -1);
					this.CreateEffect("FX_jump_smoke", 1f);
				}
				else
				{
					this.PlayAnimation("jump3", 0f, float.NegativeInfinity, -1);
				}
				{
					float num = TomInGameManager.ingameSetting.jumpHeight;
					this.m_verticalSpeed = TomRunnerController.CalculateJumpVerticalSpeed(num);
					if (this.isMainCharacter)
					{
						this.gameManager.NotifyTaskManager_OnJump(this.m_sideMoveData.GetTarget());
					}
					break;
				}
			case JUMPTYPE.SHOES:
				this.PlayAnimation("jump" + UnityEngine.Random.Range(1, 5), 0.2f, float.NegativeInfinity, -1);
				this.m_verticalSpeed = 0f;
				break;
			case JUMPTYPE.POGO:
				this.PlayAnimation("super_jump", 0.2f, float.NegativeInfinity, -1);
				this.m_verticalSpeed = 0f;
				break;
			case JUMPTYPE.PARAGLIDE:
				if (this.m_prevjumpType == JUMPTYPE.POGO)
				{
					this.AttachParachute();
				}
				else
				{
					this.PlayAnimation("jumping1", 0.2f, float.NegativeInfinity, -1);
				}
				break;
			}
			if (this.isMainCharacter)
			{
				switch (type)
				{
				case JUMPTYPE.NORMAL:
					if (this.isBoarding)
					{
						RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "BikeJump");
					}
					else
					{
						RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "Jump");
					}
					break;
				case JUMPTYPE.SHOES:
					if (this.isShoesOn)
					{
						RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "ShoesJump");
					}
					break;
				}
				if (type == JUMPTYPE.NORMAL || type == JUMPTYPE.SHOES)
				{
					// Only normal and shoes jumps by the main character start jump-over tracking.
					this.jumpData.StartJump(this.m_footholdObject, this.m_pos);
				}
			}
			this.jumpingReachedApex = false;
			this.lastJumpTime = Time.time;
			this.lastJumpStartHeight = base.transform.position.y;
			this.lastJumpButtonTime = -10f;
		}
		else
		{
			this.DetachPrachute();
			if (!this.IsDead() && this.moveSpeed != 0f && !this.rolling && this.isGrounded)
			{
				this.PlayAnimation("run", 0.2f, float.NegativeInfinity, -1);
			}
		}
	}

	private int maxMultiJumpCount
	{
		get
		{
			// Two jumps on a vehicle that allows double jump or while a DoubleJump ability runs,
			// otherwise one.
			bool flag = this.IsExecutingAbility(ItemTableMgr.Ability_Effect.DoubleJump);
			return ((this.isBoarding && this.gameManager.CanCurrentVehicleDoubleJump()) || flag) ? 2 : 1;
		}
	}

	/// <summary>
	/// Uses a buffered jump press. It needs jumpRepeatTime since the last jump and either footing
	/// or a started multi-jump with jumps left. Example with a limit of 2: the ground jump makes
	/// the count 1, and an air press raises it to 2 and notifies the DoubleJump buff.
	/// </summary>
	private void ApplyJumping()
	{
		if (this.lastJumpTime + this.jumpRepeatTime > Time.time)
		{
			return;
		}
		if (this.isGrounded || (this.doubleJumpEnabled && this.curMultiJumpCount != 0 && this.curMultiJumpCount < this.maxMultiJumpCount))
		{
			if (Time.time < this.lastJumpButtonTime + this.jumpTimeout)
			{
				this.curMultiJumpCount++;
				if (this.doubleJumpEnabled && this.curMultiJumpCount == this.maxMultiJumpCount)
				{
					this.NotifyBuff(ItemTableMgr.Ability_Effect.DoubleJump);
				}
				this.SetJump(JUMPTYPE.NORMAL);
			}
		}
	}

	/// <summary>
	/// Ends a roll after rollingDuration, or starts one when a roll press is still buffered.
	/// </summary>
	private void ApplyRolling()
	{
		if (this.rolling)
		{
			if (this.lastRollTime + TomInGameManager.ingameSetting.rollingDuration < Time.time)
			{
				this.SetRoll(false);
			}
		}
		else if (Time.time < this.lastRollButtonTime + this.jumpTimeout)
		{
			this.SetRoll(true);
		}
	}

	/// <summary>
	/// Launch speed v = sqrt(2 × g × h); e.g. h = 4 and g = 20 give sqrt(160) ≈ 12.65.
	/// </summary>
	private static float CalculateJumpVerticalSpeed(float targetJumpHeight)
	{
		return Mathf.Sqrt(2f * targetJumpHeight * TomInGameManager.ingameSetting.gravityScale);
	}

	/// <summary>
	/// Up and down time of a normal jump, 2v / g; with the numbers above, about 1.26 s.
	/// </summary>
	public static float CalculateJumpDuration()
	{
		return TomRunnerController.CalculateJumpVerticalSpeed(TomInGameManager.ingameSetting.jumpHeight) / TomInGameManager.ingameSetting.gravityScale * 2f;
	}

	/// <summary>
	/// Starting a roll allows an immediate jump, clears the roll press and removes the parachute. A
	/// roll started mid-jump forces a fast drop (1.5 × gravity × rollSpeedFactor) and turns the
	/// jump into free fall. Ending a roll plays the end animation.
	/// </summary>
	private void SetRoll(bool start)
	{
		this.rolling = start;
		if (start)
		{
			this.lastJumpTime = 0f;
			if (this.isMainCharacter)
			{
				if (this.isBoarding)
				{
					RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "BikeRoll");
				}
				else
				{
					RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "Roll");
				}
				this.gameManager.NotifyTaskManager_OnRoll(this.m_sideMoveData.GetTarget());
			}
			this.smashing = false;
			this.PlayAnimation("tumble_start", 0.2f, float.NegativeInfinity, -1);
			if (this.isBoarding)
			{
				this.AttachEffect("FX_Bike_Sliding", 2f, default(Vector3));
			}
			this.DetachPrachute();
			this.lastRollTime = Time.time;
			this.lastRollButtonTime = -10f;
			if (this.isJumping)
			{
				this.m_verticalSpeed = -TomInGameManager.ingameSetting.gravityScale * 1.5f * this.rollSpeedFactor;
				this.CancelJump();
			}
			this.gliding = false;
		}
		else
		{
			this.smashing = false;
			this.PlayAnimation("tumbling_end", 0.25f, float.NegativeInfinity, -1);
			this.lastRollTime = -1f;
		}
	}

	/// <summary>
	/// Up and down input needs Running, control, not near the finish, no active skill and no BATTLE
	/// mode. A jetpack blocks only down.
	/// </summary>
	private bool IsControlAbleUpDown(bool up = false)
	{
		bool flag = this.m_movingType != MOVING_TYPE.JETPACK;
		bool flag2 = ((ATBattleManager)BattleManager.Instance).IsFinish(40f);
		if (!this.running)
		{
			return false;
		}
		if (!up && !flag)
		{
			return false;
		}
		if (!this.isControllable)
		{
			return false;
		}
		if (flag2)
		{
			return false;
		}
		if (this.IsSkillActive())
		{
			return false;
		}
		if (this.m_controlMode == ATBattleManager.MODE.BATTLE)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Records the press time for ApplyRolling and counts the input.
	/// </summary>
	public void Down()
	{
		if (this.IsControlAbleUpDown(false))
		{
			this.lastRollButtonTime = Time.time;
			((ATBattleManager)BattleManager.Instance).AddInputCount(TomInGameInputManager.InputType.Down);
		}
	}

	/// <summary>
	/// Records the press time for ApplyJumping and counts the input.
	/// </summary>
	public void Up()
	{
		if (this.IsControlAbleUpDown(true))
		{
			this.lastJumpButtonTime = Time.time;
			((ATBattleManager)BattleManager.Instance).AddInputCount(TomInGameInputManager.InputType.Up);
		}
	}

	private void PlaySidestepSound()
	{
		if (this.isMainCharacter)
		{
			if (this.isBoarding)
			{
				RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "BikeSidestep");
			}
			else
			{
				RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "Sidestep");
			}
		}
	}

	/// <summary>
	/// Forwards the drag offset only while running with drag movement enabled.
	/// </summary>
	public void MoveOffset(Vector3 offset)
	{
		if (this.running && this.m_dragMove.IsEnable())
		{
			this.m_dragMove.MoveOffset(offset);
		}
	}

	/// <summary>
	/// Rounds the side target to the nearest lane multiple; e.g. width 2 and target 2.7 give 2.
	/// </summary>
	private void MoveToNearestLine()
	{
		float target = this.m_sideMoveData.GetTarget();
		target = Mathf.Round(target / DynamicPlatform.widthPerLine) * DynamicPlatform.widthPerLine;
		this.m_sideMoveData.Move(target, this.sidestepSpeed);
	}

	/// <summary>
	/// Steps one lane from the current side target, so quick presses add up. Direction is mirrored
	/// when the camera faces the other way. The target is clamped to the track and rounded to a
	/// lane. The animation depends on skill, jump and pogo state, and no animation is played during
	/// a pogo. A sidestep ends a roll.
	/// </summary>
	public void HorMove(bool left)
	{
		if (!this.running)
		{
			return;
		}
		if (!this.isControllable)
		{
			return;
		}
		if (this.m_dragMove.IsEnable())
		{
			return;
		}
		if (Vector3.Dot(TomInGameCamera.Instance.m_camera.transform.right, this.gameManager.GetInGameRight()) < 0f)
		{
			left = !left;
		}
		string state = null;
		float num = this.m_sideMoveData.GetTarget();
		if (left)
		{
			num -= DynamicPlatform.widthPerLine;
			if (!this.IsSkillActive())
			{
				if (this.isJumping && this.m_prevjumpType == TomRunnerController.JUMPTYPE.POGO && this.m_jumpType == TomRunnerController.JUMPTYPE.PARAGLIDE)
				{
					state = "super_jump_fall_left";
				}
				else if (this.isJumping)
				{
					state = "jump_leftmove";
				}
				else
				{
					state = "leftmove";
				}
			}
			else
			{
				state = "ActiveSkill_move_left";
			}
		}
		else
		{
			num += DynamicPlatform.widthPerLine;
			if (this.IsSkillActive())
			{
				state = "ActiveSkill_move_right";
			}
			else if (this.isJumping && this.m_prevjumpType == TomRunnerController.JUMPTYPE.POGO && this.m_jumpType == TomRunnerController.JUMPTYPE.PARAGLIDE)
			{
				state = "super_jump_fall_right";
			}
			else if (this.isJumping && this.m_jumpType != TomRunnerController.JUMPTYPE.POGO)
			{
				state = "jump_rightmove";
			}
			else
			{
				state = "rightmove";
			}
		}
		if (this.m_jumpType != TomRunnerController.JUMPTYPE.POGO)
		{
			this.PlayAnimationFromStart(state);
		}
		this.PlaySidestepSound();
		num = Mathf.Clamp(num, DynamicPlatform.minX, DynamicPlatform.maxX);
		num = Mathf.Round(num / DynamicPlatform.widthPerLine) * DynamicPlatform.widthPerLine;
		this.m_sideMoveData.Move(num, this.sidestepSpeed);
		if (this.rolling)
		{
			this.SetRoll(false);
		}
		((ATBattleManager)BattleManager.Instance).AddInputCount((!left) ? TomInGameInputManager.InputType.Right : TomInGameInputManager.InputType.Left);
	}

	private bool isBoarding
	{
		get
		{
			return this.m_movingTypeOn[1];
		}
	}

	public void RideBoard(bool on)
	{
		RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "ItemGet");
		this.SetMovingType(MOVING_TYPE.BOARD, on, 0f);
	}

	/// <summary>
	/// Only on foot or on shoes can the character try to ride.
	/// </summary>
	public void TryRide()
	{
		if (this.m_movingType == MOVING_TYPE.FOOT || this.m_movingType == MOVING_TYPE.SHOES)
		{
			this.gameManager.TryRide();
		}
	}

	public void LookAWhile(Vector3 pos)
	{
	}

	public override void Anim_FootstepCallback(int index)
	{
		this.gameManager.ShakeCamera(0.1f, Vector3.one * 0.3f);
	}

	/// <summary>
	/// Debug keys: v toggles editor invincibility, c toggles invincibility that still drains HP
	/// over time.
	/// </summary>
	public void ControlKeyCodeFunction(string input)
	{
		if (input == "v")
		{
			this.SetInvincibleEditorMode(!this.invincibleEditorMode);
		}
		if (input == "c")
		{
			this.invincibleButCanReduceHPByTime = !this.invincibleButCanReduceHPByTime;
		}
	}

	private void CheckChaseBump()
	{
		this.AttachEffect("fx_10_02_ice_beam_hit", 1f, Vector3.up * TomRunnerController.sphereRadius * 1.5f);
	}

	/// <summary>
	/// In CHASE mode the first hostile object is treated as the ATIceKing and re-initialised.
	/// </summary>
	private void InitChaseMode()
	{
		if (this.m_controlMode == ATBattleManager.MODE.CHASE)
		{
			List<InGameObject> hostileObjects = BattleManager.Instance.GetHostileObjects(this);
			if (hostileObjects.Count != 0)
			{
				ATIceKing aticeKing = (ATIceKing)hostileObjects[0];
				aticeKing.InitIceKing();
			}
		}
	}

	/// <summary>
	/// Loads the portal row (id 0 clears it), puts the runner in the centre lane, grants 2 s of
	/// invincibility except at game start, and cancels speed and invincibility abilities.
	/// </summary>
	public void SetChangeMode(int portalsystemId, bool ingamestart)
	{
		PortalChangeSystemInfo data = null;
		if (portalsystemId != 0)
		{
			data = RennoTro.MonoSingleton<PortalChangeSystemTableMgr>.instance.GetPortalChangeSystemData(portalsystemId);
		}
		this.SetPortalSystemData(data);
		Vector3 position = this.GetPosition();
		position.x = 0f;
		this.SetPosition(position);
		if (!ingamestart)
		{
			this.SetInvincibleTime(2f);
		}
		this.SetColor(Color.white, 0f);
		this.DetachPrachute();
		this.CancelAbility();
	}

	public void CancelAbility()
	{
		this.CancelSkill();
		this.CancelBuff(ItemTableMgr.Ability_Effect.SpeedUp, false);
		this.CancelBuff(ItemTableMgr.Ability_Effect.AddRush, false);
		this.CancelBuff(ItemTableMgr.Ability_Effect.Rush, false);
		this.CancelBuff(ItemTableMgr.Ability_Effect.Invincible, false);
		this.ResetInvincibleTime();
	}

	public void SetAvoidBulletGroupId(int id)
	{
		this.chaseModeAvoidBulletGroupId = id;
	}

	public int GetAvoidBulletGroupId()
	{
		return this.chaseModeAvoidBulletGroupId;
	}

	public float GetTagCoolTime()
	{
		return this.skillCooltime;
	}

	public float GetPlayerSightRange()
	{
		return this.GetPosition().z + InGameLightManager.cameraFar;
	}

	public void SetPortalSystemData(PortalChangeSystemInfo data)
	{
		this.GetParameter().SetPortalSystemData(data);
	}

	public PortalChangeSystemTableMgr.Type GetPortalSystemType()
	{
		return this.GetParameter().GetPortalSystemType();
	}

	/// <summary>
	/// None and Fixed use the real HP; every other portal type uses the virtual HP.
	/// </summary>
	private bool IsPortalSystemAbility()
	{
		return this.GetParameter().GetPortalSystemType() != PortalChangeSystemTableMgr.Type.None && this.GetParameter().GetPortalSystemType() != PortalChangeSystemTableMgr.Type.Fixed;
	}

	/// <summary>
	/// In portal ability mode this is the row's drain. Otherwise it is the base drain plus the
	/// episode's day or night drain plus the stage's extra drain.
	/// </summary>
	public override float GetReduceHP()
	{
		if (this.IsPortalSystemAbility())
		{
			return this.GetParameter().GetvirtualHpDrainPerSec();
		}
		return this.GetBaseReduceHP() + (float)((!this.IsDay()) ? this.nightReduceHpSpeed : this.dayReduceHpSpeed) + ((ATBattleManager)BattleManager.Instance).GetStageHpr();
	}

	/// <summary>
	/// Writes go to virtual or base HP depending on the portal type; a dead character's HP is never
	/// changed.
	/// </summary>
	public override void SetHP(float h)
	{
		if (this.IsDead())
		{
			return;
		}
		if (this.IsPortalSystemAbility())
		{
			this.GetParameter().SetVirtualHp(h);
		}
		else
		{
			base.SetHP(h);
		}
	}

	public override float GetHP()
	{
		if (this.IsPortalSystemAbility())
		{
			return this.GetParameter().GetVirtualHp();
		}
		return this.GetBaseHP();
	}

	public override float GetMaxHP()
	{
		if (this.IsPortalSystemAbility())
		{
			return this.GetParameter().GetVirtualMaxHp();
		}
		return this.GetBaseMaxHP();
	}

	/// <summary>
	/// Drain reduced by the AddReduceHPSpeed buff value computed from the drain itself.
	/// </summary>
	public float GetBaseReduceHP()
	{
		return this.GetParameter().GetHPDrainPerSec() - base.GetBaseBuffValue(ItemTableMgr.Ability_Effect.AddReduceHPSpeed, this.GetParameter().GetHPDrainPerSec(), false);
	}

	public float GetBaseHP()
	{
		return base.GetHP();
	}

	public float GetBaseMaxHP()
	{
		return base.GetMaxHP();
	}

	/// <summary>
	/// Outside NORMAL mode the bar scale is 1. In NORMAL mode it counts the main character's HP
	/// ability rows whose Value2 does not exceed max HP, stopping at the first larger one, and
	/// takes 40% + 2% per counted row; e.g. 5 rows give 0.50. Item 300001 in use adds its first
	/// enhance value × 0.00001. The result is capped at 1.
	/// </summary>
	public float GetNomalizedPercent(bool IsAttachBooster = true)
	{
		float maxHP = this.GetMaxHP();
		float num = 1f;
		if (this.m_controlMode == ATBattleManager.MODE.NORMAL)
		{
			TomRunnerController mainCharacter = ((TomInGameManager)InGameManager.Instance).GetMainCharacter();
			List<ItemAbilityInfo> listItemAbility = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(mainCharacter.GetID()).ListItemAbility;
			ItemAbilityInfo itemAbilityInfo = listItemAbility.Find((ItemAbilityInfo item) => item.AbilityId == 1);
			List<ItemAbilityValueInfo> list = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemAbilityValueTable()[itemAbilityInfo.ItemAbilityId];
			int num2 = 0;
			foreach (ItemAbilityValueInfo current in list)
			{
				if ((float)current.Value2 > maxHP)
				{
					break;
				}
				num2++;
			}
			num = TangentFramework.Utils.RoundValue((40 + num2 * 2) * 0.01f, 2);
			if (RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.GetUseItemInfo(300001) != null && IsAttachBooster)
			{
				num += TangentFramework.Utils.RoundValue(RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemAbilityData(300001)[0].ListItemAbilityEnhanceValue[0].Value2 * 1E-05f, 2);
			}
			if (num > 1f)
			{
				num = 1f;
			}
		}
		return num;
	}

	/// <summary>
	/// HP ratio times the bar scale; e.g. 50/100 at 0.5 gives 0.25. A max of 0 gives 0.
	/// </summary>
	public override float GetNormalizedHP()
	{
		float maxHP = this.GetMaxHP();
		if (maxHP != 0f)
		{
			return this.GetHP() / maxHP * this.GetNomalizedPercent(true);
		}
		return 0f;
	}

	public float GetNormalizeNotUsePercentHP()
	{
		float maxHP = this.GetMaxHP();
		if (maxHP != 0f)
		{
			return this.GetHP() / maxHP;
		}
		return 0f;
	}

	/// <summary>
	/// Losses fire the Behavior_Crash condition. While a shield is up, the shield buff is cancelled
	/// instead of the offset being applied.
	/// </summary>
	public override void AddHPInternal(float offset, Tangent.Game.Action cause)
	{
		if (offset < 0f)
		{
			this.NotifyConditionBuff(ItemTableMgr.Ability_TriggerCondition.Behavior_Crash);
		}
		if (this.isProtect)
		{
			this.CancelBuff(ItemTableMgr.Ability_Effect.GetShieldPoint, true);
		}
		else
		{
			base.AddHPInternal(offset, cause);
		}
	}

	/// <summary>
	/// With any portal type set, HP is clamped to 0 through max and written through SetHP.
	/// </summary>
	public override void AddHP(float offset)
	{
		if (this.GetParameter().GetPortalSystemType() != PortalChangeSystemTableMgr.Type.None)
		{
			this.SetHP(Mathf.Clamp(this.GetHP() + offset, 0f, this.GetMaxHP()));
		}
		else
		{
			base.AddHP(offset);
		}
	}

	public override bool IsDead()
	{
		if (this.IsPortalSystemAbility())
		{
			return this.GetHP() <= 0f;
		}
		return base.IsDead();
	}

	public bool IsRevive()
	{
		return this.IsDead() && this.GetParameter().GetPortalSystemType() != PortalChangeSystemTableMgr.Type.None;
	}

	/// <summary>
	/// A hit from an action plays a random left or right bump, except during the pogo descent, and
	/// then shakes the camera and flashes. Editor mode and tutorials refill HP afterwards.
	/// </summary>
	protected override void OnGetHit(Tangent.Game.Action cause)
	{
		if (cause != null)
		{
			if (this.m_jumpType == TomRunnerController.JUMPTYPE.PARAGLIDE && this.m_prevjumpType == TomRunnerController.JUMPTYPE.POGO)
			{
			}
			else if (Util.CheckProbability(50f))
			{
				this.PlayAnimation("Right_bump", 0f, float.NegativeInfinity, -1);
			}
			else
			{
				this.PlayAnimation("Left_bump", 0f, float.NegativeInfinity, -1);
			}
			this.gameManager.ShakeCamera(0.1f, Vector3.one * 0.1f);
			ATEffectAnimator.Bloodeffect(0.5f);
		}
		if (this.invincibleEditorMode)
		{
			this.SetHP((float)this.GetMaxHP());
		}
		if (RennoTro.MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() != null)
		{
			this.SetHP((float)this.GetMaxHP());
		}
	}

	/// <summary>
	/// Dead characters are never healed; the amount goes through the battle manager and the
	/// recovery effect plays.
	/// </summary>
	private void Heal(float amount, int targetId = 0)
	{
		if (this.IsDead())
		{
			return;
		}
		BattleManager.Instance.UpdateHP(amount, this, null, false);
		this.AttachEffect("FX_Hprecovery", 2f, (Vector3.forward + Vector3.up) * TomRunnerController.sphereRadius);
	}

	/// <summary>
	/// Repeats once per whole unit of number. Each pass picks a random lane (−1, 0 or 1 lane
	/// widths) 40 to 79 units ahead. If an obstacle or item lies near that spot, the new item is
	/// placed relative to it and a coin or score item there is removed. A zero position skips
	/// creation.
	/// </summary>
	private void CreateItemBuff(float number, int itemid)
	{
		Vector3 cratePosition = Vector3.zero;
		int i = 0;
		while ((float)i < number)
		{
			cratePosition = new Vector3((float)UnityEngine.Random.Range(-1, 2) * DynamicPlatform.widthPerLine, 0f, this.GetPosition().z + (float)UnityEngine.Random.Range(40, 80));
			TomInGameObject objItem = this.CheckColRangeObjects(TomInGameObject.m_items, cratePosition);
			TomInGameObject tomInGameObject = this.CheckColRangeItems(TomInGameItem.m_items, objItem, cratePosition);
			if (tomInGameObject != null)
			{
				ItemInfo itemData = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(tomInGameObject.GetID());
				cratePosition = this.GetCreateObjectPos(tomInGameObject, itemData, itemid);
				if (itemData.InGameItemType == TomInGameObject.TYPE.Coin1 || itemData.InGameItemType == TomInGameObject.TYPE.Coin2 || itemData.InGameItemType == TomInGameObject.TYPE.Coin3 || itemData.InGameItemType == TomInGameObject.TYPE.Coin4 || itemData.InGameItemType == TomInGameObject.TYPE.Score)
				{
					tomInGameObject.DeleteMe();
				}
			}
			if (cratePosition != Vector3.zero)
			{
				Transform transform = DynamicPlatform.Instance.AddItem(cratePosition, itemid, null);
				ATInGameObject component = transform.GetComponent<ATInGameObject>();
				if (component != null)
				{
					component.SetEffect("FX_Shapefog", 1f);
				}
			}
			i++;
		}
	}

	/// <summary>
	/// Replaces world objects with itemid at their positions, with at most as many passes as there
	/// were objects. Each pass reads index 0, so it relies on DeleteMe taking the entry out of
	/// m_items.
	/// </summary>
	private void ChangeObject(float number, int itemid)
	{
		int num = TomInGameObject.m_items.Count;
		while (TomInGameObject.m_items.Count > 0)
		{
			Vector3 position = TomInGameObject.m_items[0].GetPosition();
			if (TomInGameObject.m_items[0] != null)
			{
				TomInGameObject.m_items[0].DeleteMe();
				Transform transform = DynamicPlatform.Instance.AddItem(position, itemid, null);
				ATInGameObject component = transform.GetComponent<ATInGameObject>();
				if (component != null)
				{
					component.SetEffect("FX_Shapefog", 1f);
				}
			}
			num--;
			if (num == 0)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Replaces score items whose id differs from itemid, restarting the scan after each
	/// replacement, and stops once the starting count is used up.
	/// </summary>
	private void ChangeScoreObject(float number, int itemid)
	{
		int num = TomInGameItem.m_items.Count;
		for (int i = 0; i < TomInGameItem.m_items.Count; i++)
		{
			if (TomInGameItem.m_items[i].m_type == TomInGameObject.TYPE.Score && TomInGameItem.m_items[i].GetID() != itemid)
			{
				if (TomInGameItem.m_items[i] != null)
				{
					Vector3 position = TomInGameItem.m_items[i].GetPosition();
					TomInGameItem.m_items[i].DeleteMe();
					Transform transform = DynamicPlatform.Instance.AddItem(position, itemid, null);
					ATInGameObject component = transform.GetComponent<ATInGameObject>();
					if (component != null)
					{
						component.SetEffect("FX_Shapefog", 1f);
					}
					num--;
					i = 0;
				}
				if (num == 0)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Placement relative to the found object. Slide, fence and frog obstacles put the item on the
	/// ground. Coins and score items put it at their height minus the new item's height offset, or
	/// 0 for ground items. Others put it above the collider height plus the object's own height
	/// offset, or 3 above when there is no collider.
	/// </summary>
	private Vector3 GetCreateObjectPos(TomInGameObject item, ItemInfo info, int createItemid)
	{
		Vector3 zero = Vector3.zero;
		ItemInfo itemData = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(createItemid);
		Collider component = item.GetComponent<Collider>();
		string prefabName = info.PrefabName;
		float num;
		switch (prefabName)
		{
		default:
			if (component != null)
			{
				zero = new Vector3(item.GetPosition().x, component.bounds.size.y + info.InGamePosY, item.GetPosition().z);
			}
			else
			{
				zero = new Vector3(item.GetPosition().x, item.GetPosition().y + 3f, item.GetPosition().z);
			}
			break;
		case "IceFrog_I":
		case "Slide_M":
		case "Slide2":
		case "Fence3_M":
		case "IceFrog2_I":
		case "Fence3_C":
		case "Fence3_I":
		case "Slide_C":
		case "Slide_I":
			zero = new Vector3(item.GetPosition().x, 0f, item.GetPosition().z);
			break;
		case "Coin1":
		case "Coin2":
		case "Coin3":
		case "Coin4":
		case "Score1":
		case "Score2":
		case "Score3":
			num = ((item.GetPosition().y != 0f) ? (item.GetPosition().y - itemData.InGamePosY) : 0f);
			zero = new Vector3(item.GetPosition().x, num, item.GetPosition().z);
			break;
		}
		return zero;
	}

	/// <summary>
	/// Objects in exactly the same lane within 4 units of z; the one with the smallest z wins, and
	/// none gives null.
	/// </summary>
	private TomInGameObject CheckColRangeObjects(List<TomInGameObject> items, Vector3 pos)
	{
		int colrangeZ = 4;
		List<TomInGameObject> list = items.FindAll((TomInGameObject item) => item.GetPosition().x == pos.x && item.GetPosition().z >= pos.z - (float)colrangeZ && item.GetPosition().z <= pos.z + (float)colrangeZ);
		if (list.Count == 0)
		{
			return null;
		}
		return this.GetDistanceNearestToObject(list);
	}

	/// <summary>
	/// The search centres on the found object when there is one. With no items there, that object
	/// (possibly null) is returned.
	/// </summary>
	private TomInGameObject CheckColRangeItems(List<TomInGameItem> items, TomInGameObject objItem, Vector3 pos)
	{
		int colrangeZ = 4;
		pos = ((!(objItem == null)) ? objItem.GetPosition() : pos);
		List<TomInGameItem> list = items.FindAll((TomInGameItem item) => item.GetPosition().x == pos.x && item.GetPosition().z >= pos.z - (float)colrangeZ && item.GetPosition().z <= pos.z + (float)colrangeZ);
		if (list.Count == 0)
		{
			return objItem;
		}
		return this.GetDistanceNearestToObject(list);
	}

	/// <summary>
	/// Picks the entry with the smallest z, not the shortest distance; an empty list gives null.
	/// </summary>
	private TomInGameObject GetDistanceNearestToObject(List<TomInGameObject> list)
	{
		TomInGameObject tomInGameObject = null;
		for (int i = 0; i < list.Count; i++)
		{
			if (i == 0)
			{
				tomInGameObject = list[i];
			}
			else if (tomInGameObject.GetPosition().z > list[i].GetPosition().z)
			{
				tomInGameObject = list[i];
			}
		}
		return tomInGameObject;
	}

	private TomInGameObject GetDistanceNearestToObject(List<TomInGameItem> list)
	{
		TomInGameObject tomInGameObject = null;
		for (int i = 0; i < list.Count; i++)
		{
			if (i == 0)
			{
				tomInGameObject = list[i];
			}
			else if (tomInGameObject.GetPosition().z > list[i].GetPosition().z)
			{
				tomInGameObject = list[i];
			}
		}
		return tomInGameObject;
	}

	/// <summary>
	/// The buff value is truncated to an int count for the manager.
	/// </summary>
	private void GainItemBuff(float number, int itemid)
	{
		this.gameManager.OnGettingItem(itemid, (int)number);
	}

	private bool IsProtect()
	{
		return this.isProtect;
	}

	private bool IsSpeedUp()
	{
		return this.isSpeedUp;
	}

	private bool IsRolling()
	{
		return this.rolling;
	}

	private bool IsRush()
	{
		return this.isRush;
	}

	/// <summary>
	/// True through the whole pogo sequence, including the parachute descent and any later jump
	/// whose previous type was POGO.
	/// </summary>
	public bool IsPogo()
	{
		return this.m_jumpType == JUMPTYPE.POGO || this.m_jumpType == JUMPTYPE.PARAGLIDE || this.m_prevjumpType == JUMPTYPE.POGO;
	}

	private bool IsDay()
	{
		return ((ATBattleManager)BattleManager.Instance).IsDay();
	}

	private bool IsNight()
	{
		return !((ATBattleManager)BattleManager.Instance).IsDay();
	}

	private bool IsBattleMode()
	{
		return this.m_controlMode == ATBattleManager.MODE.BATTLE;
	}

	private bool IsRushMode()
	{
		return this.m_controlMode == ATBattleManager.MODE.RUSH;
	}

	private bool IsChaseMode()
	{
		return this.m_controlMode == ATBattleManager.MODE.CHASE;
	}

	private bool IsJumpOver()
	{
		return this.jumpOver;
	}

	private bool IsSkillActive()
	{
		return this.GetSkillAction() != null && this.GetSkillAction().IsActiveNow();
	}

	private bool IsNormalJumping()
	{
		return this.m_jumpType == JUMPTYPE.NORMAL;
	}

	public bool IsDoubleScore()
	{
		return this.isDoubleScore;
	}

	public bool IsDoubleCoin()
	{
		return this.isDoubleCoin;
	}

	/// <summary>
	/// A slide avoid needs both a sliding obstacle ahead and an active roll.
	/// </summary>
	public bool IsSlide()
	{
		return this.slidingObstacle && this.rolling;
	}

	#region

	/// <summary>
	/// Speed interpolator that can follow a moving target. While m_bMax is set, each update
	/// retargets to the distance-based speed at the runner's z; a plain Set clears that mode.
	/// </summary>
	private class SpeedController : FloatInterpolator
	{
		private bool m_bMax;

		private TomRunnerController m_runner;

		protected override void OnInit()
		{
			base.OnInit();
			this.m_bMax = false;
			this.m_runner = (TomRunnerController)base.GetOwner();
		}

		public float GetMaxSpeed()
		{
			return this.m_runner.GetSpeedAt(this.m_runner.GetPosition().z);
		}

		public void SetMax(float t)
		{
			this.m_bMax = true;
			base.Set(this.GetMaxSpeed(), t);
		}

		public void Set(float v, float t)
		{
			this.m_bMax = false;
			base.Set(v, t);
		}

		protected override void OnUpdate()
		{
			if (this.m_bMax)
			{
				this.m_targetValue = this.GetMaxSpeed();
			}
			base.OnUpdate();
		}

		/// <summary>
		/// Once the interpolation has finished in max mode, it is restarted so the target keeps
		/// following the ramp.
		/// </summary>
		public void CheckMaxSpeed()
		{
			if (this.m_bMax && !base.IsActiveNow())
			{
				this.SetMax(0.5f);
			}
		}
	}

	/// <summary>
	/// Works out which obstacle was jumped over. StartJump records the take-off object and lane,
	/// OnTheAir collects other objects passed below while the lane does not change, and OnLanding
	/// returns the farthest-forward one if the runner did not land on any of them and has passed
	/// it. A bus counts as its last car.
	/// </summary>
	private class JUMP_DATA
	{
		private UnityEngine.Object m_startingObject;
		private Vector3 m_startingPosition;
		private bool checking;
		private HashSet<TomInGameObject> m_checkingObjects = new HashSet<TomInGameObject>();

		public void StartJump(UnityEngine.Object foothold, Vector3 pos)
		{
			this.checking = true;
			if (foothold is Bus)
			{
				this.m_startingObject = ((Bus)foothold).GetTheLast();
			}
			else
			{
				this.m_startingObject = foothold;
			}
			this.m_checkingObjects.Clear();
			this.m_startingPosition = pos;
		}

		public bool OnTheAir(TomInGameObject under, Vector3 pos)
		{
			if (this.checking)
			{
				// Any lane change stops collecting for the rest of the jump.
				if (this.m_startingPosition.x != pos.x)
				{
					this.checking = false;
				}
				if (under is Bus)
				{
					Bus bus = (Bus)under;
					under = bus.GetTheLast();
				}
				if (under != null && this.m_startingObject != under)
				{
					this.m_checkingObjects.Add(under);
				}
			}
			return this.checking;
		}

		public TomInGameObject OnLanding(UnityEngine.Object foothold, Vector3 pos)
		{
			if (this.checking)
			{
				this.checking = false;
				bool flag = true;
				TomInGameObject tomInGameObject = null;
				// Keeps the object with the largest z; landing on any collected object cancels the
				// result.
				foreach (TomInGameObject current in this.m_checkingObjects)
				{
					if (tomInGameObject == null || tomInGameObject.GetPosition().z < current.GetPosition().z)
					{
						tomInGameObject = current;
					}
					if (foothold == current)
					{
						flag = false;
						break;
					}
				}
				if (flag && tomInGameObject != null && tomInGameObject.GetPosition().z < pos.z)
				{
					return tomInGameObject;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Free movement during battle. It never starts by itself and runs only when MoveOffset calls
	/// Execute, moving the runner sideways within the track limits and choosing a shooting
	/// animation.
	/// </summary>
	private class DragMove : IGOAction
	{
		private TomRunnerController m_runner;

		private string m_currentAni;

		private float m_maginotZ;

		protected override void OnInit()
		{
			this.m_runner = (TomRunnerController)base.GetOwner();
		}

		protected override void OnExecution()
		{
		}

		protected override bool CheckExecutionTrigger()
		{
			return false;
		}

		public void SetMaginotZ(float z)
		{
			this.m_maginotZ = z;
		}

		public void StopMoving()
		{
			this.PlayAnimation("shooting_move_forward");
		}

		/// <summary>
		/// Only x survives the zeroing, so any non-zero offset makes a 90° angle and the side
		/// animation follows the sign of x. A zero offset shows standing only when the runner is
		/// not moving forward.
		/// </summary>
		public void MoveOffset(Vector3 offset)
		{
			string ani = "shooting_move_forward";
			if (offset != Vector3.zero)
			{
				offset.z = 0f;
				offset.y = 0f;
				float num = Vector3.Angle(Vector3.forward, offset);
				if (num < 45f)
				{
					ani = "shooting_move_forward";
				}
				else if (num < 135f)
				{
					if (offset.x > 0f)
					{
						ani = "shooting_move_right";
					}
					else
					{
						ani = "shooting_move_left";
					}
				}
				this.Execute();
				Vector3 vector = this.m_runner.GetPosition() + offset;
				float d = 0f;
				// d is 0, so x stays between minX and maxX with no extra margin.
				vector.x = Mathf.Clamp(vector.x, DynamicPlatform.minX - DynamicPlatform.widthPerLine * d, DynamicPlatform.maxX + DynamicPlatform.widthPerLine * d);
				this.m_runner.SetPosition(vector);
			}
			else if (!this.m_runner.isForwardMoving)
			{
				ani = "shooting_standing";
			}
			this.PlayAnimation(ani);
		}

		/// <summary>
		/// Plays only when the animation changes, so repeated calls do not restart the clip.
		/// </summary>
		private void PlayAnimation(string ani)
		{
			if (this.m_currentAni != ani)
			{
				this.m_runner.PlayAnimation(ani, 0.2f, float.NegativeInfinity, -1);
				this.m_currentAni = ani;
			}
		}
	}

	#endregion
}
