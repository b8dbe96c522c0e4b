/*
 * Concrete attack behaviours built on ATAttackAI. The ranged variants gate each attack on the
 * owner's CheckExecuteChance and fall back to the patterned move when it fails. Otherwise they
 * stop, face the shared target and launch missiles: one aimed shot, a three-way fan, or a lobbed
 * shot that leads a moving runner. The melee rush variants move toward negative z and hit every
 * enemy from GetTargetEnemies. RushNCrusherAI follows a runner at a fixed offset and explodes when
 * its target is anything other than the battle's main object, while DumbRushAI never reports an
 * attack target.
 */
using Tangent.Game;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using RennoTro;

class GunnerAI : ATAttackAI
{
    protected override void OnAttackable()
    {
        if (GetOwner().CheckExecuteChance() == false)
        {
            OnNotAttackable();
            return;
        }

        base.OnAttackable();

        Vector3 launchPos = GetOwner().GetPosition();
        InGameObject target = GetSharedTarget();
        Vector3 targetPos = target.GetPosition();
        Vector3 temp = targetPos - launchPos;

        LookAndDoAttackMotion();

        // Fires from one unit above the owner at ten units per second toward the target's
        // position. Delete is called on the bullet with five seconds, and the owner is set back to
        // the launch position.
        ATBullet b = (ATBullet)LaunchWithVector(GetOwner().GetParameter().GetMissile(), launchPos + Vector3.up, temp.normalized * 10);
        b.Delete(5.0f);
        GetOwner().SetPosition(launchPos);
    }
}

class RushNCrusherAI : ATAttackAI
{
    private Vector3 m_offset;
    private bool m_isEngaged = false;
    private float speed;

    protected override void OnInit()
    {
        // Clears the engaged flag and the tint, so a reused object starts in following mode.
        m_isEngaged = false;
        GetOwner().SetColor(Color.white);
    }

    public void SetEngaged(InGameObject target)
    {
        // Engaged mode charges the given target at speed 30, calls Delete with three seconds and
        // tints the owner red. From then on OnNotAttackable stops steering.
        m_isEngaged = true;
        SetMainActionTarget(target);
        GetOwner().Move(GetSharedTarget(), 30.0f);
        GetOwner().Delete(3.0f);
        GetOwner().SetColor(Color.red);
    }

    protected override void OnAttackable()
    {
        LookAndDoAttackMotion();

        // Any shared target other than the battle's main object, including none, ends in a blow-up
        // of 3000 and DestroyInGameObject. Only the main object is followed.
        if(GetSharedTarget() != ((ATBattleManager)BattleManager.Instance).GetMain())
        {
            if(GetSharedTarget() == null)
            {
                DynamicPlatform.Instance.Blowup(GetOwner().transform.position, GetOwner().GetRadius(), 3000);
            }
            else
            {
                DynamicPlatform.Instance.BlowupTarget(GetSharedTarget(), GetOwner().transform.position, 3000, 1.0f / 1000);
            }
            GetOwner().DestroyInGameObject(this);
        }
        else
        {
            MoveOwner();
        }
    }

    protected override bool CheckExecutionTrigger()
    {
        // Runs every tick, with no sight latch or cool time.
        return true;
    }

    protected override bool FindAndCheckAttackTarget()
    {
        if(GetSharedTarget() == null)
        {
            return false;
        }

        return CheckRange(GetSharedTarget());
    }

    protected override void OnNotAttackable()
    {
        if(!m_isEngaged)
        {
            MoveOwner();
        }
    }

    private void MoveOwner()
    {
        // The shared target is cast explicitly, so it must be a TomRunnerController or null.
        TomRunnerController target = (TomRunnerController)GetSharedTarget();

        if (target == null)
        {
            return;
        }

        if (target.GetCurrentSpeed() == 0)
        {
            return;
        }

        Vector3 pos = target.GetPosition();

        // Only the target's z is kept. With the target at (1.2, 0.5, 40) and offset (0.6, 0, -3),
        // the owner snaps to (0.6, 0, 37) and keeps moving there at the runner's current speed. A
        // stopped runner leaves it in place.
        pos.y = 0;
        pos.x = 0;

        pos += m_offset;

        GetOwner().SetPosition(pos);

        GetOwner().PlayAnimation("Move");
        GetOwner().Move(pos, target.GetCurrentSpeed());
    }

    public void SetOffset(Vector3 offset)
    {
        m_offset = offset;
    }

    public Vector3 GetOffset()
    {
        return m_offset;
    }
}

class RushAI : ATAttackAI
{
    private bool attack = false;

    protected override void OnNotAttackable()
    {
        GetOwner ().PlayAnimation ("Move");
        GetOwner().SetMovingVector(-Vector3.forward * GetOwner().GetSpeed());
    }

