/*
 * Keeps one list of buff actions per ability effect, builds those buffs from item ability table
 * rows and registers them in this object's action pool. It then folds the executing buffs into the
 * stat getters. The Add* methods read rows for this object's id, or for a given item or character.
 * Each row with a positive minimum cool time gets a fresh cooltimeIndex id, and the buff is
 * appended under its effect. Notify*, ApplyItemBuff and CancelBuff start or stop buffs already in
 * the lists. GetBuffValue and GetBaseBuffValue sum main values, keeping flat values apart from
 * percentages scaled by 0.0001.
 */
using System.Collections.Generic;
using RennoTro;
using TangentFramework;

public class ATInGameObjectAbility : ATInGameObject
{
	/// <summary>
	/// Delegate shapes that the Add* methods forward to buff constructors; ATPet also wraps PetAI
	/// setters as Callback.
	/// </summary>
	public delegate void Callback(bool active);

	public delegate void CallbackCondition(float value2, int value1);

	public delegate bool CheckCallback();

	/// <summary>
	/// Shared counter for cool time ids. Each buff built from a row with a positive MinCoolTime
	/// takes the next value (0, 1, 2, ...), and buffs without one get -1.
	/// </summary>
	protected int cooltimeIndex;

	/// <summary>
	/// One list per effect. ApplyItemBuff treats element 0 as the item buff it refreshes, and
	/// CheckBuffEffect reads the last element.
	/// </summary>
	protected Dictionary<ItemTableMgr.Ability_Effect, List<Tangent.Game.Buff>> BuffList = new Dictionary<ItemTableMgr.Ability_Effect, List<Tangent.Game.Buff>>();

	/// <summary>
	/// Takes every buff of the effect back out through RemoveAction and then drops the effect key,
	/// so a later Add* starts a new list.
	/// </summary>
	protected void ClearBuffData(ItemTableMgr.Ability_Effect buffType)
	{
		if (BuffList.ContainsKey(buffType))
		{
			List<Tangent.Game.Buff> list = BuffList[buffType];
			// The count is taken once and list[0] is removed on each pass; with 3 buffs the loop
			// runs 3 times, each time on the new head.
			int num = list.Count;
			for (int i = 0; i < num; i++)
			{
				RemoveAction(list[0]);
				list.Remove(list[0]);
			}
			BuffList[buffType].Clear();
			BuffList.Remove(buffType);
		}
	}

	/// <summary>
	/// Removes only the buffs whose IsBase() is false and keeps the base buffs in their order; the
	/// effect key stays even if the list ends up empty.
	/// </summary>
	protected void ClearBuffDataIgnoreBaseStat(ItemTableMgr.Ability_Effect buffType)
	{
		if (BuffList.ContainsKey(buffType))
		{
			List<Tangent.Game.Buff> list = BuffList[buffType];
			int num = 0;
			// The index moves only past kept buffs, because after a removal the next buff slides
			// into the same slot. Example: [base, x, base, y] keeps index 0, removes x at 1, keeps
			// the base now at 1, removes y at 2, and ends as [base, base].
			while (num < list.Count)
			{
				if (list[num].IsBase())
				{
					num++;
					continue;
				}
				RemoveAction(list[num]);
				list.Remove(list[num]);
			}
		}
	}

	/// <summary>
	/// The incoming value is truncated to int and passed through the table's additive lookup for
	/// itemid before the buff is built, so 12.7 is looked up as 12.
	/// </summary>
	protected void AddBuffData(ItemTableMgr.Ability_Effect buffType, int itemid, float value)
	{
		value = MonoSingleton<ItemTableMgr>.instance.GetAdditiveAbilityValue(itemid, 0, buffType, (int)value, ItemTableMgr.Ability_TriggerCondition.None);
		if (!BuffList.ContainsKey(buffType))
		{
			BuffList[buffType] = new List<Tangent.Game.Buff>();
		}
		BuffList[buffType].Add(AddToActionPool(new Tangent.Game.Buff(buffType, value, 0, true)));
	}

