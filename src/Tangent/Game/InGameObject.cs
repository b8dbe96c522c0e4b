// Tangent.Game.InGameObject: an Actor of the battle (team, HP, stats from its Parameter, movement through its Locomotion, effects).
using System.Collections.Generic;
using UnityEngine;

namespace Tangent.Game
{
    public abstract partial class InGameObject : Actor
    {
        public delegate void AnimCallback(int index);

        Parameter m_parameter;
        int m_team;
        float m_hp;
        float m_maxHP;
        /// <summary>
        /// Overrides for the Parameter's attack and defense, where null means the Parameter is
        /// read. SetAttackAndDefense fills them and InitWithParameter clears them.
        /// </summary>
        int? m_attack;
        int? m_defense;
        InGameObject m_actionTarget;
        AnimCallback m_attackCallback;
        protected Locomotion m_locomotion;
        protected Animator m_animator;
        /// <summary>
        /// Filled only by this class's AddToActionPool, so CheckAIType sees only actions added
        /// through it.
        /// </summary>
        readonly List<Action> m_addedActions = new List<Action>();
        /// <summary>
        /// Keyed by prefab name, so there is one tracked instance per name, used by AttachEffect,
        /// Attach and Detach.
        /// </summary>
        readonly Dictionary<string, GameObject> m_attachments = new Dictionary<string, GameObject>();

        protected override void InitAction()
        {
            base.InitAction();
            // Move, SetMovingVector, UpdateMoveTargetPosition and GetTargetPosition dereference
            // this field, so they need a Locomotion in the pool. StopMove alone checks it for
            // null.
            m_locomotion = GetAction<Locomotion>() as Locomotion;
            OnModelChanged();
        }

        protected T AddToActionPool<T>(T a) where T : Action
        {
            m_addedActions.Add(a);
            base.AddToActionPool(a);
            return a;
        }

        public bool CheckAIType(System.Type t)
        {
            // IsInstanceOfType also matches subclasses of t, not only t itself.
            return m_addedActions.Exists(a => t.IsInstanceOfType(a));
        }

        public void InitWithParameter(Parameter p)
        {
            m_parameter = p;
            // Cleared so a reused object does not keep overrides from an earlier
            // SetAttackAndDefense.
            m_attack = null;
            m_defense = null;
            // With a null Parameter, HP keeps its previous values.
            if (p != null) InitHP(p.GetMaxHP());
            ResetInitialization();
            Init();
        }

        public Parameter GetParameter() { return m_parameter; }

        public virtual void OnModelChanged()
        {
            m_animator = GetComponentInChildren<Animator>();
        }

        // team
        public void SetTeam(int t) { m_team = t; }
        public int GetTeam() { return m_team; }

        // HP
        public void InitHP(float h) { m_maxHP = h; m_hp = h; }
        public virtual float GetHP() { return m_hp; }
        /// <summary>
        /// Clamped to 0..max HP, so with a max HP of 0 the value stays 0.
        /// </summary>
        public virtual void SetHP(float h) { m_hp = Mathf.Clamp(h, 0f, GetMaxHP()); }
        public virtual float GetMaxHP() { return m_maxHP; }
        /// <summary>
        /// For example, 30 of 120 gives 0.25. A max HP of 0 gives 0 instead of dividing by zero.
        /// </summary>
        public virtual float GetNormalizedHP() { return GetMaxHP() > 0f ? GetHP() / GetMaxHP() : 0f; }
        /// <summary>
        /// An object with a max HP of 0 is invulnerable and never counts as dead.
        /// </summary>
        public virtual bool IsDead() { return IsVulnerableObject() && GetHP() <= 0f; }
        public bool IsVulnerableObject() { return GetMaxHP() > 0f; }
        public virtual void AddHP(float offset) { AddHPInternal(offset, null); }

        public virtual void AddHPInternal(float offset, Action cause)
        {
            // Once dead, the object ignores further changes, so this path reports a death through
            // OnDestroyedByAction once.
            if (IsDead()) return;
            SetHP(GetHP() + offset);
            // Only a negative offset counts as a hit. On a killing blow both hooks run, OnGetHit
            // first.
            if (offset < 0f) OnGetHit(cause);
            if (IsDead()) OnDestroyedByAction(cause);
        }

        /// <summary>
        /// Same as AddHPInternal except that OnGetHit is not called.
        /// </summary>
        public void AddHPInternalreduce(float offset, Action cause)
        {
            if (IsDead()) return;
            SetHP(GetHP() + offset);
            if (IsDead()) OnDestroyedByAction(cause);
        }

