// Matchmaking, raid mode and the online services, played from Player: one process, the master server's host
// list in it, the game server stand-in, and the social services not signed in.
using Xunit;

public class MultiplayerTests
{
    [Fact]
    public void TheSearchHostsAGameAndOnTimeOutOffersARaidBattleAgainstTheAI()
    {
        // The multiplayer debug toggle is switched on in the debug menu before registering. The
        // run then waits long enough for the search to end and the ConfirmPopup to show.
        string output = PlayerRun.Run("click DebugButton; click ToggleMultiplayerDebug; click BackButton; " + Start.Register
            + "click FactionBattleButton; frames 905; show ConfirmPopup; click ConfirmButton; frames 60; click ContinueButton; frames 300");
        // Each check reads only the log after the command that caused it, so every message is tied
        // to its own step.
        string search = PlayerRun.After(output, "click FactionBattleButton");
        // One search both gets the master server's host list and registers its own hosted game.
        Assert.Contains("OnMasterServerEvent: HostListReceived", search);
        Assert.Contains("OnMasterServerEvent: RegistrationSucceeded", search);
        Assert.Contains("m_body \"No opponent found", PlayerRun.After(output, "show ConfirmPopup"));
        string raid = PlayerRun.After(output, "click ConfirmButton");
        // Confirming the raid disconnects the hosted game before the raid starts.
        Assert.Contains("Network.Disconnect from: KillGameIAmHosting", raid);
        Assert.Contains("Started Raid: ", raid);
        // Once Continue is clicked, the battle shows a type beginning with O_.
        Assert.Contains("m_type: O_", PlayerRun.After(output, "click ContinueButton"));
    }

    [Fact]
    public void CancellingTheSearchLeavesTheHostedGame()
    {
        // The search is left after only 30 frames, before any time-out popup can appear.
        string output = PlayerRun.Run(Start.Register + "click FactionBattleButton; frames 30; click BackButton; frames 5");
        string back = PlayerRun.After(output, "click BackButton");
        Assert.Contains("Network.Disconnect from: KillGameIAmHosting", back);
        // Leaving the search returns to the faction select screen.
        Assert.Contains("Screen: FactionSelectScreen", back);
    }

    [Fact]
    public void FacebookAchievementsAndLeaderboardsReportNotSignedInAndTheGameGoesOn()
    {
        // The leaderboard buttons are pressed from the debug menu before registering, while no
        // social service is signed in.
        string output = PlayerRun.Run("click DebugButton; click ShowLeaderboard; click SubmitToLeaderboard; click BackButton; "
            + Start.Register + "click FriendButton; frames 150; show FactionSelectScreen");
        Assert.Contains("not signed in: can't show leaderboard L_MULTIPLAYER_MAIN", output);
        Assert.Contains("not signed in: score 1 for L_MULTIPLAYER_MAIN not sent", output);
        string friend = PlayerRun.After(output, "click FriendButton");
        Assert.Contains("Facebook login failed: Not signed in to Facebook", friend);
        Assert.Contains("not signed in: achievement A_GENERAL_DEEP_STRIKE", friend);
        // The faction select screen is still usable after the failed Facebook log-in.
        Assert.Contains("FactionBattleButton", PlayerRun.After(output, "show FactionSelectScreen"));
    }

    [Fact]
    public void SharingAWinOnFacebookReportsNotSignedInAndTwitterAndEveryplayAreNotOffered()
    {
        // The second argument is the data folder, as in the raid test below. Here it holds a
        // profile that has won Day 1.
        string output = PlayerRun.Run(Start.ToBattle("DarkAngels", "Skirmish2") + "frames 200; click FacebookBtn; frames 90; "
            + "show ConfirmPopup; click OkButton; show PanelResultsScreen", Start.WonDay1("DarkAngels"));
        Assert.Contains("Facebook login failed: Not signed in to Facebook", PlayerRun.After(output, "click FacebookBtn"));
        Assert.Contains("m_body \"You need to be logged in to Facebook for this.\"", PlayerRun.After(output, "show ConfirmPopup"));
        string results = PlayerRun.After(output, "show PanelResultsScreen");
        Assert.Contains("ResultsLabel \"Victory\"", results);
        // The results screen offers only the Facebook share.
        Assert.DoesNotContain("TwitterBtn", results);
        Assert.DoesNotContain("ShareBtn", results);
    }

    // A raid battle left to the AI is lost by force: the game sends the result to the server, which counts the
    // loss and keeps the rating (a raid doesn't rate), as the next start's log-in reads.
    [Fact]
    public void ARaidBattlesEndSendsItsResultToTheServer()
    {
        // The server is stopped in the finally block, so a failed assertion doesn't leave it
        // running.
        GameServer server = Start.StartServer();
        try
        {
            // Both runs share this folder and server, so the second start logs in to the account
            // the first run registered.
            string folder = PlayerRun.NewDataFolder();
            // CheckboxSpeed is clicked before the long wait, and the raid runs until its results
            // screen.
            string output = PlayerRun.Run("click DebugButton; click ToggleMultiplayerDebug; click BackButton; " + Start.Register
                + "click FactionBattleButton; frames 905; click ConfirmButton; frames 60; click ContinueButton; click CheckboxSpeed; "
                + "frames 6500; show PanelResultsScreen", folder, server.Url);
            // With no commands, this run only starts and logs in, and its log holds the account's
            // counts.
            string again = PlayerRun.Run("", folder, server.Url);

            Assert.Contains("Lost Level: First Landing | RaidMode - DarkAngels", output);
            Assert.Contains("ResultsLabel \"Defeat\"", PlayerRun.After(output, "show PanelResultsScreen"));
            // The loss is counted while elo stays at 1000.
            Assert.Contains("\"elo\":1000,\"DarkAngelsWins\":0,\"DarkAngelsLosses\":1", again);
        }
        finally
        {
            server.Stop();
        }
    }
}
