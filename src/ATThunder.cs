/*
 * Runs a thunder object that stays just ahead of the main runner and hurts hostile runners that
 * enter its trigger. MyAI starts itself on init and moves the owner each update, keeping the
 * owner's x, y and direction. A separate timer plays the "Attack" animation after 1.5 seconds.
 * Unity's OnTriggerEnter on the object is passed to the AI, which damages only hostile
 * TomRunnerController targets.
 */
using UnityEngine;
using Tangent.Game;

public class ATThunder : ATInGameObject
{
    int groupId;
    MyAI m_ai = new MyAI();
    protected override void SetupActionsOnce()
    {
        AddToActionPool(new SimpleLocomotion());
        AddToActionPool(m_ai);

        // The AI is set to run for 2 seconds, which covers the 1.5-second attack animation timer
        // below.
        m_ai.SetExecutionTime(2f);
        AddToActionPool(new TimerAction(1.5f, (cause) =>{
            PlayAnimation("Attack");
        }, true));
    }

    void OnTriggerEnter(Collider other)
    {
        m_ai.OnTriggerEnter(other);
    }

    public class MyAI : IGOAction
    {
        protected override void OnExecution()
        {
            
        }

        protected override void OnInit()
        {
            // Calls Execute at init so that OnUpdate starts driving the position without waiting
            // for a trigger.
            Execute();
        }

        protected override void OnUpdate() {
            float elapsedTime = GetElapsedTime();
            InGameObject owner = GetOwner();
            Vector3 pos = owner.GetPosition();
            Vector3 dir = owner.GetDirection();
            Vector3 up = Vector3.up;

            TomInGameManager ingame = (TomInGameManager)InGameManager.Instance;
            TomRunnerController runner = ingame.GetMainCharacter();
            // Only z is overridden: the thunder stays 0.5 units ahead of the runner, so it moves
            // along with the runner instead of being passed.
            pos.z = runner.GetPosition().z + 0.5f;

            owner.SetPosition(pos, dir, up);
        }

        protected override void OnExecutionCompletion(bool canceled)
        {
            
        }

        public void OnTriggerEnter(Collider other)
        {
            InGameObject igo = other.GetComponentInParent<InGameObject>();

            // Colliders without an InGameObject parent are ignored.
            if (igo == null) return;

            if (BattleManager.Instance.IsHostile(GetOwner(), igo))
            {
                TomRunnerController runner = igo as TomRunnerController;
                if (runner != null)
                {
                    // Only runners are damaged; other hostile objects that enter the trigger are
                    // ignored.
                    runner.GetDamagedBy(GetOwner());
                }
            }
        }
    }
}
