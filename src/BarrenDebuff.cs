// BarrenDebuff: an action of the battle manager that is executing while the main runner is inside one of its stretches of track.
using System.Collections.Generic;
using Tangent.Game;

public class BarrenDebuff : Action
{
    readonly List<UnityEngine.Vector2> m_ranges = new List<UnityEngine.Vector2>();

    public void AddBarrenDist(int graphicId, float start, float end)
    {
        m_ranges.Add(new UnityEngine.Vector2(start, end));
    }

    public void Clear()
    {
        m_ranges.Clear();
    }

    public bool IsExecuting()
    {
        ATBattleManager bm = BattleManager.Instance as ATBattleManager;
        TomRunnerController runner = bm != null ? bm.GetMain() : null;
        if (runner == null) return false;
        float z = runner.GetPosition().z;
        return m_ranges.Exists(r => z >= r.x && z <= r.y);
    }
}
