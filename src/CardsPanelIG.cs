/*
 * Card panel for BuildingCardGeneratorIG buildings: it shows four upgrade slots as checkboxes,
 * caps how many may be ticked, and draws the building's card queue with each card's upgrade icons.
 * Activate casts the building, fills slot icons, prices and tick states from its card slots, and
 * binds the queue sprite groups. It then calls UpdateUpgrades and UpdateQueue. The checkbox
 * handlers pass each toggle to the building and recount ticks. Only the third upgrade is gated by
 * the aegis and emperor tutorials, which can refuse or advance its ticking.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class CardsPanelIG : CardsPanel
{
	
	/// <summary>
	/// Holds one queued card's main sprite and its four upgrade sprites; Reset blanks and hides all
	/// of them so UpdateQueue can redraw from an empty state.
	/// </summary>
	private class QueueItem
	{
		public UISprite		mainSprite;
		public UISprite[]	upgrades;
		
		public QueueItem(UISprite _mainSprite, UISprite[] _upgrades)
		{
			mainSprite	= _mainSprite;
			upgrades	= _upgrades;
		}

		public void Reset()
		{
			mainSprite.spriteName = string.Empty;
			mainSprite.enabled = false;
			
			for (int i = 0; i < upgrades.Length; i++) 
			{
				upgrades[i].spriteName = string.Empty;
				upgrades[i].enabled = false;
			}
		}
	}

	

	public	UISprite						spriteMarine;
	public UICheckbox[]					m_checkboxUpgrades;
	public UISlicedSprite[]				m_sprites;
    public GameObject[] queueItemGroups;
	public UILabel						m_xyUpgradeLabel;
    public UILabel						m_baseCost;
	public UILabel[]					m_upgradeLabels;

	/// <summary>
	/// Raised while Start or Activate set checkboxes themselves, so AllowTickingUpgrade allows
	/// every change and neither refuses the setup nor advances a tutorial.
	/// </summary>
	private bool						m_bIgnoreTutorials = false;
	/// <summary>
	/// Set while OnUPG3Change reverts its own checkbox, so a re-entry returns at once.
	/// </summary>
	private bool						m_recursionCheck = false;
	private BuildingCardGeneratorIG		m_buildingIG = null;
	private	QueueItem[]					queueItems;
	/// <summary>
	/// Tick limit; Start derives it from skills, but Activate replaces it with the building's own
	/// value.
	/// </summary>
	private int							maxUpgrades;



	
	void Start()
	{
		// One base upgrade plus one per owned command skill, giving 1 to 4; for example, two
		// skills give 3.
		maxUpgrades = 1;
		if (ControllerBattlefield.Instance.activePlayer.GetSkillState("IG_SKILL_Command1") == true)
		{
			maxUpgrades++;
		}
		if (ControllerBattlefield.Instance.activePlayer.GetSkillState("IG_SKILL_Command2") == true)
		{
			maxUpgrades++;
		}
		if (ControllerBattlefield.Instance.activePlayer.GetSkillState("IG_SKILL_Command3") == true)
		{
			maxUpgrades++;
		}

		m_bIgnoreTutorials = true;

		foreach (UICheckbox cb in m_checkboxUpgrades)
		{
			cb.isChecked = false;
		}

		m_bIgnoreTutorials = false;
	}


	protected override void OnTutorialUpdate()
	{
        UpdateTutorialHighlight( BuildingCardGeneratorIG.CardUpgrades.UPGRADE_UPG3, m_checkboxUpgrades[2].gameObject );
	}


	protected override void Update()
	{
		base.Update();
	}


    /// <summary>
    /// True only for the third upgrade, and only while an aegis or emperor tutorial is at its
    /// highlight-upgrade stage.
    /// </summary>
    private bool ShouldHighlightUpgrade( BuildingCardGeneratorIG.CardUpgrades upgrade )
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive( new TutorialManager.TutorialType[]
        {
            TutorialManager.TutorialType.TT_IG_AEGIS,
            TutorialManager.TutorialType.TT_IG_EMPEROR,
        }))
        {
            TutorialManager.BasicBuildingStages[] allStages  = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            if (allStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_IG_HIGHLIGHT_AEGIS_UPG) != -1 && upgrade == BuildingCardGeneratorIG.CardUpgrades.UPGRADE_UPG3)
            {
                return true;    
            }
        }

        return false;
    }



    /// <summary>
    /// Checks run in order: the ignore flag allows everything, then no matching tutorial means
    /// allowed, then the late stages allow everything, then the highlight stage allows only UPG3.
    /// Any other case is refused. A tick on UPG3 during that stage also advances the tutorial and
    /// shows the cost highlight.
    /// </summary>
    private bool AllowTickingUpgrade( BuildingCardGeneratorIG.CardUpgrades upgrade, bool bAdvanceTutorialIfAllowed )
    {
        if (m_bIgnoreTutorials)
        {
            return true;
        }

        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive( new TutorialManager.TutorialType[]
        {
            TutorialManager.TutorialType.TT_IG_AEGIS,
            TutorialManager.TutorialType.TT_IG_EMPEROR,
        }))
        {
            TutorialManager.BasicBuildingStages[] allStages  = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();

            if (allStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES) != -1 ||
                allStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE) != -1)
            {
                return true;
            }

            if (allStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_IG_HIGHLIGHT_AEGIS_UPG) != -1 && upgrade == BuildingCardGeneratorIG.CardUpgrades.UPGRADE_UPG3)
            {
                if (bAdvanceTutorialIfAllowed)
                {
                    TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_IG_HIGHLIGHT_AEGIS_UPG);
                    UpdateTutorialHighlight( BuildingCardGeneratorIG.CardUpgrades.UPGRADE_UPG3, m_checkboxUpgrades[2].gameObject );
                    ShowTutorialCostHighlight( true );
                }

                return true;  
            }
    
            return false;
        }
        else
        {
            return true;
        }
    }


    private void UpdateTutorialHighlight( BuildingCardGeneratorIG.CardUpgrades upg, GameObject upgSprite )
    {
        if (upgSprite != null)
        {
            UISprite[] sprites = upgSprite.GetAllComponentsInChildren<UISprite>();

            if (sprites != null)
            {
                foreach (UISprite sprite in sprites)
                {
                    // Only children with exactly this name are toggled, so other sprites under the
                    // checkbox are left alone.
                    if (sprite.name == "TutorialHighlight" )
                    {
                        NGUITools.SetActive( sprite.gameObject, ShouldHighlightUpgrade( upg ) );
                    }
                }
            }
        }




    }


    public override void Activate(BuildingCardGenerator _building)
	{
		base.Activate(_building);
		
		// An explicit cast, so a building of another generator type throws InvalidCastException
		// here.
		m_buildingIG = (BuildingCardGeneratorIG)_building;
		maxUpgrades = m_buildingIG.maxUpgrades;
		
		spriteMarine.spriteName = m_building.m_currentCardDef.upgradeIcon;
        if (m_baseCost != null)
        {
            m_baseCost.text = m_building.m_currentCardDef.price.ToString();
        }

		m_bIgnoreTutorials = true;

		// Assumes four slots, so m_checkboxUpgrades, m_sprites, m_upgradeLabels and m_cardSlots
		// each need at least four entries. An empty slot keeps the locked sprite, a disabled
		// checkbox and a hidden price.
		for (int i = 0; i < 4; i++)
		{
			m_checkboxUpgrades[i].enabled = false;
			m_sprites[i].spriteName = "da_upgrade_locked";
			
			if (m_buildingIG.m_cardSlots[i] !=  null)
			{
				m_checkboxUpgrades[i].enabled = true;
				m_upgradeLabels[i].enabled = true;
				m_sprites[i].spriteName = m_buildingIG.m_cardSlots[i].cardDefinition.upgradeIcon;
			
                // The slot index is cast straight to CardUpgrades, so slot order must match the
                // enum order.
                UpdateTutorialHighlight( (BuildingCardGeneratorIG.CardUpgrades)(i), m_checkboxUpgrades[i].gameObject );

            
				if (m_upgradeLabels[i] != null)
				{
					m_upgradeLabels[i].text = m_buildingIG.m_cardSlots[i].cardDefinition.price.ToString();
				}
			
				if (m_buildingIG.m_cardSlots[i].bEnabled == true)
				{
					m_checkboxUpgrades[i].isChecked = true;
				}
				else
				{
					m_checkboxUpgrades[i].isChecked = false;
				}
			}
			else
			{
				m_checkboxUpgrades[i].isChecked = false;
				m_upgradeLabels[i].enabled = false;
			}
		}
		
		// UpdateQueue resets every entry, so queueItemGroups needs four groups. Each group must
		// have the children queue_item and upgrade1 to upgrade4.
		queueItems = new QueueItem[4];
		for (int i = 0; i < queueItemGroups.Length; i++)
		{
			UISprite item 			= queueItemGroups[i].transform.Find("queue_item").GetComponent<UISprite>();
			UISprite[] upgrades 	= new UISprite[4];
			upgrades[0]				= queueItemGroups[i].transform.Find("upgrade1").GetComponent<UISprite>();
			upgrades[1]				= queueItemGroups[i].transform.Find("upgrade2").GetComponent<UISprite>();
			upgrades[2]				= queueItemGroups[i].transform.Find("upgrade3").GetComponent<UISprite>();
			upgrades[3]				= queueItemGroups[i].transform.Find("upgrade4").GetComponent<UISprite>();
			
			queueItems[i] = new QueueItem(item, upgrades);
		}

		// Both refreshes run while the ignore flag is still raised.
		UpdateUpgrades();
		UpdateQueue();

		m_bIgnoreTutorials = false;
	}


	public void OnUPG3Change(bool bState)
	{
		if (m_recursionCheck == true)
		{
			return;
		}

		// bState is also the advance flag, so only ticking on, not ticking off, moves the tutorial
		// forward.
		if (AllowTickingUpgrade( BuildingCardGeneratorIG.CardUpgrades.UPGRADE_UPG3, bState ))
		{
			if (m_building)
			{
				m_buildingIG.ToggleUpgrade(BuildingCardGeneratorIG.CardUpgrades.UPGRADE_UPG3, bState);
			}

			UpdateUpgrades();
		}
		else
		{
			// A refused change is undone by setting the checkbox back to its previous state.
			m_recursionCheck = true;
			m_checkboxUpgrades[2].isChecked = !bState;	
			m_recursionCheck = false;
		}
	}


	/// <summary>
	/// UPG1, UPG2 and UPG4 have no tutorial gate; they always pass to the building and recount.
	/// </summary>
	public void OnUPG1Change(bool bState)
	{
		if (m_building)
		{
			m_buildingIG.ToggleUpgrade(BuildingCardGeneratorIG.CardUpgrades.UPGRADE_UPG1, bState);
		}
		
		UpdateUpgrades();
	}
	
	public void OnUPG2Change(bool bState)
	{
		if (m_building)
		{
			m_buildingIG.ToggleUpgrade(BuildingCardGeneratorIG.CardUpgrades.UPGRADE_UPG2, bState);
		}
		
		UpdateUpgrades();
	}
	
	public void OnUPG4Change(bool bState)
	{
		if (m_building)
		{
			m_buildingIG.ToggleUpgrade(BuildingCardGeneratorIG.CardUpgrades.UPGRADE_UPG4, bState);
		}
		
		UpdateUpgrades();
	}


	/// <summary>
	/// Counts ticked boxes to fill the localized label and enforce the cap. For example, with a cap
	/// of 2 and two boxes ticked, %X% becomes 2, %Y% becomes 2, and every unticked box is disabled.
	/// Below the cap, boxes are re-enabled only for slots that have a card.
	/// </summary>
	protected void UpdateUpgrades()
	{
		int numEnabled = 0;
		
		foreach (UICheckbox cb in m_checkboxUpgrades)
		{
			if (cb.isChecked == true)
				numEnabled++;
		}

		if (m_xyUpgradeLabel != null)
		{
			// A cap of zero or less hides the counter label.
			if (maxUpgrades > 0)
			{
				m_xyUpgradeLabel.text = StringDB.Get("S_XY_UPGRADES_SELECTED").Replace("%X%", numEnabled.ToString()).Replace("%Y%", maxUpgrades.ToString());
				m_xyUpgradeLabel.enabled = true;
			}
			else
			{
				m_xyUpgradeLabel.enabled = false;
			}
		}

		if (numEnabled >= maxUpgrades)
		{
			foreach (UICheckbox cb in m_checkboxUpgrades)
			{
				if (cb.isChecked == false)
					cb.enabled = false;
			}
		}
		else if (m_buildingIG != null)
		{
			for (int i = 0; i < 4; i++)
			{
				if (m_buildingIG.m_cardSlots[i] != null)
				{
					m_checkboxUpgrades[i].enabled = true;	
				}
			}
		}
	}


	#region Queue
	protected override void UpdateQueue()
	{
		// Clears all four displays first, so entries beyond the current queue length end up
		// hidden.
		for (int i = 0; i < queueItems.Length; i++) 
		{
			queueItems[i].Reset();	
		}
		
		// The queue count must not exceed the four queue items.
		for (int i = 0; i < m_building.m_cardQueue.Count; i++) 
		{
			queueItems[i].mainSprite.spriteName = m_building.m_cardQueue[i].m_cardDefinition.bubbleGfx;
			queueItems[i].mainSprite.enabled = true;
			
			for (int j = 0; j < m_building.m_cardQueue[i].m_cardUpgrades.Count; j++) 
			{
				// Each upgrade entry's key picks which of the four upgrade sprites shows that
				// upgrade's bubble graphic, so keys must be 0 to 3.
				foreach(KeyValuePair<int,CardDefinition> entry in m_building.m_cardQueue[i].m_cardUpgrades)
				{
					queueItems[i].upgrades[entry.Key].spriteName = entry.Value.bubbleGfx;
					queueItems[i].upgrades[entry.Key].enabled = true;
				}
			}
		}
	}
	#endregion
}
