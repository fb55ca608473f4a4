/*
 * Runs per-frame movement, collision handling and melee engagement for battlefield units.
 * UpdatePathClear checks at most every half second whether a blocked unit can get free by moving
 * to the other sub-lane. UpdateSpeed then picks a target speed, eases the current speed toward it
 * and drifts the unit back to its sub-lane z. ResolveCollision takes a touching pair and sends it
 * to the wall, aegis, tower, trukk and squig handlers, and finally to StartCombat. StartCombat
 * links each unit to up to two opponents, and EndCombat clears those links on both sides. The
 * m_bPathClearance flag is set by the path check and read by ResolveCollision, so a unit that has
 * just found a free slot ignores collisions until its next check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Unit : SpawnableObject
{
    /// <summary>
    /// Returns true while the unit must stay in place for a tutorial. That happens when one of the
    /// listed tutorials is active and its current stages include one of the waiting stages below,
    /// or at any time during the morale-break tutorial.
    /// </summary>
    private bool TutorialHoldInIdle()
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[]
        {
            TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING,
            TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
            TutorialManager.TutorialType.TT_DA_GRENADE,
            TutorialManager.TutorialType.TT_IG_AEGIS,
            TutorialManager.TutorialType.TT_IG_EMPEROR,
            TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
            TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
            TutorialManager.TutorialType.TT_DA_BASIC_PUZZLE,
            TutorialManager.TutorialType.TT_CUTSCENE_01,
            TutorialManager.TutorialType.TT_ORK_GRETCHIN,
            TutorialManager.TutorialType.TT_ORK_FRAZZLE,
            TutorialManager.TutorialType.TT_ORK_PUZZLE,
            TutorialManager.TutorialType.TT_ORK_COMBINE,
            TutorialManager.TutorialType.TT_ORK_GRENADE
        }))
        {
            // The stages are read as BasicBuildingStages whichever of the listed tutorial types
            // matched.
            TutorialManager.BasicBuildingStages[] tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            // Each test compares Radical.IndexOf with -1, so any other result means that waiting
            // stage is currently in the list.
            if (Radical.IndexOf<TutorialManager.BasicBuildingStages>(tutorialStages, TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_GRENADE_SWIPE) != -1 || Radical.IndexOf<TutorialManager.BasicBuildingStages>(tutorialStages, TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_AEGIS_SWIPE) != -1 || Radical.IndexOf<TutorialManager.BasicBuildingStages>(tutorialStages, TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_GRENADE_THROW) != -1 || Radical.IndexOf<TutorialManager.BasicBuildingStages>(tutorialStages, TutorialManager.BasicBuildingStages.BBS_JUMP_TO_CAMPAIGN) != -1 || Radical.IndexOf<TutorialManager.BasicBuildingStages>(tutorialStages, TutorialManager.BasicBuildingStages.BBS_WAIT_FRAZZLE_READY) != -1 || Radical.IndexOf<TutorialManager.BasicBuildingStages>(tutorialStages, TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_BTN) != -1 || Radical.IndexOf<TutorialManager.BasicBuildingStages>(tutorialStages, TutorialManager.BasicBuildingStages.BBS_ORK_CALL_FRAZZLE) != -1 || Radical.IndexOf<TutorialManager.BasicBuildingStages>(tutorialStages, TutorialManager.BasicBuildingStages.BBS_DEPLOY_LANE_1) != -1 || Radical.IndexOf<TutorialManager.BasicBuildingStages>(tutorialStages, TutorialManager.BasicBuildingStages.BBS_DEPLOY_LANE_3) != -1 || Radical.IndexOf<TutorialManager.BasicBuildingStages>(tutorialStages, TutorialManager.BasicBuildingStages.BBS_DEPLOY_MIDDLE_LANE) != -1)
            {
                return true;
            }
        }
        // Checked even when none of the listed tutorials is active. A fleeing unit also gets its
        // rotation reset here before being held.
        if (this.IsMoraleBreakTutorial())
        {
            if (this.IsFleeing())
            {
                this.ResetRotation();
            }
            return true;
        }
        return false;
    }

    protected void UpdatePathClear()
    {
        // A held unit is marked blocked and skips the clearance probe altogether.
        if (this.TutorialHoldInIdle())
        {
            this.SetPathClear(false);
            return;
        }
        // Small units skip the probe while an enemy battlefield target exists, because UpdateSpeed
        // steers them toward that target instead.
        if (ControllerBattlefield.Instance.m_target != null && ControllerBattlefield.Instance.m_target.player != this.player && this.m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL)
        {
            return;
        }
        // A unit running to a look-out-sir target keeps its current path state until the collision
        // with that target clears it.
        if (this.m_lookOutSirTarget != null)
        {
            return;
        }
        // Throttles the probe to one run per 0.5 s. At 60 fps about 30 frames only count the timer
        // down before the next probe.
        if (this.m_pathCheckTimer > 0f)
        {
            this.m_pathCheckTimer -= Time.deltaTime;
            return;
        }
        // Cleared before every probe, so the flag is true only when this probe finds a free slot.
        // It then stays true until the next probe, and ResolveCollision ignores collisions for
        // that long.
        this.m_bPathClearance = false;
        this.m_pathCheckTimer = 0.5f;
        // Only a blocked unit that is not fighting looks for a way around.
        if (!this.m_bPathClear && !this.m_anim_bCombat)
        {
            // The slot counts as free until another Unit's collider is found inside the radius-1
            // sphere. The unit's own collider is skipped by the component != this test.
            this.m_bPathClearance = true;
            if (this.bChangingSubLane)
            {
                // While a sub-lane shift is under way, the probe first tests the place the shift
                // is heading to.
                Collider[] array = Physics.OverlapSphere(this.m_estimatedDestination, 1f);
                Collider[] array2 = array;
                for (int i = 0; i < array2.Length; i++)
                {
                    Collider collider = array2[i];
                    Unit component = collider.gameObject.GetComponent<Unit>();
                    if (component != null && component != this)
                    {
                        this.m_bPathClearance = false;
                    }
                }
                // If the destination is taken, the same x is tried at the z of the other sub-lane.
                if (!this.m_bPathClearance)
                {
                    this.m_bPathClearance = true;
                    Vector3 center = this.m_estimatedDestination;
                    // OtherSubLane's result indexes m_subLaneZSlots, giving the z of the
                    // alternative slot.
                    center.z = this.m_subLaneZSlots[(int)this.OtherSubLane(this.m_targetSubLane)];
                    array = Physics.OverlapSphere(center, 1f);
                    array2 = array;
                    for (int i = 0; i < array2.Length; i++)
                    {
                        Collider collider2 = array2[i];
                        Unit component2 = collider2.gameObject.GetComponent<Unit>();
                        if (component2 != null && component2 != this)
                        {
                            this.m_bPathClearance = false;
                        }
                    }
                    if (this.m_bPathClearance)
                    {
                        // The opposite slot is empty, so the shift is redirected there.
                        this.TryShiftSubLane(this.OtherSubLane(this.m_targetSubLane));
                    }
                }
            }
            else
            {
                // When not shifting, the probe looks 2 units ahead along the facing direction, at
                // the z of the sub-lane the unit is not in.
                Vector3 center2 = base.transform.position + 2f * base.transform.forward;
                center2.z = this.m_subLaneZSlots[(int)this.OtherSubLane(this.m_currentSubLane)];
                Collider[] array = Physics.OverlapSphere(center2, 1f);
                Collider[] array2 = array;
                for (int j = 0; j < array2.Length; j++)
                {
                    Collider collider3 = array2[j];
                    Unit component3 = collider3.gameObject.GetComponent<Unit>();
                    if (component3 != null && component3 != this)
                    {
                        this.m_bPathClearance = false;
                    }
                }
                if (this.m_bPathClearance)
                {
                    this.TryShiftSubLane(this.OtherSubLane(this.m_targetSubLane));
                }
            }
        }
        // Only a successful probe changes the path state. A failed one leaves SetPathClear as it
        // was.
        if (this.m_bPathClearance)
        {
            this.SetPathClear(true);
        }
    }

    protected void UpdateSpeed()
    {
        // Jetpack flight replaces all normal movement while the unit is in the special patrol
        // loop. Yaw is held fixed at m_jetpackRotation.
        if (this.m_bJetpackOn && this.currentState == Unit.UnitState.STATE_PATROL_SPECIAL_LOOP)
        {
            base.transform.rotation = Quaternion.Euler(0f, this.m_jetpackRotation, 0f);
            Vector3 position = base.transform.position;
            position.y = 0f;
            // The distance is measured with y flattened to 0, so altitude does not affect the
            // arrival test.
            float b = Vector3.Distance(position, this.jetpackDestination);
            // Landing starts within 0.25 units of the destination, or as soon as the distance
            // grows again, meaning the unit has overshot.
            if (b < 0.25f || b > this.prevJetpackDist)
            {
                if (base.transform.position.y > 0.1f)
                {
                    // Descends at 30 units per second. At 60 fps that is 0.5 units per frame.
                    base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y - 30f * Time.deltaTime, base.transform.position.z);
                }
                else
                {
                    // Once the unit is below 0.1 in height, x and z snap to the destination and
                    // the special animation flag is cleared, which ends the flight.
                    base.transform.position = new Vector3(this.jetpackDestination.x, base.transform.position.y, this.jetpackDestination.z);
                    this.m_anim_bSpecial = false;
                }
            }
            else
            {
                // Horizontal flight runs at 10 units per second, about 0.167 per frame at 60 fps.
                // The distance is recorded so the next frame can detect an overshoot.
                base.transform.position = base.transform.position + base.transform.forward * 10f * Time.deltaTime;
                this.prevJetpackDist = b;
            }
            return;
        }
        // Small units not in combat turn to face an enemy battlefield target. Their lane is
        // re-taken from where they actually stand, because steering can carry them across lane
        // borders.
        if (ControllerBattlefield.Instance.m_target != null && ControllerBattlefield.Instance.m_target.player != this.player && !this.m_anim_bCombat && this.m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL)
        {
            Utilities.RotateTowards(base.gameObject, ControllerBattlefield.Instance.m_target.gameObject);
            LaneScript laneFromPosSafe = ControllerBattlefield.Instance.GetLaneFromPosSafe(base.transform.position);
            if (laneFromPosSafe != this.lane)
            {
                this.ChangeLane(laneFromPosSafe);
            }
        }
        else if (this.m_lookOutSirTarget != null && !this.IsFleeing())
        {
            Utilities.RotateTowards(base.gameObject, this.m_lookOutSirTarget.gameObject);
            LaneScript laneFromPosSafe = ControllerBattlefield.Instance.GetLaneFromPosSafe(base.transform.position);
            if (laneFromPosSafe != this.lane)
            {
                this.ChangeLane(laneFromPosSafe);
            }
        }
        // Speed is chosen in priority order: a fleeing unit pinned against a wall moves at 2, then
        // any blocking condition gives 0, then locomotion speed. States not listed keep their
        // previous target speed.
        if (this.IsFleeing() && this.m_bFleeAgainstWall)
        {
            this.SetSpeed(2f);
        }
        else if (!this.m_bPathClear || this.m_anim_bCombat || this.m_tower != null || this.m_FTETime > 0f || this.m_firingRotationState != Unit.FiringRotationState.FIRING_NONE)
        {
            this.SetSpeed(0f);
        }
        else if (this.currentState == Unit.UnitState.STATE_PATROL_LOCOMOTION)
        {
            // Agility boost, move-through-cover, look-out-sir runs and fleeing all use the fixed
            // speed 2 instead of the unit's own speed.
            if (this.HasStatusEffect(StatusEffect.StatusEffectType.EFFECT_AGILITY_BOOST) || this.HasStatusEffect(StatusEffect.StatusEffectType.EFFECT_MOVE_THROUGH_COVER) || this.m_lookOutSirTarget != null || this.m_bFleeing)
            {
                this.SetSpeed(2f);
            }
            else
            {
                this.SetSpeed(this.m_unitSpeed);
            }
        }
        // Moves z back toward the current sub-lane slot only when it is off by more than 0.1 and
        // no special movement (vault, lane shift, tower, intro, jetpack, target steering, special
        // kill) controls the position.
        if (!this.IsVaulting() && this.m_lookOutSirTarget == null && !this.m_bChangingSubLane && this.m_tower == null && !this.m_bIntro && !this.m_bJetpackOn && ControllerBattlefield.Instance.m_target == null && !this.m_bSpecialKillAttacker && !this.m_bSpecialKillVictim && this.m_currentState != Unit.UnitState.STATE_MELEE_SPECIAL_KILL_ATTACKER && this.m_currentState != Unit.UnitState.STATE_MELEE_SPECIAL_KILL_VICTIM && Mathf.Abs(base.transform.position.z - this.m_subLaneZSlots[(int)this.m_currentSubLane]) > 0.1f)
        {
            // The lerp factor 5·deltaTime closes about 8.3% of the gap per frame at 60 fps. An
            // offset of 1.0 becomes about 0.92 after one frame.
            base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, Mathf.Lerp(base.transform.position.z, this.m_subLaneZSlots[(int)this.m_currentSubLane], 5f * Time.deltaTime));
        }
        // Eases toward the chosen speed. From 0 toward a target of 2 at 60 fps, the first frame
        // gives about 0.167.
        this.m_currentSpeed = Mathf.Lerp(this.m_currentSpeed, this.m_targetSpeed, Time.deltaTime * 5f);
    }

    /// <summary>
    /// Frees the tower's seat and clears m_tower. Clearing it removes the tower condition that
    /// holds UpdateSpeed at zero.
    /// </summary>
    public void UnmanTower()
    {
        if (this.m_tower != null)
        {
            TowerComponent component = this.m_tower.GetComponent<TowerComponent>();
            if (component != null)
            {
                component.RemoveUnit();
            }
            this.m_tower = null;
        }
    }

    /// <summary>
    /// True only while the vault animation state is playing after a vault has been recorded.
    /// </summary>
    private bool IsVaulting()
    {
        return this.m_aegisVaulted && this.m_currentState == Unit.UnitState.STATE_PATROL_SPECIAL2;
    }

    /// <summary>
    /// Called on a unit that touches a friendly aegis. Only units with move-through-cover vault,
    /// and they vault each aegis once. Touching a different aegis resets the vault so the new one
    /// can be vaulted.
    /// </summary>
    private void TouchedAnAegis(Unit aegis)
    {
        if (this.HasStatusEffect(StatusEffect.StatusEffectType.EFFECT_MOVE_THROUGH_COVER) && aegis != null)
        {
            if (this.m_aegisVaulted && this.m_lastAegisVaulted != aegis)
            {
                this.m_aegisVaulted = false;
            }
            if (!this.m_aegisVaulted)
            {
                this.m_anim_bSpecial2 = true;
                this.m_aegisVaultPosition = aegis.transform.position;
                this.m_aegisVaulted = true;
                this.m_lastAegisVaulted = aegis;
            }
        }
        // Every touch grants a temporary +25 morale buff for 3 seconds, sourced from the aegis,
        // whether or not a vault happened.
        float morale = 25f;
        GameObject auraSource = aegis.gameObject;
        float duration = 3f;
        this.AddTemporaryMoraleBuff(morale, auraSource, duration);
        this.m_timeLastTouchedAegis = Time.time;
    }

    public bool RecentlyTouchedAegis()
    {
        bool result = false;
        return result;
    }

    /// <summary>
    /// Runs on the aegis. It buffs the touching unit and keeps one entry per unit in
    /// m_aegisTouchingUnits, refreshing that entry's timer when it already exists.
    /// </summary>
    private void OnTouchAegis(Unit unit)
    {
        unit.TouchedAnAegis(this);
        bool flag = false;
        foreach (Unit.TouchingAegis current in this.m_aegisTouchingUnits)
        {
            if (current.m_unit == unit)
            {
                flag = true;
                current.RefreshTimer();
            }
        }
        if (!flag)
        {
            this.m_aegisTouchingUnits.Add(new Unit.TouchingAegis(unit));
        }
    }

    /// <summary>
    /// Only touchers that are alive and not fleeing count toward the command income.
    /// </summary>
    private int ContributingAegisTouchers()
    {
        int num = 0;
        foreach (Unit.TouchingAegis current in this.m_aegisTouchingUnits)
        {
            if (current.m_unit.IsAlive() && !current.m_unit.IsFleeing())
            {
                num++;
            }
        }
        return num;
    }

    private void UpdateTouchingAegis()
    {
        // Only the aegis unit itself tracks touchers and produces command.
        if (this.m_unitDefinition.ID == "Aegis")
        {
            this.m_aegisCommandUpdate -= Time.deltaTime;
            // Expired entries are gathered first and removed afterwards, because removing from a
            // List inside its own foreach throws InvalidOperationException.
            List<Unit.TouchingAegis> list = new List<Unit.TouchingAegis>();
            foreach (Unit.TouchingAegis current in this.m_aegisTouchingUnits)
            {
                if (current.IsDone())
                {
                    list.Add(current);
                }
            }
            foreach (Unit.TouchingAegis current2 in list)
            {
                this.m_aegisTouchingUnits.Remove(current2);
            }
            if (this.IsMoraleBreakTutorial())
            {
                // In the morale-break tutorial, command is topped up by 55 on any frame with a
                // contributing toucher and command below 55. For example, 40 becomes 95.
                if (this.ContributingAegisTouchers() > 0 && this.player.resource_command < 55)
                {
                    int num = 55;
                    this.player.AddCommand(num);
                    if (this.IsLocallyOwned())
                    {
                        this.controllerHUDText.Add(num, Color.blue, 0f);
                    }
                    this.m_aegisCommandUpdate = Unit.AEGIS_COMMAND_INTERVAL;
                }
            }
            else if (this.m_aegisCommandUpdate < 0f)
            {
                // Outside the tutorial, each interval pays 1 command for one toucher and 2 for
                // two. No touchers, or three or more, pay nothing.
                this.m_aegisCommandUpdate = Unit.AEGIS_COMMAND_INTERVAL;
                int num2 = 0;
                int num3 = this.ContributingAegisTouchers();
                if (num3 == 1)
                {
                    num2 = 1;
                }
                else if (num3 == 2)
                {
                    num2 = 2;
                }
                if (num2 > 0)
                {
                    this.player.AddCommand(num2);
                    if (this.IsLocallyOwned())
                    {
                        this.controllerHUDText.Add(num2, Color.blue, 0f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns whether ResolveCollision should keep processing the pair. Units that are not fleeing
    /// simply continue.
    /// </summary>
    private bool OnTouchFriendlyWall(Unit wall)
    {
        if (this.m_bFleeing)
        {
            // A fleeing unit stays held in the morale-break tutorial. Elsewhere it is released and
            // marked as fleeing against the wall, which UpdateSpeed turns into speed 2.
            if (this.IsMoraleBreakTutorial())
            {
                this.SetPathClear(false);
                return false;
            }
            this.SetPathClear(true);
            this.m_bFleeAgainstWall = true;
            return false;
        }
        return true;
    }

    public void ResolveCollision(Unit touchedUnit)
    {
        // Only the unit with the higher instance ID handles a pair. The two units' calls for the
        // same contact therefore act once.
        if (base.GetInstanceID() < touchedUnit.GetInstanceID())
        {
            return;
        }
        // m_bPathClearance means this unit has just found a free slot, so contacts are ignored
        // until the next probe resets it.
        if (this.currentState == Unit.UnitState.STATE_DEATH || touchedUnit.currentState == Unit.UnitState.STATE_DEATH || this.m_bPathClearance)
        {
            return;
        }
        if (this.IsVaulting())
        {
            return;
        }
        // Contact involving the battlefield target stops both units. This is not a return, so the
        // remaining checks still run.
        if (ControllerBattlefield.Instance.m_target == this || ControllerBattlefield.Instance.m_target == touchedUnit)
        {
            this.SetPathClear(false);
            touchedUnit.SetPathClear(false);
        }
        else if (touchedUnit.m_lookOutSirTarget == this || this.m_lookOutSirTarget == touchedUnit)
        {
            this.SetPathClear(false);
            touchedUnit.SetPathClear(false);
            if (this.m_lookOutSirTarget == touchedUnit)
            {
                this.m_lookOutSirTarget = null;
                this.UpdateLane();
            }
            else
            {
                touchedUnit.m_lookOutSirTarget = null;
                touchedUnit.UpdateLane();
            }
        }
        // Friendly wall contact can end processing here, for example for fleeing units.
        if (this.player == touchedUnit.player)
        {
            bool flag = true;
            if (touchedUnit.m_unitDefinition.ID == "Wall")
            {
                flag = this.OnTouchFriendlyWall(touchedUnit);
            }
            else if (this.m_unitDefinition.ID == "Wall")
            {
                flag = touchedUnit.OnTouchFriendlyWall(this);
            }
            if (!flag)
            {
                return;
            }
        }
        // Blocking only applies when at least one of the two units is walking.
        if (this.currentState == Unit.UnitState.STATE_PATROL_LOCOMOTION || touchedUnit.currentState == Unit.UnitState.STATE_PATROL_LOCOMOTION)
        {
            float angleTo = Utilities.GetAngleTo(base.gameObject, touchedUnit.gameObject);
            float angleTo2 = Utilities.GetAngleTo(touchedUnit.gameObject, base.gameObject);
            Unit unit = null;
            Unit unit2 = null;
            // The unit whose facing points within 90° of the other is the one walking into it and
            // is the one stopped. This unit is tested first, so if both face each other, this unit
            // is the one stopped.
            if (Mathf.Abs(angleTo) <= 90f)
            {
                unit = this;
                unit2 = touchedUnit;
            }
            else if (Mathf.Abs(angleTo2) <= 90f)
            {
                unit = touchedUnit;
                unit2 = this;
            }
            if (unit != null)
            {
                this.m_bPassingTower = false;
                // A small friendly unit bumping into a tower mans it, and a small Ork unit bumping
                // into a trukk mans the trukk. Both return before any blocking.
                if (unit2.player == this.player && unit.m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL)
                {
                    if (unit2.m_unitDefinition.ID == "Tower")
                    {
                        unit.SmallUnitHitTower(unit2.name);
                        return;
                    }
                    if (unit2.m_unitDefinition.ID == "Trukk" && unit.m_unitDefinition.ID.Contains("Ork"))
                    {
                        unit.SmallUnitHitTrukk(unit2.name);
                        return;
                    }
                }
                bool flag2 = true;
                // Friendly units with move-through-cover pass through without being stopped.
                if (unit.player == unit2.player && unit.HasStatusEffect(StatusEffect.StatusEffectType.EFFECT_MOVE_THROUGH_COVER))
                {
                    flag2 = false;
                }
                if (flag2)
                {
                    unit.SetPathClear(false);
                }
            }
        }
        if (this.player == touchedUnit.player)
        {
            if (this.m_unitDefinition.ID == "Aegis")
            {
                this.OnTouchAegis(touchedUnit);
            }
            else if (touchedUnit.m_unitDefinition.ID == "Aegis")
            {
                touchedUnit.OnTouchAegis(this);
            }
        }
        // Either unit may be a squig, and each squig reacts to the enemy it touched.
        if (this.player != touchedUnit.player)
        {
            if (this.m_unitDefinition.ID.Contains("Squig"))
            {
                this.SquigCollidedWithEnemy(touchedUnit.name);
            }
            if (touchedUnit.m_unitDefinition.ID.Contains("Squig"))
            {
                touchedUnit.SquigCollidedWithEnemy(base.name);
            }
        }
        if (this.player != touchedUnit.player && this.CanFight() && touchedUnit.CanFight())
        {
            // While an enemy battlefield target exists, enemy walls do not start combat.
            if (ControllerBattlefield.Instance.m_target != null && ControllerBattlefield.Instance.m_target.player != this.player && touchedUnit.m_unitDefinition.ID == "Wall")
            {
                return;
            }
            if (this.m_lookOutSirTarget != null)
            {
                return;
            }
            // Units in different lanes only fight when one of them is the battlefield target.
            if (touchedUnit.lane != this.lane && (ControllerBattlefield.Instance.m_target == null || (ControllerBattlefield.Instance.m_target != this && ControllerBattlefield.Instance.m_target != touchedUnit)))
            {
                return;
            }
            // Skips pairs that are already fighting each other.
            if ((this.m_opponent != null && this.m_opponent == touchedUnit) || (this.m_opponent2 != null && this.m_opponent2 == touchedUnit))
            {
                return;
            }
            // A unit that has already got past an enemy aegis does not turn back to fight it.
            if (touchedUnit.m_unitDefinition.ID == "Aegis")
            {
                if (this.GotPastAegis(touchedUnit, this))
                {
                    return;
                }
            }
            else if (this.m_unitDefinition.ID == "Aegis" && this.GotPastAegis(this, touchedUnit))
            {
                return;
            }
            // A 0 or 1, picked at random, is packed after the name with ';'. StartCombat uses it
            // to choose who strikes first.
            this.StartCombat(touchedUnit.name + ";" + UnityEngine.Random.Range(0, 2));
        }
    }

    /// <summary>
    /// Orientation's sign gives the unit's forward x direction. The unit has got past when it is
    /// beyond the aegis in that direction and more than 1 unit away, as squared distance above 1.
    /// Example with positive orientation, aegis at x=0 and equal z: a unit at x=0.5 gives 0.25, not
    /// past; at x=1.5 it gives 2.25, past.
    /// </summary>
    private bool GotPastAegis(Unit aegis, Unit unit)
    {
        float orientation = ControllerBattlefield.Instance.GetOrientation(unit.player);
        bool flag = false;
        if (orientation > 0f)
        {
            if (unit.transform.position.x > aegis.transform.position.x)
            {
                flag = true;
            }
        }
        else if (unit.transform.position.x < aegis.transform.position.x)
        {
            flag = true;
        }
        if (flag)
        {
            float num = 1f;
            if ((unit.transform.position - aegis.transform.position).sqrMagnitude > num)
            {
                return true;
            }
        }
        return false;
    }

    protected void SquigCollidedWithEnemy(string enemyName)
    {
        Unit unit = ControllerBattlefield.Instance.GetUnit(enemyName);
        // The Squiggoth explodes in an area with a random value from 150 to 249, since the int
        // upper bound is exclusive. Other squigs deal 75–124 to the touched enemy, stun it for 5
        // s, and both kinds die after spawning the explosion effect.
        if (this.m_unitDefinition.ID == "Squiggoth")
        {
            ControllerBattlefield.Instance.ExplosionAt(base.transform.position, 5f, UnityEngine.Random.Range(150, 250), 0.5f, 5f, true);
            UnityEngine.Object.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsOrks(this.player).PrefabSquigExplodeRef.m_asset, base.transform.position, Quaternion.identity);
        }
        else
        {
            unit.DecreaseArmoredHealth(0.5f, (float)UnityEngine.Random.Range(75, 125));
            unit.Stun(5f);
            UnityEngine.Object.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsOrks(this.player).PrefabSquigExplodeRef.m_asset, base.transform.position, Quaternion.identity);
        }
        this.KillUnit();
    }

    /// <summary>
    /// An empty tower takes the unit in. Full immunity makes CanFight false, and m_tower holds its
    /// speed at zero.
    /// </summary>
    protected void SmallUnitHitTower(string towerName)
    {
        Unit unit = ControllerBattlefield.Instance.GetUnit(towerName);
        TowerComponent component = unit.gameObject.GetComponent<TowerComponent>();
        if (component != null && component.unit == null)
        {
            this.SetImmune(Unit.Immune_e.IMMUNE_ALL);
            component.AddUnit(this);
            base.transform.rotation = Quaternion.Euler(0f, this.m_defaultRotation, 0f);
            this.m_anim_bManTower = true;
            this.m_tower = unit;
        }
        else
        {
            // An occupied tower is passed instead, and units in the low sub-lane are stopped.
            this.m_bPassingTower = true;
            if (this.m_currentSubLane == Unit.SubLane.SUBLANE_LOW)
            {
                this.SetPathClear(false);
            }
        }
    }

    /// <summary>
    /// Mans the trukk only if it is unmanned, setting a 7 s reload. The unit is stopped either way.
    /// </summary>
    protected void SmallUnitHitTrukk(string trukkName)
    {
        Unit unit = ControllerBattlefield.Instance.GetUnit(trukkName);
        if (!unit.bTrukkManned)
        {
            unit.manningUnit = this;
            unit.m_anim_bSpecial2 = true;
            unit.m_reloadTime = 7f;
        }
        this.SetPathClear(false);
    }

    protected void StartCombat(string unitNameAndRandom)
    {
        // Both the name and the random 0/1 are read from the "name;digit" string that
        // ResolveCollision builds.
        Unit unit = ControllerBattlefield.Instance.GetUnit(unitNameAndRandom.Split(new char[]
        {
            ';'
        })[0]);
        DebugOut.Assert(unit);
        int num = int.Parse(unitNameAndRandom.Split(new char[]
        {
            ';'
        })[1]);
        this.EndFiring();
        unit.EndFiring();
        // A sub-lane shift toward the sub-lane the opponent is also heading to is finished at
        // once, so both fight in the same slot.
        if (this.bChangingSubLane && this.m_targetSubLane == unit.m_targetSubLane)
        {
            this.CompleteSubLaneShift();
        }
        if (unit.bChangingSubLane && this.m_targetSubLane == unit.m_targetSubLane)
        {
            unit.CompleteSubLaneShift();
        }
        this.m_anim_bCombat = true;
        unit.m_anim_bCombat = true;
        // Each unit fills its first free opponent slot. A unit that is already engaged makes the
        // other strike first. When the touched unit is already engaged, that assignment comes
        // later and wins.
        if (this.m_opponent != null)
        {
            this.m_opponent2 = unit;
            num = 1;
        }
        else
        {
            this.m_opponent = unit;
        }
        // Called after this unit's slot is filled but before the other's, so it compares this unit
        // with its newest opponent.
        this.BreakArmourCheck();
        if (unit.m_opponent != null)
        {
            unit.m_opponent2 = this;
            num = 0;
        }
        else
        {
            unit.m_opponent = this;
        }
        // A unit with zero melee skill leaves the first strike to the other, unless the other is
        // stunned.
        if (this.m_unitDefinition.meleeSkill == 0f)
        {
            num = 1;
        }
        // The striking unit attacks, and the other rests for 0.5 s.
        if (num == 0 || unit.m_anim_bStunned)
        {
            this.Attack();
            unit.m_restTime = 0.5f;
        }
        else
        {
            this.m_restTime = 0.5f;
            unit.Attack();
        }
        this.AlignUnit();
        unit.AlignUnit();
        // Against a wall, the non-wall unit swaps its attack animation to the ranged one, once. In
        // a normal fight, a unit that had been attacking a wall switches back to melee.
        if (this.m_unitDefinition.ID == "Wall" || unit.m_unitDefinition.ID == "Wall")
        {
            Unit unit2 = (this.m_unitDefinition.ID == "Wall") ? unit : this;
            if (!unit2.m_bAttackingWall)
            {
                unit2.m_bAttackingWall = true;
                unit2.unitAnimatorOverride["TacticalMarine_Attack"] = unit2.animationsData.unitAnimations.Entity_RangedAttack;
                if (unit2.m_weaponAnimation != null)
                {
                    unit2.weaponAnimatorOverride["TacticalMarine_Attack"] = unit2.animationsData.weaponAnimations.Entity_RangedAttack;
                }
            }
        }
        else
        {
            Unit unit3 = (this.m_unitDefinition.ID == "Wall") ? unit : this;
            if (this.m_bAttackingWall)
            {
                this.m_bAttackingWall = false;
                unit3.unitAnimatorOverride["TacticalMarine_Attack"] = unit3.animationsData.unitAnimations.Entity_Attack;
                if (unit3.m_weaponAnimation != null)
                {
                    unit3.weaponAnimatorOverride["TacticalMarine_Attack"] = unit3.animationsData.weaponAnimations.Entity_Attack;
                }
            }
        }
    }

    /// <summary>
    /// Compares this unit with its newest opponent, opponent2 if set and otherwise opponent.
    /// Whoever has agility boost gives the other broken armour (value 25) and a 3 s stun. This unit
    /// is checked first.
    /// </summary>
    private void BreakArmourCheck()
    {
        if (this.m_opponent != null && this.m_opponent2 == null)
        {
            if (this.HasStatusEffect(StatusEffect.StatusEffectType.EFFECT_AGILITY_BOOST))
            {
                this.m_opponent.AddStatusEffect(new StatusEffectData(StatusEffect.StatusEffectType.EFFECT_BROKEN_ARMOR, 25f, false, 0));
                this.m_opponent.Stun(3f);
            }
            else if (this.m_opponent.HasStatusEffect(StatusEffect.StatusEffectType.EFFECT_AGILITY_BOOST))
            {
                this.AddStatusEffect(new StatusEffectData(StatusEffect.StatusEffectType.EFFECT_BROKEN_ARMOR, 25f, false, 0));
                this.Stun(3f);
            }
        }
        else if (this.m_opponent2 != null)
        {
            if (this.HasStatusEffect(StatusEffect.StatusEffectType.EFFECT_AGILITY_BOOST))
            {
                this.m_opponent2.AddStatusEffect(new StatusEffectData(StatusEffect.StatusEffectType.EFFECT_BROKEN_ARMOR, 25f, false, 0));
                this.m_opponent2.Stun(3f);
            }
            else if (this.m_opponent2.HasStatusEffect(StatusEffect.StatusEffectType.EFFECT_AGILITY_BOOST))
            {
                this.AddStatusEffect(new StatusEffectData(StatusEffect.StatusEffectType.EFFECT_BROKEN_ARMOR, 25f, false, 0));
                this.Stun(3f);
            }
        }
    }

    /// <summary>
    /// Immune or dead units cannot fight. A small unit is full with one non-wall opponent, and
    /// other units with two. Wall opponents do not fill a slot.
    /// </summary>
    public bool CanFight()
    {
        if (this.m_immune != Unit.Immune_e.NOT_IMMUNE || !this.IsAlive())
        {
            return false;
        }
        if (this.m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL)
        {
            if (this.m_opponent != null && this.m_opponent.m_unitDefinition.ID != "Wall")
            {
                return false;
            }
        }
        else if (this.m_opponent != null && this.m_opponent2 != null && this.m_opponent.m_unitDefinition.ID != "Wall" && this.m_opponent2.m_unitDefinition.ID != "Wall")
        {
            return false;
        }
        return true;
    }

    public void AlignUnit()
    {
        // Large units and the battlefield target are never moved into position.
        if (this.m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_LARGE || ControllerBattlefield.Instance.m_target == this)
        {
            return;
        }
        if (this.IsVaulting())
        {
            return;
        }
        // This unit is placed in front of its newest opponent at 0.75 times the sum of both
        // trigger boxes' z sizes. Example: boxes of z 1 each and an opponent at x=3 facing +x put
        // this unit at x=4.5, clamped to ±lane.sections[7].x.
        if (this.m_opponent2 != null)
        {
            if (this.m_opponent2.m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL)
            {
                Vector3 position = this.m_opponent2.transform.position;
                // A small opponent beyond the lane bounds is clamped back inside and stepped one
                // unit back along its own facing.
                if (Mathf.Abs(position.x) > this.lane.sections[7].x)
                {
                    position.x = Mathf.Clamp(position.x, -this.lane.sections[7].x, this.lane.sections[7].x);
                    position -= this.m_opponent2.transform.forward;
                    this.m_opponent2.transform.position = position;
                }
            }
            Vector3 position2 = base.transform.position;
            position2.x = this.m_opponent2.transform.position.x + this.m_opponent2.transform.forward.x * (this.triggerBox.gameObject.GetComponent<BoxCollider>().size.z + this.m_opponent2.triggerBox.gameObject.GetComponent<BoxCollider>().size.z) * 0.75f;
            position2.x = Mathf.Clamp(position2.x, -this.lane.sections[7].x, this.lane.sections[7].x);
            base.transform.position = position2;
            this.ResetRotation();
        }
        else if (this.m_opponent != null)
        {
            if (this.m_opponent.m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL)
            {
                Vector3 position3 = this.m_opponent.transform.position;
                if (Mathf.Abs(position3.x) > this.lane.sections[7].x)
                {
                    position3.x = Mathf.Clamp(position3.x, -this.lane.sections[7].x, this.lane.sections[7].x);
                    position3 -= this.m_opponent.transform.forward;
                    this.m_opponent.transform.position = position3;
                }
            }
            Vector3 position4 = base.transform.position;
            position4.x = this.m_opponent.transform.position.x + this.m_opponent.transform.forward.x * (this.triggerBox.gameObject.GetComponent<BoxCollider>().size.z + this.m_opponent.triggerBox.gameObject.GetComponent<BoxCollider>().size.z) * 0.75f;
            position4.x = Mathf.Clamp(position4.x, -this.lane.sections[7].x, this.lane.sections[7].x);
            base.transform.position = position4;
            this.ResetRotation();
            // Only a unit with a single opponent also turns to face it.
            Utilities.RotateTowards(base.gameObject, this.m_opponent.gameObject);
        }
        // When a large opponent is performing a special kill, this unit is moved to the z of
        // sub-lane slot 0.
        if (this.m_opponent != null && this.m_opponent.m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_LARGE && this.m_opponent.m_bSpecialKillAttacker)
        {
            base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, this.m_subLaneZSlots[0]);
        }
    }

    /// <summary>
    /// Clears combat animation flags on this unit and both opponents. Both opponent slots of each
    /// opponent are cleared as well, including any link to a unit other than this one.
    /// </summary>
    public void EndCombat()
    {
        this.m_anim_bCombat = false;
        this.m_anim_bAttack = false;
        this.m_anim_bTakeDamage = false;
        this.ResetRotation();
        if (this.m_opponent != null)
        {
            this.m_opponent.m_anim_bCombat = false;
            this.m_opponent.m_anim_bAttack = false;
            this.m_opponent.m_anim_bTakeDamage = false;
            this.m_opponent.ResetRotation();
            this.m_opponent.m_opponent = null;
            this.m_opponent.m_opponent2 = null;
        }
        if (this.m_opponent2 != null)
        {
            this.m_opponent2.m_anim_bCombat = false;
            this.m_opponent2.m_anim_bAttack = false;
            this.m_opponent2.m_anim_bTakeDamage = false;
            this.m_opponent2.ResetRotation();
            this.m_opponent2.m_opponent = null;
            this.m_opponent2.m_opponent2 = null;
        }
        this.m_opponent = null;
        this.m_opponent2 = null;
    }

    /// <summary>
    /// Starts the teleport through NetworkFunction, which calls StartTeleportInternal by name with
    /// no arguments.
    /// </summary>
    public void StartTeleport()
    {
        this.NetworkFunction("StartTeleportInternal", new object[0]);
    }
}
