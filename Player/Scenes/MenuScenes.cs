// scene_main_menu and scene_multiplayer_menus: the screens and popups they register with the front end,
// their buttons wired as the scenes wire them.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The main menu scene gets its controller, four screens, each with its own camera, and the
    /// shared popups.
    /// </summary>
    private static void BuildMainMenu()
    {
        // The controller sits at the scene root and receives no references here.
        Build.Add<ControllerMainMenu>("ControllerMainMenu", null);

        InterfaceMainMenu menu = Screen<InterfaceMainMenu>("InterfaceMainMenu");
        GameObject go = menu.gameObject;
        Build.MenuButton("CampaignButton", go, go, "OnCampaignPressed", "S_CAMPAIGN");
        Build.MenuButton("MultiplayerButton", go, go, "OnMultiplayerPressed", "S_MULTIPLAYER");
        Build.MenuButton("StoreButton", go, go, "OnStorePressed", "S_STORE");
        Build.MenuButton("CreditsButton", go, go, "OnCreditsPressed", "S_CREDITS");
        // The debug screen is reached through this button, built with the others.
        Build.MenuButton("DebugButton", go, go, "OnDebugPressed", "S_DEBUG");
        // Credits builds its panel under the menu object and returns it inactive.
        menu.m_creditsPanel = Credits(go);

        DLCScreen store = Screen<DLCScreen>("DLCScreen");
        // m_dlcPanelName holds the same name as the draggable object made on the next line; the
        // two strings are kept equal here.
        store.m_dlcPanelName = "StorePanel";
        Build.Obj("StorePanel", store.gameObject).AddComponent<UIDraggablePanel>();
        // Store item buttons are not built here; only their prefab is stored.
        store.m_storeItemBtnPrefab = Engine.FindPrefab("StoreItemButton");
        store.m_restoreButton = Build.MenuButton("RestoreButton", store.gameObject, store.gameObject, "OnRestorePressed", "S_RESTORE").gameObject;
        Build.MenuButton("MainMenuButton", store.gameObject, store.gameObject, "OnMainMenuPressed", "S_MAIN_MENU");

        DebugMenu debug = Screen<DebugMenu>("DebugMenu");
        // Eleven debug buttons: each string serves at once as object name, as the function sent to
        // the DebugMenu object and as the last argument.
        foreach (string function in new string[] { "BackButton", "ToggleMultiplayerDebug", "TogglePackManDebug", "ToggleFPSCounter", "ToggleFinalAssets", "ShowLeaderboard", "SubmitToLeaderboard", "EnableProfiling", "ToggleAlwaysSpecialKills", "UnlockAllMissions", "UnlimitedSkill" })
            Build.MenuButton(function, debug.gameObject, debug.gameObject, function, function);

        // The account screen: a section for the email, one for a new account's user name (with the label shown
        // when the name is taken) and one for a known account's password, each with its text field and buttons.
        AccountServicesScreen account = Screen<AccountServicesScreen>("AccountServicesScreen");
        // From here go is the account screen, so every account button, even one inside a section,
        // sends its function to the screen object.
        go = account.gameObject;
        Build.MenuButton("MainMenuButton", go, go, "OnBackButton", "S_MAIN_MENU");
        account.m_emailEntryRoot = Build.Obj("EmailEntry", go);
        // Field returns the label inside the text field, and that label is what the m_…Label
        // fields hold.
        account.m_emailLabel = Field("EmailInput", account.m_emailEntryRoot);
        Build.MenuButton("ConfirmEmailButton", account.m_emailEntryRoot, go, "ConfirmEmail", "S_CONFIRM");
        account.m_userNameCreationRoot = Build.Obj("UserNameCreation", go);
        account.m_usernameLabel = Field("UsernameInput", account.m_userNameCreationRoot);
        Build.MenuButton("ConfirmUsernameButton", account.m_userNameCreationRoot, go, "ConfirmUsername", "S_CONFIRM");
        Build.MenuButton("NameCreationBackButton", account.m_userNameCreationRoot, go, "NameCreationBack", "S_BACK");
        account.m_usernameTakenLabel = Build.Label("UsernameTakenLabel", account.m_userNameCreationRoot).gameObject;
        // The taken-name label gets its text key through a TextTranslator rather than through a
        // button call.
        account.m_usernameTakenLabel.AddComponent<TextTranslator>().labelText = "S_USERNAME_TAKEN";
        account.m_passwordEntryRoot = Build.Obj("PasswordEntry", go);
        account.m_passwordLabel = Field("PasswordInput", account.m_passwordEntryRoot);
        Build.MenuButton("ConfirmPasswordButton", account.m_passwordEntryRoot, go, "ConfirmPassword", "S_CONFIRM");
        Build.MenuButton("PasswordEntryBackButton", account.m_passwordEntryRoot, go, "PasswordEntryBack", "S_BACK");
        Build.MenuButton("ForgottenPasswordButton", account.m_passwordEntryRoot, go, "ForgottenPassword", "S_FORGOTTEN_PASSWORD");

        Popups();
    }

    private static void BuildMultiplayerMenus()
    {
        // The faction screen also carries the territory map, the faction list, the atlas loader
        // and the archive panel.
        FactionSelectScreen select = Screen<FactionSelectScreen>("FactionSelectScreen");
        GameObject screen = select.gameObject;
        FactionTerritoryMap map = screen.AddComponent<FactionTerritoryMap>();
        // The loop fills as many segments as FactionTerritoryMap's array already holds, one sliced
        // sprite each named by index (Territory0, Territory1, …), and builds none if the array is
        // empty.
        for (int i = 0; i < map.m_territorySegments.Length; i++)
            map.m_territorySegments[i] = Build.Add<UISlicedSprite>("Territory" + i, screen);
        select.m_factionPanel = Build.Obj("FactionPanel", screen);
        select.m_factionPanel.AddComponent<UIDraggablePanel>();
        select.m_factionButtonPrefab = Engine.FindPrefab("FactionButton");
        select.m_factionAtlasLoader = screen.AddComponent<FactionAtlasLoader>();
        // Both loader fields point to the one FactionAtlasLoader added above.
        select.m_archiveFactionAtlasLoader = select.m_factionAtlasLoader;
        select.m_friendButton = Build.MenuButton("FriendButton", screen, screen, "OnSkirmishPressed", "S_FRIENDS");
        Build.MenuButton("FactionBattleButton", screen, screen, "OnFactionPressed", "S_MULTIPLAYER");
        Build.MenuButton("SkillsButton", screen, screen, "OnSkillsPressed", "S_SKILLS");
        Build.MenuButton("ArchiveButton", screen, screen, "OnArchivePressed", "S_ARCHIVE");
        Build.MenuButton("MainMenuButton", screen, screen, "OnMainMenuPressed", "S_MAIN_MENU");
        select.m_archivePanel = Build.Obj("ArchivePanel", screen);
        // The archive's back button sits in the archive panel but sends its function to the screen
        // object.
        Build.MenuButton("ArchiveBackButton", select.m_archivePanel, screen, "OnBackFromArchivePressed", "S_BACK");
        select.m_wins = Build.Label("Wins", select.m_archivePanel);
        select.m_losses = Build.Label("Losses", select.m_archivePanel);
        select.m_campaigns = Build.Label("Campaigns", select.m_archivePanel);
        select.m_rankInfo = Build.Label("RankInfo", select.m_archivePanel);
        select.m_factionPoints = Build.Label("FactionPoints", select.m_archivePanel);
        // The assignment inside the argument builds the object, stores it in the field and then
        // gives it its label; the next line does the same for Campaign.
        Build.Label("Title", select.m_titleBar = Build.Obj("TitleBar", screen));
        Build.Label("CampaignLabel", select.m_campaignLabel = Build.Obj("Campaign", screen));

        // The object name contains spaces, and this screen alone gets a NetworkView.
        FactionBattleScreen battle = Screen<FactionBattleScreen>("Faction Battle Screen");
        battle.gameObject.AddComponent<NetworkView>();
        GameObject go = battle.gameObject;
        // Fight and cancel are kept as GameObjects, skip and back as the buttons themselves.
        battle.m_fightButton = Build.MenuButton("FightButton", go, go, "OnFightPressed", "S_FIGHT").gameObject;
        battle.m_cancelFightButton = Build.MenuButton("CancelFightButton", go, go, "OnCancelFightPressed", "S_CANCEL").gameObject;
        battle.m_skipButton = Build.MenuButton("SkipButton", go, go, "OnSkipPressed", "S_SKIP");
        battle.m_backButton = Build.MenuButton("BackButton", go, go, "OnBackButton", "S_BACK");

        Popups();
        // RatingPopup exists only in this scene, built after the shared popups.
        Popup<RatingPopup>("RatingPopup");
    }

    // A text field: what is typed into it goes into its label.
    private static UILabel Field(string name, GameObject parent)
    {
        // The UIInput and its BoxCollider share one object, and the label is its child.
        UIInput input = Build.Add<UIInput>(name, parent);
        input.gameObject.AddComponent<BoxCollider>();
        // The label is assigned to input.label and returned in the same statement.
        return input.label = Build.Label("Label", input.gameObject);
    }

    // A screen: its object, named as the front end knows it, with the interface camera it looks for.
    private static T Screen<T>(string name) where T : BasicScreen
    {
        // Each screen is built at the scene root, and its UICamera object also gets a Camera.
        T screen = Build.Add<T>(name, null);
        Build.Add<UICamera>("Camera", screen.gameObject).gameObject.AddComponent<Camera>();
        return screen;
    }

    private static T Popup<T>(string name) where T : BasicPopup
    {
        T popup = Build.Add<T>(name, null);
        // Unlike Screen, a popup's UICamera object gets no Camera component here.
        Build.Add<UICamera>("Camera", popup.gameObject);
        return popup;
    }

    private static void Popups()
    {
        // Both popups are built at the scene root, one each time Popups is called.
        ConfirmPopup confirm = Popup<ConfirmPopup>("ConfirmPopup");
        GameObject go = confirm.gameObject;
        confirm.m_okButton = Build.MenuButton("OkButton", go, go, "Confirm", "S_OK").gameObject;
        // OK and Confirm both send Confirm; they differ only in name and last argument.
        confirm.m_confirmButton = Build.MenuButton("ConfirmButton", go, go, "Confirm", "S_CONFIRM").gameObject;
        confirm.m_cancelButton = Build.MenuButton("CancelButton", go, go, "Cancel", "S_CANCEL").gameObject;

        AssetGatePopup gate = Popup<AssetGatePopup>("AssetGatePopup");
        // The asset gate popup has a single button, which also sends Confirm.
        gate.m_confirmButton = Build.MenuButton("ConfirmButton", gate.gameObject, gate.gameObject, "Confirm", "S_OK").gameObject;
    }

    // The credits panel of the main menu, hidden until the credits are asked for.
    private static CreditsController Credits(GameObject parent)
    {
        CreditsController credits = Build.Add<CreditsController>("Credits", parent);
        // The credits get a scroll speed of 300 and the prefabs for titles and names.
        credits.scrollSpeed = 300f;
        credits.prefabCreditsTitle = Engine.FindPrefab("CreditsTitle");
        credits.prefabCreditsName = Engine.FindPrefab("CreditsName");
        credits.topSection = Build.Obj("TopSection", credits.gameObject);
        credits.topSectionAnchor = Build.Add<UIWidget>("TopSectionAnchor", credits.topSection).gameObject;
        // CenterSection is a child of TopSection, while BottomSection is an anchor directly under
        // the credits object.
        credits.centerSection = Build.Obj("CenterSection", credits.topSection);
        credits.bottomSection = Build.Add<UIAnchor>("BottomSection", credits.gameObject).gameObject;
        // The credits are deactivated only after their sections exist, so all start hidden.
        credits.gameObject.SetActive(false);
        return credits;
    }
}
