/*
 * Keeps tutorial highlights on the command panel in step with the tutorial. Every frame it reads
 * the current basic-building stages and shows or hides the TutorialHighlight sprite on the back
 * button and on the Emperor, Ravenwing and Frazzle command buttons, which it finds by CommandID in
 * the commands array. When none of the listed tutorials is active, all four highlights are
 * cleared. InitCommands passes the owning player to every command button.
 */
using UnityEngine;
using static Radical;
using System;

public class PanelCommandsScript : MonoBehaviour {
	/// <summary>
	/// The Get...Btn lookups search this array linearly by CommandID.
	/// </summary>
	public ButtonCommand[] commands;
	public GameObject m_backBtn;
	
	void Start () {
	
	}
	
	void Update () {
	    // Highlights are polled each frame rather than set by tutorial events.
	    TutorialUpdate();
	}

	void TutorialUpdate()
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new[] { TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING,
		                                                TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
		                                                TutorialManager.TutorialType.TT_DA_GRENADE,
		                                                TutorialManager.TutorialType.TT_IG_AEGIS,
		                                                TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
		                                                TutorialManager.TutorialType.TT_IG_EMPEROR,
		                                                TutorialManager.TutorialType.TT_ORK_GRETCHIN,
		                                                TutorialManager.TutorialType.TT_ORK_FRAZZLE,
		                                                TutorialManager.TutorialType.TT_ORK_COMBINE,
		                                                TutorialManager.TutorialType.TT_ORK_GRENADE}))
		{
			TutorialManager.BasicBuildingStages[] tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();

			// Each highlight is decided separately, so several can show at once if several stages
			// are current.
			if (tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_CLOSE) != -1)
			{
				EnableTutorialBtnHighlight(m_backBtn, true);
			}
			else
			{
				EnableTutorialBtnHighlight(m_backBtn, false);
			}

			if (tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_BIKE) != -1)
			{
				EnableTutorialBtnHighlight(GetRavenwingBtn(), true);
			}
			else
			{
				EnableTutorialBtnHighlight(GetRavenwingBtn(), false);
			}

			if (tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_ORK_HIGHLIGHT_COMMAND_FRAZZLE) != -1)
			{
				EnableTutorialBtnHighlight(GetFrazzleBtn(), true);
			}
			else
			{
				EnableTutorialBtnHighlight(GetFrazzleBtn(), false);
			}

			if (tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_IG_HIGHLIGHT_COMMAND_EMPEROR) != -1)
			{
				EnableTutorialBtnHighlight(GetEmperorBtn(), true);
			}
			else
			{
				EnableTutorialBtnHighlight(GetEmperorBtn(), false);
			}
		}
		else
		{
			// Clears every highlight so one left on by a finished tutorial does not linger.
			EnableTutorialBtnHighlight(GetFrazzleBtn(), false);
			EnableTutorialBtnHighlight(GetRavenwingBtn(), false);
			EnableTutorialBtnHighlight(m_backBtn, false);
			EnableTutorialBtnHighlight(GetEmperorBtn(), false);
		}
	}

	/// <summary>
	/// Returns the first command with a matching CommandID, or null when this panel has no such
	/// command; EnableTutorialBtnHighlight ignores null, so panels of other factions are left
	/// alone.
	/// </summary>
	GameObject GetEmperorBtn()
	{
		foreach (ButtonCommand comm in commands)
		{
			if (comm.CommandID == "IG_CMD_SignOfTheEmperor")
			{
				return comm.gameObject;
			}
		}
		return null;
		
	}

	GameObject GetRavenwingBtn()
	{
		foreach (ButtonCommand comm in commands)
		{
			if (comm.CommandID == "DA_CMD_Ravenwing")
			{
				return comm.gameObject;
			}
		}
		return null;

	}

	GameObject GetFrazzleBtn()
	{
		foreach (ButtonCommand comm in commands)
		{
			if (comm.CommandID == "O_CMD_Frazzle")
			{
				return comm.gameObject;
			}
		}
		return null;
		
	}

	void EnableTutorialBtnHighlight(GameObject btnRoot, bool bEnable)
	{
		if (btnRoot != null)
		{
			UISprite[] highlights = btnRoot.GetAllComponentsInChildren<UISprite>();
			foreach (UISprite comm in highlights)
			{
				// Only sprites named TutorialHighlight are touched; the button's other sprites
				// keep their state.
				if (comm.name == "TutorialHighlight")
				{
					// Compared first so the per-frame poll calls SetActive only when the state
					// actually changes.
					if (comm.gameObject.activeSelf != bEnable)
					{
						NGUITools.SetActive(comm.gameObject, bEnable);
					}
				}
			}
		}
	}

	public void Activate()
	{
	}

	/// <summary>
	/// Every button receives the same owner.
	/// </summary>
	public void InitCommands(PlayerData owner)
	{
		foreach (ButtonCommand btn in commands)
		{
			btn.Init(owner);
		}
	}
} // class PanelCommandsScript
