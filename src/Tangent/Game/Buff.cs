/*
 * Timed and triggered stat effects built on IGOAction, each reporting its on/off state through an
 * optional callback, and optionally through a skill icon fill and a HUD popup. The base Buff
 * stores value, duration and trigger settings in SetBuffData and fires ExecuteBuff at once when no
 * trigger condition is set. ExcuteFunc is the place where the executing flag changes together with
 * the callback. Subclasses change what ExecuteBuff does: counting triggers, rolling a chance,
 * polling a check callback every frame, cycling on randomized cool times, spending a fixed number
 * of uses, or running on cool time for tag actions. Pausing makes IsExecuting report false, and
 * several subclasses skip their work while paused.
 */
using UnityEngine;
using Tangent;

namespace Tangent.Game
{
	//---------------------------------------------------------------------------------------------
	public class Buff : IGOAction
	{
		/// <summary>
		/// Set only through SetPause; while true, IsExecuting reports false and the subclasses that
		/// check it skip their trigger and update work.
		/// </summary>
		protected bool			m_OnPause = false;
		protected ItemTableMgr.Ability_Effect BuffType;
		/// <summary>
		/// Called with true when the buff turns on and with false when it turns off; see
		/// ExcuteFunc.
		/// </summary>
		protected ATInGameObjectAbility.Callback	m_active;

		bool isExecute = false;
		bool isBase = false;

		/// <summary>
		/// A percentage compared against a 0 to 99 roll; 0 skips the roll so the effect always
		/// applies.
		/// </summary>
		protected float applyChance = 0f;
		protected bool usepercent = false;

		/// <summary>
		/// Target id a trigger event must match (0 accepts any) and the number of trigger events
		/// needed before firing; only ConditionBuff reads them.
		/// </summary>
		int triggerTargetID = 0;
		int triggerActiveValue = 0;
		protected ItemTableMgr.Ability_TriggerCondition triggerCondition;

		/// <summary>
		/// Item buffs show their HUD text even without a trigger condition and ignore SetPause.
		/// </summary>
		private bool itemBuff = false;

        /// <summary>
        /// Skill icon slot; -1 means there is no icon to refresh.
        /// </summary>
        private int abilityIndex = -1;
        private int itemAbilityId = 0;

		public Buff(ItemTableMgr.Ability_Effect type) { BuffType = type; }
		/// <summary>
		/// Passes no callback and zero duration, so SetBuffData fires ExecuteBuff right away; a
		/// percent above 0 shows the value as a multiplier.
		/// </summary>
		public Buff(ItemTableMgr.Ability_Effect type, float value, int percent = 0, bool baseBuff = false)
		{
			BuffType = type;
			itemBuff = false;
			usepercent = percent > 0;
			isBase = baseBuff;
			SetBuffData(null, value, 0f, false, ItemTableMgr.Ability_TriggerCondition.None);
			abilityIndex = -1;
		}

    public Buff(int id, int index, ItemTableMgr.Ability_Effect type, ATInGameObjectAbility.Callback call, float value, float execuetetime = 0, float chance = 0, ItemTableMgr.Ability_TriggerCondition condition = 0, int triggerId = 0, int triggervalue = 0, int percent = 0, bool itembuff = false)
		{
			itemAbilityId = id;
			abilityIndex = index;
			BuffType = type;
			itemBuff = itembuff;
			usepercent = percent > 0;

        // The execute flag starts true only when a callback is given.
        SetBuffData(call, value, execuetetime, call != null, condition, triggerId, triggervalue);

			// The icon is registered only for a positive id, an index of at least 0 and a set icon
			// handler, and it starts full.
			if (id>0 && index > -1 && StageInGame.SetSkillIcon_Handler != null)
			{
				StageInGame.SetSkillIcon_Handler(id, index);
            StageInGame.SetSkillIconAmount_Handler(abilityIndex, 1f);
			}
		}

