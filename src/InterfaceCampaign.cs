/*
 * Drives the campaign screen's UI. It builds the timeline day buttons and the map level buttons
 * from prefabs, fills in the mission description, points the map camera at a day's levels and
 * switches to other scenes. On Start it either schedules a jump to the skill tree, when a skill is
 * waiting and no skill-tree tutorial is active, or plays the end conversation of the last
 * completed level. The scene changes save data first and do nothing while a conversation is in
 * progress, and the battlefield also needs its asset pack.
 */
using UnityEngine;

public class InterfaceCampaign : MonoBehaviour 
{
	public UILabel levelHeader;
	public CameraMap campaignMapCamera;
	public GameObject prefabButtonTimeEntry;
	public GameObject prefabButtonLevel;
	public GameObject mapRoot;
	public GameObject timeEntriesRoot;
	public GameObject levelsRoot;
	public GameObject map;
	public UIPanel panelMap;
	public UIPanel panelTimeline;
	public UIPanel panelDraggableText;
	public UILabel labelDescription;
	public UISprite missionIcon;
	public UILabel missionType;
	public FactionAtlasLoader atlasLoader;
	
	public ConversationDialog m_conversationDialog;
	public UICamera m_InterfaceCamera;
	/// <summary>
	/// The mask is saved by DisableInput and put back by EnableInput. Until DisableInput runs it
	/// holds the default empty mask, so EnableInput must follow DisableInput.
	/// </summary>
	private LayerMask m_cameraMask;
	
	#region operations
	
	void Start()
	{
		// LoadLevel takes effect later, so the rest of Start still runs in this frame.
		if(Game.Instance == null)
		{
			Application.LoadLevel("scene_void");
		}
		
		bool bSkillTreeActive = TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive( new TutorialManager.TutorialType[] {TutorialManager.TutorialType.TT_GENERAL_SKILL_TREE_ONE}); 
		bool bSkillTreeShowUpgradeTutorialsActive = TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive( new TutorialManager.TutorialType[] {TutorialManager.TutorialType.TT_DA_SKILL_TREE_TWO, TutorialManager.TutorialType.TT_ORK_SKILL_TREE_TWO, TutorialManager.TutorialType.TT_IG_SKILL_TREE_TWO}); 
		TutorialManager.TutorialType dummy;
		// A pending skill forces the skill tree only when neither the first skill-tree tutorial
		// nor any of the three _TWO tutorials is active. The 0.2 second Invoke defers the load out
		// of Start.
		if (bSkillTreeActive==false && bSkillTreeShowUpgradeTutorialsActive==false && TutorialManager.S_Instance().GetSkillToLearn(out dummy) != null)
		{
			Invoke("ForceLoadSkillTree", 0.2f);	
		} 
		else if (m_conversationDialog != null)
		{
			Level lastLevel = Game.Instance.activePlayerProfile.lastLevelCompleted;
			if(lastLevel != null)
			{
				// The end conversation plays only if the level names one and its state is neither
				// available nor bronze. lastLevelCompleted is cleared either way, so the check
				// happens once per completion.
				if (string.IsNullOrEmpty(lastLevel.mEndConversation)==false 
					&& lastLevel.currentState != Level.LevelState.LEVEL_AVAILABLE 
					&& lastLevel.currentState != Level.LevelState.LEVEL_BRONZE)
				{
					Conversation conversation = Game.Instance.singlePlayerProfile.faction.GetConversation(lastLevel.mEndConversation);
					if(conversation != null)
					{
						m_conversationDialog.TriggerConversation(conversation);
					}
				}
				Game.Instance.activePlayerProfile.lastLevelCompleted = null;
			}
		}	
	}
	
	void ForceLoadSkillTree()
	{
		LoadSkillsScene();	
	}
	
