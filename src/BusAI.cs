/*
 * Drives one bus in a chain of buses linked by prev and next references. The head bus, with no
 * prev, sets its z from the distance between its target and the platform centre, and slides into
 * its target lane shortly before the player arrives. Each following bus keeps one row length
 * behind its prev bus and starts its own lane change along a curve once the bus ahead is in the
 * target lane. Every bus also gets gravity and a bounce on the ground. A bus that reaches the dump
 * zone takes itself out of the chain and despawns.
 */
using Tangent.Game;
using UnityEngine;

internal class BusAI : AIAction
{
    Bus m_prev;
    Bus m_next;

    Vector3 targetPos;
    float shiftingStartTime;
    float shiftingStartX;

    Vector3 m_vel;
    float startMovingTime = 5f;

    protected override bool CheckExecutionTrigger()
    {
        // Runs once per init; OnInit clears the links, so the chain must be rebuilt with Link
        // after each init.
        return NotExecutedYet();
    }

    protected override void OnExecution()
    {
        Init(GetOwner().GetPosition(), false);
    }

    protected override void OnInit()
    {
        m_prev = null;
        m_next = null;
        shiftingStartTime = 0;
    }

    public Bus GetTheLast()
    {
        // Walks the next links to the end; the tail is the bus with no next.
        if (m_next != null) return m_next.GetTheLast();
        return (Bus)GetOwner();
    }

    public Bus GetNext()
    {
        return m_next;
    }

    public void SetNext(Bus b)
    {
        m_next = b;
    }

    public void SetPrev(Bus b)
    {
        m_prev = b;
    }

    public void Link(Bus prev)
    {
        m_prev = prev;
        // Links both ways: this bus's prev is set, and prev's next is set to this bus.
        prev.SetNext((Bus)GetOwner());
    }
    
    void Init(Vector3 p, bool shifting)
    {
        targetPos = p;
        m_vel = Vector3.zero;

        bool starting = true;

        if (starting)
        {
            TomInGameManager ingame = (TomInGameManager)InGameManager.Instance;

            // The lead-in is capped at 5 seconds. Worked example: an ETA of 3 seconds at speed 10
            // places the bus 30 units ahead of its target along z.
            startMovingTime = Mathf.Min(5f, ingame.GetEstimatedArrivalTimeFromPlayer(targetPos));
            Vector3 movePos = targetPos + Vector3.forward * startMovingTime * GetOwner().GetSpeed();
            if (shifting)
            {
               
                // Lanes are x = -1, 0 and 1: an outer lane shifts to the centre, and the centre
                // shifts to a side chosen 50/50.
                if (targetPos.x == -1)
                {
                    movePos.x = 0;
                }
                else if (targetPos.x == 0)
                {
                    movePos.x = Util.CheckProbability(50f) ? -1 : 1;
                }
                else if (targetPos.x == 1)
                {
                    movePos.x = 0;
                }
            }
           
            GetOwner().SetPosition(movePos, Vector3.forward, Vector3.up);
        }
        else
        {
            GetOwner().SetPosition(targetPos, Vector3.forward, Vector3.up);
        }
    }

    protected override void OnUpdate()
    {
        DynamicPlatform dynamic = DynamicPlatform.Instance;

        if (dynamic != null)
        {
            Vector3 pos = GetOwner().GetPosition();
            float speed = GetOwner().GetSpeed();

            if (speed != 0f)
            {
                TomInGameManager ingame = (TomInGameManager)InGameManager.Instance;
                float eta = ingame.GetEstimatedArrivalTimeFromPlayer(targetPos);

                if (m_prev == null)
                {
                    // The head bus stays put until the player is within startMovingTime of the
                    // target.
                    if (eta < startMovingTime)
                    {
                        if (targetPos.x != pos.x &&
                            eta < TomInGameManager.ingameSetting.shiftingTime &&
                            eta > 0)
                        {
                            // The lane slide happens only in the last shiftingTime seconds before
                            // arrival and stops once eta is 0 or less.
                            pos.x = Mathf.MoveTowards(pos.x, targetPos.x,
                                TimeManager.deltaTime * TomInGameManager.ingameSetting.busShiftSpeed);
                        }

                        float dz = targetPos.z - ingame.GetPlatformCenter().z;
                        // Worked example: target z 100, platform centre z 40 (dz 60), speed 5 and
                        // runner base speed 10 give z = 100 + 60 * 0.5 = 130.
                        pos.z = targetPos.z + dz * speed / ingame.GetMainCharacter().GetBaseSpeed();
                    }
                }
                else
                {
                    Vector3 prevPos = m_prev.GetPosition();
                    // A follower keeps one rowLength behind its prev bus along z.
                    pos.z = prevPos.z + TomInGameManager.ingameSetting.rowLength;

                    // A follower starts changing lanes only after the bus ahead is within 0.3 of
                    // the target lane.
                    if (targetPos.x != pos.x &&
                        Mathf.Abs(prevPos.x - targetPos.x) < 0.3 &&
                        eta > 0)
                    {
                        // The start time and x are captured once, and the curve is evaluated from
                        // there.
                        if (shiftingStartTime == 0)
                        {
                            shiftingStartTime = Time.time;
                            shiftingStartX = pos.x;
                        }

                        float ff = ((TomInGameManager) InGameManager.Instance).m_busShiftingCurve.Evaluate((Time.time - shiftingStartTime)*TomInGameManager.ingameSetting.busShiftTailSpeed);

                        // LerpUnclamped allows the curve to overshoot the lane before settling.
                        pos.x = Mathf.LerpUnclamped(shiftingStartX, targetPos.x, ff);
                    }
                }
            }

            // Gravity builds up in m_vel.y even on the ground; the ground check below clamps it.
            m_vel.y += -TomInGameManager.ingameSetting.gravityScale * 2f * TimeManager.deltaTime;

            pos += m_vel * TimeManager.deltaTime;

            if (pos.y < 0)
            {
                pos.y = 0f;
                // Worked example: landing at vy = -5 (sqrMagnitude 25) bounces back at 3 and
                // shakes the camera; at sqrMagnitude 1 or less, the bus comes to rest.
                if (m_vel.sqrMagnitude > 1)
                {
                    const float restitution = 0.6f;
                    m_vel.y = -m_vel.y*restitution;
                    ((TomInGameManager) InGameManager.Instance).ShakeCamera(0.1f, Vector3.one*Mathf.Lerp(0.01f, 0.1f, m_vel.sqrMagnitude/100f));
                }
                else
                {
                    m_vel = Vector3.zero;
                }
            }

            // The model is turned to face backward, toward the oncoming player.
            GetOwner().SetPosition(pos, Vector3.back, Vector3.up);

            if (dynamic.IsInDumpZone(pos))
            {
                if (m_next != null)
                {
                    // The next bus is pointed at this bus's prev, so the bus behind follows
                    // whatever was ahead of this one.
                    m_next.SetPrev(m_prev);
                }

                Pool.Despawn(GetOwner().gameObject, 0f);
            }
        }
    }

    public Vector3 GetTargetPos()
    {
        return targetPos;
    }
}