		public virtual void SetBuffData(ATInGameObjectAbility.Callback call, float value, float execuetetime, bool execute, ItemTableMgr.Ability_TriggerCondition condition = ItemTableMgr.Ability_TriggerCondition.None, int triggerId = 0, int triggervalue = 0)
		{
			m_OnPause = false;
			m_active = call;
			SetMainValue(value);
			SetExecutionTime(execuetetime);
			isExecute = execute;
			triggerTargetID = triggerId;
			triggerActiveValue = triggervalue;
			triggerCondition = condition;

            // Fires at once when there is no duration or no callback, but only without a trigger
            // condition; triggered buffs wait for an outside ExecuteBuff call. Because this runs
            // inside the base constructor, a subclass override of ExecuteBuff runs here before
            // that subclass's constructor body has set its own fields.
            if (execuetetime == 0 || call == null)
            {
                if (triggerCondition == ItemTableMgr.Ability_TriggerCondition.None)
                {
                    ExecuteBuff();
                }
			}
		}

		/// <summary>
		/// Never reports a trigger, so starting depends on the explicit Execute calls in this
		/// class.
		/// </summary>
		protected override bool CheckExecutionTrigger() { return false; }
		// Trait
		public void Execute(float t) { SetExecute(true); SetExecutionTime(t); Execute(); }
		/// <summary>
		/// Marks the buff on, tells the callback, starts execution and shows the popup; the main
		/// value is truncated to an int for display.
		/// </summary>
		public virtual void ExecuteBuff(int targetId = 0) { SetExecute(true); ExcuteFunc(true); Execute(); ShowHudText(BuffType, triggerCondition, 0, (int)GetMainValue(), usepercent); }
		protected override void OnExecution() { }
		protected override void OnExecutionCompletion(bool canceled) 
		{ 
			// Whether the run finished or was canceled, the callback is told the buff is off.
			ExcuteFunc(false);

		}

		protected override void OnUpdate()
		{
			if (m_OnPause)
            {
                // While paused the icon is held full, and once the cool time is above 1 second the
                // frame delta is passed to AddCoolTime every frame.
                StageInGame.SetSkillIconAmount_Handler(abilityIndex, 1f);

                if (GetCoolTime() > 1f)
                    AddCoolTime(UnityEngine.Time.deltaTime);
			}
			else if (abilityIndex>-1 && StageInGame.SetSkillIconAmount_Handler!= null)
			{
				// The icon fill is the remaining share of the cool time, so 3 of 10 seconds left
				// gives 0.3; while executing it shows 0.
				float temp = GetRemainingCoolTime() / GetCoolTime();
				temp = IsExecuting() ? 0f : temp;
                StageInGame.SetSkillIconAmount_Handler(abilityIndex, temp);
			}
		}

		/// <summary>
		/// Base buffs and item buffs cannot be paused.
		/// </summary>
		public void SetPause(bool on) { if (isBase == false && !itemBuff) m_OnPause = on; }
		public override void OnDestroy() { ExcuteFunc(false); }
		protected override void OnDisabled() { ExcuteFunc(false); }

		// Inner
		protected void ExcuteFunc(bool active)
		{
			// Sets the flag and forwards the same state to the callback, so the two stay in step.
			SetExecute(active);

			if (m_active != null)
				m_active(active);
		}

		protected void SetExecute(bool active) { isExecute = active; }

		public override void Cancel() 
		{ 
			// The callback is switched off before the base cancel runs.
			ExcuteFunc(false); 
			base.Cancel();
		}
		public bool IsExecuting() 
		{ 
			// A paused buff reports not executing even when its flag is set.
			if (m_OnPause) return false;
			return isExecute; 
		}

		public virtual bool IsPercent() { return false; }

		public virtual bool IsChance() { return true; }
		public virtual bool CheckBuff() { return true; }
		public virtual int GetSubValue() { return 0; }

		public bool IsBase() { return isBase; }
		protected int GetTriggerTargetID() { return triggerTargetID; }
		protected int GetTriggerAcitveValue() { return triggerActiveValue; }
		public ItemTableMgr.Ability_TriggerCondition GetCondition() { return triggerCondition; }

