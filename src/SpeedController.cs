/*
 * Action that eases its main value toward either a set target speed or the owning runner's track
 * speed at its current z. SetTargetSpeed and Restore switch between the two.
 */
using UnityEngine;
using Tangent.Game;

class SpeedController : IGOAction
{
    bool m_normalSpeed = false;
    float m_targetSpeed = 0.0f;

    float m_acc = 100.0f;

    protected override void OnInit()
    {
        m_normalSpeed = false;
        m_targetSpeed = 0.0f;

        Execute();
    }

    protected override void OnExecution() { }

    float GetDefaultSpeed()
    {
        TomRunnerController tom = (TomRunnerController)GetOwner();
        float z = tom.GetPosition().z;
        return tom.GetSpeedAt(z);
    }

    public void Stop()
    {
        SetTargetSpeed(0.0f);
    }

    public bool IsStopped()
    {
        // Checks the requested target rather than the current speed, and Restore leaves that
        // target as it was.
        return m_targetSpeed == 0.0f;
    }

    public void Restore()
    {
        m_normalSpeed = true;
    }

    public void RunBackward()
    {
        SetTargetSpeed(-10.0f);
    }

    public void SetTargetSpeed(float s)
    {
        m_normalSpeed = false;
        m_targetSpeed = s;
    }

    protected override void OnUpdate()
    {
        float fSpeed = GetMainValue();

        if (!m_normalSpeed)
        {
            // Mathf.Lerp clamps its factor to 1, so with m_acc at 100 any frame of 0.01 s or
            // longer jumps straight to the target, while a 0.005 s frame closes half the gap.
            fSpeed = Mathf.Lerp(fSpeed, m_targetSpeed, TimeManager.deltaTime * m_acc);
            SetMainValue(fSpeed);
        }
        else
        {
            fSpeed = Mathf.Lerp(fSpeed, GetDefaultSpeed(), TimeManager.deltaTime * m_acc);
            SetMainValue(fSpeed);
        }
    }
}
