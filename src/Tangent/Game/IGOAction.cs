/*
 * Base for actions owned by an in-game object, adding range checks, hostile targeting and damage
 * through BattleManager. The owner is stored as an InGameObject, and the range, shared target and
 * action target are read from it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tangent.Game
{
	//---------------------------------------------------------------------------------------------
	public abstract class IGOAction: Action
	{
		/// <summary>
		/// Holds either an object, through a group whose representative Get returns, or a position.
		/// </summary>
		public class Target
		{
			Vector3 m_pos;
			InGameObjectGroup m_group = new InGameObjectGroup();

			public Target() { }

			public InGameObject Get() { return m_group.GetRep(); }
			public void Set(InGameObject t) { m_group.Set(t); }
			public void Set(Vector3 p) { m_pos = p; }
		}

		/// <summary>
		/// Defaults to 10 and is used only by ApplyNormalDamage; GetRange and CheckRange use the
		/// owner's range.
		/// </summary>
		private float m_range = 10f;
		protected IGOAction() { }

		/// <summary>
		/// An owner that is not an InGameObject makes the cast throw.
		/// </summary>
		public override void SetOwner(Actor obj) { m_owner = (InGameObject)obj; }
		public InGameObject GetOwner() { return (InGameObject)m_owner; }
		public InGameObject GetSharedTarget() { return GetOwner().GetActionTarget(); }
		public float GetRange() { return GetOwner().GetRange(); }
		public void SetRange(float r) { m_range = r; }
		public void SetMainActionTarget(InGameObject target) { GetOwner().SetActionTarget(target); }


		//-----------------------------------------------------------
		public bool CheckRange(InGameObject b)
		{
			float range = GetRange();
			if (BattleManager.Instance.GetDistance(GetOwner(), b) <= range)
			{
				return true;
			}
			return false;
		}
		protected List<InGameObject> GetTargetEnemies()
		{
			return GetTargetEnemies(GetRange());
		}

		protected List<InGameObject> GetTargetEnemies(float range)
		{
			List<InGameObject> objList = BattleManager.Instance.GetAllInGameObjectList();
			List<InGameObject> targetList = new List<InGameObject>();
			for (int i = 0;  i < objList.Count;  ++i)
			{
				InGameObject o = objList[i];
				// Keeps living hostile objects other than the owner that lie within range plus
				// their own radius, so with range 5 and radius 1 the limit is 6.
				if (o != m_owner && 
					!o.IsDead() && 
					BattleManager.Instance.IsHostile(o, GetOwner()) && 
					BattleManager.Instance.GetDistance(o, GetOwner()) <= range + o.GetRadius())
				{
					targetList.Add(o);
				}
			}
			return targetList;
		}

		protected void ApplyNormalDamage()
		{
			List<InGameObject> objList = BattleManager.Instance.GetAllInGameObjectList();
			float dmg = GetMainValue();
			for (int i = 0;  i < objList.Count;  ++i)
			{
				InGameObject o = objList[i];
				// Unlike GetTargetEnemies, this uses m_range with no radius allowance and deals
				// the main value to each hit.
				if (o != m_owner && !o.IsDead() && BattleManager.Instance.IsHostile(o, GetOwner()) && BattleManager.Instance.GetDistance(o, GetOwner()) <= m_range)
				{
					DoDamage(o, dmg);
				}
			}
		}


		public void DoDamage(InGameObject target, float amount)
		{
			// Damage is passed to UpdateHP as a negative HP change.
			BattleManager.Instance.UpdateHP(-amount, target, this, false);
		}

	}

}
