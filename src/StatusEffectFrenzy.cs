/*
 * Status effect that doubles a unit's melee and ranged attack rates and shows a frenzy emitter
 * above it. When it ends, it writes the saved rates back.
 */
using UnityEngine;

public class StatusEffectFrenzy : StatusEffect
{
    private float m_originalMeleeAttackRate;
    private float m_originalRangedAttackRate;
    //
    public StatusEffectFrenzy(Unit _unit, StatusEffectData statusData) : base(_unit, statusData)
    {
        // Rates are saved before doubling, so EndEffect restores these exact values. For example,
        // 1.5 becomes 3 and returns to 1.5, which overwrites any other change made to the rate in
        // between.
        m_originalMeleeAttackRate = unit.m_meleeWeapon.attackRate;
        m_originalRangedAttackRate = unit.m_rangedWeapon.attackRate;
        unit.m_meleeWeapon.SetAttackRate(unit.m_meleeWeapon.attackRate * 2);
        unit.m_rangedWeapon.SetAttackRate(unit.m_rangedWeapon.attackRate * 2);

        GameObject obj = unit.CreateEmitter((GameObject)ControllerBattlefield.Instance.battlefieldPrefabsShared.PrefabFrenzyRef.m_asset);
        // The emitter goes to x of -1 when the active player is on the right side and +1
        // otherwise, and 3 units up in both cases.
        if (ControllerBattlefield.Instance.activePlayer.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_RIGHT)
        {
            obj.transform.localPosition = new Vector3(-1.0f, 3.0f, 0.0f);
        }
        else
        {
            obj.transform.localPosition = new Vector3(1.0f, 3.0f, 0.0f);
        }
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
        unit.m_meleeWeapon.SetAttackRate(m_originalMeleeAttackRate);
        unit.m_rangedWeapon.SetAttackRate(m_originalRangedAttackRate);
    }
    //
}
