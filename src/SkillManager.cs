/*
 * Forwards a skill request from the runner on this object to the first InGameSkill found in its
 * children.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillManager : MonoBehaviour
{
    TomRunnerController m_character;

    void Start()
    {
        m_character = GetComponent<TomRunnerController>();
    }

    void Update()
    {

    }

    public void Use()
    {
        InGameSkill s = gameObject.GetComponentInChildren<InGameSkill>();
        if (s != null)
        {
            s.Use(m_character);
        }
    }
}