	/// <summary>
	/// Builds one ConditionBuff per table row for this object's id and the given trigger condition;
	/// with no rows it still leaves an empty list under the effect. The cool time handed over is
	/// GetAbilityCoolTime of the row's minimum and maximum.
	/// </summary>
	protected void AddBuffDataByCondition(ItemTableMgr.Ability_Effect buffType, CallbackCondition callbackcondition, ItemTableMgr.Ability_TriggerCondition condition, CheckCallback callcheck = null)
	{
		List<ItemAbilityValueInfo> additiveAbilityList = MonoSingleton<ItemTableMgr>.instance.GetAdditiveAbilityList(GetID(), 0, buffType, 0L, condition);
		if (!BuffList.ContainsKey(buffType))
		{
			BuffList[buffType] = new List<Tangent.Game.Buff>();
		}
		for (int i = 0; i < additiveAbilityList.Count; i++)
		{
			float num = additiveAbilityList[i].Value2;
			float abilityCoolTime = MonoSingleton<ItemTableMgr>.instance.GetAbilityCoolTime(additiveAbilityList[i].MinCoolTime, additiveAbilityList[i].MaxCoolTime);
			List<Tangent.Game.Buff> list = BuffList[buffType];
			int itemAbilityId = additiveAbilityList[i].ItemAbilityId;
			int cooltimeId;
			// Only a positive MinCoolTime consumes an id: with cooltimeIndex at 4, two such rows
			// get 4 and 5 and leave the counter at 6.
			if (additiveAbilityList[i].MinCoolTime > 0f)
			{
				cooltimeId = cooltimeIndex++;
			}
			else
			{
				cooltimeId = -1;
			}
			list.Add(AddToActionPool(new Tangent.Game.ConditionBuff(itemAbilityId, cooltimeId, buffType, null, callcheck, callbackcondition, num, abilityCoolTime, additiveAbilityList[i].ExecuteChance, condition, additiveAbilityList[i].TriggerConditionValue1, additiveAbilityList[i].TriggerConditionValue2, additiveAbilityList[i].Value1, additiveAbilityList[i].UseAblePercent)));
		}
	}

	/// <summary>
	/// Same row loop as AddBuffDataByCondition, but it builds ConditionChanceBuff and passes the
	/// row's EffectiveTime where that method passes a computed cool time. All three callbacks are
	/// optional and forwarded as given.
	/// </summary>
	protected void AddBuffDataByConditionChance(ItemTableMgr.Ability_Effect buffType, ItemTableMgr.Ability_TriggerCondition condition = ItemTableMgr.Ability_TriggerCondition.None, CheckCallback checkCallback = null, Callback Callback = null, CallbackCondition conditionCallback = null)
	{
		List<ItemAbilityValueInfo> additiveAbilityList = MonoSingleton<ItemTableMgr>.instance.GetAdditiveAbilityList(GetID(), 0, buffType, 0L, condition);
		if (!BuffList.ContainsKey(buffType))
		{
			BuffList[buffType] = new List<Tangent.Game.Buff>();
		}
		for (int i = 0; i < additiveAbilityList.Count; i++)
		{
			float value = additiveAbilityList[i].Value2;
			List<Tangent.Game.Buff> list = BuffList[buffType];
			int itemAbilityId = additiveAbilityList[i].ItemAbilityId;
			int cooltimeId;
			if (additiveAbilityList[i].MinCoolTime > 0f)
			{
				cooltimeId = cooltimeIndex++;
			}
			else
			{
				cooltimeId = -1;
			}
			list.Add(AddToActionPool(new Tangent.Game.ConditionChanceBuff(itemAbilityId, cooltimeId, buffType, Callback, conditionCallback, checkCallback, value, additiveAbilityList[i].EffectiveTime, additiveAbilityList[i].ExecuteChance, condition, additiveAbilityList[i].TriggerConditionValue1, additiveAbilityList[i].TriggerConditionValue2, additiveAbilityList[i].Value1, additiveAbilityList[i].UseAblePercent)));
		}
	}