	public TimeEntryButton AddButtonTimeEntry(TimeEntry t, int idx)
	{
		// The panel is reset here and again at the end, so the new button is placed and the list
		// left at the panel's start position.
		UIDraggablePanel draggablePanel = panelTimeline.GetComponentInChildren<UIDraggablePanel>();
		if(draggablePanel != null)
		{
			draggablePanel.ResetPosition();
		}
		
		GameObject obj = (GameObject)GameObject.Instantiate(
			prefabButtonTimeEntry, 
			Vector3.zero, 
			Quaternion.identity);
		
		TimeEntryButton button = obj.GetComponent<TimeEntryButton>();
		button.Init(t);
		
		Vector3 pos = new Vector3();
		
		UISprite reference =null;
		
		// Vertical spacing comes from the child sprite named Checkmark, falling back to the first
		// sprite found. A y scale of 60 puts the button at idx 2 at y = 120, with z fixed at -3.
		foreach(UISprite sprite in button.GetAllComponentsInChildren<UISprite>())
		{
			if(sprite.name == "Checkmark")
			{
				reference = sprite;
			}
		}
		
		if(reference == null)
		{
			reference = button.GetComponentInChildren<UISprite>();
		}
			
		pos.x = 0;
		pos.y = idx * reference.transform.localScale.y;
		pos.z = -3;
		
		obj.transform.parent = timeEntriesRoot.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = pos;

		UILabel[] labels = obj.GetAllComponentsInChildren<UILabel>();
		
		foreach (UILabel label in labels) 
		{
			if(label.name == "Label")
			{
				label.text = t.name;
			}
			else if(label.name == "CompletionLabel")
			{
				// FloorToInt turns 0.999 into 99%, so 100% appears only at full completion.
				label.text = Mathf.FloorToInt(t.completionRatio*100).ToString() + "%";
			}
		}
		
		UICheckbox checkbox = obj.GetComponent<UICheckbox>();
		checkbox.radioButtonRoot = timeEntriesRoot.transform;
		
		// All three slots are hidden first, so a day with fewer levels keeps its unused slots
		// hidden. Each level then shows its numbered slot, and levels past the third are logged.
		ShowIcon(obj, false, "Mission1", string.Empty);
		ShowIcon(obj, false, "Mission2", string.Empty);
		ShowIcon(obj, false, "Mission3", string.Empty);
		for(int i = 0; i < t.levels.Count; ++i)
		{
			// The slot is shown before the type switch, so a level type other than battle or
			// skirmish keeps the prefab's sprite.
			ShowIcon(obj, true, "Mission" + (i+1).ToString(), string.Empty);
			
			Level.LevelType type = t.levels[i].type;
			switch(type)
			{
			case Level.LevelType.LEVEL_BATTLE:
		 	 		if (t.levels[i].bMainMission)
					{
						ShowIcon(obj, true, "Mission" + (i+1).ToString(), "button_level");
					}
					else
						ShowIcon(obj, true, "Mission" + (i+1).ToString(), "button_level_optional");
			break;
			case Level.LevelType.LEVEL_SKIRMISH:
		 	 		if (t.levels[i].bMainMission)
					{
						ShowIcon(obj, true, "Mission" + (i+1).ToString(), "button_skirmish");
					}
					else
						ShowIcon(obj, true, "Mission" + (i+1).ToString(), "button_skirmish_optional");
			break;
		}
			
			if(i > 2)
			{
				DebugOut.Log("Day " + t.name + " has more than 3 missions");
			}
		}
		
		UISlider slider = obj.GetComponentInChildren<UISlider>();
		if(slider != null)
		{
			slider.sliderValue = t.completionRatio;
		}
		
		UIStretchBetween[] stretchers = obj.GetAllComponentsInChildren<UIStretchBetween>();
			
		// Checkmark and DayDivider stretchers copy their anchors from every other stretcher under
		// the timeline root's parent. Each non-null anchor overwrites the previous one, so the
		// last stretcher found that has one wins.
		foreach(UIStretchBetween st in stretchers)
		{
			if(st != null)
			{
				if(st.name == "Checkmark" || st.name == "DayDivider")
				{
					foreach(UIStretchBetween reference2 in timeEntriesRoot.transform.parent.GetAllComponentsInChildren<UIStretchBetween>())
					{
						if(reference2 != null && reference2 != st)
						{
							if(reference2.left != null)
							{
								st.left = reference2.left;
							}
							
							if(reference2.right != null)
							{
								st.right = reference2.right;
							}
						}
					}
				}
			}
		}
		
		if(draggablePanel != null)
		{
			draggablePanel.ResetPosition();
		}
			
		return button;
	}
	
	/// <summary>
	/// Every sprite under root with exactly this name is toggled, not just the first. An empty
	/// spriteReplace leaves the sprite unchanged, and no match does nothing.
	/// </summary>
	void ShowIcon(GameObject root, bool bEnable, string IconName, string spriteReplace)
	{
		UISprite[] sprites = root.GetAllComponentsInChildren<UISprite>();
		foreach (UISprite sr in sprites)
		{
			if (sr.name == IconName)
			{
				NGUITools.SetActive(sr.gameObject, bEnable);
				
				if(string.IsNullOrEmpty(spriteReplace) == false)
				{
					sr.spriteName = spriteReplace;
				}
			}
		}		
	}
	
