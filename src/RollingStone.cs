/*
 * Rolling obstacle that moves with BusAI and casts a shadow. It attaches a smoke effect by ball
 * type and, on hitting a hostile runner, damages it and removes itself.
 */
using UnityEngine;
using Tangent.Game;

public class RollingStone : TomInGameObject
{
    ATBattleManager.MODE mode;
    float increaseSpeed;

    protected override void SetupActionsOnce()
    {
        base.SetupActionsOnce();

        AddToActionPool(new BusAI());
        AddToActionPool(new ShadowCaster(1.0f));
    }

    protected override void OnInitialization()
    {
        base.OnInitialization();

        mode = ((ATBattleManager)Tangent.Game.BattleManager.Instance).GetMode();
        // In rush mode the current wave adds extra speed computed from the base speed. In other
        // modes the bonus is zero, so GetSpeed returns the base speed.
        increaseSpeed = (mode == ATBattleManager.MODE.RUSH) ?
            ((ATRushModeWave)(((ATBattleManager)Tangent.Game.BattleManager.Instance).GetModeWave(ATBattleManager.MODE.RUSH))).CalcIncreseObjSpeed(base.GetSpeed()) : 0.0f;
    }

    protected override void OnFirstInitialization()
    {
        base.OnFirstInitialization();
        switch (m_type)
        {
            case TYPE.RockBall:
            case TYPE.BigRockBall:
                AttachEffect("FX_ston_smoke", 0.0f, Vector3.zero);
                break;
            case TYPE.IceBall:
            case TYPE.BigIceBall:
                AttachEffect("FX_iceston_smoke", 0.0f, Vector3.zero);
                break;
        }
    }

    public override float GetSpeed()
    {
        return base.GetSpeed() + increaseSpeed;
    }

    void OnTriggerEnter(Collider other)
    {
        Tangent.Game.InGameObject obj = other.GetComponentInParent<Tangent.Game.InGameObject>();
        // Hostility is checked first, then only a TomRunnerController takes damage. Other hostile
        // objects pass through without removing the stone.
        if (obj != null && Tangent.Game.BattleManager.Instance.IsHostile(this, obj))
        {
            TomRunnerController tom = obj as TomRunnerController;
            if (tom != null)
            {
                tom.GetDamagedBy(this);
                DeleteMe();
            }
        }
    }
}
