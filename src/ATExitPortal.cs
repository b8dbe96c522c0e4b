/*
 * Portal item that treats its first six children as per-kingdom effects, indexed by the platform
 * type's integer value, and shows only the one for the chosen type.
 */
using UnityEngine;
using Tangent.Game;

public class ATExitPortal : TomInGameItem
{
    GameObject[] FX_Portal = new GameObject[6];

    protected override void SetupActionsOnce()
    {
        base.SetupActionsOnce();
        Transform transform = base.transform;
        for (PlatformBuilder.PLATFORM_ARRANGE_TYPE i = PlatformBuilder.PLATFORM_ARRANGE_TYPE.CandyKingdom; (int)i < FX_Portal.Length; ++i)
            if( (int)i < transform.childCount ) FX_Portal[(int)i] = base.transform.GetChild((int)i).gameObject;

        SetGoOverPortalType(PlatformBuilder.PLATFORM_ARRANGE_TYPE.CandyKingdom);
    }

    public void SetGoOverPortalType(PlatformBuilder.PLATFORM_ARRANGE_TYPE type)
    {
        if (type == PlatformBuilder.PLATFORM_ARRANGE_TYPE.Etc)
            type = PlatformBuilder.PLATFORM_ARRANGE_TYPE.CandyKingdom;

        for (int i = 0; i < FX_Portal.Length; i++)
        {
            if (FX_Portal[i] == null)
                continue;

            if (i == (int)type)
            {
                FX_Portal[i].SetActive(true);
            }
            else
            {
                FX_Portal[i].SetActive(false);
            }
        }
    }
}
