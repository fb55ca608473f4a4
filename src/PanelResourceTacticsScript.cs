/*
 * Runs the tactics panel for one selected building. Activate stores the building and sets the
 * upgrade button, its price and the retire button from the building's type, its upgrade flag and
 * the owner's faction skill. RetireBuilding and UpgradeResourceBuilding then act on that stored
 * building, and both do nothing while none is stored. The upgrade is both priced and charged at
 * twice the building's gold cost.
 */
using UnityEngine;
using static SocialProfile;

public class PanelResourceTacticsScript : MonoBehaviour
{
	private Building m_activeBuilding;
	
	// UI references
	public UIButton upgradeButton;
	public UILabel buildingName;
	public UISprite upgradeSprite;
	public UILabel upgradePrice;
	public UILabel m_header;
	public MenuButton2 m_retireBtn;
	public UILabel retirePrice;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// bLock disables clicks and swaps which of the "Background" and "Background_locked" children
	/// is active, while bHighlight separately toggles "Background_highlight"; children with other
	/// names are untouched. Passing true to GetComponentsInChildren includes inactive sprites, so a
	/// hidden background can be switched back on.
	/// </summary>
	protected void LockButton(UIButton buildBtn, bool bLock, bool bHighlight)
	{
		// Disable the button so it can't be clicked
		UIButton btn = buildBtn;
	    
		if (btn != null)
		    btn.isEnabled = !bLock;
	
		// Fade the button so it becomes semi-transparent
		UISprite[] children = buildBtn.GetComponentsInChildren<UISprite> (true);
	    
		foreach (UISprite child in children)
		{
			if (child.name == "Background")
				NGUITools.SetActive(child.gameObject, !bLock);
			else if (child.name == "Background_locked")
				NGUITools.SetActive(child.gameObject, bLock);
			else if (child.name == "Background_highlight")
				NGUITools.SetActive(child.gameObject, bHighlight);
		}
	}
	
