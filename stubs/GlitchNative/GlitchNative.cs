// Stand-in for the game's native Game Center bridge (GlitchNative); no sign-in service here, it keeps what is reported.
using System.Collections.Generic;
using UnityEngine;

public static class GlitchNative {
	// Highest reported percent per achievement id, and best score per leaderboard id.
	public static readonly Dictionary<string, float> Achievements = new Dictionary<string, float>();
	public static readonly Dictionary<string, long> Leaderboards = new Dictionary<string, long>();

	public static void GameCenterAuthenticate () {
		Debug.Log("GlitchNative: GameCenterAuthenticate");
	}

	public static void GameCenterShowLeaderboards () {
		Debug.Log("GlitchNative: GameCenterShowLeaderboards");
	}

	public static void GameCenterShowAchievements () {
		Debug.Log("GlitchNative: GameCenterShowAchievements");
	}

	public static void GameCenterReportScore (string leaderboardId, long score) {
		Debug.Log("GlitchNative: GameCenterReportScore " + leaderboardId + " " + score);
		long best;
		if (!Leaderboards.TryGetValue(leaderboardId, out best) || score > best) {
			Leaderboards[leaderboardId] = score;
		}
	}

	public static void GameCenterReportAchievement (string achievementId, float percent, bool showBanner) {
		Debug.Log("GlitchNative: GameCenterReportAchievement " + achievementId + " " + percent + " " + showBanner);
		float best;
		if (!Achievements.TryGetValue(achievementId, out best) || percent > best) {
			Achievements[achievementId] = percent;
		}
	}

	public static void GameCenterResetAchievements () {
		Debug.Log("GlitchNative: GameCenterResetAchievements");
		Achievements.Clear();
	}
}
