/*
 * Status effect that heals a unit by 8% of its current health every 2 seconds while the unit is
 * out of combat.
 */
using UnityEngine;

public class StatusEffectResilience : StatusEffect
{
    private float m_regenTime;
    private float m_regenInterval;
    private float m_regenPower;

    //  Constructor ----------------------------------------
    public StatusEffectResilience(Unit _unit, StatusEffectData statusData) : base(_unit, statusData)
    {
        m_regenInterval = 2.0f;
        m_regenPower = 0.08f;
    }
    //
    // Called each tick ----------------------------------------
    public override void Update()
    {
        base.Update();

        if (m_regenTime > 0)
        {
            m_regenTime -= Time.deltaTime;
        }
        else if (!unit.InCombat())
        {
            m_regenTime = m_regenInterval;
            unit.IncreaseHealth((int)(unit.currentHealth * m_regenPower));
        }
    }
    //
}
