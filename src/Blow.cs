/*
 * Knocks its owner away: the action never triggers by itself and blocks other actions while it is
 * active. SetVector must be called to start a blow. It stops the owner's movement, rotates the
 * given vector into the platform's local frame at the owner's position, sets a downward pull and a
 * random spin, and passes the raw vector to the owner as its moving vector. When the action
 * completes, it deletes the owner.
 */
using Tangent.Game;
using UnityEngine;

internal class Blow : IGOAction
{
    Vector3 m_rotAngle;
    float m_rotSpeed;

    Vector3 m_gravity;

    Vector3 m_speed;

    protected override bool CheckExecutionTrigger()
    {
        return false;
    }

    public override bool IsSuppressingOthers()
    {
        return IsActiveNow();
    }

    public void SetVector(Vector3 t)
    {
        Vector3 forward;
        Vector3 forwardFlat;
        Vector3 right;
        Vector3 up;
        Vector3 pos;
        Vector3 north;

        GetOwner().StopMove();
        DynamicPlatform.Instance.Convert(GetOwner().GetPosition(), out pos, out forward, out up, out forwardFlat, out north, out right);

        // The blow vector is given in platform-local axes and turned into world space using the
        // platform's forward and up at this point.
        m_speed = Quaternion.LookRotation(forward, up) * t;
        m_gravity = -up * 2f;

        m_rotAngle = Random.insideUnitSphere;
        // Spin speed is chosen at random between 500 and 2000.
        m_rotSpeed = Random.Range(500f, 2000f);

        GetOwner().SetMovingVector(t);
    }

    protected override void OnExecution()
    {

    }

    protected override void OnExecutionCompletion(bool canceled)
    {
        GetOwner().DeleteMe();
    }
}
