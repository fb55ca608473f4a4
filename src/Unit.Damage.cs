/*
 * Handles a unit's health, stuns, death and ranged target choice, and pushes its animation flags
 * to the Animator. Damage enters through InflictDamage or DecreaseArmoredHealth, which route by
 * network call into DecreaseHealth; that may stun the unit, clamps health and calls KillUnit once
 * health reaches zero. KillUnit sends KillUnitInternal only from the network authority, and
 * m_anim_bKill stops it from being sent again. AttemptToFire picks a target at most every half
 * second, then either fires at once or starts a turn-to-face sequence that UpdateFiringRotation
 * advances each frame. SendParameters copies the m_anim_* flags into animController and
 * m_weaponAnimation through the hashes that GenerateHashes must fill first.
 */
using UnityEngine;

public partial class Unit : SpawnableObject
{
    private void TriggerSpecialKill(float realTimeSinceStartup)
    {
        // Passes the opponent's ID first and this unit's second, so m_opponent must be set before
        // this is called.
        Unit.SpecialKillManager.Instance().TriggerSpecialKill(m_opponent.m_unitDefinition.ID, m_unitDefinition.ID, realTimeSinceStartup);

        // Clears the regular combat flags so they cannot override the special-kill attacker
        // animation that SendParameters plays.
        m_anim_bAttack = false;
        m_anim_bDefend = false;
        m_anim_bTakeDamage = false;
        m_anim_bTakeRangedDamage = false;
        m_bSpecialKillAttacker = true;

        // Adds one attack duration to the rest time, so the next regular attack waits until the
        // special kill has had time to play.
        m_restTime += m_actionTimes[ActionType.ACTION_ATTACK];
    }

    private void TriggerSpecialKillVictim()
    {
        m_anim_bAttack = false;
        m_anim_bDefend = false;
        m_anim_bTakeDamage = false;
        m_anim_bTakeRangedDamage = false;
        m_bSpecialKillVictim = true;

        // So when the attack is over we dont start our next attack
        // We do this here AGAIN because something or some times
        // in the order of operations this can get un-done
        m_restTime += m_actionTimes[ActionType.ACTION_ATTACK];
    }

    /// <summary>
    /// A unit counts as stunned only while it holds an EFFECT_STUN status effect; no separate flag
    /// is read.
    /// </summary>
    public bool Stunned()
    {
        return HasStatusEffect(StatusEffect.StatusEffectType.EFFECT_STUN);
    }

    public void Stun(float t)
    {
        // Zero or negative durations, large units and any immunity other than NOT_IMMUNE all block
        // the stun, so partially immune units are not stunned either.
        if (t <= 0 || m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_LARGE || m_immune != Immune_e.NOT_IMMUNE)
        {
            return;
        }

		// Cancels melee and ranged attack animations so the stun takes over at once.
		m_anim_bAttack = false;
		m_anim_bRangedAttack = false;

		AddStatusEffect(new StatusEffectData(StatusEffect.StatusEffectType.EFFECT_STUN, t, false));
    }

	public void Warpath(float t)
	{
		// Frenzy and resilience last t seconds, while the agility boost always lasts a fixed 3
		// seconds whatever t is.
		AddStatusEffect(new StatusEffectData(StatusEffect.StatusEffectType.EFFECT_FRENZY, t, false));
		AddStatusEffect(new StatusEffectData(StatusEffect.StatusEffectType.EFFECT_RESILIENCE, t, false));
		AddStatusEffect(new StatusEffectData(StatusEffect.StatusEffectType.EFFECT_AGILITY_BOOST, 3.0f, false));
		AudioController.PlayEvent("WEA_ORK_WAAAGH_SMALL");
	}

	public void IncreaseHealth(int val)
	{
        // Healing goes through the network layer, which calls IncreaseHealthInternal by name.
        NetworkCriticalPathStrict("IncreaseHealthInternal", val);
	}

    private void IncreaseHealthInternal(int val)
    {
        // Dead units (health 0) are never healed back.
        if( currentHealth > 0)
        {
            // The green text appears only if the unit was below full health and the amount is not
            // zero, so healing at full health shows nothing.
            if( currentHealth < maxHealth && controllerHUDText != null && val != 0 )
            {
                controllerHUDText.Add( val + " HP", Color.green, 0.0f );
            }
            // The clamp caps healing at maxHealth: with 90 of 100 and val 25 the result is 100,
            // not 115.
            currentHealth = Mathf.Clamp( currentHealth + val, 0, maxHealth );
        }
    }
    
