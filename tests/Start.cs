// Where several tests start from: an account, a saved profile that has won Day 1, and the way to a battle.
using UnityEngine;

public static class Start
{
    // A new account typed into the account screen's fields and confirmed by its buttons, then the multiplayer menus.
    public const string Account = "send EmailInput OnInput commander@example.com; click ConfirmEmailButton; frames 5; "
        + "click ConfirmButton; frames 30; send UsernameInput OnInput Commander; click ConfirmUsernameButton; frames 60; ";

    // The same from the main menu's Multiplayer button.
    public const string Register = "click MultiplayerButton; frames 5; " + Account;

    // The faction's button in the faction select screen (the DLC Ork factions come first).
    public static string FactionButton(string faction)
    {
        return faction == "Orks" ? "Orks Button#3" : faction + " Button";
    }

    // Main menu, faction, campaign, a mission's battle (Day 2's unless Tutorial1), and the load screen's continue button.
    public static string ToBattle(string faction, string level = "Tutorial5")
    {
        string choose = faction == "DarkAngels" ? "" : Register + "frames 10; click " + FactionButton(faction) + "; frames 5; click MainMenuButton; frames 40; ";
        return choose + "click CampaignButton; frames 40; " + (level == "Tutorial1" ? "" : "click Day2; ") + "click " + level
            + "; click FightButton; frames 30; click ContinueButton; frames 30; ";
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

    // A new data folder with a saved single player profile of the faction that has won Day 1's main mission
    // (which opens Day 2: Day 1's battles run the scripted tutorials) and learnt the skills, as the game saves it.
    public static string WonDay1(string faction, params string[] skills)
    {
        string folder = PlayerRun.NewDataFolder();
        System.Environment.SetEnvironmentVariable("SOV_DATA", folder);
        GameData();
        PlayerData profile = new PlayerData(PlayerData.PLAYER_TYPE.PLAYER_HUMAN, FactionManager.Instance.CreateFaction(faction));
        profile.faction.SetCurrentLevel("Tutorial1");
        profile.faction.SetCurrentLevelState(Level.LevelState.LEVEL_SILVER);
        foreach (string skill in skills)
            profile.faction.GetSkill(skill).Learn(false);
        profile.SaveData(faction + "_SP.xml");
        return folder;
    }
}
