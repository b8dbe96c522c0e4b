/*
 * Hit detection for a flying projectile. Each tick sweeps a sphere of the owner's radius from the
 * previous tick's position to the current one, so a fast shot cannot pass over a target between
 * frames. The first live hostile hit gets an explosion effect and the attack, and unless
 * penetration is set the projectile is destroyed and the sweep stops.
 */
using Tangent.Game;
using UnityEngine;

class BulletAttack : AttackAI
{
    private bool penetrate = false;
    private bool checkGround = true;
    private Vector3? m_prevWorldPos;

    protected override void OnInit()
    {
        // With null, the first sweep starts and ends at the current position.
        m_prevWorldPos = null;
    }
    public void SetPenetration(bool p)
    {
        penetrate = p;
    }

    protected override bool FindAndCheckAttackTarget()
    {
        return true;
    }

    private void AddExplosionEffect()
    {
        InGameObject owner = GetOwner();
        // Places a pooled effect within half a unit of the projectile, facing its direction, and
        // despawns it after three seconds.
        GameObject eft = Pool.Instantiate(owner.GetParameter().GetExplosion());
        eft.transform.position = owner.transform.position + UnityEngine.Random.insideUnitSphere * 0.5f;
        eft.transform.forward = owner.GetDirection();
		Pool.Despawn(eft, 3f);
    }

    protected override void OnAttackable()
    {
        Vector3 worldPos = GetOwner().transform.position;
        Vector3 lastWorldPos = m_prevWorldPos ?? worldPos;

        int collisionNum;
        var hitResults = BattleManager.Instance.SphereCast(lastWorldPos, worldPos, GetOwner().GetRadius(), out collisionNum);

        for (int i = 0; i < collisionNum; ++i)
        {
            var inGameObject = hitResults[i].collider.GetComponent<InGameObject>();
            bool bCheckMonsterToMonster = false;

            if (inGameObject != null && !inGameObject.IsDead())
            {
                // Non-hostile objects, such as a fellow monster, are passed through untouched.
                bCheckMonsterToMonster = (BattleManager.Instance.IsHostile(GetOwner(), inGameObject) == false) ? true : false;

                if (bCheckMonsterToMonster == false)
                {
                    AddExplosionEffect();

                    GetOwner().Attack(inGameObject, this);

                    if (penetrate == false)
                    {
                        GetOwner().DestroyInGameObject(this);
                        break;
                    }
                }
            }
        }

        m_prevWorldPos = worldPos;
    }

    protected override void OnNotAttackable()
    {
    }
}