	public LevelButton AddButtonLevel(Level l, Vector3 pos)
	{			
		GameObject obj = (GameObject)GameObject.Instantiate(
			prefabButtonLevel, 
			Vector3.zero, 
			Quaternion.identity);
		
		LevelButton button = obj.GetComponent<LevelButton>();
		button.Init(l);
		
		obj.transform.parent = levelsRoot.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = pos;
		
		UICheckbox checkbox = obj.GetComponent<UICheckbox>();
		checkbox.radioButtonRoot = levelsRoot.transform;
		
		// The medal icons build up with the state: bronze shows FirstStrike, silver adds Victory
		// and gold adds SpecialMedal. Any other state hides all three.
		switch (l.currentState)
		{
		case Level.LevelState.LEVEL_BRONZE:
			ShowIcon(obj, true, "FirstStrike", string.Empty);
			ShowIcon(obj, false, "Victory", string.Empty);
			ShowIcon(obj, false, "SpecialMedal", string.Empty);
			break;
		case Level.LevelState.LEVEL_SILVER:
			ShowIcon(obj, true, "FirstStrike", string.Empty);
			ShowIcon(obj, true, "Victory", string.Empty);
			ShowIcon(obj, false, "SpecialMedal", string.Empty);
			break;
		case Level.LevelState.LEVEL_GOLD:
			ShowIcon(obj, true, "FirstStrike", string.Empty);
			ShowIcon(obj, true, "Victory", string.Empty);
			ShowIcon(obj, true, "SpecialMedal", string.Empty);
			break;				
		default:
			ShowIcon(obj, false, "FirstStrike", string.Empty);
			ShowIcon(obj, false, "Victory", string.Empty);
			ShowIcon(obj, false, "SpecialMedal", string.Empty);
			break;
		}
		
		// Skirmish levels also hide the third medal's background.
		if(l.type == Level.LevelType.LEVEL_SKIRMISH)
		{
			ShowIcon(obj, false, "Medal3BG", string.Empty);
		}
		
		return button;
	}
	
	public void MoveMapCameraTo(TimeEntry t)
	{
		// Only x and y of each level's position are copied, in list order. A day with no levels
		// passes an empty array.
		Vector2[] locations = new Vector2[t.levels.Count];
		int count = 0;
		foreach (Level l in t.levels)
		{
			Vector2 pos = new Vector2(l.pos.x, l.pos.y);
			locations[count] = pos;
			count++;
		}
		campaignMapCamera.SetTarget(locations);
	}
	
	public void SetMissionDescription(Level l)
	{
		levelHeader.text = l.name;
		labelDescription.text = l.mDescription;
		
		missionType.text = string.Empty;
		// The text is an optional prefix followed by the type string, for example S_OPTIONAL then
		// S_BATTLE. Level types other than battle and skirmish leave only the prefix.
		if(!l.bMainMission)
		{
			missionType.text = StringDB.Get("S_OPTIONAL") + " ";
		}
		switch (l.type)
		{
		case Level.LevelType.LEVEL_BATTLE:
			missionType.text += StringDB.Get("S_BATTLE");
			break;
		case Level.LevelType.LEVEL_SKIRMISH:
			missionType.text += StringDB.Get("S_SKIRMISH");
			break;
		}
		
		if(l.type == Level.LevelType.LEVEL_SKIRMISH)
		{
			if(l.bMainMission)
			{
				missionIcon.spriteName = "button_skirmish";
			}
			else
				missionIcon.spriteName = "button_skirmish_optional";
		}
		else if(l.bMainMission)
		{
			missionIcon.spriteName = "button_level";
		}	
		else
		{
			missionIcon.spriteName = "button_level_optional";
		}
	}	
		
	public void LoadMainMenuScene()
	{
		if (m_conversationDialog.bConversationInProgress==false)
		{
			Game.Instance.fileController.SaveData();
			Game.Instance.LoadScene(Game.Scene.SCENE_MAIN_MENU);
		}
	}
	
	public void LoadSkillsScene()
	{
		if (m_conversationDialog.bConversationInProgress==false)
		{
			Game.Instance.fileController.SaveData();
			Game.Instance.LoadScene(Game.Scene.SCENE_SKILL_TREE);
		}
	}
	public void LoadBattlefieldScene()
	{
		if (m_conversationDialog.bConversationInProgress==false)
		{
			// The battlefield needs the full in-game asset pack. When it is missing, the asset
			// gate popup opens instead and receives this object.
			if(PackMan.Instance.AssetGateIsOpen(PackMan.AssetType.AT_IN_GAME_FULL))
			{
				Game.Instance.fileController.SaveData();
				Game.Instance.LoadScene(Game.Scene.SCENE_BATTLEFIELD);
				FrontEndController.Instance.ActivateFullscreenBorder(false);
			}
			else
			{
				AssetGatePopup popup = (AssetGatePopup)FrontEndController.Instance.FindPopup("AssetGatePopup");
				popup.ShowPopup("S_ATTENTION", "S_MISSING_ASSETS", PackMan.AssetType.AT_IN_GAME_FULL, gameObject, null);			
			}
		}
	}
	
	void DisableInput()
	{
		if (m_InterfaceCamera != null)
		{
			// The current mask is saved before it is zeroed, so a second call before EnableInput
			// would save the zero mask over the original.
			m_cameraMask = m_InterfaceCamera.eventReceiverMask;
			m_InterfaceCamera.eventReceiverMask = 0;
		}
	}
	
	void EnableInput()
	{
		if (m_InterfaceCamera != null)
			m_InterfaceCamera.eventReceiverMask = m_cameraMask;
	}
	
	void OnDestroy()
	{
		// Releases the atlases loaded by atlasLoader when the screen is destroyed.
		if(atlasLoader != null)
		{
			atlasLoader.UnloadAll();
		}
	}
	
	#endregion
}
