/*
 * Base class for lane buildings. Each frame it maps the Animator's layer-0 state back to a
 * BuildingState through m_animStateID and reports a change by name as "StateChange". StateChange
 * then updates m_bEnabled, the holo state and the resolve aura, and copies the current state into
 * m_prevState. State requests run the other way: public entry points pass a target state to
 * RequestChangeStateInternal, which clears every animator flag, sets the target's flags and pushes
 * them to both Animators through SendParameters. Start must run first, because it fills the map,
 * registers the building, charges goldCost and resolves the weapon.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Start reads this BoxCollider into m_collider, and the attribute makes Unity add one whenever the
/// component is attached.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public abstract class Building : SpawnableObject
{
    public SOVDialogueComponent m_dialogueComponent;
    /// <summary>
    /// These flags mirror Animator bool parameters. RequestChangeStateInternal resets all of them
    /// before setting those of the requested state, and SendParameters copies them to both
    /// Animators.
    /// </summary>
    private bool m_bAnimDestroyed = false;
    private bool m_bAnimAlternateMode = false;
    private bool m_bAnimRegularMode = false;
    private bool m_bAnimRetiring = false;
    private bool m_bAnimCardArrive = false;
    private bool m_bAnimCardCollected = false;
    private bool m_bAnimAttack = false;
    private bool m_bTakeDamage = false;
    private bool m_bCollectResource = false;
    /// <summary>
    /// SendParameters writes bResourceGained only when this is true, and nothing in this class sets
    /// it.
    /// </summary>
    protected bool m_bBuildingGeneratesResources = false;

    //Defense
    protected float m_reloadTime = 0;
    /// <summary>
    /// Seconds left until the next target scan. AttemptAttack resets it to 0.5 after each scan, and
    /// UpdateDefenses zeroes it when a reload ends so that scanning resumes at once.
    /// </summary>
    protected float m_attackCheckTime = 0;
    /// <summary>
    /// Nearest enemy found by the last scan; PerformAttack reads it, so a scan must have set it
    /// first.
    /// </summary>
    protected Unit m_target;

    /// <summary>
    /// Resolved in Start from WeaponDefinition; a null weapon or one with range of zero or less
    /// turns all defensive updates off.
    /// </summary>
    public Weapon m_weapon { get; private set; }
    /// <summary>
    /// Start maps every value except STATE_NO to an Animator state, so UpdateAnimationStates can
    /// only ever assign those mapped values to m_currentState.
    /// </summary>
    public enum BuildingState
    {
        CONSTRUCTING = 0, // Spawn Anim
        REGULAR_MODE = 1,
        ALTERNATE_MODE = 2,
        DESTROYING = 3,
        RETIRING = 4,
        CARD_COLLECTED = 5,
        CARD_ARRIVE = 6,
        CARD_AVAILABLE_IDLE = 7,
        DESTROYED = 8,
        RETIRED = 9,
        TAKE_DAMAGE = 10,
        COLLECT_RESOURCE = 11,
        STATE_NO = 12,
    }

    /// <summary>
    /// m_prevState trails m_currentState: UpdateAnimationStates compares the two to detect a
    /// change, and StateChange copies the current state into the previous one once the change is
    /// handled.
    /// </summary>
    protected BuildingState m_currentState = BuildingState.CONSTRUCTING;
    protected BuildingState m_prevState = BuildingState.CONSTRUCTING;

    /// <summary>
    /// StateChange sets this true only in REGULAR_MODE and ALTERNATE_MODE, and false while
    /// constructing, retiring or destroying.
    /// </summary>
    protected bool m_bEnabled = false;

    // Base Building Touch Input
    protected class BuildingInputListener : InputHandlers.InputListener
    {
        private Building building;
        /// <summary>
        /// Armed when a click lands on this building's GameObject. A long forward drag or any
        /// completed release clears it, so the tactics window opens only on a click and release
        /// without much drag.
        /// </summary>
        bool bAttemptingSelect = false;

        public BuildingInputListener(Building _building)
        {
            building = _building;
        }

        /// <summary>
        /// The click is ignored while the game is paused or while the selected card is selected or
        /// transitioning, so an in-progress card play is not interrupted by a building tap.
        /// </summary>
        public override void ClickHandler(object sender, InputHandlers.InputData data)
        {
            if (ControllerBattlefield.Instance.bPauseGame)
                return;

            if(ControllerBattlefield.Instance.selectedCard != null)
            {
                if (ControllerBattlefield.Instance.selectedCard.state == Card.CardState.STATE_SELECTED ||
                    ControllerBattlefield.Instance.selectedCard.state == Card.CardState.STATE_TRANSITIONING )
                {
                    return;
                }
            }

            if(data.selectedObject != null)
            {
                if (data.selectedObject == building)
                {
                    // deactivate selected card
                    if (ControllerBattlefield.Instance.selectedCard != null)
                    {
                        ControllerBattlefield.Instance.DeselectCard();
                    }
                }
            }

            if (building != null)
            {
                if (data.selectedObject == building.gameObject)
                {
                    bAttemptingSelect = true;
                }
            }


        }

        public override void DragHandler(object sender, InputHandlers.InputData data)
        {
            if(ControllerBattlefield.Instance.selectedCard != null)
            {
                if (ControllerBattlefield.Instance.selectedCard.state == Card.CardState.STATE_SELECTED ||
                    ControllerBattlefield.Instance.selectedCard.state == Card.CardState.STATE_TRANSITIONING )
                {
                    return;
                }
            }

            // A drag whose z component exceeds 50 times resolutionScale cancels the pending
            // select; at a scale of 2 the threshold is 100.
            if (data.dragDir.z > 50*Game.Instance.resolutionScale)
            {
                bAttemptingSelect = false;
            }
        }

        /// <summary>
        /// Both early returns come before bAttemptingSelect is cleared, so a release during card
        /// selection or pause leaves an armed select in place.
        /// </summary>
        public override void ReleaseProperHandler(object sender, InputHandlers.InputData data)
        {
            if(ControllerBattlefield.Instance.selectedCard != null)
            {
                if (ControllerBattlefield.Instance.selectedCard.state == Card.CardState.STATE_SELECTED ||
                    ControllerBattlefield.Instance.selectedCard.state == Card.CardState.STATE_TRANSITIONING )
                {
                    return;
                }
            }

            if (ControllerBattlefield.Instance.bPauseGame)
                return;

            if (bAttemptingSelect)
            {
                if (data.selectedObject == building.gameObject)
                {
                    // A card generator opens the tactics window only while no card is ready, so a
                    // release on a generator with a ready card does nothing here.
                    if (building is BuildingCardGenerator)
                    {
                        if (!(building as BuildingCardGenerator).bCardReady)
                            ControllerBattlefield.Instance.OpenTacticsWindow(building.gameObject);
                    }
                    else
                        ControllerBattlefield.Instance.OpenTacticsWindow(building.gameObject);
                }
            }

            bAttemptingSelect = false;
        }
    }

    /// <summary>
    /// Tactics are allowed in both modes, while constructing and during the card arrive and card
    /// collected animations. Damage, resource, idle-card, retiring and destroyed states all return
    /// false.
    /// </summary>
    public bool TacticsAllowed()
    {
        return (m_currentState == BuildingState.ALTERNATE_MODE || m_currentState == BuildingState.REGULAR_MODE
            || m_currentState == BuildingState.CARD_ARRIVE || m_currentState == BuildingState.CARD_COLLECTED || m_currentState == BuildingState.CONSTRUCTING);
    }
    
    /// <summary>
    /// Created in Start only for a locally owned building and detached in OnDestroy; it stays null
    /// for buildings owned elsewhere.
    /// </summary>
    protected BuildingInputListener inputListener;
    protected BoxCollider m_collider;

    public enum BuildingType
    {
        DA_HYPERIOS = 0, 
        DA_DROP_POD = 1, 
        DA_STORMRAVEN = 2, 
        DA_RHINO = 3, 
        O_BAD_MOON_CAMP = 4,
        O_WARBOSS_HUT = 5,
        O_MEK_SHOP = 6,
        O_WEIRDBOY_TOWER = 7,
        IG_VOX = 8, 
        IG_BUNKER = 9, 
        IG_BASTION = 10, 
        IG_VALKYRIE = 11,
        BUILDING_TYPE_NO = 12,
    };

    /// <summary>
    /// Holds the first enum value until a subclass overwrites it, as BuildingBastion does after
    /// base.Start.
    /// </summary>
    protected BuildingType m_type = BuildingType.DA_HYPERIOS;
    public BuildingType type
    {
        get { return m_type; }
        set { m_type = value;}
    }
    
    public BuildingState currentState	{	get { return m_currentState;	} 	}
    
    /// <summary>
    /// Charged in Start. Retiring refunds half of it, or the full amount for a
    /// BuildingPrimaryResourceGen whose hasUpgrade is set.
    /// </summary>
    public int goldCost = 0;
    /// <summary>
    /// Name looked up with player.faction.GetWeapon in Start.
    /// </summary>
    public string WeaponDefinition = "";
    /// <summary>
    /// weaponLocations and weaponEffects are paired by index in PerformAttack; a location fires
    /// only if weaponEffects has an entry at the same index.
    /// </summary>
    public List<GameObject> weaponLocations = new List<GameObject>();
    public List<GameObject> weaponEffects = new List<GameObject>();
    public string m_weaponAudioEvent = "";

    /// <summary>
    /// Stays false until the spawn animation has started moving; UpdateInitialVis checks it every
    /// frame until then.
    /// </summary>
    bool m_bInitialVis;
    Renderer[] m_renderComponents;

    /// <summary>
    /// m_animStateID is filled with Dictionary.Add, which throws on a duplicate key, so this must
    /// run only once per instance. Everything in Update depends on the map, the player registration
    /// and the HUD text created here.
    /// </summary>
    protected virtual void Start () 
    {
        if (IsLocallyOwned()) 
        {
            inputListener= new BuildingInputListener(this);
        }

        m_animController = GetComponent<Animator>();
        // Both states start equal, so the first Animator state that differs from CONSTRUCTING
        // counts as a change.
        m_currentState = m_prevState = BuildingState.CONSTRUCTING;

        // Keys are hashes of full state paths on the base layer and are matched against nameHash
        // in UpdateAnimationStates. An Animator state whose path is not listed here never changes
        // m_currentState.
        m_animStateID.Add(Animator.StringToHash("Base Layer.AlternateMode"), BuildingState.ALTERNATE_MODE);
        m_animStateID.Add(Animator.StringToHash("Base Layer.Constructing"), BuildingState.CONSTRUCTING);
        m_animStateID.Add(Animator.StringToHash("Base Layer.RegularMode"), BuildingState.REGULAR_MODE);
        m_animStateID.Add(Animator.StringToHash("Base Layer.Destroying"), BuildingState.DESTROYING);
        m_animStateID.Add(Animator.StringToHash("Base Layer.Retiring"), BuildingState.RETIRING);
        m_animStateID.Add(Animator.StringToHash("Base Layer.CardCollected"), BuildingState.CARD_COLLECTED);
        m_animStateID.Add(Animator.StringToHash("Base Layer.CardArrive"), BuildingState.CARD_ARRIVE);
        m_animStateID.Add(Animator.StringToHash("Base Layer.Destroyed"), BuildingState.DESTROYED);
        m_animStateID.Add(Animator.StringToHash("Base Layer.Retired"), BuildingState.RETIRED);
        m_animStateID.Add(Animator.StringToHash("Base Layer.CardAvailableIdle"), BuildingState.CARD_AVAILABLE_IDLE);
        m_animStateID.Add(Animator.StringToHash("Base Layer.TakeDamage"), BuildingState.TAKE_DAMAGE);
        m_animStateID.Add(Animator.StringToHash("Base Layer.CollectedResource"), BuildingState.COLLECT_RESOURCE);

        player.RegisterBuilding(this);
        ControllerBattlefield.Instance.SetBuilding(player.battlefieldSide, lane, gameObject);
        controllerHUDText = ControllerBattlefield.Instance.CreateHUDText(gameObject);

        // The cost is always taken from the owner, but the floating text appears only for the
        // local owner; for example, goldCost 100 subtracts 100 and shows -100 in white.
        player.AddGold(-goldCost);

        if (IsLocallyOwned()) 
        {
            controllerHUDText.Add(-goldCost, Color.white, 0);
        }

        m_bInitialVis = false;

        m_collider = GetComponent<BoxCollider>();

        m_reloadTime = 0;
        
        // If this returns null, UpdateDefenses returns immediately and the building never attacks.
        m_weapon = player.faction.GetWeapon(WeaponDefinition);

        m_dialogueComponent = GetComponent<SOVDialogueComponent>();
        if( m_dialogueComponent == null )
            AudioController.Warn( "This Building does not have a DialogueComponent (will not play speech!): " + gameObject.name );
    }
    
    public HUDText controllerHUDText;
    
    protected override void Update()
    {
        base.Update();
        // Per-frame order: read the Animator state, act on it, reveal renderers once, then run the
        // weapon.
        UpdateAnimationStates();
        StateBasedUpdate();
        UpdateInitialVis();
        UpdateDefenses();
    }

    protected override void OnSerializeNetworkView(BitStream stream)
    {
    }

    /// <summary>
    /// Enables every child renderer, including inactive ones, on the first frame that layer 0's
    /// normalizedTime passes 0.01, then stops checking. Without an Animator this method never
    /// enables them.
    /// </summary>
    void UpdateInitialVis()
    {
        if(!m_bInitialVis)
        {
            if (m_animController != null)
            {
                if (m_animController.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.01f)
                {
                    m_renderComponents = GetComponentsInChildren<Renderer>(true);
                    if (m_renderComponents != null)
                    {
                        foreach (Renderer rend in m_renderComponents)
                        {
                            rend.enabled = true;
                        }
                    }
                    m_bInitialVis = true;
                }
            }
        }
    }
    
    protected virtual void RegularModeUpdate ()
    {

    }

    protected virtual void AlternateModeUpdate()
    {

    }
    
    /// <summary>
    /// Does nothing while NetworkYielding. In RETIRED and DESTROYED it passes the completion
    /// method's name to NetworkCriticalPathStrict on every frame the state persists. In
    /// COLLECT_RESOURCE it clears m_bCollectResource once and resends all parameters with that flag
    /// false.
    /// </summary>
    protected void StateBasedUpdate()
    {
        if (NetworkYielding)
            return;

        switch (m_currentState)
        {
            case BuildingState.RETIRED:
                NetworkCriticalPathStrict ("RetiringComplete");
                break;
            case BuildingState.DESTROYED:
                NetworkCriticalPathStrict ("DestructionComplete");
                SOVDialogueController.instance.TriggerLine (this, "DEATH");
                break;
            case BuildingState.COLLECT_RESOURCE:
                if(m_bCollectResource)
                {
                    m_bCollectResource = false;
                    SendParameters();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reads layer 0's nameHash, and any hash not in m_animStateID leaves m_currentState unchanged.
    /// A mapped state that differs from m_prevState is reported as "previous;current", for example
    /// "REGULAR_MODE;ALTERNATE_MODE". m_prevState changes only in StateChange, so the report
    /// repeats each frame until StateChange runs.
    /// </summary>
    protected void UpdateAnimationStates()
    {
        if (NetworkYielding)
            return;

        if(m_animStateID.ContainsKey(m_animController.GetCurrentAnimatorStateInfo(0).nameHash))
        {
            m_currentState = m_animStateID[m_animController.GetCurrentAnimatorStateInfo(0).nameHash];
            if(m_prevState == BuildingState.DESTROYING)
            {
                DebugOut.Log("UpdateAnimationStates changing to state " + m_currentState.ToString());
            }

            if(m_currentState != m_prevState)
            {
                NetworkCriticalPathDumb ("StateChange", m_prevState.ToString()+";"+m_currentState.ToString());
            }
        }
    }
    /// <summary>
    /// DestroyBuilding, RetireBuilding and SwitchMode reach RequestChangeStateInternal by name
    /// through NetworkFunction, so the guards in that method still apply to them.
    /// </summary>
    public void DestroyBuilding()
    {
        NetworkFunction ("RequestChangeStateInternal", BuildingState.DESTROYING);
    }
    
    public void RetireBuilding()
    {
        NetworkFunction ("RequestChangeStateInternal", BuildingState.RETIRING);
    }
    
    /// <summary>
    /// Only the two mode states are accepted. Any other value, or a request for the mode already
    /// showing, is dropped before reaching the network call.
    /// </summary>
    public void SwitchMode(BuildingState newMode)
    {
        if (newMode != BuildingState.ALTERNATE_MODE && newMode != BuildingState.REGULAR_MODE)
            return;
        
        if(currentState != newMode)
        {
            NetworkFunction ("RequestChangeStateInternal", newMode);
        }
    }

    /// <summary>
    /// Contact with a unit of another player destroys the building, but only when that unit reports
    /// IsNetworkAuthority; the lane-taking achievement check runs just before the destroy request.
    /// </summary>
    public void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.GetComponent<Unit>() != null)
        {
            Unit tempUnit = col.gameObject.GetComponent<Unit>();
            if (tempUnit.player != player)
            {
                if( tempUnit.IsNetworkAuthority() )
                {
                    tempUnit.CheckForTakeLaneAchievment();
                    DestroyBuilding();
                }
            }
        }
    }

    /// <summary>
    /// Finds the child named Resolve_Aura even when it is inactive, and calls SetActive only when
    /// the flag differs. A building without that child is simply ignored.
    /// </summary>
    void ShowResolveAura(bool bEnable)
    {
        var resolveAuraTransform = Radical.FindChildIncludingDeactivated(transform, "Resolve_Aura");
        if (resolveAuraTransform != null)
        {
            var resolveAuraObject = resolveAuraTransform.gameObject;
            if (resolveAuraObject.activeSelf != bEnable)
            {
                resolveAuraObject.SetActive(bEnable);
            }
        }
    }

    /// <summary>
    /// "StateChange" is the name UpdateAnimationStates passes to NetworkCriticalPathDumb, and the
    /// switch acts on m_currentState. The aura is hidden first and shown again only in
    /// ALTERNATE_MODE, so leaving that mode always hides it.
    /// </summary>
    public virtual void StateChange (string states)
    {
        ShowResolveAura(false);	// default

        switch (m_currentState)
        {
            case BuildingState.TAKE_DAMAGE:

                // Clearing the damage flag and resending drops bTakeDamage back to false on both
                // Animators once the damage state has been reached.
                m_bTakeDamage = false;
                SendParameters();

                break;
            case BuildingState.CONSTRUCTING:

                m_bEnabled = false;
                UpdateHoloState(true);

                break;
            case BuildingState.REGULAR_MODE:

                m_bEnabled = true;
                UpdateHoloState(false);

                break;
            case BuildingState.ALTERNATE_MODE:

                m_bEnabled = true;
                ShowResolveAura(true);

                break;
            case BuildingState.RETIRING:
                
                m_bEnabled = false;

                NetworkAssert("ChangeState:RETIRING");

                break;
            case BuildingState.DESTROYING:
                DebugOut.Log("m_type: " + m_type.ToString() + " is destroying");

                m_bEnabled = false;
                
                NetworkAssert("ChangeState:DESTROYING");
                break;
            default:
                break;
        }

        // Recording the handled state here stops UpdateAnimationStates from reporting the same
        // change again.
        m_prevState = m_currentState;
    }

    /// <summary>
    /// Writes the same flag set to the linked Animator, when one is assigned, and then to this
    /// building's own Animator, which must exist. bResourceGained is written only for
    /// resource-generating buildings, so other Animators never receive that parameter.
    /// </summary>
    void SendParameters()
    {
        if (m_linkedBuildingController != null)
        {
            m_linkedBuildingController.SetBool("bDestroyed", m_bAnimDestroyed);
            m_linkedBuildingController.SetBool("bAlternateMode", m_bAnimAlternateMode);
            m_linkedBuildingController.SetBool("bRegularMode", m_bAnimRegularMode);
            m_linkedBuildingController.SetBool("bRetiring", m_bAnimRetiring);
            m_linkedBuildingController.SetBool("bCardArrive", m_bAnimCardArrive);
            m_linkedBuildingController.SetBool("bCardCollected", m_bAnimCardCollected);

            if (m_bBuildingGeneratesResources)
            {
                m_linkedBuildingController.SetBool("bResourceGained", m_bCollectResource);
            }
            m_linkedBuildingController.SetBool("bTakeDamage", m_bTakeDamage);
        }

        m_animController.SetBool("bDestroyed", m_bAnimDestroyed);
        m_animController.SetBool("bAlternateMode", m_bAnimAlternateMode);
        m_animController.SetBool("bRegularMode", m_bAnimRegularMode);
        m_animController.SetBool("bRetiring", m_bAnimRetiring);
        m_animController.SetBool("bCardArrive", m_bAnimCardArrive);
        m_animController.SetBool("bCardCollected", m_bAnimCardCollected);

        if (m_bBuildingGeneratesResources)
        {
            m_animController.SetBool("bResourceGained", m_bCollectResource);
        }
        m_animController.SetBool("bTakeDamage", m_bTakeDamage);
    }

    public void OnAddResource()
    {
        RequestChangeState(BuildingState.COLLECT_RESOURCE);
    }

    /// <summary>
    /// Unlike the public destroy, retire and mode requests, this goes through
    /// NetworkCriticalPathDumb; OnAddResource uses it to request COLLECT_RESOURCE.
    /// </summary>
    public void RequestChangeState(BuildingState newState)
    {
        NetworkCriticalPathDumb ("RequestChangeStateInternal", newState);
    }

    /// <summary>
    /// Returns false while any basic-building, deck-and-speed or TT_DA_GRENADE tutorial is active.
    /// During TT_DA_RESOLVE_BIKE it returns true only if one of the four listed stages is present;
    /// in every other case it returns true.
    /// </summary>
    private bool TutorialAllowAlternateMode()
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING, 
                                                                                                          TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
                                                                                                          TutorialManager.TutorialType.TT_DA_GRENADE }))
            return false;
        else if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE }))
        {
            var tutorialStages = TutorialManager.S_Instance().GetTutorialStages <TutorialManager.BasicBuildingStages>();

            if( Radical.IndexOf(tutorialStages, TutorialManager.BasicBuildingStages.BSS_WAIT_ALL_PRODUCERS_RESOLVE) != -1 || 
                Radical.IndexOf(tutorialStages, TutorialManager.BasicBuildingStages.BBS_WAIT_RAVENWING_READY) != -1 ||
                Radical.IndexOf(tutorialStages, TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_RESOLVE_BUTTON) != -1 ||
                Radical.IndexOf(tutorialStages, TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_TACTICS_CLOSE) != -1)
                return true;
            else
                return false;
        }
        return true;
    }

    public virtual bool HasCardToCollect(string ofType)
    {
        return false;
    }

    /// <summary>
    /// A building that is retiring or destroyed ignores every request. This is judged both by the
    /// Animator-derived state and by flags already requested, so a building on its way out can
    /// never switch back. While NetworkYielding, only DESTROYING and RETIRING get through.
    /// </summary>
    protected virtual void RequestChangeStateInternal(BuildingState newState)
    {
        if (currentState == BuildingState.RETIRING ||
          currentState == BuildingState.RETIRED ||
          m_bAnimDestroyed ||
          m_bAnimRetiring ||
          currentState == BuildingState.DESTROYING ||
          currentState == BuildingState.DESTROYED ||
          ( NetworkYielding
            && newState != Building.BuildingState.DESTROYING
            && newState != Building.BuildingState.RETIRING
          )
        )
        {
            return;
        }
        
        // Alternate mode can be blocked by an active tutorial, in which case the request is
        // dropped without touching any flag.
        if(newState == BuildingState.ALTERNATE_MODE && !TutorialAllowAlternateMode())
            return;

        if (m_type == BuildingType.O_BAD_MOON_CAMP || m_type == BuildingType.O_WARBOSS_HUT)
        {
            DebugOut.Log("m_type: " + m_type.ToString() + " requesting from " + m_currentState.ToString() + " to " + newState.ToString());
        }

        // All flags are cleared first, so only the target state's flags are true when sent.
        // CARD_COLLECTED sets bCardCollected and bRegularMode together, while CONSTRUCTING and
        // CARD_AVAILABLE_IDLE set none.
        m_bAnimDestroyed = false;
        m_bAnimAlternateMode = false;
        m_bAnimRegularMode = false;
        m_bAnimRetiring = false;
        m_bAnimCardArrive = false;
        m_bAnimCardCollected = false;
        m_bTakeDamage = false;
        m_bCollectResource = false;

        switch (newState)
        {
            case BuildingState.ALTERNATE_MODE:

                m_bAnimAlternateMode = true;

                break;
            case BuildingState.REGULAR_MODE:

                m_bAnimRegularMode = true;

                break;
            case BuildingState.CARD_ARRIVE:
                
                m_bAnimCardArrive = true;

                break;
            case BuildingState.CARD_COLLECTED:

                m_bAnimCardCollected = true;
                m_bAnimRegularMode = true;

                break;
            case BuildingState.RETIRING:
                
                m_bAnimRetiring = true;

                // A BuildingPrimaryResourceGen with hasUpgrade gets goldCost back in full. Every
                // other building gets half, truncated toward zero: goldCost 75 refunds 37.
                if (this as BuildingPrimaryResourceGen)
                {
                    BuildingPrimaryResourceGen primaryResourceGenerator = (this as BuildingPrimaryResourceGen);
                    if (primaryResourceGenerator.hasUpgrade)
                    {
                        player.AddGold(goldCost);
                    }
                    else
                    {
                        player.AddGold(((int)((float)goldCost * 0.5f)));
                    }
                }
                else
                {
                    player.AddGold(((int)((float)goldCost * 0.5f)));
                }

                if (IsLocallyOwned()) 
                {
                    controllerHUDText.Add(((int)((float)goldCost * 0.5f)), Color.green, 0);
                }

                break;
            case BuildingState.COLLECT_RESOURCE:

                m_bCollectResource = true;

                break;

            case BuildingState.DESTROYING:
                m_bAnimDestroyed = true;
                // The blast happens when destruction is accepted, before the Animator reaches
                // DESTROYING.
                DestructionExplosion();
                break;
            case BuildingState.TAKE_DAMAGE:
                m_bTakeDamage = true;
                break;
        }

        SendParameters();
    }

    /// <summary>
    /// Collects colliders within 10 units and affects each Unit, of either player, whose transform
    /// is at least 5 units away, so units hugging the building are skipped. hitUnits keeps a unit
    /// with several colliders from being hit twice. Each hit calls DecreaseArmoredHealth(0.75f,
    /// 25.0f) and Stun(5.0f).
    /// </summary>
    void DestructionExplosion()
    {
        List<Unit> hitUnits = new List<Unit>();
        var collisions = Physics.OverlapSphere(transform.position, 10.0f);
        foreach (var collider in collisions)
        {
            if (collider.gameObject.GetComponent<Unit>() != null)
            {
                var thisUnit = collider.gameObject.GetComponent<Unit>();
                
                if(Vector3.Distance(thisUnit.transform.position, transform.position) >= 5.0f && !hitUnits.Contains(thisUnit))
                {
                    thisUnit.DecreaseArmoredHealth(0.75f, 25.0f);
                    thisUnit.Stun(5.0f);
                    hitUnits.Add(thisUnit);
                }
            }
        }
    }
    /// <summary>
    /// Judged from the requested flags rather than the Animator state, so it turns false as soon as
    /// a retire or destroy request is accepted, before any animation plays.
    /// </summary>
    public bool IsAlive()
    {
        if (m_bAnimRetiring || m_bAnimDestroyed)
        {
            return false;
        }

        return true;
    }
    public Animator m_animController;
    /// <summary>
    /// Optional second Animator that SendParameters drives with the same flags; null is skipped.
    /// </summary>
    public Animator m_linkedBuildingController;
    /// <summary>
    /// Maps the hash of each full base-layer state path to the BuildingState it represents; filled
    /// once in Start.
    /// </summary>
    private Dictionary<int, BuildingState> m_animStateID = new Dictionary<int, BuildingState>();
    
    //Defence
    protected void UpdateDefenses()
    {
        // While reloading, the timer counts down by frame time. When it crosses zero, both timers
        // are zeroed and the frame still returns, so the next scan happens on the following frame.
        if (m_weapon == null || m_weapon.range <= 0)
        {
            return;
        }

        if (m_reloadTime > 0)
        {
            m_reloadTime -= Time.deltaTime;
            if(m_reloadTime < 0 )
            {
                m_reloadTime = 0;
                m_attackCheckTime = 0;
            }
            return;
        }

        AttemptAttack();
    }
    
    /// <summary>
    /// Scans at most every 0.5 seconds. Picks the closest unit in weapon range that belongs to
    /// another player, is alive and sits within laneRange lanes; laneRange 1 from lane 2 accepts
    /// lanes 1 to 3. The starting best distance of 100 means a unit 100 or more away is never
    /// chosen, whatever the range.
    /// </summary>
    protected void AttemptAttack()
    {
        if(m_attackCheckTime > 0)
        {
            m_attackCheckTime -= Time.deltaTime;
            return;
        }
        m_attackCheckTime = 0.5f;

        m_target = null;
        float target_distance = 100.0f;

        Collider[] collisions = Physics.OverlapSphere(transform.position, m_weapon.range);

        foreach(Collider collider in collisions)
        {
            if (collider.gameObject.GetComponent<Unit>() != null)
            {
                Unit target = collider.gameObject.GetComponent<Unit>();
                if (target.player != player && target.IsAlive() && Mathf.Abs(lane.ID-target.lane.ID) <= m_weapon.laneRange)
                {
                    float tempDistance = Vector3.Distance(transform.position, target.transform.position);
                    if(tempDistance < target_distance)
                    {
                        target_distance = tempDistance;
                        m_target = target;
                    }
                }
            }
        }

        if(m_target != null)
        {
            // m_target stays set after the scan so that PerformAttack, called by name here, can
            // read it.
            NetworkCriticalPathStrict("PerformAttack");
        }
    }

    protected virtual void PerformAttack()
    {
        // Reload time is the inverse of the fire rate: attackRate 2 gives 0.5 seconds before
        // UpdateDefenses allows another scan.
        m_reloadTime = 1.0f / m_weapon.attackRate;
        for (int i = 0; i < weaponLocations.Count; i++)
        {
            // new way to manage weapons firing based off of animation, no delay
            if (weaponEffects.Count > i)
            {
                CreateEmitter(weaponLocations[i], weaponEffects[i]);
                bool bFollowTarget = false;
                // A target in another lane gets a bullet that follows it, while a same-lane target
                // does not.
                if (Mathf.Abs (lane.ID - m_target.lane.ID) > 0)
                {
                    bFollowTarget = true;
                }

                if (GetBulletTrailPrefab() != null)
                {
                    GameObject tempBullet = (GameObject)GameObject.Instantiate(GetBulletTrailPrefab(), weaponLocations[i].transform.position, transform.rotation);

                    if (tempBullet != null)
                    {
                        Bullet bullet = tempBullet.GetComponent<Bullet>();
                        if (bullet != null)
                        {
                            bullet.Init(m_weapon, m_target, bFollowTarget, true);
                            AudioController.PlayEvent(m_weaponAudioEvent, gameObject);
                        }
                        else
                        {
                            // An instantiated prefab without a Bullet component is destroyed at
                            // once and plays no audio; otherwise the weapon sound plays once per
                            // bullet.
                            GameObject.Destroy(tempBullet);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns a fresh building plot at this position, rotated 90 degrees about X and given the same
    /// lane and player, then removes this building.
    /// </summary>
    protected virtual void RetiringComplete()
    {
        var newPlot = ((GameObject)GameObject.Instantiate(ControllerBattlefield.Instance.battlefieldPrefabsShared.PrefabBuildingSlotRef.m_asset,
                                                   gameObject.transform.position, Quaternion.Euler (new Vector3(90,0,0))));

        BuildingPlot tempPlot = newPlot.GetComponent<BuildingPlot>();
        tempPlot.lane = lane;
        tempPlot.player = player;

        RemoveBuildingInternal();
    }

    /// <summary>
    /// The banner faces 180 degrees about Y, or 0 when the active player is on the right side. Its
    /// prefab comes from the opponent's faction: two IDs have their own banners and any other ID
    /// uses the BattlefieldPrefabsOrks banner. With no opponent, no banner is placed; the building
    /// is still removed and its owner loses a lane.
    /// </summary>
    protected virtual void DestructionComplete()
    {
        Quaternion rot = new Quaternion();
        Vector3 euler = rot.eulerAngles;
        euler.y = 180.0f;
        if(ControllerBattlefield.Instance.activePlayer != null)
        {
            if (ControllerBattlefield.Instance.activePlayer.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_RIGHT)
            {
                euler.y = 0.0f;
            }
        }
        rot.eulerAngles = euler;

        PlayerData otherPlayer = ControllerBattlefield.Instance.OtherPlayer(player);
        if (otherPlayer != null)
        {
            if(otherPlayer.faction.FactionID == "DarkAngels")
            {
                GameObject.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(otherPlayer).PrefabBuildingBannerDarkAngelsRef.m_asset, transform.position, rot);
            }
            else if(otherPlayer.faction.FactionID == "ImpG")
            {
                GameObject.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsImpG(otherPlayer).PrefabBuildingBannerImpGRef.m_asset, transform.position, rot);
            }
            else
            {
                GameObject.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsOrks(otherPlayer).PrefabBuildingBannerOrksRef.m_asset, transform.position, rot);
            }
        }

        RemoveBuildingInternal ();

        player.AddRemainingLanes (-1);

        // During any listed tutorial, BBS_WALL_ATTACK advances if present; otherwise
        // BBS_EASY_BATTLE advances only once the owner has no lanes left, for example after losing
        // the last one.
        if(TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] {TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING, 
                                                                                                        TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
                                                                                                        TutorialManager.TutorialType.TT_DA_GRENADE,
                                                                                                        TutorialManager.TutorialType.TT_IG_AEGIS,
                                                                                                        TutorialManager.TutorialType.TT_IG_EMPEROR,
                                                                                                        TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
                                                                                                        TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
                                                                                                        TutorialManager.TutorialType.TT_ORK_GRETCHIN,
                                                                                                        TutorialManager.TutorialType.TT_ORK_FRAZZLE,
                                                                                                        TutorialManager.TutorialType.TT_ORK_COMBINE,
                                                                                                        TutorialManager.TutorialType.TT_ORK_GRENADE}))
        {
            var tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            if(Radical.IndexOf(tutorialStages, TutorialManager.BasicBuildingStages.BBS_WALL_ATTACK) != -1)
            {
                TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_WALL_ATTACK);
            }
            else if (Radical.IndexOf(tutorialStages, TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE) != -1)
            {
                if (player.remainingLanes <= 0)
                {
                    TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE);
                }
            }
        }
    }

    public void RemoveBuilding()
    {
        // Goes through NetworkFunction by name; RemoveBuildingDirect calls the same removal
        // immediately instead.
        NetworkFunction ("RemoveBuildingInternal");
    }

    public void RemoveBuildingDirect()
    {
        // Unity defers Destroy until the end of the frame, so gameObject can still be searched for
        // in leftBuildings afterwards. Only leftBuildings is cleared, and only when the object is
        // found there.
        RemoveBuildingInternal();

        if (ControllerBattlefield.Instance != null)
        {
            int index = Radical.IndexOf (ControllerBattlefield.Instance.leftBuildings, gameObject);
            if(index != -1)
            {
                ControllerBattlefield.Instance.leftBuildings[index] = null;
            }
        }
    }
    
    /// <summary>
    /// Unregisters from the player before destroying the HUD text and the building, so it relies on
    /// Start having created controllerHUDText.
    /// </summary>
    protected virtual void RemoveBuildingInternal()
    {
        player.UnregisterBuilding(this);

        Destroy(controllerHUDText.gameObject);
        Destroy(gameObject);
    }

    protected virtual void OnDestroy()
    {
        // inputListener is null for buildings that were not locally owned at Start, so only local
        // buildings detach.
        if(inputListener != null)
        {
            inputListener.Detach();
        }
    }
    
    /// <summary>
    /// Reads the Animator-derived state, so this lags behind IsAlive, which turns false as soon as
    /// a retire request is accepted.
    /// </summary>
    public override bool IsRetiring ()
    {
        if(m_currentState == BuildingState.RETIRED || m_currentState == BuildingState.RETIRING)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Like IsRetiring, this follows the Animator-derived state rather than the requested flags.
    /// </summary>
    public override bool IsDeadOrDying()
    {
        if(m_currentState == BuildingState.DESTROYING || m_currentState == BuildingState.DESTROYED )
        {
            return true;
        }
        return false;
    }
}
