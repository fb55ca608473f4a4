/*
 * Map button for one level. Init stores the level and renames the object to its ID, Start picks
 * the background sprite from the level type and whether it is a main mission, and checking the
 * button makes the campaign controller select that level. Init must run before Start.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour 
{
	private Level levelRef;
	
	public UISlicedSprite backgroundImage;
	public UISprite checkmarkImage;
	
	int glowDir;
	
	float glowScale;
	float minGlowScale;
	float maxGlowScale;
	
	void Start()
	{
	
		if(levelRef.type == Level.LevelType.LEVEL_SKIRMISH)
		{
			if(levelRef.bMainMission)
			{
				backgroundImage.spriteName = "button_skirmish";
			}
			else
				backgroundImage.spriteName = "button_skirmish_optional";
		}
		else if(levelRef.bMainMission)
		{
			backgroundImage.spriteName = "button_level";
		}	
		else
		{
			backgroundImage.spriteName = "button_level_optional";
		}
	}
	
	public void Init(Level l)
	{
		levelRef = l;
		name = levelRef.ID;
	}
	
	void Update()
	{
		
	}
	
	public void Select(bool bState)
	{
		if(bState)
		{
			ControllerCampaign.Instance.SelectLevel(levelRef);
		}
	}
	
	public Level level
	{
		get
		{
			return levelRef;
		}
	}
}
