/*
 * Dark Angels build menu: Activate sets the lock and highlight of its four buttons from the plot
 * owner's unlocked skills and the base tutorial gates, while the base class click handlers do the
 * building.
 */
using UnityEngine;
using static Radical;

public class PanelBuildMenuScriptDA : PanelBuildMenuScript
{
	public GameObject ButtonHyperios;
	public GameObject ButtonDropPod;
	public GameObject ButtonStormraven;
	public GameObject ButtonRhino;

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

		// Hyperios is never locked here; the gate only decides its highlight, and false keeps the
		// tutorial from advancing.
		if (ShouldAllowPrimaryResourceGenerator(false, out bHighlight))
		{
			LockButton(ButtonHyperios, false, bHighlight);
		}
		else
		{
			LockButton(ButtonHyperios, false, false);
		}

		// A missing skill locks Drop Pod before the tutorial is consulted, so a locked button
		// never gets a tutorial highlight.
		if(_activeSlot.player.GetSkillState("DA_SKILL_DropPod") == false)
		{
			LockButton(ButtonDropPod, true, false);
		}
		else
		{
			if (ShouldAllowBasicCardGenerator(false, out bHighlight))
			{
				LockButton(ButtonDropPod, false, bHighlight);
			}
			else
			{
				LockButton(ButtonDropPod, false, false);
			}
		}

		if (_activeSlot.player.GetSkillState("DA_SKILL_Stormraven") == false)
		{
			LockButton(ButtonStormraven, true, false);
		}
		else
		{
			LockButton(ButtonStormraven, false, false);
		}

		if(_activeSlot.player.GetSkillState("DA_SKILL_Rhino") == false)
		{
			LockButton(ButtonRhino, true, false);
		}
		else
		{
			LockButton(ButtonRhino, false, false);
		}
	}
} // class PanelBuildMenuScriptDA
