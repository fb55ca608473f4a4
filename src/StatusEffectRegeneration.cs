/*
 * Status effect that heals its unit by 5 health once per second while it runs, unless its data
 * marks this unit as the originator.
 */
using UnityEngine;

public class StatusEffectRegeneration : StatusEffect
{
    private float m_regenTime;
    private float m_regenInterval;
    private int m_regenPower;
    private bool m_originator;
    //
    public StatusEffectRegeneration(Unit _unit, StatusEffectData statusData) : base(_unit, statusData)
    {
        m_regenInterval = 1.0f;
        m_regenPower = 5;
        m_originator = statusData.orginator;
    }
    //
    // Called each tick ----------------------------------------
    public override void Update()
    {
        base.Update();

        // m_regenTime starts at zero, so the first heal lands on the first tick and later ones
        // follow every interval.
        if (m_regenTime > 0)
        {
            m_regenTime -= Time.deltaTime;
        }
        else
        {
            m_regenTime = m_regenInterval;
            if (!m_originator)
            {
                unit.IncreaseHealth(m_regenPower);
            }
        }
    }
    //
}
