/*
 * Marks each build slot on the active player's half of the battlefield, three per lane over five
 * lanes, with a ban sprite when something occupies that lane section and a full circle otherwise.
 * Start creates the markers and places them in screen space; Update rechecks occupancy about four
 * times a second.
 */
using UnityEngine;

public class PanelHelpBuild : MonoBehaviour {
	
	/// <summary>
	/// Indexed [lane, slot]; slot 0 is never filled, only slots 1 to 3.
	/// </summary>
	UISprite[,] sprites;

	/// <summary>
	/// Countdown to the next occupancy check; it starts at 0, so the first Update checks at once.
	/// </summary>
	float m_updateTime;

	// Use this for initialization
	void Start () {
		sprites = new UISprite[5, 4];
		for(int laneIndex = 0; laneIndex < 5; laneIndex++)
		{
			for(int sectionIndex = 1; sectionIndex < 4; sectionIndex++)
			{
				Vector3 vec;

				// On the right side slots are mirrored, for example slot 1 sits over section 6 and
				// slot 3 over section 4.
				if (ControllerBattlefield.Instance.activePlayer.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT)
				{
					vec = Camera.main.WorldToScreenPoint(
						ControllerBattlefield.Instance.lanes[laneIndex].sections[sectionIndex]);
				}
				else
				{
					vec = Camera.main.WorldToScreenPoint(
						ControllerBattlefield.Instance.lanes[laneIndex].sections[7 - sectionIndex]);
				}
				// Depth is dropped and the point divided by the resolution scale, turning screen
				// pixels into the panel's local UI units.
				vec.z = 0.0f;
				vec /= Game.Instance.resolutionScale;

				GameObject newSprite = (GameObject)GameObject.Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabSpriteFieldSlot);
				sprites[laneIndex, sectionIndex] = newSprite.GetComponent<UISprite>();
				
				if(ControllerBattlefield.Instance.lanes[laneIndex].GetSectionObjects(FieldSection(sectionIndex)).Count > 0)
				{
					sprites[laneIndex, sectionIndex].spriteName = "ban";
				}
				else
				{
					sprites[laneIndex, sectionIndex].spriteName = "circular_bar_full";
				}
				sprites[laneIndex, sectionIndex].transform.parent = gameObject.transform;
				sprites[laneIndex, sectionIndex].transform.localScale = new Vector3(100.0f,100.0f,1.0f);
				
				sprites[laneIndex, sectionIndex].transform.localPosition = vec;
			}
		}
	}

	// The lane section a slot stands over: the player's own end is section 0 on the left, 7 on the right.
	private int FieldSection(int sectionIndex)
	{
		return ControllerBattlefield.Instance.activePlayer.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT ? sectionIndex : 7 - sectionIndex;
	}

	void Update () {
		UpdateSprites();
	}

	private void UpdateSprites()
	{
		if (m_updateTime > 0.0f)
		{
			m_updateTime -= Time.deltaTime;
		}
		else
		{
			// The timer is reset before the loops, so a check runs once the countdown drops to
			// zero or below, about every 0.25 seconds.
			m_updateTime = 0.25f;

			for(int laneIndex = 0; laneIndex < 5; laneIndex++)
			{
				for(int sectionIndex = 1; sectionIndex < 4; sectionIndex++)
				{
					if(ControllerBattlefield.Instance.lanes[laneIndex].GetSectionObjects(FieldSection(sectionIndex)).Count > 0)
					{
						sprites[laneIndex, sectionIndex].spriteName = "ban";
					}
					else
					{
						sprites[laneIndex, sectionIndex].spriteName = "circular_bar_full";
					}
				}
			}
		}
	}
	
} // class PanelHelpBuild
