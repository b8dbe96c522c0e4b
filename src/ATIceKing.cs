using UnityEngine;
using Tangent.Game;

/// <summary>
/// Mob that plugs an IceKingAI in as its attack AI. It keeps the chase settings given to it, which
/// the rest of the game reads back through getters.
/// </summary>
public class ATIceKing : ATMob
{
    IceKingAI m_icekingAI = new IceKingAI();
    float ChaseTime;
    float IncreaseATKSpeed;
    float IncreaseMonsterSpeed;
    float ChaseStartPosition;
    float ChaseEndPosition;
    protected override Tangent.Game.IGOAction GetAttackAIInstance()
    {
        // The base class obtains the attack behaviour here, so the ice king's attacks come from
        // this single IceKingAI instance.
        return m_icekingAI;
    }

    public void InitIceKing()
    {
        m_icekingAI.InitIceKingState();
    }

    public void SetAttackCoolTime(float cooltimeFactor)
    {
        m_icekingAI.SetAttackCoolTime(cooltimeFactor);
    }

    public void SetChasePatternData(ChasePatternSettingInfo info)
    {
        // The settings are copied as they come, and the getters return these copies.
        ChaseTime = info.ChaseTime;
        IncreaseATKSpeed = info.IncreaseATKSpeed;
        IncreaseMonsterSpeed = info.IncreaseMonsterSpeed;
        ChaseStartPosition = info.ChaseStartPosition;
        ChaseEndPosition = info.ChaseEndPosition;
    }

    public float GetChaseTime()
    {
        return ChaseTime;
    }
    public float GetChaseStartPosition()
    {
        return ChaseStartPosition;
    }
    public float GetChaseEndPosition()
    {
        return ChaseEndPosition;
    }

    public float GetIncreaseATKSpeed()
    {
        return IncreaseATKSpeed;
    }

    public float GetIncreaseSpeed()
    {
        return IncreaseMonsterSpeed;
    }
}
