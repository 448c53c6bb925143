/*
 * Runs the jiu-jitsu minigame as a delegate state machine that Update steps only while the game is
 * started, unpaused and not ended. Intro runs the countdown and an optional one-time tutorial,
 * then enters Play. Play shows challenge groups from JudoMatchSettings, counts completions, raises
 * difficulty, and refills a draining bom meter. At the end of each cycle it plays a queued bear
 * animation and waits in a summary state before the next cycle. When the meter drops below zero,
 * it fails the current challenges and reports points and perfect slides through GameEnded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;

public class JudoControl : MiniGameControl {
    public static JudoControl instance;

    [InspectorNote("Settings", NoteColor.yellow)]
    public bool __settings;

    public Separator _difficulty;
    public int increaseDifficultyTo1After;
	public int increaseDifficultyTo2After;
	public float maxTouchDistance;

    public Separator _points;
    public int pointsPerChallenge = 1;
    public int pointsPerChallengeGroup = 1;
    public int challengesPerCycle;

    public Separator _time;
    public float bomTimePerChallenge;

    public float perfectSlideAccuracy = 0.75f;

	public Separator _animation;
	public float failTweenTime;
    public float animationWaitTime;
    public int animationCount;

	[InspectorNote("Internal (public)", NoteColor.pink)]
	public bool __internal;
	public int difficulty;
	public ChallengeGroup currentChallengeGroup;

    private JudoMatchSettings judoMatchSettings;
    /// <summary>
    /// Ranges up to 1. Each play frame drains deltaTime/bomMaxTime, so a full meter empties in
    /// bomMaxTime seconds without completions.
    /// </summary>
    private float bomMeter;    
    private int points;
    private int challengeCounterPerCycle;
    private int challengeCounterTotal;
    private float accuracyAccumulated;
    private float accuracyCount;
    /// <summary>
    /// Chosen just before the last challenge of a cycle, so the same ID selects the
    /// animation-matched group and then the bear animation at cycle end.
    /// </summary>
    private int queuedAnimationID;
    private int queuedShortAnimationID;
    private float animationWaitTimer;
    private bool didShowTutorial;
    private int perfectSlides;
    
	/// <summary>
	/// Current per-frame handler; each Set… method assigns it and resets the counters that state
	/// relies on.
	/// </summary>
	private System.Action state;

	public override void Awake() 
    {
        base.Awake();

        instance = this;
        judoMatchSettings = GetComponent<JudoMatchSettings>();
        audioCtrl = Camera.main.GetComponent<MiniGameAudioControl>();

        SetIntroState();
		points = 0;
        bomMeter = 1f;
        queuedAnimationID = 0;
        queuedShortAnimationID = 0;

        AchievementsManager.NewSession();
    }
    
	void Update() {
		if(!gameStarted || gamePaused || gameEnded) {return;}
		
		if(state != null) state();
	}

	private void SetIntroState()
	{
		HideAllChallenges();
        points = 0;
		// Difficulty is not reset here, so it carries over within the component's lifetime.
		state = IntroState;
        challengeCounterTotal = 0;
    }
	private void IntroState()
	{
		if(!gameCountdownOver) {
            // didShowTutorial ensures the tutorial starts at most once even though IntroState runs
            // every frame until the countdown ends.
            if (ShowTutorial && !didShowTutorial)
            {
                TutorialController.Instance.StartTutorial(0);
                didShowTutorial = true;
            }

			CountdownToStart();
        }
		else
        {
			SetPlayState();
        }
	}

	private void SetPlayState()
	{
        challengeCounterPerCycle = 0;
        // Reshuffles the lists before the first group of the cycle is drawn.
        judoMatchSettings.ResetOrder();
        ShowNextChallenge();
		state = PlayState;
	}

	private void PlayState()
	{
        HoveringChallenge();
        
        if (IsCurrentChallengeComplete())
        {
            challengeCounterPerCycle++;
            challengeCounterTotal++;

            // Integer division counts whole cycles. Example: with challengesPerCycle 3 and
            // increaseDifficultyTo1After 2, the sixth completed challenge gives 6/3 = 2 and sets
            // difficulty 1. Nothing shown lowers it again.
            if(challengeCounterTotal / challengesPerCycle >= increaseDifficultyTo1After) {
                difficulty = 1;
            }
            if(challengeCounterTotal / challengesPerCycle >= increaseDifficultyTo2After) {
                difficulty = 2;
            }

            HideAllChallenges();
            if (challengeCounterPerCycle >= challengesPerCycle)
            {
                points += pointsPerChallengeGroup;

                // A cycle that ends with more than half the meter left counts as a perfect slide,
                // with a bonus message, sound and achievement call.
                if(bomMeter > 0.5f) {
                    perfectSlides++;

                    Vector3 pos = new Vector3(Screen.width/2f, Screen.height/4f, 0);
                    BonusText bt = new BonusText(LanguageManager.Instance.GetTextValue("Ingame.BonusMessage.Juijitsu.PerfectSlide") + "!", 1.2f, Color.red, 100);
                    guiCtrl.SpawnBonusMessage(bt, pos);
                    SystemAudioController.Instance.PlayOneShot("BonusAction");

                    AchievementsManager.JiujitsuPerfectMove();
                }

                // Adding 1 and clamping always refills the meter completely at the end of a cycle.
                bomMeter += 1f;
                if (bomMeter > 1f)
                    bomMeter = 1f;

                JudoBearManager.instance.DoAnimation(this.queuedAnimationID);

                StartCoroutine(PlayLevelCompleteSounds());
                
                SetPlaySummaryState();
            }
            else
            {
                
                // A partial refill of bomTimePerChallenge seconds' worth. Example: with bomMaxTime
                // 10 and bomTimePerChallenge 2, it adds 0.2.
                bomMeter += bomTimePerChallenge / bomMaxTime;
                // Increase boom meter
                
                if (bomMeter > 1f)
                    bomMeter = 1f;

                points += pointsPerChallenge;
                JudoBearManager.instance.DoShortAnimation(this.queuedShortAnimationID);

                // Example: with challengesPerCycle 3, the second completion makes the counter 2,
                // so the group shown next is the cycle's last one and is tied to the queued
                // animation.
                if (challengeCounterPerCycle == challengesPerCycle - 1)
                {
                    queuedAnimationID = Random.Range(0, animationCount);
                    // ID 4 is redrawn while the bear's x scale is positive.
                    while (queuedAnimationID == 4 && JudoBearManager.instance.transform.localScale.x > 0f)
                        queuedAnimationID = Random.Range(0, animationCount);
                    ShowNextChallenge(queuedAnimationID);
                } else
                {
                    ShowNextChallenge();
                }

                StartCoroutine(PlayChallengeCompleteSounds());
            }
        }
        
        // Drains on every play frame, including a frame that just refilled the meter.
        bomMeter -= Time.deltaTime /bomMaxTime;

        bool ignoreGameover = challengeCounterPerCycle >= challengesPerCycle - 1 && currentChallengeGroup.GetProgress() > 0.5f;
        ignoreGameover = false;

        // Returning here leaves the GUI showing the last values drawn before game over.
        if (bomMeter < 0 && !ignoreGameover)
        {
            Debug.Log(ignoreGameover);
            SetGameOverState();
			return;
		}

        guiCtrl.UpdateProgressBar(bomMeter);
		guiCtrl.UpdateScore(points);
    }

    private void SetPlaySummaryState()
    {
        // No challenge is hovered during the summary, so the swipe loop is faded out here, where
        // HoveringChallenge no longer runs.
        audioCtrl.FadeOutClip("SwipeOngoing", 0.35f);
        animationWaitTimer = 0f;
        state = PlaySummaryState;
    }

    private void PlaySummaryState()
    {
        animationWaitTimer += Time.deltaTime;

        // SetPlayState resets the per-cycle counter and reorders the groups for the next cycle.
        if(animationWaitTimer > animationWaitTime)
            SetPlayState();
    }

    private void SetGameOverState() {
        state = GameOverState;
        // GameOverState does nothing, so the machine stays here after reporting the result once.
        foreach (Challenge c in currentChallengeGroup.challenges)
        {
            c.DoFail();
        }
        GameEnded(points, perfectSlides);
	}
	private void GameOverState() {
    }
    
    private void HoveringChallenge()
    {
        bool isHovering = false;
        // Only the first in-progress challenge shapes the pitch because of the break. Example:
        // progress 0.6 gives pitch 1 + 0.2 = 1.2.
        float rawPitch = 1f;

        foreach (Challenge c in currentChallengeGroup.challenges)
        {
            if (c.IsInProgress())
            {
                rawPitch += (c.progress / 3f);
                isHovering = true;
                break;
            }
        }
         
        
        if (isHovering)
        {
            audioCtrl.Play("SwipeOngoing", true, rawPitch);
            audioCtrl.FadeInClip("SwipeOngoing", 0.5f);
        }
        else
        {
            audioCtrl.FadeOutClip("SwipeOngoing", 0.5f);
        }
    }
    
    /// <summary>
    /// An animationID of -1 requests a plain group rather than an animation group.
    /// </summary>
    public void ShowNextChallenge(int animationID = -1)
    {
        // Hide all other challenges in the scene
        HideAllChallenges();

        // Take the next challenge, and show it
        this.currentChallengeGroup = judoMatchSettings.GetNextChallengeGroup(difficulty, animationID);
    }


	public bool IsCurrentChallengeComplete()
	{
		// A null or empty group never counts as complete, so play cannot advance past it.
		if(currentChallengeGroup != null && currentChallengeGroup.challenges.Count > 0)
		{
			bool isComplete = true;
			foreach(Challenge c in currentChallengeGroup.challenges)
			{
				if(!c.IsCompletelyFinished())
				{
					isComplete = false;
					break;
				}
			}
			return isComplete;
		}
		else{
			return false;
		}
	}

	private void HideAllChallenges()
	{
		// Hides every active Challenge in the scene, not only the current group's.
		foreach(Challenge c in FindObjectsOfType<Challenge>())
		{
			c.Hide();
		}
	}

    private IEnumerator PlayLevelCompleteSounds()
    {
        // The integer Random.Range excludes its upper bound, giving SwipeCompleted1–3 and
        // SmallMove1–5; three small moves follow at staggered delays.
        audioCtrl.Play("SwipeCompleted" + Random.Range(1,4), false, 1f, true, 1f);

        yield return new WaitForSeconds(0.25f);
        audioCtrl.Play("SmallMove" + Random.Range(1, 6), false, Random.Range(0.8f, 1.2f), true, Random.Range(0.7f, 0.9f));

        yield return new WaitForSeconds(0.2f);
        audioCtrl.Play("SmallMove" + Random.Range(1, 6), false, Random.Range(0.8f, 1.2f), true, Random.Range(0.7f, 0.9f));

        yield return new WaitForSeconds(0.22f);
        audioCtrl.Play("SmallMove" + Random.Range(1, 6), false, Random.Range(0.8f, 1.2f), true, Random.Range(0.7f, 0.9f));
    }

    /// <summary>
    /// The per-challenge variant, with a single follow-up small-move sound.
    /// </summary>
    private IEnumerator PlayChallengeCompleteSounds()
    {       
        audioCtrl.Play("SwipeCompleted" + Random.Range(1,4), false, 1f, true, 1f);
        
        yield return new WaitForSeconds(0.25f);
        audioCtrl.Play("SmallMove" + Random.Range(1, 6), false, Random.Range(0.8f, 1.2f), true, Random.Range(0.7f, 0.9f));       
    }
}
