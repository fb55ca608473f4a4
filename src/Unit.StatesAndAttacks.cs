/*
 * Runs a unit's state-entry actions, status effects, melee and ranged hit resolution, audio hooks
 * and per-frame checks. StateChange compares m_currentState with m_prevState, acts on the newly
 * entered state, then stores it as m_prevState. Melee runs as follows: UpdateParameters sets the
 * attack flag through Attack. Entering STATE_MELEE_ATTACK sends "MeleeAttack" with a random roll,
 * and MeleeAttack applies hit or miss through the opponent's ProcessMeleeDamage. Ranged runs as
 * follows: entering STATE_PATROL_RANGED_ATTACK sends "RangedAttack", DelayedRangeAttack rolls the
 * hit and sends "SpawnBullet", and SpawnBullet queues BulletSpawn entries that DelayedBulletSpawn
 * instantiates one by one. m_restTime, the m_anim_b flags and m_pendingBulletSpawns are shared
 * across these steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/************************************************/
/// <summary>
/// Desc   : Represents one unit on the battlefield that is possible to spawn. See Types.cs for defining the unit def.
/// </summary>
/************************************************/
public partial class Unit : SpawnableObject
{
    //Takes in a string that it then checks what the unit should do to perform its actions
    protected void StateChange(string stateData)
    {
        if (controllerHUDText != null)
        {
        }

        // Leaving the intro runs StatePostIntro once, before the new state's own handling below,
        // because m_prevState still holds the state being left.
        if( m_prevState == UnitState.STATE_INTRO && m_currentState != UnitState.STATE_INTRO )
        {
            StatePostIntro();
        }

        // Each case handles entry into the new state; states without a case only get the timer
        // reset and the m_prevState update at the end.
        switch (m_currentState)
        {
            case UnitState.STATE_WAITING:
                break;
            // The victim of a special kill is killed on entry; OnDeath gets 7.0 here, against 3.0
            // for a normal death and 10.0 for a failed intro.
            case UnitState.STATE_MELEE_SPECIAL_KILL_VICTIM:
                {
                    KillUnit();
                    OnDeath(7.0f);
                    break;
                }
            case UnitState.STATE_INTRO:
            {
                // Intro entry lifts the unit 10 units above its current position.
                UpdateHoloState(true);
                transform.position = transform.position + new Vector3(0, 10f, 0);

                // Only units whose ID contains "Ork" or "Scion" take the random yaw and the
                // success check; all others just clear the intro flag.
                if( m_unitDefinition.ID.Contains("Ork") || m_unitDefinition.ID.Contains("Scion") )
                {
                    // Random.Range with int arguments excludes the maximum, so the yaw offset is a
                    // whole number of degrees from -30 to 29 around m_defaultRotation.
                    transform.rotation = Quaternion.Euler(new Vector3(0, m_defaultRotation + UnityEngine.Random.Range(-30, 30), 0));

                    // A failed intro kills the unit instead of clearing the intro flag.
                    if( m_bIntroSuccess )
                    {
                        m_anim_bIntro = false;
                    }
                    else
                    {
                        KillUnit();
                        OnDeath(10.0f);
                    }
                }
                else
                {
                    m_anim_bIntro = false;
                }

                break;
            }
            case UnitState.STATE_DEATH:
            {
                OnDeath(3.0f);
                break;
            }
            case UnitState.STATE_PATROL_LOCOMOTION:
            {
                UpdateHoloState(false);
		
                // Rotation is not reset while changing sub-lane, so the sub-lane turn is not
                // undone.
                if( !m_bChangingSubLane )
                {
                    // The raw euler y is compared with m_defaultRotation. With a default of 90 and
                    // a current yaw of 92.5, the gap of 2.5 is over 1 and the rotation resets, but
                    // only if no firing rotation is active.
                    if( Mathf.Abs(transform.rotation.eulerAngles.y - m_defaultRotation) > 1f && m_firingRotationState == FiringRotationState.FIRING_NONE )
                    {
                        ResetRotation();
                    }
                }
				
                if (m_prevState == UnitState.STATE_PATROL_THROW_GRENADE)
                {
                    m_bThrowingGrenade = false;
                }
                // After a grenade throw or a special end, the unit is turned back and its immunity
                // is cleared. Coming from a special end with the jetpack on also sends
                // "JetpackLand".
                if (m_prevState == UnitState.STATE_PATROL_THROW_GRENADE || m_prevState == UnitState.STATE_PATROL_SPECIAL_END)
                {
                    ResetRotation();
                    SetImmune(Immune_e.NOT_IMMUNE);

                    if(m_prevState == UnitState.STATE_PATROL_SPECIAL_END && m_bJetpackOn)
                    {
                        NetworkCriticalPathDumb("JetpackLand");
                    }
                }

                // A firing rotation still in its animation phase is switched to its return phase
                // when the unit goes back to walking.
                if (m_firingRotationState == FiringRotationState.FIRING_ANIM)
                {
                    m_firingRotationState = FiringRotationState.FIRING_RETURN;
                }

                if (m_prevState == UnitState.STATE_PATROL_MAN_TOWER)
                {
                    // Leaving a manned tower snaps the unit to the tower position plus the
                    // TowerComponent slot offset; without that component the unit stays where it
                    // is.
                    TowerComponent tower = m_tower.GetComponent<TowerComponent>();
                    if (tower != null)
                    {
                        transform.position = m_tower.transform.position + tower.slot;
                    }
                }

                // Leaving the second special returns the unit to walking, so the flamethrower spin
                // is ended here.
                if ( m_prevState == UnitState.STATE_PATROL_SPECIAL2 )
                {
                    EndFlamethrowerSpin();
                }

                break;
            }
            case UnitState.STATE_PATROL_SPECIAL_END:
            {
                // Beam cleanup destroys every object in m_beamPrefab and the plasma ball, and
                // clears m_bBeam so the per-frame beam countdown in UpdateParameters stops.
                if(m_bBeam == true)
                {
                    m_bBeam = false;

                    if(m_beamPrefab != null)
                    {
                        foreach(GameObject beamPart in m_beamPrefab)
                        {
                            GameObject.Destroy(beamPart);
                        }
                    }

                    if(m_beamPlasmaBallPrefab != null)
                    {
                        GameObject.Destroy(m_beamPlasmaBallPrefab);
                    }

                }

                break;
            }
            case UnitState.STATE_PATROL_SPECIAL2:
            {
                // The flag set by OnPlacedAegisDefence is cleared on entry, so it must be set
                // again to replay the animation.
                m_anim_bSpecial2 = false;

                // A Trukk's second special spawns an Ork rig, armoured if manningUnit's ID is
                // "ArmouredOrk" and regular otherwise. The rig is parented to the turret at a
                // fixed local offset. The manning unit is then removed and bTrukkManned is set.
                if ( m_unitDefinition.ID == "Trukk" )
                {
                    GameObject manningTrukk;
                    if (manningUnit.m_unitDefinition.ID == "ArmouredOrk")
                    {
                        AssetReference BPROA = ControllerBattlefield.Instance.BattlefieldPrefabsOrks(player).PrefabRigOrkArmouredRef;
                        manningTrukk = (UnityEngine.GameObject)GameObject.Instantiate(BPROA.m_asset, Vector3.zero, Quaternion.identity);
                    }
                    else
                    {
                        AssetReference BPROR = ControllerBattlefield.Instance.BattlefieldPrefabsOrks(player).PrefabRigOrkRegularRef;
                        manningTrukk = (UnityEngine.GameObject)GameObject.Instantiate(BPROR.m_asset, Vector3.zero, Quaternion.identity);
                    }

                    manningTrukk.transform.parent = turret.transform;
                    manningTrukk.transform.localPosition = new Vector3(-0.643f, -2.433f, -0.15f);
                    manningTrukk.transform.rotation = Quaternion.Euler(new Vector3(0, m_defaultRotation, 0));
                    manningUnit.KillImmediately();
                    bTrukkManned = true;
                }
                else if (m_unitDefinition.ID == "Scion")
                {
                    // A Scion is placed at the aegis vault position, faced to its default
                    // rotation, then moved back along its forward by 3.1713 × 0.75 ≈ 2.378 units.
                    // The reset must come first so that forward points the right way.
                    transform.position = m_aegisVaultPosition;
                    ResetRotation();
                    transform.position -= transform.forward * 3.1713f * 0.75f;
                }

                break;
            }
            case UnitState.STATE_PATROL_MAN_TOWER:
                // Each one-shot animation flag below is cleared as soon as its state is entered,
                // so the state can only replay when the flag is set again.
                m_anim_bManTower = false;
                break;
            case UnitState.STATE_PATROL_START_VEHICLE:
                m_anim_bStartVehicle = false;
                break;
            case UnitState.STATE_PATROL_STOP_VEHICLE:
                m_anim_bStopVehicle = false;
                break;
            case UnitState.STATE_PATROL_RANGED_ATTACK:
            {
                m_anim_bRangedAttack = false;

                // Units with zero ranged skill enter the state without starting a shot.
                if (m_unitDefinition.rangedSkill > 0.0f)
                {
                    NetworkCriticalPathDumb("RangedAttack");
                }

                break;
            }
            case UnitState.STATE_PATROL_TAKE_RANGED_DAMAGE:
                m_anim_bTakeRangedDamage = false;
                // Rest time adds up rather than being replaced, so repeated hits stack delay
                // before the next melee attack. The damage kind is recorded for later use.
                m_restTime += m_actionTimes[ActionType.ACTION_TAKE_DAMAGE_RANGED];
                m_previousDamageType = "RANGED";
                break;
            case UnitState.STATE_PATROL_THROW_GRENADE:
                m_anim_bThrowGrenade = false;
                break;
            case UnitState.STATE_MELEE_IDLE:
                {
                    // Melee idle ends combat if there is no opponent, if the opponent is dead, or
                    // if this unit has just finished a special kill as attacker.
                    if(m_opponent == null || m_opponent.currentState == UnitState.STATE_DEATH || m_prevState == UnitState.STATE_MELEE_SPECIAL_KILL_ATTACKER)
                    {
                        NetworkCriticalPathDumb("EndCombat");
                    }
                    break;
                }
            case UnitState.STATE_MELEE_ATTACK:
            {
                m_anim_bAttack = false;

                // Rest after an attack is the attack action time plus one weapon cycle. With an
                // action time of 0.4 and an attackRate of 2, m_restTime grows by 0.4 + 0.5 = 0.9.
                // Under frenzy only the 0.5 is added.
                if (m_unitDefinition.meleeSkill > 0.0f)
                {
                    if(HasStatusEffect(StatusEffect.StatusEffectType.EFFECT_FRENZY))
                    {
                        m_restTime += (1.0f / m_meleeWeapon.attackRate);
                    }
                    else
                    {
                        m_restTime += m_actionTimes[ActionType.ACTION_ATTACK] + (1.0f / m_meleeWeapon.attackRate);
                    }

                    if (m_opponent != null)
                    {
                        // The hit roll is drawn here and passed along as an argument, so
                        // MeleeAttack receives it as a value instead of drawing its own.
                        NetworkCriticalPathDumb("MeleeAttack", UnityEngine.Random.value);
                    }
                }

            break;
            }
            case UnitState.STATE_MELEE_SPECIAL_KILL_ATTACKER:
                m_bSpecialKillAttacker = false;
                break;
            case UnitState.STATE_MELEE_DEFEND:
                m_anim_bDefend = false;
                break;
            case UnitState.STATE_MELEE_TAKE_DAMAGE:
                m_anim_bTakeDamage = false;
                m_restTime += m_actionTimes[ActionType.ACTION_TAKE_DAMAGE_MELEE];
                m_previousDamageType = "MELEE";
                break;
            case UnitState.STATE_MELEE_TAKE_RANGED_DAMAGE:
                m_anim_bTakeRangedDamage = false;
                m_restTime += m_actionTimes[ActionType.ACTION_TAKE_DAMAGE_RANGED];
                m_previousDamageType = "RANGED";
                break;
        }

        //Reset the timers
        ResetTimers();

        //Save the state for ending animations etc
        m_prevState = m_currentState;
    }//StateChange

