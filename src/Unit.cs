/*
 * Holds the setup side of a battlefield unit: a static lane-deployment check, per-instance setup
 * in Awake, and Initialise, which swaps per-unit animation clips in before the base class and data
 * setup run. CanSpawn reads the player's faction definition for the unit, casts rays along the
 * lane from the player's end, and returns whether deployment there is allowed. Awake builds the
 * table from animator state hashes to UnitState and the default action times, and looks up the
 * effect nodes. Initialise must run after Awake; it calls InitAnimations, the base Initialise,
 * stores the card data and then calls InitData, in that order.
 */
using UnityEngine;
using System.Collections.Generic;
using static Abilities;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(CapsuleCollider))]
[RequireComponent(typeof(Rigidbody))]
public partial class Unit : SpawnableObject 
{
    /// <summary>
    /// Aura radius constants; the tower value is 2 units larger than the ordinary one.
    /// </summary>
    public const float AURA_RANGE = 5f;
    public const float AURA_RANGE_TOWER = 7f;
    private const float AEGIS_COMMAND_INTERVAL = 4.9f;
    /// <summary>
    /// An instance readonly field rather than a const, so each Unit holds its own copy of the 0.5
    /// value.
    /// </summary>
    private readonly float SUB_LANE_CHECK_TIME = 0.5f;

    private List<BulletSpawn> m_pendingBulletSpawns = new List<BulletSpawn>();
    private float m_slowMotion = 1;

    /// <summary>
    /// Built in Awake and keyed by Animator.StringToHash of each "Layer.State" path, so an animator
    /// state hash can be turned into the game's UnitState enum.
    /// </summary>
    private Dictionary<int, UnitState> m_animStateID;
    public SOVDialogueComponent m_dialogueComponent;

    private float m_timeLastTouchedAegis = -99f;

    private List<TouchingAegis> m_aegisTouchingUnits = new List<TouchingAegis>();

    // Sound HChange
    public float[] m_bulletDelays;

    private bool m_bDeepStrikeInit;

    private Precognition m_precognition = new Precognition();

    private GameObject m_tutorialHighlight;

    private float m_infernoTimer = -1f;
    private float m_castTimeTimer = -1;

    private float m_lastTookDamageTimer = -1f;
    private float m_dominateTimer = -1f;

    private RefractorField m_field = new RefractorField();
    private UnitAbility.AbilityInputType m_delayedAbilityInputType = UnitAbility.AbilityInputType.INPUT_PASSIVE;

    private float m_fireOnMyTargetTimer = -1f;

    private int footStep;

    public string m_footstepAudioEvent;
    public string m_bodyfallAudioEvent;

    // Sound HChange
    [HideInInspector]
    public string m_previousDamageType;
    [HideInInspector]
    public string m_bulletImpactAudioType;
    public string m_bulletImpactAudioEvent;

    private List<TemporaryMoraleBuff> m_moraleBuffs = new List<TemporaryMoraleBuff>();
    private float m_lastMoraleUpdate = -100f;

    private float m_fleeImmunityTimer = 15f;

    protected float m_unitSpeed = 1.0f;

    // Aegis related.
    private static bool HASHES_GENERATED;
    public bool m_sinkOnDeath = true;

    private bool m_aegisVaulted;
    private Unit m_lastAegisVaulted;
    private Vector3 m_aegisVaultPosition;
    private float m_aegisCommandUpdate;
    private bool m_bFleeAgainstWall;

    public GameObject m_precognitionFieldFX;

    private Unit m_infernoTarget;
    private GameObject m_infernoFX;

    private Unit m_dominateTarget;
    private GameObject m_dominateEndFX;
    private GameObject m_dominateBeginFX;
    private GameObject m_dominateBeamFX;

    private Transform spellFXNode;

    // To save stroing the references to it
    private AnimatedTextureExtendedUV beamEffect;
    private bool insideTelekineDome;
    private AnimatedTextureExtendedUV domeEffect;
    private Transform domeTransforms;
    private float DOME_SCALE = 8f;

