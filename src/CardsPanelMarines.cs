/*
 * Drives the upgrade panel for a card generator building of the BuildingCardGeneratorDA kind. Four
 * checkboxes, one per upgrade slot, toggle upgrades on the building, and three queue rows show the
 * waiting cards with their attached upgrades. Activate fills icons, prices and checked states from
 * the building's card slots, then calls UpdateUpgrades and UpdateQueue. Each checkbox handler
 * forwards the change to ToggleUpgrade and recounts the selections, so unchecked boxes lock once
 * the limit is reached. During the grenade tutorial AllowTickingUpgrade can refuse a tick, and
 * m_bIgnoreTutorials bypasses that gate while the panel sets checkboxes itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CardsPanelMarines : CardsPanel
{
    /// <summary>
    /// While true, AllowTickingUpgrade lets every change through; Start and Activate raise it while
    /// they set checkboxes from code, so the tutorial gate only applies outside those setup steps.
    /// </summary>
    bool m_bIgnoreTutorials = false;
    /// <summary>
    /// Set only while OnGrenadeModeChange reverts a refused tick, so that if the revert re-enters
    /// the handler it returns at once instead of looping.
    /// </summary>
    bool m_recursionCheck = false;
    /// <summary>
    /// Typed view of the base m_building, cast in Activate; the toggle handlers and UpdateUpgrades
    /// read its card slots, so they need Activate to have run first.
    /// </summary>
    private BuildingCardGeneratorDA m_buildingDA = null;

    public UISprite		spriteMarine;
    public UISlicedSprite		spriteGrenade;
    public UISlicedSprite		spriteAbility;
    public UISlicedSprite		spriteSergeant;
    public UISlicedSprite		spriteWeapon;

    public UICheckbox		checkboxGrenade;
    public UICheckbox		checkboxAbility;
    public UICheckbox		checkboxSergeant;
    public UICheckbox		checkboxWeapon;
    /// <summary>
    /// Activate searches each group by child name for a queue_item sprite and the upgrade1 to
    /// upgrade4 sprites; queueItems holds three entries built from them.
    /// </summary>
    public GameObject[] queueItemGroups;
    QueueItem[] queueItems;

    /// <summary>
    /// Number of checkboxes that may be ticked at once; UpdateUpgrades locks the unchecked boxes
    /// when the ticked count reaches it.
    /// </summary>
    int maxUpgrades;

    public UILabel m_xyUpgradeLabel;
    public UILabel m_baseCost;
    public UILabel m_grenadeCost;
    public UILabel m_abilityCost;
    public UILabel m_weaponCost;
    public UILabel m_sergeantCost;

	// Use this for initialization
	void Start ()
    {
        // One, plus one for each command skill the player owns, so owning all three gives 4;
        // Activate later replaces this with the building's own maxUpgrades.
        maxUpgrades = 1;
        if (ControllerBattlefield.Instance.activePlayer.GetSkillState("DA_SKILL_Command1"))
        {
            ++maxUpgrades;
        }
        if (ControllerBattlefield.Instance.activePlayer.GetSkillState("DA_SKILL_Command2"))
        {
            ++maxUpgrades;
        }
        if (ControllerBattlefield.Instance.activePlayer.GetSkillState("DA_SKILL_Command3"))
        {
            ++maxUpgrades;
        }
        // Bypass the tutorial gate so that clearing the boxes here cannot be refused.
        m_bIgnoreTutorials = true;
        //Deal with the checkboxes
        checkboxGrenade.isChecked = false;
        checkboxAbility.isChecked = false;
        checkboxSergeant.isChecked = false;
        checkboxWeapon.isChecked = false;
        m_bIgnoreTutorials = false;
    }

    protected override void OnTutorialUpdate()
    {
        UpdateTutorialHighlight(BuildingCardGeneratorDA.CardUpgrades.UPGRADE_GRENADE, checkboxGrenade.gameObject);
    }

    protected override void Update()
    {
        base.Update();
    }

    bool ShouldHighlightUpgrade(BuildingCardGeneratorDA.CardUpgrades upgrade)
    {
        // True only for the grenade upgrade while a grenade tutorial is active and its stage list
        // contains the frag highlight stage; every other case returns false.
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_DA_GRENADE}))
        {
            TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            if ( (stages.IndexOf(TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_FRAG_UPG) != -1) && (upgrade == BuildingCardGeneratorDA.CardUpgrades.UPGRADE_GRENADE))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Outside the grenade tutorial every change is allowed. Inside it, every upgrade is allowed
    /// once the capture-three-lanes or easy-battle stage is listed; at the frag highlight stage
    /// only the grenade is allowed, and anything else is refused.
    /// </summary>
    bool AllowTickingUpgrade(BuildingCardGeneratorDA.CardUpgrades upgrade, bool bAdvanceTutorialIfAllowed)
    {
        if (m_bIgnoreTutorials)
        {
            return true;
        }

        if ( TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive( new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_DA_GRENADE } ) )
        {
            TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            if (stages.IndexOf(TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES) != -1 ||
                stages.IndexOf(TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE) != -1)
            {
                return true;
            }
            else if ((stages.IndexOf(TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_FRAG_UPG) != -1) && (upgrade == BuildingCardGeneratorDA.CardUpgrades.UPGRADE_GRENADE))
            {
                // In OnGrenadeModeChange this flag is the new checkbox state, so only a tick moves
                // the tutorial past the highlight stage; the highlight is then refreshed against
                // the advanced stage list and the cost highlight is shown.
                if (bAdvanceTutorialIfAllowed)
                {
                    TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_FRAG_UPG);
                    UpdateTutorialHighlight(BuildingCardGeneratorDA.CardUpgrades.UPGRADE_GRENADE, checkboxGrenade.gameObject);
                    ShowTutorialCostHighlight(true);
                }
                return true;
            }
            return false;
        }
        return true;
    }

    void UpdateTutorialHighlight(BuildingCardGeneratorDA.CardUpgrades upg, GameObject upgSprite)
    {
        if (upgSprite != null)
        {
            // Walks every UISprite below the given object and switches only those named
            // TutorialHighlight, so the same call both shows and hides the marker.
            UISprite[] widgets = TransformExtensions.GetAllComponentsInChildren<UISprite>(upgSprite);
            if (widgets != null)
            {
                foreach (UISprite widget in widgets)
                {
                    if (widget.name == "TutorialHighlight")
                    {
                        NGUITools.SetActive(widget.gameObject, ShouldHighlightUpgrade(upg));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Order matters here: base.Activate runs first because m_building and its m_currentCardDef are
    /// read right after it, and UpdateUpgrades follows the slot setup because it counts the checked
    /// states set here.
    /// </summary>
    public override void Activate(BuildingCardGenerator _building)
    {
        base.Activate(_building);
        m_buildingDA = (BuildingCardGeneratorDA)_building;
        maxUpgrades = m_buildingDA.maxUpgrades;

        spriteMarine.spriteName = m_building.m_currentCardDef.upgradeIcon;

        if (m_baseCost != null)
        {
            m_baseCost.text = m_building.m_currentCardDef.price.ToString();
        }

        checkboxGrenade.enabled = false;
        spriteGrenade.spriteName = "da_upgrade_locked";
        // From here to the end of Activate the tutorial gate is bypassed, so restoring a slot's
        // saved state cannot be refused and cannot advance a tutorial.
        m_bIgnoreTutorials = true;
        // All four slots follow the same pattern. A null slot keeps the locked icon, a disabled
        // checkbox, a hidden cost and an unchecked box. A filled slot shows its icon and price and
        // takes its checked state from bEnabled.
        if (m_buildingDA.m_cardSlots[0] != null)
        {
            checkboxGrenade.enabled = true;
            m_grenadeCost.enabled = true;
            spriteGrenade.spriteName = m_buildingDA.m_cardSlots[0].cardDefinition.upgradeIcon;
            UpdateTutorialHighlight(BuildingCardGeneratorDA.CardUpgrades.UPGRADE_GRENADE, checkboxGrenade.gameObject);

            if (m_grenadeCost != null)
            {
                m_grenadeCost.text = m_buildingDA.m_cardSlots[0].cardDefinition.price.ToString();
            }


            if (m_buildingDA.m_cardSlots[0].bEnabled)
            {
                checkboxGrenade.isChecked = true;
            }
            else
            {
                checkboxGrenade.isChecked = false;
            }
        }
        else
        {
            checkboxGrenade.isChecked = false;
            m_grenadeCost.enabled = false;
        }

        checkboxAbility.enabled = false;
        spriteAbility.spriteName = "da_upgrade_locked";
        m_abilityCost.enabled = false;
        if (m_buildingDA.m_cardSlots[1] != null)
        {
            checkboxAbility.enabled = true;
            m_abilityCost.enabled = true;
            spriteAbility.spriteName = m_buildingDA.m_cardSlots[1].cardDefinition.upgradeIcon;

            if (m_abilityCost != null)
            {
                m_abilityCost.text = m_buildingDA.m_cardSlots[1].cardDefinition.price.ToString();
            }

            if (m_buildingDA.m_cardSlots[1].bEnabled)
            {
                checkboxAbility.isChecked = true;
            }
            else
            {
                checkboxAbility.isChecked = false;
            }
        }
        else
        {
            checkboxAbility.isChecked = false;
            m_abilityCost.enabled = false;
        }

        checkboxSergeant.enabled = false;
        spriteSergeant.spriteName = "da_upgrade_locked";

        m_sergeantCost.enabled = false;
        if (m_buildingDA.m_cardSlots[2] != null)
        {
            checkboxSergeant.enabled = true;
            m_sergeantCost.enabled = true;
            spriteSergeant.spriteName = m_buildingDA.m_cardSlots[2].cardDefinition.upgradeIcon;

            if (m_sergeantCost != null)
            {
                m_sergeantCost.text = m_buildingDA.m_cardSlots[2].cardDefinition.price.ToString();
            }

            if (m_buildingDA.m_cardSlots[2].bEnabled)
            {
                checkboxSergeant.isChecked = true;
            }
            else
            {
                checkboxSergeant.isChecked = false;
            }

        }
        else
        {
            checkboxSergeant.isChecked = false;
            m_sergeantCost.enabled = false;
        }

        checkboxWeapon.enabled = false;
        spriteWeapon.spriteName = "da_upgrade_locked";
        if (m_buildingDA.m_cardSlots[3] != null)
        {
            checkboxWeapon.enabled = true;
            m_weaponCost.enabled = true;
            spriteWeapon.spriteName = m_buildingDA.m_cardSlots[3].cardDefinition.upgradeIcon;
            if (m_weaponCost != null)
            {
                m_weaponCost.text = m_buildingDA.m_cardSlots[3].cardDefinition.price.ToString();
            }

            if (m_buildingDA.m_cardSlots[3].bEnabled)
            {
                checkboxWeapon.isChecked = true;
            }
            else
            {
                checkboxWeapon.isChecked = false;
            }


        }
        else
        {
            checkboxWeapon.isChecked = false;

            m_weaponCost.enabled = false;
        }

        // Fixed at three entries, so queueItemGroups must hold no more than three groups and the
        // building queue no more than three cards for the indexing to stay in range.
        queueItems = new QueueItem[3];
        for (int i = 0; i < queueItemGroups.Length; ++i)
        {
            // Transform.Find by a plain name looks only at direct children, so each group needs
            // children named exactly queue_item and upgrade1 to upgrade4.
            UISprite mainSprite = queueItemGroups[i].transform.Find("queue_item").GetComponent<UISprite>();
            UISprite[] upgrades = new UISprite[4];
            upgrades[0] = queueItemGroups[i].transform.Find("upgrade1").GetComponent<UISprite>();
            upgrades[1] = queueItemGroups[i].transform.Find("upgrade2").GetComponent<UISprite>();
            upgrades[2] = queueItemGroups[i].transform.Find("upgrade3").GetComponent<UISprite>();
            upgrades[3] = queueItemGroups[i].transform.Find("upgrade4").GetComponent<UISprite>();
            queueItems[i] = new QueueItem(mainSprite, upgrades);
        }

        UpdateUpgrades();

        UpdateQueue();
        
        m_bIgnoreTutorials = false;
    }

    public void OnGrenadeModeChange(bool bState)
    {
        if (m_recursionCheck)
        {
            return;
        }
        // bState doubles as the advance flag, so unticking the grenade never advances the
        // tutorial.
        if ( AllowTickingUpgrade( BuildingCardGeneratorDA.CardUpgrades.UPGRADE_GRENADE, bState ) )
        {
            // Unity's bool conversion of m_building is false when the building is null or
            // destroyed; the recount still runs, so the label and the locks follow the checkbox.
            if ((bool)m_building)
            {
                m_buildingDA.ToggleUpgrade(BuildingCardGeneratorDA.CardUpgrades.UPGRADE_GRENADE, bState);
            }
            UpdateUpgrades();
        }
        else
        {
            // On a refused tick, set the checkbox back to its previous state with the guard
            // raised.
            m_recursionCheck = true;
            checkboxGrenade.isChecked = !bState;
            m_recursionCheck = false;
        }
    }

    /// <summary>
    /// Unlike the grenade handler, this handler and the sergeant and weapon handlers skip the
    /// tutorial gate and always forward the change.
    /// </summary>
    public void OnAbilityModeChange(bool bState)
    {
        if ((bool)m_building)
        {
            m_buildingDA.ToggleUpgrade(BuildingCardGeneratorDA.CardUpgrades.UPGRADE_ABILITY, bState);
        }
        UpdateUpgrades();
    }

    public void OnSergeantModeChange(bool bState)
    {
        if ((bool)m_building)
        {
            m_buildingDA.ToggleUpgrade(BuildingCardGeneratorDA.CardUpgrades.UPGRADE_SERGEANT, bState);
        }

        UpdateUpgrades();
    }

    public void OnWeaponModeChange(bool bState)
    {
        if ((bool)m_building)
        {
            m_buildingDA.ToggleUpgrade(BuildingCardGeneratorDA.CardUpgrades.UPGRADE_WEAPON, bState);
        }

        UpdateUpgrades();
    }


    /// <summary>
    /// Counts ticked boxes from the checkboxes themselves, not from the building, then refreshes
    /// the X of Y label and the locks.
    /// </summary>
    protected void UpdateUpgrades()
    {
        int upgradesSelected = 0;

        if (checkboxGrenade.isChecked)
        {
            ++upgradesSelected;
        }
        if (checkboxAbility.isChecked)
        {
            ++upgradesSelected;
        }
        if (checkboxSergeant.isChecked)
        {
            ++upgradesSelected;
        }
        if (checkboxWeapon.isChecked)
        {
            ++upgradesSelected;
        }

        if (m_xyUpgradeLabel != null)
        {
            if (maxUpgrades > 0)
            {
                // For example, with two boxes ticked and maxUpgrades 3, %X% becomes 2 and %Y%
                // becomes 3 in the localized string.
                m_xyUpgradeLabel.text = StringDB.Get("S_XY_UPGRADES_SELECTED").Replace("%X%", upgradesSelected.ToString()).Replace("%Y%", maxUpgrades.ToString());
                m_xyUpgradeLabel.enabled = true;
            }
            else
            {
                m_xyUpgradeLabel.enabled = false;
            }
        }

        // At the limit only unchecked boxes are disabled, so ticked ones can still be unticked.
        // With maxUpgrades 1 and the grenade ticked, the ability, sergeant and weapon boxes lock.
        // With maxUpgrades 0 the label hides and every unchecked box locks, since 0 >= 0.
        if (upgradesSelected >= maxUpgrades)
        {
            if (checkboxGrenade.isChecked == false)
            {
                checkboxGrenade.enabled = false;
            }

            if (checkboxAbility.isChecked == false)
            {
                checkboxAbility.enabled = false;
            }

            if (checkboxSergeant.isChecked == false)
            {
                checkboxSergeant.enabled = false;
            }

            if (checkboxWeapon.isChecked == false)
            {
                checkboxWeapon.enabled = false;
            }
        }
        else
        {
            // Below the limit, only boxes whose slot holds a card are re-enabled, which keeps
            // empty slots locked as Activate left them.
            if (m_buildingDA.m_cardSlots[0] != null)
            {
                checkboxGrenade.enabled = true;
            }
            if (m_buildingDA.m_cardSlots[1] != null)
            {
                checkboxAbility.enabled = true;
            }
            if (m_buildingDA.m_cardSlots[2] != null)
            {
                checkboxSergeant.enabled = true;
            }
            if (m_buildingDA.m_cardSlots[3] != null)
            {
                checkboxWeapon.enabled = true;
            }
        }
    }


    protected override void UpdateQueue()
    {
        // Clears all three rows before refilling, so rows beyond the queue length stay hidden.
        for (int i = 0; i < queueItems.Length; ++i)
        {
            queueItems[i].Reset();
        }
        for (int i = 0; i < m_building.m_cardQueue.Count; ++i)
        {
            queueItems[i].mainSprite.spriteName = m_building.m_cardQueue[i].m_cardDefinition.bubbleGfx;
            queueItems[i].mainSprite.enabled = true;
            for (int j = 0; j < m_building.m_cardQueue[i].m_cardUpgrades.Count; ++j)
            {
                // Each upgrade's key picks the sprite, so keys must lie in 0 to 3; key 0 maps to
                // upgrade1 and key 3 to upgrade4.
                foreach (KeyValuePair<int, CardDefinition> upgrade in m_building.m_cardQueue[i].m_cardUpgrades)
                {
                    queueItems[i].upgrades[upgrade.Key].spriteName = upgrade.Value.bubbleGfx;
                    queueItems[i].upgrades[upgrade.Key].enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Holds one queue row's main sprite and its four upgrade sprites; Reset blanks and hides all
    /// of them.
    /// </summary>
    class QueueItem
    {
        public QueueItem(UISprite _mainSprite, UISprite[] _upgrades)
        {
            mainSprite = _mainSprite;
            upgrades = _upgrades;
        }

        public void Reset()
        {
            mainSprite.spriteName = string.Empty;
            mainSprite.enabled = false;
            for (int i = 0; i < upgrades.Length; ++i)
            {
                upgrades[i].spriteName = string.Empty;
                upgrades[i].enabled = false;
            }
        }
        public UISprite mainSprite;
        public UISprite[] upgrades;
    }
}
