// Tangent.Game.GenericPool: keeps one value per key so it is built once and reused.
using System.Collections.Generic;

namespace Tangent.Game
{
    public class GenericPool<TKey, TValue> where TValue : class
    {
        readonly Dictionary<TKey, TValue> m_items = new Dictionary<TKey, TValue>();

        public TValue Find(TKey key)
        {
            TValue v;
            return m_items.TryGetValue(key, out v) ? v : null;
        }

        public void Add(TKey key, TValue value)
        {
            m_items[key] = value;
        }
    }
}
