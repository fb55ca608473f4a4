using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// AI for one player. Builder and governor exist only on LEVEL_BATTLE levels. The general exists on
/// every level, and Update uses the same level check before touching the first two.
/// </summary>
public class ControllerAI
{
	public PlayerData player { get; private set; }

	//there are three components to the AI. The major one concerns itself with building (hence the name)
	public AIConstructionComponent AIBuilder { get; private set; }

	//not only does the governor handle cardplay, he also handles the persistence of cards across singelplayer battles
	public AICardComponent AIGovernor { get; private set; }
	
	//and the general who properly sets up the troop deployment (note changes to the definition file, which allows for custom waves on busy lanes)
	public AIBattlefieldComponent AIGeneral { get; private set; }

	// Field that holds the AI definition
	public AIDefinition aiDefinition { get; private set; }

	/// <summary>
	/// Seconds left before the AI is ready. It never goes below 0, and bReady is true only at 0.
	/// </summary>
	private float m_delayTime;
	/// <summary>
	/// Skirmish victory countdown: -1 not started, above 0 counting down, exactly 0 finished.
	/// </summary>
	private float m_victoryDelay;

	#region skirmish data
	/// <summary>
	/// Both are set in FirstUpdate on skirmish levels. Only the remaining count drops, by one per
	/// spawned unit card.
	/// </summary>
	private int m_initialNumUnits;
	private int m_remainingNumUnits;
	#endregion

	private bool bMusicIntensity2;
	private bool bMusicIntensity3;
	
	public ControllerAI(PlayerData _player, AIDefinition _aiDefinition)
	{
		//initializes all the fields with the right stuff (grr)
		
		player = _player;
		aiDefinition = _aiDefinition;
		if (ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_BATTLE)
		{
			AIBuilder = new AIConstructionComponent(this);
			AIGovernor = new AICardComponent(this);
		}
		AIGeneral = new AIBattlefieldComponent(this);
		m_delayTime = 0;	

		cards = new List<Card>();
	}

	public void FirstUpdate ()
	{
		//anything that needs to happen as soon as the battle begins should be placed in here (the first update part of the Update() function)
		//currently that is the bits to do with skirmish battles
		
		player.RepurposeBuildings();
		// Both the AI and its opponent repurpose their buildings at battle start.
		ControllerBattlefield.Instance.OtherPlayer(player).RepurposeBuildings();
		
		if (ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_SKIRMISH)
		{
			ControllerBattlefield.Instance.interfaceController.ActivateSkirmishPanel();
			// -1 marks the countdown as not started, so UpdateWaves can start it.
			m_victoryDelay = -1f;
			// Counts every unit across all waves. For example, waves of 3 and 4 units start both
			// counters at 7.
			foreach (AIWaveDefinition wave in aiDefinition.unitWaves)
			{
				foreach (SkirmishUnitDefinition unitDefinition in wave.units)
				{m_initialNumUnits++;m_remainingNumUnits++;}
			}
		}
	}

