// Tangent.Game.TeamManager: hands out team ids and says which objects are hostile (those of different teams).
namespace Tangent.Game
{
    public class TeamManager
    {
        public void CreateTwoSides(out int a, out int b)
        {
            a = (int)ETEAM_TYPE.OBJECT + 1;
            b = (int)ETEAM_TYPE.OBJECT + 2;
        }

        public bool IsHostile(InGameObject a, InGameObject b)
        {
            return a != null && b != null && a.GetTeam() != b.GetTeam();
        }
    }
}
