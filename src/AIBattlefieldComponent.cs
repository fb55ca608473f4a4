/*
 * Drives an AI player's battlefield decisions each frame. A countdown periodically runs unit
 * abilities. Whenever the controller is ready, or a Frazzle tutorial stage forces it, the code
 * tries one action in priority order: a faction command, then a combination of two cards, then a
 * card deployment. If all of these fail it sells the first card for half its price. Tutorial
 * stages replace deployment with scripted spawns. Lanes are scored through five-entry arrays from
 * the solver methods, and each successful action adds a random delay to the shared ControllerAI.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIBattlefieldComponent
{
	/// <summary>
	/// Countdown in seconds before abilities are tried again. It is reset to MIN_ABILITY_INTERVAL
	/// after an ability fires and to 0 otherwise, so abilities are retried every frame until one
	/// fires.
	/// </summary>
	private float m_abilitiesTimer = 0.0f;

	private const float MIN_ABILITY_INTERVAL = 2.0f;

	private ControllerAI AI;

	/// <summary>
	/// Time.time of each command's last use. A command is eligible only when Time.time minus its
	/// stamp exceeds its cooldown: Frazzle 20 s, Zzap 30 s, SquigYa 80 s, Waaagh 90 s. Because they
	/// start at 0, a command first becomes eligible once Time.time itself passes that cooldown.
	/// </summary>
	private float frazzleTimer = 0.0f;
	private float zzapTimer=0.0f;
	private	float squiggTimer=0.0f;
	private	float waaghTimer=0.0f;

	public AIBattlefieldComponent(ControllerAI _AI)
	{
		AI = _AI;

		// We need to reset the timer for this, as it's awkward to do on a tutorial restart
		frazzleTimer = 0.0f;
		zzapTimer = 0.0f;
		squiggTimer = 0.0f;
	}

	public void Update()
	{
		// True only while the Frazzle tutorial is at BBS_WAIT_FRAZZLE_READY. It lets the decision
		// block run even when AI.bReady is false, and it routes deployment to
		// ProcessFrazzleTutorialAI.
		bool forceFrazzleTutorialAI = false;
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_ORK_FRAZZLE }))
		{
			TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
			if (System.Array.IndexOf(stages, TutorialManager.BasicBuildingStages.BBS_WAIT_FRAZZLE_READY) != -1)
			{
				forceFrazzleTutorialAI = true;
			}
		}

		// The ability countdown runs on every frame, independently of bReady. For example, an
		// ability firing at t = 10 s means none is tried before about t = 12 s.
		m_abilitiesTimer -= Time.deltaTime;
		if (m_abilitiesTimer < 0.0f)
		{
			if (UpdateAbilities())
			{
				m_abilitiesTimer = MIN_ABILITY_INTERVAL;
			}
			else
			{
				m_abilitiesTimer = 0.0f;
			}
		}

		if (AI.bReady || forceFrazzleTutorialAI)
		{
			// If AI-Controlled player is currently a tutorial, restrict the available commands to certain options..
			// Force AI-player commands to specific versions for tutorials
			bool isCurrentlyInCommandsTutorial =
				TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[]
			{
				TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING,
				TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
				TutorialManager.TutorialType.TT_DA_GRENADE,
				TutorialManager.TutorialType.TT_IG_AEGIS,
				TutorialManager.TutorialType.TT_IG_EMPEROR,
				TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
				TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
				TutorialManager.TutorialType.TT_ORK_GRETCHIN,
				TutorialManager.TutorialType.TT_ORK_FRAZZLE,
				TutorialManager.TutorialType.TT_ORK_COMBINE,
				TutorialManager.TutorialType.TT_ORK_GRENADE
			});
			// During any of the listed tutorials, commands are skipped entirely. The loop below
			// stops at the first command that activates, and only commands whose currentTime is
			// exactly 0 are considered.
			List<Command> availableCommands = ControllerBattlefield.Instance.GetAI().faction.GetAvailableCommands(AI.player);
			bool bManagedToActivateCommand = false;
			if (availableCommands.Count > 0 && !isCurrentlyInCommandsTutorial)
			{
				for (int c = 0; c < availableCommands.Count && !bManagedToActivateCommand; c++)
				{
					Command comm = availableCommands[c];
					ButtonCommand btnComm = ButtonCommand.GetBtnCommand(comm);
					if (btnComm != null && comm != null && (comm.currentTime == 0.0f))
					{
						if (btnComm.CommandID == "DA_CMD_Ravenwing" ||
							btnComm.CommandID == "DA_CMD_StasisGrenade" ||
							btnComm.CommandID == "O_CMD_Ghazghkull")
						{
							// Random.Range with int arguments excludes the maximum, so this picks
							// lane 0 to 4. If the active player, whose units this code treats as
							// enemies, has no units there, the command waits for a later frame.
							int laneToActivateOn = UnityEngine.Random.Range(0, 5);

							LaneScript lane = ControllerBattlefield.Instance.lanes[laneToActivateOn];
							if (lane.AnyUnitsOnLane(ControllerBattlefield.Instance.activePlayer))
							{
								btnComm.SynchCommandRefForAI();
								btnComm.SelectCommandAsAI();
								lane.SetClickPosition(lane.sections[0]);
								btnComm.Activate<LaneScript>(lane);
								bManagedToActivateCommand = true;
								AI.AddDelay(UnityEngine.Random.Range(0.5f, 2.0f));
							}
						}
						else if (btnComm.CommandID == "O_CMD_Zzap" && Time.time - this.zzapTimer>30.0f)
						{
							// Prefers a lane with enemy units and no AI units. Outside hard-core
							// mode, it falls back to any lane with enemy units.
							LaneScript lane = FindLaneWithEnemyUnitsOn (true);
							if (lane == null && !Game.Instance.fileController.preferences.hardCoreModeEnabled) {
								lane = FindLaneWithEnemyUnitsOn (false);
							}
							if (lane != null)
							{
								btnComm.SynchCommandRefForAI();
								btnComm.SelectCommandAsAI();
								lane.SetClickPosition(lane.sections[0]);
								btnComm.Activate<LaneScript>(lane);
								// The cooldown stamp is set only when the command actually fires,
								// so a failed search does not restart the 30 s wait.
								this.zzapTimer = Time.time;
								bManagedToActivateCommand = true;
								AI.AddDelay(UnityEngine.Random.Range(0.5f, 2.0f));
							}
						}
						else if (btnComm.CommandID == "O_CMD_Frazzle" && Time.time - this.frazzleTimer > 20.0f)
						{
							Unit unit = FindFrazzleTarget();
							if (unit != null)
							{
								btnComm.SynchCommandRefForAI();
								btnComm.SelectCommandAsAI();
								btnComm.Activate<Unit>(unit);
								this.frazzleTimer = Time.time;
								bManagedToActivateCommand = true;
								AI.AddDelay(UnityEngine.Random.Range(0.5f, 2.0f));
							}
						}
						else if (btnComm.CommandID == "DA_CMD_ForTheEmperor")
						{
							// Only used when the enemy has more than 3 non-wall units. The target
							// is the AI's own non-wall unit with the lowest current health.
							List<Unit> units = ControllerBattlefield.Instance.GetPlayerUnits(ControllerBattlefield.Instance.activePlayer);
							if (CountUnits(units, false) > 3)
							{
								Unit unit = FindForTheLionTarget();
								if (unit != null)
								{
									btnComm.SynchCommandRefForAI();
									btnComm.SelectCommandAsAI();
									btnComm.Activate<Unit>(unit);
									bManagedToActivateCommand = true;
									AI.AddDelay(UnityEngine.Random.Range(0.5f, 2.0f));
								}
							}
						}
						else if (btnComm.CommandID == "O_CMD_SquigYa" && Time.time - this.squiggTimer > 80.0f)
						{
							Unit unit = FindSquigYaTarget();
							if (unit != null)
							{
								btnComm.SynchCommandRefForAI();
								btnComm.SelectCommandAsAI();
								btnComm.Activate<Unit>(unit);
								this.squiggTimer = Time.time;
								bManagedToActivateCommand = true;
								AI.AddDelay(UnityEngine.Random.Range(0.5f, 2.0f));
							}
						}
						else if (btnComm.CommandID == "O_CMD_Waaagh" && Time.time - this.waaghTimer > 90.0f)
						{
							btnComm.SynchCommandRefForAI();
							btnComm.SelectCommandAsAI();
							bManagedToActivateCommand = true;
							AI.AddDelay(UnityEngine.Random.Range(0.5f, 2.0f));
						}
						else if (btnComm.CommandID == "O_CMD_Prophet")
						{
							// Prophet is chosen only when more than 3 commands have resource but
							// no charge. It uses a much shorter delay than the other commands.
							if (ControllerBattlefield.Instance.GetAI().faction.GetNumCommandsWithResourceButNotCharge(AI.player) > 3)
							{
								btnComm.SynchCommandRefForAI();
								btnComm.SelectCommandAsAI();
								bManagedToActivateCommand = true;
								AI.AddDelay(UnityEngine.Random.Range(0.25f, 0.35f));
							}
						}
					}
				}
			}

			// Attempt to Fuse first
			bool bManagedToCombine = false;
			if (!bManagedToActivateCommand)
			{
				// Tries ordered pairs of distinct cards, and the first pair whose CanCombine holds
				// and whose Activate succeeds ends both loops. With three cards the order is
				// (0,1), (0,2), (1,0), (1,2), (2,0), (2,1).
				for (int fuseLoop = 0; fuseLoop < AI.cards.Count && !bManagedToCombine; fuseLoop++)
				{
					CardDefinition cardDef = AI.cards[fuseLoop].m_cardData.m_cardDefinition;
					for (int fuseCandidateLoop = 0; fuseCandidateLoop < AI.cards.Count && !bManagedToCombine; fuseCandidateLoop++)
					{
						if (fuseLoop != fuseCandidateLoop)
						{
							CardDefinition fuseCandidate = AI.cards[fuseCandidateLoop].m_cardData.m_cardDefinition;
							if (cardDef.CanCombine(fuseCandidate))
							{
								bManagedToCombine = AI.cards[fuseLoop].Activate<Card>(AI.cards[fuseCandidateLoop]);
								if (bManagedToCombine)
								{
									AI.AddDelay(UnityEngine.Random.Range(1.0f, 2.0f));
								}
							}
						}
					}
				}
			}

			// Activate a Card
			bool bManagedToActivate = false;
			bool bInsufficientResource = false;
			if (!bManagedToCombine && !bManagedToActivateCommand)
			{
				if (forceFrazzleTutorialAI) {
					ProcessFrazzleTutorialAI();
				}
				else
				{
					for (int i = 0; i < AI.cards.Count && !bManagedToActivate; i++)
					{
						// Gold must strictly exceed the price. With gold 5 and price 5, the card
						// is skipped and bInsufficientResource is set, which also blocks selling
						// at the end. The loop keeps checking later cards.
						if (AI.player.resource_gold > AI.cards[i].price)
						{
							bool bShouldDeploy = true;
							LaneScript laneToDeployTo = null;
							if (isCurrentlyInCommandsTutorial)
							{
								ProcessTutorialAI (out bShouldDeploy, out laneToDeployTo);
							} else if (AI.AvailableCardSlot() && ShouldClumpAgainstEnemy()) {
								bShouldDeploy = false;
							}

							if (bShouldDeploy)
							{
								// Use the tutorial lane if there is one, otherwise the most efficient lane,
								// falling back to a random lane.
								LaneScript laneToDeploy = null;
								if( laneToDeployTo != null ) {
									laneToDeploy = laneToDeployTo;
								} else {
									laneToDeploy = GetMostEfficientLane(AI.cards[i]);
								}
								
								if (laneToDeploy == null) {
									laneToDeploy = ControllerBattlefield.Instance.lanes [UnityEngine.Random.Range (0, 5)];
								}

								// A card that drops its unit in (deep strike, rokkit pack) lands it at the lane's click position, as the commands above.
								laneToDeploy.SetClickPosition(laneToDeploy.sections[0]);
								// Activate reports whether the card was placed, and the first
								// success ends the loop.
								bManagedToActivate = AI.cards [i].Activate<LaneScript> (laneToDeploy);

								if (bManagedToActivate) {
									if (ShouldClumpAgainstEnemy ()) {
										AI.AddDelay (UnityEngine.Random.Range (0.0f, 0.1f));
									} else {
										AI.AddDelay (UnityEngine.Random.Range (2.0f, 5.0f));
									}
								}
							}
						}
						else
						{
							bInsufficientResource = true;
						}
					}
				}
			}

			// Slush if none was chosen
			if (!bManagedToActivateCommand && !bManagedToActivate && !bManagedToCombine && !bInsufficientResource && !AI.AvailableCardSlot())
			{
				// This is reached only when nothing was done, no card was unaffordable and no card
				// slot is free. The first card is sold for half its price, truncated by the int
				// cast: a price of 7 gives 3 gold.
				if (AI.cards.Count > 0)
				{
					AI.player.AddGold((int)(AI.cards[0].price*0.5f));
					AI.player.RemoveAICard(AI.cards[0]);
				}
			}
		}
	}

	/// <summary>
	/// True when the active player's faction ID is "ImpG" and the AI definition exists with a
	/// positive clumping value.
	/// </summary>
	private bool ShouldClumpAgainstEnemy() {
		if (ControllerBattlefield.Instance.activePlayer.faction.FactionID == "ImpG" && AI.aiDefinition != null && AI.aiDefinition.clumping > 0) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// The outputs are discarded. In the Frazzle stage, ProcessTutorialAI spawns units itself
	/// instead of deploying cards.
	/// </summary>
	void ProcessFrazzleTutorialAI()
	{
		bool bDeployUnit = true;
		LaneScript laneToDeployTo = null;
		ProcessTutorialAI(out bDeployUnit, out laneToDeployTo);
	}

	/// <summary>
	/// Picks a solver by card ID. A DarkAngels card carrying any upgrade whose ID contains
	/// "Sergeant" switches to the sergeant solver. The result is the index of the highest score
	/// strictly above 0, with ties kept on the earlier lane. If no score is positive, it returns
	/// the random lane drawn below. For example, scores [0, 3, 3, 0, 1] give lane 1.
	/// </summary>
	private LaneScript GetMostEfficientLane (Card card)
	{
		float[] values;
		switch (card.m_cardData.m_cardDefinition.ID) {
		case "CardGretchin":
			values = CardSolverGretchin ();
			break;
		default:
			values = CardSolverDefault ();
			break;
		}

		//modifier for sergeant cards (faction DarkAngels)
		if (card.player.faction.FactionID == "DarkAngels") {
			foreach (CardDefinition upgrade in card.m_cardData.m_cardUpgrades.Values) {
				if (upgrade.ID.Contains ("Sergeant")) {
					values = CardSolverSergeant ();
				}
			}
		}

		// Holds the highest score seen so far. Starting it at 0 means negative or zero lanes never
		// replace the random pick.
		float lowestValue = 0;
		int laneID = UnityEngine.Random.Range (0, 5);
		for (int i = 0; i < values.Length; i++) {
			if (values [i] > lowestValue) {
				lowestValue = values [i];
				laneID = i;
			}
		}

		return ControllerBattlefield.Instance.lanes[laneID];
	}

	/// <summary>
	/// Scores each lane 1 when it has living enemies and no AI sergeant, 0.1 when it has neither,
	/// and 0 when an AI sergeant is already there. The score is then halved if no living AI unit is
	/// on the lane. Walls are ignored throughout. For example, a lane with enemies but no allies
	/// scores 0.5.
	/// </summary>
	private float[] CardSolverSergeant () {
		float[] resultArray = new float[5];
		for (int i = 0; i < 5; i++) {
			int alliedUnits = 0;
			int enemyUnits = 0;
			bool hasSergeant = false;
			foreach (Unit unit in ControllerBattlefield.Instance.laneUnits[i]) {
				if (unit.m_unitDefinition.ID != "Wall" && unit.IsAlive()) {
					if (unit.player == AI.player) {
						alliedUnits++;
						if (unit.GetAbility ("ASergeant") != null) {
							hasSergeant = true;
						}
					} else {
						enemyUnits++;
					}
				}
			}
			resultArray [i] = 0.1f;
			if (hasSergeant) {
				resultArray [i] = 0;
			} else if (enemyUnits > 0) {
				resultArray [i] = 1f;
			}

			if (alliedUnits == 0) {
				resultArray [i] *= 0.5f;
			}
		}
		return resultArray;
	}

	/// <summary>
	/// A lane's score is the largest value of 10 times GetLaneProgress among its living enemy
	/// units, cut by a quarter for units in combat. It is raised by 1.5 times when the lane list's
	/// last entry, alive or not, is an enemy past section 4. For example, progress 0.6 in combat
	/// gives 4.5, and with a last enemy in section 5 it becomes 6.75.
	/// </summary>
	private float[] CardSolverDefault () {
		float[] resultArray = new float[5];
		int alliedUnits = 0;
		int enemyUnits = 0;
	
		float distanceMulti = 0;
		for (int i = 0; i < 5; i++) {
			foreach (Unit unit in ControllerBattlefield.Instance.laneUnits[i]) {
				if (unit.IsAlive()) {
					if (unit.player == AI.player) {
						alliedUnits++;
					} else {
						enemyUnits++;
					}

					distanceMulti = 0;
					if (unit.player != AI.player) {
						distanceMulti = 10 * unit.lane.GetLaneProgress (unit.transform.position);
						if (unit.InCombat ()) {
							distanceMulti *= 0.75f;
						}
					}
						
					if (distanceMulti > resultArray [i]) {
						resultArray [i] = distanceMulti;
					}
				}
			}

			int enemyCount = ControllerBattlefield.Instance.laneUnits[i].Count;
			if (enemyCount > 0) {
				Unit lastUnit = ControllerBattlefield.Instance.laneUnits[i][enemyCount-1];
				if (lastUnit.player != AI.player && lastUnit.lane.GetSection (lastUnit.transform.position) > 4) {
					resultArray [i] *= 1.5f;
				}
			}
		}

		return resultArray;
	}

	/// <summary>
	/// Each living enemy adds 10 times its progress times a factor to the neighbouring lanes only,
	/// not its own. The factor is 1.5 with no ranged weapon or a lane range of 0, otherwise 1, and
	/// it is raised 10% in combat. An enemy past section 4 subtracts 10 per extra section from its
	/// own lane. For example, a melee enemy in lane 2 at progress 0.5 adds 7.5 to lanes 1 and 3. At
	/// section 6 it takes 20 off lane 2, and that negative score can never win.
	/// </summary>
	private float[] CardSolverGretchin () {
		float[] resultArray = new float[5];
		int alliedUnits = 0;
		int enemyUnits = 0;
		for (int i = 0; i < 5; i++) {
			foreach (Unit unit in ControllerBattlefield.Instance.laneUnits[i]) {
				if (unit.IsAlive()) {
					if (unit.player == AI.player) {
						alliedUnits++;
					} else {
						enemyUnits++;
					}

					if (unit.player != AI.player) {
						float multi = unit.m_rangedWeapon == null || unit.m_rangedWeapon.laneRange == 0 ? 1.5f : 1;
						if (unit.InCombat ()) {
							multi *= 1.10f;
						}
						if (i >= 1) {
							resultArray [i - 1] += 10 * unit.lane.GetLaneProgress (unit.transform.position) * multi;
						}
						if (i <= 3) {
							resultArray [i + 1] += 10 * unit.lane.GetLaneProgress (unit.transform.position) * multi;
						}

						int section = unit.lane.GetSection (unit.transform.position);
						if (section > 4) {
							resultArray [i] -= (10 * (section - 4));
						}
					}
				}
			}
		}
		return resultArray;
	}

	/// <summary>
	/// Picks a non-wall unit of the AI's opponent. Each later candidate replaces the current pick
	/// on a coin flip, so units near the end of the list are favoured. The grenade type follows the
	/// ability ID, defaulting to frag. The landing point is shifted along x by the sign of the
	/// target's facing: 0.5 to 1.5 units for stunned targets, -0.5 to 0.5 near a tower, and 3 to 5
	/// otherwise. The ability is then consumed.
	/// </summary>
	private bool ProcessGrenadeAbility(Unit u)
	{
		if(u.GetAbility("AThrowGrenade")!=null)
		{
			List<Unit>playerunits = ControllerBattlefield.Instance.GetPlayerUnits(ControllerBattlefield.Instance.OtherPlayer(AI.player));
			Unit tosmash = null;
			foreach(Unit pu in playerunits)
			{
				if (pu.m_unitDefinition.ID != "Wall") {
					if (tosmash == null) {
						tosmash = pu;
					} else {
						if (UnityEngine.Random.value >= 0.5f) {
							tosmash = pu;
						}
					}
				}
			}

			if(tosmash!=null)
			{
				// Pick a grenade to use...
				string chosenGrenade = "";
				switch(u.GetAbility("AThrowGrenade").ID)
				{
					case "AThrowGrenadeFrag": chosenGrenade = "GrenadeFrag"; break;
					case "AThrowGrenadeKrak": chosenGrenade = "GrenadeKrak"; break;
					case "AThrowGrenadeMelta": chosenGrenade = "GrenadeMelta"; break;
					case "AThrowGrenadeStikkBomb": chosenGrenade = "GrenadeStikkBomb"; break;
					default: chosenGrenade = "GrenadeFrag"; break;
				}

				if(tosmash.Stunned())
				{
					// Go for a direct throw...
					u.ThrowGrenade (new GrenadeData (chosenGrenade, tosmash.transform.position + new Vector3 (Mathf.Sign (tosmash.transform.forward.x), 0.0f, 0.0f) * UnityEngine.Random.Range (0.5f, 1.5f)));
				}
				else if(tosmash.m_tower!=null)
				{
					// In close to tower...
					u.ThrowGrenade(new GrenadeData(chosenGrenade, tosmash.transform.position+new Vector3(Mathf.Sign(tosmash.transform.forward.x),0.0f,0.0f)*UnityEngine.Random.Range(-0.5f,0.5f)));
				}
				else
				{
					// Drop close to it probably...
					u.ThrowGrenade(new GrenadeData(chosenGrenade, tosmash.transform.position+new Vector3(Mathf.Sign(tosmash.transform.forward.x),0.0f,0.0f)*UnityEngine.Random.Range(3.0f,5.0f)));
				}
				u.AIConsumeAbility(u.GetAbility("AThrowGrenade").ID);
				return true;
			}
		}

		return false;
	}


	/// <summary>
	/// Returns the AI's non-wall unit with the lowest current health, keeping the first on ties. It
	/// returns null when there is none.
	/// </summary>
	private Unit FindForTheLionTarget()
	{
		List<Unit>units=ControllerBattlefield.Instance.GetPlayerUnits(AI.player);
		float healthCheck = float.MaxValue;
		Unit ret = null;
		foreach(Unit u in units)
		{
			if (u.m_unitDefinition.ID != "Wall") {
				if (u.currentHealth < healthCheck) {
					healthCheck = u.currentHealth;
					ret = u;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Among enemy non-wall units that are not large, this chooses the one with the largest sum of
	/// squared distances to the AI's non-wall units. When the AI has no such units, every sum is 0,
	/// which never beats the starting 0, so the result is null.
	/// </summary>
	private Unit FindFrazzleTarget()
	{
		List<Unit>units=ControllerBattlefield.Instance.GetPlayerUnits(ControllerBattlefield.Instance.activePlayer);
		List<Unit>opponentUnits=ControllerBattlefield.Instance.GetPlayerUnits(AI.player);

		Unit ret = null;
		float worstaverage = 0.0f;
		foreach(Unit u in units)
		{
			if (u.m_unitDefinition.ID != "Wall" && u.m_unitDefinition.unitSize != UnitDefinition.UnitSize.UNIT_LARGE)
			{
				float averagedist = 0.0f;
				foreach(Unit v in opponentUnits)
				{
					if (v.m_unitDefinition.ID != "Wall") {
						float dist = (u.transform.position - v.transform.position).sqrMagnitude;
						averagedist += dist;
					}
				}

				if(averagedist>worstaverage)
				{
					worstaverage=averagedist;
					ret = u;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Returns the first enemy unit in list order that is neither a wall nor large, or null.
	/// </summary>
	private Unit FindSquigYaTarget()
	{
		List<Unit>units=ControllerBattlefield.Instance.GetPlayerUnits(ControllerBattlefield.Instance.activePlayer);

		foreach(Unit u in units)
		{
			if (u.m_unitDefinition.ID != "Wall" && u.m_unitDefinition.unitSize != UnitDefinition.UnitSize.UNIT_LARGE)
			{
				return u;
			}
		}
	
		return null;
	}

	/// <summary>
	/// Nearest enemy non-wall unit by squared distance, or null when there is none.
	/// </summary>
	private Unit FindNearestEnemyTo(Unit me)
	{
		Unit ret = null;
		List<Unit>enemyUnits=ControllerBattlefield.Instance.GetPlayerUnits(ControllerBattlefield.Instance.activePlayer);
		
		float nearestSqrDepth=float.MaxValue;
		foreach(Unit u in enemyUnits)
		{
			if (u.m_unitDefinition.ID != "Wall")
			{
				float dist = (u.transform.position - me.transform.position).sqrMagnitude;
				if(dist<nearestSqrDepth)
				{
					nearestSqrDepth = dist;
					ret = u;
				}
			}
		}
		
		return ret;
	}


	/// <summary>
	/// Mirror of FindNearestEnemyTo: keeps the largest squared distance, starting from 0.
	/// </summary>
	Unit FindFurthestEnemyFrom(Unit me)
	{
		Unit ret = null;
		List<Unit>enemyUnits=ControllerBattlefield.Instance.GetPlayerUnits(ControllerBattlefield.Instance.activePlayer);

		float nearestSqrDepth=0.0f;
		foreach(Unit u in enemyUnits)
		{
			if (u.m_unitDefinition.ID != "Wall")
			{
				float dist = (u.transform.position - me.transform.position).sqrMagnitude;
				if(dist>nearestSqrDepth)
				{
					nearestSqrDepth = dist;
					ret = u;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Aims a beam at the furthest enemy. The ray starts one direction step ahead in x and y, with
	/// the z component dropped by the scale, and 1 unit up. It has no length limit. Any hit whose
	/// object carries a UnitTriggerScript belonging to the AI player blocks the shot. Only an
	/// unblocked shot fires and consumes ABeam.
	/// </summary>
	private bool ProcessSignumStrikeAbility(Unit u)
	{
		if(u.GetAbility("ABeam")!=null)
		{
			Unit v = FindFurthestEnemyFrom(u);
			if(v!=null)
			{
				bool bFriendsInWay = false;

				Vector3 beampos = u.transform.position;
				Vector3 dirtofurthestenemy = v.transform.position - beampos;

				dirtofurthestenemy.Normalize();

				RaycastHit[]hits = Physics.RaycastAll(new Ray(beampos+Vector3.Scale(new Vector3(1,1,0),dirtofurthestenemy)+new Vector3(0,1,0),dirtofurthestenemy));
				foreach(RaycastHit hit in hits)
				{
					if(!bFriendsInWay && hit.collider.gameObject.GetComponentInChildren<UnitTriggerScript>()!=null)
					{
						UnitTriggerScript uni = hit.collider.gameObject.GetComponentInChildren<UnitTriggerScript>();
						if(uni.unitController.player==AI.player)
						{
							bFriendsInWay=true;
						}
					}
				}

				if(!bFriendsInWay)
				{
					u.BeamAttack(dirtofurthestenemy);
					u.AIConsumeAbility("ABeam");
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Any unit with ACharge schedules a forward input after 1 to 5 s and reports success. That
	/// ends the ability pass for this call.
	/// </summary>
	private bool ProcessChargeAbility(Unit u)
	{
		if(u.GetAbility("ACharge")!=null)
		{
			u.DelayedTriggerAbility (UnitAbility.AbilityInputType.INPUT_FORWARD, Random.Range (1.0f, 5.0f));
			return true;
		}
		return false;
	}

	private bool ProcessAegisAbility(Unit u)
	{
		if(u.GetAbility("ADefensiveDeploy")!=null)
		{
			u.DelayedTriggerAbility(UnitAbility.AbilityInputType.INPUT_UP, Random.Range (0.5f, 2.0f));
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only works when the unit's own lane has no enemies and the jetpack is not consumed. It
	/// checks the lanes directly below and above the unit's lane that exist, looking for enemies
	/// behind the unit's section, and aims at the same section index there. Reach is 9 with a tower
	/// and 7 without. A target up to 3 units beyond reach is shortened to reach along the offset,
	/// while anything further aborts the whole check. For example, with reach 7, a distance of 8.5
	/// jumps 7 units and a distance of 11 returns false.
	/// </summary>
	private bool ProcessJumpAbility(Unit u)
	{
		if(u.GetAbility("AJetpack")!=null && !u.GetAbility("AJetpack").bConsumed && !u.lane.AnyUnitsOnLane(ControllerBattlefield.Instance.activePlayer))
		{
			int uSec = u.lane.GetSection(u.transform.position);

			for(int l = u.lane.ID-1; l <= u.lane.ID+1; l++)
			{
				if(l >= 0 && l < ControllerBattlefield.Instance.lanes.Length && l != u.lane.ID)
				{
					LaneScript targLane = ControllerBattlefield.Instance.lanes[l];
					if(targLane != null)
					{
						if(targLane.AnyUnitsOnLaneBehindSection(ControllerBattlefield.Instance.activePlayer, uSec))
						{
							// Jetpack to the targeted section...
							Vector3 targPos = targLane.sections[uSec];
							Vector3 offset = targPos - u.transform.position;
							float mag = offset.magnitude;

							float defaultDestDist = (u.m_tower != null) ? 9.0f : 7.0f;
							Vector3 dest = targPos;
							if (mag > defaultDestDist)
							{
								if (mag - defaultDestDist > 3.0f)
								{
									// Too far away to jetpack behind enemy, in this case don't jetpack.
									return false;
								}

								offset.Normalize();
								dest = u.transform.position + (offset * defaultDestDist);
							}

							// "dest" should ideally already be clamped to inside the legal x range of the jetpack,
							// but we just check here to make sure we're not passing in an illegal position...
							dest.x = Mathf.Clamp(dest.x, -14.0f, 14.0f);

							u.JetpackTo(dest);
							u.AIConsumeAbility("AJetpack");
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// An ally is another AI unit with the same definition ID and no sergeant ability, closer than
	/// 5 units, compared as squared distance 25. With an ally near, the ability mode is started
	/// after 0 to 1 s. With none, an active mode is stopped. Both branches are skipped while a
	/// delayed ability is pending.
	/// </summary>
	private bool ProcessSergeantAbility(Unit u)
	{
		if (u.GetAbility ("ASergeant") != null)
		{
			bool bAlliesNearby = false;
			float ShoutSqrDist = 5 * 5;

			List<Unit> friendlyUnits = ControllerBattlefield.Instance.GetAIUnits ();
			foreach (Unit u2 in friendlyUnits)
			{
				if (u2 != u && u2.m_unitDefinition.ID == u.m_unitDefinition.ID && u2.GetAbility ("ASergeant") == null)
				{
					Vector3 offset = u2.transform.position - u.transform.position;
					float sqrdist = offset.sqrMagnitude;
					if (sqrdist < ShoutSqrDist)
					{
						bAlliesNearby = true;
					}
				}
			}

			bool bAbilityModeActive = u.bActiveAbilityMode;
			if (bAlliesNearby)
			{
				if (!bAbilityModeActive && !u.HasDelayedAbility())
				{
					u.DelayedTriggerAbility (UnitAbility.AbilityInputType.INPUT_DOWN, Random.Range (0.0f, 1.0f));
					return true;
				}
			}
			else
			{
				if (bAbilityModeActive && !u.HasDelayedAbility())
				{
					u.StopActiveAbility();
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The short-circuit || stops calling handlers once one returns true, so at most one ability
	/// acts per call. Priority follows unit order and then the order grenade, charge, jump,
	/// sergeant, beam, Aegis.
	/// </summary>
	private bool UpdateAbilities()
	{
		bool bProcessed = false;
		List<Unit> AIUnits = ControllerBattlefield.Instance.GetAIUnits();
		if (AIUnits != null)
		{
			foreach (Unit u in AIUnits)
			{
				bProcessed = bProcessed || ProcessGrenadeAbility(u);
				bProcessed = bProcessed || ProcessChargeAbility(u);
				bProcessed = bProcessed || ProcessJumpAbility(u);
				bProcessed = bProcessed || ProcessSergeantAbility(u);
				bProcessed = bProcessed || ProcessSignumStrikeAbility(u);
				bProcessed = bProcessed || ProcessAegisAbility(u);
			}
		}
		return bProcessed;
	}

	/// <summary>
	/// Checks tutorial stages in this order and acts on the first one present. It defaults to no
	/// deployment and no lane, and a null lane later falls back to GetMostEfficientLane.
	/// </summary>
	void ProcessTutorialAI( out bool bDeployUnit, out LaneScript laneToDeployTo )
	{
		bDeployUnit = false;
		laneToDeployTo = null;
		TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
		if (System.Array.IndexOf(stages, TutorialManager.BasicBuildingStages.BBS_IG_SCARY_ORK) != -1)
		{
			// Ork card to appear from nowhere...
			bDeployUnit = false;
			LaneScript targLane = FindLaneWithEnemyUnitsOn(false);
			ControllerBattlefield.Instance.CreateUnitOnLane(AI.player, targLane, ControllerBattlefield.Instance.BattlefieldPrefabsOrks(AI.player).PrefabUnitGretchinRef, UnitAbility.AbilityInputType.INPUT_PASSIVE, 0.0f);

			// Move onto the next stage...
			TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_IG_SCARY_ORK);
		}
		else if(System.Array.IndexOf(stages, TutorialManager.BasicBuildingStages.BBS_WAIT_FRAZZLE_READY) != -1)
		{
			// If we're on marines in the Frazzle tutorial, then we need to make sure that we always (immediately) deploy marines onto the battlefield...
			List<Unit> playerUnits=ControllerBattlefield.Instance.GetPlayerUnits(AI.player);
			// Keeps the AI at two marines. With 0 units it spawns one on lane 0, with 1 it spawns
			// one next to its ally, and with 2 or more it does nothing. No card is deployed in any
			// case.
			int numPlayerUnits = CountUnits( playerUnits, false );
			bDeployUnit = false;
			if( numPlayerUnits == 0 )
			{
				laneToDeployTo = ControllerBattlefield.Instance.lanes[0];
				// Create a marine on lane0...
				ControllerBattlefield.Instance.CreateUnitOnLane(AI.player, laneToDeployTo, ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(AI.player).PrefabTacticalMarineUnitRef, UnitAbility.AbilityInputType.INPUT_PASSIVE, 0.0f);
			}
			else if (numPlayerUnits == 1)
			{
				laneToDeployTo = FindLaneAdjacentToAlly();
				// Create a second marine, on another lane...
				ControllerBattlefield.Instance.CreateUnitOnLane(AI.player, laneToDeployTo, ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(AI.player).PrefabTacticalMarineUnitRef, UnitAbility.AbilityInputType.INPUT_PASSIVE, 0.0f);
			}
		}
		else if(System.Array.IndexOf(stages, TutorialManager.BasicBuildingStages.BBS_ENEMY_UNIT_DEPLOY) != -1)
		{
			// Against a DarkAngels profile, an Ork Trukk is spawned directly on an enemy lane.
			// Otherwise a card is deployed there. The stage advances in both cases, so this
			// happens once.
			if (Game.Instance.activePlayerProfile.faction.FactionID == "DarkAngels")
			{
				// When we're tutorialing against Orks: Ork card to appear from nowhere...
				bDeployUnit = false;
				LaneScript targLane = FindLaneWithEnemyUnitsOn(false);
				ControllerBattlefield.Instance.CreateUnitOnLane(AI.player, targLane, ControllerBattlefield.Instance.BattlefieldPrefabsOrks(AI.player).PrefabUnitTrukk1Ref, UnitAbility.AbilityInputType.INPUT_DOWN, 1.5f);
			}
			else
			{
				bDeployUnit = true;
				laneToDeployTo = FindLaneWithEnemyUnitsOn(false);
			}
			// Move onto the next stage...
			TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_ENEMY_UNIT_DEPLOY);
		}
		else if(System.Array.IndexOf(stages, TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE) != -1)
		{
			List<Unit> playerUnits=ControllerBattlefield.Instance.GetPlayerUnits(AI.player);
			List<Unit> enemyUnits = ControllerBattlefield.Instance.GetPlayerUnits(ControllerBattlefield.Instance.activePlayer);
			// Deploys only when the enemy has both more non-wall units and more total health than
			// the AI.
			bDeployUnit = (CountUnits(enemyUnits, false) > CountUnits(playerUnits, false)) ? true : false;
		    if( bDeployUnit ) 
		    {
			    bDeployUnit = (SumUnitHealth(enemyUnits, false) > SumUnitHealth(playerUnits, false)) ? true : false;
			}
			laneToDeployTo = FindLaneWithEnemyUnitsOn(false);
		}
		else if(System.Array.IndexOf(stages, TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES) != -1)
		{
			// While this "if" segment is running, we want to prevent the enemy from deploying troops in other tutorial lanes because they can do weird things.
			if( TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive( new TutorialManager.TutorialType[]{ TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE } ) )
			{
				bDeployUnit = false;
			}
			else
			{
				bDeployUnit = true;
			}
		}
	}

	/// <summary>
	/// Counts units, optionally skipping walls.
	/// </summary>
	int CountUnits( List<Unit> units, bool bIncludeWalls )
	{
		int numUnits = 0;
		foreach(Unit u in units)
		{
			bool bIsWall = (u.m_unitDefinition.ID == "Wall");
			if( bIncludeWalls || !bIsWall )
			{
				numUnits++;
			}
		}
		return numUnits;
	}

	/// <summary>
	/// Totals currentHealth, optionally skipping walls.
	/// </summary>
	int SumUnitHealth( List<Unit> units, bool bIncludeWalls )
	{
		int sumHealth = 0;
		foreach(Unit u in units)
		{
			bool bIsWall = (u.m_unitDefinition.ID == "Wall");
			if( bIncludeWalls || !bIsWall )
			{
				sumHealth += u.currentHealth;
			}
		}
		return sumHealth;
	}

	/// <summary>
	/// Takes the first lane in order that holds an AI unit and returns the lane just below it, or
	/// lane 1 when that lane is lane 0. For example, an ally on lane 3 gives lane 2. It returns
	/// null if the AI has no units.
	/// </summary>
	LaneScript FindLaneAdjacentToAlly()
	{
		foreach (LaneScript l in ControllerBattlefield.Instance.lanes)
		{
			if (l.AnyUnitsOnLane (AI.player))
			{
				int laneindex = Radical.IndexOf<LaneScript>( ControllerBattlefield.Instance.lanes, l);
				if (laneindex >= 0)
				{
					if (laneindex == 0)
					{
						return ControllerBattlefield.Instance.lanes [1];
					}
					else
					{
						return ControllerBattlefield.Instance.lanes [laneindex - 1];
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first lane in order with enemy units. With bAndNoAllies set, the lane must also
	/// have no AI units. Otherwise it returns null.
	/// </summary>
	LaneScript FindLaneWithEnemyUnitsOn(bool bAndNoAllies)
	{
		foreach(LaneScript l in ControllerBattlefield.Instance.lanes)
		{
			if(l.AnyUnitsOnLane(ControllerBattlefield.Instance.activePlayer))
			{
				if( bAndNoAllies ) 
				{
					if( !l.AnyUnitsOnLane(AI.player) )
					{
						return l;
					}
				}
				else
				{
					return l;
				}
			}
		}

		return null;
	}
}
