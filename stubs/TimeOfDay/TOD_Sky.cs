// Stands in for the Time of Day asset's TOD_Sky: plain stand-in that holds the latitude set on it; no sky is drawn.
// Instance is the enabled sky, or one made on first use when the scene has none.
using UnityEngine;

public class TOD_Sky : MonoBehaviour
{
    static TOD_Sky instance;
    float latitude;

    public static TOD_Sky Instance
    {
        get
        {
            if (instance == null)
                instance = new GameObject("TOD_Sky").AddComponent<TOD_Sky>();
            return instance;
        }
    }

    void OnEnable()
    {
        instance = this;
    }

    public void SetLatitude(float value)
    {
        latitude = value;
    }

    public float GetLatitude()
    {
        return latitude;
    }
}
