/*
 * Companion that targets the main runner, moves with simple locomotion and shoots through PetAI
 * with range 30. Double and wide shot are plain buffs whose callbacks are PetAI's setters, and
 * SetDoubleShot and SetWideShot execute them with the given value. SetupActionsOnce must run
 * first, or those fields are still null.
 */
using UnityEngine;
using RennoTro;

public class ATPet : ATInGameObject
{
    private Tangent.Game.Buff m_doubleShot;
    private Tangent.Game.Buff m_wideShot;
    private PetAI m_ai;

    protected override void OnInitialization()
    {
        this.SetActionTarget(((ATBattleManager) Tangent.Game.BattleManager.Instance).GetMain());
    }

    protected override void SetupActionsOnce()
    {
        this.AddToActionPool(new SimpleLocomotion());
        this.m_ai = new PetAI();
        this.m_ai.SetRange(30f);
        this.AddToActionPool(this.m_ai);
        // Both buffs carry effect None, id 0 and cool time id -1, and are kept in fields rather
        // than in a buff list.
        this.m_doubleShot = new Tangent.Game.Buff(0, -1, ItemTableMgr.Ability_Effect.None, new ATInGameObjectAbility.Callback(this.m_ai.SetDoubleShot), 0f, 0f, 0f, ItemTableMgr.Ability_TriggerCondition.None, 0, 0, 0, false);
        this.m_wideShot = new Tangent.Game.Buff(0, -1, ItemTableMgr.Ability_Effect.None, new ATInGameObjectAbility.Callback(this.m_ai.SetWideShot), 0f, 0f, 0f, ItemTableMgr.Ability_TriggerCondition.None, 0, 0, 0, false);
        this.AddToActionPool(this.m_doubleShot);
        this.AddToActionPool(this.m_wideShot);
    }

    public void SetDoubleShot(float d)
    {
        this.m_doubleShot.Execute(d);
    }

    public void SetWideShot(float d)
    {
        this.m_wideShot.Execute(d);
    }

    private class PetAI : ShooterAI
    {
        protected override bool CheckExecutionTrigger()
        {
            // Each trigger check pulls the pet to a spot above and right of the runner before deciding
            // whether to shoot.
            base.GetOwner().Move(((ATBattleManager) Tangent.Game.BattleManager.Instance).GetMain().GetPosition() + (Vector3.up * 2f) + (Vector3.right * 0.3f), 100f);
            return base.CheckExecutionTrigger();
        }
    }
}
