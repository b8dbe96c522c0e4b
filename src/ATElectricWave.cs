/*
 * A hazard that the ice king sends toward the runner. Before launch, it moves toward a target
 * position whose z tracks the ice king. After StartShoot, the nested MyAI places it each frame
 * according to its MoveType while it moves forward at the main character's speed plus its own. It
 * deletes itself once it is 5 units ahead of the runner, reporting an avoid. Touching the hostile
 * main character reports a hit and damages it, and the group id ties both reports together.
 */
using UnityEngine;
using Tangent.Game;


public class ATElectricWave : ATInGameObject {

    /// <summary>
    /// Per-object action that places the wave every frame; its main value serves as the height,
    /// offset or angle base, depending on the move type.
    /// </summary>
    public class MyAI : IGOAction
    {
        ATElectricWave  bullet;
        Vector3         m_vel;

        MoveType        m_moveType;
        float           m_startT;
        float           m_variation;
        int inversePos = -1;

        public enum MoveType
        {
            NONE,
            HOR_STATIC,
            HOR_DOUBLESTATIC,
            VERT_STATIC,
            VERT_DOUBLESTATIC,
            VERT_DOUBLESTATIC_CROSS,
            ICEBALL,
            BIGICEBALL,
            VERT_SHIFT,
            HOR_SHIFT,
            VERT_SHIFT_ICEBALL,
            ROTATION,
            ROTATION2,
            THUNDER,
            THUNDERMISSALE,
            INSTANT_TARGET,
            MAX,
        }

        public void SetMoveType(MoveType t, float p, float variation)
        {
            m_variation = variation;
            m_moveType = t;
            SetMainValue( p );
        }

        public void SetMoveType(MoveType t)
        {
            m_moveType = t;
        }

        public MoveType GetMoveType()
        {
            return m_moveType;
        }

        protected override void OnExecution() { }

        protected override void OnInit()
        {
            m_vel = Vector3.zero;
            Execute();
            // Range(0, 2) yields 0 or 1, and 0 is mapped to -1, so inversePos is a random sign of
            // -1 or +1.
            inversePos = UnityEngine.Random.Range(0, 2);
            if (inversePos == 0)
                inversePos = -1;

            bullet = GetOwner() as ATElectricWave;
            bullet.shoot = false;
        }

        float calcAngle( float angle ){ return angle * Mathf.PI / 180; }
   