    /// <summary>
    /// Linear scan by effect type; returns false for an empty list.
    /// </summary>
    public bool HasStatusEffect(StatusEffect.StatusEffectType type)
    {
        foreach(StatusEffect s in m_statusEffects)
        {
            if(s.effectType == type)
            {
                return true;
            }
        }
        return false;
    }


    //notification that the aegis defence is placed, therefore trigger the animation
    public void OnPlacedAegisDefence()
    {
        // Sets the flag that the STATE_PATROL_SPECIAL2 entry in StateChange clears.
        m_anim_bSpecial2 = true;
    }

    //Add the status effect to the list of active status effects
    public void AddStatusEffect(StatusEffectData statusData)
    {
        // Apply status effect on all clients.
        NetworkFunction("AddStatusEffectInternal", statusData);

        // This check runs only on the calling side, after the effect is sent through
        // NetworkFunction; an agility boost received while in combat also calls BreakArmourCheck.
        if(statusData.effectType == StatusEffect.StatusEffectType.EFFECT_AGILITY_BOOST && InCombat())
        {
            BreakArmourCheck();
        }
    }

    protected void AddStatusEffectInternal(StatusEffectData satusData)
    {
        // A stun is dropped whenever m_immune has any value other than NOT_IMMUNE. Other effect
        // types ignore immunity.
        if(satusData.effectType == StatusEffect.StatusEffectType.EFFECT_STUN)
        {
            if(m_immune != Immune_e.NOT_IMMUNE)
            {
                return; // Immune so no stun effect.
            }
        }

        //check to see if the status effect is in the list already
        for (int j = 0; j < m_statusEffects.Count; j++)
        {
            // An effect type already present only has its time refreshed with UpdateTime, with no
            // new object and no animation trigger, so this method never adds a second entry of the
            // same type.
            if(m_statusEffects[j].effectType == satusData.effectType)
            {
                m_statusEffects[j].UpdateTime(satusData.time);
                return;
            }
        }

        StatusEffect newStatusEffect;
        // Both EFFECT_ASSAULT_AURA and EFFECT_FRENZY build a StatusEffectFrenzy; stun and any
        // other unlisted type get the base StatusEffect.
        switch(satusData.effectType)
        {
            case StatusEffect.StatusEffectType.EFFECT_ASSAULT_AURA :
                newStatusEffect = new StatusEffectFrenzy(this, satusData);
                break;
            case StatusEffect.StatusEffectType.EFFECT_DEVASTATOR_AURA :
                newStatusEffect = new StatusEffectRangeBoost(this, satusData);
                break;
            case StatusEffect.StatusEffectType.EFFECT_TACTICAL_AURA :
                newStatusEffect = new StatusEffectRegeneration(this, satusData);
                break;
            case StatusEffect.StatusEffectType.EFFECT_RESILIENCE :
                newStatusEffect = new StatusEffectResilience(this, satusData);
                break;
            case StatusEffect.StatusEffectType.EFFECT_BROKEN_ARMOR :
                newStatusEffect = new StatusEffectBrokenArmor(this, satusData);
                break;
            case StatusEffect.StatusEffectType.EFFECT_FRENZY:
                newStatusEffect = new StatusEffectFrenzy(this, satusData);
                break;
            case StatusEffect.StatusEffectType.EFFECT_GUARDSMAN_AURA:
                newStatusEffect = new StatusEffectMoraleBoost(this, satusData);
                break;
            default:
                newStatusEffect = new StatusEffect(this, satusData);
                break;
        };

        //update the state/animation
        TriggerStatusAnimation(newStatusEffect);

        //Add the status effect to the list
        m_statusEffects.Add(newStatusEffect);
    }//AddStatusEffect

