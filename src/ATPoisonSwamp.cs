/*
 * Sets up a poison attack for a swamp object and applies it as damage over time to characters in
 * range. SetupActionsOnce builds one Poison action from the object's own range, attack, duration
 * and cool time, and adds it to the action pool. Each time Poison runs, it reduces the damage for
 * each character target by that target's poison-reduction buff, then starts the damage over time
 * if anything is left.
 */
using UnityEngine;
using System.Collections.Generic;
using Tangent.Game;

public class ATPoisonSwamp : ATInGameObjectAbility
{
    Poison m_attack;

    protected override void SetupActionsOnce()
    {
        m_attack = new Poison();
        Tangent.Game.InGameObject.Parameter param = GetParameter();

        m_attack.SetRange(GetRange());
        m_attack.SetMainValue(GetAttack());
        // The action itself has no cooldown, so the pool can run it whenever its trigger passes,
        // and the trigger always passes.
        m_attack.SetCoolTime(0f);
        // The object's duration becomes the length of the damage over time, and its cool time
        // becomes the gap between ticks.
        m_attack.SetDotDamageValues(GetDuration(), GetCoolTime());

        AddToActionPool(m_attack);
    }

    class Poison : AIAction
    {
        float m_dotDamageDuration;
        float m_dotDamageRepeatingTime;

        protected override bool CheckExecutionTrigger()
        {
            return true;
        }

        protected override void OnExecution()
        {
			List<Tangent.Game.InGameObject> targets = GetTargetEnemies();
            for (int i = 0; i < targets.Count; ++i)
			{
                ATInGameObject t = (ATInGameObject)targets[i];
                if (t is ATCharacter)
				{
                    // Worked example: a main value of 10 and a reduction buff of 3 gives 7 per
                    // tick; a buff of 15 is clamped to 0, and no damage over time starts.
                    float damage = GetMainValue();

                    ATInGameObjectAbility io = (ATInGameObjectAbility)t;
                    if (io)
                        damage = Mathf.Max(0f, damage - io.GetBaseBuffValue(ItemTableMgr.Ability_Effect.AddReducePoisonDamage, damage, true));

					if (damage > 0) ((ATCharacter)t).DotDamage(m_dotDamageDuration, m_dotDamageRepeatingTime, damage);
                }
            }
        }

        public void SetDotDamageValues(float d, float t)
        {
            // These values are only stored here and passed to DotDamage on each hit.
            m_dotDamageDuration = d;
            m_dotDamageRepeatingTime = t;
        }
    }

}
