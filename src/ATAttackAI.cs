/*
 * Drives a monster that cycles through a fixed list of move steps (sideways, forward toward
 * negative z, or standing still) until an enemy is in reach, then stops it and turns it to face
 * the shared target. SetMovePattern fills the step list and clears the sight latch.
 * CheckExecutionTrigger first waits for an enemy within the configured sight range, and after that
 * waits only for the cool time. Each not-attackable tick runs the current step, sets the next wait
 * from that step's configured duration, advances the cyclic index and draws a fresh lateral
 * direction. Subclasses override the attack handlers and reuse LookTarget and the movement steps.
 */
using Tangent.Game;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using RennoTro;

abstract class ATAttackAI : AttackAI
{
    private enum MoveState
    {
        Forward,
        Side,
        Stay
    }

    /// <summary>
    /// Cyclic step list. OnNotAttackable indexes it directly, so SetMovePattern must have filled it
    /// before the first not-attackable tick.
    /// </summary>
    private List<MoveState> MovePattern = new List<MoveState>();

    int curPlayMovePatternIndex = 0;
    /// <summary>
    /// Lateral step sign used by MoveSide: -1, 0 or 1, redrawn after every step.
    /// </summary>
    int goingToMoveX = 0;
    bool notAttackable = false;

    /// <summary>
    /// Becomes true once an enemy has been sighted and stays true until SetMovePattern clears it.
    /// </summary>
    protected bool bsight = false;

    protected bool bRush;

    protected override void OnExecution()
    {
        // Resets the wait to the owner's own cool time before the base execution runs.
        SetCoolTime(GetOwner().GetCoolTime());

        base.OnExecution();
    }

    /// <summary>
    /// Runs the base execution without first resetting the cool time.
    /// </summary>
    protected void OnBaseExecution()
    {
        base.OnExecution();
    }

    protected override void OnAttackable()
    {
        if (GetSharedTarget() != null)
        {
            Stay();
            LookTarget();
        }
    }

    protected void LookAndDoAttackMotion()
    {
        LookTarget();

        GetOwner().PlayAnimation("Attack");
    }

    protected void LookTarget()
    {
        InGameObject target = GetSharedTarget();

        if (target != null)
        {
            Vector3 meToTarget = target.GetPosition() - GetOwner().GetPosition();

            GetOwner().Turn(meToTarget);
        }
    }

    protected override void OnNotAttackable()
    {
        // The wait is read before the index advances, so it matches the step about to run.
        SetCoolTime(GetMonsterPatternTime());

        MoveState state = MovePattern[curPlayMovePatternIndex];

        switch (state)
        {
            case MoveState.Stay :
                Stay();
                break;

            case MoveState.Forward:
                MoveForward();
                break;

            case MoveState.Side:
                MoveSide();
                break;
        }

        // 다음 패턴으로
        int end = MovePattern.Count == 0 ? 1 : MovePattern.Count;
        // The index wraps over the list length, e.g. Normal's three steps go 0, 1, 2, 0. Because
        // end is at least 1, the modulo never divides by zero.
        curPlayMovePatternIndex = (curPlayMovePatternIndex += 1) % end;

        // Redrawn here so the next sideways step may head another way.
        goingToMoveX = CalcMovePositionX();
    }

