/*
 * A TomInGameObject that gets its behaviour from one BusAI action, added to its action pool once.
 * Its chain and target queries pass straight to that AI, which holds the prev and next links
 * between buses. Init records only the type string, and AddRoofCoins places coins on the bus roof
 * along one row length.
 */
using UnityEngine;
using DG.Tweening;
using Tangent.Game;

public class Bus : TomInGameObject
    {
    public static readonly float carHeight = 5f;
    private const int carCount = 1;	//객차 수

    private BusAI m_ai = new BusAI();
    private string busType;

    protected override void SetupActionsOnce()
    {
        AddToActionPool(m_ai);
	}

    public Vector3 GetTargetPosition()
        {
        return m_ai.GetTargetPos();
        }

    /// <summary>
    /// True in every game-manager state except LOBBY.
    /// </summary>
    bool operating {
        get {
            return InGameManager.Instance.GetState() != InGameManager.STATE.LOBBY;
        }
    }

    /// <summary>
    /// Searches t and its ancestors, so any child transform of a bus resolves to that bus; it
    /// returns null when there is none.
    /// </summary>
    public static Bus CheckIfBus(Transform t)
        {
        return t.GetComponentInParent<Bus>();
        }

    public Bus GetTheLast()
        {
        return m_ai.GetTheLast();
        }

    public Bus GetNext()
        {
        return m_ai.GetNext();
        }

    public void SetNext(Bus b)
        {
        m_ai.SetNext(b);
        }

    public void SetPrev(Bus b)
        {
        m_ai.SetPrev(b);
        }

    /// <summary>
    /// After the AI links to prev, this bus takes prev's x (its lane) and keeps its own y and z,
    /// facing backward.
    /// </summary>
    public void Link(Bus prev)
        {
        m_ai.Link(prev);
        
        Vector3 p = GetPosition();
        p.x = prev.GetPosition().x;
        SetPosition(p, Vector3.back, Vector3.up);
        }

    public string GetBusType()
        {
        return busType;
        }

    public void Init(Vector3 p, float speedMultiplier, string _type, bool shifting)
    {
        busType = _type;
	}

    public void AddRoofCoins()
    {
        Transform buscoin = transform;
        if (buscoin != null)
        {
            float coinY = -4f;

            Vector3 center = GetPosition();
            Vector3 g = new Vector3(center.x, center.y + carHeight, center.z);
            // Places one coin every PlatformBuilder.coinGap from the bus centre z up to rowLength
            // ahead, carHeight above the centre, each parented to this bus so it moves with it;
            // with rowLength 10 and coinGap 2 the offsets are 0, 2, 4, 6 and 8.
            for (float z=0; z<TomInGameManager.ingameSetting.rowLength; z += PlatformBuilder.coinGap)
                {
                Tangent.Game.InGameObject igo = BattleManager.Instance.UnmanagedNew("Coin");

                g.z = center.z + z;
                igo.SetPosition(g, Vector3.forward, Vector3.up);
                igo.transform.SetParent(buscoin);
                }
            }
    }
}
