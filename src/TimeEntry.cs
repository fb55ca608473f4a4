using System;
using System.Collections.Generic;

public class TimeEntry {
	public enum Medal { BRONZE, SILVER, GOLD }

	public bool bUnlocked {get; private set;}
	public string ID {get; private set;}
	public string name {get; private set;}
	public string image {get; private set;}
	public Level currentLevel {get; private set;}
	public List<Level> levels {get; private set;}

	/// <summary>
	/// Deep copy: each level is copied, and currentLevel points at the copy at the same index. A
	/// current level not in the list is kept as it is.
	/// </summary>
	public TimeEntry(TimeEntry template) {
		ID = template.ID;
		name = template.name;
		image = template.image;
		bUnlocked = template.bUnlocked;

		levels = new List<Level>();
		for (int i = 0; i < template.levels.Count; i++) {
			levels.Add(new Level(template.levels[i]));
		}

		int currentIndex = template.levels.IndexOf(template.currentLevel);
		currentLevel = currentIndex >= 0 ? levels[currentIndex] : template.currentLevel;
	}

	public TimeEntry(string _ID, string _name, string _image, List<Level> _levels) {
		ID = _ID;

		// For example, "S_DAY12" becomes the S_DAY text, a space and "12".
		if(_name.StartsWith("S_DAY")) { // time entry names are exceptional in that they can be 'day XX' and have to be parsed differently, ugh.
			string appendix = TextHelper.Slice(_name, "S_DAY".Length, _name.Length);
			name = StringDB.Get("S_DAY") + " " + appendix;
		}
		else {
			name = StringDB.Get(_name);
		}
		image = _image;
		bUnlocked = false;

		// The list is kept, not copied. With no levels, currentLevel stays null.
		levels = _levels;
		if (levels.Count > 0) {
			currentLevel = levels[0];
		}
	}

	public Level GetLevel(string ID) {
		for (int i = 0; i < levels.Count; i++) {
			if (levels[i].ID == ID) {
				return levels[i];
			}
		}

		return null;
	}

	/// <summary>
	/// An unknown ID falls back to the first level. With no levels nothing changes and nothing is
	/// logged.
	/// </summary>
	public void SetCurrentLevel(string ID) {
		for (int i = 0; i < levels.Count; i++) {
			if (levels[i].ID == ID) {
				currentLevel = levels[i];
				return;
			}
		}

		// If we can't find the level, fall back to the first level.
		if (levels.Count > 0) {
			DebugOut.LogWarning("Could not find level "+ID);
			currentLevel = levels[0];
		}
	}

	/**
	 * Have we gotten at least silver in all levels? 
	 */
	public bool AllVictories() {
		// Only AVAILABLE and BRONZE fail. An empty list returns true.
		foreach (Level level in levels) {
			if (level.currentState == Level.LevelState.LEVEL_AVAILABLE || level.currentState == Level.LevelState.LEVEL_BRONZE) {
				return false;
			}
		}

		return true;
	}

	/**
	 * Returns a float between 0-1 depending on the player's achievement.
	 * 
	 * Bronze gives 1 point, silver 2 and gold 3; a skirmish counts for at most 2 points, other levels for 3.
	 */
	public float completionRatio {
		get {
			int maxPoints = 0;
			int points = 0;

			foreach (Level level in levels) {
				if (level.type == Level.LevelType.LEVEL_SKIRMISH) {
					maxPoints += 2;
				}
				else {
					maxPoints += 3;
				}

				if (level.currentState == Level.LevelState.LEVEL_BRONZE) {
					points += 1;
				}
				else if (level.currentState == Level.LevelState.LEVEL_SILVER) {
					points += 2;
				}
				else if (level.currentState == Level.LevelState.LEVEL_GOLD) {
					points += 3;
				}
			}

			// For example, one skirmish at silver and one other level at bronze gives (2+1)/(2+3)
			// = 0.6. No levels gives 0/0, which is NaN.
			float result = (float)points / (float)maxPoints;

			return result;
		}
	}

	public Medal GetMedal() {
		float ratio = completionRatio;

		// For example, 0.6 is silver, and exactly 0.5 is still bronze.
		if (ratio <= 0.5f) {
			return Medal.BRONZE;
		}
		else if (ratio < 1.0f) {
			return Medal.SILVER;
		}
		else if (ratio >= 1.0f) {
			return Medal.GOLD;
		}
#pragma warning disable
		// Reached by a NaN ratio, which fails every comparison above.
		return Medal.BRONZE;
#pragma warning restore
	}

	///
	/// Game functions
	///
	public void Unlock() {
		bUnlocked = true;
	}
}
