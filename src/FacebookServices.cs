/*
 * Wraps the Facebook SDK to log in, read the player's name and id, check deep links for app
 * request ids, post feed stories and screenshots, and send friend app requests. Callers register
 * result delegates through the setter methods. The SDK's asynchronous callbacks parse the raw
 * result text and pass the values to those delegates. Actions that need a session run as
 * coroutines: they call Login, then poll m_attemptingLogin every two seconds until LoginCallback
 * clears it, then check FB.IsLoggedIn. If there is still no session, several of them show an info
 * popup through ThrowNotLoggedInError.
 */
using UnityEngine;
using System.Collections;
using Facebook;

public class FacebookServices : MonoBehaviour
{
	public string FriendSelectorTitle = string.Empty;
	/// <summary>
	/// Passed unchanged to FB.AppRequest as the friend selector's filter list, with
	/// FriendSelectorTitle as its title.
	/// </summary>
	public string FriendSelectorFilters = "[\"all\",\"app_users\",\"app_non_users\"]";

	/// <summary>
	/// Set by every login callback, whatever the outcome, and never reset; PostInternal reads it so
	/// an autoPost does not start a second login.
	/// </summary>
	private bool m_attemptedLogin = false;
	/// <summary>
	/// True from Login until LoginCallback finishes; each waiting coroutine keeps polling for as
	/// long as it stays true.
	/// </summary>
	private bool m_attemptingLogin = false;
	private OnlineServices.InvitesCheckedDelegate m_invitedCheckedDelegate;
	private OnlineServices.InvitationSentDelegate m_inviteSentDelegate;

	private OnlineServices.UserDetailsRetrievedDelegate m_userNameRetrievedDelegate;

	private void Awake()
	{
		// When init completes, OnInitComplete fetches the deep link and name only for delegates
		// that were already registered by then.
		FB.Init( OnInitComplete );
	}

	private void OnInitComplete()
	{
        UnityEngine.Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
		if( FB.IsLoggedIn )
		{
			if( m_invitedCheckedDelegate != null )
			{
				FB.GetDeepLink( GetDeepLinkCallback );
			}

			if( m_userNameRetrievedDelegate != null )
			{
				 FB.API( "me?fields=name", HttpMethod.GET, GetNameCallback );
			}
		}
	}

	public void Login( string loginParams = "" )
	{
		m_attemptingLogin = true;
		// loginParams is the permission scope; PostInternal passes "publish_actions" for autoPost.
		FB.Login( loginParams, LoginCallback );
	}

	private void LoginCallback( FBResult result )
	{
		m_attemptedLogin = true;
		if( result.Error != null )
		{
			DebugOut.LogWarning( "Facebook login failed: " + result.Error );
		}
		else if( !FB.IsLoggedIn )
		{
			DebugOut.LogWarning( "Facebook login finished but user is not logged in - probably user cancelled" );
		}
		else
		{
			if( m_invitedCheckedDelegate != null )
			{
				FB.GetDeepLink( GetDeepLinkCallback );
			}

			// The name is requested on every successful login, even with no name delegate;
			// GetNameCallback then only logs the text.
			FB.API( "me?fields=name", HttpMethod.GET, GetNameCallback );
		}
		// Cleared last, so a waiting coroutine that resumes sees the final FB.IsLoggedIn state.
		m_attemptingLogin = false;
	}

	private void GetNameCallback( FBResult result )
	{
		DebugOut.Log( "GetNameCallback: " + result.Text );
		if( result.Error != null )
		{
			DebugOut.LogWarning( "Facebook get user name failed: " + result.Error );
		}

		if( m_userNameRetrievedDelegate != null )
		{
			// Strips quotes and braces, then splits on commas. For example {"name":"Test
			// User","id":"123"} becomes the pieces name:Test User and id:123, which give name
			// "Test User" and ID 123. A field that is absent leaves name empty or ID at -1.
			string parsedString = result.Text.Replace( "\"", string.Empty ).Replace( "{", string.Empty ).Replace( "}", string.Empty );
			string[] splitString = parsedString.Split( ',' );
			string name = string.Empty;
			long ID = -1;
			foreach( string nameValue in splitString )
			{
				if( nameValue.Contains( "name" ) )
				{
					name = nameValue.Split( ':' )[ 1 ];
				}
				else if( nameValue.Contains( "id" ) )
				{
					ID = long.Parse( nameValue.Split( ':' )[ 1 ] );
				}
			}
			m_userNameRetrievedDelegate.Invoke( ID, name );
		}
	}
	
