/*
 * Deals damage over time to a runner. StartDotDamage tints the runner green and deals the first
 * tick at once; later ticks come through OnRepeat. Each tick cancels the skill if the runner is
 * invincible or dead. On completion or cancel, the tint goes back to white.
 */
using UnityEngine;

namespace Tangent.Game {
    internal class DotDamage : Skill {

        protected override void OnRepeat()
        {
            TomRunnerController target = GetOwner() as TomRunnerController;

            if (target.isInvincible || target.IsDead())
            {
                Cancel();
            }
            else
            {
                DoDamage(target, GetMainValue());
            }
        }

        public void StartDotDamage()
        {
            TomRunnerController target = GetOwner() as TomRunnerController;

            if (target.isInvincible || target.IsDead())
            {
                Cancel();
            }
            else if (target.GetColor() != Color.green)
            {
                // The -1 duration is the value used here to start the tint; completion resets it
                // to white.
                target.SetColor(Color.green, -1f);
                OnRepeat();
            }
        }

        protected override void OnExecution()
        {
            base.OnExecution();
        }

        protected override void OnExecutionCompletion(bool canceled)
        {
            TomRunnerController owner = GetOwner() as TomRunnerController;

            if (owner)
            {
                owner.SetColor(Color.white, 0f);
            }
        }
    }
}
