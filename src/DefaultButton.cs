/*
 * Button that, at Awake unless m_bDisableAutoSpriteNames is set, fills the MenuButton2 backdrop
 * sprite names with fixed names, lets an override replace the normal sprite and then syncs its
 * children.
 */
using UnityEngine;

public class DefaultButton : MenuButton2 
{
    public bool m_bDisableAutoSpriteNames = false;
    public string m_overrideActiveButtonSprite = string.Empty;

    private void Awake()
    {
        if (m_bDisableAutoSpriteNames == false)
            SetSpritesBasedOnFaction();
    }

    public void SetSpritesBasedOnFaction()
    {
        hoverBackdropSprite = "button_hover";
        lockedBackdropSprite = "button_inactive";
        pushedBackdropSprite = "button_clicked";
        // An empty override means the default sprite is used for the normal state.
        if (m_overrideActiveButtonSprite == string.Empty)
        {
            normalBackdropSprite = "button_active";
        }
        else
        {
            normalBackdropSprite = m_overrideActiveButtonSprite;
        }

        SyncChildren();
    }
}