    public GameObject m_refractorFieldFX;
    private float m_dreadnoughtChargeTime = 10f;

    private Unit m_lookOutSirTarget;
    private Unit m_lookOutSirProtector;

    private Unit m_fireOnThisTarget;
    private GameObject m_fireOnMyTargetFX;

    private GameObject m_cannonTurret;
    private GameObject m_cannonBarrel;
    private GameObject m_cannonBarrelEnd;

    private GameObject m_cannonBarrel_US;
    private GameObject m_cannonBarrelEnd_US;

    /// <summary>
    /// Inferno, dominate and precognition values are plain instance fields, not constants, so each
    /// Unit starts with these numbers and they can be changed per object.
    /// </summary>
    private float INFERNO_CAST_TIME = 3f;
    private float INFERNO_DURATION = 3f;
    private float INFERNO_TIMERDAMAGE = 0.5f;
    private int INFERNO_DAMAGE = 15;
    private float INFERNO_RADIUS = 1.5f;
    private float DOMINATE_DURATION = 8.0f;
    private float PRECOGNITION_DURATION = 6f;

    // Just so that the optimised version of the laser fx can use these
    private Vector3 m_fxDir;
    private Vector3 m_fxPosition;
    private Quaternion m_fxRot;

    protected UnitState m_currentState;
    protected UnitState m_prevState;
    protected Unit m_opponent;
    /// <summary>
    /// Only a second melee slot; ranged targeting is held separately in m_rangedOpponent.
    /// </summary>
    protected Unit m_opponent2; // The OrkWarboss King can hit 2 melee enemies
    protected Unit m_rangedOpponent;

    public string unitDefinition;
    public string meleeWeapon;
    public string rangedWeapon;
    public SecondaryWeapon[] secondaryWeapons;

    private float m_cachedMoraleValue;

    private bool m_bFleeing;

    private bool m_bEndedMoraleBreakTutorial;

    private float m_timeSpentFleeing = 0f;

    public AnimationsData animationsData;

    private AnimatorOverrideController unitAnimatorOverride;
    private AnimatorOverrideController weaponAnimatorOverride;

    private List<UnitAbility> m_abilities;

    public Animator m_weaponAnimation;

    private List<LiveSecondaryWeapon> m_secondaryWeapons;
    private Weapon m_primaryRangedWeapon;
    private LiveSecondaryWeapon m_activeSecondaryWeapon;

    private bool m_bChangingSubLane;
    private SubLane m_currentSubLane;
    private SubLane m_targetSubLane;
    private float m_subLane_targetRotation;

    private float[] m_subLaneZSlots;
    private float m_subLaneCheckTimer;
    private Vector3 m_estimatedDestination;
    private float m_subLaneDirSign;

    private float m_opponentCheckTime;

    private float m_defaultRotation;
    private float m_beforeSpecialRotation;
    private float m_beforeRangedAttackRotation;
    private float m_targetFireRotation;
    private FiringRotationState m_firingRotationState;

    protected float m_restTime;

    /// <summary>
    /// Filled in Awake with four entries: attack starts at 1 and defend and both damage types start
    /// at 0.
    /// </summary>
    protected Dictionary<ActionType, float> m_actionTimes;

    protected float m_reloadTime;

    public Animator animController;
    protected float m_currentSpeed;
    protected float m_targetSpeed;

    protected float m_anim_speed;
    protected bool m_anim_bIntro;
    protected bool m_anim_bKill;
    /// <summary>
    /// CanSpawn reads this flag on units already in the lane to decide whether a small unit may
    /// deploy beside an enemy.
    /// </summary>
    protected bool m_anim_bCombat;
    protected bool m_anim_bAttack;
    protected bool m_anim_bDefend;
    protected bool m_anim_bTakeDamage;
    protected bool m_anim_bRangedAttack;
    protected bool m_anim_bTakeRangedDamage;
    protected bool m_anim_bThrowGrenade;
    protected bool m_anim_bStunned;
    protected bool m_anim_bContinuousActivity;
    protected bool m_anim_bSpecial;
    protected bool m_anim_bSpecial2;
    protected bool m_anim_bManTower;
    protected bool m_anim_bVehicle;
    protected bool m_anim_bStartVehicle;
    protected bool m_anim_bStopVehicle;

