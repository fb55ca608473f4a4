// The prefabs a battle spawns, built from the game's own classes under the asset names that
// BattlefieldPrefabs* and the faction data (Resources/InitialFactions) name: the plot, each faction's
// buildings, the card, the units the cards and commands spawn (with the unit definition and weapons the data's
// top comment gives them), the bullet, and the interface prefabs the battle interface clones. The other assets
// the packs list are blank (the engine stand-in's placeholder for an asset without a prefab).
using UnityEngine;

public static partial class Prefabs
{
    static partial void RegisterBattlefield()
    {
        Engine.RegisterPrefab("PrefabBuildingSlot", Plot);
        Engine.RegisterPrefab("PrefabCard", Card);
        Engine.RegisterPrefab("PrefabBullet", Bullet);
        Engine.RegisterPrefab("PrefabGrenadeFrag", () => Grenade("PrefabGrenadeFrag"));
        Engine.RegisterPrefab("PrefabHUDText", HUDText);
        Engine.RegisterPrefab("PrefabBuildingProgressBar", ProgressBar);
        Engine.RegisterPrefab("PrefabUnitHealthBar", ProgressBar);

        Building<BuildingHyperios>("PrefabBuildingHyperios", 100);
        Building<BuildingDropPod>("PrefabBuildingDropPod", 150);
        Building<BuildingStormraven>("PrefabBuildingStormraven", 250);
        Building<BuildingRhino>("PrefabBuildingRhino", 250);
        Building<BuildingMoonCamp>("PrefabBuildingMoonCamp", 100);
        Building<BuildingWarbossHut>("PrefabBuildingWarbossHut", 150);
        Building<BuildingMekShop>("PrefabBuildingMekShop", 200);
        Building<BuildingWeirdboyTower>("PrefabBuildingWeirdboyTower", 200);
        Building<BuildingVox>("PrefabBuildingVox", 100);
        Building<BuildingBunker>("PrefabBuildingBunker", 150);
        Building<BuildingValkyrie>("PrefabBuildingValkyrie", 200);
        Building<BuildingBastion>("PrefabBuildingBastion", 200);

        Unit("PrefabUnitWall", "Wall", "", "");
        Unit("PrefabTacticalMarineUnit", "TacticalMarine", "Chainsword", "Bolter");
        Unit("PrefabBikeUnit", "RavenwingBike", "Chainsword", "Bolter");
        Unit("PrefabBelialUnit", "Belial", "PowerSword", "Bolter");
        Unit("PrefabUnitOrk", "Ork", "Choppa", "Slugga");
        Unit("PrefabUnitOrkPowerKlaw", "Ork", "PowerKlaw", "Slugga");
        Unit("PrefabUnitGretchin", "Gretchin", "Choppa", "GrotBlasta");
        Unit("PrefabUnitTrukk1", "Trukk", "Choppa", "BigShoota", TrukkParts);
        Unit("PrefabGhazghkullUnit", "Ghazghkull", "GhazKlaw", "Slugga");
        Unit("PrefabGuardsmanUnit", "Guardsman", "Bayonet", "Lasgun");
        Unit("PrefabUnitAegis", "Aegis", "", "");
    }

    // A building plot (also the scene's plots): an empty building whose side the game takes from its x.
    public static GameObject Plot()
    {
        GameObject go = Build.Obj("PrefabBuildingSlot", null);
        go.AddComponent<BoxCollider>().size = new Vector3(3f, 1f, 3f);
        go.AddComponent<Animator>();
        BuildingPlot plot = go.AddComponent<BuildingPlot>();
        Engine.KeepNull(plot, BuildingRunTimeFields);
        return go;
    }

    // Left empty in the prefabs: set at run time, or not used by these buildings.
    private static readonly string[] BuildingRunTimeFields = { "m_animController", "controllerHUDText", "m_linkedBuildingController", "m_bulletTrailPrefab" };
    private static readonly string[] UnitRunTimeFields = { "animController", "controllerHUDText", "m_weaponAnimation", "m_constructionHolo", "m_precognitionFieldFX", "m_refractorFieldFX" };

