/*
 * Builds the running course at run time: it picks which platform prefab comes next for the current
 * battle mode, then fills each platform with obstacles, items and coins one row at a time. In
 * normal mode, NewPlatform takes names from a queue built from the in-game manager's platform
 * sequence. The pass that builds that queue also works out the distances to portals, to
 * day-and-night changes, to the goal and to barren ranges. The PlacePatterns coroutine steps
 * forward by patternUnitSize, takes three-lane rows from the pattern tables, lets reserved portal
 * and food items overwrite lanes, and spawns each entry. Coins and object-pattern pieces go into a
 * deferred list that is spawned only once their z falls inside the player's sight range; the same
 * list is used to reject overlapping placements or to hand their positions over to other items.
 */
using UnityEngine;
using System.Collections;
using RennoTro;

using System.Collections.Generic;
using Tangent.Game;

public class PlatformBuilder : MonoBehaviour
{
    /// <summary>
    /// Marker entry in the normal-mode platform sequence. It is compared with curPlatformName and
    /// with the oldest live platform's name. A node built for it is named with this value, while
    /// its prefab is the filler ground of the current group type.
    /// </summary>
    public const string portalPhaseName = "Portal_Phase";
    /// <summary>
    /// Matched as a substring. Such entries get no distance in CalcNormalModeContentsDistance. In
    /// NewPlatform they raise the score milestone and are consumed without building a platform.
    /// </summary>
    public const string mileStonePhase = "MileStone";

    /// <summary>
    /// Matched exactly. Entries with this name are never put into m_platformQueue; they only close
    /// a segment in m_normalDayAndNightDistanceQueue.
    /// </summary>
    private const string dayAndNightPhaseName = "ChangeTime";
    /// <summary>
    /// Prefix of episode markers. The remainder is parsed as a stage number, so "EpisodeStage3"
    /// gives 3. The exact entry "EpisodeStageEnd" closes the barren range that the last start
    /// marker opened.
    /// </summary>
    private const string episodeStage = "EpisodeStage";

    /// <summary>
    /// Only read in BATTLE mode. PlacePatterns sets it from the number of queued tutorial or
    /// requested rows.
    /// </summary>
    private float m_battlePortalDistance = 0;
    /// <summary>
    /// Normal-mode sequence entries in order, without day-and-night markers. An entry may carry a
    /// ':' suffix, which is cut off before the pool lookup but kept in the node's name.
    /// </summary>
    private Queue<string> m_platformQueue = new Queue<string>();
    /// <summary>
    /// Pattern rows waiting to be placed. Each pattern's rows are enqueued from last to first, so
    /// the last row of the table is placed first.
    /// </summary>
    private Queue<PatternRowInfo> m_obstacleQueue = new Queue<PatternRowInfo>();
    /// <summary>
    /// Deferred spawns (mostly coins) that wait until they are inside the player's sight range.
    /// They are also searched to reject overlaps or to give up their position to another item.
    /// </summary>
    private List<SecondObstaclePattern> m_secondObstacleList = new List<SecondObstaclePattern>();

    /// <summary>
    /// Each value is the summed length of non-zero-length platforms before a zero-length one (a
    /// portal point). A final 0 is appended for the last sequence entry. The front value is the
    /// distance to the next portal.
    /// </summary>
    private Queue<float> m_normalPortalDistanceQueue = new Queue<float>();
    /// <summary>
    /// Each value is the summed platform length since the previous day-and-night marker. 10000 is
    /// appended for the last sequence entry.
    /// </summary>
    private Queue<float> m_normalDayAndNightDistanceQueue = new Queue<float>();
    /// <summary>
    /// Sequence entry used for the node built last. It holds portalPhaseName while a portal filler
    /// is pending, which makes the next NewPlatform call peek instead of dequeue.
    /// </summary>
    private string curPlatformName = string.Empty;
    private string[] platforms;
    /// <summary>
    /// Sum of all platform lengths except the last two sequence entries (see the check at the end
    /// of CalcNormalModeContentsDistance).
    /// </summary>
    private float goalDistance = 0;

    /// <summary>
    /// Prefab name chosen by the most recent NewPlatform call; GetCurNormalPlatformName returns it.
    /// </summary>
    private string newPlatform = string.Empty;

    /// <summary>
    /// Casts the shared InGameManager singleton on every access; the cast fails if another manager
    /// type is installed.
    /// </summary>
    private TomInGameManager ingameManager
    {
        get
        {

            return (TomInGameManager)InGameManager.Instance;
        }
    }

    /// <summary>
    /// Z spacing between neighbouring coins in line, jump, spring and jetpack trails.
    /// </summary>
    public static readonly float coinGap = 2.5f;

    /// <summary>
    /// Platform group type. GetPlatformNameByPlatformArrangeType gives IceKingdom and
    /// MountainKingdom their own filler ground; every other value maps to the wall ground.
    /// </summary>
    public enum PLATFORM_ARRANGE_TYPE
    {
        CandyKingdom,
        IceKingdom,
        MountainKingdom,
        NightoSphere,
        BMO,
        FireKingdom,
        Etc,
        Max
    };

    private void Awake()
    {


    }

    private void Update()
    {
       




    }

    public PlatformObject GetPlatformObject(float z)
    {
        return null;
    }

    public void GetPlatformObjectAndNext(ref float z, out PlatformObject platformObject, out PlatformObject next)
    {
        platformObject = null;
        next = null;
    }

    /// <summary>
    /// Stops every coroutine on this component, including PlacePatterns and any spring or jetpack
    /// coin trail.
    /// </summary>
    public void AllStopPlacePattern()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Starts a further PlacePatterns run. With a non-empty name it clears the shared row queue and
    /// deferred list, places only the named patterns and then ends.
    /// </summary>
    public void PlaceOnePattern(string name, float z)
    {
        StartCoroutine(PlacePatterns(name, z));
    }

    /// <summary>
    /// Passed by ref to GetOtherPattern, so the table manager can carry its last choice from one
    /// call to the next.
    /// </summary>
    private int _prevPattern;

    /// <summary>
    /// Read from the battle manager on each access, so a mode change takes effect on the next row
    /// or platform without anything stored here.
    /// </summary>
    private ATBattleManager.MODE m_mode
    {
        get
        {
            return ((ATBattleManager)BattleManager.Instance).GetMode();
        }
    }

    /// <summary>
    /// Empties the platform, row and deferred queues only. The distance queues and running
    /// coroutines are untouched. With the platform queue empty, the next normal-mode NewPlatform
    /// call rebuilds everything from the platform sequence.
    /// </summary>
    public void ClearQueueData()
    {
        m_platformQueue.Clear();
        m_obstacleQueue.Clear();
        m_secondObstacleList.Clear();

    }

    /// <summary>
    /// Stops all coroutines, including the current PlacePatterns. Rows and deferred items built for
    /// the old mode are dropped so they cannot spill into the new mode. The mode value itself comes
    /// through m_mode.
    /// </summary>
    public void SetMode(ATBattleManager.MODE m)
    {
        StopAllCoroutines();
        m_obstacleQueue.Clear(); // 패턴이 Queue에 남아 있을 수도 있기 때문에.
        m_secondObstacleList.Clear();
    }

    /// <summary>
    /// Call once per run. Because everything after this is driven by the coroutine, a second call
    /// would start a second PlacePatterns loop on the same queues.
    /// </summary>
    public void Setup(Vector3 patternStartPos)
    {
        // coroutine만 쓰니까 한번만 해주면 됨. 
        m_obstacleQueue.Clear(); // 패턴이 Queue에 남아 있을 수도 있기 때문에.
        m_secondObstacleList.Clear();
        curPlatformName = string.Empty;
        // In a tutorial, the pattern name makes PlacePatterns place just those rows and stop.
        // Otherwise the empty name makes it pull rows from the tables for as long as it runs.
        if (((TomInGameManager)InGameManager.Instance).IsTutorial())
        {
            curPlatformName = MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo().PatternName;
        }
        else
        {
            // Must be set before PlacePatterns starts, because the coroutine sizes its per-lane
            // arrays from lineCount. The 30-unit push keeps the first obstacles ahead of the start
            // position.
            DynamicPlatform.lineCount = 3;
            patternStartPos.z += 30;
        }

        StartCoroutine(PlacePatterns(curPlatformName, patternStartPos.z));
    }

    /// <summary>
    /// In BATTLE mode this returns the value computed from the queued rows. Otherwise it returns
    /// the front of the portal queue, or 0 when that queue is empty.
    /// </summary>
    public float GetPortalDistance()
    {
        if (m_mode == ATBattleManager.MODE.BATTLE)
        {
            return m_battlePortalDistance;
        }

        return m_normalPortalDistanceQueue.Count == 0 ? 0 : m_normalPortalDistanceQueue.Peek();
    }

    public float GetDayAndNightDistance()
    {
        // Returns -1 when no day-and-night distance is queued, which callers can read as "none
        // pending".
        return m_normalDayAndNightDistanceQueue.Count == 0 ? -1 : m_normalDayAndNightDistanceQueue.Peek();
    }

    public float GetGoalDistance()
    {
        return goalDistance;
    }

    /// <summary>
    /// Reports whether an entry was pending and consumes it, so each call moves the front to the
    /// next day-and-night distance.
    /// </summary>
    public bool CheckNextDayAndNight()
    {
        bool nextDayAndNight = m_normalDayAndNightDistanceQueue.Count > 0 ? true : false;

        if (m_normalDayAndNightDistanceQueue.Count > 0)
        {
            m_normalDayAndNightDistanceQueue.Dequeue();
        }

        return nextDayAndNight;
    }

