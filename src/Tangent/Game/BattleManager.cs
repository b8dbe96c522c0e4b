using UnityEngine;
using System.Collections.Generic;

namespace Tangent.Game
{
    /// <summary>
    /// BattleManager는 게임 내 캐릭터(혹은 Actor), 적객체의 스폰, 팀, 충돌들을 관리한다.
    /// </summary>
    public abstract class BattleManager : Actor
    {
        /// <summary>
        /// Set in Awake, so only the last BattleManager to wake is reachable.
        /// </summary>
        public static BattleManager Instance;

        [SerializeField]
        protected BattleField m_battleField;

        protected TeamManager m_teamManager = new TeamManager();

        List<InGameObject> m_objectList = new List<InGameObject>();

        protected abstract void OnInitializationBattle();
        protected abstract void OnBattleStart();
        protected abstract void OnBattleRevive();
        protected abstract void OnBattleFinish();

        protected abstract void OnBattleUpdate();

        public abstract InGameObject.Parameter GetParameter(string name, int level);

        /// <summary>
        /// Reused buffers for casts; at most 100 hits are kept and the contents change on the next
        /// cast.
        /// </summary>
        RaycastHit[] m_hits = new RaycastHit[100];
        InGameObject[] m_hitObjects = new InGameObject[100];

        public enum State { 
            Initialization,
            BattleStart,
            BattleFinish,
            BattleRevive,
            Battling,
        }

        State m_currentState;

        float m_battleStartTime = 0;

        ///<summary>
        /// ActorCallback는 생성되었거나 삭제되는 Actor 객체의 포인터를 반환하거나, 
        /// 데미지를 받거나 죽은 경우, 피해를 입힌 객체를 반환한다.
        ///</summary>
        public delegate void ActorCallback(Actor owner);

        ///<summary>
        /// ActorCallbackWithFloat는 데미지를 받은 경우, Actor 객체의 포인터와 데미지를 반환한다.
        ///</summary>
        public delegate void ActorCallbackWithFloat(Actor owner, float amount);

        ActorCallback m_creationCallback = null,
                      m_destroyCallback = null,
                      m_deathCallback = null;

        ActorCallbackWithFloat m_hpUpdateCallback = null;

        protected override void OnInitialization() { }


        void Awake()
        {
            Instance = this;
        }

        public float GetBattleTime()
        {
            return TimeManager.time - m_battleStartTime;
        }

        public bool IsBattling()
        {
            return m_currentState == State.Battling;
        }

        public void SetState(State s)
        {
            m_currentState = s;

            // Once the game has ended, any requested state becomes BattleFinish.
            if(InGameManager.Instance.GetState() == InGameManager.STATE.GAME_END)
                m_currentState = State.BattleFinish;

            switch (m_currentState)
            {
                case State.Initialization:
                    OnInitializationBattle();
                    break;

                case State.BattleStart:
                    m_battleStartTime = TimeManager.time;
                    // BattleStart and BattleRevive are passing states that settle into Battling
                    // before their hooks run.
                    m_currentState = State.Battling;
                    OnBattleStart();
                    break;

                case State.BattleRevive:
                    m_currentState = State.Battling;

                    OnBattleRevive();
                    break;

                case State.BattleFinish:
                    DeleteAll();
                    OnBattleFinish();
                    break;
            }
        }

        protected override void Update()
        {
            base.Update();
            if (IsBattling())
                OnBattleUpdate();
        }

        public InGameObject FindNearestLivingEnemy(InGameObject o)
        {
            return m_battleField.FindNearestLivingEnemy(o, m_teamManager);
        }

        /// <summary>
        /// 현재 생성되어 있는 모든 Object를 삭제한다.
        /// </summary>
        public void DeleteAll()
        {
            // Works on a copy, because Delete removes entries from the list being walked.
            List<InGameObject> objects = new List<InGameObject>(m_objectList);

            for (int i = 0; i < objects.Count; i++)
            {
                Delete(objects[i]);
            }
        }

        public List<InGameObject> GetHostileObjects(InGameObject o)
        {
            List<InGameObject> hostiles = new List<InGameObject>();
            List<InGameObject> ialist = GetAllInGameObjectList();

            for (int i = 0; i < ialist.Count; i++)
            {
                InGameObject ia = ialist[i];
                if (ia == o) continue;
                // Dead objects are dropped only if they can be hurt, so hostile objects that
                // cannot be hurt stay in the list.
                if (ia.IsVulnerableObject() && ia.IsDead()) continue;

                if (m_teamManager.IsHostile(ia, o))
                    hostiles.Add(ia);
            }

            return hostiles;
        }