	/// <summary>
	/// The upgrade button is first reset to enabled and transparent, so state left by the
	/// previously shown building does not carry over before the type-specific branch decides.
	/// </summary>
	public void Activate(Building _activeBuilding)
	{
		bool resourceUpgradeEnabled = false;
		
		upgradeButton.enabled = true;
		upgradeButton.isEnabled = true;
		Color gold_col = Color.white;
		gold_col.a = 0f;
		upgradeButton.defaultColor = gold_col;
		upgradeButton.disabledColor.a = 0f;
		m_activeBuilding = _activeBuilding;
		// This tower type has no upgrade, so its button and labels are faded out and the button is
		// disabled.
		if (m_activeBuilding.type == Building.BuildingType.O_WEIRDBOY_TOWER)
		{
			upgradeSprite.alpha = 0.0f;
			buildingName.alpha = 0.0f;
			upgradePrice.alpha = 0.0f;
			upgradeButton.enabled = false;
			upgradeButton.isEnabled = false;
		}
		else
		{
			gold_col = Color.white;
			gold_col.a = 1f;
			upgradeButton.defaultColor = gold_col;
			upgradeButton.disabledColor.a = 1f;
			upgradeSprite.alpha = 1f;
			buildingName.alpha = 1f;
			upgradePrice.alpha = 1f;
			
			
			// For example, goldCost 150 shows "300", the same amount UpgradeResourceBuilding later
			// charges.
			upgradePrice.text = string.Empty + (m_activeBuilding.goldCost * 2);
			// A faction ID not listed here leaves resourceUpgradeEnabled false, which locks the
			// button below.
			switch (m_activeBuilding.player.faction.FactionID)
			{
			case "Orks":
			{
				resourceUpgradeEnabled = m_activeBuilding.player.GetSkillState("O_SKILL_UpgradeResource");
				break;
			}
			case "ImpG":
			{
				resourceUpgradeEnabled = m_activeBuilding.player.GetSkillState("IG_SKILL_UpgradeResource");
				break;
			}
			case "DarkAngels":
			{
				resourceUpgradeEnabled = m_activeBuilding.player.GetSkillState("DA_SKILL_UpgradeResource");
				break;
			}
			}
			
			if (resourceUpgradeEnabled)
			{
				BuildingPrimaryResourceGen pBuilding = m_activeBuilding as BuildingPrimaryResourceGen;
				upgradeButton.isEnabled = !pBuilding.hasUpgrade;
				upgradeButton.UpdateColor(!pBuilding.hasUpgrade, true);		//force an update so the button doesn't mysteriously remain lit
				
				// Retire Cost changes for upgraded resource buildings
				if (pBuilding.hasUpgrade)
				{
					retirePrice.text = "+" + m_activeBuilding.goldCost;
				}
				else
				{
					// The half is not rounded, so a cost of 75 shows "+37.5".
					retirePrice.text = "+" + (m_activeBuilding.goldCost * 0.5);
				}
			}
			else
			{
				LockButton(upgradeButton, true, false);
			}
		}

		// Update the retire button based on the building type
		if (m_retireBtn != null && m_header != null)
		{
			// Only these two types restyle the retire button and header; for any other type both
			// keep whatever they showed before.
			if (m_activeBuilding.type == Building.BuildingType.O_BAD_MOON_CAMP)
			{
				m_retireBtn.normalBackdropSprite = "bad_moon_camp";
				m_retireBtn.hoverBackdropSprite = "bad_moon_camp";
				m_retireBtn.pushedBackdropSprite = "bad_moon_camp";
				m_retireBtn.labelText = StringDB.Get("S_RETIRE");
				m_retireBtn.SyncChildren();
				m_header.text = StringDB.Get("S_MOON_CAMP");
			}
			else if (m_activeBuilding.type == Building.BuildingType.O_WEIRDBOY_TOWER)
			{
    			m_retireBtn.normalBackdropSprite = "weirdboy_tower";
				m_retireBtn.hoverBackdropSprite = "weirdboy_tower";
				m_retireBtn.pushedBackdropSprite = "weirdboy_tower";
				m_retireBtn.labelText = StringDB.Get("S_RETIRE");
				m_retireBtn.SyncChildren();
				m_header.text = StringDB.Get("S_WEIRDBOY_TOWER");
			}
		}
	}
	
	public void RetireBuilding()
	{
		if (m_activeBuilding != null)
		{
			m_activeBuilding.RetireBuilding();
			ControllerBattlefield.Instance.CloseTacticsWindow(m_activeBuilding.gameObject);
		}
	}
	
	/// <summary>
	/// With enough gold it upgrades the building, sets the button from the new flag, deducts the
	/// doubled cost as negative gold and shows the full cost as the retire price. Otherwise the
	/// warning carries the shortfall: a cost of 150 with 250 gold gives "50".
	/// </summary>
	public void UpgradeResourceBuilding()
	{
		if (m_activeBuilding != null)
		{
			BuildingPrimaryResourceGen pBuilding = m_activeBuilding as BuildingPrimaryResourceGen;
			
			//Weird boy tower cannot be upgraded
			if (m_activeBuilding.type != Building.BuildingType.O_WEIRDBOY_TOWER)
			{
				if (pBuilding.player.resource_gold >= (pBuilding.goldCost * 2))
				{
					pBuilding.UpgradeResourceBuilding();
					upgradeButton.isEnabled = !pBuilding.hasUpgrade;
					upgradeButton.UpdateColor(!pBuilding.hasUpgrade, true);
					pBuilding.player.AddGold(-((int)(pBuilding.goldCost * 2)));
		
					retirePrice.text = "+" + m_activeBuilding.goldCost;
				}
				else
				{
					ControllerBattlefield.Instance.DisplayMessage(ControllerMessages.BattleMessageType.BATTLE_MESSAGE_GOLD_WARNING, ((pBuilding.goldCost * 2) - pBuilding.player.resource_gold).ToString());
				}
			}
		}
	}
	
	
	public Building building
	{
		get { return m_activeBuilding; }
		set { m_activeBuilding = value; }
	}
}
