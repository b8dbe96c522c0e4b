// Tangent.Game.InGameObject.Parameter: the stats an in-game object is built with (from the item/stat tables).
using UnityEngine;

namespace Tangent.Game
{
    public abstract partial class InGameObject
    {
        /// <summary>
        /// Setters store the raw table values and getters convert them. Attack and defense are
        /// truncated to int, the cool time is rolled on each call, and the execution chance falls
        /// back to 100.
        /// </summary>
        public class Parameter
        {
            float m_maxHP;
            float m_attack;
            float m_defense;
            float m_minCoolTime;
            float m_maxCoolTime;
            float m_duration;
            float m_executionChance;
            float m_moveSpeed;
            float m_attackRange;
            float m_criticalChance;
            float m_radius;
            int m_score;
            string m_weapon;
            string m_missile;
            string m_explosion;
            string m_ai;
            CharacterEquipmentInfoTableMgr.MoveType m_enemyMoveType;

            public void InitHP(float hp) { m_maxHP = hp; }
            public float GetMaxHP() { return m_maxHP; }
            public void SetLevel(int l) { }
            public void SetAttack(float a) { m_attack = a; }
            public int GetAttack() { return (int)m_attack; }
            public void SetDefense(float d) { m_defense = d; }
            public int GetDefense() { return (int)m_defense; }
            public void SetCooltime(float min, float max) { m_minCoolTime = min; m_maxCoolTime = max; }
            /// <summary>
            /// Each call rolls a new value between min and max. If max is below min, it is raised
            /// to min. For example, (2, 5) gives a value from 2 to 5, and (3, 1) gives 3.
            /// </summary>
            public float GetCoolTime() { return Random.Range(m_minCoolTime, Mathf.Max(m_minCoolTime, m_maxCoolTime)); }
            public void SetDuration(float d) { m_duration = d; }
            public float GetDuration() { return m_duration; }
            public void SetExecutionChance(float c) { m_executionChance = c; }
            /// <summary>
            /// Zero or a negative value reads as 100, the top of the 0..100 roll in
            /// InGameObject.CheckExecuteChance.
            /// </summary>
            public float GetExecutionChance() { return m_executionChance <= 0f ? 100f : m_executionChance; }
            public void SetMoveSpeed(float s) { m_moveSpeed = s; }
            public float GetMoveSpeed() { return m_moveSpeed; }
            public void SetAttackRange(float r) { m_attackRange = r; }
            public float GetAttackRange() { return m_attackRange; }
            public void SetCriticalChance(float c) { m_criticalChance = c; }
            public float GetCriticalChance() { return m_criticalChance; }
            public void SetRadius(float r) { m_radius = r; }
            public float GetRadius() { return m_radius; }
            public void SetScore(int s) { m_score = s; }
            public int GetScore() { return m_score; }
            public void SetWeapon(string w) { m_weapon = w; }
            public string GetWeapon() { return m_weapon; }
            public void SetMissile(string m) { m_missile = m; }
            public string GetMissile() { return m_missile; }
            public void SetExplosion(string e) { m_explosion = e; }
            public string GetExplosion() { return m_explosion; }
            public void SetAI(string ai) { m_ai = ai; }
            public void SetEnemyMoveType(CharacterEquipmentInfoTableMgr.MoveType t) { m_enemyMoveType = t; }
            public CharacterEquipmentInfoTableMgr.MoveType GetEnemyMoveType() { return m_enemyMoveType; }

            // The AI named in CharacterEquipmentInfo.AI (GunnerAI, WhirlerAI, ThrowerAI ...); an unknown name gets DumbRushAI.
            public IGOAction CreateAI()
            {
                // The name is looked up as a full type name in the assembly that holds Parameter.
                // Assembly.GetType returns null for a name it can't find, which leads to the
                // fallback below.
                System.Type t = string.IsNullOrEmpty(m_ai) ? null : typeof(Parameter).Assembly.GetType(m_ai);
                // Only concrete AttackAI types are accepted; an abstract type, an unrelated type
                // or a missing type becomes DumbRushAI.
                if (t == null || t.IsAbstract || !typeof(AttackAI).IsAssignableFrom(t))
                    t = typeof(DumbRushAI);
                // Passing true for nonPublic lets a non-public parameterless constructor be used.
                // The cast requires the chosen type to implement IGOAction.
                return (IGOAction)System.Activator.CreateInstance(t, true);
            }
        }
    }
}
