/*
 * Status effect that carries a morale amount and an originator flag from StatusEffectData. It
 * changes no unit stats itself and returns the amount as a float.
 */
using UnityEngine;

public class StatusEffectMoraleBoost : StatusEffect
{
    private int m_moraleAmount;
    private bool m_originator;
    //
    public float GetMoraleBoostAmount() { return m_moraleAmount; }

    //  Constructor ----------------------------------------
    public StatusEffectMoraleBoost(Unit _unit, StatusEffectData statusData) : base(_unit, statusData)
    {
        m_moraleAmount = statusData.amount;
        m_originator = statusData.orginator;
    }
    //
}
