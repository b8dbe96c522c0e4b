// TunnelGatesControler: on tunnel platform prefabs; told where its platform was placed.
using UnityEngine;

public class TunnelGatesControler : MonoBehaviour
{
    Vector3 m_placedAt;

    public void Init(Vector3 pos)
    {
        m_placedAt = pos;
    }
}
