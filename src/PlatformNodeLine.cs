/*
 * Straight segment between two local control points, with the surface up slerped between two
 * normals and the tangent equal to the constant chord direction.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PlatformNodeLine : PlatformNode
{
    public override void SetStartTangent(Vector3 worldForward, Vector3 worldUp)
    {
        float dist = Vector3.Distance(controls[0], controls[1]);
        // Keeps the current length but re-aims the end point along worldForward converted into
        // local space.
        controls[1] = controls[0] + transform.InverseTransformVector(worldForward.normalized * dist);
        normals[0] = transform.InverseTransformVector(worldUp);
        Setup();
    }

    protected override Vector3 CalculatePosition(float t)
    {
        return Vector3.Lerp(controls[0], controls[1], t);
    }

    protected override void GetPositionAndTangent(float t, out Vector3 pos, out Vector3 tangent, out Vector3 up, out Vector3 gravity)
    {
        pos = CalculatePosition(t);
        tangent = CalculateTangent(t);
        gravity = up = CalculateNormal(t);
        // gravity keeps the raw slerped normal, because it was copied before OrthoNormalize made
        // up perpendicular to the tangent.
        Vector3.OrthoNormalize(ref tangent, ref up);
    }

    protected Vector3 CalculateTangent(float t)
    {
        return (controls[1] - controls[0]);
    }

    protected Vector3 CalculateNormal(float t)
    {
        return Vector3.Slerp(normals[0], normals[1], t);
    }

    public override float GetLength()
    {
        return Vector3.Distance(controls[1], controls[0]);
    }
}