    //Removes and ends one status effect in the list of active
    protected void RemoveStatusEffect(int index)
    {
        // Indices at or past Count are ignored. The animation is ended first, then EndEffect runs,
        // then the entry leaves the list.
        if(index < m_statusEffects.Count)
        {
            EndStatusAnimation(m_statusEffects[index]);
            m_statusEffects[index].EndEffect();
            m_statusEffects.Remove(m_statusEffects[index]);
        }
    }

    //Trigger animations/state related to a status effect
    private void TriggerStatusAnimation(StatusEffect s)
    {
        // Only stun has visible handling: it raises the stun flag and clears both take-damage
        // flags so the damage animations don't compete with it. The aura cases do nothing.
        switch(s.effectType)
        {
            case StatusEffect.StatusEffectType.EFFECT_STUN :
                m_anim_bStunned = true;
                m_anim_bTakeRangedDamage = false;
                m_anim_bTakeDamage = false;
                break;
            case StatusEffect.StatusEffectType.EFFECT_TACTICAL_AURA:
			case StatusEffect.StatusEffectType.EFFECT_ASSAULT_AURA:
            case StatusEffect.StatusEffectType.EFFECT_DEVASTATOR_AURA:
            case StatusEffect.StatusEffectType.EFFECT_GUARDSMAN_AURA:
                break;
        }
    }

    //End animations/state related to a status effect
    private void EndStatusAnimation(StatusEffect s)
    {
        // Mirror of TriggerStatusAnimation: only stun clears a flag, and the aura cases do
        // nothing.
        switch(s.effectType)
        {
            case StatusEffect.StatusEffectType.EFFECT_STUN :
                m_anim_bStunned = false;
                break;
            case StatusEffect.StatusEffectType.EFFECT_TACTICAL_AURA:
			case StatusEffect.StatusEffectType.EFFECT_ASSAULT_AURA:
            case StatusEffect.StatusEffectType.EFFECT_DEVASTATOR_AURA:
            case StatusEffect.StatusEffectType.EFFECT_GUARDSMAN_AURA:
                break;
        }
    }

