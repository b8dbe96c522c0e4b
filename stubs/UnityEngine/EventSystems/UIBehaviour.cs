// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour: plain stand-in, written for this headless build.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