        public void DieInstantly()
        {
            if (IsDead()) return;
            SetHP(0f);
            OnDestroyedByAction(null);
            DeleteMe();
        }

        /// <summary>
        /// Unlike DieInstantly, this neither checks for death nor sets HP. On an object that is
        /// already dead, OnDestroyedByAction runs again.
        /// </summary>
        public void DestroyInGameObject(Action cause)
        {
            OnDestroyedByAction(cause);
            DeleteMe();
        }

        protected virtual void OnGetHit(Action cause) { }
        protected virtual void OnDestroyedByAction(Action cause) { }

        // stats
        public void SetAttackAndDefense(float attack, int defense) { m_attack = (int)attack; m_defense = defense; }
        /// <summary>
        /// The override wins; otherwise the Parameter's truncated attack is used, and without a
        /// Parameter the result is 0.
        /// </summary>
        public virtual int GetAttack() { return m_attack ?? (m_parameter != null ? m_parameter.GetAttack() : 0); }
        public virtual int GetDefense() { return m_defense ?? (m_parameter != null ? m_parameter.GetDefense() : 0); }
        public virtual float GetSpeed() { return m_parameter != null ? m_parameter.GetMoveSpeed() : 0f; }
        public virtual float GetRange() { return m_parameter != null ? m_parameter.GetAttackRange() : 0f; }
        public virtual float GetDuration() { return m_parameter != null ? m_parameter.GetDuration() : 0f; }
        public virtual float GetCoolTime() { return m_parameter != null ? m_parameter.GetCoolTime() : 0f; }
        public virtual int GetScore() { return m_parameter != null ? m_parameter.GetScore() : 0; }
        public virtual float GetCriticalChance() { return m_parameter != null ? m_parameter.GetCriticalChance() : 0f; }
        public float GetRadius() { return m_parameter != null ? m_parameter.GetRadius() : 0f; }
        public string GetMissile() { return m_parameter != null ? m_parameter.GetMissile() : null; }
        public string GetWeapon() { return m_parameter != null ? m_parameter.GetWeapon() : null; }
        /// <summary>
        /// Returns true when there is no Parameter. Otherwise it rolls 0..100 against the execution
        /// chance, so a chance of 30 passes about 30% of the time.
        /// </summary>
        public bool CheckExecuteChance() { return m_parameter == null || Random.Range(0f, 100f) < m_parameter.GetExecutionChance(); }

        // target
        public void SetActionTarget(InGameObject t) { m_actionTarget = t; }
        public InGameObject GetActionTarget() { return m_actionTarget; }

        public virtual void Attack(InGameObject target, IGOAction action)
        {
            if (target == null || target.IsDead()) return;
            float dmg = GetAttack();
            // The critical chance is compared with a 0..1 roll, so it is a fraction, unlike the
            // 0..100 execution chance. A critical hit doubles the damage before defense is taken
            // off. For example, attack 50 against defense 20 gives 30, or 80 on a critical hit.
            // Against defense 60, a normal hit gives 0 after the clamp.
            if (Random.Range(0f, 1f) < GetCriticalChance()) dmg *= 2f;
            dmg = Mathf.Max(0f, dmg - target.GetDefense());
            // The damage is passed on as a negative HP offset through BattleManager rather than
            // applied here.
            BattleManager.Instance.UpdateHP(-dmg, target, action, false);
        }

        public void AttackWithAnimationCallback(IGOAction action, AnimCallback cb)
        {
            m_attackCallback = cb;
            // No clip here raises the attack event, so the attack lands at once.
            Anim_AttackCallback(0);
        }

        public void Anim_AttackCallback(int index)
        {
            if (m_attackCallback != null) m_attackCallback(index);
        }

        public virtual void Anim_FootstepCallback(int index) { }

