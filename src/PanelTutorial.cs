/*
 * Shows a tutorial step and turns on the in-game highlights picked by its inspector flags.
 * SetTutorial stores the active tutorial and how the panel continues, then calls every highlight
 * method. Each of those methods returns at once when its flag is off. Update either holds, or
 * advances once a real-time delay has passed. Continue advances only in click mode.
 * AdvanceToNextTutorialStage reports the step to TutorialManager and turns every highlight off,
 * and OnDisable does the same teardown. The battlefield pulse sprites live in one list shared by
 * three highlights, which Update trims as plots stop being available.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelTutorial : MonoBehaviour 
{
	public UILabel			m_tutorialTxt;
	
	public MenuButton2		m_continueBtn;

	/// <summary>
	/// Each flag enables one highlight. The show and hide methods below check their own flag, so
	/// any mix of flags can be set on one panel.
	/// </summary>
	public bool				m_bFreeSlotHighlight;
	public bool				m_bHighlightDeckCard;
	public bool				m_bHighlightFastForward;
	public bool				m_bHighlightSkillsButtonOnResults;
	
	public bool				m_bHighlightSkillToLearn;
	
	public bool				m_bUnitProducerHighlight;
	
	/// <summary>
	/// Pulses the PlotPulse sprites for slot numbers 0 to 4 that exist, whether or not the plot is
	/// free.
	/// </summary>
	public bool				m_bHighlightAllSlots;

	/////////////////////////////////////////////////////

	private TutorialManager.ActiveTutorial	m_currentTutorial;
	
	/// <summary>
	/// Delay in real-time seconds, counted from SetTutorial, before a PCT_TIMER panel advances.
	/// </summary>
	private float							m_continueTimer;
	private PanelContinueType				m_panelContinueType;
	
	/// <summary>
	/// Set by SetTutorial and read only by the PCT_TIMER check in Update.
	/// </summary>
	private float							m_realTimeActivated;	
	
	/// <summary>
	/// Shared by the free-slot, unit-producer and all-slot highlights. Each enabled highlight
	/// replaces the list rather than adding to it. TurnOffBattleFieldHighlight hides the sprites
	/// and sets the list back to null.
	/// </summary>
	private List<AnimatedTextureExtendedUV>	m_battlefieldHighlightSprite = null;
	
	private UISprite						m_deckCardHighlightSpr = null;
	private GameObject 						m_fastForwardHighlight = null;

	private void Awake()
	{
	}

	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// PCT_WAIT_FOR_CLICK has no case here, so only Continue can advance it. PCT_HOLD never
		// advances from this panel.
		switch(m_panelContinueType)
		{
		case PanelContinueType.PCT_HOLD:
			break;
		case PanelContinueType.PCT_TIMER:
			float delta = Time.realtimeSinceStartup - m_realTimeActivated;	// Use real Time since Slow Motion affects delta Time
			// For example, with a delay of 3 set at real time 10.0, the first frame after 13.0
			// advances the stage.
			if(delta > m_continueTimer)
			{
				AdvanceToNextTutorialStage();
			}
			break;
		}
		
		// If available plots changes, highlight changes.  Hack, but it works...
		if(m_bFreeSlotHighlight)
		{
			// This refresh only hides sprites. A plot that becomes free again is not shown until
			// the highlight is rebuilt.
			List<Building> availablePlots = ControllerBattlefield.Instance.AvailablePlots;
			if(availablePlots != null && m_battlefieldHighlightSprite != null)
			{
				foreach(AnimatedTextureExtendedUV a in m_battlefieldHighlightSprite)
				{
					if(a != null && a.gameObject != null)
					{
						// The sprite's last name character is its plot number, so PlotPulse3 pairs
						// with any available building whose name ends in 3. The pairing assumes
						// single-digit slot numbers.
						string plotNum = a.gameObject.name[a.gameObject.name.Length-1].ToString();
						Building available = availablePlots.Find((Building building)=>building.name.EndsWith(plotNum));
						if(available == null)
						{
							a.Show(false);
						}
					}
				}
			}
		}
	}
	
	private void Continue()
	{
		// Clicks are ignored for the hold and timer modes.
		if(m_panelContinueType == PanelContinueType.PCT_WAIT_FOR_CLICK)
		{
			AdvanceToNextTutorialStage();
		}
	}
	
	
	public void SetTutorial(TutorialManager.ActiveTutorial tutorial, PanelContinueType continueType, float panelContinueDelay)
	{
		m_currentTutorial = tutorial;
		m_panelContinueType = continueType;
		m_continueTimer = panelContinueDelay;
		// Captured here so the timer measures from panel setup, unaffected by time scale.
		m_realTimeActivated = Time.realtimeSinceStartup;
		
		// toggle back/continue button visibility
		if(m_panelContinueType == PanelContinueType.PCT_WAIT_FOR_CLICK)
		{
			// The continue button is shown only when a click is what advances the panel.
			NGUITools.SetActive(m_continueBtn.gameObject, true);
		}
		else
		{
			NGUITools.SetActive(m_continueBtn.gameObject, false);
		}
		
		// All-slots runs last, so if several battlefield flags are set, the shared list ends up
		// holding its sprites.
		TurnOnBattleFieldHighlight();	
		TurnOnDeckCardHighlight();
		TurnOnFastForwardHighlight();
		
		TurnOnFastForwardHighlight();
		ShowResultsHighlight(true);
		
		ShowSkillIconHighlight(true);
		
		HighlightUnitProducer(true);
		
		ShowAllSlotHighlights(true);
	}
	
	private void AdvanceToNextTutorialStage()
	{
		// Reports the change for this panel's tutorial type, then turns off everything SetTutorial
		// may have turned on.
		TutorialManager.S_Instance().AdvanceTutorialStage(m_currentTutorial.type);
	
		// Turn off highlighting
		TurnOffBattleFieldHighlight();	
		TurnOffDeckCardHighlight();	
		TurnOffFastForwardHighlight();		
		
		ShowResultsHighlight(false);
		ShowSkillIconHighlight(false);
		
		HighlightUnitProducer(false);
		
		ShowAllSlotHighlights(false);
	}
	
	/// <summary>
	/// The same teardown runs here, so highlights do not stay on when the panel is hidden without
	/// advancing.
	/// </summary>
	private void OnDisable()
	{
		TurnOffBattleFieldHighlight();
		TurnOffDeckCardHighlight();
		TurnOffFastForwardHighlight();
		
		ShowResultsHighlight(false);
		ShowSkillIconHighlight(false);
		
		HighlightUnitProducer(false);
		
		ShowAllSlotHighlights(false);
	}

	/// <summary>
	/// When showing, rebuilds the shared list from unit producers that are in neither the
	/// CARD_ARRIVE nor the CARD_AVAILABLE_IDLE state. Their slot number comes from BuildingSlotNum,
	/// not from the name. Hiding clears the shared list, which also ends any other battlefield
	/// highlight held in it.
	/// </summary>
	private void HighlightUnitProducer(bool bShowHighlight)
	{
		if(m_bUnitProducerHighlight)
		{
			if(bShowHighlight)
			{
				List<Building> unitProducers = ControllerBattlefield.Instance.unitProducers;
				if(unitProducers != null)
				{
					m_battlefieldHighlightSprite = new List<AnimatedTextureExtendedUV>();
					
					foreach(Building building in unitProducers)
					{
						if((building.currentState != Building.BuildingState.CARD_ARRIVE) 
						   && (building.currentState != Building.BuildingState.CARD_AVAILABLE_IDLE))
						{
							// Find Pulse Sprite that belongs to same Slot #
							string buildingSlotNumString = ControllerBattlefield.Instance.BuildingSlotNum(building).ToString();
							GameObject go = Radical.FindGameObject("PlotPulse" + buildingSlotNumString);
							if(go != null)
							{
								m_battlefieldHighlightSprite.Add(go.GetComponent<AnimatedTextureExtendedUV>());
								// Count - 1 is the entry just added.
								m_battlefieldHighlightSprite[m_battlefieldHighlightSprite.Count - 1].Restart();
							}
						}
					}
				}
			}
			else
			{
				TurnOffBattleFieldHighlight();
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the shared list with a restarted pulse sprite for each available plot. Plot and
	/// sprite are matched by the last character of the building name.
	/// </summary>
	private void TurnOnBattleFieldHighlight()
	{
		if(m_bFreeSlotHighlight)
		{
			List<Building> availablePlots = ControllerBattlefield.Instance.AvailablePlots;
			if(availablePlots != null)
			{
				m_battlefieldHighlightSprite = new List<AnimatedTextureExtendedUV>();
				
				foreach(Building building in availablePlots)
				{
					// Find Pulse Sprite that belongs to same Slot #
					string sn = building.name[building.name.Length-1].ToString();
					GameObject go = Radical.FindGameObject("PlotPulse" + sn);
					if(go != null)
					{
						m_battlefieldHighlightSprite.Add(go.GetComponent<AnimatedTextureExtendedUV>());
						m_battlefieldHighlightSprite[m_battlefieldHighlightSprite.Count-1].Restart();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Uses fixed slot numbers 0 to 4 and skips any number with no PlotPulse object.
	/// </summary>
	private void ShowAllSlotHighlights(bool bEnable)
	{
		if(m_bHighlightAllSlots)
		{
			if(bEnable)
			{
				m_battlefieldHighlightSprite = new List<AnimatedTextureExtendedUV>();
				for(int i = 0; i < 5; ++i)
				{
					// Find Pulse Sprite that belongs to same Slot #
					string sn = i.ToString();
					GameObject go = Radical.FindGameObject("PlotPulse" + sn);
					if(go != null)
					{
						m_battlefieldHighlightSprite.Add(go.GetComponent<AnimatedTextureExtendedUV>());
						m_battlefieldHighlightSprite[m_battlefieldHighlightSprite.Count - 1].Restart();
					}
				}
			}
			else
			{
				TurnOffBattleFieldHighlight();
			}
		}
	}
	
	/// <summary>
	/// Nulling the list makes later turn-off calls do nothing and stops the Update refresh.
	/// </summary>
	private void TurnOffBattleFieldHighlight()
	{
		if(m_battlefieldHighlightSprite != null)
		{
			foreach(AnimatedTextureExtendedUV s in m_battlefieldHighlightSprite)
			{
				if(s != null)
				{
					s.Show(false);
				}
			}
			
			m_battlefieldHighlightSprite.Clear();
			m_battlefieldHighlightSprite = null;
		}
	}
	
	/// <summary>
	/// Stretches the DeckHighlight sprite's x scale to the battlefield deck width, keeping y and z,
	/// then activates it.
	/// </summary>
	private void TurnOnDeckCardHighlight()
	{
		if(m_bHighlightDeckCard)
		{
			GameObject go = Radical.FindGameObject("DeckHighlight");
			m_deckCardHighlightSpr = go.GetComponent<UISprite>();
			if(m_deckCardHighlightSpr != null)
			{
				Vector3 scale = m_deckCardHighlightSpr.transform.localScale;
				scale.x = ControllerBattlefield.Instance.deckWidth;
				m_deckCardHighlightSpr.transform.localScale = scale;
				
				NGUITools.SetActive(m_deckCardHighlightSpr.gameObject, true);
			}
		}
	}
	
	private void TurnOffDeckCardHighlight()
	{
		if(m_bHighlightDeckCard)
		{
			if(m_deckCardHighlightSpr != null)
			{
				NGUITools.SetActive(m_deckCardHighlightSpr.gameObject, false);
				// Cleared so a second turn-off does nothing.
				m_deckCardHighlightSpr = null;
			}		
		}
	}
	
	/// <summary>
	/// The highlight is the child named Highlight under the CheckboxSpeed object.
	/// </summary>
	private void TurnOnFastForwardHighlight()
	{
		if(m_bHighlightFastForward)
		{
			GameObject go = Radical.FindGameObject("CheckboxSpeed");
			if(go != null)
			{
				Transform t = go.transform.FindChild("Highlight");
				if(t != null)
				{
					m_fastForwardHighlight = t.gameObject;
					
					if(m_fastForwardHighlight != null)
					{
						NGUITools.SetActive(m_fastForwardHighlight, true);
					}				
				}
			}
		}
	}
	
	private void TurnOffFastForwardHighlight()
	{
		// The reference is kept after hiding, and Unity's object test is false for a destroyed
		// object.
		if(m_bHighlightFastForward && m_fastForwardHighlight)
		{
			NGUITools.SetActive(m_fastForwardHighlight, false);		
		}	
	}

	private void ShowResultsHighlight(bool bShow)
	{
		if(m_bHighlightSkillsButtonOnResults)
		{
			GameObject go = Radical.FindGameObject("SkillsBtn");
			if(go != null)
			{
				// True includes inactive children, which is needed because the highlight starts
				// deactivated when it is turned on.
				UISprite[] sprites = go.GetComponentsInChildren<UISprite>(true);
				foreach(UISprite s in sprites)
				{
					if(s.name == "TutorialHighlight")
					{
						NGUITools.SetActive(s.gameObject, bShow);
					}
				}
			}
		}
	}
	
	private void ShowSkillIconHighlight(bool bShow)
	{
		// A null skill name from TutorialManager means there is nothing to highlight.
		if(m_bHighlightSkillToLearn)
		{
			// find out which skill we need to highlight from the skills we don't know yet:
			TutorialManager.TutorialType skillTutorialType;
			string skillToLearn = TutorialManager.S_Instance().GetSkillToLearn(out skillTutorialType);
			if(skillToLearn != null)
			{
				string buttonObjName = "SkillButton" + skillToLearn;

				// This is a modal dialog -- just use FindGameObj		
				GameObject skillWindow = Radical.FindGameObject("SkillsWindow");
				if(skillWindow != null)
				{
					Transform t = Radical.FindChildIncludingDeactivated(skillWindow.transform, buttonObjName);
					if(t != null)
					{
						UISprite[] sprites = t.GetComponentsInChildren<UISprite>(true);
						foreach(var s in sprites)
						{
							// Only highlight sprites whose direct parent is the button itself
							// change, so same-named sprites deeper in the button are left alone.
							if(s.transform.parent.name == buttonObjName && s.name == "TutorialHighlight")
							{
								NGUITools.SetActive(s.gameObject, bShow);
							}
						}
					}
					else
					{
						DebugOut.Log("Skill tutorial, can't find skill button: " + buttonObjName);
					}
				}
			}
		}
	}


	/// <summary>
	/// Chooses what advances the panel: nothing, a click through Continue, or the real-time delay.
	/// </summary>
	public enum PanelContinueType
	{
		PCT_HOLD,
		PCT_WAIT_FOR_CLICK,
		PCT_TIMER
	};
}
