/*
 * A bullet that sets its transform position, its rotation from forward and up, and its ground
 * position directly.
 */
using UnityEngine;

internal class ATTransformedBullet : ATBullet
{
    protected override void UpdatePosition(Vector3 pos, Vector3 forward, Vector3 up)
    {
        transform.position = pos;
        transform.rotation = Quaternion.LookRotation(forward, up);

        SetGroundWorldPos(pos);
    }
}
