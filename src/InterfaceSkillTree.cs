/*
 * Drives the skill tree screen: it switches between the battle-skill and hero-skill tabs, shows a
 * description window for the skill selected in ControllerSkills, and spends skill points when the
 * player learns one. Start sets the faction theme, fills the skill point and XP displays, and may
 * start a tutorial. Update then runs every frame to keep the tab highlights in line with the
 * current tutorial stage. The click handlers call ControllerSkills to learn, unlearn or deselect.
 * When the multiplayer skill tree is on, point use and learnt skills are also copied to other
 * multiplayer profiles that share the active faction.
 */
using System;
using UnityEngine;

public class InterfaceSkillTree : MonoBehaviour
{
    // Position adjust of the corner skill tree pieces to sync them between screen positions left/right
    [Serializable]
    public class ThemeFixedOffset
    {
        public string m_theme;
        public Vector2 m_currentCornerPieceOffset = Vector2.zero;
    }

    /// <summary>
    /// Looked up by theme name in the currentTheme setter. When several entries share a name, the
    /// last one in the array wins.
    /// </summary>
    public ThemeFixedOffset[] m_themeOffsets;
    /// <summary>
    /// Null until currentTheme is first set to a name that matches an entry; while it is null the
    /// getter returns an empty string.
    /// </summary>
    private ThemeFixedOffset m_currentTheme = null ;
    public string currentTheme
    {
        get { 
            if( m_currentTheme != null )
                return m_currentTheme.m_theme ;
            return string.Empty ;
        }
        // Linear search with no break, so the last matching entry is used. If nothing matches,
        // m_currentTheme keeps its earlier value. The corner offset then comes from that earlier
        // theme, or is zero if no theme was ever matched.
        set {
            foreach (ThemeFixedOffset of in m_themeOffsets)
            {
                if (of.m_theme == value)
                {
                    m_currentTheme = of;
                }
            }
            if (m_currentTheme != null)
            {
                m_currentCornerPieceOffset = m_currentTheme.m_currentCornerPieceOffset;
            }
            else
            {
                m_currentCornerPieceOffset = Vector2.zero;
            }
        }
    }

    /// <summary>
    /// When true and Versions.finalBuild is false, the learn button stays usable with zero skill
    /// points and learning spends no point.
    /// </summary>
    public static bool UNLIMITED_SKILL = false;
    //reference to the battle skills panel
    public GameObject BattleSkillsPanel;
    //reference to the hero skills panel
    public GameObject HeroSkillsPanel;
    //reference to the battle skills camera
    public GameObject BattleSkillsCamera;
    //reference to the hero skills camera
    public GameObject HeroSkillsCamera;
    //reference to the skills overlay camera
    public GameObject SkillsOverlayCamera;
    //reference to the skill description panel
    public GameObject SkillDescriptionPanel;
    //reference to the skill description camera
    public GameObject SkillDescriptionCamera;
    //reference to the battle skills button
    public UIButton[] battleSkillsButton;
    //reference to the hero skills button
    public UIButton[] heroSkillsButton;
    //reference to the battle skills dock tab hilight
    public GameObject battleSkillsTab;
    //reference tot hero skills dock tab highlight
    public GameObject heroSkillsTab;

    public UILabel m_skillPointsInfo;

    //reference to the learn button
    public GameObject button_learn;
    //reference to the back button
    public GameObject button_back;
    //reference to the table header
    public UILabel skill_label_header;
    //reference to the table description
    public UILabel skill_label_description;
    public UISprite m_skillInfoBackground; // Extra pic

	public GameObject PrefabSkillButton;

    public GameObject PrefabConnector_direct;
    public GameObject PrefabConnector_toTree;
    public GameObject PrefabConnector_link;
    public GameObject PrefabConnector_threeWayClosed;
    public GameObject PrefabConnector_threeWayOpen;
    public GameObject PrefabConnector_cornerBottom;
    public GameObject PrefabConnector_cornerTop;

    public FactionAtlasLoader m_atlasLoader;

    public UISprite m_hintImage;
    public Transform m_hintPanelRight;
    public GameObject m_hintPanel;
    public GameObject m_previewPanel;
    public PreviewModels m_previewModels;

