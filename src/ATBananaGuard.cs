/*
 * A mob whose hit reaction is overridden with nothing, skipping the base handler.
 */
using UnityEngine;
using Tangent;
using Tangent.Game;

public class ATBananaGuard : ATMob
{
	protected override void OnGetHit ( Action cause )
	{
	}
}
