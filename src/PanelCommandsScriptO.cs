/*
 * Holds the building whose command panel is open and, on request, retires it and closes that
 * building's tactics window.
 */
using UnityEngine;

public class PanelCommandsScriptO : MonoBehaviour
{
	private BuildingCommands m_activeBuilding;

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}

	public void Activate(BuildingCommands _activeBuilding)
	{
		m_activeBuilding = _activeBuilding;
	}

	public void RetireBuilding()
	{
		// Does nothing until Activate has stored a building.
		if (m_activeBuilding != null)
		{
			m_activeBuilding.RetireBuilding();
			ControllerBattlefield.Instance.CloseTacticsWindow(m_activeBuilding.gameObject);
		}
	}

	public BuildingCommands building
	{
		get { return m_activeBuilding; }
	}
} // class PanelCommandsScriptO
