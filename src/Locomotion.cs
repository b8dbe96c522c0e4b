/*
 * Timed movement for an in-game object toward a fixed point, a live object, or along a constant
 * velocity. Each setter records the start, picks the target type and derives the move duration
 * from distance over speed and the turn duration from angle over turn speed. Normalized elapsed
 * time then decides completion, which is reported to the owner's OnMoveCompletion, and subclasses
 * read it in UpdateLocomotion to step each tick. Stop halts stepping until the next move is
 * scheduled.
 */
using UnityEngine;
using Tangent.Game;

public abstract class Locomotion : IGOAction
{
    public enum MOVE_TYPE
    {
        LINEAR,
        ACC,
        PARABOLA,
    }

    public enum TARGET_TYPE
    {
        POSITION,
        OBJECT,
        VECTOR,
        NONE,
    }

    protected InGameObject m_target = null;
    protected Vector3 m_targetDir;
    protected Vector3 m_startPos;
    private Vector3 m_targetPos;
    protected Vector3 m_forwardingVector;
    protected Vector3 m_rotAxis;

    protected TARGET_TYPE m_targetType;
    protected MOVE_TYPE m_moveType = MOVE_TYPE.LINEAR;

    private bool m_needMovingUpdate = true;
    protected float m_rotSpeed = 360f;
    protected float m_heightParameter = 3.0f;
    protected Vector3 m_upVector = Vector3.up;

    private float m_movingDuration = 1f;
    private float m_movingStartTime = -1f;
    private float m_turningDuration = 1f;
    private float m_turningStartTime = -1f;

    protected void ExecuteMove(float d)
    {
        // Restarts the clock and re-enables the per-tick stepping that Stop turned off.
        m_movingDuration = d;
        m_movingStartTime = TimeManager.time;
        m_needMovingUpdate = true;
    }

    protected void ExecuteTurn(float d)
    {
        m_turningDuration = d;
        m_turningStartTime = TimeManager.time;
    }

    protected float GetNormalizedMoveTime()
    {
        // A zero duration yields 0 forever, so velocity moves set through SetMovingVector never
        // complete by time.
        return m_movingDuration != 0 ? ((TimeManager.time - m_movingStartTime) / m_movingDuration) : 0f;
    }

    protected float GetNormalizedTurnTime()
    {
        return m_turningDuration != 0 ? ((TimeManager.time - m_turningStartTime) / m_turningDuration) : 0f;
    }

    protected override bool CheckExecutionCompletionCondition()
    {
        return GetNormalizedMoveTime() > 1f;
    }

    public void SetParabolaHeight(float h)
    {
        m_heightParameter = h;
        m_moveType = MOVE_TYPE.PARABOLA;
    }

    public virtual void SetTargetPosAndSpeed(Vector3 t, float speed)
    {
        SetTarget(t, Vector3.forward, speed);
    }

    public virtual void SetTarget(Vector3 t, Vector3 dir, float speed)
    {
        m_startPos = GetOwner().GetPosition();
        m_forwardingVector = Vector3.zero;

        m_targetPos = t;
        m_target = null;
        m_targetType = TARGET_TYPE.POSITION;

        SetMainValue(speed);
        SetTargetDir(dir);
        SetUpVector(Vector3.up);

        // The duration is distance over speed, e.g. 6 units at speed 3 gives 2 seconds. A zero
        // distance schedules nothing.
        float d = Vector3.Distance(m_startPos, GetTargetPosition());

        if (d != 0)
        {
            ExecuteMove(d / speed);
        }
    }

    public virtual void SetTargetAndSpeed(InGameObject t, float speed)
    {
        SetTargetAndSpeed(t, Vector3.forward, speed, 0);
    }

    public virtual void SetTargetAndSpeed(InGameObject t, Vector3 dir, float speed, float gap = 0)
    {
        m_startPos = GetOwner().GetPosition();
        m_forwardingVector = Vector3.zero;
        m_target = t;
        m_targetType = TARGET_TYPE.OBJECT;

        SetMainValue(speed);
        SetTargetDir(dir);
        SetUpVector(Vector3.up);

        float d = Vector3.Distance(m_startPos, GetTargetPosition());

        // The gap shortens the timed distance: 10 units with gap 2 at speed 4 gives 2 seconds. If
        // the gap covers the whole distance, no move is scheduled.
        if (d - gap > 0.0f)
        {
            ExecuteMove((d - gap) / speed);
        }
    }

    public void UpdateTargetPosition(Vector3 p)
    {
        m_targetPos = p;
    }

    public Vector3 GetTargetPosition()
    {
        if (m_targetType == TARGET_TYPE.POSITION)
        {
            return m_targetPos;
        }
        else if (m_targetType == TARGET_TYPE.OBJECT)
        {
            // An object target is read afresh on each call, so a moving target is tracked.
            return m_target.GetPosition();
        }

        // Vector and none target types have no position, so this logs an error and returns zero.
        CLog.LogError("Invalid call.");
        return Vector3.zero;
    }

    public virtual void SetTargetDir(Vector3 t)
    {
        m_targetDir = t;
        Vector3 d = GetOwner().GetDirection();
        float s = Vector3.Angle(d, m_targetDir);

        // Turn time is the angle over m_rotSpeed, e.g. 90 degrees at 360 gives 0.25 seconds.
        if (s != 0)
        {
            ExecuteTurn(s / m_rotSpeed);
        }
    }

    public virtual void SetMovingVector(Vector3 d)
    {
        m_targetType = TARGET_TYPE.VECTOR;
        m_forwardingVector = d;
        ExecuteMove(0);
    }

    public void SetUpVector(Vector3 u)
    {
        m_upVector = u;
    }

    public virtual void Stop()
    {
        m_needMovingUpdate = false;
        m_target = null;
        m_targetPos = GetOwner().GetPosition();
        m_forwardingVector = Vector3.zero;
    }

    protected override void OnUpdate()
    {
        if (m_needMovingUpdate == true)
        {
            UpdateLocomotion();
        }
    }

    protected abstract void UpdateLocomotion();

    protected override bool CheckExecutionTrigger()
    {
        return true;
    }

    public override void OnDestroy()
    {
        Stop();
    }

    protected override void OnDisabled()
    {
        Stop();
    }

    public void Rotate(float rotSpeed, Vector3 axis)
    {        
        m_rotSpeed = rotSpeed;
        m_rotAxis = axis;
    }

    protected override void OnExecution()
    {
    }

    protected override void OnExecutionCompletion(bool canceled)
    {
        base.OnExecutionCompletion(canceled);
        GetOwner().OnMoveCompletion(canceled);
    }

    protected override void OnInit()
    {
        // Calls Execute before resetting the timers and target type, so the action starts with no
        // target until a setter runs.
        Execute();
        m_movingStartTime = -1f;
        m_turningStartTime = -1f;
        m_movingDuration = 1f;
        m_turningDuration = 1f;
        m_targetType = TARGET_TYPE.NONE;
    }
}
