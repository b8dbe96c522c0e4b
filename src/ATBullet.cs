/*
 * Projectile object whose actions are a zero-cooldown BulletAttack, simple locomotion and,
 * optionally, a radius-sized shadow; being destroyed by an action schedules deletion.
 */
using UnityEngine;
using Tangent.Game;

class ATBullet : ATInGameObject {

    protected BulletAttack m_attack;
    public bool m_shadow = true;

    protected override void SetupActionsOnce()
    {
        m_attack = new BulletAttack();
        m_attack.SetRange(GetRange());
        m_attack.SetMainValue(GetAttack());
        m_attack.SetCoolTime(0);
        AddToActionPool(m_attack);

        AddToActionPool(new SimpleLocomotion());

        if (m_shadow && GetRadius() > 0)
            AddToActionPool(new ShadowCaster(GetRadius()));
    }

    protected override void OnDestroyedByAction(Action cause)
    {
        Delete(0.3f);
    }

    public void SetPenetration(bool p)
    {
        // m_attack only exists after SetupActionsOnce has run.
        m_attack.SetPenetration(p);
    }
}
