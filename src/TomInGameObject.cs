/*
 * Keeps a shared static registry of these objects, which is used for nearest-object lookups and a
 * z-sorted view. An object adds itself in OnInitialization and removes itself in OnDelete.
 * Initialization resets the motion state and makes any Rigidbody kinematic. In tutorial mode it
 * also schedules a trigger that sends the object's type to the game manager. Movement methods
 * record a moving mode. They then either keep the Rigidbody kinematic or hand it to physics, with
 * a velocity or a delayed explosion force.
 */
using System.Collections.Generic;
using UnityEngine;

public class TomInGameObject : ATInGameObject
{
    /// <summary>
    /// Shared by all instances. Entries are added in OnInitialization and removed in OnDelete, and
    /// GetTheNearest skips null entries.
    /// </summary>
    public static List<TomInGameObject> m_items = new List<TomInGameObject>();

    public static readonly Vector3 andromeda = Vector3.one * 10000;

    public static TomInGameObject GetTheNearest(Vector3 pos)
    {
        // Squared distances are compared, which avoids a square root without changing the order.
        // The first item wins a tie because the test is strict. Example: from the origin, items at
        // (3,4,0) and (0,0,6) give 25 and 36, so the first is returned. The result is null when no
        // non-null item exists.
        float nearestDist = float.MaxValue;
        TomInGameObject nearestItem = null;

        for (int i = 0; i < m_items.Count; i++)
        {
            TomInGameObject item = m_items[i];
            if (item == null) continue;

            float dist = Vector3.SqrMagnitude(pos - item.GetPosition());
            if (dist < nearestDist )
            {
                nearestItem = item;
                nearestDist = dist;
            }
        }

        return nearestItem;
    }

    /// <returns>The list sorted by z.</returns>
    public static List<TomInGameObject> GetListSortedByZ()
    {
        // Sorts the shared registry in place and returns that same list, so callers hold the live
        // registry and anything they change alters it. The order is ascending z, so an item with
        // z=2 comes before one with z=5. Items with equal z have no guaranteed order, because
        // List.Sort is unstable.
        m_items.Sort(
          delegate (TomInGameObject x, TomInGameObject y)
          {
              var xz = x.GetPosition().z;
              var yz = y.GetPosition().z;

              if (xz > yz) return 1;
              else if (xz < yz) return -1;
              else return 0;
          }
        );
        return m_items;
    }

    /// <summary>
    /// Records which movement method was called last. DONT_CARE is the only value for which
    /// IsMoving returns false.
    /// </summary>
    enum MovingType
    {
        BY_PLATFORM_VELOCITY,
        BY_PLATFORM_TARGET,
        BY_PHYSICS,
        BY_PHYSICS_VELOCITY,
        DONT_CARE,
    }

    public enum TYPE
    {
        Coin1 = 0,
        Shoes = 1,
        Magnet = 2,
        Spring = 3,
        Bus = 4,
        J = 5,
        S = 6,
        J2 = 7,
        L = 8,
        Pillar = 9,
        Box = 10,
        RandomBox = 11,
        MysteryBox = 12,
        Jetpack = 13,
        LeftBridge = 14,
        RightBridge = 15,
        Ground = 16,
        DailyItem = 17,
        WeeklyItem = 18,
        Coin2 = 19,
        OldBus = 20,
        MiniBridge = 21,
        PlatformNode = 22,
        DoubleScore = 23,
        CashItem = 24,
        BB = 25,
        BB2 = 26,
        Enemy = 27,
        Missile = 28,
        Food1 = 29,
        Food2 = 30,
        Food3 = 31,
        FL = 32,
        FR = 33,
        BB3 = 34,
        Thunder = 35,
        PoisonSwamp = 36,
        IceBall = 37,
        IceFrog = 38,
        ETC = 39,
        BigIceBall = 40,
        BattleItem = 41,
        ChaseItem = 42,
        Monster = 43,
        Fence3 = 44,
        LongBench = 45,
        SkillItem = 46,
        EscapePortal = 47,
        ExitPortal = 48,
        BusStatic = 49,
        BattlePortal = 50,
        RushPortal = 51,
        SpeedUp = 52,
        SpeedDown = 53,
        Marshmallow = 54,
        Score = 55,
        FlyingItem = 56,
        RockBall = 57,
        BigRockBall = 58,
        FlyingDoubleScore = 59,
        EscapePortal_Big = 60,
        BattlePortal_Big = 61,
        RushPortal_Big = 62,
        RandomPortal = 63,
        RandomPortal_Big = 64,
        Mushroom = 65,
        Coin3 = 66,
        CoinPocket = 67,
        DiaPocket = 68,
        Food = 69,
        Rush = 70,
        Coin4 = 71,
        Coin = 72 ,
        DoubleCoin = 73,
        RandomItem = 74,
        /// <summary>
        /// Has no explicit value, so it becomes 75. GetType returns it when the component has no
        /// such object above it.
        /// </summary>
        None,
    }