    public PlatformNode NewPlatform(Vector3 pos)
    {
        // Returns null outside play mode. Otherwise it builds the next course piece for the
        // current mode from the pool, names it, marks whether it is the last node and registers it
        // with DynamicPlatform.
        PlatformNode node = null;
        bool isLast = false;
        if (Application.isPlaying)
        {
            string newPlatformNameWithStage = string.Empty;

            newPlatform = string.Empty;
            switch (m_mode)
            {
                case ATBattleManager.MODE.NORMAL:
                    // Only normal mode can mark a node as last; other modes pass false at the end.
                    isLast = true;

                    // The queue is rebuilt only when it is empty. The distance queues and barren
                    // data are cleared first, because CalcNormalModeContentsDistance appends to
                    // them and adds the barren ranges again.
                    if (m_platformQueue.Count == 0)
                    {
                        m_normalPortalDistanceQueue.Clear();
                        m_normalDayAndNightDistanceQueue.Clear();

                        ((ATBattleManager)Tangent.Game.BattleManager.Instance).ClearBarrenData();

                        string[] platformSequence = ingameManager.GetPlatformSequence();
                        CalcNormalModeContentsDistance(platformSequence);
                    }

                    // When the oldest live node is a portal node (its name is portalPhaseName, see
                    // the naming below), the front sequence entry is dropped before a new entry is
                    // chosen.
                    if(DynamicPlatform.Instance.CompareTheOldestPlatformName(portalPhaseName))
                    {
                        m_platformQueue.Dequeue();
                    }

                    // The code needs the queue to still hold an entry here and at each later Peek;
                    // Queue.Peek throws InvalidOperationException on an empty queue.
                    if (m_platformQueue.Peek().Contains(mileStonePhase))
                    {                        
                        // 다음 stage로 넘어가게됨( isMilestone true가 되는 부분)
                        MonoSingleton<OngoingGameDataMgr>.instance.IncreaseScoreMileStone();
                        // A milestone entry has no prefab of its own. It is consumed, and the next
                        // entry is used for this platform.
                        m_platformQueue.Dequeue();
                    }

                    //Episode용 Platform : EpisodeStageName을 결정하면. 그 시점부터 EpisodeStage가 종료하기 때문에, 다음타일을 결정하지 못함.
                    if (m_platformQueue.Peek().Contains(episodeStage))
                    {
                        // Markers are consumed here rather than built. For an End marker the
                        // following entry is taken as well, so the pair "EpisodeStageEnd",
                        // "EpisodeStage2" switches the BGM and current stage to 2.
                        string stagename = m_platformQueue.Dequeue();

                        if (stagename.Contains("End"))
                        {
                            stagename = m_platformQueue.Dequeue();                            
                        }

                        // If the remainder is not an integer, the parse fails and the stage and
                        // BGM are left unchanged.
                        stagename = stagename.Replace(episodeStage, string.Empty);
                        int stage = 0;
                        if (int.TryParse(stagename, out stage))
                        {
                            ((ATBattleManager)Tangent.Game.BattleManager.Instance).PlayInGameNormalSoundBGM(stage);
                            ((ATBattleManager)Tangent.Game.BattleManager.Instance).SetCurStage(stage);
                        }
                    }

                    // The previous node was a portal filler. The next entry is only peeked, so it
                    // stays at the front, and one portal distance is removed so GetPortalDistance
                    // moves on to the next portal.
                    if (curPlatformName == portalPhaseName)
                    {
                        curPlatformName = m_platformQueue.Peek();
                        newPlatform = curPlatformName.Split(':')[0];
                        m_normalPortalDistanceQueue.Dequeue();
                    }
                    else
                    {
						// Takes the entry and cuts it at the first ':', so an entry of the form
						// "name:extra" builds the prefab "name".
						curPlatformName = m_platformQueue.Dequeue();
                        newPlatform = curPlatformName.Split(':')[0];
                        // A portal entry names no prefab. The node uses the current group's filler
                        // ground while curPlatformName remembers the portal, which sends the next
                        // call into the peek branch above.
                        if (newPlatform == portalPhaseName)
                        {
                            // 바로 GetPlatformNameByPlatformArrangeType() 사용후 portalPhaseName으로 변경시,
                            // 해당 블록이 다음일때(5개짜리 블록인 경우)는 ground타일로 변경됨.
                            newPlatform = GetPlatformNameByPlatformArrangeType();
                            curPlatformName = portalPhaseName;
                        }
                    }
                    break;
                case ATBattleManager.MODE.BATTLE:
                    // Battle mode repeats the filler ground of the current group type and never
                    // reads the sequence queue.
                    newPlatform = GetPlatformNameByPlatformArrangeType();
                    break;
                case ATBattleManager.MODE.CHASE:
                    newPlatform = "ground_ice_cave_test";
                    break;
                case ATBattleManager.MODE.RUSH:
                    string[] candidates = { "ground_downhill", "ground_uphill", "ground_left", "ground_right" };
                    // Integer Random.Range excludes its upper bound, so each of the four slope
                    // pieces is chosen with equal chance.
                    newPlatform = candidates[Random.Range(0, candidates.Length)];
                    break;
                case ATBattleManager.MODE.WATER:
                    newPlatform = "ground_mountain_bridge_test";
                    break;
                default:
                    break;
            }

            // platform name이 n-1, n-1-1에 대해서만 동일하게
            // n까지 가면서 m_platformQueue.Peek() 로 고르기 때문에. 다음블록을 바꿀수 없게 됨.
           ((ATBattleManager)Tangent.Game.BattleManager.Instance).SetCurNormalPlatformType(newPlatform);

            // Takes a pooled instance by prefab name. The prefab must carry a PlatformNode
            // component, because its result is used without a null check.
            node = Tangent.Game.Pool.Instantiate(newPlatform).GetComponent<PlatformNode>();
            node.gameObject.SetActive(true);

            TunnelGatesControler tunnelgates = node.GetComponent<TunnelGatesControler>();





            // Tunnel gates, where the prefab has them, are set up with the spawn position passed
            // in.
            if (tunnelgates != null)
                tunnelgates.Init(pos);


            // In normal mode the node keeps the full sequence entry, including any ':' suffix or
            // the portal marker. IsPatternPlatform, the platformJustChanged test in PlacePatterns
            // and the portal check above all look at this name.
            node.name = (m_mode == ATBattleManager.MODE.NORMAL ? curPlatformName : newPlatform);
            // A node counts as last only in normal mode and only when at most one sequence entry
            // remains.
            node.SetLastNode(isLast && m_platformQueue.Count <= 1);

            // Registering the node makes it visible to GetNode, TheLatest and TheOldest, which
            // PlacePatterns and the coin trails use to wait for built ground.
            DynamicPlatform.Instance.Add(node);
        }
        else
        {
            // 이건 프리뷰.
        }

        return node;
    }
    void SetBarren(ref string name , float startBarren, float endBarren)
    {
        // Turns a stage marker name into barren ranges on the battle manager. The range
        // [startBarren, endBarren) is split into CalcRandInterval-sized slots, and each slot is
        // rolled against CalcRandPercent. Example: start 100, end 400, interval 50 gives 6 slots;
        // with OccurrenceMin 2, slots 4 and 5 are forced if fewer than two were chosen. Each
        // chosen slot i gives a range from 100 + i*50 for DurationDistance. The name is cleared at
        // the end so the next stage marker starts fresh.
        name = name.Replace(episodeStage, string.Empty);
        int progressStage = 1;
        // If the remainder after the prefix is not an integer, no ranges are added, but the name
        // is still cleared.
        if (int.TryParse(name, out progressStage))
        {
            EpisodeStageInfo stageInfo = MonoSingleton<EpisodeTableMgr>.instance.GetEpisodeStageInfo(progressStage);
            if (stageInfo != null)
            {
                // distance 간격 랜덤
                
                // 보장되는 개수 이상은 돌면서 채우고.
                // 보장 구간 확률 적용하기 위함.
                float distance = (endBarren - startBarren);
                List<int> induceDistance = new List<int>();
                int currentInduceCount = 0;
                // The slot count is the integer part of distance / interval, so a range shorter
                // than one interval adds nothing.
                for (int i = 0; i < (int)(distance / stageInfo.CalcRandInterval); i++)
                {
                    bool forceInduce = false;
                    if (induceDistance.Count < stageInfo.OccurrenceMin)
                    {
                        // A slot is forced once the slots left (count - i) are no more than
                        // OccurrenceMin while fewer than OccurrenceMin slots are chosen, so the
                        // minimum is kept unless the range has too few slots.
                        if ((int)(distance / stageInfo.CalcRandInterval) - i <= stageInfo.OccurrenceMin)
                        {
                            forceInduce = true;
                        }
                    }

                    // The float Random.Range includes 100, and the roll succeeds when it is at
                    // most CalcRandPercent; a percent of 100 therefore always succeeds.
                    bool check = forceInduce ? true : (Random.Range(0, 100f) <= stageInfo.CalcRandPercent);
                    if (!check)
                    {
                        continue;
                    }

                    // The cap is checked only after a successful roll, and reaching OccurrenceMax
                    // ends the whole loop.
                    if (currentInduceCount >= stageInfo.OccurrenceMax)
                    {
                        break;
                    }

                    induceDistance.Add(i);
                    currentInduceCount++;

                }

                // Every effect item id gets the same chosen slots, so two ids give two ranges per
                // slot with matching distances.
                for (int i = 0; i < stageInfo.EffectItemIds.Length; ++i)
                {
                    for (int j = 0; j < induceDistance.Count; ++j)
                    {
                        float baseDistance = (float)(startBarren + (induceDistance[j] * stageInfo.CalcRandInterval));
                        ((ATBattleManager)Tangent.Game.BattleManager.Instance).AddBarrenDistance(stageInfo.EffectItemIds[i], stageInfo.GraphicEffectId, baseDistance, baseDistance + stageInfo.DurationDistance);
                    }
                }

            }
        }

        name = string.Empty;
    }

