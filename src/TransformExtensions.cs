// Every component of type T under a transform, inactive children included.
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
    public static IEnumerable<T> GetAllComponentsInChildren<T>(this Transform transform)
    {
        return transform.GetComponentsInChildren<T>(true);
    }
}
