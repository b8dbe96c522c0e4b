// Stands in for the Radical helper class (whydoidoit's Unity utilities): working replacement of the helpers src calls,
// static and as extension methods (transform.FindChildIncludingDeactivated, gameObject.SetParent, list/array/dictionary FindIndex).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Radical
{
    public static void SetParent(this Transform child, GameObject parent)
    {
        child.parent = parent.transform;
    }

    public static void SetParent(this GameObject child, GameObject parent)
    {
        child.transform.parent = parent.transform;
    }

    // Depth-first search of all descendants by name, inactive ones included; null when none matches.
    public static Transform FindChildIncludingDeactivated(this Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name)
                return child;
            Transform found = FindChildIncludingDeactivated(child, name);
            if (found != null)
                return found;
        }
        return null;
    }

    public static int FindIndex<T>(this IEnumerable<T> source, Func<T, bool> match)
    {
        int index = 0;
        foreach (T item in source)
        {
            if (match(item))
                return index;
            index++;
        }
        return -1;
    }

    public static void DestroyChildren(Transform parent)
    {
        foreach (Transform child in parent)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }
}
