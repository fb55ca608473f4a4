using UnityEngine;

public class SlowMotionObject : MonoBehaviour {
	
	protected float slowMotion;
	// Use this for initialization
	protected virtual void Start () {
		slowMotion = 1.0f;
	}
	
	// Update is called once per frame
	protected virtual void Update () {
	
	}
	
	/// <summary>
	/// Stored clamped to 0..1. Subclasses read slowMotion, where 1 means normal speed.
	/// </summary>
	public void SetSlowMotion(float val)
	{
		slowMotion = Mathf.Clamp01(val);
	}
}
