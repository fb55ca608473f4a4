/*
 * A popup asking the player to rate the game, shown through the front end and reporting opening
 * and closing to an optional results screen. The rate button opens a fixed review URL, records in
 * preferences that the game was rated and saves them; the back button only dismisses and clears
 * showThisSession.
 */
using UnityEngine;

public class RatingPopup : BasicPopup
{
    public UILabel m_body = null;
	public PanelResultsMenuScript m_resultsScreen = null;
	
	bool showThisSession = true;

	public void ShowIfJustified()
	{
	}
	
	public void ShowTest()
	{
			// Shows the popup unconditionally, then tells the results screen, if one is set, that
			// it is open.
			m_frontEnd.ShowPopup(this);
	        if (m_resultsScreen!= null)
	        {
	            m_resultsScreen.OnShowRatingPopUp();
	        }
		
	}

    protected override void OnBecameActive()
    {
        base.OnBecameActive();

        if (m_body != null)
        {
            m_body.text = StringDB.Get("S_RATE_ME_POPUP");
        }
    }


    void OnRateNowButton()
    {
        string sURL = string.Empty;

        sURL = "http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=APP_STORE_ID&pageNumber=0&sortOrdering=1&type=Purple+Software&mt=8";

        // The rated flag is saved right after opening the URL so it persists even if the app is
        // left at this point.
        Application.OpenURL(sURL);
        //Record the fact that we have rated the game, so we don't prompt again for rating.
        Game.Instance.fileController.preferences.bRatedGame = true;
        Game.Instance.fileController.SaveData();
        
        m_frontEnd.DismissPopup(this);
        if (m_resultsScreen!= null)
        {
            m_resultsScreen.OnCloseRatingPopUp();
        }
    }


    //Button Methods
    public void OnBackButton()
    {
        // Cleared here and not read elsewhere in this class.
        showThisSession = false;
        m_frontEnd.DismissPopup(this);
        if (m_resultsScreen!= null)
        {
            m_resultsScreen.OnCloseRatingPopUp();
        }
    }
}
