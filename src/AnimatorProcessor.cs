/*
 * Turns mouse taps and drags on a character into reaction animations, and handles look-at timing
 * and animator root motion for that character. Init must run first. It registers this component as
 * the static Instance used by the static queries, finds the parent InGameObject that actually
 * plays the animations, and caches bone transforms by name. Update reads the mouse each frame,
 * hit-tests the cached bones through Util.CheckMouseOn, and sets interactionEndTime, which
 * IsDoingInteraction compares with Time.time. LookAt and Cancel set a time window that LateUpdate
 * turns into a 0..1 weight, and OnAnimatorMove passes animator deltas on to the parent object as
 * position changes.
 */
using UnityEngine;
using Tangent.Game;

public class AnimatorProcessor : MonoBehaviour {	//기본 동작에 대한 설정을 여기서 한다.
	private Transform neck;
    private Transform belly;
    private Transform head;
    private Transform lfoot;
    private Transform rfoot;
    private InGameObject m_character;
    private Animator animator;

    /// <summary>
    /// Only the most recently initialised component is reachable here; IsDoingUnstoppableAnimation
    /// and IsDoingInteraction return false while it is null.
    /// </summary>
    private static AnimatorProcessor Instance;

    public void Init()
	{
        Instance = this;

        m_character = GetComponentInParent<InGameObject>();
        // A bone that is not found leaves its field null; head and neck are null-checked before
        // use, while lfoot, rfoot and belly are used directly in Update.
        neck = Radical.FindChildIncludingDeactivated(transform, "Bip001 Head");
        belly = Radical.FindChildIncludingDeactivated(transform, "Bip001 Spine1");
        head = Radical.FindChildIncludingDeactivated(transform, "Bip001 HeadNub");
        lfoot = Radical.FindChildIncludingDeactivated(transform, "Bip001 L Foot");
        rfoot = Radical.FindChildIncludingDeactivated(transform, "Bip001 R Foot");
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// headhitTime is the time of the latest head tap and headhitCount the number of taps in the
    /// current streak; Update zeroes both once 2 seconds pass with no tap.
    /// </summary>
    private float headhitTime = 0f;
    private float headhitCount = 0f;

    /// <summary>
    /// Static, so one flag covers every AnimatorProcessor; while it is false, Update skips all
    /// input handling.
    /// </summary>
    private static bool interactionEnabled = true;
    public static void SetInteractionEnable(bool on) {
        interactionEnabled = on;
        // Turning interaction off also clears the look-at window, the drag state and the head-tap
        // streak on the registered Instance.
        if(on == false) {
            if (Instance != null) {
                Instance.Cancel();
                Instance.dragging = false;
                Instance.headhitTime = 0f;
                Instance.headhitCount = 0f;
            }
        }
    }

    /// <summary>
    /// clickedPos is the press position used to tell a tap from a drag; purring records that "purr"
    /// was started, so it is played once and later replaced by "idle1".
    /// </summary>
    private float draggingStartTime = 0f;
    private bool dragging = false;
    private Vector3 clickedPos;
    private bool purring = false;

    private void PlayAnimation(string name, float transitionDuration) {
        m_character.PlayAnimation(name);
    }

    /// <summary>
    /// Only "knockdown" counts as unstoppable; while it plays, Update ignores taps and drags.
    /// </summary>
    public static bool IsDoingUnstoppableAnimation() {
        if(Instance != null) {
            string unstoppableAnimation = "knockdown";
            return Instance.m_character.IsAnimating(unstoppableAnimation);
        }
        return false;
    }

    /// <summary>
    /// True until interactionEndTime, which each reaction sets 1 second ahead, or 5 seconds ahead
    /// for knockdown.
    /// </summary>
    public static bool IsDoingInteraction() {
        if (Instance != null) {
            return Instance.interactionEndTime > Time.time;
        }
        return false;
    }

    private float interactionEndTime = 0f;

    void Update() {

        // reset headhit time
        if(Time.time - headhitTime > 2f) {
            headhitTime = 0f;
            headhitCount = 0f;
        }

        if (interactionEnabled) {

            if (Input.GetMouseButtonDown(0)) {
                clickedPos = Input.mousePosition;
            }

            // There are two states: dragging / not dragging
            if (Input.GetMouseButton(0)) {

                // mouse start to drag
                if (dragging == false && Vector3.Distance(clickedPos, Input.mousePosition) > (Screen.dpi * 0.1f)) {
                    draggingStartTime = Time.time;
                    dragging = true;
                }
            } else {
                dragging = false;
            }

            int targetingUIID = 0;

            if(IsDoingUnstoppableAnimation() == false) {
                // upup
                if (Input.GetMouseButtonUp(0) && !dragging) {
                    float transitionDuration = 0.1f;
                    
                    if(head != null && Util.CheckMouseOn(head.position, 0.3f)) {
                        headhitCount++;
                        headhitTime = Time.time;
                        // headhitCount is raised before this test, so the sixth head tap in a
                        // streak plays knockdown, and taps one to five play headhit.
                        if (headhitCount > 5f) {
                            PlayAnimation("knockdown", transitionDuration);
                            interactionEndTime = Time.time + 5f;
                        } else {
                            PlayAnimation("headhit", transitionDuration);
                            interactionEndTime = Time.time + 1f;
                        }
                    } else if (Util.CheckMouseOn(lfoot.position, 0.3f)) {
                        PlayAnimation ("leghit", transitionDuration);
                        interactionEndTime = Time.time + 1f;
                    } else if (Util.CheckMouseOn(rfoot.position, 0.3f)) {
                        PlayAnimation ("leghit", transitionDuration);
                        interactionEndTime = Time.time + 1f;
                    } else if (Util.CheckMouseOn(belly.position, 0.3f)) {
                        PlayAnimation ("shyness", transitionDuration);
                        interactionEndTime = Time.time + 1f;
                    }
                }

                // draggingggg
                if (dragging && Time.time - draggingStartTime > 0.5f) {
                    if (Util.CheckMouseOn(belly.position, 0.5f) && !purring) {
                        purring = true;
                        PlayAnimation ("purr", 0.2f);
                        interactionEndTime = Time.time + 1f;
                    }
                } else if (purring) {
                    purring = false;
                    PlayAnimation ("idle1", 0.2f);
                }
            }
        }
    }
    
    /// <summary>
    /// If the weight is zero, the current point snaps to the new target and the blend-in restarts;
    /// otherwise only the target and end time change, and LateUpdate glides curLookAtPosition
    /// toward the new point. prevRot stores the neck rotation at call time.
    /// </summary>
    public void LookAt(Vector3 p, float duration) {
        
        targetLookAtPosition = p;
        
        bool wasEnabled = weight > 0f;
        if(wasEnabled == false) {
            curLookAtPosition = targetLookAtPosition;
            lookAtStartTime = Time.time;
        }
        lookAtEndTime = Time.time + duration;
        if(neck != null) {
            prevRot = neck.rotation;
        }
        
    }

    /// <summary>
    /// With both times at 0, LateUpdate drives the weight to 0 on its next run, once Time.time is
    /// past blendDuration.
    /// </summary>
    public void Cancel() {
        lookAtStartTime = 0f;
        lookAtEndTime = 0f;
    }

    void OnAnimatorIK(int layerIndex)  {
	}

    /// <summary>
    /// The same 0.5 s is used for both the fade-in after lookAtStartTime and the fade-out before
    /// lookAtEndTime.
    /// </summary>
    private readonly float blendDuration = 0.5f;
    private float lookAtEndTime = 0f;
    private float lookAtStartTime = 0f;

    private Vector3 curLookAtPosition;
    private Vector3 targetLookAtPosition;

    private float weight;
    private Quaternion prevRot;

    void LateUpdate() {

        if(neck != null) {
            // blending time
            if(Time.time < lookAtStartTime + blendDuration) {
                weight = Mathf.Lerp(0f, 1f, (Time.time - lookAtStartTime) / blendDuration);

            } else if(Time.time < lookAtEndTime) {
                weight = Mathf.Lerp(0f, 1f, (lookAtEndTime - Time.time) / blendDuration);
                prevRot = neck.rotation;
            } else {
                weight = 0f;
            }

            // The look-at point moves at most 8 units per second toward the target.
            curLookAtPosition = Vector3.MoveTowards(curLookAtPosition, targetLookAtPosition, Time.deltaTime * 8f);

            if (weight > 0f) {
            }
        }
    }

    private void OnAnimatorMove() {
        if (animator && animator.deltaPosition != Vector3.zero) {

            Vector3 movement = animator.deltaPosition;
            // In the character's local space, z is motion along its forward axis; z is tripled.
            // Any frame whose local z ends up positive is dropped whole, so a delta of (0,0,0.1)
            // is ignored, while (0.02,0,-0.1) becomes (0.02,0,-0.3) and is added to the current
            // position.
            movement = m_character.transform.InverseTransformVector(movement);
            float animRatio = 3f;
            movement.z *= (1f * animRatio);

            if(movement.z > 0f) {   // don't allow moving inverted direction
                return;
            }

            m_character.SetPosition(m_character.GetPosition() + movement, Vector3.forward, Vector3.up);
        }
    }

    /// <summary>
    /// Animation events on this object are passed straight to the parent InGameObject.
    /// </summary>
    public void Anim_AttackCallback(int index) {
        m_character.Anim_AttackCallback(index);
    }

    public void Anim_FootstepCallback(int index) {
        m_character.Anim_FootstepCallback(index);
    }

    public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, Vector3 positionXYZWeight, float rotationWeight, float startNormalizedTime, float targetNormalizedTime) {
        if (animator) {
            animator.MatchTarget(matchPosition, matchRotation, targetBodyPart, new MatchTargetWeightMask(positionXYZWeight, rotationWeight), startNormalizedTime, targetNormalizedTime);
        }
    }

    /// <summary>
    /// Matches the root to pos across the whole clip (normalized time 0 to 1); the rotation weight
    /// is 0, so only the position is matched.
    /// </summary>
    public void MatchTargetMove(Vector3 pos) {
        MatchTarget(pos, Quaternion.identity, AvatarTarget.Root, Vector3.one, 0f, 0f, 1f);
    }
}