    public TYPE m_type;

    protected Rigidbody m_rigidbody;

    MovingType m_movingType = MovingType.DONT_CARE;
    protected TriggeredAction m_objectTrigger;

    public bool IsActiveObject { get { return (!IsDeleting()); } }

    public bool IsPortal()
    {
        return m_type == TYPE.BattlePortal
            || m_type == TYPE.EscapePortal
            || m_type == TYPE.RushPortal
            || m_type == TYPE.RandomPortal
            || m_type == TYPE.ExitPortal
            || m_type == TYPE.EscapePortal_Big
            || m_type == TYPE.BattlePortal_Big
            || m_type == TYPE.RushPortal_Big
            || m_type == TYPE.RandomPortal_Big
            ;
    }

    public bool IsRandomPortal()
    {
        return m_type == TYPE.RandomPortal
            || m_type == TYPE.RandomPortal_Big
            ;
    }

    public bool IsCoinItem()
    {
        // Only these five coin values count. DoubleCoin and CoinPocket are not included.
        return m_type == TYPE.Coin || m_type == TYPE.Coin1 || m_type == TYPE.Coin2 || m_type == TYPE.Coin3 || m_type == TYPE.Coin4 ;
    }

    public bool IsMagnetizable()
    {
        // Items that a magnet pulls in are the coin types plus Score.
        return IsCoinItem() || m_type == TYPE.Score;
    }
    protected Vector3 moveTargetPos;
    Vector3 m_force;
    Vector3 m_velocity;
    float movingSpeed;

    protected override void SetupActionsOnce()
    {
        base.SetupActionsOnce();

        // Grab Animator of this TomInObject (if present)
        Animator childAnimator = GetComponentInChildren<Animator>();
        if (childAnimator != null) {
            // Setup wait time triggers for all animations that conform to naming convention
            for (float waitTime = 1f; waitTime < 5f; waitTime += 0.5f) {
                string animationName = string.Format("TriggerAt{0:0.0}", waitTime);
                if (childAnimator.HasState(0, Animator.StringToHash(animationName))) {
                    AddToActionPool(new TriggeredAnimation(waitTime, animationName));
                }
            }
        }
    }

    protected void SetupTriggers()
    {
        TomInGameManager gm = InGameManager.Instance as TomInGameManager;
        if (gm.IsTutorial())
        {
            // Example: a jump duration of 1.0 s gives a wait of 0.5 s for most types and 0.9 s for
            // Spring.
            float waitTime = TomRunnerController.CalculateJumpDuration();

            if (m_type != TYPE.Spring)
            {
                waitTime *= 0.5f;
            }else
            {
                waitTime *= 0.9f;
            }
            
            TriggeredAction trigger = new TriggeredAction(waitTime);
            trigger.SetExecutionCompletionCallback((cause) =>
            {
                gm.SendEvent("InGameObjectEvent", m_type);
            });
            // The previous trigger is passed to ReplaceAction and the result is stored, so
            // m_objectTrigger refers to the most recent trigger.
            m_objectTrigger = (TriggeredAction)ReplaceAction(m_objectTrigger, trigger);
        }
        else
        {  
        }
    }