    //Reset Timers
    protected virtual void ResetTimers()
    {
        // Update the timers
        m_subLaneCheckTimer = SUB_LANE_CHECK_TIME;
    }//ResetTimers

    /// <summary>
    /// Does nothing without a melee weapon or an opponent, or while the opponent's precognition is
    /// active; in that last case neither a hit nor a defend is applied.
    /// </summary>
    protected void MeleeAttack(float rand)
    {
        if(m_meleeWeapon == null)
        {
            return;
        }

        // Update the opponent
        if (m_opponent != null)
        {
            if(m_opponent.m_precognition.IsActive() == false)
            {
                // If we are attacking with both mele and ranged, we cant miss. the cash fight will make us miss.
                bool bMissMustHit = (m_unitDefinition.meleeSkill + m_unitDefinition.rangedSkill == 2.0f) ? true : false;

                // Hit chance is 0.7 plus 0.3 times the melee skill gap. With a skill of 0.8
                // against 0.5, the chance is 0.7 + 0.09 = 0.79, so a roll of 0.79 or less hits. A
                // stunned opponent is always hit, and so is any roll when melee and ranged skill
                // sum to exactly 2.0.
                float attackChange = ((m_unitDefinition.meleeSkill - m_opponent.m_unitDefinition.meleeSkill) * 0.3f);

                if ( rand <= 0.7f + attackChange || m_opponent.m_anim_bStunned || bMissMustHit)
                {	//Hit
                    // A hit gives the attacker a temporary morale buff whose first argument
                    // depends on the opponent's ID: 15 for Ghazghkull or Belial, 10 for Nob and 5
                    // for any other.
                    switch(m_opponent.m_unitDefinition.ID)
                    {
                    case "Ghazghkull":
                    case "Belial":
                        AddTemporaryMoraleBuff(15.0f, null, 3.0f);
                        break;
                    case "Nob":
                        AddTemporaryMoraleBuff(10.0f, null, 3.0f);
                        break;
                    default:
                        AddTemporaryMoraleBuff(5.0f, null, 3.0f);
                        break;
                    }

                    m_opponent.ProcessMeleeDamage(m_meleeWeapon, true);
                }
                else
                {	//Miss
                    m_opponent.ProcessMeleeDamage(m_meleeWeapon, false);
                }
            }
        }
    }//MeleeAttack

    /// <summary>
    /// Runs on the defending unit, called from the attacker's MeleeAttack. A hit starts the
    /// take-damage animation unless that state is already playing or the unit is a Trukk.
    /// </summary>
    protected void ProcessMeleeDamage(Weapon attackerWeapon, bool bHit)
    {
        if (bHit)
        {
            if(currentState != UnitState.STATE_MELEE_TAKE_DAMAGE && m_unitDefinition.ID != "Trukk")
            {
                m_anim_bTakeDamage = true;
            }
            // Damage is the weapon damage times one minus the net armor, both clamped to 0..1.
            // With armor 0.6, penetration 0.2 and damage 10, the result is (1 − 0.4) × 10 = 6.
            // Penetration above armor gives full damage.
            NetworkAssert("ProcessMeleeDamage: Hit");

            // Calculate damage
            float totalDamage = Mathf.Clamp01(1.0f - Mathf.Clamp01(m_unitDefinition.armor - attackerWeapon.armorPenetration)) * attackerWeapon.damage;

            //check for critical
            if(UnityEngine.Random.value < ControllerBattlefield.Instance.OtherPlayer(player).criticalChance)
            {
                // On a critical, damage is scaled by the multiplier of the player returned by
                // OtherPlayer(player), and that player loses half the scaled damage in adrenaline.
                // With damage 6 and a multiplier of 2, the result is 12 and that player loses 6,
                // then gains 1.2 below.
                totalDamage *= ControllerBattlefield.Instance.OtherPlayer(player).criticalDamageMultiplier;
                ControllerBattlefield.Instance.OtherPlayer(player).AddAdrenaline(-totalDamage * 0.5f);
                if (controllerHUDText != null)
                {
                    controllerHUDText.Add(StringDB.Get("S_CRIT"), Color.yellow, 1.0f);
                }
            }
            else
            {
                // Without a critical, this unit's own player gains 5% of the damage; 6 damage
                // gives 0.3.
                player.AddAdrenaline(totalDamage * 0.05f);
            }
            // In both cases the other player gains 10% of the final damage. Health then drops by
            // the damage cast to int, which truncates, so 6.9 becomes 6 and anything under 1
            // becomes 0.
            ControllerBattlefield.Instance.OtherPlayer(player).AddAdrenaline(totalDamage * 0.1f);

            // Update health
            NetworkCriticalPathStrict("DecreaseHealth", (int)totalDamage);

        }
        else
        {
            // Walls, towers and Trukks never play the defend animation on a miss.
            if( m_unitDefinition.ID != "Wall" && m_unitDefinition.ID != "Tower" && m_unitDefinition.ID != "Trukk" )
            {
                m_anim_bDefend = true;
            }
            NetworkAssert("ProcessMeleeDamage: Not hit");
        }
    }//ProcessMeleeDamage

