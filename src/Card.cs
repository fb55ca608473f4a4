/*
 * Drives one card in the battle interface. InitData builds it from a definition plus upgrades, and
 * it pulses in scale until collected, then follows drag and release input. On release it either
 * deletes itself over the commands button, deploys a unit on the lane under it through Activate,
 * merges with another card, or goes back through Reattach. CardSlot.Attach springs the card into a
 * slot and calls back ReachedDeck, which moves the setState machine to in-deck. Selection is
 * shared with ControllerBattlefield.Instance.selectedCard, and Update demotes a selected card once
 * another card takes that role.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class Card : MonoBehaviour {
	/// <summary>
	/// Chosen in InitData from the card's action type: upgrade cards combine with another card, and
	/// every other type targets a lane.
	/// </summary>
	public enum ActivationMethod {
		ACTIVATION_LANE,
		ACTIVATION_COMBINE,
		ACTIVATION_NO
	}

	/// <summary>
	/// While awaiting collection the scale pulses. While transitioning it follows the slot scale.
	/// In deck it rests at slot scale. Selected is slot scale plus 0.1, raised to z -1.
	/// </summary>
	public enum CardState {
		STATE_AWAITING_COLLECTION,
		STATE_TRANSITIONING,
		STATE_IN_DECK,
		STATE_SELECTED,
		STATE_NO
	}

	public CardData m_cardData;
	protected UISlicedSprite m_image;

	/// <summary>
	/// Bounds of the pulse in Update; the scale bounces between them at 0.15 units per second.
	/// </summary>
	const float MIN_PICKUP_SCALE = 0.6f;
	const float MAX_PICKUP_SCALE = 0.7f;

	protected CardState m_state;
	/// <summary>
	/// Uniform x/y scale written to the transform at the start of each Update; the direction field
	/// flips between +1 and -1 at the pulse bounds.
	/// </summary>
	protected float m_scale_anim;
	protected int m_scale_anim_dir;
	protected ActivationMethod m_activationMethod;
	/// <summary>
	/// Set by OnDrag and cleared in OnRelease; while set, Update highlights the lane under the
	/// card.
	/// </summary>
	private bool m_bDragging;
	public PlayerData player;
	/// <summary>
	/// Captured in Start; Reattach springs the card back here when no slot is free.
	/// </summary>
	private Vector3 m_originalPosition;
	/// <summary>
	/// Slot the card is attached to, set only in Reattach; setState falls back to awaiting
	/// collection while it is null.
	/// </summary>
	private CardSlot m_snapSlotscr;

	/// <summary>
	/// No slot exists yet, so setState only sets state and z here; the pulse starts at the minimum
	/// scale, growing.
	/// </summary>
	protected virtual void Awake () {
		setState(CardState.STATE_AWAITING_COLLECTION);
		m_scale_anim = MIN_PICKUP_SCALE;
		m_scale_anim_dir = 1;
	}

	/// <summary>
	/// Applies the initial scale before the first Update and records the spawn position as the
	/// return point for Reattach.
	/// </summary>
	protected virtual void Start () {
		transform.localScale = new Vector3(m_scale_anim, m_scale_anim, 1.0f);
		m_originalPosition = transform.localPosition;
		bCollected = false;
	}

	// Init with card definition
	public virtual void InitData(CardDefinition cardDefinition, Dictionary<int, CardDefinition> cardUpgrades) {
		// CardData copies the definition and keeps the passed upgrade dictionary itself, creating
		// an empty one when it is null.
		m_cardData = new CardData(cardDefinition, cardUpgrades);
		// UpdateGraphics needs m_image, and it reads player, so player must be assigned before
		// InitData runs.
		m_image = GetComponentInChildren<UISlicedSprite>();
		UpdateGraphics();

		// Only UPGRADE_CARD combines; LANE_UNIT and any other type activate on a lane.
		switch (m_cardData.m_cardDefinition.actionType) {
			case CardDefinition.CardActionType.UPGRADE_CARD:
				m_activationMethod = ActivationMethod.ACTIVATION_COMBINE;
				break;
			case CardDefinition.CardActionType.LANE_UNIT:
			default:
				m_activationMethod = ActivationMethod.ACTIVATION_LANE;
				break;
		}
	}

	/// <summary>
	/// Set only by Collect, which CardSlot.Attach calls; Start resets it to false.
	/// </summary>
	public bool bCollected { get; private set; }

	// CARD LOOK

	private void UpdateGraphics() {
		// Don't render enemy cards
		if (player.playerType != PlayerData.PLAYER_TYPE.PLAYER_AI) {
			// Sizes the image to its atlas sprite's outer rectangle, then adds one child sprite
			// per upgrade.
			if (m_image != null && m_cardData != null && m_cardData.m_cardDefinition != null) {
				m_image.spriteName = m_cardData.m_cardDefinition.cardGfx;

				Vector3 size = m_image.transform.localScale;
				size.x = m_image.GetAtlasSprite().outer.width;
				size.y = m_image.GetAtlasSprite().outer.height;
				m_image.transform.localScale = size;

				// Add current upgrades 
				int i = 0;
				// Upgrade bubbles go left to right, 50 units apart from x -50; e.g. the third
				// upgrade (i = 2) sits at x 50, y -30.
				foreach (KeyValuePair<int, CardDefinition> entry in m_cardData.m_cardUpgrades) {
					GameObject upgradeGameObject = new GameObject(entry.Value.ID);
					UISlicedSprite upgradeSprite = upgradeGameObject.AddComponent<UISlicedSprite>();
					upgradeSprite.atlas = m_image.atlas;
					upgradeSprite.spriteName = entry.Value.bubbleGfx;
					upgradeSprite.depth = 5;
					upgradeGameObject.transform.parent = gameObject.transform;
					upgradeGameObject.transform.localPosition = new Vector3(-50 + 50 * i, -30.0f, 0.0f);
					upgradeGameObject.transform.localScale = new Vector3(70.0f, 70.0f, 1.0f);
					i++;
				}
			}
			else {
				DebugOut.Log("Error updating card graphics");
			}
		}
	}

	/// <summary>
	/// Shows the "_nodeploy" variant of the card graphic while the owner's gold is below the total
	/// price, e.g. price 120 with 100 gold.
	/// </summary>
	private void UpdateInfoState() {
		string spriteName = string.Empty;
		if (player.resource_gold>= this.price)
		{
			spriteName = m_cardData.m_cardDefinition.cardGfx;
		}
		else
		{
			
			spriteName = m_cardData.m_cardDefinition.cardGfx+"_nodeploy";
		}
		
		// Set Sprite
		if (m_image.spriteName != spriteName && m_image.atlas.GetSprite(spriteName) != null) {
			m_image.spriteName = spriteName;
		}
	}

	/// <summary>
	/// Applies last frame's scale first, then refreshes the affordability sprite, advances the
	/// per-state animation and shows lane feedback while dragging.
	/// </summary>
	protected virtual void Update () {
		transform.localScale = new Vector3(m_scale_anim, m_scale_anim, 1.0f);

		UpdateInfoState();

		switch (m_state) {
		case CardState.STATE_AWAITING_COLLECTION:
			// At 60 fps the scale moves 0.0025 per frame, so one sweep from 0.6 to 0.7 takes about
			// 0.67 seconds.
			m_scale_anim += Time.deltaTime * m_scale_anim_dir * 0.15f;
			m_scale_anim = Mathf.Clamp(m_scale_anim, MIN_PICKUP_SCALE, MAX_PICKUP_SCALE);
			
			// Clamp returns the bound itself, so the equality check detects the turn and the next
			// frame moves away from it.
			if (m_scale_anim == MIN_PICKUP_SCALE || m_scale_anim == MAX_PICKUP_SCALE) {
				m_scale_anim_dir *= -1;
			}
			break;
		
		case CardState.STATE_TRANSITIONING:
			// While the slot spring runs, the card takes the slot's fitted scale, or 1.0 without a
			// slot.
			m_scale_anim = GetScaleFromSnapSlot();
			break;
		case CardState.STATE_IN_DECK:
			break;

		case CardState.STATE_SELECTED:
			if (ControllerBattlefield.Instance.selectedCard != this) { // When any other card is selected, set state to in deck
				setState(CardState.STATE_IN_DECK);
			}
			break;
		
		default:
			break;
		}

		// Lane Highlighting when dragging
		if (m_bDragging) {
			// Only lane-activated cards highlight; the flag passed is true when the unit cannot
			// spawn there, and the deploy help is activated if it is not already showing.
			LaneScript lane = Utilities.GetLaneFromScreenPoint(transform.localPosition);
			if (lane != null && m_activationMethod == ActivationMethod.ACTIVATION_LANE) {
				lane.EnableHighlight(0.1f, !CanSpawnOnLane(lane));
				if (!ControllerBattlefield.Instance.interfaceController.IsHelpDeployableActive()) {
					ControllerBattlefield.Instance.interfaceController.ActivateHelpDeployable(player);
				}
			}
		}
	}

	/// <summary>
	/// Returns true when there is no prefab or the prefab has no Unit, so only lanes that
	/// Unit.CanSpawn rejects for a real unit are marked.
	/// </summary>
	private bool CanSpawnOnLane(LaneScript lane) {
		// Check if we can spawn at click position
		Unit unit = null;
		AssetReference prefabAsset = GetSpawnedUnitPrefab();
		if (prefabAsset != null)
			unit = ((GameObject)prefabAsset.m_asset).GetComponent<Unit>();

		if (unit == null || Unit.CanSpawn(unit, lane, this.player, this)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// The first drag event lifts the card to z -1; any unselected card is selected; every event
	/// tests for the delete area of the commands button.
	/// </summary>
	public void OnDrag(Vector2 delta) {
		if (!m_bDragging) {
			m_bDragging = true;
			// When dragging push card to the background
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -1.0f);
		}

		// Select the card if it is not selected
		if (m_state != CardState.STATE_SELECTED) {
			SelectCard();
		}

		// Detect delete region
		float buttonX = ControllerBattlefield.Instance.interfaceController.commandsButton.gameObject.GetComponent<BoxCollider>().size.x * 0.5f;
		Vector3 cardPos = transform.localPosition;
		Vector3 commandButtonPos = ControllerBattlefield.Instance.interfaceController.commandsButton.transform.localPosition;
		// Both z values are zeroed so only the 2D distance counts.
		cardPos.z = commandButtonPos.z = 0;
		
		// The delete area is a circle with radius half the button collider's width, centred at the
		// button offset by that radius on x and y. E.g. width 100 at (400, -300) gives centre
		// (450, -250), radius 50. OnRelease reads the delete flag set here.
		if (Vector3.Distance(cardPos, commandButtonPos + new Vector3(buttonX, buttonX, 0.0f)) < buttonX) {
			ControllerBattlefield.Instance.interfaceController.commandsButton.EnableDeleteOption();
			m_image.alpha = 0.5f;
		}
		else {
			ControllerBattlefield.Instance.interfaceController.commandsButton.DisableDeleteOption();
			m_image.alpha = 1.0f;
		}
	}

	/// <summary>
	/// Advances the recycle step only while that tutorial type is active and its stages include the
	/// wait-for-recycle stage.
	/// </summary>
	public void TutorialOnDeleteCard()
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE))
		{
			TutorialManager.BasicBuildingStages[] tut = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
			if (Radical.IndexOf<TutorialManager.BasicBuildingStages>(tut, TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_CARD_RECYCLE) != -1)
			{
				TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_CARD_RECYCLE);
			}
		}
	}

	/// <summary>
	/// Outside the three listed tutorials any lane is allowed. Inside them, the first stage found
	/// in this order decides: the middle-lane stage needs lane ID 2, then lane 1, lane 3, and the
	/// capture stage allows any lane. With none of these stages the drop is refused. The stage
	/// advances only when allowed and bAdvanceTutorialOnAllow is true.
	/// </summary>
	public bool TutorialAllowDeployUnit(LaneScript lane, bool bAdvanceTutorialOnAllow) 
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_DA_BASIC_PUZZLE,TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,TutorialManager.TutorialType.TT_ORK_PUZZLE))
		{
			TutorialManager.BasicBuildingStages[] tut = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
			if (Radical.IndexOf<TutorialManager.BasicBuildingStages>(tut, TutorialManager.BasicBuildingStages.BBS_DEPLOY_MIDDLE_LANE) != -1)
			{
				if (lane.ID == 2)
				{
					if (bAdvanceTutorialOnAllow)
					{
						TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_DEPLOY_MIDDLE_LANE);
					}
					return true;
				}
			}
			else if (Radical.IndexOf<TutorialManager.BasicBuildingStages>(tut, TutorialManager.BasicBuildingStages.BBS_DEPLOY_LANE_1) != -1)
			{
				if (lane.ID == 1)
				{
					if (bAdvanceTutorialOnAllow)
					{
						TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_DEPLOY_LANE_1);
					}
					return true;
				}
			}
			else if (Radical.IndexOf<TutorialManager.BasicBuildingStages>(tut, TutorialManager.BasicBuildingStages.BBS_DEPLOY_LANE_3) != -1)
			{
				if (lane.ID == 3)
				{
					if (bAdvanceTutorialOnAllow)
					{
						TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_DEPLOY_LANE_3);
					}
					return true;
				}
			}
			else if (Radical.IndexOf<TutorialManager.BasicBuildingStages>(tut, TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES) != -1) 
			{
				return true;
			}
			return false;
		}
		return true;
	}
	/// <summary>
	/// Resolves a drop in order: delete over the commands button, deploy on a lane, combine with
	/// the card under it, otherwise a per-state fallback.
	/// </summary>
	public void OnRelease() {
		m_bDragging = false;
		// Dragging is cleared before the pause check, so a paused release still ends the lane
		// highlight.
		if (ControllerBattlefield.Instance.bPauseGame) return;
		// Command button
		if (ControllerBattlefield.Instance.interfaceController.commandsButton.m_bDeleteOption) {
			// DeleteSelectedCard acts on the battlefield selection, so this card is selected
			// first.
			if (ControllerBattlefield.Instance.selectedCard != this) {
				SelectCard();
			}
			
			TutorialOnDeleteCard();
			ControllerBattlefield.Instance.DeleteSelectedCard();
			return;
		}
		
		// Lane highlight detection
		LaneScript lane = Utilities.GetLaneFromScreenPoint(transform.localPosition);
		if (lane != null && m_activationMethod == ActivationMethod.ACTIVATION_LANE  && TutorialAllowDeployUnit(lane, true)) {
			// With a Rokkit or Deep Strike upgrade, the drop point moves 150 units to lower x when
			// lane progress is above 0.95 for the left side or below 0.15 for the right. Only the
			// first such upgrade is checked.
			foreach (KeyValuePair<int, CardDefinition> entry in m_cardData.m_cardUpgrades) {
				if (entry.Value.ID == "CardRokkit" || entry.Value.ID == "CardUpgradeDeepStrike") {
					float laneprog = lane.GetLaneProgress(Utilities.GetWorldPointFromScreenPoint(transform.localPosition));
					if (player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT) {
						if (laneprog > 0.95f) {
							Vector3 mypos= transform.localPosition;
							mypos.x-=150;
							transform.localPosition = mypos;
						}
					}else{
						if (laneprog < 0.15f) {
							Vector3 mypos= transform.localPosition;
							mypos.x-=150;
							transform.localPosition = mypos;
						}
					}
					break;
				}
			}

			// Activate reads lane.clickPosition for Rokkit and Deep Strike spawns, so it is stored
			// before activation.
			lane.SetClickPosition(Utilities.GetWorldPointFromScreenPoint(transform.localPosition));

			if (ControllerBattlefield.Instance.selectedCard != this) {
				SelectCard();
			}
			// SelectCard above makes this card the battlefield selection that Activate is called
			// on.
			ControllerBattlefield.Instance.selectedCard.Activate(lane);
		}
		else { // Check for combination card
			// The card under the drop point absorbs this one when its definition accepts this
			// card's definition.
			Card cardSelected = ControllerBattlefield.Instance.GetCardFromPos(transform.localPosition);
			if (cardSelected != null && cardSelected.m_cardData.m_cardDefinition.CanCombine(m_cardData.m_cardDefinition)) {
				cardSelected.Activate(this);
			}
			else { // No combination available, reattach
				switch (m_state) {
				// For an uncollected card, an AI card is handed to AddAICard with its background
				// hidden, and a player card looks for a slot.
				case CardState.STATE_AWAITING_COLLECTION:
					if (player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI) {
						player.AddAICard(this);
						// An AI card never gets a slot because Reattach returns early for it, so
						// setState falls back to awaiting collection here.
						setState(CardState.STATE_IN_DECK);

						// Remove Card background for AI Cards
						Transform cardBg = gameObject.transform.Find("Background");
						if (cardBg != null)
							NGUITools.SetActive(cardBg.gameObject, false);
					}
					else
						Reattach();
					break;
				// A drop with no taker merges this card into the currently selected card when that
				// one accepts it; otherwise this card becomes selected.
				case CardState.STATE_IN_DECK:
					if (ControllerBattlefield.Instance.selectedCard != null && ControllerBattlefield.Instance.selectedCard.m_cardData.m_cardDefinition.CanCombine(m_cardData.m_cardDefinition)) {
						ControllerBattlefield.Instance.selectedCard.Activate(this);
					}
					else {
						SelectCard();
					}
					break;
				default: // Don't exchange enemy cards
					// this card can drag over enemy cards and if these are dropped (over enemy deck), the card position can be set to enemy deck position
					if (this.player == ControllerBattlefield.Instance.activePlayer) {
						// Ok, player own card 
						Reattach();
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// AI cards are left alone. A card with a slot re-attaches and is selected. Otherwise it claims
	/// the battlefield's available slot, goes transitioning and is selected. With no free slot it
	/// springs back to its start position, awaiting collection.
	/// </summary>
	public void Reattach() {
		if(player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI)
			return;

		if (m_snapSlotscr != null) {
			m_snapSlotscr.Attach(this);

			SelectCard();
		}
		else {
			GameObject cardSlotInBattlefield = ControllerBattlefield.Instance.availableCardSlot;
			if (cardSlotInBattlefield != null) { // Go to deck
				m_snapSlotscr =	cardSlotInBattlefield.GetComponent<CardSlot>();
				m_snapSlotscr.Attach(this);
				this.setState(CardState.STATE_TRANSITIONING);

				SelectCard();
			}
			else { // Return
				SpringPosition sp = SpringPosition.Begin(this.gameObject, m_originalPosition, 5.0f);
				this.setState(CardState.STATE_AWAITING_COLLECTION);
			}
		}
	}

	/// <summary>
	/// Sets z to -1 for selected and 0 otherwise, then applies the per-state scale. In-deck and
	/// selected need a slot. Without one the call recurses once into awaiting collection, which
	/// does nothing further and so ends the recursion.
	/// </summary>
	public void setState(CardState newState) {
		m_state = newState;

		// Push selected cards to the background
		if (newState == CardState.STATE_SELECTED)
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -1.0f);
		else
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0.0f);

		switch (newState) {
			case CardState.STATE_AWAITING_COLLECTION:
				break;
		
			case CardState.STATE_IN_DECK:
				if (m_snapSlotscr == null) { // snapSlot might be missing because collectable card slot count is reduced
					setState(CardState.STATE_AWAITING_COLLECTION);
				}
				else {
					m_scale_anim = GetScaleFromSnapSlot();
				}
				break;
		
			case CardState.STATE_SELECTED:
				if (m_snapSlotscr == null) { // snapSlot might be missing because collectable card slot count is reduced
					setState(CardState.STATE_AWAITING_COLLECTION);
				}
				else {
					// Selected cards draw 0.1 larger than their slot scale, e.g. 0.45 becomes
					// 0.55.
					m_scale_anim = GetScaleFromSnapSlot() + 0.1f;

					// Combine cards show the combine help text, and lane cards show the deploy
					// help.
					switch (m_activationMethod) {
						case ActivationMethod.ACTIVATION_COMBINE:
							ControllerBattlefield.Instance.interfaceController.ActivateHelpText(this.player, StringDB.Get("S_COMBINE"));
							break;
						case ActivationMethod.ACTIVATION_LANE:
						default:
							ControllerBattlefield.Instance.interfaceController.ActivateHelpDeployable(this.player);
							break;
					}
				}
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// Updates the battlefield selection and the local state together; Update demotes the card to
	/// in-deck once the selection moves elsewhere.
	/// </summary>
	private void SelectCard() {
		ControllerBattlefield.Instance.SelectCard(this);
		this.setState(CardState.STATE_SELECTED);
	}

	/// <summary>
	/// Called through CardSlot.ReachedDeck when the attach spring ends. It flattens z in every case
	/// and settles into the deck unless the card is selected, so a selected card keeps its raised
	/// scale.
	/// </summary>
	public void ReachedDeck() {
		Vector3 cardPos = transform.localPosition;
		cardPos.z = 0;
		transform.localPosition = cardPos;

		// Tell the card slot that we're here and set state to in deck
		if (this.state != CardState.STATE_SELECTED)
			setState(CardState.STATE_IN_DECK);
	}

	public void Collect() {
		bCollected = true;
	}

	/// <summary>
	/// CardData appends the upgrade and removes it from the definition's combinations. The graphics
	/// are rebuilt, and the sound plays only for players that are neither AI nor PLAYER_TYPE_NO.
	/// </summary>
	public void AddUpgrade(CardDefinition c) {
		m_cardData.AddUpgrade(c);
		UpdateGraphics(); // Modified card graphics, update

		if (player.playerType != PlayerData.PLAYER_TYPE.PLAYER_AI && player.playerType != PlayerData.PLAYER_TYPE.PLAYER_TYPE_NO) {
			AudioController.PlayEvent("UI_SWITCH_PAGE");
		}
	}


	public CardState state {
		get {
			return m_state;
		}
	}


	// Activation methods

	public ActivationMethod activationMethod {
		get {
			return m_activationMethod;
		}
	}

	/// <summary>
	/// While any listed tutorial is active, every current stage is checked. A basic-unit deploy
	/// stage advances the basic building tutorial. The enemy deploy, approach and easy battle
	/// stages set a spawned enemy unit's tutorial health to 0.25.
	/// </summary>
	public void TutorialOnUnitSpawn(bool bEnemyUnit, GameObject spawnedUnit)
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING,TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,TutorialManager.TutorialType.TT_DA_GRENADE, TutorialManager.TutorialType.TT_IG_AEGIS,
		                                                    TutorialManager.TutorialType.TT_IG_EMPEROR, TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE, TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE, TutorialManager.TutorialType.TT_ORK_GRETCHIN,TutorialManager.TutorialType.TT_ORK_FRAZZLE,TutorialManager.TutorialType.TT_ORK_COMBINE,TutorialManager.TutorialType.TT_ORK_GRENADE))
		{
			TutorialManager.BasicBuildingStages[] tut = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
			foreach (TutorialManager.BasicBuildingStages tut_stage in tut)
			{
				switch (tut_stage)
				{
					case TutorialManager.BasicBuildingStages.BBS_DEPLOY_BASIC_UNIT:
						TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING);
						break;
					case TutorialManager.BasicBuildingStages.BBS_ENEMY_UNIT_DEPLOY:
					case TutorialManager.BasicBuildingStages.BBS_WARN_ENEMY_APPROACH:
					case TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE:
						if (bEnemyUnit) 
						{
							Unit unit = spawnedUnit.GetComponent<Unit>();
							unit.SetTutorialHealth(0.25f);
						}
						break;
				}
				
			}
			
		}
	}


	/// <summary>
	/// Dispatches on param's exact runtime type, so subclasses of LaneScript or Card fall through
	/// to false. A lane spawns this card's unit and returns true even when nothing spawned. It
	/// returns false only for a missing prefab or the active player's missing gold. A Card merges
	/// the two cards.
	/// </summary>
	public bool Activate<T>(T param) {
		
		// Lane/WayPoint Activation
		if( param.GetType() == typeof(LaneScript) ) {
			Debug.Log("Creating Unit");

			// Find out where spawn point on lane is
			int index = 0;
			float unitMoveDir = 1;
			// Left-side units start at section 0 facing +x; right-side units start at section 7
			// facing -x.
			if (player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT) {
				unitMoveDir = 1.0f;
				index = 0;
			}
			else {
				unitMoveDir = -1.0f;
				index = 7;
			}

			LaneScript lane = (LaneScript)(object)param;
			Vector3 pos = lane.sections[index];
			
			// Check if we can spawn at click position
			AssetReference prefabAsset = GetSpawnedUnitPrefab(); 
			if(prefabAsset == null) {
				Reattach();
				return false;
			}

			GameObject prefab = (GameObject)prefabAsset.m_asset;
			if (prefab != null) {
				Unit unit = prefab.GetComponent<Unit>();
	
				if (unit != null) {
					// Only the active player's card is refused for missing gold; the shortfall
					// (e.g. price 150 with 90 gold gives 60) is shown and tracked.
					if (player.resource_gold < this.price && player == ControllerBattlefield.Instance.activePlayer) {
						ControllerBattlefield.Instance.DisplayMessage(ControllerMessages.BattleMessageType.BATTLE_MESSAGE_GOLD_WARNING, (price - player.resource_gold).ToString());
						
						// Analytics
						if (m_cardData != null && m_cardData.m_cardDefinition != null) {
							Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE, "no resource for card", m_cardData.m_cardDefinition.ID, price - player.resource_gold);
						}
						
						Reattach();
						return false;
					}
					
					// Spawn position defaults to the side's start section; a Rokkit or Deep Strike
					// upgrade uses the click position stored by OnRelease.
					if (Unit.CanSpawn(unit, lane, this.player, this)) {
						// Invoke lane pulse only for local player
						if (player == ControllerBattlefield.Instance.activePlayer) {
							lane.Pulse();
						}
						
						// Check if we have a direct strike card to spawn the unit on click position
						foreach (KeyValuePair<int, CardDefinition> entry in m_cardData.m_cardUpgrades) {
							if (entry.Value.ID == "CardRokkit" || entry.Value.ID == "CardUpgradeDeepStrike") {
								pos = lane.clickPosition;
								break;
							}
						}
						
						GameObject go = NetworkSyncer.SpawnUnit(prefabAsset, pos, Quaternion.LookRotation(new Vector3(unitMoveDir, 0, 0)), lane, this.player, m_cardData);

						// Tutorial starting
						TutorialOnUnitSpawn(player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI ,go);
						// Remove card from ui part for remote player, only local player have a ui
						if (player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI) {
							player.RemoveAICard(this);
						}
						else {
							// Destroy takes effect after the current frame, so the analytics below
							// can still run on this object.
							ControllerBattlefield.Instance.DeselectCard();					
							Destroy(gameObject);
							
							// Analytics
							if (m_cardData != null && m_cardData.m_cardDefinition != null) {
								Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE, "Spawned Unit", m_cardData.m_cardDefinition.ID, 0);
							}
						}
					}
					else if (player == ControllerBattlefield.Instance.activePlayer) {
						Reattach();
					}
				}
			}
			return true;
		}

		// Card Combine
		else if( param.GetType() == typeof(Card) ) {
			Card cardDeleted = (Card)(object)param;

			TutorialOnCardCombine();

			// Analytics
			if (m_cardData != null && m_cardData.m_cardDefinition != null) {
				Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE, "Combined Cards " + cardDeleted.m_cardData.m_cardDefinition.ID, m_cardData.m_cardDefinition.ID, 0);
			}

			if (m_cardData.m_cardDefinition.combinationPriority > cardDeleted.m_cardData.m_cardDefinition.combinationPriority) {
				AddUpgrade(cardDeleted.m_cardData.m_cardDefinition);
				if (player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI) {
					player.RemoveAICard(cardDeleted);
				}
				else {
					GameObject.Destroy(cardDeleted.gameObject);
					Reattach();
				}
			}
			else {
				cardDeleted.AddUpgrade(m_cardData.m_cardDefinition);
				if (player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI) {
					player.RemoveAICard(this);
				}
				else {
					ControllerBattlefield.Instance.DeselectCard();
					Destroy(this.gameObject);

					// The surviving dragged card is put back into a slot and selected after this
					// one is destroyed.
					cardDeleted.Reattach();
					cardDeleted.SelectCard();
				}
			}
		
			return true;
		}
		return false;
	}

	private void TutorialOnCardCombine()
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_ORK_COMBINE))
		{
			TutorialManager.BasicBuildingStages[] tut = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
			if (Radical.IndexOf<TutorialManager.BasicBuildingStages>(tut, TutorialManager.BasicBuildingStages.BBS_WAIT_COMBINE) != -1)
			{
				TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_WAIT_COMBINE);
			}
		}
	}

	
	/// <summary>
	/// Resolves the prefab on each call, so it also logs the warnings of GetSpawnedUnitPrefab.
	/// </summary>
	public bool CanSpawnUnit()
	{
		// Can we create some object?
		if (GetSpawnedUnitPrefab() == null)
			return false;
		
		return true;		
	}

	/// <summary>
	/// Each entry maps a prefab key to the upgrade IDs it needs. An entry qualifies when every ID
	/// is among the card's upgrades, and the last qualifying entry in enumeration order wins. E.g.
	/// with upgrades {A}, Base:[] then Big:[A] gives Big.
	/// </summary>
	public AssetReference GetSpawnedUnitPrefab()
	{
		Dictionary<string, List<string>> spawnableObjects = m_cardData.m_cardDefinition.spawnableObjects;

		if (spawnableObjects == null || spawnableObjects.Count == 0) {
			DebugOut.LogWarning("Warning! Could not find any objects to spawn!");
			return null;
		}
		
		string resultPrefab = null;
		foreach (KeyValuePair <string,List<string>> element in spawnableObjects) {
			bool allUpgradesAvaliable = true;
		
			//Check if all upgrades included in c
			foreach (string upgradeID in element.Value) {
				bool bUpgradeFound = false;
				foreach (KeyValuePair<int, CardDefinition> entry in m_cardData.m_cardUpgrades) {
					if (upgradeID == entry.Value.ID) {
						bUpgradeFound = true;
					}
				}
				if (!bUpgradeFound) {
					allUpgradesAvaliable = false;
				}
			}
			
			// Also rejects entries listing more IDs than the card has upgrades, e.g. [A, A] with a
			// single upgrade.
			if (element.Value.Count > m_cardData.m_cardUpgrades.Count) {
				allUpgradesAvaliable = false;
			}
			
			if (allUpgradesAvaliable) {
				// PrefabUnitNob is chosen only with the O_SKILL_Nobz skill or in a skirmish level;
				// otherwise the earlier choice stands.
				if (element.Key == "PrefabUnitNob"){
					if(player.GetSkillState("O_SKILL_Nobz") || ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_SKIRMISH)
						resultPrefab = element.Key;
				}else
					resultPrefab = element.Key;
			}
			// An entry with no required upgrades fills in only when nothing has been chosen yet.
			if (element.Value.Count == 0) {
				if (resultPrefab == null) {
					resultPrefab = element.Key;
				}
			}
		}
		
		// A missing key or an unknown asset logs a warning and returns null; Activate then fails
		// the deploy, and CanSpawnOnLane allows the lane.
		AssetReference ressourcePrefab = null;
		if (null != resultPrefab)
			ressourcePrefab = NetworkSyncer.Instance.GetAssetReference(resultPrefab);
		
		if (null == ressourcePrefab)
			DebugOut.LogWarning("Could not find prefab " + resultPrefab);
		
		return ressourcePrefab;
	}

	/// <summary>
	/// Base price plus every upgrade's price, recomputed on each read, e.g. 100 with upgrades of 30
	/// and 20 gives 150. UpdateInfoState reads it every frame.
	/// </summary>
	public int price {
		get {
			int totalPrice = m_cardData.m_cardDefinition.price;
			foreach (KeyValuePair<int, CardDefinition> entry in m_cardData.m_cardUpgrades) {
				totalPrice += entry.Value.price;
			}
			
			return totalPrice;
		}
	}

	/// <summary>
	/// Base time plus every upgrade's time, recomputed on each read, e.g. 5 with one upgrade of 2
	/// gives 7.
	/// </summary>
	public float buildTime {
		get {
			float totalTime = m_cardData.m_cardDefinition.time;
			foreach (KeyValuePair<int, CardDefinition> entry in m_cardData.m_cardUpgrades) {
				totalTime += entry.Value.time;
			}
			
			return totalTime;
		}
	}

	// Misc

	private float GetScaleFromSnapSlot() {
		// Without a slot the card uses unit scale 1.0.
		if (m_snapSlotscr != null) {
			return m_snapSlotscr.GetCardScale();
		}
		return 1.0f;
	}
}
