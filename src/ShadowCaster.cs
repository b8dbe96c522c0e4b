/*
 * Places a pooled circle shadow under its owner, parented to it, moved each update to the owner's
 * ground position and shrunk as the owner rises. OnInit creates the shadow once and starts
 * execution, and OnDestroy only hides it.
 */
using UnityEngine;
using Tangent.Game;

public class ShadowCaster : IGOAction
{
	GameObject m_shadow;
	InGameObject m_ato;

	//---------------------------------------------------------------------------------------------
	public ShadowCaster(float radius)
	{
		SetMainValue(radius);
	}
	protected override void OnInit()
	{
		m_ato = GetOwner();

		if (m_shadow == null)
		{
			m_shadow = Pool.Instantiate("CircleShadow");
			m_shadow.transform.parent = m_ato.transform;
			m_shadow.transform.forward = m_ato.transform.forward;
			m_shadow.transform.up = m_ato.transform.up;
			// Positions and scales the shadow before its first frame.
			OnUpdate();
		}

		Execute();
	}

	protected override void OnExecution()
	{
		m_shadow.SetActive(true);
	}

	protected override void OnUpdate()
	{
		if (m_shadow)
		{
			Vector3 p = m_ato.GetGroundWorldPos();
			m_shadow.transform.position = p;

			float r = GetMainValue();
			// Lerp clamps its factor, so with radius 2 the shadow is 2 wide at distance 0, 1.5 at
			// distance 2.5, and 1 from distance 5 upward.
			float newR = r * Mathf.Lerp(1.0f, 0.5f, Vector3.Distance(p, m_ato.transform.position) * 0.2f);
			m_shadow.transform.localScale = new Vector3(newR, 1, newR);
		}
	}
	public override void OnDestroy()
	{
		m_shadow.SetActive(false);
	}
	protected override bool CheckExecutionTrigger() { return false; }
}
