// scene_campaign and scene_skill_tree: the campaign map with its days, missions, mission text and
// conversation dialog, and the skill tree with its battle and hero skill panels, the skill window and the
// boxes of its tutorial.
using UnityEngine;

public static partial class Scenes
{
    // The boxes of the skill tree's tutorial stages (TutorialManager.FindTutorialObject), built as the battle's.
    private static readonly string[] SkillTreeTutorialBoxes = { "PlainBoxPanel", "SkillPointPanel", "SingleSkillPanel" };

    /// <summary>
    /// Each scene name is paired with the method that builds it; the campaign map and the skill
    /// tree are separate scenes, and each gets its own interface root.
    /// </summary>
    static partial void RegisterCampaign()
    {
        Engine.RegisterScene("scene_campaign", BuildCampaign);
        Engine.RegisterScene("scene_skill_tree", BuildSkillTree);
    }

    private static void BuildCampaign()
    {
        // InterfaceRoot makes a fresh UIRoot with its own interface camera, so this scene shares
        // no interface objects with the battlefield.
        GameObject root = InterfaceRoot();
        InterfaceCampaign campaign = Build.Add<InterfaceCampaign>("CampaignInterface", root);
        GameObject go = campaign.gameObject;
        // Only the prefabs for day entries and mission buttons are stored here; this method builds
        // none of those buttons.
        campaign.prefabButtonTimeEntry = Engine.FindPrefab("TimeEntryButton");
        campaign.prefabButtonLevel = Engine.FindPrefab("LevelButton");

        campaign.panelMap = Build.Add<UIPanel>("MapPanel", go);
        // NGUI's clip range is centre x, centre y, width, height: a 1024 by 768 window centred on
        // the panel, the same size the map sprite below gets from its scale, so the map exactly
        // fills the clipped area.
        campaign.panelMap.clipRange = new Vector4(0f, 0f, 1024f, 768f);
        campaign.mapRoot = campaign.panelMap.gameObject;
        campaign.map = Build.Add<UISprite>("Map", campaign.mapRoot).gameObject;
        campaign.map.transform.localScale = new Vector3(1024f, 768f, 1f);
        // Missions sits under the map's panel, so anything placed in it is clipped together with
        // the map.
        campaign.levelsRoot = Build.Obj("Missions", campaign.mapRoot);

        campaign.panelTimeline = Build.Add<UIPanel>("TimelinePanel", go);
        // The timeline panel can be dragged; Days is its child, so entries placed there move with
        // it.
        campaign.panelTimeline.gameObject.AddComponent<UIDraggablePanel>();
        campaign.timeEntriesRoot = Build.Obj("Days", campaign.panelTimeline.gameObject);

        GameObject mission = Build.Obj("MissionPanel", go);
        campaign.levelHeader = Build.Label("LevelHeader", mission);
        campaign.missionType = Build.Label("MissionType", mission);
        campaign.missionIcon = Build.Add<UISprite>("MissionIcon", mission);
        campaign.panelDraggableText = Build.Add<UIPanel>("TextPanel", mission);
        // The description label lives inside its own panel rather than directly in MissionPanel.
        campaign.labelDescription = Build.Label("MissionDescription", campaign.panelDraggableText.gameObject);

        // All three buttons send their functions to the campaign interface object itself, not to
        // the controller.
        Build.MenuButton("MainMenuButton", go, go, "LoadMainMenuScene", "S_MAIN_MENU");
        Build.MenuButton("SkillsButton", go, go, "LoadSkillsScene", "S_SKILLS");
        Build.MenuButton("FightButton", go, go, "LoadBattlefieldScene", "S_FIGHT");
        // The same dialog builder serves the battlefield; here the dialog hangs under the campaign
        // interface.
        campaign.m_conversationDialog = Conversation(go);

        // The map camera is built at the scene root, outside the UIRoot, and the one CameraMap is
        // handed to both the interface and ControllerCampaign.
        campaign.campaignMapCamera = Build.Add<CameraMap>("CameraMap", null);
        campaign.campaignMapCamera.gameObject.AddComponent<Camera>();
        Build.Add<ControllerCampaign>("ControllerCampaign", null).cameraCampaign = campaign.campaignMapCamera;

        Popups();
    }

    // The radio conversation: a portrait and a line of text; a touch shows the next line, Skip ends it.
    private static ConversationDialog Conversation(GameObject parent)
    {
        // The dialog and its parts are returned by the one call, so callers only keep the
        // ConversationDialog.
        ConversationDialog dialog = Build.Add<ConversationDialog>("ConversationDialog", parent);
        GameObject go = dialog.gameObject;
        dialog.m_portraitAnchor = Build.Obj("PortraitAnchor", go);
        // The portrait and its border share one panel, which sits under PortraitAnchor.
        dialog.m_portraitPanel = Build.Add<UIPanel>("PortraitPanel", dialog.m_portraitAnchor);
        dialog.m_portrait = Build.Add<UISprite>("Portrait", dialog.m_portraitPanel.gameObject);
        dialog.m_portraitBorder = Build.Add<UISprite>("PortraitBorder", dialog.m_portraitPanel.gameObject);
        dialog.m_textPanel = Build.Add<UIPanel>("TextPanel", go);
        // The dialogue label goes inside a draggable panel, so long text can be moved within it.
        dialog.m_textPanel.gameObject.AddComponent<UIDraggablePanel>();
        dialog.m_dialogueText = Build.Label("DialogueText", dialog.m_textPanel.gameObject);
        dialog.m_textBorder = Build.Add<UISprite>("TextBorder", go);
        dialog.m_colliderPanel = Build.Add<UIPanel>("ColliderPanel", go);
        // The next-line button sits in the collider panel and, like Skip, sends its function to
        // the dialog object.
        Build.Button("NextLineButton", dialog.m_colliderPanel.gameObject, go, "OnTouch");
        Build.MenuButton("SkipButton", go, go, "Skip", "S_SKIP");
        // The dialog is returned inactive; nothing here activates it, so whoever holds it must
        // show it.
        go.SetActive(false);
        return dialog;
    }

