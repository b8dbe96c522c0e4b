/*
 * Drives a character skill as a staged timeline on top of IGOAction. ExcuteSkill resets the stage
 * clocks, calls StartSkill to set up the owner character, then calls Execute. Each OnUpdate may
 * fire OnRepeat and cancels the skill once IsFinish(30f) reports true; otherwise it advances
 * ExcuteSkillFlow. The flow moves skillState from StartSkill to ActiveSkill, from ActiveSkillEnd
 * through EndSkill to FinishSkill, and then cancels. A start or end time of 0 skips that stage's
 * wait, while -1 holds the stage.
 */
using UnityEngine;

namespace Tangent.Game
{
    public abstract class Skill : IGOAction
    {
        protected TomRunnerController OwnerCharacter;

        protected SkillState skillState = SkillState.StartSkill;


        private float m_startExecutetime = 0;

        private float m_activeExecutetime = 0;

        private float m_endExecutetime = 0;

        private float m_repeatingTimeGap = 0;

        private float m_repeatingTimer = 0;

        protected float m_startExecuteplaytime = 0;

        protected float m_activeExecuteplaytime = 0;

        protected float m_endExcutePlaytime = 0;



        /// <summary>
        /// Must run before ExcuteSkillFlow uses OwnerCharacter; the cast requires the owner to be a
        /// TomRunnerController.
        /// </summary>
        public virtual void StartSkill()
        {
            OwnerCharacter = (TomRunnerController)GetOwner();

            skillState = SkillState.StartSkill;

            OwnerCharacter.DetachPrachute();

            // With a zero start time the character isn't stopped or locked here, since the flow
            // leaves StartSkill on its first frame.
            if (m_startExecutetime != 0)
            {
                OwnerCharacter.SetSpeed(0, 0);
                OwnerCharacter.SetControllable(false);
                OwnerCharacter.SetVulnerable(false);
                OwnerCharacter.PlayAnimation("StartSkill", 0.2f);
            }

            OwnerCharacter.CheckInvincibleState();

            bool bBlowup = DynamicPlatform.Instance.Blowup(GetOwner().transform.position, 15f, 50000.0f);

            if(bBlowup == true)
            {
                RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.Effect, "Crush_Object");
            }
        }

        public virtual void EndSkill()
        {
            // A zero end time finishes immediately instead of entering EndSkill and playing its
            // animation.
            if (m_endExecutetime == 0)
                FinishSkill();
            else
            {
                skillState = SkillState.EndSkill;
                OwnerCharacter.StopRunning();
                OwnerCharacter.PlayAnimation("EndSkill", 0.2f);
            }
        }

        public virtual void FinishSkill()
        {
            skillState = SkillState.FinishSkill;
            OwnerCharacter.StartNormalRunning();
            OwnerCharacter.SetControllable(true);
            // Restores control and sets a bump-invincible time of 2f after the skill; the next
            // flow update sees FinishSkill and cancels.
            OwnerCharacter.SetBumpInvincibleTime(2f);

            OwnerCharacter.CheckInvincibleState();
        }

        public void SetStartExecuteTime(float t)
        {
            m_startExecutetime = t;
        }

        public void SetEndExecuteTime(float t)
        {
            m_endExecutetime = t;
        }
        protected override void OnUpdate()
        {
            if (m_repeatingTimeGap != 0)
            {
                // Example: a gap of 0.5 starts the timer at 0.5; once accumulated deltaTime drops
                // it below 0, the gap is added back and OnRepeat fires, at most once per frame.
                m_repeatingTimer -= TimeManager.deltaTime;

                if (m_repeatingTimer < 0)
                {
                    m_repeatingTimer += m_repeatingTimeGap;

                    OnRepeat();
                }
            }

            if ((BattleManager.Instance as ATBattleManager).IsFinish(30f))
            {
                Cancel();
                return;
            }

            ExcuteSkillFlow();
        }


        public void SetRepeatingTimeGap(float t)
        {
            m_repeatingTimeGap = t;
            m_repeatingTimer = t;
        }

        public override void SetExecutionTime(float t)
        {
            base.SetExecutionTime(t);
        }
      

        public void SetExecutionActiveSkillTime(float t)
        {
            // The base execution time is made unlimited, so the skill's own stage timer
            // m_activeExecutetime decides when it ends.
            SetExecutionTimeAsUnlimited();
            m_activeExecutetime = t;
        }
    
        protected virtual void OnRepeat()
        {
         
        }

        protected override void OnInit()
        {
            base.OnInit();
        }


        public bool IsExecutable()
        {
            // All three must hold: cooldown ready, charging meter at least 1.0, and owner alive.
            return CheckCoolTime() && ((TomInGameManager)InGameManager.Instance).GetCharacterChargingMeter() >= 1.0f && !GetOwner().IsDead(); 
        }
        protected override void OnExecution()
        {
          
        }

        public void ExcuteSkill()
        {
            m_startExecuteplaytime = 0f;
            m_activeExecuteplaytime = 0f;
            m_endExcutePlaytime = 0f;

            // StartSkill comes before Execute so OwnerCharacter and skillState are set when
            // updates begin.
            StartSkill();
            Execute();
        }

        public bool IsStartSkill()
        {
            return skillState == SkillState.StartSkill;
        }

        protected void ExcuteSkillFlow()
        {
            if (OwnerCharacter != null)
            {
                // Control is withheld only while the state is StartSkill.
                OwnerCharacter.SetControllable((skillState == SkillState.StartSkill) == false);
                OwnerCharacter.CheckInvincibleState();
            }

            switch (skillState)
            {
                case SkillState.StartSkill:
                    {
                        if (m_startExecutetime != -1)
                        {
                            // The check precedes the increment. With a start time of 0.5 and
                            // 0.2-second frames, play time reads 0, 0.2, 0.4, 0.6, so the switch
                            // happens on the fourth frame. A value of -1 skips both, holding this
                            // stage.
                            if (m_startExecuteplaytime >= m_startExecutetime || m_startExecutetime == 0)
                            {
                                skillState = SkillState.ActiveSkill;
                                OnExecution();
                            }

                            m_startExecuteplaytime += Time.deltaTime;
                        }
                    }
                    break;
                case SkillState.ActiveSkillEnd:
                    {
                        // Same check-then-add order as the start stage; reaching
                        // m_activeExecutetime calls EndSkill, which either finishes at once or
                        // enters EndSkill.
                        if (m_activeExecuteplaytime >= m_activeExecutetime)
                        {
                            EndSkill();
                        }

                        m_activeExecuteplaytime += Time.deltaTime;
                    }
                    break;
                case SkillState.EndSkill:
                    {
                        if (m_endExecutetime != -1)
                        {
                            if (m_endExcutePlaytime >= m_endExecutetime || m_endExecutetime == 0)
                            {
                                FinishSkill();
                            }
                            m_endExcutePlaytime += Time.deltaTime;
                        }
                    }
                    break;
                case SkillState.FinishSkill:
                    {
                        // FinishSkill sets this state, so the flow cancels the skill on the
                        // following update.
                        Cancel();
                    }
                    break;
                default:
                    break;
            }
        }

        protected void SetSkillState()
        {
        }

        protected enum SkillState
        {
            StartSkill,
            ActiveSkill,
            ActiveSkillEnd,
            EndSkill,
            FinishSkill,
        }
    }
}
