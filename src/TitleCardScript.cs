/*
 * Drives the title screen. Start stores the home positions of three images and the logo, offsets
 * them and clears the images' alpha, then loads the saved language. The next Update instantiates
 * appInitializer at the end of the frame and reloads the language if the loaded culture's
 * two-letter code differs. FadeIn slides everything back and shows the buttons, and
 * FadeToStoryCard slides them away and starts StoryCardScript, whose end calls LoadScene to set
 * the game state. The language flows from the LanguageSettings preference through LanguageManager
 * into the labels and a per-language logo sprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Holoville.HOTween;
using SmartLocalization;
using SmartLocalization.Touch;
using TMPro;

public class TitleCardScript : MonoBehaviour {
    
    private const bool StandaloneWide = false;

    #region Title Card Screen
	
	public TextMeshProUGUI PrivacyPolicy;
    public TextMeshProUGUI BackButtonText;

	public TextMeshProUGUI PlayButtonText;
    public TextMeshProUGUI MenuButtonText;
	
	public TextMeshProUGUI LoadingLabelText;

    public Transform TOUPopup;

	public Image imgGrizz;
	public Image imgIce;
	public Image imgPanda;
	public Image imgLogo;

    public RectTransform imgButtons;
    public RectTransform imgLoading;

    public GameObject appInitializer;

    private bool first;

	/// <summary>
	/// Holds the last language code that SetGUIText applied, stored in full; OverWriteLanguage can
	/// also set it. Update compares it with the loaded culture's first two lowercase letters and
	/// reloads on any difference.
	/// </summary>
	public string currentLanguageCode = "en"; 

    public StoryCardScript storyCardScript;

    /// <summary>
    /// Home positions are saved in Start before the offsets below, and FadeIn tweens back to them.
    /// </summary>
    private Vector3 grizzStart;
    private Vector3 pandaStart;
    private Vector3 iceStart;

    private Vector2 logoPos;

    #endregion

    #region Initialization

    void Awake () {

    }	

    // Use this for initialization
    void Start () {

        imgGrizz.color = Color.white.SetA (0.0f);
        imgIce.color = Color.white.SetA (0.0f);
        imgPanda.color = Color.white.SetA (0.0f);

        grizzStart = imgGrizz.transform.position;
        pandaStart = imgPanda.transform.position;
        iceStart = imgIce.transform.position;

        // Offsets each image by 16 world units: grizz to the left, panda to the right and ice
        // upward, so FadeIn slides each one in from that side.
        imgGrizz.transform.position = imgGrizz.transform.position.addX(-16);
        imgPanda.transform.position = imgPanda.transform.position.addX(16);
        imgIce.transform.position = imgIce.transform.position.addY(16);

        logoPos = imgLogo.rectTransform.anchoredPosition;

        imgLogo.rectTransform.anchoredPosition = new Vector2 (imgLogo.rectTransform.anchoredPosition.x,0.0f);

        // Alpha is set to 0 and then straight to 1, so the logo stays opaque; FadeIn animates only
        // its anchored position, from y = 0 back to logoPos.
        imgLogo.color = Color.white.SetA (0.0f);

        imgLogo.color = Color.white.SetA (1.0f);

        DoActualStart();
    }

    /// <summary>
    /// Calling this again repeats the one-time Update step, including another Instantiate of
    /// appInitializer.
    /// </summary>
    public void DoActualStart () {
		GetStoredLanguageInfo();

        first = true;
    }


    public void FadeIn () {

        float animationTime = 1.1f;
        float imageTime = 0.75f;

        // Delays stagger the images by 0.1 s each (grizz 0.1, panda 0.2, ice 0.3). Each image is
        // opaque after 0.75 s but keeps moving until 1.1 s.
        HOTween.To (imgLogo.rectTransform, animationTime, new TweenParms().Prop ("anchoredPosition", logoPos, false).Delay (0.1f));

        HOTween.To (imgGrizz, imageTime, new TweenParms().Prop ("color", Color.white, false).Delay (0.1f));
        HOTween.To (imgGrizz.transform, animationTime, new TweenParms().Prop ("position", grizzStart, false).Delay (0.1f));

        HOTween.To (imgPanda, imageTime, new TweenParms().Prop ("color", Color.white, false).Delay (0.2f));
        HOTween.To (imgPanda.transform, animationTime, new TweenParms().Prop ("position", pandaStart, false).Delay (0.2f));

        HOTween.To (imgIce, imageTime, new TweenParms().Prop ("color", Color.white, false).Delay (0.3f));
        HOTween.To (imgIce.transform, animationTime, new TweenParms().Prop ("position", iceStart, false).Delay (0.3f));

        imgLoading.gameObject.SetActive (false);
        imgButtons.gameObject.SetActive (true);

        // The popup on GUI_Controller, not this class's TOUPopup field, opens when the preference
        // was never saved or holds 1; any other stored value keeps it shut.
        if (!PlayerPrefs.HasKey ("ShowTOUPopup") || PlayerPrefs.GetInt ("ShowTOUPopup") == 1) {
            GUI_Controller.Instance.TOUPopup.gameObject.SetActive (true);
        }
        
    }

    public void FadeOut () {

        // End points come from the current positions, so a FadeOut during FadeIn starts from
        // wherever the images are. Ice leaves downward although it entered from above, and the
        // buttons drop 200 units.
        Vector3 grizzEnd = imgGrizz.transform.position.addX(-16);
        Vector3 pandaEnd = imgPanda.transform.position.addX(16);
        Vector3 iceEnd = imgIce.transform.position.addY(-16);
        Vector3 buttonEnd = imgButtons.position.addY(-200);
   

        float animationTime = 1.1f;
        float imageTime = 0.75f;

        HOTween.To (imgGrizz, imageTime, new TweenParms().Prop ("color", Color.white.SetA(0.0f), false).Delay (0.1f));
        HOTween.To (imgGrizz.transform, animationTime, new TweenParms().Prop ("position", grizzEnd, false).Delay (0.1f));

        HOTween.To (imgPanda, imageTime, new TweenParms().Prop ("color", Color.white.SetA(0.0f), false).Delay (0.2f));
        HOTween.To (imgPanda.transform, animationTime, new TweenParms().Prop ("position", pandaEnd, false).Delay (0.2f));

        HOTween.To (imgIce, imageTime, new TweenParms().Prop ("color", Color.white.SetA(0.0f), false).Delay (0.3f));
        HOTween.To (imgIce.transform, animationTime, new TweenParms().Prop ("position", iceEnd, false).Delay (0.3f));

        HOTween.To (imgButtons, animationTime, new TweenParms().Prop ("position", buttonEnd, false).Delay (0.15f));

        HOTween.To (imgLogo, imageTime, new TweenParms().Prop ("color", Color.white.SetA(0.0f), false).Delay (0.35f));
    }

    public void FadeToStoryCard () {
        FadeOut();

        // 0.8 s is shorter than FadeOut's 1.1 s movement, so the story card begins fading in while
        // the title images are still moving.
        Timer.DelayedExecute(() => {

            storyCardScript.BeginStory ();

        }, 0.8f);
    }

    public void FadeInSettigns () {

        // Goes straight to the settings state; no tween runs here.
        Load(true);

    }

    #endregion

    #region Language Events
    
    void Update () {

        // This runs in the first Update after DoActualStart, and only once per call.
        if (first == true) {
            first = false;
            StartCoroutine (instantiator ());
            // Requires a loaded culture code of at least two characters, because Substring throws
            // otherwise.
            string loadedLangCode = LanguageManager.Instance.CurrentlyLoadedCulture.languageCode.ToLower().Substring(0,2);
            if (!currentLanguageCode.Equals (loadedLangCode)) {
                GetStoredLanguageInfo ();
            }
        }

    }

    public void OverWriteLanguage (string languageCode) {
        currentLanguageCode = languageCode;
    }

    /// <summary>
    /// The prefab is created at the end of the frame on which Update started this coroutine, not
    /// during Update itself.
    /// </summary>
    IEnumerator instantiator () {
        yield return new WaitForEndOfFrame();

        Instantiate (appInitializer);

        yield return new WaitForEndOfFrame();

    }
    
    void GetStoredLanguageInfo () {
        string languageCode = "en";

        // Without the key, or if reading it throws, the code stays "en".
        if (PlayerPrefs.HasKey ("LanguageSettings")) {
            try {
                languageCode = PlayerPrefs.GetString("LanguageSettings");
            }
            catch (System.Exception) {
            }
        }

        // The comparison is exact and case-sensitive against the full culture code. A match only
        // refreshes the manager, and either way every label is rebuilt.
        if (!languageCode.Equals (LanguageManager.Instance.CurrentlyLoadedCulture.languageCode)) {
            LanguageManager.Instance.ChangeLanguage(languageCode);
        }

        else {
            GameDataController.RefreshLangaugeManager ();
        }

        SetGUIText();
    }

    public void SetGUIText() {

		PrivacyPolicy.text = LanguageManager.Instance.GetTextValue("TitleCard.Button.PrivayPolicy");
        PrivacyPolicy.GetComponent<GlitchTextMeshProStyle>().RefreshStyle ();

		PlayButtonText.text = LanguageManager.Instance.GetTextValue("TitleCard.Button.Play");      
        PlayButtonText.GetComponent<GlitchTextMeshProStyle>().RefreshStyle ();

		BackButtonText.text = LanguageManager.Instance.GetTextValue("TitleCard.Button.Back");
        BackButtonText.GetComponent<GlitchTextMeshProStyle>().RefreshStyle ();

		MenuButtonText.text = LanguageManager.Instance.GetTextValue("SystemButton.Settings");
        MenuButtonText.GetComponent<GlitchTextMeshProStyle>().RefreshStyle ();
		
		LoadingLabelText.text = LanguageManager.Instance.GetTextValue("TiTleCard.Label.Loading");
        LoadingLabelText.GetComponent<GlitchTextMeshProStyle>().RefreshStyle ();

		imgLogo.color = Color.white.SetA (1.0f);

		// Each check uses the code's first two lowercase letters; languages other than these five
		// keep whatever logo sprite is already set.
		string lang = LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;

		if (lang.ToLower ().Substring (0, 2) == "es") {
			imgLogo.sprite = Resources.Load<Sprite>("WBB_FFA_Logo_2004x586_es");
		} 

		if (lang.ToLower ().Substring (0, 2) == "pt") {
			imgLogo.sprite = Resources.Load<Sprite>("WBB_FFA_Logo_2004x586_pt");
		} 

		if (lang.ToLower ().Substring (0, 2) == "fr") {
			imgLogo.sprite = Resources.Load<Sprite>("WBB_FFA_Logo_2004x586_fr");
		} 

		if (lang.ToLower ().Substring (0, 2) == "ru") {
			imgLogo.sprite = Resources.Load<Sprite>("WBB_FFA_Logo_2004x586_ru");
		} 

        if (lang.ToLower ().Substring (0, 2) == "en") {
            imgLogo.sprite = Resources.Load<Sprite>("TITLE-CARD-1920x2560_03");
        } 

		currentLanguageCode = lang;
    }
    
    #endregion

    #region Load

    /// <summary>
    /// Opens the settings, or else starts the game.
    /// </summary>
    private void Load (bool loadSettings = false) {

        if (loadSettings == true) {
            GameController.Instance.UpdateGameState((int)GameState.State_Settings);
        }
        else {
            GameController.Instance.UpdateGameState((int)GameState.State_GameStarted);
        }

    }

    public void DoGameCenterLogin () {

        GlitchNative.GameCenterAuthenticate ();

    }

    /// <summary>
    /// StoryCardScript.EndStory calls this with no argument, so finishing the story starts the game
    /// rather than opening settings.
    /// </summary>
    public void LoadScene(bool loadSettings = false) {

        Load(loadSettings);
       
    }

    public void ClickMoreGames () {
        UpsightController.Instance.DoPlacement (UpsightPlacement.game_morecn);

    }

    public void LoadWebviewPP () {

        UpsightController.Instance.DoPlacement (UpsightPlacement.game_privacy);
        FindObjectOfType <UniWebViewSettings>().LoadPP ();
    }

    public void HideWebview () {
        FindObjectOfType <UniWebViewSettings>().Hide ();
    }

    #endregion

}
