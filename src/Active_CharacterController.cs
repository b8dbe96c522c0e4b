// Active_CharacterController: the character the out-game screens show as chosen, and whether it came from a gacha unlock.
using RennoTro;
using UnityEngine;

public class Active_CharacterController : MonoBehaviour
{
    static int s_characterIndex;

    public static bool CharacterGachaUnLock;

    public static void SetCharacterIndex(int id)
    {
        s_characterIndex = id;
    }

    public static int GetCharacterIndex()
    {
        return s_characterIndex != 0 ? s_characterIndex : MonoSingleton<PlayerData>.instance.GetCurCharacterID();
    }
}