	/// <summary>
	/// Builds a ConstantCheckConditionBuff per row with the computed cool time. Only checkCallback
	/// and Callback are forwarded; the condition callback slot gets null.
	/// </summary>
	protected void AddBuffDataByConstanceCheckCondition(ItemTableMgr.Ability_Effect buffType, ItemTableMgr.Ability_TriggerCondition condition = ItemTableMgr.Ability_TriggerCondition.None, CheckCallback checkCallback = null, Callback Callback = null)
	{
		List<ItemAbilityValueInfo> additiveAbilityList = MonoSingleton<ItemTableMgr>.instance.GetAdditiveAbilityList(GetID(), 0, buffType, 0L, condition);
		if (!BuffList.ContainsKey(buffType))
		{
			BuffList[buffType] = new List<Tangent.Game.Buff>();
		}
		for (int i = 0; i < additiveAbilityList.Count; i++)
		{
			float num = additiveAbilityList[i].Value2;
			float abilityCoolTime = MonoSingleton<ItemTableMgr>.instance.GetAbilityCoolTime(additiveAbilityList[i].MinCoolTime, additiveAbilityList[i].MaxCoolTime);
			List<Tangent.Game.Buff> list = BuffList[buffType];
			int itemAbilityId = additiveAbilityList[i].ItemAbilityId;
			int cooltimeId;
			if (additiveAbilityList[i].MinCoolTime > 0f)
			{
				cooltimeId = cooltimeIndex++;
			}
			else
			{
				cooltimeId = -1;
			}
			list.Add(AddToActionPool(new Tangent.Game.ConstantCheckConditionBuff(itemAbilityId, cooltimeId, buffType, Callback, null, checkCallback, num, abilityCoolTime, additiveAbilityList[i].ExecuteChance, condition, additiveAbilityList[i].TriggerConditionValue1, additiveAbilityList[i].TriggerConditionValue2, additiveAbilityList[i].Value1, additiveAbilityList[i].UseAblePercent)));
		}
	}

	/// <summary>
	/// Rows come from GetApplyActiveSkill for characterId rather than this object's id. Every buff
	/// is stored under the given effect with trigger condition None and the row's EffectiveTime in
	/// the time slot.
	/// </summary>
	protected void AddBuffDataByActiveSkill(ItemTableMgr.Ability_Effect buffType, CheckCallback checkCallback, int characterId)
	{
		List<ItemAbilityValueInfo> applyActiveSkill = MonoSingleton<ItemTableMgr>.instance.GetApplyActiveSkill(characterId);
		if (!BuffList.ContainsKey(buffType))
		{
			BuffList[buffType] = new List<Tangent.Game.Buff>();
		}
		for (int i = 0; i < applyActiveSkill.Count; i++)
		{
			float num = applyActiveSkill[i].Value2;
			float effectiveTime = applyActiveSkill[i].EffectiveTime;
			List<Tangent.Game.Buff> list = BuffList[buffType];
			int itemAbilityId = applyActiveSkill[i].ItemAbilityId;
			int cooltimeId;
			if (applyActiveSkill[i].MinCoolTime > 0f)
			{
				cooltimeId = cooltimeIndex++;
			}
			else
			{
				cooltimeId = -1;
			}
			list.Add(AddToActionPool(new Tangent.Game.ConstantCheckConditionBuff(itemAbilityId, cooltimeId, buffType, null, null, checkCallback, num, effectiveTime, applyActiveSkill[i].ExecuteChance, ItemTableMgr.Ability_TriggerCondition.None, applyActiveSkill[i].TriggerConditionValue1, applyActiveSkill[i].TriggerConditionValue2, applyActiveSkill[i].Value1, applyActiveSkill[i].UseAblePercent)));
		}
	}