    /// <summary>
    /// Called by name through Invoke from RangedAttack, after the trail's fire delay.
    /// </summary>
    private void DelayedRangeAttack()
    {
        NetworkAssert("RangedAttack");

        float rand = UnityEngine.Random.value;

        if(m_rangedWeapon == null)
        {
            return;
        }

        if (m_rangedOpponent != null)
        {
            // Check if we hit
            float distance = 0.0f;
            // A Trukk measures range from its turret, all other units from their own position.
            if(m_unitDefinition.ID == "Trukk")
	        {
                distance = Vector3.Distance(turret.transform.position, m_rangedOpponent.transform.position);
	        }
            else
            {
                distance = Vector3.Distance(transform.position, m_rangedOpponent.transform.position);
            }

            // Hit chance is ranged skill minus one hundredth of the distance, clamped to 0..1. A
            // skill of 0.9 at distance 30 gives 0.9 − 0.3 = 0.6; past 90 units that skill can
            // never hit.
            float hitScore = Mathf.Clamp01(m_unitDefinition.rangedSkill - distance / 100);

            // Both outcomes send "SpawnBullet", so a bullet is fired either way and only its hit
            // flag differs.
            if (rand <= hitScore)
            {
                NetworkCriticalPathDumb("SpawnBullet", true);
            }
            else
            {
                NetworkCriticalPathDumb("SpawnBullet", false);
            }
        }
    }
    
    //Calculate ranged attack damage and spawn particles accordingly
    protected void RangedAttack()
    {
        // The delay comes from the Bullet component on the trail prefab; without a prefab or
        // component the attack is invoked with a delay of 0.
        float fireDelay = 0.0f;
        if( GetBulletTrailPrefab() != null )
        {
            Bullet firstBullet = GetBulletTrailPrefab().GetComponent<Bullet>();
            if( firstBullet != null )
            {
                fireDelay = firstBullet.fireDelay;
            }
        }

        Invoke("DelayedRangeAttack", fireDelay);
    }

    protected void SpawnBullet(bool hit)
    {
        bool bFlankAttack = false;
        // Any lane difference between shooter and target counts as a flank attack.
        if (m_rangedOpponent != null && Mathf.Abs(lane.ID - m_rangedOpponent.lane.ID) > 0)
        {
            bFlankAttack = true;
        }

        // The morale buff uses the same table as in MeleeAttack and is granted before the muzzle
        // check below, so it applies even when no bullet is spawned.
        if (hit && m_rangedOpponent != null)
        {
            switch(m_rangedOpponent.m_unitDefinition.ID)
            {
            case "Ghazghkull":
            case "Belial":
                AddTemporaryMoraleBuff(15.0f, null, 3.0f);
                break;
            case "Nob":
                AddTemporaryMoraleBuff(10.0f, null, 3.0f);
                break;
            default:
                AddTemporaryMoraleBuff(5.0f, null, 3.0f);
                break;
            }
        }

        // No bullets are spawned without both a muzzle node and a trail prefab.
        if (m_activeMuzzleFXNode != null && GetBulletTrailPrefab() != null)
        {
            // Clearing the queue drops any bullets from an earlier volley that have not spawned
            // yet.
            m_pendingBulletSpawns.Clear();
            if( m_bulletDelays != null && m_bulletDelays.Length > 0 )
            {
                // One queued spawn per configured delay, each carrying the same hit flag, flank
                // flag and target taken at this moment.
                foreach( float delay in m_bulletDelays )
                {
                    m_pendingBulletSpawns.Add(new BulletSpawn(delay, hit, bFlankAttack, m_rangedOpponent));
                }

                // Each delay counts from the previous spawn, because DelayedBulletSpawn invokes
                // the next entry with that entry's own delay. Delays of {0, 0.1, 0.1} spawn
                // bullets at 0, 0.1 and 0.2 seconds, and the first fires at once when its delay is
                // 0 or less.
                if(m_pendingBulletSpawns[0].m_delayToSpawn <= 0.0f)
                {
                    DelayedBulletSpawn();
                }
                else
                {
                    Invoke("DelayedBulletSpawn", m_pendingBulletSpawns[0].m_delayToSpawn);
                }
            }
            else
            {
                // Without configured delays a single bullet is queued and spawned at once.
                m_pendingBulletSpawns.Add(new BulletSpawn(0.0f, hit, bFlankAttack, m_rangedOpponent));
                DelayedBulletSpawn();
            }
        }
    }

    /// <summary>
    /// Pops the head of m_pendingBulletSpawns, spawns it and schedules the next one. It can be
    /// called directly or by name through Invoke.
    /// </summary>
    public void DelayedBulletSpawn()
    {
        if (m_pendingBulletSpawns.Count > 0)
        {
            BulletSpawn bulletSpawn = m_pendingBulletSpawns[0];

            //Create the particles
            GameObject particle;
            // The trail spawns at the muzzle node, turned with the turret for a Trukk and with the
            // unit's own transform for any other unit.
            if(m_unitDefinition.ID == "Trukk")
            {
                particle = (GameObject)GameObject.Instantiate(GetBulletTrailPrefab(), m_activeMuzzleFXNode.position, turret.transform.rotation);
            }
            else
            {
                particle = (GameObject)GameObject.Instantiate(GetBulletTrailPrefab(), m_activeMuzzleFXNode.position, transform.rotation);
            }
            if (particle != null)
            {
                Bullet b = particle.GetComponent<Bullet>();
                // The Bullet receives the weapon plus the target, flank flag and hit flag stored
                // when the shot was queued. An object without a Bullet component is destroyed at
                // once.
                if (b != null)
                {
                    b.Init(m_rangedWeapon, bulletSpawn.GetUnit(), bulletSpawn.IsFlankAttack(), bulletSpawn.IsHit());
                }
                else
                {
                    GameObject.Destroy(particle);
                }
            }

            if (m_activeSecondaryWeapon != null)
            {
                // A secondary weapon adds its muzzle flare, passed as "effect;nodeName", and its
                // audio event for every bullet.
                InternalSpawnEffectAtDummy(m_activeSecondaryWeapon.m_data.m_muzzleFlareFX + ";" + m_activeSecondaryWeapon.m_data.m_muzzleFXNode.name, true);
                AudioController.PlayEvent(m_activeSecondaryWeapon.m_data.m_audioEvent, this.gameObject);
            }

            m_pendingBulletSpawns.Remove(bulletSpawn);

            if (m_pendingBulletSpawns.Count > 0)
            {
                Invoke("DelayedBulletSpawn", m_pendingBulletSpawns[0].m_delayToSpawn);
            }
        }
    }//DelayedBulletSpawn

