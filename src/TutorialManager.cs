/*
 * Runs step-by-step guided tutorials from one instance that persists across scene loads.
 * InitTutorialData builds a TutorialData for a TutorialType. That data is an ordered list of
 * stages, each with a label string (an enum member name) and, optionally, a UI panel and a text
 * id. TriggerTutorial wraps the data in an ActiveTutorial and enters stage 0. Other code moves a
 * tutorial on with AdvanceTutorialStage and reads its progress with GetTutorialStage, which parses
 * the current label back into BasicBuildingStages or MenuTutorialStages. Each stage change hides
 * the old panel and fills and shows the new one, and Update reports finished tutorials to the
 * active player profile and drops them.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// All tutorial state lives in m_activeTutorials on the one surviving instance. Static callers
/// reach it through S_Instance, and ActiveTutorial.AdvanceStage relies on the same accessor for its
/// stage checks.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake. Until then it stays null, so S_Instance returns null to anyone who
    /// calls it earlier.
    /// </summary>
    private static TutorialManager s_instance;

    /// <summary>
    /// Every member except TT_INVALID_TUTORIAL has a case in InitTutorialData. TT_INVALID_TUTORIAL
    /// gets no data, so TriggerTutorial only logs for it. It is also the out value GetSkillToLearn
    /// gives when no skill is due.
    /// </summary>
    public enum TutorialType
    {
        TT_GENERAL_BASIC_BUILDING,
        TT_GENERAL_DECK_AND_SPEED,
        TT_GENERAL_SKILL_TREE_ONE,
        TT_DA_GRENADE,
        TT_REAL_BATTLE,
        TT_DA_SKILL_TREE_TWO,
        TT_ORK_SKILL_TREE_TWO,
        TT_DA_RESOLVE_BIKE,
        TT_GENERAL_RETIRE_AND_DELETE,
        TT_DA_BASIC_PUZZLE,
        TT_CUTSCENE_01,                 
        TT_ORK_GRETCHIN,
        TT_ORK_PUZZLE,
        TT_ORK_COMBINE, 
        TT_ORK_GRENADE,
        TT_ORK_FRAZZLE,
        TT_IG_AEGIS,
        TT_IG_EMPEROR,
        TT_IG_SKILL_TREE_TWO,
        TT_INVALID_TUTORIAL
    }

    /// <summary>
    /// Labels for the battle tutorials. Stages are stored as member names and read back with
    /// Enum.Parse, so a numeric value only matters for BBS_INVALID. Being 0, it is what
    /// GetTutorialStage returns when a tutorial has no current label, has ended or is not active.
    /// </summary>
    public enum BasicBuildingStages
    {
        BBS_INVALID = 0, //LABEL 0
        BBS_BUILD_PROMPT,
        BBS_BUILD_COMMS,
        BBS_BUILD_WEIRD,
        BBS_BUILD_UNIT_PRODUCER,
        BBS_HIGHLIGHT_REDEMPTION, //LABEL 5
        BBS_WAIT_FOR_BUILD_BAR,
        BBS_TEXT_PROMPT_PROGRESS_BAR,
        BBS_WAIT_FOR_BASIC_UNIT,
        BBS_DEPLOY_BASIC_UNIT,
        BBS_WAIT_FOR_UNIT_TO_ADVANCE,  //LABEL 10
        BBS_ENEMY_UNIT_DEPLOY,
        BBS_WARN_ENEMY_APPROACH,
        BBS_WAIT_FOR_WALL_ATTACK,
        BBS_WALL_ATTACK,
        BBS_CAPTURE_THREE_LANES,  //LABEL 15
        BBS_EASY_BATTLE,

        BBS_HIGHLIGHT_CARD,
        BBS_WAIT_FOR_FF,
        BBS_WAIT_FOR_SKILLS_BTN,
        BBS_WAIT_FOR_LEVEL_UP,
        BBS_DA_CLICK_TACTICS,
        BBS_DA_TACTICS_EXPLAIN,
        BBS_DA_HIGHLIGHT_FRAG_UPG,
        BBS_IG_HIGHLIGHT_AEGIS_UPG,
        BBS_ORK_HIGHLIGHT_GRETCHIN,
        BBS_TACTICS_HIGHLIGHT_UNIT_COST,
        BBS_HIGHLIGHT_TACTICS_CLOSE,
        BBS_HIGHLIGHT_UNIT,
        BBS_WAIT_FOR_GRENADE_SWIPE,
        BBS_WAIT_FOR_AEGIS_SWIPE,
        BBS_WAIT_FOR_GRENADE_THROW,
        BBS_REAL_BATTLE,
        BBS_RESOLVE_MODE_DESC,
        BBS_DA_HIGHLIGHT_RESOLVE_BUTTON,
        /// <summary>
        /// Spelled with a BSS_ prefix. Callers must use this exact name, because it is the string
        /// TT_DA_RESOLVE_BIKE stores and GetTutorialStage parses back.
        /// </summary>
        BSS_WAIT_ALL_PRODUCERS_RESOLVE,
        BBS_WAIT_RAVENWING_READY,
        BBS_WAIT_EMPEROR_READY,
        BBS_WAIT_FRAZZLE_READY,
        BBS_DA_HIGHLIGHT_COMMAND_BTN,
        BBS_DA_COMMAND_DESC,
        BBS_DA_HIGHLIGHT_COMMAND_CLOSE,
        BBS_DA_HIGHLIGHT_COMMAND_BIKE,
        BBS_IG_HIGHLIGHT_COMMAND_EMPEROR,
        BBS_ORK_HIGHLIGHT_COMMAND_FRAZZLE,
        BBS_DA_CALL_BIKE,
        BBS_ORK_CALL_FRAZZLE,
        BBS_HIGHLIGHT_RESOLVE,
        BBS_RECYCLE_DESC,
        BBS_WAIT_FOR_CARD_RECYCLE,
        BBS_HIGHLIGHT_TACTICS_RETIRE,
        BBS_SKIRMISH_DESC,
        BBS_HIGHLIGHT_ENEMY_COUNT,
        BBS_WAIT_FOR_ALL_SKIRMISH_ENEMIES,
        BBS_WAIT_FOR_ALL_ENEMIES_DEAD,
        BBS_DEPLOY_MIDDLE_LANE,
        BBS_DEPLOY_LANE_3,
        BBS_DEPLOY_LANE_1,
        BBS_GENERAL_INFO,
        BBS_SPAWN_GHAZ,
        BBS_SPAWN_BELIAL,
        BBS_WAIT_BELIAL_DIE,
        BBS_JUMP_TO_CAMPAIGN,
        BBS_MEK_SHOP_DESC,
        BBS_IG_SCARY_ORK,
        BBS_IG_MORALE_BREAK,
        BBS_WAIT_COMBINE,
    }

    /// <summary>
    /// Labels for the skill-tree tutorials. MTS_SCREEN_INTRO is 0, the default, so
    /// GetTutorialStage&lt;MenuTutorialStages&gt; reports it both at the real first stage and when
    /// the tutorial is missing or ended. Telling these apart takes a separate IsTutorialActive
    /// check, and even that stays true for an ended tutorial until Update removes it.
    /// </summary>
    public enum MenuTutorialStages
    {
        MTS_SCREEN_INTRO = 0,
        MTS_SKILL_POINT_HIGHLIGHT,
        MTS_HIGHLIGHT_SKILL,
        MTS_HIGHLIGHT_LEARN_BUTTON,
        MTS_SKILL_LEARNT,

        MTS_SKILL_TABS_INTRO,
        MTS_GENERAL_INFO,
        MTS_WAIT_HERO_TAB
    }

    /// <summary>
    /// Private keys for the UI panels a stage can show. FindTutorialObject turns each key into a
    /// scene object name.
    /// </summary>
    private enum TutorialObjects
    {
        TO_FREE_BUILD_SLOT,
        TO_ALL_BUILD_SLOTS,
        TO_PRIMARY_RESOURCE,
        TO_SECONDARY_RESOURCE,
        TO_HIGHLIGHT_BUILD_BAR,
        TO_HIGHLIGHT_ALL_LANES,

        TO_HIGHLIGHT_ENEMY_UNIT_LANE,
        TO_HIGHLIGHT_MIDDLE_LANE,
        TO_HIGHLIGHT_LANE_3,
        TO_HIGHLIGHT_LANE_1,
        TO_PLAIN_BOX,
        TO_PLAIN_BOX_TOP,

        TO_HIGHLIGHT_CARD,
        TO_HIGHLIGHT_DECK,
        TO_HIGHLIGHT_FF,
        TO_HIGHLIGHT_RESULTS_SKILL_BTN,
        TO_HIGHLIGHT_SKILL,
        TO_HIGHLIGHT_SKILL_POINTS,
        TO_HIGHLIGHT_UNIT_PRODUCER,
    }

    /// <summary>
    /// Running tutorials in trigger order. TriggerTutorial adds at most one per TutorialType.
    /// Entries leave through Update once ended, or through CancelTutorial and CancelAllTutorials.
    /// The list order decides the order of results in GetTutorialStages.
    /// </summary>
    private List<ActiveTutorial> m_activeTutorials = new List<ActiveTutorial>();

    /// <summary>
    /// The first instance keeps itself across scene loads. Any later copy destroys its whole
    /// GameObject at once, other components included, and returns before it can overwrite
    /// s_instance.
    /// </summary>
    void Awake()
    {
        if (s_instance != null)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this);
        s_instance = this;
    }

    public static TutorialManager S_Instance()
    {
        return (s_instance);
    }

    /// <summary>
    /// Static description of one tutorial, with stages numbered 0 to m_stageCount-1 in the order
    /// AddTutorialStage is called. Every index has an entry in m_stageLabel, but only indices given
    /// a non-null panel get an entry in m_tutorialBoxes.
    /// </summary>
    public class TutorialData
    {
        /// <summary>
        /// Pairs a panel GameObject with the text id and continue settings for one stage.
        /// InitTutorialData looks up the same named panel for many stages, so several boxes can
        /// share one panel, and each activation rewrites its text.
        /// </summary>
        public class TutorialBox
        {
            /// <summary>
            /// Key passed to StringDB.Get when the box is shown. It is string.Empty for boxless
            /// stages, which never reach here.
            /// </summary>
            public string m_tutorialTxtID;
            public GameObject m_tutorialBoxRoot;
            /// <summary>
            /// Passed through untouched to PanelTutorial.SetTutorial on activation.
            /// InitTutorialData uses PCT_HOLD, PCT_WAIT_FOR_CLICK and PCT_TIMER.
            /// </summary>
            public PanelTutorial.PanelContinueType m_panelContinueType;
            /// <summary>
            /// InitTutorialData passes 5 or 10 for PCT_TIMER stages and 0 for all others.
            /// </summary>
            public float m_panelContinueDelay;

            public TutorialBox(GameObject box, string txtId, PanelTutorial.PanelContinueType continueType, float panelContinueTime)
            {
                m_tutorialTxtID = txtId;
                m_tutorialBoxRoot = box;
                m_panelContinueType = continueType;
                m_panelContinueDelay = panelContinueTime;                
            }

            /// <summary>
            /// Activating fills the panel text from StringDB using the text id and the upper-cased
            /// faction, then hands the panel its continue type, delay and owning ActiveTutorial.
            /// Deactivating only hides the root, so faction is ignored there. If the root has no
            /// PanelTutorial component, the text setup is skipped but the root is still shown or
            /// hidden.
            /// </summary>
            public void Activate(bool bActivate, string faction, ActiveTutorial activeTutorial)
            {
                if (bActivate)
                {
                    // The component lookup runs on every activation, not once at construction. A
                    // panel shared between stages therefore always gets the settings of the stage
                    // being shown.
                    PanelTutorial tutData = m_tutorialBoxRoot.GetComponent(typeof(PanelTutorial)) as PanelTutorial;
                    if (tutData != null)
                    {
                        // ToUpper is called on faction here, so activation needs a non-null
                        // faction. AdvanceStage supplies the id stored when the tutorial was
                        // triggered.
                        tutData.m_tutorialTxt.text = StringDB.Get(m_tutorialTxtID, faction.ToUpper());
                        tutData.SetTutorial(activeTutorial, m_panelContinueType, m_panelContinueDelay);
                    }
                }                

                // This runs in both branches. The text is written before the root is enabled, so a
                // shared panel that is hidden and re-shown for the next stage comes back with the
                // new text already in place.
                NGUITools.SetActive(m_tutorialBoxRoot, bActivate);
            }            
        }
        
        
        public TutorialType m_type;
        /// <summary>
        /// Keyed by stage index and holding only stages that have a panel. A missing key means
        /// nothing is shown at that stage.
        /// </summary>
        public Dictionary<int, TutorialBox> m_tutorialBoxes = new Dictionary<int, TutorialBox>();
        /// <summary>
        /// Set only by the constructor. InitTutorialData passes true only for TT_ORK_COMBINE and
        /// TT_ORK_GRENADE.
        /// </summary>
        public bool m_bDynamic;
        /// <summary>
        /// Number of stages added so far. It is also the index the next AddTutorialStage uses and
        /// the bound that ActiveTutorial.bEnded compares against.
        /// </summary>
        public int m_stageCount;
        /// <summary>
        /// Skill ids appended by AddRequiredSkill. InitTutorialData adds none.
        /// </summary>
        public List<string> m_requiredSkills = new List<string>();
        /// <summary>
        /// One label per stage index. Labels may repeat across indices, e.g. BBS_BUILD_PROMPT
        /// appears several times in one tutorial, because stage lookup always goes by index.
        /// </summary>
        public Dictionary<int,string> m_stageLabel = new Dictionary<int, string>();

        public TutorialData(TutorialType type, bool bDynamic)
        {
            m_type = type;
            m_bDynamic = bDynamic;
            m_stageCount = 0;
        }

        /// <summary>
        /// Appends a stage at index m_stageCount. With a null box only the label is kept, giving a
        /// stage that shows nothing and just waits to be advanced. A panel that FindTutorialObject
        /// could not find has the same effect. Each index is used once, so the Dictionary.Add calls
        /// cannot hit a duplicate key. Example: three calls give indices 0, 1 and 2 and leave
        /// m_stageCount at 3.
        /// </summary>
        public void AddTutorialStage(string txtId, GameObject box, string stageLabel, PanelTutorial.PanelContinueType continueType, float continueDelay)
        {
            if (box != null)
            {
                TutorialBox tutBox = new TutorialBox(box, txtId, continueType, continueDelay);
                m_tutorialBoxes.Add(m_stageCount, tutBox);
            }
            // The label is recorded even for boxless stages. GetTutorialStage depends on it to
            // report the stage while no panel is visible.
            m_stageLabel.Add(m_stageCount, stageLabel);

            m_stageCount++;
        }

        /// <summary>
        /// Returns null for boxless stages and for any index outside the stored range. That
        /// includes the -1 an ActiveTutorial holds before its first advance, which lets
        /// AdvanceStage skip the hide step on that first call.
        /// </summary>
        public TutorialBox GetStageBox(int stage)
        {
            if (m_tutorialBoxes.ContainsKey(stage))
                return (m_tutorialBoxes[stage]);
            return null;
        }

        public void AddRequiredSkill(string skillID)
        {
            m_requiredSkills.Add(skillID);
        }

    }

    /// <summary>
    /// Runtime cursor over one TutorialData for one faction. It starts before stage 0 and must be
    /// advanced once to show its first stage; TriggerTutorial does that before adding it to the
    /// manager.
    /// </summary>
    public class ActiveTutorial
    {
        private TutorialData m_data;
        /// <summary>
        /// -1 means not started, and any value at or above m_data.m_stageCount means ended.
        /// </summary>
        private int m_currentStage = -1;
        /// <summary>
        /// Faction id captured at trigger time and used for every panel's text lookup, so a later
        /// change of faction does not affect a running tutorial.
        /// </summary>
        private string m_factionId;

        public ActiveTutorial(TutorialData data, string factionId)
        {
            m_data = data;
            m_factionId = factionId;
        }

        public TutorialType type
        {
            get {
                return (m_data.m_type);
            }
        }

        public int currentStage
        {
            get {
                return (m_currentStage);
            }
        }

        /// <summary>
        /// Empty when the tutorial is not started (-1) or has passed its last stage.
        /// GetTutorialStage turns an empty label into the enum's zero value instead of parsing it.
        /// </summary>
        public string currentStageLabel
        {
            get {
                if (m_data.m_stageLabel.ContainsKey(m_currentStage))
                    return (m_data.m_stageLabel[m_currentStage]);
                return (string.Empty);
            }
        }

        /// <summary>
        /// True once the cursor passes the last stage, and false at -1 before the first advance.
        /// Example: with 3 stages, the trigger's advance moves to 0, and the third advance after
        /// that moves to 3, ending the tutorial.
        /// </summary>
        public bool bEnded
        {
            get {
                return (m_currentStage >= m_data.m_stageCount);
            }
        }

        /// <summary>
        /// Hides the current stage's panel, moves the cursor by one, and shows the next stage's
        /// panel if there is one. Passing the last stage leaves everything hidden and bEnded true.
        /// It may then advance again by recursion for three stages whose condition already holds.
        /// Those checks read the stage through the manager by type, so they only take effect once
        /// this tutorial is in m_activeTutorials.
        /// </summary>
        public void AdvanceStage()
        {
            TutorialData.TutorialBox tutorialBox = m_data.GetStageBox(m_currentStage);
            if (tutorialBox != null)
                tutorialBox.Activate(false, string.Empty, this);            

            m_currentStage++;

            // This guard keeps a cursor that is one past the end from looking up a box. Further
            // calls keep incrementing but show nothing.
            if (m_currentStage < m_data.m_stageCount)
            {
                tutorialBox = m_data.GetStageBox(m_currentStage);
                if (tutorialBox != null)
                    tutorialBox.Activate(true, m_factionId, this);                
            }

            // When the deck-and-speed or real-battle tutorial reaches BBS_WAIT_FOR_SKILLS_BTN and
            // GetSkillToLearn names no skill, that stage is skipped at once. In both tutorials it
            // is the last stage, so the nested call ends the tutorial. Example: TT_REAL_BATTLE
            // shows index 2 of 3, then the nested call hides it and moves to 3.
            if (m_data.m_type == TutorialType.TT_GENERAL_DECK_AND_SPEED || m_data.m_type == TutorialType.TT_REAL_BATTLE)
                if (TutorialManager.S_Instance().GetTutorialStage<BasicBuildingStages>(m_data.m_type) == BasicBuildingStages.BBS_WAIT_FOR_SKILLS_BTN)
                    if (!TutorialManager.S_Instance().ShouldForceSkillBuy())
                    {
                        AdvanceStage();
                    }

            // In the retire-and-delete tutorial, the BBS_WAIT_FOR_BASIC_UNIT stage (index 2) is
            // skipped when ControllerBattlefield reports cards on screen for a null argument. The
            // check runs only on entry to the stage; if cards appear later, another caller has to
            // advance it.
            if (m_data.m_type == TutorialType.TT_GENERAL_RETIRE_AND_DELETE)
                if (TutorialManager.S_Instance().GetTutorialStage<BasicBuildingStages>(m_data.m_type) == BasicBuildingStages.BBS_WAIT_FOR_BASIC_UNIT)
                {
                    if (ControllerBattlefield.Instance.AnyCardsOnScreen(null))
                    {
                        AdvanceStage();
                    }
                }
            // The same entry-time skip for TT_ORK_COMBINE at its BBS_WAIT_FOR_BASIC_UNIT stage
            // (index 1), here queried with "CardOrk". Skipping leads straight into the
            // BBS_WAIT_COMBINE stage.
            if ((m_data.m_type == TutorialType.TT_ORK_COMBINE) && (TutorialManager.S_Instance().GetTutorialStage<BasicBuildingStages>(m_data.m_type) == BasicBuildingStages.BBS_WAIT_FOR_BASIC_UNIT))
            {
                if (ControllerBattlefield.Instance.AnyCardsOnScreen("CardOrk"))
                {
                    AdvanceStage();
                }

            }
        }
        
    }

    /// <summary>
    /// Runs every frame on the singleton. A tutorial that ends stays in the list, with an empty
    /// label, until the next pass here removes it. In between, IsTutorialActive and the stage
    /// queries still see it.
    /// </summary>
    void Update()
    {
        // We remove them separatly to avoid modifying the
        //  list while iterating over it (concurrent issues)
        List<ActiveTutorial> endedTutorials = new List<ActiveTutorial>();
        foreach (ActiveTutorial tut in m_activeTutorials)
        {
            if (tut.bEnded)
            {
                endedTutorials.Add(tut);
            }
        }

        foreach (ActiveTutorial tut in endedTutorials)
        {
            // Completion is recorded once per tutorial, at the moment it is removed.
            // CancelTutorial and CancelAllTutorials remove tutorials without making this call.
            Game.Instance.activePlayerProfile.CompletedTutorial(tut.type);
            m_activeTutorials.Remove(tut);
        }
    }

    /// <summary>
    /// Returns the first tutorial of that type, or null. TriggerTutorial refuses duplicates and is
    /// the only place that adds, so there is at most one match.
    /// </summary>
    public  ActiveTutorial GetActiveTutorial(TutorialType type)
    {
        return (m_activeTutorials.Find((ActiveTutorial e) => { return e.type == type; }));
    }

    public bool IsTutorialActive(TutorialType type)
    {
        // Also true for a tutorial that has ended but has not yet been removed by Update.
        return (GetActiveTutorial(type) != null);
    }

    public bool IsAnyTutorialActive()
    {
        // Counts ended-but-unremoved tutorials too, so this can stay true for part of a frame
        // after the last one finishes.
        return (m_activeTutorials.Count > 0);
    }

    /// <summary>
    /// True if any active tutorial matches any listed type. With no types passed, or no active
    /// tutorials, it returns false. The work is the number of active tutorials times the number of
    /// types.
    /// </summary>
    public bool AreAnyTutorialsOfTypeActive(params TutorialType[] types)
    {
        foreach (ActiveTutorial tut in m_activeTutorials)
        {
            foreach (TutorialType type in types)
            {
                if (tut.type == type)
                    return (true);
            }
        }
        return (false);
    }

    /// <summary>
    /// Advances every active tutorial whose current label, parsed as T, equals stage, so one call
    /// can move several tutorials that share a label. Every active label must be a member name of
    /// T, because Enum.Parse throws ArgumentException otherwise, e.g. for a MenuTutorialStages
    /// value while a BBS_ tutorial runs. An ended tutorial reads as default(T), so a zero-valued
    /// stage (BBS_INVALID, MTS_SCREEN_INTRO) also matches it until Update removes it.
    /// </summary>
    public void AdvanceTutorialStage<T>(T stage)
    {
        foreach (ActiveTutorial tut in m_activeTutorials)
        {
            // Each matching tutorial moves only one step per call. Where a tutorial repeats a
            // label on consecutive stages, such as the three BBS_WAIT_FOR_CARD_RECYCLE stages of
            // TT_GENERAL_RETIRE_AND_DELETE, it takes that many calls to pass them all.
            if (EqualityComparer<T>.Default.Equals(GetTutorialStage<T>(tut), stage))
            {
                // AdvanceStage only moves the cursor and toggles panels; it never adds to or
                // removes from m_activeTutorials. The enumeration of this foreach therefore stays
                // valid.
                tut.AdvanceStage();
            }
        }
    }

    /// <summary>
    /// Advances the named tutorial one step whatever its current label, and does nothing if it is
    /// not active. Unlike the generic overload it never parses labels, so the kind of stage enum
    /// does not matter.
    /// </summary>
    public void AdvanceTutorialStage(TutorialType type)
    {
        ActiveTutorial tut = GetActiveTutorial(type);
        if (tut != null)
        {
            tut.AdvanceStage();
        }
    }

    /// <summary>
    /// Returns one entry per active tutorial in list order, each parsed as enumType, with
    /// default(enumType) for ended ones. Every active label must be a member of enumType, so with
    /// battle and menu tutorials active together this throws for either enum.
    /// </summary>
    public enumType[] GetTutorialStages<enumType>()
    {
        List<enumType> stages = new List<enumType>();
        foreach (ActiveTutorial tut in m_activeTutorials)
        {
            stages.Add(GetTutorialStage<enumType>(tut));
        }
        return (stages.ToArray());
    }

    /// <summary>
    /// Returns default(enumType) when the type is not active. For BasicBuildingStages, a missing
    /// tutorial and an ended one therefore both read as BBS_INVALID.
    /// </summary>
    public enumType GetTutorialStage<enumType>(TutorialType type)
    {
        ActiveTutorial tut = GetActiveTutorial(type);
        return (GetTutorialStage<enumType>(tut));
    }

    /// <summary>
    /// Parses the label by member name. The empty-label check keeps Enum.Parse away from
    /// string.Empty, on which it would throw.
    /// </summary>
    private enumType GetTutorialStage<enumType>(ActiveTutorial tutorial)
    {
        enumType stage = default(enumType);        
        if (tutorial != null && tutorial.currentStageLabel != string.Empty)
        {
            stage = (enumType)Enum.Parse(typeof(enumType), tutorial.currentStageLabel);
        }
        return (stage);
    }

    /// <summary>
    /// Returns silently when there is no active player profile, since the faction id comes from it.
    /// Otherwise it builds fresh data. That build looks up the panels by name now, so they must
    /// exist in the loaded scene when the tutorial is triggered, or their stages become boxless.
    /// </summary>
    public void TriggerTutorial(TutorialType type)
    {
        if (Game.Instance.activePlayerProfile == null)
        {
            return;
        }

        // Triggering a tutorial that is already active leaves its progress untouched.
        // CancelTutorial followed by TriggerTutorial starts it again from stage 0.
        if (IsTutorialActive(type))
        {
            DebugOut.Log("Tried to trigger tutorial but it's already active: " + type.ToString());
        }
        else
        {
            TutorialData tutorialData = InitTutorialData(type);
            if (tutorialData != null)
            {
                // The faction is read once here and kept for the tutorial's whole run.
                ActiveTutorial tut = new ActiveTutorial(tutorialData, Game.Instance.activePlayerProfile.faction.FactionID);
                // Shows stage 0 at once. The tutorial is not yet in the list, so the by-type
                // checks inside AdvanceStage read BBS_INVALID and skip nothing on this first step.
                tut.AdvanceStage();
                m_activeTutorials.Add(tut);
            }
            else
            {
                // Reached only for TT_INVALID_TUTORIAL, the one type with no case in
                // InitTutorialData.
                DebugOut.Log("Tried to trigger tutorial but it's tutorial data is missing: " + type.ToString());
            }
        }
    }

    //useful to avoid breaking before tutorial end (e.g. scream when multiple tutorials overlap, debugging, or back button)
    public void CancelTutorial(TutorialType type)
    {
        // Removes the tutorial without calling CompletedTutorial, so the profile does not record
        // it as done, and a later TriggerTutorial starts it over from stage 0.
        ActiveTutorial tutorial = GetActiveTutorial(type);
        if (tutorial != null && m_activeTutorials != null)
        {
            m_activeTutorials.Remove(tutorial);
        }
    }

    //useful to avoid breaking before tutorial end (e.g. scream when multiple tutorials overlap, debugging, or back button)
    public void CancelAllTutorials()
    {
        // Drops every running tutorial at once, again without recording any completion in the
        // profile.
        if (m_activeTutorials != null)
        {
            m_activeTutorials.Clear();
        }
    }

    /// <summary>
    /// Picks the skill the player is expected to learn next from the furthest unlocked time entry
    /// and the faction. On "Day3" it returns the faction's first-tree skill, and on "Day5" its
    /// second-tree skill, reporting the teaching tutorial through forTutorial. It returns null with
    /// TT_INVALID_TUTORIAL for any other entry, no entry, or an unlisted faction. It also returns
    /// null, before forTutorial is set, when GetSkillState reports true for that skill.
    /// </summary>
    public string GetSkillToLearn(out TutorialType forTutorial)
    {
        forTutorial = TutorialType.TT_INVALID_TUTORIAL;
        // Only this one entry is checked, so once a later entry is unlocked neither branch applies
        // and no skill is forced.
        TimeEntry e = Game.Instance.activePlayerProfile.furthestTimeEntryUnlocked;
        if (e != null)
        {
            // On "Day3" every listed faction maps to the shared TT_GENERAL_SKILL_TREE_ONE
            // tutorial; only the skill id differs.
            if (e.ID == "Day3")
            {
                var p = Game.Instance.activePlayerProfile;
                if (p.faction.FactionID == "DarkAngels")
                {
                    if (p.GetSkillState("DA_SKILL_GrenadeFrag"))
                        return null;
                    forTutorial = TutorialType.TT_GENERAL_SKILL_TREE_ONE;
                    return "DA_SKILL_GrenadeFrag";
                }
                else if (p.faction.FactionID == "Orks")
                {
                    if (p.GetSkillState("O_SKILL_Gretchin"))
                        return null;
                    forTutorial = TutorialType.TT_GENERAL_SKILL_TREE_ONE;
                    return "O_SKILL_Gretchin";
                }
                else if (p.faction.FactionID == "ImpG")
                {
                    if (p.GetSkillState("IG_SKILL_Aegis"))
                        return null;
                    forTutorial = TutorialType.TT_GENERAL_SKILL_TREE_ONE;
                    return "IG_SKILL_Aegis";
                }
            }
            else if (e.ID == "Day5")
            {
                var p = Game.Instance.activePlayerProfile;
                if (p.faction.FactionID == "DarkAngels")
                {
                    if (p.GetSkillState("DA_SKILL_Ravenwing"))
                        return null;
                    forTutorial = TutorialType.TT_DA_SKILL_TREE_TWO;
                    return "DA_SKILL_Ravenwing";
                }
                else if (p.faction.FactionID == "ImpG")
                {
                    if (p.GetSkillState("IG_SKILL_SignOfTheEmperor"))
                        return null;
                    forTutorial = TutorialType.TT_IG_SKILL_TREE_TWO;
                    return "IG_SKILL_SignOfTheEmperor";
                }
                else if (p.faction.FactionID == "Orks")
                {
                    if (p.GetSkillState("O_SKILL_WeirdboyTower"))
                        return null;
                    forTutorial = TutorialType.TT_ORK_SKILL_TREE_TWO;
                    return "O_SKILL_WeirdboyTower";
                }
            }
        }


        return null;
    }

    /// <summary>
    /// True exactly when GetSkillToLearn names a skill. AdvanceStage uses it to decide whether the
    /// BBS_WAIT_FOR_SKILLS_BTN stage is kept or skipped.
    /// </summary>
    public bool ShouldForceSkillBuy()
    {
        TutorialType dummy;
        return (GetSkillToLearn(out dummy) != null);
    }

    /// <summary>
    /// Builds a new TutorialData on every call. Stage order follows the order of the
    /// AddTutorialStage calls, and labels are stored with ToString so GetTutorialStage can parse
    /// them back. Stages given string.Empty and a null box show nothing and exist only as states
    /// for other code to wait on and advance. Returns null only for TT_INVALID_TUTORIAL.
    /// </summary>
    private TutorialData InitTutorialData(TutorialType type)
    {
        TutorialData newData = null;        
        switch (type)
        {
            // 18 stages, indices 0 to 17. BBS_BUILD_PROMPT sits at indices 0, 3 and 7, each
            // followed by a boxless stage naming what to build: BBS_BUILD_COMMS at 1, and
            // BBS_BUILD_UNIT_PRODUCER at 4 and 8.
            case TutorialType.TT_GENERAL_BASIC_BUILDING:
                newData = new TutorialData(type,false);

                newData.AddTutorialStage("S_TUTORIAL1_SLIDE1", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_COMMS.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL1_SLIDE2", FindTutorialObject(TutorialObjects.TO_PRIMARY_RESOURCE), BasicBuildingStages.BBS_HIGHLIGHT_REDEMPTION.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                
                newData.AddTutorialStage("S_TUTORIAL1_SLIDE3", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);                
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_UNIT_PRODUCER.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_WAIT_FOR_BUILD_BAR.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                // The continue type and delay for this box are passed to PanelTutorial.SetTutorial
                // when the stage is shown.
                newData.AddTutorialStage("S_TUTORIAL1_SLIDE4", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_BUILD_BAR), BasicBuildingStages.BBS_TEXT_PROMPT_PROGRESS_BAR.ToString(), PanelTutorial.PanelContinueType.PCT_TIMER, 5.0f);

                newData.AddTutorialStage("S_TUTORIAL1_SLIDE5", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);                
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_UNIT_PRODUCER.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_WAIT_FOR_BASIC_UNIT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL1_SLIDE6", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_ALL_LANES), BasicBuildingStages.BBS_DEPLOY_BASIC_UNIT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_WAIT_FOR_UNIT_TO_ADVANCE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_ENEMY_UNIT_DEPLOY.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                
                // This stage and the capture stage below use a 10.0f delay, the only ones in this
                // method; every other PCT_TIMER stage uses 5.0f.
                newData.AddTutorialStage("S_TUTORIAL1_SLIDE7", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_WARN_ENEMY_APPROACH.ToString(), PanelTutorial.PanelContinueType.PCT_TIMER, 10.0f);
                
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_WAIT_FOR_WALL_ATTACK.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL1_SLIDE8", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_WALL_ATTACK.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                
                newData.AddTutorialStage("S_TUTORIAL1_SLIDE9", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_CAPTURE_THREE_LANES.ToString(), PanelTutorial.PanelContinueType.PCT_TIMER, 10.0f);
                
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_EASY_BATTLE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                break;

            // 18 stages. The prompt-and-build pair repeats five times with repeating text ids, and
            // each pair needs its own advances. The last stage, index 17, is the
            // BBS_WAIT_FOR_SKILLS_BTN stage that AdvanceStage skips when no skill purchase is due,
            // which ends the tutorial.
            case TutorialType.TT_GENERAL_DECK_AND_SPEED:
                newData = new TutorialData(type,false);
                                  
                newData.AddTutorialStage("S_TUTORIAL2_SLIDE1", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_COMMS.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL2_SLIDE1", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_COMMS.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL2_SLIDE2", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_UNIT_PRODUCER.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL2_SLIDE2", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_UNIT_PRODUCER.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);


                newData.AddTutorialStage("S_TUTORIAL2_SLIDE2", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_UNIT_PRODUCER.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL2_SLIDE6", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_FF), BasicBuildingStages.BBS_WAIT_FOR_FF.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL2_SLIDE3", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_WAIT_FOR_BASIC_UNIT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL2_SLIDE4", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_HIGHLIGHT_CARD.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL2_SLIDE5", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_DECK), BasicBuildingStages.BBS_WAIT_FOR_UNIT_TO_ADVANCE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL2_SLIDE7", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_CAPTURE_THREE_LANES.ToString(), PanelTutorial.PanelContinueType.PCT_TIMER, 5.0f);
                
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_EASY_BATTLE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_WAIT_FOR_LEVEL_UP.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL2_SLIDE8", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_RESULTS_SKILL_BTN), BasicBuildingStages.BBS_WAIT_FOR_SKILLS_BTN.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                break;

            // 5 stages with MenuTutorialStages labels, so callers read it with
            // GetTutorialStage<MenuTutorialStages>. GetSkillToLearn names this type for every
            // faction's "Day3" skill.
            case TutorialType.TT_GENERAL_SKILL_TREE_ONE:
                newData = new TutorialData(type, false);

                newData.AddTutorialStage("S_TUTORIAL3_SLIDE1", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), MenuTutorialStages.MTS_SCREEN_INTRO.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL3_SLIDE2", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_SKILL_POINTS), MenuTutorialStages.MTS_SKILL_POINT_HIGHLIGHT.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL3_SLIDE3", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_SKILL), MenuTutorialStages.MTS_HIGHLIGHT_SKILL.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                // Boxless, so no panel is shown while the tutorial waits at
                // BBS_HIGHLIGHT_LEARN_BUTTON's menu counterpart, MTS_HIGHLIGHT_LEARN_BUTTON.
                newData.AddTutorialStage(string.Empty, null, MenuTutorialStages.MTS_HIGHLIGHT_LEARN_BUTTON.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL3_SLIDE4", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), MenuTutorialStages.MTS_SKILL_LEARNT.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                
                break;

            // 16 stages. BBS_WAIT_FOR_FF appears twice with different text (SLIDE6A, SLIDE8A), and
            // each occurrence needs its own advance. Most text ids are shared with TT_DA_GRENADE.
            // It differs at the upgrade-highlight and swipe stages and in some panel choices, and
            // has no grenade-throw stage.
            case TutorialType.TT_IG_AEGIS:
                newData = new TutorialData(type, false);

                newData.AddTutorialStage("S_TUTORIAL4_SLIDE1", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);                
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_UNIT_PRODUCER.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL4_SLIDE2", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_UNIT_PRODUCER), BasicBuildingStages.BBS_DA_CLICK_TACTICS.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE3", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_DA_TACTICS_EXPLAIN.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE4", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_IG_HIGHLIGHT_AEGIS_UPG.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE5", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_TACTICS_HIGHLIGHT_UNIT_COST.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE6", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_HIGHLIGHT_TACTICS_CLOSE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE6A", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_FF), BasicBuildingStages.BBS_WAIT_FOR_FF.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE7", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_WAIT_FOR_UNIT_TO_ADVANCE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE8", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_HIGHLIGHT_UNIT.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE8A", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_FF), BasicBuildingStages.BBS_WAIT_FOR_FF.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE9", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_WAIT_FOR_AEGIS_SWIPE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL4_SLIDE0", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_COMMS.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE11", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_CAPTURE_THREE_LANES.ToString(), PanelTutorial.PanelContinueType.PCT_TIMER, 5.0f);

                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_EASY_BATTLE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                break;

            // 17 stages. BBS_WAIT_FOR_GRENADE_SWIPE and BBS_WAIT_FOR_GRENADE_THROW are separate
            // stages with their own boxes, ahead of the closing build prompt, the timed capture
            // stage and a boxless BBS_EASY_BATTLE.
            case TutorialType.TT_DA_GRENADE:
                newData = new TutorialData(type, false);

                newData.AddTutorialStage("S_TUTORIAL4_SLIDE1", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);                
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_UNIT_PRODUCER.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL4_SLIDE2", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_UNIT_PRODUCER), BasicBuildingStages.BBS_DA_CLICK_TACTICS.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE3", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_DA_TACTICS_EXPLAIN.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE4", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_DA_HIGHLIGHT_FRAG_UPG.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE5", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_TACTICS_HIGHLIGHT_UNIT_COST.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE6", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_HIGHLIGHT_TACTICS_CLOSE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE6A", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_FF), BasicBuildingStages.BBS_WAIT_FOR_FF.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE7", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_WAIT_FOR_UNIT_TO_ADVANCE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE8", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_HIGHLIGHT_UNIT.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE8A", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_FF), BasicBuildingStages.BBS_WAIT_FOR_FF.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE9", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_WAIT_FOR_GRENADE_SWIPE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE10", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_WAIT_FOR_GRENADE_THROW.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL4_SLIDE0", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_COMMS.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL4_SLIDE11", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_CAPTURE_THREE_LANES.ToString(), PanelTutorial.PanelContinueType.PCT_TIMER, 5.0f);

                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_EASY_BATTLE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                break;

            // 3 stages. Index 2 (BBS_WAIT_FOR_SKILLS_BTN) is skipped by AdvanceStage when no skill
            // purchase is due, so the tutorial then ends as soon as BBS_WAIT_FOR_LEVEL_UP is
            // advanced.
            case TutorialType.TT_REAL_BATTLE:
                newData = new TutorialData(type, false);

                newData.AddTutorialStage("S_TUTORIAL5_SLIDE1", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_REAL_BATTLE.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_WAIT_FOR_LEVEL_UP.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL5_SLIDE2", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_RESULTS_SKILL_BTN), BasicBuildingStages.BBS_WAIT_FOR_SKILLS_BTN.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                break;

            // 6 stages, identical to TT_IG_SKILL_TREE_TWO below, text ids included.
            // GetSkillToLearn names this type for the "DarkAngels" "Day5" skill.
            case TutorialType.TT_DA_SKILL_TREE_TWO:
                newData = new TutorialData(type, false);

                newData.AddTutorialStage("S_TUTORIAL6_SLIDE1", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), MenuTutorialStages.MTS_SKILL_TABS_INTRO.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL6_SLIDE2", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), MenuTutorialStages.MTS_GENERAL_INFO.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL6_SLIDE3", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), MenuTutorialStages.MTS_WAIT_HERO_TAB.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL6_SLIDE4", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_SKILL), MenuTutorialStages.MTS_HIGHLIGHT_SKILL.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, MenuTutorialStages.MTS_HIGHLIGHT_LEARN_BUTTON.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL6_SLIDE5", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), MenuTutorialStages.MTS_SKILL_LEARNT.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                break;

            case TutorialType.TT_IG_SKILL_TREE_TWO:
                newData = new TutorialData(type, false);

                newData.AddTutorialStage("S_TUTORIAL6_SLIDE1", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), MenuTutorialStages.MTS_SKILL_TABS_INTRO.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL6_SLIDE2", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), MenuTutorialStages.MTS_GENERAL_INFO.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL6_SLIDE3", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), MenuTutorialStages.MTS_WAIT_HERO_TAB.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL6_SLIDE4", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_SKILL), MenuTutorialStages.MTS_HIGHLIGHT_SKILL.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, MenuTutorialStages.MTS_HIGHLIGHT_LEARN_BUTTON.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL6_SLIDE5", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), MenuTutorialStages.MTS_SKILL_LEARNT.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                break;

            // 5 stages: the same as the other second-tree tutorials without MTS_WAIT_HERO_TAB. As
            // a result, its SLIDE3 and SLIDE4 text ids sit on different stages than theirs.
            case TutorialType.TT_ORK_SKILL_TREE_TWO:
                newData = new TutorialData(type, false);

                newData.AddTutorialStage("S_TUTORIAL6_SLIDE1", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), MenuTutorialStages.MTS_SKILL_TABS_INTRO.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL6_SLIDE2", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), MenuTutorialStages.MTS_GENERAL_INFO.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL6_SLIDE3", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_SKILL), MenuTutorialStages.MTS_HIGHLIGHT_SKILL.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, MenuTutorialStages.MTS_HIGHLIGHT_LEARN_BUTTON.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL6_SLIDE4", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), MenuTutorialStages.MTS_SKILL_LEARNT.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                break;
            
            // 18 stages. BBS_DA_HIGHLIGHT_COMMAND_BTN appears at indices 1 and 15 with different
            // text. Several S_TUTORIAL4 texts and one S_TUTORIAL1 text are reused from other
            // tutorials. It ends on a timed BBS_CAPTURE_THREE_LANES stage with no boxless stage
            // after it.
            case TutorialType.TT_IG_EMPEROR:
                newData = new TutorialData(type, false);

                newData.AddTutorialStage("S_TUTORIAL7_SLIDE0", FindTutorialObject(TutorialObjects.TO_SECONDARY_RESOURCE), BasicBuildingStages.BBS_HIGHLIGHT_RESOLVE.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL7_SLIDE1", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_BTN.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE2", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_DA_COMMAND_DESC.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE3", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_CLOSE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL7_SLIDE6", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_RESOLVE_MODE_DESC.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE7", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_UNIT_PRODUCER), BasicBuildingStages.BBS_DA_CLICK_TACTICS.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE4", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_IG_HIGHLIGHT_AEGIS_UPG.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE6", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_HIGHLIGHT_TACTICS_CLOSE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE7", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_WAIT_FOR_UNIT_TO_ADVANCE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE8", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_HIGHLIGHT_UNIT.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE9", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_WAIT_FOR_AEGIS_SWIPE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                // The boxless BBS_IG_SCARY_ORK and BBS_IG_MORALE_BREAK stages bracket a timed info
                // box, and each needs an outside advance.
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_IG_SCARY_ORK.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL1_SLIDE7", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_GENERAL_INFO.ToString(), PanelTutorial.PanelContinueType.PCT_TIMER, 5.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_IG_MORALE_BREAK.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE9A", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_WAIT_EMPEROR_READY.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE13", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_BTN.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE14", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_IG_HIGHLIGHT_COMMAND_EMPEROR.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE11", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_CAPTURE_THREE_LANES.ToString(), PanelTutorial.PanelContinueType.PCT_TIMER, 5.0f);

                break;
            // 16 stages, using the BSS_ spelling at index 8. BBS_WAIT_FOR_FF occurs at indices 9
            // and 11 around a boxless BBS_WAIT_RAVENWING_READY. An
            // AdvanceTutorialStage(BBS_WAIT_FOR_FF) call moves whichever of the two is current.
            case TutorialType.TT_DA_RESOLVE_BIKE:
                newData = new TutorialData(type, false);

                newData.AddTutorialStage("S_TUTORIAL7_SLIDE0", FindTutorialObject(TutorialObjects.TO_SECONDARY_RESOURCE), BasicBuildingStages.BBS_HIGHLIGHT_RESOLVE.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL7_SLIDE1", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_BTN.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE2", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_DA_COMMAND_DESC.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE3", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_CLOSE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL7_SLIDE6", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_RESOLVE_MODE_DESC.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE7", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_UNIT_PRODUCER), BasicBuildingStages.BBS_DA_CLICK_TACTICS.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE8", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_DA_HIGHLIGHT_RESOLVE_BUTTON.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE9", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_HIGHLIGHT_TACTICS_CLOSE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE10", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BSS_WAIT_ALL_PRODUCERS_RESOLVE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL7_SLIDE11", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_FF), BasicBuildingStages.BBS_WAIT_FOR_FF.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_WAIT_RAVENWING_READY.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL7_SLIDE12", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_FF), BasicBuildingStages.BBS_WAIT_FOR_FF.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL7_SLIDE13", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_BTN.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE14", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_BIKE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE15", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_ALL_LANES), BasicBuildingStages.BBS_DA_CALL_BIKE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE16", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_CAPTURE_THREE_LANES.ToString(), PanelTutorial.PanelContinueType.PCT_TIMER, 5.0f);
            break;
            // 12 stages. BBS_RECYCLE_DESC labels indices 0 and 1, and BBS_WAIT_FOR_CARD_RECYCLE
            // labels indices 3 to 5, each with its own text. Index 2 is the
            // BBS_WAIT_FOR_BASIC_UNIT stage that AdvanceStage skips when cards are already on
            // screen.
            case TutorialType.TT_GENERAL_RETIRE_AND_DELETE:
                newData = new TutorialData(type, false);

                newData.AddTutorialStage("S_TUTORIAL8_SLIDE1", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_RECYCLE_DESC.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL8_SLIDE2", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_RECYCLE_DESC.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL8_SLIDE3", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_WAIT_FOR_BASIC_UNIT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL8_SLIDE4", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_WAIT_FOR_CARD_RECYCLE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL8_SLIDE4A", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_WAIT_FOR_CARD_RECYCLE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL8_SLIDE4B", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_WAIT_FOR_CARD_RECYCLE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL8_SLIDE5", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_UNIT_PRODUCER), BasicBuildingStages.BBS_DA_CLICK_TACTICS.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL8_SLIDE6", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_HIGHLIGHT_TACTICS_RETIRE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL8_SLIDE7", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_GENERAL_INFO.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL8_SLIDE8", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_COMMS.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                // The tutorial ends on a boxless BBS_CAPTURE_THREE_LANES stage, so it finishes
                // only when that label is advanced.
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_CAPTURE_THREE_LANES.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                break;

            // 7 stages: three BBS_SKIRMISH_DESC click-through boxes over different panels, the
            // enemy-count and info boxes, a BBS_WAIT_FOR_ALL_SKIRMISH_ENEMIES box, and a
            // middle-lane deploy box as the last stage.
            case TutorialType.TT_DA_BASIC_PUZZLE:
                newData = new TutorialData(type, false);
                newData.AddTutorialStage("S_TUTORIAL10_SLIDE1", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_SKIRMISH_DESC.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL10_SLIDE2", FindTutorialObject(TutorialObjects.TO_ALL_BUILD_SLOTS), BasicBuildingStages.BBS_SKIRMISH_DESC.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL10_SLIDE3", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_DECK), BasicBuildingStages.BBS_SKIRMISH_DESC.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL10_SLIDE4", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_HIGHLIGHT_ENEMY_COUNT.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                
                newData.AddTutorialStage("S_TUTORIAL10_SLIDE5", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_GENERAL_INFO.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL10_SLIDE5A", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_WAIT_FOR_ALL_SKIRMISH_ENEMIES.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL10_SLIDE6", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_MIDDLE_LANE), BasicBuildingStages.BBS_DEPLOY_MIDDLE_LANE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);


                break;

            // 5 boxless stages, so no panel is ever shown. The tutorial serves only as an ordered
            // sequence of labels that other code checks and advances.
            case TutorialType.TT_CUTSCENE_01:
                newData = new TutorialData(type,false);

                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_WAIT_FOR_ALL_ENEMIES_DEAD.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_SPAWN_GHAZ.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_SPAWN_BELIAL.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_WAIT_BELIAL_DIE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_JUMP_TO_CAMPAIGN.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                
                break;
            // 11 stages with the same opening as TT_DA_GRENADE (build, tactics, explain, upgrade
            // highlight, cost, close), using BBS_ORK_HIGHLIGHT_GRETCHIN as the upgrade stage. It
            // then goes straight to the closing build, the timed capture and a boxless
            // BBS_EASY_BATTLE, with no fast-forward, unit or grenade stages.
            case TutorialType.TT_ORK_GRETCHIN:
                newData = new TutorialData(type, false);

                newData.AddTutorialStage("S_TUTORIAL4_SLIDE1", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_UNIT_PRODUCER.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL4_SLIDE2", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_UNIT_PRODUCER), BasicBuildingStages.BBS_DA_CLICK_TACTICS.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE3", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_DA_TACTICS_EXPLAIN.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE4", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_ORK_HIGHLIGHT_GRETCHIN.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE5", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_TACTICS_HIGHLIGHT_UNIT_COST.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL4_SLIDE6", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_HIGHLIGHT_TACTICS_CLOSE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL4_SLIDE0", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_COMMS.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL4_SLIDE11", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_CAPTURE_THREE_LANES.ToString(), PanelTutorial.PanelContinueType.PCT_TIMER, 5.0f);

                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_EASY_BATTLE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                break;

            // 13 stages. The prompt-and-BBS_BUILD_WEIRD pair occurs twice, and
            // BBS_DA_HIGHLIGHT_COMMAND_BTN appears at indices 3 and 8 with different text.
            case TutorialType.TT_ORK_FRAZZLE:
                newData = new TutorialData(type, false);

                newData.AddTutorialStage("S_TUTORIAL7_SLIDE0", FindTutorialObject(TutorialObjects.TO_SECONDARY_RESOURCE), BasicBuildingStages.BBS_HIGHLIGHT_RESOLVE.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL7_SLIDE1", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_WEIRD.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL7_SLIDE2", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_BTN.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE3", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_CLOSE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL7_SLIDE4", FindTutorialObject(TutorialObjects.TO_FREE_BUILD_SLOT), BasicBuildingStages.BBS_BUILD_PROMPT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_BUILD_WEIRD.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL7_SLIDE5", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_WAIT_FRAZZLE_READY.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE6", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_BTN.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_ORK_HIGHLIGHT_COMMAND_FRAZZLE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE7", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_ORK_CALL_FRAZZLE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                // The last two stages share BBS_CAPTURE_THREE_LANES. After the timed box's stage
                // is left, the boxless one still has to be advanced before bEnded becomes true.
                newData.AddTutorialStage("S_TUTORIAL7_SLIDE8", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_CAPTURE_THREE_LANES.ToString(), PanelTutorial.PanelContinueType.PCT_TIMER, 5.0f);
                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_CAPTURE_THREE_LANES.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                break;
            // 10 stages. It starts like TT_DA_BASIC_PUZZLE but replaces the middle-lane stage with
            // two BBS_DEPLOY_LANE_3 stages and two BBS_DEPLOY_LANE_1 stages. The SLIDE7 text is
            // shown once over each lane's highlight.
            case TutorialType.TT_ORK_PUZZLE:
                newData = new TutorialData(type, false);
                newData.AddTutorialStage("S_TUTORIAL10_SLIDE1", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_SKIRMISH_DESC.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL10_SLIDE2", FindTutorialObject(TutorialObjects.TO_ALL_BUILD_SLOTS), BasicBuildingStages.BBS_SKIRMISH_DESC.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL10_SLIDE3", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_DECK), BasicBuildingStages.BBS_SKIRMISH_DESC.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL10_SLIDE4", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_HIGHLIGHT_ENEMY_COUNT.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL10_SLIDE5", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_GENERAL_INFO.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL10_SLIDE5A", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_WAIT_FOR_ALL_SKIRMISH_ENEMIES.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL10_SLIDE6", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_LANE_3), BasicBuildingStages.BBS_DEPLOY_LANE_3.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL10_SLIDE7", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_LANE_3), BasicBuildingStages.BBS_DEPLOY_LANE_3.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL10_SLIDE7", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_LANE_1), BasicBuildingStages.BBS_DEPLOY_LANE_1.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL10_SLIDE8", FindTutorialObject(TutorialObjects.TO_HIGHLIGHT_LANE_1), BasicBuildingStages.BBS_DEPLOY_LANE_1.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                break;
            // 4 stages, created with bDynamic true. Index 1 is the BBS_WAIT_FOR_BASIC_UNIT stage
            // that AdvanceStage skips when "CardOrk" cards are already on screen.
            case TutorialType.TT_ORK_COMBINE:
                newData = new TutorialData(type, true);

                newData.AddTutorialStage("S_TUTORIAL11_SLIDE1_ORKS", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_MEK_SHOP_DESC.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL11_SLIDE2_ORKS", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_WAIT_FOR_BASIC_UNIT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL11_SLIDE3_ORKS", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_WAIT_COMBINE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL11_SLIDE4_ORKS", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX_TOP), BasicBuildingStages.BBS_CAPTURE_THREE_LANES.ToString(), PanelTutorial.PanelContinueType.PCT_TIMER, 5.0f);
                break;
            // 5 stages with bDynamic true. Stage 0 is a boxless BBS_HIGHLIGHT_UNIT, so nothing is
            // shown after triggering until that label is advanced.
            case TutorialType.TT_ORK_GRENADE:
                newData = new TutorialData(type, true);

                newData.AddTutorialStage(string.Empty, null, BasicBuildingStages.BBS_HIGHLIGHT_UNIT.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL4_SLIDE8", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_GENERAL_INFO.ToString(), PanelTutorial.PanelContinueType.PCT_WAIT_FOR_CLICK, 0.0f);

                newData.AddTutorialStage("S_TUTORIAL12_SLIDE1_ORKS", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_WAIT_FOR_GRENADE_SWIPE.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL12_SLIDE2_ORKS", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_WAIT_FOR_GRENADE_THROW.ToString(), PanelTutorial.PanelContinueType.PCT_HOLD, 0.0f);
                newData.AddTutorialStage("S_TUTORIAL12_SLIDE3_ORKS", FindTutorialObject(TutorialObjects.TO_PLAIN_BOX), BasicBuildingStages.BBS_CAPTURE_THREE_LANES.ToString(), PanelTutorial.PanelContinueType.PCT_TIMER, 5.0f);
                
                break;
        }

        return (newData);
    }

    /// <summary>
    /// Maps each TutorialObjects key to a fixed scene object name, resolved through
    /// Radical.FindGameObject at call time. Every enum member has a case, so the final null is
    /// reached only for a value outside the enum. Whatever the lookup returns is stored as is, and
    /// a null makes that stage boxless.
    /// </summary>
    private GameObject FindTutorialObject(TutorialObjects tutorialObject)
    {
        switch (tutorialObject)
        {
            case TutorialObjects.TO_FREE_BUILD_SLOT:
                return (Radical.FindGameObject("FreeBuildSlotPanel"));
            case TutorialObjects.TO_ALL_BUILD_SLOTS:
                return (Radical.FindGameObject("AllBuildSlotPanel"));
            case TutorialObjects.TO_PRIMARY_RESOURCE:
                return (Radical.FindGameObject("PrimaryResourcePanel"));
            case TutorialObjects.TO_SECONDARY_RESOURCE:
                return (Radical.FindGameObject("SecondaryResourcePanel"));
            case TutorialObjects.TO_HIGHLIGHT_BUILD_BAR:
                return (Radical.FindGameObject("BuildBarHighlightPanel"));
            case TutorialObjects.TO_HIGHLIGHT_ALL_LANES:
                return (Radical.FindGameObject("HighlightAllLanesPanel"));
            case TutorialObjects.TO_HIGHLIGHT_ENEMY_UNIT_LANE:
                return (Radical.FindGameObject("HighlightEnemyLanePanel"));
            case TutorialObjects.TO_HIGHLIGHT_MIDDLE_LANE:
                return (Radical.FindGameObject("HighlightMiddleLanePanel"));
            case TutorialObjects.TO_HIGHLIGHT_LANE_3:
                return (Radical.FindGameObject("HighlightLane3Panel"));
            case TutorialObjects.TO_HIGHLIGHT_LANE_1:
                return (Radical.FindGameObject("HighlightLane1Panel"));
            // Most stages use one of these two panels. The same object is reused with new text
            // each time a stage activates it.
            case TutorialObjects.TO_PLAIN_BOX:
                return (Radical.FindGameObject("PlainBoxPanel"));
            case TutorialObjects.TO_PLAIN_BOX_TOP:
                return (Radical.FindGameObject("PlainBoxTopPanel"));
            case TutorialObjects.TO_HIGHLIGHT_CARD:
                return (Radical.FindGameObject("HighlightCardOnBuildingPanel"));
            case TutorialObjects.TO_HIGHLIGHT_DECK:
                return (Radical.FindGameObject("DeckHighlightPanel"));
            case TutorialObjects.TO_HIGHLIGHT_FF:
                return (Radical.FindGameObject("FastForwardPanel"));
            case TutorialObjects.TO_HIGHLIGHT_RESULTS_SKILL_BTN:
                return (Radical.FindGameObject("SkillButtonPanel"));
            case TutorialObjects.TO_HIGHLIGHT_SKILL:
                return (Radical.FindGameObject("SingleSkillPanel"));
            case TutorialObjects.TO_HIGHLIGHT_SKILL_POINTS:
                return (Radical.FindGameObject("SkillPointPanel"));
            case TutorialObjects.TO_HIGHLIGHT_UNIT_PRODUCER:
                return (Radical.FindGameObject("HighlightUnitProducerPanel"));
        }

        return (null);
    }

}