	public void Update ()
	{
		//Reduces tick for the turn delay from the AIDefinition.
		if (m_delayTime > 0f) 
		{
			ReduceDelay(Time.deltaTime);		
		}

		//only singelplayer
		if (ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_BATTLE)
		{
			AIBuilder.Update();
			AIGovernor.Update();
		}
		
		//everyone gets logic
		AIGeneral.Update();

		// In the cutscene, scripted spawns and stage advances run before the waves update.
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_CUTSCENE_01))
		{
			ProcessCutsceneAI();
			UpdateWaves();
		}
		else
		{
			UpdateWaves();
		}

		// Cutscene1 is matched by ID first, so it uses the fixed threshold of 5 remaining units
		// even if it is a skirmish level.
		if (ControllerBattlefield.Instance.currentLevel.ID == "Cutscene1")
		{
			if (m_remainingNumUnits <= 5 && !bMusicIntensity2)
			{
				BattleMusicController.instance.SetMusicIntensity(BattleMusicController.BattleMusicContainer.MUSICINTENSITY.Two);
				bMusicIntensity2 = true;
			}
		}
		else if (ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_SKIRMISH)
		{
			//don't include cutscene in the above
			if ( m_remainingNumUnits <= Mathf.RoundToInt((float)(m_initialNumUnits * 0.5f) ) && !bMusicIntensity2)
			{
				BattleMusicController.instance.SetMusicIntensity(BattleMusicController.BattleMusicContainer.MUSICINTENSITY.Two);
				bMusicIntensity2 = true;
			}
			
			// Intensity three fires once, when no units are left to spawn and both sides still
			// hold lanes.
			if (m_remainingNumUnits == 0 && Game.Instance.activePlayerProfile.remainingLanes != 0 && player.remainingLanes != 0 && !bMusicIntensity3)
			{
				BattleMusicController.instance.SetMusicIntensity(BattleMusicController.BattleMusicContainer.MUSICINTENSITY.Three);
				bMusicIntensity3 = true;
			}
		}

	}

	private void ProcessCutsceneAI()
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_CUTSCENE_01))
		{
			// Scripted cutscene units always spawn on lane index 2.
			LaneScript lane = ControllerBattlefield.Instance.lanes[2];

			TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();

			for(int i = 0; i < stages.Length; ++i)
			{
				switch(stages[i])
				{
					case TutorialManager.BasicBuildingStages.BBS_SPAWN_GHAZ:
					{
						// The unit goes to whichever player is the Orks faction. If this AI is
						// not, the other player is used.
						PlayerData ofToSpawnUnit = player;
						if (player.faction.FactionID != "Orks")
						{
							ofToSpawnUnit = ControllerBattlefield.Instance.OtherPlayer(player);
						}

						ControllerBattlefield.Instance.CreateUnitOnLane(ofToSpawnUnit, lane, ControllerBattlefield.Instance.BattlefieldPrefabsOrks(ofToSpawnUnit).PrefabGhazghkullUnitRef, UnitAbility.AbilityInputType.INPUT_PASSIVE, 0.5f);
						// Advancing right after spawning stops the next update from spawning it
						// again.
						TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(stages[i]);
						BattleMusicController.instance.SetMusicIntensity(BattleMusicController.BattleMusicContainer.MUSICINTENSITY.Three);
						break;
					}
					case TutorialManager.BasicBuildingStages.BBS_SPAWN_BELIAL:
					{
						PlayerData ofToSpawnUnit = player;
						if (player.faction.FactionID != "DarkAngels")
						{
							ofToSpawnUnit = ControllerBattlefield.Instance.OtherPlayer(player);
						}

						ControllerBattlefield.Instance.CreateUnitOnLane(ofToSpawnUnit, lane, ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(ofToSpawnUnit).PrefabBelialUnitRef, UnitAbility.AbilityInputType.INPUT_PASSIVE, 0.5f);
						TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(stages[i]);
						break;
					}
				}
			}
		}
	}

	private void TutorialOnZeroWavesLeft()
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_DA_BASIC_PUZZLE , TutorialManager.TutorialType.TT_ORK_PUZZLE))
		{
			TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
			
			if (System.Array.IndexOf(stages,TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_ALL_SKIRMISH_ENEMIES) != -1)
			{
				TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_ALL_SKIRMISH_ENEMIES);
			}
		}
	}

	private void TutorialOnAllEnemiesKilled()
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_DA_BASIC_PUZZLE , TutorialManager.TutorialType.TT_ORK_PUZZLE, TutorialManager.TutorialType.TT_CUTSCENE_01))
		{
			TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
			
			if (System.Array.IndexOf(stages,TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_ALL_ENEMIES_DEAD) != -1)
			{
				TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_ALL_ENEMIES_DEAD);
			}
		}
	}

	/// <summary>
	/// Outside the two puzzle tutorials, waves always run. Inside them, waves run only during the
	/// listed stages.
	/// </summary>
	private bool TutorialAreWavesAllowed()
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_DA_BASIC_PUZZLE ,TutorialManager.TutorialType.TT_ORK_PUZZLE))
		{
			TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
			
			if (System.Array.IndexOf(stages,TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_ALL_SKIRMISH_ENEMIES) != -1 ||
				System.Array.IndexOf(stages,TutorialManager.BasicBuildingStages.BBS_DEPLOY_LANE_1) != -1 ||
				System.Array.IndexOf(stages,TutorialManager.BasicBuildingStages.BBS_DEPLOY_LANE_3) != -1 ||
				System.Array.IndexOf(stages,TutorialManager.BasicBuildingStages.BBS_DEPLOY_MIDDLE_LANE) != -1)
			{
				return true;
			}
			return false;
		}
		return true;
	}

	private bool TutorialSkirmishAllowedToFinish()
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_CUTSCENE_01))
		{
			return false;
		}
		return true;
	}

	void UpdateWaves ()
	{
		if (!TutorialAreWavesAllowed())
		{
			return;
		}
		
		//invoked everywhere, not just skirmish
		for (int i = 0 ; i < aiDefinition.unitWaves.Count ; )
		{
			//remove finished waves
			//Added an absolute time check here so that waves can work in either Relative mode
			//or Absolute mode. Absolute mode waves get processed regardless of whether any other waves are present.
			//The other wave definition in the array that this one is depdent on has to be removed before this one can be processed.
			if(aiDefinition.unitWaves[i].bFinished)
			{
				aiDefinition.unitWaves.RemoveAt(i);
				continue;
			}
			
			//at the moment all the trigger logic should go into AIState.cs in the Update function there, so that
			//the functions there can be overloaded as needs be for custom skirmish deployments (see the AISkirmishState.cs file)
			SkirmishUnitDefinition unit = null;
			if(aiDefinition.unitWaves[i].timeFrame == AIWaveDefinition.TimeFrame.ABSOLUTE)
			{
				unit= aiDefinition.unitWaves[i].Update();
			}
			else
			{				
				//This wave is Relative, if the one before it is not present then we can't process this one.
				//Instead just move on to the next index and continue until we either find a thing to process
				//or have to remove the other wave definition.
				bool canProcess = true;
				// A relative wave waits while its dependency is still in the list and inactive.
				// Once the dependency finishes and is removed, nothing matches and the wave runs.
				foreach(AIWaveDefinition d in aiDefinition.unitWaves)
				{
					if(d.ID == aiDefinition.unitWaves[i].dependency && !d.bActive)
					{
						canProcess = false;
					}

				}

				if(canProcess)
					unit = aiDefinition.unitWaves[i].Update();	
			}

			//create it
			if (unit != null)
			{
				Card c = ControllerBattlefield.Instance.CreateCardAtWorldLocation(player, Vector3.zero, unit.GetCard(player.faction));
				
				// Remaining units drop only when a card was actually created and placed on the
				// unit's lane.
				if(c != null)
				{
					c.Activate(ControllerBattlefield.Instance.lanes[unit.lane]);
					m_remainingNumUnits -= 1;
				}
			}
			
			i++;
		}

		//compile skirmish data
		if (ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_SKIRMISH)
		{
			// Counts units still listed in unfinished waves. This feeds the on-screen enemy
			// counter.
			int remaining = 0;

			foreach(AIWaveDefinition wave in aiDefinition.unitWaves)
			{
				remaining += wave.units.Count;
			}

			ControllerBattlefield.Instance.interfaceController.labelRemainingEnemies.text = remaining.ToString();

			if (remaining == 0)
			{
				TutorialOnZeroWavesLeft();
				ControllerBattlefield.Instance.interfaceController.labelRemainingEnemies.color = Color.green;
			}
			else
			{
				ControllerBattlefield.Instance.interfaceController.labelRemainingEnemies.color = Color.white;
			}
			
			
			//if all AI waves are done and she has no creatures left
			if (remaining == 0 && ControllerBattlefield.Instance.GetPlayerUnits(player).Count == 0)
			{
				//and the delay hasn't been started already
				if (m_victoryDelay == -1f)
				{
					m_victoryDelay = 5f;
				}
			}

			if (m_victoryDelay > 0f)
			{
				m_victoryDelay -= Time.deltaTime;
				if (m_victoryDelay < 0f)
				{
					m_victoryDelay = 0f;
				}

				// Any AI unit still on the field cancels the countdown back to -1, so it can start
				// again later.
				if (ControllerBattlefield.Instance.GetPlayerUnits(player).Count > 0)
				{
					m_victoryDelay = -1f;
				}
			}
			
			// The delay stays at 0 once reached, so this runs on every later update.
			if (m_victoryDelay == 0f)
			{
				TutorialOnAllEnemiesKilled();
				//end battle in player victory
				if (TutorialSkirmishAllowedToFinish())
				{
					player.SetRemainingLanes(0);
				}

			}
		}
	}

	/// <summary>
	/// The delay is divided by effort. For example, t = 2 with effort 0.5 adds 4 seconds. Hardcore
	/// mode outside tutorials clears the delay entirely.
	/// </summary>
	public void AddDelay(float t) {
		//sets a delay on the AI tic while the player plays his cards
		//how fast the delay is, is dependend on the AI skill level (aggresive enemies play faster...)

		m_delayTime += t / aiDefinition.effort;

		//if it's not the tutorial mode
		if(!TutorialManager.S_Instance().IsAnyTutorialActive())
		{
            if (Game.Instance.fileController.preferences.hardCoreModeEnabled == true)
            {
                m_delayTime = 0.0f;
            }
		}

		if (m_delayTime < 0){
			m_delayTime = 0;
		}
	}

	public void ReduceDelay(float t) {
		//most of our decisions are affected by this, the AI is "aggresive" if the delay is low
		//so some scenarios like battle editing, should lower this delay massively.
		m_delayTime -= t;
		
		if (m_delayTime < 0){
			m_delayTime = 0;
		}
	}

	public bool bReady{
		get{
			if(m_delayTime > 0) return false;else return true;
		}
	}

	/// <summary>
	/// The hand is full once the card count reaches the player's cardSlots.
	/// </summary>
	public bool AvailableCardSlot() {
		if(cards.Count >= player.cardSlots) return false; else return true;
	}

	/// <summary>
	/// When the hand is full, the card is not added and no error is raised.
	/// </summary>
	public void AddCard(Card c) {
		//adds a card to the AI "hand"
		
		if(AvailableCardSlot()) cards.Add(c);
	}

	public void RemoveCard(Card c) {
		//one of these functions seems to error out in very specific circumstances, totally unsure where.
		//implemented as a band-aid and a work around.
		
		cards.Remove(c);
		// Also destroys the card's GameObject, so callers must not use the card afterwards.
		Object.Destroy(c.gameObject);
	}

    public List<Card> cards;
}
