/*
 * Pause menu for multiplayer battles: Quit only asks for confirmation, and leaving happens in
 * ActuallyLeave.
 */
using UnityEngine;

public class PanelMultiplayerMenuScript : MonoBehaviour
{
	public void Quit()
	{
		ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
		// Passes this object and the method name so the popup's choice can call ActuallyLeave
		// here.
		popup.ShowChoicePopup("S_ATTENTION", "S_ABOUT_TO_LEAVE_GAME", gameObject, "ActuallyLeave", string.Empty);
	}

	public void ActuallyLeave()
	{
		NetworkController.Instance.LeaveMultiplayer();
	}

	public void Resume()
	{
		ControllerBattlefield.Instance.interfaceController.CloseMenuWindow();
	}
}