        /// <summary>
        /// Despite the name, returns the position of the hostile with the lowest z, or Vector3.zero
        /// when there are no hostiles.
        /// </summary>
        public Vector3 GetDistanceEnemyNearestToRunner(InGameObject o)
        {
            List<InGameObject> hostiles = GetHostileObjects(o);
            Vector3 nearestPos = Vector3.zero;

            for (int i = 0; i < hostiles.Count; i++)
            {
                if (i == 0)
                    nearestPos = hostiles[i].GetPosition();
                else if (nearestPos.z > hostiles[i].GetPosition().z)
                    nearestPos = hostiles[i].GetPosition();
            }

            return nearestPos;
        }

        /// <summary>
        /// Returns the position of the hostile with the highest z, or Vector3.zero when there are
        /// none.
        /// </summary>
        public Vector3 GetDistanceEnemyFarthestToRunner(InGameObject o)
        {
            List<InGameObject> hostiles = GetHostileObjects(o);
            Vector3 farthestPos = Vector3.zero;

            for (int i = 0; i < hostiles.Count; i++)
            {
                if (i == 0)
                    farthestPos = hostiles[i].GetPosition();
                else if (farthestPos.z < hostiles[i].GetPosition().z)
                    farthestPos = hostiles[i].GetPosition();
            }

            return farthestPos;
        }

        public bool IsHostile(InGameObject a, InGameObject b)
        {
            return m_teamManager.IsHostile(a, b);
        }

        public float GetDistance(InGameObject a, InGameObject b)
        {
            return m_battleField.GetDistance(a, b);
        }

        public float GetSqrDistance(InGameObject a, InGameObject b)
        {
            return m_battleField.GetSqrDistance(a, b);
        }
        
        /// <summary>
        /// 관리 목록에 등록하지 않는 Object를 하나 생성한다.
        /// </summary>
        /// <param name="name">오브젝트 이름, 캐릭터는 Manager에 등록된 이름을 기재할 것</param>
        public InGameObject UnmanagedNew(string name)
        {
            // Objects made here are never added to the object list, so DeleteAll, lookups and the
            // creation callback do not see them.
            GameObject instance = Pool.Instantiate(name);

            InGameObject io = instance.GetComponent<InGameObject>();
            io.SetTeam((int)ETEAM_TYPE.OBJECT);

            // Item 정보로부터 크기 조정된 사이즈를 전달한다.
            ItemInfo item = ((TomInGameManager)InGameManager.Instance).GetItemInfo(name);

            if (item != null)
            {
                // ScaleSize is given in percent; 150 gives a scale of 1.5.
                io.SetScale(Vector3.one * (item.ScaleSize * 0.01f));

                ATInGameObject atio = io as ATInGameObject;

                if( atio != null )
                {
                    atio.SetID(item.ItemId);
                }
            }

            InGameObject.Parameter p = GetParameter(name, 0);

            if (p != null)
            {
                io.InitWithParameter(p);
            }
            else
                io.Init();

            return io;
        }

        /// <summary>
        /// Object를 하나 생성한다.
        /// </summary>
        /// <param name="name">오브젝트 이름, 캐릭터는 Manager에 등록된 이름을 기재할 것</param>
        /// <param name="teamID">팀 번호</param>
        /// <param name="p">오브젝트 파라미터.</param>
        public InGameObject New(string name, int teamID, InGameObject.Parameter p)
        {
            GameObject instance = Pool.Instantiate(name);
            return NewInternal(instance, 0, teamID, p);    
        }
        public InGameObject New(string name,int itemid, int teamID, InGameObject.Parameter p)
        {
            GameObject instance = Pool.Instantiate(name);
            return NewInternal(instance, itemid, teamID, p);
        }

        /// <summary>
        /// Object를 하나 생성한다.
        /// </summary>
        /// <param name="instance">생성할 오브젝트 게임오브젝트</param>
        /// <param name="p">오브젝트를 초기화넘길 파라미터</param>
        InGameObject NewInternal(GameObject instance, int itemId, int teamID, InGameObject.Parameter p)
        {
            InGameObject io = instance.GetComponent<InGameObject>();

            io.SetTeam(teamID);

            ItemInfo item = null;

            // With no item id the item is found by prefab name, with "(Clone)" cut off;
            // "Coin(Clone)" looks up "Coin".
            if(itemId == 0)
            {
                int iCloneIdx = instance.name.IndexOf("(Clone)");

                string strItemName = instance.name;

                if (iCloneIdx != -1)
                    strItemName = strItemName.Remove(iCloneIdx);

                item = ((TomInGameManager)InGameManager.Instance).GetItemInfo(strItemName);
            }
            else
            {
                item = ((TomInGameManager)InGameManager.Instance).GetItemInfo(itemId);
            }

            if (item != null)
            {           
                ATInGameObject atio = io as ATInGameObject;

                if( atio != null )
                {
                    atio.SetID(item.ItemId);
                }

                io.SetScale(Vector3.one * (item.ScaleSize * 0.01f));
            }

            // Unlike UnmanagedNew, the parameter is passed as given, even when it is null.
            io.InitWithParameter(p);

            m_objectList.Add(io);

            if (m_creationCallback != null)
            {
                m_creationCallback.Invoke(io);
            }

            return io;
        }

