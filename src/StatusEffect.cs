/*
 * Timed status effect bound to a Unit. The constructor copies type and duration from
 * StatusEffectData and, for aura and wave types, spawns a visual parented at the unit's origin.
 * Callers tick it with Update, which counts time down to zero unless the effect is constant, and
 * read alive to see whether it still runs. EndEffect zeroes the time and destroys the visual.
 * Several subclasses hook the constructor, Update and EndEffect to change unit stats and put them
 * back.
 */
using UnityEngine;

public class StatusEffect
{
    public enum StatusEffectType
    {
        EFFECT_NONE,
        EFFECT_STUN,
        EFFECT_AGILITY_BOOST,
        EFFECT_TACTICAL_AURA, // Dark Angels
        EFFECT_ASSAULT_AURA, // Dark Angels
        EFFECT_DEVASTATOR_AURA, // Dark Angels
        EFFECT_RESILIENCE, // Dark Angels
        EFFECT_BROKEN_ARMOR, // Dark Angels
        EFFECT_FRENZY, // Dark Angels
        EFFECT_GUARDSMAN_AURA, // Imperial Guard
        EFFECT_MOVE_THROUGH_COVER,
        EFFECT_NO
    }
    //  variables ----------------------------------------
    private GameObject m_effect;
    public Unit unit { get; private set; }
    public StatusEffectType effectType { get; private set; }
    /// <summary>
    /// Holds the remaining seconds. A value at or below zero means the effect has ended, as alive
    /// reports.
    /// </summary>
    public float time { get; private set; }
    //
    //  Constructor ----------------------------------------
    private bool m_bConstant;
    public StatusEffect(Unit _unit, StatusEffectData statusData)
    {
        unit = _unit;
        effectType = statusData.effectType;
        time = statusData.time;
        m_bConstant = false;
        // A negative duration marks a constant effect. The flag stops Update from counting down,
        // and time becomes 1 so alive stays true until EndEffect or UpdateTime changes it.
        if (time < 0f)
        {
            m_bConstant = true;
            time = 1f;
        }

        // A zero duration spawns no visual, and such an effect reports not alive from the start.
        if (time > 0f)
        {
            switch (effectType)
            {
                // Stun creates no visual here.
                case StatusEffectType.EFFECT_STUN:

                    break;
                //  Dark Angels
                case StatusEffectType.EFFECT_TACTICAL_AURA:
                    // Aura prefabs are looked up for the unit's player and instantiated at the
                    // world origin, then parented so that a local position of zero centres them on
                    // the unit.
                    m_effect = (GameObject)MonoBehaviour.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(unit.player).PrefabAuraTacticalRef.m_asset, Vector3.zero, Quaternion.identity);
                    m_effect.transform.parent = unit.transform;
                    m_effect.transform.localPosition = Vector3.zero;
                    break;
                case StatusEffectType.EFFECT_ASSAULT_AURA:
                    m_effect = (GameObject)MonoBehaviour.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(unit.player).PrefabAuraAssaultRef.m_asset, Vector3.zero, Quaternion.identity);
                    m_effect.transform.parent = unit.transform;
                    m_effect.transform.localPosition = Vector3.zero;
                    break;
                case StatusEffectType.EFFECT_DEVASTATOR_AURA:
                    m_effect = (GameObject)MonoBehaviour.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(unit.player).PrefabAuraDevastatorRef.m_asset, Vector3.zero, Quaternion.identity);
                    m_effect.transform.parent = unit.transform;
                    m_effect.transform.localPosition = Vector3.zero;
                    break;
                case StatusEffectType.EFFECT_BROKEN_ARMOR:
                    // Wave prefabs come from the Dark Angels set fetched with null rather than the
                    // unit's player. Both the set and the asset are checked, so if either is
                    // missing, m_effect stays null. The wave is rotated 90 degrees about X.
                    if (ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(null) != null)
                    {
                        Object obj = ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(null).PrefabArmourBreakWaveRef.m_asset;
                        if (obj != null)
                        {
                            m_effect = (GameObject)MonoBehaviour.Instantiate(obj, Vector3.zero, Quaternion.Euler(90.0f, 0.0f, 0.0f));
                            m_effect.transform.parent = unit.transform;
                            m_effect.transform.localPosition = Vector3.zero;
                        }
                    }
                    break;
                case StatusEffectType.EFFECT_FRENZY:
                    if (ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(null) != null)
                    {
                        Object obj = ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(null).PrefabFrenzyWaveRef.m_asset;
                        if (obj != null)
                        {
                            m_effect = (GameObject)MonoBehaviour.Instantiate(obj, Vector3.zero, Quaternion.Euler(90.0f, 0.0f, 0.0f));
                            m_effect.transform.parent = unit.transform;
                            m_effect.transform.localPosition = Vector3.zero;
                        }
                    }
                    break;
                //  Imperial Guard
                case StatusEffectType.EFFECT_GUARDSMAN_AURA:
                    m_effect = (GameObject)MonoBehaviour.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsImpG(unit.player).PrefabAuraSergeantRef.m_asset, Vector3.zero, Quaternion.identity);
                    m_effect.transform.parent = unit.transform;
                    m_effect.transform.localPosition = Vector3.zero;
                    break;
                default:
                    break;
            }
        }
    }
    //
    public void UpdateTime(float _time)
    {
        time = _time;
    }

    //  Update effect (every tick) ----------------------------------------
    public virtual void Update()
    {
        // Time is clamped at zero so that alive turns false and the value never ends below zero.
        if (time > 0.0f && !m_bConstant)
        {
            time -= Time.deltaTime;

            if (time < 0)
                time = 0;
        }
    }
    //
    //  EndEffect ----------------------------------------
    public virtual void EndEffect()
    {
        // Zeroing the time makes alive false even for constant effects. The visual is destroyed
        // only if one was spawned.
        time = 0f;
        if (m_effect != null)
            Object.Destroy(m_effect);
    }
    //
    //  Status ------------------------------------------
    public bool alive { get { return time <= 0f ? false : true; } }
    //
}
