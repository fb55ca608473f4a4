/*
 * Imperial Guard build menu, which unlike the other factions holds its own click handlers,
 * building from the active player's Imperial Guard prefab set. Activate locks the Bunker, Valkyrie
 * and Bastion buttons whose skills the plot's player lacks, while Vox is never locked. Vox and
 * Bunker take their highlight from the shared tutorial gates, queried with false by Activate and
 * with true by clicks.
 */
using UnityEngine;
using static Radical;

public class PanelBuildMenuScriptIG : PanelBuildMenuScript
{
	public GameObject ButtonVox;
	public GameObject ButtonBunker;
	public GameObject ButtonValkyrie;
	public GameObject ButtonBastion;
	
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
			LockButton(ButtonVox, false, bHighlight);
		}
		else
		{
			LockButton(ButtonVox, false, false);
		}

		// Bunker is unlocked by the Martyrs skill, not by a skill named after the building.
		if (_activeSlot.player.GetSkillState("IG_SKILL_Martyrs") == false)
		{
			LockButton(ButtonBunker, true, false);
		}
		else
		{
			if (ShouldAllowBasicCardGenerator(false, out bHighlight))
			{
				LockButton(ButtonBunker, false, bHighlight);
			}
			else
			{
				LockButton(ButtonBunker, false, false);
			}
		}
		
		if(_activeSlot.player.GetSkillState("IG_SKILL_Valkyrie") == false)
		{
			LockButton(ButtonValkyrie, true, false);
		}
		else
		{
			LockButton(ButtonValkyrie, false, false);
		}

		if(_activeSlot.player.GetSkillState("IG_SKILL_Bastion") == false)
		{
			LockButton(ButtonBastion, true, false);
		}
		else
		{
			LockButton(ButtonBastion, false, false);
		}
	}

	public void OnClickBuildVox()
	{
		bool bHighlight;

		// A click runs the same gate as Activate but with advance set: a refused click builds
		// nothing, an allowed one first moves the tutorial past BBS_BUILD_COMMS.
		if (ShouldAllowPrimaryResourceGenerator(true, out bHighlight))
		{
			ControllerBattlefield.Instance.Build(m_activeSlot, ControllerBattlefield.Instance.BattlefieldPrefabsImpG(ControllerBattlefield.Instance.activePlayer).PrefabBuildingVoxRef);
		}
	}

	public void OnClickBuildBunker()
	{
		bool bHighlight;

		if (ShouldAllowBasicCardGenerator(true, out bHighlight))
		{
			ControllerBattlefield.Instance.Build(m_activeSlot, ControllerBattlefield.Instance.BattlefieldPrefabsImpG(ControllerBattlefield.Instance.activePlayer).PrefabBuildingBunkerRef);
		}
	}

	/// <summary>
	/// Valkyrie and Bastion have no tutorial gate and rely only on their lock state.
	/// </summary>
	public void OnClickBuildValkyrie()
	{
		ControllerBattlefield.Instance.Build(m_activeSlot, ControllerBattlefield.Instance.BattlefieldPrefabsImpG(ControllerBattlefield.Instance.activePlayer).PrefabBuildingValkyrieRef);
	}

	public void OnClickBuildBastion()
	{
		ControllerBattlefield.Instance.Build(m_activeSlot, ControllerBattlefield.Instance.BattlefieldPrefabsImpG(ControllerBattlefield.Instance.activePlayer).PrefabBuildingBastionRef);
	}
} // class PanelBuildMenuScriptIG
