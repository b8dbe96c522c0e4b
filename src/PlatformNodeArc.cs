/*
 * Circular-arc segment defined by a center and two control points on the circle. Positions come
 * from spherical interpolation of the two radius vectors about the center. The tangent is the
 * chord direction made perpendicular to the radius. The length is the circle arc for the angle
 * between the radii.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class PlatformNodeArc : PlatformNode
{
    public Vector3 center = new Vector3(-300, -300, 0.0f);
    public Vector3 coneCenter = new Vector3(-600, 0, 0.0f);

    /// <summary>
    /// Keeps the radius and sweep angle but moves the center so the radius at controls[0] is
    /// perpendicular to local forward, then rotates that radius by the same angle to rebuild
    /// controls[1].
    /// </summary>
    public override void SetStartTangent(Vector3 worldForward, Vector3 worldUp)
    {
        Vector3 toStart = controls[0] - center;
        Vector3 toEnd = controls[1] - center;
        float ang = Vector3.Angle(toStart, toEnd);
        float rad = toStart.magnitude;

        Vector3 lhs = Vector3.forward;
        Vector3.OrthoNormalize(ref lhs, ref toStart);
        center = controls[0] - toStart * rad;
        Vector3 end = Quaternion.AngleAxis(ang, Vector3.Cross(toStart, lhs)) * (controls[0] - center) + center;
        controls[1] = end;

        normals[0] = transform.InverseTransformVector(worldUp);

        UpdateNormals();
    }

    public override float GetLength()
    {
        Vector3 end = (controls[0] - center);
        Vector3 toEnd = controls[1] - center;
        float rad = end.magnitude;
        float ang = Vector3.Angle(end, toEnd);

        // Arc length from the radius and the angle in degrees: a 10-unit radius over 90 degrees
        // gives about 15.71.
        return (float)(Math.PI * 2.0) * rad * ang / 360.0f;
    }

    protected override Vector3 CalculatePosition(float t)
    {
        return Vector3.Slerp(controls[0] - center, controls[1] - center, t) + center;
    }

    protected override void GetPositionAndTangent(float t, out Vector3 pos, out Vector3 tangent, out Vector3 up, out Vector3 gravity)
    {
        pos = CalculatePosition(t);
        Vector3 lhs = pos - center;
        Vector3 rhs = controls[1] - controls[0];
        Vector3.OrthoNormalize(ref lhs, ref rhs);
        tangent = rhs;
        up = Vector3.Slerp(normals[0], normals[1], t);
        gravity = up;
    }

    protected Vector3 CalculateTangent(float t)
    {
        Vector3 p = CalculatePosition(t);
        Vector3 lhs = p - center;
        Vector3 rhs = controls[1] - controls[0];
        Vector3.OrthoNormalize(ref lhs, ref rhs);
        return rhs;
    }

    protected void UpdateNormals()
    {
        for (int i = 0; i < 2; ++i)
        {
            if (center != coneCenter)
            {
                // Each normal is the radius direction with its component along the direction from
                // coneCenter removed.
                Vector3 v1 = controls[i] - center;
                Vector3 v2 = controls[i] - coneCenter;
                Vector3.OrthoNormalize(ref v2, ref v1);

                // Flipping keeps every normal on the upper side, so the surface never faces
                // downward.
                if (v1.y < 0)
                {
                    v1 = -v1;
                }

                normals[i] = v1;
            }
            else
            {
                // When the two centers coincide, the normal falls back to up.
                normals[i] = Vector3.up;
            }
        }
    }
}
