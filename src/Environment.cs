using UnityEngine;
using System.Collections.Generic; // for lists

public class Environment : MonoBehaviour
{

	private EnvironmentInputListener inputListener = null;
	
	// Use this for initialization
	void Start()
	{
		// The listener is kept so OnDestroy can detach it; it stays null until Start runs.
		inputListener = new EnvironmentInputListener(this);
	} // end Start()
	
	// Update is called once per frame
	void Update ()
	{
	} // end Update()
	
	void OnDestroy()
	{
		// Null when the object is destroyed before Start has run.
		if(inputListener != null)
			inputListener.Detach();
	} // end OnDestroy()
	
	private class EnvironmentInputListener : InputHandlers.InputListener
	{
		Environment environment = null;
		public EnvironmentInputListener(Environment _environment)
		{
			environment = _environment;
		} // end constructor
		
		public override void ClickHandler(object sender, InputHandlers.InputData data)
		{
			// Only a click that hits the environment itself clears the selection, so clicking
			// empty ground drops the selected card and any active command.
			if(data.selectedObject == environment.gameObject) // if this is the selected object
        {
				// deselect any cards, commands
				if(ControllerBattlefield.Instance.selectedCard != null)
				{
					ControllerBattlefield.Instance.DeselectCard();
				} // end if selectedCard != null
				
				if(ControllerBattlefield.Instance.activeCommand != null)
				{
					ControllerBattlefield.Instance.DeselectActiveCommand();
				}
				
			} // end if data.selectedObject == environment.gameObject
		} // end ClickHandler
		
		public override void DragHandler(object sender, InputHandlers.InputData data)
		{
			if(data.selectedObject == environment.gameObject) // if this is the selected object
			{
			} // end if data.selectedObject == environment.gameObject
		} // end DragHandler
		
		public override void DragLayerHandler(object sender, InputHandlers.InputData data)
		{
			// do nothing, this isn't a draggable object
		} // end DragLayerHandler
		
	} // end EnvironmentInputListener class definition
	
	
} // end Environment class definition