	/// <summary>
	/// Builds a CoolTimeBuff per row and hands it MinCoolTime, MaxCoolTime, EffectiveTime and the
	/// cool time type instead of one precomputed cool time. These are the only buffs a plain pause
	/// in OnPauseAbility reaches.
	/// </summary>
	protected void AddBuffDataByCoolTime(ItemTableMgr.Ability_Effect buffType, Tangent.Game.CoolTimeBuff.CoolTimeType type2, ItemTableMgr.Ability_TriggerCondition condition, CallbackCondition callbackcondition, Callback call = null)
	{
		List<ItemAbilityValueInfo> additiveAbilityList = MonoSingleton<ItemTableMgr>.instance.GetAdditiveAbilityList(GetID(), 0, buffType, 0L, condition);
		if (!BuffList.ContainsKey(buffType))
		{
			BuffList[buffType] = new List<Tangent.Game.Buff>();
		}
		for (int i = 0; i < additiveAbilityList.Count; i++)
		{
			float num = additiveAbilityList[i].Value2;
			List<Tangent.Game.Buff> list = BuffList[buffType];
			int itemAbilityId = additiveAbilityList[i].ItemAbilityId;
			int cooltimeId;
			if (additiveAbilityList[i].MinCoolTime > 0f)
			{
				cooltimeId = cooltimeIndex++;
			}
			else
			{
				cooltimeId = -1;
			}
			list.Add(AddToActionPool(new Tangent.Game.CoolTimeBuff(itemAbilityId, cooltimeId, buffType, type2, call, callbackcondition, null, num, additiveAbilityList[i].EffectiveTime, additiveAbilityList[i].MinCoolTime, additiveAbilityList[i].MaxCoolTime, additiveAbilityList[i].ExecuteChance, condition, additiveAbilityList[i].TriggerConditionValue1, additiveAbilityList[i].TriggerConditionValue2, additiveAbilityList[i].Value1, additiveAbilityList[i].UseAblePercent)));
		}
	}

	/// <summary>
	/// Rows come from the treasure item table for the effect with condition None.
	/// AvailableNumberBuff gets no item ability id or cool time id, only the computed cool time and
	/// the callback.
	/// </summary>
	protected void AddBufDataByAvailableNumber(ItemTableMgr.Ability_Effect buffType, Callback callback)
	{
		List<ItemAbilityValueInfo> applyAbilityTreasureItem = MonoSingleton<ItemTableMgr>.instance.GetApplyAbilityTreasureItem(buffType, ItemTableMgr.Ability_TriggerCondition.None);
		if (!BuffList.ContainsKey(buffType))
		{
			BuffList[buffType] = new List<Tangent.Game.Buff>();
		}
		for (int i = 0; i < applyAbilityTreasureItem.Count; i++)
		{
			float num = applyAbilityTreasureItem[i].Value2;
			float abilityCoolTime = MonoSingleton<ItemTableMgr>.instance.GetAbilityCoolTime(applyAbilityTreasureItem[i].MinCoolTime, applyAbilityTreasureItem[i].MaxCoolTime);
			BuffList[buffType].Add(AddToActionPool(new Tangent.Game.AvailableNumberBuff(buffType, callback, null, null, num, abilityCoolTime, applyAbilityTreasureItem[i].ExecuteChance, ItemTableMgr.Ability_TriggerCondition.None, applyAbilityTreasureItem[i].Value1, applyAbilityTreasureItem[i].UseAblePercent, 0, 0)));
		}
	}

	/// <summary>
	/// Uses only the first row for itemid under Behavior_TagAction; with no rows it returns after
	/// creating the effect's empty list.
	/// </summary>
	protected void AddBuffDatabyTag(ItemTableMgr.Ability_Effect buffType, CallbackCondition callbackcondition, int itemid, float value = 0f)
	{
		List<ItemAbilityValueInfo> applyAbilityCharacterSkillByCondition = MonoSingleton<ItemTableMgr>.instance.GetApplyAbilityCharacterSkillByCondition(itemid, buffType, ItemTableMgr.Ability_TriggerCondition.Behavior_TagAction);
		if (!BuffList.ContainsKey(buffType))
		{
			BuffList[buffType] = new List<Tangent.Game.Buff>();
		}
		if (applyAbilityCharacterSkillByCondition.Count <= 0)
		{
			return;
		}
		long addValue = (long)value;
		float num = value;
		// A positive value is truncated to long and passed with all rows to GetApplyAbilityValue,
		// while zero or negative takes the first row's Value2 unchanged. Example: value 35.9 is
		// looked up as 35, and value 0 uses the table value.
		num = ((!(value > 0f)) ? applyAbilityCharacterSkillByCondition[0].Value2 : MonoSingleton<ItemTableMgr>.instance.GetApplyAbilityValue(0, applyAbilityCharacterSkillByCondition, addValue));
		List<Tangent.Game.Buff> list = BuffList[buffType];
		int itemAbilityId = applyAbilityCharacterSkillByCondition[0].ItemAbilityId;
		int cooltimeId;
		if (applyAbilityCharacterSkillByCondition[0].MinCoolTime > 0f)
		{
			// Pre-increment here: with cooltimeIndex at 4 this buff gets id 5 and the counter ends
			// at 5, whereas the other adders hand out 4.
			cooltimeId = ++cooltimeIndex;
		}
		else
		{
			cooltimeId = -1;
		}
		list.Add(AddToActionPool(new Tangent.Game.TagBuff(itemAbilityId, cooltimeId, buffType, callbackcondition, num, applyAbilityCharacterSkillByCondition[0].EffectiveTime, applyAbilityCharacterSkillByCondition[0].MinCoolTime, applyAbilityCharacterSkillByCondition[0].MaxCoolTime, 0, 0, 0, applyAbilityCharacterSkillByCondition[0].UseAblePercent)));
	}

