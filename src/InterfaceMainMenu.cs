using UnityEngine;

/// <summary>
/// Main menu screen: the way to the campaign, the multiplayer menus (through the account log in),
/// the store, the credits and the debug menu.
/// </summary>
public class InterfaceMainMenu : BasicScreen
{
    /// Set when the player picks a faction they don't own (FactionSelectScreen): the main menu opens the store.
    public static bool LOAD_DLC_ON_START = false;

    public CreditsController m_creditsPanel;

    protected override bool ActivateOnStart
    {
        get { return true; }
    }

    protected override void Start()
    {
        // Without a Game instance the base start is skipped.
        if (Game.Instance == null)
            return;

        base.Start();
    }

    private void Update()
    {
        // Waits for the first frame so that the other screens have registered with the front end
        if (LOAD_DLC_ON_START)
        {
            // Cleared before opening the store so it opens only once.
            LOAD_DLC_ON_START = false;
            OnStorePressed();
        }
    }

    #region Buttons

    private void OnCampaignPressed()
    {
        Game.Instance.LoadScene(Game.Scene.SCENE_CAMPAIGN);
    }

    private void OnMultiplayerPressed()
    {
        // Logs in (or registers), then loads the multiplayer menus
        m_frontEnd.ChangeScreen("AccountServicesScreen");
    }

    private void OnStorePressed()
    {
        m_frontEnd.ChangeScreen("DLCScreen");
    }

    private void OnCreditsPressed()
    {
        // A missing panel makes the button do nothing.
        if (m_creditsPanel == null)
        {
            DebugOut.LogWarning("No credits panel on the main menu");
            return;
        }

        NGUITools.SetActive(m_creditsPanel.gameObject, true);
        m_creditsPanel.Init();
    }

    private void OnDebugPressed()
    {
        m_frontEnd.ChangeScreen("DebugMenu");
    }

    #endregion
}
