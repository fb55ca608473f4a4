/*
 * Handles command effects on a unit (a timed weapon boost with a wave effect, and a transformation
 * into a squig), lane and sub-lane reassignment, grenade spawning, ability lookup, touch input on
 * units, and a morale system that decides when units flee. GetCurrentMorale rebuilds morale at
 * most once per second. It starts from the unit definition's base value and adjusts it for
 * upgrades, lanes left on both sides, time spent fleeing, and the temporary buff list that
 * UpdateNearMoraleBuffs refreshes from nearby friends and enemies. UpdateFleeing reads that value
 * to start or stop fleeing, and tutorial stages can force either. ForTheEmperorinternal and
 * EndForTheEmperor form a pair: the first scales weapon stats in place and the second restores
 * them from the faction's weapon definitions. SpecialKillManager is a single shared instance that
 * limits how often special kills may play.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Unit : SpawnableObject
{
    #region ForTheEmperor
    /// <summary>
    /// Applies the boost in place on the unit's own weapon objects: weapon skills go to 1.0, melee
    /// damage is multiplied by 5 (10 becomes 50), and ranged attack rate and damage are doubled.
    /// Because the changes are in place, EndForTheEmperor must run afterwards to put the faction
    /// values back.
    /// </summary>
    protected void ForTheEmperorinternal()
    {
        // Execute the GFX
        m_FTETime = 15.0f;
        // The battlefield target stays on this unit until EndForTheEmperor clears it.
        ControllerBattlefield.Instance.m_target = this;

        // Update skills
        m_unitDefinition.SetWeaponSkills(1.0f, 1.0f);

        // Update weapons
        if (m_meleeWeapon != null)
        {
            m_meleeWeapon.SetDamage(m_meleeWeapon.damage * 5.0f);
        }

        if (m_rangedWeapon != null)
        {
            // m_rangedWeapon returns the active secondary weapon when there is one, so the
            // doubling applies to whichever ranged weapon is currently in use.
            m_rangedWeapon.SetAttackRate(m_rangedWeapon.attackRate * 2.0f);
            m_rangedWeapon.SetDamage(m_rangedWeapon.damage * 2.0f);
            // The current range is kept and 4 is passed as the second argument; EndForTheEmperor
            // restores that argument from the faction weapon's laneRange.
            m_rangedWeapon.SetRange(m_rangedWeapon.range, 4);
        }

        // The wave prefab always comes from the DarkAngels prefab set for this player, whatever
        // the unit's faction.
        m_FTEWave = (GameObject)Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabFTEWaveRef.m_asset, transform.position, Quaternion.Euler(90, 0, 0));
        // Parenting makes the wave follow the unit, and the reference is kept so EndForTheEmperor
        // can destroy it.
        m_FTEWave.transform.parent = transform;

        // The dialogue controller may not exist in every scene, so the line is only triggered when
        // it does.
        if (SOVDialogueController.instance != null)
        {
            SOVDialogueController.instance.TriggerLine(this, "FOR_THE_EMPORER");
        }
    }

    /// <summary>
    /// Undoes ForTheEmperorinternal: clears the timer and the battlefield target, calls
    /// InitDefinitions, asks the enemy's small units to re-pick their lanes, restores weapon stats
    /// looked up by weapon ID, and removes the wave.
    /// </summary>
    protected void EndForTheEmperor()
    {
        m_FTETime = 0;

        InitDefinitions();

        ControllerBattlefield.Instance.m_target = null;

        // Update lanes for infantry units.
        List<Unit> armyUnits = player == ControllerBattlefield.Instance.player1 ? ControllerBattlefield.Instance.player2Units : ControllerBattlefield.Instance.player1Units;
        // The list is the opposing army: a unit owned by player1 walks player2Units, and any other
        // owner walks player1Units.
        for (int i = 0; i < armyUnits.Count; ++i)
        {
            if (armyUnits[i].m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL)
            {
                // UpdateLane does nothing for a unit that is vaulting; otherwise it snaps the unit
                // back to its default facing and reassigns its lane from its position.
                armyUnits[i].UpdateLane();
            }
        }

        // Melee falls back to DefaultMeleeWeapon when the faction has no weapon with that ID, so
        // an existing melee weapon always gets its damage reset.
        Weapon w = m_meleeWeapon != null ? player.faction.GetWeapon(m_meleeWeapon.ID) : null;
        if (w == null)
        {
            w = Weapon.DefaultMeleeWeapon();
        }

        Weapon r = m_rangedWeapon != null ? player.faction.GetWeapon(m_rangedWeapon.ID) : null;
        if (w != null && m_meleeWeapon != null)
        {
            m_meleeWeapon.SetDamage(w.damage);
        }

        // Ranged stats are restored only when the faction lookup finds a matching weapon.
        if (r != null && m_rangedWeapon != null)
        {
            m_rangedWeapon.SetAttackRate(r.attackRate);
            m_rangedWeapon.SetDamage(r.damage);
            m_rangedWeapon.SetRange(r.range, r.laneRange);
        }

        // The null check covers ending the effect when no wave was spawned or it has already gone.
        if (m_FTEWave != null)
        {
            Destroy(m_FTEWave);
        }
    }
    #endregion

    #region Squiggs
    /// <summary>
    /// Marks a unit for transformation: it is stunned for 5 seconds, made IMMUNE_ALL (which calls
    /// EndCombat through SetImmune), and given a 2-second countdown that UpdateSquigTransformation
    /// consumes. The mega variant also shows HUD text and shakes the camera.
    /// </summary>
    public void SquigYa(bool _bMegaSquig)
    {
        // Immunity is cleared before Stun and set again afterwards, so the stun is applied while
        // the unit is not immune.
        SetImmune(Immune_e.NOT_IMMUNE);
        // Get stunned first so we are animating with F_Stun and not Death
        Stun(5.0f);

        SetImmune(Immune_e.IMMUNE_ALL);
        m_squigCountdown = 2f;
        m_bMegaSquig = _bMegaSquig;
        if (m_bMegaSquig)
        {
            if (controllerHUDText != null)
            {
                controllerHUDText.Add(StringDB.Get("S_MEGA_SQUIG"), Color.magenta, 0.0f);
            }
            BattlefieldCameraScript cam = BattlefieldCameraScript.Instance();
            if (cam != null)
            {
                cam.TriggerCameraShake();
            }
        }
    }

    /// <summary>
    /// Each call subtracts the frame time from the countdown. Once the countdown reaches zero, a
    /// squig or squiggoth is spawned for the other player at this position and in this lane, and
    /// this unit is then killed.
    /// </summary>
    void UpdateSquigTransformation()
    {
        m_squigCountdown -= Time.deltaTime;
        if (m_squigCountdown <= 0.0f)
        {
            // Transform Squig!
            Vector3 pos = transform.position;
            PlayerData pd = ControllerBattlefield.Instance.OtherPlayer(player);
            // Example: if the other player is on SIDE_LEFT, dir is 1, and LookRotation((1,0,0))
            // makes the spawned unit face +x, away from its own side.
            float dir = (pd.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT) ? 1 : -1;

            if (m_bMegaSquig)
            {
                NetworkSyncer.SpawnUnit(ControllerBattlefield.Instance.BattlefieldPrefabsOrks(pd).PrefabUnitSquiggothRef,
                pos,
                Quaternion.LookRotation(new Vector3(dir, 0.0f, 0.0f)),
                lane,
                pd,
                null);
            }
            else
            {
                NetworkSyncer.SpawnUnit(ControllerBattlefield.Instance.BattlefieldPrefabsOrks(pd).PrefabUnitSquigRef,
                pos,
                Quaternion.LookRotation(new Vector3(dir, 0.0f, 0.0f)),
                lane,
                pd,
                null);
            }

            // Killing happens after the spawn so that the position and lane read above still
            // belong to a live unit.
            KillImmediately();
        }
    }
    #endregion

    /// <summary>
    /// The controller is told the old and new lane IDs before lane is replaced, because the old ID
    /// is read from the current lane. The three sub-lane Z slots are then built around the new
    /// lane's first section: with z = 10 they are 10, 9 and 11.
    /// </summary>
    void ChangeLane(LaneScript newLane)
    {
        ControllerBattlefield.Instance.UnitChangeLane(this, lane.ID, newLane.ID);
        lane = newLane;
        m_subLaneZSlots[0] = lane.sections[0].z;
        m_subLaneZSlots[1] = lane.sections[0].z - 1.0f;
        m_subLaneZSlots[2] = lane.sections[0].z + 1.0f;
    }

    /// <summary>
    /// Skipped while vaulting. Otherwise it resets the facing, moves the unit to the lane under its
    /// position and, for small units, chooses a sub-lane.
    /// </summary>
    public void UpdateLane()
    {
        if (IsVaulting())
        {
            return;
        }

        transform.rotation = Quaternion.Euler(0, m_defaultRotation, 0);

        LaneScript newLane = ControllerBattlefield.Instance.GetLaneFromPosSafe(transform.position);
        ChangeLane( newLane );

        if (m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL)
        {
            // The unit takes the HIGH sub-lane only when it is within 1 of slot 2 (z + 1). Example
            // with lane z = 10: a unit at z 10.5 is 0.5 away and goes HIGH; a unit at z 9.8 is 1.2
            // away and goes LOW.
            if (Mathf.Abs(transform.position.z - m_subLaneZSlots[2]) < 1.0f)
            {
                NetworkCriticalPathStrict("InstantShiftSubLane", SubLane.SUBLANE_HIGH);
            }
            else
            {
                NetworkCriticalPathStrict("InstantShiftSubLane", SubLane.SUBLANE_LOW);
            }
        }
    }

    /// <summary>
    /// Any immunity other than NOT_IMMUNE also ends combat, so an immune unit is pulled out of any
    /// fight it is in.
    /// </summary>
    public void SetImmune(Immune_e immune)
    {
        m_immune = immune;
        if (m_immune != Immune_e.NOT_IMMUNE)
        {
            EndCombat();
        }
    }

    /// <summary>
    /// Spawns a grenade at a named child transform of this unit, chosen by grenadeType. If the
    /// child is missing, it logs a warning and spawns nothing.
    /// </summary>
    public void CreateGrenade( string spawnLocation )
    {
        Transform sp = transform.Find( spawnLocation );
        if( sp == null ) {
            DebugOut.LogWarning( "Could not find spawn location for grenade" );
            return;
        }
        GameObject gren = null;
        switch( grenadeType )
        {
            case "GrenadeKrak":
            {
                // Krak and frag grenades use the ImpG prefab set for ImpG factions and the
                // DarkAngels set for every other faction.
                if( player.faction.FactionID == "ImpG" )
                {
                    gren = (GameObject)Instantiate( ControllerBattlefield.Instance.BattlefieldPrefabsImpG(player).PrefabGrenadeKrakRef.m_asset,
                        sp.position, Quaternion.identity );
                }
                else
                {
                    gren = (GameObject)Instantiate( ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabGrenadeKrakRef.m_asset, 
                    sp.position, Quaternion.identity );
                }
                
                Grenade gren2 = gren.GetComponent<Grenade>();
                gren2.Init( grenadeDestination, 2.0f, 2f, 0.8f, 50f, 10f, grenadeType );
                
                break;
            }
            case "GrenadeMelta":
            {
                // Melta always uses the DarkAngels prefab set, and stikk bombs always use the Orks
                // set, regardless of faction.
                gren = (GameObject)Instantiate( ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabGrenadeMeltaRef.m_asset,
                        sp.position, Quaternion.identity );
                Grenade gren2 = gren.GetComponent<Grenade>();
                gren2.Init( grenadeDestination, 2.0f, 3f, 0.9f, 70f, 0f, grenadeType );
                
                break;
            }
            case "GrenadeStikkBomb":
            {
                gren = (GameObject)Instantiate( ControllerBattlefield.Instance.BattlefieldPrefabsOrks(player).PrefabGrenadeStikkBombRef.m_asset,
                        sp.position, Quaternion.identity );
                Grenade gren2 = gren.GetComponent<Grenade>();
                gren2.Init( grenadeDestination, 2.0f, 2.5f, 0.2f, 80f, 10f, grenadeType );
                break;
            }
            case "cannonShell":
            {
                gren = (GameObject)Instantiate( ControllerBattlefield.Instance.BattlefieldPrefabsImpG(player).PrefabCannonShellRef.m_asset,
                                    sp.position, Quaternion.identity );
                Grenade gren2 = gren.GetComponent<Grenade>();
                // This is the only case that feeds weapon stats into Init. It reads
                // m_primaryRangedWeapon directly, so an active secondary weapon does not change
                // the shell.
                gren2.Init( grenadeDestination, 1.0f, 2.5f, m_primaryRangedWeapon.armorPenetration,
                    m_primaryRangedWeapon.damage, 10f, grenadeType);
                break;
            }
            // The default is frag for all other cases
            case "GrenadeFrag":
            // Any unlisted type, including a null grenadeType, falls through to a frag grenade.
            default:
            {
                if( player.faction.FactionID == "ImpG" )
                {
                    gren = (GameObject)Instantiate( ControllerBattlefield.Instance.BattlefieldPrefabsImpG(player).PrefabGrenadeFragRef.m_asset,
                       sp.position, Quaternion.identity );
                }
                else
                {
                    gren = (GameObject)Instantiate( ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabGrenadeFragRef.m_asset,
                        sp.position, Quaternion.identity );
                }

                Grenade gren2 = gren.GetComponent<Grenade>();
                gren2.Init( grenadeDestination, 2.0f, 2.5f, 0.2f, 80f, 10f, grenadeType );
                break;
            }
        }

        // Each torque component is in [0,1], scaled by the integer Random.Range(1, 10), which
        // gives 1 to 9 because the upper bound is excluded.
        if( gren != null && gren.rigidbody != null )
        {
            gren.rigidbody.AddTorque( new Vector3( Random.value, Random.value, Random.value ) * Random.Range( 1, 10 ) );
        }
    }

    // returns the graphic for an ability input
    // it does not matter which card is doing this.
    public string GetInputAbilityGfx( UnitAbility.AbilityInputType inputType )
    {
        // Returns the bubble graphic of the first unconsumed ability with this input type whose ID
        // matches an upgrade in the original card data. It returns null when there is no card data
        // or no match. A consumed ability is passed over and the next ability is tried.
        foreach( UnitAbility ability in m_abilities )
        {
            if( ability.inputType == inputType && m_originalCardData != null )
            {
                foreach( var upgrade in m_originalCardData.m_cardUpgrades )
                {
                    if( ability.ID == upgrade.Value.abilityID && !ability.bConsumed )
                    {
                        return upgrade.Value.bubbleGfx;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike the other lookups, this one ignores bConsumed and returns the first ability with the
    /// input type, even if that ability is used up.
    /// </summary>
    public UnitAbility GetInputAbility( UnitAbility.AbilityInputType inputType )
    {
        foreach( var ability in  m_abilities )
        {
            if( ability.inputType == inputType )
            {
                return ability;
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the same matching as GetInputAbilityGfx but searches the upgrades list and returns the
    /// card definition itself.
    /// </summary>
    public CardDefinition GetInputAbilityCard( UnitAbility.AbilityInputType inputType )
    {
        foreach( var ability in  m_abilities )
        {
            if( ability.inputType == inputType )
            {
                foreach( var upgrade in upgrades )
                {
                    if( ability.ID == upgrade.abilityID && !ability.bConsumed )
                    {
                        return upgrade;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Only code inside Unit can set the direction.
    /// </summary>
    public UnitAbility.AbilityInputType abilityInputDirection { get; private set; }

    // Are there any abilies for activation
    public bool bHasAbilities
    {
        // True when at least one ability is not consumed; false for an empty list.
        get
        {
            for( int i = 0; i < m_abilities.Count; ++i ) 
            {
                if( !m_abilities[i].bConsumed )
                {
                    return true;	
                }
            }
            return false;
        }
    }

    public bool bHasGrenade
    {
        get
        {
            for( int i = 0; i < m_abilities.Count; ++i ) 
            {
                // This is a substring test, so any unconsumed ability whose ID contains
                // AThrowGrenade counts.
                if( !m_abilities[i].bConsumed && m_abilities[i].ID.Contains("AThrowGrenade") )
                {
                    return true;
                }
            }
            return false;
        }
    }

    public UnitAbility GetAbility( string abilityCheck )
    {
        // Returns the first unconsumed ability whose ID contains the given text, so the order of
        // m_abilities decides which one wins when several match.
        for( int i = 0; i < m_abilities.Count; ++i ) 
        {
            if( !m_abilities[i].bConsumed && m_abilities[i].ID.Contains(abilityCheck) )
            {
                return m_abilities[i];
            }
        }
        return null;
    }

    protected partial class UnitInputListener : InputHandlers.InputListener
    {
        /// <summary>
        /// Screen distance a drag may move from where the abilities interface opened before the
        /// ability buttons are disabled.
        /// </summary>
        private static float MAX_MOVE_DIST = 30.0f;

        private Unit unit;

        /// <summary>
        /// Set only when a drag opens the abilities interface, so it keeps an older value if this
        /// press did not open it.
        /// </summary>
        private Vector2 dragStart;
        /// <summary>
        /// Reset on every click on this unit and set when a drag opens the abilities interface.
        /// </summary>
        private bool shownAbilitiesThisPress;

        public UnitInputListener(Unit _unit)
        {
            unit = _unit;
        }

        /// <summary>
        /// Acts only when the click lands on this unit while a command is armed, and hands the unit
        /// to the command when the command type, ownership and the unit's size and immunity allow
        /// it.
        /// </summary>
        public override void ClickHandler(object sender, InputHandlers.InputData data)
        {
            if (data.selectedObject == unit.gameObject)
            {
                shownAbilitiesThisPress = false;
                if (ControllerBattlefield.Instance.activeCommand != null)
                {
                    // A unit on a tower can be targeted even while immune; any other immune unit
                    // goes to the else branch.
                    if (unit.m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL && (unit.m_immune == Immune_e.NOT_IMMUNE || unit.m_tower != null))
                    {
                        // Own small units accept the friendly ForTheEmperor and Warpath commands.
                        if (ControllerBattlefield.Instance.activeCommand.player == unit.player && (ControllerBattlefield.Instance.activeCommand.CommandID == "DA_CMD_ForTheEmperor" || ControllerBattlefield.Instance.activeCommand.CommandID == "O_CMD_Warpath"))
                        {
                            ControllerBattlefield.Instance.activeCommand.Activate(unit);
                        }
                        else if (ControllerBattlefield.Instance.activeCommand.player != unit.player && (ControllerBattlefield.Instance.activeCommand.CommandID == "O_CMD_Frazzle" || ControllerBattlefield.Instance.activeCommand.CommandID == "O_CMD_SquigYa"))
                        {
                            // Enemy small units accept Frazzle and SquigYa only when the psychic
                            // filter passes them.
                            if (ControllerBattlefield.PsychicFilter(unit))
                            {
                                ControllerBattlefield.Instance.activeCommand.Activate(unit);
                            }
                        }
                        else if (ControllerBattlefield.Instance.activeCommand.player == unit.player && ControllerBattlefield.Instance.activeCommand.CommandID == "DA_CMD_Teleport" && ControllerBattlefield.TeleportFilter(unit))
                        {
                            ControllerBattlefield.Instance.activeCommand.Activate(unit);
                        }
                    }
                    else
                    {
                        // Dreadnoughts accept only their own player's ForTheEmperor. Other large
                        // units accept only an enemy Frazzle, and only when they are not immune
                        // and are not walls.
                        if (unit.m_unitDefinition.ID == "Dreadnought")
                        {
                            if (ControllerBattlefield.Instance.activeCommand.player == unit.player)
                            {
                                if (ControllerBattlefield.Instance.activeCommand.CommandID == "DA_CMD_ForTheEmperor")
                                {
                                    ControllerBattlefield.Instance.activeCommand.Activate(unit);
                                }
                            }

                        }
                        else
                        {
                            if (unit.m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_LARGE)
                            {
                                if (unit.m_immune == Immune_e.NOT_IMMUNE)
                                {
                                    if (ControllerBattlefield.Instance.activeCommand.player != unit.player)
                                    {
                                        if (ControllerBattlefield.Instance.activeCommand.CommandID == "O_CMD_Frazzle")
                                        {

                                            if (unit.m_unitDefinition.ID != "Wall")
                                            {
                                                ControllerBattlefield.Instance.activeCommand.Activate(unit);
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Opens the abilities interface for a locally owned unit outside its intro. While this
        /// unit is the battlefield selection, it then tracks how far the drag has moved.
        /// </summary>
        public override void DragHandler(object sender, InputHandlers.InputData data)
        {
            if (data.currentlySelectedObject == unit.gameObject)
            {
                if (unit.IsLocallyOwned() && !unit.m_bIntro)
                {
                    // The interface opens only when nothing is selected, the selection is not a
                    // unit, or the selected unit has no unconsumed abilities left.
                    if (ControllerBattlefield.Instance.selectedObject == null || ControllerBattlefield.Instance.selectedObject.GetComponent<Unit>() == null || !ControllerBattlefield.Instance.selectedObject.GetComponent<Unit>().bHasAbilities)
                    {
                        shownAbilitiesThisPress = true;

                        //Activate the ability interface
                        ControllerBattlefield.Instance.ActivateAbilitiesInterface(data.currentlySelectedObject);
                        dragStart = data.screenPos;
                    }
                }
            }

            //If the unit is 'selected'
            if (ControllerBattlefield.Instance.selectedObject == unit.gameObject)
            {
                // Example: a start of (100,100) and a current position of (120,125) give about 32,
                // which is over 30, so the buttons are disabled. The log prints this straight
                // distance.
                float dist = Vector2.Distance(dragStart, data.screenPos);
                if (dist > MAX_MOVE_DIST)
                {
                    ControllerBattlefield.Instance.DisableAbilitiesButtons();
                }
                // The cursor is updated on every drag event, even after the buttons have been
                // disabled.
                ControllerBattlefield.Instance.UpdateAbilitiesCursor(data.screenPos);
                DebugOut.Log("UpdateAbilitiesCursor distSq:" + dist);
            }
        }

        public override void DragLayerHandler(object sender, InputHandlers.InputData data)
        {
        }
    }

    public UnitState currentState
    {
        get
        {
            return m_currentState;
        }
    }

    /// <summary>
    /// For the three listed vehicle IDs, a change of target speed raises an animation flag:
    /// stopping is flagged only when the unit is not in a firing rotation, and any nonzero speed
    /// flags a start. The change check and the zero test use the value before clamping; every unit
    /// then stores the value clamped to 0 to 2.
    /// </summary>
    public void SetSpeed(float _speed)
    {
        if (m_unitDefinition.ID == "RavenwingBike" || m_unitDefinition.ID == "Trukk" || m_unitDefinition.ID == "LemanRuss")
        {
            if (_speed != m_targetSpeed)
            {
                if (_speed == 0.0f)
                {
                    if (m_firingRotationState == FiringRotationState.FIRING_NONE)
                    {
                        m_anim_bStopVehicle = true;
                    }
                }
                else
                {
                    m_anim_bStartVehicle = true;
                }
            }
        }
        m_targetSpeed = Mathf.Clamp(_speed, 0.0f, 2.0f);
    }

    public void SetPathClear(bool newVal)
    {
        m_bPathClear = newVal;
    }

    public bool bChangingSubLane
    {
        get
        {
            return m_bChangingSubLane;
        }
    }

    public bool InCombat()
    {
        return m_anim_bCombat;
    }

    /// <summary>
    /// Reads animation flags, whereas IsDeadOrDying reads the state machine, so the two can briefly
    /// disagree.
    /// </summary>
    public bool IsAlive()
    {
        return !m_anim_bKill && !m_bSpecialKillVictim;
    }

    public bool bActiveAbilityMode
    {
        get
        {
            return m_anim_bContinuousActivity;
        }
    }

    /// <summary>
    /// True in the death state or while the unit is the victim of a special melee kill.
    /// </summary>
    public override bool IsDeadOrDying()
    {
        return m_currentState == UnitState.STATE_DEATH || m_currentState == UnitState.STATE_MELEE_SPECIAL_KILL_VICTIM;
    }

    private bool IsAnyMoraleTutorial()
    {
        // True while any TT_IG_EMPEROR tutorial is active.
        return TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_IG_EMPEROR });
    }

    private bool IsMoraleBreakTutorial()
    {
        if (IsAnyMoraleTutorial())
        {
            TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            // True if the current stages include any one of the four listed stages; -1 from
            // IndexOf means the stage is absent.
            if (Radical.IndexOf<TutorialManager.BasicBuildingStages>(stages, TutorialManager.BasicBuildingStages.BBS_IG_MORALE_BREAK) != -1
                || Radical.IndexOf<TutorialManager.BasicBuildingStages>(stages, TutorialManager.BasicBuildingStages.BBS_WAIT_EMPEROR_READY) != -1
                || Radical.IndexOf<TutorialManager.BasicBuildingStages>(stages, TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_BTN) != -1
                || Radical.IndexOf<TutorialManager.BasicBuildingStages>(stages, TutorialManager.BasicBuildingStages.BBS_IG_HIGHLIGHT_COMMAND_EMPEROR) != -1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Fires only once per unit: the first call that sees BBS_CAPTURE_THREE_LANES sets the flag and
    /// returns true, and every later call returns false.
    /// </summary>
    private bool EndMoraleBreakTutorial()
    {
        if (m_bEndedMoraleBreakTutorial)
        {
            return false;
        }

        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_IG_EMPEROR }))
        {
            TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            if (Radical.IndexOf<TutorialManager.BasicBuildingStages>(stages, TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES) != -1)
            {
                m_bEndedMoraleBreakTutorial = true;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Runs the flee state machine. Dying units and special-kill victims are skipped. The tutorial
    /// can force a flee or hold a unit in one. A flee-immunity timer blocks everything else while
    /// it counts down. After that, morale above 0 ends a flee, and morale below 0 or being against
    /// a wall starts one.
    /// </summary>
    public void UpdateFleeing()
    {
        if (m_bSpecialKillVictim || m_currentState == UnitState.STATE_MELEE_SPECIAL_KILL_VICTIM || IsDeadOrDying())
        {
            return;
        }

        if (IsAnyMoraleTutorial())
        {
            // Only a human player's Guardsman that is not fleeing, with m_anim_bSpecial2 clear, is
            // forced to flee; this also advances the tutorial past BBS_IG_MORALE_BREAK.
            if (!IsFleeing() && IsMoraleBreakTutorial() && this.player.playerType == PlayerData.PLAYER_TYPE.PLAYER_HUMAN && m_unitDefinition.ID == "Guardsman")
            {
                if (!m_anim_bSpecial2)
                {
                    SetFleeingInternal(true);
                    TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_IG_MORALE_BREAK);
                    return;
                }
            }
            else if (IsFleeing())
            {
                // During the tutorial a fleeing unit ignores morale and stops only when
                // EndMoraleBreakTutorial fires; until then it just keeps its facing reset.
                if (EndMoraleBreakTutorial())
                {
                    SetFleeingInternal(false);
                    return;
                }
                ResetRotation();
                return;
            }
        }

        if (m_fleeImmunityTimer > 0.0f)
        {
            m_fleeImmunityTimer -= Time.deltaTime;
            return;
        }

        if (m_bFleeing)
        {
            // Flee time adds 5 morale per second in GetCurrentMorale, so the cap of 10 seconds
            // limits that bonus to +50.
            m_timeSpentFleeing += Time.deltaTime;
            if (m_timeSpentFleeing > 10.0f)
            {
                m_timeSpentFleeing = 10.0f;
            }
            ResetRotation();
            // Leave the battle if we are far enough out of battlefield
            if ((player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_RIGHT && transform.position.x >= lane.sections[7].x + lane.sectionSize * 3.0f)
                 || (player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT && transform.position.x <= lane.sections[0].x - lane.sectionSize * 3.0f))
            {
                // Reached when the unit has passed 3 section widths beyond its own end of the
                // lane; with sections[7].x = 70 and sectionSize = 10, a right-side unit leaves at
                // x 100 or more.
                NetworkCriticalPathStrict("KillImmediatelyInternal");
            }

            // Morale of exactly 0 neither ends nor starts a flee, so the unit keeps its current
            // state.
            if (GetCurrentMorale() > 0)
            {
                NetworkFunction("SetFleeingInternal", false);
            }
        }
        else if (m_bFleeAgainstWall || GetCurrentMorale() < 0)
        {
            // The flee time is drained toward a floor of -1 before a flee is requested, because
            // SetFleeingInternal refuses to start while that time is still positive.
            m_timeSpentFleeing -= Time.deltaTime;
            if (m_timeSpentFleeing < -1.0f)
            {
                m_timeSpentFleeing = -1.0f;
            }
            NetworkFunction("SetFleeingInternal", true);
        }
    }

    /// <summary>
    /// Starting a flee is refused while m_timeSpentFleeing is above 0 and the unit is not against a
    /// wall. A request to stop is turned into a request to flee while the wall flag is set. The
    /// trigger box is enabled only while fleeing.
    /// </summary>
    private void SetFleeingInternal(bool bFleeing)
    {
        if (bFleeing)
        {
            if (m_timeSpentFleeing > 0 && !m_bFleeAgainstWall)
            {
                return; // We are already fleeing
            }
        }
        else
        {
            if (m_bFleeAgainstWall)
            {
                bFleeing = true;
            }
        }

        m_bFleeing = bFleeing;
        triggerBox.enabled = bFleeing;
        ResetRotation();
    }

    public bool IsFleeing()
    {
        return m_bFleeing;
    }

    void NewEvent()
    {
        // Reports an animation event that reached this unnamed handler, with the unit's name and
        // current state.
        DebugOut.AssertErr(false, "Got a blank animation event for unit: " + name + " playing animation: " + m_currentState);
    }

    /// <summary>
    /// Only ImpG units collect buffs. Buffs are keyed by the source object's name: the same name
    /// and amount just restarts the timer, the same name with a different amount replaces the old
    /// entry, and a null source always adds a new one.
    /// </summary>
    public void AddTemporaryMoraleBuff(float amount, GameObject src, float duration)
    {
        if (player.faction.FactionID == "ImpG")
        {
            if (src != null)
            {
                // check that the source of the morale buff is not already being tracked, if so reset its duration or replace it when the amount differs
                foreach (TemporaryMoraleBuff exMoraleBuff in m_moraleBuffs)
                {
                    if (exMoraleBuff.m_src == src.name)
                    {
                        if (exMoraleBuff.m_amount == amount)
                        {
                            exMoraleBuff.ResetTimer();
                            return;
                        }
                        // Removing during foreach is followed straight away by break, so the
                        // enumerator is not advanced after the list changes.
                        m_moraleBuffs.Remove(exMoraleBuff);
                        break;
                    }
                }
            }

            m_moraleBuffs.Add(new TemporaryMoraleBuff(amount, src, duration));
        }
    }

    /// <summary>
    /// Sums the amounts of live buffs and drops expired ones afterwards, since the list cannot be
    /// changed inside its own foreach. Example: +25 live, -15 expired and +50 live give 75, and one
    /// entry is removed.
    /// </summary>
    float ReCalcMoraleBuffs()
    {
        float result = 0;
        List<TemporaryMoraleBuff> toRemove = new List<TemporaryMoraleBuff>();
        foreach (TemporaryMoraleBuff moraleBuff in m_moraleBuffs)
        {
            if (moraleBuff.IsExpired())
            {
                toRemove.Add(moraleBuff);
                continue;
            }

            result += moraleBuff.m_amount;
        }

        foreach (TemporaryMoraleBuff pendingRemove in toRemove)
        {
            m_moraleBuffs.Remove(pendingRemove);
        }

        return result;
    }

    void UpdateNearMoraleBuffs()
    {
        // A range of 7 world units, compared as a squared distance to avoid a square root.
        const float moraleBuffRangeSqr = 7 * 7;
        const int maxDeathMoraleBuffs = 3;
        int numLocalUnitsNearMe = 0;
        int numEnemyUnitsNearMe = 0;
        int totalLocalUnits = 0;
        int totalEnemyUnits = 0;
        int numLocalDeadUnitsNearMe = 0;

        List<Unit> localUnits = ControllerBattlefield.Instance.GetPlayerUnits(player);
        foreach (Unit unit in localUnits)
        {
            // Walls and this unit itself are left out of both the range checks and the army
            // totals.
            if (unit == this || unit.m_unitDefinition.ID == "Wall")
                continue;

            ++totalLocalUnits;


            float sqrDist = (unit.transform.position - transform.position).sqrMagnitude;
            if (sqrDist < moraleBuffRangeSqr)
            {
                ++numLocalUnitsNearMe;
                switch (unit.m_unitDefinition.ID)
                {
                    case "GuardsmanSergeant":
                        // A dead sergeant's -35 has a different amount from the +25 it gave while
                        // alive, so it replaces that entry instead of adding beside it.
                        if (unit.IsDeadOrDying())
                        {
                            AddTemporaryMoraleBuff(-35.0f, unit.gameObject, 10000);
                        }
                        else
                        {
                            AddTemporaryMoraleBuff(25.0f, unit.gameObject, 3);
                        }
                        break;
                    case "Officer":
                    case "OfficerPowerSword":
                        if (unit.IsDeadOrDying())
                        {
                            AddTemporaryMoraleBuff(-75.0f, unit.gameObject, 10000);
                        }
                        else
                        {
                            AddTemporaryMoraleBuff(50.0f, unit.gameObject, 3);
                        }
                        break;
                    case "Aegis":
                        if (unit.IsDeadOrDying())
                        {
                            AddTemporaryMoraleBuff(-25.0f, unit.gameObject, 10000);
                        }
                        break;
                    default:
                        if (unit.IsDeadOrDying())
                        {
                            AddTemporaryMoraleBuff(-15.0f, unit.gameObject, 10000);
                        }
                        else if (unit.IsFleeing() && numLocalDeadUnitsNearMe < maxDeathMoraleBuffs)
                        {
                            // The counter limits the penalty from fleeing allies to three new or
                            // refreshed entries per call.
                            ++numLocalDeadUnitsNearMe;
                            AddTemporaryMoraleBuff(-15.0f, unit.gameObject, 3);
                        }
                        break;
                }
            }
        }

        List<Unit> allEnemies = ControllerBattlefield.Instance.GetPlayerUnits(ControllerBattlefield.Instance.OtherPlayer(player));
        foreach (Unit unit in allEnemies)
        {
            if (unit.m_unitDefinition.ID == "Wall")
                continue;

            ++totalEnemyUnits;

            float sqrDist = (unit.transform.position - transform.position).sqrMagnitude;
            if (sqrDist < moraleBuffRangeSqr)
            {
                ++numEnemyUnitsNearMe;
                switch (unit.m_unitDefinition.ID)
                {
                    // For enemy leaders, signs are reversed: a live one nearby lowers morale and a
                    // dead one raises it.
                    case "Ghazghkull":
                    case "Belial":
                        if (unit.IsDeadOrDying())
                        {
                            AddTemporaryMoraleBuff(50.0f, unit.gameObject, 10000);
                        }
                        else
                        {
                            AddTemporaryMoraleBuff(-50.0f, unit.gameObject, 3);
                        }
                        break;
                    case "Nob":
                        if (unit.IsDeadOrDying())
                        {
                            AddTemporaryMoraleBuff(25.0f, unit.gameObject, 10000);
                        }
                        else
                        {
                            AddTemporaryMoraleBuff(-25.0f, unit.gameObject, 3);
                        }
                        break;
                }
            }
        }

        // Counts nearby units only: being outnumbered within range gives an extra penalty.
        if (numEnemyUnitsNearMe > numLocalUnitsNearMe)
        {
            AddTemporaryMoraleBuff(-25.0f, gameObject, 3);
        }

        // Army-wide comparison of unit counts with walls excluded; a tie counts as not outnumbered
        // and gives +25.
        if (totalEnemyUnits > totalLocalUnits)
        {
            AddTemporaryMoraleBuff(-5.0f, gameObject, 3);
        }
        else
        {
            AddTemporaryMoraleBuff(25.0f, gameObject, 3);
        }
    }

    /// <summary>
    /// Returns the cached value and rebuilds it only when more than a second has passed, so nearby
    /// buffs are refreshed at most once per second; their 3-second durations keep them alive
    /// between refreshes. Example: base 50, two upgrades +10, own lanes 2 gives -30, flee time 4
    /// gives +20, buffs +25, so the total is 75.
    /// </summary>
    public float GetCurrentMorale()
    {
        if ( Time.time - m_lastMoraleUpdate > 1.0f ) 
        {
            m_lastMoraleUpdate = Time.time;

            float morale = m_unitDefinition.morale;
            if ( morale > 0 ) 
            {
                UpdateNearMoraleBuffs();

                // Upgrading / downgrading
                if (upgrades != null)
                {
                    morale += upgrades.Count * 5.0f;
                }
                
                if (upgrades == null || upgrades.Count == 0)
                {
                    // For the ig, running out of cards instantly drops the morale and makes them flee.
                    if (m_unitDefinition.ID == "Guardsman")
                    {
                        // A Guardsman with no upgrades left loses 25 morale.
                        morale -= 25;
                    }
                }

                // Player Advantage
                if (player.remainingLanes == 2)
                {
                    morale -= 30.0f;
                }
                else if (player.remainingLanes == 1)
                {
                    morale -= 60.0f;
                }

                // Enemy Disadvantage
                PlayerData enemy = ControllerBattlefield.Instance.OtherPlayer( player );
                if (enemy.remainingLanes == 2)
                {
                    morale += 25.0f;
                }
                else if (enemy.remainingLanes == 1)
                {
                    morale += 50.0f;
                }

                // Additional fleeing time
                morale += m_timeSpentFleeing * 5.0f;

                morale += ReCalcMoraleBuffs();

                m_cachedMoraleValue = morale;
            }
            else 
            {
                // A base morale of 0 or below gives a fixed 1000, so such units never flee because
                // of morale, and no nearby buffs are collected for them.
                m_cachedMoraleValue = 1000;
            }
        }
        return m_cachedMoraleValue;
    }
    
    public float restTime 
    { 
        get
        {
            return m_restTime;
        }
    } 

    public float reloadTime
    {
        get
        {
            return m_reloadTime;
        }
    }

    /// <summary>
    /// Returns the unit's own dictionary, so changes made by callers change the unit.
    /// </summary>
    public Dictionary<ActionType, float> actionTimes 
    { 
        get
        {
            return m_actionTimes;
        }
    }
    
    public UnitDefinition m_unitDefinition { get; private set; }

    public Weapon m_meleeWeapon { get; private set; }
    /// <summary>
    /// The getter prefers the active secondary weapon, but the setter always writes the primary
    /// weapon, so assigning while a secondary is active does not change what the getter returns.
    /// </summary>
    public Weapon m_rangedWeapon
    {
        get
        {
            return m_activeSecondaryWeapon != null ? m_activeSecondaryWeapon.m_weapon : m_primaryRangedWeapon;
        }
        private set
        {
            m_primaryRangedWeapon = value;
        }
    }

    public override GameObject GetBulletTrailPrefab()
    {
        // While a secondary weapon is active, its trail prefab is used even if that prefab is
        // null.
        return m_activeSecondaryWeapon != null ? m_activeSecondaryWeapon.m_data.m_bulletTrailPrefab : m_bulletTrailPrefab;
    }

    // Units which can be teleported, possessed by a chaos daemon,
    // or fall through trapdoors are certain classes of unit and can not be targeted.
    // immunity will be used
    public Immune_e m_immune { get; private set; }

    public GameObject m_abilitiesAura { get; private set; }
    public Unit m_tower { get; private set; }

    public int maxHealth  { get; protected set; }
    public int currentHealth { get; protected set; }
    public float dmgTimer { get; protected set; }

    /// <summary>
    /// Describes one pending shot: a delay that callers can count down, plus a fixed target, hit
    /// flag and flank flag.
    /// </summary>
    public class BulletSpawn
    {
        public float m_delayToSpawn;
        private bool m_bHit;
        private bool m_bFlankAttack;
        private Unit m_target;

        public BulletSpawn(float delay, bool bHit, bool bFlankAttack, Unit target)
        {
            m_delayToSpawn = delay;
            m_bHit = bHit;
            m_bFlankAttack = bFlankAttack;
            m_target = target;
        }

        public Unit GetUnit()
        {
            return m_target;
        }

        public bool IsHit()
        {
            return m_bHit;
        }

        public bool IsFlankAttack()
        {
            return m_bFlankAttack;
        }
    }

    private UnityEngine.Transform m_activeMuzzleFXNode
    {
        get
        {
            // Unlike the bullet trail, this falls back to the default muzzle node when the active
            // secondary weapon has no node of its own.
            return (m_activeSecondaryWeapon != null && m_activeSecondaryWeapon.m_data.m_muzzleFXNode != null) ? 
                m_activeSecondaryWeapon.m_data.m_muzzleFXNode.transform : 
                m_muzzleFXNode;

        }
    }

    /// <summary>
    /// Shared throttle for special kills. It remembers the time, victim and attacker of the last
    /// special kill and uses them to decide whether another may play.
    /// </summary>
    public class SpecialKillManager
    {
        private static SpecialKillManager s_instance = new SpecialKillManager();
        
        public SpecialKillManager()
        {
            // The static field is created at class load, and each later construction replaces it,
            // so Instance returns the most recently built manager.
            s_instance = this;
            m_timeOfLastSpecialKill = 0.0f;
        }

        public static SpecialKillManager Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// When set, the timing rules are skipped, but the level and multiplayer checks still
        /// apply.
        /// </summary>
        public static bool FOREVER_SPECIAL = false;

        public void TriggerSpecialKill(string victim, string attacker, float synchedRealTimeSinceStartup)
        {
            // The stored time is later compared with Time.realtimeSinceStartup, so callers must
            // pass a value on that same clock.
            m_timeOfLastSpecialKill = synchedRealTimeSinceStartup;
            m_lastVictim = victim;
            m_lastAttacker = attacker;
        }

        public bool ShouldTriggerSpecialKill(string victim, string attacker)
        {
            // Never in multiplayer, and never in skirmish levels other than Cutscene1.
            if( ( ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_SKIRMISH && ControllerBattlefield.Instance.currentLevel.ID != "Cutscene1" ) || 
                ( NetworkController.Instance.InMultiplayerGame() ) )
            {
                return false;
            }

            // On a skirmish level, which here can only be Cutscene1, only an AssaultMarine victim
            // qualifies.
            if (ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_SKIRMISH && victim != "AssaultMarine")
            {
                return false;
            }
            
            if (FOREVER_SPECIAL)
            {
                return true;
            }

            const float kSecondsBeforeGuaranteed = 60;
            const float kSecondsBeforeTypeSwitch = 30;
            const float kSecondsBeforeVictimSwitch = 10;

            // More than 60 seconds since the last kill always allows one. Between 30 and 60, a
            // change of victim or attacker is needed; between 10 and 30, both must change; 10 or
            // less never allows one. Example: 25 seconds after a kill, the same attacker with a
            // new victim gives false, while the same pair at 35 seconds gives true.
            float secondsSinceLast = Time.realtimeSinceStartup - m_timeOfLastSpecialKill;
            if (secondsSinceLast > kSecondsBeforeGuaranteed)
            {
                return true;
            }
            else if (secondsSinceLast > kSecondsBeforeTypeSwitch) // type switch stage
            {
                if (m_lastVictim != victim || m_lastAttacker != attacker)
                {
                    return true; // type changed
                }
            }
            else if (secondsSinceLast > kSecondsBeforeVictimSwitch) //victim switch stage
            {
                if (m_lastVictim != victim && m_lastAttacker != attacker)
                {
                    return true; // victim changed
                }
            }

            return false;
        }

        private float m_timeOfLastSpecialKill;
        private string m_lastVictim;
        private string m_lastAttacker;
    }
}