        /// <summary>
        /// Object 생성/삭제/HP 변화/객체 죽음에 대한 콜백합수를 등록한다.
        /// </summary>
        /// <param name="onCreation">생성되는 Actor들을 통지받는다.</param>
        /// <param name="onDestroy">삭제되는 Actor들을 통지받는다.</param>
        /// <param name="onHPUpdate">체력이 변경되는 Actor들을 통지받는다.</param>
        /// <param name="onDeath">사망할 때 통지받는다.</param>
        public void SetObjectCallback(ActorCallback onCreation, ActorCallback onDestroy, ActorCallbackWithFloat onHPUpdate, ActorCallback onDeath)
        {
            m_creationCallback = onCreation;
            m_destroyCallback = onDestroy;
            m_hpUpdateCallback = onHPUpdate;
            m_deathCallback = onDeath;
        }

        /// <summary>
        /// Object 하나를 삭제 예약한다.
        /// </summary>
        /// <param name="o">제거할 Actor</param>
        public void Delete(Actor o)
        {
            // Removed from tracking and reported to the callback before being despawned.
            if (o is InGameObject)
                m_objectList.Remove((InGameObject)o);

            if (m_destroyCallback != null)
                m_destroyCallback.Invoke(o);

            o.DisableAllActions();
            // Inactive objects are turned back on before going back to the pool.
            if (!o.gameObject.activeSelf)
                o.gameObject.SetActive(true);

            Pool.Despawn(o.gameObject, 0); //(스폰풀에게 등록된 객체는 Despawn()을 사용할 것)
        }

        ///<summary>
        /// 현재 생성되어 있는 모든 Object를 일시적으로 액세스할 수 있도록 리스트로 반환한다.
        ///</summary>
        public List<InGameObject> GetAllInGameObjectList()
        {
            // This is the live list, not a copy; callers must not change it while it is being
            // walked.
            return m_objectList;
        }

        ///<summary>
        /// 현재 생성되어 있는 Object들 중에서 조건을 만족하는 일시적으로 리스트로 반환한다.
        ///</summary>
        public List<InGameObject> GetInGameObjectList(System.Predicate<InGameObject> match)
        {
            return m_objectList.FindAll(match);
        }

        ///<summary>
        /// Object o가 owner의 cause 행동에 의해 amount(HP)가 변했다. owner는 cause와 같은 Object일 수 있다.
        ///</summary>
        public void UpdateHP(float amount, InGameObject o, Action cause, bool drainReduce = false)
        {
            // For the main character in Time portal mode, HP changes other than drain are cut to
            // one percent; -50 becomes -0.5.
            if (((TomInGameManager)InGameManager.Instance).GetMainCharacter() == o &&
                drainReduce == false &&
                ((TomInGameManager)InGameManager.Instance).GetMainCharacter().GetPortalSystemType() == PortalChangeSystemTableMgr.Type.Time)
            {
                amount = amount * 0.01f;
            }

            // The callback gets the scaled amount and runs before the HP is changed.
            if (m_hpUpdateCallback != null)
            {
                m_hpUpdateCallback.Invoke(o, amount);
            }

            if(drainReduce)
            o.AddHPInternalreduce(amount, cause);
            else
            o.AddHPInternal(amount, cause);

            if (o.IsDead())
            {
                if (m_deathCallback != null)
                {
                    m_deathCallback.Invoke(o);
                }
            }
        }

        ///<summary>
        /// origin -> dest 방향으로 캡슐 콜리전 형태로 날린다. 충돌한 object 레퍼런스를 반환하는 편의성 함수
        ///</summary>
        public InGameObject[] SphereCast(Vector3 origin, Vector3 dest, float radius)
        {
            int count;
            SphereCast(origin, dest, radius, out count);

            // Only the first slots are filled with this cast's objects; slots past them are set to
            // null, so the first null marks the end.
            int index = 0;
            for (int i = 0; i < count; i++)
            {
                var io = m_hits[i].transform.GetComponent<InGameObject>();
                if (io != null)
                {
                    m_hitObjects[index++] = io;
                }
            }

            System.Array.Clear(m_hitObjects, index, m_hitObjects.Length - index);

            return m_hitObjects;
        }

        ///<summary>
        /// origin -> dest 방향으로 캡슐 콜리전 형태로 날린다. 충돌한 레퍼런스를 반환하는 일반적인 함수
        ///</summary>
        public RaycastHit[] SphereCast(Vector3 origin, Vector3 dest, float radius, out int count)
        {
            // If dest equals origin, dist is zero and the direction becomes NaN.
            Vector3 aim = dest - origin;
            float dist = aim.magnitude;
            aim /= dist;

            count = Physics.CapsuleCastNonAlloc(origin, dest, radius, aim.normalized, m_hits, dist);
            return m_hits;
        }
    }
}
