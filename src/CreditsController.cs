/*
 * Builds and plays the end credits from the game's credits data. Init creates a title label per
 * section and a name label per entry, anchoring each to the one before it. They form a single
 * chain hanging from the top anchor, with the bottom section anchored to the last name. Update
 * first fades the background in, then scrolls the top section upward until the bottom section
 * rises above y = 0, waits a delay and loads the main menu.
 */
using UnityEngine;

public class CreditsController : MonoBehaviour
{
	public float scrollSpeed;
	public UIFilledSprite background;
	public GameObject bottomSection;
	public GameObject centerSection;
	public GameObject topSection;
	public GameObject topSectionAnchor;
	public GameObject prefabCreditsTitle;
	public GameObject prefabCreditsName;
	
	private GameObject prevTitle;
	private GameObject prevName;
	
	private float alpha;
	private float yPos;
	private float endDelay;
	
	public void Init()
	{
		for ( int i = 0; i < Game.Instance.credits.sections.Count; i++ )
		{
			CreditsSection section = Game.Instance.credits.sections[i];
			
			GameObject label = (GameObject)Instantiate( prefabCreditsTitle );
			label.transform.parent 			= centerSection.transform;
			label.transform.localPosition 	= Vector3.zero;
			label.transform.localScale 		= prefabCreditsTitle.transform.localScale;
			UIAnchor anchor = label.GetComponent<UIAnchor>();
			// The first title hangs from the top anchor. Later titles hang from the last name
			// placed so far, or from the previous title if no names have been placed yet.
			if( i == 0 )
			{
				anchor.widgetContainer = topSectionAnchor.GetComponent<UIWidget>();
			}
			else
			{
				if( prevName != null )
				{
					anchor.widgetContainer = prevName.GetComponent<UIWidget>();
				}
				else
				{
					anchor.widgetContainer = prevTitle.GetComponent<UIWidget>();
				}
			}
			
			UILabel uiLabel = label.GetComponent<UILabel>();
			uiLabel.text = section.title;
			
			// Create a label for all names
			for ( int j = 0; j < section.names.Count; j++ )
			{
				GameObject name = (GameObject)Instantiate( prefabCreditsName );
				name.transform.parent 			= centerSection.transform;
				name.transform.localPosition 	= Vector3.zero;
				name.transform.localScale 		= prefabCreditsName.transform.localScale;
				UIAnchor nameAnchor = name.GetComponent<UIAnchor>();
				if( j == 0)
				{
					nameAnchor.widgetContainer = label.GetComponent<UIWidget>();
				}
				else
				{
					nameAnchor.widgetContainer = prevName.GetComponent<UIWidget>();
				}
				
				uiLabel = name.GetComponent<UILabel>();
				uiLabel.text = section.names[j];
				
				prevName = name;
			}

			prevTitle = label;

			// prevName here is the last name created in any section so far, not necessarily in
			// this one.
			if( i == Game.Instance.credits.sections.Count - 1 )
			{
				UIAnchor anchorBottom = bottomSection.GetComponent<UIAnchor>();
				anchorBottom.widgetContainer = prevName.GetComponent<UIWidget>();
			}
		}
	}
	
	void Start ()
	{
		// The credits start 700 units down and pause for 3 seconds once the bottom passes y = 0.
		yPos = -700;
		endDelay = 3.0f;
		alpha = 0;
	}
	
	void Update ()
	{
		topSection.transform.localPosition = new Vector3( 0, yPos, -1 );
		
		if( alpha != 1 )
		{
			// At 0.5 per second the fade takes 2 seconds. Clamp01 lands exactly on 1, which ends
			// the fade and starts the scroll.
			alpha = Mathf.Clamp01( alpha + Time.deltaTime * 0.5f );
			background.color = new Color( 0, 0, 0, alpha );
		}
		else
		{
			// Check pos of last label
			if( bottomSection.transform.localPosition.y > 0 )
			{
				endDelay -= Time.deltaTime;
				if( endDelay <= 0 )
				{
					Game.Instance.LoadScene( Game.Scene.SCENE_MAIN_MENU );
				}
			}
			else
			{
				yPos += Time.deltaTime * scrollSpeed;	
			}

		}
	}
}
