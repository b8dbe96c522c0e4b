/*
 * Base for characters that aim attacks and report their centre one radius above their position
 * along their up vector. It adds a vulnerability flag that gates damage over time, which reuses
 * one DotDamage action per character.
 */
using UnityEngine;
using Tangent.Game;

public abstract class ATCharacter : ATInGameObjectAbility {

    protected Transform m_dummy001;
    bool m_vulnerable = true;
    

    public override void OnModelChanged()
    {
        base.OnModelChanged();

        // Looks up the named child again after every model change, including inactive children.
        m_dummy001 = Radical.FindChildIncludingDeactivated(this.transform, "Dummy001");
    }

    public override Vector3 GetAttackPosition()
    {
        return GetPosition() + GetUp() * GetRadius();
    }

    public override Vector3 GetCenterPosition()
    {
        return GetPosition() + GetUp() * GetRadius();
    }
 
    public void SetVulnerable(bool b)
    {
        m_vulnerable = b;
    }

    public bool GetVulnerable()
    {
        return m_vulnerable;
    }

    public virtual void DotDamage(float executionTime, float repeatingTime, float damage)
    {
        if (m_vulnerable)
        {
            // An existing DotDamage action is reused and reconfigured, so a new call restarts the
            // effect with the new time, interval and damage instead of stacking.
            DotDamage da = GetAction<DotDamage>() as DotDamage;
            if (da == null)
                da = AddToActionPool(new DotDamage()) as DotDamage;

            da.SetExecutionTime(executionTime);
            da.SetRepeatingTimeGap(repeatingTime);
            da.SetMainValue(damage);
            da.Enable();
            da.Execute();
            da.StartDotDamage();
        }
    }
}