    /// <summary>
    /// Uses the same damage, critical and adrenaline rules as ProcessMeleeDamage. It also stores
    /// the fire type that PlayBulletHitSFX appends to the impact event.
    /// </summary>
    public void ProcessRangedDamage(Weapon attackerWeapon, string weaponFireType, bool bFlankAttack, bool bHit)
    {
        if (bHit)
        {
            NetworkAssert("ProcessRangedDamage: Hit");
            m_bulletImpactAudioType = weaponFireType;

            // The ranged take-damage animation starts only if neither ranged take-damage state is
            // already playing and the unit is not a Trukk.
            if( currentState != UnitState.STATE_PATROL_TAKE_RANGED_DAMAGE && currentState != UnitState.STATE_MELEE_TAKE_RANGED_DAMAGE && m_unitDefinition.ID != "Trukk" )
            {
                m_anim_bTakeRangedDamage = true;
            }

            // Calculate damage
            float totalDamage = Mathf.Clamp01(1.0f - Mathf.Clamp01(m_unitDefinition.armor - attackerWeapon.armorPenetration)) * attackerWeapon.damage;

            //check for critical
            if(UnityEngine.Random.value < ControllerBattlefield.Instance.OtherPlayer(player).criticalChance)
            {
                totalDamage *= ControllerBattlefield.Instance.OtherPlayer(player).criticalDamageMultiplier;
                ControllerBattlefield.Instance.OtherPlayer(player).AddAdrenaline(-totalDamage * 0.5f);
                if (controllerHUDText != null)
                {
                    controllerHUDText.Add(StringDB.Get("S_CRIT"), Color.yellow, 1.0f);
                }
            }
            else
            {
                player.AddAdrenaline(totalDamage * 0.05f);
            }
            ControllerBattlefield.Instance.OtherPlayer(player).AddAdrenaline(totalDamage * 0.1f);

            // Update health
            NetworkCriticalPathStrict("DecreaseHealth", (int)totalDamage);
        }
        else
        {
            NetworkAssert("ProcessRangedDamage: Not hit");
        }
    }//ProcessRangedDamage

    
    /// <summary>
    /// Plays the impact event with "_" plus the stored fire type, or with "_SINGLE" when no type is
    /// stored. The type is only set by a hit in ProcessRangedDamage.
    /// </summary>
    public void PlayBulletHitSFX()
    {
        if (m_bulletImpactAudioEvent != string.Empty)
        {
            if (m_bulletImpactAudioType != string.Empty)
            {
                AudioController.PlayEvent(m_bulletImpactAudioEvent + "_" + m_bulletImpactAudioType, this.gameObject);
            }
            else
            {
                AudioController.PlayEvent(m_bulletImpactAudioEvent + "_SINGLE", this.gameObject);
            }
        }
        else
        {
            AudioController.Warn("No Bullet Hit Event info for the " + m_unitDefinition.ID);
        }
    }

    /// <summary>
    /// The type is appended with no separator, so an event "BF" with type "_DIRT" plays "BF_DIRT";
    /// an empty event or type only logs a warning.
    /// </summary>
    public void PlayBodyfall(string type)
    {
        if (m_bodyfallAudioEvent != string.Empty && type != string.Empty)
        {
            AudioController.PlayEvent(m_bodyfallAudioEvent + type, this.gameObject);
        }
        else
        {
            AudioController.Warn("Either - No Bodyfall Event Info, or Bodyfall Type for this: " + m_unitDefinition.ID);
        }
    }

    /// <summary>
    /// Footsteps alternate between "_LEFT" and "_RIGHT" through footStep, starting at whichever
    /// side footStep holds. They only sound while m_targetSpeed is above zero.
    /// </summary>
    public void PlayFootstep()
    {
        if (m_footstepAudioEvent != string.Empty && m_targetSpeed > 0.0f)
        {
            if (footStep == 0)
            {
                AudioController.PlayEvent(m_footstepAudioEvent + "_LEFT", this.gameObject);
                footStep = 1;
            }
            else
            {
                AudioController.PlayEvent(m_footstepAudioEvent + "_RIGHT", this.gameObject);
                footStep = 0;
            }
        }
        else
        {
            AudioController.Warn("No Footsteps Event info for the " + m_unitDefinition.ID);
        }
    }

    /// <summary>
    /// If the unit is owned here, or invert is set, the award runs locally; otherwise it is sent
    /// through NetworkFunction. The arguments travel as one string, "EnumName;True" or
    /// "EnumName;False".
    /// </summary>
    public void AwardAchievmentToUnitOwner(SocialProfile.AchievementID_e achievemnt, bool invert = false)
    {
        if(IsLocallyOwned() || invert)
        {
            //since its owned and we wanna actually give the achievment to the person on this device
            ActuallyAwardAchievmentToUnitOwner(achievemnt.ToString() + ";" + invert.ToString());
        }
        else
        {
            // since its not actually owned here, send a message to the owner of it to give them the achievment
            NetworkFunction("ActuallyAwardAchievmentToUnitOwner", achievemnt.ToString() + ";" + invert.ToString());
        }
    }

    private void ActuallyAwardAchievmentToUnitOwner(string parameters)
    {
        // Splits the string back into the enum name, parsed with Enum.Parse, and the bool text,
        // which bool.Parse reads from its "True" or "False" form.
        SocialProfile.AchievementID_e achievment = (SocialProfile.AchievementID_e)Enum.Parse(typeof(SocialProfile.AchievementID_e), parameters.Split(new char[] {';'})[0]);
        bool invert = bool.Parse(parameters.Split(new char[] {';'})[1]);

        // The receiver checks ownership again, so the award of 100 progress is only given where
        // the unit is owned or invert is set.
        if(IsLocallyOwned() || invert)
        {
            OnlineServices.Instance.EarnedAchievementProgress(achievment, 100.0f);
        }
    }

