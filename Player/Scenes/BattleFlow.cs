// The battle's flow, in scene_battlefield's interface: the menu button and pause menu (resume, restart, back to
// the campaign), the pause button, the fast forward checkbox, the tutorial boxes TutorialManager looks up by
// name (each a PanelTutorial, the lane ones with a TutorialLaneHighlight) and the deck highlight they use,
// the skirmish counter, the results screen, the cutscene fade, the credits, the popups (a medal's, leaving a
// multiplayer battle, a rematch), the messages' camera and the unit dialogue, under its speech group (its
// Start sorts the lines for this battle's two factions).
// Also the music containers scene_void's battle music holds (BattleMusic).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    // The boxes of the battle's tutorial stages, by the names TutorialManager.FindTutorialObject looks up; the
    // lane boxes, and the lanes each pulses.
    private static readonly string[] TutorialBoxes =
    {
        "FreeBuildSlotPanel", "AllBuildSlotPanel", "PrimaryResourcePanel", "SecondaryResourcePanel",
        "BuildBarHighlightPanel", "HighlightAllLanesPanel", "HighlightMiddleLanePanel", "HighlightLane3Panel",
        "HighlightLane1Panel", "PlainBoxPanel", "PlainBoxTopPanel", "DeckHighlightPanel", "FastForwardPanel",
        "SkillButtonPanel", "HighlightUnitProducerPanel",
    };
    private static readonly string[] LaneBoxes =
    {
        "HighlightAllLanesPanel", "HighlightMiddleLanePanel", "HighlightLane3Panel", "HighlightLane1Panel",
    };
    private static readonly TutorialLaneHighlight.LaneToHighlight[] LaneBoxLanes =
    {
        TutorialLaneHighlight.LaneToHighlight.LTH_LANE_ALL, TutorialLaneHighlight.LaneToHighlight.LTH_LANE_2,
        TutorialLaneHighlight.LaneToHighlight.LTH_LANE_3, TutorialLaneHighlight.LaneToHighlight.LTH_LANE_1,
    };

    static partial void BuildBattleFlow(InterfaceBattlefield ui, ControllerBattlefield controller)
    {
        GameObject root = ui.gameObject;
        Menus(ui, controller, root);
        Tutorial(ui, root, TutorialBoxes);
        ui.PanelResultsScreen = Results(root);

        ui.skirmishPanel = Build.Obj("SkirmishPanel", root);
        ui.labelRemainingEnemies = Build.Label("RemainingEnemies", ui.skirmishPanel);
        Build.TutorialHighlight(ui.skirmishPanel);

        ui.cutsceneFade = Build.Add<CutsceneFadeController>("CutsceneFade", root);
        ui.cutsceneFade.background = Build.Add<UIFilledSprite>("Background", ui.cutsceneFade.gameObject);
        ui.cutsceneFade.gameObject.SetActive(false);
        ui.creditsPanel = Credits(root);
        Popups();
        DialogueLines(Build.Add<SOVDialogueController>("Dialogue", Group(Build.Obj("Speech", null), "SPEECH")));

        // The messages' texts are made at run time on the HUD text camera.
        ControllerMessages messages = ui.PanelMessages.GetComponent<ControllerMessages>();
        messages.m_hudTextCamera = root.transform.Find("CameraHUDText").GetComponent<Camera>();
        Engine.KeepNull(messages, "controllerHudText");
    }

    // The menu button opens the pause menu (PanelMultiplayerMenu in a multiplayer battle); the pause button
    // pauses; the checkbox switches fast forward.
    private static void Menus(InterfaceBattlefield ui, ControllerBattlefield controller, GameObject root)
    {
        ui.PanelMenuButton = Build.Obj("PanelMenuButton", root);
        Build.Button("MenuButton", ui.PanelMenuButton, root, "TriggerMenu");
        ui.PanelPauseButton = Build.Button("PauseButton", root, controller.gameObject, "TriggerPauseGame");
        ui.PanelPauseButton.AddComponent<UIButton>();

        PanelMenuScript menu = Build.Add<PanelMenuScript>("PanelMenu", root);
        GameObject go = menu.gameObject;
        Build.MenuButton("ResumeButton", go, go, "Resume", "S_RESUME");
        Build.MenuButton("RestartButton", go, go, "Restart", "S_RESTART");
        menu.m_campaignButton = Build.MenuButton("CampaignButton", go, go, "Campaign", "S_CAMPAIGN");
        ui.PanelMenu = go;

        go = Build.Add<PanelMultiplayerMenuScript>("PanelMultiplayerMenu", root).gameObject;
        Build.MenuButton("ResumeButton", go, go, "Resume", "S_RESUME");
        Build.MenuButton("QuitButton", go, go, "Quit", "S_QUIT");
        ui.PanelMultiplayerMenu = go;

        GameObject speed = Build.Obj("CheckboxSpeed", root);
        speed.AddComponent<BoxCollider>();
        UICheckbox checkbox = speed.AddComponent<UICheckbox>();
        checkbox.startsChecked = false;
        checkbox.eventReceiver = root;
        checkbox.functionName = "OnChangeGameSpeed";
        Build.Add<UISprite>("Highlight", speed).gameObject.SetActive(false);
        ui.FastForwardButton = speed;
        ui.disableWhenPausedObjects = new BoxCollider[] { speed.GetComponent<BoxCollider>() };
    }

    // The tutorial's boxes, shut until a tutorial stage opens one: its text, and a continue button for the
    // stages that wait for a click. The skill tree's boxes have no battle (ui null).
    private static void Tutorial(InterfaceBattlefield ui, GameObject root, string[] boxes)
    {
        GameObject panel = Build.Obj("PanelTutorial", root);
        foreach (string name in boxes)
        {
            PanelTutorial box = Build.Add<PanelTutorial>(name, panel);
            box.m_tutorialTxt = Build.Label("TutorialText", box.gameObject);
            box.m_continueBtn = Build.MenuButton("TutorialContinueButton", box.gameObject, box.gameObject, "Continue", "S_CONTINUE");
            box.m_bFreeSlotHighlight = name == "FreeBuildSlotPanel";
            box.m_bHighlightAllSlots = name == "AllBuildSlotPanel";
            box.m_bHighlightDeckCard = name == "DeckHighlightPanel";
            box.m_bHighlightFastForward = name == "FastForwardPanel";
            box.m_bHighlightSkillsButtonOnResults = name == "SkillButtonPanel";
            box.m_bUnitProducerHighlight = name == "HighlightUnitProducerPanel";
            box.m_bHighlightSkillToLearn = name == "SingleSkillPanel";
            int lane = System.Array.IndexOf(LaneBoxes, name);
            if (lane >= 0)
                box.gameObject.AddComponent<TutorialLaneHighlight>().m_laneToHighlight = LaneBoxLanes[lane];
            box.gameObject.SetActive(false);
        }
        if (ui != null)
            Build.Add<UISprite>("DeckHighlight", ui.PanelDeck).gameObject.SetActive(false);
    }

    // The results: victory or defeat, the three medals (a tap on one tells what it is), the XP bar between this
    // level's and the next's XP, kills, losses and time, and the ways on (campaign, restart, skills, sharing).
    private static GameObject Results(GameObject root)
    {
        PanelResultsMenuScript results = Build.Add<PanelResultsMenuScript>("PanelResultsScreen", root);
        GameObject go = results.gameObject;
        results.resultsLabel = Build.Label("ResultsLabel", go);
        results.m_badgeSprites = new UISprite[3];
        string[] medals = { "FirstStrike", "Victory", "SpecialMedal" };
        string[] taps = { "TapFirstStrike", "TapVictory", "TapSpecial" };
        for (int i = 0; i < medals.Length; i++)
            results.m_badgeSprites[i] = Build.Button(medals[i], go, go, taps[i]).AddComponent<UISprite>();
        results.m_badgeFX = new AnimatedTextureExtendedUV[3];
        results.m_bottomXP = Build.Label("BottomXP", go);
        results.m_topXP = Build.Label("TopXP", go);
        results.m_xpBar = Build.Add<UISlider>("XPBar", go);
        results.m_xpMultiplier = Build.Label("XPMultiplier", go);
        results.m_killData = Build.Label("Kills", go);
        results.m_LossesData = Build.Label("Losses", go);
        results.m_timeData = Build.Label("Time", go);
        Build.MenuButton("CampaignBtn", go, go, "Campaign", "S_CAMPAIGN");
        results.m_restartButton = Build.MenuButton("RestartBtn", go, go, "Restart", "S_RESTART").gameObject;
        Build.TutorialHighlight(Build.MenuButton("SkillsBtn", go, go, "Skills", "S_SKILLS").gameObject);
        results.m_shareButton = Build.MenuButton("ShareBtn", go, go, "Share", "S_SHARE").gameObject;
        results.m_facebookButton = Build.MenuButton("FacebookBtn", go, go, "FacebookPost", "S_FACEBOOK").gameObject;
        results.m_twitterButton = Build.MenuButton("TwitterBtn", go, go, "TwitterPost", "S_TWITTER").gameObject;
        // A medal's popup hides the results; its answer comes back to this object, which shows them again.
        TurnResultsBackOn back = Build.Add<TurnResultsBackOn>("TurnResultsBackOn", root);
        back.m_resultsPanel = go;
        results.m_turnResultsBackOnObject = back.gameObject;
        go.SetActive(false);
        return go;
    }

    // scene_void's battle music (BattleMusicController.m_battleMusicContainers): a loop for each intensity,
    // all at one tempo, and an ending sting for a win and a loss. The clips are blank.
    public static void BattleMusic(BattleMusicController music)
    {
        music.m_volume = 1f;
        music.m_battleMusicContainers.Add(Music("music_battle_intensity_1", BattleMusicController.BattleMusicContainer.MUSICINTENSITY.One, true));
        music.m_battleMusicContainers.Add(Music("music_battle_intensity_2", BattleMusicController.BattleMusicContainer.MUSICINTENSITY.Two, true));
        music.m_battleMusicContainers.Add(Music("music_battle_intensity_3", BattleMusicController.BattleMusicContainer.MUSICINTENSITY.Three, true));
        music.m_battleMusicContainers.Add(Music("music_battle_win", BattleMusicController.BattleMusicContainer.MUSICINTENSITY.Win, false));
        music.m_battleMusicContainers.Add(Music("music_battle_lose", BattleMusicController.BattleMusicContainer.MUSICINTENSITY.Lose, false));
    }

    private static BattleMusicController.BattleMusicContainer Music(string clip, BattleMusicController.BattleMusicContainer.MUSICINTENSITY intensity, bool loop)
    {
        BattleMusicController.BattleMusicContainer container = new BattleMusicController.BattleMusicContainer();
        container.m_audioClip = new AudioClip();
        container.m_audioClip.name = clip;
        container.m_musicIntensity = intensity;
        container.m_loop = loop;
        container.m_isEnding = !loop;
        container.m_tempo = 120.0;
        container.m_barSync = 1.0;
        container.m_barLead = 1.0;
        return container;
    }

    // The battle's unit dialogue (SOVDialogueController.m_factionDialogue): the line each unit of a base faction
    // says when it is deployed (READY), in two takes; a line plays at most once in 10 s, any line once in 2 s.
    public static void DialogueLines(SOVDialogueController dialogue)
    {
        dialogue.m_globalCoolDown = 2f;
        dialogue.m_factionDialogue = new List<SOVDialogueController.FactionDialogue>
        {
            Faction("DarkAngels", "TacticalMarine", "AssaultMarine", "DevastatorMarine", "Librarian", "RavenwingBike", "Belial",
                "TerminatorMarine", "Dreadnought"),
            Faction("Orks", "Ork", "Gretchin", "Trukk", "ArmouredOrk", "Nob", "Squig", "Squiggoth", "Ghazghkull"),
            Faction("ImpG", "Guardsman", "GuardsmanSergeant", "Scion", "Officer", "OfficerPowerSword", "LemanRuss"),
        };
    }

    private static SOVDialogueController.FactionDialogue Faction(string faction, params string[] units)
    {
        SOVDialogueController.FactionDialogue dialogue = new SOVDialogueController.FactionDialogue();
        dialogue.m_name = faction;
        dialogue.m_unitDialogue = new List<SOVDialogueController.UnitDialogue>();
        foreach (string unit in units)
        {
            SOVDialogueController.DialogueLine line = new SOVDialogueController.DialogueLine();
            line.m_name = "READY";
            line.m_audioClips = new List<SOVDialogueController.DialogueClip>();
            for (int take = 1; take <= 2; take++)
            {
                SOVDialogueController.DialogueClip clip = new SOVDialogueController.DialogueClip();
                clip.m_audioClip = new AudioClip();
                clip.m_audioClip.name = "speech_" + unit.ToLower() + "_ready_" + take;
                clip.m_factionSpecific = "";
                line.m_audioClips.Add(clip);
            }
            SOVDialogueController.UnitDialogue lines = new SOVDialogueController.UnitDialogue();
            lines.m_name = unit;
            lines.m_dialogueLines = new List<SOVDialogueController.DialogueLine> { line };
            dialogue.m_unitDialogue.Add(lines);
        }
        return dialogue;
    }
}
