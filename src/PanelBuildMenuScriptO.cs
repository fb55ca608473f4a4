/*
 * Ork build menu: Activate leaves Moon Camp unlocked and unlocks the other three buttons only when
 * the plot's player has the matching skill, taking highlights from the base tutorial gates. The
 * base class Ork click handlers do the building.
 */
using UnityEngine;
using static Radical;

public class PanelBuildMenuScriptO : PanelBuildMenuScript
{
	public GameObject ButtonMoonCamp;
	public GameObject ButtonWarbossHut;
	public GameObject ButtonMekShop;
	public GameObject ButtonWeirdboyTower;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public override void Activate( BuildingPlot _activeSlot )
	{
		base.Activate(_activeSlot);

		bool bHighlight;

		if (ShouldAllowPrimaryResourceGenerator(false, out bHighlight))
		{
			LockButton(ButtonMoonCamp, false, bHighlight);
		}
		else
		{
			LockButton(ButtonMoonCamp, false, false);
		}

		if(_activeSlot.player.GetSkillState("O_SKILL_WarbossHut") == false)
		{
			LockButton(ButtonWarbossHut, true, false);
		}
		else
		{
			if (ShouldAllowBasicCardGenerator(false, out bHighlight))
			{
				LockButton(ButtonWarbossHut, false, bHighlight);
			}
			else
			{
				LockButton(ButtonWarbossHut, false, false);
			}
		}
		
		if(_activeSlot.player.GetSkillState("O_SKILL_MekShop") == false)
		{
			LockButton(ButtonMekShop, true, false);
		}
		else
		{
			LockButton(ButtonMekShop, false, false);
		}

		// Weirdboy Tower uses its own gate, tied only to the Frazzle tutorial, instead of the
		// shared resource or card gate.
		if(_activeSlot.player.GetSkillState("O_SKILL_WeirdboyTower") == false)
		{
			LockButton(ButtonWeirdboyTower, true, false);
		}
		else
		{
			if (ShouldAllowWeirdboyTower(false, out bHighlight))
			{
				LockButton(ButtonWeirdboyTower, false, bHighlight);
			}
			else
			{
				LockButton(ButtonWeirdboyTower, false, false);
			}
		}
	}
} // class PanelBuildMenuScriptO
