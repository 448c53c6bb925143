/*
 * Builds the title scene's object tree in code and returns a TitleScene holding the pieces a host
 * needs to tap and read. Build makes a canvas with a GUI_Controller and one GUI group per game
 * state. It fills the title group with the TitleCardScript's images, buttons, texts and story
 * cards, adds one settings button per language file found on disk, and attaches the popups and the
 * manager objects. Each button's onClick gets the method passed to Btn, so invoking it runs the
 * same code a tap would. Of the three groups, only the title group is left active.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The title scene's objects as its scene file holds them, with the buttons wired to the scripts'
/// public methods.
/// </summary>
public class TitleScene {

	public GUI_Controller gui;
	public TitleCardScript title;
	public StoryCardScript story;
	public UniWebViewSettings webView;
	public Button play, settings, privacy, moreGames, back, accept, storyButton1, storyButton2;
	public Button mute, achievements, leaderboards, settingsBack;
	/// <summary>
	/// Filled in the order Directory.GetFiles returns the language files; Program looks an entry up
	/// by languageCode.
	/// </summary>
	public List<LanguageButton> languages = new List<LanguageButton>();

	public static TitleScene Build () {
		TitleScene s = new TitleScene();
		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		// The tag is what lets Camera.main find this camera.
		camera.tag = "MainCamera";

		Transform canvas = new GameObject("Canvas", typeof(Canvas)).transform;
		// Created before the groups, because Group adds each new group to this controller's
		// GUIGroups list.
		s.gui = canvas.gameObject.AddComponent<GUI_Controller>();
		// The groups enter GUIGroups in this order, and GetCurrentGUIGroup returns the first one
		// whose gameState matches the current state.
		GameObject titleGroup = Group(s.gui, canvas, "TitleGroup", GameState.State_Title);
		Group(s.gui, canvas, "GameStartedGroup", GameState.State_GameStarted).SetActive(false);
		GameObject settingsGroup = Group(s.gui, canvas, "SettingsGroup", GameState.State_Settings);

		TitleCardScript t = titleGroup.AddComponent<TitleCardScript>();
		s.title = t;
		t.imgGrizz = Add(titleGroup.transform, "Grizz", typeof(Image)).GetComponent<Image>();
		t.imgPanda = Add(titleGroup.transform, "Panda", typeof(Image)).GetComponent<Image>();
		t.imgIce = Add(titleGroup.transform, "Ice", typeof(Image)).GetComponent<Image>();
		t.imgLogo = Add(titleGroup.transform, "Logo", typeof(Image)).GetComponent<Image>();
		t.imgLogo.rectTransform.anchoredPosition = new Vector2(0f, 700f);

		Transform buttons = Add(titleGroup.transform, "Buttons", typeof(Image)).transform;
		t.imgButtons = (RectTransform)buttons;
		s.play = Btn(buttons, "PlayButton", t.FadeToStoryCard);
		t.PlayButtonText = Text(s.play.transform, "Text");
		s.settings = Btn(buttons, "SettingsButton", t.FadeInSettigns);
		t.MenuButtonText = Text(s.settings.transform, "Text");
		s.privacy = Btn(buttons, "PrivacyButton", t.LoadWebviewPP);
		t.PrivacyPolicy = Text(s.privacy.transform, "Text");
		s.moreGames = Btn(buttons, "MoreGamesButton", t.ClickMoreGames);
		// Parented to the title group itself rather than to Buttons, so hiding the Buttons holder
		// leaves it active.
		s.back = Btn(titleGroup.transform, "BackButton", t.HideWebview);
		t.BackButtonText = Text(s.back.transform, "Text");
		// The holder starts inactive, so its buttons' texts are not active in the hierarchy and
		// Program's Describe skips them until something shows the holder.
		buttons.gameObject.SetActive(false);

		Transform loading = Add(titleGroup.transform, "Loading", typeof(Image)).transform;
		t.imgLoading = (RectTransform)loading;
		t.LoadingLabelText = Text(loading, "Text");

		// The story script and the title script each get a reference to the other.
		StoryCardScript story = Add(titleGroup.transform, "StoryCards").AddComponent<StoryCardScript>();
		s.story = story;
		story.titleCardScript = t;
		t.storyCardScript = story;
		story.storyCard1 = Add(story.transform, "StoryCard1", typeof(Image)).transform;
		story.storyCardImg1 = story.storyCard1.GetComponent<Image>();
		s.storyButton1 = Btn(story.storyCard1, "Next", story.ProgressStory);
		story.button1 = s.storyButton1.image;
		story.storyText1 = Text(story.storyCard1, "Text");
		// Both story cards start inactive; their texts count as shown only once a card is
		// activated.
		story.storyCard1.gameObject.SetActive(false);
		story.storyCard2 = Add(story.transform, "StoryCard2", typeof(Image)).transform;
		story.storyCardImg2 = story.storyCard2.GetComponent<Image>();
		s.storyButton2 = Btn(story.storyCard2, "Next", story.EndStory);
		story.button2 = s.storyButton2.image;
		story.storyText2 = Text(story.storyCard2, "Text");
		story.storyCard2.gameObject.SetActive(false);

		// The settings screen: one button per language file, mute, achievements, leaderboards, back.
		Script_GUI_Settings settingsScript = settingsGroup.AddComponent<Script_GUI_Settings>();
		settingsScript.titleCardScript = t;
		// Each file named Language.<code>.resx in Resources/Localization beside the program gives
		// one button. With no matching files, the settings screen has only its other four buttons,
		// and GetFiles throws if the folder is absent.
		foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization"), "Language.*.resx")) {
			// Takes the second dot-separated part of the file name, so Language.en.resx gives
			// "en".
			string code = Path.GetFileName(file).Split('.')[1];
			Button language = Add(settingsGroup.transform, "Language_" + code, typeof(Image), typeof(Button)).GetComponent<Button>();
			LanguageButton languageButton = language.gameObject.AddComponent<LanguageButton>();
			languageButton.languageCode = code;
			// The lambda captures this iteration's languageButton, since C# foreach gives each
			// iteration its own variable.
			language.onClick.AddListener(() => settingsScript.SelectLanguage(languageButton));
			s.languages.Add(languageButton);
		}
		s.mute = Btn(settingsGroup.transform, "MuteButton", settingsScript.MuteSound);
		s.achievements = Btn(settingsGroup.transform, "AchievementsButton", settingsScript.ShowAchievements);
		s.leaderboards = Btn(settingsGroup.transform, "LeaderboardsButton", settingsScript.ShowLeaderboards);
		s.settingsBack = Btn(settingsGroup.transform, "BackButton", settingsScript.Back);
		settingsGroup.SetActive(false);

		s.gui.TOUPopup = Add(canvas, "TOUPopup", typeof(Image)).transform;
		s.accept = Btn(s.gui.TOUPopup, "AcceptButton", s.gui.AcceptTOU);
		s.gui.TOUPopup.gameObject.SetActive(false);
		// The title script and the GUI controller hold the same popup transform.
		t.TOUPopup = s.gui.TOUPopup;
		s.gui.NoInternetPopup = Add(canvas, "NoInternetPopup", typeof(Image)).transform;
		s.gui.NoInternetPopup.gameObject.SetActive(false);

		s.webView = new GameObject("WebView").AddComponent<UniWebViewSettings>();
		new GameObject("UpsightManager").AddComponent<UpsightController>();
		new GameObject("PlayerController").AddComponent<PlayerController>();
		GameMusic menu = new GameMusic();
		// Uses the same -1 that GameController.GetCurrentGameId returns when no game is current.
		menu.gameId = -1;
		menu.clip = new AudioClip();
		menu.clip.name = "MenuMusic";
		MusicManager music = new GameObject("MusicManager", typeof(AudioSource)).AddComponent<MusicManager>();
		music.musicForGames.Add(menu);

		// A prefab is not in the scene: the template waits under an inactive holder.
		GameObject prefabs = new GameObject("Prefabs");
		// Deactivated before the template is added, so the AppInitializer under it is inactive in
		// the hierarchy and its Start does not run here.
		prefabs.SetActive(false);
		t.appInitializer = Add(prefabs.transform, "AppInitializer");
		t.appInitializer.AddComponent<AppInitializer>().configURL = ConfigURL();
		return s;
	}

	/// <summary>
	/// stubs/config.json, found upwards from the program's folder or the current one.
	/// </summary>
	public static string ConfigURL () {
		// The program's folder is tried first, then the working directory; each is walked upwards
		// until Parent is null at the filesystem root.
		foreach (string start in new string[] { AppContext.BaseDirectory, Environment.CurrentDirectory }) {
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent) {
				string path = Path.Combine(dir.FullName, "stubs", "config.json");
				if (File.Exists(path)) {
					return new Uri(path).AbsoluteUri;
				}
			}
		}
		// Used when no folder on either walk holds the file.
		return "file:///stubs/config.json";
	}

	static GameObject Group (GUI_Controller gui, Transform canvas, string name, GameState state) {
		GUIGroup group = new GUIGroup();
		group.gameState = state;
		group.root = Add(canvas, name, typeof(Image));
		// Every group root gets its own ModalWindow child, which starts inactive.
		group.guiModalWindow = Add(group.root.transform, "ModalWindow", typeof(Image)).transform;
		group.guiModalWindow.gameObject.SetActive(false);
		gui.GUIGroups.Add(group);
		return group.root;
	}

	static GameObject Add (Transform parent, string name, params Type[] components) {
		GameObject go = new GameObject(name, components);
		// Passing false keeps the new object's local position, rotation and scale as created
		// instead of adjusting them to the parent.
		go.transform.SetParent(parent, false);
		return go;
	}

	static TextMeshProUGUI Text (Transform parent, string name) {
		// Every text also gets a GlitchTextMeshProStyle, which subscribes to font refreshes while
		// it is enabled.
		return Add(parent, name, typeof(TextMeshProUGUI), typeof(GlitchTextMeshProStyle)).GetComponent<TextMeshProUGUI>();
	}

	static Button Btn (Transform parent, string name, UnityAction onClick) {
		Button button = Add(parent, name, typeof(Image), typeof(Button)).GetComponent<Button>();
		button.onClick.AddListener(onClick);
		return button;
	}
}
