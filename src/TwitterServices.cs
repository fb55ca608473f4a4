using UnityEngine;

/// <summary>
/// Twitter sharing. There is no Twitter account on this device: posts are not sent, and a post the
/// player asked for tells them they are not signed in.
/// </summary>
public class TwitterServices : MonoBehaviour
{
    public void Post(string whatToPost, bool autoPost)
    {
        DebugOut.LogWarning("Twitter post not sent, not signed in: " + whatToPost);
        // Automatic posts fail silently. Only a post the player asked for brings up the popup.
        if (!autoPost)
        {
            ThrowNotLoggedInError();
        }
    }

    public void PostScreenshot(string message, string imagePath)
    {
        DebugOut.LogWarning("Twitter screenshot not sent, not signed in: " + imagePath);
        // A screenshot post always shows the popup.
        ThrowNotLoggedInError();
    }

    /// <summary>
    /// Throws nothing. It shows an info popup, and does nothing when there is no FrontEndController
    /// or no ConfirmPopup.
    /// </summary>
    private void ThrowNotLoggedInError()
    {
        if (FrontEndController.Instance == null)
        {
            return;
        }

        ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
        if (popup != null)
        {
            popup.ShowInfoPopup("S_ATTENTION", "S_TWITTER_LOGGED_IN", gameObject, string.Empty, "S_OK");
        }
    }
}
