/*
 * Holds current and maximum HP and shows their ratio as the fill of a UI Image each time they
 * change. Damage stops at 0 and healing at the maximum, while SetCurrentHP sets the value directly
 * with no clamp.
 */
using UnityEngine;
using UnityEngine.UI;


public class HPObject : MonoBehaviour {
    
    private float m_maxHP;
    private float m_curHP;
    public Image m_bar;

    public void Init(float m) {
        // Init should run first: normalizedHP divides by m_maxHP, and with a maximum of 0 the
        // ratio is not a finite number.
        m_curHP = m_maxHP = m;
        UpdateBar();
    }

    public void SetCurrentHP(int c) {
        m_curHP = c;
        UpdateBar();
    }

    public void Damaged(float amount) {
        m_curHP = Mathf.Max(0, m_curHP - amount);
        UpdateBar();
    }

    public void Heal(float amount) {
        m_curHP = Mathf.Min(m_maxHP, m_curHP + amount);
        UpdateBar();
    }

    void UpdateBar() {
        if (m_bar) {
            m_bar.fillAmount = normalizedHP;
        }
    }

    public bool IsDead {
        get {
            // Dead at zero or below.
            return m_curHP <= 0f;
        }
    }

    public float normalizedHP {
        get {
            return m_curHP / m_maxHP;
        }
    }
}