    public void InflictDamage( int val )
    {
        NetworkFunction("DecreaseHealth", val);
    }

	protected void DecreaseHealth(int val)
	{ 
		// Only IMMUNE_ALL blocks damage here; other immunity values still take damage, though they
		// stop the stun below.
		if ( m_immune == Immune_e.IMMUNE_ALL )
		{
			return;
		}

        Vector3 currentPos = this.transform.position;
        currentPos.y += 1.5f;

		// Each positive hit adds 2.5 to dmgTimer. Starting from zero with the limit of 10, the
		// fifth hit makes it 12.5 and stuns the unit for 2.5 seconds, then resets the timer;
		// against an ImpG opponent the limit is 30, so the thirteenth hit (32.5) stuns.
		if(val > 0)
		{
			float dmgLimit = 10.0f;
			if(ControllerBattlefield.Instance.OtherPlayer(this.player).faction.FactionID == "ImpG")
			{
				dmgLimit = 30.0f;
			}
			dmgTimer += 2.5f;
			if(dmgTimer > dmgLimit)
			{
				dmgTimer = 0;
				Stun(2.5f);
			}
		}

        // This runs after the stun above, so a hit that triggers the stun is already amplified.
        // The cast truncates: 10 becomes 12, not 12.5.
        if ( HasStatusEffect( StatusEffect.StatusEffectType.EFFECT_STUN ) )
        {
            val = (int)( val * 1.25f );
        }

		// Walls cap big hits: anything above 15 becomes 10, so 16 deals 10 while 15 still deals
		// 15. The lane's building then plays its damage state.
		if(m_unitDefinition.ID == "Wall")
		{
			if(val > 15)
			{
				val = 10;
			}
			Building b =player.GetBuildingInLane(lane.ID);
			if(b != null)
			{
                b.RequestChangeState(Building.BuildingState.TAKE_DAMAGE);
			}
		}

		if(controllerHUDText != null)
		{
			controllerHUDText.Add( val + " DMG", Color.red, 1.0f );
		}
        // Health is clamped to the range 0 to maxHealth, so overkill damage never drives it
        // negative.
        currentHealth = Mathf.Clamp(currentHealth - val, 0, maxHealth);

        if (currentHealth <= 0)
        {
            KillUnit();
        }
        else
        {
            // Each hit the unit survives adds a temporary morale penalty of -10; a lethal hit
            // skips it because the unit dies.
            AddTemporaryMoraleBuff(-10.0f, null, 10000.0f);
        }
    }

	public void SetTutorialHealth(float ratio)
	{
		// The ceiling rounds up: maxHealth 95 at ratio 0.5 gives 47.5, which becomes 48. The clamp
		// keeps ratios outside 0 to 1 within health limits.
		currentHealth = (int) Mathf.Ceil( Mathf.Clamp(maxHealth * ratio, 0.0f, maxHealth) );
	}

	public int DecreaseArmoredHealth(float val)
	{
		// Armor is clamped to 0 through 0.9, so at least 10% of damage always gets through. With
		// armor 0.3 and val 100, 70 damage is sent; 70.7 would truncate to 70.
		float armorScaled = val * (1.0f - Mathf.Clamp(m_unitDefinition.armor, 0.0f, 0.9f));
        NetworkCriticalPathStrict("DecreaseHealth", (int)armorScaled);
		// Returns the same truncated amount sent to DecreaseHealth, even when that method later
		// changes or ignores it for immunity, stun or walls.
		return (int)armorScaled;
	}

    public int DecreaseArmoredHealth( float armorPenetration, float val )
    {
        // Penetration is subtracted before the clamp. With armor 0.6, penetration 0.5 and val 100,
        // the effective armor is 0.1 and 90 damage is dealt; penetration beyond the armor value
        // just gives 0, meaning full damage.
        float armorScaled = (1.0f - Mathf.Clamp(m_unitDefinition.armor - armorPenetration, 0.0f, 0.9f) ) * val;
        NetworkCriticalPathStrict("DecreaseHealth", (int)armorScaled);
        return (int)armorScaled;
    }

    /// <summary>
    /// Unlike KillUnit, this skips the m_FTETime guard and the authority check, relying only on the
    /// kill flag to avoid sending twice.
    /// </summary>
    public void AuthoritativelyKillUnit()
    {
        if( m_anim_bKill == false )
        {
            NetworkFunction( "KillUnitInternal" );
        }
    }

