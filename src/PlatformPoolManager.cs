/*
 * Builds platform pools at startup. Every prefab listed in m_platformGroup is cloned under this
 * object and placed far away. Each clone is then set up, baked when it has no Animator, registered
 * as a prefab pool in the Default PoolManager pool and disabled. Static lookups map an object name
 * back to its group type, prefab or length by substring match on prefab names. They read the
 * instance set in Awake, so they work only after this component has awoken.
 */
using UnityEngine;
using PathologicalGames;
using System;

public class PlatformPoolManager : MonoBehaviour
{
    private static PlatformPoolManager Instance;

    [Serializable]
    public struct PLATFORMS
    {
        public PlatformBuilder.PLATFORM_ARRANGE_TYPE m_type;
        public PlatformNode[] m_platforms;
    }


    public PLATFORMS[] m_platformGroup;



    public struct PlatformGroup
    {
        public string[] platforms;
        public int maxRepeatCount;
        public int minRepeatCount;
        public float length;
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        foreach (var group in m_platformGroup)
        {
            for (int i = 0; i < group.m_platforms.Length; ++i)
            {
                PlatformNode pf = group.m_platforms[i];

                GameObject obj = Instantiate(pf.gameObject) as GameObject;
                // Keeping the prefab's name instead of Unity's "(Clone)" name lets pooled copies
                // be matched by name later.
                obj.name = pf.name;
                obj.transform.parent = transform;
                // Far-away placement keeps the templates out of view until they are disabled
                // below.
                obj.transform.position = Vector3.one * 100000.0f;
            }
        }

        InitPlatformPool();

        foreach (Transform tr in transform)
        {
            PlatformNode pf = tr.GetComponent<PlatformNode>();
            if (pf.GetComponentInChildren<Animator>() == null)
            {
                pf.Bake();
            }
            PoolManager.Pools["Default"].CreatePrefabPool(new PrefabPool(tr));
            tr.gameObject.SetActive(false);
        }
    }

    public static PlatformBuilder.PLATFORM_ARRANGE_TYPE GetPlatformGroup(string name)
    {
        // Indexes one group per arrange type up to Max, so m_platformGroup needs at least that
        // many entries. The first group holding a matching prefab wins, and Max means no match.
        for (int i = 0; i < (int)PlatformBuilder.PLATFORM_ARRANGE_TYPE.Max; ++i)
        {
            var p = Instance.m_platformGroup[i];
            // Substring matching rather than equality lets longer names, such as pooled copies
            // with suffixes, still match.
            var pf = System.Array.Find<PlatformNode>(p.m_platforms, (item) => { return name.Contains(item.name); });

            if (pf != null)
                return p.m_type;
        }
        return PlatformBuilder.PLATFORM_ARRANGE_TYPE.Max;
    }

    public static PlatformNode GetPlatform(string name)
    {
        PlatformNode platform = null;
        for (int i = 0; i < (int)PlatformBuilder.PLATFORM_ARRANGE_TYPE.Max; ++i)
        {
            var p = Instance.m_platformGroup[i];
            platform = System.Array.Find<PlatformNode>(p.m_platforms, (item) => { return name.Contains(item.name); });
            if (platform != null)
                break;
        }
        return platform;
    }

    public static float GetPlatformDistance(string name)
    {
        var p = GetPlatform(name);
        if (p != null)
            return p.GetLength();
        return 0;
    }

    public void InitPlatformPool()
    {
        foreach (Transform tr in transform)
        {
            PlatformNode platformNode = tr.GetComponent<PlatformNode>();
            if (platformNode != null)
            {
                platformNode.Setup();
            }
        }
    }
}
