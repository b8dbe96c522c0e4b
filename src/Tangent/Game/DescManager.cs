using UnityEngine;
using System.Collections.Generic;

namespace Tangent.Game
{
    /// <summary>
    /// DescManager는 스킬, 어빌리티 등 캐릭터에 붙어 동작하는 Action들의 설명을 관리한다.
    /// </summary>
    public class DescManager {

    	public class Desc
        {

        }

        /// <summary>
        /// One shared table for the whole program; adding under an existing name replaces the old
        /// entry.
        /// </summary>
        static Dictionary<string, Desc> m_descs = new Dictionary<string, Desc>();

        /// <summary>
        /// Returns null for a name that was never added.
        /// </summary>
        public static Desc Get(string name)
        {
            Desc d = null;
            if (!m_descs.TryGetValue(name, out d))
                return null;

            return d;
        }
        public static void Add(string name, Desc desc)
        {
            m_descs[name] = desc;
        }
    }
}
