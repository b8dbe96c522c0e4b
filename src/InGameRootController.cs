// InGameRootController: sits on the in-game root object; the lobby and the result hide it, a new run shows it again.
using UnityEngine;

public class InGameRootController : MonoBehaviour
{
    static InGameRootController s_instance;

    void Awake()
    {
        s_instance = this;
    }

    public static void SetActiveRoot(bool active)
    {
        if (s_instance != null)
            s_instance.gameObject.SetActive(active);
    }
}
