/*
 * Carries out the special abilities of individual units: teleport, sergeant auras, psychic
 * effects, refractor field, flamethrower spin, grenades and cannon fire, jetpack landing, beam
 * attacks, and the general path that triggers abilities. Many public entry points only pass the
 * name of a matching *Internal method and packed arguments to NetworkFunction. That Internal
 * method then sets animation flags, timers, effect objects and target fields on this unit. Timed
 * effects such as inferno, dominate, fire-on-my-target and look-out-sir advance in Update* methods
 * that subtract Time.deltaTime, so those methods are written to run once per frame and undo their
 * changes when the timer runs out. Abilities are activated by name through reflection on
 * Abilities.Instance, and only pass when the unit is not stunned or fleeing against a wall and the
 * tutorial state allows it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public partial class Unit : SpawnableObject                 // Server + Local
{
    #region Teleport
    /// <summary>
    /// Plays the rally dialogue line if a dialogue controller exists, then removes the unit through
    /// CompleteTeleport before releasing any tower it manned.
    /// </summary>
    protected void StartTeleportInternal()
    {
        if (SOVDialogueController.instance != null)
            SOVDialogueController.instance.TriggerLine(m_unitScript, "RALLY");

        CompleteTeleport();
        UnmanTower();
    }
    protected void CompleteTeleport()
    {
        // Only the locally owned copy puts a card back, using the unit's original card data at its
        // current world position; other copies just kill the unit.
        if (IsLocallyOwned())
        {
            // The unit being destroyed might be the selected unit.
            Card card = ControllerBattlefield.Instance.CreateCardAtWorldLocation(player, transform.position, m_originalCardData);
            if (card != null)
            {
                // Force the card to clear any hand state and mulligan state it may have derived from it's original owner.
                card.Reattach();
                ControllerBattlefield.Instance.DeselectCard();
            }
        }
        // Runs on every copy, whether or not a card was created.
        KillImmediately();
    }
    #endregion
    #region Sergeant
    public void StartAuraAbility(Abilities.AuraType _aura, UnitAbility.AbilityInputType dir)
    {
        // Packs both enum names into one string joined by ';', for example
        // "AURA_NONE;INPUT_PASSIVE", which StartAuraAbilityInternal splits back in the same order.
        NetworkFunction("StartAuraAbilityInternal", _aura.ToString() + ";" + dir.ToString());
    }
    protected void StartAuraAbilityInternal(string parameters)
    {
        // Field 0 is the aura type; Enum.Parse throws if the name does not match a member of
        // Abilities.AuraType.
        m_auraType = (Abilities.AuraType)Enum.Parse(typeof(Abilities.AuraType), parameters.Split(';')[0]);
        // Field 1 is the input direction, parsed the same way and throwing on an unknown name.
        UnitAbility.AbilityInputType newAbilityInputDir = (UnitAbility.AbilityInputType)Enum.Parse(typeof(UnitAbility.AbilityInputType), parameters.Split(';')[1]);

        // Stays set until StopActiveAbilityInternal clears it together with the aura type and
        // object.
        m_anim_bContinuousActivity = true;

        // Instantiate different radium from the Interface Controlers prefab list based on the unit ID 
        switch (m_unitDefinition.ID)
        {
            case "AssaultMarine":
                // Every branch uses the same origin and the same 90-degree X rotation; only the
                // prefab taken from the interface controller changes.
                m_auraObject = (GameObject)Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabSergeantAssaultActionRadius, Vector3.zero, Quaternion.Euler(90, 0, 0));
                break;
            case "DevastatorMarine":
                m_auraObject = (GameObject)Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabSergeantDevastatorActionRadius, Vector3.zero, Quaternion.Euler(90, 0, 0));
                break;
            case "TacticalMarine":
                m_auraObject = (GameObject)Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabSergeantTacticalActionRadius, Vector3.zero, Quaternion.Euler(90, 0, 0));
                break;
            case "GuardsmanSergeant":
                m_auraObject = (GameObject)Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabSergeantGuardsmanActionRadius, Vector3.zero, Quaternion.Euler(90, 0, 0));
                break;
            // Any unit ID not listed falls back to the tactical radius prefab.
            default:
                m_auraObject = (GameObject)Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabSergeantTacticalActionRadius, Vector3.zero, Quaternion.Euler(90, 0, 0));
                break;
        }

        m_auraObject.transform.parent = transform;
        // With the unit at scale 1, a local Y of 0.1 minus the unit's world Y puts the radius at
        // world height 0.1; for example, a unit at y = 2 gets local y = -1.9.
        m_auraObject.transform.localPosition = new Vector3(0, 0.1f - transform.position.y, 0);

        // A unit on a tower gets a radius 1.4 times larger, so a scale of 1 becomes 1.4.
        if (m_tower != null)
            m_auraObject.transform.localScale *= 1.4f;
    }
    #endregion
    #region Librarian
    /// <summary>
    /// Delegates activation to m_precognition with this unit as the owner, then plays the start
    /// sound.
    /// </summary>
    public void ActivatePrecognition()
    {
        m_precognition.Activate(this);
        AudioController.PlayEvent("WEA_DA_LIBRARIAN_PRECOGNITION");
    }
    public bool IsPrecognitionActive()
    {
        return m_precognition.IsActive();
    }
    public void Inferno(Unit target)
    {
        NetworkFunction("InfernoInternal", target);
    }
    /// <summary>
    /// Sets only the cast state; the fire effect is spawned by UpdateInferno once m_castTimeTimer
    /// has counted down.
    /// </summary>
    protected void InfernoInternal(Unit target)
    {
        m_anim_bSpecial2 = true;
        m_infernoTarget = target;
        m_castTimeTimer = INFERNO_CAST_TIME;
    }
    /// <summary>
    /// Runs in phases: count down the cast time, spawn the fire effect 2 units above the target
    /// once, damage units near the effect while m_infernoTimer runs, and destroy the effect once
    /// that timer has run out and no new target is pending.
    /// </summary>
    public void UpdateInferno()
    {
        if (m_castTimeTimer > 0)
        {
            m_castTimeTimer -= Time.deltaTime;
        }
        else if (m_infernoTarget != null)
        {
            Vector3 pos = m_infernoTarget.transform.position;
            pos.y += 2;

            // The effect is spawned with a -90 degree X rotation and no parent, so it stays where
            // the target stood when the cast finished.
            Vector3 rot = new Vector3(-90, 0, 0);

            m_infernoFX = (GameObject)Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabInfernoRef.m_asset, pos, Quaternion.Euler(rot));
            // Clearing the target makes the spawn branch run only once per cast.
            m_infernoTarget = null;
            m_infernoTimer = INFERNO_DURATION;

            m_anim_bSpecial2 = false;

            AudioController.PlayEvent("WEA_DA_LIBRARIAN_PYROMANCY");
        }

        if (m_infernoTimer > 0)
        {
            m_infernoTimer -= Time.deltaTime;

            // The sphere is centred on the effect rather than the target, so units that walk into
            // the fire are hit as well.
            Collider[] hits = Physics.OverlapSphere(m_infernoFX.transform.position, INFERNO_RADIUS);
            foreach (Collider col in hits)
            {
                if (col.gameObject.GetComponent<Unit>() != null)
                {
                    Unit unit = col.gameObject.GetComponent<Unit>();

                    // m_lastTookDamageTimer gives each unit a cooldown of INFERNO_TIMERDAMAGE
                    // seconds between hits; the caster and units of the active player are skipped.
                    if (Time.time > unit.m_lastTookDamageTimer + INFERNO_TIMERDAMAGE && unit != this && unit.player != ControllerBattlefield.Instance.activePlayer)
                    {                        
                        unit.DecreaseArmoredHealth(INFERNO_DAMAGE);
                        unit.m_lastTookDamageTimer = Time.time;
                    }
                }
            }

        }
        else if (m_infernoTarget == null)
        {
            // Reached on every frame after the duration ends, until a new cast sets a target
            // again.
            Destroy(m_infernoFX);
            m_infernoFX = null;
        }

    }
    public void Dominate(Unit target)
    {
        NetworkFunction("DominateInternal", target);
    }
    /// <summary>
    /// Halves the target's weapon damage and armor for DOMINATE_DURATION; UpdateDominate later
    /// doubles the same values back.
    /// </summary>
    protected void DominateInternal(Unit target)
    {
        m_anim_bSpecial = true;

        AudioController.PlayEvent("WEA_DA_LIBRARIAN_DOMINATE");

        Vector3 pos = target.transform.position;
        pos.y += pos.y + 2;

        m_dominateEndFX = (GameObject)Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabDominateEndFXRef.m_asset, pos, target.transform.rotation);
        // Parented to the target so the end effect follows it while it moves.
        m_dominateEndFX.transform.parent = target.transform;

        pos = transform.position;
        pos.y += pos.y + 2;

        m_dominateBeginFX = (GameObject)Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabDominateEndFXRef.m_asset, pos, target.transform.rotation);
        // The begin effect is parented to the caster instead; UpdateDominate removes it once fewer
        // than 6 seconds remain.
        m_dominateBeginFX.transform.parent = transform;

        m_dominateTimer = DOMINATE_DURATION;

        m_dominateTarget = target;

        if (m_dominateTarget.meleeWeapon != null)
            m_dominateTarget.m_meleeWeapon.SetDamage(m_dominateTarget.m_meleeWeapon.damage / 2);
        if (m_dominateTarget.rangedWeapon != null)
            m_dominateTarget.m_rangedWeapon.SetDamage(m_dominateTarget.m_rangedWeapon.damage / 2);

        m_dominateTarget.m_unitDefinition.SetArmor(m_dominateTarget.m_unitDefinition.GetArmor() / 2);
    }
    /// <summary>
    /// While the timer runs it only counts down and drops the begin effect; after that, the restore
    /// branch runs once because it clears m_dominateTarget.
    /// </summary>
    void UpdateDominate()
    {
        if (m_dominateTimer > 0)
        {
            m_dominateTimer -= Time.deltaTime;

            // From here on, this branch repeats each frame until the timer ends and destroys an
            // already destroyed or null begin effect.
            if (m_dominateTimer < 6)
            {
                m_anim_bSpecial = false;
                Destroy(m_dominateBeginFX);
                m_dominateBeginFX = null;
            }
        }
        else if (m_dominateTarget != null)
        {
            // Doubles each value that DominateInternal halved, using the same null checks so that
            // only the stats that were changed are restored.
            if (m_dominateTarget.meleeWeapon != null)
                m_dominateTarget.m_meleeWeapon.SetDamage(m_dominateTarget.m_meleeWeapon.damage * 2);
            if (m_dominateTarget.rangedWeapon != null)
                m_dominateTarget.m_rangedWeapon.SetDamage(m_dominateTarget.m_rangedWeapon.damage * 2);

            m_dominateTarget.m_unitDefinition.SetArmor(m_dominateTarget.m_unitDefinition.GetArmor() * 2);

            m_dominateTarget = null;           
            
            Destroy(m_dominateEndFX);
            Destroy(m_dominateBeamFX);
            m_dominateEndFX = null;
            m_dominateBeamFX = null;
        }
    }
    /// <summary>
    /// Points the spell node at pos and stretches the beam along its local X by the distance; for
    /// example, a target 5 units away gives a scale of (5, 1, 1).
    /// </summary>
    void DrawDominateBeam(Vector3 pos)
    {
        spellFXNode.gameObject.SetActive(true);
        Vector3 dir = pos - spellFXNode.position;
        float distance = dir.magnitude;
        dir.Normalize();
        spellFXNode.transform.forward = dir;
        beamEffect.transform.localScale = new Vector3(distance, 1, 1);
    }
    /// <summary>
    /// Needs a child named "Librarian_Telekine_Dome" holding at least one
    /// AnimatedTextureExtendedUV, including inactive ones; index 0 is the first one found.
    /// </summary>
    public void InitialiseTelekineDome()
    {
        domeTransforms = transform.Find("Librarian_Telekine_Dome");
        domeTransforms.localScale = new Vector3(DOME_SCALE, DOME_SCALE, DOME_SCALE);
        domeEffect = domeTransforms.gameObject.GetComponentsInChildren<AnimatedTextureExtendedUV>(true)[0];
        domeEffect.gameObject.SetActive(true);
        insideTelekineDome = true;
    }
    /// <summary>
    /// DOME_SCALE serves both as the dome's scale and as the overlap radius, so the tested area
    /// matches the visible dome only if the mesh has unit radius.
    /// </summary>
    public void UpdateTelekineDome()
    {        
        // While this unit lives, units of the active player in range are marked inside and all
        // other units in range are marked outside; a unit that leaves the sphere keeps its last
        // value.
        if (currentHealth > 0)
        {
            Collider[] hits = Physics.OverlapSphere(transform.position, DOME_SCALE);
            foreach (Collider col in hits)
            {
                if (col.gameObject.GetComponent<Unit>() != null)
                {
                    Unit unit = col.gameObject.GetComponent<Unit>();

                    if (unit.player == ControllerBattlefield.Instance.activePlayer)
                    {
                        unit.insideTelekineDome = true;
                    }
                    else
                    {
                        unit.insideTelekineDome = false;
                    }
                }
            }
        }
        else
        {
            // After death, only units of the active player in range are cleared, and the dome
            // effect is hidden.
            Collider[] hits = Physics.OverlapSphere(transform.position, DOME_SCALE);
            foreach (Collider col in hits)
            {
                if (col.gameObject.GetComponent<Unit>() != null)
                {
                    Unit unit = col.gameObject.GetComponent<Unit>();

                    if (unit.player == ControllerBattlefield.Instance.activePlayer)
                        unit.insideTelekineDome = false;
                }
            }
            domeEffect.gameObject.SetActive(false);
        }
    }
    public bool InisideTelekineDome()
    {
        return insideTelekineDome;
    }
    #endregion
    #region Guardsman
    public void ActivateRefractorField()
    {
        m_field.Activate(this);
        AudioController.PlayEvent("WEA_IG_REFRACTORFIELD_START");
    }
    /// <summary>
    /// Returns whatever the refractor field decides for a hit coming from hitSrc.
    /// </summary>
    public bool GearOrAbilityDenyHit(Vector3 hitSrc)
    {
        return m_field.TryDisperseHit(hitSrc);
    }
    public void FlamethrowerSpin()
    {
        NetworkFunction("FlamethrowerSpinInternal");
    }
    /// <summary>
    /// Does nothing unless the unit has a flamethrower node; each spin starts a new list of burnt
    /// units and a new emitter.
    /// </summary>
    void FlamethrowerSpinInternal()
    {
        if (m_flamethrowerNode != null)
        {
            SetImmune(Immune_e.IMMUNE_BUT_TAKES_DAMAGE);

            m_anim_bSpecial2 = true;
            m_bFlamethrowerEnabled = true;
            m_burntUnits = new List<Unit>();
            m_flamethrowerEffect = CreateEmitter(m_flamethrowerNode.gameObject, (GameObject) ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabEffectFlamethrowerRef.m_asset);
        }
    }
    /// <summary>
    /// Resets immunity to NOT_IMMUNE and disables the spin even if no spin was started; the emitter
    /// is removed only when one exists.
    /// </summary>
    public void EndFlamethrowerSpin()
    {
        SetImmune(Immune_e.NOT_IMMUNE);
        m_bFlamethrowerEnabled = false;
        if (m_flamethrowerEffect != null)
        {
            RemoveEmitter(m_flamethrowerEffect);
        }
    }
    public void StopTrukk()
    {
        NetworkFunction("StopTrukkInternal");
    }

    protected void StopTrukkInternal()
    {
        m_anim_bContinuousActivity = true;
    }
    public void StopActiveAbility()
    {
        NetworkFunction("StopActiveAbilityInternal");
    }

    /// <summary>
    /// The counterpart of StartAuraAbilityInternal: resets the aura type, stops the continuous
    /// animation and destroys the radius object.
    /// </summary>
    protected void StopActiveAbilityInternal()
    {
        m_auraType = Abilities.AuraType.AURA_NONE;
        m_anim_bContinuousActivity = false;
        Destroy(m_auraObject);
    }

    #endregion

    #region Ability
    /// <summary>
    /// INPUT_PASSIVE marks "nothing pending"; only one input type is stored, so a second call
    /// before the first fires replaces it, while each scheduled Invoke still runs.
    /// </summary>
    public void DelayedTriggerAbility(UnitAbility.AbilityInputType inputType, float delay)
    {
        if (m_delayedAbilityInputType != UnitAbility.AbilityInputType.INPUT_PASSIVE)
            DebugOut.Log("WARNING: About to replace a delayed ability trigger before first ability triggered");
        m_delayedAbilityInputType = inputType;
        Invoke("InternalDelayedAbility", delay);
    }

    public bool HasDelayedAbility()
    {
        return (m_delayedAbilityInputType != UnitAbility.AbilityInputType.INPUT_PASSIVE);
    }

    /// <summary>
    /// Resets the pending value after triggering, so HasDelayedAbility reports false again.
    /// </summary>
    void InternalDelayedAbility()
    {
        TriggerAbility(m_delayedAbilityInputType);
        m_delayedAbilityInputType = UnitAbility.AbilityInputType.INPUT_PASSIVE;
    }

    /// <summary>
    /// Fires every unconsumed ability that matches the input, not just the first one.
    /// Non-continuous abilities are consumed so they fire once, continuous ones record the input
    /// direction, and the aura is refreshed afterwards.
    /// </summary>
    public void TriggerAbility(UnitAbility.AbilityInputType inputType)        // Server + Local
    {
        if ( TutorialAllowActivateAbility() && !Stunned() && !m_bFleeAgainstWall )
        {
            foreach (UnitAbility ability in m_abilities)
            {
                if (ability.inputType == inputType && !ability.bConsumed)
                {
                    // Trigger the ability.
                    ActivateAbility(ability.ID);
                    if (!ability.bContinuous)
                    {
                        ability.bConsumed = true;
                    }
                    else
                    {
                        abilityInputDirection = inputType;
                    }
                }
            }

            UpdateAbilitiesAura();
        }
    }

    /// <summary>
    /// Marks matching non-continuous abilities as consumed without activating them, then refreshes
    /// the aura.
    /// </summary>
    public void AIConsumeAbility(string ID)
    {

        foreach (UnitAbility ability in m_abilities)
        {
           if (ability.ID == ID && !ability.bConsumed && !ability.bContinuous == true)
           {
             ability.bConsumed = true;
           }
        }

        UpdateAbilitiesAura();
    }

    /// <summary>
    /// Matches by substring, so a short ID can unconsume several abilities; for example, "Grenade"
    /// would match both "AThrowGrenadeFrag" and "AThrowGrenadeStikkBomb".
    /// </summary>
    public void UnconsumeAbility(string ID)
    {
        foreach (UnitAbility ability in m_abilities)
        {
            if (ability.ID.Contains(ID))
            {
                ability.bConsumed = false;
            }
        }
        UpdateAbilitiesAura();
    }

    /// <summary>
    /// Returns false only when one of the four listed tutorials is active and none of the four
    /// listed stages appears in its current stages; in every other case it returns true.
    /// </summary>
    bool TutorialAllowActivateAbility()
    {
        // disable DARKANGELS, ORK and IG(Aegis) abilities at certain moment of the tutorial
        if( TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive( new TutorialManager.TutorialType[]
				{
					TutorialManager.TutorialType.TT_DA_GRENADE
					, TutorialManager.TutorialType.TT_IG_AEGIS
					, TutorialManager.TutorialType.TT_IG_EMPEROR
					, TutorialManager.TutorialType.TT_ORK_GRENADE
				}) )
        {
            TutorialManager.BasicBuildingStages[] basicBuildingStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();

            if(     Radical.IndexOf<TutorialManager.BasicBuildingStages>(basicBuildingStages, TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_GRENADE_SWIPE) != -1
                ||  Radical.IndexOf<TutorialManager.BasicBuildingStages>(basicBuildingStages, TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_AEGIS_SWIPE) != -1
                ||  Radical.IndexOf<TutorialManager.BasicBuildingStages>(basicBuildingStages, TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES)      != -1
                ||  Radical.IndexOf<TutorialManager.BasicBuildingStages>(basicBuildingStages, TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE)              != -1
            )
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Type.GetMethod(string) finds only a public method with exactly this name. An unknown ID is
    /// silently ignored, while a name with overloads or a method whose parameters do not match one
    /// AbilityData throws.
    /// </summary>
    public void ActivateAbility(string abilityID)
    {
        // Look up the ability method with the name 'abilityID' on the abilities instance.

        MethodInfo method = Abilities.Instance.GetType().GetMethod(abilityID);

        if(method != null)
        {
            AbilityData data = new AbilityData();
            data.sourcePos = transform.position;
            data.sourceUnit = this;

            method.Invoke(Abilities.Instance, new object[] { data });
        
        
            // Tutorial progress is checked only after an ability method was actually found and
            // invoked.
            TutorialOnActivateAbility(abilityID);
        }
        
    }

    /// <summary>
    /// Advances the current tutorial stage when the ability it waits for is used. The grenade stage
    /// accepts either grenade ID, and it is checked before the aegis stage, which accepts only
    /// "ADefensiveDeploy".
    /// </summary>
    void TutorialOnActivateAbility(string abilityID)
    {
        if(     TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive( new TutorialManager.TutorialType[]
				{
					TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING
                    ,TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED
					, TutorialManager.TutorialType.TT_DA_GRENADE
					, TutorialManager.TutorialType.TT_IG_AEGIS
					, TutorialManager.TutorialType.TT_IG_EMPEROR
					, TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE
					, TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE
                    ,TutorialManager.TutorialType.TT_ORK_GRETCHIN
                    ,TutorialManager.TutorialType.TT_ORK_FRAZZLE
                    ,TutorialManager.TutorialType.TT_ORK_COMBINE
                    ,TutorialManager.TutorialType.TT_ORK_GRENADE
				}) )
        {
            TutorialManager.BasicBuildingStages[] basicBuildingStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();

            if( Radical.IndexOf<TutorialManager.BasicBuildingStages>(basicBuildingStages, TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_GRENADE_SWIPE) != -1 )
            {
                if( abilityID == "AThrowGrenadeFrag" )
                {
                    EnableTutorialHighlight( false, false );
                    TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_GRENADE_SWIPE);
                }
                else if( abilityID == "AThrowGrenadeStikkBomb" )
                {
                    EnableTutorialHighlight( false, false );
                    TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_GRENADE_SWIPE);
                }
            }
            else if( Radical.IndexOf<TutorialManager.BasicBuildingStages>(basicBuildingStages, TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_AEGIS_SWIPE) != -1 )
            {
                if( abilityID == "ADefensiveDeploy" )
                {
                    EnableTutorialHighlight( false, false );
                    TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_AEGIS_SWIPE);
                }
            } 
        }
    }
    #endregion
    #region Chaplain
    public void GetBackInTheFight()
    {
        NetworkFunction("GetBackInTheFightInternal");
    }
    protected void GetBackInTheFightInternal()
    {
        m_anim_bSpecial2 = true;

        List<Unit> playerUnits = ControllerBattlefield.Instance.GetPlayerUnits(player);
        // 225 is 15 squared, so range is tested without a square root; for example, an ally 12
        // units away gives 144 < 225 and is affected.
        float squaredRange = 225;
        foreach (Unit unit in playerUnits)
        {
            // Skips the chaplain itself and any unit defined as "Wall".
            if (unit != this && unit.m_unitDefinition.ID != "Wall")
            {
                if ((unit.transform.position - transform.position).sqrMagnitude < squaredRange)
                {
                    unit.AddStatusEffect(new StatusEffectData(StatusEffect.StatusEffectType.EFFECT_GUARDSMAN_AURA, 20, false, 100));
                    unit.InternalSpawnEffectAtDummy("Imperial_Fist;Head_FX_Node", true);
                }
            }
        }

        if (SOVDialogueController.instance != null)
            SOVDialogueController.instance.TriggerLine(this, "SPECIAL_GETBACK");               
    }
    public void LookOutSir(Unit target)
    {
        NetworkFunction("LookOutSirInternal", target);
    }
    /// <summary>
    /// Links both units, each pointing at the other; UpdateLookOutSir breaks each side when the
    /// other dies.
    /// </summary>
    protected void LookOutSirInternal(Unit target)
    {
        m_lookOutSirTarget = target;
        target.m_lookOutSirProtector = this;

        if (SOVDialogueController.instance != null)
            SOVDialogueController.instance.TriggerLine(this, "SPECIAL_LOOK_OUT_SIR");
    }
    /// <summary>
    /// When the protected unit dies, the protector drops the link and recomputes its lane with
    /// UpdateLane; when the protector dies, the target only drops its reference.
    /// </summary>
    void UpdateLookOutSir()
    {
        if (m_lookOutSirTarget != null && m_lookOutSirTarget.IsDeadOrDying())
        {
            m_lookOutSirTarget = null;
            UpdateLane();
        }
        if (m_lookOutSirProtector != null && m_lookOutSirProtector.IsDeadOrDying())
        {
            m_lookOutSirProtector = null;
        }
    }
    public void FireOnMyTarget(Unit target)
    {
        NetworkFunction("FireOnMyTargetInternal", target);
    }
    /// <summary>
    /// Marks the target for 15 seconds; UpdateFireOnMyTarget spreads it to the player's other units
    /// each frame.
    /// </summary>
    protected void FireOnMyTargetInternal(Unit target)
    {
        m_anim_bSpecial2 = true;

        Vector3 pos = target.transform.position;
        pos.y += 2;

        m_fireOnMyTargetFX = (GameObject)Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsImpG(player).PrefabFireOnMyTargetFX.m_asset, pos, target.transform.rotation);
        m_fireOnMyTargetFX.transform.parent = target.transform;

        m_fireOnMyTargetTimer = 15;
        m_fireOnThisTarget = target;

        if (SOVDialogueController.instance != null)
            SOVDialogueController.instance.TriggerLine(this, "SPECIAL_FIRE");
    }
    /// <summary>
    /// Re-applies the target to every other unit of the player on each frame while the timer runs,
    /// so units added in that time also pick it up. Once the timer ends, the effect's existence
    /// gates a single clearing pass.
    /// </summary>
    void UpdateFireOnMyTarget()
    {
        if (m_fireOnMyTargetTimer > 0)
        {
            m_fireOnMyTargetTimer -= Time.deltaTime;

            List<Unit> playerUnits = ControllerBattlefield.Instance.GetPlayerUnits(player);
            foreach (Unit unit in playerUnits)
            {
                if (unit != this)
                {
                    unit.SetFireOnThisTarget(m_fireOnThisTarget);
                }
            }
        }
        else if (m_fireOnMyTargetFX != null)
        {
            Destroy(m_fireOnMyTargetFX);
            m_fireOnMyTargetFX = null;

            List<Unit> playerUnits = ControllerBattlefield.Instance.GetPlayerUnits(player);
            foreach (Unit unit in playerUnits)
            {
                if (unit != this)
                {
                    unit.SetFireOnThisTarget(null);
                }
            }
        }
    }
    void SetFireOnThisTarget(Unit target)
    {
        m_fireOnThisTarget = target;
    }
    #endregion
    #region Commissar

    public void FireCannon( Vector3 targetPos )
    {
        NetworkFunction( "FireCannonInternal", targetPos );
    }

    /// <summary>
    /// Uses the grenade fields with type "cannonShell", so the shot goes through the same throw
    /// path as grenades (m_bThrowingGrenade). The turret rotates toward the target while the unit
    /// itself keeps its heading.
    /// </summary>
    protected void FireCannonInternal( Vector3 targetPos )
    {
        SetImmune(Immune_e.IMMUNE_BUT_TAKES_DAMAGE);
        grenadeDestination = targetPos;

        grenadeType = "cannonShell";
        m_cannonTurret = GetChildGameObject("Turret");

        // Barrel and barrel end are looked up only if their parent part exists, so on a model
        // without them these fields keep their earlier values.
        if ( m_cannonTurret != null )
        {
            m_cannonBarrel = GetChildGameObject( "Cannon" );

            if ( m_cannonBarrel != null )
            {
                m_cannonBarrelEnd = GetChildGameObject( "CannonEnd" );
            }

            Utilities.RotateTowards( m_cannonTurret, grenadeDestination );
        }

        // The "_US" parts are looked up separately; the local turret only checks whether they
        // exist and is not rotated.
        GameObject turret = GetChildGameObject( "Turret_US") ;
	    if (turret != null)
	    {
		     m_cannonBarrel_US = GetChildGameObject( "Cannon_US" );
                     if ( m_cannonBarrel_US != null )
		     {
			    m_cannonBarrelEnd_US = GetChildGameObject( "CannonEnd_US" );
		     }
	    }
        m_anim_bThrowGrenade = true;
        m_bThrowingGrenade = true;
    }

    public void ThrowGrenade(GrenadeData grenadeData)
    {
        NetworkFunction("ThrowGrenadeInternal", grenadeData);
    }

    /// <summary>
    /// Turns the whole unit toward the destination and saves the earlier Y heading in
    /// m_beforeSpecialRotation first.
    /// </summary>
    protected void ThrowGrenadeInternal(GrenadeData grenadeData)
    {
        SetImmune(Immune_e.IMMUNE_BUT_TAKES_DAMAGE);

        grenadeDestination = grenadeData.dest;
        grenadeType = grenadeData.grenadeType;

        m_beforeSpecialRotation = transform.rotation.eulerAngles.y;
        Utilities.RotateTowards(gameObject, grenadeDestination);

        m_anim_bThrowGrenade = true;
        m_bThrowingGrenade = true;

    }
    #endregion
        #region Tech Marine
    public void JetpackTo(Vector3 pos)
    {
        NetworkFunction("JetpackToInternal", pos);
    }
    /// <summary>
    /// Large units are rejected before any state changes. The pending sub-lane shift is finished
    /// and the lane is switched from the target position before the destination is adjusted.
    /// </summary>
    protected void JetpackToInternal(Vector3 pos)
    {
        if (m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_LARGE)
        {
            DebugOut.LogWarning("Large units cannot use the jetpack ability!");
            return;
        }

        SetImmune(Immune_e.IMMUNE_ALL);
        CompleteSubLaneShift();
        LaneScript newLane = ControllerBattlefield.Instance.GetLaneFromPosSafe(pos);
        ChangeLane(newLane);

        jetpackDestination = pos;

        // Snaps the destination Z to the nearer of sub-lane slots 1 and 2, and a tie goes to slot
        // 1; for example, with slots 3 and 5, z = 4 snaps to 3 and z = 4.5 snaps to 5.
        if (Mathf.Abs(pos.z - m_subLaneZSlots[1]) <= Mathf.Abs(pos.z - m_subLaneZSlots[2]))
            jetpackDestination.z = m_subLaneZSlots[1];
        else
            jetpackDestination.z = m_subLaneZSlots[2];

        m_bJetpackOn = true;

        prevJetpackDist = 1000; // Jetpacking past the destination is special-cased.

        // Instantly apply rotation.
        m_beforeSpecialRotation = transform.rotation.eulerAngles.y;
        Utilities.RotateTowards(gameObject, jetpackDestination);

        // Records the heading after turning, alongside the one saved before the jump.
        m_jetpackRotation = transform.rotation.eulerAngles.y;

        m_anim_bSpecial = true;
    }
    /// <summary>
    /// Grounds the unit at y = 0.01, releases the tower, restores rotation and snaps the sub-lane
    /// (slot 1 gives LOW, slot 2 gives HIGH, ties give LOW), then hits every other unit within 2
    /// units.
    /// </summary>
    protected void JetpackLand()
    {
        m_bJetpackOn = false;

        transform.position = new Vector3(transform.position.x, 0.01f, transform.position.z);        

        UnmanTower();
        ResetRotation();
        if (Mathf.Abs(transform.position.z - m_subLaneZSlots[1]) <= Mathf.Abs(transform.position.z - m_subLaneZSlots[2]))
            NetworkCriticalPathStrict("InstantShiftSubLane", SubLane.SUBLANE_LOW);
        else
            NetworkCriticalPathStrict("InstantShiftSubLane", SubLane.SUBLANE_HIGH);

        Collider[] hit = Physics.OverlapSphere(transform.position, 2);
        foreach (Collider col in hit)
        {
            if (col.gameObject.GetComponent<Unit>() != null)
            {
                Unit unit = col.gameObject.GetComponent<Unit>();
                if (unit != this)
                {
                    // The achievement test reads currentHealth directly; for example, a unit with
                    // 12 health gives 12 - 15 = -3 and earns it for the owner.
                    if( (unit.currentHealth - 15) <= 0 )
                        AwardAchievmentToUnitOwner(SocialProfile.AchievementID_e.A_DA_DEATH_FROM_ABOVE, false);

                    unit.NetworkCriticalPathStrict("DecreaseHealth", 15);
                    unit.NetworkCriticalPathStrict("Stun", 5.0f);
                }
            }
        }
    }
    #endregion
    #region Imperial Knights
    public void BeamAttack(Vector3 dir)
    {
        NetworkFunction("BeamAttackInternal", dir);
    }
    /// <summary>
    /// Each call spawns one strike at m_fxPosition, adds 0.05 to its particle trigger delays, then
    /// moves 1.57 times dir along the line; with a unit-length dir, 24 strikes cover about 23 x
    /// 1.57 = 36 units.
    /// </summary>
    void DelayedSpawnBolterStrike()
    {        
        GameObject bolterStrike = (GameObject)Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabSignumBolterRef.m_asset, m_fxPosition, m_fxRot);

        m_beamPrefab.Add(bolterStrike);
        AnimatedTextureExtendedUV[] bolterStrikeParticles = bolterStrike.GetComponentsInChildren<AnimatedTextureExtendedUV>();
        foreach (AnimatedTextureExtendedUV bolterStrikeParticle in bolterStrikeParticles)
        {
            bolterStrikeParticle.m_triggerDelay += 0.05f;
        }

        m_fxPosition += m_fxDir * 1.57f;
    }
    /// <summary>
    /// Turns toward dir and finishes any sub-lane shift first, so the effects line up with the
    /// unit's final heading and position.
    /// </summary>
    protected void BeamAttackInternal(Vector3 dir)
    {
        SetImmune(Immune_e.IMMUNE_BUT_TAKES_DAMAGE);
        CompleteSubLaneShift(); // Instantly take effect so you cannot avoid animation.

        Utilities.RotateTowards(gameObject, transform.position + dir);
        m_fxRot = transform.rotation;
        m_fxDir = dir;

        
        // Each attack starts a new list of spawned beam objects.
        m_beamPrefab = new List<GameObject>();

        m_bBeam = true;
        if (m_rangedWeapon.ID == "HeavyBolter")
        {
            m_fxPosition = transform.position;
            float delay = 0;
            // 24 strikes spaced 0.15 seconds apart put the last one at 23 x 0.15 = 3.45 seconds,
            // inside the 3.6-second beam time.
            for (int i = 0; i < 24; ++i)
            {
                Invoke("DelayedSpawnBolterStrike", delay);
                delay += 0.15f;
            }
            m_beamTime = 3.6f;
        }
        else if (m_rangedWeapon.ID == "PlasmaCannon")
        {
            // Spawns one plasma beam at the unit and a separate plasma ball 0.5 units higher; for
            // any other weapon ID, no effect is spawned and m_beamTime is not set.
            m_beamPrefab.Add((GameObject)Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabSignumPlasmaRef.m_asset, transform.position, transform.rotation));
            m_beamPlasmaBallPrefab = (GameObject)Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabSignumPlasmaBallRef.m_asset, transform.position + new Vector3(0, 0.5f, 0), transform.rotation);
            m_beamTime = 3.6f;
        }

        m_anim_bSpecial = true;
    }
    #endregion   

    /// <summary>
    /// Passes only the method name; no arguments are sent.
    /// </summary>
    public void ForTheEmperor()
    {
        NetworkFunction("ForTheEmperorinternal");
    }
}