    protected bool m_bSpecialKillVictim;
    protected bool m_bSpecialKillAttacker;

    protected bool m_bAttackingWall;

    protected bool m_bIntroSuccess;
    protected bool m_bIntro;

    protected bool m_bThrowingGrenade;
    protected Vector3 grenadeDestination;
    protected string grenadeType;
    protected bool m_bJetpackOn;
    protected Vector3 jetpackDestination;
    protected float prevJetpackDist;
    protected float m_jetpackRotation;
    protected bool m_bBeam;
    protected float m_beamTime;
    protected List<GameObject> m_beamPrefab;
    protected GameObject m_beamPlasmaBallPrefab;
    protected bool m_bTeleport;
    protected bool m_bPassingTower;
    protected Unit manningUnit;
    protected bool bTrukkManned;
    protected GameObject turret;

    protected float m_FTETime;
    protected GameObject m_FTEWave;

    protected float m_squigCountdown;
    protected bool m_bMegaSquig;
    protected List<StatusEffect> m_statusEffects;

    protected GameObject m_auraObject;
    protected AuraType m_auraType;
    protected List<AuraType> m_influenceAuras;
    protected float m_auraUpdateTime;


    private GameObject m_rokkit;

    private UISlider m_dreadnoughtTimeBar;

    private bool m_bFlamethrowerEnabled;
    private GameObject m_flamethrowerEffect;

    private List<Unit> m_burntUnits;

    protected string m_cardString;
    protected List<CardDefinition> upgrades;
    protected CardData m_originalCardData;

    protected UnitTriggerScript triggerBox;

    //DM: stop unit dying more than once
    private bool m_countedDeath;

    //DM: specific validation logic to ensure any tower contains at least 1 path without blockage for exit
    protected bool m_bPathClear;
    protected bool m_bPathClearance;
    protected float m_pathCheckTimer;

    public HUDText controllerHUDText;

    protected UISlider m_healthBar;

    protected bool m_bInitialised;

    protected UnitInputListener inputListener;
    private Transform m_muzzleFXNode;
    private Transform m_flamethrowerNode;

    public CapsuleCollider m_unitCollider;

    /// <summary>
    /// Animator parameter hashes are static, so one set of values is shared by every Unit instance;
    /// each starts at -1.
    /// </summary>
    private static int SPEED_HASH = -1;
    private static int INTRO_HASH = -1;
    private static int KILL_HASH = -1;
    private static int COMBAT_HASH = -1;
    private static int ATTACK_HASH = -1;
    private static int DEFEND_HASH = -1;
    private static int TAKE_DAMAGE_HASH = -1;
    private static int RANGED_ATTACK_HASH = -1;
    private static int TAKE_RANGED_DAMAGE_HASH = -1;
    private static int THROW_GRENADE_HASH = -1;
    private static int STUNNED_HASH = -1;
    private static int CONTINUOUS_ACTIVITY_HASH = -1;
    private static int SPECIAL_ABILITY_HASH = -1;
    private static int SPECIAL_ABILITY_2_HASH = -1;
    private static int MAN_TOWER_HASH = -1;
    private static int VEHICLE_HASH = -1;
    private static int START_VEHICLE_HASH = -1;
    private static int STOP_VEHICLE_HASH = -1;
    private static int SPECIAL_KILL_VICTIM_HASH = -1;
    private static int SPECIAL_KILL_ATTACKER_HASH = -1;

