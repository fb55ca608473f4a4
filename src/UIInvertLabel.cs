/*
 * Each frame sets this label's colour to the inverse of another widget's colour, 1 minus each
 * channel plus offset. When ignoreAlpha is set, the label keeps its own alpha.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UILabel))]
public class UIInvertLabel : MonoBehaviour 
{
	public UIWidget inversionOf;
	public bool ignoreAlpha = true;
	public Color offset = Color.black;
	public bool offsetWrap;
	
	private UILabel label;

	void Awake()
	{
		label = GetComponent<UILabel>();
	}
	
	void Update ()
	{
		if( inversionOf == null )
		{
			return;
		}

		Color invertColor = inversionOf.color;

		invertColor.r = 1 - invertColor.r + offset.r;
		invertColor.g = 1 - invertColor.g + offset.g;
		invertColor.b = 1 - invertColor.b + offset.b;

		if (!ignoreAlpha)
		{
			invertColor.a = 1 - invertColor.a + offset.a;
		}
		else
		{
			invertColor.a = label.color.a;
		}

		if (offsetWrap)
		{
			// Wrapping subtracts 1 once from any channel above 1: source red 0.2 with offset 0.5
			// gives 1.3, which becomes 0.3.
			invertColor.r = (invertColor.r > 1) ? invertColor.r - 1 : invertColor.r;
			invertColor.g = (invertColor.g > 1) ? invertColor.g - 1 : invertColor.g;
			invertColor.b = (invertColor.b > 1) ? invertColor.b - 1 : invertColor.b;
			invertColor.a = (invertColor.a > 1) ? invertColor.a - 1 : invertColor.a;
		}

		label.color = invertColor;
	}
}
