/*
 * Runs unit abilities on the battlefield through one scene-wide instance. Each ability entry
 * method either acts on the source unit at once, or stores the AbilityData in currentAbilityData
 * and opens an interface mode. That mode shows help text or a unit selection, and some modes also
 * set currentState to ABILITY_INTERFACE. On each click the nested input listener reads
 * currentInterfaceType: tapping the source unit cancels and refunds the ability, while a valid
 * target calls the matching Activate method, which triggers the unit and moves to
 * ABILITY_ACTIVATED. Defensive deployment instead retries itself on a 0.1 second timer.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Carries the grenade kind and landing point handed to Unit.ThrowGrenade. ActivateGrenade fills
/// grenadeType from currentAbilityData.type, such as GrenadeKrak.
/// </summary>
public class GrenadeData
{
    public string grenadeType;
    public Vector3 dest;

    public GrenadeData() { }
    public GrenadeData(string _grenadeType, Vector3 _dest)
    {
        grenadeType = _grenadeType;
        dest = _dest;
    }
}
/// <summary>
/// Describes one status effect to apply. ACharge and AMoveThroughCover build it with a time of 3
/// seconds, orginator set and amount left at its default of 0.
/// </summary>
public class StatusEffectData
{
    public StatusEffect.StatusEffectType effectType;
    public float time;
    public bool orginator;
    public int amount;

    public StatusEffectData() { }
    public StatusEffectData(StatusEffect.StatusEffectType _effectType,
                     float _time,
                     bool _orginator,
                     int _amount = 0)
    {
        effectType = _effectType;
        time = _time;
        orginator = _orginator;
        amount = _amount;
    }
}
/// <summary>
/// Holds the context of one ability use. Entry methods in this class read sourceUnit, the sergeant
/// entries read inputDirection, and the grenade and cannon entries overwrite type before opening
/// their interface.
/// </summary>
public class AbilityData
{
    public Unit sourceUnit;
    public Unit targetUnit;
    public Vector3 sourcePos = Vector3.zero;
    public Vector3 targetPos = Vector3.zero;
    public float radius;
    public string type;
    public UnitAbility.AbilityInputType inputDirection;
}

public class Abilities : MonoBehaviour
{
    /// <summary>
    /// Snapshot taken when defensive deployment starts, so retries keep using the lane, owner and
    /// lane section the source unit had at that moment, even if it moves.
    /// </summary>
    public class DefensiveDeployData
    {
        public LaneScript m_lane;
        public PlayerData m_player;
        public int m_srclaneSection;
        public Unit m_src;

        public DefensiveDeployData(LaneScript lane, PlayerData player, int laneSection, Unit src)
        {
            m_lane = lane;
            m_player = player;
            m_srclaneSection = laneSection;
            m_src = src;
        }
    }
    public enum AuraType
    {
        AURA_NONE,
        AURA_SERGEANT_TACTICAL,
        AURA_SERGEANT_ASSAULT,
        AURA_SERGEANT_DEVASTATOR,
        AURA_SERGEANT_GUARDSMAN,
        AURA_NO
    };
    public enum AbilityInterface
    {
        INTERFACE_NONE,
        INTERFACE_GRENADE,
        INTERFACE_CHARGE,
        INTERFACE_JETPACK,
        INTERFACE_BEAM,
        INTERFACE_CANNON,
        INTERFACE_FIRE_ON_MY_TARGET,
        INTERFACE_LOOK_OUT_SIR,
        INTERFACE_NO,
        INTERFACE_DOMINATE,
        INTERFACE_INFERNO
    };
    public enum AbilityState
    {
        ABILITY_NONE,
        ABILITY_INTERFACE,
        ABILITY_ACTIVATED,
        ABILITY_STATE_NO
    };

    /// <summary>
    /// Only this class changes the state, the interface and the stored ability data; other code can
    /// only read them.
    /// </summary>
    public AbilityState currentState { get; private set; }
    public AbilityInterface currentInterfaceType { get; private set; }
    public AbilityData currentAbilityData { get; private set; }

    /// <summary>
    /// Holds the single deployment waiting to be placed. A new ADefensiveDeploy replaces it, and it
    /// is set to null once the unit is placed or the source unit is gone.
    /// </summary>
    private DefensiveDeployData m_pendingDeployment = null;
    private AbilitiesInputListener inputListener;
    /// <summary>
    /// Range indicator created by AJetpack. DestroyHelperObject removes it, and both
    /// ChangeState(ABILITY_ACTIVATED) and the jetpack cancel path call that method.
    /// </summary>
    private GameObject m_helperObject = null;

    private class AbilitiesInputListener : InputHandlers.InputListener
    {
        public AbilitiesInputListener() : base()
        {
        }

		/// <summary>
		/// Routes a click according to the open interface. In every mode, a click on the source
		/// unit's own object cancels: the state returns to ABILITY_NONE and the ability is
		/// unconsumed by name. Clicks that fail a mode's checks are ignored and leave the interface
		/// open for another try.
		/// </summary>
		public override void ClickHandler(object sender, InputHandlers.InputData data)
		{
            switch (Abilities.Instance.currentInterfaceType)
            {
                case AbilityInterface.INTERFACE_GRENADE:
                    if (Abilities.Instance.currentAbilityData.sourceUnit.gameObject == data.selectedObject)
                    {
                        Abilities.Instance.ChangeState(AbilityState.ABILITY_NONE);
                        Unit thisUnit = Abilities.Instance.currentAbilityData.sourceUnit;
                        thisUnit.UnconsumeAbility("AThrowGrenade");
                    }
                    else if (data.worldPos.x > -20 && data.worldPos.x < 20 && data.worldPos.z > -9 && data.worldPos.z < 9)
                    {
                        // Grenade and cannon taps must fall strictly inside x -20..20 and z -9..9.
                        // The y value is forced to 0 so the point sits on the ground plane; for
                        // example, a tap at (5, 1.3, -2) becomes (5, 0, -2).
                        Vector3 pos = data.worldPos;
                        pos.y = 0f;
                        Abilities.Instance.ActivateGrenade(pos);
                    }
                    break;
                case AbilityInterface.INTERFACE_CANNON:
                    if (Abilities.Instance.currentAbilityData.sourceUnit.gameObject == data.selectedObject)
                    {
                        Abilities.Instance.ChangeState(AbilityState.ABILITY_NONE);
                        Unit thisUnit = Abilities.Instance.currentAbilityData.sourceUnit;
						thisUnit.UnconsumeAbility("ABattleCannon");
                    }
                    else if (data.worldPos.x > -20 && data.worldPos.x < 20 && data.worldPos.z > -9 && data.worldPos.z < 9)
                    {
                        Vector3 pos = data.worldPos;
                        pos.y = 0f;
                        Abilities.Instance.ActivateCannon(pos);
                    }
                    break;
                case AbilityInterface.INTERFACE_LOOK_OUT_SIR:
                    if (Abilities.Instance.currentAbilityData.sourceUnit.gameObject == data.selectedObject)
                    {
                        Abilities.Instance.ChangeState(AbilityState.ABILITY_NONE);
                        Unit thisUnit = Abilities.Instance.currentAbilityData.sourceUnit;
						thisUnit.UnconsumeAbility("ALookOutSir");
                    }
                    else if (data.selectedObject != null)
                    {
                        Unit target = data.selectedObject.GetComponent<Unit>();
                        // Only a friendly unit accepted by LookOutSirFilter is taken, which is the
                        // same filter ChangeInterface hands to the unit selection help.
                        if (target != null && target.player == Abilities.Instance.currentAbilityData.sourceUnit.player && Abilities.LookOutSirFilter(target))
                        {
                            Abilities.Instance.ActivateLookOutSir(target);
                        }
                    }
                    break;
                case AbilityInterface.INTERFACE_FIRE_ON_MY_TARGET:
                    if (Abilities.Instance.currentAbilityData.sourceUnit.gameObject == data.selectedObject)
                    {
                        Abilities.Instance.ChangeState(AbilityState.ABILITY_NONE);
                        Unit thisUnit = Abilities.Instance.currentAbilityData.sourceUnit;
						thisUnit.UnconsumeAbility("AFireOnMyTarget");
                    }
                    else if (data.selectedObject != null)
                    {
                        Unit target = data.selectedObject.GetComponent<Unit>();
                        // Only a unit owned by the other player can be chosen.
                        if (target != null && target.player != Abilities.Instance.currentAbilityData.sourceUnit.player)
                        {
                            Abilities.Instance.ActivateFireOnMyTarget(target);
                        }
                    }
                    break;
                case AbilityInterface.INTERFACE_DOMINATE:
                    if (Abilities.Instance.currentAbilityData.sourceUnit.gameObject == data.selectedObject)
                    {
                        Abilities.Instance.ChangeState(AbilityState.ABILITY_NONE);
                        Unit thisUnit = Abilities.Instance.currentAbilityData.sourceUnit;
						thisUnit.UnconsumeAbility("ADominate");
                    }
                    else if (data.selectedObject != null)
                    {
                        Unit target = data.selectedObject.GetComponent<Unit>();
                        // Enemy units qualify unless their definition ID is Wall.
                        if (target != null && target.player != Abilities.Instance.currentAbilityData.sourceUnit.player && target.m_unitDefinition.ID != "Wall")
                        {
                            Abilities.Instance.ActivateDominate(target);
                        }
                    }
                    break;
                case AbilityInterface.INTERFACE_INFERNO:
                    if (Abilities.Instance.currentAbilityData.sourceUnit.gameObject == data.selectedObject)
                    {
                        Abilities.Instance.ChangeState(AbilityState.ABILITY_NONE);
                        Unit thisUnit = Abilities.Instance.currentAbilityData.sourceUnit;
						thisUnit.UnconsumeAbility("AInferno");
                    }
                    else if (data.selectedObject != null)
                    {
                        Unit target = data.selectedObject.GetComponent<Unit>();
                        if (target != null && target.player != Abilities.Instance.currentAbilityData.sourceUnit.player)
                        {
                            Abilities.Instance.ActivateInferno(target);
                        }
                    }
                    break;
                case AbilityInterface.INTERFACE_JETPACK:
                    if (Abilities.Instance.currentAbilityData.sourceUnit.gameObject == data.selectedObject)
                    {
                        Abilities.Instance.ChangeState(AbilityState.ABILITY_NONE);
                        Unit thisUnit = Abilities.Instance.currentAbilityData.sourceUnit;
                        thisUnit.UnconsumeAbility("AJetpack");
                        // ChangeState(ABILITY_NONE) leaves the range indicator in place, so the
                        // jetpack cancel path destroys it here.
                        Abilities.Instance.DestroyHelperObject();
                    }
                    else if (data.worldPos.x > -17 && data.worldPos.x < 17 && data.worldPos.z > -9 && data.worldPos.z < 9)
					{
						// Jetpack taps must fall inside x -17..17, which is narrower than the
						// grenade and cannon band, and inside z -9..9. A tap on a unit whose
						// definition ID is Tower then leaves the switch without jumping, which
						// keeps the interface open.
						if ( data.selectedObject.GetComponent<UnitTriggerScript>() != null )
						{
							Unit u = data.selectedObject.GetComponentInChildren<UnitTriggerScript>().unitController;
							if ( u.m_unitDefinition.ID == "Tower" )
							{
								break;
							}
						}

                        Vector3 pos = data.worldPos;
                        pos.y = 0f;
                        Abilities.Instance.ActivateJetpack(pos);
                    }
                    break;
                case AbilityInterface.INTERFACE_BEAM:
                    if (Abilities.Instance.currentAbilityData.sourceUnit.gameObject == data.selectedObject)
                    {
                        Abilities.Instance.ChangeState(AbilityState.ABILITY_NONE);
                        Unit thisUnit = Abilities.Instance.currentAbilityData.sourceUnit;
                        thisUnit.UnconsumeAbility("ABeam");
                    }
                    else if (data.worldPos.x > -17 && data.worldPos.x < 17 && data.worldPos.z > -9 && data.worldPos.z < 9)
                    {
                        // Beam taps use the same -17..17 by -9..9 window as the jetpack.
                        Vector3 pos = data.worldPos;
                        pos.y = 0f;
                        Abilities.Instance.ActivateBeam(pos);
                    }
                    break;
                default:
                    break;
            }
        }

        public override void DragHandler(object sender, InputHandlers.InputData data)
        {

        }
        public override void DragLayerHandler(object sender, InputHandlers.InputData data)
        {

        }
        public override void ReleaseHandler(object sender, InputHandlers.InputData data)
        {

        }
    }

    private static Abilities m_instance = null;
    public static Abilities Instance { get { return m_instance; } }
    /// <summary>
    /// Keeps the first instance. A later copy logs an error, destroys its whole GameObject and
    /// returns before it can replace m_instance.
    /// </summary>
    public void Awake()
    {
        if (m_instance != null)
        {
            Debug.LogError("Abilties Singleton already exists!");
            Destroy(gameObject);
            return;
        }
        m_instance = this;

    }

    public void Start()
    {
        inputListener = new AbilitiesInputListener();
        // Starting in ABILITY_NONE also closes any help panels for the active player through
        // ChangeInterface.
        ChangeState(AbilityState.ABILITY_NONE);
    }

    public void OnDestroy()
    {
        if (inputListener != null)
        {
            // Detaches the listener created in Start; the field is still null if Start never ran.
            inputListener.Detach();
        }
    }



    public void Update()
    {
        // Only the interface state needs checks each frame; ABILITY_NONE and ABILITY_ACTIVATED
        // fall to the default case and do nothing.
        switch (currentState)
        {
            case AbilityState.ABILITY_INTERFACE:
                //handle input etc
                if (currentInterfaceType == AbilityInterface.INTERFACE_CANNON || currentInterfaceType == AbilityInterface.INTERFACE_LOOK_OUT_SIR)
                {
                    // Cannon and Look Out Sir selections close when the source unit is dead, dying
                    // or gone. A null currentAbilityData skips this check.
                    if (currentAbilityData != null)
                    {
                        if (currentAbilityData.sourceUnit != null)
                        {
                            if (currentAbilityData.sourceUnit.IsDeadOrDying())
                            {
                                ChangeState(AbilityState.ABILITY_NONE);
                            }
                        }
                        else
                        {
                            ChangeState(AbilityState.ABILITY_NONE);
                        }
                    }
                }
                else if (currentInterfaceType == AbilityInterface.INTERFACE_GRENADE)
                {
                    // Selecting a card while aiming a grenade cancels the throw and refunds the
                    // ability named AThrow plus the stored type; for example, type GrenadeMelta
                    // gives AThrowGrenadeMelta.
                    if (ControllerBattlefield.Instance.selectedCard != null)
                    {
                        if (currentAbilityData != null && currentAbilityData.sourceUnit != null)
                        {
                            currentAbilityData.sourceUnit.UnconsumeAbility("AThrow" + currentAbilityData.type);
                        }
                        ChangeState(AbilityState.ABILITY_NONE);
                    }
                }
                break;
            case AbilityState.ABILITY_ACTIVATED:
            default:
                break;
        }

    }

    /// <summary>
    /// ABILITY_NONE and ABILITY_ACTIVATED both close the interface, but only ABILITY_ACTIVATED also
    /// removes the helper object. ABILITY_INTERFACE just records the state. currentState is
    /// assigned last, after any nested ChangeInterface call has finished.
    /// </summary>
    public void ChangeState(AbilityState newState)
    {
        switch (newState)
        {
            case AbilityState.ABILITY_NONE:
                ChangeInterface(AbilityInterface.INTERFACE_NONE);
                break;
            case AbilityState.ABILITY_ACTIVATED:
                DestroyHelperObject();
                ChangeInterface(AbilityInterface.INTERFACE_NONE);
                break;
        }

        currentState = newState;
    }

    /// <summary>
    /// Opens the help for a mode, then records the mode in currentInterfaceType. The tap modes and
    /// Look Out Sir call ChangeState(ABILITY_INTERFACE) first. That state matches no case in
    /// ChangeState, so the call only sets the state and cannot recurse back here.
    /// </summary>
    public void ChangeInterface(AbilityInterface newInterface)
    {
        switch (newInterface)
        {
            case AbilityInterface.INTERFACE_NONE:
                ControllerBattlefield.Instance.interfaceController.CloseHelpPanels(ControllerBattlefield.Instance.activePlayer);
                break;
            case AbilityInterface.INTERFACE_FIRE_ON_MY_TARGET:
                {
                    PlayerData player = ControllerBattlefield.Instance.activePlayer;
                    PlayerData otherPlayer = ControllerBattlefield.Instance.OtherPlayer(player);

                    // Shows unit selection help for the active player, offering the opposing
                    // player's units with no extra filter.
                    ControllerBattlefield.Instance.interfaceController.ActivateHelpUnitSelect(player, otherPlayer, null);
                }
                break;
            case AbilityInterface.INTERFACE_LOOK_OUT_SIR:
                {
                    PlayerData player = ControllerBattlefield.Instance.activePlayer;

                    // Here the player picks among their own units, narrowed by LookOutSirFilter.
                    ControllerBattlefield.Instance.interfaceController.ActivateHelpUnitSelect(player, player, LookOutSirFilter);
                    ChangeState(AbilityState.ABILITY_INTERFACE);
                }
                break;
            case AbilityInterface.INTERFACE_DOMINATE:
                {
                    PlayerData player = ControllerBattlefield.Instance.activePlayer;
                    PlayerData otherPlayer = ControllerBattlefield.Instance.OtherPlayer(player);

                    ControllerBattlefield.Instance.interfaceController.ActivateHelpUnitSelect(player, otherPlayer, null);
                }
                break;
            case AbilityInterface.INTERFACE_INFERNO:
                {
                    PlayerData player = ControllerBattlefield.Instance.activePlayer;
                    PlayerData otherPlayer = ControllerBattlefield.Instance.OtherPlayer(player);

                    ControllerBattlefield.Instance.interfaceController.ActivateHelpUnitSelect(player, otherPlayer, null);
                }
                break;
            case AbilityInterface.INTERFACE_GRENADE:
                ControllerBattlefield.Instance.interfaceController.ActivateHelpText(ControllerBattlefield.Instance.activePlayer, StringDB.Get("S_HELP_TAP"));
                ChangeState(AbilityState.ABILITY_INTERFACE);
                break;
            case AbilityInterface.INTERFACE_CANNON:
                ControllerBattlefield.Instance.interfaceController.ActivateHelpText(ControllerBattlefield.Instance.activePlayer, StringDB.Get("S_HELP_TAP"));
                ChangeState(AbilityState.ABILITY_INTERFACE);
                break;
            case AbilityInterface.INTERFACE_JETPACK:
                ControllerBattlefield.Instance.interfaceController.ActivateHelpText(ControllerBattlefield.Instance.activePlayer, StringDB.Get("S_HELP_TAP"));
                ChangeState(AbilityState.ABILITY_INTERFACE);
                break;
            case AbilityInterface.INTERFACE_BEAM:
                ControllerBattlefield.Instance.interfaceController.ActivateHelpText(ControllerBattlefield.Instance.activePlayer, StringDB.Get("S_HELP_TAP"));
                ChangeState(AbilityState.ABILITY_INTERFACE);
                break;
            default:
                break;
        }
        currentInterfaceType = newInterface;
    }

    /// <summary>
    /// The data argument is not read; the AThrow entry methods store it in currentAbilityData
    /// before calling this.
    /// </summary>
    public void ThrowGrenade(AbilityData data)
    {
        ChangeInterface(AbilityInterface.INTERFACE_GRENADE);
    }

    /// <summary>
    /// Like ThrowGrenade, this only opens the interface; ABattleCannon has already stored the data.
    /// </summary>
    public void FireCannon(AbilityData data)
    {
        ChangeInterface(AbilityInterface.INTERFACE_CANNON);
    }

    /// <summary>
    /// Advances the BBS_WAIT_FOR_GRENADE_THROW tutorial stage, but only while one of the listed
    /// tutorial types is active and that stage is among the current stages. Radical.IndexOf
    /// returning -1 means the stage is absent.
    /// </summary>
    private void TutorialOnActivateGrenade()
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING,
                                                                      TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
                                                                      TutorialManager.TutorialType.TT_DA_GRENADE,
                                                                      TutorialManager.TutorialType.TT_IG_AEGIS,
                                                                      TutorialManager.TutorialType.TT_IG_EMPEROR,
                                                                      TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
                                                                      TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
                                                                      TutorialManager.TutorialType.TT_ORK_GRETCHIN,
                                                                      TutorialManager.TutorialType.TT_ORK_FRAZZLE,
                                                                      TutorialManager.TutorialType.TT_ORK_COMBINE,
                                                                      TutorialManager.TutorialType.TT_ORK_GRENADE))
        {
            TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            if (Radical.IndexOf(stages, TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_GRENADE_THROW) != -1)
            {
                TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_GRENADE_THROW);
            }
        }
    }

    /// <summary>
    /// Each Activate method runs its effect on the stored source unit, or logs a warning when that
    /// unit is missing. It moves to ABILITY_ACTIVATED either way, which closes the interface.
    /// </summary>
    public void ActivateLookOutSir(Unit target)
    {
        if (currentAbilityData != null && currentAbilityData.sourceUnit != null)
        {
            currentAbilityData.sourceUnit.LookOutSir(target);
        }
        else
        {
            DebugOut.LogWarning("Could not perform ability.");
        }
        ChangeState(AbilityState.ABILITY_ACTIVATED);
    }
    public void ActivateFireOnMyTarget(Unit target)
    {
        if (currentAbilityData != null && currentAbilityData.sourceUnit != null)
        {
            currentAbilityData.sourceUnit.FireOnMyTarget(target);
        }
        else
        {
            DebugOut.LogWarning("Could not perform ability.");
        }
        ChangeState(AbilityState.ABILITY_ACTIVATED);
    }
    public void ActivateDominate(Unit target)
    {
        if (currentAbilityData != null && currentAbilityData.sourceUnit != null)
        {
            currentAbilityData.sourceUnit.Dominate(target);
        }
        else
        {
            DebugOut.LogWarning("Could not perform ability dominate");
        }
        ChangeState(AbilityState.ABILITY_ACTIVATED);
    }

    public void ActivateInferno(Unit target)
    {
        if (currentAbilityData != null && currentAbilityData.sourceUnit != null)
        {
            currentAbilityData.sourceUnit.Inferno(target);
        }
        else
        {
            DebugOut.LogWarning("Could not perform ability inferno");
        }
        ChangeState(AbilityState.ABILITY_ACTIVATED);
    }

    public void ActivateCannon(Vector3 pos)
    {
        if (currentAbilityData != null && currentAbilityData.sourceUnit != null)
        {
            currentAbilityData.sourceUnit.FireCannon(pos);
        }
        else
        {
            DebugOut.LogWarning("Could not perform ability.");
        }
        ChangeState(AbilityState.ABILITY_ACTIVATED);
    }

    public void ActivateGrenade(Vector3 pos)
    {
        if (currentAbilityData != null && currentAbilityData.sourceUnit != null)
        {
            // The grenade kind comes from the type set by the AThrow entry method, paired with the
            // tapped ground point.
            currentAbilityData.sourceUnit.ThrowGrenade(new GrenadeData(currentAbilityData.type, pos));
        }
        else
        {
            DebugOut.LogWarning("Could not perform ability.");
        }
        // The tutorial hook runs even when the throw could not be performed.
        TutorialOnActivateGrenade();
        ChangeState(AbilityState.ABILITY_ACTIVATED);
    }

    public void ActivateJetpack(Vector3 pos)
    {
        if (currentAbilityData != null && currentAbilityData.sourceUnit != null)
        {
            // The range is 7, or 9 when the unit has a tower. A tap up to 3 beyond range is pulled
            // back onto the range along the same direction; a farther tap returns early without
            // changing state, so the interface stays open. For example, with no tower and the unit
            // at the origin, a tap at (9,0,0) is 2 over and becomes (7,0,0), while a tap at
            // (11,0,0) is 4 over and is ignored.
            Vector3 targetPos = pos - currentAbilityData.sourceUnit.transform.position;
            float dist = targetPos.magnitude;

            Vector3 desiredPosition = pos;
            float jetpackDist = currentAbilityData.sourceUnit.m_tower == null ? 7f : 9f;
            if (dist > jetpackDist)
            {
                if (dist - jetpackDist > 3f)
                {
                    return;
                }
                targetPos.Normalize();
                desiredPosition = currentAbilityData.sourceUnit.transform.position + (targetPos * jetpackDist);
            }

            //Clamp to playable area
            desiredPosition.x = Mathf.Clamp(desiredPosition.x, -14f, 14f);

            currentAbilityData.sourceUnit.JetpackTo(desiredPosition);
        }
        else
        {
            DebugOut.LogWarning("Could not perform ability.");
        }
        ChangeState(AbilityState.ABILITY_ACTIVATED);
    }

    public void ActivateBeam(Vector3 pos)
    {
        if (currentAbilityData != null && currentAbilityData.sourceUnit != null)
        {
            // The beam needs only a direction, so the offset to the tap is normalized and the
            // tap's distance does not matter. Unity's Normalize gives a zero vector when the tap
            // lands on the unit's position.
            Vector3 dir = pos - currentAbilityData.sourceUnit.transform.position;
            dir.Normalize();
            currentAbilityData.sourceUnit.BeamAttack(dir);
        }
        else
        {
            DebugOut.LogWarning("Could not perform ability.");
        }

        ChangeState(AbilityState.ABILITY_ACTIVATED);
    }
    /// <summary>
    /// Does nothing when no indicator exists. The field is not cleared, but Unity makes a destroyed
    /// object compare equal to null.
    /// </summary>
    public void DestroyHelperObject()
    {
        if (m_helperObject != null)
        {
            Destroy(m_helperObject);
        }
    }
    #region actual_abilities
    // Regular grenade
    public void AThrowGrenadeFrag(AbilityData data)
    {
        // The grenade entries differ only in the type string. That string later picks the grenade
        // kind and names the ability refunded when a card is selected.
        DebugOut.Log("Starting grenade throw");
        currentAbilityData = data;
        currentAbilityData.type = "GrenadeFrag";

        ThrowGrenade(data);
    }
    // Krak grenade
    public void AThrowGrenadeKrak(AbilityData data)
    {
        currentAbilityData = data;
        currentAbilityData.type = "GrenadeKrak";

        ThrowGrenade(data);
    }
    // Melta bomb
    public void AThrowGrenadeMelta(AbilityData data)
    {
        currentAbilityData = data;
        currentAbilityData.type = "GrenadeMelta";

        ThrowGrenade(data);
    }
    public void AThrowGrenadeStikkBomb(AbilityData data)
    {
        currentAbilityData = data;
        currentAbilityData.type = "GrenadeStikkBomb";

        ThrowGrenade(data);
    }

    /// <summary>
    /// Sets type to BattleCannon before opening the cannon tap interface; ActivateCannon later
    /// fires at the tapped ground point.
    /// </summary>
    public void ABattleCannon(AbilityData data)
    {
        currentAbilityData = data;
        currentAbilityData.type = "BattleCannon";

        FireCannon(data);
    }

    /// <summary>
    /// Immediate abilities such as this one act on the source unit at once and never touch
    /// currentState or currentAbilityData.
    /// </summary>
    public void ARetire(AbilityData data)
    {
        data.sourceUnit.AuthoritativelyKillUnit();
    }

    /// <summary>
    /// The target-picking entries store the data first, because the click handler and the Activate
    /// methods read the source unit from currentAbilityData.
    /// </summary>
    public void AFireOnMyTarget(AbilityData data)
    {
        currentAbilityData = data;

        ChangeInterface(AbilityInterface.INTERFACE_FIRE_ON_MY_TARGET);
    }

    public void AGetBackInTheFight(AbilityData data)
    {
        data.sourceUnit.GetBackInTheFight();
    }

    public void ALookOutSir(AbilityData data)
    {
        currentAbilityData = data;

        ChangeInterface(AbilityInterface.INTERFACE_LOOK_OUT_SIR);
    }

    /// <summary>
    /// Matching is case-sensitive: IDs containing Officer anywhere, or exactly equal to
    /// GuardsmanSergeant, pass. An ID such as TacticalSergeant is rejected.
    /// </summary>
    public static bool LookOutSirFilter(Unit u)
    {
        if (u.m_unitDefinition.ID.Contains("Officer") || u.m_unitDefinition.ID == "GuardsmanSergeant")
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each sergeant entry starts a different aura on the source unit, passing on the input
    /// direction from the ability data.
    /// </summary>
    public void ASergeant(AbilityData data)
    {
        data.sourceUnit.StartAuraAbility(AuraType.AURA_SERGEANT_GUARDSMAN, data.inputDirection);
    }
    public void ASergeantTactical(AbilityData data)
    {
        data.sourceUnit.StartAuraAbility(AuraType.AURA_SERGEANT_TACTICAL, data.inputDirection);
    }
    public void ASergeantAssault(AbilityData data)
    {
        data.sourceUnit.StartAuraAbility(AuraType.AURA_SERGEANT_ASSAULT, data.inputDirection);
    }
    public void ASergeantDevastator(AbilityData data)
    {
        data.sourceUnit.StartAuraAbility(AuraType.AURA_SERGEANT_DEVASTATOR, data.inputDirection);
    }

    /// <summary>
    /// Grants an agility boost of 3 seconds with the source unit as originator; the effect amount
    /// stays 0.
    /// </summary>
    public void ACharge(AbilityData data)
    {
        data.sourceUnit.AddStatusEffect(new StatusEffectData(StatusEffect.StatusEffectType.EFFECT_AGILITY_BOOST, 3f, true));
    }

    public void AMoveThroughCover(AbilityData data)
    {
        data.sourceUnit.AddStatusEffect(new StatusEffectData(StatusEffect.StatusEffectType.EFFECT_MOVE_THROUGH_COVER, 3f, true));
    }

    public void ADefensiveDeploy(AbilityData data)
    {
        // The lane section is read now and kept in the snapshot. The first attempt runs 0.1
        // seconds later through Invoke, which calls AttemptDefensiveDeploy by name, so renaming
        // that method breaks the timer.
        int laneSection = data.sourceUnit.lane.GetSection(data.sourceUnit.transform.position);
        m_pendingDeployment = new DefensiveDeployData(data.sourceUnit.lane, data.sourceUnit.player, laneSection, data.sourceUnit);

        Invoke("AttemptDefensiveDeploy", 0.1f);
    }

    /// <summary>
    /// Tries to place an Aegis unit one lane section ahead of where the source unit stood, toward
    /// the enemy side. Nothing is attempted when no deployment is pending or the source is no
    /// longer alive.
    /// </summary>
    public void AttemptDefensiveDeploy()
    {
        if (m_pendingDeployment != null && m_pendingDeployment.m_src != null && m_pendingDeployment.m_src.IsAlive())
        {
            LaneScript lane = m_pendingDeployment.m_lane;
            int laneSection = m_pendingDeployment.m_srclaneSection;
            PlayerData player = m_pendingDeployment.m_player;

            // Left-side players face and advance toward +x. For example, a left-side source in
            // section 3 targets section 4 facing (1,0,0), while a right-side source targets
            // section 2 facing (-1,0,0).
            float direction = (player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT) ? 1f : -1f;

            laneSection += (player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT) ? 1 : -1;

            // If the target section lies off either end of the lane, no unit is spawned and no
            // retry is scheduled.
            if (laneSection >= 0 && laneSection < lane.sections.Length)
            {
                Vector3 laneSectionPos = lane.sections[laneSection];
                List<GameObject> objectsInSection = lane.GetSectionObjects(laneSection);
                bool laneFree = false;
                // The section counts as free when it is empty or when its only occupant is the
                // source unit itself.
                if (objectsInSection.Count == 0)
                {
                    laneFree = true;
                }
                else if (m_pendingDeployment.m_src != null && objectsInSection.Contains(m_pendingDeployment.m_src.gameObject) && objectsInSection.Count == 1)
                {
                    laneFree = true;
                }


                if (laneFree)
                {
                    // Spawns the Aegis prefab from the owning player's battlefield prefab set at
                    // the section's position, rotated to face along the advance direction.
                    GameObject unit = NetworkSyncer.SpawnUnit(ControllerBattlefield.Instance.BattlefieldPrefabsImpG(player).PrefabUnitAegisRef,
                                                                                                               laneSectionPos,
                                                                                                               Quaternion.LookRotation(new Vector3(direction, 0, 0)),
                                                                                                               lane,
                                                                                                               player, null);
                    if (unit != null)
                    {
                        if (m_pendingDeployment.m_src != null && !m_pendingDeployment.m_src.IsDeadOrDying())
                        {
                            // Notifies the source only if it is still alive; the pending entry is
                            // cleared in both cases.
                            m_pendingDeployment.m_src.OnPlacedAegisDefence();
                        }
                        m_pendingDeployment = null;
                    }
                    else
                    {
                        // A failed spawn retries every 0.1 seconds while the source stays alive,
                        // and is dropped once the source is dead, dying or destroyed.
                        if ((m_pendingDeployment.m_src != null && m_pendingDeployment.m_src.IsDeadOrDying()) || m_pendingDeployment.m_src == null)
                        {
                            m_pendingDeployment = null;
                        }
                        else
                        {
                            Invoke("AttemptDefensiveDeploy", 0.1f);
                        }
                    }
                }
                else
                {
                    // A blocked section follows the same retry-or-drop rule as a failed spawn.
                    if ((m_pendingDeployment.m_src != null && m_pendingDeployment.m_src.IsDeadOrDying()) || m_pendingDeployment.m_src == null)
                    {
                        m_pendingDeployment = null;
                    }
                    else
                    {
                        Invoke("AttemptDefensiveDeploy", 0.1f);
                    }
                }
            }
        }
    }

    public void AJetpack(AbilityData data)
    {
        currentAbilityData = data;
        // Shows the jump range indicator under the source unit, laid flat by the 90 degree X
        // rotation.
        m_helperObject = (GameObject)Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabJumpPackActionRadius,
                                                     Vector3.zero,
                                                     Quaternion.Euler(90f, 0f, 0f));
        m_helperObject.transform.parent = data.sourceUnit.transform;
        // A local y of 0.1 minus the unit's height puts the indicator at world height 0.1 when the
        // unit's transform is unrotated and unscaled. For example, a unit at y 1.5 gives a local y
        // of -1.4.
        m_helperObject.transform.localPosition = new Vector3(0f, 0.1f - data.sourceUnit.transform.position.y, 0f);
        // The indicator is enlarged under the same m_tower condition that raises the jump range
        // from 7 to 9 in ActivateJetpack.
        if (data.sourceUnit.m_tower != null)
        {
            m_helperObject.transform.localScale *= 1.28f;
        }
        ChangeInterface(AbilityInterface.INTERFACE_JETPACK);
    }

    public void ABeam(AbilityData data)
    {
        currentAbilityData = data;
        ChangeInterface(AbilityInterface.INTERFACE_BEAM);
    }

    /// <summary>
    /// Like the other direct abilities below, this calls straight into the source unit with no
    /// targeting step.
    /// </summary>
    public void AStopTrukk(AbilityData data)
    {
        data.sourceUnit.StopTrukk();
    }

    public void AFlamethrowerSpin(AbilityData data)
    {
        data.sourceUnit.FlamethrowerSpin();
    }

    public void ARefractorField(AbilityData data)
    {
        data.sourceUnit.ActivateRefractorField();
    }

    public void APrecognition(AbilityData data)
    {
        data.sourceUnit.ActivatePrecognition();
    }

    /// <summary>
    /// Dominate and Inferno both open enemy unit selection; ActivateDominate or ActivateInferno
    /// then passes the chosen enemy to the source unit.
    /// </summary>
    public void ADominate(AbilityData data)
    {
        currentAbilityData = data;

        ChangeInterface(AbilityInterface.INTERFACE_DOMINATE);
    }

    public void AInferno(AbilityData data)
    {
        currentAbilityData = data;

        ChangeInterface(AbilityInterface.INTERFACE_INFERNO);
    }

    #endregion
}
