/*
 * Per-tick step for Locomotion: while the move or the turn is still in progress, it turns the
 * owner's direction toward the target direction. It also moves the owner straight, along a
 * parabola or by a constant velocity, then writes the new position and direction back.
 */
using Tangent.Game;
using UnityEngine;

[System.Serializable]
class SimpleLocomotion : Locomotion
{
    protected override void UpdateLocomotion()
    {
        float mt = GetNormalizedMoveTime();
        float tt = GetNormalizedTurnTime();

        // Velocity moves keep mt at 0, so they step every tick until stopped.
        if (mt < 1f || tt < 1f)
        {
            Vector3 d = GetOwner().GetDirection();
            d = Vector3.RotateTowards(d, m_targetDir, m_rotSpeed * TimeManager.deltaTime, 0f);

            Vector3 p = GetOwner().GetPosition();

            {
                if (m_targetType == TARGET_TYPE.POSITION || m_targetType == TARGET_TYPE.OBJECT)
                {
                    Vector3 t = GetTargetPosition();

                    if (m_moveType == MOVE_TYPE.LINEAR)
                    {
                        p = Vector3.MoveTowards(p, t, GetMainValue() * TimeManager.deltaTime);
                    }
                    else if (m_moveType == MOVE_TYPE.PARABOLA)
                    {
                        p = Vector3.Lerp(m_startPos, t, mt);

                        float middlePoint = 0.5f;
                        // The arc peaks at m_heightParameter when mt is 0.5 and is zero at mt 0
                        // and 1. With height 3 at mt 0.25, the offset is -12 × 0.0625 + 3 = 2.25
                        // above the lerped line.
                        float ps = -m_heightParameter / (middlePoint * middlePoint);
                        float height = ps * (mt - middlePoint) * (mt - middlePoint) + (m_heightParameter);

                        p.y += height;
                    }
                }
                else if (m_targetType == TARGET_TYPE.VECTOR)
                {
                    p = p + m_forwardingVector * TimeManager.deltaTime;
                }
            }

            GetOwner().SetPosition(p, d, m_upVector);
        }
    }
}
