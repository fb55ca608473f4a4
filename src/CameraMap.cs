/*
 * Frames a set of map locations inside a clipped NGUI panel by moving, scaling and re-clipping
 * that panel. Start caches the map's local scale and the panel's clip size. SetTarget averages the
 * locations, picks a zoom that fits their spread, turns the centre into a clamped panel offset and
 * then calls Update. Update applies the position, scale and counter-shifted clip in one step. The
 * panel position and clip captured by SetTarget are the base that Update offsets from, and
 * RemoveTarget stops Update from applying anything.
 */
using UnityEngine;

public class CameraMap : MonoBehaviour
{
	// PRIVATE MEMBER VARIABLES ////////////////////////////////////////////////
	
	private const float MAX_TARGET_SCALE = 1.0f;
	/// <summary>
	/// Bounds for the zoom from GetTargetScale: a wide spread cannot push the scale below 0.5, and
	/// a tight cluster cannot push it above 1.
	/// </summary>
	private const float MIN_TARGET_SCALE = 0.5f;
	
	/// <summary>
	/// The panel position and clip range are captured when SetTarget runs, and Update offsets from
	/// these rather than from the live panel values.
	/// </summary>
	private Vector2 m_startPos;
	private Vector4 startClipData;
	private Vector2 m_offsetPos;
	private float m_offsetScale;
	private float m_targetScale;
	private Vector2 dimensions;
	private Vector2 m_srcScale;
	private Vector2 m_viewport;
	private Vector2 limitBottomLeft;
	private Vector2 limitTopRight;
	
	private bool m_bHasTarget;
	private Vector2 m_targetLocation;
	
	
	// PUBLIC MEMBER VARIABLES /////////////////////////////////////////////////
	public Transform m_topLeft;
	public float smooth = 3.0f;
	
	// PRIVATE MEMBER FUNCTIONS ////////////////////////////////////////////////

	void OnDrag(Vector2 delta)
	{
	}
	
	void Start() 
	{
		m_bHasTarget = false;
		// Grab original scale of map to its centre point
		m_srcScale.x = ControllerCampaign.Instance.interfaceCampaign.map.transform.localScale.x;
		m_srcScale.y = ControllerCampaign.Instance.interfaceCampaign.map.transform.localScale.y;
		
		m_viewport.x = ControllerCampaign.Instance.interfaceCampaign.panelMap.clipRange.z;
		m_viewport.y = ControllerCampaign.Instance.interfaceCampaign.panelMap.clipRange.w;
		
		
	}
	
	void Update() 
	{
		// The 0.1 position and 0.01 scale thresholds detect a target that has not been applied
		// yet. Once it is applied, the offset equals the target and later frames do nothing until
		// SetTarget resets the offset to zero.
		if(Vector2.Distance(m_offsetPos, m_targetLocation) > 0.1f || Mathf.Abs(m_targetScale - m_offsetScale) > 0.01f)
		{
			if (m_bHasTarget)
			{
				m_offsetPos = m_targetLocation;
				m_offsetScale = m_targetScale;

				Vector3 targetPosition = new Vector3(m_startPos.x + m_offsetPos.x, m_startPos.y + m_offsetPos.y);
				ControllerCampaign.Instance.interfaceCampaign.panelMap.transform.localPosition = targetPosition;
		
				// Scale is written to all three axes from m_offsetScale. After that, the clip
				// centre moves by the negative offset, so the clip window, which is in panel-local
				// space, stays put on screen while the content moves.
				Vector3 targetScale = ControllerCampaign.Instance.interfaceCampaign.panelMap.transform.localScale;
				targetScale.x = m_offsetScale;
				targetScale.y = m_offsetScale;
				targetScale.z = m_offsetScale;
				ControllerCampaign.Instance.interfaceCampaign.panelMap.transform.localScale =  targetScale;
				
				// Target full clip
				ControllerCampaign.Instance.interfaceCampaign.panelMap.clipRange = new Vector4(startClipData.x - m_offsetPos.x, 
																				startClipData.y - m_offsetPos.y,
																				startClipData.z, 
																				startClipData.w);
			}
		}
	}
	
