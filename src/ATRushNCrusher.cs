/*
 * A mob whose attack behaviour is a RushNCrusherAI: its offset, engaged target and main target
 * setters all pass straight to that AI. BlowUp calls the platform's Blowup at this mob's position
 * with 10 in the slot that JakeSkill fills with its range.
 */
using UnityEngine;

public class ATRushNCrusher : ATMob {
    RushNCrusherAI m_rushAI = new RushNCrusherAI();

    public void SetOffset(Vector3 offset) {
        m_rushAI.SetOffset(offset);
    }

    public Vector3 GetOffset() {
        return m_rushAI.GetOffset();
    }

    public void SetEngaged(Tangent.Game.InGameObject target) {
        m_rushAI.SetEngaged(target);
    }

    public void SetTarget(Tangent.Game.InGameObject target) {
        m_rushAI.SetMainActionTarget(target);
    }

    protected override Tangent.Game.IGOAction GetAttackAIInstance() {
        return m_rushAI;
    }

    public override void OnMoveCompletion(bool canceled) {

    }

    public void BlowUp() {
        DynamicPlatform.Instance.Blowup(this.transform.position, 10f, 5000f);
    }

}