    /// <summary>
    /// Decides whether a unit may be deployed into a lane for a player. It uses the faction
    /// definition of the unit, or a default one when the faction has none, and applies separate
    /// rules for small and large units to whatever the lane rays hit near the spawn point.
    /// </summary>
    public static bool CanSpawn(Unit u, LaneScript targetLane, PlayerData player, Card card)
    {
        // A unit ID that the faction does not know falls back to the default definition, so
        // unitSize is always readable below.
        UnitDefinition unitDef = player.faction.GetUnitDefinition(u.unitDefinition);

        if (unitDef == null)
            unitDef = UnitDefinition.DefaultUnitDefinition();

        Vector3 spawnLocation;
        Vector3 rayDir;

        // The left side spawns at the first lane section and looks in +x. The right side spawns at
        // sections[7] and looks in -x, so the lane needs at least eight sections.
        if (player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT)
        {
            spawnLocation = targetLane.sections[0];
            rayDir = new Vector3(1, 0, 0);
        }
        else
        {
            spawnLocation = targetLane.sections[7];
            rayDir = new Vector3(-1, 0, 0);
        }

        // Cards carrying the Rokkit or Deep Strike upgrade skip every lane check. This runs before
        // any ray is cast, so such a card is never blocked by units in the lane.
        if (card != null)
        {
            foreach(KeyValuePair<int, CardDefinition> kvp in card.m_cardData.m_cardUpgrades)
            {
                if (kvp.Value.ID == "CardRokkit" || kvp.Value.ID == "CardUpgradeDeepStrike")
                {
                    return true;
                }
            }
        }

        // The rays start 3 units behind the spawn point, against the lane direction, so a unit
        // standing right on the spawn point is still hit. rayResults[0] is treated as the first
        // unit to judge.
        List<Unit> rayResults = ShootSubLaneRays(spawnLocation - (rayDir * 3), rayDir);

        // When the first hit is a Wall, the rays are cast again from the wall's position, so the
        // rules below judge the units beyond the wall. If that second cast finds nothing, the
        // spawn is allowed.
        if (rayResults.Count > 0 && rayResults[0].m_unitDefinition.ID == "Wall")
        {
            rayResults = ShootSubLaneRays(rayResults[0].transform.position, rayDir);
        }

        // Nothing else is spawned, open it up for deployment.
        if (rayResults.Count == 0)
            return true;

        // Small units are blocked only by a hit closer than 4 units that matches none of the
        // allowing cases below.
        if (unitDef.unitSize == UnitDefinition.UnitSize.UNIT_SMALL)
        {
            if (Vector3.Distance(spawnLocation, rayResults[0].transform.position) < 4)
            {
                // A close large unit blocks only when it belongs to the same player and is not a
                // Tower or an Aegis. An enemy large unit, or a friendly Tower or Aegis, lets the
                // small unit through.
                if (rayResults[0].m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_LARGE)
                {
                    if (rayResults[0].player == player && rayResults[0].m_unitDefinition.ID != "Tower" && rayResults[0].m_unitDefinition.ID != "Aegis")
                    {
                        return false;
                    }

                    return true;
                } 
                else if (rayResults.Count == 1 && rayResults[0].m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL)
                {
                    // Unit we are hitting is small, a single unit is spawned. Let it through.
                    return true;
                }
                else if (rayResults.Count == 2)
                {
                    // With two hits, a second one farther than 4 units leaves room. Example: hits
                    // at 2 and 5 give 5 > 4, so the spawn is allowed.
                    if (Vector3.Distance(spawnLocation, rayResults[1].transform.position) > 4)
                    {
                        return true;
                    }
                    else if ((rayResults[0].m_unitDefinition.ID == "Aegis" && rayResults[1].m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL) ||
                            (rayResults[1].m_unitDefinition.ID == "Aegis" && rayResults[0].m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL))
                    {
                        return true;
                    }

                    else if((player != rayResults[0].player && (!rayResults[0].m_anim_bCombat || (rayResults[0].m_opponent != null && rayResults[0].m_opponent.m_unitDefinition.ID == "Wall"))) || (player != rayResults[1].player && (!rayResults[1].m_anim_bCombat || (rayResults[1].m_opponent != null && rayResults[1].m_opponent.m_unitDefinition.ID == "Wall"))))
                    // puts small unit next to large enemy unit.
                    {
                        return true;
                    }
                }
            }
            else // Mustn't be close enough to displace another unit from battlefield.
            {
                // The nearest hit is 4 or more units from the spawn point, so the spawn is
                // allowed.
                return true;
            }
        }
        else // is large
        {
            //Rayresults[0] < 4 from battlefield, are you ours? 
            if (Vector3.Distance(spawnLocation, rayResults[0].transform.position) < 4 && player == rayResults[0].player)
            {
                return false;
            }
            else // No blockage.
            {
                return true;
            }
        }

        // Reached only by small-unit cases that matched no allowing rule: three or more close
        // hits, one close hit that is neither small nor large, or two close hits that pass none of
        // the tests.
        return false;
    
    }