    private void CalcNormalModeContentsDistance(string[] platforms)
    {
        // Fills m_platformQueue and the portal and day-and-night distance queues, and sets
        // goalDistance, from one platform sequence. Example: [A 50, B 50, P 0, C 100] with a
        // 25-long filler for B's group. The platform queue gets all four entries; the portal queue
        // gets 100 at P, then 0 at C because C is last; goal is 50 + 50 = 100, since only i <
        // Length - 2 counts. The day-and-night queue gets only the final 10000.
        goalDistance = 0;
     
        float totalDistance = 0f;
        float incDistanceNotDayAndNight = 0f;
        float incDistance = 0f;

        float barrenStartDistance = 0f;
        float barrenEndDistance = 0f;

        // 스테이지 이펙트 정보
        string EpisodeStageMapName = string.Empty;
        // Collected but never filled in this method; the barren ranges are sent straight to
        // SetBarren.
        Dictionary<int, EpisodeStageInfo> progressStageList = new Dictionary<int, EpisodeStageInfo>();
        
        for (int i = 0; i < platforms.Length; ++i)
        {
            // Day-and-night markers are never built as platforms, so they are kept out of the
            // build queue. They still pass through the distance logic below.
            if (IsDayAndNightPlatform(platforms[i]) == false)
            {
                m_platformQueue.Enqueue(platforms[i]);
            }

            // Milestone entries take part in no distance total, and NewPlatform consumes them
            // without building.
            if (platforms[i].Contains(mileStonePhase))
            {
                continue;
            }

            // The last entry appends terminal values before its own length is counted: 0 for the
            // portal queue and 10000 for the day-and-night queue.
            if (platforms.Length - 1 == i)
            {
                m_normalPortalDistanceQueue.Enqueue(0);
                m_normalDayAndNightDistanceQueue.Enqueue(10000);
            }

            //스테이지 이펙트 플랫폼은 거리계산이 0
            if (IsStageEpisodePlatform(platforms[i]))
            {
                // Stage markers have no length of their own. A start marker records where its
                // range begins, and the End marker sends the range from that point to here to
                // SetBarren.
                barrenEndDistance = totalDistance;

                if (platforms[i] == "EpisodeStageEnd")
                {
                    SetBarren(ref EpisodeStageMapName, barrenStartDistance, barrenEndDistance);
                }
                else
                {
                    barrenStartDistance = totalDistance;
                    EpisodeStageMapName = platforms[i];
                }         

                continue;
            }

            // Length from the pool manager. A value of zero or less marks a portal point, which
            // gets the filler length below instead.
            float objectDistance = PlatformPoolManager.GetPlatformDistance(platforms[i]);

            if (IsDayAndNightPlatform(platforms[i]) == false)
            {
                if (objectDistance > 0)
                {
                    incDistanceNotDayAndNight += objectDistance;
                }
                else
                {
                    // Closes the current portal segment. The filler that NewPlatform will build
                    // for this point is measured from the previous entry's group, so the totals
                    // match what is actually laid down.
                    m_normalPortalDistanceQueue.Enqueue(incDistanceNotDayAndNight);
                    incDistanceNotDayAndNight = 0;

                    string dummyPlatfor = GetPlatformNameByPlatformArrangeType(PlatformPoolManager.GetPlatformGroup(platforms[i - 1]));
                    objectDistance = PlatformPoolManager.GetPlatformDistance(dummyPlatfor);
                }

                // incDistance keeps running across portal points and is reset only at
                // day-and-night markers.
                incDistance += objectDistance;
            }
            else
            {
                // A day-and-night marker closes its segment. Its own pool length is still added to
                // totalDistance below.
                m_normalDayAndNightDistanceQueue.Enqueue(incDistance);
                incDistance = 0;
            }

            totalDistance += objectDistance;

            // Entries at index Length - 2 and Length - 1 are left out of goalDistance.
            if (platforms.Length - 2 > i)
            {
                goalDistance += objectDistance;
            }
        }
    }

