/*
 * Base for a track segment shaped by a curve through local control points, with subclasses
 * supplying the curve math. Setup finds child bones named Bone001, Bone002 and so on, then places
 * and orients each bone at evenly spaced curve parameters so a skinned mesh follows the curve.
 * Link chains segments: each one is moved and rotated so its start frame matches the previous
 * segment's end frame, and its z-range bounds begin where the previous segment's range ends.
 * Queries map a world z to a curve parameter through those bounds. Bake and Optimize turn the
 * posed skinned meshes into static geometry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public abstract class PlatformNode : Tangent.Game.InGameObject
{
    #region HELPER CLASSES
    /// <summary>
    /// One-dimensional extent along world z; every setter and test here reads only z components.
    /// </summary>
    public class Bounds
    {
        public float min;
        public float max;

        public Bounds()
        {
            min = max = 0;
        }

        public Bounds(float center, float size)
        {
            min = center - size * 0.5f;
            max = center + size * 0.5f;
        }

        public float size { get { return max - min; } }
        public float center { get { return (min + max) * 0.5f; } }

        public void Encapsulate(PlatformNode p)
        {
            min = Mathf.Min(min, p.bounds.min);
            max = Mathf.Max(max, p.bounds.max);
        }

        public void SetMinMax(Vector3 m, Vector3 m2)
        {
            min = m.z;
            max = m2.z;
        }

        /// <summary>
        /// Inclusive overlap test: two ranges that only touch at one value still count as
        /// intersecting.
        /// </summary>
        public bool Intersects(PlatformNode p)
        {
            if (min > p.bounds.max || max < p.bounds.min)
                return false;
            return true;
        }

        public bool Contains(Bounds b)
        {
            return b.min >= this.min && b.max <= this.max;
        }

        public bool Contains(Vector3 p)
        {
            return (p.z >= this.min && p.z <= this.max);
        }
    }
    #endregion

    #region MY MEM VARS
    public Vector3[] controls;
    public Vector3[] normals;

    /// <summary>
    /// Bone transforms in Bone001, Bone002 order, filled by InitBones and posed by Setup.
    /// </summary>
    protected List<Transform> bones = new List<Transform>();

    /// <summary>
    /// World z-range of this segment, set by Link, or by Setup from the origin while its size is
    /// still zero.
    /// </summary>
    Bounds bounds = new Bounds();

    bool lastNode;

    /// <summary>
    /// Stored by SetPosition and returned by GetPosition; setting it does not move the transform.
    /// </summary>
    Vector3 m_pos;
    #endregion

    #region Virtual functions

    public abstract float GetLength();

    public abstract void SetStartTangent(Vector3 worldForward, Vector3 worldUp);

    protected abstract Vector3 CalculatePosition(float t);
    protected abstract void GetPositionAndTangent(float t, out Vector3 pos, out Vector3 tangent, out Vector3 up, out Vector3 gravity);
    #endregion

    #region MY MEM FNS
    protected override void OnFirstInitialization()
    {
        base.OnFirstInitialization();
        Setup();
    }
    protected override void OnInitialization()
    {
    }

    public void SetLastNode(bool last)
    {
        lastNode = last;
    }

    public bool IsLastNode()
    {
        return lastNode;
    }

    public override void SetPosition(Vector3 pos, Vector3 dir, Vector3 up)
    {
        m_pos = pos;
    }

    public override Vector3 GetPosition()
    {
        return m_pos;
    }

    public override Vector3 GetDirection()
    {
        return Vector3.forward;
    }

    public override void SetDirection(Vector3 p)
    {

    }

    protected override void SetupActionsOnce()
    {
    }

    public override void StopMove()
    {
    }

    void InitBones()
    {
        Transform[] allTransforms = GetComponentsInChildren<Transform>();
        // Upper limit on the bone names searched. The scan also stops at the first missing name,
        // so Bone001 to Bone003 plus Bone005 yields three bones.
        int count = 64;

        bones.Clear();
        for (int i = 0; i < count; ++i)
        {
            string name = string.Format("Bone{0:000}", i + 1);
            Transform t = Array.Find<Transform>(allTransforms, (t1) =>
            {
                return (t1.name == name);
            });

            if (t != null)
            {
                bones.Add(t);
            }
            else
            {
                break;
            }
        }

        // A fresh node gets two zero control points and two normals, so the curve code always has
        // a start and an end.
        if (controls == null || controls.Length == 0)
        {
            controls = new Vector3[2];
            normals = new Vector3[2];
        }

        if (bones.Count > 0)
        {
            float len = Vector3.Distance(bones[bones.Count - 1].position, bones[0].position);

            // Equal first two points, such as the zeros of a freshly created array, mark the
            // controls as never edited.
            bool isUnmodified = controls[0] == controls[1];

            if (isUnmodified)
            {
                for (int i = 0; i < controls.Length; ++i)
                {
                    // Spreads the points evenly along local forward over the distance from the
                    // first bone to the last. With three points and a 10-unit span, they land 0, 5
                    // and 10 units from the first point.
                    controls[i] = controls[0] + Vector3.forward * i * (len / (controls.Length - 1));
                }

                ResetNormals();
            }
        }
    }

    /// <summary>
    /// Writes up into normals for every index of controls, so normals must have at least as many
    /// entries as controls.
    /// </summary>
    public void ResetNormals()
    {
        for (int i = 0; i < controls.Length; ++i)
        {
            normals[i] = Vector3.up;
        }
    }

    void Validate()
    {
        SetStartTangent(Vector3.forward, Vector3.up);
    }

    /// <summary>
    /// Runs from OnValidate in the editor as well as at first initialization. Bones are searched
    /// only while the list is empty, but the pose is recomputed on every call.
    /// </summary>
    public void Setup()
    {
        if (bones.Count == 0)
        {
            InitBones();
        }

        // Lets the subclass re-aim its curve start to local forward and up before the bones are
        // posed.
        Validate();

        // Bones are spread evenly over the curve parameter: five bones get t = 0, 0.25, 0.5, 0.75
        // and 1.
        for (int i = 0; i < bones.Count; ++i)
        {
            // A single bone sits at t = 0.
            float t = bones.Count > 1 ? 1.0f / (bones.Count - 1) * i : 0.0f;
            Vector3 center, tangent, up, gravity;
            GetPositionAndTangent(t, out center, out tangent, out up, out gravity);
            if (bones[i] != null)
            {
                bones[i].position = transform.TransformPoint(center);
                // Bone forward is the surface up and bone up is the negated cross product of up
                // and tangent, both converted from node-local space to world space.
                bones[i].rotation = Quaternion.LookRotation(transform.TransformDirection(up), transform.TransformDirection(-Vector3.Cross(up, tangent)));
            }
        }

        // Fills the bounds only when nothing has set them, so bounds set by Link survive a later
        // Setup.
        if (bounds.size == 0.0f)
        {
            UpdateBounds(Vector3.zero, GetLength());
        }
    }

    /// <summary>
    /// Replaces each skinned mesh in the children, inactive ones included, with a MeshRenderer
    /// holding a baked snapshot of its current pose, which freezes the bone placement done by Setup
    /// into geometry.
    /// </summary>
    public void Bake()
    {
        SkinnedMeshRenderer[] smrs = GetComponentsInChildren<SkinnedMeshRenderer>(true);

        foreach (SkinnedMeshRenderer smr in smrs)
        {
            MeshRenderer renderer = smr.gameObject.GetComponent<MeshRenderer>();
            // Objects that already have a MeshRenderer are skipped, so a second Bake adds no
            // duplicate components.
            if (renderer != null)
            {
                continue;
            }

            Mesh m = new Mesh();
            smr.BakeMesh(m);

            MeshRenderer mr = smr.gameObject.AddComponent<MeshRenderer>();
            MeshFilter mf = smr.gameObject.AddComponent<MeshFilter>();

            mf = smr.gameObject.GetComponent<MeshFilter>();
            mf.mesh = m;

            mr = smr.gameObject.GetComponent<MeshRenderer>();
            mr.sharedMaterials = smr.sharedMaterials;

            MeshCollider meshCollider = smr.GetComponent<MeshCollider>();
            if (meshCollider != null)
            {
                // A collider on the same object switches to the baked mesh, so collision matches
                // the frozen shape.
                meshCollider.sharedMesh = m;
            }

            // The skinned renderer is removed only after its materials have been copied across.
            GameObject.DestroyImmediate(smr);
        }
    }

    /// <summary>
    /// Static batching makes the geometry immovable, so nodes with an Animator anywhere in their
    /// children are left as they are.
    /// </summary>
    public void Optimize()
    {
        Animator anim = gameObject.GetComponentInChildren<Animator>();

        if (anim == null)
        {
            StaticBatchingUtility.Combine(gameObject);
        }
    }

    /// <summary>
    /// Merges every mesh under go into one mesh on go, keeping one submesh and one material slot
    /// per source submesh, and deactivates the source objects.
    /// </summary>
    public static void CombineMeshes(GameObject go)
    {
        MeshFilter meshFilter = go.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();

        // The result also includes the filter just added to go; its sharedMesh is unset, so it
        // contributes no submeshes.
        MeshFilter[] meshFilters = go.GetComponentsInChildren<MeshFilter>();
        List<CombineInstance> combine = new List<CombineInstance>();
        List<Material> materials = new List<Material>();

        for (int i = 0; i < meshFilters.Length; i++)
        {
            MeshFilter curMF = meshFilters[i];
            // Expresses each child mesh in go's local space, so the combined mesh lines up when
            // drawn with go's own transform.
            Matrix4x4 localMatrix = go.transform.localToWorldMatrix.inverse * curMF.transform.localToWorldMatrix;
            // For the filter on go itself this deactivates go as well, which the last line of the
            // method reverses.
            meshFilters[i].gameObject.active = false;

            Material[] mtrls = curMF.GetComponent<MeshRenderer>().sharedMaterials;

            int subCount = curMF.sharedMesh != null ? curMF.sharedMesh.subMeshCount : 0;
            for (int j = 0; j < subCount; j++)
            {
                CombineInstance ci = new CombineInstance();
                ci.mesh = curMF.sharedMesh;
                ci.subMeshIndex = j;
                ci.transform = localMatrix;
                combine.Add(ci);
                // Keeps materials parallel to the combine entries; a renderer with fewer materials
                // than submeshes leaves a null slot.
                materials.Add(j < mtrls.Length ? mtrls[j] : null);
            }
        }

        meshFilter.mesh = new Mesh();

        // false keeps each source submesh separate, so it maps to its own material entry.
        meshFilter.mesh.CombineMeshes(combine.ToArray(), false);
        meshRenderer.sharedMaterials = materials.ToArray();

        go.active = true;
    }

    /// <summary>
    /// Places this node so its start joins prevNode's end, or at startPos in local space when it is
    /// the first node, then sets its z-bounds.
    /// </summary>
    public virtual void Link(PlatformNode prevNode, Vector3 startPos)
    {
        Vector3 pos = Vector3.zero, tangent = Vector3.forward, up = Vector3.up, gravity = Vector3.right;

        if (prevNode != null)
        {
            // t = 1 gives the previous segment's end point and frame in world space.
            prevNode.GetTransformedPositionAndTangent(1, out pos, out tangent, out up, out gravity);
            transform.position = pos;
        }
        else
        {
            transform.localPosition = startPos;
        }

        // With no previous node this is the identity, so the node is only turned to cancel its own
        // start frame.
        Quaternion prevRot = Quaternion.LookRotation(tangent, up);
        GetPositionAndTangent(0, out pos, out tangent, out up, out gravity);
        Quaternion rot = Quaternion.LookRotation(tangent, up);
        // Combining the previous end frame with the inverse of this node's local start frame makes
        // this node's start tangent and up equal the previous end tangent and up.
        transform.rotation = prevRot * Quaternion.Inverse(rot);

        // Bounds run from the previous maximum z over this node's own length, so consecutive nodes
        // cover adjacent z ranges.
        UpdateBounds(prevNode != null ? prevNode.GetMax() : startPos, GetLength());
    }

    /// <summary>
    /// Unity calls this when inspector values change in the editor, so edits to the controls
    /// re-pose the bones at once.
    /// </summary>
    void OnValidate()
    {
        Setup();
    }

    /// <summary>
    /// Maps a world position to a curve parameter by its z within the bounds: with bounds 100 to
    /// 150, z = 125 gives 0.5. The result is not clamped, so points outside the range give values
    /// below 0 or above 1.
    /// </summary>
    public virtual float GetScaledValue(Vector3 p)
    {
        Vector3 min = GetMin();
        Vector3 max = GetMax();

        return (p.z - min.z) / (max.z - min.z);
    }

    /// <summary>
    /// Returns the parameter it used, so callers can tell how far along the segment the position
    /// lies.
    /// </summary>
    public float GetTransformedPositionAndTangent(Vector3 platformPos, out Vector3 center, out Vector3 tangent, out Vector3 up, out Vector3 gravity)
    {
        float t = GetScaledValue(platformPos);
        GetTransformedPositionAndTangent(t, out center, out tangent, out up, out gravity);

        return t;
    }

    /// <summary>
    /// Curve data is computed in node-local space. Directions go through TransformVector, so node
    /// scale changes their length.
    /// </summary>
    void GetTransformedPositionAndTangent(float t, out Vector3 pos, out Vector3 tangent, out Vector3 up, out Vector3 gravity)
    {
        GetPositionAndTangent(t, out pos, out tangent, out up, out gravity);
        pos = transform.TransformPoint(pos);
        tangent = transform.TransformVector(tangent);
        up = transform.TransformVector(up);
        gravity = transform.TransformVector(gravity);
    }

    public bool Contains(Vector3 p)
    {
        return bounds.Contains(p);
    }

    /// <summary>
    /// Only the z component is set; x and y of the result are always 0.
    /// </summary>
    public Vector3 GetMin()
    {
        return bounds.min * Vector3.forward;
    }

    public Vector3 GetMax()
    {
        return bounds.max * Vector3.forward;
    }

    /// <summary>
    /// Only min.z and the length along forward matter, because Bounds.SetMinMax reads z alone.
    /// </summary>
    protected void UpdateBounds(Vector3 min, float length)
    {
        Vector3 max = min + Vector3.forward * length;
        bounds.SetMinMax(min, max);
    }

    /// <summary>
    /// Deletes every ATInGameObject under this node through the battle manager, skipping the node
    /// itself, before Despawn returns the node to the pool.
    /// </summary>
    public void DespawnChildren()
    {
        var obj = transform.GetComponentsInChildren<ATInGameObject>();
        foreach (var component in obj)
        {
            if (component != this)
                Tangent.Game.BattleManager.Instance.Delete(component);
        }
    }

    public void Despawn()
    {
        DespawnChildren();
        Tangent.Game.Pool.Despawn(gameObject, 0);
    }

    /// <summary>
    /// Reads the static PlatformPoolManager instance and matches this object's name against the
    /// prefab names.
    /// </summary>
    public PlatformBuilder.PLATFORM_ARRANGE_TYPE GetGroupType()
    {
        return PlatformPoolManager.GetPlatformGroup(name);
    }

    #endregion
}