		/// <summary>
		/// Builds the popup label. With percent the value is in units of 0.0001 and shown as a
		/// multiplier, so 2500 becomes 1 + 0.25 and reads "x1.25"; without percent it reads
		/// "+2500". For CreateObject1 and ChangeAllObject, itemid is used to look up an item name,
		/// and unlisted types keep the bare number.
		/// </summary>
		private string getHudText(ItemTableMgr.Ability_Effect type, int itemid, int value, bool percent)
		{

			string temp = percent ? (1 + TangentFramework.Utils.RoundValue(value * 0.0001f, 2)).ToString() : value.ToString();
			string buff_sign = percent ? "x" : "+";
            switch (type)
			{
				case ItemTableMgr.Ability_Effect.AddDamage: temp = $"Attack UP {buff_sign}{temp}"; break;
				case ItemTableMgr.Ability_Effect.AddArmor: temp = $"Defense UP {buff_sign}{temp}"; break;
				case ItemTableMgr.Ability_Effect.SpeedUp: temp = $"Speed UP {"x"}{2}"; break;
				case ItemTableMgr.Ability_Effect.AddSpeed: temp = $"Speed UP {buff_sign}{temp}"; break;
				case ItemTableMgr.Ability_Effect.AddMaxHp: temp = $"MAX HP UP {buff_sign}{temp}"; break;
				case ItemTableMgr.Ability_Effect.AddHp: temp = $"Heal {buff_sign}{temp}"; break;
				case ItemTableMgr.Ability_Effect.Invincible: temp = "Invincible"; break;
				case ItemTableMgr.Ability_Effect.Rush: temp = "Unbeatable Runner"; break;
				case ItemTableMgr.Ability_Effect.GainCoin: temp = $"Gain Coin {buff_sign}{temp}"; break;
				case ItemTableMgr.Ability_Effect.GainScore: temp = $"Gain Score {buff_sign}{temp}"; break;
				case ItemTableMgr.Ability_Effect.AddScoreYieldDuringIngame: temp = $"Increase Score {buff_sign}{temp}"; break;
				case ItemTableMgr.Ability_Effect.AddScoreItemYieldDuringIngame: temp = $"Increase Score {buff_sign}{temp}"; break;
				case ItemTableMgr.Ability_Effect.AddCoinYieldDuringIngame: temp = $"Increase Coin {buff_sign}{temp}"; break;
				case ItemTableMgr.Ability_Effect.AddCoinItemYieldDuringIngame: temp = $"Increase Coin {buff_sign}{temp}"; break;
				case ItemTableMgr.Ability_Effect.AddMagnet: temp = "Magnet"; break;
				case ItemTableMgr.Ability_Effect.Magnet: temp = "Magnet"; break;
				case ItemTableMgr.Ability_Effect.GetShieldPoint: temp = "Shield"; break;
				case ItemTableMgr.Ability_Effect.CreateObject1: temp = $"{RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(itemid).Name} Create"; break;
				case ItemTableMgr.Ability_Effect.ChangeAllObject: temp = $"{RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(itemid).Name} ChangeObject"; break;
				
				case ItemTableMgr.Ability_Effect.DoubleScore : temp = "Score x2"; break;
				case ItemTableMgr.Ability_Effect.DoubleCoin : temp = "Coin x2"; break;
    }
			return temp;
		}

