using UnityEngine;

/// <summary>
/// Copys the position of the target bewteen the supplied transforms
/// </summary>
[ExecuteInEditMode]
public class UIPositionBetween: MonoBehaviour
{
	public Transform left;
	public Transform right;
	public Transform top;
	public Transform bottom;
	public Vector2 ratio;
	
	/// <summary>
	/// An axis moves only when both of its ends are set. Ratio 0 sits on left or top, and 1 on
	/// right or bottom. Z is kept.
	/// </summary>
	void Update()
	{
		Vector3 pos = transform.position;
		if (left != null && right != null)
		{
			pos.x = Mathf.Lerp(left.position.x, right.position.x, ratio.x);
		}
		if (top != null && bottom != null)
		{
			pos.y = Mathf.Lerp(top.position.y, bottom.position.y, ratio.y);
		}
		transform.position = pos;
	}
}
