/*
 * Shows a crosshair effect that follows an ATInGameObject's target position; the effect is created
 * once, parented to the owner, and rescaled by the owner's radius on each Init.
 */
using UnityEngine;
using Tangent.Game;


public class TargetBeacon : IGOAction
{
    GameObject m_beacon = null;

    ATInGameObject m_ato;

    Vector3 m_pos;

    public TargetBeacon(float radius)
    {

    }

    protected override void OnInit()
    {
        m_ato = (ATInGameObject)GetOwner();

        m_pos = m_ato.GetPosition();
        m_ato.SetPosition(m_pos);

        // The effect is kept across later Init calls, so only the scale is refreshed.
        if (m_beacon == null)
        {
            m_beacon = Pool.Instantiate("FX_Crosshairtarget");
            m_beacon.transform.parent = m_ato.transform;
            m_beacon.transform.forward = m_ato.transform.forward;
            m_beacon.transform.up = m_ato.transform.up;
        }

        m_beacon.transform.localScale = Vector3.one * m_ato.GetRadius();

        Execute();
    }

    protected override void OnExecution()
    {

    }

    /// <summary>
    /// Execution is started by the Execute call in OnInit rather than by a trigger.
    /// </summary>
    protected override bool CheckExecutionTrigger()
    {
        return false;
    }
    protected override void OnUpdate()
    {
        Vector3 targetpos = m_ato.GetTargetPosition();

        ATInGameObject.UpdatePosition(m_beacon.transform, targetpos, Vector3.forward, Vector3.up);
    }
}
