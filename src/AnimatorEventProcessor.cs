/*
 * Handles animation events for an object. Set shows one cell of a sprite-sheet grid by scaling and
 * offsetting the main texture. Attach spawns a pooled effect under a target. The camera pair hands
 * the in-game camera to a child named Dummy_cam and back. Awake must run before Set, because Set
 * uses the cell scale computed there.
 */
using UnityEngine;
using Tangent.Game;

public class AnimatorEventProcessor : MonoBehaviour
{
    public Renderer m_renderer;
    public Transform m_attachTarget;

    public int m_rows = 4;
    public int m_columns = 2;

    Vector2 offset;
    Vector2 scale;

    void Awake ()
    {
        // With the default 2 columns and 4 rows, each cell is 0.5 by 0.25 of the texture.
        scale.x = 1 / (float)m_columns;
        scale.y = 1 / (float)m_rows;
    }

    public void Set (int index)
    {
        // Cells are numbered row by row: index 5 with 2 columns gives column 1, row 2, offset
        // (0.5, 0.5).
        int column = index % m_columns;
        int row = index / m_columns;

        offset.x = column / (float)m_columns;
        offset.y = row / (float)m_rows;

        m_renderer.material.SetTextureScale("_MainTex", scale);
        m_renderer.material.SetTextureOffset("_MainTex", offset);
    }

    public void Attach (string name)
    {
        GameObject clone = Pool.Instantiate(name);

        float life = 0f;

        ParticleSystem[] psArr = clone.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in psArr)
        {
            life = Mathf.Max(life, ps.duration);
        }   
        // The despawn delay is the longest particle duration, held between 1 and 5 seconds; with
        // no particle systems it is 1.
        life = Mathf.Clamp(life, 1f, 5f);
        Pool.Despawn(clone, life);
        
        clone.transform.parent = (m_attachTarget == null) ? transform : m_attachTarget;
        clone.transform.localPosition = Vector3.zero;
        clone.transform.localRotation = Quaternion.identity;
    }

    public void ANIM_SetCamera()
    {
        TomInGameCamera.Instance.SetCameraTransformOverride(Radical.FindChildIncludingDeactivated(transform, "Dummy_cam"), true, 1f, false);
    }

    public void ANIM_UnsetCamera()
    {
        TomInGameCamera.Instance.RestoreCameraTransformOverride(0.5f);
    }
}
