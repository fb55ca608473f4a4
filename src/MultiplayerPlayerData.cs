/*
 * Holds a multiplayer player's record on top of PlayerData: lifetime wins and losses, rating,
 * campaign round, five campaign badges and raid-mode results not yet sent. These are written into
 * and read from the save XML through the base class's extra-write and extra-read hooks. After a
 * match, the server callback updates the counters, then SaveAndUpload writes the save with an
 * upload flag set, so the post-write hook sends the decrypted file to the server. A failed upload
 * enables a 30-second timer that retries until a successful reply disables it. Raid results that
 * fail to reach the server are kept, saved and later resent by UploadPendingData.
 */
using UnityEngine;
using System.Xml;
using System.Timers;
using System.Collections.Generic;
public class MultiplayerPlayerData : PlayerData 
{
	int m_lifeTimeWins = 0;
	int m_lifeTimeLosses = 0;
	int m_numCampaigns = 0;
	/// <summary>
	/// Matches played with this faction in the current campaign round; CampaignComplete resets it
	/// to 0 and SetDataFromServer overwrites it.
	/// </summary>
	int m_campaignTimesPlayedFaction = 0;
	int m_currentRound = 0;
	/// <summary>
	/// Retry timer for the save upload with a 30000 ms interval. System.Timers.Timer raises Elapsed
	/// repeatedly while enabled, because AutoReset defaults to true, so retries continue every 30
	/// seconds until a success callback disables it.
	/// </summary>
	Timer m_saveUploadTimer;
	/// <summary>
	/// True only while SaveAndUpload runs, so that XMLPostWrite uploads for that save and not for
	/// others.
	/// </summary>
	bool m_saveRequiresUpload = false;

	/// <summary>
	/// Five badge slots indexed by round % 5 and written as attributes Badge0 to Badge4.
	/// </summary>
	bool[] m_campaignBadges = new bool[5];
	/// <summary>
	/// Raid-mode results whose stat update failed; stored in the save as pendingData elements.
	/// </summary>
	List<RaidModePendingData> m_raidModePendingData = new List<RaidModePendingData>();

	/// <summary>
	/// Starting rating until a save or the server supplies one.
	/// </summary>
	float m_ELORanking = 1000.0f;

	/// <summary>
	/// Each constructor creates the timer disabled, then sets experience, level and skill points
	/// after the base constructor has run, so these values replace whatever the base set,
	/// file-based constructors included.
	/// </summary>
	public MultiplayerPlayerData(PlayerData.PLAYER_TYPE _player, Faction _faction) : base(_player, _faction)
	{
		m_saveUploadTimer = new Timer(30000);
		m_saveUploadTimer.Elapsed += new ElapsedEventHandler(TryUploadSaveToServer);
		m_saveUploadTimer.Enabled = false;

		m_experience = 1000;
		m_experienceLevel = 2;
		m_skillPoints = 1;

	}
	public MultiplayerPlayerData(string _file, string _faction) : base(_file, _faction)
	{
		m_saveUploadTimer = new Timer(30000);
		m_saveUploadTimer.Elapsed += new ElapsedEventHandler(TryUploadSaveToServer);
		m_saveUploadTimer.Enabled = false;

		m_experience = 1000;
		m_experienceLevel = 2;
		m_skillPoints = 1;
	}
	public MultiplayerPlayerData(string _file, bool bNew) : base(_file, bNew)
	{
		m_saveUploadTimer = new Timer(30000);
		m_saveUploadTimer.Elapsed += new ElapsedEventHandler(TryUploadSaveToServer);
		m_saveUploadTimer.Enabled = false;

		m_experience = 1000;
		m_experienceLevel = 2;
		m_skillPoints = 1;
	}
	