    public Transform screenLeft;
    public Transform screenRight;
    /// <summary>
    /// Local x of m_hintPanelRight, captured in Start. OpenSkillWindow moves the panel back to this
    /// x when it has a model or image to show, and to the origin when it has nothing.
    /// </summary>
    float hintPanelRightX;
    public UISlider m_xpBar;
    /// <summary>
    /// Written only by the currentTheme setter and exposed read-only through
    /// currentCornerPieceOffset.
    /// </summary>
    private Vector2 m_currentCornerPieceOffset = Vector2.zero;
    public Vector2 currentCornerPieceOffset { 
        get { return m_currentCornerPieceOffset;} 
    }
	/**
	 * Start this instance.
	 */
	void Start ()
	{
        // The level load is requested, but the rest of Start still runs in this frame.
        if (Game.Instance == null)
        {
            Application.LoadLevel("scene_void");
        }
        
        // Setting the property looks up the theme offsets, so m_themeOffsets must be assigned
        // before this runs.
        currentTheme = FactionManager.Instance.CurrentFaction.FactionID;
        UpdateSkillPointData() ;
        UpdateXP();

		// Clearing every tutorial first means CheckForTutorials below starts from a state where
		// only the skill-tree checks decide what is triggered.
		TutorialManager.S_Instance().CancelAllTutorials();
		CheckForTutorials();

        hintPanelRightX = m_hintPanelRight.localPosition.x;
        Analytics.Instance.TrackScreenView("Skill Tree");
	}

