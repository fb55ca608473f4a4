/*
 * On start, tweens the object from a y of 4 to its placed position.
 */
using UnityEngine;

public class BuildingTweenMove : MonoBehaviour {

	// Use this for initialization
	void Start () {
        iTween.MoveFrom(this.gameObject, iTween.Hash("y", 4, "easeType", "easeInOutExpo", "loopType", "none", "delay", 0.1));
	}
	
}
