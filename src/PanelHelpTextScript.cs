using UnityEngine;

public class PanelHelpTextScript : MonoBehaviour {
	
	public UILabel textLabel;
	
	/// <summary>
	/// Replaces the label text; textLabel must be assigned, as it is not null-checked.
	/// </summary>
	public void Activate( string text )
	{
		textLabel.text = text;
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
