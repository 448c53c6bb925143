/*
 * Tracks per-session progress for mini-game achievements and passes scores and progress to the
 * native layer through GlitchNative. Game code calls the event methods, and each one bumps a
 * static counter and reports progress as the counter divided by a target. ReportAchievement then
 * scales that fraction to a percentage. Some events report on every call, while the catch, segway
 * and survive paths report only once progress has moved past a threshold since their last report.
 * All state is static, so one shared set of counters exists per process.
 */
using UnityEngine;

public class AchievementsManager {

	public const string AchievementPancakeFlip = "freefurall.flippinawesome.flip";
	public const string AchievementPancakeCatch = "freefurall.flippinawesome.greatcatch";

	public const string AchievementSegwayOffroad = "freefurall.wheeldeal.offroad";
	public const string AchievementSegwayDrive = "freefurall.wheeldeal.drive";

	public const string AchievementJiujitsuMove15 = "freefurall.wayofthebear.moves15";
	public const string AchievementJiuJitsuMove50 = "freefurall.wayofthebear.moves50";

	public const string AchievementPurikuraPhoto = "freefurall.photofinish.photo";
	public const string AchievementPurikuraPhoto10 = "freefurall.photofinish.photos10";

	public const string AchievementFoodcourtSurvive = "freefurall.sampleking.survive";
	public const string AchievementFoodcourtCheese = "freefurall.sampleking.cheese";

	public const string AchievementBearistaSpill = "freefurall.bearista.spill";
	public const string AchievementBearistaServe= "freefurall.bearista.serve";

	public const string LeaderboardHighscore		= "freefurall.score";
	public const string LeaderboardSegway			= "freefurall.scorewheeldeal";
	public const string LeaderboardJiuJitsu		= "freefurall.scorewayofthebear";
	public const string LeaderboardPurikura		= "freefurall.scorephotofinish";
	public const string LeaderboardFoodcourt		= "freefurall.scoresampleking";
	public const string LeaderboardBearista      = "freefurall.scorebearista";
	public const string LeaderboardPancakes		= "freefurall.scoreflippinawesome";
	
	/// <summary>
	/// Each target is the denominator of counter / target, so 500 flips report 0.5, sent on as 50.
	/// </summary>
	private const int pancakesFlipMax = 1000;
	static int pancakesFlipCounter = 0;
	
	private const int pancakesCatchMax = 100;
	static int pancakesCatchCounter = 0;
	
	private const float segwayOffroadMax = 500.0f;
	/// <summary>
	/// Holds the counter value at the last offroad report; another report goes out only once the
	/// counter has grown by more than 100 past it.
	/// </summary>
	static float segwayOffroadLastReport = 0.0f;
	static float segwayOffroadCounter = 0.0f;
	
	private const float segwayDriveMax = 1000.0f;
	static float segwayDriveLastReport = 0.0f;
	static float segwayDriveCounter = 0.0f;
	
	private const int jiuJitsuFirstMoveMax = 15;
	private const int jiuJitsuSecondMoveMax = 50;
	static int jiujitsuMovesCounter = 0;
	
	private const int purikuraPhotoMax = 10;
	static int purikuraPhotoCounter = 0;
	
	private const float foodcourtSurviveMax = 2.0f;
	static float foodcourtSurviveLastReport = 0.0f;
	static float foodcourtSurviveTimer = 0.0f;
	
	private const int foodcourtCheeseMax = 10;
	static int foodcourtCheeseCounter = 0;
	
	private const int bearistaSpillMax = 10;
	/// <summary>
	/// Counts cups finished since the last spill; BearistaSpill sets it back to 0.
	/// </summary>
	static float bearistaSpillCounter = 0.0f;
	
	private const int bearistaServeMax = 100;
	static float bearistaServeCounter = 0.0f;

	/// <summary>
	/// Only forwards to the native layer; nothing in this class waits for or checks the result of a
	/// native call.
	/// </summary>
	public static void Init()
	{
		GlitchNative.GameCenterAuthenticate();
	}
	

	
	public static void ShowLeaderboards()
	{
		GlitchNative.GameCenterShowLeaderboards();
	}
	
	public static void ShowAchievements()
	{
		GlitchNative.GameCenterShowAchievements();
	}
	
	/// <summary>
	/// Sends the raw integer score to a leaderboard id such as LeaderboardHighscore, with no
	/// scaling.
	/// </summary>
	public static void ReportScore(string id, int score)
	{
		GlitchNative.GameCenterReportScore(id, score);
	}
	
	/// <summary>
	/// Takes progress as a fraction and multiplies it by 100 before the native call, so 0.25
	/// becomes 25; values above 1 are passed on as they are, e.g. 1200 flips give 120.
	/// </summary>
	public static void ReportAchievement(string id, float score, bool showBanner)
	{
		GlitchNative.GameCenterReportAchievement(id, score * 100, showBanner);
	}

