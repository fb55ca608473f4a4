// The jobs that run against the game's server (the stand-in in stubs/GameServer): the account, the faction
// war, the server's settings and text versions, and the asset packs.
using System.IO;
using UnityEngine;
using Xunit;

public class ServerTests
{
    /// <summary>
    /// The server runs in this process on a free loopback port, and the finally block stops it, so
    /// no test leaves a server behind.
    /// </summary>
    [Fact]
    public void AnAccountIsRegisteredLoggedInAgainAndAWrongPasswordRefused()
    {
        GameServer server = Start.StartServer();
        try
        {
            // Both runs below use this profile folder, so the second run sees whatever the first
            // one stored there.
            string profile = PlayerRun.NewDataFolder();
            Assert.Contains("Level scene_multiplayer_menus loaded.", PlayerRun.Run(Start.Register, profile, server.Url));

            // The stored account logs in again on the next start.
            string again = PlayerRun.Run("click MultiplayerButton; frames 30", profile, server.Url);
            Assert.Contains("Level scene_multiplayer_menus loaded.", PlayerRun.After(again, "click MultiplayerButton"));

            // Elsewhere, the known address asks for the password: a wrong one is refused; a reset is sent.
            string elsewhere = PlayerRun.Run("click MultiplayerButton; send EmailInput OnInput commander@example.com; click ConfirmEmailButton; click ConfirmButton; frames 3; send PasswordInput OnInput notmypassword; click ConfirmPasswordButton; frames 3; show ConfirmPopup; click OkButton; click ForgottenPasswordButton; frames 3; show ConfirmPopup", null, server.Url);
            Assert.Contains("m_body \"Wrong user name or password.\"", elsewhere);
            // Any mention of the multiplayer menus scene would mean the wrong password still let
            // the player in.
            Assert.DoesNotContain("scene_multiplayer_menus", elsewhere);
            Assert.Contains("m_body \"A password reset", PlayerRun.After(elsewhere, "click ForgottenPasswordButton"));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void FactionWinsArePostedCountedAndShownOnTheFactionSelectScreen()
    {
        GameServer server = Start.StartServer();
        // The ServerComms component in this process reads SOV_SERVER. Tests run one at a time
        // (PlayerRun disables parallel runs), so setting this process-wide variable here and
        // clearing it in finally cannot disturb another test.
        System.Environment.SetEnvironmentVariable("SOV_SERVER", server.Url);
        GameObject go = new GameObject("ServerComms");
        try
        {
            ServerComms comms = go.AddComponent<ServerComms>();
            // Faction 1 gets 25 + 75 = 100 and faction 2 gets 100, while faction 3 posts nothing
            // and should read 0.
            comms.PostFactionWin(1, 25);
            comms.PostFactionWin(1, 75);
            comms.PostFactionWin(2, 100);
            // Three frames let the posts finish before the fetch, and the next three let the
            // fetched scores arrive before they are read.
            Engine.RunFrames(3);
            comms.GetLatestFactionScores();
            Engine.RunFrames(3);
            Assert.Equal(100, comms.GetFactionScore(1));
            Assert.Equal(100, comms.GetFactionScore(2));
            Assert.Equal(0, comms.GetFactionScore(3));

            // Player is a separate process on the same server; with 200 points in all, a faction
            // holding 100 is shown as 50%, and one with no wins is shown as 0%.
            string screen = PlayerRun.After(PlayerRun.Run(Start.Register + "show FactionPanel", null, server.Url), "show FactionPanel");
            Assert.Contains("Label \"Dark Angels: 50%\"", screen);
            Assert.Contains("Label \"Imperial Guard: 0%\"", screen);
        }
        finally
        {
            Object.DestroyImmediate(go);
            System.Environment.SetEnvironmentVariable("SOV_SERVER", null);
            server.Stop();
        }
    }

    [Fact]
    public void NewerTextOnTheServerIsFetchedAtStartAndUsedFromThen()
    {
        string data = PlayerRun.NewDataFolder();
        // The server is given this folder as its data: the factions file as shipped, and a
        // Strings.xml raised from version 1 to 2 with the Campaign label renamed to Crusade.
        File.Copy(Path.Combine(PlayerRun.Root, "src", "Resources", "InitialFactions.xml"), Path.Combine(data, "InitialFactions.xml"));
        File.WriteAllText(Path.Combine(data, "Strings.xml"), File.ReadAllText(Path.Combine(PlayerRun.Root, "src", "Resources", "Strings.xml"))
            .Replace("<strings version=\"1\">", "<strings version=\"2\">").Replace(">Campaign</string>", ">Crusade</string>"));
        GameServer server = Start.StartServer(data);
        try
        {
            string profile = PlayerRun.NewDataFolder();
            // This first run only gives the start time to fetch the newer text into the profile;
            // the second run on the same profile must then show it.
            PlayerRun.Run("frames 30", profile, server.Url);
            Assert.Contains("Label \"Crusade\"", PlayerRun.After(PlayerRun.Run("show InterfaceMainMenu", profile, server.Url), "show"));
        }
        finally
        {
            server.Stop();
        }
    }

    // A text answer that came cut short is saved before it is read: the next start keeps the game's own text.
    [Fact]
    public void ASavedTextCutShortLeavesTheGameItsOwn()
    {
        string profile = PlayerRun.NewDataFolder();
        string path = Path.Combine(profile, "Strings.xml");
        // The first 200 characters are encrypted as the game stores its files, so the only fault
        // in the file is that it is cut short.
        File.WriteAllText(path, File.ReadAllText(Path.Combine(PlayerRun.Root, "src", "Resources", "Strings.xml")).Substring(0, 200));
        SimpleEncryption.EncryptFile(path);
        Assert.Contains("Label \"Campaign\"", PlayerRun.Run("show InterfaceMainMenu", profile));
    }

    [Fact]
    public void TheAssetPacksAreFetchedOnceAndOpenTheAssetGate()
    {
        string profile = PlayerRun.NewDataFolder();
        // No server is given, so Player starts its own. The first run on a new profile logs the
        // pack download, and the Faction Battle screen then opens.
        string first = PlayerRun.Run(Start.Register + "click FactionBattleButton", profile);
        Assert.Contains("re-download of pack", first);
        Assert.Contains("Screen: Faction Battle Screen", PlayerRun.After(first, "click FactionBattleButton"));
        // A second run on the same profile must not download the packs again.
        Assert.DoesNotContain("re-download of pack", PlayerRun.Run("frames 30", profile));
    }
}
