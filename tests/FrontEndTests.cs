// The front end's jobs, driven as a player drives Player: the main menu, the faction choice, the store, the
// debug menu and the credits.
using Xunit;

public class FrontEndTests
{
    [Fact]
    public void StartsToTheMainMenuWithATipOnTheLoadScreen()
    {
        string screen = PlayerRun.After(PlayerRun.Run("show"), "show");
        Assert.Contains("InterfaceMainMenu", screen);
        Assert.Contains("Label \"Campaign\"", screen);
        // The hint must have at least two characters and must not start with S.
        Assert.Matches("Hint \"[^\"S][^\"]+\"", screen);
    }

    // The Imperial Guard is sold separately: unbought, its button leads to the store; bought (Start.Server: with
    // the test's own paid billing), it is chosen.
    [Fact]
    public void ALockedFactionLeadsToTheStoreAndABoughtOneIsChosen()
    {
        string locked = PlayerRun.Run(Start.Register + "show TitleBar; click ImpG Button; frames 30; show DLCScreen");
        Assert.Contains("Title \"Initiate\"", locked);
        Assert.Contains("S_IMP_FACTION_STORE_DESC Button", PlayerRun.After(locked, "show DLCScreen"));

        string bought = PlayerRun.Run("click MultiplayerButton; frames 30; click ImpG Button; show TitleBar", Start.DataFolder("ImpG"), Start.Server("ImpG"));
        Assert.Contains("DLC owned: IAP_IMPG", bought);
        Assert.Contains("Title \"Trooper\"", PlayerRun.After(bought, "click ImpG Button"));
    }

    [Fact]
    public void TheStoreListsPricesAndRefusesAnUnpaidPurchase()
    {
        string output = PlayerRun.Run("click StoreButton; show DLCScreen; click S_IMP_FACTION_STORE_DESC Button; frames 5; click RestoreButton; frames 5");
        // The price must follow the item's description on the next line, so it is that item's
        // price.
        Assert.Contains("ItemDescLabel \"Imperial Guard faction\"\n      PriceLabel \"£4.99\"", PlayerRun.After(output, "show DLCScreen"));
        Assert.Contains("purchaseFailed", PlayerRun.After(output, "click S_IMP"));
        // Neither the tap nor the restore may grant the faction without payment.
        Assert.DoesNotContain("DLC acquired", output);
    }

    [Fact]
    public void TheDebugMenuTogglesAndReturns()
    {
        string output = PlayerRun.Run("click DebugButton; click ToggleFPSCounter; click BackButton; show");
        Assert.Contains("Screen: DebugMenu", output);
        // The newlines make FPSHelper match only as a whole object name on its own line.
        Assert.Contains("\nFPSHelper\n", PlayerRun.After(output, "show"));
        Assert.Contains("Screen: InterfaceMainMenu", PlayerRun.After(output, "click BackButton"));
    }

    [Fact]
    public void TheCreditsScrollAndReturnToTheMainMenu()
    {
        string output = PlayerRun.Run("click CreditsButton; show Credits; frames 300");
        Assert.Contains("CreditsName(Clone) \"A. Programmer\"", PlayerRun.After(output, "show Credits"));
        Assert.Contains("Level scene_main_menu loaded.", PlayerRun.After(output, "frames 300"));
    }

    // A press in each frame of a scene load reaches only objects that have started (ConfirmPopup needs its Start).
    [Fact]
    public void APressRightAfterASceneLoadReachesAStartedObject()
    {
        // Repeat builds eight "; frames 1; click OkButton" steps, so OkButton is pressed in each
        // of the eight frames after the username is confirmed.
        string output = PlayerRun.Run("click MultiplayerButton; frames 5; send EmailInput OnInput commander@example.com; click ConfirmEmailButton; "
            + "frames 5; click ConfirmButton; frames 30; send UsernameInput OnInput Commander; click ConfirmUsernameButton"
            + string.Concat(System.Linq.Enumerable.Repeat("; frames 1; click OkButton", 8)));
        Assert.Contains("Level scene_multiplayer_menus loaded.", output);
        // Any exception, such as a press reaching an object before its Start, fails the test.
        Assert.DoesNotContain("Exception", output);
    }
}