        protected override void OnUpdate()
        {
            if (bullet == null)
                return;

            InGameObject owner = GetOwner();
            Vector3 p = owner.GetPosition();
            Vector3 d = owner.GetDirection();
            Vector3 f = Vector3.up;

            float yBase = 5;

            TomInGameManager manager = (TomInGameManager)InGameManager.Instance;
            TomRunnerController mainCharacter = manager.GetMainCharacter();

            if (bullet.shoot)
            {
                switch (m_moveType)
                {
                    case MoveType.HOR_STATIC:
                        // The height is the main value, plus 1 when variation is 0.5 or less, e.g.
                        // main 2 and variation 0.3 give y=3.
                        p.y = GetMainValue() + (m_variation > 0.5f ? 0 : 1);
                        break;
                    case MoveType.HOR_DOUBLESTATIC:
                        p.y = GetMainValue();
                        break;
                    case MoveType.VERT_STATIC:
                    case MoveType.VERT_DOUBLESTATIC:
                        p.y = yBase;
                        // Variation in 0..1 picks a fixed x across the platform width, and f=right
                        // turns the wave upright.
                        float shift = Mathf.Lerp(DynamicPlatform.minX, DynamicPlatform.maxX, m_variation);
                        p.x = GetMainValue() + shift;
                        f = Vector3.right;
                        break;
                    case MoveType.VERT_SHIFT:
                        // PingPong over 1 sweeps the x back and forth across the platform, one
                        // full round trip every 2 seconds, with variation as the phase.
                        float t = Mathf.PingPong((GetElapsedTime() * 1f) + m_variation, 1);
                        p.y = yBase;
                        p.x = GetMainValue() + Mathf.Lerp(DynamicPlatform.minX, DynamicPlatform.maxX, t);
                        f = Vector3.right;
                        break;
                    case MoveType.HOR_SHIFT:
                        float t2 = Mathf.PingPong((GetElapsedTime() * 1.5f) + m_variation, 1);
                        // Height oscillates between 0 and main+4 at 1.5 times the rate of
                        // VERT_SHIFT.
                        p.y = Mathf.Lerp(0, GetMainValue() + 4, t2);
                        break;
                    case MoveType.VERT_SHIFT_ICEBALL:
                        // Slides over 2.5 seconds and then holds: from 0 to one lane width in the
                        // random direction when variation is 0, otherwise from x=variation back to
                        // 0.
                        float t3 = GetElapsedTime() * 0.4f;
                        
                        if (t3 > 1.0f)
                            t3 = 1.0f;
                        
                        if( m_variation == 0)
                            p.x =  Mathf.Lerp( 0, inversePos * DynamicPlatform.widthPerLine, t3);
                        else
                            p.x = Mathf.Lerp(m_variation, 0, t3);        p.y = 0;
                        
                        break;
                    case MoveType.ROTATION:
                        float length = (mainCharacter.GetPosition().z - p.z);

                        float a = 0.012f;
                        // Rotation follows the z distance to the runner, e.g. distance 10 and main
                        // 0 give t4=0.12 and a roll of 43.2 degrees, so the wave twists as the
                        // runner approaches.
                        float t4 = (a * length) +  GetMainValue();

                        p.y = yBase-0.8f;

                        f = Quaternion.Euler(0, 0, GetMainValue() + (t4*360)) * Vector3.up;
                        break;
                    case MoveType.ROTATION2:
                        // Time-driven roll: one full negative turn every 10 seconds, with phase
                        // set by main value and variation.
                        float t5 = GetElapsedTime() * 0.1f + GetMainValue() * 0.1f +m_variation;
                        p.y = yBase;
                        f = Quaternion.Euler(0, 0, (-t5 * 360)) * Vector3.up;
                        break;
                    case MoveType.THUNDERMISSALE:
                        float length2 = (mainCharacter.GetPosition().z - p.z);

                        float a2 = 0.1f;
                        // Same distance-based roll as ROTATION with a steeper factor of 0.1, and
                        // the height is left unchanged.
                        float t6 = (a2 * length2) +  GetMainValue();

                        f = Quaternion.Euler(0, 0, GetMainValue() + (t6 * 360) ) * Vector3.up;
                        break;
                    case MoveType.ICEBALL:
                    case MoveType.BIGICEBALL:
                        // Triple gravity is integrated each frame; the velocity starts at zero in
                        // OnInit, so the ball falls from wherever it was placed.
                        m_vel.y += -TomInGameManager.ingameSetting.gravityScale * 3 * TimeManager.deltaTime;
                        p += m_vel * TimeManager.deltaTime;
                        if (p.y < 0 )
                        {
                            p.y = 0;
                            // On landing, speed above 1 bounces with half the vertical velocity
                            // and shakes the camera, scaled by speed squared over 100 and capped
                            // at 0.1; slower speeds stop the ball.
                            if (m_vel.sqrMagnitude > 1)
                            {
                                float AttenuationRatio = 0.5f;
                                m_vel.y = -m_vel.y * AttenuationRatio;
                                manager.ShakeCamera(0.1f, Vector3.one * Mathf.Lerp(0.01f, 0.1f, m_vel.sqrMagnitude / 100) );
                            }
                            else
                            {
                                m_vel = Vector3.zero;
                            }
                        }
                        break;
                    default:
                        p.y = 0;
                        break;
                }

                // Forward motion matches the runner's current speed plus this object's speed,
                // including any increase from SetIncreaseSpeed.
                owner.SetMovingVector( Vector3.forward * (mainCharacter.GetCurrentSpeed() + owner.GetSpeed()));
                owner.SetPosition(p, d, f);
            }
            else if (bullet.GettargetPosBeforeShoot() != Vector3.zero)
            {
                Vector3 temp = bullet.GettargetPosBeforeShoot();
                if (bullet.GetOwnerIceKing() != null)
                {
                    temp.z = bullet.GetOwnerIceKing().GetPosition().z;
                }
                bullet.Move(temp, Vector3.forward, 20);
            }

            // Passing 5 units ahead of the runner counts as avoided (false) and removes the wave.
            if (mainCharacter.GetPosition().z + 5 <= owner.GetPosition().z)
            {
                manager.NotifyTaskManager_OnAvoid( bullet.GetGroupId(), false );
                owner.DeleteMe();
            }
        }

