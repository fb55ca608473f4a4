/*
 * Places a chevron at the start of each lane and, each frame, shows whether the selected card's
 * unit may be deployed there: an on arrow when allowed or when no unit is involved, a ban arrow
 * otherwise. Chevron i stands for lane i.
 */
using UnityEngine;

public class PanelHelpDeployable : MonoBehaviour
{
	int animDir;
	float currentVar;
	float maxVar;

	Vector3[] chevronsOriginalPositions;
	
	public GameObject[] chevrons;

	UISprite[] sprites;
	
	// Use this for initialization
	void Start()
	{
		animDir = 1;
		currentVar = 0.0f;
		maxVar = 50.0f;

		sprites = new UISprite[chevrons.Length];

		chevronsOriginalPositions = new Vector3[chevrons.Length];
		for(int chevronIndex = 0; chevronIndex < chevrons.Length; chevronIndex++)
		{
			// Section 0 of the lane is projected to the screen and divided by the resolution scale
			// into UI units.
			Vector3 vec = Camera.main.WorldToScreenPoint(ControllerBattlefield.Instance.lanes[chevronIndex].sections[0]);
			vec.z = 0.0f;
			chevrons[chevronIndex].transform.localPosition = vec * 1.0f / Game.Instance.resolutionScale;

			chevronsOriginalPositions[chevronIndex] = chevrons[chevronIndex].transform.localPosition;

			// Each chevron is 5% smaller than the one before: index 0 keeps full size, index 4
			// ends at 0.8.
			chevrons[chevronIndex].transform.localScale *= 1.0f - 0.05f * chevronIndex; //sizing them all out

			sprites[chevronIndex] = chevrons[chevronIndex].GetComponent<UISprite>();
		}
	} // ()

	// Update is called once per frame
	void Update()
	{
		Unit unit = null;
		if (ControllerBattlefield.Instance.selectedCard != null)
		{
			AssetReference unitAsset = ControllerBattlefield.Instance.selectedCard.GetSpawnedUnitPrefab();
			// With no selected card or a null spawned asset, unit stays null and every lane shows
			// as allowed.
			if (unitAsset != null)
			{
				unit = ((GameObject)unitAsset.m_asset).GetComponent<Unit>();
			}
		}

		for(int chevronIndex = 0; chevronIndex < sprites.Length; chevronIndex++)
		{
			LaneScript lane = ControllerBattlefield.Instance.lanes[chevronIndex];

			if (unit == null || Unit.CanSpawn(unit, lane, Game.Instance.activePlayerProfile, ControllerBattlefield.Instance.selectedCard))
			{
				sprites[chevronIndex].spriteName = "right_arrow_on";
			}
			else
			{
				sprites[chevronIndex].spriteName = "arrow_ban";
			}
			// Resizes the sprite to its new image's native size after the name change.
			sprites[chevronIndex].MakePixelPerfect();
		}
	}
}
