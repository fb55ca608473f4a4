/*
 * Drives a menu button from Unity's OnHover, OnPress and OnClick messages. Hover and press flags
 * are stored, and SyncState redraws the backdrop sprite and label colour from them; a click
 * forwards functionName by SendMessage. SyncChildren also sets the label through StringDB. Nothing
 * watches locked or the colour and sprite fields, so SyncChildren must be called again after
 * changing them.
 */
using UnityEngine;

/// <summary>
/// Menu button: keeps its label and backdrop sprite in step with its state (normal, hover, pushed, locked)
/// and, when clicked and not locked, sends functionName (with this GameObject) to target.
/// </summary>
public class MenuButton2 : MonoBehaviour
{
    public GameObject target;
    public string functionName = string.Empty;

    public string labelText = string.Empty;
    public Color normalLabelColour = Color.white;
    public Color pushedLabelColour = Color.white;

    public string normalBackdropSprite = string.Empty;
    public string hoverBackdropSprite = string.Empty;
    public string pushedBackdropSprite = string.Empty;
    public string lockedBackdropSprite = string.Empty;

    public bool locked = false;

    /// <summary>
    /// Kept for receivers: the click message passes only this GameObject, so a handler can read a
    /// per-button string back through GetExtraFunctionData.
    /// </summary>
    private string m_extraFunctionData = string.Empty;
    private bool m_bHover = false;
    private bool m_bPushed = false;

    #region Unity

    protected void Start()
    {
        SyncChildren();
    }

    protected void OnHover(bool isOver)
    {
        m_bHover = isOver;
        SyncState();
    }

    protected void OnPress(bool isPressed)
    {
        m_bPushed = isPressed;
        SyncState();
    }

    protected void OnClick()
    {
        if (locked || string.IsNullOrEmpty(functionName))
        {
            return;
        }

        GameObject receiver = (target != null) ? target : gameObject;
        // The receiver is target or, when none is set, this button's own GameObject;
        // DontRequireReceiver means a missing method is ignored without an error.
        receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }

    #endregion

    #region Extra function data

    public void SetExtraFunctionData(string data)
    {
        m_extraFunctionData = data;
    }

    public string GetExtraFunctionData()
    {
        return m_extraFunctionData;
    }

    #endregion

    public void SyncChildren()
    {
        UILabel label = GetComponentInChildren<UILabel>();
        if (label != null && !string.IsNullOrEmpty(labelText))
        {
            label.text = StringDB.Get(labelText);
        }
        SyncState();
    }

    private void SyncState()
    {
        string spriteName = normalBackdropSprite;
        Color labelColour = normalLabelColour;

        // Locked outranks pushed, which outranks hover. A locked button that is being pressed
        // still shows lockedBackdropSprite and keeps normalLabelColour, because only the pushed
        // branch changes the colour.
        if (locked)
        {
            spriteName = lockedBackdropSprite;
        }
        else if (m_bPushed)
        {
            spriteName = pushedBackdropSprite;
            labelColour = pushedLabelColour;
        }
        else if (m_bHover)
        {
            spriteName = hoverBackdropSprite;
        }

        UISprite backdrop = GetComponent<UISprite>();
        if (backdrop == null)
        {
            backdrop = GetComponentInChildren<UISprite>();
        }
        // An empty sprite name for the chosen state leaves the sprite that is currently shown.
        if (backdrop != null && !string.IsNullOrEmpty(spriteName))
        {
            backdrop.spriteName = spriteName;
        }

        UILabel label = GetComponentInChildren<UILabel>();
        if (label != null)
        {
            label.color = labelColour;
        }
    }
}
