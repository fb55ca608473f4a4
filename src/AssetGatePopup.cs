/*
 * Shows a popup that gates an asset download, with a title, a body and a progress label fed by
 * PackMan. ShowPopup looks up the title and body text in StringDB, stores the target object and
 * confirm message, fills the label and hands the popup to the front end. Update then refreshes the
 * label every frame. Confirm sends the stored message to the target and then dismisses the popup.
 */
using UnityEngine;

public class AssetGatePopup : BasicPopup
{
    public GameObject m_confirmButton;

    public UILabel m_title;
    public UILabel m_body;
    public UILabel m_percentage;
    /// <summary>
    /// Name of the method called on m_target via SendMessage when confirmed; null or empty means
    /// nothing is sent.
    /// </summary>
    protected string m_confirmMessage = null;

    protected PackMan.AssetType m_assetType;

    public void ShowPopup(string title, string body, PackMan.AssetType assetType, GameObject target, string confirmMessage)
    {
        m_target = target;
        m_confirmMessage = confirmMessage;

        m_title.text = StringDB.Get(title);
   
        m_body.text = StringDB.Get(body);
        m_assetType = assetType;
        float downloadedMB = 0.0f;
        float totalNeedMb = 0.0f;
        bool extracting = false;

        // Returns the megabytes downloaded so far, the total needed and whether the data is being
        // unpacked; Update repeats this query and the same label choice every frame.
        PackMan.Instance.DowloadMBForAssetGate(m_assetType, out downloadedMB, out totalNeedMb, out extracting);

        if (extracting)
        {
            m_percentage.text = StringDB.Get("S_UNPACKING");
        }
        else if (downloadedMB == totalNeedMb)
        {
            // Unpacking is tested first, so it wins over this check. Equality is exact, so a total
            // of zero with nothing downloaded also shows as done.
            m_percentage.text = StringDB.Get("S_DONE");
        }
        else
        {
            // F2 gives two decimals, e.g. 12.3456 of 50 MB shows as "12.35/50.00 MB".
            m_percentage.text = downloadedMB.ToString("F2") + "/" + totalNeedMb.ToString("F2") + " MB";
        }

        m_frontEnd.ShowPopup(this);
    }

    void Confirm()
    {
        // With no target or no message nothing is sent, but the popup is still dismissed.
        if (m_target != null && !string.IsNullOrEmpty(m_confirmMessage))
        {
            m_target.SendMessage(m_confirmMessage);
        }

        m_frontEnd.DismissPopup(this);
    }

    void Update()
    {
        float downloadedMB = 0.0f;
        float totalNeedMb = 0.0f;
        bool extracting = false;

        PackMan.Instance.DowloadMBForAssetGate(m_assetType, out downloadedMB, out totalNeedMb, out extracting);

        if (extracting)
        {
            m_percentage.text = StringDB.Get("S_UNPACKING");
        }
        else if (downloadedMB == totalNeedMb)
        {
            m_percentage.text = StringDB.Get("S_DONE");
        }
        else
        {
            m_percentage.text = downloadedMB.ToString("F2") + "/" + totalNeedMb.ToString("F2") + " MB";
        }
    }
}