    /// <summary>
    /// Sets up the dictionaries, the HUD text, default flags and the effect node lookups before
    /// Initialise runs. It is virtual, so subclasses that override it must call it to keep these
    /// tables.
    /// </summary>
    protected virtual void Awake()
    {
        m_actionTimes = new Dictionary<ActionType, float>();

        // Test objects skip the HUD text, so they need no ControllerBattlefield instance and leave
        // controllerHUDText null.
        if(!bTestObject)
        {
            controllerHUDText = ControllerBattlefield.Instance.CreateHUDText(this.gameObject);
            controllerHUDText.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        }

        // Dictionary.Add throws on a repeated key, so every state path added below must be
        // distinct. States missing from this table have no UnitState mapping.
        m_animStateID = new Dictionary<int, UnitState>();

        // Patrol
        m_animStateID.Add(Animator.StringToHash("Base Layer.Waiting"), UnitState.STATE_WAITING);
        // The Intro and Death states live on the base layer, next to Waiting, although they are
        // grouped with the patrol entries.
        m_animStateID.Add(Animator.StringToHash("Base Layer.Intro"), UnitState.STATE_INTRO);
        m_animStateID.Add(Animator.StringToHash("Base Layer.Death"), UnitState.STATE_DEATH);
        m_animStateID.Add(Animator.StringToHash("Patrol.Locomotion"), UnitState.STATE_PATROL_LOCOMOTION);
        m_animStateID.Add(Animator.StringToHash("Patrol.RangedAttack"), UnitState.STATE_PATROL_RANGED_ATTACK);
        m_animStateID.Add(Animator.StringToHash("Patrol.TakeRangedDamage"), UnitState.STATE_PATROL_TAKE_RANGED_DAMAGE);
        m_animStateID.Add(Animator.StringToHash("Patrol.ThrowGrenade"), UnitState.STATE_PATROL_THROW_GRENADE);
        m_animStateID.Add(Animator.StringToHash("Patrol.StunnedStart"), UnitState.STATE_PATROL_STUNNED_START);
        m_animStateID.Add(Animator.StringToHash("Patrol.StunnedLooping"), UnitState.STATE_PATROL_STUNNED_LOOPING);
        m_animStateID.Add(Animator.StringToHash("Patrol.ActivateContinuousAbility"), UnitState.STATE_PATROL_ACTIVATE_CONTINUOUS_ABILITY);
        m_animStateID.Add(Animator.StringToHash("Patrol.LoopContinuousAbility"), UnitState.STATE_PATROL_CONTINOUS_ABILITY);
        m_animStateID.Add(Animator.StringToHash("Patrol.DeactivateContinuousAbility"), UnitState.STATE_PATROL_DEACTIVATE_CONTINUOUS_ACTIVITY);
        m_animStateID.Add(Animator.StringToHash("Patrol.SpecialAbilityStart"), UnitState.STATE_PATROL_SPECIAL_START);
        m_animStateID.Add(Animator.StringToHash("Patrol.SpecialAbilityLoop"), UnitState.STATE_PATROL_SPECIAL_LOOP);
        m_animStateID.Add(Animator.StringToHash("Patrol.SpecialAbilityEnd"), UnitState.STATE_PATROL_SPECIAL_END);
        m_animStateID.Add(Animator.StringToHash("Patrol.SpecialAbility2"), UnitState.STATE_PATROL_SPECIAL2);
        m_animStateID.Add(Animator.StringToHash("Patrol.ManTower"), UnitState.STATE_PATROL_MAN_TOWER);
        m_animStateID.Add(Animator.StringToHash("Patrol.StartVehicle"), UnitState.STATE_PATROL_START_VEHICLE);
        m_animStateID.Add(Animator.StringToHash("Patrol.StopVehicle"), UnitState.STATE_PATROL_STOP_VEHICLE);

        // Melee
        m_animStateID.Add(Animator.StringToHash("Melee.Idle"), UnitState.STATE_MELEE_IDLE);
        m_animStateID.Add(Animator.StringToHash("Melee.Attack"), UnitState.STATE_MELEE_ATTACK);
        m_animStateID.Add(Animator.StringToHash("Melee.Defend"), UnitState.STATE_MELEE_DEFEND);
        m_animStateID.Add(Animator.StringToHash("Melee.TakeDamage"), UnitState.STATE_MELEE_TAKE_DAMAGE);
        m_animStateID.Add(Animator.StringToHash("Melee.TakeRangedDamage"), UnitState.STATE_MELEE_TAKE_RANGED_DAMAGE);
        m_animStateID.Add(Animator.StringToHash("Melee.StunnedStart"), UnitState.STATE_MELEE_STUNNED_START);
        m_animStateID.Add(Animator.StringToHash("Melee.StunnedLooping"), UnitState.STATE_MELEE_STUNNED_LOOPING);
        m_animStateID.Add(Animator.StringToHash("Melee.SpecialKillAttacker"), UnitState.STATE_MELEE_SPECIAL_KILL_ATTACKER);
        m_animStateID.Add(Animator.StringToHash("Melee.SpecialKillVictim"), UnitState.STATE_MELEE_SPECIAL_KILL_VICTIM);

        // Attack starts at 1 while the other action times start at 0, so these are the values
        // until other code changes them.
        m_actionTimes.Add(ActionType.ACTION_ATTACK, 1);
        m_actionTimes.Add(ActionType.ACTION_DEFEND, 0);
        m_actionTimes.Add(ActionType.ACTION_TAKE_DAMAGE_MELEE, 0);
        m_actionTimes.Add(ActionType.ACTION_TAKE_DAMAGE_RANGED, 0);

        // The previous state starts as Waiting, so the first state change has a defined value to
        // compare against.
        m_prevState = UnitState.STATE_WAITING;

        m_bPathClear = true;

        // m_immune is not declared in this class; Awake resets it to not immune for each new unit.
        m_immune = Immune_e.NOT_IMMUNE;

        m_bJetpackOn = false;

        m_bBeam = false;

        m_bTeleport = false;

        m_FTETime = 0.0f;

        // Both effect nodes are looked up once here and kept for reuse.
        m_muzzleFXNode = FindDummy("Muzzle_FX_Node");

        m_flamethrowerNode = FindDummy("Flamer_FX_Node");
    }