	/// <summary>
	/// Once the faction title for the current points equals the last entry in the title list, full
	/// progress (100) is reported for a faction-specific achievement on every later award; factions
	/// other than the two checked get nothing.
	/// </summary>
	public override int AwardXPAndFP(int XP, int FP) 
	{
		int toReturn = base.AwardXPAndFP(XP, FP);
		if(faction.GetFactionTitle(m_factionPoints) == faction.factionTitles[(faction.factionTitles.Count - 1)]) 
		{
			if(faction.FactionID == "DarkAngels") 
			{
				OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_DA_CHAPTER_MASTER, 100);
			}
			else if(faction.FactionID == "Orks") 
			{
				OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_ORKS_ARCH_ARSONIST, 100);
			}
		}
		return toReturn;
	}

	/// <summary>
	/// Element and attribute names here must match those XMLReadExtra looks up. Zero or more
	/// pendingData elements follow the badges, one per queued result.
	/// </summary>
	protected override void XMLWriteExtra(XmlWriter xmlFile) {
		xmlFile.WriteStartElement("campaignBadges"); //Start campaignBadges
		
		int i = 0;
		foreach(bool badge in m_campaignBadges) 
		{
			// bool.ToString gives "True" or "False", which bool.Parse accepts on reading.
			xmlFile.WriteAttributeString("Badge" + i.ToString(), badge.ToString()); 
			i++;
		}

		xmlFile.WriteEndElement(); //End campaignBadges
		
		//Raid Mode
		foreach(RaidModePendingData pendingData in m_raidModePendingData) 
		{
			xmlFile.WriteStartElement("pendingData"); //Start pendingData
            xmlFile.WriteAttributeString("rating", pendingData.m_rating.ToString()); 
            xmlFile.WriteAttributeString("win", pendingData.m_win.ToString());
			
			xmlFile.WriteEndElement(); //End pendingData
			
		}
		
		xmlFile.WriteStartElement("lifeTimeWins"); //Start numWins
		xmlFile.WriteAttributeString("num", m_lifeTimeWins.ToString()); //numWins = x
		xmlFile.WriteEndElement(); //End numWins
		
		xmlFile.WriteStartElement("lifeTimeLosses"); //Start numLosses
		xmlFile.WriteAttributeString("num", m_lifeTimeLosses.ToString()); //numLosses = x
		xmlFile.WriteEndElement(); //End numLosses
		
		xmlFile.WriteStartElement("numCampaigns"); //Start numCampaigns
		xmlFile.WriteAttributeString("num", m_numCampaigns.ToString()); //numCampaigns = x
		xmlFile.WriteEndElement(); //End numCampaigns
		
		xmlFile.WriteStartElement("campaignTimesPlayedFaction"); //Start campaignTimesPlayedFaction
		xmlFile.WriteAttributeString("num", m_campaignTimesPlayedFaction.ToString()); //campaignTimesPlayedFaction = x
		xmlFile.WriteEndElement(); //End campaignTimesPlayedFaction
		
		xmlFile.WriteStartElement("ELORanking"); //Start ELORanking
		xmlFile.WriteAttributeString("num", m_ELORanking.ToString()); //ELORanking = x
		xmlFile.WriteEndElement(); //End ELORanking

		xmlFile.WriteStartElement("currentRound"); //Start currentRound
		xmlFile.WriteAttributeString("num", m_currentRound.ToString()); //currentRound = x
		xmlFile.WriteEndElement(); //End currentRound
		
		xmlFile.WriteStartElement("FacebookName"); //Start FacebookName
		xmlFile.WriteAttributeString("name", FacebookName); //FacebookName = x
		xmlFile.WriteEndElement(); //End FacebookName

		xmlFile.WriteStartElement("Username"); //Start Username
        xmlFile.WriteAttributeString("name", Username); //Username = x
        xmlFile.WriteEndElement(); //End Username

	}

	/// <summary>
	/// A missing element leaves its field at the current value; an element present with a malformed
	/// num value makes int.Parse or float.Parse throw.
	/// </summary>
	protected override void XMLReadExtra(XmlElement root)
	{
		//Single or critical fields
		XmlElement lifeTimeWins = root.SelectSingleNode("lifeTimeWins") as XmlElement;
		if(lifeTimeWins != null)
			m_lifeTimeWins = int.Parse(lifeTimeWins.GetAttribute("num"));
		
		XmlElement lifeTimeLosses = root.SelectSingleNode("lifeTimeLosses") as XmlElement;
		if(lifeTimeLosses != null)
			m_lifeTimeLosses = int.Parse(lifeTimeLosses.GetAttribute("num"));
		
		XmlElement numCampaigns = root.SelectSingleNode("numCampaigns") as XmlElement;
		if(numCampaigns != null)
			m_numCampaigns = int.Parse(numCampaigns.GetAttribute("num"));
		
		XmlElement campaignTimesPlayedFaction = root.SelectSingleNode("campaignTimesPlayedFaction") as XmlElement;
		if(campaignTimesPlayedFaction != null)
			m_campaignTimesPlayedFaction = int.Parse(campaignTimesPlayedFaction.GetAttribute("num"));
		
		XmlElement ELORanking = root.SelectSingleNode("ELORanking") as XmlElement;
		if(ELORanking != null)
			m_ELORanking = float.Parse(ELORanking.GetAttribute("num"));
		
		XmlElement currentRound = root.SelectSingleNode("currentRound") as XmlElement;
		if(currentRound != null)
			m_currentRound = int.Parse(currentRound.GetAttribute("num"));
		
		XmlElement facebookName = root.SelectSingleNode("FacebookName") as XmlElement;
		if(facebookName != null)
			FacebookName = facebookName.GetAttribute("name");
		
		XmlElement username = root.SelectSingleNode("Username") as XmlElement;
        if (username != null)
            Username = username.GetAttribute("name");
		
		
		
		//Medals
		XmlElement campaignBadges = root.SelectSingleNode("campaignBadges") as XmlElement;
		// If the element exists, all five Badge attributes must be present: GetAttribute returns
		// an empty string for an absent one, and bool.Parse throws on that.
		if (campaignBadges != null) 
		{	
			for(int counter = 0; counter < m_campaignBadges.Length; counter++)
			{
				m_campaignBadges[counter] = bool.Parse(campaignBadges.GetAttribute("Badge" + counter.ToString()));
			}
		}
		
		
		//Raid Mode pending
		foreach(XmlElement pendingData in root.SelectNodes("pendingData")) 
		{
			m_raidModePendingData.Add(new RaidModePendingData(float.Parse(pendingData.GetAttribute("rating")), bool.Parse(pendingData.GetAttribute("win"))));
		}
	}
	
	/// <summary>
	/// Runs after the base write, so an upload reads the file just written.
	/// </summary>
	protected override void XMLPostWrite(string fileName)
	{
		base.XMLPostWrite(fileName);
		
		if(m_saveRequiresUpload) 
		{
			TryUploadSaveToServer(null, null);
		}
	}
	
	/// <summary>
	/// Serves both as the timer's Elapsed handler, which runs on a thread-pool thread, and as a
	/// direct call with null arguments; the arguments are ignored. The save file is decrypted and
	/// sent with the derived faction ID, and the result arrives at UpdateMultiplayerSaveFinished.
	/// </summary>
	protected void TryUploadSaveToServer(System.Object source, ElapsedEventArgs e) 
	{
		string fileName = FileController.GetMPSaveNameFromFaction(faction);
		NetworkController.SERVERCOMMS.UpdateMultiplayerSave(UpdateMultiplayerSaveFinished, faction.DerivedFactionID, SimpleEncryption.DecryptFile(FileController.GetFullPath(fileName)));
	}
	
	//On Multiplayer Save complete, where we're going to guess that the playerdata is synced too
	public void UpdateMultiplayerSaveFinished(bool succss) 
	{
		// On failure the timer is enabled, so another attempt starts after 30 seconds; on success
		// it is disabled, ending the retries.
		if(!succss) 
		{
			//Re-run
			m_saveUploadTimer.Enabled = true;
			return;
		}
		m_saveUploadTimer.Enabled = false;
	}

	public string GetWinLossRecord() 
	{
		int winCount = GetLifeTimeWins();
		int lossCount = GetLifeTimeLosses();
		// The string template's %X% and %Y% are replaced; with 12 wins and 5 losses, %X% becomes
		// "12" and %Y% becomes "5".
		return StringDB.Get("S_WIN_LOSS_RECORD").Replace("%X%", winCount.ToString()).Replace("%Y%", lossCount.ToString());
	}
	
	/// <summary>
	/// Local stats are left unchanged here; UpdateStatsPostMatchFinished applies them when the
	/// server answers.
	/// </summary>
	public void FinishMultiplayerGame(float newRating, bool win, bool raidMode) 
	{
		//Push stats
		NetworkController.SERVERCOMMS.UpdateStatsPostMatch(UpdateStatsPostMatchFinished, raidMode, newRating, faction.FactionID, win);
	}
	
	/// <summary>
	/// On success, a win increments wins and posts the new total to the leaderboard and a loss
	/// increments losses; either way the round match count goes up and the rating is replaced. A
	/// failed raid result is queued instead. Every path ends by saving and uploading.
	/// </summary>
	public void UpdateStatsPostMatchFinished(bool success, bool raidMode, float newRating, bool win) 
	{
		if(success) 
		{
			if(win) 
			{
				m_lifeTimeWins++;
				
				OnlineServices.Instance.PostToLeaderBoard(SocialProfile.LeaderboardID_e.L_MULTIPLAYER_MAIN, m_lifeTimeWins);
			}
			else 
			{
				m_lifeTimeLosses++;
			}

			m_campaignTimesPlayedFaction++;	
			m_ELORanking = newRating;
		}
		else if(raidMode) 
		{
			m_raidModePendingData.Add(new RaidModePendingData(newRating, win));
		}
		else 
		{
			// Reached only for a failed non-raid update, whose result is not kept.
			DebugOut.AssertErr(raidMode, "We assume that you have an internet connection when you finish a non-raid multiplayer game, stats will be lost.");
		}
		
		SaveAndUpload();
	}
	
	/// <summary>
	/// Walks the list backwards so removing the current entry does not shift entries not yet
	/// visited. Each entry is removed as soon as it is resent, before the server answers; a resend
	/// that fails is queued again by UpdateStatsPostMatchFinished.
	/// </summary>
	public void UploadPendingData() 
	{
		//Push stats
		for(int counter = m_raidModePendingData.Count - 1; counter >= 0; counter--) 
		{
			RaidModePendingData pending = m_raidModePendingData[counter];
			NetworkController.SERVERCOMMS.UpdateStatsPostMatch(UpdateStatsPostMatchFinished, true, pending.m_rating, faction.FactionID, pending.m_win);
			m_raidModePendingData.Remove(pending);
		}
	}

	class RaidModePendingData 
	{
		public float m_rating;
		public bool m_win;
		
		public RaidModePendingData(float rating, bool win)
		{
			m_rating = rating;
			m_win = win;
		}
	}
	
	/// <summary>
	/// The flag is true only during this SaveData call, so an XMLPostWrite that runs within it
	/// triggers the upload.
	/// </summary>
	public void SaveAndUpload() 
	{
		m_saveRequiresUpload = true;
		SaveData(FileController.GetMPSaveNameFromFaction(faction));
		m_saveRequiresUpload = false;
	}
	
	
	public int GetLifeTimeWins() 
	{
		return m_lifeTimeWins;
	}
	
	public int GetLifeTimeLosses() 
	{
		return m_lifeTimeLosses;
	}
	
	public int GetNumCampaigns() 
	{
		return m_numCampaigns;
	}

	public float GetELORanking() 
	{
		return m_ELORanking;
	}
	
	public int GetCampaignTimesPlayedFaction() 
	{
		return m_campaignTimesPlayedFaction;
	}
	
	public int GetCurrentRound() 
	{
		return m_currentRound;
	}
	
	/// <summary>
	/// Counts the slots set to true, from 0 to 5.
	/// </summary>
	public int NumberCampaignBadgesEarnt() 
	{
		int campBadgeNumber = 0;
		foreach(bool campBadge in m_campaignBadges) 
		{
			if(campBadge)
				campBadgeNumber++;
		}
		return campBadgeNumber;
	}
	
	public void CampaignComplete(int round, int newRound, bool thisFactionWasMostPlayedAndWon) 
	{
		//Only one PP faction can get a medal per end of campaign
		if(thisFactionWasMostPlayedAndWon) 
		{
			// Slots wrap every five rounds: round 7 and round 12 both set slot 2.
			m_campaignBadges[round % 5] = true;
			if(faction.FactionID == "DarkAngels") 
			{
				OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_DA_BLADE_OF_CALIBAN, 100);
			}
			else if(faction.FactionID == "Orks") 
			{
				OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_ORKS_MORE_DAKKA, 100);
			}
		}
		
		// Runs whether or not a badge was earned: the round advances, the campaign count rises and
		// the round's match count restarts at 0.
		m_currentRound = newRound;
		m_numCampaigns++; 
		m_campaignTimesPlayedFaction = 0;

	}

	public void SetDataFromServer(float eloRating, int lifeTimeWins, int lifeTimeLosses, string saveData, int currentRound, int numCampaigns, int currentRoundMatches, string username) 
	{
		// The save XML is read first, so the explicit server values below then overwrite the same
		// fields that XMLReadExtra loaded from it.
		if(saveData != string.Empty) 
		{
			ReadXMLFromDecryptedString(saveData);
		}
		m_ELORanking = eloRating;
		m_lifeTimeWins = lifeTimeWins;
		m_lifeTimeLosses = lifeTimeLosses;
		m_currentRound = currentRound;
		m_numCampaigns = numCampaigns;
		m_campaignTimesPlayedFaction = currentRoundMatches;		
		Username = username;
	}

	public void SetUsernameName(string name)
	{
		Username = name;
	}
	public void SetFacebookName(string name) 
	{
		FacebookName = name;
	}

	public string PlayerName() 
	{
		return Username;
	}

	/// <summary>
	/// Private setters; these change only through the Set methods, XML reading or
	/// SetDataFromServer.
	/// </summary>
	public string FacebookName { get; private set; }
	public string Username { get; private set; }
}