	public static void ResetAchievements()
	{
		GlitchNative.GameCenterResetAchievements();
	}
	
	
	/// <summary>
	/// Sets every progress counter back to zero, so achievement progress counts within one session
	/// rather than across sessions.
	/// </summary>
	public static void NewSession()
	{
		bearistaServeCounter = 0.0f;
		bearistaSpillCounter = 0.0f;
		foodcourtCheeseCounter = 0;
		jiujitsuMovesCounter = 0;
		pancakesCatchCounter = 0;
		pancakesFlipCounter = 0;
		purikuraPhotoCounter = 0;
		segwayDriveCounter = 0.0f;
		segwayOffroadCounter = 0.0f;
		foodcourtSurviveTimer = 0.0f;
	}
	
	/// <summary>
	/// Holds the catch count at the last great-catch report, for the threshold in
	/// PancakeGreatCatch.
	/// </summary>
	static int pancakesCatchLastReport = 0;
	public static void PancakeFlipped()
	{
		pancakesFlipCounter ++;
		// Reports on every flip, so the 1000th flip sends 100.
		ReportAchievement(AchievementPancakeFlip, (float)pancakesFlipCounter / pancakesFlipMax, true);
	}
	
	public static void PancakeGreatCatch()
	{
		pancakesCatchCounter ++;
		// Reports when the count has risen by more than 50 since the last report, or has reached
		// the target of 100; 51 catches report 51%, and the 100th reports 100%.
		if(pancakesCatchCounter - pancakesCatchLastReport > jiuJitsuSecondMoveMax || pancakesCatchCounter >= pancakesCatchMax)
		{
			pancakesCatchLastReport = pancakesCatchCounter;
			ReportAchievement(AchievementPancakeCatch, pancakesCatchCounter/ (float)pancakesCatchMax, true);
		}
	}
	
	public static void SegwayOffroadIncrement(float magnitude)
	{
		segwayOffroadCounter += magnitude;
		// Example: with increments of 30, the first report comes at 120 (120 - 0 > 100) and sends
		// 24 against the 500 target; the next waits until the counter passes 220.
		if(segwayOffroadCounter - segwayOffroadLastReport > 100)
		{
			segwayOffroadLastReport = segwayOffroadCounter;
			ReportAchievement(AchievementSegwayOffroad, segwayOffroadCounter / segwayOffroadMax, true);
		}
	}
	
	public static void SegwayDriveIncrement(float magnitude)
	{
		segwayDriveCounter += magnitude;
		// Uses the same throttle as offroad against the 1000 target, so a report at 150 sends 15.
		if(segwayDriveCounter - segwayDriveLastReport > 100)
		{
			segwayDriveLastReport = segwayDriveCounter;
			ReportAchievement(AchievementSegwayDrive, segwayDriveCounter / segwayDriveMax, true);
		}
	}
	
	public static void JiujitsuPerfectMove()
	{
		jiujitsuMovesCounter ++;
		// Both achievements share one counter, so at the 15th move the first reports 100 while the
		// second reports 30.
		ReportAchievement(AchievementJiujitsuMove15, (float)jiujitsuMovesCounter/jiuJitsuFirstMoveMax, true);
		ReportAchievement(AchievementJiuJitsuMove50, (float)jiujitsuMovesCounter/jiuJitsuSecondMoveMax, true);
	}
	
	public static void PurikuraPhoto(int dropTargets)
	{
		// Photos with fewer than 5 drop targets count toward neither achievement.
		if(dropTargets >= 5)
		{
			// Progress is a fraction of 1, so one photo completes it (100%).
			ReportAchievement(AchievementPurikuraPhoto, 1f, true);
			purikuraPhotoCounter ++;
			ReportAchievement(AchievementPurikuraPhoto10, (float)purikuraPhotoCounter/purikuraPhotoMax, true);
		}
	}
	
	public static void FoodcourtSurviveTime()
	{
		// Adds this frame's Time.deltaTime, so the measured time is only right if the method is
		// called once per frame.
		foodcourtSurviveTimer += Time.deltaTime;
		// Reports whenever more than 3 seconds have built up since the last report; progress is
		// measured against 120 seconds, so 60 s sends 50.
		if(foodcourtSurviveTimer - foodcourtSurviveLastReport > 3)
		{
			foodcourtSurviveLastReport = foodcourtSurviveTimer;
			ReportAchievement(AchievementFoodcourtSurvive, foodcourtSurviveTimer / 120.0f, true);
		}
	}
	
	public static void FoodcourtCheese()
	{
		foodcourtCheeseCounter ++;
		ReportAchievement(AchievementFoodcourtCheese, (float)foodcourtCheeseCounter/foodcourtCheeseMax, true);
	}
	
	public static void BearistaServe()
	{
		bearistaServeCounter ++;
		// bearistaServeCounter is a float, so this division is floating point without a cast; 25
		// serves send 25.
		ReportAchievement(AchievementBearistaServe, bearistaServeCounter/bearistaServeMax, true);
	}
	
	public static void BearistaFinishCup()
	{
		bearistaSpillCounter ++;
		// The run grows until BearistaSpill clears it, so 10 cups in a row without a spill send
		// 100.
		ReportAchievement(AchievementBearistaSpill, bearistaSpillCounter/bearistaSpillMax, true);
	}
	
	public static void BearistaSpill()
	{
		bearistaSpillCounter = 0;
	}
	
}