    protected override void OnAttackable()
    {
        // Re-checks every half second, whatever the configured cool time is.
        SetCoolTime(0.5f);

        // 공격을 딱 한번만 하도록
        if (attack)
        {
            OnNotAttackable();
            return;
        }

        attack = true;

        base.OnAttackable();

        GetOwner().SetPosition(GetOwner().GetPosition());

        LookAndDoAttackMotion();
  
        // Hits every enemy from GetTargetEnemies, not only the shared target.
        foreach(InGameObject e in GetTargetEnemies())
        {
            GetOwner().Attack(e, this);
        }
    }

    protected override InGameObject FindTarget()
    {
        // Unlike the base search, this takes the first enemy with no distance filter.
        List<InGameObject> enemies = GetTargetEnemies();
        
        if (enemies.Count > 0)
            return enemies[0];

        return null;
    }
}

class RushTestAI : ATAttackAI
{
    protected override void OnNotAttackable()
    {
        Vector3 pos = GetOwner().GetPosition();
        float rad = Random.Range(180f, 360f);
        // Builds a horizontal step of unit length from a random angle, before the x clamp, and
        // moves by it at the owner's speed.
        Vector3 moveVec = new Vector3(Mathf.Cos(rad), 0, Mathf.Sin(rad));

        moveVec.x = Mathf.Clamp(moveVec.x, DynamicPlatform.minX, DynamicPlatform.maxX);
        
        GetOwner().PlayAnimation("Move");
        GetOwner().Move(pos + moveVec, GetOwner().GetSpeed());
    }

    protected override void OnAttackable()
    {
        base.OnAttackable();
  
        GetOwner().SetPosition(GetOwner().GetPosition());

        LookAndDoAttackMotion();

        foreach (InGameObject e in GetTargetEnemies())
        {
            GetOwner().Attack(e, this);
        }
    }
}

class WhirlerAI : ATAttackAI
{
    protected override void OnAttackable()
    {
        if (GetOwner().CheckExecuteChance() == false)
        {
            OnNotAttackable();
            return;
        }

        base.OnAttackable();
        LookAndDoAttackMotion();

        int count = 3;
        Vector3 launchPos = GetOwner().GetPosition();
        InGameObject target = GetSharedTarget();
        // Aims one unit above the target. Rotation keeps length, so dividing each rotated copy by
        // the original length dist gives a unit vector and every missile flies at 5.
        Vector3 targetPos = target.GetPosition() + Vector3.up;
        Vector3 temp = target != null ? (targetPos - launchPos) : Vector3.forward;
        float dist = temp.magnitude;
        float angle = 30.0f;

        // With count 3 the integer loop runs i = -1, 0 and 1, launching three missiles at -10, 0
        // and 10 degrees.
        for(int i = -count / 2; i <= count / 2; ++i)
        {
            Vector3 temp2 = Quaternion.AngleAxis(i*(angle / (float)count), Vector3.up) * temp;
            ATBullet b = (ATBullet)LaunchWithVector(GetOwner().GetParameter().GetMissile(), launchPos + Vector3.up, (temp2 / dist) * 5.0f);
    		b.Delete(5.0f);
        }
    }
}

class ThrowerAI : ATAttackAI
{
    protected override void OnAttackable()
    {
        if (GetOwner().CheckExecuteChance() == false)
        {
            OnNotAttackable();
            return;
        }
        base.OnAttackable();

        LookAndDoAttackMotion();

        InGameObject target = GetSharedTarget();
        Vector3 targetPos = target.GetPosition();
		// Aims at the ground point under the target.
		targetPos.y = 0 ;

        Vector3 launchPos = GetOwner().GetAttackPosition();
        InGameObject missile = Launch(GetOwner().GetParameter().GetMissile(), launchPos, targetPos, 7);

        TomRunnerController tomTarget = target as TomRunnerController;
        if (tomTarget)
        {
            float dist = Vector3.Distance(launchPos, targetPos);
            // Leads a runner along positive z by half of its travel during the missile's flight.
            // With distance 10, missile speed 20 (0.5 seconds) and runner speed 8, the aim moves 2
            // units forward.
            targetPos += Vector3.forward * tomTarget.GetCurrentSpeed() * (dist / missile.GetSpeed()) * 0.5f;
            missile.UpdateMoveTargetPosition(targetPos);
        }
    }
}

class DumbRushAI : ATAttackAI
{
    /// <summary>
    /// Never reports an attack target and both handlers are empty, so this AI issues no moves or
    /// attacks of its own.
    /// </summary>
    protected override bool FindAndCheckAttackTarget()
    {
        return false;
    }

    protected override void OnNotAttackable()
    {
    }

    protected override void OnAttackable()
    {
    }
}
