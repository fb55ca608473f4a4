/*
 * Drags orbit a preview camera by rotating its parent transform, pitch from vertical motion and
 * yaw from horizontal, with pitch stopped at xMax and xMin. Enabling or disabling the panel
 * switches the camera to match.
 */
using UnityEngine;

public class SkillPreviewPanel : MonoBehaviour
{
	public Transform cameraTransform;
	private Camera cam;
	
	public Vector2 rotationScale = Vector2.one;
	public float xMax = 90;
	public float xMin = -10;
	
	void Awake()
	{
		// Takes the first Camera under the transform, inactive ones included.
		cam = cameraTransform.GetComponentsInChildren<Camera>(true)[0];
	}

	void OnDrag(Vector2 delta)
	{
		Vector3 newRotation = cameraTransform.eulerAngles;
		Vector3 oldRotation = newRotation;
		
		newRotation.x -= delta.y * rotationScale.x;
		newRotation.y += delta.x * rotationScale.y;
		
		if(newRotation.x > xMax && oldRotation.x <= xMax)
		{
			newRotation.x = xMax;
		}
		else if((newRotation.x < (xMin+360) && oldRotation.x >= (xMin+360)) || (newRotation.x < xMin && oldRotation.x >= xMin))
		{
			newRotation.x = xMin;
		}
		
		cameraTransform.eulerAngles = newRotation;
	}
	
	void OnEnable()
	{
		cam.enabled = true;
	}
	
	void OnDisable()
	{
		cam.enabled = false;
	}
}
