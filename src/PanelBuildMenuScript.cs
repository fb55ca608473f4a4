/*
 * Drives the build menu for one building plot. Activate records the plot, subclasses lock or
 * highlight their faction's buttons, and each click handler asks ControllerBattlefield to build a
 * prefab from the active player's faction set on that plot. The ShouldAllow methods gate the
 * resource, card and Weirdboy buildings by tutorial stage. Subclasses call them with false when
 * drawing buttons, so opening the menu never advances the tutorial, while click handlers pass true
 * so only a build click does. The Dark Angels and Ork click handlers live here; the Imperial Guard
 * ones live in their own subclass.
 */
using static Radical;

public class PanelBuildMenuScript : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Plot the next build goes to, set by Activate or the activeSlot property and read by every
	/// click handler; it stays null until one of them runs.
	/// </summary>
	protected BuildingPlot m_activeSlot;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// Subclass overrides call this base first, then set each button's lock and highlight state.
	/// </summary>
	public virtual void Activate( BuildingPlot _activeSlot )
	{
		m_activeSlot = _activeSlot;
	}

	/// <summary>
	/// Shows the button and sets its look: when locked the UIButton is disabled and the locked
	/// background replaces the normal one, and the highlight sprite is switched on its own flag,
	/// independent of the lock.
	/// </summary>
	protected void LockButton(UnityEngine.GameObject buildBtn, bool bLock, bool bHighlight)
	{
		// The button is made visible even when locked, so a locked button still shows with its
		// locked background.
		buildBtn.SetActive(true);

		UIButton uiButton = buildBtn.GetComponent<UIButton>();
		if (uiButton != null)
		{
			uiButton.isEnabled = !bLock;
		}

		// Passing true includes inactive children; without it a background hidden by an earlier
		// call could never be shown again.
		UISprite[] sprites = buildBtn.GetComponentsInChildren<UISprite>(true);

		// Only the three sprites with these exact names are changed; any other child sprite keeps
		// its state.
		foreach(UISprite sprite in sprites)
		{
			if (sprite.name == "Background")
			{
				NGUITools.SetActive(sprite.gameObject, !bLock);
			}
			else if (sprite.name == "Background_locked")
			{
				NGUITools.SetActive(sprite.gameObject, bLock);
			}
			else if (sprite.name == "Background_highlight")
			{
				NGUITools.SetActive(sprite.gameObject, bHighlight);
			}
		}
	}

	/// <summary>
	/// Outside the Frazzle tutorial the tower is always allowed. Inside it, a current
	/// BBS_BUILD_WEIRD stage allows and highlights (advancing that stage if asked); an easy battle
	/// or capture three lanes stage allows without highlight; any other stage refuses.
	/// bShouldHighlight ends true only on the first path.
	/// </summary>
	protected bool ShouldAllowWeirdboyTower(bool bAdvanceTutorialOnAllow, out bool bShouldHighlight)
	{
		bShouldHighlight = false;

		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new[] { TutorialManager.TutorialType.TT_ORK_FRAZZLE }))
		{
			TutorialManager.BasicBuildingStages[] tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();

			if (tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_BUILD_WEIRD) != -1)
			{
				bShouldHighlight = true;

				if(bAdvanceTutorialOnAllow)
				{
					// Only click handlers pass true, so the stage moves on just before a real
					// build, never when the menu is merely shown.
					TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_BUILD_WEIRD);
				}

				return true;
			}
			else if (tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE) != -1 ||
			         tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES) != -1)
			{
				return true;
			}

			return false;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Same rule as ShouldAllowWeirdboyTower, but gated by any of the nine listed tutorials and
	/// keyed on BBS_BUILD_COMMS.
	/// </summary>
	protected bool ShouldAllowPrimaryResourceGenerator(bool bAdvanceTutorialOnAllow, out bool bShouldHighlight)
	{
		bShouldHighlight = false;

		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new[] {
			TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING,
			TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
			TutorialManager.TutorialType.TT_DA_GRENADE,
			TutorialManager.TutorialType.TT_IG_AEGIS,
			TutorialManager.TutorialType.TT_IG_EMPEROR,
			TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
			TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
			TutorialManager.TutorialType.TT_ORK_GRETCHIN,
			TutorialManager.TutorialType.TT_ORK_FRAZZLE}))
		{
			TutorialManager.BasicBuildingStages[] tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();

			if (tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_BUILD_COMMS) != -1)
			{
				bShouldHighlight = true;

				if (bAdvanceTutorialOnAllow)
				{
					TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_BUILD_COMMS);
				}

				return true;
			}
			else if (tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE) != -1 ||
			         tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES) != -1)
			{
				return true;
			}

			return false;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Same rule again, gated by the same nine tutorials and keyed on BBS_BUILD_UNIT_PRODUCER.
	/// </summary>
	protected bool ShouldAllowBasicCardGenerator(bool bAdvanceTutorialOnAllow, out bool bShouldHighlight)
	{
		bShouldHighlight = false;

		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new[] {
			TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING,
			TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
			TutorialManager.TutorialType.TT_DA_GRENADE,
			TutorialManager.TutorialType.TT_IG_AEGIS,
			TutorialManager.TutorialType.TT_IG_EMPEROR,
			TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
			TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
			TutorialManager.TutorialType.TT_ORK_GRETCHIN,
			TutorialManager.TutorialType.TT_ORK_FRAZZLE}))
		{
			TutorialManager.BasicBuildingStages[] tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();

			if (tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_BUILD_UNIT_PRODUCER) != -1)
			{
				bShouldHighlight = true;

				if (bAdvanceTutorialOnAllow)
				{
					TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_BUILD_UNIT_PRODUCER);
				}

				return true;
			}
			else if (tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE) != -1 ||
			         tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES) != -1)
			{
				return true;
			}

			return false;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// On click the highlight result is discarded; only the allow decision and the tutorial advance
	/// matter.
	/// </summary>
	public void OnClickBuildHyperios()
	{
		bool bHighlight;

		if (ShouldAllowPrimaryResourceGenerator(true, out bHighlight))
		{
			// Prefabs come from the Dark Angels set of whichever player is active, built on the
			// stored plot.
			ControllerBattlefield.Instance.Build(m_activeSlot, ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(ControllerBattlefield.Instance.activePlayer).PrefabBuildingHyperiosRef);
		}
	}
	
	public void OnClickBuildDropPod()
	{
		bool bHighlight;

		if (ShouldAllowBasicCardGenerator(true, out bHighlight))
		{
			ControllerBattlefield.Instance.Build(m_activeSlot, ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(ControllerBattlefield.Instance.activePlayer).PrefabBuildingDropPodRef);
		}
	}
	
	/// <summary>
	/// No tutorial gate here; only the lock state set in Activate governs this button.
	/// </summary>
	public void OnClickBuildStormraven()
	{
		ControllerBattlefield.Instance.Build(m_activeSlot, ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(ControllerBattlefield.Instance.activePlayer).PrefabBuildingStormravenRef);
	}
	
	public void OnClickBuildRhino()
	{
		ControllerBattlefield.Instance.Build(m_activeSlot, ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(ControllerBattlefield.Instance.activePlayer).PrefabBuildingRhinoRef);
	}
	
	/// <summary>
	/// The Ork resource building shares the same tutorial gate as Hyperios and Vox.
	/// </summary>
	public void OnClickBuildMoonCamp()
	{
		bool bHighlight;

		if (ShouldAllowPrimaryResourceGenerator(true, out bHighlight))
		{
			ControllerBattlefield.Instance.Build(m_activeSlot, ControllerBattlefield.Instance.BattlefieldPrefabsOrks(ControllerBattlefield.Instance.activePlayer).PrefabBuildingMoonCampRef);
		}
	}
	
	public void OnClickBuildWarbossHut()
	{
		bool bHighlight;

		if (ShouldAllowBasicCardGenerator(true, out bHighlight))
		{
			ControllerBattlefield.Instance.Build(m_activeSlot, ControllerBattlefield.Instance.BattlefieldPrefabsOrks(ControllerBattlefield.Instance.activePlayer).PrefabBuildingWarbossHutRef);
		}
	}
	
	public void OnClickBuildMekShop()
	{
		ControllerBattlefield.Instance.Build(m_activeSlot, ControllerBattlefield.Instance.BattlefieldPrefabsOrks(ControllerBattlefield.Instance.activePlayer).PrefabBuildingMekShopRef);
	}

	public void OnClickBuildWeirdboyTower()
	{
		bool bHighlight;

		if (ShouldAllowWeirdboyTower(true, out bHighlight))
		{
			ControllerBattlefield.Instance.Build(m_activeSlot, ControllerBattlefield.Instance.BattlefieldPrefabsOrks(ControllerBattlefield.Instance.activePlayer).PrefabBuildingWeirdboyTowerRef);
		}
	}

	/// <summary>
	/// Lets other code read or replace the target plot without going through Activate, so no
	/// buttons are refreshed.
	/// </summary>
	public BuildingPlot activeSlot
	{
		get		{	return m_activeSlot;	}
		set		{	m_activeSlot = value;	}
	}
} // class PanelBuildMenuScript
