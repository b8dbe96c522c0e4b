/*
 * Runner pickups such as coins, score items and power-ups. Each instance joins the static m_items
 * list in OnInitialization and leaves it in OnDelete, which lets GetTheNearest search all live
 * items. A per-item MagnetizedItem action spins idle coins and score items, and pulls the item
 * toward a target once magnetized. A Shrinker action scales the item down while it is deleted.
 * Double-coin and double-score items show or hide an "Effect" child according to the battle
 * manager's main object.
 */
using RennoTro;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Tangent.Game;

public class TomInGameItem : TomInGameObject
{
    public static List<TomInGameItem> m_items = new List<TomInGameItem>();

    /// <summary>
    /// Compares squared distances to avoid square roots, and skips null or inactive entries.
    /// Returns null when no active item exists.
    /// </summary>
    public static TomInGameItem GetTheNearest(Vector3 pos)
    {
        float min = float.MaxValue;
        TomInGameItem theNearest = null;
        for (int i = 0; i < m_items.Count; i++)
        {
            TomInGameItem item = m_items[i];
            if (item != null && item.IsActiveObject == true)
            {
                float sqrMagnitude = (pos - item.GetPosition()).sqrMagnitude;
                if (sqrMagnitude < min)
                {
                    theNearest = item;
                    min = sqrMagnitude;
                }
            }
        }
        return theNearest;
    }

    private int groupID;
    private MeshRenderer Render;
    private GameObject EffectObj;

    private bool isRotatingItem
    {
        get
        {
            // The enum's default value counts as a rotating item, as well as a double-coin type.
            if (m_type == default(TomInGameObject.TYPE) ||
                m_type == TomInGameObject.TYPE.Coin2 || m_type == TomInGameObject.TYPE.Coin3 || m_type == TomInGameObject.TYPE.Coin4 ||
                m_type == TomInGameObject.TYPE.Coin || m_type == TomInGameObject.TYPE.Score)
            {
                return true;
            }
            return false;
        }
    }

    public bool isDoubleCoin
    {
        get
        {
            if (m_type == default(TomInGameObject.TYPE) || m_type == TomInGameObject.TYPE.Coin2 || m_type == TomInGameObject.TYPE.Coin3 || m_type == TomInGameObject.TYPE.Coin4)
                return true;
            
            return false;
        }
    }

    public bool isDoubleScore
    {
        get
        {
            if (m_type == TomInGameObject.TYPE.Score)
                return true;

            return false;
        }
    }

	protected override void SetupActionsOnce()
	{
		base.SetupActionsOnce();
		
		AddToActionPool(m_ai);
		AddToActionPool(m_shrinker);

        // Render is assigned only for rotating items, so GetRotObject is valid only for them.
        if (isRotatingItem == true)
        {
            Render = GetComponentInChildren<MeshRenderer>();
        }

        if (isDoubleCoin || isDoubleScore)
        {
            Transform eo = transform.FindChild("Effect");
            if (eo != null)
            {
                EffectObj = eo.gameObject;
                // The effect starts hidden. OnInitialization turns it on when the matching double
                // bonus is active.
                EffectObj.SetActive(false);
            }
        }
    }

    public Transform GetRotObject()
    {
        return Render.transform;
    }

    public GameObject GetEffectObject()
    {
        return EffectObj;
    }

    public void SetDoubleEffect(bool on)
    {
        if (EffectObj != null)
            EffectObj.SetActive(on);
    }

    private bool hasLightEffect
    {
        get
        {
            if (m_type == TomInGameObject.TYPE.Shoes || m_type == TomInGameObject.TYPE.Magnet || m_type == TomInGameObject.TYPE.RandomBox || m_type == TomInGameObject.TYPE.Jetpack)
                return true;

            return false;
        }
    }

    Transform effect;


    private class MagnetizedItem : AIAction
    {
        private TomInGameItem m_ownerItem;

        private Transform m_magnetizedTarget;
        private Vector3 m_magnetizedTargetOffset;

		protected override void OnExecution()
		{
			m_ownerItem = (TomInGameItem) GetOwner();
		}

		/// <summary>
		/// Unlimited execution time keeps OnUpdate running, so idle items keep spinning until they
		/// are magnetized.
		/// </summary>
		protected override void OnInit()
		{
			m_magnetizedTarget = null;
            SetExecutionTimeAsUnlimited();
            Execute();
        }

        public void SetMagnetized(Transform target, Vector3 offset)
        {
            // Repeated calls with the same target do nothing, so the 0.7 second pull is not
            // restarted every frame.
            if (m_magnetizedTarget != target)
            {
                Execute();
                SetExecutionTime(0.7f);

                m_magnetizedTarget = target;
                m_magnetizedTargetOffset = offset;
            }
        }

        protected override void OnUpdate()
        {
            if (GetOwner().IsDeleting() == true)
            {
            }
            else if (m_magnetizedTarget != null)
            {
                Vector3 mt = m_magnetizedTarget.TransformPoint(m_magnetizedTargetOffset);
                float magnetizedFactor = GetNormalizedExecutionTime();
                // The lerp factor is the normalized time to the fourth power. It is 0.0625 at half
                // time and 1 at the end, so the pull starts gently and ends on the target.
                GetOwner().transform.position = Vector3.Lerp(GetOwner().transform.position, mt, magnetizedFactor * magnetizedFactor * magnetizedFactor * magnetizedFactor);
            }
            else if (m_ownerItem.isRotatingItem == true)
            {
				float time = UnityEngine.Time.time;
                // Keeps only the fractional part of the time, giving one full eased spin per
                // second.
                time -= (int)time;

                float zPosVal = GetOwner().GetPosition().z;

                if (m_ownerItem.IsCoinItem())
                {
                    // Adding z * 10 degrees offsets the phase along the track. For example, z = 3
                    // adds 30 degrees, so items in a row do not spin in sync. Coins are tilted -90
                    // degrees on x and spin about their local z axis.
                    m_ownerItem.GetRotObject().transform.localRotation = Quaternion.Euler(-90, 0, Mathf.SmoothStep(0, 360, time) + zPosVal*10f);
                }
                else
                {
                    m_ownerItem.GetRotObject().transform.localRotation = Quaternion.Euler(0, Mathf.SmoothStep(0, 360, time) + zPosVal*10f, 0);
                }
            }
        }
    }

    MagnetizedItem m_ai = new MagnetizedItem();
    Shrinker m_shrinker = new Shrinker();

    protected override void OnInitialization()
    {
        SetRigidbody();

        m_items.Add(this);
        SetupTriggers();

        if (EffectObj != null)
        {
            var b = (ATBattleManager) BattleManager.Instance;
            var main = b.GetMain();
            if (main != null)
            {
                if (isDoubleCoin)
                    EffectObj.SetActive(main.IsDoubleCoin());
                else if (isDoubleScore)
                    EffectObj.SetActive(main.IsDoubleScore());
                else
                    EffectObj.SetActive(false);
            }
        }
    }

    protected override void OnDelete()
    {
        // Scale is reset because the Shrinker shrinks the item while it is deleted.
        transform.localScale = Vector3.one;
        m_items.Remove(this);

        if (effect)
            Pool.Despawn(effect.gameObject, 0f);
    }

    public void SetMagnetized(Transform target, Vector3 offset)
    {
        m_ai.SetMagnetized(target, offset);
    }


    public void Disappear(float duration = 0.1f)
    {
		// Deletion and the shrink use the same duration, so the item finishes shrinking as it is
		// deleted.
		Delete(duration);
        m_shrinker.SetExecutionTime(duration);
        m_shrinker.Execute();
    }
}
