/*
 * Runs the per-frame behaviour of a battlefield unit. Update does nothing until the unit is
 * initialised. It then runs the tutorial checks and, unless the kill-animation flag is set, a
 * fixed sequence of movement, combat, status and ability updates, followed by animation, aura,
 * per-ID and health-bar work that happens every frame. Sub-lane movement uses shared state across
 * several methods: UpdateSubLanePos either continues an active shift or periodically calls
 * SubLaneCheck, which ray-casts ahead and requests a shift. ActuallyShiftSubLane starts an angled
 * move, UpdateSubLaneShifting steers it, and CompleteSubLaneShift snaps the unit into its slot.
 * OnDeath tears down UI and schedules SinkAndDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using static Abilities;

public partial class Unit : SpawnableObject
{
    private void TutorialUpdate()
    {
        // Stage handling runs only while at least one of the listed tutorial types is active, and
        // the stages are always read as BasicBuildingStages, whichever type matched.
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[]{TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING, 
														TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED, 
														TutorialManager.TutorialType.TT_DA_GRENADE, 
														TutorialManager.TutorialType.TT_IG_AEGIS, 
														TutorialManager.TutorialType.TT_IG_EMPEROR, 
														TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
														TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
														TutorialManager.TutorialType.TT_CUTSCENE_01,
														TutorialManager.TutorialType.TT_ORK_GRETCHIN,
														TutorialManager.TutorialType.TT_ORK_FRAZZLE,
														TutorialManager.TutorialType.TT_ORK_COMBINE,
														TutorialManager.TutorialType.TT_ORK_GRENADE,})) {
	    TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            foreach (TutorialManager.BasicBuildingStages tutorialStage in stages)
            {
                switch ((TutorialManager.BasicBuildingStages)tutorialStage)
                {
                case TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_UNIT_TO_ADVANCE:
                    // Advances as soon as any unit other than "Wall" is walking in patrol
                    // locomotion.
                    if (m_currentState == Unit.UnitState.STATE_PATROL_LOCOMOTION && m_unitDefinition.ID != "Wall")
                    {
                        TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(tutorialStage);
                    }
                break;
		case TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_WALL_ATTACK:
		    // Advances only while this unit is in a melee attack against an opponent whose ID is
		    // "Wall".
		    if(m_opponent != null && m_opponent.m_unitDefinition.ID == "Wall" && m_currentState == Unit.UnitState.STATE_MELEE_ATTACK) {
			TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(tutorialStage);
		    }
		    break;
		case TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_UNIT:
		    // Passing true for the second argument also advances BBS_HIGHLIGHT_UNIT immediately
		    // after the highlight is shown.
		    EnableTutorialHighlight(true, true);
		    break;
		case TutorialManager.BasicBuildingStages.BBS_WAIT_BELIAL_DIE:
		    // Keeps "Ghazghkull" at or above 75% health while this stage is listed. With maxHealth
		    // 200 the floor is 150, so health of 140 is reset to 150. The int cast truncates, so
		    // maxHealth 101 gives a floor of 75.
		    if (m_unitDefinition.ID == "Ghazghkull" && currentHealth < maxHealth * 0.75f)
		    {				
			currentHealth = (int)((float)maxHealth*0.75f);
		    }
		    break;

                }

            }
        }

    }

    /// <summary>
    /// Creates the highlight object lazily on the first enable and parents it at the unit's local
    /// origin. Later enables reuse it through SetActive. Disabling only hides it and does nothing
    /// if it was never created.
    /// </summary>
    public void EnableTutorialHighlight(bool bEnable, bool bAdvanceTutorialStage)
    {
	if (bEnable)
	{
	    if(m_tutorialHighlight == null)
            {
                m_tutorialHighlight = (GameObject)Instantiate(ControllerBattlefield.Instance.battlefieldPrefabsShared.PrefabTutorialHighlightRef.m_asset, Vector3.zero, Quaternion.Euler(0f, 0f, 0f));
                m_tutorialHighlight.transform.parent = this.gameObject.transform;
                m_tutorialHighlight.transform.localPosition = new Vector3(0f, 0f, 0f);
	    }
            else
            {
                m_tutorialHighlight.SetActive(true);
            }
            
            if (bAdvanceTutorialStage)
            {
                TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_UNIT);
            }
	}
	else
	{
            if(m_tutorialHighlight != null)
            {
                m_tutorialHighlight.SetActive(false);
            }
	}
    }

    /// <summary>
    /// Advances BBS_HIGHLIGHT_UNIT without creating or showing the highlight object.
    /// </summary>
    private void DelayedTutorialAdvance()
    {
        TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_UNIT);
    }

    private void UpdateAbilities()
    {
	// Every ability updates before the aura is recalculated, so the aura sees this frame's ability
	// state.
	foreach(UnitAbility ability in m_abilities)
	{
	    ability.Update();
	}
	
	UpdateAbilitiesAura();
    }

    private void UpdateCombat()
    {
	// The branches form an else-if chain, so only the first matching reason is checked. A dead
	// opponent that is not a special-kill victim ends combat unless this unit is the special-kill
	// attacker. In that case the fleeing branch is not reached either.
	if(InCombat())
	{
	    if(m_opponent == null) {				
		NetworkCriticalPathDumb("EndCombat");
	    }
	    else if(!m_opponent.InCombat())
	    {
		NetworkCriticalPathDumb("EndCombat");
	    }
	    else if(!m_opponent.IsAlive() && m_opponent.currentState != UnitState.STATE_MELEE_SPECIAL_KILL_VICTIM)
	    {
		if(m_currentState != UnitState.STATE_MELEE_SPECIAL_KILL_ATTACKER && !m_bSpecialKillAttacker)
		{
		    NetworkCriticalPathDumb("EndCombat");
		}
	    }
	    else if(m_bFleeing && m_currentState != UnitState.STATE_MELEE_SPECIAL_KILL_ATTACKER && !m_bSpecialKillAttacker && !m_bSpecialKillVictim)
	    {
		NetworkCriticalPathDumb("EndCombat");
	    }
	}
    }
    
    protected override void Update()
    {
	// Before initialisation even base.Update is skipped.
	if(!m_bInitialised) return;
	
	base.Update();
	
	TutorialUpdate();
	
	// While the kill animation flag is set, movement, combat and ability updates stop, but the
	// parameter, animation, aura, per-ID and health-bar code below still runs.
	if (!m_anim_bKill)
	{	
		if (unitDefinition == "Librarian")
		{
			UpdateTelekineDome();
		}
		
	    UpdatePathClear();
	    UpdateFiringRotation();
	    UpdateSpeed();
	    UpdateActionTimes();
	    UpdateSubLanePos();
	    UpdateParameters();
	    UpdateStatusEffects();
	    UpdateCombat();
	    UpdateTouchingAegis();
	    UpdateAbilities();
	    UpdateFireOnMyTarget();
	    UpdateLookOutSir();
	    UpdateFleeing();
	    m_field.Update();
	    m_precognition.Update();
	    UpdateDominate();
	    UpdateInferno();
	}
	
        SendParameters();
        UpdateAnimationStates();
	UpdateAuras();
	UnitSpecificUpdate();
	
	// The bar is offset against the facing direction, because the sign of forward.x flips the x
	// offset: 5.5 units for "Wall", 1 unit otherwise. The slider shows current/max clamped to
	// 0..1, so 30/120 gives 0.25 and negative health shows 0.
	if(!bTestObject && m_healthBar != null)
	{
	    if(m_unitDefinition.ID == "Wall")
	    {
		m_healthBar.transform.localPosition = Utilities.GetScreenPoint(base.transform.position - new Vector3(5.5f*Mathf.Sign(base.transform.forward.x), 0.5f, 0f));
	    }
	    else
	    {
		m_healthBar.transform.localPosition = Utilities.GetScreenPoint(base.transform.position - new Vector3(1f*Mathf.Sign(base.transform.forward.x), 0.5f, 0f));
	    }
	    m_healthBar.sliderValue = Mathf.Clamp01((float)currentHealth / (float)maxHealth);
	}
    }

    private void UpdateAuras()
    {
	// Units with no aura skip the scan entirely.
	if(m_auraType == Abilities.AuraType.AURA_NONE) { return; }
	
	// Throttles the scan to once every 0.5 s. The countdown runs each frame, and the scan happens
	// on the first frame the timer is at or below zero.
	if(m_auraUpdateTime > 0.0f)
	{
	    m_auraUpdateTime -= Time.deltaTime;
	    return;
	}

	m_auraUpdateTime = 0.5f;
	
	// The scan radius is 7 when the unit is assigned to a tower, and 5 otherwise.
	float fScanRadius = m_tower == null ? 5.0f : 7.0f;
	
	Collider[] cols = Physics.OverlapSphere(base.transform.position, fScanRadius);
	
	foreach(Collider col in cols)
	{
	    if(col.gameObject.GetComponent<Unit>() != null)
	    {
		Unit unit = col.gameObject.GetComponent<Unit>();
		// The unit's own collider is skipped, so the aura never buffs its owner.
		if(unit == this) { continue; }
		
		int buffDuration = 0;
		
		StatusEffect.StatusEffectType statType = StatusEffect.StatusEffectType.EFFECT_NONE;
		switch(m_auraType)
		{
		    // The three sergeant auras affect only units whose ID contains "Marine" and pass a
		    // duration of 0. The guardsman aura affects any unit and passes 5.
		    case Abilities.AuraType.AURA_SERGEANT_TACTICAL:
			if(unit.m_unitDefinition.ID.Contains("Marine"))
			{
			    statType = StatusEffect.StatusEffectType.EFFECT_TACTICAL_AURA;
			}
			break;
		    case Abilities.AuraType.AURA_SERGEANT_ASSAULT:
			if(unit.m_unitDefinition.ID.Contains("Marine"))
			{
			    statType = StatusEffect.StatusEffectType.EFFECT_ASSAULT_AURA;
			}
			break;
		    case Abilities.AuraType.AURA_SERGEANT_DEVASTATOR:
			if(unit.m_unitDefinition.ID.Contains("Marine"))
			{
			    statType = StatusEffect.StatusEffectType.EFFECT_DEVASTATOR_AURA;
			}
			break;
		    case Abilities.AuraType.AURA_SERGEANT_GUARDSMAN: 
			statType = StatusEffect.StatusEffectType.EFFECT_GUARDSMAN_AURA;
			buffDuration = 5;
			break;
		    default:
			break;
		}
		
		// Only same-player units other than "Wall" and "Aegis" receive the effect. Because the
		// scan repeats every 0.5 s, the effect is re-added while the unit stays in range.
		if(statType != StatusEffect.StatusEffectType.EFFECT_NONE && unit.player == player && unit.m_unitDefinition.ID != "Wall" && unit.m_unitDefinition.ID != "Aegis")
		{
		    unit.AddStatusEffect(new StatusEffectData(statType, 1.0f, unit == this, buffDuration));
		}
	    }
	}
    }
    
    private void UnitSpecificUpdate()
    {
	// Dispatches on the exact ID; any other ID gets no extra per-frame work.
	switch(m_unitDefinition.ID)
	{
	    case "Tower": 
		UpdateTower();
		break;
	    case "Dreadnought":
		UpdateDreadnought();
		break;
	    case "LemanRuss":
		UpdateLemanRuss();
		break;
	    default:
		break;
	}
    }
 
    private void UpdateLemanRuss()
    {
	// During the grenade throw, the turret is rotated toward grenadeDestination once, and its
	// reference is then nulled so later frames skip the rotation. The barrel parts copy their
	// local pose from the _US counterparts on every frame of this state.
	if(m_currentState == Unit.UnitState.STATE_PATROL_THROW_GRENADE)
	{
		if(m_cannonTurret != null)
		{
			Utilities.RotateTowards(m_cannonTurret, grenadeDestination);
		       m_cannonTurret = null;
		}
		if(m_cannonBarrel != null && m_cannonBarrel_US != null)
		{
			m_cannonBarrel.transform.localPosition = m_cannonBarrel_US.transform.localPosition;
			m_cannonBarrel.transform.localRotation = m_cannonBarrel_US.transform.localRotation;	
		} 
		if(m_cannonBarrelEnd != null && m_cannonBarrelEnd_US != null)
		{
			m_cannonBarrelEnd.transform.localPosition = m_cannonBarrelEnd_US.transform.localPosition;
			m_cannonBarrelEnd.transform.localRotation = m_cannonBarrelEnd_US.transform.localRotation;
		}
	}
    }
    
    private void UpdateTower()
    {
	if(m_unitDefinition.ID == "Tower")
	{
	    Unit unit = null;
	    RaycastHit hit;
	    
		// Casts backwards from the tower's x, at the low sub-lane z, starting one unit behind and
		// one unit up. The first collider with a UnitTriggerScript child yields the unit.
		if(Physics.Raycast(new Ray(new Vector3(this.transform.position.x, 0.0f, m_subLaneZSlots[(int)SubLane.SUBLANE_LOW]) + Vector3.Scale(new Vector3(1, 1, 0), -this.transform.forward) + new Vector3(0.0f, 1.0f, 0.0f), -this.transform.forward), out hit))
		{
			if(hit.collider.gameObject.GetComponentInChildren<UnitTriggerScript>() != null)
			{
                UnitTriggerScript triggerScript = hit.collider.gameObject.GetComponentInChildren<UnitTriggerScript>();
                unit = triggerScript.unitController;
			}
		}

        if(unit != null && unit.player == player)
	    {		
		// A small friendly unit that is not fighting and not already shifting is pushed to the
		// high sub-lane. If the shift did not start and the unit is within 5 units, its path is
		// marked as not clear.
		if(unit.m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL
			  && !unit.InCombat() && !unit.m_bChangingSubLane){

		    unit.TryShiftSubLane(SubLane.SUBLANE_HIGH);
		    if (!unit.m_bChangingSubLane && Vector3.Distance(unit.transform.position, transform.position) < 5.0f)
		    {
		        unit.SetPathClear(false);
		    }
		}
	    }
	}
    }
    
    private void UpdateDreadnought()
    {
	// Dead or intro Dreadnoughts skip the upkeep, the time bar and the flamethrower.
	if(!IsAlive() || m_bIntro) { return; }
	
	// Upkeep tick: whenever the charge time reaches zero, the unit pays 5 gold and 2 command for
	// another 2.5 s. It dies instead if gold is below 10 or command below 5, which is double the
	// price. For example, 12 gold and 4 command kills it.
	if(m_dreadnoughtChargeTime <= 0.0f)
	{
	    if(player.resource_gold < 10 || player.resource_command < 5)
	    {
		if(animationsData.alternativeDeathAnimation != null)
		{
		    // Swaps the death clip in the override controller before KillUnit, so the alternative
		    // animation plays.
		    unitAnimatorOverride["TacticalMarine_Death"] = animationsData.alternativeDeathAnimation;
		}
		
		KillUnit();
	    }
	    else
	    {
		player.AddGold(-5);
		player.AddCommand(-2);
		
		if(IsLocallyOwned())
		{
		    controllerHUDText.Add("-5", Color.white, 0f);
		    controllerHUDText.Add("-2", Color.blue, 0f);
		}
		
		m_dreadnoughtChargeTime += 2.5f;
		
		// The time bar is created on the first successful payment and is positioned again every
		// frame below.
		if(m_dreadnoughtTimeBar == null)
		{
		    GameObject cloneHealthBar = (GameObject)GameObject.Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabDreadnoughtTimeBar, Vector3.zero, Quaternion.Euler(new Vector3(0.0f, 0.0f, 90.0f)));
		    cloneHealthBar.transform.parent = ControllerBattlefield.Instance.interfaceController.PanelHUDElements.transform;
		    cloneHealthBar.transform.localPosition = Utilities.GetScreenPoint(base.transform.position - new Vector3(1.3f*Mathf.Sign(base.transform.forward.x), 0.3f, 0f)); //position it
		    cloneHealthBar.transform.localScale = Vector3.one;
		    m_dreadnoughtTimeBar = cloneHealthBar.GetComponent<UISlider>();
		}
	    }
	}
	else
	{
	    m_dreadnoughtChargeTime -= Time.deltaTime;
	}
	
	if(m_dreadnoughtTimeBar != null)
	{
	    // Estimates the remaining time as the current charge plus 2.5 s per affordable payment,
	    // counted from whichever resource runs out first. With 20 gold and 6 command, 20 > 12, so
	    // 2.5 × 3 = 7.5 s is added. The bar is full at 60 s.
	    float currentTimeTotal = m_dreadnoughtChargeTime;
	    
	    if(player.resource_gold > player.resource_command * 2)
	    {
		currentTimeTotal += 2.5f * ((float)player.resource_command / 2.0f);
	    }
	    else
	    {
		currentTimeTotal += 2.5f * ((float)player.resource_gold / 5.0f);
	    }
	    
	    m_dreadnoughtTimeBar.transform.localPosition = Utilities.GetScreenPoint(base.transform.position - new Vector3(1.3f*Mathf.Sign(base.transform.forward.x), 0.3f, 0f));
	    m_dreadnoughtTimeBar.sliderValue = Mathf.Clamp01(currentTimeTotal/60.0f);
	}
	
	if(m_bFlamethrowerEnabled && currentState == Unit.UnitState.STATE_PATROL_SPECIAL2)
	{
	    if(m_flamethrowerNode != null)
	    {
			Debug.DrawLine(m_flamethrowerNode.position, m_flamethrowerNode.position + m_flamethrowerNode.forward * 4.0f, Color.red);
		
			// Starts 0.5 behind the node with length 4.5, so hits reach the same 4 units ahead as
			// the debug line.
			RaycastHit[] hits = Physics.RaycastAll(m_flamethrowerNode.position - m_flamethrowerNode.forward * 0.5f, m_flamethrowerNode.forward, 4.5f);
			for(int i = 0; i < hits.Length; i++)
			{
                Unit victim = hits[i].collider.gameObject.GetComponentInChildren<Unit>();
				
                // Each unit is burned at most once while it stays in m_burntUnits, because this
                // method never clears the set.
                if(victim != null && !m_burntUnits.Contains(victim))
                {
                    victim.DecreaseArmoredHealth(0.3f, 50.0f);
                    m_burntUnits.Add(victim);
                }
			}
	}
    }
    }
    
	private void UpdateStatusEffects()
	{
	    // Status effects freeze entirely while NetworkYielding is set.
	    if(NetworkYielding) { return; }
	    
		for (int i = 0; i < m_statusEffects.Count; i++)
		{
		    StatusEffect statusEffect = m_statusEffects[i];
		    // Live effects tick here. Dead ones are passed by index to "RemoveStatusEffect" rather
		    // than being removed in this loop.
		    if(statusEffect.alive)
		    {
				statusEffect.Update();
		    }
		    else
		    {
				NetworkCriticalPathDumb("RemoveStatusEffect", i);
		    }
		}
		
		// The squig transformation advances only while its countdown is positive.
		if(m_squigCountdown > 0.0f)
		{
		    UpdateSquigTransformation();
		}
	}
    
    protected virtual void FixedUpdate()
    {
	
    }
    
    protected void UpdateActionTimes(){
        if(NetworkYielding) { return; }
            
	// Rest time drains only in melee idle when not stunned, and is floored at zero.
	if(currentState == UnitState.STATE_MELEE_IDLE && !HasStatusEffect(StatusEffect.StatusEffectType.EFFECT_STUN))
	{
	    if(m_restTime > 0.0f) {
                m_restTime -= Time.deltaTime;
                if(m_restTime <= 0.0f) { m_restTime = 0.0f; }
	    }
	}
        // Reload drains whenever a sergeant aura is active, even under stun. Otherwise it drains
        // only when not stunned and either in patrol locomotion or the unit is "Trukk" or
        // "LemanRuss".
        if(IsSergeantAuraActive() || ((currentState == UnitState.STATE_PATROL_LOCOMOTION || m_unitDefinition.ID == "Trukk" || m_unitDefinition.ID == "LemanRuss") && !HasStatusEffect(StatusEffect.StatusEffectType.EFFECT_STUN)))
        {
            if (m_reloadTime > 0.0f)
            {
                m_reloadTime -= Time.deltaTime;
                if (m_reloadTime <= 0.0f)
                {
                    m_reloadTime = 0.0f;
                    // When reload finishes, the opponent check timer is zeroed at the same moment.
                    m_opponentCheckTime = 0.0f;
                }
            }
        }
	// The timer runs only while positive, so "EndForTheEmperor" is requested on the single frame
	// it first drops below zero.
	if(m_FTETime > 0.0f)
	{
		m_FTETime -= Time.deltaTime;
		if(m_FTETime < 0.0f)
		{
		    NetworkCriticalPathStrict("EndForTheEmperor");
		}
	}
	
	if(dmgTimer > 0)
	{
		// Keeps dmgTimer within 0..100 as it drains.
		dmgTimer = Mathf.Clamp(dmgTimer - Time.deltaTime, 0f, 100f);
	}
    }
    
    public void AddDisplayMessage(string s, Color col)
    {
        // Messages are dropped when there is no HUD text controller.
        if(controllerHUDText != null) {
	    controllerHUDText.Add(s, col, 0.0f);
	}
    }
    
    protected void UpdateSubLanePos()
    {
        // Each early return leaves the sub-lane state untouched. Only non-large units walking in
        // patrol, outside combat animation, not assigned to a tower, not vaulting, with no
        // look-out-sir target, proceed. The battlefield target must also be unset or owned by this
        // player.
        if(bTestObject) { return; }
        
        if(NetworkYielding) { return; }
        
        if(m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_LARGE) { return; }
        
	if(currentState != Unit.UnitState.STATE_PATROL_LOCOMOTION || m_anim_bCombat
		|| m_tower != null) { return; }
	
	if(ControllerBattlefield.Instance.m_target != null && ControllerBattlefield.Instance.m_target.player != player) { return; }
	
	if(IsVaulting()) { return; }
	
	if(m_lookOutSirTarget != null) { return; }
	
	if (m_bChangingSubLane) {
		UpdateSubLaneShifting();
		return;
	}
	// The check fires only when the timer is exactly zero. The countdown clamps it to zero, so the
	// check happens on the frame after the timer expires.
	if (m_subLaneCheckTimer == 0.0f) {
		SubLaneCheck();
	}
	else {
		m_subLaneCheckTimer -= Time.deltaTime;
	    if (m_subLaneCheckTimer < 0.0f) {
	        m_subLaneCheckTimer = 0.0f;
	    }
	}
    }
    
    private void SubLaneCheck()
    {
	// This return skips the timer reset below, so the check is retried next frame instead of after
	// SUB_LANE_CHECK_TIME.
	if (m_bPassingTower || m_firingRotationState != FiringRotationState.FIRING_NONE) { return; }
        if(m_currentState == UnitState.STATE_PATROL_LOCOMOTION)
	{
            Vector3 shootPosition = transform.position;
            // Rays are cast from the mid sub-lane z, so the result does not depend on which
            // sub-lane the unit currently occupies.
            shootPosition.z = m_subLaneZSlots[(int)SubLane.SUBLANE_MID];
            List<Unit> hitUnits = ShootSubLaneRays(shootPosition, transform.forward);
            // With one unit ahead: a friendly "Tower" sends this unit high, an enemy that is not
            // fighting is matched by moving into its sub-lane, and anything else is avoided via
            // OtherSubLane.
            if(hitUnits.Count == 1)
            {
                if(hitUnits[0].m_unitDefinition.ID == "Tower" && hitUnits[0].player == player)
                {
                    TryShiftSubLane(SubLane.SUBLANE_HIGH);
                }
                else if(player != hitUnits[0].player && !hitUnits[0].InCombat())
                {
                    TryShiftSubLane(hitUnits[0].m_targetSubLane);
                }
                else
                {
                    TryShiftSubLane(OtherSubLane(hitUnits[0].m_targetSubLane));
                }
            }
            else if(hitUnits.Count == 2)
            {
                // With two hits sorted nearest first: if the nearest is friendly, the unit takes
                // the farther unit's sub-lane. If the nearest is an enemy not in combat, it takes
                // that enemy's sub-lane. Otherwise no shift is requested.
                if(player == hitUnits[0].player)
                {
                    TryShiftSubLane(hitUnits[1].m_targetSubLane);
                }
                else if(!hitUnits[0].InCombat())
                {
                    TryShiftSubLane(hitUnits[0].m_targetSubLane);
                }
            }
	}
	m_subLaneCheckTimer = SUB_LANE_CHECK_TIME;
    }
    
    public static List<Unit> ShootSubLaneRays(Vector3 pos, Vector3 forward)
    {	    
        // Returns 0 to 2 entries, low ray first, re-sorted by distance only when both rays hit.
        // One unit hit by both rays appears twice.
        List<Unit> hitList = new List<Unit>();
        Unit hitUnit = ShootSubLaneRay(pos, forward, SubLane.SUBLANE_LOW);
        if(hitUnit != null)
        {
            hitList.Add(hitUnit);
        }
        hitUnit = ShootSubLaneRay(pos, forward, SubLane.SUBLANE_HIGH);
        if(hitUnit != null)
        {
            hitList.Add(hitUnit);
        }
        if(hitList != null && hitList.Count > 1)
        {
            hitList.Sort(delegate (Unit unit1, Unit unit2) { return Vector3.Distance(pos, unit1.transform.position).CompareTo(Vector3.Distance(pos, unit2.transform.position)); });
        }
        return hitList;
    }
    
    public static Unit ShootSubLaneRay(Vector3 pos, Vector3 forward, SubLane subLane)
    {
	// Low and high rays are offset by one unit in z from pos; the mid sub-lane uses pos unchanged.
	Vector3 offsetPos = pos;
	if(subLane == SubLane.SUBLANE_LOW)
	{
	    offsetPos.z -= 1;
	}
	else if(subLane == SubLane.SUBLANE_HIGH)
	{
	    offsetPos.z += 1;
	}
	RaycastHit hit;
	// The ray starts one unit ahead along forward, with the z component dropped, and one unit up.
	// It has no length limit, so a non-unit collider hit first yields null.
	if(Physics.Raycast(new Ray(offsetPos + Vector3.Scale(new Vector3(1, 1, 0), forward) + new Vector3(0.0f, 1.0f, 0.0f), forward), out hit))
	{
	    if(hit.collider.gameObject.GetComponentInChildren<UnitTriggerScript>() != null)
	    {
		UnitTriggerScript triggerScript = hit.collider.gameObject.GetComponentInChildren<UnitTriggerScript>();
		return triggerScript.unitController;
	    }
	}
	return null;
    }
    
    protected void TriggerShift()
    {
	// Picks high or low with roughly equal odds.
	SubLane delta = Random.value > 0.5f ? SubLane.SUBLANE_HIGH : SubLane.SUBLANE_LOW;
	TryShiftSubLane(delta);
    }
    
    protected void InstantShiftSubLane(SubLane newSubLane)
    {
	// Starts the shift only when it is needed. CompleteSubLaneShift then snaps at once, and it
	// does nothing unless a shift is in progress.
	if(newSubLane != SubLane.SUBLANE_MID && m_currentSubLane != newSubLane)
	{	
	    ActuallyShiftSubLane(newSubLane);
	}
	CompleteSubLaneShift();
    }    
    
    protected void TryShiftSubLane(SubLane newSubLane)
    {
	// The mid sub-lane is never a shift target, and requests for the current sub-lane are dropped.
	if(newSubLane == SubLane.SUBLANE_MID || m_currentSubLane == newSubLane) { return; }
	NetworkCriticalPathStrict("ActuallyShiftSubLane", newSubLane);
    }
    
    protected void ActuallyShiftSubLane(SubLane sublane)
    {
	//Check rays - don't shift sublane if something else is in the path between
	Vector3 originPos = transform.position + new Vector3(1*Mathf.Sign(base.transform.forward.x), 0, 0);
	originPos.z = m_subLaneZSlots[(int)sublane];
	Vector3 direction = originPos - base.transform.position;
	direction.Normalize();
	
	// A small unit leaving the mid sub-lane skips the blocking test. For anything else, a unit
	// trigger within 2 units toward the target slot cancels the shift.
	if(m_unitDefinition.unitSize != UnitDefinition.UnitSize.UNIT_SMALL || m_currentSubLane != SubLane.SUBLANE_MID)
	{
	    RaycastHit hit;
	    if(Physics.Raycast(new Ray(base.transform.position + new Vector3(0.0f, 1.0f, 0.0f), direction), out hit, 2.0f))
	    {
		if(hit.collider.gameObject.GetComponentInChildren<UnitTriggerScript>() != null)
		{
		    return;
		}
	    }
	}
	
	// Resetting to the default heading first makes forward.x reflect that heading. The unit then
	// turns 50° toward the target z, with the sign flipped for units facing -x.
	base.transform.rotation = Quaternion.Euler(0, m_defaultRotation, 0.0f);

	if(sublane == SubLane.SUBLANE_HIGH)
	{
	    m_subLane_targetRotation = m_defaultRotation - 50.0f * Mathf.Sign(base.transform.forward.x);
	}
	else
	{
	    m_subLane_targetRotation = m_defaultRotation + 50.0f * Mathf.Sign(base.transform.forward.x);
	}
	m_targetSubLane = sublane;
	m_bChangingSubLane = true;
	// The estimated destination is 2 units ahead in x at the target slot's z.
	m_estimatedDestination = transform.position + new Vector3(2*transform.forward.x, 0f, 0f);
	m_estimatedDestination.z = m_subLaneZSlots[(int)m_targetSubLane];
    }
    
    protected void UpdateSubLaneShifting()
    {
        if(NetworkYielding) { return; }
        
	float targetSubLaneZ = m_subLaneZSlots[(int)m_targetSubLane];
	// Phase one: the sub-lane counts as reached once within 1 unit of the target z. The sign then
	// records which side of the target the unit is on.
	if(m_currentSubLane != m_targetSubLane)
	{
	    if(Mathf.Abs(targetSubLaneZ - base.transform.position.z) < 1.0f)
	    {
		m_currentSubLane = m_targetSubLane;
		m_subLaneDirSign = targetSubLaneZ > base.transform.position.z ? 1 : -1;
	    }
	}
	else
	{
	    // Phase two straightens the heading within 0.25 of the target z. It completes when yaw is
	    // within 1° of default, or when the unit has crossed to the other side of the target z.
	    if(Mathf.Abs(targetSubLaneZ - base.transform.position.z) < 0.25f
		    && m_subLane_targetRotation != m_defaultRotation)
	    {
		m_subLane_targetRotation = m_defaultRotation;
	    }
	    if(Mathf.Abs(base.transform.rotation.eulerAngles.y - m_defaultRotation) < 1.0f || 
		    (targetSubLaneZ > base.transform.position.z ? 1 : -1) != m_subLaneDirSign)
	    {
                NetworkCriticalPathStrict("CompleteSubLaneShift");
	    }
	}
	float prevRotation = base.transform.rotation.eulerAngles.y;
	// Lerp factor 5 × deltaTime × slow-motion scale. At 60 fps with no slow motion, yaw closes
	// about 8% of the gap per frame.
	base.transform.rotation = Quaternion.Euler(0.0f, Mathf.Lerp(prevRotation, m_subLane_targetRotation, 5 * Time.deltaTime * m_slowMotion), 0.0f);
	
    }
    
    protected void CompleteSubLaneShift()
    {
	// Snaps z to the slot and restores the default yaw. It then clears the shifting flag and
	// m_bPathClearance, and does nothing if no shift is active.
	if(m_bChangingSubLane)
	{
	    m_currentSubLane = m_targetSubLane;
	    Vector3 newPos = transform.position;
	    newPos.z = m_subLaneZSlots[(int)m_currentSubLane];
	    base.transform.position = newPos;
	    base.transform.rotation = Quaternion.Euler(0, m_defaultRotation, 0.0f);
	    m_bChangingSubLane = false;
	    m_bPathClearance = false;
	}
    }
    
    private void OnDeath(float t)
    {
        // t is the delay before SinkAndDestroy, but units carrying a SlowMotionComponent always
        // wait 30 s instead.
        if (unitDefinition == "Librarian") {
            domeEffect.gameObject.SetActive(false);
        }
	if(ControllerBattlefield.Instance.selectedObject == this.gameObject)
	{
	    ControllerBattlefield.Instance.CloseAbilitiesInterfaceWithoutActivating();
	}
	
	if(m_healthBar != null)
        {
            GameObject.Destroy(m_healthBar.gameObject);
        }

        if(m_dreadnoughtTimeBar != null)
        {
            GameObject.Destroy(m_dreadnoughtTimeBar.gameObject);
        }

        if(controllerHUDText != null)
        {
            GameObject.Destroy(controllerHUDText.gameObject);
        }
        
        if(gameObject.GetComponent<SlowMotionComponent>() == null) {
            Invoke("SinkAndDestroy", t);
        }
        else {
            Invoke("SinkAndDestroy", 30.0f);
        }
        
        TutorialOnDeath();
    }
    
    private void SinkAndDestroy()
    {        
        // Disabling the animator freezes the corpse's final pose.
        animController.enabled = false;
        
        if(m_sinkOnDeath)
        {
            // The tween lasts 8 s but the object is destroyed after 4 s, so only the first part of
            // the downward move plays.
            iTween.MoveAdd(gameObject, new Vector3(0f, -3f, 0f), 8.0f);
            
            Destroy(gameObject, 4.0f);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    
    private void TutorialOnDeath()
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[]{TutorialManager.TutorialType.TT_CUTSCENE_01}))
        {
            TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            
            // Advances only when the stage list contains BBS_WAIT_BELIAL_DIE and the dying unit's
            // ID is "Belial".
            if(Radical.IndexOf(stages, TutorialManager.BasicBuildingStages.BBS_WAIT_BELIAL_DIE) != -1 && m_unitDefinition.ID == "Belial")
            {
                TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_WAIT_BELIAL_DIE);
            }
        }
    }
    
    public void RokkitExplosion()
    {
	ControllerBattlefield.Instance.ExplosionAt(base.transform.position, 2.5f, 25f, 0.2f, 10f, false);
    }
    
    private void StatePostIntro()
    {
	// Ending the intro removes immunity and clears m_bIntro, which lets UpdateDreadnought run. It
	// also shows the health bar and recalculates the aura.
	SetImmune(Unit.Immune_e.NOT_IMMUNE);
        m_bIntro = false;
        
        NGUITools.SetActive(m_healthBar.gameObject, true);
	UpdateHoloState(false);
        
        UpdateAbilitiesAura();
    }
}