		protected void ShowHudText(ItemTableMgr.Ability_Effect type, ItemTableMgr.Ability_TriggerCondition condition , int itemid, int value, bool percent)
		{
			// Shows only for triggered buffs or item buffs.
			if (condition != ItemTableMgr.Ability_TriggerCondition.None || itemBuff == true)
			{
				string text = getHudText(type, itemid, value, percent);
				string color = string.Empty;
				switch (type)
				{
					case ItemTableMgr.Ability_Effect.AddDamage:
					case ItemTableMgr.Ability_Effect.AddArmor:
						color = "Green"; break;
					case ItemTableMgr.Ability_Effect.AddHp:
					case ItemTableMgr.Ability_Effect.AddMaxHp:
						color = "Red"; break;
					case ItemTableMgr.Ability_Effect.GainCoin:
					case ItemTableMgr.Ability_Effect.GainScore:
					case ItemTableMgr.Ability_Effect.AddCoinYieldDuringIngame:
                    case ItemTableMgr.Ability_Effect.AddScoreYieldDuringIngame:
                    case ItemTableMgr.Ability_Effect.DoubleCoin:
                    case ItemTableMgr.Ability_Effect.DoubleScore:
                    case ItemTableMgr.Ability_Effect.AddScoreItemYieldDuringIngame:
                    case ItemTableMgr.Ability_Effect.AddCoinItemYieldDuringIngame:
					case ItemTableMgr.Ability_Effect.Rush:
					case ItemTableMgr.Ability_Effect.Invincible:
						color = "Yellow"; break;
					case ItemTableMgr.Ability_Effect.AddMagnet:
					case ItemTableMgr.Ability_Effect.Magnet:
					case ItemTableMgr.Ability_Effect.CreateObject1:
					case ItemTableMgr.Ability_Effect.GetShieldPoint:
					case ItemTableMgr.Ability_Effect.ChangeAllObject:
						color = "Purple"; break;
					// Effect types with no color here, such as SpeedUp and AddSpeed, show no
					// popup.
					default:
						return ;
				}
				((TomInGameManager)InGameManager.Instance).ShowHUDText(text, color);
			}
		}
	}

	//---------------------------------------------------------------------------------------------
	public class ConditionBuff : Buff
	{
		ATInGameObjectAbility.CallbackCondition	callback_Condition = null;
		ATInGameObjectAbility.CheckCallback callback_Check = null;

		/// <summary>
		/// Counts ExecuteBuff calls since the last firing attempt.
		/// </summary>
		int curTriggerValue = 0;
		/// <summary>
		/// Secondary value passed to the condition callback and used as the item id for the HUD
		/// text.
		/// </summary>
		int subValue = 0;

		public ConditionBuff(int id, int index, ItemTableMgr.Ability_Effect type, ATInGameObjectAbility.Callback call, ATInGameObjectAbility.CheckCallback checkcall, ATInGameObjectAbility.CallbackCondition collbackCondition, float value, float execuetetime = 0, float chance = 0, ItemTableMgr.Ability_TriggerCondition condition = 0, int triggerId = 0, int triggervalue = 0, int value1 =0, int percent=0)
			: base(id, index, type, call, value, execuetetime, chance, condition, triggerId, triggervalue,percent)
		{
			// These assignments run after base construction, so any ExecuteBuff call made by
			// SetBuffData ran without the chance and the callbacks.
			curTriggerValue = 0;
			subValue = value1;
			applyChance = chance;
			callback_Check = checkcall;
			callback_Condition = collbackCondition;
		}

		/// <summary>
		/// Fires once every trigger-active-value calls, so with 3 the first two calls only count
		/// and the third goes on. A call with a non-matching target returns before the reset, which
		/// leaves the counter at or above the limit, so the next matching call fires. After a
		/// firing attempt the counter returns to 0 whether or not the chance roll passed.
		/// </summary>
		public override void ExecuteBuff(int targetId = 0)
		{
			if (m_OnPause) return;
			curTriggerValue++;
			if (curTriggerValue < GetTriggerAcitveValue()) return;
			if (GetTriggerTargetID() > 0 && targetId != GetTriggerTargetID())
				return;

			if (IsChance())
			{
				if (callback_Condition != null)
					callback_Condition(GetMainValue(), subValue);

				ShowHudText(BuffType, triggerCondition, subValue, (int)GetMainValue(), usepercent);
			}
			curTriggerValue = 0;
		}

