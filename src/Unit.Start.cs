using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Unit : SpawnableObject
{
  /// <summary>
  /// Runs once per unit to build the pieces that need a live scene. For non-test units it picks the
  /// sub-lane, registers with the battlefield and builds a faction-specific health bar. It also
  /// charges the card's gold cost. For every unit it attaches input and animation, and it warns
  /// when there is no dialogue component.
  /// </summary>
  protected virtual void Start()
  {
    if (!this.bTestObject)
    {
      // Three z positions from the lane's first section: slot 0 is the section's z, slot 1 is one
      // unit below it and slot 2 one unit above. SetStartingSubLane is called straight after, once
      // the slots exist.
      this.m_subLaneZSlots = new float[3];
      this.m_subLaneZSlots[0] = this.lane.sections[0].z;
      this.m_subLaneZSlots[1] = this.lane.sections[0].z - 1f;
      this.m_subLaneZSlots[2] = this.lane.sections[0].z + 1f;
      this.SetStartingSubLane();
    }
    this.inputListener = new Unit.UnitInputListener(this);
    if (!this.bTestObject)
      ControllerBattlefield.Instance.RegisterUnit(this);
    this.animController = this.GetComponent<Animator>();
    // The hashes are static and shared by all units, so only the first unit to start generates
    // them.
    if (!Unit.HASHES_GENERATED)
      Unit.GenerateHashes();
    // With several trigger scripts among the children, the loop keeps the last one found.
    foreach (UnitTriggerScript triggerScript in this.GetComponentsInChildren<UnitTriggerScript>())
      this.triggerBox = triggerScript;
    if (!this.bTestObject)
    {
      GameObject element;
      string factionId = this.player.faction.FactionID.ToString();
      // The prefab is chosen by size and faction. Unknown factions fall back to the DarkAngels
      // prefab when small and to the generic large prefab otherwise. Every branch assigns element,
      // so it is always set after the switch.
      if (this.m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL)
      {
        switch (factionId)
        {
          case "Orks":
            element = (GameObject) UnityEngine.Object.Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabSmallUnitHealthBarOrk, Vector3.zero, Quaternion.Euler(new Vector3(0.0f, 0.0f, 90f)));
            break;
          case "ImpG":
            element = (GameObject) UnityEngine.Object.Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabSmallUnitHealthBarImpG, Vector3.zero, Quaternion.Euler(new Vector3(0.0f, 0.0f, 90f)));
            break;
          case "DarkAngels":
            element = (GameObject) UnityEngine.Object.Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabSmallUnitHealthBarDA, Vector3.zero, Quaternion.Euler(new Vector3(0.0f, 0.0f, 90f)));
            break;
          default:
            element = (GameObject) UnityEngine.Object.Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabSmallUnitHealthBarDA, Vector3.zero, Quaternion.Euler(new Vector3(0.0f, 0.0f, 90f)));
            break;
        }
      }
      else
      {
        switch (factionId)
        {
          case "Orks":
            element = (GameObject) UnityEngine.Object.Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabLargeUnitHealthBarOrk, Vector3.zero, Quaternion.Euler(new Vector3(0.0f, 0.0f, 90f)));
            break;
          case "ImpG":
            element = (GameObject) UnityEngine.Object.Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabLargeUnitHealthBarImpG, Vector3.zero, Quaternion.Euler(new Vector3(0.0f, 0.0f, 90f)));
            break;
          case "DarkAngels":
            element = (GameObject) UnityEngine.Object.Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabLargeUnitHealthBarDA, Vector3.zero, Quaternion.Euler(new Vector3(0.0f, 0.0f, 90f)));
            break;
          default:
            element = (GameObject) UnityEngine.Object.Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabLargeUnitHealthBar, Vector3.zero, Quaternion.Euler(new Vector3(0.0f, 0.0f, 90f)));
            break;
        }
      }
      element.transform.parent = ControllerBattlefield.Instance.interfaceController.PanelHUDElements.transform;
      // The bar is placed one unit behind the unit along x (the sign of forward.x gives the
      // facing) and half a unit down, then projected to a HUD point. Facing +x at (5,0,0) gives
      // the world point (4,-0.5,0).
      element.transform.localPosition = Utilities.GetScreenPoint(this.transform.position - new Vector3(1f * Mathf.Sign(this.transform.forward.x), 0.5f, 0.0f));
      // Large bars are scaled to 0.6 wide and small bars to 0.4 wide. Factions other than Orks and
      // ImpG get a taller bar: 0.8 instead of 0.6, or 0.6 instead of 0.4.
      if (this.m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_LARGE)
      {
        switch (factionId)
        {
          case "Orks":
            element.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
            break;
          case "ImpG":
            element.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
            break;
          default:
            element.transform.localScale = new Vector3(0.6f, 0.8f, 1f);
            break;
        }
      }
      else
      {
        switch (factionId)
        {
          case "Orks":
            element.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
            break;
          case "ImpG":
            element.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
            break;
          default:
            element.transform.localScale = new Vector3(0.4f, 0.6f, 1f);
            break;
        }
      }
      this.m_healthBar = element.GetComponent<UISlider>();
      if (this.m_healthBar != null)
      {
        UIFilledSprite fillSprite = this.m_healthBar.GetComponentInChildren<UIFilledSprite>();
        // Only the active player's own units get a pure green fill. The existing alpha is kept
        // because only r, g and b are overwritten.
        if (fillSprite != null && (ControllerBattlefield.Instance.activePlayer == this.player))
        {
          Color color = fillSprite.color;
          color.r = 0.0f;
          color.g = 1f;
          color.b = 0.0f;
          fillSprite.color = color;
        }
        // The fill child is resized and then moved 18 right and 2 up inside the bar. Orks and ImpG
        // use height 16, all other factions 12.
        switch (factionId)
        {
          case "Orks":
            this.m_healthBar.GetComponentInChildren<UIFilledSprite>().transform.localScale = new Vector3(148f, 16f, 1f);
            break;
          case "ImpG":
            this.m_healthBar.GetComponentInChildren<UIFilledSprite>().transform.localScale = new Vector3(148f, 16f, 1f);
            break;
          default:
            this.m_healthBar.GetComponentInChildren<UIFilledSprite>().transform.localScale = new Vector3(148f, 12f, 1f);
            break;
        }
        Vector3 localPosition = this.m_healthBar.GetComponentInChildren<UIFilledSprite>().transform.localPosition;
        localPosition.x += 18f;
        localPosition.y += 2f;
        this.m_healthBar.GetComponentInChildren<UIFilledSprite>().transform.localPosition = localPosition;
      }
      // m_bIntro is set by the intro initialisers called from InitData, so the bar is hidden only
      // if that has already run by now.
      if (this.m_bIntro)
        NGUITools.SetActive(element, false);
      if (this.m_originalCardData != null)
      {
        // The cost is the base card price plus every upgrade's price. A 100-gold card with
        // upgrades of 20 and 30 deducts 150. Only the local owner sees the -150 popup.
        int amount = this.m_originalCardData.m_cardDefinition.price;
        foreach (KeyValuePair<int, CardDefinition> cardUpgrade in this.m_originalCardData.m_cardUpgrades)
          amount += cardUpgrade.Value.price;
        this.player.AddGold(-amount);
        if (this.IsLocallyOwned())
          this.controllerHUDText.Add((object) -amount, Color.white, 0.0f);
      }
    }
    // Any unit whose ID contains "Ork", plus "Nob", gains the resilience effect when its player
    // has that skill. Status effects need m_statusEffects, which InitData creates.
    if ((this.m_unitDefinition.ID.Contains("Ork") || this.m_unitDefinition.ID == "Nob") && this.player.GetSkillState("O_SKILL_Resilience"))
      this.AddStatusEffect(new StatusEffectData(StatusEffect.StatusEffectType.EFFECT_RESILIENCE, -1f, false));
    this.m_dialogueComponent = this.GetComponent<SOVDialogueComponent>();
    // Only a missing dialogue component reaches the warning below. Otherwise the method returns
    // here.
    if (!(this.m_dialogueComponent == null))
      return;
    AudioController.Warn("This Unit does not have a DialogueComponent (will not play speech!): " + this.gameObject.name);
  }

  /// <summary>
  /// Resolves definitions and weapons, then sets up health, speed and per-unit ability copies. It
  /// also runs unit-specific intros and special cases, resets status and aura state, fires passive
  /// abilities and marks the unit initialised.
  /// </summary>
  private void InitData()
  {
    this.InitDefinitions();
    if (this.m_unitDefinition.ID == "Librarian")
    {
      // Librarian prefabs must contain this child and at least one AnimatedTextureExtendedUV under
      // it, even an inactive one. Otherwise the Find result or the [0] index fails.
      this.spellFXNode = this.transform.Find("Librarian_Dominate_Beam");
      this.beamEffect = this.spellFXNode.gameObject.GetComponentsInChildren<AnimatedTextureExtendedUV>(true)[0];
      this.spellFXNode.gameObject.SetActive(false);
      this.InitialiseTelekineDome();
    }
    this.m_defaultRotation = this.transform.rotation.eulerAngles.y;
    // With the fortifications skill a Wall's health is raised by 15% and truncated: 100 gives 115
    // and 101 gives 116 (116.15 truncated).
    this.maxHealth = this.m_unitDefinition.health;
    if (this.m_unitDefinition.ID == "Wall" && this.player.GetSkillState("O_SKILL_Fortifications"))
      this.maxHealth = (int) ((float) this.maxHealth * 1.15f);
    this.currentHealth = this.maxHealth;
    this.m_unitSpeed = this.m_unitDefinition.speed;
    this.m_targetSpeed = this.m_unitSpeed;
    this.m_currentSpeed = this.m_targetSpeed;
    this.m_abilities = new List<UnitAbility>();
    // Each ability is copied, so changing bConsumed below only affects this unit and not the
    // shared definition.
    foreach (UnitAbility ability in this.m_unitDefinition.abilities)
      this.m_abilities.Add(new UnitAbility(ability));
    if (this.m_originalCardData != null)
    {
      // Abilities named by an upgrade card's abilityID are marked unconsumed, which makes them
      // available to this unit.
      foreach (UnitAbility unitAbility in this.m_abilities)
      {
        foreach (KeyValuePair<int, CardDefinition> cardUpgrade in this.m_originalCardData.m_cardUpgrades)
        {
          if (unitAbility.ID == cardUpgrade.Value.abilityID)
            unitAbility.bConsumed = false;
        }
      }
      // Rokkit and deep-strike upgrades replace the normal arrival with an intro drop. Both sink
      // the unit and set m_bIntro.
      foreach (KeyValuePair<int, CardDefinition> cardUpgrade in this.m_originalCardData.m_cardUpgrades)
      {
        if (cardUpgrade.Value.ID == "CardRokkit")
          this.InitRokkit();
        else if (cardUpgrade.Value.ID == "CardUpgradeDeepStrike")
          this.InitScionDeepStrike();
      }
    }
    if (this.m_unitDefinition.ID == "Dreadnought")
    {
      // The Dreadnought is shifted one unit forward along its facing on x before its intro sinks
      // it.
      this.transform.position = this.transform.position + new Vector3(1f * Mathf.Sign(this.transform.forward.x), 0.0f, 0.0f);
      this.UnitGenericIntro();
    }
    else if (this.m_unitDefinition.ID == "Aegis")
      this.UnitGenericIntro();
    else if (this.m_unitDefinition.ID == "RavenwingBike")
      this.InitRavenwingIntroAnim();
    // Cleared here so that UpdateAbilitiesAura, which only builds an aura when the field is null,
    // creates one for this unit if it qualifies.
    this.m_abilitiesAura = null;
    this.UpdateAbilitiesAura();
    if (this.m_unitDefinition.ID == "Trukk")
    {
      foreach (Transform child in this.gameObject.GetComponentsInChildren<Transform>(true))
      {
        if (child.gameObject.name == "Turret")
          this.turret = child.gameObject;
      }
      // A Trukk bought with exactly two upgrades is manned. With any other count its AStopTrukk
      // ability is made available instead.
      if (this.m_originalCardData != null && this.m_originalCardData.m_cardUpgrades.Count == 2)
      {
        this.bTrukkManned = true;
      }
      else
      {
        foreach (UnitAbility unitAbility in this.m_abilities)
        {
          if (unitAbility.ID == "AStopTrukk")
            unitAbility.bConsumed = false;
        }
      }
    }
    else if (this.m_unitDefinition.ID == "LemanRuss" || this.m_unitDefinition.ID == "Aegis")
    {
      foreach (UnitAbility unitAbility in this.m_abilities)
        unitAbility.bConsumed = false;
    }
    // Status, aura and timer state is reset before the passive abilities fire, so those abilities
    // act on fresh lists.
    this.m_statusEffects = new List<StatusEffect>();
    this.m_influenceAuras = new List<Abilities.AuraType>();
    this.m_auraUpdateTime = 0.0f;
    this.TriggerAbility(UnitAbility.AbilityInputType.INPUT_PASSIVE);
    this.m_bInitialised = true;
    // Walls place silently. Every other locally owned unit plays the placement sound.
    if (this.IsLocallyOwned() && !(this.m_unitDefinition.ID == "Wall"))
      AudioController.PlayEvent("UI_PLACE_UNIT");
    // Only locally owned units whose ID contains Marine or Gretchin and which have a ranged weapon
    // are reported as spawned, together with whether the weapon ID contains Plasma.
    if (!(this.IsLocallyOwned() && this.m_rangedWeapon != null && (this.m_unitDefinition.ID.Contains("Marine") || this.m_unitDefinition.ID.Contains("Gretchin"))))
      return;
    ControllerBattlefield.Instance.AddUnitTypeSpawned(this.m_unitDefinition.ID, this.m_rangedWeapon.ID.Contains("Plasma"));
  }

  /// <summary>
  /// Sets up the rokkit drop. The unit is made immune and sunk 10 units. The rokkit model is
  /// attached to a spine bone if present. A success roll, seeded from the unit's name, picks either
  /// a success or a fail intro animation.
  /// </summary>
  private void InitRokkit()
  {
    this.SetImmune(Unit.Immune_e.IMMUNE_ALL);
    // Safety is checked before the unit is sunk. The section is looked up from the current
    // position, and sinking only changes y.
    bool bSafeToDrop = this.IsSafeToDrop();
    this.transform.position = this.transform.position - new Vector3(0.0f, 10f, 0.0f);
    Transform child = this.transform.Find("BoysWivChoppa/Root/Hips/Spine/Spine1/Spine2/Spine3");
    if (child != null)
    {
      this.m_rokkit = (GameObject) UnityEngine.Object.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsOrks(this.player).PrefabRokkitRef.m_asset, this.transform.position, Quaternion.identity);
      this.m_rokkit.transform.parent = this.gameObject.transform;
      // The rokkit copies the prefab's own position and rotation as local offsets under the unit,
      // then is moved onto the spine bone. If the bone path is missing, no rokkit is created.
      this.m_rokkit.transform.localPosition = ((GameObject) ControllerBattlefield.Instance.BattlefieldPrefabsOrks(this.player).PrefabRokkitRef.m_asset).transform.position;
      this.m_rokkit.transform.localRotation = ((GameObject) ControllerBattlefield.Instance.BattlefieldPrefabsOrks(this.player).PrefabRokkitRef.m_asset).transform.rotation;
      this.m_rokkit.transform.parent = child;
    }
    float successChance = 1f;
    // Success drops by 3% per section travelled from the owner's side. On the left, section 3
    // gives 1 - 4 × 0.03 = 0.88. On the right, 8 minus the section is used, so section 3 gives 1 -
    // 5 × 0.03 = 0.85.
    if (this.player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT)
      successChance -= (float) (this.lane.GetSection(this.transform.position) + 1) * 0.03f;
    else
      successChance -= (float) (8 - this.lane.GetSection(this.transform.position)) * 0.03f;
    // The seed is the number after the first '-' in the object's name, e.g. "Unit-42" gives 42, so
    // the same name always yields the same roll and animation pick. int.Parse throws if there is
    // no '-' or the part after it is not an integer.
    UnityEngine.Random.seed = int.Parse(this.name.Split('-')[1]);
    float roll = UnityEngine.Random.value;
    // An unsafe section forces failure whatever the roll.
    if (bSafeToDrop)
      this.m_bIntroSuccess = ((double) roll <= (double) successChance);
    else
      this.m_bIntroSuccess = false;
    if (this.m_bIntroSuccess)
      this.unitAnimatorOverride["TacticalMarine_Intro"] = this.animationsData.introAnimationsSuccess[UnityEngine.Random.Range(0, this.animationsData.introAnimationsSuccess.Count)];
    else
      this.unitAnimatorOverride["TacticalMarine_Intro"] = this.animationsData.introAnimationsFail[UnityEngine.Random.Range(0, this.animationsData.introAnimationsFail.Count)];
    Debug.Log((object) ("Stormboy intro playing:" + this.unitAnimatorOverride["TacticalMarine_Intro"].name + "Random value was:" + roll.ToString() + "successChance was:" + successChance.ToString() + " InstanceID: " + this.name.Split('-')[1].ToString()));
    // Seeding from elapsed time moves later random calls off the fixed name seed.
    UnityEngine.Random.seed = (int) Time.realtimeSinceStartup;
    this.m_bIntro = true;
    this.m_anim_bIntro = true;
  }

  /// <summary>
  /// Picks the Ravenwing intro by lane. Lane 2 picks randomly, higher lanes use entry 0 and lower
  /// lanes entry 1. The same index is used for the weapon animation. The method does nothing unless
  /// both lists hold exactly two clips.
  /// </summary>
  private void InitRavenwingIntroAnim()
  {
    if (this.animationsData.introAnimationsSuccess.Count != 2 || this.animationsData.introWeaponAnimationsSuccess.Count != 2)
      return;
    if (this.lane.ID == 2)
    {
      int index = UnityEngine.Random.Range(0, this.animationsData.introAnimationsSuccess.Count);
      this.unitAnimatorOverride["TacticalMarine_Intro"] = this.animationsData.introAnimationsSuccess[index];
      if (this.m_weaponAnimation != null)
        this.weaponAnimatorOverride["TacticalMarine_Intro"] = this.animationsData.introWeaponAnimationsSuccess[index];
    }
    else if (this.lane.ID > 2)
    {
      this.unitAnimatorOverride["TacticalMarine_Intro"] = this.animationsData.introAnimationsSuccess[0];
      if (this.m_weaponAnimation != null)
        this.weaponAnimatorOverride["TacticalMarine_Intro"] = this.animationsData.introWeaponAnimationsSuccess[0];
    }
    else
    {
      this.unitAnimatorOverride["TacticalMarine_Intro"] = this.animationsData.introAnimationsSuccess[1];
      if (this.m_weaponAnimation != null)
        this.weaponAnimatorOverride["TacticalMarine_Intro"] = this.animationsData.introWeaponAnimationsSuccess[1];
    }
    // UnitGenericIntro is called only after an animation was chosen. Returning early above skips
    // the sink and the intro flags entirely.
    this.UnitGenericIntro();
  }

  /// <summary>
  /// Returns true when the unit's current section holds no objects, holds only this unit, or holds
  /// nothing besides Walls and this unit. Objects without a Unit component do not count against
  /// safety.
  /// </summary>
  private bool IsSafeToDrop()
  {
    List<GameObject> sectionObjects = this.lane.GetSectionObjects(this.lane.GetSection(this.transform.position));
    bool bSafe = false;
    if (sectionObjects.Count == 0)
    {
      bSafe = true;
    }
    else
    {
      if (sectionObjects.Contains(this.gameObject) && sectionObjects.Count == 1)
        return true;
      bool bOnlyWalls = true;
      foreach (GameObject gameObject in sectionObjects)
      {
        Unit otherUnit = gameObject.GetComponentInChildren<Unit>();
        if (otherUnit != null && !(otherUnit.m_unitDefinition.ID == "Wall") && (this != otherUnit))
          bOnlyWalls = false;
      }
      return bOnlyWalls;
    }
    return bSafe;
  }

  /// <summary>
  /// Deep-strike version of the rokkit drop. It uses the same safety check, distance-based chance
  /// and name-seeded roll, and also sinks the weapon animation. The success and fail weapon clips
  /// must have at least as many entries as the unit clips, because the same index is used.
  /// </summary>
  private void InitScionDeepStrike()
  {
    // The flag makes repeat calls, such as from a card with two deep-strike upgrades, do nothing.
    if (this.m_bDeepStrikeInit)
      return;
    this.m_bDeepStrikeInit = true;
    this.SetImmune(Unit.Immune_e.IMMUNE_ALL);
    bool bSafeToDrop = this.IsSafeToDrop();
    this.transform.position = this.transform.position - new Vector3(0.0f, 10f, 0.0f);
    if (this.m_weaponAnimation != null)
      this.m_weaponAnimation.transform.localPosition = new Vector3(0.0f, -10f, 0.0f);
    float successChance = 1f;
    if (this.player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT)
      successChance -= (float) (this.lane.GetSection(this.transform.position) + 1) * 0.03f;
    else
      successChance -= (float) (8 - this.lane.GetSection(this.transform.position)) * 0.03f;
    UnityEngine.Random.seed = int.Parse(this.name.Split('-')[1]);
    float roll = UnityEngine.Random.value;
    if (bSafeToDrop)
      this.m_bIntroSuccess = ((double) roll <= (double) successChance);
    else
      this.m_bIntroSuccess = false;
    if (this.m_bIntroSuccess)
    {
      int index = UnityEngine.Random.Range(0, this.animationsData.introAnimationsSuccess.Count);
      this.unitAnimatorOverride["TacticalMarine_Intro"] = this.animationsData.introAnimationsSuccess[index];
      if (this.m_weaponAnimation != null)
        this.weaponAnimatorOverride["TacticalMarine_Intro"] = this.animationsData.introWeaponAnimationsSuccess[index];
    }
    else
    {
      int index = UnityEngine.Random.Range(0, this.animationsData.introAnimationsFail.Count);
      this.unitAnimatorOverride["TacticalMarine_Intro"] = this.animationsData.introAnimationsFail[index];
      if (this.m_weaponAnimation != null)
        this.weaponAnimatorOverride["TacticalMarine_Intro"] = this.animationsData.introWeaponAnimationsFail[index];
    }
    UnityEngine.Random.seed = (int) Time.realtimeSinceStartup;
    this.m_bIntro = true;
    this.m_anim_bIntro = true;
  }

  /// <summary>
  /// Shared intro start: the unit is made immune, sunk 10 units and its weapon animation moved 10
  /// down locally, then both intro flags are set.
  /// </summary>
  private void UnitGenericIntro()
  {
    this.SetImmune(Unit.Immune_e.IMMUNE_ALL);
    this.transform.position = this.transform.position - new Vector3(0.0f, 10f, 0.0f);
    if (this.m_weaponAnimation != null)
      this.m_weaponAnimation.transform.localPosition = new Vector3(0.0f, -10f, 0.0f);
    this.m_bIntro = true;
    this.m_anim_bIntro = true;
  }

  /// <summary>
  /// Sends or receives the animation and kill flags on the network stream. BitStream reads and
  /// writes in call order, so both ends must use this exact sequence. Adding or reordering a field
  /// changes the wire layout.
  /// </summary>
  protected override void OnSerializeNetworkView(BitStream stream)
  {
    stream.Serialize(ref this.m_anim_bIntro);
    stream.Serialize(ref this.m_anim_bKill);
    stream.Serialize(ref this.m_anim_bCombat);
    stream.Serialize(ref this.m_anim_bAttack);
    stream.Serialize(ref this.m_anim_bDefend);
    stream.Serialize(ref this.m_anim_bTakeDamage);
    stream.Serialize(ref this.m_anim_bRangedAttack);
    stream.Serialize(ref this.m_anim_bTakeRangedDamage);
    stream.Serialize(ref this.m_anim_bThrowGrenade);
    stream.Serialize(ref this.m_anim_bStunned);
    stream.Serialize(ref this.m_anim_bContinuousActivity);
    stream.Serialize(ref this.m_anim_bSpecial);
    stream.Serialize(ref this.m_anim_bSpecial2);
    stream.Serialize(ref this.m_anim_bManTower);
    stream.Serialize(ref this.m_anim_bVehicle);
    stream.Serialize(ref this.m_anim_bStartVehicle);
    stream.Serialize(ref this.m_anim_bStopVehicle);
    stream.Serialize(ref this.m_bSpecialKillVictim);
    stream.Serialize(ref this.m_bSpecialKillAttacker);
    stream.Serialize(ref this.m_bAttackingWall);
    stream.Serialize(ref this.m_bIntroSuccess);
    base.OnSerializeNetworkView(stream);
  }

  /// <summary>
  /// Keeps an ability aura under locally owned units that have abilities, and destroys it
  /// otherwise. Nothing changes while an intro is running. An existing aura is not rebuilt.
  /// </summary>
  private void UpdateAbilitiesAura()
  {
    if (this.m_bIntro)
      return;
    if (this.bHasAbilities && this.IsLocallyOwned())
    {
      if (!(this.m_abilitiesAura == null))
        return;
      // DarkAngels and ImpG choose by faction. Any other faction uses the Ork prefabs, with a
      // Trukk-specific one. The LemanRuss and Trukk auras are rotated 90 degrees about y.
      if (this.player.faction.FactionID == "DarkAngels")
      {
        this.m_abilitiesAura = (GameObject) UnityEngine.Object.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(this.player).PrefabAbilityAuraRef.m_asset, Vector3.zero, Quaternion.Euler(270f, 0.0f, 0.0f));
      }
      else if (this.player.faction.FactionID == "ImpG")
      {
        if (this.m_unitDefinition.ID == "LemanRuss")
          this.m_abilitiesAura = (GameObject) UnityEngine.Object.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsImpG(this.player).PrefabAbilityAuraRussRef.m_asset, Vector3.zero, Quaternion.Euler(270f, 90f, 0.0f));
        else
          this.m_abilitiesAura = (GameObject) UnityEngine.Object.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsImpG(this.player).PrefabAbilityAuraRef.m_asset, Vector3.zero, Quaternion.Euler(270f, 0.0f, 0.0f));
      }
      else if (this.m_unitDefinition.ID == "Trukk")
        this.m_abilitiesAura = (GameObject) UnityEngine.Object.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsOrks(this.player).PrefabAbilityAuraTrukkRef.m_asset, Vector3.zero, Quaternion.Euler(270f, 90f, 0.0f));
      else
        this.m_abilitiesAura = (GameObject) UnityEngine.Object.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsOrks(this.player).PrefabAbilityAuraRef.m_asset, Vector3.zero, Quaternion.Euler(270f, 0.0f, 0.0f));
      this.m_abilitiesAura.transform.parent = this.gameObject.transform;
      // The aura sits 0.01 above the unit's origin.
      this.m_abilitiesAura.transform.localPosition = new Vector3(0.0f, 0.01f, 0.0f);
    }
    else
    {
      if (!(this.m_abilitiesAura != null))
        return;
      UnityEngine.Object.Destroy(this.m_abilitiesAura);
      this.m_abilitiesAura = null;
    }
  }

  /// <summary>
  /// Resolves the unit's definition and weapons by their IDs from the player's faction. Missing
  /// definitions and melee weapons fall back to defaults, but a missing ranged weapon stays null.
  /// Some levels then override the weapon skills of particular unit types.
  /// </summary>
  private void InitDefinitions()
  {
    if (this.bTestObject)
    {
      this.m_unitDefinition = UnitDefinition.DefaultUnitDefinition();
      this.m_meleeWeapon = Weapon.DefaultMeleeWeapon();
      this.m_rangedWeapon = Weapon.DefaultRangedWeapon();
    }
    else
    {
      this.m_unitDefinition = this.player.faction.GetUnitDefinition(this.unitDefinition);
      if (this.m_unitDefinition == null)
        this.m_unitDefinition = UnitDefinition.DefaultUnitDefinition();
      this.m_meleeWeapon = this.player.faction.GetWeapon(this.meleeWeapon);
      if (this.m_meleeWeapon == null)
        this.m_meleeWeapon = Weapon.DefaultMeleeWeapon();
      this.m_rangedWeapon = this.player.faction.GetWeapon(this.rangedWeapon);
      this.m_secondaryWeapons = new List<Unit.LiveSecondaryWeapon>();
      // Secondary weapons whose ID the faction does not know are skipped. Found ones get their
      // fire path before being wrapped.
      foreach (Unit.SecondaryWeapon secondaryWeapon in this.secondaryWeapons)
      {
        Weapon weapon = this.player.faction.GetWeapon(secondaryWeapon.m_weaponId);
        if (weapon != null)
        {
          weapon.SetFirePath(secondaryWeapon.m_firePath);
          Unit.LiveSecondaryWeapon liveSecondaryWeapon = new Unit.LiveSecondaryWeapon(weapon, secondaryWeapon);
          this.m_secondaryWeapons.Add(liveSecondaryWeapon);
        }
      }
    }
    // Trukks animate as vehicles from the start.
    if (this.m_unitDefinition.ID == "Trukk")
      this.m_anim_bVehicle = true;
    // SetWeaponSkills takes the melee skill first and the ranged skill second. Passing the current
    // meleeSkill or rangedSkill keeps that value, so these lines change only the other skill.
    if (ControllerBattlefield.Instance.currentLevel.aiDefinition == "Skirmish01_TM" && this.m_unitDefinition.ID == "TacticalMarine")
      this.m_unitDefinition.SetWeaponSkills(this.m_unitDefinition.meleeSkill, 1f);
    if (ControllerBattlefield.Instance.currentLevel.aiDefinition == "Skirmish01" && this.m_unitDefinition.ID == "Gretchin")
      this.m_unitDefinition.SetWeaponSkills(this.m_unitDefinition.meleeSkill, 0.7f);
    if (ControllerBattlefield.Instance.currentLevel.aiDefinition == "Skirmish02_ArmourBreak" && this.m_unitDefinition.ID == "TacticalMarine")
      this.m_unitDefinition.SetWeaponSkills(0.6f, 0.8f);
    if (ControllerBattlefield.Instance.currentLevel.aiDefinition == "Skirmish02_Distractions" && this.m_unitDefinition.ID == "Gretchin")
      this.m_unitDefinition.SetWeaponSkills(this.m_unitDefinition.meleeSkill, 0.7f);
    if (ControllerBattlefield.Instance.currentLevel.aiDefinition == "Skirmish04_Upgrades" && this.m_unitDefinition.ID == "AssaultMarine")
      this.m_unitDefinition.SetWeaponSkills(1f, this.m_unitDefinition.rangedSkill);
    if (ControllerBattlefield.Instance.currentLevel.aiDefinition == "Cutscene01" && this.m_unitDefinition.ID == "TacticalMarine")
      this.m_unitDefinition.SetWeaponSkills(1f, 1f);
    if (ControllerBattlefield.Instance.currentLevel.aiDefinition == "Skirmish06_Phalanx" && this.m_unitDefinition.ID == "DevastatorMarine")
      this.m_unitDefinition.SetWeaponSkills(this.m_unitDefinition.meleeSkill, 0.9f);
    if (ControllerBattlefield.Instance.currentLevel.aiDefinition == "Skirmish07_Tower" && this.m_unitDefinition.ID == "AssaultMarine")
      this.m_unitDefinition.SetWeaponSkills(0.9f, 0.8f);
    if (ControllerBattlefield.Instance.currentLevel.aiDefinition == "Skirmish08_OneManArmy" && this.m_unitDefinition.ID == "AssaultMarine")
      this.m_unitDefinition.SetWeaponSkills(1f, 1f);
    // Every level check above runs regardless of earlier matches. The Tag level alone returns
    // early for any other level.
    if (!(ControllerBattlefield.Instance.currentLevel.aiDefinition == "Skirmish09_Tag"))
      return;
    if (this.m_unitDefinition.ID == "TacticalMarine")
      this.m_unitDefinition.SetWeaponSkills(this.m_unitDefinition.meleeSkill, 0.9f);
    if (this.m_unitDefinition.ID != "AssaultMarine")
      return;
    this.m_unitDefinition.SetWeaponSkills(1f, 0.7f);
  }

  /// <summary>
  /// Chooses the starting sub-lane by casting rays along the unit's facing from 3 units behind it.
  /// A Wall hit is looked past: the ray is recast from 0.3 units on this side of the wall.
  /// </summary>
  protected void SetStartingSubLane()
  {
    List<Unit> unitList = Unit.ShootSubLaneRays(this.transform.position - 3f * this.transform.forward, this.transform.forward);
    if (unitList.Count > 0 && unitList[0].m_unitDefinition.ID == "Wall")
      unitList = Unit.ShootSubLaneRays(unitList[0].transform.position - new Vector3(Mathf.Sign(this.transform.forward.x) * 0.3f, 0.0f, 0.0f), this.transform.forward);
    this.m_currentSubLane = Unit.SubLane.SUBLANE_MID;
    this.m_targetSubLane = Unit.SubLane.SUBLANE_MID;
    // Large units always stay in the middle sub-lane.
    if (this.m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_LARGE)
      return;
    if (unitList.Count == 0)
    {
      // With no unit ahead, a small unit goes high or low with equal chance.
      Unit.SubLane target = UnityEngine.Random.value <= 0.5 ? Unit.SubLane.SUBLANE_HIGH : Unit.SubLane.SUBLANE_LOW;
      this.NetworkCriticalPathStrict("InstantShiftSubLane", (object) target);
    }
    else if (this.m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL)
    {
      // A unit within 4 units is treated as adjacent. If it is an enemy fighting a Wall, that
      // combat is ended first.
      if ((double) Vector3.Distance(this.transform.position, unitList[0].transform.position) < 4.0)
      {
        if (this.player != unitList[0].player && unitList[0].InCombat() && unitList[0].m_opponent != null && unitList[0].m_opponent.m_unitDefinition.ID == "Wall")
          unitList[0].m_opponent.EndCombat();
        if (unitList[0].m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL)
        {
          // Next to a small enemy not yet in combat, the unit takes the same sub-lane. Otherwise
          // it takes the opposite one, for example LOW when the other is HIGH.
          if (this.player != unitList[0].player && !unitList[0].m_anim_bCombat)
            this.NetworkCriticalPathStrict("InstantShiftSubLane", (object) unitList[0].m_currentSubLane);
          else
            this.NetworkCriticalPathStrict("InstantShiftSubLane", (object) this.OtherSubLane(unitList[0].m_currentSubLane));
        }
        else if (unitList[0].m_unitDefinition.ID == "Tower" && this.player == unitList[0].player)
          this.NetworkCriticalPathStrict("InstantShiftSubLane", (object) Unit.SubLane.SUBLANE_HIGH);
        else
          this.NetworkCriticalPathStrict("InstantShiftSubLane", UnityEngine.Random.value <= 0.5 ? (object) Unit.SubLane.SUBLANE_HIGH : (object) Unit.SubLane.SUBLANE_LOW);
      }
      else if (unitList[0].m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_LARGE)
      {
        if (unitList[0].m_unitDefinition.ID == "Tower" && this.player == unitList[0].player)
          this.NetworkCriticalPathStrict("InstantShiftSubLane", (object) Unit.SubLane.SUBLANE_HIGH);
        else
          this.NetworkCriticalPathStrict("InstantShiftSubLane", UnityEngine.Random.value <= 0.5 ? (object) Unit.SubLane.SUBLANE_HIGH : (object) Unit.SubLane.SUBLANE_LOW);
      }
      else if (this.player != unitList[0].player && !unitList[0].m_anim_bCombat)
        this.NetworkCriticalPathStrict("InstantShiftSubLane", (object) unitList[0].m_currentSubLane);
      else
        this.NetworkCriticalPathStrict("InstantShiftSubLane", (object) this.OtherSubLane(unitList[0].m_currentSubLane));
    }
  }

  /// <summary>
  /// Swaps HIGH and LOW. MID, and any other value, maps to MID.
  /// </summary>
  protected Unit.SubLane OtherSubLane(Unit.SubLane subLane)
  {
    if (subLane == Unit.SubLane.SUBLANE_LOW)
      return Unit.SubLane.SUBLANE_HIGH;
    return subLane == Unit.SubLane.SUBLANE_HIGH ? Unit.SubLane.SUBLANE_LOW : Unit.SubLane.SUBLANE_MID;
  }

  /// <summary>
  /// If this unit was the selected object, the abilities interface is closed without activating
  /// anything. The input listener is detached only if Start created it.
  /// </summary>
  private void OnDestroy()
  {
    if (ControllerBattlefield.Instance.selectedObject == this.gameObject)
      ControllerBattlefield.Instance.CloseAbilitiesInterfaceWithoutActivating();
    if (this.inputListener == null)
      return;
    this.inputListener.Detach();
  }
}
