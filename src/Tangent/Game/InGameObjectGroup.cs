// Tangent.Game.InGameObjectGroup: a set of in-game objects acting as one target; its representative is the first living one.
using System.Collections.Generic;

namespace Tangent.Game
{
    public class InGameObjectGroup
    {
        readonly List<InGameObject> m_members = new List<InGameObject>();

        public void Set(InGameObject o)
        {
            m_members.Clear();
            if (o != null) m_members.Add(o);
        }

        public InGameObject GetRep()
        {
            m_members.RemoveAll(o => o == null);
            InGameObject rep = m_members.Find(o => !o.IsDead());
            return rep != null ? rep : (m_members.Count > 0 ? m_members[0] : null);
        }
    }
}
