/*
 * Status effect that drops the unit's armor to 0.1 for its duration, shows an armor-break emitter
 * above the unit, and restores the saved armor when it ends.
 */
using UnityEngine;

public class StatusEffectBrokenArmor : StatusEffect
{
    private float m_originalArmor;

    public StatusEffectBrokenArmor(Unit _unit, StatusEffectData statusData) : base(_unit, statusData)
    {
        // Armor at or below 0.1 is left alone and m_originalArmor stays zero, so EndEffect skips
        // the restore.
        if (unit.m_unitDefinition.armor > 0.1f)
        {
            m_originalArmor = unit.m_unitDefinition.armor;
            unit.m_unitDefinition.SetArmor(0.1f);
        }
        GameObject obj = unit.CreateEmitter((GameObject)ControllerBattlefield.Instance.battlefieldPrefabsShared.PrefabArmourBreakRef.m_asset);

        // The emitter sits 3 units up and 1 unit sideways. The side flips with the active player's
        // battlefield side, not the unit's owner.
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
        if (m_originalArmor > 0.1f)
            unit.m_unitDefinition.SetArmor(m_originalArmor);
    }
    //
}