    /// <summary>
    /// Runs after Awake. InitAnimations runs before the base Initialise, so the override controller
    /// is already in place while the base class sets up name, lane and player. m_originalCardData
    /// is stored before InitData is called.
    /// </summary>
    public virtual void Initialise(string newName, LaneScript myLane, PlayerData myPlayer, CardData card)
    {
        InitAnimations();

        base.Initialise(newName, myLane, myPlayer);

        m_originalCardData = card;

        InitData();
    }

    /// <summary>
    /// Wraps the unit's current animator controller, and the weapon's when one is assigned, in an
    /// AnimatorOverrideController. Each clip named by a template key is replaced with the matching
    /// clip from animationsData, so every unit shares one state machine but plays its own
    /// animations.
    /// </summary>
    private void InitAnimations()
    {
        // The Animator is guaranteed by the RequireComponent attribute on the class, so
        // GetComponent here needs no null check.
        RuntimeAnimatorController originalAnimatorController = GetComponent<Animator>().runtimeAnimatorController;
        unitAnimatorOverride = new AnimatorOverrideController();
        unitAnimatorOverride.runtimeAnimatorController = originalAnimatorController;

        // The indexer key is the clip name from the template controller, and the value is the
        // replacement clip. One Entity_ field feeds each key, from unitAnimations for the body.
        unitAnimatorOverride["TacticalMarine_Intro"] = animationsData.unitAnimations.Entity_Intro;
        unitAnimatorOverride["TacticalMarine_Death"] = animationsData.unitAnimations.Entity_Death;

        unitAnimatorOverride["TacticalMarine_Idle"] = animationsData.unitAnimations.Entity_Idle;
        unitAnimatorOverride["TacticalMarine_Walk"] = animationsData.unitAnimations.Entity_Walk;
        unitAnimatorOverride["TacticalMarine_Run"] = animationsData.unitAnimations.Entity_Run;

        unitAnimatorOverride["TacticalMarine_RangedAttack"] = animationsData.unitAnimations.Entity_RangedAttack;
        unitAnimatorOverride["TacticalMarine_TakeRangedDamage"] = animationsData.unitAnimations.Entity_TakeRangedDamage;
        unitAnimatorOverride["TacticalMarine_ThrowGrenade"] = animationsData.unitAnimations.Entity_ThrowGrenade;
        unitAnimatorOverride["TacticalMarine_StunnedStart"] = animationsData.unitAnimations.Entity_StunnedStart;

        // The three continuous-ability clips and the stunned loop are mapped the same way. Their
        // template clip names carry a "_Kneel" suffix that the replacement fields do not have.
        unitAnimatorOverride["TacticalMarine_ActivateContinuousAbility_Kneel"] = animationsData.unitAnimations.Entity_ActivateContinuousAbility;
        unitAnimatorOverride["TacticalMarine_LoopContinuousAbility_Kneel"] = animationsData.unitAnimations.Entity_LoopContinuousAbility;
        unitAnimatorOverride["TacticalMarine_DeactivateContinuousAbility_Kneel"] = animationsData.unitAnimations.Entity_DeactivateContinuousAbility;
        unitAnimatorOverride["TacticalMarine_StunnedLooping"] = animationsData.unitAnimations.Entity_StunnedLooping;
        unitAnimatorOverride["TacticalMarine_SpecialAbilityStart"] = animationsData.unitAnimations.Entity_SpecialAbilityStart;
        unitAnimatorOverride["TacticalMarine_SpecialAbilityLoop"] = animationsData.unitAnimations.Entity_SpecialAbilityLoop;
        unitAnimatorOverride["TacticalMarine_SpecialAbilityEnd"] = animationsData.unitAnimations.Entity_SpecialAbilityEnd;
        unitAnimatorOverride["TacticalMarine_SpecialAbility2"] = animationsData.unitAnimations.Entity_SpecialAbility2;

        unitAnimatorOverride["TacticalMarine_Attack"] = animationsData.unitAnimations.Entity_Attack;
        unitAnimatorOverride["TacticalMarine_Defend"] = animationsData.unitAnimations.Entity_Defend;
        unitAnimatorOverride["TacticalMarine_TakeDamage"] = animationsData.unitAnimations.Entity_TakeDamage;
		
		// Vehicle start and stop clips are replaced too, matching the StartVehicle and StopVehicle
		// states mapped in Awake.
		unitAnimatorOverride["TacticalMarine_StartVehicle"] = animationsData.unitAnimations.Entity_StartVehicle;
        unitAnimatorOverride["TacticalMarine_StopVehicle"] = animationsData.unitAnimations.Entity_StopVehicle;

        // The special-kill clips pair with the Melee.SpecialKillAttacker and
        // Melee.SpecialKillVictim states in the hash table.
        unitAnimatorOverride["TacticalMarine_SpecialKillAttacker"] = animationsData.unitAnimations.Entity_SpecialKillAttacker;
        unitAnimatorOverride["TacticalMarine_SpecialKillVictim"] = animationsData.unitAnimations.Entity_SpecialKillVictim;

        // The override is assigned only after every clip has been set, so the animator receives
        // the fully filled controller.
        GetComponent<Animator>().runtimeAnimatorController = unitAnimatorOverride;
        
        // The weapon animator is optional; when m_weaponAnimation is not assigned, only the body
        // animator is overridden.
        if (m_weaponAnimation != null)
        {
            // The weapon animator gets its own override controller with the same template keys,
            // filled from weaponAnimations, so the weapon plays clips matched to the body's
            // states.
            originalAnimatorController = m_weaponAnimation.runtimeAnimatorController;
            weaponAnimatorOverride = new AnimatorOverrideController();
            weaponAnimatorOverride.runtimeAnimatorController = originalAnimatorController;

            weaponAnimatorOverride["TacticalMarine_Intro"] = animationsData.weaponAnimations.Entity_Intro;
            weaponAnimatorOverride["TacticalMarine_Death"] = animationsData.weaponAnimations.Entity_Death;

            weaponAnimatorOverride["TacticalMarine_Idle"] = animationsData.weaponAnimations.Entity_Idle;
            weaponAnimatorOverride["TacticalMarine_Walk"] = animationsData.weaponAnimations.Entity_Walk;
            weaponAnimatorOverride["TacticalMarine_Run"] = animationsData.weaponAnimations.Entity_Run;

            weaponAnimatorOverride["TacticalMarine_RangedAttack"] = animationsData.weaponAnimations.Entity_RangedAttack;
            weaponAnimatorOverride["TacticalMarine_TakeRangedDamage"] = animationsData.weaponAnimations.Entity_TakeRangedDamage;
            weaponAnimatorOverride["TacticalMarine_ThrowGrenade"] = animationsData.weaponAnimations.Entity_ThrowGrenade;
            weaponAnimatorOverride["TacticalMarine_StunnedStart"] = animationsData.weaponAnimations.Entity_StunnedStart;

            weaponAnimatorOverride["TacticalMarine_ActivateContinuousAbility_Kneel"] = animationsData.weaponAnimations.Entity_ActivateContinuousAbility;
            weaponAnimatorOverride["TacticalMarine_LoopContinuousAbility_Kneel"] = animationsData.weaponAnimations.Entity_LoopContinuousAbility;
            weaponAnimatorOverride["TacticalMarine_DeactivateContinuousAbility_Kneel"] = animationsData.weaponAnimations.Entity_DeactivateContinuousAbility;
            weaponAnimatorOverride["TacticalMarine_StunnedLooping"] = animationsData.weaponAnimations.Entity_StunnedLooping;
            weaponAnimatorOverride["TacticalMarine_SpecialAbilityStart"] = animationsData.weaponAnimations.Entity_SpecialAbilityStart;
            weaponAnimatorOverride["TacticalMarine_SpecialAbilityLoop"] = animationsData.weaponAnimations.Entity_SpecialAbilityLoop;
            weaponAnimatorOverride["TacticalMarine_SpecialAbilityEnd"] = animationsData.weaponAnimations.Entity_SpecialAbilityEnd;
            weaponAnimatorOverride["TacticalMarine_SpecialAbility2"] = animationsData.weaponAnimations.Entity_SpecialAbility2;

            weaponAnimatorOverride["TacticalMarine_Attack"] = animationsData.weaponAnimations.Entity_Attack;
            weaponAnimatorOverride["TacticalMarine_Defend"] = animationsData.weaponAnimations.Entity_Defend;
            weaponAnimatorOverride["TacticalMarine_TakeDamage"] = animationsData.weaponAnimations.Entity_TakeDamage;
			
			weaponAnimatorOverride["TacticalMarine_StartVehicle"] = animationsData.weaponAnimations.Entity_StartVehicle;
            weaponAnimatorOverride["TacticalMarine_StopVehicle"] = animationsData.weaponAnimations.Entity_StopVehicle;

            weaponAnimatorOverride["TacticalMarine_SpecialKillAttacker"] = animationsData.weaponAnimations.Entity_SpecialKillAttacker;
            weaponAnimatorOverride["TacticalMarine_SpecialKillVictim"] = animationsData.weaponAnimations.Entity_SpecialKillVictim;

            // The weapon override is assigned only after all its clips are set, just like the body
            // animator above.
            m_weaponAnimation.runtimeAnimatorController = weaponAnimatorOverride;
        }
    }
}
