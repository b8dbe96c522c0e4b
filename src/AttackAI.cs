// AttackAI: an IGOAction that, whenever its cool time allows, looks for a target and attacks or moves; launches missiles.
using Tangent.Game;
using UnityEngine;

/// <summary>
/// Each time CheckCoolTime allows execution, this AI picks the nearest enemy as the main action
/// target and hands off to OnAttackable or OnNotAttackable, which subclasses define.
/// </summary>
public abstract class AttackAI : IGOAction
{
    protected override bool CheckExecutionTrigger()
    {
        return CheckCoolTime();
    }

    protected override void OnExecution()
    {
        if (FindAndCheckAttackTarget())
            OnAttackable();
        else
            OnNotAttackable();
    }

    protected virtual bool FindAndCheckAttackTarget()
    {
        // The result is set as the main action target even when it is null, before the null test
        // picks the branch.
        InGameObject target = FindTarget();
        SetMainActionTarget(target);
        return target != null;
    }

    protected virtual InGameObject FindTarget()
    {
        // This is a linear scan by squared distance, which ranks enemies the same as true distance
        // without a square root. On a tie the earlier enemy is kept, and an empty list gives null.
        InGameObject nearest = null;
        float best = float.MaxValue;
        foreach (InGameObject e in GetTargetEnemies())
        {
            float d = BattleManager.Instance.GetSqrDistance(GetOwner(), e);
            if (d < best)
            {
                best = d;
                nearest = e;
            }
        }
        return nearest;
    }

    protected abstract void OnAttackable();
    protected abstract void OnNotAttackable();

    InGameObject NewMissile(string name, Vector3 pos, Vector3 dir)
    {
        InGameObject owner = GetOwner();
        // The missile joins the owner's team and copies the owner's attack, with 0 defense.
        InGameObject go = BattleManager.Instance.New(name, owner.GetTeam(), BattleManager.Instance.GetParameter(name, 1));
        go.SetAttackAndDefense(owner.GetAttack(), 0);
        // A missile whose parameter names no explosion inherits the owner's explosion.
        if (go.GetParameter() != null && string.IsNullOrEmpty(go.GetParameter().GetExplosion()) && owner.GetParameter() != null)
            go.GetParameter().SetExplosion(owner.GetParameter().GetExplosion());
        // A zero direction cannot be normalized, so the missile faces forward instead; up stays
        // world up.
        go.SetPosition(pos, dir == Vector3.zero ? Vector3.forward : dir.normalized, Vector3.up);
        return go;
    }

    protected InGameObject Launch(string name, Vector3 from, Vector3 to, float speed)
    {
        // Launch aims at the destination and moves there at the given speed, while
        // LaunchWithVector keeps a fixed moving vector instead.
        InGameObject go = NewMissile(name, from, to - from);
        go.Move(to, speed);
        return go;
    }

    protected InGameObject LaunchWithVector(string name, Vector3 from, Vector3 vector)
    {
        InGameObject go = NewMissile(name, from, vector);
        go.SetMovingVector(vector);
        return go;
    }
}