    private float GetMonsterPatternTime()
    {
        // Config values are stored in hundredths: a stored 150 becomes 1.5 seconds after scaling
        // and rounding to two places. An empty list falls back to the owner's cool time.
        if (MovePattern.Count > 0)
        {
            MoveState state = MovePattern[curPlayMovePatternIndex];

            switch (state)
            {
                case MoveState.Forward:
                case MoveState.Side:
                    return TangentFramework.Utils.RoundValue(MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MonsterMoveTime") * 0.01f, 2);
                case MoveState.Stay:
                    return TangentFramework.Utils.RoundValue(MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MonsterIdleTime") * 0.01f, 2);
            }
        }

        return GetOwner().GetCoolTime();
    }

    protected bool FindAndCheckSight()
    {
        InGameObject sharedTarget = GetSharedTarget();

        // The search only runs when there is no live shared target. With a live one the result is
        // false, so bsight stays false in CheckExecutionTrigger.
        if (sharedTarget == null || sharedTarget.IsDead())
        {
            string configField = "MonsterSightRange";

            List<InGameObject> targets = GetTargetEnemies(MonoSingleton<ConfigTableMgr>.instance.GetConfigData(configField));

            if (targets.Count > 0)
            {
                return true;
            }
           
        }

        return false;
    }

    protected override bool CheckExecutionTrigger()
    {
        if (bsight == false)
        {
            bsight = FindAndCheckSight();
        }

        // Once bsight is set, only the cool time gates execution.
        return CheckCoolTime() && bsight;
    }

    protected override InGameObject FindTarget()
    {
        List<InGameObject> enemies = GetTargetEnemies();
        float myPosZ = GetOwner().GetPosition().z;
        float findDistance = TangentFramework.Utils.RoundValue(MonoSingleton<ConfigTableMgr>.instance.GetConfigData("FindTargetLimitDistance") * 0.01f, 2);

        for (int i = 0; i < enemies.Count; ++i)
        {
            InGameObject enemie = enemies[i];

            // Returns the first enemy more than the limit behind the owner on z. With the owner at
            // z 10 and a stored 200 (2.0), an enemy at z 7.5 qualifies and one at 8.5 does not; if
            // none qualifies the result is null.
            if(myPosZ - findDistance > enemie.GetPosition().z)
                return enemie;
        }

        return null;
    }

    public void SetMovePattern(CharacterEquipmentInfoTableMgr.MoveType type)
    {
        MovePattern.Clear();
        // Redraws the lateral direction and clears the sight latch, so a monster given a new
        // pattern must sight an enemy again.
        goingToMoveX = CalcMovePositionX();
        bsight = false;

        switch (type)
        {
            case CharacterEquipmentInfoTableMgr.MoveType.Normal:
                MovePattern.Add(MoveState.Side);
                MovePattern.Add(MoveState.Forward);
                MovePattern.Add(MoveState.Stay);
                break;
            case CharacterEquipmentInfoTableMgr.MoveType.Shift:
                MovePattern.Add(MoveState.Side);
                MovePattern.Add(MoveState.Stay);
                break;
            case CharacterEquipmentInfoTableMgr.MoveType.Line:
                MovePattern.Add(MoveState.Forward);
                MovePattern.Add(MoveState.Stay);
                break;
            case CharacterEquipmentInfoTableMgr.MoveType.Rush:
                MovePattern.Add(MoveState.Forward);
                break;
        }
    }

    public static Vector3 GetCreatePos(Vector3 pos)
    {
        // For pos.x 0 the column range is 6 to 10; integer Random.Range excludes its upper bound,
        // hence the +1. That gives x from about -0.2 to 0.33, and z is drawn from the 3.75-deep
        // band behind pos.z. The (int) cast truncates toward zero.
        float line = 0.13333334f;
        float backgroundDepth = 3.75f;
        int minColumn = ((int)(pos.x) + 1) * 5 + 1;
        int maxColumn = ((int)(pos.x) + 2) * 5;
        float xPos = (line * Random.Range(minColumn, maxColumn + 1) - 1);
        float zPos = Random.Range(pos.z - backgroundDepth, pos.z);

        return new Vector3(xPos, pos.y, zPos);
    }

    private int CalcMovePositionX()
    {
        if (GetOwner() == null)
            return 0;

        float currentX = GetOwner().GetPosition().x;
        int front = -1;
        int end = 2;

        // Integer Random.Range excludes end, so the default draw is -1, 0 or 1. At x ≤ -1 the draw
        // is only 0 or 1, and at x ≥ 1 it is only -1 or 0.
        if (currentX <= -1.0f)
        {
            front = 0;
        }
        else if (currentX >= 1.0f)
        {
            end = 1;
        }

        

        return Random.Range(front, end);
    }

    private void Stay()
    {
        GetOwner().StopMove();
        LookTarget();
    }

    private void MoveForward()
    {
        GetOwner().PlayAnimation("Move");
        GetOwner().SetMovingVector(-Vector3.forward * GetOwner().GetSpeed());
    }

    private void MoveSide()
    {
        // Each sideways step shifts x by half the drawn sign and moves back one unit along z. If
        // the new x would reach a platform bound, the x shift is mirrored.
        Vector3 moveVec = Vector3.right * (goingToMoveX * 0.5f) + Vector3.back;

        float t_posx = GetOwner().GetPosition().x + moveVec.x;

        if (t_posx >= DynamicPlatform.maxX || t_posx <= DynamicPlatform.minX)
            moveVec.x *= -1;

        GetOwner().PlayAnimation ("Move");

        // The destination adds a further 3.75 along negative z. With goingToMoveX 1 the owner
        // heads to (x + 0.5, y, z - 4.75) at 1.5 times its speed.
        GetOwner().Move(GetOwner().GetPosition() + (moveVec + -Vector3.forward * 3.75f), moveVec, GetOwner().GetSpeed() * 1.5f);
    }

    // 돌진을 사용합니다
    public void SetRush(bool r)
    {
        bRush = r;
    }
}