	/// <summary>
	/// With no session and no forceLgin, the invite delegate is told at once that there are no
	/// invites, and no login prompt appears.
	/// </summary>
	public void CheckForInvites( bool forceLgin )
	{
		if( !FB.IsLoggedIn && !forceLgin )
		{
			GetDeepLinkCallback( null );
		}
		else
		{
			StartCoroutine( CheckForInvitesInternal() );
		}
	}

	private IEnumerator CheckForInvitesInternal()
	{
		if( !FB.IsLoggedIn )
		{
			Login();
			while( m_attemptingLogin )
			{
				// Polling in two-second steps means the action resumes up to two seconds after
				// login completes.
				yield return new WaitForSeconds( 2.0f );
			}
		}

		if( FB.IsLoggedIn )
		{
			FB.GetDeepLink( GetDeepLinkCallback );
		}
		else
		{
			// Still reports null after the popup, so the invite delegate always gets an answer.
			ThrowNotLoggedInError();
			GetDeepLinkCallback( null );
		}
	}
	
	public void SetInvitesCheckedDelegate( OnlineServices.InvitesCheckedDelegate inviteDelegate )
	{
		m_invitedCheckedDelegate = inviteDelegate;

		// Registering while logged in fetches the deep link at once; otherwise OnInitComplete or
		// LoginCallback fetch it later.
		if( FB.IsLoggedIn )
		{
			FB.GetDeepLink( GetDeepLinkCallback );
		}
	}

	public void SetUserNameRetrievedDelegate( OnlineServices.UserDetailsRetrievedDelegate userNameRetrievedDelegate )
	{
		m_userNameRetrievedDelegate = userNameRetrievedDelegate;
	}

	public void Post( string whatToPost, bool autoPost )
	{
		StartCoroutine( PostInternal( whatToPost, autoPost ) );
	}

	private IEnumerator PostInternal( string whatToPost, bool autoPost )
	{
		if( !FB.IsLoggedIn )
		{
			// Without autoPost, a login is always attempted. With autoPost, only the first attempt
			// ever made logs in, and it asks for publish_actions.
			if( !m_attemptedLogin || !autoPost )
			{
				if( autoPost )
				{
					Login( "publish_actions" );
				}
				else
				{
					Login();
				}
				while( m_attemptingLogin )
				{
					yield return new WaitForSeconds( 2.0f );
				}
			}
		}

		// With autoPost, the feed call is made without checking the login state; without it, a
		// missing session shows the popup instead.
		if( autoPost )
		{
			FB.Feed( string.Empty, string.Empty, string.Empty, string.Empty, whatToPost, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty );
		}
		else
		{
			if( FB.IsLoggedIn )
			{
				FB.Feed( string.Empty, string.Empty, string.Empty, string.Empty, whatToPost, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty );
			}
			else
			{
				ThrowNotLoggedInError();
			}
		}
	}

	public void PostScreenshot( string message, byte[] image )
	{
		StartCoroutine( PostScreenshotInternal( message, image ) );
	}

	private IEnumerator PostScreenshotInternal( string message, byte[] image )
	{
		if( !FB.IsLoggedIn )
		{
			Login();
			while( m_attemptingLogin )
			{
				yield return new WaitForSeconds( 2.0f );
			}
		}

		if( FB.IsLoggedIn )
		{
			WWWForm formData = new WWWForm();
			// The image goes up as a multipart form file field, and the message field is added
			// only when it is non-empty; Callback just logs any error.
			formData.AddBinaryData( "image", image, "Storm of Vengeance.png" );
			if( !string.IsNullOrEmpty( message ) )
			{
				formData.AddField( "message", message );
			}
			
			FB.API( "me/photos", HttpMethod.POST, Callback, formData );
		}
		else
		{
			ThrowNotLoggedInError();
		}
	}

