// Tangent.Game.Action: root of the actor action system (written from its callers and subclasses).
namespace Tangent.Game
{
    /// <summary>
    /// Subclasses fill in the On* hooks and CheckExecutionTrigger, and Update drives the lifecycle
    /// each frame. Update counts the cooldown down and executes when the trigger fires. While the
    /// action is active, it then advances the elapsed time, calls OnUpdate and completes once the
    /// completion condition holds.
    /// </summary>
    public abstract class Action
    {
        public delegate void Callback(Action cause);

        protected Actor m_owner;
        bool m_enabled = true;
        bool m_active;
        bool m_executedYet;
        bool m_initialized;
        bool m_autoDestruction;
        /// <summary>
        /// A value of -1 means unlimited: the default completion condition then never fires, so the
        /// action runs until CompleteExecution or Cancel is called.
        /// </summary>
        float m_executionTime = -1f;
        float m_elapsed;
        float m_mainValue;
        float m_coolTime;
        float m_remainingCoolTime;
        Callback m_completionCallback;

        public virtual void SetOwner(Actor obj) { m_owner = obj; }
        public Actor GetOwner() { return m_owner; }

        public void Init()
        {
            // A second Init re-enables a disabled action. The first Init leaves m_enabled as it
            // is.
            if (m_initialized) m_enabled = true;
            m_initialized = true;
            m_executedYet = false;
            OnInit();
        }

        public void Update()
        {
            if (!m_enabled) return;
            // The cooldown can drop below zero here. GetRemainingCoolTime clamps the value it
            // reports to 0.
            if (m_remainingCoolTime > 0f) m_remainingCoolTime -= TimeManager.deltaTime;
            // Execute also runs when the action is already active, which restarts the elapsed time
            // and the cooldown. A trigger that should respect the cooldown has to call
            // CheckCoolTime itself.
            if (CheckExecutionTrigger()) Execute();
            if (!m_active) return;
            m_elapsed += TimeManager.deltaTime;
            OnUpdate();
            // Checked again after OnUpdate, because the hook may have completed, canceled or
            // disabled the action.
            if (m_active && m_enabled && CheckExecutionCompletionCondition()) CompleteExecution(false);
        }

        public void Execute()
        {
            m_active = true;
            m_executedYet = true;
            m_elapsed = 0f;
            // The cooldown starts at execution, not at completion. For example, with a cool time
            // of 3 and an execution time of 1, the action is ready 3 s after it starts.
            m_remainingCoolTime = m_coolTime;
            OnExecution();
        }

        public void CompleteExecution(bool canceled)
        {
            m_active = false;
            OnExecutionCompletion(canceled);
            if (m_completionCallback != null) m_completionCallback(this);
            // The owner is deleted only on normal completion, never on cancel.
            if (m_autoDestruction && !canceled && m_owner != null) m_owner.DeleteMe();
        }

        public virtual void Cancel() { if (m_active) CompleteExecution(true); }
        public void Enable() { m_enabled = true; }
        public void Disable()
        {
            if (!m_enabled) return;
            m_enabled = false;
            OnDisabled();
        }
        public bool IsEnable() { return m_enabled; }
        public bool IsActiveNow() { return m_active && m_enabled; }
        protected bool NotExecutedYet() { return !m_executedYet; }

        public virtual void SetExecutionTime(float t) { m_executionTime = t; }
        public virtual float GetExecutionTime() { return m_executionTime; }
        public void SetExecutionTimeAsUnlimited() { m_executionTime = -1f; }
        public float GetElapsedTime() { return m_elapsed; }
        public float GetRemainingExecutionTime() { return m_executionTime < 0f ? float.MaxValue : UnityEngine.Mathf.Max(0f, m_executionTime - m_elapsed); }
        public float GetNormalizedExecutionTime()
        {
            if (m_executionTime < 0f) return 0f;
            // An execution time of 0 reads as fully done (1). For example, a time of 2 with 0.5
            // elapsed gives 0.25.
            if (!(m_executionTime > 0f)) return 1f;
            return UnityEngine.Mathf.Clamp01(m_elapsed / m_executionTime);
        }
        public void SetExecutionCompletionCallback(Callback cb) { m_completionCallback = cb; }
        public void SetAutoDestructionOnExecutionComplete() { m_autoDestruction = true; }

        public float GetMainValue() { return m_mainValue; }
        public void SetMainValue(float v) { m_mainValue = v; }

        /// <summary>
        /// Also starts a full cooldown, so a freshly configured action waits t seconds before
        /// CheckCoolTime becomes true.
        /// </summary>
        public void SetCoolTime(float t) { m_coolTime = t; m_remainingCoolTime = t; }
        public float GetCoolTime() { return m_coolTime; }
        public void AddCoolTime(float t) { m_remainingCoolTime += t; }
        public float GetRemainingCoolTime() { return UnityEngine.Mathf.Max(0f, m_remainingCoolTime); }
        public bool CheckCoolTime() { return m_remainingCoolTime <= 0f; }

        public virtual bool IsSuppressingOthers() { return false; }
        public virtual void OnDestroy() { }

        protected virtual void OnInit() { }
        protected virtual void OnExecution() { }
        protected virtual void OnUpdate() { }
        protected virtual void OnExecutionCompletion(bool canceled) { }
        protected virtual void OnDisabled() { }
        protected virtual bool CheckExecutionTrigger() { return false; }
        protected virtual bool CheckExecutionCompletionCondition() { return m_executionTime >= 0f && m_elapsed >= m_executionTime; }
    }
}
