/*
 * Defines the parameter set for the Finn runner, whose skill attaches the weapon, turns on radial
 * blur and takes over the camera. GetSkill builds the skill with a 2-second start time, range 5
 * and the given value and active time. On its first active execution, the skill returns to normal
 * running, gives the camera back and plays "ActiveSkill". Each update applies normal damage.
 * FinishSkill, called on completion, turns off the blur and detaches the weapon.
 */
using UnityEngine;
using Tangent.Game;

public class FinnParameter : TomRunnerController.Parameter
{
    public override Skill GetSkill(float value, float time)
    {
        Skill skill = new FinnSkill();
        // The start execution time is 2 seconds, and the end execution time is 0.
        skill.SetStartExecuteTime(2f);
        skill.SetEndExecuteTime(0f);
        skill.SetRange(5f);
        skill.SetMainValue(value);
        skill.SetExecutionActiveSkillTime(time);

        return skill;
    }

    class FinnSkill : Skill
    {
        protected override bool CheckExecutionTrigger()
        {
            return false;
        }

        public override void StartSkill()
        {
            base.StartSkill();
            ATEffectAnimator.RadialBlur(true);
            // The weapon is attached to the "Dummy001" node and the camera follows the "Dummy_cam"
            // child for the length of the skill.
            OwnerCharacter.Attach(OwnerCharacter.GetWeapon(), "Dummy001",false);
            TomInGameCamera.Instance.SetCameraTransformOverride(Radical.FindChildIncludingDeactivated(OwnerCharacter.transform, "Dummy_cam"), false, 1f , false);
        }

        public override void FinishSkill()
        {
            base.FinishSkill();

            ATEffectAnimator.RadialBlur(false);
            OwnerCharacter.Detach(OwnerCharacter.GetWeapon());
        }

        protected override void OnExecution()
        {
            // Only the first execution in the ActiveSkill state does anything; setting
            // ActiveSkillEnd below makes later calls return here.
            if (skillState != SkillState.ActiveSkill) return;

            base.OnExecution();

            ATEffectAnimator.RadialBlur(true);
            OwnerCharacter.StartNormalRunning();
            // The camera takes 0.5 seconds to return from the Dummy_cam override.
            TomInGameCamera.Instance.RestoreCameraTransformOverride(0.5f);
            
            OwnerCharacter.PlayAnimation("ActiveSkill",0.2f,float.NegativeInfinity,-1);
            skillState = SkillState.ActiveSkillEnd;
        }

        protected override void OnExecutionCompletion(bool canceled)
        {
            FinishSkill();
        }
        
        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Damage is applied on every update, both before and after the active phase.
            ApplyNormalDamage();
        }
    }

}
