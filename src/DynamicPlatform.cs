/*
 * Keeps a moving strip of PlatformNode segments around the player's z position and maps lane-based
 * coordinates onto them. UpdatePlayerPosition removes nodes outside a window of cameraFar on
 * either side of the player. It then asks PlatformBuilder for new nodes after TheLatest until the
 * window is covered, unless the latest node already has the episode's last map name. Convert turns
 * a (lane x, height y, track z) position into a world position and frame on the node that contains
 * it. Restart flushes every node and rebuilds from a start point, and item placement and distance
 * queries pass through to m_builder.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;
using Tangent.Game;
using RennoTro;

public class DynamicPlatform : Tangent.Game.BattleField
    {
    public static DynamicPlatform Instance;

    /// <summary>
    /// Lanes are centred on x=0 by ConvertIndexToX; with 3 lanes, indices 0, 1 and 2 map to x =
    /// -3.3, 0 and 3.3.
    /// </summary>
    public static int lineCount = 3; //빈 레인의 시작은 0번

    public static readonly float widthPerLine = 3.3f;

#region Distance
    public override float GetDistance(InGameObject a, InGameObject b)
    {
        return Vector3.Distance(a.GetPosition(), b.GetPosition());
    }
    public override float GetSqrDistance(InGameObject a, InGameObject b)
    {
        return (a.GetPosition() - b.GetPosition()).sqrMagnitude;
    }
#endregion

    public PlatformBuilder m_builder;

    /// <summary>
    /// Returns the origin for every team.
    /// </summary>
    public override Vector3 GetSpawnPoint(int teamID)
        {
        return Vector3.zero;
        }
    
    #region Initialize
    /// <summary>
    /// Each enable overwrites Instance, so the most recently enabled platform is the one others
    /// reach.
    /// </summary>
    void OnEnable()
    {
        Instance = this;

    }
    
    public void InitPlatformData()
    {
        m_builder.ClearQueueData();
    }
    #endregion


    public void SetMode(ATBattleManager.MODE m)
    {
        foreach (PlatformNode p in platformList)
        {
            p.DespawnChildren();
        }
        m_builder.SetMode(m);
    }

    PlatformNode.Bounds visibleBounds = new PlatformNode.Bounds();	//무조건 메인 카메라로 작동된다

    public void UpdateVisibleBounds(Vector3 pos)
        {
        // With the player at z=100 and cameraFar 50, the window spans z 50 to 150.
        visibleBounds.SetMinMax(pos - Vector3.forward * InGameLightManager.cameraFar,
            pos + Vector3.forward * InGameLightManager.cameraFar);
        }

    public void UpdatePlayerPosition(Vector3 pos)
	{
        // meet platform to visible platform bounds
        UpdateVisibleBounds(pos);

        // Nodes to drop are gathered first and removed after the loop, because platformList cannot
        // change while foreach walks it.
        List<PlatformNode> removals = new List<PlatformNode>();
        // Starts as a zero-size box at the window centre and grows to cover every node that stays.
        PlatformNode.Bounds remained = new PlatformNode.Bounds(visibleBounds.center, 0f);

        // remove outside platform nodes
        foreach (PlatformNode node in platformList) {
            if (!visibleBounds.Intersects(node)) {
                removals.Add(node);
            } else {
                remained.Encapsulate(node);
            }
        }

        foreach (PlatformNode node in removals) {
            DisposePlatform(node);
        }

        bool updatePlatform = false;
        remained.min = visibleBounds.min;

        // Once the newest node carries the current episode's last map name, no more nodes are
        // attached, so the track ends there.
        if (TheLatest() != null && TheLatest().name == MonoSingleton<EpisodeTableMgr>.instance.GetCurEpisodeLastMapName())
            {
            return;
            }

        // check created platformis enough
        while (!remained.Contains(visibleBounds)){
            PlatformNode node = AttachNewPlatform(TheLatest(), Vector3.forward * visibleBounds.min);
            remained.Encapsulate(node);
            updatePlatform = true;
        }

        if (updatePlatform) {
        }
    }

    /// <summary>
    /// Linear scan that returns the first node containing pos, or null; GetNode below does the
    /// same.
    /// </summary>
    PlatformNode FindPlatform(Vector3 pos)
    {
        foreach (PlatformNode node in platformList)
        {
            if (node.Contains(pos))
            {
                return node;
            }
        }

        return null;
    }

    public void Add(PlatformNode n) {
        platformList.Add(n);
    }

    public Transform AddItem(Vector3 pPos, TomInGameObject.TYPE type, Transform p =null)
    {
        return m_builder.AddItem(pPos, type, p);
    }

    public Transform AddItem(Vector3 pPos, int ItemId, Transform p = null)
    {
        return m_builder.AddItem(pPos, ItemId, p);
    }

    public PlatformBuilder.PlatformObject GetPlatformObject(float z)
    {
        return m_builder.GetPlatformObject(z);
    }

    public float GetPortalDistance()
    {
        return m_builder.GetPortalDistance();
    }

    public float GetDayAndNightDistance()
    {
        return m_builder.GetDayAndNightDistance();
    }

    public float GetGoalDistance()
    {
        return m_builder.GetGoalDistance();
    }

    public bool CheckNextDayAndNight()
    {
        return m_builder.CheckNextDayAndNight();
    }

    /// <summary>
    /// platform node의 길이가 동적이지 않기 때문에 에피소드마다 달라지는 platform의 총 길이를 알기 위해서는 platform node가 한번에 만들어지는 길이에서 뜬금없이 platform이 끊기는 위치를 찾아야한다.
    /// </summary>
    public PlatformNode GetEpisodeLastPlatformNode()
        {
        // Returns the first node, in list order, whose IsLastNode is true, or null if none is.
        for (int i=0; i< platformList.Count; i++)
            {
            if (platformList[i].IsLastNode())
                {
                return platformList[i];
                }
            }

        return null;
        }

    #region platform managing
    PlatformNode AttachNewPlatform(PlatformNode previous, Vector3 startingPos)	
    {
        // A new node starts at the previous node's max, or at startingPos when there is none, and
        // is parented under this transform.
        PlatformNode p = m_builder.NewPlatform(previous != null ? previous.GetMax() : startingPos);
        p.transform.parent = transform;
        p.Link(previous, startingPos);

	    return p;
    }

    public static float maxX {
        get {
            // lineCount/2 is integer division: 3 lanes give 1 * 3.3 = 3.3, and 4 lanes give 2 *
            // 3.3 = 6.6.
            return (float)(lineCount/2) * widthPerLine;
        }
    }
    public static float minX {
        get {
            return -maxX;
        }
    }

    public static float ConvertIndexToX(int lineIndex) {
        return (lineIndex - (lineCount/2)) * widthPerLine;
    }

    public static int ConvertXToIndex(float x) {
        // Inverse of ConvertIndexToX, rounded to the nearest lane: x=3.3 gives 1+1=2 and x=-1
        // gives 0.697, so 1. The result is not clamped, so x=10 gives 4.
        return Mathf.RoundToInt(x/widthPerLine + lineCount/2);
    }

    private List<PlatformNode> platformList = new List<PlatformNode>();
 
    TomInGameManager ingameManager { get { return (TomInGameManager)InGameManager.Instance; } }
    public bool IsInDumpZone(Vector3 pos)
        {
        // A position is in the dump zone when no node contains it and it lies behind the platform
        // centre in z.
        return FindPlatform(pos) == null && pos.z < ingameManager.GetPlatformCenter().z;
        }


    void FlushPools()
    {
        foreach (PlatformNode obj in platformList)
        {
            obj.Despawn();
        }

        platformList.Clear();
    }
    #endregion

    public PlatformNode TheLatest() {
        if (platformList.Count > 0) {
            return platformList[platformList.Count - 1];
        }
        return null;
    }
    
    public PlatformNode TheOldest()
        {
        if (platformList.Count > 0)
            {
            return platformList[0];
            }
        return null;
        }
    public bool CompareTheOldestPlatformName(string name)
        {
        if (platformList.Count > 0 && platformList[0].name == name)
            {
            return true;
            }

        return false;
        }

    void DisposePlatform(PlatformNode g)
    {
        // The node is dropped from tracking before it is despawned.
        platformList.Remove(g);
        g.Despawn();
    }
    
    #region 변경된 모드에 맞는 platform 갈아 끼우기
    public void Restart(Vector3 startPos, Vector3 patternStartPos)
    {
        // Platforms are rebuilt around startPos before the builder is set up with the pattern
        // start.
        ReplacePlatformByModeChange(startPos);
        SetupPlatformBuilder(patternStartPos);
    }

    public void ReplacePlatformByModeChange(Vector3 startPos)
    {
        // Stops this component's coroutines, despawns every node, attaches a fresh first node at
        // startPos and fills the visible window around it.
        base.StopAllCoroutines();

        FlushPools();
        AttachNewPlatform(null, startPos);
        UpdatePlayerPosition(startPos);
    }

    public void SetupPlatformBuilder(Vector3 patternStartPos)
    {
        m_builder.Setup(patternStartPos);
    }
    #endregion

    #region Positioning Helper Functions
    public PlatformNode GetNode(Vector3 pos) {
        for (int i = 0; i < platformList.Count; i ++) {
            PlatformNode node = platformList[i];
            if (node.Contains(pos)) {
                return node;
            }
        }

        return null;
    }

    public PlatformNode Convert(Vector3 pos, out Vector3 convertedPos, out Vector3 forward, out Vector3 up, out Vector3 right, out Vector3 centerPos, out Vector3 gravity)
    {
        PlatformNode node = GetNode(pos);
        if (node != null)
        {
            node.GetTransformedPositionAndTangent(pos, out convertedPos, out forward, out up, out gravity);

            // OrthoNormalize normalizes gravity and makes forward perpendicular to it. right is
            // then up x forward, and the lane offset pos.x and height pos.y are applied along
            // right and up, so they follow the node's local frame while centerPos keeps the
            // unshifted point.
            Vector3.OrthoNormalize(ref gravity, ref forward);
            centerPos = convertedPos;
            right = Vector3.Cross(up, forward);
            convertedPos = convertedPos + pos.x * right;
            convertedPos = convertedPos + up * pos.y;

            return node;
        }

		// for fevers
		convertedPos = TomInGameObject.andromeda + pos; //z좌표가 중심으로부터 등간격으로만 불러지므로 x,y가 잘못되는 것을 대비해 하드코딩
        // When no node contains pos, the result is pos offset by TomInGameObject.andromeda with
        // world axes, and null is returned.
        forward = Vector3.forward;
        right = Vector3.right;
        gravity = up = Vector3.up;
        centerPos = convertedPos;
		return null;
    }
    #endregion

    #region Blow up effect
    /// <summary>
    /// Every collider within radius whose TomInGameObject CanBeBlown is killed at once and pushed
    /// away from pos; returns whether any was hit.
    /// </summary>
    public bool Blowup(Vector3 pos, float radius, float force)
    {
        bool blen = false;
        Collider[] cols = Physics.OverlapSphere(pos, radius);
        foreach(Collider c in cols)
        {
            TomInGameObject igo = TomInGameObject.GetTomInGameObject(c);
			if (igo && igo.CanBeBlown())
            {
                blen = true;
                igo.DieInstantly();
                igo.AddForceAtPosition(force, pos, 0.001f);
            }
        }
        return blen;
    }

    /// <summary>
    /// Same as Blowup for a single given object, with a caller-chosen delay for the force.
    /// </summary>
    public bool BlowupTarget(Tangent.Game.InGameObject c, Vector3 pos, float force, float delay = 0.001f)
    {
        bool blen = false;
        
        TomInGameObject igo = TomInGameObject.GetTomInGameObject(c);
        if (igo && igo.CanBeBlown())
        {
            blen = true;
            igo.DieInstantly();
            igo.AddForceAtPosition(force, pos, delay);
        }
        return blen;
    }

    #endregion
}
