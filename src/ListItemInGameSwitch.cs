/*
 * Drives one tag-switch slot in the in-game HUD: a portrait with an HP bar, a ring charge gauge, a
 * tag cooldown overlay and a timed passive heal. Set stores the character and the click callback.
 * SettingUI finds the matching runner in the battle manager and reads the heal settings from the
 * config table. Outside code pushes gauge values through ChamingChar and the cooldown through
 * SetTagCoolTime, and calls TagWatingHeal each frame. A click on the background invokes the
 * callback only when IsAbleTag passes.
 */
#region using

using System;
using RennoTro;
using Tangent;
using Tangent.Game;
using TangentFramework;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class ListItemInGameSwitch : ListItem
{
	private PlayerData.UserCharacterItem CharacterItemInfo = null;

	private TomRunnerController targetRunner;
	private bool OnPlayedCharacter = false;

	private Action<ListItemInGameSwitch> m_onClick = null;

	public Image sp_img_charimg
	{ get; set; }

	public Image sp_img_tagCoolTime
	{ get; set; }

	public Text sp_txt_RingChargeCount
	{ get; set; }

	public Image sp_img_hp_bar
	{ get; set; }

	public Text sp_txt_tagCoolTime
	{ get; set; }

	public GameObject sp_obj_RingGauge01
	{ get; set; }

	public GameObject sp_obj_RingGauge02
	{ get; set; }

	public GameObject sp_obj_RingGauge03
	{ get; set; }

	public GameObject sp_obj_RingGauge04
	{ get; set; }

	public GameObject sp_obj_RingGaugeMax
	{ get; set; }

	public GameObject sp_obj_Heal
	{ get; set; }

	public override void init()
	{
	}

	public override void OnListItemActivated()
	{
		SettingUI();
	}

	/// <summary>
	/// A tag needs every condition below to hold: a main runner that exists, is alive, is
	/// controllable, is followed by the camera and is not already tagging. There must also be no
	/// cooldown fill and at least one full ring, since the count text is active only when the
	/// charge is 1 or more.
	/// </summary>
	private bool IsAbleTag()
	{
		TomRunnerController character = ((ATBattleManager)Tangent.Game.BattleManager.Instance).GetMain();

		if (character == null)
		{
			return false;
		}

		if (character.tagging)
		{
			return false;
		}

		if (!character.GetControllable())
		{
			return false;
		}

		if (character.GetHP() <= 0)
		{
			return false;
		}

		if (character.IsDead())
		{
			return false;
		}

		if (TomInGameCamera.Instance.GetTarget() != character)
		{
			return false;
		}

		if (sp_img_tagCoolTime.fillAmount > 0)
		{
			return false;
		}

		if (false == sp_txt_RingChargeCount.gameObject.activeSelf)
		{
			return false;
		}

		return true;
	}

	public override void OnBtnClickEvent(GameObject go)
	{
		// Once the battle has finished, clicks are dropped before the base handler sees them.
		if (((ATBattleManager)Tangent.Game.BattleManager.Instance).IsFinish())
		{
			return;
		}

		base.OnBtnClickEvent(go);
		switch (go.name)
		{
			case "Image_Bg":
				if (!OnPlayedCharacter && IsAbleTag() && m_onClick != null)
				{
					MonoSingleton<OngoingGameDataMgr>.instance.AddUserBehavior(QuestTableMgr.PostconditionType.BehaviorCount_TagPlay, 1);
					m_onClick(this);
				}
				break;
		}
	}

	public void Set(PlayerData.UserCharacterItem info, Action<ListItemInGameSwitch> onClick)
	{
		CharacterItemInfo = info;
		if (sp_img_charimg != null)
		{
			SettingUI();
		}

		m_onClick = onClick;
	}

	public void Clear()
	{
		CharacterItemInfo.ItemId = 0;
	}

	private void SettingUI()
	{
		ItemInfo itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(CharacterItemInfo.ItemId);

		sp_img_charimg.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemInfo.Icon + "nr");
		sp_img_tagCoolTime.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemInfo.Icon + "dis");

		var sm = ((ATBattleManager)Tangent.Game.BattleManager.Instance);
		targetRunner = sm.GetCharacter(itemInfo.ItemId);

		// When no runner matches this item, the bar shows full.
		if (targetRunner)
		{
			sp_img_hp_bar.fillAmount = targetRunner.GetNormalizeNotUsePercentHP();
		}
		else
		{
			sp_img_hp_bar.fillAmount = 1f;
		}

		SetRingGauge(guageValue);

		// Starting at zero makes the first qualifying TagWatingHeal call heal at once.
		coolTimeValue = 0;
		// The config value is scaled by 0.01, so a stored 150 becomes 1.5 seconds between heals.
		tagHealCoolTime = Utils.RoundValue(MonoSingleton<ConfigTableMgr>.instance.GetConfigData("TagHealCoolTime") * 0.01f, 2);
		tagHealRecoveryPoint = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("TagHealRecoveryPoint");
		tagHealRecoveryMax = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("TagHealRecoveryMax");
		sp_obj_Heal.SetActive(false);
	}

	public int GetItemIndex()
	{
		return CharacterItemInfo.ItemId;
	}

	public bool GetOnPlayedCharacter()
	{
		return OnPlayedCharacter;
	}

	/// <summary>
	/// Returns the bar fill as the HP fraction. Before the UI is bound, it reports full health.
	/// </summary>
	public float GetHP()
	{
		if (sp_img_hp_bar == null)
		{
			return 1f;
		}
		return sp_img_hp_bar.fillAmount;
	}

	public void SetOnPlayedCharacter(bool IsOn)
	{
		OnPlayedCharacter = IsOn;
		if (IsOn && sp_img_charimg != null)
		{
			SettingUI();
		}
	}

	float guageValue = 0f;
	public void ChamingChar(float Value)
	{
		if (guageValue != Value)
		{
			guageValue = Value;

			SetRingGauge(guageValue);
		}
	}


	/// <summary>
	/// The integer part counts full rings and the fraction is split into quarters. A value of 1.6
	/// gives one ring and (int)(0.6 * 4) = 2 segments. At 2 or more, only the max indicator shows.
	/// </summary>
	void SetRingGauge(float value)
	{
		int iringCount = (int)value;
		int igaugeCount = (int)((value - iringCount) * 4);
		bool bIsMax = iringCount >= 2;

		sp_obj_RingGauge01.SetActive(igaugeCount > 0 && !bIsMax);
		sp_obj_RingGauge02.SetActive(igaugeCount > 1 && !bIsMax);
		sp_obj_RingGauge03.SetActive(igaugeCount > 2 && !bIsMax);
		sp_obj_RingGauge04.SetActive(igaugeCount > 3 && !bIsMax);

		sp_obj_RingGaugeMax.SetActive(bIsMax);

		SetRingChageCount(value);
	}

	void SetRingChageCount(float value)
	{
		int iringCount = (int)value;

		sp_txt_RingChargeCount.gameObject.SetActive((iringCount > 0));
		sp_txt_RingChargeCount.text = iringCount.ToString();
	}

	public void SetTagCoolTime(float t)
	{
		bool bTagCoolTime = t > 0f ? true : false;
		// Each time the cooldown overlay is switched on or off, the ring count text is reapplied.
		if (sp_img_tagCoolTime.gameObject.activeSelf != bTagCoolTime)
		{
			sp_img_tagCoolTime.gameObject.SetActive(bTagCoolTime);

			SetRingChageCount(guageValue);
		}

		if (t > 0f)
		{
			// The fill is the remaining share of the configured cooldown, so 3 seconds left of 10
			// gives 0.3.
			sp_img_tagCoolTime.fillAmount = t / TomInGameManager.ingameSetting.tagCoolTime;
			sp_txt_tagCoolTime.text = string.Empty;
		}
		else
		{
			sp_img_tagCoolTime.fillAmount = 0f;
		}
	}

	float tagHealCoolTime = 0.0f;
	float coolTimeValue = 0.0f;
	int healValue = 0;
	int tagHealRecoveryPoint = 0;
	int tagHealRecoveryMax = 0;
	/// <summary>
	/// Meant to be called every frame. While checkTagHeal holds, the countdown runs. Each time it
	/// reaches zero, the interval is reloaded, the runner is healed by the recovery point and the
	/// runner's heal total grows.
	/// </summary>
	public void TagWatingHeal()
	{
		bool bCheckTagHeal = checkTagHeal();

		if (bCheckTagHeal)
		{
			coolTimeValue -= Time.deltaTime;

			if (coolTimeValue <= 0f)
			{
				coolTimeValue = tagHealCoolTime;
				targetRunner.AddHP(tagHealRecoveryPoint);
				int addPoint = tagHealRecoveryPoint;
				// HP still gets the full point, but past the cap only the overshoot is recorded.
				// With a total of 90, a point of 20 and a max of 100, the recorded amount is 110 -
				// 100 = 10.
				if (targetRunner.GetTagHealValue() + tagHealRecoveryPoint > tagHealRecoveryMax)
				{
					addPoint = (targetRunner.GetTagHealValue() + tagHealRecoveryPoint) - tagHealRecoveryMax;
				}
				targetRunner.AddTagHealValue(addPoint);

				// Switching the effect off first means each heal re-enables it, even while it is
				// still showing.
				sp_obj_Heal.SetActive(false);
				sp_obj_Heal.SetActive(true);

				sp_img_hp_bar.fillAmount = targetRunner.GetNormalizeNotUsePercentHP();
			}
		}
	}

	/// <summary>
	/// Heals happen only in NORMAL mode, while the bar is below full, a runner exists and its
	/// healed total is under the cap.
	/// </summary>
	private bool checkTagHeal()
	{
		if (((ATBattleManager)Tangent.Game.BattleManager.Instance).GetMode() != ATBattleManager.MODE.NORMAL)
		{
			return false;
		}

		if (sp_img_hp_bar.fillAmount == 1f)
		{
			return false;
		}

		if (targetRunner == null)
		{
			return false;
		}

		if (targetRunner.GetTagHealValue() >= tagHealRecoveryMax)
		{
			return false;
		}

		return true;
	}
}
