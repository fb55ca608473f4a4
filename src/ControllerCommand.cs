/*
 * Runs faction command abilities for the battlefield: it spawns units at lane positions through
 * NetworkSyncer, applies damage, stuns and status effects to Unit objects, and plays the matching
 * visual and audio effects. In a multiplayer game, effect methods marked [RPC] are sent through
 * networkView to every machine; offline they are called directly. Some RPC methods only show
 * effects, while StormShard and the Deathstrike chain also apply damage on each machine that
 * receives them. Spawned effects are kept in the emitters and sprites lists, which Update prunes
 * every frame. Ork abilities scale with the caster's count of BuildingWeirdboyTower buildings.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Single scene-wide controller reached through Instance. Awake must have run, and in multiplayer
/// the NetworkView must have been attached, before any method that calls networkView.RPC is used.
/// </summary>
public class ControllerCommand: MonoBehaviour {

	/// <summary>
	/// Its transform position is where StartDeathstrikeMissileFX spawns the missile, so it must be
	/// assigned before a Deathstrike is triggered.
	/// </summary>
	public GameObject m_deathstrikeDummy;

	/// <summary>
	/// Particle effects started by CreateEmitter. UpdateEmitters destroys each one's GameObject
	/// once its ParticleSystem reports it is no longer alive.
	/// </summary>
	private List<ParticleSystem> emitters = new List<ParticleSystem>();
	/// <summary>
	/// Timed effects. Each SpriteFX counts down its own life, and UpdateEmitters destroys its
	/// GameObject once the life has run out.
	/// </summary>
	private List<SpriteFX> sprites = new List<SpriteFX>();
	
	public static ControllerCommand Instance { get; private set; }

	void Awake(){
		// A second instance destroys its own GameObject at once and returns, so the first instance
		// stays the one stored in Instance.
		if (Instance != null) {
			DestroyImmediate(gameObject);
			return;
		}
		
		Instance = this;

		// With no NetworkController, no network view is requested and the controller runs with
		// local calls only.
		if(NetworkController.Instance == null)
			return;
		
		if(NetworkController.Instance.InMultiplayerGame())
		{
			// We request a Network View ID for a ControllerCommand and make the other player create an empty one so that we can make RPC calls
			NetworkSyncer.Instance.RequestNetworkViewIDForObject(name, NetworkViewAllocated, EveryoneRetrievedNetworkView, false, false);
		}

	}

  /// <summary>
  /// Callback for the allocated view ID. It adds a NetworkView to this object and assigns the ID,
  /// and the networkView.RPC calls in this class go through that component.
  /// </summary>
  void NetworkViewAllocated(NetworkViewID retrievedNetworkViewID)
  {
      var networkView = this.gameObject.AddComponent<NetworkView>();
       networkView.viewID = retrievedNetworkViewID;      
  }

	void EveryoneRetrievedNetworkView()
	{
    
				
				
	}

	// Use this for initialization
	void Start () {
		
	}

	void Update()
	{
        // Runs the effect cleanup every frame, so timed sprites and finished particle systems are
        // destroyed without needing any other call.
        UpdateEmitters();
	}

	/// <summary>
	/// Spawns the bike unit at lane.sections[section], so section must be a valid index. The unit
	/// faces +x when orientation is positive and -x when it is negative, and shows the cost as a
	/// blue "-cost" message. This is the only spawn call that also drives the tutorial.
	/// </summary>
	public void CallRavenwing(LaneScript lane, int section, int cost, float orientation, PlayerData player)
	{
		Vector3 spawnPos = lane.sections[section];

        GameObject newUnitObject = NetworkSyncer.SpawnUnit(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabBikeUnitRef, spawnPos, Quaternion.LookRotation(new Vector3(orientation, 0.0f, 0.0f)), lane, player, null);
        Unit newUnit = newUnitObject.GetComponent<Unit>();
        newUnit.AddDisplayMessage("-" + cost, Color.blue);

        // Moves the bike tutorial on when it is waiting for this call.
        TutorialOnCallRavenwing();
	}

	/// <summary>
	/// Same flow as CallRavenwing but with the terminator prefab and no tutorial step.
	/// </summary>
	public void CallTerminator(LaneScript lane, int section, int cost, float orientation, PlayerData player)
	{
		Vector3 spawnPos = lane.sections[section];

        GameObject newUnitObject = NetworkSyncer.SpawnUnit(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabTerminatorMarineUnitRef, spawnPos, Quaternion.LookRotation(new Vector3(orientation, 0.0f, 0.0f)), lane, player, null);
		Unit newUnit = newUnitObject.GetComponent<Unit>();
		newUnit.AddDisplayMessage ("-" + cost, Color.blue);
	}

    public void CallDreadnought(LaneScript lane, int section, int cost, float orientation, PlayerData player)
    {
        Vector3 spawnPos = lane.sections[section];

        // Unlike the plain spawns, which pass null, this builds CardData with one upgrade in slot
        // 0 and hands it to SpawnUnit together with the prefab.
        Dictionary<int, CardDefinition> upgrades = new Dictionary<int, CardDefinition>();
        upgrades.Add(0, player.faction.GetCardDefinition("CardUpgradeFlamethrowerSpin"));
        CardData cardData = new CardData(player.faction.GetCardDefinition("CardDreadnought"), upgrades);

        GameObject newUnitObject = NetworkSyncer.SpawnUnit(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabDreadnoughtUnitRef, spawnPos, Quaternion.LookRotation(new Vector3(orientation, 0.0f, 0.0f)), lane, player, cardData);
        Unit newUnit = newUnitObject.GetComponent<Unit>();
        newUnit.AddDisplayMessage("-" + cost, Color.blue);
    }

    public void CallLibrarian(LaneScript lane, int section, int cost, float orientation, PlayerData player)
    {
        Vector3 spawnPos = lane.sections[section];

        // Three upgrades fill slots 0, 1 and 2 of the CardData passed to the spawned unit.
        Dictionary<int, CardDefinition> upgrades = new Dictionary<int, CardDefinition>();
        upgrades.Add(0, player.faction.GetCardDefinition("CardPrecognition"));
        upgrades.Add(1, player.faction.GetCardDefinition("CardDominate"));
        upgrades.Add(2, player.faction.GetCardDefinition("CardInferno"));
        CardData cardData = new CardData(player.faction.GetCardDefinition("CardLibrarian"), upgrades);

        GameObject newUnitObject = NetworkSyncer.SpawnUnit(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabLibrarianUnitRef, spawnPos, Quaternion.LookRotation(new Vector3(orientation, 0.0f, 0.0f)), lane, player, cardData);
        Unit newUnit = newUnitObject.GetComponent<Unit>();
        newUnit.AddDisplayMessage("-" + cost, Color.blue);
    }

    /// <summary>
    /// Advances the call-bike stage only when a resolve-bike tutorial is active and that stage is
    /// among the current stages. IndexOf returns -1 when the stage is absent, and in that case
    /// nothing happens.
    /// </summary>
    private void TutorialOnCallRavenwing()
    {
        if(TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE))
        {
            TutorialManager.BasicBuildingStages[] allActiveStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages >();
            if(allActiveStages.IndexOf<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_DA_CALL_BIKE) != -1)
            {
                TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_DA_CALL_BIKE);
            }
        }
    }

    /// <summary>
    /// Same check-then-advance pattern for the Ork frazzle tutorial. Frazzle calls it after the
    /// damage has been dealt.
    /// </summary>
    private void TutorialOnCallFrazzle()
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_ORK_FRAZZLE))
        {
            TutorialManager.BasicBuildingStages[] allActiveStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            if (allActiveStages.IndexOf<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_ORK_CALL_FRAZZLE) != -1)
            {
                TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_ORK_CALL_FRAZZLE);
            }
        }
    }

    public void CallBelial(LaneScript lane, int section, int cost, float orientation, PlayerData player)
    {
        Vector3 spawnPos = lane.sections[section];

        GameObject newUnitObject = NetworkSyncer.SpawnUnit(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabBelialUnitRef, spawnPos, Quaternion.LookRotation(new Vector3(orientation, 0.0f, 0.0f)), lane, player, null);
        Unit newUnit = newUnitObject.GetComponent<Unit>();
        newUnit.AddDisplayMessage("-" + cost, Color.blue);
    }

    /// <summary>
    /// Uses the Ork prefab set rather than the Dark Angels one.
    /// </summary>
    public void CallGhazghkull(LaneScript lane, int section, int cost, float orientation, PlayerData player)
    {
        Vector3 spawnPos = lane.sections[section];

        GameObject newUnitObject = NetworkSyncer.SpawnUnit(ControllerBattlefield.Instance.BattlefieldPrefabsOrks(player).PrefabGhazghkullUnitRef, spawnPos, Quaternion.LookRotation(new Vector3(orientation, 0.0f, 0.0f)), lane, player, null);
        Unit newUnit = newUnitObject.GetComponent<Unit>();
        newUnit.AddDisplayMessage("-" + cost, Color.blue);
    }

    //
    // DarkAngelsUnits
    //
    
    public void Tower(LaneScript lane, float orientation, PlayerData player)
    {
        // Spawns at the clicked point on the lane rather than at a section index, and shows no
        // cost message.
        NetworkSyncer.SpawnUnit(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabUnitTowerRef, lane.clickPosition, Quaternion.LookRotation(new Vector3(orientation, 0.0f, 0.0f)), lane, player, null);
	}

    public void Teleport(Unit u)
    {
        u.StartTeleport();
    }
    
    public void StasisGrenade(LaneScript lane, PlayerData player)
    {
        // Uses NetworkSyncer.Spawn rather than SpawnUnit, with no rotation, at the clicked point.
        NetworkSyncer.Spawn(ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabGrenadeStasisRef, lane.clickPosition, Quaternion.identity, lane, player);
    }

    public void ForTheEmperor(Unit u)
    {
        u.ForTheEmperor();
    }

    //
    // OrkUnits
    //
	public int GetTowers(PlayerData player)
	{
		// Counts the player's weirdboy towers. It returns 0 when there are none, and the Ork
		// abilities below scale from this number.
		int towers = 0;

		foreach (var lb in player.buildings) 
		{
            if (lb is BuildingWeirdboyTower)
			{
				towers++;
			}
		}
		return towers;
	}

	/// <summary>
	/// Draws a beam from each of the player's towers to pos and plays the beam sound on that tower.
	/// Nothing happens when the player has no towers.
	/// </summary>
	public void CreateTowerBeams(PlayerData player, Vector3 pos)
	{
		foreach (var lb in player.buildings) 
		{
			if(lb is BuildingWeirdboyTower )
			{
                BuildingWeirdboyTower towerBuilding = lb as BuildingWeirdboyTower;
                towerBuilding.CreateBeamTo(pos);
				// Temporary sound here
				AudioController.PlayEvent("WEA_ORK_WEIRDTOWER_BEAM", towerBuilding.gameObject);
			}
		}
	}

	public void Frazzle(Unit startUnit, PlayerData player)
	{
		int towers = GetTowers(player);

		// Damage dealt is 35 with 7% extra damage and 10% extra radius for each additional tower
		float damage = 35.0f;
		// The loop starts at c = 1, so the first tower adds nothing. With 3 towers, damage = 35 ×
		// 1.07² ≈ 40.07 and radius = 5 × 1.1² = 6.05. With 0 or 1 tower they stay 35 and 5.
		float radius = 5.0f;
		for(int c = 1; c < towers; c++)
		{
			damage *= 1.07f;
			radius *= 1.10f;
		}

		//	spikes is the amount of subsequent encounters the lightning will jump to different units
		int spikes = Mathf.Clamp(towers - 2, 0, 3);

		CreateTowerBeams(player, startUnit.gameObject.transform.position);

        // These flags are passed by ref through every recursive jump, so they record kills
        // anywhere in the chain.
        bool killedEnemy = false;
        bool killedOwn = false;

		FrazzleFromUnit(startUnit, spikes, damage, radius, ref killedEnemy, ref killedOwn);

        // The achievement needs at least one predicted kill on each side in a single cast. Sides
        // are judged against ControllerBattlefield.Instance.activePlayer.
        if(killedEnemy && killedOwn)
        {
            OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_ORKS_EADBANGER, 100);
        }

        TutorialOnCallFrazzle();
	}

	/// <summary>
	/// Recursive chain lightning. It plays the burst effect at the start unit, then hits every Unit
	/// found within radius of it, which includes the start unit itself. Walls and units inside a
	/// telekine dome are skipped. Each jump to another unit uses up one shared spike and recurses
	/// from that unit at half damage. Nothing stops a unit from being hit again by a later jump.
	/// </summary>
	private void FrazzleFromUnit(Unit startUnit, int spikes, float damage, float radius, ref bool killedEnemy, ref bool killedOwn)
	{
		if (spikes < 0) 
		{
			return;
		}

		Vector3 startPos = startUnit.gameObject.transform.position;

		// RPCMode.All also runs the effect on this machine, so the local call in the else branch
		// is only for offline play.
		if (NetworkController.Instance.InMultiplayerGame()) 
		{
			networkView.RPC("FrazzleEffects", RPCMode.All, startPos);
		} 
		else 
		{
			FrazzleEffects(startPos);
		}

		Collider[] colliders = Physics.OverlapSphere(startUnit.gameObject.transform.position, radius);
		foreach (Collider collider in colliders) 
		{ 
			// Colliders without a Unit component are ignored entirely, and they get no zap either.
			if(collider.gameObject.GetComponent<Unit>() != null)
			{
				Unit u = collider.gameObject.GetComponent<Unit>();

				if(!u.InisideTelekineDome() && u.m_unitDefinition.ID != "Wall")
				{
					// This predicts a kill before the damage is applied. A unit with 35 health
					// taking 35 damage ends at exactly 0 and is not counted, because the test is
					// strictly below zero.
					if(u.currentHealth - (int)damage < 0)
					{
                        killedEnemy |= u.player != ControllerBattlefield.Instance.activePlayer;
                        killedOwn |= u.player == ControllerBattlefield.Instance.activePlayer;
					}
					// The cast truncates the damage, so 40.07 deals 40.
					u.InflictDamage((int)damage);
					u.Stun(10.0f);
					// spikes is decremented before the recursion and is shared with the rest of
					// this loop, so each jump leaves fewer jumps for later units in the same
					// sphere. A 40.07 hit jumps on at 20.03, which is dealt as 20.
					if(u != startUnit && spikes > 0)
					{

						// subsequent hits deal 50% damage
						spikes--;
						FrazzleFromUnit(u, spikes, damage * 0.5f, radius, ref killedEnemy, ref killedOwn);
					}
				}

				// This sits outside the damage check, so walls and units inside a dome still get a
				// visual zap without taking damage.
				if (u != startUnit) 
				{
					if (NetworkController.Instance.InMultiplayerGame()) 
					{
						networkView.RPC("FrazzleShortZap", RPCMode.All, startPos, u.gameObject.transform.position);
					} 
					else 
					{
						FrazzleShortZap(startPos, u.gameObject.transform.position);
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds a rotation tilted 90 degrees about x, with its yaw set to the signed angle between
	/// (0,0,-1) and the direction to the target as computed by Utilities.SignedAngleBetween.
	/// </summary>
	[RPC]
    private void FrazzleShortZap(Vector3 startPos, Vector3 endPos)
    {
	    Quaternion rot = new Quaternion();
	    Vector3 eulers = rot.eulerAngles;
	    Vector3 dir = (endPos-startPos).normalized;
	    Vector3 up = new Vector3(0.0f, 0.0f, -1.0f);
	    eulers.x = 90.0f; 
	    eulers.y = Utilities.SignedAngleBetween(up, dir, new Vector3(0.0f, 1.0f, 0.0f));
	    eulers.z = 0.0f;
	    rot.eulerAngles = eulers;

		GameObject fxPrefab = (GameObject) Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsOrks(null).PrefabFrazzle_ZapFXRef.m_asset, startPos, rot);

		// Stretches the effect along its z axis to the distance between the two points. Targets 6
		// units apart give a z scale of 6.
		fxPrefab.transform.localScale = new Vector3(fxPrefab.transform.localScale.x, fxPrefab.transform.localScale.y, (endPos-startPos).magnitude);

        AudioController.PlayEvent("WEA_ORK_WEIRDTOWER_FRAZ_SML_HIT"); 
		// After 2.6 seconds the SpriteFX hides its renderer, and the next UpdateEmitters pass
		// destroys the object.
		sprites.Add(new SpriteFX(2.6f,fxPrefab));
	}

	[RPC]
    private void FrazzleEffects(Vector3 startPos)
    {
        Quaternion rot = new Quaternion();
        Vector3 eulers = rot.eulerAngles;

        eulers.x = 90.0f; 
        eulers.y = 0.0f;
        eulers.z = 0.0f;
        rot.eulerAngles = eulers;
		
		// Shared burst effect used by both Frazzle and Zzap. It lives for 2.6 seconds through the
		// sprites list.
		GameObject fxPrefab = (GameObject) Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsOrks(null).PrefabFrazzleFXRef.m_asset, startPos, rot);

        AudioController.PlayEvent("WEA_ORK_WEIRDTOWER_FRAZ_HIT");
        sprites.Add(new SpriteFX(2.6f,fxPrefab));
	}

	/// <summary>
	/// The tower beams are drawn even when the target is inside a telekine dome. Only the effect
	/// and the unit's SquigYa call are blocked by the dome. The flag passed is true only with
	/// exactly five towers.
	/// </summary>
	public void SquigYa(Unit u, float orientation, PlayerData player)
	{
		CreateTowerBeams(player, u.gameObject.transform.position);

		if(!u.InisideTelekineDome())
		{
			if (NetworkController.Instance.InMultiplayerGame())
			{
				networkView.RPC("SquigEffects", RPCMode.All, u.gameObject.transform.position);
			} 
			else 
			{
				SquigEffects(u.gameObject.transform.position);
			}

			u.SquigYa(GetTowers(player) == 5);
		}
	}

	public void Warpath(Unit u, PlayerData player)
	{
		CreateTowerBeams(player, u.gameObject.transform.position);
		// Example: 3 towers give 12.5 + 7.5 = 20, and no towers give 12.5.
		u.Warpath(12.5f + 2.5f * GetTowers(player));
	}

	[RPC]
    private void SquigEffects(Vector3 position)
    {
		// Uses CreateEmitter, so this effect's lifetime follows its ParticleSystem rather than a
		// sprite timer. It is shown at half scale.
		GameObject go = CreateEmitter(position, (GameObject) ControllerBattlefield.Instance.BattlefieldPrefabsOrks(null).PrefabSquigYaRef.m_asset);
		go.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
	}

	public void Zzap(LaneScript lane, float orientation, PlayerData player)
	{
		int towers = GetTowers(player);

		// Damage dealt is 40 with 15% extra damage for each additional tower
		float damage = 40.0f;
		// Example: 3 towers give 40 × 1.15² ≈ 52.9, which is dealt as 52.
		for(int c = 1; c < towers; c++)
		{
			damage *= 1.15f;
		}

		Vector3 startPos;

		// The burst starts one unit inside the caster's own end of the lane. Index 7 is used as
		// the right-hand end, so lanes need at least eight sections.
		if(player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT)
		{
			startPos = lane.sections[0] + new Vector3(1.0f, 0.0f, 0.0f);
		}
		else
		{
			startPos = lane.sections[7] - new Vector3(1.0f, 0.0f, 0.0f);
		}

		CreateTowerBeams(player, startPos);

		if (NetworkController.Instance.InMultiplayerGame()) 
		{
			networkView.RPC("FrazzleEffects", RPCMode.All, startPos);
		} 
		else 
		{
			FrazzleEffects(startPos);
		}

		Vector3 dir = new Vector3(orientation,0.0f,0.0f);

		Vector3 fxPos = lane.sections[0];
		// A negative orientation places the streak effect at the last section; otherwise it is
		// placed at the first section.
		if(dir.x < 0.0f)
		{
			fxPos = lane.sections[lane.sections.Length - 1];		
		}

		if (NetworkController.Instance.InMultiplayerGame()) 
		{
			networkView.RPC("ZzapEffects", RPCMode.All, fxPos, dir);
		} 
		else 
		{
			ZzapEffects(fxPos, dir);
		}

		// Two parallel rays, 1 up and 1 to either side in z, start 4 units before section 0 and
		// run 50 units along +x. They sweep the lane whatever the caster's side, and they hit
		// units of both players.
		RaycastHit[] hits1 = Physics.RaycastAll(lane.sections[0] + new Vector3(-4, 1, 1), new Vector3(1, 0, 0), 50);
		RaycastHit[] hits2 = Physics.RaycastAll(lane.sections[0] + new Vector3(-4, 1,-1), new Vector3(1, 0, 0), 50);
				
		// Gathering units first and checking Contains means a unit struck by both rays is damaged
		// only once.
		List<Unit> impaledUnits = new List<Unit>();
		
		for(int i = 0; i < hits1.Length; i++)
		{
			Unit hitUnit = hits1[i].collider.gameObject.GetComponentInChildren<Unit>();
			
			if(hitUnit != null && hitUnit.m_unitDefinition.ID != "Wall" && !impaledUnits.Contains(hitUnit) && !hitUnit.InisideTelekineDome() )
			{
				impaledUnits.Add(hitUnit);
				
			}
		}
		for(int i = 0; i < hits2.Length; i++)
		{			
			Unit hitUnit = hits2[i].collider.gameObject.GetComponentInChildren<Unit>();
			
			if(hitUnit != null && hitUnit.m_unitDefinition.ID != "Wall" && !impaledUnits.Contains(hitUnit) && !hitUnit.InisideTelekineDome() )
			{
				impaledUnits.Add(hitUnit);
				
			}
		}
		// Zzap deals damage only. Unlike Frazzle, it applies no stun.
		foreach (Unit u in impaledUnits) 
		{
			u.InflictDamage((int)damage);
		}

 	}

	[RPC]
    private void ZzapEffects(Vector3 startPos, Vector3 laneDir)
    {
		Quaternion rot = new Quaternion();
		Vector3 eulers = rot.eulerAngles;
		
		eulers.x = laneDir.x > 0.0f ? 90.0f : 90.0f; 
		eulers.y = 0.0f;
		eulers.z = laneDir.x > 0.0f ? 90.0f : -90.0f;
		rot.eulerAngles = eulers;
		
		// The effect is offset one unit against the lane direction and 0.4 up. Its z rotation is
		// +90 or -90 depending on the direction.
		GameObject fxPrefab = (GameObject) Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsOrks(null).PrefabZzapFXRef.m_asset, startPos + new Vector3(-1 * laneDir.x,0.4f,0.0f), rot);	
		
        AudioController.PlayEvent("WEA_ORK_ZZAP");
		sprites.Add(new SpriteFX(1.6f, fxPrefab));
	}

    /// <summary>
    /// Returns the first building whose type is the weirdboy tower in ControllerBattlefield's list
    /// for the player, or null if there is none.
    /// </summary>
    private Building GetWeirdBoyTower(PlayerData player)
    {
        List<Building> allBuildings = ControllerBattlefield.Instance.GetPlayerBuildings(player);

		foreach (Building building in allBuildings) 
		{
            if (building.type == Building.BuildingType.O_WEIRDBOY_TOWER)
            {
				return building;
			}
		}

        return null;
	}

	public void Waaagh(PlayerData player)
	{
		// The int Random.Range excludes its upper bound, so this picks one tower index from 0 to
		// towers - 1. With no towers the loop below matches nothing and the ability does nothing.
		int randomTower = Random.Range(0, GetTowers(player));
		int c = 0;
        // c counts only towers, in the same order GetTowers walks them. Example with 3 towers and
        // a pick of 1: tower 0 spawns an ork, tower 1 boosts all the player's units, and tower 2
        // spawns an ork.
        foreach (Building building in player.buildings)
        {
            if (building is BuildingWeirdboyTower)
            {
				if(c == randomTower)
				{
					List<Unit> allUnits = ControllerBattlefield.Instance.GetPlayerUnits(player);

					foreach( Unit u in allUnits)
					{
						// The agility boost lasts 5 seconds and goes to every unit the player
						// owns.
						u.AddStatusEffect(new StatusEffectData(StatusEffect.StatusEffectType.EFFECT_AGILITY_BOOST, 5.0f, false, 0));
					}

					if (NetworkController.Instance.InMultiplayerGame()) 
					{
						networkView.RPC("WaaaghEffects", RPCMode.All, building.gameObject.transform.position);
					} 
					else 
					{
						WaaaghEffects(building.gameObject.transform.position);
					}
				}
				else
				{
	                Vector3 startPos;
	                float orientation;
					// The spawn end comes from the tower owner's side and the tower's own lane,
					// while the spawned ork is given to player.
					if(building.player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT)
					{
						startPos = building.lane.sections[0];
						orientation = 1.0f;
					}
					else
					{
						startPos = building.lane.sections[7];
						orientation = -1.0f;
					}
                    
                    NetworkSyncer.SpawnUnit(ControllerBattlefield.Instance.BattlefieldPrefabsOrks(building.player).PrefabUnitOrkRef, startPos, Quaternion.LookRotation(new Vector3(orientation, 0.0f, 0.0f)), building.lane, player, null);
				}
                c++;
            }
        }
	}
	
	[RPC]
    private void WaaaghEffects(Vector3 startPos)
    {
		Quaternion rot = new Quaternion();
		Vector3 eulers = rot.eulerAngles;
		
		eulers.x = 90.0f; 
		eulers.y = 0.0f;
		eulers.z = 0.0f;
		rot.eulerAngles = eulers;

		GameObject fxPrefab = (GameObject) Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsOrks(null).PrefabWeirdWaaghFXRef.m_asset, startPos, rot);
		
		AudioController.PlayEvent("WEA_ORK_WAAAGH");
		sprites.Add(new SpriteFX(2.6f,fxPrefab));
	}
	
	public void Prophet(PlayerData player)
	{
		// Applies the change to the local PlayerData. In multiplayer, RPCMode.Others makes each
		// other machine apply the same change to its m_remotePlayer.
		player.AddAdrenaline(100.0f);
        player.ResetCommandsTime();
		if (NetworkController.Instance.InMultiplayerGame()) 
		{
			networkView.RPC("ProphetOnRemoteMachine", RPCMode.Others);
		} 
	}
	
	[RPC]
    private void ProphetOnRemoteMachine()
    {
		ControllerBattlefield.Instance.m_remotePlayer.AddAdrenaline(100.0f);
		ControllerBattlefield.Instance.m_remotePlayer.ResetCommandsTime();
	}

    //
    // ImperialGuardUnits
    //

    public void CallLemanRuss(LaneScript lane, int section, int cost, float orientation, PlayerData player)
    {
        // Same spawn-and-cost-message flow, using the Imperial Guard prefab set.
        Vector3 spawnPos = lane.sections[section];

        GameObject russObject = NetworkSyncer.SpawnUnit(ControllerBattlefield.Instance.BattlefieldPrefabsImpG(player).PrefabLemanRussUnitRef, spawnPos, Quaternion.LookRotation(new Vector3(orientation, 0.0f, 0.0f)), lane, player, null);
        Unit russUnit = russObject.GetComponent<Unit>();
        russUnit.AddDisplayMessage("-" + cost, Color.blue);
    }

	public void CallStormShard(LaneScript lane, PlayerData player)
    {
        // The section comes from the click on the chosen lane. The effect then uses that section
        // on lanes[0] and lanes[2], so at least three lanes are needed.
        int section = lane.GetSection(lane.clickPosition);
        Vector3 startPoint = ControllerBattlefield.Instance.lanes[0].sections[section]; 
		
		if (NetworkController.Instance.InMultiplayerGame()) 
		{
			// The damage is applied inside the RPC, so with RPCMode.All it runs on every machine
			// as well as this one.
			networkView.RPC("StormShard", RPCMode.All, startPoint, ControllerBattlefield.Instance.lanes[2].sections[section]);
		} 
		else 
		{
			StormShard(startPoint, ControllerBattlefield.Instance.lanes[2].sections[section]);
		}
    }

	[RPC]
    private void StormShard(Vector3 startPoint, Vector3 fxStartPos)
    {
		// The scan starts 1 up and 4 back in z from the lane-0 section, then sweeps 24 units in +z
		// across the lanes.
		Vector3 scanStart = startPoint + new Vector3(0, 1, -4);
        // scan for units with a sphere cast across the lanes
        RaycastHit[] hits = Physics.SphereCastAll(scanStart, 4.5f, new Vector3(0, 0, 1), 24.0f);

        // Holds units already hit, so the overlap pass below does not damage a unit a second time.
        List<Unit> units = new List<Unit>();

        for (int i = 0; i < hits.Length; i++)
        {
            Unit unit = hits[i].collider.gameObject.GetComponentInChildren<Unit>();

            if (unit != null && unit.m_unitDefinition.ID != "Wall")
            {
                unit.DecreaseArmoredHealth(0.2f, 125.0f);
                units.Add(unit);
            }
        }

		// Unity's sphere casts do not report colliders already overlapping the sphere at its
		// start, so six overlap checks follow the same path. With a 4.5 step their centres sit at
		// z offsets -4, 0.5, 5, 9.5, 14 and 18.5 from the start point.
		Vector3 scanCheck = scanStart;
        for (int i = 0; i < 6; i++)
        {
			Collider[] colliders = Physics.OverlapSphere(scanCheck, 4.5f);

			foreach (Collider collider in colliders) 
			{ 
				Unit u = collider.gameObject.GetComponentInChildren<Unit>();
				
				if(u != null && u.m_unitDefinition.ID != "Wall" && !units.Contains(u))
				{
                    u.DecreaseArmoredHealth(0.2f, 125.0f);
                    units.Add(u);
				}
			}

			scanCheck.z += 4.5f;
        }
        units.Clear();
		
        GameObject stormShardPrefab = (GameObject)ControllerBattlefield.Instance.BattlefieldPrefabsImpG(null).PrefabStormShardRef.m_asset;

		// Spawned at the lane-2 position with the prefab's own rotation, and kept for 2.2 seconds.
		GameObject fxPrefab = (GameObject) Instantiate(stormShardPrefab, fxStartPos, stormShardPrefab.transform.rotation);

        AudioController.PlayEvent("WEA_IG_STORMSHARD");
        sprites.Add(new SpriteFX(2.2f, fxPrefab));
	}

    public void HumanWave(PlayerData player)
    {
        // Spawns two guardsmen per lane at the player's own end, using sections[7] for the right
        // side, so lanes need at least eight sections.
        foreach (LaneScript lane in ControllerBattlefield.Instance.lanes)
		{
        Vector3 startPos;
        float orientation;
			
			if(player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT)
			{
				startPos = lane.sections[0];
				orientation = 1.0f;
			}
			else
			{
				startPos = lane.sections[7];
				orientation = -1.0f;
			}

			NetworkSyncer.SpawnUnit(ControllerBattlefield.Instance.BattlefieldPrefabsImpG(player).PrefabGuardsmanUnitRef, startPos, Quaternion.LookRotation(new Vector3(orientation, 0.0f, 0.0f)), lane, player, null);
			NetworkSyncer.SpawnUnit(ControllerBattlefield.Instance.BattlefieldPrefabsImpG(player).PrefabGuardsmanUnitRef, startPos, Quaternion.LookRotation(new Vector3(orientation, 0.0f, 0.0f)), lane, player, null);
		}
        AudioController.PlayEvent("WEA_IG_HUMANWAVE");
    }

    public void SignOfTheEmperor(PlayerData player)
    {        
        List<Unit> allUnits = ControllerBattlefield.Instance.GetPlayerUnits(player);
        
        foreach (Unit u in allUnits)
        {
            // Wall and Aegis units are left out. Every other unit the player owns gets a 20-second
            // aura, an effect at its head node and a temporary morale buff.
            if(u.m_unitDefinition.ID != "Wall" && u.m_unitDefinition.ID != "Aegis")
            {
                u.AddStatusEffect(new StatusEffectData(StatusEffect.StatusEffectType.EFFECT_GUARDSMAN_AURA, 20.0f, false, 100));
                u.InternalSpawnEffectAtDummy("Imperial_Fist;Head_FX_Node", true);

				u.AddTemporaryMoraleBuff(150, null, 100.0f);
            }    
        }
    }

    public void DeathstrikeMissile(PlayerData player)
    {
        if (NetworkController.Instance.InMultiplayerGame())
        {
            // The whole Deathstrike sequence, damage included, starts through this RPC on every
            // machine.
            networkView.RPC("StartDeathstrikeMissileFX", RPCMode.All);
        }
        else
        {
            StartDeathstrikeMissileFX();
        }
    }

    [RPC]
    private void StartDeathstrikeMissileFX()
    {
        // Invoke runs on scaled time, so this final full-map damage is pushed back by the
        // slow-motion that follows.
        Invoke("DeathStrikeDamage", 5.0f);

        GameObject missilePrefab = (GameObject)ControllerBattlefield.Instance.BattlefieldPrefabsImpG(null).PrefabDeathStrikeMissileRef.m_asset;
        GameObject fxPrefab = (GameObject)Instantiate(missilePrefab, m_deathstrikeDummy.transform.position, missilePrefab.transform.rotation);
        Destroy(fxPrefab, 10.0f); // just incase anything goes wrong, we want to double cleanup.
        // The missile moves 40 units along z over 0.57 seconds.
        iTween.MoveAdd(fxPrefab, new Vector3(0.0f, 0.0f, 40.0f), 0.57f);

        Invoke("StartSlomo", 0.05f);
    }
    
    private void StartSlomo()
    {
        // At a time scale of 0.02, the 0.04-second Invoke below lasts about 2 real seconds.
        Time.timeScale = 0.02f;
        Invoke("StopSlomo", 0.04f);
    }
    
    private void StopSlomo()
    {
        // Restores the fast-forward speed of 2 if it was active; otherwise normal speed.
        if (ControllerBattlefield.Instance.m_bIsFastForward)
        {
            Time.timeScale = 2.0f;
        }
        else
        {
            Time.timeScale = 1.0f;
        }

        // Starts the blast smoke, then damages within 4.5 of the origin. It then widens to 10
        // after 1.8 seconds and fades to white after 4.7 seconds, just before the unlimited damage
        // at 5 seconds.
        DeathstrikeMissileFX();
        InitialDeathstrikeDamage();
        Invoke("ExpandedDeathstrikeDamage", 1.8f);
        Invoke("DeathStrikeWhiteout", 4.7f);
    }

    private void DeathstrikeMissileFX()
    {
        GameObject effectPrefab = (GameObject)ControllerBattlefield.Instance.BattlefieldPrefabsImpG(null).PrefabDeathStrikeEffectRef.m_asset;
        // Placed just above the world origin, which is the point the damage distances are measured
        // from. It lives for 20 seconds.
        GameObject smokeFx = (GameObject)Instantiate(effectPrefab, new Vector3(0.0f,1.0f,0.0f), effectPrefab.transform.rotation);
        sprites.Add(new SpriteFX(20.0f, smokeFx));
    }

    private void InitialDeathstrikeDamage()
    {
        DeathStrikeDamage(4.5f);
    }

    private void ExpandedDeathstrikeDamage()
    {
        DeathStrikeDamage(10.0f);
    }

    /// <summary>
    /// Parameterless overload so Invoke can call it by name. A distance of -1 removes the range
    /// limit.
    /// </summary>
    private void DeathStrikeDamage()
    {
        DeathStrikeDamage(-1.0f);
    }

    /// <summary>
    /// Distance is the length of each unit's world position, so it is measured from the origin and
    /// includes y. A unit at (3,0,3) has magnitude 4.24 and is hit by the 4.5 pass. Units of both
    /// players are affected, including the caster's.
    /// </summary>
    private void DeathStrikeDamage(float distance)
    {
        string[] heroes = new string[] {"Ghazghkull","Belial","Trukk","Dreadnought","LemanRuss"};

        List<Unit> allUnits = ControllerBattlefield.Instance.GetPlayerUnits(ControllerBattlefield.Instance.activePlayer);
        foreach (Unit u in allUnits)
        {
            // either no distance limit or smaller diag than suppied distance
            if (u.gameObject.transform.position.magnitude < distance || distance < 0.0f)
            {
                // Units not in the heroes list take the 100000 values; listed heroes take the
                // smaller 0.90 and 50.
                if (System.Array.IndexOf(heroes, u.m_unitDefinition.ID) == -1)
                {
                    u.DecreaseArmoredHealth(100000.0f, 100000.0f);
                    continue;
                }

                u.DecreaseArmoredHealth(0.90f, 50.0f);
            }
        }

        allUnits = ControllerBattlefield.Instance.GetPlayerUnits(ControllerBattlefield.Instance.notActivePlayer);
        foreach (Unit u in allUnits)
        {
            if (u.gameObject.transform.position.magnitude < distance || distance < 0.0f)
            {
                if (System.Array.IndexOf(heroes, u.m_unitDefinition.ID) == -1)
                {
                    u.DecreaseArmoredHealth(100000.0f, 100000.0f);
                    continue;
                }

                u.DecreaseArmoredHealth(0.90f, 50.0f);
            }
        }
    }

    private void DeathStrikeWhiteout()
    {
        ControllerBattlefield.Instance.interfaceController.cutsceneFade.StartFade(new Color(1.0f, 1.0f, 1.0f), 0.2f, 2.0f);
    }

    private GameObject CreateEmitter(Vector3 pos, GameObject emitterPrefab)
	{
		GameObject go = (GameObject) Instantiate(emitterPrefab, pos, emitterPrefab.transform.rotation);
		// Parenting to this controller means destroying the controller also destroys the effect.
		go.transform.parent = gameObject.transform;
		
		ParticleSystem emitter = go.GetComponent<ParticleSystem>();
		
		// A prefab with no ParticleSystem at its root is not tracked, so UpdateEmitters never
		// removes it.
		if (emitter != null)
		{
			emitters.Add(emitter);
			emitter.Play();
		}

        return go;
	}

    private void UpdateEmitters()
	{
		// The index advances only when an entry is kept, so removing during the walk never skips
		// the next entry.
		int i = 0;
		while (i < emitters.Count) 
		{
			if (!emitters[i].IsAlive())
			{
				GameObject go = emitters[i].gameObject;
				emitters.RemoveAt(i);
				Destroy(go);
			}
			else i++;
		}

		i = 0;
		while (i < sprites.Count) 
		{
			// A sprite whose life runs out during its Update keeps its object until the next
			// frame's pass destroys it.
			if (!sprites[i].IsAlive())
			{
				GameObject go = sprites[i].m_gameObject;
				sprites.RemoveAt(i);
				Destroy(go);
			}
			else 
			{
				sprites[i].Update();
				i++;
			}
		}
	}

	/// <summary>
	/// Timer wrapper for an effect object. It hides the first SpriteRenderer found in the object or
	/// its children when the time runs out.
	/// </summary>
	private class SpriteFX
	{
		public float m_life;
		public SpriteRenderer m_renderer;
		public GameObject m_gameObject;

		public SpriteFX(float life, GameObject gameObj)	{
			m_gameObject = gameObj;
			m_renderer = gameObj.GetComponentInChildren<SpriteRenderer>();
			m_life = life;
		}

		public void Update()
		{
			m_life -= Time.deltaTime;
			// Once the time has run out, life is pinned to -1 and the renderer is hidden. A
			// missing renderer is tolerated.
			if (m_life < 0.0) {
				m_life = -1.0f;
				if(m_renderer != null)
				{
					m_renderer.enabled = false;
				}
			}
		}

		public bool IsAlive()
		{
			// Strictly greater than zero, so a life of exactly 0 already counts as expired.
			return m_life > 0.0f;
		}
	}
}
