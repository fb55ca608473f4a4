using UnityEngine;
using System;

public class SocialProfile : SocialProfileBase
{
	public static SocialProfile Instance{get;private set;}

	protected override void Start()
	{
		// Instance stays null until this Start runs.
		Instance = this;
		SettEnumTypes(typeof(AchievementID_e),typeof(LeaderboardID_e));
		base.Start();
	}

	///These are the achievements set up via google and amazon games.
	///Before adding these make sure you've added the with google/amazon.
	///Be sure to set the fields A_MIN = 0 and A_MAX = X where X is the number of achievements.
	public enum AchievementID_e
	{
		A_MIN = 0,
		
		//general
		A_GENERAL_DEEP_STRIKE,
		A_GENERAL_COMBAT_SQUAD,
		A_GENERAL_ASTRONOMICAN,

		//DA
		A_DA_DEATH_FROM_ABOVE,
		A_DA_SKILLED_RIDER,
		A_DA_GETS_HOT,
		A_DA_RAMSHACKLE,
		A_DA_ANGELS_OF_DEATH,
		A_DA_FOR_THE_EMPORER,
		A_DA_NEVER_FORGET,
		A_DA_PURITY_SEAL,
		A_DA_XENOS_PURGATION,
		A_DA_BLADE_OF_CALIBAN,
		A_DA_CHAPTER_MASTER,
		A_DA_NEOPHYTE,
		A_DA_BATTLE_BROTHER,
		A_DA_EXTERMINATUS,

		//orks
		A_ORKS_RUNTHERDA,
		A_ORKS_ZOGWORTS_CURSE,
		A_ORKS_RED_WUNZ_GO_FASTA,
		A_ORKS_FURIOUS_CHARGE,
		A_ORKS_EADBANGER,
		A_ORKS_STIKBOMB_CHUKKA,
		A_ORKS_PROPHET_OF_THE_WAAAGH,
		A_ORKS_MOB_RULE,
		A_ORKS_ERE_WE_GO,
		A_ORKS_MORE_DAKKA,
		A_ORKS_ARCH_ARSONIST,
		A_ORKS_GROT,
		A_ORKS_IRONGOB,
		A_ORKS_DA_GREEN_TIDE,

		/// <summary>
		/// New achievements go just above A_MAX. Inserting mid-list shifts the int ids passed on
		/// for every later entry.
		/// </summary>
		A_MAX,
	}

	public void EarnedAchievementProgress(AchievementID_e achievementId, float progress)
	{
		// Both sentinels are excluded: with the 31 entries above, valid ids run 1 to 31 and A_MAX
		// is 32.
		if (achievementId>AchievementID_e.A_MIN && achievementId<AchievementID_e.A_MAX)
		{
			Log ("awarding known achievement." + achievementId.ToString());
		}
		else
		{
			Log ("potentially DLC added achievement, awarding if possible.");
		}
		// Ids outside that range are still forwarded, as both the int value and the enum name.
		InternalEarnedAchievementProgress((int)achievementId, achievementId.ToString(), progress);
	}

	///These are the leaderboards set up for the game via google and amazon games.
	///Before adding anything check you've added it with google/amazon.
	///Be sure to set the fields L_MIN = 0 and L_MAX = X where X is the number of leaderboards.
	public enum LeaderboardID_e
	{
		L_MIN = 0,

		L_MULTIPLAYER_MAIN,
		
		L_MAX,
	}
	
	public void SubmitLeaderboardScore(LeaderboardID_e leaderboardID, int score)
	{
		// Unlike achievements, out-of-range leaderboards are dropped. L_MULTIPLAYER_MAIN is 1, so
		// it is the only one passed on.
		if (leaderboardID>LeaderboardID_e.L_MIN && leaderboardID<LeaderboardID_e.L_MAX)
		{
			InternalSubmitLeaderboardScore((int)leaderboardID, score);
		}
		else
		{
			Log ("Not submitting leaderboard score as we don't have a valid leaderboard. Leaderboard is: " + leaderboardID.ToString());
		}
	}

	public void ShowLeaderboard(LeaderboardID_e leaderboardID)
	{
		if (leaderboardID>LeaderboardID_e.L_MIN && leaderboardID<LeaderboardID_e.L_MAX)
		{
			InternalShowLeaderboard((int)leaderboardID);
		}
		else
		{
			Log ("Not showing leaderboard as we don't have a valid leaderboard. Leaderboard is: " + leaderboardID.ToString());
		}
	}

	public void UpdateHighScorePoints()
	{
		if (Game.Instance.AMAZON_VERSION)
		{
			// When the Amazon service is not ready, no score is submitted.
			if (AGSClient.IsServiceReady())
			{
				Int32 score = 0;

				AGSLeaderboardsClient.SubmitScore("HighScores", score);
			}
		}
	}

}
