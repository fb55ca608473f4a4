using UnityEngine;

/// <summary>
/// Carries only a lane reference; it has no per-frame behaviour.
/// </summary>
public class BuildingBannerScript : MonoBehaviour {

    public LaneScript attachedLane;
    
	// Use this for initialization
	void Start () 
    {
	    
	}
	
	// Update is called once per frame
	void Update ()
    {
	}
}