    /// <summary>
    /// Exact match only, unlike the substring tests used for milestone and episode names.
    /// </summary>
    private bool IsDayAndNightPlatform(string name)
    {
        if (name == dayAndNightPhaseName)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Substring match, so both stage start markers and "EpisodeStageEnd" count.
    /// </summary>
    private bool IsStageEpisodePlatform( string name )
    {
        if( name.Contains(episodeStage))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Filler ground used for portal points and in battle mode. Each group type without a case
    /// falls back to the wall ground.
    /// </summary>
    private string GetPlatformNameByPlatformArrangeType(PLATFORM_ARRANGE_TYPE platformtype)
    {
        switch (platformtype)
        {
            case PLATFORM_ARRANGE_TYPE.IceKingdom: return "ground_ice_02";
            case PLATFORM_ARRANGE_TYPE.MountainKingdom: return "ground_mountain_01";
        }

        return "ground_Wall_01";
    }

    /// <summary>
    /// Uses the group type stored on the battle manager, so the filler follows whatever type was
    /// set last.
    /// </summary>
    private string GetPlatformNameByPlatformArrangeType()
    {
        PLATFORM_ARRANGE_TYPE type = ((ATBattleManager)BattleManager.Instance).GetCurNormalPlatformType();
        return GetPlatformNameByPlatformArrangeType(type); ;
    }

    public InGameObject AddItem(Vector3 pPos, string name, Transform p)
    {
        // Resolves the ItemInfo by name and spawns either an enemy (with the battle manager's
        // enemy level) or an unmanaged object. It then parents and positions the object, adjusts
        // RushAI enemies, scales it and activates it last. An unknown name is logged and null is
        // returned.
        InGameObject t = null;

        if (name != null)
        {
            ItemInfo info = ingameManager.GetItemInfo(name);
            int itemid = 0;

            string itemname = name;

            if (info != null)
            {
                // The table's vertical offset is added before any spawn, so every branch below
                // uses the raised position.
                pPos.y += info.InGamePosY;
                itemname = info.PrefabName;
                itemid = info.ItemId;
                if (info.ItemType == ItemTableMgr.ItemInfo_ItemType.Enemy)
                {
                    // 몬스터는 레벨 타입을 참조함.
                    ATBattleManager atmanger = (ATBattleManager)BattleManager.Instance;
                    t = atmanger.CreateEnemy(name, atmanger.GetEnemyLevel());


                }
                else
                {
                    t = BattleManager.Instance.UnmanagedNew(itemname);
                }

                // Without an explicit parent, the object is attached to the newest platform, so it
                // is recycled along with that platform.
                t.transform.SetParent(p != null ? p : DynamicPlatform.Instance.TheLatest().transform);
                t.SetPosition(pPos, Vector3.back, Vector3.up);

                if (info.ItemType == ItemTableMgr.ItemInfo_ItemType.Enemy &&
                    info.InGameItemType != TomInGameObject.TYPE.PoisonSwamp)
                {
                    // enemy 라면
                    CharacterEquipmentInfo equipmentInfo = MonoSingleton<CharacterEquipmentInfoTableMgr>.instance.GetCharacterEquipData(info.ItemId);
                    // RushAI enemies are pushed forward to where the runner will be. Example: z
                    // 200, arrival capped at 5 s and here 3 s, speed 12 gives 236; minus a sight
                    // range of 20 gives 216; if the latest platform ends at 210, z becomes 210.
                    if (equipmentInfo.AI == "RushAI")
                    {

                        // Calculate Spawn Z position
                        float arrivalTime = Mathf.Min(5f, ingameManager.GetEstimatedArrivalTimeFromPlayer(pPos));
                        pPos += Vector3.forward * arrivalTime * ingameManager.GetMainCharacter().GetSpeedAt(pPos.z);

                        pPos.z -= MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MonsterSightRange");
                        if (pPos.z > DynamicPlatform.Instance.TheLatest().GetMax().z)
                        {
                            pPos.z = DynamicPlatform.Instance.TheLatest().GetMax().z;
                        }
                    }

                    // Enemies get a final spawn position from ATAttackAI, overriding the
                    // SetPosition call above.
                    t.SetPosition(ATAttackAI.GetCreatePos(pPos));
                }
              
                if (info.ScaleSize > 0)
                {
                    // ScaleSize is a percentage, so 150 scales by 1.5 on each axis; zero or less
                    // keeps the prefab scale.
                    t.SetScale(Vector3.one * (info.ScaleSize * 0.01f));
                }

                if (TomInGameObject.GetType(t) == TomInGameObject.TYPE.ExitPortal)
                {
                    ATExitPortal exitpotal = t as ATExitPortal;

                    // Exit portals record the current group type so they know which course comes
                    // after them.
                    exitpotal.SetGoOverPortalType(((ATBattleManager)BattleManager.Instance).GetCurNormalPlatformType());
                }
             

             
                // Activated only after parent, position and scale are set, so the object's first
                // active frame already has its final placement.
                t.gameObject.SetActive(true);
            }
            else
            {
                CLog.LogError("Invalid prefab:" + name);
            }
        }

        return t;
    }
	public Transform AddItem(Vector3 pPos, TomInGameObject.TYPE type, Transform p)
    {        
        // Maps the type to a prefab name and calls the name overload. The name overload returns
        // null for an unknown name, and .transform is then read from that result.
        string name = ingameManager.GetItemPrefabName(type);
		return AddItem(pPos, name, p).transform;
	}

    public Transform AddItem(Vector3 pPos, int itemId, Transform p)
    {
        // An unknown id gives a null name, for which the name overload places nothing and returns
        // null.
        string name = ingameManager.GetItemInfo(itemId)==null?null:ingameManager.GetItemInfo(itemId).PrefabName;
        return AddItem(pPos, name, p).transform;

    }

    /// <summary>
    /// Prefab name from the latest NewPlatform call; for portal points this is the filler, not the
    /// marker.
    /// </summary>
    public string GetCurNormalPlatformName()
    {
        return newPlatform;
    }

    public static bool IsPatternPlatform(PlatformNode p, int stageid, bool mode = false)
    {
        // Tutorials always look patterns up with mode false, whatever the caller passes.
        mode = ((TomInGameManager)InGameManager.Instance).IsTutorial() ? false : mode;

        // A platform counts as a pattern platform when a pattern exists under its node name, so
        // the ':' suffix and portal naming in NewPlatform affect this test.
        return MonoSingleton<PatternsTableMgr>.instance.GetPattern(p.name, stageid, mode) != null;
    }

    private PatternRowInfo[] GetPattern(int stageid, string name, bool mode = false)
    {
        // Passes _prevPattern by ref so the table manager can use and update it across calls;
        // tutorials force mode false.
        mode = ((TomInGameManager)InGameManager.Instance).IsTutorial() ? false : mode;

        return MonoSingleton<PatternsTableMgr>.instance.GetOtherPattern(name, stageid, ref _prevPattern, mode);

    }


    private void FillPatternQueue(PlatformNode p, int stageid)
    {
        // Chooses the pattern name in this order: a start-pattern override; in normal mode the
        // platform's own pattern, or by elapsed time "Start" under 20 s, "Mid" under 30 s, and the
        // group type name after that; in other modes the current wave name. If that lookup fails,
        // a random normal pattern is used.
        string patternToFill = TomInGameManager.GetStartPattern();
        if ( string.IsNullOrEmpty(patternToFill) )
        {
            if (m_mode == ATBattleManager.MODE.NORMAL)
            {
                bool isPatternPlat = IsPatternPlatform(p, stageid);
                if (isPatternPlat)

                {
                    patternToFill = p.name;

                }
                else
                {

                    var time = InGameManager.Instance.GetElapsedInGameTime();

                    if (time < 20)
                    {
                        patternToFill = "Start";
                    }
                    else if (time < 30f)
                    {

                        patternToFill = "Mid";

                    }
                    else
                    {
                        patternToFill = p.GetGroupType().ToString();


                    }



                }
            }
            else
            {
                // 보스 전투 진입.
                ATModeWave modeWave = ((ATBattleManager)BattleManager.Instance).GetModeWave(m_mode);
                if (modeWave != null)
                {
                    // 웨이브 모드는 현재 웨이브에 대한 schedule에 대해서 받아옴.
                    patternToFill = modeWave.GetCurWaveName();
                }
            }
        }

        
        // Non-normal modes use the mode-specific lookup; a null result falls back to a random
        // normal pattern.
        PatternRowInfo[] patterns = GetPattern(stageid, patternToFill, m_mode != ATBattleManager.MODE.NORMAL);
        if (patterns == null)
        {
            patterns = MonoSingleton<PatternsTableMgr>.instance.GetRandomNormalPattern();
        }

        if (patterns != null)
        {
            // Enqueued from the end, so rows [r0, r1, r2] come out as r2, r1, r0.
            for (int i = patterns.Length - 1; i >= 0; --i)
            {
                m_obstacleQueue.Enqueue(patterns[i]);
            }
        }
    }

    /*
      nextRow -> 다음 z에 배치될 요소. '호흡'필요한 점프장애물의 경우 다음 열에 배치효과가 현재 틸이 배치되는 열부터 적용.
     */
    private PatternRowInfo GetPlatformRowData(PlatformNode p, int stageId, bool justChanged, out PatternRowInfo nextRow)
    {
        // On entering a differently named pattern platform, leftover rows from the previous
        // pattern are dropped so the new platform's own pattern starts fresh.
        bool isPatternPlatform = IsPatternPlatform(p, stageId);
        if (justChanged == true && isPatternPlatform == true)
        {
            m_obstacleQueue.Clear();
        }

        // The queue is refilled only when it is empty, so a pattern always runs to its end unless
        // a platform change clears it.
        if (m_obstacleQueue.Count == 0)
        {
            FillPatternQueue(p, stageId);
        }

      

        PatternRowInfo patternRow = m_obstacleQueue.Dequeue();
        if (m_obstacleQueue.Count > 0)
        {
            // The following row is peeked without removing it, so PlacePatterns can arc coins
            // ahead of a jump obstacle in the next row.
            nextRow = m_obstacleQueue.Peek();
        }
        else
        {
            nextRow = null;
        }

        return patternRow;
    }

    private IEnumerator AddItem(Vector3 pos, string type)
    {
        // Waits one frame at a time until the newest platform reaches past pos.z, then places the
        // item under that platform, so trail coins never spawn beyond the built course.
        while (true)
        {
            PlatformNode p = DynamicPlatform.Instance.TheLatest();
            if (p.GetMax().z > pos.z)
            {
                AddItem(pos, type, p.transform);
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// jetpackEndingTime is the Time.time at which the jetpack ends; UpdateJetpackDuration can move
    /// it while the trail runs.
    /// </summary>
    private float jetpackStartingZ = 0f;
    private float jetpackEndingTime = 0f;

    private float GetJetpackEndingZ(TomRunnerController runner)
    {
        // Projects the runner forward by the time left at its current move speed: 2 s left at
        // speed 15 gives the runner's z plus 30. Once the time has passed, the result falls behind
        // the runner.
        float restTime = jetpackEndingTime - Time.time;
        float restDistance = runner.moveSpeed * restTime;

        return runner.GetPosition().z + restDistance;
    }

    public void UpdateJetpackDuration(float remains)
    {
        // Resets the end time from now, which lengthens or shortens a running jetpack trail at its
        // next segment check.
        jetpackEndingTime = Time.time + remains;
    }

    private IEnumerator DispenseSpecialCoinPattern(Vector3 startingPoint, TomInGameObject.TYPE type, float duration, Transform parent)
    {
        // Runs as a coroutine so that trails can wait for the jump to end and for platforms to be
        // built. Other types place nothing.
        TomRunnerController runner = ingameManager.GetMainCharacter();

        switch (type)
        {
            case TomInGameObject.TYPE.Spring:
                {
                    Vector3 point = Vector3.zero;
                    // The spring trail starts only after the pogo jump ends, using the runner's
                    // position at that moment.
                    while(runner.GetJumpType() == TomRunnerController.JUMPTYPE.POGO)
                    {
                        yield return null;
                    }
                    point = runner.GetPosition();

                    // The two prefabs alternate along the ground part of the trail.
                    string[] itemPrefabs = new string[2] {
                            RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(200001).PrefabName,
                            RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(200005).PrefabName };
                    int itemIndex = 0;

                    float checkPointDelta = 0f;
                    int counter = 0;

                    // Covers up to 1000 units ahead of the starting point in coinGap steps, which
                    // is 400 checks at 2.5.
                    while (checkPointDelta < 1000)
                    {
                        float beforeHeight = point.y;
                        point.z = checkPointDelta + startingPoint.z;

                        var latest = DynamicPlatform.Instance.TheLatest();
                        var lastPos = latest.GetMax();
                        // Points past the newest platform are retried on the next frame at the
                        // same z until the course reaches them.
                        if (lastPos.z < point.z)
                        {
                            yield return 0;
                            continue;
                        }

                        bool isOnGround = runner.GetNextPositionHeight(point, out beforeHeight);

                        point.y = beforeHeight;
                        // A height of exactly 0 from the height query ends the trail without a
                        // bonus set.
                        if (point.y == 0)
                        {
                            yield break;
                        }

                        // Coins are placed only while the point is on ground. The first point off
                        // the ground gets the bonus set, and the trail ends there.
                        if ((isOnGround))
                        {
                            AddItem(point, itemPrefabs[itemIndex], parent);
                            itemIndex = (itemIndex + 1) % itemPrefabs.Length;
                        }
                        else if (beforeHeight >= 5f || isOnGround == false)
                        {
                            bool excludingIceChasing = DynamicPlatform.Instance.TheLatest().GetGroupType() == PLATFORM_ARRANGE_TYPE.IceKingdom;

                            AddBonusItemSet(point, type, parent, excludingIceChasing);
                            break;
                        }

                        ++counter;
                        // Every fifth point picks lane -1, 0 or 1 at random, so the trail can
                        // change lanes or stay in its lane.
                        if (counter % 5 == 0)
                        {
                            // Switch the Line
                            int path = Random.Range(-1, 2);
                            point.x = path * DynamicPlatform.widthPerLine;
                        }

                        checkPointDelta += coinGap;
                    }
                }
                break;

            case TomInGameObject.TYPE.Jetpack:
                {
                    Vector3 spawnPoint = startingPoint;
                    // The end time starts from the pickup's duration, and GetJetpackEndingZ is
                    // evaluated again for every segment.
                    jetpackStartingZ = startingPoint.z;
                    jetpackEndingTime = Time.time + duration;

                    spawnPoint.y = TomInGameManager.ingameSetting.jetpackJumpHeight;
                    // Coins float at jetpack height in a random starting lane.
                    spawnPoint.x = Random.Range(-1, 2) * DynamicPlatform.widthPerLine;

                    float latestLineX = spawnPoint.x;
                    float beforeLineX = spawnPoint.x;

                    // 코인 줄 바꾸기 위한 변수들
                    float endingLengthZ = 1f;
                    // The first coins start 50 units past the pickup point.
                    float lengthZ = 50f;
                    int counter = 0;

                    
                    // The end z is recomputed before each segment, so extending the duration
                    // lengthens the trail; coins in a segment stop at the value read here.
                    while (lengthZ < (endingLengthZ = GetJetpackEndingZ(runner)))
                    {
                        // Each segment is coinGap * 4 * 2, 3 or 4 long, which is 20, 30 or 40
                        // units at a gap of 2.5.
                        float lengthZPerLine = PlatformBuilder.coinGap * 4 * Random.Range(2, 5);
                        float coinZCounter = 0f;

                        // Put the coin pattern
                        while (coinZCounter < lengthZPerLine)
                        { 
                            spawnPoint.z = (lengthZ + coinZCounter) + startingPoint.z;

                            // Segment coins past the end z are skipped, but the segment loop still
                            // advances.
                            if (spawnPoint.z < endingLengthZ) 
                            {
                                if(coinZCounter == 0f)
                                {
                                    // The first coin of each segment sits at the average of
                                    // beforeLineX and latestLineX, and the rest use beforeLineX.
                                    // Example: lanes 0 and 2 give a first coin at x 1, then coins
                                    // at x 0.
                                    spawnPoint.x = (beforeLineX + latestLineX) * 0.5f;
                                }
                                else
                                {
                                    spawnPoint.x = beforeLineX;
                                }
                                
                                // Waits on the helper coroutine, so each coin appears only after
                                // its platform exists and the next coin waits for it.
                                yield return StartCoroutine(AddItem(spawnPoint, TomInGameObject.TYPE.Coin1.ToString()));
                                ++counter;
                            }

                            coinZCounter += coinGap;
                        }

                        beforeLineX = latestLineX;
                        // At or below minX the next lane moves right, at or above maxX (tested on
                        // the last coin's x) it moves left, and otherwise it moves by +1 or -1
                        // with 50 % chance each.
                        if (latestLineX <= DynamicPlatform.minX)
                        {
                            latestLineX += DynamicPlatform.widthPerLine;
                        }
                        else if(spawnPoint.x >= DynamicPlatform.maxX)
                        {
                            latestLineX -= DynamicPlatform.widthPerLine;
                        }
                        else
                        {
                            latestLineX += (Util.CheckProbability(50) ? 1f : -1f);
                        }
                        
                        lengthZ += lengthZPerLine;
                    }
                }
                break;
            default:
                break;
        }

        yield return null;
    }

    private void AddBonusItemSet(Vector3 pos, TomInGameObject.TYPE itemType, Transform parent, bool excludingIceChasing)
    {
        // Jetpack: one item per lane from minX to maxX, each of the three types drawn without
        // repeats. With three lanes every type appears exactly once in random order, and with more
        // lanes the empty list would be indexed. Other types place one random item of the four at
        // pos.
        if(itemType == TomInGameObject.TYPE.Jetpack)
        {
            List<TomInGameObject.TYPE> itemSet = new List<TomInGameObject.TYPE>() { TomInGameObject.TYPE.Magnet, TomInGameObject.TYPE.Coin2, TomInGameObject.TYPE.Food1 };
            pos.x = DynamicPlatform.minX;

            while(pos.x <= DynamicPlatform.maxX)
            {
                int selectItemIndex = Random.Range(0, itemSet.Count);

                TomInGameObject.TYPE selectItem = itemSet[selectItemIndex];
                AddItem(pos, itemSet[selectItemIndex], parent);

                itemSet.RemoveAt(selectItemIndex);
                pos.x += DynamicPlatform.widthPerLine;
            }
        }
        else
        {
            TomInGameObject.TYPE[] itemSet = new TomInGameObject.TYPE[4] { TomInGameObject.TYPE.Magnet, TomInGameObject.TYPE.Coin2, TomInGameObject.TYPE.SkillItem, TomInGameObject.TYPE.DoubleScore };
            if (Util.CheckProbability(100))
            {
                int selectItemIndex = Random.Range(0, itemSet.Length);
                TomInGameObject.TYPE selectItem = itemSet[selectItemIndex];
                AddItem(pos, selectItem, parent);

                itemSet[selectItemIndex] = TomInGameObject.TYPE.Coin1;
            }
        }
    }

    /// <summary>
    /// NONE doubles as the type count that sizes m_reservedItemList.
    /// </summary>
    public enum RESERVEED_TYPE
    {
        PORTAL,
        FOOD1,
        FOOD2,
        FOOD3,

        NONE,
    }

    // 패턴 배치가 아닌 아이템 배치에 사용하기 위해 사용.
    public struct RESERVED_ITEM
    {        
        /// <summary>
        /// Reserved item state: pos.x holds a lane offset of -1, 0 or 1 (SetReserveItem adds 1 to
        /// get a row index), t of None means nothing is reserved, and placed is true once the item
        /// has been written into a row.
        /// </summary>
        public Vector3 pos;
        public TomInGameObject.TYPE t;
        public bool placed;
    }

    /// <summary>
    /// One slot per reservation type, indexed by the enum value.
    /// </summary>
    private RESERVED_ITEM[] m_reservedItemList = new RESERVED_ITEM[(int)RESERVEED_TYPE.NONE];

    public struct SecondObstaclePattern
    {
        /// <summary>
        /// Deferred spawn for one coin or object-pattern piece. minPos and maxPos hold the start
        /// and end of the whole run it belongs to; overlap checks and portal clearing use that
        /// span.
        /// </summary>
        public Vector3 Pos;
        public string itemName;
        public Transform parent;

        public Vector3 minPos;
        public Vector3 maxPos;

        public SecondObstaclePattern(Vector3 pos, string name, Vector3 min, Vector3 max,Transform p)
        {
            Pos = pos;
            itemName = name;
            parent = p;
            minPos = min;
            maxPos = max;
        }
    }
    /// <summary>
    /// Inactive pooled templates keyed by pattern name. Only their child positions are read, as
    /// offsets for PlaceObjectPattern.
    /// </summary>
    private Dictionary<string, GameObject> FormPatternList = new Dictionary<string, GameObject>();

    public void SetReservedItem(RESERVEED_TYPE rt, Vector3 p, TomInGameObject.TYPE t)
    {
        // Sets a new reservation with placed reset to false, so SetReserveItem can place it again
        // once the deploy z passes it.
        m_reservedItemList[(int)rt].pos = p;
        m_reservedItemList[(int)rt].t = t;
        m_reservedItemList[(int)rt].placed = false;
    }

    public void SetReservedItem(RESERVEED_TYPE rt, RESERVED_ITEM ri)
    {
        // Copies every field, including placed, as they stand.
        m_reservedItemList[(int)rt].pos = ri.pos;
        m_reservedItemList[(int)rt].t = ri.t;
        m_reservedItemList[(int)rt].placed = ri.placed;
    }

    public float GetReservedGenDistance(RESERVEED_TYPE rt)
    {
        // Distance ahead of the runner at which a passed reservation comes back. Each type without
        // a case uses the portal distance.
        switch (rt)
        {
            case RESERVEED_TYPE.PORTAL: return TomInGameManager.ingameSetting.portalGenDistance;
            case RESERVEED_TYPE.FOOD1: return TomInGameManager.ingameSetting.food1GenDistance;
            case RESERVEED_TYPE.FOOD2: return TomInGameManager.ingameSetting.food2GenDistance;
            case RESERVEED_TYPE.FOOD3: return TomInGameManager.ingameSetting.food3GenDistance;
        }

        return TomInGameManager.ingameSetting.portalGenDistance;
    }

    public RESERVED_ITEM GetReservedItem(RESERVEED_TYPE rt)
    {
        return m_reservedItemList[(int)rt];
    }

    public void CancelReservedItem(RESERVEED_TYPE rt)
    {
        // Only the type is cleared. SetReserveItem then skips this slot, and the stored position
        // stays.
        m_reservedItemList[(int)rt].t = TomInGameObject.TYPE.None;
    }

    public Vector3 GetReservedItemPos(RESERVEED_TYPE rt, out TomInGameObject.TYPE t)
    {
        // Returns the stored position and type together, with no check of placed.
        t = m_reservedItemList[(int)rt].t;
        return m_reservedItemList[(int)rt].pos;
    }

    // 패치셋 반환 위치에 예약된 아이템(포탈, 음식)이 있으면 패턴으로 반환된 내용을 변경
    private void SetReserveItem(RESERVEED_TYPE rt, ref string[] o, float curDeployingZ)
    {
        // Acts only while a reservation exists and is not an ExitPortal. If its z is behind the
        // deploy z and it is not yet placed, it tries to write the item into the empty row lane at
        // (int)pos.x + 1, so -1, 0 and 1 map to lanes 0, 1 and 2. Once placed and passed by the
        // runner in normal mode, it is pushed forward again: runner z 300 with a gen distance of
        // 200 moves it to 500 with placed reset.
        if (GetReservedItem(rt).t != TomInGameObject.TYPE.None)
        {
            if (GetReservedItem(rt).t != TomInGameObject.TYPE.ExitPortal)
            {
                RESERVED_ITEM ri = GetReservedItem(rt);

                if (ri.pos.z < curDeployingZ && ri.placed == false)
                {

                    bool isPlaceble = true;

                    int index = (int)ri.pos.x + 1;

                    // A lane that the pattern row already fills is never overwritten.
                    if (string.IsNullOrEmpty(o[index]) == false)
                    {
                        isPlaceble = false;
                    }

                    // 이미 같은 블락 m_platformqueue에 음식이 있는지 체크해서 없는 경우에만 배치
                    // 음식의 경우 Food3와 Food2는 겹칠 수 있음. Food3우선. Food2 삭제!
                    if (isPlaceble)
                    {
                        // Food2 and Food3 check the live items inside the node that covers the
                        // reservation. The same food already there blocks placement, and Food3
                        // deletes any Food2 items there while it scans.
                        if (ri.t == TomInGameObject.TYPE.Food2 || ri.t == TomInGameObject.TYPE.Food3)
                        {
                            PlatformNode node = DynamicPlatform.Instance.GetNode(ri.pos);

                            if (node != null)
                            {
                                for (int fooditemIndex = 0; fooditemIndex < TomInGameItem.m_items.Count; fooditemIndex++)
                                {
                                    if (node.GetMin().z <= TomInGameItem.m_items[fooditemIndex].GetPosition().z &&
                                        node.GetMax().z >= TomInGameItem.m_items[fooditemIndex].GetPosition().z)
                                    {
                                        TomInGameObject.TYPE objtype = TomInGameObject.GetType(TomInGameItem.m_items[fooditemIndex]);
                                        if (ri.t == objtype)
                                        {
                                            isPlaceble = false;
                                            break;
                                        }
                                        else
                                        {
                                            if (ri.t == TomInGameObject.TYPE.Food3 && objtype == TomInGameObject.TYPE.Food2)
                                            {
                                                TomInGameItem.m_items[fooditemIndex].DeleteMe();
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }


                    if (isPlaceble)
                    {
                        if (rt == RESERVEED_TYPE.PORTAL)
                        {
                            // A portal clears every deferred run whose z span covers the portal's
                            // z. The index steps back after each removal so the entry shifted into
                            // the slot is checked too.
                            for (int tri = 0; tri < m_secondObstacleList.Count; tri++)
                            {
                                SecondObstaclePattern tso = m_secondObstacleList[tri];
                                if (tso.minPos.z <= ri.pos.z)
                                {
                                    SecondObstaclePattern sso = m_secondObstacleList[tri];
                                    if (sso.maxPos.z >= ri.pos.z)
                                    {
                                        m_secondObstacleList.RemoveAt(tri);
                                        tri--;
                                        continue;
                                    }

                                }
                            }
                        }
                        else
                        {
                            // Other types look for a deferred entry at the same truncated x and z,
                            // and if one exists, the reserved item replaces that entry's item
                            // name.
                            for (int 생성패턴중복배치삭제인덱스 = 0; 생성패턴중복배치삭제인덱스 < m_secondObstacleList.Count; 생성패턴중복배치삭제인덱스++)
                            {
                                //이 x,z로 예약된 장애물리스트에 중복되게 나타남.
                                if ((int)ri.pos.z == (int)m_secondObstacleList[생성패턴중복배치삭제인덱스].Pos.z &&
                                    (int)ri.pos.x == (int)m_secondObstacleList[생성패턴중복배치삭제인덱스].Pos.x)
                                {
                                    //그중 첫번째 장애물만 선택된 아이템이며, 나머지는 아이템삭제
                                    //그러나 특수 아이템(가색 옆에 붙는 아이템)은 부딫힐수 있기에 장애물도 유지
                                    //해당 아이템에 서로 부딫힐수 있는 특수 아이템들로만 검증을 하기때문에 중복체크가 여기에 왔따는 자체가 특수아이템임.
                                    SecondObstaclePattern tempData = m_secondObstacleList[생성패턴중복배치삭제인덱스];
                                    tempData.itemName = ingameManager.GetItemPrefabName(ri.t);
                                    m_secondObstacleList[생성패턴중복배치삭제인덱스] = tempData;
                                    // Returns before the row lane is written and before
                                    // SetReservedItem, so the stored reservation keeps placed
                                    // false.
                                    return;
                                }
                            }
                        }

                        if (rt == RESERVEED_TYPE.PORTAL)
                        {
                            // StageSetting 참조하여, 포탈 배치한다.
                            ri.t = ATBattleManager.GetPortalRandomType(TomInGameObject.TYPE.Coin1);
                        }

                        ri.placed = true;

                        // The row lane gets the reserved item's prefab, so the per-lane spawn loop
                        // in PlacePatterns creates it like a pattern item.
                        o[index] = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemInfoByInGameItemType(ri.t).PrefabName;
                        // A new random lane for the next time this reservation is moved forward;
                        // it does not change this placement.
                        ri.pos.x = UnityEngine.Random.Range(-1, 2);
                    }

                    // Saved in every case reached here, so a failed attempt keeps placed false and
                    // is retried on the next row.
                    SetReservedItem(rt, ri);
                }
                else if (ri.placed)
                {
                    if (ingameManager.GetMainCharacter() && m_mode == ATBattleManager.MODE.NORMAL)
                    {
                        float curRunnerZ = ingameManager.GetMainCharacter().GetPosition().z;

                        if (ri.pos.z < curRunnerZ)
                        {
                            Vector3 kPrevPos = ri.pos;
                            // Runner at z 300 with a gen distance of 200 moves the reservation to
                            // 500, and SetReservedItem resets placed to false.
                            kPrevPos.z = curRunnerZ + GetReservedGenDistance(rt);

                            SetReservedItem(rt, kPrevPos, ri.t);
                        }
                    }
                }
            }
        }
    }

    // lastItemZ is independent type.
    private IEnumerator PlacePatterns(string patternName = null, float startingZ = 0)
    {
        // Places rows endlessly from the current platforms, or with a pattern name only the named
        // patterns, then stops. Each pass waits while there is no platform at the deploy z or that
        // z is beyond the player's sight. Otherwise it fills one three-lane row, applies
        // reservations, spawns the lanes, spawns due deferred items and moves on by
        // patternUnitSize.
        Bus[] lastBus = new Bus[DynamicPlatform.lineCount];
        // Per lane, the z of the last coin a line pattern laid down. Coin cells at or before that
        // z in the same lane are skipped, so runs do not overlap.
        float[] lastCoinsZ = new float[DynamicPlatform.lineCount];

        float curDeployingZ = startingZ;

        // Tutorial에서 PatternName으로 넘어오는 패턴들을 제작.
        bool placeAndQuit = false;    // 튜토리얼에서 패턴 배치하고 끝냄.
		// Names are comma separated, and each pattern's rows are pushed in reverse like
		// FillPatternQueue does. In battle mode the portal distance becomes rows * patternUnitSize
		// + 50, so 12 rows of 10 give 170.
		if ( !string.IsNullOrEmpty(patternName) )
        {
            placeAndQuit = true;
            m_obstacleQueue.Clear(); // 패턴이 Queue에 남아 있을 수도 있기 때문에.
            m_secondObstacleList.Clear();

            string[] patterns = patternName.Split(',');

            for (int i = 0; i < patterns.Length; ++i)
            {
                PatternRowInfo[] rows = GetPattern(((ATBattleManager)BattleManager.Instance).GetStageId(), patterns[i], m_mode != ATBattleManager.MODE.NORMAL);
                if (rows != null)
                {
                    for (int j = rows.Length - 1; j >= 0; --j)
                    {
                        m_obstacleQueue.Enqueue(rows[j]);
                    }
                }
            }

            if (m_mode == ATBattleManager.MODE.BATTLE)
            {
                m_battlePortalDistance = m_obstacleQueue.Count * TomInGameManager.ingameSetting.patternUnitSize + 50;
            }
        }
        
        PlatformNode platformNode = null;

        ATBattleManager battleMgr = (ATBattleManager)(BattleManager.Instance);
        bool finishEpisode = false;
        bool exitportal = false;

        while (true)
        {
            // Read again on every pass, so a changing sight range moves both the waiting point and
            // the deferred spawn cutoff.
            float playersight = battleMgr.GetMain().GetPlayerSightRange();

            PlatformNode prevPlatform = platformNode;

            PlatformNode curPlatform = DynamicPlatform.Instance.GetNode(new Vector3(0, 0, curDeployingZ));

            // Before the first row is placed, the deploy z jumps forward to the start of the
            // oldest platform if it lags behind that point.
            if (curPlatform == null || curDeployingZ >= playersight)
            {
                PlatformNode oldest = DynamicPlatform.Instance.TheOldest();

                if (platformNode == null && oldest != null)
                {
                    curDeployingZ = Mathf.Max(oldest.GetMin().z , curDeployingZ);
                }

                yield return null;
            }
            else
            {
                platformNode = curPlatform;
                // True only when the node object and its name both differ from the previous row's
                // node; it stays false for the first row and for consecutive same-named platforms.
                bool platformJustChanged = prevPlatform != platformNode && (prevPlatform != null && prevPlatform.name != platformNode.name);

                PatternRowInfo next = null;
                PatternRowInfo row;
                // In place-and-quit mode the coroutine ends as soon as the requested rows are used
                // up.
                if (placeAndQuit == true)
                {
                    if (m_obstacleQueue.Count > 0)
                    {
                        row = m_obstacleQueue.Dequeue();
                    }
                    else
                    {
                        yield break;
                    }
                }
                else
                {
                    row = GetPlatformRowData(platformNode, ((ATBattleManager)BattleManager.Instance).GetStageId(), platformJustChanged, out next);
                }

                // One entry per lane; null or empty lanes are skipped below.
                string[] o = new string[3] { row.path0, row.path1, row.path2 };
                string[] nextRow = new string[3]{ next != null? next.path0: null, next != null? next.path1: null, next != null? next.path2: null};

                // 포탈과 음식(예약된 아이템) 효과 받음
                for (RESERVEED_TYPE rt = RESERVEED_TYPE.PORTAL; rt < RESERVEED_TYPE.NONE; rt = rt + 1)
                {
                    // Applied in enum order PORTAL, FOOD1, FOOD2, FOOD3 to the same row, so a
                    // later type finds lanes already taken by an earlier one.
                    SetReserveItem(rt, ref o, curDeployingZ);
                }

                for (int j = 0; j < o.Length; ++j)
                {
                    string curItem = o[j];

                    if (string.IsNullOrEmpty(curItem))
                        continue;

                    Vector3 pos = new Vector3(DynamicPlatform.ConvertIndexToX(j), 0, curDeployingZ);

                    bool finish = battleMgr.IsFinish(30f);
                    // The magic stone is moved to 10 units past the start of the newest platform.
                    // It also marks the episode as finished, so its item becomes the cutscene item
                    // and the coroutine ends after this row.
                    if (curItem.Contains("MagicStone"))
                    {
                        finishEpisode = true;
                        pos.z = DynamicPlatform.Instance.TheLatest().GetMin().z + 10;
                    }
                    else if (curItem.Contains("ExitPortal"))
                    {
                        // An exit portal ends the coroutine after this row, so nothing is placed
                        // beyond it.
                        exitportal = true;
                    }

                    Vector3 coinPos = new Vector3(pos.x, 0, pos.z);

                    ItemInfo info = ingameManager.GetItemInfo(curItem);

                    TomInGameObject.TYPE ingameObjectType = info == null ? TomInGameObject.TYPE.None : info.InGameItemType;

                    // Unknown names and Score items lay coins of that name. Coins are laid only
                    // past the lane's last coin run, and they first arc over a J in the next row
                    // or run a jump's length before an S or J2.
                    if (ingameObjectType == TomInGameObject.TYPE.None || ingameObjectType == TomInGameObject.TYPE.Score)
                    {
                        coinPos.x = pos.x;
                        if (coinPos.z > lastCoinsZ[j])
                        {
                            // 코인 배치에 있어서 강제적으로 다음 요소를 체크해 코인 종류를 설정함.
                            if (next != null)
                            {
                                string nextObject = nextRow[j];
                                ItemInfo nextObj = ingameManager.GetItemInfo(nextObject);
                                if (nextObj != null)
                                {
                                    if (nextObj.InGameItemType == TomInGameObject.TYPE.J)
                                    {
                                        PlaceJumpPattern(ref coinPos, curItem, false);
                                    }
                                    else if (nextObj.InGameItemType == TomInGameObject.TYPE.S || nextObj.InGameItemType == TomInGameObject.TYPE.J2)
                                    {
                                        float jumpLength = GetJumpLength(curDeployingZ);
                                        PlaceLinePattern(ref coinPos, new string[] { curItem }, jumpLength);
                                    }
                                }
                            }

                            // Fills the rest of the row from wherever the previous placement left
                            // coinPos. Example: deploy z 100, rowLength 10, coinPos at 106 gives a
                            // length of 4, with coins at 106 and 108.5.
                            float length = (curDeployingZ + TomInGameManager.ingameSetting.rowLength) - coinPos.z;

                            PlaceLinePattern(ref coinPos, new string[] { curItem }, length, null, lastCoinsZ);
                        }
                    }
                    else if (curItem == "Jc")
                    {
                        // Both jump codes lay an arc that alternates between two prefabs looked up
                        // by id.
                        PlaceJumpPattern(ref coinPos,
                            RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(200001).PrefabName,
                            RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(200002).PrefabName,
                            false);
                    }
                    else if (curItem == "Js")
                    {
                        PlaceJumpPattern(ref coinPos,
                            RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(200005).PrefabName,
                            RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(200006).PrefabName,
                            false);
                    }
                    else if (curItem == "Hc")
                    {
                        // 1개만 깔도록 변경.
                        PlaceObjectPattern(ref coinPos, curItem, TomInGameObject.TYPE.Coin1.ToString());
                    }
                    else if (curItem == "Hic")
                    {
                        // 1개만 깔도록 변경.
                        PlaceObjectPattern(ref coinPos, curItem, TomInGameObject.TYPE.Coin1.ToString());
                    }
                    else if (curItem == "Pan01" || curItem == "Pan02" || curItem == "Pan03" || curItem == "Pan04" || curItem == "Pan05" ||
                            curItem == "Pan06" || curItem == "Pan07" || curItem == "Pan08" || curItem == "Pan09" || curItem == "Pan10")
                    {
                        // Pan01 to Pan10 name template objects whose children mark coin positions
                        // relative to coinPos.z.
                        PlaceObjectPattern(ref coinPos, curItem, TomInGameObject.TYPE.Coin1.ToString());
                    }
                    else if (curItem == "cS")
                    {
                        // These two-letter codes lay a row-length line that alternates between the
                        // two listed items, starting with the first.
                        PlaceLinePattern(ref coinPos, new string[] { TomInGameObject.TYPE.SkillItem.ToString(), TomInGameObject.TYPE.Coin1.ToString() },
                            TomInGameManager.ingameSetting.rowLength, null, lastCoinsZ);
                    }
                    else if (curItem == "Sc")
                    {
                        PlaceLinePattern(ref coinPos, new string[] { RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(200005).PrefabName,
                                                                    TomInGameObject.TYPE.Coin1.ToString() },
                                        TomInGameManager.ingameSetting.rowLength, null, lastCoinsZ);
                    }
                    else if (curItem == "SS")
                    {
                        PlaceLinePattern(ref coinPos, new string[] { RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(200006).PrefabName,
                                                                    RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(200005).PrefabName },
                                        TomInGameManager.ingameSetting.rowLength, null, lastCoinsZ);
                    }
                    else if (curItem == "CC")
                    {
                        PlaceLinePattern(ref coinPos, new string[] { RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(200002).PrefabName,
                                                                    TomInGameObject.TYPE.Coin1.ToString() },
                                        TomInGameManager.ingameSetting.rowLength, null, lastCoinsZ);
                    }
                    else if (curItem == "Cs") // 코인간 조합.
                    {
                        // Picks one of three items at random. A deferred entry at this spot is
                        // removed and its position used instead, and the item is skipped when
                        // CheckFinishDistance reports true for its z within 50.
                        int[] itemPool = { 200031, 200003, 500029 };
                        int itemid = itemPool[UnityEngine.Random.Range(0, itemPool.Length)];

                        int index = CheckDuplicationObstacleIndex(pos);
                        if (index != -1)
                        {
                            // 이면 그실치로 아이템을 바꾸고 장애물은 배치 X 따로 추가 안함
                            pos = ReplaceSecondObstacleItem(index);
                        }

                        bool check = battleMgr.CheckFinishDistance(pos.z, 50);
                        if (!check)
                        {
                            AddItem(pos, RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(itemid).PrefabName, platformNode.transform);
                        }

                    }
                    else if (curItem == "Cs2") // 코인간 조합.
                    {
                        // Integer Random.Range(0, 3) gives 0, 1 or 2, so each of the three items
                        // is equally likely.
                        int rand = UnityEngine.Random.Range(0, 3);

                        int itemid = 0;
                        if (rand == 0)
                        {
                            itemid = 200031;
                        }
                        else if (rand == 1)
                        {
                            itemid = 200018;
                        }
                        else
                        {
                            itemid = 200011;
                        }

                        int index = CheckDuplicationObstacleIndex(pos);
                        if (index != -1)
                        {
                            // 이면 그 위치로 아이템 바꾸기
                            pos = ReplaceSecondObstacleItem(index);
                        }

                        bool check = battleMgr.CheckFinishDistance(pos.z, 50);
                        if (!check)
                        {
                            AddItem(pos, RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(itemid).PrefabName, platformNode.transform);
                        }
                    }
                    else if (curItem.Contains("Random"))
                    {
                        ItemInfo rInfo = ((TomInGameManager)InGameManager.Instance).GetItemInfo(curItem);
                        // The drop table decides whether anything drops at all; with a null result
                        // the lane stays empty.
                        InGameDropItemInfo dropitemInfo = RennoTro.MonoSingleton<InGameDropItemTableMgr>.instance.CheckDropItemChance(rInfo.ItemId);
                        if (dropitemInfo != null)
                        {
                            int index = CheckDuplicationObstacleIndex(pos);
                            if (index != -1)
                            {
                                // 위치변경.
                                pos = ReplaceSecondObstacleItem(index);
                            }

                            string prefab = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(dropitemInfo.DropItemId).PrefabName;
                            AddItem(pos, prefab, platformNode.transform);
                        }
                    }
                    else if (string.IsNullOrEmpty(curItem) == false)
                    {
                        if (info == null)
                        {
                            CLog.LogError(curItem);
                        }
                        string type = info.ItemType.ToString();

                        // Only item kinds that CheckReplaceSecondObstacleItem accepts take over a
                        // deferred coin's spot; others are placed alongside it.
                        int index = CheckReplaceSecondObstacleItem(info) ? CheckDuplicationObstacleIndex(pos) : -1;
                        if (index != -1)
                        {
                            // 이면 그 위치로 아이템 바꾸기
                            pos = ReplaceSecondObstacleItem(index);
                        }

                        // Portal Size Replace
                        if (curItem == "RandomPortal")
                        {
                            // RandomPortal becomes a random big portal type, and other non-exit
                            // portals are resized by CheckPortalSize.
                            curItem = ingameManager.GetItemPrefabName(ATBattleManager.GetPortalTypeRandomBigSize(3));
                        }
                        else if (curItem.Contains("Portal"))
                        {
                            if (info.InGameItemType != TomInGameObject.TYPE.ExitPortal)
                            {
                                curItem = ingameManager.GetItemPrefabName(ATBattleManager.CheckPortalSize(info.InGameItemType));
                            }
                        }

                        // The magic stone skips the finish-distance check, so it is always
                        // created.
                        bool check = curItem.Contains("MagicStone") ? false : battleMgr.CheckFinishDistance(pos.z, 30);// check endingz
                        if (check == false)
                        {
                            ATInGameObject createdItem = AddItem(pos, curItem, platformNode.transform) as ATInGameObject;

                            if(finishEpisode)
                            {
                                battleMgr.SetCutSceneEndingItem(createdItem);
                            }

                            // Buses and long benches get coins on top half of the time when the
                            // lane is past its last coin run: 0.8 or 0.5 of the car height, as an
                            // arc in 30 % of cases, otherwise as a line.
                            if (ingameObjectType == TomInGameObject.TYPE.BusStatic || ingameObjectType == TomInGameObject.TYPE.LongBench)
                            {
                                if(coinPos.z > lastCoinsZ[j])
                                {
                                    if(Util.CheckProbability(50))
                                    {
                                        float heightOffset = 1f;

                                        // Calculate third height
                                        if (ingameObjectType == TomInGameObject.TYPE.BusStatic)
                                        {
                                            heightOffset = Bus.carHeight * 0.8f;
                                        }
                                        else if (ingameObjectType == TomInGameObject.TYPE.LongBench)
                                        {
                                            heightOffset = Bus.carHeight * 0.5f;
                                        }

                                        coinPos = AddCoinsOn(createdItem, heightOffset, Util.CheckProbability(30));
                                    }
                                }
                            }
                        }
                        
                        
                    }
                }

                // second ostacle obejct   
                int patternItemCount = m_secondObstacleList.Count;
                // Deferred entries whose z is inside the player's sight are spawned and removed;
                // the rest wait for a later row.
                int endindex = 0;

                for (int i = 0; i < m_secondObstacleList.Count; i++)
                {
                    float criteriaZ = (float)playersight;

                    SecondObstaclePattern p = m_secondObstacleList[i];

                    if (criteriaZ > p.Pos.z)
                    {
                        AddItem(m_secondObstacleList[i].Pos, m_secondObstacleList[i].itemName, m_secondObstacleList[i].parent);
                        endindex = i;

                        m_secondObstacleList.RemoveAt(i);  // 큐랑 다르게 조사해서  index에 있는거 제거
                    }

                }

                // The next row starts one pattern unit further; rows are placed until the sight or
                // platform checks above make the loop wait.
                curDeployingZ += TomInGameManager.ingameSetting.patternUnitSize; // pattern 한 줄 증가.

                // The episode end item and the exit portal are the last things this run places.
                if (finishEpisode || exitportal)
                    yield break;
            }
        }
    }

    private Vector3 AddCoinsOn(ATInGameObject obj, float height, bool jumpPattern)
    {
        // Coins start at the object's position raised by height and are parented to the object, so
        // they move and despawn with it. The returned position is where the run ended.
        Vector3 position = obj.GetPosition();
        Vector3 coinPosition = new Vector3(position.x, position.y + height, position.z);
        Transform parentTransform = obj.transform;

        if (parentTransform != null)
        {
            if (jumpPattern == false)
            {
                DynamicPlatform.Instance.m_builder.PlaceLinePattern(ref coinPosition, new string[] { TomInGameObject.TYPE.Coin1.ToString() }, TomInGameManager.ingameSetting.rowLength, parentTransform);
            }
            else
            {
                DynamicPlatform.Instance.m_builder.PlaceJumpPattern(ref coinPosition, TomInGameObject.TYPE.Coin1.ToString(), false, parentTransform);
            }
        }

        return coinPosition;
    }

    private bool CheckReplaceSecondObstacleItem(ItemInfo info)
    {
        // Springs never take over a deferred spot. Items whose ItemType name contains "InGame",
        // and skill items, do.
        if (info.InGameItemType == TomInGameObject.TYPE.Spring)
        {
            return false;
        }

        if (info.ItemType.ToString().Contains("InGame"))
        {
            return true;
        }

        if (info.InGameItemType == TomInGameObject.TYPE.SkillItem)
        {
            return true;
        }

        return false;
    }

    public float GetJumpLength(float z)
    {
        // Distance covered in one jump at the speed found at z: 0.8 s at speed 12 gives 9.6.
        return TomRunnerController.CalculateJumpDuration() * ingameManager.GetMainCharacter().GetSpeedAt(z);
    }
  
    public void PlaceObjectPattern(ref Vector3 startPos, string patternName, string item, Transform parent = null)
    {
        // Each template is pooled once, deactivated and kept for reuse.
        if (!FormPatternList.ContainsKey(patternName))
        {
            FormPatternList[patternName] = Tangent.Game.Pool.Instantiate(patternName);
            FormPatternList[patternName].SetActive(false);
        }

        GameObject formPattern = FormPatternList[patternName];
        if (formPattern != null)
        {
            Transform patternTransform = formPattern.transform;
            float minz = startPos.z;
            // With remove set, deferred runs that cover startPos in this lane are deleted rather
            // than reported, so the template wins over coins already planned there.
            bool last = CheckDuplicationObstacleMinMax(startPos, true);

            List<Vector3> positions = new List<Vector3>();
            for (int i = 0; i < patternTransform.childCount; ++i)
            {
                Vector3 pos = patternTransform.GetChild(i).position;
                // Child z values are used as offsets from startPos.z, while child x and y are
                // taken as they are. startPos.z ends at the farthest child.
                pos.z = minz + pos.z;
                positions.Add(pos);

                if (pos.z > startPos.z)
                {
                    startPos.z = pos.z;
                }
            }

            // The whole template is dropped when the finish check reports true within 40.
            if (((ATBattleManager)BattleManager.Instance).CheckFinishDistance(positions, 40))
            {
                return;
            }

            for (int i = 0; i < positions.Count; ++i)
            {
                // Pieces are queued with ObjectPattern true, so they skip the duplicate test and
                // can stack on existing entries.
                AddSecondObstacle(positions[i], item, parent, positions[i], positions[i], true);
            }
        }
    }

    public void PlaceJumpPattern(ref Vector3 startPos, string item1, string item2, bool half, Transform parent = null)
    {
        PlaceJumpPattern(ref startPos, new string[] { item1, item2 }, half, parent);
    }

    public void PlaceJumpPattern(ref Vector3 startPos, string item, bool half, Transform parent = null)
    {
        PlaceJumpPattern(ref startPos, new string[] { item }, half, parent);
    }

    public void PlaceJumpPattern(ref Vector3 startPos, string[] items, bool half, Transform parent = null)
    {   
        // Lays a parabolic coin arc over one jump length, or half of it when half is set. Example:
        // length 10, jumpHeight 4 gives a = 4/25 = 0.16, with coins at offsets 0, 2.5, 5 and 7.5
        // and heights 1 (raised from 0), 3, 4 and 3. startPos then moves to z + 10 at height 3.
        float length = GetJumpLength(startPos.z);
        if (half)
            length *= 0.5f;

        // Nothing is laid when startPos falls inside an existing deferred run in the same lane
        // (exact x match).
        bool last = CheckDuplicationObstacleMinMax(startPos);
        if (last)
        {
            return;
        }

        Vector3 min = startPos;
        Vector3 max = startPos;

        List<Vector3> coinList = new List<Vector3>();

        while (max.z < startPos.z + length)
        {
            float height = TomInGameManager.ingameSetting.jumpHeight;
            float a = height / (length / 2 * (length / 2));
            max.y = startPos.y + -Mathf.Pow(max.z - startPos.z - length * 0.5f, 2) * a + height;

            // 0일 경우 바닥에 붙는 현상 방지
            max.y = Mathf.Max(max.y, 1f);

            coinList.Add(max);

            max.z += coinGap;
        }

        // All coins are dropped together when the finish check reports true within 40.
        if (((ATBattleManager)BattleManager.Instance).CheckFinishDistance(coinList, 40))
        {
            return;
        }

        for (int i = 0; i < coinList.Count; ++i)
        {
            // Items alternate along the arc, so two prefabs give A, B, A, B.
            AddSecondObstacle(coinList[i], items[i % items.Length], parent, min, max);
        }

        if (last == false)
        {
            startPos = max;
        }
    }
    
    public void PlaceLinePattern(ref Vector3 pos, string[] types, float length, Transform parent = null, float[] lastItemZ = null)
    {
        // Lays coins from pos every coinGap while below pos.z + length, and the last coin is the
        // one before that limit. Example: z 100, length 10 gives 100, 102.5, 105 and 107.5. A
        // length of zero or less places nothing and leaves pos unchanged.
        if (length <= 0)
        {
            return;
        }

        // Nothing is laid when pos falls inside an existing deferred run in the same lane.
        bool last = CheckDuplicationObstacleMinMax(pos);
        if (last)
        {
            return;
        }

        Vector3 min = pos;
        Vector3 max = pos;

        List<Vector3> coinList = new List<Vector3>();

        if (lastItemZ != null)
        {
            float first = max.x;
            for (int i = 0; i < lastItemZ.Length; ++i)
            {
                // Adds a bridging coin when a lane's last run ended within half a pattern unit of
                // this start and that lane is at most one lane width away. The coin goes midway in
                // x, and the line then continues one gap further on in its own lane.
                if (Mathf.Abs(max.z - lastItemZ[i]) < TomInGameManager.ingameSetting.patternUnitSize * 0.5f &&
                    Mathf.Abs(max.x - DynamicPlatform.ConvertIndexToX(i)) <= DynamicPlatform.widthPerLine)
                {
                    max.x = (DynamicPlatform.ConvertIndexToX(i) + max.x) * 0.5f;
                    coinList.Add(max);
                    max.z += coinGap;
                    max.x = pos.x;
                    break;
                }
            }
        }

        while (max.z < pos.z + length)
        {
            coinList.Add(max);
            // COIN 위치가 Jump 구간, 목적지 까지로 제한한다.
            if (max.z + coinGap >= pos.z + length)
            {
                break;
            }

            max.z += coinGap;
        }

        // All coins are dropped together when the finish check reports true within 40.
        if (((ATBattleManager)BattleManager.Instance).CheckFinishDistance(coinList, 40))
        {
            return;
        }

        for (int i = 0; i < coinList.Count; ++i)
        {
            AddSecondObstacle(coinList[i], types[i % types.Length], parent, min, max);
        }

        // pos moves to the last coin, so callers can continue from it.
        pos = max;

        if (lastItemZ != null)
        {
            // Records where this lane's run ended, so later coin cells in the lane are skipped
            // until z passes it.
            lastItemZ[DynamicPlatform.ConvertXToIndex(max.x)] = max.z;
        }
    }

    private void AddSecondObstacle(Vector3 pos, string name, Transform p, Vector3 min, Vector3 max,bool ObjectPattern = false)
    {
        // 지정된 장애물이 있으면 장애물 이름변경, 없으면 새로 추가
        int index = CheckDuplicationObstacleIndex(pos, ObjectPattern);

        //같은 위치에 중복되어 생성되면 추가 안해주자...
        if (index == -1)
        {
            m_secondObstacleList.Add(new SecondObstaclePattern(pos, name, min, max, p));
        }
    }

    private Vector3  ReplaceSecondObstacleItem(int index)
    {
        // The entry is removed and its position returned, so the caller's item takes the spot the
        // coin would have had.
        Vector3 pos = m_secondObstacleList[index].Pos;
        m_secondObstacleList.RemoveAt(index);
        return pos;
    }

    /*
     * ObjectPattern이 true인 경우에는 항상 -1을 반환.
     * PlaceObjectPattern 에서 사용됨.
    */
    private int CheckDuplicationObstacleIndex(Vector3 pos, bool ObjectPattern = false)
    {
        // Finds the first deferred entry at the same truncated x and with z within 0.5 of pos, or
        // -1. Object patterns always get -1.
        if (m_secondObstacleList.Count == 0)
        {
            return -1;
        }

        int index = -1;

        if (ObjectPattern == false)
        {
            index = m_secondObstacleList.FindIndex(item => ((int)item.Pos.x == (int)pos.x) && ((item.Pos.z >= pos.z - 0.5f) && (item.Pos.z <= pos.z + 0.5f)));
        }

        return index;
    }

    private bool CheckDuplicationObstacleMinMax(Vector3 pos, bool remove = false)
    {
        if (m_secondObstacleList.Count == 0)
        {
            return false;
        }

        for (int i = 0; i < m_secondObstacleList.Count; ++i)
        {
            // Matches an entry whose lane x equals pos.x exactly and whose run span covers pos.z.
            // Without remove it reports the first match; with remove it deletes matches and
            // returns false.
            SecondObstaclePattern node = m_secondObstacleList[i];

            if (node.Pos.x == pos.x && node.minPos.z <= pos.z && node.maxPos.z >= pos.z)
            {
                if (remove)
                {
                    m_secondObstacleList.RemoveAt(i);
                }
                else
                {
                    return true;
                }
            }
        }

        return false;
    }

    public string GetWillBeMadePlatformName()
    {
        // Front entry of the build queue, including any ':' suffix or marker name, or an empty
        // string when the queue is empty.
        if (m_platformQueue.Count == 0)
        {
            return string.Empty;
        }

        return m_platformQueue.Peek();
    }

    public void AddSpecialCoinPattern(Vector3 startingPoint, TomInGameObject.TYPE type, float duration, Transform parent)
    {
        // Runs as a coroutine, so AllStopPlacePattern and SetMode also stop a trail that is in
        // progress.
        StartCoroutine(DispenseSpecialCoinPattern(startingPoint, type, duration, parent));
    }

    public class PlatformObject
    {
        /// <summary>
        /// Holds one z position together with parallel arrays of object names and objects.
        /// </summary>
        public float m_z;
        public string[] m_objectsName;
        public TomInGameObject[] m_objs;
    }
}