	/// <summary>
	/// Starts the effect's item buff, creating it on first use. Returns false when the battle
	/// reports IsFinish(30f), or on first use when no ability info exists.
	/// </summary>
	protected bool ApplyItemBuff(ItemTableMgr.Ability_Effect buffType, Callback callback, int itemid = 0, bool bDecimal = false)
	{
		if (((ATBattleManager)Tangent.Game.BattleManager.Instance).IsFinish(30f))
		{
			return false;
		}
		// With itemid 0 the lookup is skipped, so an existing buff is re-executed without its time
		// being changed.
		ItemAbilityInfo itemAbilityInfo = ((itemid == 0) ? null : ((TomInGameManager)InGameManager.Instance).GetItemAbilityInfo(itemid, buffType));
		if (BuffList.ContainsKey(buffType) && BuffList[buffType].Count > 0)
		{
			if (itemAbilityInfo != null)
			{
				float effectiveTime = itemAbilityInfo.GetAbilityValueInfo().EffectiveTime;
				if (BuffList[buffType][0].IsExecuting())
				{
					// Keeps the longer of the item's EffectiveTime and the running buff's
					// remaining time before cancelling it. Remaining 8 with a new time of 5
					// restarts at 8; remaining 3 restarts at 5.
					effectiveTime = ((!(effectiveTime > BuffList[buffType][0].GetRemainingExecutionTime())) ? BuffList[buffType][0].GetRemainingExecutionTime() : effectiveTime);
					BuffList[buffType][0].Cancel();
				}
				BuffList[buffType][0].SetExecutionTime(effectiveTime);
			}
			BuffList[buffType][0].ExecuteBuff(0);
			return true;
		}
		// On first use the value is read in hundredths, because true is passed as bDecimal.
		bool flag = AddItemBuffData(buffType, callback, itemAbilityInfo, true);
		// The count check covers AddItemBuffData returning true without adding anything when
		// callback is null.
		if (flag && BuffList[buffType].Count > 0)
		{
			BuffList[buffType][0].ExecuteBuff(0);
		}
		return flag;
	}

