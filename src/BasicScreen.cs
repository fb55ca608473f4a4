/*
 * Base class for full screens managed by the front end controller. Start finds a UICamera,
 * registers the screen and, if ActivateOnStart is overridden to true, asks the controller to
 * switch to this screen by its GameObject name. MakeActive toggles the screen and remembers where
 * it was entered from, which OnBackButton uses to navigate back. On destroy the screen unregisters
 * and unloads its own faction atlas loader.
 */
using UnityEngine;

public class BasicScreen : MonoBehaviour
{
    protected FrontEndController m_frontEnd;

    public FactionAtlasLoader m_screenSpecificFactionAtlasLoader;
    
    /// <summary>
    /// Back-navigation target; it can be set ahead of time, or it is filled in on the first
    /// activation.
    /// </summary>
    public BasicScreen m_returnScreen;

    public UICamera InterfaceCamera { get; private set; }

    /// <summary>
    /// Subclasses return true to make ChangeScreen select this screen as soon as it starts.
    /// </summary>
    protected virtual bool ActivateOnStart
    {
        get { return false; }
    }

    protected virtual void Start()
    {
        if (InterfaceCamera == null)
        {
            InterfaceCamera = GetComponentInChildren<UICamera>();
        }

        if (InterfaceCamera == null)
        {   // If we don't have one assigned, we might be in a broken prefab!
            DebugOut.LogError(string.Format("Screen ({0}) without a UICamera?", name));
        }
        
        if (m_frontEnd == null)
        {
            m_frontEnd = FrontEndController.Instance;
        }

        if (m_frontEnd != null)
        {
            m_frontEnd.RegisterScreen(this);
            if (ActivateOnStart)
            {
                m_frontEnd.ChangeScreen(name);
            }
        }
        else
        {
            DebugOut.LogError(string.Format("Screen ({0}) not connected to FrontEnd", name));
        }
    }

    protected virtual void OnDestroy()
    {
        if (m_frontEnd != null)
        {
            m_frontEnd.UnregisterScreen(this);
        }
        
        // Unity's bool conversion is false both for null and for a destroyed loader.
        if(m_screenSpecificFactionAtlasLoader)
        {
            m_screenSpecificFactionAtlasLoader.UnloadAll();
        }
    }

    public void MakeActive(bool _active, BasicScreen previousScreen)
    {
        if (_active != gameObject.activeSelf)
        {
            gameObject.SetActive(_active);

            if (_active)
            {
                // A preset return screen is kept. Otherwise the screen that was left becomes the
                // target, and it stays the target because deactivating does not clear it.
                if (m_returnScreen == null)
                {
                    m_returnScreen = previousScreen;
                }

                OnBecameActive();
            }
            else
            {
                OnBecameInactive();
            }
        }
    }

    protected virtual void OnBecameActive()
    {
    }

    protected virtual void OnBecameInactive()
    {
    }

    public virtual void OnBackButton()
    {
        // With no return screen known, the back button does nothing.
        if (m_returnScreen != null)
        {
            m_frontEnd.ChangeScreen(m_returnScreen.name);
        }
    }

    public virtual void OnFactionChange()
    {
        if (m_screenSpecificFactionAtlasLoader != null)
        {
            m_screenSpecificFactionAtlasLoader.OnChangeFaction();
        }
    }
}