		public override bool IsChance()
		{
			if (m_OnPause) return false;
			// The check callback can veto the buff before any roll.
			if (callback_Check != null && !callback_Check()) return false;

			// Random.Range with ints yields 0 to 99, so a chance of 30 passes on 31 of 100 rolls,
			// and 99 or more always passes.
			return applyChance == 0 ? true : applyChance >= UnityEngine.Random.Range(0, 100);

		}
	}

	public class ConditionChanceBuff : Buff
	{
		ATInGameObjectAbility.CallbackCondition callback_Condition = null;
		ATInGameObjectAbility.CheckCallback callback_Check = null;
		int subValue = 0;

		public ConditionChanceBuff(int id, int index, ItemTableMgr.Ability_Effect type, ATInGameObjectAbility.Callback call, ATInGameObjectAbility.CallbackCondition collbackCondition, ATInGameObjectAbility.CheckCallback callbackCheck
			, float value, float execuetetime = 0, float chance = 0, ItemTableMgr.Ability_TriggerCondition condition = 0, int triggerId = 0, int triggervalue = 0, int value1 = 0, int percent = 0)
			: base(id, index, type, call, value, execuetetime, chance, condition, triggerId, triggervalue, percent)
		{
			callback_Condition = collbackCondition;
			callback_Check = callbackCheck;
			applyChance = chance;
			subValue = value1;
			usepercent = percent > 0;
			// Clears any on state left by an ExecuteBuff call made during base construction and
			// tells the callback the buff is off.
			ExcuteFunc(false);
		}

		public override void ExecuteBuff(int targetId = 0)
		{
			if (m_OnPause) return;
			if (checkChance())
			{
				// Only a buff with a positive duration is marked on; an instant one starts
				// execution without being marked executing.
				ExcuteFunc(GetExecutionTime() > 0);

				Execute();
				ShowHudText(BuffType, triggerCondition, subValue, (int)GetMainValue(), usepercent);
				if (callback_Condition != null)
					callback_Condition(GetMainValue(), subValue);
			}
		}

		protected override void OnExecution() { }
		protected override void OnExecutionCompletion(bool canceled) 
		{
			// The callback is switched off when the run ends or is canceled.
			ExcuteFunc(false);
		}
		public override bool IsPercent() { return usepercent; }
		private bool checkChance()
		{
			if (m_OnPause) return false;
			return applyChance == 0 ? true : applyChance >= UnityEngine.Random.Range(0, 100);
		}

		public override bool IsChance()
		{
			if (m_OnPause) return false;
			// While running with a check callback set, this counts as a success without a new
			// roll; the check callback itself is not called here.
			if (IsExecuting() && callback_Check != null) return true;
			return applyChance == 0 ? true : applyChance >= UnityEngine.Random.Range(0, 100);
		}
		/// <summary>
		/// Reports whether the buff is currently on, ignoring chance.
		/// </summary>
		public override bool CheckBuff() { return IsExecuting(); }
	}

	public class ConstantCheckConditionBuff : Buff
	{
		ATInGameObjectAbility.CallbackCondition callback_Condition = null;
		ATInGameObjectAbility.CheckCallback callback_Check = null;
		int curTriggerValue = 0;
		int subValue = 0;
		bool showHud = false;

		float EffectiveTime = 0f;

		public ConstantCheckConditionBuff(int id, int index, ItemTableMgr.Ability_Effect type, ATInGameObjectAbility.Callback call, ATInGameObjectAbility.CallbackCondition collbackCondition, ATInGameObjectAbility.CheckCallback callbackCheck
			, float value, float execuetetime = 0, float chance = 0, ItemTableMgr.Ability_TriggerCondition condition = 0, int triggerId = 0, int triggervalue = 0, int value1 = 0, int percent = 0)
			: base(id, index, type, call, value, execuetetime, chance, condition, triggerId, triggervalue, percent)
		{
			curTriggerValue = 0;
			subValue = value1;
			callback_Condition = collbackCondition;
			callback_Check = callbackCheck;
			applyChance = chance;
			usepercent = percent > 0;
			// Execution starts here because ExecuteBuff does nothing for this type.
			Execute();
		}

