/*
 * Each frame it resizes and repositions a panel or widget so that its edges line up with the given
 * side transforms. Because of ExecuteInEditMode it also runs in the editor. A panel takes
 * precedence over a widget, and without either a 1 by 1 size with a centre pivot is assumed. Each
 * frame it works out how far the content extends from its local position to each side, moves the
 * wanted edges into parent space, and derives a scale factor per axis. It then applies the change
 * to the panel clip size, the label line width, or the local scale. Sides with no transform keep
 * their current edge.
 */
using UnityEngine;

//  This allows you to specify a gameobject for each side and will automatically stretch between them.
[ExecuteInEditMode]
public class UIStretchBetween : MonoBehaviour
{
	public Transform left, right, top, bottom;
	public float paddingLeft;
	public float paddingRight;
	public float paddingTop;
	public float paddingBottom;
	public bool centre = true;
	
	private UIWidget widget;
	private UIPanel panel;
	
	void Awake ()
	{
		widget = this.GetComponent<UIWidget>();
		panel = this.GetComponent<UIPanel>();
	}

	void Update ()
	{
		if(left == null && right == null && top == null && bottom == null)
		{
			return;
		}
		
		//  Gather useful information
		Vector2 size = panel ? new Vector2(panel.clipRange.z, panel.clipRange.w) : (widget ? widget.relativeSize : Vector2.one);
		Vector3 scale = transform.localScale;
		
		//  Calculate pivot offset
		Vector2 pivot;
		if(panel)
		{
			// Distance from the left and bottom of the clip region to the local origin: half the
			// size minus the clip centre offset.
			pivot = new Vector2(size.x * 0.5f - panel.clipRange.x, size.y * 0.5f - panel.clipRange.y);
		}
		else
		{
			if(widget)
			{
				pivot = widget.pivotOffset;
				// The widget pivot is flipped and negated so that, after scaling by size, it is
				// measured from the left and bottom edges, just as region.x and region.y are used
				// below.
				pivot.y = 1f - pivot.y;
				pivot.x *= -1;
			}
			else
			{
				pivot = new Vector2(0.5f, 0.5f);
			}
			
			pivot.x *= size.x;
			pivot.y *= size.y;
		}
		
		Vector3 original = transform.localPosition;
		// Extents from the local position to the left, bottom, right and top edges. Example: with
		// a centre pivot and size 100, each is 50.
		Vector4 region = new Vector4(pivot.x, pivot.y, size.x - pivot.x, size.y - pivot.y);
		
		size.x *= scale.x;
		size.y *= scale.y;
		
		region.x *= scale.x;
		region.y *= scale.y;
		region.z *= scale.x;
		region.w *= scale.y;
		
		//  Figure out the new boundaries for the widget
		float ytop = top == null ? 0.0f : top.position.y;
		float xleft = left == null ? 0.0f : left.position.x;
		float ybottom = bottom == null ? 0.0f : bottom.position.y;
		float xright = right == null ? 0.0f : right.position.x;
		
		Vector2 widgetStart = new Vector2(xleft, ybottom);
		Vector2 widgetEnd = new Vector2(xright, ytop);
		
		if(transform.parent != null)
		{
			// The side transforms give world positions, but localPosition is in the parent's
			// space, so the wanted edges are converted to that space first.
			widgetStart = transform.parent.InverseTransformPoint(widgetStart);
			widgetEnd = transform.parent.InverseTransformPoint(widgetEnd);
		}
		
		// With no transform on a side, that edge stays where it is now, so the widget is stretched
		// only along the sides that have a target.
		if(bottom == null)
		{
			widgetStart.y = original.y - region.y;
		}
		else
		{
			widgetStart.y += paddingBottom;
		}
		
		if(left == null)
		{
			widgetStart.x = original.x - region.x;
		}
		else
		{
			widgetStart.x += paddingLeft;
		}
		
		if(top == null)
		{
			widgetEnd.y = original.y + region.w;
		}
		else
		{
			widgetEnd.y -= paddingTop;
		}
		
		if(right == null)
		{
			widgetEnd.x = original.x + region.z;
		}
		else
		{
			widgetEnd.x -= paddingRight;
		}
		
		Vector2 diff = widgetEnd - widgetStart;
		
		// Wanted span divided by current scaled span. Example: a size of 100 at scale 1 with edges
		// wanted at -20 and 180 gives a factor of 2.
		float factorX = diff.x / size.x;
		float factorY = diff.y / size.y;
		
		region.x *= factorX;
		region.y *= factorY;
		region.z *= factorX;
		region.w *= factorY;
		
		// Where the left and bottom edges would fall if the widget were scaled about its current
		// position. Continuing the example: 0 - 100 = -100.
		Vector2 widgetNewStart = (Vector2)original - new Vector2(region.x, region.y);
		Vector2 widgetNewEnd = (Vector2)original + new Vector2(region.z, region.w);
		
		//  Apply the changes
		if(panel == null)
		{
			if(widget is UILabel)
			{
				UILabel widgetLabel = (UILabel)widget;
				// Labels keep their scale; only the line width is stretched, and they move
				// horizontally only.
				widgetLabel.lineWidth = Mathf.FloorToInt(widgetLabel.lineWidth * factorX);
				if(centre)
				{
					transform.localPosition += new Vector3(widgetStart.x - widgetNewStart.x, 0.0f, 0.0f);
				}
			}
			else
			{
				scale.x *= factorX;
				scale.y *= factorY;
				
				transform.localScale = scale;
				if(centre)
				{
					// Shifts so the scaled left and bottom edges land on the wanted ones. Example:
					// -20 - (-100) moves x by 80, giving edges at -20 and 180.
					transform.localPosition += (Vector3)(widgetStart - widgetNewStart);
				}
			}
		}
		else
		{
			Vector4 clipRange = panel.clipRange;
			clipRange.z *= factorX;
			clipRange.w *= factorY;
			
			panel.clipRange = clipRange;
			
			if(centre)
			{
				transform.localPosition += (Vector3)(widgetStart - widgetNewStart);
			}
		}
	}
}
