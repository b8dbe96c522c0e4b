// Kinds of sound effects that SoundMgr plays.
namespace RennoTro
{
    public enum ESOUND_TYPE
    {
        Effect,
        UI,
        Narration,
    }
}