	public void KillUnit()
	{
		// While m_FTETime is positive the unit cannot die at all, even at zero health.
		if(m_FTETime > 0)
		{
			return;
		}

        // Only the network authority sends the kill, and m_anim_bKill (set first thing in
        // KillUnitInternal) prevents a second send.
        if (m_anim_bKill == false && IsNetworkAuthority())
        {
            NetworkFunction("KillUnitInternal");
        }

        // The explosion sits outside the authority check, so it spawns on every call to KillUnit
        // for a Squig.
        if(m_unitDefinition.ID == "Squig")
        {
            Object.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsOrks(player).PrefabSquigExplodeRef.m_asset, new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);
            AudioController.PlayEvent("WEA_ORK_SQUIG_EXPLODE", gameObject);
        }
    }

	private void KillUnitInternal()
	{
        // Setting the kill flag first makes later KillUnit or AuthoritativelyKillUnit calls skip
        // resending the kill.
        m_anim_bKill = true;
	
		DisableNetwork();

		ControllerBattlefield.Instance.UnregisterUnit(this);

        // Units carrying a SlowMotionComponent keep their capsule collider enabled after death.
        if (gameObject.GetComponent<SlowMotionComponent>() == null)
        {
            GetComponent<CapsuleCollider>().enabled = false;
        }

		triggerBox.gameObject.GetComponent<BoxCollider>().enabled = false;

		// A unit manning this tower dies with it; its KillUnit applies its own FTE and authority
		// checks.
		TowerComponent mannedTower = GetComponent<TowerComponent>();
		if (mannedTower != null && mannedTower.unit != null)
		{
			// Gotta call seperately for both :(
			mannedTower.unit.KillUnit();
		}

		// m_countedDeath makes sure each death is counted at most once even if this runs again.
		// Wall deaths are never counted and award nothing.
		if(player != null && !m_countedDeath)
		{
			m_countedDeath = true;
			if (m_unitDefinition.ID != "Wall")
			{
				player.LostUnit();

				// VERY annoying turrets raise null exceptions at the end of battle because of this reference
				// Since it doesn't really matter, just dirty it up and check for null
				if (ControllerBattlefield.Instance != null)
				{
					ControllerBattlefield.Instance.OtherPlayer(player).KilledUnit();
                    // The bonus goes to the player opposite the dead unit's owner.
                    AwardDeathBonus(ControllerBattlefield.Instance.OtherPlayer(player));
				}
			}
		}
	}

    private void AwardDeathBonus(PlayerData opponent)
    {
        // Only an opponent whose faction is ImpG gains command, and only if the unit defines a
        // positive deathBonus.
        if (opponent != null && opponent.faction.FactionID == "ImpG" && m_unitDefinition.deathBonus > 0)
        {
            opponent.AddCommand(m_unitDefinition.deathBonus);
        }
    }

    /// <summary>
    /// Sends removal over the network; KillImmediatelyDirect does the same removal locally only.
    /// </summary>
    public void KillImmediately()
    {
        NetworkFunction("KillImmediatelyInternal");
    }

    public void KillImmediatelyDirect()
    {
        KillImmediatelyInternal();
    }

    /// <summary>
    /// Unlike KillUnitInternal, this plays no death animation, counts no loss and awards no bonus;
    /// it unregisters the unit and destroys its objects straight away.
    /// </summary>
    private void KillImmediatelyInternal()
    {
        ControllerBattlefield.Instance.UnregisterUnit(this);
        GetComponent<CapsuleCollider>().enabled = false;
        triggerBox.gameObject.GetComponent<BoxCollider>().enabled = false;

        TowerComponent mannedTower = GetComponent<TowerComponent>();
        if (mannedTower != null && mannedTower.unit != null)
        {
            // Gotta call seperately for both :(
            mannedTower.unit.KillImmediately();
        }

        // The health bar, dreadnought bar and HUD text are destroyed one by one, each only if
        // present, before the unit's own GameObject.
        if (m_healthBar != null)
        {
            Destroy(m_healthBar.gameObject);
        }
        if (m_dreadnoughtTimeBar != null)
        {
            Destroy(m_dreadnoughtTimeBar.gameObject);
        }

        if(controllerHUDText != null)
        {
            Destroy(controllerHUDText.gameObject);
        }

        Destroy(gameObject);
    }
    
	private void AttemptToFire()
	{
		// An unmanned Trukk never fires.
		if (m_unitDefinition.ID == "Trukk" && !bTrukkManned)
		{
			return;
		}

		// Any active grenade throw, jetpack, intro, turn-to-fire sequence or look-out-sir target
		// stops target selection before the check timer counts down.
		if (m_rangedWeapon == null || m_bThrowingGrenade || m_bJetpackOn || m_bIntro || m_firingRotationState != FiringRotationState.FIRING_NONE)
		{
			return;
		}

		if (m_lookOutSirTarget != null)
		{
			return;
		}

		// only fire when approaching their base
		if (player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT 
				&& transform.position.x >= lane.sections[7].x)
		{
			return;
		}
		else if ( player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_RIGHT
			  	&& transform.position.x <= lane.sections[0].x)
		{
			return;
		}

		// Throttles target selection to once every 0.5 seconds; the countdown only runs on frames
		// that get past every check above.
		if(m_opponentCheckTime > 0)
		{
			m_opponentCheckTime -= Time.deltaTime;
			return;
		}
		m_opponentCheckTime = 0.5f;
		m_rangedOpponent = null;
		float bestOpponentVal = 0.0f;
		float opponentVal = 0.0f;

		// Candidates are enemy units that are alive, not fully immune, and no more than laneRange
		// lanes away. If the battlefield has a global m_target belonging to the other side, only
		// that unit or this unit may be chosen.
		Collider[] enemyCache = UnityEngine.Physics.OverlapSphere(transform.position, m_rangedWeapon.range);
		foreach (Collider col in enemyCache)
		{
			if (col.gameObject.GetComponent<Unit>() != null)
			{
				Unit mcUnit = col.gameObject.GetComponent<Unit>();
				if(mcUnit.player != this.player )
				{
					if( mcUnit.IsAlive() && mcUnit.m_immune != Immune_e.IMMUNE_ALL ) 
					{
						if ( ( ControllerBattlefield.Instance.m_target == null
							|| ControllerBattlefield.Instance.m_target == this
							|| ControllerBattlefield.Instance.m_target == mcUnit
							|| ControllerBattlefield.Instance.m_target.player == this.player )
						&& Mathf.Abs( lane.ID - ( mcUnit.lane.ID ) ) <= m_rangedWeapon.laneRange )
						{
							float dist = Vector3.Distance(transform.position, mcUnit.transform.position);
							// Closer targets score higher. With range 10 and distance 5,
							// adjustedDist is 2 and the base score is Lerp(1, 10, 0.2) = 2.8; at
							// full range it is 1.9, and at distance 1 or less it is 10.
							float adjustedDist = m_rangedWeapon.range / Mathf.Clamp( dist, 1.0f, m_rangedWeapon.range );
							opponentVal = Mathf.Lerp( 1.0f, 10.0f, adjustedDist / m_rangedWeapon.range );

							// Enemies that have pushed past the middle sections toward this
							// player's side gain 10 points, as left-side units check x below
							// section 3 and right-side units check x above section 4.
							if (player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT)
							{
								if (mcUnit.transform.position.x < lane.sections[3].x)
								{
									opponentVal += 10.0f;
								}
							}
							else if (mcUnit.transform.position.x > lane.sections[4].x)
							{
								opponentVal += 10.0f;
							}

							// Further bonuses add up: +5 if one shot can kill, +20 when heavy
							// armor meets high penetration, +3 if the target is already in combat
							// and +5 more if it is fighting a Wall.
							if (mcUnit.currentHealth <= m_rangedWeapon.damage)
							{
								opponentVal += 5.0f;
							}

							if (mcUnit.m_unitDefinition.armor > 0.5f && m_rangedWeapon.armorPenetration > 0.5f)
							{
								opponentVal += 20.0f;
							}

							if ( mcUnit.InCombat() )
							{
								opponentVal += 3.0f;

								if ( ( mcUnit.m_opponent != null && mcUnit.m_opponent.m_unitDefinition.ID == "Wall" ) 
									|| ( mcUnit.m_opponent2 != null && mcUnit.m_opponent2.m_unitDefinition.ID == "Wall" ) )
								{
									opponentVal += 5.0f;
								}
							}

							// The strict comparison keeps the earlier of two equal scores.
							if ( opponentVal > bestOpponentVal )
							{
								bestOpponentVal = opponentVal;
								m_rangedOpponent = mcUnit;
							}
						}
					}
				}
			}
		}

		// force an enemy to prefer their protector
		if( m_fireOnThisTarget != null)
		{
			// Both range checks compare squared distances, so no square root is needed; the forced
			// or protector target is used only if it is within weapon range.
			float range = m_rangedWeapon.range * m_rangedWeapon.range;
			if ( ( m_fireOnThisTarget.transform.position - this.transform.position ).sqrMagnitude < range )
			{
				m_rangedOpponent = m_fireOnThisTarget;
			}
		}
		else if ( m_rangedOpponent != null && m_rangedOpponent.m_lookOutSirProtector != null )
		{
			float range = m_rangedWeapon.range * m_rangedWeapon.range;
			if ( ( m_rangedOpponent.m_lookOutSirProtector.transform.position - this.transform.position ).sqrMagnitude < range )
			{
				m_rangedOpponent = m_rangedOpponent.m_lookOutSirProtector;
			}
		}

		if(m_rangedOpponent != null)
		{
			// The last secondary weapon in the list that can fire at the target becomes active; if
			// none can, the target is dropped and nothing fires this time.
			if(m_secondaryWeapons != null && m_secondaryWeapons.Count > 0)
			{
				m_activeSecondaryWeapon = null;
				
				foreach(LiveSecondaryWeapon w in m_secondaryWeapons)
				{
					if( w.m_weapon.CanFireAt(this, m_rangedOpponent) )
					{
						m_activeSecondaryWeapon = w;
					}
				}

				if(m_activeSecondaryWeapon == null)
				{
					m_rangedOpponent = null;
					return;
				}
			}

			// Trukk and LemanRuss fire right away without turning the unit's body; the reload time
			// is set to one attack interval, and a turret is aimed at the target and then yawed a
			// further -20 degrees.
			if( m_unitDefinition.ID == "Trukk"
				|| m_unitDefinition.ID == "LemanRuss"
				|| IsSergeantAuraActive() )
			{
				m_reloadTime = 1.0f / m_rangedWeapon.attackRate;
				if(turret != null)
				{
					Utilities.RotateTowards(turret, m_rangedOpponent.gameObject);
					turret.transform.Rotate(new Vector3(0.0f,-20.0f,0.0f));
				}
				else if( IsSergeantAuraActive())
				{
				}
				NetworkCriticalPathDumb("RangedAttack");
			}
			else
			{
				StartFiring();
			}
		}
		else
		{
			// Clears the active secondary weapon when no target was found.
			m_activeSecondaryWeapon = null;
		}
	}

	private bool IsSergeantAuraActive()
	{
		return false;
	}

	private void StartFiring()
	{
		// The unit turns toward the target before firing; UpdateFiringRotation runs the turn and
		// then calls FireAnimation.
		m_firingRotationState = FiringRotationState.FIRING_START;
		m_targetFireRotation = Utilities.GetAngleTo(this.gameObject, m_rangedOpponent.gameObject);
		m_beforeRangedAttackRotation = m_targetFireRotation;
	}

	private void FireAnimation()
	{
		if(m_rangedOpponent != null)
		{
			m_firingRotationState = FiringRotationState.FIRING_ANIM;
			Utilities.RotateTowards(this.gameObject, m_rangedOpponent.gameObject);
			m_reloadTime = 1.0f / m_rangedWeapon.attackRate;
			m_anim_bRangedAttack = true;
			// The target rotation becomes the negative of the original turn, so a return phase
			// would rotate back by the same angle.
			m_targetFireRotation = -m_beforeRangedAttackRotation;
		}
		else
		{
			EndFiring();
		}
	}

	private void EndFiring()
	{
		m_firingRotationState = FiringRotationState.FIRING_NONE;
		ResetRotation();
	}

    public void SetSlowMotion(float val)
    {
        // Clamped to 0 through 1. At 0 the FIRING_START turn never advances.
        m_slowMotion = Mathf.Clamp01(val);
    }

	private void UpdateFiringRotation()
	{
		if(m_firingRotationState == FiringRotationState.FIRING_NONE || m_firingRotationState == FiringRotationState.FIRING_ANIM)
		{
			return;
		}
		else if(m_firingRotationState == FiringRotationState.FIRING_START)
		{
			// Each frame turns a fraction 15 × deltaTime of the remaining angle: at 60 fps, about
			// a quarter, so 40 degrees leaves 30, then 22.5, and so on until under 1 degree. Lerp
			// clamps at 1, so a frame of about 0.067 s or longer finishes the turn at once.
			float rot = Mathf.Lerp(0.0f,m_targetFireRotation, 15 * Time.deltaTime * m_slowMotion);
			m_targetFireRotation -= rot;
			this.transform.Rotate(0.0f,rot,0.0f);
			if(Mathf.Abs(m_targetFireRotation) < 1 )
			{
				FireAnimation();
			}
		}
		else if(m_firingRotationState == FiringRotationState.FIRING_RETURN)
		{
			// The return turn ignores m_slowMotion, so it keeps its normal speed during slow
			// motion.
			float rot = Mathf.Lerp(0.0f,m_targetFireRotation, 15 * Time.deltaTime );
			m_targetFireRotation -= rot;
			this.transform.Rotate(0.0f,rot,0.0f);
			if(Mathf.Abs(m_targetFireRotation) < 1 )
			{
				EndFiring();
			}
		}
	}

	/// <summary>
	/// Converts each Animator parameter name to its hash once, so SendParameters can set parameters
	/// without passing strings; HASHES_GENERATED records that this has run.
	/// </summary>
	private static void GenerateHashes()
	{
		SPEED_HASH = Animator.StringToHash("speed");
		INTRO_HASH = Animator.StringToHash("bIntro");
		KILL_HASH = Animator.StringToHash("bKill");
		COMBAT_HASH = Animator.StringToHash("bCombat");
		ATTACK_HASH = Animator.StringToHash("bAttack");
		DEFEND_HASH = Animator.StringToHash("bDefend");
		TAKE_DAMAGE_HASH = Animator.StringToHash("bTakeDamage");
		RANGED_ATTACK_HASH = Animator.StringToHash("bRangedAttack");
		TAKE_RANGED_DAMAGE_HASH = Animator.StringToHash("bTakeRangedDamage");
		THROW_GRENADE_HASH = Animator.StringToHash("bThrowGrenade");
		STUNNED_HASH = Animator.StringToHash("bStunned");
		CONTINUOUS_ACTIVITY_HASH = Animator.StringToHash("bContinuousActivity");
		SPECIAL_ABILITY_HASH = Animator.StringToHash("bSpecialAbility");
		SPECIAL_ABILITY_2_HASH = Animator.StringToHash("bSpecialAbility2");
		MAN_TOWER_HASH = Animator.StringToHash("bManTower");
		VEHICLE_HASH = Animator.StringToHash("bVehicle");
		START_VEHICLE_HASH = Animator.StringToHash("bStartVehicle");
		STOP_VEHICLE_HASH = Animator.StringToHash("bStopVehicle");
		SPECIAL_KILL_VICTIM_HASH = Animator.StringToHash("bSpecialKillVictim");
		SPECIAL_KILL_ATTACKER_HASH = Animator.StringToHash("bSpecialKillAttacker");

		HASHES_GENERATED = true;
	}

	private void SendParameters()
	{
		m_anim_speed = m_currentSpeed;

		// During a special kill involving this unit or its opponent, the regular combat flags and
		// the kill flag are cleared, so the death branch below is not taken and the scripted
		// animation plays; the victim is kept in combat.
		if( m_bSpecialKillAttacker
		 	|| m_bSpecialKillVictim
			|| (m_opponent != null && (m_opponent.m_bSpecialKillAttacker
										|| m_opponent.m_bSpecialKillVictim) ) )
		{
			m_anim_bAttack = false;
			m_anim_bTakeDamage = false;
			m_anim_bTakeRangedDamage = false;
			m_anim_bDefend = false;

			m_anim_bKill = false;

			if ( m_bSpecialKillVictim )
			{
				m_anim_bCombat = true;
			}
		}

		// Continuous activity takes priority over stopping a vehicle.
		if(m_anim_bContinuousActivity && m_anim_bStopVehicle)
		{
			m_anim_bStopVehicle = false;
		}

		if(m_anim_bStopVehicle && m_anim_bCombat)
		{
			EndCombat();
		}

		if(m_unitDefinition.ID == "Trukk" && m_anim_bSpecial2 && InCombat())
		{
			EndCombat();
		}

		// Unset intro if we've already precessed the kill
		if(m_anim_bIntro && !m_bIntroSuccess && m_anim_bKill)
		{
			m_anim_bKill = false;
		}

		// On death every Animator bool except the kill flag is forced false on both the body and
		// the weapon animator, so no other state competes with the death animation.
		if( m_anim_bKill )
		{
			animController.SetFloat(SPEED_HASH, m_anim_speed);
			animController.SetBool(INTRO_HASH, false);
			animController.SetBool(KILL_HASH, m_anim_bKill);
			animController.SetBool(COMBAT_HASH, false);
			animController.SetBool(ATTACK_HASH, false);
			animController.SetBool(DEFEND_HASH, false);
			animController.SetBool(TAKE_DAMAGE_HASH, false);
			animController.SetBool(RANGED_ATTACK_HASH, false);
			animController.SetBool(TAKE_RANGED_DAMAGE_HASH, false);
			animController.SetBool(THROW_GRENADE_HASH, false);
			animController.SetBool(STUNNED_HASH, false);
			animController.SetBool(CONTINUOUS_ACTIVITY_HASH, false);
			animController.SetBool(SPECIAL_ABILITY_HASH, false);
			animController.SetBool(SPECIAL_ABILITY_2_HASH, false);
			animController.SetBool(MAN_TOWER_HASH, false);
			animController.SetBool(VEHICLE_HASH, false);
			animController.SetBool(START_VEHICLE_HASH, false);
			animController.SetBool(STOP_VEHICLE_HASH, false);
			animController.SetBool(SPECIAL_KILL_VICTIM_HASH, false);
			animController.SetBool(SPECIAL_KILL_ATTACKER_HASH, false);

			if(m_weaponAnimation != null)
			{
				m_weaponAnimation.SetFloat(SPEED_HASH, m_anim_speed);
				m_weaponAnimation.SetBool(INTRO_HASH, false);
				m_weaponAnimation.SetBool(KILL_HASH, m_anim_bKill);
				m_weaponAnimation.SetBool(COMBAT_HASH, false);
				m_weaponAnimation.SetBool(ATTACK_HASH, false);
				m_weaponAnimation.SetBool(DEFEND_HASH, false);
				m_weaponAnimation.SetBool(TAKE_DAMAGE_HASH, false);
				m_weaponAnimation.SetBool(RANGED_ATTACK_HASH, false);
				m_weaponAnimation.SetBool(TAKE_RANGED_DAMAGE_HASH, false);
				m_weaponAnimation.SetBool(THROW_GRENADE_HASH, false);
				m_weaponAnimation.SetBool(STUNNED_HASH, false);
				m_weaponAnimation.SetBool(CONTINUOUS_ACTIVITY_HASH, false);
				m_weaponAnimation.SetBool(SPECIAL_ABILITY_HASH, false);
				m_weaponAnimation.SetBool(SPECIAL_ABILITY_2_HASH, false);
				m_weaponAnimation.SetBool(MAN_TOWER_HASH, false);
				m_weaponAnimation.SetBool(VEHICLE_HASH, false);
				m_weaponAnimation.SetBool(START_VEHICLE_HASH, false);
				m_weaponAnimation.SetBool(STOP_VEHICLE_HASH, false);
				m_weaponAnimation.SetBool(SPECIAL_KILL_VICTIM_HASH, false);
				m_weaponAnimation.SetBool(SPECIAL_KILL_ATTACKER_HASH, false);
			}
		}
		else // Kill Check
		{
			animController.SetFloat (SPEED_HASH, m_anim_speed);
			animController.SetBool (INTRO_HASH, m_anim_bIntro);
			animController.SetBool (KILL_HASH, m_anim_bKill);
			animController.SetBool (COMBAT_HASH, m_anim_bCombat);
			animController.SetBool (ATTACK_HASH, m_anim_bAttack);
			animController.SetBool (DEFEND_HASH, m_anim_bDefend);
			animController.SetBool (TAKE_DAMAGE_HASH, m_anim_bTakeDamage);
			animController.SetBool(RANGED_ATTACK_HASH, m_anim_bRangedAttack);
			animController.SetBool(TAKE_RANGED_DAMAGE_HASH, m_anim_bTakeRangedDamage);
			animController.SetBool(THROW_GRENADE_HASH, m_anim_bThrowGrenade);
			animController.SetBool(STUNNED_HASH, m_anim_bStunned);
			animController.SetBool(CONTINUOUS_ACTIVITY_HASH, m_anim_bContinuousActivity);
			animController.SetBool(SPECIAL_ABILITY_HASH, m_anim_bSpecial);
			animController.SetBool(SPECIAL_ABILITY_2_HASH, m_anim_bSpecial2);
			animController.SetBool(MAN_TOWER_HASH, m_anim_bManTower);
			animController.SetBool(VEHICLE_HASH, m_anim_bVehicle);
			animController.SetBool(START_VEHICLE_HASH, m_anim_bStartVehicle);
			animController.SetBool(STOP_VEHICLE_HASH, m_anim_bStopVehicle);
			animController.SetBool(SPECIAL_KILL_VICTIM_HASH, m_bSpecialKillVictim);
			animController.SetBool(SPECIAL_KILL_ATTACKER_HASH, m_bSpecialKillAttacker);

			if(m_weaponAnimation != null)
			{
				m_weaponAnimation.SetFloat (SPEED_HASH, m_anim_speed);
				m_weaponAnimation.SetBool (INTRO_HASH, m_anim_bIntro);
				m_weaponAnimation.SetBool (KILL_HASH, m_anim_bKill);
				m_weaponAnimation.SetBool (COMBAT_HASH, m_anim_bCombat);
				m_weaponAnimation.SetBool (ATTACK_HASH, m_anim_bAttack);
				m_weaponAnimation.SetBool (DEFEND_HASH, m_anim_bDefend);
				m_weaponAnimation.SetBool (TAKE_DAMAGE_HASH, m_anim_bTakeDamage);
				m_weaponAnimation.SetBool(RANGED_ATTACK_HASH, m_anim_bRangedAttack);
				m_weaponAnimation.SetBool(TAKE_RANGED_DAMAGE_HASH, m_anim_bTakeRangedDamage);
				m_weaponAnimation.SetBool(THROW_GRENADE_HASH, m_anim_bThrowGrenade);
				m_weaponAnimation.SetBool(STUNNED_HASH, m_anim_bStunned);
				m_weaponAnimation.SetBool(CONTINUOUS_ACTIVITY_HASH, m_anim_bContinuousActivity);
				m_weaponAnimation.SetBool(SPECIAL_ABILITY_HASH, m_anim_bSpecial);
				m_weaponAnimation.SetBool(SPECIAL_ABILITY_2_HASH, m_anim_bSpecial2);
				m_weaponAnimation.SetBool(MAN_TOWER_HASH, m_anim_bManTower);
				m_weaponAnimation.SetBool(VEHICLE_HASH, m_anim_bVehicle);
				m_weaponAnimation.SetBool(START_VEHICLE_HASH, m_anim_bStartVehicle);
				m_weaponAnimation.SetBool(STOP_VEHICLE_HASH, m_anim_bStopVehicle);
				m_weaponAnimation.SetBool(SPECIAL_KILL_VICTIM_HASH, m_bSpecialKillVictim);
				m_weaponAnimation.SetBool(SPECIAL_KILL_ATTACKER_HASH, m_bSpecialKillAttacker);
			}
		} // Kill Check
	}
	
	//##########################################
	//ANIMATION STATE STUFF HERE
	//##########################################
    protected void UpdateAnimationStates()
    {
		// Skips all state tracking while the network layer is yielding.
		if(NetworkYielding)
		{
			return;
		}

        // States whose layer 0 hash is not in m_animStateID leave m_currentState unchanged.
        if(m_animStateID.ContainsKey(animController.GetCurrentAnimatorStateInfo(0).nameHash) )
        {
            m_currentState = m_animStateID[animController.GetCurrentAnimatorStateInfo(0).nameHash];

            if(m_currentState != m_prevState)
            {        
                // The change is sent as a single "previous;current" string wrapped in an object
                // array.
                NetworkCriticalPathDumb("StateChange", new object[] { m_prevState.ToString() + ";" + m_currentState.ToString()}); 
            }  
        }

		// This works around a bug which causes the weapon animations to sometimes become quite unsynced intermittently
		if( m_weaponAnimation != null && m_bIntro )
		{
			// During the intro, a weapon animator that has drifted off its local origin is snapped
			// back to zero, but only while its own state is STATE_INTRO.
			if( m_weaponAnimation.transform.localPosition.y != 0.0f)
			{
				if (m_animStateID.ContainsKey(m_weaponAnimation.GetCurrentAnimatorStateInfo(0).nameHash))
				{
					UnitState weaponAnimationState = m_animStateID[m_weaponAnimation.GetCurrentAnimatorStateInfo(0).nameHash];
					if (weaponAnimationState == UnitState.STATE_INTRO)
					{
						m_weaponAnimation.transform.localPosition = Vector3.zero;
					}
				}
			}
		}
    }

	protected void ResetRotation()
	{
		// Leaves rotation alone while a jetpack, grenade throw, firing turn or look-out-sir target
		// controls facing.
		if(m_bJetpackOn || m_anim_bThrowGrenade || m_firingRotationState != FiringRotationState.FIRING_NONE || m_lookOutSirTarget != null)
		{
			return;
		}

		// Fleeing units face the mirror of their default rotation.
		if(m_bFleeing)
		{
			this.transform.rotation = Quaternion.Euler(new Vector3(0.0f,-m_defaultRotation,0.0f));
		}
		else
		{
			this.transform.rotation = Quaternion.Euler(new Vector3(0.0f,m_defaultRotation,0.0f));
		}
	}
}