    private static void BuildSkillTree()
    {
        GameObject root = InterfaceRoot();
        InterfaceSkillTree tree = Build.Add<InterfaceSkillTree>("SkillsWindow", root);
        GameObject go = tree.gameObject;
        // Both tabs send their functions to the SkillsWindow object.
        DefaultButton battleTab = Build.MenuButton("BattleSkillsButton", go, go, "OpenBattleSkillsWindow", "S_BATTLE_SKILLS");
        DefaultButton heroTab = Build.MenuButton("HeroSkillsButton", go, go, "OpenHeroSkillsWindow", "S_HERO_SKILLS");
        // The interface takes arrays of buttons; each array holds one UIButton, added to the tab's
        // own object.
        tree.battleSkillsButton = new UIButton[] { battleTab.gameObject.AddComponent<UIButton>() };
        tree.heroSkillsButton = new UIButton[] { heroTab.gameObject.AddComponent<UIButton>() };
        // The tabs and the Learn button carry the highlight that the skill tree's tutorial shows on them.
        tree.battleSkillsTab = Build.TutorialHighlight(battleTab.gameObject);
        tree.heroSkillsTab = Build.TutorialHighlight(heroTab.gameObject);
        tree.BattleSkillsCamera = Build.Obj("BattleSkillsCamera", go);
        // Each skill panel is a child of its camera object, so deactivating that object also hides
        // the panel.
        tree.BattleSkillsPanel = Build.Obj("BattleSkillsPanel", tree.BattleSkillsCamera);
        tree.HeroSkillsCamera = Build.Obj("HeroSkillsCamera", go);
        tree.HeroSkillsPanel = Build.Obj("HeroSkillsPanel", tree.HeroSkillsCamera);
        tree.m_skillPointsInfo = Build.Label("SkillPoints", go);
        Build.MenuButton("ReturnButton", go, go, "OnReturnClick", "S_BACK");
        tree.PrefabSkillButton = Engine.FindPrefab("SkillButton");

        // The window of the chosen skill, shut until a skill is pressed.
        tree.SkillDescriptionCamera = Build.Obj("SkillDescriptionCamera", go);
        GameObject window = tree.SkillDescriptionCamera;
        tree.skill_label_header = Build.Label("SkillHeader", window);
        tree.skill_label_description = Build.Label("SkillDescription", window);
        // The Learn button is built, given its highlight, and the highlight's result stored; its
        // function goes to SkillsWindow, not to the window it sits in.
        tree.button_learn = Build.TutorialHighlight(Build.MenuButton("LearnButton", window, go, "OnLearnClick", "S_LEARN").gameObject);
        tree.button_back = Build.MenuButton("BackButton", window, go, "OnBackClick", "S_BACK").gameObject;
        tree.m_hintPanel = Build.Obj("HintPanel", window);
        // The hint image sits in HintPanelRight, which is kept as a transform.
        tree.m_hintPanelRight = Build.Obj("HintPanelRight", tree.m_hintPanel).transform;
        tree.m_hintImage = Build.Add<UISprite>("HintImage", tree.m_hintPanelRight.gameObject);
        SkillPreviewPanel preview = Build.Add<SkillPreviewPanel>("PreviewPanel", window);
        // The preview camera is a child of the preview panel, and PreviewModels goes on the
        // camera's own object.
        preview.cameraTransform = Build.Add<Camera>("PreviewCamera", preview.gameObject).transform;
        tree.m_previewPanel = preview.gameObject;
        tree.m_previewModels = Build.Add<PreviewModels>("PreviewModels", preview.cameraTransform.gameObject);
        // The window is deactivated only after all its children exist, so they start hidden
        // together.
        window.SetActive(false);

        ControllerSkills controller = Build.Add<ControllerSkills>("ControllerSkills", null);
        // Three prefabs are stored as components taken off them; skillPanelPrefab is kept as the
        // GameObject.
        controller.skilltreePrefab = Engine.FindPrefab("Skilltree").GetComponent<Skilltree>();
        controller.skillListPrefab = Engine.FindPrefab("SkillList").GetComponent<SkillList>();
        controller.rootSkillLabelPrefab = Engine.FindPrefab("RootSkillLabel").GetComponent<UILabel>();
        controller.skillPanelPrefab = Engine.FindPrefab("SkillPanel");

        // The tutorial boxes go under the interface root, and Popups follows so the confirm and
        // gate popups exist in this scene too.
        Tutorial(null, root, SkillTreeTutorialBoxes);
        Popups();
    }

    // The root of a scene's interface, with its camera.
    private static GameObject InterfaceRoot()
    {
        // UIRoot sits at the scene root; UICamera and Camera share its child object named Camera.
        GameObject root = Build.Add<UIRoot>("UIRoot", null).gameObject;
        Build.Add<UICamera>("Camera", root).gameObject.AddComponent<Camera>();
        return root;
    }
}
