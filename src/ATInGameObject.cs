/*
 * Base for objects that live in DynamicPlatform's path space. Position, direction and up are
 * stored in path coordinates and returned as-is by GetPosition and GetDirection, while
 * UpdatePosition converts them into the world transform through DynamicPlatform.Convert. The
 * conversion also records a ground point under the object, and when the object is the camera
 * target it recenters the in-game view. Each object registers its own mover and Blow action; Blow
 * and RandomBlow shape the knock-back vector. Destruction by an action reports the item id to the
 * task manager, depending on the item type.
 */
using RennoTro;
using Tangent.Game;
using UnityEngine;

/// <summary>
/// 경로를 따라가는 객체들은 이 객체를 베이스로 합니다.
/// </summary>
public abstract class ATInGameObject : InGameObject
{
    /// <summary>
    /// Path-space position; GetPosition and GetCollisionCenter read this rather than
    /// transform.position.
    /// </summary>
    Vector3 m_platformPos;
    Vector3 m_platformDir = Vector3.forward;
    Vector3 m_platformUp = Vector3.up;

    /// <summary>
    /// World point under the object, written by UpdatePosition and returned by GetGroundWorldPos.
    /// </summary>
    Vector3 m_groundPos;
    int     m_id;
	string m_extraInfo;

    Action m_mover = new SimpleLocomotion();
    Blow m_blow = new Blow();

    //
    // private methods
    //

    static bool isCameraFocus(InGameObject t)
    {
        return TomInGameCamera.Instance.GetTarget() == t;
    }

    protected override void OnInitialization()
    {
        m_extraInfo = null;
    }

    //
    // overriden methods
    //

    public override void Attack(InGameObject target, IGOAction action)
    {
        // A null target is ignored instead of being passed to the base attack.
        if (target != null)
        {
            base.Attack(target, action);
        }
    }

    // InGameObject 오버라이딩
    public override void SetPosition(Vector3 pos, Vector3 dir, Vector3 up)
    {
        m_platformPos = pos;
        m_platformDir = dir;
        m_platformUp = up;

        // Resolves to the InGameObject overload, which also refreshes the ground point and, for
        // the camera target, the in-game center.
        UpdatePosition(this, m_platformPos, dir, up);
    }

    public override Vector3 GetCollisionCenter()
    {
        // This builds on m_platformPos, the path-space position.
        return m_platformPos + Vector3.up * GetRadius();
    }

	public override Vector3 GetPosition()
	{
		return m_platformPos;
	}

	public override Vector3 GetDirection()
    {
        return m_platformDir;
    }

    public override void SetDirection(Vector3 d)
    {
        // Only stores the direction; the transform is not rotated until the next SetPosition or
        // UpdatePosition.
        m_platformDir = d;
    }

    public Vector3 GetUp()
    {
        return m_platformUp;
    }
    
    protected override void OnDestroyedByAction(Action cause)
    {
        // Ids of zero or less skip the table lookup; of the looked-up types, only Enemy and Object
        // notify the task manager.
        if (GetID() > 0)
        {
            ItemInfo item = MonoSingleton<ItemTableMgr>.instance.GetItemData(m_id);

            if (item.ItemType == ItemTableMgr.ItemInfo_ItemType.Enemy)
            {
                ((TomInGameManager)InGameManager.Instance).NotifyTaskManager_OnDestroyObject(m_id);
            }
            else if (item.ItemType == ItemTableMgr.ItemInfo_ItemType.Object)
            {
                ((TomInGameManager)InGameManager.Instance).NotifyTaskManager_OnBlowObject(m_id);
            }

        }
    }

    public override void StopMove()
    {
        PlayAnimation("Idle");
        m_locomotion.Stop();
    }

    public override Vector3 GetGroundWorldPos()
    {
        return m_groundPos;
    }

    protected void SetGroundWorldPos(Vector3 p)
    {
        m_groundPos = p;
    }

    //
    // protected & public methods
    //

    protected virtual void UpdatePosition(InGameObject obj, Vector3 pos, Vector3 forward, Vector3 up)
    {
        Vector3 converted;
        Vector3 worldForward;
        Vector3 worldUp;
        Vector3 worldRight;
        Vector3 center;
        Vector3 gravity;

        UpdatePosition(obj, pos, forward, up, out converted, out worldForward, out worldUp, out worldRight, out center, out gravity);
        
        // Moves down from the converted position along world up by the path-space height: with
        // pos.y 0.5, the ground point lies 0.5 below the object.
        SetGroundWorldPos(obj.transform.position - worldUp * pos.y);
    }

    protected virtual void UpdatePosition(Vector3 pos, Vector3 forward, Vector3 up)
    {
        Vector3 converted;
        Vector3 worldForward;
        Vector3 worldUp;
        Vector3 worldRight;
        Vector3 center;
        Vector3 gravity;

        // Goes through the Transform overload, so unlike the overload above it never updates the
        // in-game center.
        UpdatePosition(transform, pos, forward, up, out converted, out worldForward, out worldUp, out worldRight, out center, out gravity);

        SetGroundWorldPos(transform.position - worldUp * pos.y);
    }

