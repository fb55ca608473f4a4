/*
 * Popup with two layouts: an info layout with a single OK button and a choice layout with confirm
 * and cancel buttons. Each Show method stores the target and message names, switches which buttons
 * are visible, sets their label text on MenuButton2 and asks the front end to show the popup.
 * Confirm and Cancel dismiss the popup first and then send their message to the target with
 * SendMessage. ShowChoicePopup translates title and body before it delegates, while
 * ShowPretranslatedChoicePopup shows them as given.
 */
using UnityEngine;

public class ConfirmPopup : BasicPopup
{
    public GameObject m_okButton;
    public GameObject m_confirmButton;
    public GameObject m_cancelButton;

    public UILabel m_title;
    public UILabel m_body;

    protected string m_confirmMessage = null;
    /// <summary>
    /// Only the choice layout sets this; the info layout leaves the last value in place.
    /// </summary>
    protected string m_cancelMessage = null;

    /// <summary>
    /// Title and body are StringDB keys. The OK label is passed to the button without a StringDB
    /// lookup.
    /// </summary>
    public void ShowInfoPopup(string title, string body, GameObject target, string onConfimMessage, string okButtonText = "S_OK")
    {
        m_target = target;
        m_confirmMessage = onConfimMessage;

        m_title.text = StringDB.Get(title);
        m_body.text = StringDB.Get(body);

        m_okButton.SetActive(true);
        m_confirmButton.SetActive(false);
        m_cancelButton.SetActive(false);

        // A null or empty label, or a button without MenuButton2, leaves the existing label
        // unchanged.
        if (!string.IsNullOrEmpty(okButtonText))
        {
            MenuButton2 okButton = m_okButton.GetComponent<MenuButton2>();
            if (okButton != null)
            {
                okButton.labelText = okButtonText;
                okButton.SyncChildren();
            }
        }

        m_frontEnd.ShowPopup(this);
    }

    public void ShowChoicePopup(string title, string body, GameObject target, string onConfimMessage, string onCancelledMessage)
    {
        // The buttons get the default label strings, because this overload cannot choose them.
        ShowPretranslatedChoicePopup(StringDB.Get(title), StringDB.Get(body), target, onConfimMessage, onCancelledMessage, "S_CONFIRM", "S_CANCEL");
    }

    public void ShowPretranslatedChoicePopup(string title, string body, GameObject target, string onConfimMessage, string onCancelledMessage, string confirmButtonText = "S_CONFIRM", string cancelButtonText = "S_CANCEL")
    {
        // These are shown as they are, with no StringDB lookup.
        m_title.text = title;
        m_body.text = body;

        m_target = target;
        m_confirmMessage = onConfimMessage;
        m_cancelMessage = onCancelledMessage;

        m_okButton.SetActive(false);
        m_confirmButton.SetActive(true);
        m_cancelButton.SetActive(true);

        if (!string.IsNullOrEmpty(confirmButtonText))
        {
            MenuButton2 confirmButton = m_confirmButton.GetComponent<MenuButton2>();
            if (confirmButton != null)
            {
                confirmButton.labelText = confirmButtonText;
                confirmButton.SyncChildren();
            }
        }

        if (!string.IsNullOrEmpty(cancelButtonText))
        {
            MenuButton2 cancelButton = m_cancelButton.GetComponent<MenuButton2>();
            if (cancelButton != null)
            {
                cancelButton.labelText = cancelButtonText;
                cancelButton.SyncChildren();
            }
        }

        m_frontEnd.ShowPopup(this);
    }

    private void Confirm()
    {
        // Dismissing before sending lets the receiver open another popup, including this one,
        // without it being closed straight afterwards.
        m_frontEnd.DismissPopup(this);

        if (m_target != null && !string.IsNullOrEmpty(m_confirmMessage))
        {
            m_target.SendMessage(m_confirmMessage);
        }
    }

    private void Cancel()
    {
        // Same order as Confirm. A missing target or an empty cancel message just closes the
        // popup.
        m_frontEnd.DismissPopup(this);

        if (m_target != null && !string.IsNullOrEmpty(m_cancelMessage))
        {
            m_target.SendMessage(m_cancelMessage);
        }
    }
}