    protected override void OnInitialization()
    {
        // Registration happens before base.OnInitialization, so the object is already in m_items
        // while the base initializes.
        m_items.Add(this);

        base.OnInitialization();

        // Resets the mode and velocity, so IsMoving returns false until a movement method is
        // called.
        m_movingType = MovingType.DONT_CARE;
        m_velocity = Vector3.zero;

        SetRigidbody();        
        SetupTriggers();
        

    }

    protected void SetRigidbody()
    {
        m_rigidbody = this.gameObject.GetComponent<Rigidbody>();
        if (m_rigidbody)
        {
            // A kinematic body is not moved by physics. CanBeBlown relies on this state, and
            // SetRigidbodyVelocity or AddForceAtPosition clear it.
            m_rigidbody.isKinematic = true;
            m_rigidbody.velocity = Vector3.zero;
        }
    }

    protected override void OnDelete()
    {
        m_items.Remove(this);
    }

    public static TomInGameObject GetTomInGameObject(Component c)
    {
        if (c != null)
        {
            TomInGameObject obj = c.GetComponentInParent<TomInGameObject>();
            return obj;
        }
        return null;
    }

    public static TYPE GetType(Component c)
    {
        var obj = GetTomInGameObject(c);

        // Bus is checked first, so a Bus always reports TYPE.Bus whatever its m_type. When no
        // object is found, obj is null and both tests fail, so None is returned.
        if (obj is Bus)
        {
            return TYPE.Bus;
        }
        else if (obj is TomInGameObject)
        {
            return obj.m_type;
        }

        return TYPE.None;
    }

    public void AddForce(Vector3 f)
    {
        m_movingType = MovingType.BY_PLATFORM_VELOCITY;
        // Stores f as a velocity instead of applying a physical force, and keeps the body
        // kinematic.
        m_velocity = f;

        if (m_rigidbody)
        {
            m_rigidbody.isKinematic = true;
        }
    }

    public bool UpdateMoving()
    {
        float timeDelta = Time.deltaTime;
        return false;
    }

    public bool IsMoving()
    {
        return !(m_movingType == MovingType.DONT_CARE);
    }

    public void MoveAlongPlatform(Vector3 target, float speed)
    {
        m_movingType = MovingType.BY_PLATFORM_TARGET;
        moveTargetPos = target;
        movingSpeed = speed;

        if (m_rigidbody)
        {
            m_rigidbody.isKinematic = true;
        }
    }

    public void SetRigidbodyVelocity(Vector3 vel)
    {
        // The mode is set even when there is no Rigidbody. With a Rigidbody, turning kinematic off
        // lets the given velocity act.
        m_movingType = MovingType.BY_PHYSICS_VELOCITY;
        
        if (m_rigidbody)
        {
            m_rigidbody.isKinematic = false;
            m_rigidbody.velocity = vel;
        }
    }
    
    public bool CanBeBlown()
    {
        bool isKinematic = true;
        // True only while a Rigidbody exists and is still kinematic. After a physics method turns
        // kinematic off, this returns false.
        return m_rigidbody != null &&  m_rigidbody.isKinematic == isKinematic;
    }

    public void AddForceAtPosition(float forceSize, Vector3 pos, float delay = 0.001f)
    {
        // The force is applied after the delay (0.001 s by default), by a coroutine running on
        // this component.
        StartCoroutine(AddDelayForceAtPosition(forceSize, pos, delay));
    }

    IEnumerator<WaitForSeconds> AddDelayForceAtPosition(float forceSize, Vector3 pos, float delay)
    {
        yield return new WaitForSeconds(delay);
        // The mode changes only after the wait, so IsMoving can still report the earlier mode
        // during the delay.
        m_movingType = MovingType.BY_PHYSICS;

        if (m_rigidbody)
        {
            m_rigidbody.isKinematic = false;
            // Physics takes over from here, with the explosion centred at pos and a radius of
            // 1000.
            m_rigidbody.AddExplosionForce(forceSize, pos, 1000);
        }
    }

}
