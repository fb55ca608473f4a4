/*
 * Handles the in-battle pause menu: restart the battle, leave to the campaign or multiplayer
 * screen, or resume.
 */
using UnityEngine;

public class PanelMenuScript : MonoBehaviour {
	public DefaultButton m_campaignButton;

	// Use this for initialization
	void Start () {
		if(m_campaignButton != null && Game.Instance.RaidMode)
		{
			// In raid mode the campaign button leads back to multiplayer, so its label key changes
			// to match.
			m_campaignButton.labelText = "S_MULTIPLAYER";
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Restart()
	{
		// Restart closes the menu, saves, reloads the battlefield scene, then reports the restart
		// to analytics and resets the music.
		ControllerBattlefield.Instance.interfaceController.CloseMenuWindow();
		Game.Instance.fileController.SaveData();
		Game.Instance.LoadScene(Game.Scene.SCENE_BATTLEFIELD);
		FrontEndController.Instance.ActivateFullscreenBorder(false);

		AudioController.StopAllEvent("SFX_AMBIENT");

		string isRaid = string.Empty;
		// Raid is checked before multiplayer, so a raid is reported as Raid; both labels read the
		// level ID from the multiplayer profile.
		if (Game.Instance.RaidMode )
		{
			isRaid = "Raid - " + Game.Instance.multiPlayerProfile.faction.GetCurrentLevel().ID;
		}
		else if( NetworkController.Instance.InMultiplayerGame() )
		{
			isRaid = "Multiplayer - " + Game.Instance.multiPlayerProfile.faction.GetCurrentLevel().ID;
		}
		else
		{
			isRaid += "SinglePlayer - " + Game.Instance.singlePlayerProfile.faction.GetCurrentLevel().ID;
		}
		// The current level state, cast to int, is sent as the turn number.
		int turnNumber = (int)ControllerBattlefield.Instance.currentLevel.currentState;
		Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE, "Restart", isRaid, turnNumber);

		if(BattleMusicController.instance != null)
		{
			BattleMusicController.instance.ResetMusicSystem();
		}
		else
		{
			AudioController.Log("Could not find the BattleMusicController!");
		}
	}
	public void Campaign()
	{
		ControllerBattlefield.Instance.interfaceController.CloseMenuWindow();

		if(Game.Instance.RaidMode)
		{
			// Raid mode is switched off before returning to the multiplayer screen.
			Game.Instance.SetRaidMode(false);
			ControllerBattlefield.Instance.interfaceController.OnReturnToMultiplayerClick(true);
		}
		else
		{
			ControllerBattlefield.Instance.interfaceController.OnCampaignClick();
		}
	}

	public void Resume()
	{
		ControllerBattlefield.Instance.interfaceController.CloseMenuWindow();
	}

} // class PanelMenuScript
