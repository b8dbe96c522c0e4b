/*
 * Moves its owner in one of two ways. For an object or position target, OnExecution starts a
 * DOTween tween of the owner's position to the target over the execution time. Otherwise, each
 * locomotion update moves the owner by the forwarding vector set with SetMovingVector and turns it
 * toward the target direction. Stop pauses any running tween.
 */
using DG.Tweening;
using UnityEngine;

namespace Tangent.Game {
    internal class DoTweenLocomotion : Locomotion {
        Tweener m_tweener;

        protected override void OnExecution()
        {
            // Other target types start no tween and rely only on UpdateLocomotion.
            if (m_targetType == TARGET_TYPE.OBJECT || m_targetType == TARGET_TYPE.POSITION)
            {
                m_tweener = DOTween.To(
                    () => { return GetOwner().GetPosition(); },
                    x => {
                        // The direction is kept and only the position is tweened.
                        GetOwner().SetPosition(x, GetOwner().GetDirection(), Vector3.up); },
                    GetTargetPosition(), GetExecutionTime());
            }
        }

        public void Move(Vector3[] waypoints, float[] durations)
        {

        }

        public override void SetMovingVector(Vector3 d)
        {
            m_forwardingVector = d;
        }

        public override void Stop()
        {
            base.Stop();
            // The tween is paused, not killed.
            if (m_tweener != null) m_tweener.Pause();
        }

        protected override void UpdateLocomotion() {
            // A zero forwarding vector means the owner is not moving, so its position and
            // direction stay unchanged.
            if (m_forwardingVector == Vector3.zero) return;

            Vector3 pos = GetOwner().GetPosition() + m_forwardingVector * TimeManager.deltaTime;
            Vector3 oldDir = GetOwner().GetDirection();
            // Turns at most m_rotSpeed * deltaTime radians per frame, with no change in vector
            // length.
            Vector3 newDir = Vector3.RotateTowards(oldDir, m_targetDir, m_rotSpeed * TimeManager.deltaTime, 0f);
            GetOwner().SetPosition(pos, newDir, Vector3.up);
        }
    }
}
