// Stands in for the Unity Logs Viewer asset's Reporter: plain stand-in; logs already go to standard output, no viewer is drawn.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public void ReporterDisable()
    {
        enabled = false;
    }
}
