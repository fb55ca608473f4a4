/*
 * Base class for popups that tie themselves to the front end controller. On Start a popup finds a
 * UICamera among its children, falls back to the FrontEndController singleton and registers with
 * it. On destroy it unregisters. MakeActive toggles the GameObject and runs the activation hooks
 * only when the state really changes.
 */
using UnityEngine;

public class BasicPopup : MonoBehaviour
{
    /// <summary>
    /// Subclasses use this to show and dismiss themselves, so it must be set by Start.
    /// </summary>
    protected FrontEndController m_frontEnd;
    protected GameObject m_target;

    public UIDraggablePanel m_dragPanel;

    public FactionAtlasLoader m_atlasLoader;

    public UICamera InterfaceCamera { get; private set; }

    protected virtual void Start()
    {
        if (InterfaceCamera == null)
        {
            InterfaceCamera = GetComponentInChildren<UICamera>();
        }

        if (InterfaceCamera == null)
        {   // If we don't have one assigned, we might be in a broken prefab!
            DebugOut.LogError(string.Format("Popup ({0}) without a UICamera?", name));
        }

        if (m_frontEnd == null)
        {
            // Only a null value falls back to the singleton; a value set before Start is kept.
            m_frontEnd = FrontEndController.Instance;
        }

        if (m_frontEnd != null)
        {
            m_frontEnd.RegisterPopup(this);
        }
        else
        {
            DebugOut.LogError(string.Format("Popup ({0}) not connected to FrontEnd", name));
        }
    }

    protected virtual void OnDestroy()
    {
        if (m_frontEnd != null)
        {
            m_frontEnd.UnregisterPopup(this);
        }
    }

    public void MakeActive(bool _active)
    {
        // A call that asks for the current state does nothing, so the hooks never run twice in a
        // row.
        if (_active != gameObject.activeSelf)
        {
            gameObject.SetActive(_active);

            if (_active)
            {
                // The hook runs first, and then the faction atlas is refreshed and the drag panel
                // is reset to its start position.
                OnBecameActive();

                if (m_atlasLoader != null)
                {
                    m_atlasLoader.OnChangeFaction();
                }

                if (m_dragPanel != null)
                {
                    m_dragPanel.ResetPosition();
                }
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
}