        public void OnTriggerEnter(Collider other )
        {
            InGameObject target = other.GetComponentInParent<InGameObject>();
            if (target != null && BattleManager.Instance.IsHostile(GetOwner(), target))
            {
                TomRunnerController mainCharacter = target as TomRunnerController;
                if (mainCharacter != null)
                {
                    TomInGameManager manager = (TomInGameManager)InGameManager.Instance;
                    // A hit is reported as true with the same group id used for the avoid report.
                    manager.NotifyTaskManager_OnAvoid(bullet.GetGroupId(), true);
                    mainCharacter.GetDamagedBy(GetOwner());
                }
            }
        }
    }

    MyAI m_ai = new MyAI();

    public bool shoot;

    protected override void SetupActionsOnce()
    {
        AddToActionPool(new SimpleLocomotion());
        AddToActionPool(m_ai);

        // The warhead effect is optional, and ActiveWarheadEffect does nothing when this child is
        // missing.
        Transform tr = this.transform.FindChild("FX_Warhead");
        if(tr != null)
            Fx_Warhead = tr.gameObject;
    }

    protected override void OnInitialization()
    {
        targetPosBeforeShoot = Vector3.zero;
        // Each initialization clears the pre-launch target and hides the warhead.
        ActiveWarheadEffect(false);
    }

    void OnTriggerEnter(Collider other)
    {
        m_ai.OnTriggerEnter(other);
    }

    public void SetMoveType( MyAI.MoveType t, float pos, float variation )
    {
        m_ai.SetMoveType( t, pos, variation);
        SetEffect(t);
    }

    public void SetMoveType(MyAI.MoveType t)
    {
        m_ai.SetMoveType(t);
        SetEffect(t);
    }

    bool setEffect;
    void SetEffect(MyAI.MoveType t)
    {
        // The smoke effect is attached at most once per object, only for the two ice-ball types,
        // and the flag is never reset.
        if(!setEffect)
        {
            if(t == MyAI.MoveType.BIGICEBALL || t == MyAI.MoveType.ICEBALL)
            {
                setEffect = true;

                AttachEffect( "FX_iceston_smoke", 0, Vector3.zero);
            }
        }
    }

    public MyAI.MoveType GetMoveType()
    {
        return m_ai.GetMoveType();
    }
    int groupId;
    public void SetGroupId( int id )
    {
        groupId = id;
    }
    public int GetGroupId()
    {
        return groupId;
    }
    Vector3 targetPosBeforeShoot = Vector3.zero;
    public void StartShoot() { shoot = true; }
    public void SetTargetPosBeforShoot( Vector3 v ) { targetPosBeforeShoot = v; }
    public Vector3 GettargetPosBeforeShoot() { return targetPosBeforeShoot; }

    GameObject  Fx_Warhead;

    public void ActiveWarheadEffect( bool active )
    {
        if (Fx_Warhead != null)
        {
            Fx_Warhead.SetActive(active);
        }
    } 

    ATIceKing OwnerIceKing;
    public void SetOwnerIceKing(ATIceKing iceking)
    {
        OwnerIceKing = iceking;
    }
    public ATIceKing GetOwnerIceKing()
    {
        return OwnerIceKing;
    }

    float increaseSpeed;
    public void SetIncreaseSpeed( float s )
    {
        increaseSpeed = s;
    }

    public override float GetSpeed()
    {
        return base.GetSpeed() + increaseSpeed;
    }
}