	void CheckForTutorials()
	{
		// Raid mode counts as multiplayer here, so no tutorials are triggered in either mode.
		bool inMultiplayerGame = NetworkController.Instance.InMultiplayerGame() || Game.Instance.RaidMode;
		if(!inMultiplayerGame)
		{
			bool bSkillTreeTutorialOneActive = TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_GENERAL_SKILL_TREE_ONE } );
			bool bSkillTreeTutorialTwoActive = TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_DA_SKILL_TREE_TWO,
																																			 TutorialManager.TutorialType.TT_ORK_SKILL_TREE_TWO,
																																			 TutorialManager.TutorialType.TT_IG_SKILL_TREE_TWO } );
			// A new tutorial is started only when neither skill-tree tutorial is already running.
			// The type comes from GetSkillToLearn's out parameter and is used only when that call
			// returns a non-null skill.
			if( bSkillTreeTutorialOneActive == false && bSkillTreeTutorialTwoActive == false)
			{
                TutorialManager.TutorialType type;
                if( TutorialManager.S_Instance().GetSkillToLearn( out type) != null)
                {
                    TutorialManager.S_Instance().TriggerTutorial( type );
                }
			}
		}
	}
    /**
     * Show the skill point /available skill point info.
     */
    void UpdateSkillPointData()
    {
        if (m_skillPointsInfo != null)
            m_skillPointsInfo.text = Game.Instance.activePlayerProfile.skillPoints.ToString();
    }

    void UpdateXP()
    {
        PlayerData pd = Game.Instance.activePlayerProfile;
        // The bar shows progress within the current level. For example, with thresholds of 1000
        // for the previous level and 1500 for this one and 1200 experience, (1200 - 1000) / 500
        // gives 0.4.
        int start = pd.GetNextLevelXP(pd.experienceLevel-1);
        int end = pd.GetNextLevelXP(pd.experienceLevel);
        int total = end - start;
        int xp = pd.experience;
        float percentage = (float)( xp - start ) / (float)total;

        if (m_xpBar != null)
            m_xpBar.sliderValue = percentage;
    }

	void TutorialUpdate()
	{
		bool inMultiplayerGame = NetworkController.Instance.InMultiplayerGame() || Game.Instance.RaidMode;
		// Runs every frame through Update. It acts only during one of the three second skill-tree
		// tutorials and outside multiplayer or raid mode.
		if (!inMultiplayerGame && TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_DA_SKILL_TREE_TWO, TutorialManager.TutorialType.TT_ORK_SKILL_TREE_TWO, TutorialManager.TutorialType.TT_IG_SKILL_TREE_TWO } ) )
		{
			TutorialManager.MenuTutorialStages[] currentStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.MenuTutorialStages>();

			// Each pass sets both tab highlights, so when several stages are active the last one
			// in the array decides what is shown.
			foreach (TutorialManager.MenuTutorialStages stage in currentStages)
			{
				switch (stage)
				{
				// The intro stage highlights both the battle tab and the hero tab.
				case TutorialManager.MenuTutorialStages.MTS_SKILL_TABS_INTRO:
					{
						EnableTutorialHighlight(false, true);
						EnableTutorialHighlight(true, true);
					}
					break;
				// While waiting for the hero tab, only the hero tab stays highlighted.
				case TutorialManager.MenuTutorialStages.MTS_WAIT_HERO_TAB:
					{
						EnableTutorialHighlight(false, false);
						EnableTutorialHighlight(true, true);
					}
					break;
				default:
					{
						// Don't show any highlights at all
						EnableTutorialHighlight(false, false);
						EnableTutorialHighlight(true, false);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// bHeroTab picks the hero tab, otherwise the battle tab. Every child sprite named
	/// "TutorialHighlight" is set to bEnable, and its active state is changed only when it differs,
	/// so calling this every frame does not toggle objects again and again.
	/// </summary>
	void EnableTutorialHighlight(bool bHeroTab, bool bEnable)
	{
		GameObject parentTab = battleSkillsTab;
        if (bHeroTab)
        {
            parentTab = heroSkillsTab;
        }

        if (parentTab != null)
        {
            UISprite[] allSprites = parentTab.GetAllComponentsInChildren<UISprite>();

            foreach (UISprite sprite in allSprites)
            {
                if (sprite.name == "TutorialHighlight" &&
                    sprite.gameObject.activeSelf != bEnable)
                {
                    NGUITools.SetActive(sprite.gameObject, bEnable);
                }
            }
        }
	}

	void Update ()
	{
		TutorialUpdate();
	}

    public void OnChangeFaction()
    {
        if (m_atlasLoader != null)
        {
            // The atlas is swapped before the theme is reset, and both follow the faction that
            // FactionManager currently reports.
            m_atlasLoader.OnChangeFaction();
        }
        currentTheme = FactionManager.Instance.CurrentFaction.FactionID;
    }


    /**
      * Skill Information handling
      */

    /**
     * Handler for the unlearn button.
     */
    private void OnUnlearnClick()
    {
        Debug.Log("Unlearn");
        // The window is closed and the point label refreshed after unlearning, because the count
        // can change.
        ControllerSkills.Instance.Unlearn();
		CloseSkillWindow();
        UpdateSkillPointData();
    }

    /**
     * Handler for the learn button.
     */
    private void OnLearnClick()
    {
        Debug.Log("Learn");

        // Learning goes ahead with at least one skill point, or in the unlimited debug mode
        // outside final builds. Otherwise the click does nothing.
        if (Game.Instance.activePlayerProfile.skillPoints > 0 ||
            (UNLIMITED_SKILL == true && Versions.finalBuild == false))
        {
            if (UNLIMITED_SKILL == true && Versions.finalBuild == false)
            {
            }
            else
            {
                // Only reduce the skill points if we are actually allowed to use skill points
                Game.Instance.activePlayerProfile.UseSkillPoint();

                // Each faction template is mapped to its multiplayer profile. Every profile other
                // than the active one whose faction ID matches the active multiplayer faction also
                // loses a point, which keeps those saves' point counts in step.
                if (ControllerSkills.MULTIPLAYER_SKILL_TREE)
                {
                    for (int i = 0; i < FactionManager.Instance.GetFactionNo(); i++) {
                        Faction templateFaction = FactionManager.Instance.GetFactionTemplate(i);
                        MultiplayerPlayerData mpp = Game.Instance.fileController.MultiplayerProfileFromFaction(templateFaction.DerivedFactionID);
                        Faction faction = mpp.faction;
                        if (mpp != Game.Instance.multiPlayerProfile)
                        {
                            if (faction.FactionID == Game.Instance.multiPlayerProfile.faction.FactionID)
                            {
                                mpp.UseSkillPoint();
                            }
                        }
                    }
                }
            }
            // Learn runs before CloseSkillWindow, and both run before the label refresh, so the
            // displayed count reflects the point just spent.
            ControllerSkills.Instance.Learn();
            CloseSkillWindow();
            UpdateSkillPointData();

            // The sound is chosen by which tab's camera is active: the battle camera gives the
            // battle learn sound, anything else the hero learn sound.
            if (BattleSkillsCamera.activeSelf) {
                AudioController.PlayEvent("UI_SKILL_LEARN") ;
            } else 
            {
                AudioController.PlayEvent("UI_HERO_SKILL_LEARN") ;
            }

			// Check if we are currently waiting for the learn button tutorial stage
			if (IsLearnTutorialActive() == true)
			{
				// Moves the tutorial past the learn-button stage only when that stage was active,
				// so a normal learn does not disturb tutorial progress.
				TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.MenuTutorialStages>(TutorialManager.MenuTutorialStages.MTS_HIGHLIGHT_LEARN_BUTTON);
			}
        }
    }

    /**
     * Handler for the back button.
     */
    public void OnBackClick()
    {
        // Back is ignored while the tutorial is waiting on the learn button, so the player cannot
        // deselect the skill that stage points at.
        if (IsLearnTutorialActive() == false)
        {
            Debug.Log("Back");
            ControllerSkills.Instance.DeselectSkill();
        }
    }

    /**
     * Handler for the return button.
     */
    public void OnReturnClick()
    {
        // Leaving the screen is blocked while any skill-tree tutorial is active.
        if (AnyTutorialActive() == false)
        {
            Debug.Log("Return");

            if (ControllerSkills.MULTIPLAYER_SKILL_TREE)
            {
                for (int i = 0; i < FactionManager.Instance.GetFactionNo(); i++) {
                    Faction templateFaction = FactionManager.Instance.GetFactionTemplate(i);
                    MultiplayerPlayerData mpp = Game.Instance.fileController.MultiplayerProfileFromFaction(templateFaction.DerivedFactionID);
                    Faction faction = mpp.faction;
                    // Copies the learnt skills from the active multiplayer profile's faction into
                    // every multiplayer profile with the same faction ID. All multiplayer saves
                    // are written before the scene changes.
                    if(faction.FactionID == Game.Instance.multiPlayerProfile.faction.FactionID) {
                        faction.DeepCopySkillsFrom(Game.Instance.multiPlayerProfile.faction);
                    }
                }

                Game.Instance.fileController.SaveAllMultiplayerSaves(true);
                Game.Instance.LoadScene(Game.Scene.SCENE_MULTIPLAYER_MENUS);
            }
            else
            {
                Game.Instance.LoadScene(Game.Scene.SCENE_CAMPAIGN);
            }

            // The multiplayer flag is cleared on both paths, so the next entry to the skill tree
            // starts in campaign mode unless it is set again.
            ControllerSkills.SetMultiplayerSkillTree(false);
        }
    }

    /// <summary>
    /// The two tabs exclude each other. The shown tab's buttons are disabled so it cannot be
    /// reopened, and the other tab's buttons are enabled. The window enum in ControllerSkills is
    /// updated only when the battle camera exists, but the faction change is queued in every case.
    /// </summary>
    public void OpenBattleSkillsWindow()
    {
        if (BattleSkillsCamera != null)
        {
            if(HeroSkillsCamera != null)
            {
                NGUITools.SetActive(HeroSkillsCamera, false);
                foreach(UIButton btn in heroSkillsButton) {
                    btn.isEnabled = true;
                }
            }
            foreach(UIButton btn in battleSkillsButton) {
                btn.isEnabled = false;
            }
            NGUITools.SetActive(BattleSkillsCamera, true);
            ControllerSkills.Instance.m_currentSkillWindow = ControllerSkills.SkillWindow.SKILLS_BATTLE;
        }
        ControllerSkills.Instance.QueueFactionChange();
    }

    /// <summary>
    /// Closing the battle tab opens the hero tab, when its camera exists, and hands the current
    /// window over to it. Unlike the open methods, this queues no faction change.
    /// </summary>
    public void CloseBattleSkillsWindow()
    {
        if(BattleSkillsCamera != null)
        {
            if(HeroSkillsCamera != null)
            {
                NGUITools.SetActive(HeroSkillsCamera, true);
                ControllerSkills.Instance.m_currentSkillWindow = ControllerSkills.SkillWindow.SKILLS_HERO;
                foreach(UIButton btn in heroSkillsButton) {
                    btn.isEnabled = false;
                }
            }
            foreach (UIButton btn in battleSkillsButton) {
                btn.isEnabled = true;
            }
            NGUITools.SetActive(BattleSkillsCamera, false);
        }
    }

    public void OpenHeroSkillsWindow()
    {
        if (HeroSkillsCamera != null)
        {
            if (BattleSkillsCamera != null)
            {
                NGUITools.SetActive(BattleSkillsCamera, false);
                foreach(UIButton btn in battleSkillsButton) {
                    btn.isEnabled = true;
                }
            }
            foreach(UIButton btn in heroSkillsButton) {
                btn.isEnabled = false;
            }
            NGUITools.SetActive(HeroSkillsCamera, true);
            ControllerSkills.Instance.m_currentSkillWindow = ControllerSkills.SkillWindow.SKILLS_HERO;
        }

		// Check to advance the skill tree intro tutorial
		TutorialOnOpenHeroSkillsWindow();

        ControllerSkills.Instance.QueueFactionChange();
    }

	/// <summary>
	/// Advances the tutorial only when its current stages include waiting for the hero tab. Only
	/// the Dark Angel and Imperial Guard second tutorials are tested here.
	/// </summary>
	void TutorialOnOpenHeroSkillsWindow()
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_DA_SKILL_TREE_TWO, TutorialManager.TutorialType.TT_IG_SKILL_TREE_TWO } ) )
		{
			TutorialManager.MenuTutorialStages[] currentStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.MenuTutorialStages>();

			if (Array.IndexOf(currentStages, TutorialManager.MenuTutorialStages.MTS_WAIT_HERO_TAB) != -1)
			{
				TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.MenuTutorialStages>(TutorialManager.MenuTutorialStages.MTS_WAIT_HERO_TAB);
			}
		}
	}

    /// <summary>
    /// Mirror of CloseBattleSkillsWindow: closing the hero tab brings the battle tab back and makes
    /// it the current window.
    /// </summary>
    public void CloseHeroSkillsWindow()
    {
        if(HeroSkillsCamera != null)
        {
            if (BattleSkillsCamera != null)
            {
                NGUITools.SetActive(BattleSkillsCamera, true);
                ControllerSkills.Instance.m_currentSkillWindow = ControllerSkills.SkillWindow.SKILLS_BATTLE;
                foreach(UIButton btn in battleSkillsButton) {
                    btn.isEnabled = false;
                }
            }
            foreach (UIButton btn in heroSkillsButton) {
                btn.isEnabled = true;
            }
            NGUITools.SetActive(HeroSkillsCamera, false);
        }
    }

	/// <summary>
	/// Opening a skill's description counts as completing the highlight-skill stage of any
	/// skill-tree tutorial.
	/// </summary>
	void TutorialOnOpenSkillsWindow()
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_GENERAL_SKILL_TREE_ONE, TutorialManager.TutorialType.TT_DA_SKILL_TREE_TWO, TutorialManager.TutorialType.TT_ORK_SKILL_TREE_TWO, TutorialManager.TutorialType.TT_IG_SKILL_TREE_TWO } ) )
		{
			TutorialManager.MenuTutorialStages[] currentStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.MenuTutorialStages>();

            if( Array.IndexOf( currentStages, TutorialManager.MenuTutorialStages.MTS_HIGHLIGHT_SKILL ) != -1 )
                TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.MenuTutorialStages>(TutorialManager.MenuTutorialStages.MTS_HIGHLIGHT_SKILL);
		}
	}

    public void OpenSkillWindow()
    {
        SkillButton skillBtn = ControllerSkills.Instance.currentSkill;
        // Nothing happens without a selected skill in ControllerSkills or without the description
        // camera.
        if (SkillDescriptionCamera != null && skillBtn != null)
        {
			TutorialOnOpenSkillsWindow();

            NGUITools.SetActive(SkillDescriptionCamera, true);
            skill_label_header.text = skillBtn.skillRef.name;
            skill_label_description.text = StringDB.Get(skillBtn.skillRef.skillDesc);

			// Set model preview
			bool bModelSkillView = m_previewModels.SetPreview(skillBtn.skillRef.previewMdl);
			m_hintImage.gameObject.SetActive(bModelSkillView==false);
            m_previewPanel.gameObject.SetActive(bModelSkillView);
            if (bModelSkillView)
            {
				m_hintPanelRight.localPosition = new Vector3(hintPanelRightX, 0, 0);
                m_hintPanel.gameObject.SetActive(true);
            }
            else
            {
                bool showImage = false;
                if (m_hintImage.atlas != null)
                {
                    // Without a model, the hint image is shown only when the atlas holds a sprite
                    // with the skill's sprite name. Otherwise the hint panel is hidden and its
                    // right part moved to the origin.
                    showImage = m_hintImage.atlas.GetSprite(skillBtn.skillRef.spriteName) != null;
                }

                m_hintPanel.gameObject.SetActive(showImage);
                if (showImage)
                {
                    m_hintPanelRight.localPosition = new Vector3(hintPanelRightX, 0, 0);

					m_hintImage.spriteName = skillBtn.skillRef.spriteName;
					m_hintImage.MakePixelPerfect();
                }
                else
                {
					m_hintPanelRight.localPosition = Vector3.zero;
                }
            }

			if (skillBtn != null && skillBtn.skillRef != null)
			{
				Analytics.Instance.TrackScreenView("Skill Window - " + skillBtn.skillRef.name);
			}

            // The learn button is offered only for available skills when points can be spent. With
            // no points, neither button is shown, whatever the skill's state.
            if (Game.Instance.activePlayerProfile.skillPoints > 0 ||
                (UNLIMITED_SKILL == true && Versions.finalBuild == false))
            {
                switch (skillBtn.skillRef.currentState)
                {
                    case OrderedSkill.SkillState.SKILL_AVAILABLE:
                        // Display learn button
                        ActivateLearnFunctionality();
                        DisableUnLearnFunctionality();
                        break;
                    case OrderedSkill.SkillState.SKILL_LEARNT:
                        // Display unlearn button
                        ActivateUnLearnFunctionality();
                        DisableLearnFunctionality();
                        break;
                    default:
                        // Display no button
                        DisableLearnFunctionality();
                        DisableUnLearnFunctionality();
                        break;
                }
            }
            else
            {
                // Display no button
                DisableUnLearnFunctionality();
                DisableLearnFunctionality();
            }
        }
    }

    public void CloseSkillWindow()
    {
        if (SkillDescriptionCamera != null)
        {
            NGUITools.SetActive(SkillDescriptionCamera, false);

			// Clearing the preview on close means the next skill's window does not briefly show
			// the previous model.
			m_previewModels.SetPreview(null);
        }
    }

    /// <summary>
    /// Locks or unlocks a MenuButton2 and syncs its children so they reflect the lock. It also
    /// shows or hides any child sprite named "TutorialHighlight".
    /// </summary>
    private void LockButton(GameObject btn, bool bLocked, bool bShowTutorialHighlight)
    {
        if(btn != null)
        {
            MenuButton2 mb = btn.GetComponent<MenuButton2>();
            if(mb != null) {
                mb.locked = bLocked;
                mb.SyncChildren();
            }

            UISprite[] allSprites = mb.GetAllComponentsInChildren<UISprite>();

            foreach (UISprite sprite in allSprites)
            {
                if (sprite.name == "TutorialHighlight") {
                    NGUITools.SetActive(sprite.gameObject, bShowTutorialHighlight);
                }
            }
        }
    }

	/// <summary>
	/// True while any of the four skill-tree tutorials is active, whatever its stage. OnReturnClick
	/// uses it to keep the player on this screen.
	/// </summary>
	bool AnyTutorialActive()
	{
		return TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_GENERAL_SKILL_TREE_ONE, TutorialManager.TutorialType.TT_DA_SKILL_TREE_TWO, TutorialManager.TutorialType.TT_ORK_SKILL_TREE_TWO, TutorialManager.TutorialType.TT_IG_SKILL_TREE_TWO } );
	}

	/// <summary>
	/// True only when a skill-tree tutorial is active and one of its current stages is the
	/// learn-button highlight.
	/// </summary>
	bool IsLearnTutorialActive()
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_GENERAL_SKILL_TREE_ONE, TutorialManager.TutorialType.TT_DA_SKILL_TREE_TWO, TutorialManager.TutorialType.TT_ORK_SKILL_TREE_TWO, TutorialManager.TutorialType.TT_IG_SKILL_TREE_TWO } ) )
		{
			TutorialManager.MenuTutorialStages[] currentStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.MenuTutorialStages>();
			
            if (Array.IndexOf(currentStages, TutorialManager.MenuTutorialStages.MTS_HIGHLIGHT_LEARN_BUTTON) != -1) {
                return true;
            }
		}

		return false;
	}

    public void ActivateLearnFunctionality()
    {
		bool bLearnTutorial = IsLearnTutorialActive();
		// The learn button is unlocked, and its tutorial highlight is shown only if the tutorial
		// is waiting for this button.
		LockButton(button_learn, false, bLearnTutorial);
    }

    public void DisableLearnFunctionality()
    {
        // Locking the learn button always hides its tutorial highlight as well.
        LockButton(button_learn, true, false);
    }

    public void ActivateUnLearnFunctionality()
    {
    }

    public void DisableUnLearnFunctionality()
    {

    }
}
