/*
 * Positions the battlefield camera for the screen's aspect ratio, and when the active player is on
 * the right side it mirrors the camera across z and turns it 180 degrees about Y. A static
 * reference to it lasts from Start until OnDestroy, and it offers a short iTween shake.
 */
using UnityEngine;
using System.Collections;

public class BattlefieldCameraScript : MonoBehaviour 
{
	public Vector3 widescreenPosition = new Vector3(0.0f, 82.0f , -48.0f);
	public Vector3 zoomedPosition = new Vector3(0.0f, 125.0f , -72.0f);
	public bool m_bDebuggingCameraPos = false;

	private static BattlefieldCameraScript s_instance = null;
	
	void Start() 
	{
		s_instance = this;

		// Vector3.Lerp clamps t to 0..1. An aspect ratio of 1.25 gives t = 0 (zoomedPosition),
		// 1.777 gives t = 1 (widescreenPosition), and 1.5 gives t ≈ 0.47.
		transform.position = Vector3.Lerp(zoomedPosition, widescreenPosition, (Game.Instance.aspectRatio - 1.25f) / 0.527f);
		
		if(ControllerBattlefield.Instance.activePlayer.battlefieldSide==PlayerData.BATTLEFIELD_SIDE.SIDE_RIGHT)
		{
			Vector3	pos = transform.position;
			pos.z = -pos.z;

			transform.position = pos;
			// The quaternion (0,1,0,0) is a 180-degree turn about Y.
			Quaternion rotOffset = new Quaternion(0, 1, 0, 0);

			transform.rotation = rotOffset *transform.rotation;				
		}
	}
	
	public static BattlefieldCameraScript Instance()
	{
		return s_instance;
	}

	void OnDestroy()
	{
		s_instance = null;
	}

	void Update()
	{
		if( m_bDebuggingCameraPos )
		{
			// This path repeats only the lerp, not the right-side mirroring.
			transform.position = Vector3.Lerp(zoomedPosition, widescreenPosition, (Game.Instance.aspectRatio - 1.25f) / 0.527f);
		}
	}


	public void TriggerCameraShake()
	{
		Hashtable args = new Hashtable();
		args.Add("amount", new Vector3(0.2f, 0.0f, 1.0f ));
		args.Add("time", 0.5f);
		// Lets the shake run even when Time.timeScale is slowed or zero.
		args.Add("ignoretimescale", true);
		iTween.ShakePosition(gameObject, args);
	}

}