    private static void Building<T>(string name, int goldCost) where T : Building
    {
        Engine.RegisterPrefab(name, () =>
        {
            GameObject go = Build.Obj(name, null);
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 1f, 0f);
            box.size = new Vector3(3f, 2f, 3f);
            go.AddComponent<Animator>();
            go.AddComponent<BuildingAnimation>();
            T building = go.AddComponent<T>();
            building.goldCost = goldCost;
            Engine.KeepNull(building, BuildingRunTimeFields);
            Dialogue(go, "");
            if (typeof(T) == typeof(BuildingWeirdboyTower))
                Build.Add<AnimatedTextureExtendedUV>("Beam", Build.Obj("Spell_FX_Node", go));
            return go;
        });
    }

    // A unit: its definition and weapons by ID, its animator controller (walls and the Aegis line stand where they
    // are put: their clips have no root motion), the body the game moves and hits (capsule and rigidbody), the
    // trigger box in front that meets other units, the node its bullets and grenades leave from, and the bullet its
    // ranged weapon fires; then the parts of its own that the unit's kind needs (if any).
    private static void Unit(string name, string definition, string melee, string ranged, System.Action<GameObject> parts = null)
    {
        Engine.RegisterPrefab(name, () =>
        {
            GameObject go = Build.Obj(name, null);
            go.AddComponent<Animator>();
            go.AddComponent<UnitAnimation>().m_rootMotion = definition != "Wall" && definition != "Aegis";
            CapsuleCollider body = go.AddComponent<CapsuleCollider>();
            body.center = new Vector3(0f, 1f, 0f);
            go.AddComponent<Rigidbody>();
            global::Unit unit = go.AddComponent<global::Unit>();
            unit.unitDefinition = definition;
            unit.meleeWeapon = melee;
            unit.rangedWeapon = ranged;
            unit.m_unitCollider = body;
            // The intros a boy dropped by a rokkit pack picks from (a clip each, blank: art).
            unit.animationsData = new global::Unit.AnimationsData();
            unit.animationsData.introAnimationsSuccess = new System.Collections.Generic.List<AnimationClip> { new AnimationClip() };
            unit.animationsData.introAnimationsFail = new System.Collections.Generic.List<AnimationClip> { new AnimationClip() };
            unit.m_bulletTrailPrefab = Engine.FindPrefab("PrefabBullet");
            Engine.KeepNull(unit, UnitRunTimeFields);
            Dialogue(go, definition);
            GameObject trigger = Build.Obj("TriggerBox", go);
            trigger.transform.localPosition = new Vector3(0f, 1f, 0.75f);
            BoxCollider box = trigger.AddComponent<BoxCollider>();
            box.size = new Vector3(1f, 1f, 0.5f);
            box.isTrigger = true;
            trigger.AddComponent<UnitTriggerScript>();
            Build.Obj("Muzzle_FX_Node", go).transform.localPosition = new Vector3(0f, 1f, 0.5f);
            if (parts != null)
                parts(go);
            return go;
        });
    }

    private static void Dialogue(GameObject go, string type)
    {
        SOVDialogueComponent dialogue = go.AddComponent<SOVDialogueComponent>();
        dialogue.m_unitType = type;
        Engine.KeepNull(dialogue, "m_audioSource");
    }

    private static GameObject Bullet()
    {
        Bullet bullet = Build.Add<Bullet>("PrefabBullet", null);
        bullet.bulletSpeed = 40f;
        Engine.KeepNull(bullet, "hitEffectPrefab", "defaultMissEffectPrefab");
        return bullet.gameObject;
    }

    private static GameObject Grenade(string name)
    {
        return Build.Add<Grenade>(name, null).gameObject;
    }

    // The card: its picture, a collider to press, and the message the game points at its OnRelease.
    private static GameObject Card()
    {
        GameObject go = Build.Obj("PrefabCard", null);
        go.layer = Scenes.InterfaceLayer;
        go.AddComponent<BoxCollider>().size = new Vector3(120f, 160f, 1f);
        go.AddComponent<UIDragObject>().target = go.transform;
        UIButtonMessage message = go.AddComponent<UIButtonMessage>();
        message.trigger = UIButtonMessage.Trigger.OnRelease;
        message.functionName = "OnRelease";
        go.AddComponent<global::Card>();
        Build.Add<UISlicedSprite>("Background", go);
        return go;
    }

    private static GameObject HUDText()
    {
        GameObject go = Build.Obj("HUDText", null);
        Engine.KeepNull(go.AddComponent<UIFollowTarget>(), "target", "gameCamera", "uiCamera");
        go.AddComponent<global::HUDText>();
        return go;
    }

    // A progress or health bar: the slider and its filled foreground.
    private static GameObject ProgressBar()
    {
        GameObject go = Build.Obj("ProgressBar", null);
        go.AddComponent<UISlider>();
        Build.Add<UIFilledSprite>("Foreground", go).spriteName = "bar_foreground";
        return go;
    }
}

// The buildings' animator controller (the prefabs' AnimatorController asset): its states and the transitions the
// building's parameters drive, played on the building's Animator.
public class BuildingAnimation : ControllerAnimation
{
    private static readonly string[][] BuildingTransitions = new string[][]
    {
        new string[] { "Constructing", "RegularMode", null },
        new string[] { "RegularMode", "CardArrive", "bCardArrive" },
        new string[] { "RegularMode", "AlternateMode", "bAlternateMode" },
        new string[] { "RegularMode", "CollectedResource", "bResourceGained" },
        new string[] { "RegularMode", "TakeDamage", "bTakeDamage" },
        new string[] { "AlternateMode", "RegularMode", "bRegularMode" },
        new string[] { "AlternateMode", "CardArrive", "bCardArrive" },
        new string[] { "AlternateMode", "TakeDamage", "bTakeDamage" },
        new string[] { "CardArrive", "CardCollected", "bCardCollected" },
        new string[] { "CardArrive", "CardAvailableIdle", null },
        new string[] { "CardAvailableIdle", "CardCollected", "bCardCollected" },
        new string[] { "CardCollected", "AlternateMode", "bAlternateMode" },
        new string[] { "CardCollected", "RegularMode", null },
        new string[] { "CollectedResource", "RegularMode", null },
        new string[] { "TakeDamage", "RegularMode", null },
        new string[] { "Destroying", "Destroyed", null },
        new string[] { "Retiring", "Retired", null },
    };

    protected override string[][] Transitions
    {
        get { return BuildingTransitions; }
    }

    private void Start()
    {
        Begin("Constructing");
    }

    private void Update()
    {
        Advance(Time.deltaTime);
        if (m_state != "Destroying" && m_state != "Destroyed" && m_state != "Retiring" && m_state != "Retired")
        {
            if (m_animator.GetBool("bDestroyed"))
            {
                Enter("Destroying");
                return;
            }
            if (m_animator.GetBool("bRetiring"))
            {
                Enter("Retiring");
                return;
            }
        }
        Transit();
    }
}