	float GetTargetScale(Vector2[] newLocations, Vector2 centre)
	{
		float maxDist_Y = 0;
		float maxDist_X = 0;
		float cameraScale = MAX_TARGET_SCALE;
		
		for (int i=0; i<newLocations.Length; i++)
		{
			float dist_x = Mathf.Abs(newLocations[i].x - centre.x) * m_srcScale.x;
			float dist_y = Mathf.Abs(newLocations[i].y - centre.y) * m_srcScale.y;
			maxDist_X = Mathf.Max(maxDist_X, dist_x);
			maxDist_Y = Mathf.Max(maxDist_Y, dist_y);
		}
		
		// Each axis fits twice the farthest distance from the centre into the viewport. With a
		// viewport width of 800 and a farthest location 600 units out, the scale is 800/1200 ≈
		// 0.67, and times 0.85 that is ≈ 0.57. An axis with zero spread is skipped, so a single
		// location or an empty array gives 0.85.
		if (maxDist_X > 0)
		{
			float newCameraScale_X = (m_viewport.x / (maxDist_X * 2));
			cameraScale = newCameraScale_X;
		}
		
		if (maxDist_Y > 0) 
		{
			float newCameraScale_Y = (m_viewport.y / (maxDist_Y * 2));
			cameraScale = Mathf.Min(cameraScale, newCameraScale_Y);
		}
		
		// Add slight boundary
		cameraScale *= 0.85f;
		
		// Clamp
		return Mathf.Clamp(cameraScale, MIN_TARGET_SCALE, MAX_TARGET_SCALE);
	}
	
	Vector2 GetCentrePoint(Vector2[] newLocations)
	{
		Vector2 centre = Vector2.zero;
		foreach(Vector2 thisPos in newLocations)
		{
			centre += thisPos;
		}
	
		// With an empty array the divisor is infinite and the components become NaN, so at least
		// one location is needed.
		centre *= (1.0f/newLocations.Length);
		
		return centre;
	}
	
	// PUBLIC INTERFACE ////////////////////////////////////////////////////////
	
	public void SetTarget(Vector2[] newLocations) 
	{
		Vector3 centre = GetCentrePoint(newLocations);
		startClipData = ControllerCampaign.Instance.interfaceCampaign.panelMap.clipRange;
		m_targetScale = GetTargetScale(newLocations, centre);
		m_startPos = ControllerCampaign.Instance.interfaceCampaign.panelMap.transform.localPosition;
		Vector2 startPos2 = new Vector2(-startClipData.x, -startClipData.y);
	
		dimensions = new Vector2(m_srcScale.x * 0.5f, m_srcScale.y * 0.5f);
		// Calculate destination position after aspect ratio corrections
		Vector2 destPos = centre;
		// A centre of 0.5 maps to offset 0. With a map scale of 1000, centre.x 0.75 gives -(750 -
		// 500) = -250, which shifts the panel left to bring that point towards the middle.
		destPos = new Vector2(-(centre.x * m_srcScale.x - m_srcScale.x*0.5f), -(centre.y * m_srcScale.y - m_srcScale.y*0.5f));
		// The clamp limit is half the amount by which the zoomed map overhangs the viewport,
		// divided by the zoom. At scale 1, with a map width of 1000 and a viewport of 800, the
		// limit is ±100, so -250 becomes -100. A map no wider than the viewport gives 0, which
		// keeps it centred on that axis.
		float newWidth = m_srcScale.x * m_targetScale;
		float newHeight = m_srcScale.y * m_targetScale;
		
		// Want new width and new height in number of pixels
		Vector2 limitPos = new Vector2(Mathf.Max((newWidth - m_viewport.x) * 0.5f, 0.0f), Mathf.Max((newHeight - m_viewport.y) * 0.5f, 0.0f));
		limitPos *= 1.0f / m_targetScale;
		
		destPos.x = Mathf.Clamp(destPos.x, -limitPos.x, limitPos.x);
		destPos.y = Mathf.Clamp(destPos.y, -limitPos.y, limitPos.y);
		
		m_offsetPos = Vector2.zero;
		
		// This must be set before the Update calls below, which skip all work while it is false.
		// Update then applies the new position, scale and clip before this method returns.
		m_bHasTarget = true;
		
		// The target is stored relative to the captured clip: destPos plus the starting clip
		// centre, because Update subtracts the offset from that clip centre.
		m_targetLocation = destPos - startPos2;
		
		// Fast track
		Update();
		Update();
	}
	
	public void RemoveTarget()
	{
		m_bHasTarget = false;
	}
}
