/*
 * Projectile given a bullet attack with no cool time and a locomotion following a parabola of
 * height 5, which destroys itself once its execution completes. It also gets a shadow and a target
 * beacon, both sized by its radius.
 */
using UnityEngine;

public class ATMortar : ATInGameObject
{
    protected override void SetupActionsOnce()
    {
        BulletAttack attack = new BulletAttack();
        attack.SetRange(this.GetRange());
        attack.SetMainValue((float) this.GetAttack());
        attack.SetCoolTime(0f);
        this.AddToActionPool(attack);
        Locomotion loco = new SimpleLocomotion();
        loco.SetParabolaHeight(5f);
        this.AddToActionPool(loco);
        loco.SetAutoDestructionOnExecutionComplete();
        this.AddToActionPool<ShadowCaster>(new ShadowCaster(this.GetRadius()));
        this.AddToActionPool(new TargetBeacon(this.GetRadius()));
    }
}
