/*
 * Every frame, including in the editor, takes the largest scaled size among the labels, adds
 * padding on each side and clamps each axis to optional bounds. When that size differs from the
 * last one applied, it rescales each background sprite so its scaled size matches. lastSize skips
 * rescaling while nothing changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UILabelBackground : MonoBehaviour 
{
	public UILabel[] label;
	
	public UISlicedSprite[] backgrounds;
	
	public Vector2 minSize;
	public Vector2 maxSize;
	public Vector2 padding;
	
	private Vector2 lastSize = new Vector2(-1,-1);
	
	void Update ()
	{
		if( label == null || backgrounds == null )
		{
			return;
		}
		
		// With no non-null labels, each axis stays -1 before padding.
		Vector2 newSize = new Vector2(-1,-1);
		for( int i=0; i < label.Length; ++i )
		{
			if( label[i] == null )
				continue;
			
			Vector2 localSize = label[i].relativeSize;
			localSize.x *= label[i].cachedTransform.localScale.x;
			localSize.y *= label[i].cachedTransform.localScale.y;
			if( localSize.x > newSize.x )
			{
				newSize.x = localSize.x;	
			}
			
			if( localSize.y > newSize.y )
			{
				newSize.y = localSize.y;	
			}
		}
		
		
		newSize += padding*2;
		
		
		// A bound of zero or less is ignored.
		if( maxSize.x > 0 && newSize.x > maxSize.x )
		{
			newSize.x = maxSize.x;	
		}
		else if( minSize.x > 0 && newSize.x < minSize.x )
		{
			newSize.x = minSize.x;	
		}
		
		
		if( maxSize.y > 0 && newSize.y > maxSize.y )
		{
			newSize.y = maxSize.y;	
		}
		else if( minSize.y > 0 && newSize.y < minSize.y )
		{
			newSize.y = minSize.y;	
		}
		
		
		if( newSize != lastSize ) 
		{
			lastSize = newSize;
			
			foreach( UISlicedSprite bg in backgrounds )
			{
				if( bg == null )
					continue;
				
				Transform t = bg.cachedTransform;
				
				Vector3 scale = t.localScale;
				
				Vector2 rSize = bg.relativeSize;
				rSize.x *= scale.x;
				rSize.y *= scale.y;
				
				// Example: relativeSize 1, scale 50, newSize 100 gives 50 * (100 / 50) = 100.
				scale.x = (rSize.x > 0) ? scale.x * (newSize.x / rSize.x) : 1;
				scale.y = (rSize.y > 0) ? scale.y * (newSize.y / rSize.y) : 1;
				
				t.localScale = scale;
			}
		}
	}
}
