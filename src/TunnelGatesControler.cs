// TunnelGatesControler: on tunnel platform prefabs; told where its platform was placed.
using UnityEngine;

public class TunnelGatesControler : MonoBehaviour
{
    public void Init(Vector3 pos)
    {
    }
}
