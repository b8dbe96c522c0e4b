/*
 * Makes a spawned effect follow a target each LateUpdate, at an offset in the target's local space
 * and with its rotation; OnSpawned clears the target so a reused effect stops following.
 */
using UnityEngine;

public class TomInGameEffect : MonoBehaviour
{
    private Transform target;
    private Vector3 offset;
    private void Start()
    {
    }

    public void OnSpawned()
    {
        target = null;
    }

    public void SetTarget(Transform t, Vector3 o)
    {
        target = t;
        offset = o;
        UpdateTransform();
    }

    private void UpdateTransform()
    {
        if (null != target)
        {
            transform.position = target.TransformPoint(offset);
            transform.rotation = target.rotation;
        }
    }

    private void LateUpdate()
    {
        UpdateTransform();
    }
}
