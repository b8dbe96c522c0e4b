// Stands in for the SkyboxCamera script (outside code, only a field type in TomInGameManager): plain stand-in.
using UnityEngine;

public class SkyboxCamera : MonoBehaviour
{
}
