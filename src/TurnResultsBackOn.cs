/*
 * Handlers for popups over the results screen. Each one re-activates the results panel. The
 * rematch handlers then pass cancel, accept or decline to the panel's PanelResultsMenuScript when
 * it has one. Nothing happens while m_resultsPanel is unset.
 */
using UnityEngine;

public class TurnResultsBackOn : MonoBehaviour
{
public GameObject m_resultsPanel;

	private void OkOnMedalPopup()
	{
		if(m_resultsPanel != null)
		{
			m_resultsPanel.SetActive(true);
		}
	}

	private void CancelMultiplayerRematch()
	{
		if(m_resultsPanel != null)
		{
			m_resultsPanel.SetActive(true);
			// The panel is activated before the script is called.
			PanelResultsMenuScript scr = m_resultsPanel.GetComponent<PanelResultsMenuScript>();
			if( null != scr )
			{
				scr.RecindRematch();
			} 
		}		
	}

	private void AcceptMultiplayerRematch()
	{
		if(m_resultsPanel != null)
		{
			m_resultsPanel.SetActive(true);
			PanelResultsMenuScript scr = m_resultsPanel.GetComponent<PanelResultsMenuScript>();
			if( null != scr )
			{
				scr.AcceptRematch();
			}
		}		
	}

	private void DenyMultiplayerRematch()
	{
		if(m_resultsPanel != null)
		{
			m_resultsPanel.SetActive(true);
			PanelResultsMenuScript scr = m_resultsPanel.GetComponent<PanelResultsMenuScript>();
			if( null != scr )
			{
				scr.DeclineRematch();
			}
		}
	}

}
