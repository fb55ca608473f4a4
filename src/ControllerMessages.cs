/*
 * Shows short red battle warnings through a HUD text object and pulses this object's UIPanel alpha
 * along with them. DisplayMessage adds the text, plays the UI_ERROR sound and starts a pulse if
 * none is running. Update then drives a small state machine each frame, using the delta from
 * UpdateRealTimeDelta: it fades the panel from 0 up to 1 over one second, then back down to 0 over
 * one second. While the game is paused, a gold warning raises the HUD text camera's depth to 6,
 * and Update sets it back to 0 once play resumes.
 */
using UnityEngine;

public class ControllerMessages : IgnoreTimeScale
{
    /// <summary>
    /// Chooses the wording and extra handling in DisplayMessage; the last member has no case there
    /// and shows nothing.
    /// </summary>
    public enum BattleMessageType
    {
        BATTLE_MESSAGE_GOLD_WARNING = 0,
        BATTLE_MESSAGE_GENERIC,

        BATTLE_MESSAGE_TYPE_NO
    }
	
	public HUDText controllerHudText;
    public UnityEngine.Camera m_hudTextCamera;
    UIPanel m_panel;

    /// <summary>
    /// FADE_IN always hands over to FADE_OUT, which hands back to NONE, where the panel stays at
    /// alpha 0.
    /// </summary>
    public enum OverlayState
    {
        OVERLAY_NONE = 0,
        OVERLAY_FADE_IN,
        OVERLAY_FADE_OUT,

        MESSAGE_OVERLAY_STATE_NO
    }
    OverlayState currentState;
    /// <summary>
    /// m_fadeTime is the length of the current phase and m_currentFadeTime the time left in it,
    /// counting down to zero.
    /// </summary>
    float m_fadeTime;
    float m_currentFadeTime;

    void Start()
    {
        m_panel = GetComponent<UIPanel>();
        // The HUD text is created on the fifth lane's game object, not on this one, so OnDestroy
        // has to remove it explicitly.
        controllerHudText = ControllerBattlefield.Instance.CreateHUDText(ControllerBattlefield.Instance.lanes[4].gameObject);
        
        ChangeOverlayState(OverlayState.OVERLAY_NONE);
    }
  
    void Update()
    {
        UpdateStates();

        // Undoes the depth of 6 that a gold warning sets while paused.
        if (m_hudTextCamera != null && ControllerBattlefield.Instance.bPauseGame == false)
        {
            m_hudTextCamera.depth = 0;
        }
    }
    
    void UpdateStates()
    {
        float realTimeDelta = UpdateRealTimeDelta();

        switch (currentState)
        {
            case OverlayState.OVERLAY_FADE_IN:
                // With m_fadeTime 1, after 0.25 seconds 0.75 remains and alpha becomes 1 - 0.75 =
                // 0.25; during fade-out the same moment gives 0.75.
                m_currentFadeTime -= realTimeDelta;
                if (m_currentFadeTime <= 0)
                {
                    ChangeOverlayState(OverlayState.OVERLAY_FADE_OUT);
                }
                else
                {
                    m_panel.alpha = (1.0f - (m_currentFadeTime / m_fadeTime));
                }
                break;
            case OverlayState.OVERLAY_FADE_OUT:
                m_currentFadeTime -= realTimeDelta;
                if (m_currentFadeTime <= 0)
                {
                    ChangeOverlayState(OverlayState.OVERLAY_NONE);
                }
                else
                {
                    m_panel.alpha = (m_currentFadeTime / m_fadeTime);
                }
                break;
            case OverlayState.OVERLAY_NONE:
                break;

            default:
                break;
        }
    }

    public void DisplayMessage(BattleMessageType type)
    {
        DisplayMessage(type, string.Empty);
    }

    public void DisplayMessage(BattleMessageType type, string val)
    {
        switch(type)
        {
            case BattleMessageType.BATTLE_MESSAGE_GOLD_WARNING:
            {
                // %X% gets the active player's gold name and %Y% the caller's value, which is
                // empty when the one-argument overload is used.
                string mess = StringDB.Get("S_INSUFFICENT_GOLD").Replace("%X%", ControllerBattlefield.Instance.activePlayer.faction.goldName).Replace("%Y%", val.ToString());
                controllerHudText.Add(mess, Color.red, 1);
                AudioController.PlayEvent("UI_ERROR");
                // A message that arrives mid-pulse still shows its text but does not restart the
                // fade.
                if (currentState == OverlayState.OVERLAY_NONE)
                {
                    ChangeOverlayState(OverlayState.OVERLAY_FADE_IN);
                }
                
                // Only the gold warning lifts the camera while paused; generic messages leave its
                // depth as it is.
                if (m_hudTextCamera != null && ControllerBattlefield.Instance.bPauseGame == true)
                {
                    m_hudTextCamera.depth = 6;
                }
            }
            break;

            case BattleMessageType.BATTLE_MESSAGE_GENERIC:
            {
                string mess = StringDB.Get(val);
                controllerHudText.Add(mess, Color.red, 1);
                AudioController.PlayEvent("UI_ERROR");
                if (currentState == OverlayState.OVERLAY_NONE)
                {
                    ChangeOverlayState(OverlayState.OVERLAY_FADE_IN);
                }
            }
            break;

            default:
                break;
        }
    }
    
    void ChangeOverlayState(OverlayState newState)
    {
        switch (newState)
        {
            case OverlayState.OVERLAY_FADE_IN:
            {
                m_panel.alpha = 0;
                m_fadeTime = 1.0f;
                m_currentFadeTime = m_fadeTime;
            }
            break;
            case OverlayState.OVERLAY_FADE_OUT:
            {
                m_panel.alpha = 1;
                m_fadeTime = 1.0f;
                m_currentFadeTime = m_fadeTime;
            }
            break;
            case OverlayState.OVERLAY_NONE:
            {
                m_panel.alpha = 0;
            }
            break;
            default:
                break;
        }
        // The state is stored after its setup, so the next UpdateStates call counts down from a
        // full m_fadeTime.
        currentState = newState;
    }
	
	public void OnDestroy()
	{
		if (controllerHudText != null)
		{
			Destroy(controllerHudText.gameObject);
		}
	}
}