		/// <summary>
		/// Outside triggers are ignored, because the on state comes from polling in OnUpdate.
		/// </summary>
		public override void ExecuteBuff(int targetId = 0) { }

		protected override void OnUpdate()
		{
			if (m_OnPause) return;

			// 원래 상태
			base.OnUpdate();
			// Each frame the executing flag follows the check callback, or stays on when there is
			// none; the state callback is not told of these changes.
			SetExecute(callback_Check == null ? true : callback_Check());

			// 버프 재대로 동작하나
			if (!showHud && IsExecuting())
				if (applyChance == 0)
				{
					// The popup appears once each time the buff switches on, and only when no
					// chance roll is used; showHud clears when the check fails, so the next switch
					// shows it again.
					ShowHudText(BuffType, triggerCondition, subValue, (int)GetMainValue(), usepercent);
					showHud = true;
				}

			// 버프 안되나
			if (!IsExecuting())
				showHud = false;
		}

		/// <summary>
		/// Keeps the requested duration for GetExecutionTime and hands the base -1. The base
		/// constructor already calls this override, so EffectiveTime holds the constructor's
		/// duration.
		/// </summary>
		public override void SetExecutionTime(float t)
		{
			EffectiveTime = t;
			base.SetExecutionTime(-1f);
		}
		public override float GetExecutionTime()
		{
			return EffectiveTime;
		}

		public override bool IsPercent() { return usepercent; }
		public override bool IsChance()
		{
			if (m_OnPause) return false;
			if (!IsExecuting()) return false;
			return applyChance == 0 ? true : applyChance >= UnityEngine.Random.Range(0, 100);
		}
		public override bool CheckBuff()
		{
			bool f = IsChance();
			// Every successful check made without a chance roll shows the popup again.
			if (f && applyChance == 0) ShowHudText(BuffType, triggerCondition, subValue, (int)GetMainValue(), usepercent);
			return f;
		}
		public override int GetSubValue() { return subValue; }
	}

	public class CoolTimeBuff : Buff
	{
		/// <summary>
		/// Use mode runs a cycle for a number of uses loaded from the main value; None mode runs it
		/// for the timed duration.
		/// </summary>
		public enum CoolTimeType
		{
			Use = 0,
			None
		}

		CoolTimeType coolTimeType = CoolTimeType.None;

		ATInGameObjectAbility.CallbackCondition callback_Condition = null;
		int subValue = 0;
		float minCooltime = 0;
		float maxCooltime = 0;
		/// <summary>
		/// Whether the current cycle is running; OnUpdate recomputes it every frame from useValue
		/// or excutingTime.
		/// </summary>
		bool active = false;
		float executeTimeValue = 0f;
		/// <summary>
		/// Countdown of the current cycle, loaded from executeTimeValue, which is the configured
		/// duration.
		/// </summary>
		float excutingTime = 0f;

		int useValue = 0;

		public CoolTimeBuff(int id, int index, ItemTableMgr.Ability_Effect type, CoolTimeType type2, ATInGameObjectAbility.Callback call, ATInGameObjectAbility.CallbackCondition collbackCondition, ATInGameObjectAbility.CheckCallback callbackCheck
			, float value, float execuetetime, float mincooltime, float maxcooltime, float chance = 0, ItemTableMgr.Ability_TriggerCondition condition = 0, int triggerId = 0, int triggervalue = 0, int value1 = 0, int percent = 0)
			: base(id, index, type, call, value, 0f, chance, condition, triggerId, triggervalue, percent)
		{
			subValue = value1;
			coolTimeType = type2;
			callback_Condition = collbackCondition;
			minCooltime = mincooltime;
			maxCooltime = maxcooltime;
			executeTimeValue = execuetetime;
			useValue = 0;

			// The base gets zero duration, so SetBuffData may already have run this class's
			// ExecuteBuff while min and max cool time were still 0. This call rolls the first cool
			// time from the real range.
			ExecuteBuff();
		}

