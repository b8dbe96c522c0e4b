/*
 * Places a background object relative to the in-game centre and rotation each frame. It swings the
 * object about the up axis and fades its alpha along m_alphaCurve over a 60-second loop, which
 * restarts when the state becomes START_INGAME.
 */
using DG.Tweening;
using UnityEngine;

public class FarAwayObject : MonoBehaviour {

    private Renderer m_renderer;
    private Vector3 initLocalPosition;
    public AnimationCurve m_alphaCurve;

    // Use this for initialization
    void Start()
    {
        initLocalPosition = transform.localPosition;
        m_renderer = gameObject.GetComponent<Renderer>();
    }

    float startTime = 0f;

    void LateUpdate()
    {
        TomInGameManager igm = (TomInGameManager)InGameManager.Instance;
        // evalTime runs 0 to 1 over each 60 seconds; 30 s after startTime it is 0.5, which gives a
        // swing angle of 0, within -10 to +10 degrees.
        float evalTime = Mathf.Repeat((Time.time - startTime)/60f, 1f);
        float alpha = m_alphaCurve.Evaluate(evalTime);
        // The colour stays white and only the alpha follows the curve.
        m_renderer.material.color = new Color(1f, 1f, 1f, alpha);

        Quaternion angle = Quaternion.AngleAxis( (evalTime * 20f) - 10f, Vector3.up);
        Quaternion totalAngle = igm.GetInGameRotation();
        Vector3 pos = totalAngle * (angle * initLocalPosition) + igm.GetInGameCenter();
        transform.position = pos;
        transform.rotation = totalAngle;
    }

    /// <summary>
    /// Only START_INGAME resets the cycle; other states are ignored.
    /// </summary>
    void OnStateChanged(InGameManager.STATE state) {
        switch (state) {
            case InGameManager.STATE.START_INGAME: {
                    startTime = Time.time;
                }
                break;
        }
    }
}
