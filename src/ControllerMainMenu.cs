/*
 * Registers the main menu controller as a singleton and looks up the InterfaceMainMenu component
 * on the object named "InterfaceMainMenu" in the scene.
 */
using UnityEngine;

public class ControllerMainMenu : MonoBehaviour
{
    private static ControllerMainMenu m_instance;
    
    #region Accessors

    // Access to interfaceController
    public InterfaceMainMenu interfaceController
    {
        get;
        private set;
    }

    #endregion

    #region Singleton
    public static ControllerMainMenu Instance
    {
        get { return m_instance; }
    }
    #endregion

    private void Awake()
    {
        // Without a Game instance nothing is registered, and a duplicate destroys its own
        // GameObject.
        if (Game.Instance == null)
            return;

        if (m_instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        // The interface is looked up before the instance is published, so callers of Instance find
        // interfaceController already set. It stays null if the object is missing.
        ControllerInit();

        m_instance = this;
    }

    private void Start ()
	{
        
    }

    private void Update() { }

	public void ControllerInit()
	{
        // Find the interface controller
        GameObject controller = GameObject.Find("InterfaceMainMenu");
        if (controller != null)
            interfaceController = controller.GetComponent<InterfaceMainMenu>();
        else
            Debug.LogError("Interface object could not be found!");
    }
}
