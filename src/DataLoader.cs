/*
 * Base for loader components that report completion through IsDone.
 */
using UnityEngine;

public abstract class DataLoader : MonoBehaviour
{
    public abstract bool IsDone();
}
