/*
 * Loops a tap hint using time-scale-independent updates. StartTap moves the splat to startPos,
 * MoveIn slides it to endPos, DoTap rocks the hand twice, and MoveOut slides the splat back and
 * calls StartTap(false), so the cycle repeats until KillTapper. The tween field holds the current
 * step so that StartTap and KillTapper can kill it.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class TutorialTappingController : MonoBehaviour {

    public Image theSplat;
    public Image theTapper;

    private Vector2 startPos = new Vector2 (350.0f, -350.0f);
    private Vector2 endPos = new Vector2 (0.0f, -73.0f);

    private Vector3 startRotation = Vector3.zero;

    private Tweener tween;

    public void KillTapper () {
        // Acts only while a tracked tween is running; the rotation tweens in MoveOut are not
        // stored in tween and are not killed.
        if (tween != null && !tween.isComplete) {
            tween.Kill ();
            MoveOut(true);
        }

    }

    public void StartTap (bool justStarted = true) {


        if (tween != null && !tween.isComplete) {
            tween.Kill ();
        }
       
        

        if (justStarted) {
            // The first call takes 3 s to reach startPos and later cycles take 5 s, so the hint
            // waits longer between repeats.
            tween = HOTween.To (theSplat.rectTransform, 3.0f, new TweenParms ().Prop ("anchoredPosition", startPos).UpdateType (UpdateType.TimeScaleIndependentUpdate).OnComplete (() => {
                MoveIn ();
            }));
        }

        else {
            tween = HOTween.To (theSplat.transform, 5.0f, new TweenParms ().Prop ("anchoredPosition", startPos).UpdateType (UpdateType.TimeScaleIndependentUpdate).OnComplete (() => {
                MoveIn ();
            }));
        }
    }

    void MoveIn () {
        tween = HOTween.To (theSplat.transform, 0.6f, new TweenParms ().Prop ("anchoredPosition", endPos).Ease(EaseType.EaseInOutQuart).UpdateType (UpdateType.TimeScaleIndependentUpdate).OnComplete (() => {
            DoTap (true);
        }));
    }

    void DoTap (bool repeat = true) {
        
        // Each tap is a 0.2 s turn to -15 degrees about z and back. The splat is hidden after the
        // first step and shown again on completion.
        tween = HOTween.To (theTapper.transform, 0.2f, new TweenParms ().Prop ("localRotation", Vector3.forward * -15).Loops (2, LoopType.YoyoInverse).UpdateType (UpdateType.TimeScaleIndependentUpdate).OnStepComplete (() => {
            if (theSplat.enabled) {
                theSplat.enabled = false;
            }
        }).OnComplete (()=> {
            theSplat.enabled = true;

            if (repeat) {    
                DoTap(false);
            }
            else {
                MoveOut ();
            }

        }));
    }

    void MoveOut (bool fast = false) {

        // The fast path, used by KillTapper, resets the hand and splat without setting tween or
        // restarting the cycle.
        if (fast) {
            HOTween.To (theTapper.transform, 0.1f, new TweenParms ().Prop ("localRotation", startRotation).UpdateType (UpdateType.TimeScaleIndependentUpdate).OnComplete (()=> {
                theSplat.enabled = false;
            }));

            HOTween.To (theSplat.transform, 0.2f, new TweenParms ().Prop ("anchoredPosition", startPos).UpdateType (UpdateType.TimeScaleIndependentUpdate));
        }
        else {
            
            HOTween.To (theTapper.transform, 0.2f, new TweenParms ().Prop ("localRotation", startRotation).UpdateType (UpdateType.TimeScaleIndependentUpdate).OnComplete (()=> {
                theSplat.enabled = false;
            }));

            tween = HOTween.To (theSplat.transform, 0.6f, new TweenParms ().Prop ("anchoredPosition", startPos).Ease(EaseType.EaseInExpo).UpdateType (UpdateType.TimeScaleIndependentUpdate).OnComplete (()=> {
                StartTap (false);
            }));
        }

    }

}