		protected override bool CheckExecutionTrigger()
		{
			// A running cycle keeps reporting a trigger.
			if (active) return true;

			// When the cool time allows, a cycle starts. Use mode loads the use count as the
			// truncated main value, so 3.7 gives 3. The countdown is reloaded, with 2 extra
			// seconds for AddRushFinn, then the callback is switched on and the buff applied.
			if (CheckCoolTime())
			{
				if (coolTimeType == CoolTimeType.Use)
					useValue = (int)GetMainValue();
				excutingTime = executeTimeValue;
                if(BuffType == ItemTableMgr.Ability_Effect.AddRushFinn)
                {
                    excutingTime = executeTimeValue + 2f;
                    SetExecutionTime(executeTimeValue + 2f);
                }
                else
                {
				    SetExecutionTime(executeTimeValue);
                }
				ExcuteFunc(true);
				ApplyBuff();
			}
			// Checked again after ApplyBuff, which may have rolled a new cool time.
			return CheckCoolTime();
		}

		public override void ExecuteBuff(int targetId = 0)
		{
			// The cycle ends only when no uses remain, and timer mode always has 0. Ending rolls a
			// cool time between min and max, clears the countdown and restarts execution.
			if (coolTimeType == CoolTimeType.Use) useValue--;
			if (useValue <= 0)
			{
				active = false;
				SetCoolTime(Random.Range(minCooltime, maxCooltime));
				excutingTime = 0f;
				Execute();
			}
		}

		private void ApplyBuff()
		{
			// Only with a condition callback does applying roll a new cool time, call it and
			// restart execution; otherwise it only shows the popup.
			ShowHudText(BuffType, triggerCondition, subValue, (int)GetMainValue(), usepercent);
			if (callback_Condition != null)
			{
				SetCoolTime(Random.Range(minCooltime, maxCooltime));
				callback_Condition(GetMainValue(), subValue);
				Execute();
			}
		}

		protected override void OnExecution() { }
		protected override void OnUpdate()
		{
			if (coolTimeType == CoolTimeType.Use)
				active = useValue > 0;
			else
				active = excutingTime > 0f;

			// The countdown runs on TimeManager.deltaTime, so a 5 second duration ends through
			// ExecuteBuff after 5 seconds of that clock.
			if (active && GetExecutionTime() > 0f)
			{
				excutingTime -= TimeManager.deltaTime;
				if (excutingTime <= 0f)
				{
					ExecuteBuff();
					active = false;
				}
			}
			// The callback is called only when the on state actually changes.
			if (IsExecuting() != active)
				ExcuteFunc(active);
			base.OnUpdate();
		}

		public override float GetExecutionTime()
		{
			// Returns the configured duration, not the extended one given to the base for
			// AddRushFinn.
			return executeTimeValue;
		}
		protected override void OnExecutionCompletion(bool canceled)
		{
			// Clears the base duration and ends the cycle through ExecuteBuff.
			SetExecutionTime(0f);
			ExecuteBuff();
		}
		public override bool IsPercent() { return usepercent; }
		public override bool CheckBuff() { return IsExecuting(); }
	}

	public class AvailableNumberBuff : Buff
	{
		int AvailableNumber;

		/// <summary>
		/// Uses the type-only base constructor, so SetBuffData never runs and nothing fires during
		/// construction.
		/// </summary>
		public AvailableNumberBuff(ItemTableMgr.Ability_Effect type, ATInGameObjectAbility.Callback call, ATInGameObjectAbility.CallbackCondition collbackCondition, ATInGameObjectAbility.CheckCallback callbackCheck
			, float value, float cooltime, float chance = 0, ItemTableMgr.Ability_TriggerCondition condition = 0, int triggerId = 0, int triggervalue = 0, int value1 = 0, int percent = 0)
			: base(type)
		{
			// The value is truncated to the use count, so 3.0 gives 3 uses, and the run has no
			// time limit.
			AvailableNumber = (int)value;
			m_active = call;
			SetMainValue(value);
			SetExecutionTimeAsUnlimited();
		}

