/*
 * Debug camera behaviour. While the battlefield's selected object has a name containing
 * "TestUnit", it slows time to a tenth, pulls in behind and below the unit, tilts to 30 degrees,
 * then orbits the unit and widens the view. Otherwise it snaps back to the pose saved in Start,
 * with normal time and a 30 degree view.
 */
using UnityEngine;

public class TestCameraScript : MonoBehaviour
{
    private Camera cameraComponent;
    private Transform originalTransform;

    private Vector3 originalPos;
    private Vector3 originalRot;

    // Use this for initialization
    void Start()
    {
        // This stores a reference to the camera's own Transform, not a copy, so
        // originalTransform.forward below is the current facing.
        originalTransform = this.transform;
        originalPos = this.transform.position;
        originalRot = this.transform.rotation.eulerAngles;
        cameraComponent = this.gameObject.GetComponent<Camera>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (ControllerBattlefield.Instance.selectedObject != null && ControllerBattlefield.Instance.selectedObject.name.Contains("TestUnit"))
        {
            // Time.deltaTime is scaled by timeScale, so every lerp and the 30-degree-per-second
            // orbit below also run at a tenth of real speed.
            Time.timeScale = 0.1f;

            if (this.transform.rotation.eulerAngles.x > 31)
            {
                this.transform.position = Vector3.Lerp(this.transform.position, ControllerBattlefield.Instance.selectedObject.transform.position - 2.5f * originalTransform.forward - new Vector3(0, 1, 0), Time.deltaTime * 3);
                this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(new Vector3(30, 0, 0)), Time.deltaTime * 5);                
            }
            else
            {
                this.transform.position = Vector3.Lerp(this.transform.position, ControllerBattlefield.Instance.selectedObject.transform.position - 2.5f * originalTransform.forward - new Vector3(0, 1, 0), Time.deltaTime * 3);
                this.transform.RotateAround(ControllerBattlefield.Instance.selectedObject.transform.position, new Vector3(0, 1, 0), Time.deltaTime * 30);
            }

            cameraComponent.fieldOfView = Mathf.Lerp(cameraComponent.fieldOfView, 70, Time.deltaTime * 3);
        }
        else
        {
            Time.timeScale = 1f;

            this.transform.position = originalPos;
            this.transform.rotation = Quaternion.Euler(originalRot);
            cameraComponent.fieldOfView = 30;
        }
    }
}