    public static void UpdatePosition(Transform t, Vector3 pos, Vector3 forward, Vector3 up)
    {
        Vector3 converted;
        Vector3 worldForward;
        Vector3 worldUp;
        Vector3 worldRight;
        Vector3 center;
        Vector3 gravity;
        // Public helper for any Transform: it sets position and rotation only, with no ground
        // point and no in-game center.
        UpdatePosition(t, pos, forward, up, out converted, out worldForward, out worldUp, out worldRight, out center, out gravity);
    }

    static private void UpdatePosition(Transform t, Vector3 pos, Vector3 forward, Vector3 up,
                                       out Vector3 converted, out Vector3 worldForward, out Vector3 worldUp, out Vector3 worldRight, out Vector3 center, out Vector3 gravity)
    {
        PlatformNode node = DynamicPlatform.Instance.Convert(
           pos, out converted, out worldForward, out worldUp, out worldRight, out center, out gravity
           );

        t.position = converted;
        // Applies the platform frame first and then the path-space facing inside it, so forward
        // (0,0,1) with up (0,1,0) simply follows the track.
        t.rotation = Quaternion.LookRotation(worldForward, worldUp) * Quaternion.LookRotation(forward, up);
    }

    static private void UpdatePosition(InGameObject t, Vector3 pos, Vector3 forward, Vector3 up,
                                    out Vector3 converted, out Vector3 worldForward, out Vector3 worldUp, out Vector3 worldRight, out Vector3 center, out Vector3 gravity)
    {
        PlatformNode node = DynamicPlatform.Instance.Convert(
           pos, out converted, out worldForward, out worldUp, out worldRight, out center, out gravity
           );

        t.transform.position = converted;
        t.transform.rotation = Quaternion.LookRotation(worldForward, worldUp) * Quaternion.LookRotation(forward, up);

        // 업데이트 인게임 중심
        if (isCameraFocus(t))
        {
            ((TomInGameManager)InGameManager.Instance).SetInGameCenter(pos, center, Quaternion.LookRotation(worldForward, worldUp));
        }
    }


    //
    // accessor methods
    //

    /// <summary>
    /// ID는 'ItemId'입니다.
    /// <para>도큐먼트 '329 참조.</para>
    /// </summary>
    public void SetID(int i)
    {
        m_id = i;
    }

    /// <summary>
    /// ID는 'ItemId'입니다.
    /// <para>도큐먼트 '329 참조.</para>
    /// </summary>
    public int GetID()
    {
        return m_id;
    }

	/// <summary>
	/// 몬스터는 몬스터 아이디로 생성되는 키값.
	/// 아이템은 아이템 번호가 들어옴.
	/// </summary>
	public void SetExtra(string i)
	{
		m_extraInfo = i;
	}

	public string GetExtra()
	{
		return m_extraInfo;
	}
    	
    protected override void SetupActionsOnce()
    {
        // Registering both actions in the pool lets Blow and RandomBlow execute m_blow.
        AddToActionPool(m_mover);
        AddToActionPool(m_blow);
    }

    public void Blow(Vector3 blowVector, float weight = 0)
    {
        m_blow.SetExecutionTime(4);
        // Each nonzero component moves weight further from zero and zero components stay zero:
        // (-0.6, 0.25, 0) with weight 30 becomes (-30.6, 30.25, 0).
        float x = blowVector.x == 0 ? 0 : blowVector.x > 0 ? blowVector.x + weight : blowVector.x - weight;
        float y = blowVector.y == 0 ? 0 : blowVector.y > 0 ? blowVector.y + weight : blowVector.y - weight;
        float z = blowVector.z == 0 ? 0 : blowVector.z > 0 ? blowVector.z + weight : blowVector.z - weight;
        m_blow.SetVector(new Vector3(x, y, z));
        m_blow.Execute();

    }

    public void RandomBlow(Vector3 blowVector)
    {
        m_blow.SetExecutionTime(4);

        // The integer overload gives a whole number from -10 to 29; a negative value pulls
        // components toward zero.
        float addValue = Random.Range(-10, 30);

        float x = blowVector.x == 0 ? 0 : blowVector.x > 0 ? blowVector.x + addValue : blowVector.x - addValue;
        float y = blowVector.y == 0 ? 0 : blowVector.y > 0 ? blowVector.y + addValue : blowVector.y - addValue;
        float z = blowVector.z == 0 ? 0 : blowVector.z > 0 ? blowVector.z + addValue : blowVector.z - addValue;
        
        // y and z are forced non-negative while x keeps its sign: (1, 0, -2) with addValue 5
        // becomes (6, 0, 7).
        m_blow.SetVector(new Vector3(x, y < 0? -y:y, z < 0 ? -z : z));
        m_blow.Execute();
    }

    public void SetEffect(string name, float destroytime)
    {
        AttachEffect(name, destroytime, new Vector3());
    }

    public void ClearEffect()
    {
        ClearAllAttachments();
    }

    //
    // methods
    //

    public static ATInGameObject GetATInGameObject(Component c)
    {
        if (c != null)
        {
            // Checks c's own GameObject first and then its parents, and returns the first match or
            // null.
            ATInGameObject p = c.GetComponentInParent<ATInGameObject>();
            return p;
        }
        return null;
    }

}