		public override void ExecuteBuff(int targetId = 0)
		{
			if (m_OnPause) return;
			// The first call starts the buff through the base path. Later calls while it is active
			// spend a use and keep the callback on while uses remain, so with 3 the calls leave 2
			// and 1 on, then 0 off.
			if (IsActiveNow())
			{
				AvailableNumber -= 1;
				ExcuteFunc(AvailableNumber > 0);
			}
			else
			{
				base.ExecuteBuff(targetId);
				// MAX is not None, so this popup passes the condition gate in ShowHudText.
				ShowHudText(BuffType, ItemTableMgr.Ability_TriggerCondition.MAX, 0, (int)GetMainValue(), usepercent);
			}
		}

		protected override void OnUpdate()
		{
			if (m_OnPause) return;
			base.OnUpdate();

			// 자동으로 종료하므로.
			if (AvailableNumber == 0)
				CompleteExecution(false);
		}
		/// <summary>
		/// The base completion check is turned off; the zero-use check in OnUpdate ends the buff
		/// instead.
		/// </summary>
		protected override bool CheckExecutionCompletionCondition() { return false; }
	}
	
	public class TagBuff : Buff
	{
		ATInGameObjectAbility.CallbackCondition callback_Condition = null;
		
		float minCooltime;
		float maxCooltime;
		bool bPercent;
		float excutingTime;

		/// <summary>
		/// Gives no state callback and the tag-action condition, so SetBuffData does not fire the
		/// buff during construction.
		/// </summary>
		public TagBuff(int id, int index, ItemTableMgr.Ability_Effect type, ATInGameObjectAbility.CallbackCondition collbackCondition
			, float value, float execuetetime, float mincooltime, float maxcooltime, int triggerId = 0, int triggervalue = 0, int value1 = 0, int percent = 0)
			: base(id, index, type, null, value, execuetetime, 0f, ItemTableMgr.Ability_TriggerCondition.Behavior_TagAction, triggerId, triggervalue, percent)
		{
			minCooltime = mincooltime;
			maxCooltime = maxcooltime;
			callback_Condition = collbackCondition;
			bPercent = percent > 0;
		}

		/// <summary>
		/// Triggers whenever the cool time allows.
		/// </summary>
		protected override bool CheckExecutionTrigger() { return CheckCoolTime(); }

		/// <summary>
		/// Each call restarts the elapsed timer at 0, marks the buff on and starts execution.
		/// </summary>
		public override void ExecuteBuff(int targetId = 0)
		{
			excutingTime += TimeManager.deltaTime;
			excutingTime = 0f;
			ExcuteFunc(true);
			Execute();
		}

		protected override void OnExecution()
		{
			if (m_OnPause) return;

			// A buff no longer marked on ends at once.
			if (IsExecuting() == false)
			{
				OnExecutionCompletion(false);
				CompleteExecution(false);
				return;
			}

			// With a condition callback, each run shows the popup, rolls the next cool time
			// between min and max, and calls the callback with sub-value 0.
			if (callback_Condition != null)
			{
				ShowHudText(BuffType, triggerCondition, 0, (int)GetMainValue(), usepercent);
				SetCoolTime(Random.Range(minCooltime, maxCooltime));
				callback_Condition(GetMainValue(), 0);
				return;
			}
		}

		public override bool IsPercent() { return bPercent; }

		protected override void OnUpdate()
		{
			if (m_OnPause) return;
			base.OnUpdate();

			excutingTime += TimeManager.deltaTime;
			// Elapsed time grows by TimeManager.deltaTime each update, so a 3 second duration ends
			// the buff 3 seconds after the last ExecuteBuff.
			if (GetExecutionTime() <= excutingTime)
			{
				OnExecutionCompletion(false);
				CompleteExecution(false);
			}
		}
	}
}
