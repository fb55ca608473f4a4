// The studio's own classes that the first commit lacked, through the calls the game makes to them: the saved
// profile, the input listeners, the store's validator, the Elo rating and the network function calls.
using System.IO;
using UnityEngine;
using Xunit;

public class StudioClassTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own data folder. GameData
    /// creates FactionManager and Game only when they are missing, so those objects are shared
    /// across tests.
    /// </summary>
    public StudioClassTests()
    {
        System.Environment.SetEnvironmentVariable("SOV_DATA", PlayerRun.NewDataFolder());
        Start.GameData();
    }

    [Fact]
    public void AProfileIsSavedEncryptedAndReadBackEqual()
    {
        FileController files = Game.Instance.fileController;
        files.InitPlayerData();
        PlayerData profile = files.currentProfile;
        profile.AwardXPAndFP(5000, 0);
        profile.faction.SetCurrentLevelState(Level.LevelState.LEVEL_GOLD);
        files.SaveData();

        // The saved file must contain neither an XML header nor the faction id in plain text,
        // which shows that it was encrypted.
        string saved = File.ReadAllText(FileController.GetFullPath(profile.faction.DerivedFactionID + "_SP.xml"));
        Assert.DoesNotContain("<?xml", saved);
        Assert.DoesNotContain(profile.faction.DerivedFactionID, saved);

        // A second FileController reads the same folder through SOV_DATA and must restore the
        // experience, level, skill points and gold state.
        FileController again = new FileController();
        again.InitPlayerData();
        PlayerData read = again.currentProfile;
        Assert.Equal(profile.experience, read.experience);
        Assert.Equal(profile.experienceLevel, read.experienceLevel);
        Assert.Equal(profile.skillPoints, read.skillPoints);
        Assert.Equal(Level.LevelState.LEVEL_GOLD, read.faction.CurrentLevelState());
    }

    /// <summary>
    /// This listener is never attached explicitly, so creating it must be what subscribes it to the
    /// input controller; the test then checks that Detach ends the subscription.
    /// </summary>
    private class TouchCounter : InputHandlers.InputListener
    {
        public GameObject m_clicked;

        public override void ClickHandler(object sender, InputHandlers.InputData data)
        {
            m_clicked = data.selectedObject;
        }
    }

    [Fact]
    public void AListenerGetsTheTouchesOfTheInputControllerUntilDetached()
    {
        // The input controller is created only when none exists, and it is not destroyed
        // afterwards, so later tests reuse it.
        if (InputController.Instance == null)
            new GameObject("InputController").AddComponent<InputController>();
        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        // The tag lets Camera.main find this camera.
        camera.tag = "MainCamera";
        GameObject plot = new GameObject("Plot", typeof(BoxCollider));
        TouchCounter listener = new TouchCounter();
        try
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(plot.transform.position);
            // A press and a release, each followed by two frames, make one click on the plot's
            // collider.
            Input.SetMouse(screen, true);
            Engine.RunFrames(2);
            Input.SetMouse(screen, false);
            Engine.RunFrames(2);
            Assert.Equal(plot, listener.m_clicked);

            // The field is reset first, so a null after Detach proves that no click was delivered.
            listener.m_clicked = null;
            listener.Detach();
            Input.SetMouse(screen, true);
            Engine.RunFrames(2);
            Input.SetMouse(screen, false);
            Engine.RunFrames(2);
            Assert.Null(listener.m_clicked);
        }
        finally
        {
            Object.DestroyImmediate(camera);
            Object.DestroyImmediate(plot);
        }
    }

    // The Dreadnought: this process may have bought it already, and the Imperial Guard (Start.Buy).
    [Fact]
    public void TheStoreSellsOnlyWhenBillingIsPaid()
    {
        InAppPurchaseValidator store = InAppPurchaseValidator.Instance;
        Engine.RunFrames(5);
        // Other tests in this process may already have bought the Dreadnought (Start.Buy), so the
        // count is taken first and compared as a difference.
        int bought = store.GetNumberPurchased(InAppPurchaseValidator.InAppPurchaseID_e.IAP_DA_DRED);
        // The result starts at success, so the failure assertion also proves that the callback
        // ran.
        BaseInAppPurchaseValidator.InAppPurchaseResult_e result = BaseInAppPurchaseValidator.InAppPurchaseResult_e.IAR_SUCCESS;
        store.PurchaseThing(InAppPurchaseValidator.InAppPurchaseID_e.IAP_DA_DRED, 1, r => result = r);
        Engine.RunFrames(3);
        Assert.Equal(BaseInAppPurchaseValidator.InAppPurchaseResult_e.IAR_FAILED, result);
        Assert.Equal(bought, store.GetNumberPurchased(InAppPurchaseValidator.InAppPurchaseID_e.IAP_DA_DRED));

        GoogleIAB.TestSetPaid(true);
        try
        {
            store.PurchaseThing(InAppPurchaseValidator.InAppPurchaseID_e.IAP_DA_DRED, 1, r => result = r);
            Engine.RunFrames(3);
            Assert.Equal(BaseInAppPurchaseValidator.InAppPurchaseResult_e.IAR_SUCCESS, result);
            Assert.Equal(bought + 1, store.GetNumberPurchased(InAppPurchaseValidator.InAppPurchaseID_e.IAP_DA_DRED));
        }
        finally
        {
            // Billing is set back to unpaid even when an assertion fails, so later purchases in
            // this process fail as expected.
            GoogleIAB.TestSetPaid(false);
        }
        // A successful purchase through the store does not add the item to the DLC list; Start.Buy
        // adds it explicitly in its callback.
        Assert.DoesNotContain("IAP_DA_DRED", Game.DLC_AQUIRED);
    }

    [Fact]
    public void TheEloRatingRisesMoreForBeatingAStrongerPlayer()
    {
        MPELOMatchPlayer me = new MPELOMatchPlayer("me", 1000f, true);
        MPELOMatchPlayer them = new MPELOMatchPlayer("them", 1200f, false);
        MPELORating rating = new MPELORating(2);
        rating.Matchup.Add(me);
        rating.Matchup.Add(them);
        rating.CalculateNewRatingForPlayer(me);
        rating.CalculateNewRatingForPlayer(them);
        // The expected values match the standard Elo formula with a factor of 32. The expected
        // score is 1 / (1 + 10^(200/400)) ≈ 0.24, so the winner gains 32 × 0.76 ≈ 24.3 and the
        // loser drops by the same amount. Both results use the ratings from before the match, so
        // the second calculation must not see the first one's result.
        Assert.Equal(1024.3f, me.Rating, 1);
        Assert.Equal(1175.7f, them.Rating, 1);
    }

    private class Receiver : SpawnableObject
    {
        public int m_got;

        public void Send(int value)
        {
            NetworkFunction("Receive", new object[] { value });
        }

        private void Receive(int value)
        {
            m_got = value;
        }
    }

    [Fact]
    public void ANetworkFunctionCallWithAParameterReachesItsMethod()
    {
        // No frames run between Send and the assertion, so the call must reach the private Receive
        // method, with its argument, before Send returns.
        GameObject go = new GameObject("Receiver");
        try
        {
            Receiver receiver = go.AddComponent<Receiver>();
            receiver.Send(7);
            Assert.Equal(7, receiver.m_got);
        }
        finally
        {
            Object.DestroyImmediate(go);
        }
    }
}
