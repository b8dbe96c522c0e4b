/*
 * Moves a two-level camera rig each frame: a base transform placed in world space, and a child
 * camera whose local pose comes from the active view preset. View changes go through
 * ViewInterpolator, which carries the base world pose and a look-at offset, and
 * TransformInterpolator, which carries the camera's local pose. Both are added to the actor's
 * action pool in SetupActionsOnce, and they must exist before LateUpdate, SetView or the override
 * methods run. Each LateUpdate builds a target base pose from one of three sources: the followed
 * object, a cutscene variant, or an override transform. It feeds that pose to the view blend and
 * then applies both blends. Float interpolators tween field of view and several image effects
 * found under the camera.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Tangent.Game;


public class TomInGameCamera : Actor {
    /// <summary>
    /// Presets read by SetView; WIDEBACK has no case there, so SetView(WIDEBACK) leaves a zero
    /// look-at offset, zero local position and identity rotation.
    /// </summary>
    public enum VIEW {
        NORMAL,
        TOPDOWN,
        BACK,
        WIDEBACK,
        SLOPE,
        STARTRUNNINGCUTSCENE,
    }
    /// <summary>
    /// Fraction of the target's x that the camera follows sideways in battle mode; outside battle
    /// 0.8 is used, so a target at x = 2 puts cameraX at 0.4 in battle and 1.6 otherwise.
    /// </summary>
    public static readonly float m_battleCameraFollowingFactor = 0.2f;
    /// <summary>
    /// Assigned in Awake, so it refers to whichever camera awoke last.
    /// </summary>
    public static TomInGameCamera Instance;
    public Transform m_cameraBase;
    public Camera m_camera;

    /// <summary>
    /// LateUpdate returns at once while this is null; it is set through SetTarget or Init.
    /// </summary>
    private InGameObject m_target;
    

    /// <summary>
    /// Constructed here but added to the action pool in SetupActionsOnce, next to the view and
    /// local-pose interpolators.
    /// </summary>
    FOVInterpolator       m_fovInterpolator     = new FOVInterpolator();
    BlurInterpolator      m_blurInterpolator    = new BlurInterpolator();
    BloomInterpolator     m_bloomInterpolator   = new BloomInterpolator();
    TwirlInterpolator     m_twirl               = new TwirlInterpolator();

    /// <summary>
    /// cameraY is the smoothed height and cameraX the lateral offset, both measured along the
    /// in-game up and right axes; Init resets both to zero.
    /// </summary>
    float cameraY;
    float cameraX;

    /// <summary>
    /// Copied from the view blend's target offset every LateUpdate, and passed as the starting
    /// offset when an override transform is set.
    /// </summary>
    private Vector3 m_currentCameraTargetOffset;
    VIEW curView;

    /// <summary>
    /// Set to 0.1 seconds each frame the tunnel or fence condition holds, and counted down by
    /// deltaTime otherwise.
    /// </summary>
    float tunnelViewTimer;
    int viewType;//0.normal, 1.left, 2.center, 3.right

    /// <summary>
    /// While m_followingTransformTarget is non-null, LateUpdate stops following m_target and uses
    /// either the cutscene path or this transform's pose; the inverse offset and rotation below are
    /// recomputed each frame.
    /// </summary>
    Transform m_followingTransformTarget;
    bool      m_useFollowingTransformForward;
    bool      m_useFollowingTransformCutScene;
    Vector3   m_followingTransformTargetInverseOffset;
    Quaternion m_followingTransformTargetInverseRot;

    /// <summary>
    /// Chosen in SetMode; SetDefaultView and RestoreCameraTransformOverride return to it.
    /// </summary>
    VIEW m_currentModeDefaultView;

    UnityStandardAssets.ImageEffects.SepiaTone m_sepiaTone;
    /// <summary>
    /// Battle mode is inferred from the default view, so only SetMode(BATTLE) switches it on.
    /// </summary>
    bool m_battleMode { get { return m_currentModeDefaultView == VIEW.TOPDOWN; } }

    /// <summary>
    /// m_viewInterpolator and m_cameraLocalInterpolator stay null until this runs, and SetView,
    /// LateUpdate and the override methods all dereference them.
    /// </summary>
    protected override void SetupActionsOnce()
    {
        m_viewInterpolator          = (ViewInterpolator)          AddToActionPool(new ViewInterpolator());
        m_cameraLocalInterpolator   = (TransformInterpolator)     AddToActionPool(new TransformInterpolator());
        AddToActionPool(m_fovInterpolator);
        AddToActionPool(m_blurInterpolator);
        AddToActionPool(m_bloomInterpolator);
        AddToActionPool(m_twirl);
    }

    protected void Awake()
    {
        Instance = this;
        // Replaces any Camera assigned in the inspector with the first one found on this object or
        // its children.
        m_camera = GetComponentInChildren<Camera>();
    }

    protected override void OnInitialization()
    {
        m_sepiaTone = GetComponentInChildren<UnityStandardAssets.ImageEffects.SepiaTone>();
    }

    /// <summary>
    /// Restarts the view blend from the rig's current world pose and offset; because Set makes
    /// start and target equal, the base only moves once LateUpdate feeds the override pose through
    /// UpdateTarget, blending over transitionDuration.
    /// </summary>
    public void SetCameraTransformOverride(Transform target, bool useForward = true, float transitionDuration = 1f, bool cutscene = false)
    {
        m_useFollowingTransformForward  = useForward;
        m_followingTransformTarget      = target;
        m_useFollowingTransformCutScene = cutscene;

        m_viewInterpolator.Set(transitionDuration, m_cameraBase.position, m_cameraBase.rotation, m_currentCameraTargetOffset);  
    }
    
    public void RestoreCameraTransformOverride(float transitionDuration = 0.5f)
    {
        // LateUpdate tests this field for null to go back to following m_target; SetDefaultView
        // then blends from wherever the override left the rig.
        m_followingTransformTarget  = null;

        SetDefaultView(transitionDuration);
    }

    public void SetDefaultView(float t)
    {
        SetView(m_currentModeDefaultView, t);
    }

    /// <summary>
    /// Each frame computes a target base pose, hands it to m_viewInterpolator, then writes the
    /// blended base pose and the child camera's blended local pose.
    /// </summary>
    public void LateUpdate () {

        if(m_target == null)
        {
            return;
        }

        // Uses the target offset rather than a blended one, so the look-at point moves to a new
        // preset's offset at once while position and rotation still blend.
        m_currentCameraTargetOffset = m_viewInterpolator.GetTargetOffset();

        // Explicit cast: if the active manager is not a TomInGameManager this throws
        // InvalidCastException.
        var ingameManager = (TomInGameManager)InGameManager.Instance;

        Vector3 targetPositionWithOffset;
        Quaternion targetRotationWithOffset;

        if (m_followingTransformTarget == null)
        {
            float delta               = Time.deltaTime;
            Vector3 targetPosition     = m_target.GetPosition();
            if (m_battleMode)
            {
                cameraX                = targetPosition.x * m_battleCameraFollowingFactor;
            }
            else
            {
                cameraX                = targetPosition.x * 0.8f;
            }
            // Defaults to the current height, so a branch that sets nothing leaves cameraY where
            // it is.
            var newPosition            = cameraY;

            // Base rate in units per second before scaling by runner.speedRatio; the branches
            // below raise it to 10 or 100 to catch up faster.
            var camSpeed               = 5f;

            // 'as' gives null for non-runner targets, which skip to the else branch and snap
            // cameraY straight to the target height.
            var runner                 = m_target as TomRunnerController;
            Vector3 fw                 = ingameManager.GetInGameForward();

            //Camera height transition
            if(runner)
            {
                // Pogo aims at the target y lowered by sphereRadius at speed 100, so the height
                // follows almost immediately.
                if ( runner.IsPogo ())
                {
                    camSpeed    = 100f;
                    newPosition = targetPosition.y - TomRunnerController.sphereRadius;
                    runner.CheckBlurState();
                }
                else
                {
                    // When not going down: grounded follows y at speed 10, MAX moving type and
                    // non-SHOES jumps aim sphereRadius lower at speed 100, and a SHOES jump
                    // follows y at the base speed of 5.
                    if(!runner.isGoingDown)
                    {
                        TomRunnerController.JUMPTYPE curJumpType = runner.GetJumpType();
                        if(runner.isGrounded)
                        {
                            camSpeed = 10f;
                            newPosition = targetPosition.y;
                        }
                        else
                        {
                            if(runner.m_movingType == TomRunnerController.MOVING_TYPE.MAX)
                            {
                                camSpeed = 100f;
                                newPosition = targetPosition.y - TomRunnerController.sphereRadius;
                            }
                            else
                            if(curJumpType == TomRunnerController.JUMPTYPE.SHOES)
                            {
                                newPosition = targetPosition.y;
                            }
                            else
                            {
                                camSpeed = 100f;
                                newPosition = targetPosition.y - TomRunnerController.sphereRadius;
                            }
                        }
                    }
                    else
                    {
                        // While going down the camera only follows when it is above the target, so
                        // it drops with a fall but otherwise holds its height.
                        if(cameraY > targetPosition.y)
                        {
                            camSpeed = 100f;
                            newPosition  = targetPosition.y;
                        }
                    }
                }
                // Example: delta 0.02, camSpeed 10 and speedRatio 1 let cameraY move at most 0.2
                // toward newPosition this frame; MoveTowards never overshoots.
                cameraY = Mathf.MoveTowards(cameraY, newPosition, delta * camSpeed * runner.speedRatio);

                DynamicPlatform instance = DynamicPlatform.Instance;
                // Looks up the platform object one unit ahead of the target along z.
                PlatformBuilder.PlatformObject platformObject = instance.GetPlatformObject(targetPosition.z + 1f);
                
                PlatformNode platformNode = runner.GetPlatform();
                if(platformNode != null)
                {
                    bool isTunnelMini = platformNode.name == "tunnel_mini";

                    // MAX moving type or pogo counts as normal ground, which excludes the fence
                    // handling below.
                    bool onNormalGround = runner.m_movingType == TomRunnerController.MOVING_TYPE.MAX || runner.IsPogo();

                    // True when any non-null object name on that platform contains "Fence",
                    // compared case-sensitively.
                    bool hasFence = platformObject != null && platformObject.m_objectsName != null && Array.Find(platformObject.m_objectsName, (string objectName) => objectName != null && objectName.Contains("Fence")) != null;

                    bool onGroundWithFence = !onNormalGround && (runner.isOnTheGround && hasFence);


                    int prevState = viewType;


                    // Lane choice below the shoes jump height from ingameSetting: x above 0.5 is
                    // right (3), below -0.5 is left (1), otherwise centre (2); for example x = 0.7
                    // gives 3.
                    if ((onGroundWithFence || isTunnelMini) && targetPosition.y < TomInGameManager.ingameSetting.shoesJumpHeight)
                    {
                        if(targetPosition.x > 0.5f)
                        {
                            viewType = 3;
                        }
                        else if(targetPosition.x < -0.5f)
                        {
                            viewType = 1;
                        }
                        else
                        {
                            viewType = 2;
                        }

                        tunnelViewTimer = 0.1f;
                    }
                    else
                    {
                        if(tunnelViewTimer > 0f)
                        {
                            tunnelViewTimer -= delta;

                            if(tunnelViewTimer <= 0f)
                            {
                                viewType = 0;
                            }
                        }

                        viewType = 0;
                    }

                    // Maps a changed viewType to a view name: 1 left tunnel, 2 centre tunnel, 3
                    // right tunnel, anything else the run view.
                    if(prevState != viewType)
                    {
                        string levelViewName = "";
                        switch (viewType)
                        {
                            case 1:
                                levelViewName = "LeftTunnelView";
                                break;
                            case 2:
                                levelViewName = "TunnelView";
                                break;
                            case 3:
                                levelViewName = "RightTunnelView";
                                break;
                            default:
                                levelViewName = "CameraRun";
                                break;
                        }
                    }
                }
            }
            else
            {
                cameraY = targetPosition.y;
            }

            Quaternion ingameRot = ingameManager.GetInGameRotation();
            Vector3 ingameForward = ingameManager.GetInGameForward();
            Vector3 ingameUp = ingameManager.GetInGameUp();
            Vector3 ingameRight = ingameManager.GetInGameRight();

            {
                // Camera position is the in-game centre plus cameraX along right and cameraY along
                // up; no forward term is added here, unlike the cutscene branch, which adds the
                // target's z.
                Vector3 targetPosition_ = ingameManager.GetInGameCenter() + ingameRight * cameraX * 1f + cameraY * ingameUp;
                targetPositionWithOffset = targetPosition_;

                // The look-at point is the in-game centre plus the view offset in the frame's
                // axes; with NORMAL's 100-unit forward offset it lies 100 units ahead, and
                // LookRotation aims at it from the camera position with in-game up.
                Vector3 targetForward = ingameManager.GetInGameCenter()
                    + ingameForward * m_currentCameraTargetOffset.z
                    + ingameUp * m_currentCameraTargetOffset.y
                    + ingameRight * m_currentCameraTargetOffset.x;
                targetRotationWithOffset = Quaternion.LookRotation(targetForward - targetPosition_, ingameUp);
            }

            m_viewInterpolator.UpdateTarget(targetPositionWithOffset, targetRotationWithOffset);
        }
        else if(m_useFollowingTransformCutScene)
        {
            Vector3 ingameForward   = ingameManager.GetInGameForward();
            Vector3 ingameUp        = ingameManager.GetInGameUp();
            Vector3 ingameRight     = ingameManager.GetInGameRight();

			// Same construction as the following path, but it adds the target's z along world
			// forward; it reuses the stored cameraX and cameraY, which this path does not update.
			Vector3 targetPosition  = ingameManager.GetInGameCenter() + Vector3.forward * m_target.GetPosition().z + ingameRight * cameraX * 1f + cameraY * ingameUp;
			targetPositionWithOffset = targetPosition;
			
			Vector3 targetForward   = ingameManager.GetInGameCenter()
			    + ingameForward * m_currentCameraTargetOffset.z
			    + ingameUp      * m_currentCameraTargetOffset.y
			    + ingameRight   * m_currentCameraTargetOffset.x;
			targetRotationWithOffset = Quaternion.LookRotation(targetForward - targetPosition, ingameUp);

            m_viewInterpolator.UpdateTarget(targetPositionWithOffset, targetRotationWithOffset);
        }
        else//use Following Transform
        {
            // Base position relative to the child camera, in the camera's local axes; applied in
            // the override transform's axes below, it places the base so that the camera's own
            // local offset is accounted for.
            m_followingTransformTargetInverseOffset = m_camera.transform .worldToLocalMatrix.MultiplyPoint(m_cameraBase.transform.position);
            // Rotation from camera to base, used to turn the override's axes into base axes so the
            // camera itself lines up with the override.
            m_followingTransformTargetInverseRot    = m_cameraBase.transform.rotation * Quaternion.Inverse(m_camera.transform.rotation);

            // For a backward view the offset's z is mirrored and the override's forward is negated
            // below, so the camera looks back along the transform.
            if(m_useFollowingTransformForward != true)
            {
                //facing back        
                m_followingTransformTargetInverseOffset.z   = -m_followingTransformTargetInverseOffset.z;
            }

            Vector3 forward = m_followingTransformTargetInverseRot *
                (m_useFollowingTransformForward ? m_followingTransformTarget.forward : -m_followingTransformTarget.forward);

            Vector3 up = m_followingTransformTargetInverseRot * (m_followingTransformTarget.up);
            targetPositionWithOffset = m_followingTransformTarget.transform.position + m_followingTransformTarget.TransformDirection(m_followingTransformTargetInverseOffset);

            targetRotationWithOffset = Quaternion.LookRotation(forward, up);

            m_viewInterpolator.UpdateTarget(targetPositionWithOffset, targetRotationWithOffset);
        }

        // Base world pose comes from the view blend, and the camera's local pose from the preset
        // blend.
        m_cameraBase.position = m_viewInterpolator.GetPos();
        m_cameraBase.rotation = m_viewInterpolator.GetRot();
        m_camera.transform.localPosition = m_cameraLocalInterpolator.GetPosition();
        m_camera.transform.localRotation = m_cameraLocalInterpolator.GetRotation();
    }

    /// <summary>
    /// Snaps the base onto the target with no rotation and resets height, lateral offset and tunnel
    /// timer.
    /// </summary>
    public void Init(InGameObject t)
    {
        SetTarget(t);
        if (m_cameraBase != null && m_target != null)
        {
            m_cameraBase.position = m_target.transform.position;
            m_cameraBase.rotation = Quaternion.identity;
        }
        cameraX = 0f;
        cameraY = 0f;

        tunnelViewTimer = 0f;
    }

    /// <summary>
    /// Also clears any override transform, so a new target always goes back to the following path.
    /// </summary>
    public void SetTarget(InGameObject t)
    {
        m_target                = t;
        m_followingTransformTarget = null;
    }

    public InGameObject GetTarget()
    {
        return m_target;
    }

    /// <summary>
    /// Each preset gives a look-at offset for the base, plus a local position and Euler rotation
    /// for the child camera. For example, TOPDOWN puts the camera 9.56 up and 6.8 back, tilted 35
    /// degrees, looking at a point 50 units ahead.
    /// </summary>
    public void SetView(VIEW v, float transitionDuration = 0f)
    {
        var rot    = Quaternion.identity;
        var pos    = new Vector3();
        var offset = Vector3.zero;

		switch (v)
        {
            case VIEW.NORMAL:
                offset = Vector3.forward * 100f;
                pos    = new Vector3(-0.05f, 5f, -6.5f);
                rot    = Quaternion.Euler(new Vector3(16, 1.3f, 0));
                break;
            case VIEW.TOPDOWN :
                offset = Vector3.forward * 50f;
                pos    = new Vector3(0.03f, 9.56f, -6.8f);
                rot    = Quaternion.Euler(new Vector3(35, 1.26f, 0));
                break;
            case VIEW.BACK:
                offset = -Vector3.forward * 100f + Vector3.up * 40f;
                pos    = new Vector3(-0.05f, 6.5f, -4f);
                rot    = Quaternion.Euler(new Vector3(40, 0, 0));
                break;
            case VIEW.SLOPE:
                //slope
                offset = Vector3.forward * 100f; 
                pos    = new Vector3(-0.05f, 3f, -11f);                
                rot    = Quaternion.Euler(new Vector3(0, 1.3f, 0));
                break;
            case VIEW.STARTRUNNINGCUTSCENE:
                offset = Vector3.forward * 100f;
                pos = new Vector3(-0.12f, 6f, 0f);

                rot = Quaternion.Euler(new Vector3(10, 1.3f, 0));
                break;
        }

		curView = v;
        // The offset becomes both start and target, so it changes at once; position and rotation
        // start and end at the current base pose until LateUpdate supplies new targets.
        m_viewInterpolator.Set(transitionDuration, m_cameraBase.position, m_cameraBase.rotation, offset);
        m_cameraLocalInterpolator.Set(transitionDuration, pos, rot, Vector3.one);
    }
	
	public VIEW GetCurrentView()
	{
		return curView;
	}

    /// <summary>
    /// Places the camera 2 up and slightly left with gap as its local z, and keeps the default 1.3
    /// degree yaw.
    /// </summary>
    public void SetCustomView(float gap, float transitionDuration = 0.5f)
    {
        SetCustomView(new Vector3(-0.12f, 2f, gap), transitionDuration);
    }

    public void  SetCustomView(Vector3 pos, float transitionDuration = 0.5f )
    {
        SetCustomView(pos, new Vector3(0f, 1.3f, 0f), transitionDuration);
    }

    /// <summary>
    /// Works like SetView with a caller-given local pose and a fixed 100-unit forward look-at
    /// offset; curView is left unchanged.
    /// </summary>
    public void SetCustomView(Vector3 pos, Vector3 vrot, float transitionDuration = 0.5f)
    {
        var rot = Quaternion.identity;
        var offset = Vector3.zero; 

        offset = Vector3.forward * 100f;

        rot = Quaternion.Euler(vrot);

        m_viewInterpolator.Set(transitionDuration, m_cameraBase.position, m_cameraBase.rotation, offset);
        m_cameraLocalInterpolator.Set(transitionDuration, pos, rot, Vector3.one);
    }


    /// <summary>
    /// A mode not listed here keeps the previous default view, which is then reapplied with no
    /// transition.
    /// </summary>
    public void  SetMode(ATBattleManager.MODE mode)
    {
        if (mode == ATBattleManager.MODE.NORMAL)
        {
            m_currentModeDefaultView = VIEW.NORMAL;
        }
        else if (mode == ATBattleManager.MODE.BATTLE)
        {
            m_currentModeDefaultView = VIEW.TOPDOWN;
        }
        else if(mode == ATBattleManager.MODE.CHASE)
        {
            m_currentModeDefaultView = VIEW.BACK;
        }
        else if(mode == ATBattleManager.MODE.RUSH)
        {
            m_currentModeDefaultView = VIEW.SLOPE;
        }

        SetView(m_currentModeDefaultView, 0f);
    }

    public void Fov(float v, float t)
    {
        m_fovInterpolator.Set(v, t);
    }

    public void Blur(float v, float t)
    {
        m_blurInterpolator.Set(v, t);
    }
    public void SepiaTone(bool on)
    {
        m_sepiaTone.enabled = on;
    }

    public void BlurOut(float v, float t)
    {
        m_blurInterpolator.BlurOut(v, t);
    }

    public void FadeOut (float t)
    {
        m_bloomInterpolator.FadeOut(t);
    }

    public void Twirl (bool clockwise, float t)
    {
        m_twirl.Twirl(clockwise, t);
    }

    /// <summary>
    /// Starts from the camera's field of view at init and writes the interpolated value back to the
    /// camera on every update.
    /// </summary>
    class FOVInterpolator : FloatInterpolator
    {
        TomInGameCamera m_camera;

        protected override void OnInit()
        {
            m_camera = (TomInGameCamera)GetOwner();
            Init(m_camera.m_camera.fieldOfView);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            m_camera.m_camera.fieldOfView = Get();
        }
    }

    /// <summary>
    /// Turns RadialBlur on when a run starts and off after a run that ends at exactly 0; the value
    /// is applied equally to both radius axes.
    /// </summary>
    class BlurInterpolator : FloatInterpolator
    {
        UnityStandardAssets.ImageEffects.RadialBlur m_blur;

        protected override void OnExecution()
        {
            m_blur.enabled = true;
        }

        protected override void OnInit()
        {
            m_blur = GetOwner().GetComponentInChildren<UnityStandardAssets.ImageEffects.RadialBlur>();
            Init(0f);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            float v         = Get();
            m_blur.BlurRadius.x = v;
            m_blur.BlurRadius.y = v;
        }

        protected override void OnExecutionCompletion(bool canceled)
        {
            base.OnExecutionCompletion(canceled);

            if (Get() == 0f)
            {
                m_blur.enabled = false;
            }
        }

        /// <summary>
        /// Runs from v down to 0 over time, so the completion check then turns the blur off.
        /// </summary>
        public void BlurOut(float v, float time)
        {
            m_targetValue = 0f;
            m_startValue = v;
            SetExecutionTime(time);
            Execute();
        }
    }

    /// <summary>
    /// The value drives both the twirl angle (value times 180 degrees) and the radius; for example
    /// 0.5 gives 90 degrees and a radius of 0.5.
    /// </summary>
    class TwirlInterpolator : FloatInterpolator
    {
        UnityStandardAssets.ImageEffects.Twirl m_effect;

        protected override void OnExecution()
        {
            m_effect.enabled = true;
        }

        protected override void OnInit()
        {
            m_effect = GetOwner().GetComponentInChildren<UnityStandardAssets.ImageEffects.Twirl>();
            Init(0f);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            float t                   = Get();
            float v                   = 180f; 
            m_effect.angle            = t * v;
            m_effect.radius.y         = m_effect.radius.x = t;
        }

        protected override void OnExecutionCompletion(bool canceled)
        {
            base.OnExecutionCompletion(canceled);

            if (Get() == 0f)
            {
                m_effect.enabled = false;
            }
        }

        /// <summary>
        /// Clockwise runs from 0 to 1; otherwise from 1 to 0, which ends at 0 and lets completion
        /// disable the effect.
        /// </summary>
        public void Twirl(bool clockwise, float time)
        {
            m_targetValue = clockwise ? 1f : 0f;
            m_startValue  = clockwise ? 0f : 1f;
            SetExecutionTime(time);
            Execute();
        }
    }

    /// <summary>
    /// FadeOut ramps intensity from 2.5 to 0 and threshold from 0 to 1.5 over t; halfway through,
    /// intensity is 1.25 and threshold 0.75. The effect is disabled on completion, whether or not
    /// the run was canceled.
    /// </summary>
    class BloomInterpolator : Tangent.Game.Action
    {
        float m_targetThreshold;
        float m_targetIntensity;
        float m_startThreshold;
        float m_startIntensity;

        UnityStandardAssets.ImageEffects.BloomOptimized m_effect;

        public void FadeOut(float t)
        {
            SetExecutionTime(t);
            m_targetThreshold       = 1.5f;
            m_targetIntensity       = 0f;

            m_startThreshold        = 0f;
            m_startIntensity        = 2.5f;

            Execute();
            m_effect.enabled = true;
        }

        protected override void OnExecution()
        {
        }

        protected override void OnInit()
        {
            m_effect = GetOwner().GetComponentInChildren<UnityStandardAssets.ImageEffects.BloomOptimized>();
        }


        protected override void OnUpdate()
        {
            base.OnUpdate();
            float t                 = GetNormalizedExecutionTime();
            m_effect.intensity = Mathf.Lerp(m_startIntensity, m_targetIntensity, t);
            m_effect.threshold = Mathf.Lerp(m_startThreshold, m_targetThreshold, t);
        }

        protected override void OnExecutionCompletion(bool canceled)
        {
            base.OnExecutionCompletion(canceled);
            m_effect.enabled = false;
        }
    }

    /// <summary>
    /// Created in SetupActionsOnce.
    /// </summary>
    ViewInterpolator m_viewInterpolator;

    /// <summary>
    /// Holds start, target and current base poses; UpdateTarget can move the target every frame
    /// while the factor advances, so the base eases from the pose at Set onto a moving target.
    /// </summary>
    class ViewInterpolator : Tangent.Game.Action
    {
        Vector3     m_baseStartingPos;
        Vector3     m_baseStartingOffset;
        Quaternion  m_baseStartingRot;

        Vector3     m_baseTargetPos;
        Vector3     m_baseTargetOffset;
        Quaternion  m_baseTargetRot;

        Vector3     m_baseCurPos;
        Vector3     m_baseCurOffset;
        Quaternion  m_baseCurRot;



        public void UpdateTarget(Vector3 pos, Quaternion rot)
        {
            m_baseTargetPos             = pos;
            m_baseTargetRot             = rot;
        }

        /// <summary>
        /// Start, current and target all become the given pose, so nothing moves until UpdateTarget
        /// supplies a new target.
        /// </summary>
        public void Set(float duration, Vector3 curBasePos, Quaternion curBaseRot, Vector3 curOffset)
        {
            m_baseCurPos     = curBasePos;
            m_baseCurRot     = curBaseRot;
            m_baseCurOffset  = curOffset;

            m_baseTargetPos             = curBasePos;
            m_baseTargetRot             = curBaseRot;
            m_baseTargetOffset          = curOffset;
            
            m_baseStartingPos     = curBasePos;
            m_baseStartingRot     = curBaseRot;
            m_baseStartingOffset  = m_baseCurOffset;

            SetExecutionTime(duration);
            Execute();
        }

        protected override void OnExecution()
        {
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            float t           = GetNormalizedExecutionTime();
            // Lerp clamps the factor to 0..1, so once the duration has passed the pose sits
            // exactly on the target.
            m_baseCurPos      = Vector3.Lerp(m_baseStartingPos, m_baseTargetPos, t);
            m_baseCurRot      = Quaternion.Lerp(m_baseStartingRot, m_baseTargetRot, t);
            m_baseCurOffset   = Vector3.Lerp(m_baseStartingOffset, m_baseTargetOffset, t);
        }

        /// <summary>
        /// On completion or cancel, current snaps to target; GetPos and GetRot still recompute from
        /// the factor.
        /// </summary>
        protected override void OnExecutionCompletion(bool canceled)
        {
            m_baseCurPos    = m_baseTargetPos;
            m_baseCurRot    = m_baseTargetRot;
            m_baseCurOffset = m_baseTargetOffset;
        }

        /// <summary>
        /// Recomputes from the factor instead of returning the stored value, so it reflects a
        /// target given by UpdateTarget earlier in the same frame.
        /// </summary>
        public Vector3 GetPos()
        {
            float t             = GetNormalizedExecutionTime();
            m_baseCurPos = Vector3.Lerp(m_baseStartingPos, m_baseTargetPos, t);
            return m_baseCurPos;
        }

        public Vector3 GetTargetOffset()
        {
            return m_baseTargetOffset;
        }

        public Quaternion GetRot()
        {
            float t           = GetNormalizedExecutionTime();
            m_baseCurRot = Quaternion.Lerp(m_baseStartingRot, m_baseTargetRot, t);
            return m_baseCurRot;
        }
    }

    /// <summary>
    /// Blends the camera's local pose; Set starts from the current blended pose, so a view issued
    /// mid-transition continues from where the camera is.
    /// </summary>
    class TransformInterpolator : Tangent.Game.Action
    {
        struct PRS
        {
            public Vector3    m_position;
            public Quaternion m_rot;
            public Vector3    m_scale;
        }

        PRS m_start;
        PRS m_target;
        PRS m_cur;

        /// <summary>
        /// Before any Set, GetPosition returns zero and GetRotation returns identity.
        /// </summary>
        protected override void OnInit()
        {
            m_start.m_position = m_cur.m_position = Vector3.zero;
            m_start.m_rot      = m_cur.m_rot      = Quaternion.identity;
            m_start.m_scale    = m_cur.m_scale    = Vector3.zero;
        }

        protected override void OnExecution()
        {
        }

        public void Set(float t, Vector3 p, Quaternion r, Vector3 s)
        {
            m_start              = m_cur;
            m_target.m_position  = p;
            m_target.m_rot       = r;
            m_target.m_scale     = s;

            SetExecutionTime(t);
            Execute();
        }

        protected override void OnUpdate()
        {
            float t          = GetNormalizedExecutionTime();
            m_cur.m_position = Vector3.Lerp(m_start.m_position, m_target.m_position, t); 
            m_cur.m_rot      = Quaternion.Lerp(m_start.m_rot, m_target.m_rot, t); 
            m_cur.m_scale    = Vector3.Lerp(m_start.m_scale, m_target.m_scale, t); 
        }

        public Vector3 GetPosition()
        {
            return m_cur.m_position;
        }

        public Quaternion GetRotation()
        {
            return m_cur.m_rot;
        }

        public Vector3 GetScale()
        {
            return m_cur.m_scale;
        }

        /// <summary>
        /// Snaps current to target, on cancel as well as on normal completion.
        /// </summary>
        protected override void OnExecutionCompletion(bool canceled)
        {
            m_cur = m_target;
        }
    }

    TransformInterpolator m_cameraLocalInterpolator;

    /// <summary>
    /// Spawns a pooled object by name as a child of the camera, at its origin with no rotation, and
    /// passes lifetime to Pool.Despawn.
    /// </summary>
    public void AddEffect(string name, float lifetime)
    {
        GameObject go              = Pool.Instantiate(name);
        go.transform.parent        = m_camera.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        Pool.Despawn(go, lifetime);
    }
}
