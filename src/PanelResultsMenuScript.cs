/*
 * Shows the end-of-battle results screen and animates XP earned into a level bar.
 * SetResultsMessage, SetInfo and SetBadgeEarned fill in labels and badges, and SetXPMessage sets
 * the bar bounds. Update then moves a fixed amount of XP into the bar each frame, reveals badges
 * as the bar passes set fractions, and chains further level-ups by calling SetXPMessage again with
 * the next level's bounds. SetXPMessage draws the bar at once, and that indexes all three badges,
 * so each must already be registered. The remaining public methods are button and network
 * callbacks that close the screen, load another scene, or hide it behind a confirm popup during
 * the rematch exchange.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static SocialProfile;

public class PanelResultsMenuScript : MonoBehaviour
{
	public UILabel resultsLabel;
	public UILabel m_bottomXP;
	public UILabel m_topXP;
	public UISlider m_xpBar;
	public UILabel m_xpMultiplier;

	/// <summary>
	/// The XP at which the current level starts; together with m_nextLevelXP it bounds the bar.
	/// </summary>
	private int m_lastLevelXP;
	private int m_nextLevelXP;
	private int m_currentXP;
	/// <summary>
	/// XP still waiting to be tallied into the bar; UpdateBar lowers it toward zero.
	/// </summary>
	private int m_earnedXP;
	private int m_fullBarXP;
	/// <summary>
	/// The XP value currently drawn, which climbs from m_currentXP toward m_nextLevelXP.
	/// </summary>
	private int m_displayedBarXP;
	/// <summary>
	/// Level-ups still to be played; each one runs when the bar fills and then decrements this
	/// count.
	/// </summary>
	private int m_levelUps;
	private int m_startingLevel;
	private bool m_wasMultiplayer;
	/// <summary>
	/// Set by OpponentLeftFromResultsScreen; once true, Restart shows the disconnected popup
	/// instead of requesting a rematch.
	/// </summary>
	private bool m_oponentLeft;
	
	/// <summary>
	/// The enum values index m_badgeSprites and m_badgeFX, so both arrays must be ordered to match.
	/// </summary>
	public enum Badge
	{
		BDG_FIRST_STRIKE = 0,
		BDG_VICTORY,
		BDG_SPECIAL,
		
		MAX_BADGES
	};
	/// <summary>
	/// Add throws on a duplicate key, so each badge can be registered only once per screen.
	/// </summary>
	private Dictionary<Badge, BadgeInfo> m_badges = new Dictionary<Badge, BadgeInfo>();
	public UISprite[] m_badgeSprites;
	
	public UILabel m_killData;
	public UILabel m_LossesData;
	public UILabel m_timeData;
	
	public SpriteRenderer m_barFX;
	public AnimatedTextureExtendedUV m_levelUpFX;
	public AnimatedTextureExtendedUV[] m_badgeFX;
	
	public GameObject m_turnResultsBackOnObject;
	public GameObject m_restartButton;
	public GameObject m_shareButton;
	public GameObject m_twitterButton;
	public GameObject m_facebookButton;
	
	private bool m_bVictory;
	
	/// <summary>
	/// A fixed step of about 1/30 s replaces real frame time, so the tally moves (int)(0.0333 *
	/// 160) = 5 XP per frame whatever the frame rate.
	/// </summary>
	private const float FIXED_DELTA = 0.033333335f;
	public enum BadgeStatus
	{
		BS_JUST_EARNED = 0,
		BS_ALREADY_EARNED,
		BS_FAILED_TO_EARN,
		
		MAX_BADGE_STATUS
	}
	
	/// <summary>
	/// m_bProcessed makes sure each badge is revealed or skipped only once, however many branches
	/// of UpdateBar reach it.
	/// </summary>
	public class BadgeInfo
	{
		public UISprite m_sprite;
		public Badge m_badge;
		public BadgeStatus m_status;
		public AnimatedTextureExtendedUV m_earnFX;
		public bool m_bProcessed;
		
		public BadgeInfo(UISprite spr, Badge bdg, BadgeStatus status, AnimatedTextureExtendedUV earnFX)
		{
			m_sprite = spr;
			m_badge = bdg;
			m_status = status;
			m_bProcessed = false;
			m_earnFX = earnFX;
		}
	}
	
	/// <summary>
	/// The level-up effect stays paused and hidden until PlayLevelUpFX restarts it. The multiplayer
	/// flag is captured here, so later button handlers still follow the multiplayer path after the
	/// connection ends.
	/// </summary>
	void Start ()
	{
		if (m_levelUpFX != null)
		{
			m_levelUpFX.Pause(true);
			m_levelUpFX.Show(false);
		}
		
		m_wasMultiplayer = NetworkController.Instance.InMultiplayerGame();
		if (m_wasMultiplayer && m_restartButton != null)
		{
			MenuButton2 restBtn = m_restartButton.GetComponent<MenuButton2>();
			if (restBtn != null)
			{
				restBtn.labelText = "S_REMATCH";
				restBtn.SyncChildren();
			}
		}
		
		m_oponentLeft = false;
	}
	
	public void SetResultsMessage(string text)
	{
		if (resultsLabel != null)
		{
			resultsLabel.text = text;
		}
	}
	
	public void SetXPMultiplierMsg(string str)
	{
		if (m_xpMultiplier != null)
		{
			m_xpMultiplier.text = str;
		}
	}
	
	public void SetInfo(int time, int kills, int losses, bool bVictory)
	{
		m_killData.text = kills.ToString();
		m_LossesData.text = losses.ToString();
		m_bVictory = bVictory;
		// Time arrives in seconds and is shown as minutes and seconds, e.g. 125 becomes "02:05";
		// the colon is escaped because custom TimeSpan formats require it.
		TimeSpan ts = TimeSpan.FromSeconds(time);
		m_timeData.text = string.Format("{0:mm\\:ss}", ts);
	}
	
	/// <summary>
	/// Any status other than BS_FAILED_TO_EARN reports full progress on the matching achievement
	/// for the player's faction. Factions other than the two checked report nothing.
	/// </summary>
	public void SetBadgeEarned(Badge badge, BadgeStatus status)
	{
		BadgeInfo info = new BadgeInfo(m_badgeSprites[(int)badge], badge, status, m_badgeFX[(int)badge]);
		// should not fail twice as long has this class is used for a single results screen only
		m_badges.Add(badge, info);
		if (status != BadgeStatus.BS_FAILED_TO_EARN)
		{
			if (badge == Badge.BDG_FIRST_STRIKE)
			{
				if (Game.Instance.activePlayerProfile.faction.FactionID == "DarkAngels")
				{
					OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_DA_NEOPHYTE, 100f);
				}
				else if (Game.Instance.activePlayerProfile.faction.FactionID == "Orks")
				{
					OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_ORKS_GROT, 100f);
				}
			}
			else if (badge == Badge.BDG_VICTORY)
			{
				if (Game.Instance.activePlayerProfile.faction.FactionID == "DarkAngels")
				{
					OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_DA_BATTLE_BROTHER, 100f);
				}
				else if (Game.Instance.activePlayerProfile.faction.FactionID == "Orks")
				{
					OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_ORKS_IRONGOB, 100f);
				}
			}
			else if (badge == Badge.BDG_SPECIAL)
			{
				if (Game.Instance.activePlayerProfile.faction.FactionID == "DarkAngels")
				{
					OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_DA_EXTERMINATUS, 100f);
				}
				else if (Game.Instance.activePlayerProfile.faction.FactionID == "Orks")
				{
					OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_ORKS_DA_GREEN_TIDE, 100f);
				}
			}
		}
	}
	
	/// <summary>
	/// The bar span is the width of the current level, and the display starts at currentXP. For
	/// example, last 1000, next 1500 and current 1200 give a span of 500 and a bar 40% full.
	/// UpdateBar(0) draws that position without tallying anything, because (int)(0 * 160) is 0.
	/// </summary>
	public void SetXPMessage(int lastLevelXP, int nextLevelXP, int currentXP, int earnedXP, int levelUps, int startingLevel)
	{
		m_lastLevelXP = lastLevelXP;
		m_nextLevelXP = nextLevelXP;
		m_currentXP = currentXP;
		m_earnedXP = earnedXP;
		m_startingLevel = startingLevel;
		
		m_levelUps = levelUps;
		if (m_bottomXP != null)
		{
			m_bottomXP.text = m_lastLevelXP.ToString();
		}
		if (m_topXP != null)
		{
			m_topXP.text = m_nextLevelXP.ToString();
		}
		m_fullBarXP = m_nextLevelXP - m_lastLevelXP;
		m_displayedBarXP = m_currentXP;
		
		if (m_barFX != null)
		{
			if (m_earnedXP > 0)
				m_barFX.enabled = true;
			else
				m_barFX.enabled = false;
		}
		
		UpdateBar(0f);
		
		// if no level ups then we did not move the xp bar, need to advance tutorials here
		if (m_levelUps == 0)
		{
			if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED, TutorialManager.TutorialType.TT_REAL_BATTLE))
			{
				TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
				if (Radical.IndexOf<TutorialManager.BasicBuildingStages>(stages, TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_LEVEL_UP) != -1)
				{
					TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_LEVEL_UP);
				}
			}
		}
	}
	
	/// <summary>
	/// Badges already earned fade in straight away and are marked processed, while the others are
	/// hidden until the tally reaches them. Every earn effect starts paused and hidden.
	/// </summary>
	public void Init()
	{
		foreach (BadgeInfo info in m_badges.Values)
		{
			if (info.m_status == BadgeStatus.BS_ALREADY_EARNED)
			{
				CheckAndDisplayBadge(info);
			}
			else
			{
				info.m_sprite.alpha = 0f;
			}
			
			if (info.m_earnFX != null)
			{
				info.m_earnFX.Pause(true);
				info.m_earnFX.Show(false);
			}
		}
		
		m_shareButton.SetActive(Game.EVERYPLAY_AVAILABLE);
		m_twitterButton.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateBar(FIXED_DELTA);
	}
	
	/// <summary>
	/// Only while the display is below the next-level bound does this move XP from m_earnedXP into
	/// the display, 5 per frame at the fixed step. If fewer remain, only the remainder moves: with
	/// 3 left, earned drops to -2, is clamped to 0, the change is 3, and stopTally is set.
	/// </summary>
	private void UpdateBar(float deltaTime)
	{
		bool stopTally = false;
		if (m_displayedBarXP < m_nextLevelXP)
		{
			int oldEarnedXP = m_earnedXP;
			
			m_earnedXP -= (int)(deltaTime * 160f);
			if (m_earnedXP < 0)
			{
				m_earnedXP = 0;
				if (m_barFX != null)
					m_barFX.enabled = false;
				stopTally = true;
				
				AudioController.StopEvent("UI_HUD_EXP_TALLY");
			}
			
			int changeEarnedXp = oldEarnedXP - m_earnedXP;
			
			m_displayedBarXP += changeEarnedXp;
			// The display is capped at the bound, so any extra earned XP waits for the next
			// level's call to SetXPMessage.
			if (m_displayedBarXP > m_nextLevelXP)
				m_displayedBarXP = m_nextLevelXP;
			
			if (m_displayedBarXP == m_nextLevelXP)
				AudioController.StopEvent("UI_HUD_EXP_TALLY");
		}
		
		// The fraction through the current level; a zero span gives 0 rather than dividing by
		// zero.
		float percent = m_fullBarXP == 0 ? 0 : (float)(m_displayedBarXP - m_lastLevelXP) / (float)m_fullBarXP;
		if (m_xpBar != null)
		{
			m_xpBar.sliderValue = percent;
		}
		
		// This else-if chain reveals at most one badge per frame, in order, at fractions above 0,
		// 0.3 and 0.7. A full bar means a fraction of 1, so the level-up branch is reached only
		// after all three badges are processed.
		if (percent > 0f && !m_badges[Badge.BDG_FIRST_STRIKE].m_bProcessed)
		{
			AudioController.PlayEvent("UI_HUD_EXP_TALLY");
			CheckAndDisplayBadge(m_badges[Badge.BDG_FIRST_STRIKE]);
		}
		else if (percent > 0.3f && !m_badges[Badge.BDG_VICTORY].m_bProcessed)
		{
			CheckAndDisplayBadge(m_badges[Badge.BDG_VICTORY]);
		}
		else if (percent > 0.7f && !m_badges[Badge.BDG_SPECIAL].m_bProcessed)
		{
			CheckAndDisplayBadge(m_badges[Badge.BDG_SPECIAL]);
		}
		else if (m_displayedBarXP >= m_nextLevelXP)
		{
			if (m_barFX != null)
				m_barFX.enabled = false;
			
			// After the effects and the tutorial step, any XP still left restarts the bar one
			// level higher: the old upper bound becomes the new lower bound, and the new upper
			// bound comes from GetNextLevelXP two levels past the starting level.
			if (m_levelUps > 0)
			{
				PlayLevelUpFX();
				
				// Advance the tutorial if we're in the tutorial
				TutorialOnLevelUp();
				
				if (m_bVictory && Game.Instance.isSinglePlayer)
				{
					if (!TutorialManager.S_Instance().IsAnyTutorialActive())
					{
						RatingPopup ratingPopup = (RatingPopup)FrontEndController.Instance.FindPopup("RatingPopup");
						if (ratingPopup != null)
						{
							ratingPopup.m_resultsScreen = this;
							ratingPopup.ShowIfJustified();
						}
					}
				}
				
				--m_levelUps;
				if (m_earnedXP > 0)
				{
					PlayerData playerData = Game.Instance.activePlayerProfile;
					int newLastLevelXP = m_nextLevelXP;
					int newNextLevelXP = playerData.GetNextLevelXP(m_startingLevel + 2);
					SetXPMessage(newLastLevelXP, newNextLevelXP, m_displayedBarXP, m_earnedXP, m_levelUps, m_startingLevel + 1);	
				}
			}
		}
		else if (stopTally)
		{
			AudioController.StopEvent("UI_HUD_EXP_TALLY");
			
			if (!m_badges[Badge.BDG_FIRST_STRIKE].m_bProcessed)
			{
				CheckAndDisplayBadge(m_badges[Badge.BDG_FIRST_STRIKE]);
			}
			if (!m_badges[Badge.BDG_VICTORY].m_bProcessed)
			{
				CheckAndDisplayBadge(m_badges[Badge.BDG_VICTORY]);
			}
			if (!m_badges[Badge.BDG_SPECIAL].m_bProcessed)
			{
				CheckAndDisplayBadge(m_badges[Badge.BDG_SPECIAL]);
			}
		}
	}
	
	private void PlayLevelUpFX()
	{
		AudioController.PlayEvent("UI_HUD_LEVEL_UP");
		if (m_levelUpFX != null)
		{
			m_levelUpFX.Restart();
		}
	}
	
	/// <summary>
	/// This matches the check SetXPMessage runs when there is no level-up, so the tutorial stage
	/// advances either way.
	/// </summary>
	private void TutorialOnLevelUp()
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED, TutorialManager.TutorialType.TT_REAL_BATTLE))
		{
			TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
			if (Radical.IndexOf<TutorialManager.BasicBuildingStages>(stages, TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_LEVEL_UP) != -1)
			{
				TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_LEVEL_UP);
			}
		}
	}
	
	/// <summary>
	/// Earned badges fade in from zero alpha over 0.5 s, and only newly earned ones also play the
	/// sound and effect. Failed badges stay hidden, but all are marked processed so none repeats.
	/// </summary>
	private void CheckAndDisplayBadge(BadgeInfo info)
	{
		if (!info.m_bProcessed)
		{
			switch (info.m_status)
			{
				case BadgeStatus.BS_JUST_EARNED:
					UITweener.Begin<TweenAlpha>(info.m_sprite.gameObject, 0.5f).from = 0f;
					AudioController.PlayEvent("UI_MEDAL_EARN");
					
					if (info.m_earnFX != null)
					{
						info.m_earnFX.Restart();
					}
					break;
					
				case BadgeStatus.BS_ALREADY_EARNED:
					UITweener.Begin<TweenAlpha>(info.m_sprite.gameObject, 0.5f).from = 0f;
					break;
								
				case BadgeStatus.BS_FAILED_TO_EARN:
					break;
			}
			info.m_bProcessed = true;
		}
	}
	
	private bool TutorialAllowCampaign()
	{
		return TutorialAllowRestart();
	}
	
	/// <summary>
	/// Leaving is refused while a basic tutorial waits at either stage and ShouldForceSkillBuy is
	/// true; in every other case it is allowed.
	/// </summary>
	private bool TutorialAllowRestart()
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED, TutorialManager.TutorialType.TT_REAL_BATTLE))
		{
			TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
			if (Radical.IndexOf<TutorialManager.BasicBuildingStages>(stages, TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_LEVEL_UP) != -1 ||
				Radical.IndexOf<TutorialManager.BasicBuildingStages>(stages, TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_SKILLS_BTN) != -1)
			{
				return !TutorialManager.S_Instance().ShouldForceSkillBuy();
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Like TutorialAllowRestart, but only the level-up stage can block.
	/// </summary>
	private bool TutorialAllowSkills()
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED, TutorialManager.TutorialType.TT_REAL_BATTLE))
		{
			TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
			if (Radical.IndexOf<TutorialManager.BasicBuildingStages>(stages, TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_LEVEL_UP) != -1)
			{
				return !TutorialManager.S_Instance().ShouldForceSkillBuy();
			}
		}
		return true;
	}

	/// <summary>
	/// Raid or multiplayer games leave the network session if it is still connected, return to the
	/// multiplayer front end and clear raid mode; other games go to the campaign. The tally sound
	/// stops even when the tutorial blocks the move.
	/// </summary>
	public void Campaign()
	{
		if (TutorialAllowCampaign())
		{
			ControllerBattlefield.Instance.interfaceController.CloseResultsScreen();
			if (Game.Instance.RaidMode || m_wasMultiplayer)
			{
				if (NetworkController.Instance.InMultiplayerGame())
				{
					ControllerBattlefield.Instance.LeaveMultiplayerFromResultsScreen();
				}
				ControllerBattlefield.Instance.interfaceController.OnReturnToMultiplayerClick(Game.Instance.RaidMode);
				Game.Instance.SetRaidMode(false);
			}
			else
			{
				ControllerBattlefield.Instance.interfaceController.OnCampaignClick();
			}
		}
		AudioController.StopEvent("UI_HUD_EXP_TALLY");
	}
	
	public void Restart()
	{
		// In multiplayer, a rematch is requested only while still connected and the opponent has
		// not left. Both popup paths need m_turnResultsBackOnObject and hide this screen, and
		// without it nothing happens.
		if (m_wasMultiplayer)
		{
			// Rematch request goes here
			if (NetworkController.Instance.InMultiplayerGame() && !m_oponentLeft)
			{
				if (m_turnResultsBackOnObject != null)
				{
					ControllerBattlefield.Instance.RequestRematch();
					ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
					popup.ShowInfoPopup("S_ATTENTION", "S_WAIT_REMATCH_CONFIRM", m_turnResultsBackOnObject, "CancelMultiplayerRematch", "S_CANCEL");
					this.gameObject.SetActive(false);
				}
			}
			else
			{
				if (m_turnResultsBackOnObject != null)
				{
					ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
					popup.ShowInfoPopup("S_ATTENTION", "S_ALREADY_DISCONNECTED", m_turnResultsBackOnObject, "OkOnMedalPopup", "S_OK");
					this.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			// In single player, the faction's current level is reset to the last completed level
			// before the battlefield scene is reloaded.
			if (TutorialAllowRestart())
			{
				ControllerBattlefield.Instance.interfaceController.CloseResultsScreen();
				PlayerData activeProfile = Game.Instance.activePlayerProfile;
				if (activeProfile != null)
					activeProfile.faction.SetCurrentLevel(activeProfile.lastLevelCompleted.ID);
				Game.Instance.LoadScene(Game.Scene.SCENE_BATTLEFIELD);
				AudioController.StopAllEvent("SFX_AMBIENT");
				if (BattleMusicController.instance != null)
					BattleMusicController.instance.ResetMusicSystem();
				else
					AudioController.Log("Could not find the BattleMusicController!");

			}
		}
		AudioController.StopEvent("UI_HUD_EXP_TALLY");
	}
	
	/// <summary>
	/// The opponent asked for a rematch; the yes/no popup names the accept and deny handlers on
	/// m_turnResultsBackOnObject.
	/// </summary>
	public void RematchRequested()
	{
		ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
		popup.ShowPretranslatedChoicePopup(StringDB.Get("S_ATTENTION"), StringDB.Get("S_REMATCH_REQUESTED"),
										   m_turnResultsBackOnObject, "AcceptMultiplayerRematch", "DenyMultiplayerRematch",
										   "S_YES", "S_NO");
		this.gameObject.SetActive(false);
	}
	
	public void RecindRematch()
	{
		ControllerBattlefield.Instance.RecindRematch();
	}
	
	public void RematchRecinded()
	{
		ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
		popup.ShowInfoPopup("S_ATTENTION", "S_ALREADY_DISCONNECTED", m_turnResultsBackOnObject, "OkOnMedalPopup", "S_OK");
	}
	
	/// <summary>
	/// The local player accepted; RematchAccepted is the case where the opponent accepted, which
	/// also dismisses the waiting popup. Both re-enable the disconnect popup before reloading the
	/// battlefield.
	/// </summary>
	public void AcceptRematch()
	{
		ControllerBattlefield.Instance.AcceptRematch();
		NetworkController.Instance.SetShowDisconnectPopup(true);
		Game.Instance.LoadScene(Game.Scene.SCENE_BATTLEFIELD);
	}
	
	public void RematchAccepted()
	{
		ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
		FrontEndController.Instance.DismissPopup(popup);
		NetworkController.Instance.SetShowDisconnectPopup(true);
		Game.Instance.LoadScene(Game.Scene.SCENE_BATTLEFIELD);
	}
	
	public void DeclineRematch()
	{
		ControllerBattlefield.Instance.DeclineRematch();
	}
	
	public void RematchDeclined()
	{
		ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
		popup.ShowInfoPopup("S_ATTENTION", "S_REMATCH_DECLINED", m_turnResultsBackOnObject, "OkOnMedalPopup", "S_OK");
	}
	
	public void OpponentLeftFromResultsScreen()
	{
		m_oponentLeft = true;
	}
	
	/// <summary>
	/// When the tutorial forces a skill purchase and waits at the skills-button stage, that stage
	/// is advanced before the skill tree scene loads in single- or multiplayer mode.
	/// </summary>
	public void Skills()
	{
		if (TutorialAllowSkills())
		{
			// Advance the tutorial if we're in the tutorial and they are blocking due to insuffecient xp
			if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
					TutorialManager.TutorialType.TT_REAL_BATTLE) && TutorialManager.S_Instance().ShouldForceSkillBuy())
			{
				TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
				if (Radical.IndexOf<TutorialManager.BasicBuildingStages>(stages, TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_SKILLS_BTN) != -1)
				{
					TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_SKILLS_BTN);
				}
			}
			
			ControllerBattlefield.Instance.interfaceController.CloseResultsScreen();
			if (Game.Instance.singlePlayerProfile != null)
			{
				// Set the skill tree back to the next best level to complete (one level past highest with at least 1 star)
				Game.Instance.singlePlayerProfile.faction.SetLevelToNextBestToComplete();
			}
			
			ControllerSkills.SetMultiplayerSkillTree(m_wasMultiplayer);
			Game.Instance.LoadScene(Game.Scene.SCENE_SKILL_TREE);
		}
		AudioController.StopEvent("UI_HUD_EXP_TALLY");
	}
	
	/// <summary>
	/// Sharing opens only when the availability flag is set, the same flag Init uses to show the
	/// share button.
	/// </summary>
	public void Share()
	{
		if (Game.EVERYPLAY_AVAILABLE)
		{
			Everyplay.SharedInstance.ShowSharingModal();
		}
	}
	
	public void FacebookPost()
	{
		OnlineServices.Instance.UserComposedPostFacebook();
		
		AudioController.StopEvent("UI_HUD_EXP_TALLY");
	}
	
	public void TwitterPost()
	{
		OnlineServices.Instance.UserComposedPostTwitter();
		
		AudioController.StopEvent("UI_HUD_EXP_TALLY");
	}
	
	/// <summary>
	/// Each tap handler swaps this screen for an info popup describing one medal.
	/// </summary>
	private void TapFirstStrike()
	{
		if (m_turnResultsBackOnObject != null)
		{
			ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
			popup.ShowInfoPopup("S_MEDAL_1_NAME", "S_MEDAL_1_DESC", m_turnResultsBackOnObject, "OkOnMedalPopup", "S_OK");
			this.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// The screen is hidden while the rating popup shows and is reactivated by OnCloseRatingPopUp.
	/// </summary>
	public void OnShowRatingPopUp()
	{
		AudioController.StopEvent("UI_HUD_EXP_TALLY");
		this.gameObject.SetActive(false);
	}
	
	public void OnCloseRatingPopUp()
	{
		this.gameObject.SetActive(true);
	}
	
	private void TapVictory()
	{
		if (m_turnResultsBackOnObject != null)
		{
			ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
			popup.ShowInfoPopup("S_MEDAL_2_NAME", "S_MEDAL_2_DESC", m_turnResultsBackOnObject, "OkOnMedalPopup", "S_OK");
			this.gameObject.SetActive(false);
		}
	}
	
	private void TapSpecial()
	{
		if (m_turnResultsBackOnObject != null)
		{
			ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
			popup.ShowInfoPopup("S_MEDAL_3_NAME", "S_MEDAL_3_DESC", m_turnResultsBackOnObject, "OkOnMedalPopup", "S_OK");
			this.gameObject.SetActive(false);
		}
	}
}
