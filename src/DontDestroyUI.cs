/*
 * Marks its object to survive scene loads once Start runs.
 */
using UnityEngine;

public class DontDestroyUI : MonoBehaviour
{
    private void Start()
    {
        DontDestroyOnLoad(this);
    }
}
