/*
 * An item moved by a private AI action added to its action pool, with a ShadowCaster sized to its
 * radius. On the first update, SetCenter places the item behind its spawn point. After that,
 * OnUpdate moves the centre forward along z once the main character is within range, and adds an
 * up-down or circular offset.
 */
using UnityEngine;
using Tangent.Game;

public class FlyingItem : TomInGameItem {
    private AI.MoveType m_moveType = AI.MoveType.Updown;
    private AI m_ai = new AI();

    protected override void SetupActionsOnce()
    {
        AddToActionPool(m_ai);
	    AddToActionPool(new ShadowCaster(GetRadius()));
    }

    protected override void OnFirstUpdate()
    {
        float speed = GetSpeed();
        m_ai.SetCenter(GetPosition(), m_moveType);
    }

    private class AI : AIAction
    {
        private TomRunnerController m_target
        {
            get
            {
                return ((TomInGameManager)InGameManager.Instance).GetMainCharacter();
            }
        }

        public enum MoveType
        {
            Circulation,
            Updown,
            Linear
        }

        private Vector3 m_curCenter;
        private MoveType m_moveType = MoveType.Updown;

        protected override void OnExecution()
        {
        }

        protected override void OnUpdate()
        {
            float elapsed = GetElapsedTime();
            
            float rangeZ = GetOwner().GetRange();
            // The centre moves only while the main character is less than rangeZ behind it or
            // already ahead of it, at the item's speed times TimeManager.deltaTime.
            if (m_curCenter.z - rangeZ < m_target.GetPosition().z)
            {
                float speed = GetOwner().GetSpeed();
                m_curCenter.z += speed * TimeManager.deltaTime;
            }

            Vector3 p = m_curCenter;
            Vector3 l = Vector3.zero;
            if (m_moveType == MoveType.Updown)
            {
                // Up-down: PingPong runs 0 to 1 and back each second, and SmoothStep eases it into
                // a y offset between -1 and 3.
                l.y = Mathf.SmoothStep(-1f, 3f, Mathf.PingPong(elapsed, 1f));
            }
            else if (m_moveType == MoveType.Circulation)
            {
                // Circulation: the offset turns 90 degrees per second around the z axis, a full
                // turn every 4 seconds. The x radius is stretched to one lane width (3.3) and the
                // y radius stays 1; Linear adds no offset.
                l = Quaternion.AngleAxis(elapsed * 90f, Vector3.forward) * Vector3.right;
                l.x *= DynamicPlatform.widthPerLine;
            }

            p += l;
            
            GetOwner().SetPosition(p);
        }

        public void SetCenter(Vector3 c, MoveType moveType)
        {
            m_moveType = moveType;
            float rangeZ = GetOwner().GetRange();
            float speed = GetOwner().GetSpeed();

            // Example: range 20 and a character speed of 10 at c.z give time 2; with an item speed
            // of 5, the centre starts 10 units behind c.
            float time = rangeZ / m_target.GetSpeedAt(c.z);
            m_curCenter = c - (Vector3.forward * speed * time);
            GetOwner().SetPosition(m_curCenter);
            Execute();
        }
    }
}