	public void InviteFriends( OnlineServices.InvitationSentDelegate inviteSentDelegate )
	{
		StartCoroutine( InviteFriendsInternal( inviteSentDelegate ) );
	}

	private IEnumerator InviteFriendsInternal( OnlineServices.InvitationSentDelegate inviteSentDelegate )
	{
		if( !FB.IsLoggedIn )
		{
			Login();
			while( m_attemptingLogin )
			{
				yield return new WaitForSeconds( 2.0f );
			}
		}

		if( FB.IsLoggedIn )
		{
			// Stored only once logged in, so SendInvitesCalllback reports to the caller of this
			// request.
			m_inviteSentDelegate = inviteSentDelegate;
			FB.AppRequest( (StringDB.Get( "S_INVITE" ) + StringDB.Get( "S_GAME_TITLE" )), null, FriendSelectorFilters, null, 1, null, FriendSelectorTitle, SendInvitesCalllback );
		}
		else
		{
			ThrowNotLoggedInError();
		}
	}

	private void GetDeepLinkCallback( FBResult result )
	{
		// A null result, as passed by CheckForInvites, and an errored result both fall to the else
		// branch.
		if( result != null && result.Error == null )
		{
			UnityEngine.Debug.Log("GetDeepLinkCallbackv result.Text:"+result.Text);

			string sentStringIndicator = "request_ids=";
			if( result.Text != string.Empty && result.Text.Contains( sentStringIndicator ) )
			{
				int requestIndex = result.Text.IndexOf( sentStringIndicator ) ;
				// For example, text containing request_ids=111%2C222&ref=x is cut down to
				// 111%2C222&ref=x. Removing "2C" and everything from '&' gives 111%222, and
				// splitting on '%' yields ["111","222"]. A double-encoded %252C first becomes %25
				// and is then reduced to % by the replace below.
				string outString = result.Text.Remove( 0, requestIndex + sentStringIndicator.Length );
				outString = outString.Replace( "2C", string.Empty );
				outString = outString.Split( '&' )[ 0 ];
				outString = outString.Replace( "%25", "%" );
				string[] splitString = outString.Split( '%' );
				// Unlike the error branch, this call has no null check, so a delegate must be
				// registered before a successful deep link arrives.
				m_invitedCheckedDelegate( splitString );
			}
			else
			{
				m_invitedCheckedDelegate( null );
			}
		}
		else
		{
			if( result != null )
			{
				DebugOut.LogWarning( "Tried to get Deep Link but errored: " + result.Error );
			}
			
			if( m_invitedCheckedDelegate != null )
			{
				m_invitedCheckedDelegate( null );
			}
		}
	}

	private void SendInvitesCalllback( FBResult result )
	{
		if( result.Error == null )
		{
			if( result.Text != string.Empty && result.Text.Contains( "request" ) )
			{
				// Takes the first comma piece containing "request" and returns the value after its
				// first colon, stripped of quotes and braces: {"request":"999",... reports (true,
				// "999").
				string[] splitString = result.Text.Split( ',' );
				foreach( string str in splitString )
				{
					if( str.Contains( "request" ) )
					{
						string sentTo = str.Split( ':' )[ 1 ].Replace( "\"", string.Empty ).Replace( "}", string.Empty );
						m_inviteSentDelegate( true, sentTo );
						break;
					}
				}
			}
			else
			{
				// A successful result without "request" in it is reported as not sent.
				m_inviteSentDelegate( false, string.Empty );
			}
		}
		else
		{
			m_inviteSentDelegate( false, string.Empty );
			DebugOut.LogWarning( "Tried to get invite friends but errored: " + result.Error );
		}
	}

	private void Callback( FBResult result )
	{
		if( result.Error != null )
		{
			DebugOut.LogWarning( "Facebook action failed with error: " + result.Error );
		}
	}

	private void ThrowNotLoggedInError()
	{
		// Expects FrontEndController to hold a popup named ConfirmPopup; the arguments are string
		// keys and button labels.
		ConfirmPopup popup = ( (ConfirmPopup)( FrontEndController.Instance.FindPopup( "ConfirmPopup" ) ) );
		popup.ShowInfoPopup( "S_ATTENTION", "S_FACEBOOK_LOGGED_IN", gameObject, string.Empty, "S_OK" );
	}
}
