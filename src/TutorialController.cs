/*
 * Keeps one tutorial panel alive across scenes and shows the current game's tutorial messages one
 * at a time while the game is paused. StartTutorial loads the messages, and DisplayNextMessage
 * shows each one and passes a callback that shows the next. Complete clears the panel and, 0.2 s
 * later, either runs that callback or, after the last message, unpauses the game and clears
 * isShowingTutorial. Instance creates the controller from a Resources prefab when none exists yet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TutorialController : MonoBehaviour {

	public GameObject disablableObject;

	public RectTransform tutorialPanelRect;

	public TextMeshProUGUI tutorialText;

	public Image tutorialImage;
    public LayoutElement tutorialImageLayout;
	

	private TutorialMessage[] messages;

    public TutorialTappingController tapper;

    public UnityEngine.Events.UnityAction OnComplete;

    public bool isShowingTutorial;

	private static TutorialController _instance;

    public static TutorialController Instance {
        get {      
            if(_instance == null) {       
                GameObject go = Instantiate(Resources.Load("_TutorialController", typeof(GameObject))) as GameObject;
                _instance = go.GetComponent<TutorialController>();
                if (_instance != null) {
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }
            return _instance;
        }
    }

    public List<Coroutine> TutorialTimers;

    /// <summary>
    /// TutorialTimers is created only in the Awake that claims the singleton, so this relies on
    /// that Awake having run.
    /// </summary>
    public void KillAllTutorialTimers () {

        while (TutorialTimers.Count > 0) {
            Timer.KillTimer(TutorialTimers[0]);
            TutorialTimers.RemoveAt(0);
        }

    }

    void Awake () {
        if (_instance == null) {
            _instance = this;

            TutorialTimers = new List<Coroutine> ();

            DontDestroyOnLoad(this.gameObject);
        }
        else if (Instance != this) {
            Destroy(this.gameObject);
        }
        
    }

    private void DisplayMessage (TutorialMessage message, UnityEngine.Events.UnityAction onComplete = null) {

        disablableObject.SetActive(true);

        if (tapper != null) {
            // The hand takes its 3-second first approach only when no tutorial is already up;
            // later messages use the 5-second repeat path.
            tapper.StartTap (!isShowingTutorial);
        }
        

        isShowingTutorial = true;

        
        // Checked first because TogglePause would otherwise unpause a game that is already paused.
        if (!GameController.Instance.GamePaused) {
            GameController.Instance.TogglePause();
        }

        // Cleared when no callback is given, so a callback from an earlier chain is not run by the
        // final Complete.
        if (onComplete != null) {
            
            OnComplete = onComplete;
        }

        else {
            OnComplete = null;
        }
			
        tutorialText.text = message.text;

        // Height is fixed at 60 and width follows the sprite: a 200x100 sprite gives 120x60.
        // Without a picture, the zero sizes left by Complete remain.
        if (message.picture != null) {
            float sizeY = 60.0f;
            float aspectRatio = message.picture.rect.width/ message.picture.rect.height;
            tutorialImage.sprite = message.picture;
            tutorialImageLayout.preferredWidth = sizeY * aspectRatio;
            tutorialImageLayout.preferredHeight = sizeY;
        }
       
        tutorialPanelRect.anchoredPosition = message.position;
        tutorialPanelRect.anchorMin = tutorialPanelRect.anchorMax = message.anchor;
        tutorialPanelRect.pivot = message.pivot;
    }

    public void Complete () {
        
        tutorialImage.sprite = null;
        tutorialImageLayout.preferredWidth = 0;
        tutorialImageLayout.preferredHeight = 0;
        tutorialText.text = String.Empty;
        if (tapper != null) {
            tapper.KillTapper ();
        }

        // While messages are chained the game stays paused, because only the last message's
        // Complete unpauses it.
        Timer.DelayedExecute (() => {

            disablableObject.SetActive(false);

            if (OnComplete != null) {
                OnComplete ();
            }
            else {

                if (GameController.Instance.GamePaused) {
                    GameController.Instance.TogglePause();
                }

                isShowingTutorial = false;
            }
            
        }, 0.2f);

    }

    public void StartTutorial (int index = 0, int count = -1) {

		messages = GameController.Instance.currentGame.tutorialMessages;

		DisplayNextMessage (index, count);

        // Marks the tutorial finished when the requested range ends within the message array; a
        // count of -1 runs to its end, from a message inside it.
        if (index + (count >= 0 ? count : 1) <= messages.Length) {
            PlayerPrefs.SetInt ("FinishedTutorial" + GameController.Instance.currentGame.gameId, 1);
        }
        
	}

	void DisplayNextMessage (int index, int count = -1) {
        if (count == -1) {
            count = messages.Length;
        }

        // Example with 3 messages and StartTutorial(0): count 3 becomes 2 and message 0 is shown
        // chained; then index 1 with count 1 is also chained; then index 2 with count 0 is shown
        // alone. StartTutorial(1, 1) shows only message 1.
        count -= 1;

        if (messages.Length > index + 1 && count > 0) {
            DisplayMessage (messages[index], () => {
                DisplayNextMessage(++index, count);
            });
        }

        else if (index < messages.Length) {
            DisplayMessage (messages[index]);
        }

	}
}
