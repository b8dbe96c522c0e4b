/*
 * Defines the parameter set for the Jake runner, whose skill turns him into a large, invulnerable
 * model with a top-down camera. While the skill runs, each update applies normal damage and blows
 * up the platform around him. After the active phase, each repeat spawns a BananaGuardForJake
 * enemy ahead that runs toward him. Completion restores the original model and ends the skill.
 * FinishSkill resets the camera, throws every surviving spawned guard away, and deletes it after 2
 * seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using Tangent.Game;

public class JakeParameter : TomRunnerController.Parameter
{
    public override Skill GetSkill(float value, float time)
    {
        Skill skill = new JakeSkill();
        skill.SetStartExecuteTime(0f);
        skill.SetEndExecuteTime(0f);
        skill.SetRange(5f);
        skill.SetMainValue(value);
        skill.SetExecutionActiveSkillTime(time);
        // Repeats every 0.1 seconds, so once the active phase ends, OnRepeat spawns up to 10
        // guards per second.
        skill.SetRepeatingTimeGap(0.1f);

        return skill;
    }

    class JakeSkill : Skill
    {
        string m_originalModel;
        /// <summary>
        /// Holds every guard spawned for the skill, so FinishSkill can throw them all; entries may
        /// be null if spawning failed.
        /// </summary>
        List<ATMob> listMonster = new List<ATMob>();

        int createdcount = 0;
        int count = 5;
        /// <summary>
        /// With integer arguments, the upper bound of Random.Range is excluded, so this first value
        /// is -1 or 0; CreateBananaGuard picks the lane again before it is used.
        /// </summary>
        int createPosx = UnityEngine.Random.Range(-1, 1);
        Vector3 firstCreatePos = Vector3.zero;
        protected override bool CheckExecutionTrigger()
        {
            return false;
        }

        public override void StartSkill()
        {
            base.StartSkill();
            
            createdcount = 0;
            m_originalModel = OwnerCharacter.GetModelName();
            // The current model name is saved first so that OnExecutionCompletion can restore it.
            OwnerCharacter.InitModel("jake_big");
            OwnerCharacter.SetSpeed(10f, 1f);
            OwnerCharacter.SetVulnerable(false);
            TomInGameCamera.Instance.SetView(TomInGameCamera.VIEW.TOPDOWN,0.5f);
        }

        public override void EndSkill()
        {
            base.EndSkill();
        }

        public override void FinishSkill()
        {
            base.FinishSkill();
            TomInGameCamera.Instance.SetDefaultView(0.5f);
            for (int i = 0; i < listMonster.Count; i++)
            {
                if (listMonster[i] != null && !listMonster[i].IsDead())
                {
                    Vector3 targetPos = new Vector3(DynamicPlatform.widthPerLine * UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(1f, 3f), UnityEngine.Random.Range(8f, 20f)) * 5f;
                    // The throw direction comes from the guard's normalised position, with y
                    // replaced by 0.3 to 0.6 and then scaled by 30 to 40.
                    targetPos = Vector3.Normalize(listMonster[i].GetPosition());
                    targetPos.y = UnityEngine.Random.Range(0.3f, 0.6f);    //방향설정
                    targetPos *= UnityEngine.Random.Range(30f, 40f);       //날라가는 거리
                    listMonster[i].RandomBlow(targetPos);
                    // Each thrown guard is removed 2 seconds later.
                    listMonster[i].Delete(2f);
                }
            }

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
            OwnerCharacter.InitModel(m_originalModel);
            EndSkill();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            ApplyNormalDamage();

            Tangent.Game.InGameObject owner = GetOwner();
            float range = 3f;

            // Blows up the platform within 3 units of Jake on every update.
            DynamicPlatform.Instance.Blowup(owner.transform.position, range, 1000f);
        }

        protected override void OnRepeat()
        {
            if(skillState == SkillState.ActiveSkillEnd)
            {
                // Guards spawn only after the first active execution has set ActiveSkillEnd.
                CreateBananaGuard();
            }
        }

        void CreateBananaGuard()
        {
            // A new lane (-1, 0 or 1 times widthPerLine) is picked for every batch of 5 guards.
            if(createdcount % count == 0)
            {
                createPosx = UnityEngine.Random.Range(-1, 2);
                if(createPosx > 1)
                {
                    createPosx = 1;
                }
            }

            Tangent.Game.InGameObject obj = ((ATBattleManager)BattleManager.Instance).CreateEnemy("BananaGuardForJake",1);
            listMonster.Add(obj as ATMob);
            if (obj != null)
            {
                if(createdcount == 0)
                {
                    // The first guard's spawn point becomes the anchor for all later guards, so
                    // the column does not move with Jake.
                    firstCreatePos = GetOwner().GetPosition();
                }
         
                createdcount++;
                obj.InitHP(1f);
                // Worked example: the first guard spawns 40 units ahead of the anchor, the second
                // 50, and each later one 10 further.
                Vector3 pos = firstCreatePos + Vector3.forward * (createdcount * 10 + 30);

                pos.x = DynamicPlatform.widthPerLine * createPosx;
                pos.y = 0f;

                obj.SetPosition(pos, Vector3.forward, Vector3.up);
                // Guards run back toward Jake at 20 units per second.
                obj.SetMovingVector(Vector3.back * 20f);

                obj.PlayAnimation("Run");
            }
        }
    }
}
