/*
 * Each frame, copies the world x, y and z of targetX, targetY and targetZ onto this transform,
 * leaving unchanged any axis whose target is null.
 */
using UnityEngine;

/// <summary>
/// Copys the position of the supplied transforms
/// </summary>
[ExecuteInEditMode]
public class UIPositionOn: MonoBehaviour
{
	public Transform targetX;
	public Transform targetY;
	public Transform targetZ;
	public Vector3 offset;
	
	void Update()
	{
		if (targetX == null && targetY == null && targetZ == null)
		{
			return;
		}
		Vector3 pos = transform.position;
		if (targetX != null)
		{
			pos.x = targetX.position.x;
		}
		if (targetY != null)
		{
			pos.y = targetY.position.y;
		}
		if (targetZ != null)
		{
			pos.z = targetZ.position.z;
		}
		transform.position = pos;
	}
}
