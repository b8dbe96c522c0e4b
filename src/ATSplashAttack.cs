/*
 * A bullet with a BulletAttack that uses its own range and attack with no cooldown, moved by
 * SimpleLocomotion, and deleted when an action destroys it.
 */
using UnityEngine;

internal class ATSplashAttack : ATBullet
{
    protected override void SetupActionsOnce()
    {
        m_attack = new BulletAttack();
        m_attack.SetRange(GetRange());
        m_attack.SetMainValue(GetAttack());
        m_attack.SetCoolTime(0f);
        

        AddToActionPool(m_attack);
        AddToActionPool(new SimpleLocomotion());
    }

    protected override void OnDestroyedByAction(Tangent.Game.Action cause)
    {
        DeleteMe();
    }
}
