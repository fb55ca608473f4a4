/*
 * Builds the skill-tree screens for the active player's faction and tracks which skill button the
 * player has selected. Awake registers the single instance and finds the InterfaceSkillTree
 * window. Start then lays out one scrollable panel per root skill on the battle and hero panels,
 * stacking them downward, and opens the battle window. SelectSkill and DeselectSkill store the
 * chosen button and open or close the skill window, and Learn and Unlearn forward to that button.
 * QueueFactionChange arms a short frame delay, after which Update tells the interface that the
 * faction changed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ControllerSkills : MonoBehaviour
{
	private class SkillsInputListener : InputHandlers.InputListener
	{
		public SkillsInputListener() : base()
		{ }

		#region NodeInputListening

		public override void ClickHandler( object sender, InputHandlers.InputData data )
		{
		}
		public override void DragHandler( object sender, InputHandlers.InputData data )
		{
		}
		public override void DragLayerHandler( object sender, InputHandlers.InputData data )
		{
		}
		#endregion // NodeInputListening
	}

	/// <summary>
	/// Set in Awake by the first instance that runs while a game exists; it stays null on the main
	/// menu, where Awake returns early.
	/// </summary>
	private static ControllerSkills m_instance;
	public static ControllerSkills Instance
	{
		get { return m_instance; }
	}

	/// <summary>
	/// False means a faction-change notice is pending; Update sends it and sets this back to true.
	/// Because it starts false, the notice also fires shortly after the scene loads.
	/// </summary>
	private bool m_bFactionChanged = false;
	private int m_waitForSkillGeneration = 0;
	private SkillsInputListener listener;

	private InterfaceSkillTree m_interfaceController;

	/// <summary>
	/// Button last accepted by SelectSkill; Learn and Unlearn act on it and do nothing while it is
	/// null.
	/// </summary>
	private SkillButton m_currentSkill = null;
	public enum SkillWindow
	{
		SKILLS_BATTLE = 0,
		SKILLS_HERO,
		SKILL_WINDOW_NO,
	}

	/// <summary>
	/// Set to battle in Start; the open methods below do not change it.
	/// </summary>
	public SkillWindow m_currentSkillWindow = SkillWindow.SKILLS_BATTLE;

	public Skilltree skilltreePrefab;
	public SkillList skillListPrefab;
	public UILabel rootSkillLabelPrefab;
	public GameObject skillPanelPrefab;

	/// <summary>
	/// Gates skills flagged as multiplayer: while this is false, roots and buttons for them are
	/// skipped.
	/// </summary>
	public static bool MULTIPLAYER_SKILL_TREE 	{ get; private set; }
	public static void SetMultiplayerSkillTree( bool multiplayer ) { MULTIPLAYER_SKILL_TREE = multiplayer; }

	void Awake()
	{
		// We do not want to instantiate this is if we are on the MainMenu
		if( Game.Instance == null )
		{
			return;
		}

		// A second controller destroys its whole GameObject and keeps the existing instance.
		if( m_instance != null )
		{
			GameObject.Destroy( gameObject );
			return;
		}

		GameObject skillTreeWindow = GameObject.Find( "SkillsWindow" );
		if( skillTreeWindow != null )
		{
			m_interfaceController = skillTreeWindow.GetComponent<InterfaceSkillTree>();
		}
		else
		{
			Debug.LogError( "Could not locate window!" );
		}

		// Registered even when the window was not found, which leaves interfaceController null.
		m_instance = this;
	}

	// Use this for initialization
	void Start()
	{
		if( Game.Instance == null )
		{
			return;
		}

		// Start repeats the main-menu check because Awake's early return does not stop Start from
		// running.
		listener = new SkillsInputListener();
		// Create Skill Buttons
		CreateSkills();
		OpenBattleSkillsWindow();
		m_currentSkillWindow = SkillWindow.SKILLS_BATTLE;
		m_bSkillSelected = false;
	}

	public void OpenBattleSkillsWindow()
	{
		if( interfaceController != null  )
		{
			interfaceController.OpenBattleSkillsWindow();
		}
	}

	public void OpenHeroSkillsWindow()
	{
		if( interfaceController != null )
		{
			interfaceController.OpenHeroSkillsWindow();
		}
	}

	public void OpenSkillWindow()
	{
	}

	/// <summary>
	/// This creates all of the Skill-Trees of the active player's faction
	/// </summary>
	private void CreateSkills()
	{
		m_battleSkillButtons = new Dictionary<string, SkillButton>();
		m_heroSkillButtons = new Dictionary<string, SkillButton>();

		// Each new panel gets its own vertical slot. The first sits at y = 210 and CreateSkillTree
		// lowers the offset by 240 per panel it creates, giving 210, -30, -270 and so on.
		// Childless roots folded into an existing list use no slot.
		float offset = 210.0f;
		List<OrderedSkill> battlefieldSkills = Game.Instance.activePlayerProfile.faction.battlefieldSkills;
		for( int i = 0; i < battlefieldSkills.Count; ++i )
		{
			CreateSkillTree( battlefieldSkills[ i ], interfaceController.BattleSkillsPanel, ref offset );
		}
		
		// Hero trees restart at the same top slot on their own panel.
		offset = 210.0f;
		List<OrderedSkill> commandSkills = Game.Instance.activePlayerProfile.faction.commandSkills;
		for( int i = 0; i < commandSkills.Count; ++i )
		{
			CreateSkillTree( commandSkills[ i ], interfaceController.HeroSkillsPanel, ref offset );
		}
	}

	/// <summary>
	/// This creates a Scrollable Skill-Tree using the provided rootSkill
	/// </summary>
	/// <param name="rootSkill">RootSkill of the tree to generate.</param>
	/// <param name="parent">Parent object transform to make the tree a child of.</param>
	/// <param name="offset">Y offset to help place the skill-tree.</param>
	private void CreateSkillTree( OrderedSkill rootSkill, GameObject parent, ref float offset )
	{
		// Only roots with no parents and for which HasDLC is true start a tree; any other skill is
		// just logged.
		if( rootSkill.parents.Count == 0 && rootSkill.HasDLC() )
		{
			if( rootSkill.bMultiplayerSkill && !MULTIPLAYER_SKILL_TREE )
			{
				Debug.Log( "Skilltree root has prerequisites" );
				return;
			}
            
			Vector3 newLocalPosition 		= Vector3.zero;
			Vector4 newClipRange 			= Vector4.zero;
			bool 	bDoCreateNewSkillPanel 	= false;
			
			// Childless roots share a single SkillList under the parent instead of each getting a
			// panel. The first such root creates the list further down, and later ones are
			// appended to it here.
			if( rootSkill.children.Count == 0 )
			{
				SkillList list = parent.GetComponentInChildren<SkillList>();
				if( list == null )
				{
					bDoCreateNewSkillPanel = true;
				}
				else
				{
					UIDraggablePanel draggable = list.transform.parent.GetComponent<UIDraggablePanel>();

					// Measure the list's center before and after adding, so the scroll panel can
					// be moved by the shift. For example, if adding moves the center from (100, 0)
					// to (140, 0), the panel moves 40 left and the list stays centered in view.
					Vector2 centerOfSection = new Vector2( Mathf.Lerp( list.Left, list.Right, 0.5f ),
															Mathf.Lerp( list.Top, list.Bottom, 0.5f) );

					list.AddSkill( rootSkill );

					Vector2 delta = new Vector2( Mathf.Lerp( list.Left, list.Right, 0.5f ),
													Mathf.Lerp( list.Top, list.Bottom, 0.5f) ) - centerOfSection;

					newClipRange = draggable.panel.clipRange;
					newLocalPosition = draggable.transform.localPosition;
				
					newLocalPosition.x -= delta.x;
					newLocalPosition.y -= delta.y;

					// The clip window is kept at the negated panel position, so the visible area
					// follows the moved content.
					newClipRange.x = -newLocalPosition.x;
					newClipRange.y = -newLocalPosition.y;

					draggable.transform.localPosition = newLocalPosition;
					draggable.panel.clipRange = newClipRange;
					// Returns before the panel block, so appending to the list uses no offset
					// slot.
					return;
				}
			}

			GameObject panel = ( UnityEngine.Object.Instantiate( skillPanelPrefab ) as GameObject );
			UIDraggablePanel draggablePanel = panel.GetComponentInChildren<UIDraggablePanel>();

			panel.transform.parent = parent.transform;
			panel.transform.localPosition = new Vector3( 0, offset, 0 );
			panel.transform.localScale = Vector3.one;

			UIStretchBetween bounds = panel.GetComponentInChildren<UIStretchBetween>();
			bounds.left 	= interfaceController.screenLeft;
			bounds.right 	= interfaceController.screenRight;

			// Offset is incremented here because DraggablePanels and Skilltree do not play nice
			offset -= 240.0f;

			if( bDoCreateNewSkillPanel )
			{
				SkillList skillList = UnityEngine.Object.Instantiate( skillListPrefab ) as SkillList;
				skillList.transform.parent = draggablePanel.transform;
				skillList.transform.localPosition = Vector3.zero;
				skillList.transform.localScale = Vector3.one;
				if( parent == interfaceController.HeroSkillsPanel )
				{
					// Hero lists get tiles 25 units larger on each axis; hero trees below get 50.
					skillList.tileSize += new Vector2( 25.0f, 25.0f );
				}

				skillList.AddSkill( rootSkill );
				// Calc new local position
				newLocalPosition = new Vector3( Mathf.Lerp( skillList.Left, skillList.Right, 0.5f ),
												Mathf.Lerp( skillList.Top, skillList.Bottom, 0.5f), 0 );
			}
			else
			{
				// Build Tree
				Skilltree skilltreeData = UnityEngine.Object.Instantiate( skilltreePrefab ) as Skilltree;
				float offsetTree = 0;
				skilltreeData.allowMultiplayerSkills = MULTIPLAYER_SKILL_TREE;
				skilltreeData.rootSkill = rootSkill;

				if( parent == interfaceController.HeroSkillsPanel )
				{
					skilltreeData.accentuatedRoot = false;
					skilltreeData.tileSize += new Vector2( 50.0f, 50.0f );
				}
				else
				{
					// Battle trees get a title label set to the left of the root. offsetTree then
					// widens the tree's left bound by the label width, so the centering below
					// includes the label.
					UILabel label = UnityEngine.Object.Instantiate( rootSkillLabelPrefab ) as UILabel;
					newLocalPosition = label.transform.localScale;
					label.transform.parent = draggablePanel.transform;
					label.transform.localScale = newLocalPosition;
					label.transform.localPosition = new Vector3( skilltreeData.startPos - ( ( skilltreeData.rootSize.x + label.lineWidth ) * 0.5f ), 0 );
					label.text = rootSkill.name;
					offsetTree -= label.lineWidth;
				}

				skilltreeData.transform.parent = draggablePanel.transform;
				skilltreeData.transform.localPosition = Vector3.zero;
				skilltreeData.transform.localScale = Vector3.one;

				skilltreeData.Create();

				// Calc new local position
				newLocalPosition = new Vector3( Mathf.Lerp( skilltreeData.Left + offsetTree, skilltreeData.Right, 0.5f ),
												Mathf.Lerp( skilltreeData.Top, skilltreeData.Bottom, 0.5f) , 0 );
			}

			// Shift the scroll panel by the content center so that center lands at the panel
			// origin. For example, content centered at (300, -50) moves a panel at the origin to
			// (-300, 50), and the clip range is then set to (300, -50) to match.
			draggablePanel.transform.localPosition -= newLocalPosition;
			newLocalPosition = draggablePanel.transform.localPosition;
			newClipRange = draggablePanel.panel.clipRange;

			newClipRange.x = -newLocalPosition.x;
			newClipRange.y = -newLocalPosition.y;

			draggablePanel.panel.clipRange = newClipRange;
		}
		else
		{
			Debug.Log( "Skilltree root has prerequisites" );
		}
	}

	/// <summary>
	/// Creates one SkillButton per skill ID, nesting each child's button under its parent's button.
	/// The battle or hero dictionary prevents duplicates: a skill reached twice keeps the button
	/// from its first visit, and its children are not revisited. Multiplayer skills while the
	/// multiplayer tree is off, and skills for which HasDLC is false, are skipped along with their
	/// whole subtree. The dictionaries must already exist, which CreateSkills ensures.
	/// </summary>
	private void CreateSkillButtonsRecursively( OrderedSkill skill, bool bBattleSkills, GameObject parent )
	{
		if( skill.bMultiplayerSkill && !MULTIPLAYER_SKILL_TREE )
		{
			return;
		}

		if( bBattleSkills )
		{
			if( !m_battleSkillButtons.ContainsKey( skill.ID ) && skill.HasDLC() )
			{
				// Instantiate skill button prefab
				GameObject skillButtonObj = ( GameObject )UnityEngine.Object.Instantiate( interfaceController.PrefabSkillButton );
				skillButtonObj.transform.parent = parent.transform;
				skillButtonObj.transform.localScale = Vector3.one;
				SkillButton button = skillButtonObj.GetComponent<SkillButton>();

				// Add data to it
				button.InitData( skill );

				// Set gameobject name
				skillButtonObj.name = "SkillButton" + button.skillRef.ID;
				m_battleSkillButtons.Add( button.skillRef.ID, button );

				for( int j = 0; j < skill.children.Count; j++ )
				{
					CreateSkillButtonsRecursively( skill.children[ j ], bBattleSkills, skillButtonObj );
				}
			}
		}
		else
		{
			if( !m_heroSkillButtons.ContainsKey( skill.ID ) && skill.HasDLC() )
			{
				// Instantiate skill button prefab
				GameObject skillButtonObj = ( GameObject )UnityEngine.Object.Instantiate( interfaceController.PrefabSkillButton );
				skillButtonObj.transform.parent = parent.transform;
				skillButtonObj.transform.localScale = Vector3.one;

				SkillButton button = skillButtonObj.GetComponent<SkillButton>();

				// Add data to it
				button.InitData( skill );

				// Set gameobject name
				skillButtonObj.name = "SkillButton" + button.skillRef.ID;
				m_heroSkillButtons.Add( button.skillRef.ID, button );
				for( int j = 0; j < skill.children.Count; j++ )
				{
					CreateSkillButtonsRecursively( skill.children[ j ], bBattleSkills, skillButtonObj );
				}
			}
		}
	}

	/// <summary>
	/// Waits a few frames to update skill buttons for a faction switch.
	/// </summary>
	void Update()
	{
		// After QueueFactionChange sets the counter to 0, the first frame tests 0 < 0, fails and
		// leaves -1. The second frame tests -1 < 0, passes, and sends the notice once. The flag is
		// set even without an interface controller, so the notice is then dropped.
		if( m_bFactionChanged == false )
		{
			if( m_waitForSkillGeneration-- < 0 )
			{
				m_bFactionChanged = true;
				if( m_interfaceController != null )
				{
					m_interfaceController.OnChangeFaction();
				}
			}
		}
	}

	public void QueueFactionChange()
	{
		// Re-arms the Update countdown; calling this again before the notice goes out restarts the
		// two-frame wait.
		m_waitForSkillGeneration = 0;
		m_bFactionChanged = false;
	}

	void OnDestroy()
	{
		// listener is only created in Start, so it is null when Start returned early.
		if( listener != null )
		{
			listener.Detach();
		}
	}

	public void Learn()
	{
		if( m_currentSkill != null )
		{
			// The learn is reported to analytics before the button's own Learn runs.
			Analytics.Instance.TrackEvent(	Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_OTHER,
											"LearnSkill",
											m_currentSkill.skillRef.name,
											0 );

			m_currentSkill.Learn();
		}
	}

	public void Unlearn()
	{
		if( m_currentSkill != null )
		{
			m_currentSkill.Unlearn();
		}
	}
	
	/// <summary>
	/// While any of the four skill-tree tutorials is active, selection is allowed only when the
	/// tutorial stages include the highlight-skill stage. With none of them active, it is always
	/// allowed.
	/// </summary>
	private bool TutorialAllowSkillLearn()
	{
		if( TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive( new TutorialManager.TutorialType[] {	TutorialManager.TutorialType.TT_GENERAL_SKILL_TREE_ONE,
																											TutorialManager.TutorialType.TT_DA_SKILL_TREE_TWO,
																											TutorialManager.TutorialType.TT_ORK_SKILL_TREE_TWO,
																											TutorialManager.TutorialType.TT_IG_SKILL_TREE_TWO } ) == true )
		{
			// Check it's on right stage
			TutorialManager.MenuTutorialStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.MenuTutorialStages>();
			if( System.Array.IndexOf( stages, TutorialManager.MenuTutorialStages.MTS_HIGHLIGHT_SKILL ) != -1 )
			{
				return true;
			}
			
			return false;
		}
		
		return true;
	}

	private bool m_bSkillSelected = false;
	public void SelectSkill( SkillButton skill )
	{
		if( skill != null && TutorialAllowSkillLearn() )
		{
			TutorialManager.TutorialType type;
			// A tutorial can name a required skill; when it does, only that skill's button can be
			// selected, while null allows any.
			string skillToLearn = TutorialManager.S_Instance().GetSkillToLearn( out type );
			if( skillToLearn == null || skillToLearn == skill.skillRef.ID )
			{
				m_bSkillSelected = true;
				m_currentSkill = skill;

				if( m_currentSkill != null )
				{
					interfaceController.OpenSkillWindow();
				}
			}
		}
	}

	public void DeselectSkill()
	{
		// Clears the selection even when nothing was selected, then closes the skill window.
		m_bSkillSelected = false;

		m_currentSkill = null;
		interfaceController.CloseSkillWindow();
	}

	public bool bSkillSelected
	{
		get { return m_bSkillSelected; }
	}

	public SkillButton currentSkill 
	{
		get { return m_currentSkill; }
	}

	public InterfaceSkillTree interfaceController
	{
		get{ return m_interfaceController; }
	}

	private Dictionary<string,SkillButton> m_battleSkillButtons;
	private Dictionary<string,SkillButton> m_heroSkillButtons;
	public SkillWindow currentSkillWindow
	{
		get { return m_currentSkillWindow; }
	}
}
