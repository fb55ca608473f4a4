/*
 * Acts as a single persistent hub that forwards social actions to Twitter and Facebook components
 * and achievement and leaderboard calls to SocialProfile. Awake adds the two service components,
 * and Init then hooks the Facebook result callbacks before starting the first invite check.
 * Callers' delegates are held in fields and cleared after firing once, so only the latest caller
 * of each request is notified. Received invites are handed to the network controller and may
 * switch the game to the multiplayer menus.
 */
using UnityEngine;
using System.IO;
using System.Collections;

public class OnlineServices : MonoBehaviour
{
	
	public delegate void CheckForInvitesDelegate();
	public delegate void InvitationSentDelegate(bool successfullySent, string hostName);
	public delegate void InvitesCheckedDelegate(string[] invites);
	public delegate void UserDetailsRetrievedDelegate(long userID, string userName);

	CheckForInvitesDelegate m_checkDelegate = null;
	InvitationSentDelegate m_inviteSentDelegate = null;
	
	TwitterServices m_twitter = null;
	FacebookServices m_faceBook = null;
	
	
	public static OnlineServices Instance{get;private set;}
	
	public int InviteCount{get;private set;}
	
	void Awake()
	{
		// A second copy is destroyed at once, so the first one stays and survives scene loads.
		if (Instance != null)
		{
			DestroyImmediate(this.gameObject);
			return;
		}
		
		Instance = this;
		DontDestroyOnLoad (this);
		
		m_twitter = this.gameObject.AddComponent<TwitterServices>();
		m_faceBook = this.gameObject.AddComponent<FacebookServices>();
	}
	
	public void Init(CheckForInvitesDelegate callback)
	{
		// The callbacks are registered before CheckForInvites so that the first check's result
		// reaches InvitesChecked.
		WaitForMultiplayerGameInvite();
		WaitForUserNameRetrieval();
		CheckForInvites(false, callback);

	}

	public void InviteCountReadFromSave(int count)
	{
		// A negative saved count is ignored and the current value is kept.
		if (count >=0)
		{
			InviteCount = count;
		}
	}
	
	public void AutoPostOnBehalfOfUser(string whatToPost)
	{
		EarnedAchievementProgress(SocialProfile.AchievementID_e.A_GENERAL_ASTRONOMICAN);
		
		m_faceBook.Post(whatToPost,true);
		m_twitter.Post(whatToPost,true);
	}
	
	public void UserComposedPostFacebook()
	{
		EarnedAchievementProgress(SocialProfile.AchievementID_e.A_GENERAL_ASTRONOMICAN);
		m_faceBook.Post(string.Empty, false);
	}

	public void UserComposedPostTwitter()
	{
		// Twitter passes 1.0f, while the other posts use the default of 100.
		EarnedAchievementProgress(SocialProfile.AchievementID_e.A_GENERAL_ASTRONOMICAN, 1.0f);	
		m_twitter.Post(string.Empty, false);
	}
	
	public void PostScreenshot()
	{
		EarnedAchievementProgress(SocialProfile.AchievementID_e.A_GENERAL_ASTRONOMICAN);
		
		string imgName = StringDB.Get("S_GAME_TITLE") +".png";

		string fullpath = Application.persistentDataPath + "/" + imgName;

		// The old file is removed so that the wait loop below cannot pick up a stale screenshot.
		if (File.Exists(fullpath))
		{
			File.Delete(fullpath);
		}

		Application.CaptureScreenshot(imgName);

		StartCoroutine(PostScreenshotWhenWritten(fullpath));

	}

	private IEnumerator PostScreenshotWhenWritten(string fullpath)
	{
		// The capture is written after the frame ends, so the file is polled once per frame until
		// it appears.
		yield return new WaitForEndOfFrame();

		while (!File.Exists(fullpath))
		{
			yield return null;
		}

		m_twitter.PostScreenshot(string.Empty, fullpath);
		
		m_faceBook.PostScreenshot(string.Empty, File.ReadAllBytes(fullpath));
	}