    /// <summary>
    /// Guards the remaining-lanes decrement below so each unit takes away at most one lane.
    /// </summary>
    private bool m_bRemainingLaneTaken = false;

    //Update function to update movement, animations etc
    private void UpdateParameters()
    {
        // Nothing in the update runs while NetworkYielding is set.
        if (NetworkYielding)
        {
            return;
        }

        // Melee attacks are only chosen once the rest time has run out, for a melee-capable unit
        // in melee idle whose opponent is idle, stunned-looping or in a continuous ability.
        if( m_restTime <= 0.0f)
        {			
			if(m_unitDefinition.meleeSkill > 0.0f)
            {
                if(currentState == UnitState.STATE_MELEE_IDLE)
                {
                    if( m_opponent != null )
                    {
                        if(m_opponent.currentState == UnitState.STATE_MELEE_IDLE ||
                          m_opponent.currentState == UnitState.STATE_MELEE_STUNNED_LOOPING ||
                          m_opponent.currentState == UnitState.STATE_PATROL_CONTINOUS_ABILITY)
                        {
                            //Attack
                            bool bSpecialKillTriggered = false;
                            // A special kill is tried only when neither unit is already in one and
                            // the opponent's ID is a valid victim for this unit's definition.
                            if(!m_bSpecialKillAttacker && !m_bSpecialKillVictim && m_unitDefinition.ValidSpecialKillVictim(m_opponent.m_unitDefinition.ID))
                            {
                                // The predicted hit uses the melee damage formula without a
                                // critical. The kill fires only if that damage would bring the
                                // opponent's current health to zero or below, the manager approves
                                // it and SetSpecialKillsAnimations finds clips for both units.
                                float potentialHealthDecrease = Mathf.Clamp01(1.0f - Mathf.Clamp01(m_opponent.m_unitDefinition.armor - m_meleeWeapon.armorPenetration)) * m_meleeWeapon.damage;
                                if( m_opponent.currentHealth <= potentialHealthDecrease && Unit.SpecialKillManager.Instance().ShouldTriggerSpecialKill(m_opponent.m_unitDefinition.ID, m_unitDefinition.ID) )
                                {
                                    if( SetSpecialKillsAnimations() )
                                    {
                                        bSpecialKillTriggered = true;
                                        // The attacker sends "TriggerSpecialKill" with the current
                                        // real time, and the opponent sends
                                        // "TriggerSpecialKillVictim" on itself.
                                        NetworkCriticalPathStrict("TriggerSpecialKill", UnityEngine.Time.realtimeSinceStartup);
                                        m_opponent.NetworkCriticalPathStrict("TriggerSpecialKillVictim");
                                    }
                                }
                            }

                            // A normal attack happens only when no special kill was triggered and
                            // neither special kill flag is set; both units are aligned in either
                            // case.
                            if( bSpecialKillTriggered == false && !m_bSpecialKillVictim && !m_bSpecialKillAttacker)
                            {
                                Attack();
                            }

                            AlignUnit();
                            m_opponent.AlignUnit();
                        }
                    }
                }
            }
        }

        // Health at zero or below kills the unit on every update pass.
        if(currentHealth <= 0)
        {
            KillUnit();
        }

		// Dont stop combat while lookoutsir dodging.
        if (m_lookOutSirTarget != null || 
           (m_anim_bCombat && (
                              (m_opponent == null && m_opponent2 == null) || 
                               (ControllerBattlefield.Instance.m_target != null &&
                                ControllerBattlefield.Instance.m_target.player != player &&
                                m_opponent != null &&
                                m_opponent.m_unitDefinition.ID == "Wall"))))
        {
            // Combat ends during a look-out-sir dodge, when a combat unit has no opponents at all,
            // or when the battlefield target belongs to the other player while this unit is
            // fighting a Wall.
            NetworkCriticalPathDumb("EndCombat");
        }


        // Kill unit if too far outside.
        if(bTestObject == false)
        {
            // A left-side unit counts as through once it passes a quarter section beyond section
            // 7; a right-side unit counts once it passes a quarter section before section 0.
            // lane.sections must hold at least 8 entries.
            if (player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT && transform.position.x >= lane.sections[7].x + lane.sectionSize * 0.25f ||
                player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_RIGHT && transform.position.x <= lane.sections[0].x - lane.sectionSize * 0.25f)
            {
                if (IsAlive())
                {   
                    GameObject[] buildingObjects = null;
                    // In a battle level the enemy building in this unit's lane, indexed by
                    // lane.ID, is destroyed. This happens only on the network authority and only
                    // while the unit has health, with the take-lane achievement checked first.
                    if (ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_BATTLE)
                    {
                        if (player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT)
                        {
                            buildingObjects = ControllerBattlefield.Instance.rightBuildings;
                        }
                        else
                        {
                            buildingObjects = ControllerBattlefield.Instance.leftBuildings;
                        }

                        GameObject buildingObj = buildingObjects[lane.ID];

                        if (buildingObj != null)
                        {
                            if (IsNetworkAuthority())
                            {
                                if (currentHealth > 0)
                                {
                                    Building building = buildingObj.GetComponent<Building>();

                                    if (building != null)
                                    {
                                        CheckForTakeLaneAchievment();

                                        building.DestroyBuilding();
                                    }
                                }
                            }
                        }
                    }
                    else if (player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_RIGHT && !m_bRemainingLaneTaken)
                    {
                        m_bRemainingLaneTaken = true;
                        ControllerBattlefield.Instance.OtherPlayer(player).AddRemainingLanes(-1);
                    }

                    // A unit three sections past the edge is removed. With a section size of 10, a
                    // left-side unit is removed at 30 units beyond section 7, against 2.5 units
                    // for the building check above.
                    if (player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT && transform.position.x >= lane.sections[7].x + lane.sectionSize * 3.0f ||
                        player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_RIGHT && transform.position.x <= lane.sections[0].x - lane.sectionSize * 3.0f)
                    {
                        NetworkCriticalPathStrict("KillImmediatelyInternal");
                    }
                }
            }
        }

        // The beam countdown runs only while m_beamTime is positive. At expiry the special flag is
        // cleared and the plasma ball destroyed; before that the ball moves 7.5 units per second
        // along m_fxDir.
        if(m_bBeam == true && m_beamTime > 0.0f)
        {
            m_beamTime -= UnityEngine.Time.deltaTime;

            if(m_beamTime <= 0.0f)
            {
                m_anim_bSpecial = false;

                if(m_beamPlasmaBallPrefab != null)
                {
                    GameObject.Destroy(m_beamPlasmaBallPrefab);
                }
            }
            else
            {
                if(m_beamPlasmaBallPrefab != null)
                {
                    m_beamPlasmaBallPrefab.transform.position = m_beamPlasmaBallPrefab.transform.position + m_fxDir * UnityEngine.Time.deltaTime * 7.5f;
                }
            }
        }

		//Do not attack if we are reloading after the last shot or unit is behaved differently. Also do not fire if we are already taking damae.
        if ( !m_anim_bTakeDamage && !m_anim_bTakeRangedDamage && m_reloadTime == 0.0f && m_unitDefinition.rangedSkill > 0.0f &&
            !HasStatusEffect(StatusEffect.StatusEffectType.EFFECT_AGILITY_BOOST) &&
            !HasStatusEffect(StatusEffect.StatusEffectType.EFFECT_MOVE_THROUGH_COVER) &&
            !m_bFleeing &&
            !IsMoraleBreakTutorial())
        {
            AttemptToFire();
        }
    }

