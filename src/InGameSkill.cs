/*
 * Tracks one skill's cooldown and active window. Use records the start time and plays an effect on
 * the runner. Update counts the cooldown down each frame, calls OnExpire once the active duration
 * has passed, and fills a UI bar from the cooldown. OnExpire restarts the cooldown through Reset,
 * so the wait that CanUse checks begins when the active window ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class InGameSkill : MonoBehaviour 
{
    public Image m_bar;


    /// <summary>
    /// Time.time of the last Use; 0 means no active window is pending.
    /// </summary>
    float m_skillUseTime;


    TomRunnerController m_runner;
    float m_remainingCooltime;

    float m_cooltime = 20;
    float m_activeDuration = 5;

	// Use this for initialization
	void Start () 
    {
    }
	
	// Update is called once per frame
	void Update () 
    {
        m_remainingCooltime -= Time.deltaTime;

		if(m_skillUseTime!=0 && Time.time > m_skillUseTime + m_activeDuration)
        {
            OnExpire();
            m_skillUseTime = 0;
        }

        // Fraction of the cooldown elapsed: with a 20 s cooldown and 5 s remaining this is 0.75. A
        // negative remaining time pushes it past 1, and the clamp below holds that at a full bar.
        float v = 1.0f - m_remainingCooltime / m_cooltime;
        if(m_bar!=null)
        {
            m_bar.fillAmount = Mathf.Clamp(v, 0, 1);
        }
	}

    public bool isActive { get { return m_skillUseTime != 0 && Time.time < m_skillUseTime + m_activeDuration; } }

    public void Use(UnityEngine.Object owner)
    {
        m_runner = owner as TomRunnerController;

        if (m_runner)
        {
            m_runner.PlayAnimation("run", 0.2f, float.NegativeInfinity, -1);
            ShowEffect();
        }
        m_skillUseTime = Time.time;

    }

    public bool CanUse()
    {
        return m_remainingCooltime <= 0;
    }

    public void OnExpire()
    {
        if (m_runner)
        {
            m_runner.PlayAnimation("run", 0.2f, float.NegativeInfinity, -1);

            ShowEffect();
        }
        Reset();
    }

    void ShowEffect()
    {
        m_runner.AddExplosionEffect();
    }

    public void Init()
    {
        Reset();
    }

    void Reset()
    {
        m_remainingCooltime = m_cooltime;
    }
}