        // position
        public virtual Vector3 GetPosition() { return transform.position; }
        public virtual void SetPosition(Vector3 pos, Vector3 dir, Vector3 up)
        {
            transform.position = pos;
            // LookRotation needs a non-zero direction, so a zero dir keeps the current rotation.
            if (dir != Vector3.zero) transform.rotation = Quaternion.LookRotation(dir, up);
        }
        public void SetPosition(Vector3 pos) { SetPosition(pos, GetDirection(), Vector3.up); }
        public virtual Vector3 GetDirection() { return transform.forward; }
        public virtual void SetDirection(Vector3 d) { if (d != Vector3.zero) transform.rotation = Quaternion.LookRotation(d, Vector3.up); }
        public void SetRotation(Vector3 euler) { transform.rotation = Quaternion.Euler(euler); }
        /// <summary>
        /// The direction is flattened to the horizontal plane, so a straight up or down vector
        /// leaves the object unturned.
        /// </summary>
        public void Turn(Vector3 d) { d.y = 0f; if (d != Vector3.zero) SetDirection(d.normalized); }
        public void SetScale(Vector3 s) { transform.localScale = s; }
        public virtual Vector3 GetAttackPosition() { return GetPosition(); }
        public virtual Vector3 GetCenterPosition() { return GetPosition(); }
        public virtual Vector3 GetCollisionCenter() { return GetPosition(); }
        public virtual Vector3 GetGroundWorldPos() { return transform.position; }
        public Vector3 GetTargetPosition() { return m_locomotion.GetTargetPosition(); }

        // movement
        public void Move(Vector3 target, float speed) { m_locomotion.SetTargetPosAndSpeed(target, speed); }
        public void Move(Vector3 target, Vector3 dir, float speed) { m_locomotion.SetTarget(target, dir, speed); }
        public void Move(InGameObject target, float speed) { m_locomotion.SetTargetAndSpeed(target, speed); }
        public void Move(InGameObject target, Vector3 dir, float speed, float gap) { m_locomotion.SetTargetAndSpeed(target, dir, speed, gap); }
        public void SetMovingVector(Vector3 v) { m_locomotion.SetMovingVector(v); }
        public void UpdateMoveTargetPosition(Vector3 p) { m_locomotion.UpdateTargetPosition(p); }
        public virtual void StopMove() { if (m_locomotion != null) m_locomotion.Stop(); }
        public virtual void OnMoveCompletion(bool canceled) { }

        // look
        public void SetColor(Color c) { }

        public void PlayAnimation(string name)
        {
            if (m_animator != null) m_animator.Play(name);
        }

        public bool IsAnimating(string name, int layer = 0)
        {
            return m_animator != null && m_animator.GetCurrentAnimatorStateInfo(layer).IsName(name);
        }

        // effects and attachments
        public void AttachEffect(string name, float destroyTime, Vector3 offset)
        {
            GameObject fx;
            // A new instance is made when there is no entry, when the stored one has been
            // destroyed (it then compares equal to null) or when it was deactivated, for example
            // by a pool despawn.
            if (!m_attachments.TryGetValue(name, out fx) || fx == null || !fx.activeSelf)
            {
                fx = Pool.Instantiate(name);
                if (fx == null) return;
                m_attachments[name] = fx;
            }
            fx.transform.SetParent(transform, false);
            fx.transform.localPosition = offset;
            // A timed effect leaves the map at once, so Detach can no longer find it by name and
            // the next AttachEffect creates a new one. The pool despawns it after destroyTime.
            if (destroyTime > 0f)
            {
                m_attachments.Remove(name);
                Pool.Despawn(fx, destroyTime);
            }
        }

        public void DetachEffect(string name) { Detach(name); }

        public void CreateEffect(string name, float destroyTime)
        {
            GameObject fx = Pool.Instantiate(name);
            if (fx == null) return;
            fx.transform.position = transform.position;
            fx.transform.rotation = transform.rotation;
            Pool.Despawn(fx, destroyTime);
        }

        public void Attach(string name, string dummy, bool keepWorldScale)
        {
            if (string.IsNullOrEmpty(name)) return;
            // Any earlier attachment under the same name is despawned first, so each name keeps a
            // single attachment.
            Detach(name);
            GameObject go = Pool.Instantiate(name);
            if (go == null) return;
            // Falls back to the object's own transform when no child named dummy exists.
            Transform parent = Radical.FindChildIncludingDeactivated(transform, dummy);
            // The flag is worldPositionStays. Position and rotation are reset right after, so with
            // true only the world scale carries over.
            go.transform.SetParent(parent != null ? parent : transform, keepWorldScale);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            m_attachments[name] = go;
        }

        public void Detach(string name)
        {
            GameObject go;
            if (string.IsNullOrEmpty(name) || !m_attachments.TryGetValue(name, out go)) return;
            m_attachments.Remove(name);
            Pool.Despawn(go, 0f);
        }

        public void ClearAllAttachments()
        {
            // Despawns every tracked attachment immediately. Timed effects from AttachEffect are
            // no longer tracked and keep their own delay.
            foreach (GameObject go in new List<GameObject>(m_attachments.Values)) Pool.Despawn(go, 0f);
            m_attachments.Clear();
        }
    }
}