	public void EarnedAchievementProgress(SocialProfile.AchievementID_e achievementId, float progress = 100.0f)
	{
		SocialProfile.Instance.EarnedAchievementProgress(achievementId, progress);
	}

	public void PostToLeaderBoard(SocialProfile.LeaderboardID_e leaderboard, int score)
	{
		SocialProfile.Instance.SubmitLeaderboardScore(leaderboard, score);
	}

	public void ShowLeaderBoard(SocialProfile.LeaderboardID_e leaderboard)
	{
		SocialProfile.Instance.ShowLeaderboard(leaderboard);
	}

	public void InviteFriendToJoinMultiplayerGame(InvitationSentDelegate inviteSentDelegate)
	{
		EarnedAchievementProgress(SocialProfile.AchievementID_e.A_GENERAL_DEEP_STRIKE);

		// Each invite raises the count. For example, 5 becomes 6, which is above 5, so Combat
		// Squad progress is awarded on the sixth invite and on every one after it.
		int tempCounter = ++InviteCount;
		if (tempCounter > 5)
		{
			EarnedAchievementProgress(SocialProfile.AchievementID_e.A_GENERAL_COMBAT_SQUAD);
		}
		
		// Storing the delegate replaces any invite request still pending.
		m_inviteSentDelegate = inviteSentDelegate;
		m_faceBook.InviteFriends(InvitationSentCallback);	
	}
	
	public void CheckForInvites(bool forceLogin, CheckForInvitesDelegate callback)
	{
		m_checkDelegate = callback;
		m_faceBook.CheckForInvites(forceLogin);	
	}
	
	//callback for when invites are checked
	void WaitForMultiplayerGameInvite()
	{
		m_faceBook.SetInvitesCheckedDelegate(InvitesChecked);
	}
	
	void InvitesChecked(string[] invites)
	{
		// A null or empty list skips the network and scene changes, but the check callback still
		// fires.
		if (invites != null && invites.Length > 0)
		{
			NetworkController.Instance.LeaveMultiplayer();
			NetworkController.Instance.SetInvites(invites);

			bool loadScene = true;

			// If the faction select screen is already showing, its friends button is refreshed and
			// the scene is not reloaded.
			if (Game.Instance.currentScene == Game.Scene.SCENE_MULTIPLAYER_MENUS)
			{
				FactionSelectScreen fs = FrontEndController.Instance.CurrentScreen as FactionSelectScreen;
				if (fs != null)
				{
					fs.SyncFreindsButton();
					loadScene = false;
				}
			}

			if (loadScene)
			{
				//Load Multiplayer menu.
				Game.Instance.LoadScene(Game.Scene.SCENE_MULTIPLAYER_MENUS);
			}
		}
		
		// The delegate is cleared after the call, so a later check with no new callback does not
		// fire it again.
		if (m_checkDelegate != null)
		{
			m_checkDelegate();
			m_checkDelegate = null;
		}
	}
	
	void InvitationSentCallback(bool successfullySent, string inviteName)
	{
		//set current invite name.
		if (successfullySent)
		{
			// The network controller only gets an invite name when sending succeeded, but the
			// caller is told in both cases.
			NetworkController.Instance.SetInviteNameForHostingFreindGame(inviteName);
		}
		
		if (m_inviteSentDelegate != null)
		{
			m_inviteSentDelegate(successfullySent,inviteName);
			m_inviteSentDelegate = null;
		}
	}

	public void CancelInvites()
	{

	}
	
	void WaitForUserNameRetrieval()
	{
		m_faceBook.SetUserNameRetrievedDelegate(UserDetailsRetrieved);
	}	
	
	void UserDetailsRetrieved(long userID, string userName)
	{
		NetworkController.SERVERCOMMS.SetFacebookDetails(userID, userName);
	}
		
}
