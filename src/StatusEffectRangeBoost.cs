/*
 * Status effect that sets a unit's ranged skill to 0.95 and raises its ranged attack rate by half,
 * then restores both from saved values when it ends.
 */
using UnityEngine;

public class StatusEffectRangeBoost : StatusEffect
{
    private float m_originalRangedAttackRate;
    private float m_originalRangedSkill;

    public StatusEffectRangeBoost(Unit _unit, StatusEffectData statusData) : base(_unit, statusData)
    {
        m_originalRangedSkill = unit.m_unitDefinition.rangedSkill;
        // The melee skill is passed back unchanged because SetWeaponSkills takes both skills. The
        // ranged skill is set to a fixed 0.95, not scaled.
        unit.m_unitDefinition.SetWeaponSkills(unit.m_unitDefinition.meleeSkill, 0.95f);
        m_originalRangedAttackRate = unit.m_rangedWeapon.attackRate;
        // For example, a rate of 2 becomes 3, and EndEffect writes 2 back.
        unit.m_rangedWeapon.SetAttackRate(unit.m_rangedWeapon.attackRate * 1.5f);
    }
    //
    // Called each tick ----------------------------------------
    public override void Update()
    {
        base.Update();
    }
    //
    //  Status Ended ----------------------------------------
    public override void EndEffect()
    {
        base.EndEffect();
        unit.m_unitDefinition.SetWeaponSkills(unit.m_unitDefinition.meleeSkill, m_originalRangedSkill);
        unit.m_rangedWeapon.SetAttackRate(m_originalRangedAttackRate);
    }
    //
}
