/*
 * Base for pooled game objects that run a list of Action components each frame. Init splits setup
 * into two halves. The once-per-object half creates the default destruction timer and the subclass
 * actions. The once-per-spawn half re-Inits every action, then calls OnInitialization. Update
 * triggers Init lazily whenever the spawn half hasn't run. Delete and IsDeleting go through the
 * AutoDestructor created during setup, so they need Init to have run first. Subclasses register
 * actions through AddToActionPool, which also sets each action's owner.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tangent.Game
{
    public abstract class Actor : MonoBehaviour {
        /// <summary>
        /// Set again by each Init, so OnFirstUpdate runs once on the first Update after every
        /// initialization.
        /// </summary>
        bool m_firstUpdate = true;

        /// <summary>
        /// The first flag guards setup that survives despawning; the second is cleared by
        /// ResetInitialization so a reused object repeats its per-spawn setup.
        /// </summary>
        bool m_initializedAfterCreation = false,
             m_initializedAfterSpawned = false;

        AutoDestructor m_destructionTimer = null;

        List<Action> m_curActions = new List<Action>();

        protected abstract void OnInitialization();

        protected abstract void SetupActionsOnce();

        void OnDespawned()
        {
            // Only the spawn flag is cleared, so the next Update reruns ReinitActions and
            // OnInitialization without creating the actions again.
            ResetInitialization();
            OnDelete();
        }

        protected virtual void OnDelete()
        {

        }

        protected void ResetInitialization()
        {
            m_initializedAfterSpawned = false;
        }

        protected void UpdateActions()
        {
            List<Action> curActions = m_curActions;

            if (curActions != null)
            {
                // Count is read on each pass, so an action added during an update is also updated
                // in this frame.
                for (int i = 0; i < curActions.Count; i++)
                {
                    Action a = curActions[i];
                    a.Update();
                }
            }
        }

        protected virtual void OnFirstInitialization() { }

        public void Init()
        {     
            if (m_initializedAfterCreation == false)
            {
                // Actions must exist before ReinitActions below calls Init on each of them.
                InitAction();

                OnFirstInitialization();

                m_initializedAfterCreation = true;
            }

            if(m_initializedAfterSpawned == false)
            {
                ReinitActions();

                OnInitialization();

                m_initializedAfterSpawned = true;
            }

            m_firstUpdate = true;
        }

        protected virtual void InitAction()
        {
            SetupDefaultActions();

            SetupActionsOnce();
        }

        /// <summary>
        /// 일정 시간이 지난 후(t초 후) 객체를 삭제한다. 이 함수를 호출한 이후부터 
        /// IsDeleting()함수가 true를 리턴하게 된다.
        /// </summary>
        /// <param name="t">객체 삭제를 위한 시간, 0이면 즉시 객체 삭제</param>
        public void Delete(float t)
        {
            // m_destructionTimer is created in SetupDefaultActions, so this needs Init to have run
            // at least once.
            m_destructionTimer.SetExecutionTime(t);
            m_destructionTimer.Execute();
        }

        /// <summary>
        /// Delete()함수를 호출하여 삭제 예약되었는지 확인한다.
        /// </summary>
        /// <returns></returns>
        public bool IsDeleting()
        {
            return m_destructionTimer.IsActiveNow();
        }

        protected bool HasAction<ActionType>()
        {
            return GetAction<ActionType>() == null ? false : true;
        }

        protected Action GetAction<ActionType>()
        {
            // Returns the first registered action of that type, or null; the search follows
            // registration order, with the destruction timer first.
            return m_curActions.Find((Action a) => { return (a is ActionType); });
        }

        void ReinitActions()
        {
            for (int i = 0; i < m_curActions.Count; i++)
            {
                Action a = m_curActions[i];
                a.Init();
            }
        }

        protected void Add(Action a)
        {
            m_curActions.Add(a);
        }

        protected virtual void OnUpdate() {
        }

        protected virtual void OnFirstUpdate() {
        }
        
        void SetupDefaultActions()
        {
            m_destructionTimer = new AutoDestructor(0, false);
            AddToActionPool(m_destructionTimer);
        }

        /// <summary>
        /// Actor Action Pool에 Action을 등록한다.
        /// </summary>
        /// <param name="a">등록할 Action</param>
        /// <returns>등록된 Action 포인터</returns>
        protected Action AddToActionPool(Action a)
        {
            Add(a);
            a.SetOwner(this);

            return a;
        }

        /// <summary>
        /// Actor Action Pool에 이미 등록된 Action(Old)을 제거하고 다른 Action(New)을 추가한다.
        /// </summary>
        /// <param name="old">제거(undo)할 Action</param>
        /// <param name="a">추가(do)할 Action</param>
        /// <returns>추가된 Action 포인터</returns>
        public Action ReplaceAction(Action old, Action a)
        {
            // The old action is dropped without Disable or OnDestroy; if it isn't in the list,
            // Remove just returns false and the new one is still added.
            m_curActions.Remove(old);
            AddToActionPool(a);

            // Init runs right away because the per-spawn ReinitActions pass has already happened
            // for this actor.
            a.Init();

            return a;
        }

        /// <summary>
        /// Actor Action Pool에서 Action을 제거한다.
        /// </summary>
        /// <param name="a">제거할 Action</param>
        /// <returns>제거성공(True), 제거실패(False)</returns>
        public bool RemoveAction(Action a)
        {
            return m_curActions.Remove(a);
        }

        /// <summary>
        /// 등록된 Action을 모두 일시 중단시킨다.
        /// Actor가 재작동하게 하려면 ReplaceAction()으로 Disable한 Action들을 다시 등록해야 한다.
        /// </summary>
        public void DisableAllActions()
        {
            for (int i = 0; i < m_curActions.Count; i++)
            {
                m_curActions[i].Disable();
            }
        }

        protected void NotifyDestroyToActions()
        {
            for (int i = 0; i < m_curActions.Count; i++)
            {
                Action a = m_curActions[i];
                a.OnDestroy();
            }
        }

        public void DeleteMe()
        {
            // BattleManager.Delete unregisters the object, invokes the destroy callback, disables
            // all actions and despawns it to the pool.
            BattleManager.Instance.Delete(this);
        }


        protected virtual void Update()
        {
            // Lazy init covers objects that were spawned without an explicit Init call, including
            // reused ones whose spawn flag was cleared.
            if (m_initializedAfterSpawned == false)
                Init();

            if(m_firstUpdate)
            {
                OnFirstUpdate();
                m_firstUpdate = false;
            }

            OnUpdate();

            // Actions update after the subclass OnUpdate, in the same frame.
            UpdateActions();
        }
    }
}
