// Tangent.Game.ETEAM_TYPE: the team of objects that belong to no side.
namespace Tangent.Game
{
    public enum ETEAM_TYPE
    {
        OBJECT = 0,
    }
}
