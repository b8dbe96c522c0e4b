// InGameLightManager: the in-game lighting state (ambient/point-light/skybox colours fading over a time, fog start, the runner's point light).
using UnityEngine;

public class InGameLightManager : MonoBehaviour
{
    /// <summary>
    /// The most recent Awake sets this, and LightReset does nothing while no instance exists.
    /// </summary>
    public static InGameLightManager Instance;
    public static float cameraFar = 100f;
    public static float cameraFogStart = 80f;
    public float normalNightLightIntensity = 1f;

    /// <summary>
    /// Index 0 is ambient, 1 the point light and 2 the skybox, as SetColor fills them. Each fade
    /// runs from m_from to m_to.
    /// </summary>
    Color[] m_from = { Color.white, Color.white, Color.white };
    Color[] m_to = { Color.white, Color.white, Color.white };
    float m_colorStart;
    float m_colorDuration;
    /// <summary>
    /// The fog start fades the same way as the colours, beginning and ending at cameraFogStart.
    /// </summary>
    float m_fogFrom = cameraFogStart, m_fogTo = cameraFogStart, m_fogStart, m_fogDuration;
    Light m_light;

    void Awake()
    {
        Instance = this;
        // A child Light is used when one exists; otherwise one is added, so every setter has a
        // light to change.
        m_light = GetComponentInChildren<Light>();
        if (m_light == null) m_light = gameObject.AddComponent<Light>();
    }

    public static void LightReset()
    {
        if (Instance == null) return;
        Instance.SetColor(Color.white, Color.white, Color.white, 0f);
        Instance.SetFog(cameraFogStart, 0f);
        Instance.Fog(false);
        Instance.Light = false;
    }

    static float Progress(float start, float duration)
    {
        // This is the fraction of the fade done, clamped to 0..1, and a duration of 0 or less
        // counts as finished at once. For example, a fade started at 10 s with duration 4 is at
        // 0.5 at 12 s.
        return duration > 0f ? Mathf.Clamp01((Time.time - start) / duration) : 1f;
    }

    Color Current(int i) { return Color.Lerp(m_from[i], m_to[i], Progress(m_colorStart, m_colorDuration)); }

    public void SetColor(Color ambient, Color pointLight, Color skybox, float duration)
    {
        // The new fade starts from the colours currently shown, so a fade interrupted halfway
        // continues from there instead of jumping.
        for (int i = 0; i < 3; i++) m_from[i] = Current(i);
        m_to[0] = ambient;
        m_to[1] = pointLight;
        m_to[2] = skybox;
        m_colorStart = Time.time;
        m_colorDuration = duration;
        // Only the point light's colour is applied, here and in Update; the ambient and skybox
        // targets are just stored. With duration 0 the target colour is set at once.
        m_light.color = Current(1);
    }

    /// <summary>
    /// This returns the target colour, not the colour mid-fade.
    /// </summary>
    public Color GetLightColor() { return m_to[1]; }

    public void SetFog(float start, float duration)
    {
        // Like SetColor, the new fade starts from the current fog start.
        m_fogFrom = GetFogStart();
        m_fogTo = start;
        m_fogStart = Time.time;
        m_fogDuration = duration;
    }

    public float GetFogStart() { return Mathf.Lerp(m_fogFrom, m_fogTo, Progress(m_fogStart, m_fogDuration)); }

    public void Fog(bool on) { }

    public bool Light
    {
        set { m_light.enabled = value; }
    }

    public void SetLight(Vector3 localPos, float range, float intensity)
    {
        m_light.transform.localPosition = localPos;
        m_light.range = range;
        m_light.intensity = intensity;
    }

    public void SetLightType(LightType t) { m_light.type = t; }

    public float GetNormalNightLightIntensity() { return normalNightLightIntensity; }

    void Update()
    {
        m_light.color = Current(1);
    }
}