    /// <summary>
    /// Picks the achievement by unit ID; IDs not listed award nothing.
    /// </summary>
    public void CheckForTakeLaneAchievment()
    {
        if(m_unitDefinition.ID == "Trukk")
        {
            AwardAchievmentToUnitOwner(SocialProfile.AchievementID_e.A_DA_SKILLED_RIDER);
        }
        else if(m_unitDefinition.ID == "RavenwingBike")
        {
            AwardAchievmentToUnitOwner(SocialProfile.AchievementID_e.A_ORKS_RED_WUNZ_GO_FASTA);
        }
        else if(m_unitDefinition.ID == "Squig" || m_unitDefinition.ID == "Squiggoth")
        {
            // don't award achievement if it was Zogwort
            if(m_originalCardData == null)
            {
                AwardAchievmentToUnitOwner(SocialProfile.AchievementID_e.A_ORKS_ZOGWORTS_CURSE);
            }
        }
    }

    //Attack
    private void Attack()
    {
        // Sets the attack flag unless the unit is a Wall, Tower or Trukk, is stunned, or is in a
        // special kill. The STATE_MELEE_ATTACK entry in StateChange then clears the flag and
        // applies the hit.
        if(m_unitDefinition.ID != "Wall" && m_unitDefinition.ID != "Tower" && m_unitDefinition.ID != "Trukk" &&
           !Stunned() && !m_bSpecialKillAttacker && !m_bSpecialKillVictim)
        {
            m_anim_bAttack = true;
        }
    }

    // This functtion sets the animations based on opponent. For syncronization, this function should run on both machines at the same time.
    private bool SetSpecialKillsAnimations()
    {
        // Both clip names are read from this unit's definition, keyed by the opponent's ID; a
        // missing or empty name returns false before any override is set.
        if( m_opponent == null )
        {
            return false;
        }

        string attackerAnimation = m_unitDefinition.GetAttackerAnimation(m_opponent.m_unitDefinition.ID);
        string victimAnimation = m_unitDefinition.GetVictimAnimation(m_opponent.m_unitDefinition.ID);

        if( string.IsNullOrEmpty(attackerAnimation) || string.IsNullOrEmpty(victimAnimation) )
        {
            return false;
        }

        bool bAttackerSuccess = false;
        // Matching attacker clips go into the "TacticalMarine_SpecialKillAttacker" slot of this
        // unit's animator override, plus the weapon override when a weapon animation exists. The
        // loops don't stop early, so the last clip with a matching name wins.
        foreach(AnimationClip clip in animationsData.specialKillsAttackerAnimations)
        {
            if(clip.name == attackerAnimation)
            {
                unitAnimatorOverride["TacticalMarine_SpecialKillAttacker"] = clip;
                if(m_weaponAnimation != null)
                {
                    foreach(AnimationClip clip2 in animationsData.specialKillsAttackerWeaponAnimations)
                    {
                        if(clip2.name == attackerAnimation)
                        {
                            weaponAnimatorOverride["TacticalMarine_SpecialKillAttacker"] = clip2;
                        }
                    }
                }

                bAttackerSuccess = true;
            }
        }

        bool bVictimSuccess = false;
        // The victim clip is written into the opponent's own overrides, in the
        // "TacticalMarine_SpecialKillVictim" slot.
        foreach(AnimationClip clip in m_opponent.animationsData.specialKillsVictimAnimations)
        {
            if(clip.name == victimAnimation)
            {
                m_opponent.unitAnimatorOverride["TacticalMarine_SpecialKillVictim"] = clip;
                if(m_opponent.m_weaponAnimation != null)
                {
                    foreach(AnimationClip clip2 in m_opponent.animationsData.specialKillsVictimWeaponAnimations)
                    {
                        if(clip2.name == victimAnimation)
                        {
                            m_opponent.weaponAnimatorOverride["TacticalMarine_SpecialKillVictim"] = clip2;
                        }
                    }
                }
                bVictimSuccess = true;
            }
        }

        // Returns true only if both clips were found; an attacker override set above is kept even
        // when the victim lookup fails.
        return bAttackerSuccess && bVictimSuccess;
    }
}//Unit
