/*
 * Plays a two-card story before the game starts. BeginStory fades card 1 in, ProgressStory fades
 * card 2 in and hides card 1, and EndStory fades card 2 out and then calls
 * titleCardScript.LoadScene with its default argument. BeginStory and ProgressStory each schedule
 * the next step after 15 s and keep it in timer, which is killed before it is replaced so only the
 * latest fallback stays pending. storyHasEnded stops EndStory from running twice.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
using TMPro;

public class StoryCardScript : MonoBehaviour {

    public Transform storyCard1;
    public Transform storyCard2;

    public Image storyCardImg1;
    public Image storyCardImg2;

    public Image button1;
    public Image button2;

    public TextMeshProUGUI storyText1;
    public TextMeshProUGUI storyText2;

    public TitleCardScript titleCardScript;

    private Coroutine timer;

    private bool storyHasEnded;

    public void BeginStory () {

        // Cleared so that a replayed story can end again.
        storyHasEnded = false;

        if (timer != null) {
            Timer.KillTimer(timer);
        }
        
        timer = Timer.DelayedExecute(() => {
            
            ProgressStory();
            
        }, 15.0f);

        GameDataController.RefreshLangaugeManager();

        storyText1.text = SmartLocalization.LanguageManager.Instance.GetTextValue("story1");
        storyText2.text = SmartLocalization.LanguageManager.Instance.GetTextValue("story2");

        storyText1.GetComponent<GlitchTextMeshProStyle>().RefreshStyle();
        storyText2.GetComponent<GlitchTextMeshProStyle>().RefreshStyle();

        storyCard1.gameObject.SetActive(true);

        // Alpha goes to 0 first because a replay finds card 1 still opaque from last time; without
        // this the tweens would have nothing to fade.
        storyCardImg1.color = storyCardImg1.color.SetA (0.0f);
        button1.color = button1.color.SetA (0.0f);
        storyText1.color = storyText1.color.SetA (0.0f);

        HOTween.To (storyCardImg1, 0.3f, new TweenParms().Prop ("color", storyCardImg1.color.SetA (1.0f), false));
        HOTween.To (button1, 0.3f, new TweenParms().Prop ("color", button1.color.SetA (1.0f), false));
        HOTween.To (storyText1, 0.3f, new TweenParms().Prop ("color", storyText1.color.SetA (1.0f), false));
    }

    public void ProgressStory () {

        if (timer != null) {
            Timer.KillTimer(timer);
        }

        timer = Timer.DelayedExecute(() => {
            
            EndStory();
            
        }, 15.0f);

        storyCard2.gameObject.SetActive(true);

        storyCardImg2.color = storyCardImg2.color.SetA (0.0f);
        button2.color = button2.color.SetA (0.0f);
        storyText2.color = storyText2.color.SetA (0.0f);

        HOTween.To (storyCardImg2, 0.3f, new TweenParms().Prop ("color", storyCardImg2.color.SetA (1.0f), false));
        HOTween.To (button2, 0.3f, new TweenParms().Prop ("color", button2.color.SetA (1.0f), false));
        HOTween.To (storyText2, 0.3f, new TweenParms().Prop ("color", storyText2.color.SetA (1.0f), false));

        // This 0.4 s delay, just past card 2's 0.3 s fade-in, is not kept in timer, so killing
        // timer does not cancel it.
        Timer.DelayedExecute(() => {

            storyCard1.gameObject.SetActive(false);

        }, 0.4f);
    }

    public void EndStory () {

        if (storyHasEnded == true) {
            return;
        }

        if (timer != null) {
            Timer.KillTimer(timer);
        }

        HOTween.To (storyCardImg2, 0.3f, new TweenParms().Prop ("color", storyCardImg2.color.SetA (0.0f), false));
        HOTween.To (button2, 0.3f, new TweenParms().Prop ("color", button2.color.SetA (0.0f), false));
        HOTween.To (storyText2, 0.3f, new TweenParms().Prop ("color", storyText2.color.SetA (0.0f), false));

        // Only the card image's alpha is restored here; the button and text stay at 0 until
        // ProgressStory zeroes them and fades them in again.
        Timer.DelayedExecute(() => {

            storyCard2.gameObject.SetActive(false);

            storyCardImg2.color = storyCardImg2.color.SetA (1.0f);

            titleCardScript.LoadScene();

        }, 0.4f);

        // Set at once, not in the delayed callback, so a second call within the 0.4 s already
        // returns early.
        storyHasEnded = true;
    }
}
