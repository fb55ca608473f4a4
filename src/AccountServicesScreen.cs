/*
 * Runs a step-by-step account flow. If server comms already holds a login email, it first tries a
 * login with no input; otherwise it shows email entry. A confirmed email is checked with
 * UserAlreadyExists: a known email leads to the password panel, and an unknown one leads to
 * username creation. Registration and password login both hand the email and hashed password to
 * server comms. On success each saves data and loads the multiplayer menus scene. The three panel
 * roots are switched on and off as the flow moves, and m_email and m_hashedPassword carry state
 * between the steps and the server callbacks.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class AccountServicesScreen : BasicScreen 
{
    public UILabel m_emailLabel;
    public UILabel m_usernameLabel;
    public GameObject m_usernameTakenLabel;
    public UILabel m_passwordLabel;

    public GameObject m_emailEntryRoot;
    public GameObject m_userNameCreationRoot;
    public GameObject m_passwordEntryRoot;
    
    /// <summary>
    /// m_email is set only in EmailSubmit, and every later request (exists check, register, reset,
    /// login) reads it from here.
    /// </summary>
    string m_email = string.Empty;
    string m_username = string.Empty;
    string m_hashedPassword;
    
    protected override void OnBecameActive()
    {
        m_userNameCreationRoot.SetActive(false);
        m_passwordEntryRoot.SetActive(false);
        m_usernameTakenLabel.SetActive(false);
        // A stored login email means credentials were saved before, so login is tried without
        // showing any entry panel; on failure UnableToLoginPopupDismissed reveals email entry.
        if (string.IsNullOrEmpty(NetworkController.SERVERCOMMS.m_loginEmail))
        {
            m_emailEntryRoot.SetActive(true);
        }
        else
        {
			m_emailEntryRoot.SetActive(false);
            ShowLoading();
			NetworkController.SERVERCOMMS.Login(new ServerComms.UserQueryFinished(InitialLoginAttemptServerResponse));
        }
    }
    
    void InitialLoginAttemptServerResponse(bool result)
    {
        HideLoading();
        if(result)
		{
            Game.Instance.LoadScene(Game.Scene.SCENE_MULTIPLAYER_MENUS);
        }
        else
        {
            // The popup is given this object and the method name "UnableToLoginPopupDismissed" as
            // a string, so that method's name must stay in step with this argument.
            ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
            popup.ShowInfoPopup("S_ATTENTION", "S_UNABLE_LOGIN", this.gameObject, "UnableToLoginPopupDismissed", "S_OK");
        }
    }
    
    void UnableToLoginPopupDismissed()
    {
        m_emailEntryRoot.SetActive(true);
    }
    
	//  email entry
	
	void ConfirmEmail()
	{
		EmailSubmit(m_emailLabel.text);
	}
    
    void EmailSubmit(string email)
    {
        // Accepts at most 254 characters and requires an '@'; nothing else about the address is
        // checked.
        if(email.Length > 254 || email.Contains("@") == false)
        {
            ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
            popup.ShowInfoPopup("S_ATTENTION", "S_INVALID_EMAIL", this.gameObject, string.Empty, "S_OK");
        }
        else
        {
            // Stored before the user confirms, so cancelling still leaves this value, and the next
            // EmailSubmit overwrites it.
            m_email = email;
            ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
            popup.ShowPretranslatedChoicePopup(StringDB.Get("S_ATTENTION"), StringDB.Get("S_EMAIL_CONFIRM")+email, this.gameObject, "EmailComfirm", string.Empty, "S_CONFIRM", "S_CANCEL");
        }
    }
    
    /// <summary>
    /// Reached through the choice popup by the name "EmailComfirm" given in EmailSubmit, spelling
    /// included.
    /// </summary>
    void EmailComfirm()
    {
        NetworkController.SERVERCOMMS.UserAlreadyExists(m_email, new ServerComms.UserQueryFinished(ProcessServerResult));
        ShowLoading();
    }
    
    void ProcessServerResult(bool result)
    {
        HideLoading();
        m_emailEntryRoot.SetActive(false);
        // True from UserAlreadyExists means the account exists, so the user logs in; false means a
        // new account, so a username is requested.
        if(result)
        {
            m_passwordEntryRoot.SetActive(true);
        }
        else
        {
            m_userNameCreationRoot.SetActive(true);
        }
    }
    
    //  createAccount
    void NameCreationBack()
    {
        m_userNameCreationRoot.SetActive(false);
        m_emailEntryRoot.SetActive(true);
    }
    
    void ConfirmUsername()
	{
		UsernameSubmit(m_usernameLabel.text);
	}
    
    void UsernameSubmit(string username)
    {
        // Length must be 3 to 30 inclusive; "abc" passes, "ab" does not.
        if(username.Length < 3 || username.Length > 30)
        {
            ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
            popup.ShowInfoPopup("S_ATTENTION", "S_INVALID_USERNAME", this.gameObject, string.Empty, "S_OK");
        }
        else
        {
            // The user never types a password on this path: the hash comes from a fresh GUID in
            // final builds, or from a fixed word otherwise, and is kept in m_hashedPassword for
            // the register call.
            if(Versions.finalBuild)
            {
                m_hashedPassword = HashPassword(System.Guid.NewGuid().ToString());
            }
            else
            {
                m_hashedPassword = HashPassword("password");
            }
            m_username = username;
            NetworkController.SERVERCOMMS.Register(m_email, m_hashedPassword, m_username,new ServerComms.UserQueryFinished(ProcessUserNameServerResult));
            ShowLoading();
        }
    }
    
    void ProcessUserNameServerResult(bool result)
    {
        HideLoading();
        if(result)
        {
            m_usernameTakenLabel.SetActive(false);
            // The credentials are stored with server comms only after the server accepts the
            // registration, and before the data save and scene load.
            NetworkController.SERVERCOMMS.SetUserLoginData(m_email,m_hashedPassword);
			Game.Instance.fileController.TouchPrefs();
			Game.Instance.fileController.SaveData();
            Game.Instance.LoadScene(Game.Scene.SCENE_MULTIPLAYER_MENUS);
        }
        else
        {
            m_usernameTakenLabel.SetActive(true);
        }
    }
    
	//   password
    void PasswordEntryBack()
    {
        m_passwordEntryRoot.SetActive(false);
        m_emailEntryRoot.SetActive(true);
    }
    
    void ForgottenPassword()
    {
        // Uses the email confirmed earlier; this panel is only shown after ProcessServerResult, so
        // m_email is set.
        NetworkController.SERVERCOMMS.PasswordReset(m_email, new ServerComms.UserQueryFinished(ForgettenPasswordServerResponse));
    }
    
    void ForgettenPasswordServerResponse(bool result)
    {
        if(result)
        {
            ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
            popup.ShowInfoPopup("S_ATTENTION", "S_RESET_PASSWORD_CONFIRMATION", this.gameObject, string.Empty, "S_OK");
        }
        else
        {
            ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
            popup.ShowInfoPopup("S_ATTENTION", "S_NO_SERVER", this.gameObject, string.Empty, "S_OK");
        }
    }
    
    void ConfirmPassword()
	{
		PasswordSubmit(m_passwordLabel.text);
	}
    
    void PasswordSubmit(string password)
    {
        // Only a minimum length of 8 characters is checked.
        if(password.Length < 8)
        {
            ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
            popup.ShowInfoPopup("S_ATTENTION", "S_SHORT_PASSWORD", this.gameObject, string.Empty, "S_OK");
        }
        else
        {
            m_hashedPassword = HashPassword(password);
            // Login takes only a callback, so the credentials must be stored with server comms
            // before it is called.
            NetworkController.SERVERCOMMS.SetUserLoginData(m_email,m_hashedPassword);
            NetworkController.SERVERCOMMS.Login(new ServerComms.UserQueryFinished(PasswordServerResponse));
            ShowLoading();
        }
    }
    
    void PasswordServerResponse(bool result)
    {
        HideLoading();
        if(result)
        {
            Game.Instance.fileController.TouchPrefs();
			Game.Instance.fileController.SaveData();
            Game.Instance.LoadScene(Game.Scene.SCENE_MULTIPLAYER_MENUS);
        }
        else
        {
            ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
            popup.ShowInfoPopup("S_ATTENTION", "S_WRONG_PASSWORD", this.gameObject, string.Empty, "S_OK");
        }
    }
    
    //  loading
    void ShowLoading()
    {
        
    }
    
    void HideLoading()
    {
        
    }
    
    //  utils
    string HashPassword(string password)
    {
        // The salt is appended after the password before hashing, so "abc" is hashed as "abc"
        // followed by the salt text.
        string salt = "PASSWORD_SALT_PLACEHOLDER";
        string saltedPassword = password+salt;
        
        SHA512 sha = new SHA512Managed();

        byte[] data = System.Text.Encoding.Default.GetBytes(saltedPassword);
        byte[] result = sha.ComputeHash(data);
        
        string finalPass = string.Empty;
        for(int i=0;i<result.Length;i++)
        {
            // Each byte becomes uppercase hex with no zero padding: 0xAB gives "AB" but 0x0A gives
            // "A", so the result's length varies between 64 and 128 characters.
            finalPass += result[i].ToString("X");
        }
        return finalPass;
    }
}
