// Background music sets that SoundMgr holds.
namespace RennoTro
{
    public enum EBGM_THEMA
    {
        BGM,
    }
}
