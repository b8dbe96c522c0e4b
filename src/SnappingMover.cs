/*
 * Interpolates a float toward a target at a fixed speed. It records the nearest lane position
 * whenever the value comes within 0.1 of a multiple of DynamicPlatform.widthPerLine.
 */
using UnityEngine;
using Tangent.Game;

class SnappingMover : FloatInterpolator
{
    float snappingTarget = 0;
    public float GetSnappingValue()
    {
        return snappingTarget;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        float curr = Get();
        float snappingFloat = Mathf.Round(curr / DynamicPlatform.widthPerLine) * DynamicPlatform.widthPerLine;
        if (Mathf.Abs(snappingFloat - curr) < 0.1f)
        { 
            snappingTarget = snappingFloat;
        }
    }

    public bool IsTransitioning()
    {
        return IsActiveNow();
    }

    public void Move(float v, float speed)
    {
        m_targetValue = v;
        m_startValue = GetMainValue();

        float d = Mathf.Abs(m_targetValue - m_startValue);
        // Duration is distance over speed, so moving 4 units at speed 8 takes 0.5 seconds.
        SetExecutionTime(d / speed);
        Execute();
    }
}