	/// <summary>
	/// Cancels the executing buffs of the effect in list order; with one set it stops after the
	/// first it cancels and leaves later ones running.
	/// </summary>
	protected void CancelBuff(ItemTableMgr.Ability_Effect bufftype, bool one = false)
	{
		if (!BuffList.ContainsKey(bufftype) || BuffList[bufftype].Count <= 0)
		{
			return;
		}
		for (int i = 0; i < BuffList[bufftype].Count; i++)
		{
			if (BuffList[bufftype][i].IsExecuting())
			{
				BuffList[bufftype][i].Cancel();
				if (one)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// The bDecimal path scales by 0.01, so a table value of 150 becomes 1.5. Without a callback
	/// nothing is added but true is still returned, so the caller checks the list before indexing
	/// it.
	/// </summary>
	protected bool AddItemBuffData(ItemTableMgr.Ability_Effect buffType, Callback callback, ItemAbilityInfo info, bool bDecimal = false)
	{
		if (info == null)
		{
			return false;
		}
		if (!BuffList.ContainsKey(buffType))
		{
			BuffList[buffType] = new List<Tangent.Game.Buff>();
		}
		float value = info.GetAbilityValue() * (bDecimal ? 0.01f : 1f);
		float effectiveTime = info.GetAbilityValueInfo().EffectiveTime;
		float executeChance = info.GetAbilityValueInfo().ExecuteChance;
		int useAblePercent = info.GetAbilityValueInfo().UseAblePercent;
		int itemAbilityId = info.GetAbilityValueInfo().ItemAbilityId;
		if (callback != null)
		{
			// Every buff made here gets cool time id -1 and trigger condition None.
			BuffList[buffType].Add(AddToActionPool(new Tangent.Game.Buff(itemAbilityId, -1, buffType, callback, value, effectiveTime, executeChance, ItemTableMgr.Ability_TriggerCondition.None, 0, 0, useAblePercent, true)));
		}
		return true;
	}

	/// <summary>
	/// Executes, with this object's id, every buff in every list whose condition equals the given
	/// one. The Dictionary enumerator throws if a key is added to BuffList while the loop runs, so
	/// code reached from buff execution here must not add new effects.
	/// </summary>
	public void NotifyConditionBuff(ItemTableMgr.Ability_TriggerCondition condition)
	{
		Dictionary<ItemTableMgr.Ability_Effect, List<Tangent.Game.Buff>>.Enumerator enumerator = BuffList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			List<Tangent.Game.Buff> value = enumerator.Current.Value;
			for (int i = 0; i < value.Count; i++)
			{
				if (value[i].GetCondition() == condition)
				{
					value[i].ExecuteBuff(GetID());
				}
			}
		}
	}

	/// <summary>
	/// Fires nothing. It sums the main values of the matching buffs across all effects, executing
	/// or not, and truncates toward zero: 2.5 and 1.7 give 4.
	/// </summary>
	public int NotifyConditionBuffAndGetValue(ItemTableMgr.Ability_TriggerCondition condition)
	{
		float num = 0f;
		Dictionary<ItemTableMgr.Ability_Effect, List<Tangent.Game.Buff>>.Enumerator enumerator = BuffList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			List<Tangent.Game.Buff> value = enumerator.Current.Value;
			for (int i = 0; i < value.Count; i++)
			{
				if (value[i].GetCondition() == condition)
				{
					num += value[i].GetMainValue();
				}
			}
		}
		return (int)num;
	}

	/// <summary>
	/// Re-executes only the first buff of the effect that is already executing; an idle list or a
	/// missing effect does nothing.
	/// </summary>
	public void NotifyBuff(ItemTableMgr.Ability_Effect effect)
	{
		if (!BuffList.ContainsKey(effect))
		{
			return;
		}
		for (int i = 0; i < BuffList[effect].Count; i++)
		{
			if (BuffList[effect][i].IsExecuting())
			{
				BuffList[effect][i].ExecuteBuff(GetID());
				break;
			}
		}
	}

	public bool CheckBuffEffect(ItemTableMgr.Ability_Effect buffType)
	{
		// Reads the last buff of the effect; an effect with no entry yields no buff.
		Tangent.Game.Buff buff = GetBuff(buffType, BuffList.ContainsKey(buffType) ? BuffList[buffType].Count - 1 : -1);
		if (buff == null)
		{
			return false;
		}
		return buff.CheckBuff();
	}

	/// <summary>
	/// Returns null for a missing effect, an index past the end, or -1, which CheckBuffEffect
	/// passes for a missing effect.
	/// </summary>
	public Tangent.Game.Buff GetBuff(ItemTableMgr.Ability_Effect buffType, int index = 0)
	{
		if (BuffList.ContainsKey(buffType) && BuffList[buffType].Count > index && index != -1)
		{
			return BuffList[buffType][index];
		}
		return null;
	}

	/// <summary>
	/// Flat sum of the main values of executing buffs, with no chance or percent handling; GetMaxHP
	/// and GetCriticalChance rely on it.
	/// </summary>
	protected float GetBuffValue(ItemTableMgr.Ability_Effect bufftype)
	{
		if (!BuffList.ContainsKey(bufftype))
		{
			return 0f;
		}
		float num = 0f;
		List<Tangent.Game.Buff> list = BuffList[bufftype];
		if (list != null && list.Count > 0)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].IsExecuting())
				{
					num += list[i].GetMainValue();
				}
			}
		}
		return num;
	}

	/// <summary>
	/// Adds up the per-index overload over every buff of the effect, so each percentage is applied
	/// separately against value.
	/// </summary>
	public float GetBuffValue(ItemTableMgr.Ability_Effect bufftype, int itemid, long value)
	{
		float num = 0f;
		if (BuffList.ContainsKey(bufftype))
		{
			List<Tangent.Game.Buff> list = BuffList[bufftype];
			for (int i = 0; i < list.Count; i++)
			{
				num += GetBuffValue(bufftype, itemid, value, i);
			}
		}
		return num;
	}

	/// <summary>
	/// Counts the buff at index only if it is executing and IsChance() holds. A positive sub value
	/// must equal itemid, else the result is 0. Percent values are in hundredths of a percent: main
	/// value 2500 scales to 0.25, so value 400 yields 100.
	/// </summary>
	public float GetBuffValue(ItemTableMgr.Ability_Effect bufftype, int itemid, long value, int index)
	{
		float num = 0f;
		float num2 = 0f;
		if (BuffList.ContainsKey(bufftype))
		{
			List<Tangent.Game.Buff> list = BuffList[bufftype];
			if (list.Count > index && list[index].IsExecuting() && list[index].IsChance())
			{
				if (list[index].GetSubValue() > 0 && list[index].GetSubValue() != itemid)
				{
					return 0f;
				}
				if (list[index].IsPercent())
				{
					num2 += list[index].GetMainValue();
				}
				else
				{
					num += list[index].GetMainValue();
				}
			}
			if (num2 > 0f)
			{
				num += value * Utils.RoundValue(num2 * 0.0001f, 2);
			}
		}
		return num;
	}

	/// <summary>
	/// Pools every qualifying buff of the effect: flat values are truncated to long one at a time,
	/// and percentages are summed and applied once. Example: flats 10.8 and 5.5 give 15, and
	/// percents 1000 and 500 give 0.15, which on value 200 makes 15 + 30 = 45. Sub values are not
	/// checked here.
	/// </summary>
	public long GetBuffValue(ItemTableMgr.Ability_Effect bufftype, long value)
	{
		long num = 0L;
		float num2 = 0f;
		if (BuffList.ContainsKey(bufftype))
		{
			List<Tangent.Game.Buff> list = BuffList[bufftype];
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].IsExecuting() && list[i].IsChance())
				{
					if (list[i].IsPercent())
					{
						num2 += list[i].GetMainValue();
					}
					else
					{
						num += (long)list[i].GetMainValue();
					}
				}
			}
			if (num2 > 0f)
			{
				num += (long)((float)value * Utils.RoundValue(num2 * 0.0001f, 2));
			}
		}
		return num;
	}

	/// <summary>
	/// With alwaysCalc it ignores the lists and asks the table for this object's additive value on
	/// the truncated input. Otherwise base buffs count their main value outright, executing or not,
	/// and other buffs go through the percent path against value.
	/// </summary>
	public float GetBaseBuffValue(ItemTableMgr.Ability_Effect bufftype, float value, bool alwaysCalc = false)
	{
		float num = 0f;
		if (alwaysCalc)
		{
			num = MonoSingleton<ItemTableMgr>.instance.GetAdditiveAbilityValue(GetID(), 0, bufftype, (int)value, ItemTableMgr.Ability_TriggerCondition.None);
		}
		else if (BuffList.ContainsKey(bufftype))
		{
			for (int i = 0; i < BuffList[bufftype].Count; i++)
			{
				if (BuffList[bufftype][i].IsBase())
				{
					num += BuffList[bufftype][i].GetMainValue();
				}
				else
				{
					num += GetBuffValue(bufftype, GetID(), (long)value, i);
				}
			}
		}
		return num;
	}

	public float GetBaseSpeed()
	{
		return GetParameter().GetMoveSpeed();
	}

	public virtual float GetReduceHP()
	{
		return 0f;
	}

	public override float GetSpeed()
	{
		// The speed buff's percentage is taken against the raw move speed, before the stage's
		// speed variation is added.
		float num = GetParameter().GetMoveSpeed() + GetBaseBuffValue(ItemTableMgr.Ability_Effect.AddSpeed, GetParameter().GetMoveSpeed()) + ((ATBattleManager)Tangent.Game.BattleManager.Instance).GetStageSpeedVariation();
		return num;
	}

	public override int GetAttack()
	{
		// Doubles the attack when the critical chance is at least a random integer from 0 to 99.
		// Range with int arguments excludes 100, so a chance of 100 or more always doubles.
		int num = (((float)this.GetCriticalChance() >= (float)UnityEngine.Random.Range(0, 100)) ? 2 : 1);
		return (GetParameter().GetAttack() + (int)GetBaseBuffValue(ItemTableMgr.Ability_Effect.AddDamage, GetParameter().GetAttack())) * num;
	}

	public override float GetRange()
	{
		// AddAttackRange totals are in hundredths: 150 adds 1.5 range.
		return GetParameter().GetAttackRange() + Utils.RoundValue(GetBaseBuffValue(ItemTableMgr.Ability_Effect.AddAttackRange, GetParameter().GetAttackRange()) * 0.01f, 2);
	}

	public override float GetDuration()
	{
		return GetParameter().GetDuration() + GetBaseBuffValue(ItemTableMgr.Ability_Effect.AddDuration, GetParameter().GetDuration());
	}

	public override float GetCoolTime()
	{
		// Cool time buffs subtract: base 3 with a buff total of 0.5 gives 2.5.
		return GetParameter().GetCoolTime() - GetBaseBuffValue(ItemTableMgr.Ability_Effect.BuffCoolTime, GetParameter().GetCoolTime());
	}

	public override int GetScore()
	{
		return GetParameter().GetScore();
	}

	public override int GetDefense()
	{
		return GetParameter().GetDefense() + (int)GetBaseBuffValue(ItemTableMgr.Ability_Effect.AddArmor, GetParameter().GetDefense());
	}

	public override float GetMaxHP()
	{
		return GetParameter().GetMaxHP() + GetBuffValue(ItemTableMgr.Ability_Effect.AddMaxHp);
	}

	public override float GetCriticalChance()
	{
		// The buff total is in hundredths: 550 adds 5.5 to the chance that GetAttack compares
		// against.
		return GetParameter().GetCriticalChance() + Utils.RoundValue(GetBuffValue(ItemTableMgr.Ability_Effect.AddCriticalChance) * 0.01f, 2);
	}

	/// <summary>
	/// True as soon as any buff of the effect is executing; false for an effect with no list.
	/// </summary>
	protected bool IsExecutingAbility(ItemTableMgr.Ability_Effect effect)
	{
		if (BuffList.ContainsKey(effect))
		{
			List<Tangent.Game.Buff> list = BuffList[effect];
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].IsExecuting())
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Behavior_Crash buffs ignore the pause argument and are paused exactly when the battle mode
	/// is neither BATTLE nor 0. Other buffs follow pause when unpausing or when allpause is set. A
	/// plain pause (pause true, allpause false) reaches only CoolTimeBuff instances and leaves the
	/// rest running.
	/// </summary>
	public void OnPauseAbility(bool pause, bool allpause = false)
	{
		Dictionary<ItemTableMgr.Ability_Effect, List<Tangent.Game.Buff>>.Enumerator enumerator = BuffList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			List<Tangent.Game.Buff> value = enumerator.Current.Value;
			for (int i = 0; i < value.Count; i++)
			{
				if (value[i].GetCondition() == ItemTableMgr.Ability_TriggerCondition.Behavior_Crash)
				{
					ATBattleManager.MODE mode = ((ATBattleManager)Tangent.Game.BattleManager.Instance).GetMode();
					value[i].SetPause(mode != ATBattleManager.MODE.BATTLE && mode != 0);
				}
				else if (allpause || !pause)
				{
					value[i].SetPause(pause);
				}
				else if (value[i] is Tangent.Game.CoolTimeBuff)
				{
					(value[i] as Tangent.Game.CoolTimeBuff).SetPause(pause);
				}
			}
		}
	}

	/// <summary>
	/// Calls OnDestroy on each buff but leaves BuffList and its entries in place.
	/// </summary>
	public void DestroyAbility()
	{
		Dictionary<ItemTableMgr.Ability_Effect, List<Tangent.Game.Buff>>.Enumerator enumerator = BuffList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			List<Tangent.Game.Buff> value = enumerator.Current.Value;
			for (int i = 0; i < value.Count; i++)
			{
				value[i].OnDestroy();
			}
		}
	}
}
