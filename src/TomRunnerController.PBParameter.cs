using UnityEngine;
using System.Collections.Generic;
using Tangent.Game;
using RennoTro;

/// <summary>
/// Defines the parameter set for the PB runner, whose skill places a formation of invulnerable
/// BananaGuardForPB allies around the runner. StartSkill spawns three guards per item grade in rows
/// of three lanes. After the active phase, each monster that comes within 30 units ahead gets its
/// own new guard, using the formation offsets in turn. EndSkill stops the runner and sends the
/// living formation guards 50 units forward. In the EndSkill state, each update deletes guards that
/// have reached their target and blows up the platform around the rest. FinishSkill runs once every
/// formation guard is dead.
/// </summary>
public class PBParameter : TomRunnerController.Parameter
{
    public override Skill GetSkill(float value, float time)
    {
        Skill skill = new PBSkill();
        skill.SetStartExecuteTime(2f);
        // The end execution time is -1, and the range is 10.
        skill.SetEndExecuteTime(-1f);
        skill.SetRange(10f);
        skill.SetMainValue(value);
        skill.SetExecutionActiveSkillTime(time);

        return skill;
    }

    class PBSkill : Skill
    {
        int createIndex;
        List<ATRushNCrusher> m_guards = new List<ATRushNCrusher>();
        /// <summary>
        /// Monsters already given a guard, so that each one gets a guard at most once.
        /// </summary>
        List<TomInGameObject> m_engagedTarget = new List<TomInGameObject>();
        int bananaguardbasecount = 3;
        protected override bool CheckExecutionTrigger()
        {
            return false;
        }

        public override void StartSkill()
        {
            base.StartSkill();
            ATEffectAnimator.RadialBlur(true);
            m_engagedTarget.Clear();

            ItemInfo info = MonoSingleton<ItemTableMgr>.instance.GetItemData(OwnerCharacter.GetID());
            // Worked example: item grade 2 gives 3 * 2 = 6 guards, in two rows.
            int totalBanana = bananaguardbasecount * info.Grade;
            for (int i = 0; i < totalBanana; i++)
            {
                // Rows come from integer division: guards 0 to 2 get zOffset 1 (3 units ahead),
                // guards 3 to 5 get 2 (5 units), and guards 6 to 8 get 3 (7.5 units). Lanes come
                // from i % 3 - 1, giving -1, 0 and 1.
                float zOffset = (i / 3 + 1);
                ATRushNCrusher aguard = NewGuard(new Vector3(DynamicPlatform.widthPerLine * (i % 3 - 1), 0f, zOffset == 1f ? 3f * zOffset : 2.5f * zOffset));

                aguard.SetTarget(GetOwner());

                m_guards.Add(aguard);
            }
        }

        public override void EndSkill()
        {
            base.EndSkill();
            OwnerCharacter.StopRunning();

            for(int i=0;i<m_guards.Count;++i) 
            {
                if(!m_guards[i].IsDead())
                {
                    Vector3 targetPos=m_guards[i].GetPosition() + Vector3.forward * 50f;

                    m_guards[i].PlayAnimation("Move");
                    // Each living guard moves 50 units forward with the Move value of 30; the
                    // EndSkill branch of OnUpdate then checks whether it has arrived.
                    m_guards[i].Move(targetPos, 30f);
                }
            }
        }

        public override void FinishSkill()
        {
            base.FinishSkill();
            int len=m_guards.Count;
            for(int i=0;i<len;++i) 
            {
                m_guards.RemoveAt(0);
            }
            m_guards.Clear();
            ATEffectAnimator.RadialBlur(false);
        }

        protected override void OnExecution()
        {
            if (skillState != SkillState.ActiveSkill) return;

            base.OnExecution();

            OwnerCharacter.StartNormalRunning();
            skillState = SkillState.ActiveSkillEnd;
        }

        protected override void OnExecutionCompletion(bool canceled)
        {

        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            if (skillState == SkillState.ActiveSkillEnd)
            {
                Vector3 pos = GetOwner().GetPosition();

                List<TomInGameObject> list = TomInGameObject.GetListSortedByZ();
                for (int i = 0; i < list.Count; ++i)
                {
                    TomInGameObject monster = list[i];
                    Vector3 mpos = monster.GetPosition();
                    
                    // A monster is engaged only if it has not been engaged yet, lies within 30
                    // units ahead of the runner, and the formation is not empty.
                    if(m_engagedTarget.IndexOf(monster) < 0 &&
                        mpos.z < pos.z + 30f &&
                        mpos.z > pos.z &&
                        m_guards.Count > 0)
                    {
                        m_engagedTarget.Add(monster);
                        // The new guard takes a formation guard's offset in turn; engaged guards
                        // are not added to m_guards.
                        ATRushNCrusher aguard = NewGuard(m_guards[createIndex].GetOffset());
                        aguard.SetEngaged(monster);
                        createIndex = (createIndex + 1) % m_guards.Count;
                    }
                }
            }
            else if(skillState == SkillState.EndSkill)
            {
                int rushed = m_guards.Count;
                for(int i=0;i<m_guards.Count;++i) 
                {
                    // Positions are cut to one decimal before comparing, so small float
                    // differences still count as arrival.
                    if( GetRoundDownValue(m_guards[i].GetPosition().z + m_guards[i].GetOffset().z) >= GetRoundDownValue(m_guards[i].GetTargetPosition().z) && !m_guards[i].IsDead() ) 
                    {
                        m_guards[i].SetHP(0f);
                        m_guards[i].DeleteMe();
                    }
                    else 
                    {
                        // A guard that has not arrived blows up the platform around it each frame.
                        m_guards[i].BlowUp();
                    }

                    if(m_guards[i].IsDead()) rushed--;
                }

                // FinishSkill runs only once every formation guard is dead; a guard still alive
                // and moving keeps the skill going.
                if(rushed == 0) FinishSkill();
            }
        }

        float GetRoundDownValue(float v) 
        {
            // Truncates toward zero to one decimal: 12.37 becomes 12.3, and -1.25 becomes -1.2.
            int t = (int)(v * 10f);
            
            return t/10f;
        }


        ATRushNCrusher NewGuard(Vector3 offset)
        {
            Tangent.Game.InGameObject guard = ((ATBattleManager)BattleManager.Instance).CreateAlly("BananaGuardForPB",1);
            // The guard is placed offset.z ahead of the runner in the lane at offset.x, on the
            // ground.
            Vector3 pos = GetOwner().GetPosition() + Vector3.forward * offset.z;
            pos.x = offset.x;
            pos.y = 0f;

            guard.SetPosition(pos, Vector3.forward, Vector3.up);
            ATRushNCrusher aguard = guard as ATRushNCrusher;
            aguard.SetVulnerable(false);
            aguard.SetOffset(offset);
            // Guards are invulnerable with 1 HP; the EndSkill branch removes them by setting HP to
            // 0.
            aguard.SetHP(1f);

            return aguard;
        }
    }
}
