using System.Reflection;
using Xunit;

public class AchievementsTests {

	static float Reported(string id) {
		return GlitchNative.Achievements[id];
	}

	[Fact]
	public void ProgressIsReportedAsPercentOfEachTargetAndNeverFalls() {
		GlitchNative.Achievements.Clear();
		typeof(AchievementsManager).GetField("pancakesCatchLastReport", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
		AchievementsManager.NewSession();
		for (int i = 0; i < 250; i++) {
			AchievementsManager.PancakeFlipped();
		}
		for (int i = 0; i < 60; i++) {
			AchievementsManager.PancakeGreatCatch();
		}
		for (int i = 0; i < 15; i++) {
			AchievementsManager.JiujitsuPerfectMove();
		}
		AchievementsManager.PurikuraPhoto(4);
		Assert.False(GlitchNative.Achievements.ContainsKey(AchievementsManager.AchievementPurikuraPhoto));
		AchievementsManager.PurikuraPhoto(5);
		AchievementsManager.PurikuraPhoto(6);
		for (int i = 0; i < 3; i++) {
			AchievementsManager.BearistaFinishCup();
		}
		AchievementsManager.BearistaSpill();
		AchievementsManager.BearistaFinishCup();

		Assert.Equal(25f, Reported(AchievementsManager.AchievementPancakeFlip), 3);
		Assert.Equal(51f, Reported(AchievementsManager.AchievementPancakeCatch), 3);
		Assert.Equal(100f, Reported(AchievementsManager.AchievementJiujitsuMove15), 3);
		Assert.Equal(30f, Reported(AchievementsManager.AchievementJiuJitsuMove50), 3);
		Assert.Equal(100f, Reported(AchievementsManager.AchievementPurikuraPhoto), 3);
		Assert.Equal(20f, Reported(AchievementsManager.AchievementPurikuraPhoto10), 3);
		Assert.Equal(30f, Reported(AchievementsManager.AchievementBearistaSpill), 3);

		for (int i = 60; i < 100; i++) {
			AchievementsManager.PancakeGreatCatch();
		}
		Assert.Equal(100f, Reported(AchievementsManager.AchievementPancakeCatch), 3);
	}
}
