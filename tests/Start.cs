// Where several tests start from: an account, a saved profile that has won Day 1, the way to a battle, and the
// account that has bought the Imperial Guard (a faction sold separately).
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public static class Start
{
    // A new account typed into the account screen's fields and confirmed by its buttons, then the multiplayer menus.
    public const string Account = "send EmailInput OnInput commander@example.com; click ConfirmEmailButton; frames 5; "
        + "click ConfirmButton; frames 30; send UsernameInput OnInput Commander; click ConfirmUsernameButton; frames 60; ";

    // The same from the main menu's Multiplayer button.
    public const string Register = "click MultiplayerButton; frames 5; " + Account;

    private static GameServer s_buyerServer;
    private static string s_buyerPrefs;

    // The faction's button in the faction select screen (the DLC Ork factions come first).
    public static string FactionButton(string faction)
    {
        return faction == "Orks" ? "Orks Button#3" : faction + " Button";
    }

    // The faction chosen in the multiplayer menus (a new account, or the buyer's stored one for the Imperial
    // Guard), then the main menu.
    public static string Choose(string faction)
    {
        return (faction == "ImpG" ? "click MultiplayerButton; frames 30; " : Register) + "frames 10; click " + FactionButton(faction)
            + "; frames 5; click MainMenuButton; frames 40; ";
    }

    // Main menu, faction, campaign, a mission's battle (Day 2's unless Tutorial1 or Day 3's Tutorial10), and the
    // load screen's continue button.
    public static string ToBattle(string faction, string level = "Tutorial5")
    {
        string day = level == "Tutorial1" ? "" : "click " + (level == "Tutorial10" ? "Day3" : "Day2") + "; ";
        return (faction == "DarkAngels" ? "" : Choose(faction)) + "click CampaignButton; frames 40; " + day + "click " + level
            + "; click FightButton; frames 30; click ContinueButton; frames 30; ";
    }

    // The game server of a run of the faction: for the Imperial Guard, one holding an account that has bought it
    // (Buy); null for the others (Player starts its own).
    public static string Server(string faction)
    {
        if (faction != "ImpG")
            return null;
        if (s_buyerServer == null)
            Buy();
        return s_buyerServer.Url;
    }

    // A new data folder; for the Imperial Guard it holds the buyer's login, in the preferences the game saved.
    public static string DataFolder(string faction)
    {
        string folder = PlayerRun.NewDataFolder();
        if (Server(faction) != null)
            File.Copy(s_buyerPrefs, Path.Combine(folder, "Preferences.xml"));
        return folder;
    }

    // A game server stand-in, in this process, on a free loopback port.
    public static GameServer StartServer(string dataFolder = null)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return GameServer.Start(port, dataFolder);
    }

    // In this process, on a game server started here: an account registered through the game's ServerComms and
    // stored in the preferences (as the account screen does), which buys the Imperial Guard through the game's
    // store with the billing paid by this test's own call; the game sends the purchase to the server (as the
    // store screen does on success), and the server hands it to each run that logs in.
    private static void Buy()
    {
        s_buyerServer = StartServer();
        System.Environment.SetEnvironmentVariable("SOV_SERVER", s_buyerServer.Url);
        string folder = PlayerRun.NewDataFolder();
        System.Environment.SetEnvironmentVariable("SOV_DATA", folder);
        GameData();
        GameObject services = new GameObject("Services");
        GoogleIAB.TestSetPaid(true);
        try
        {
            services.AddComponent<NetworkController>();
            InAppPurchaseValidator store = InAppPurchaseValidator.Instance;
            Engine.RunFrames(5);
            Game.Instance.fileController.InitPlayerData();
            NetworkController.SERVERCOMMS.Register("buyer@example.com", "hash", "Buyer", r => { });
            NetworkController.SERVERCOMMS.SetUserLoginData("buyer@example.com", "hash");
            Engine.RunFrames(3);
            store.PurchaseThing(InAppPurchaseValidator.InAppPurchaseID_e.IAP_IMPG, 1, r =>
            {
                if (r == BaseInAppPurchaseValidator.InAppPurchaseResult_e.IAR_SUCCESS)
                    Game.AquireDLC(InAppPurchaseValidator.InAppPurchaseID_e.IAP_IMPG.ToString(), false, false);
            });
            Engine.RunFrames(5);
            Game.Instance.fileController.TouchPrefs();
            Game.Instance.fileController.SavePrefs();
        }
        finally
        {
            GoogleIAB.TestSetPaid(false);
            Object.DestroyImmediate(services);
            System.Environment.SetEnvironmentVariable("SOV_SERVER", null);
        }
        s_buyerPrefs = Path.Combine(folder, "Preferences.xml");
    }

    // The game's data and root, in this process, as the boot scene has them: FactionManager awake with its text
    // asset, and Game awake (it makes the FileController) but not started.
    public static void GameData()
    {
        if (FactionManager.Instance == null)
        {
            GameObject go = new GameObject("FactionManager");
            go.SetActive(false);
            go.AddComponent<FactionManager>().textFile = (TextAsset)Resources.Load("InitialFactions");
            go.SetActive(true);
        }
        if (Game.Instance == null)
        {
            GameObject go = new GameObject("Game");
            go.SetActive(false);
            go.AddComponent<Game>().enabled = false;
            go.SetActive(true);
        }
    }

    // A new data folder (DataFolder) with a saved single player profile of the faction that has won Day 1's main
    // mission (which opens Day 2: Day 1's battles run the scripted tutorials) and learnt the skills, as the game
    // saves it.
    public static string WonDay1(string faction, params string[] skills)
    {
        return Won(faction, new string[] { "Tutorial1" }, skills);
    }

    // The same, having won the given main missions (Day 2's Tutorial5 opens Day 3).
    public static string Won(string faction, string[] missions, params string[] skills)
    {
        return Won(faction, missions, 0, skills);
    }

    // The same, with the experience the profile has earned (a level each 1000 XP, and a skill point with each level).
    public static string Won(string faction, string[] missions, int experience, params string[] skills)
    {
        string folder = DataFolder(faction);
        System.Environment.SetEnvironmentVariable("SOV_DATA", folder);
        GameData();
        PlayerData profile = new PlayerData(PlayerData.PLAYER_TYPE.PLAYER_HUMAN, FactionManager.Instance.CreateFaction(faction));
        foreach (string mission in missions)
        {
            profile.faction.SetCurrentLevel(mission);
            profile.faction.SetCurrentLevelState(Level.LevelState.LEVEL_SILVER);
        }
        profile.AwardXPAndFP(experience, 0);
        foreach (string skill in skills)
            profile.faction.GetSkill(skill).Learn(false);
        profile.SaveData(faction + "_SP.xml");
        return folder;
    }
}
