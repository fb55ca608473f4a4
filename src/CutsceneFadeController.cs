/*
 * Fades a full-screen sprite to a colour and back, or to black before opening the campaign.
 * StartFade raises the alpha over the fade-down time, then lowers it over the fade-up time and
 * deactivates the object. FadeToBlackAndLoadCampaign raises black alpha at a fixed rate and then
 * calls the battlefield interface's campaign handler. Update drives both, following whichever call
 * came last.
 */
using UnityEngine;

public class CutsceneFadeController : MonoBehaviour
{
	public UIFilledSprite background;
	private bool m_bTriggerCampaign = false;

	private bool m_fading = false;
	private Color m_fadeColour;
	/// <summary>
	/// -1 marks a phase as finished; once the down time is -1, Update runs the fade-up phase.
	/// </summary>
	private float m_fadeDownTime = -1;
	private float m_fadeUpTime = -1;
	private float m_currentFadeTime = -1;

	public void StartFade(Color fadeToColor, float fadeDownTime,float fadeUpTime)
	{
		m_bTriggerCampaign = false;
		m_fadeColour = fadeToColor;
		m_fadeDownTime = fadeDownTime;
		m_fadeUpTime = fadeUpTime;
		
		m_currentFadeTime = 0;
		m_fading = true;
		gameObject.SetActive(true);
	}

	public void FadeToBlackAndLoadCampaign()
	{
		m_bTriggerCampaign = true;

		m_fadeColour.r = m_fadeColour.g = m_fadeColour.b = m_fadeColour.a = 0.0f; 
		m_fading = true;
		gameObject.SetActive(true);
	}

	void Update()
	{
		if( m_fading )
		{
			if( m_bTriggerCampaign )
			{
				if( m_fadeColour.a != 1 )
				{
					// At 0.5 per second the black fade lasts 2 seconds before the campaign handler
					// is called once.
					m_fadeColour.a = Mathf.Clamp01( m_fadeColour.a + Time.deltaTime * 0.5f );
					background.color =  m_fadeColour;
				}
				else
				{
					m_fading = false;
					ControllerBattlefield.Instance.interfaceController.OnCampaignClick();
				}
			}
			else
			{
				m_currentFadeTime += Time.deltaTime;
				if(m_fadeDownTime >= 0)
				{
					// For example, with a 1 s fade down and a 2 s fade up, alpha is 0.5 after half
					// a second and reaches 1 at one second. It then falls to 0.5 one second later
					// and hits 0 after two.
					m_fadeColour.a = Mathf.Clamp01(m_currentFadeTime / m_fadeDownTime);
					
					if(m_fadeColour.a >= 1)
					{
						m_currentFadeTime = 0;
						m_fadeDownTime = -1;
					}
				}
				else
				{
					m_fadeColour.a = (1 - Mathf.Clamp01(m_currentFadeTime / m_fadeUpTime));
					if(m_fadeColour.a <= 0)
					{
						m_currentFadeTime = 0;
						m_fadeUpTime = -1;
						m_fadeColour.a = 0;
						m_fading = false;
						gameObject.SetActive(false);
					}
				}
				background.color =  m_fadeColour;
				DebugOut.Log("background.color: " + background.color.ToString());
			}
		}
	}
}
