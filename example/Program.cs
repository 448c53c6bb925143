using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The host: builds the title scene, runs the engine loop, taps as a player would and prints what
/// the screen shows. An optional argument (a language code) is chosen on the settings screen first.
/// The run ends as the player closes the app.
/// </summary>
class Program {

	static void Main (string[] args) {
		Console.WriteLine("Saved data: " + Application.persistentDataPath);
		TitleScene scene = TitleScene.Build();
		EngineLoop.Step();
		Console.WriteLine(Describe(scene));
		EngineLoop.Run(2f);
		Console.WriteLine(Describe(scene));

		if (scene.accept.gameObject.activeInHierarchy) {
			Console.WriteLine("> Tap: accept the terms");
			scene.accept.onClick.Invoke();
			EngineLoop.Step();
		}
		if (args.Length > 0) {
			Console.WriteLine("> Tap: " + scene.title.MenuButtonText.text);
			scene.settings.onClick.Invoke();
			EngineLoop.Step();
			Console.WriteLine(Describe(scene));
			LanguageButton language = scene.languages.Find(x => x.languageCode == args[0]);
			if (language != null) {
				Console.WriteLine("> Tap: " + args[0]);
				language.GetComponent<Button>().onClick.Invoke();
			}
			Console.WriteLine("> Tap: Back");
			scene.settingsBack.onClick.Invoke();
			EngineLoop.Step();
			Console.WriteLine(Describe(scene));
		}
		Console.WriteLine("> Tap: " + scene.title.PlayButtonText.text);
		scene.play.onClick.Invoke();

		string shown = "";
		for (int i = 0; i < 60 && GameController.Instance.currentGameState != GameState.State_GameStarted; i++) {
			EngineLoop.Run(1f);
			string now = Describe(scene);
			if (now != shown) {
				Console.WriteLine(now);
				shown = now;
			}
		}
		Console.WriteLine("> The player closes the app");
		Application.Quit();
	}

	// What is on the screen: state and GUI group, popups, the title's texts and logo, story cards, music.
	static string Describe (TitleScene scene) {
		TitleCardScript t = scene.title;
		string s = "=== Screen: state " + GameController.Instance.currentGameState + ", GUI group " + GUI_Controller.Instance.GetCurrentGUIGroup().root.name;
		s += Line(scene.gui.TOUPopup.gameObject, "Popup: terms of use");
		s += Line(scene.gui.NoInternetPopup.gameObject, "Popup: no internet");
		// The story cards cover the title card.
		string story = Text(scene.story.storyText1) + Text(scene.story.storyText2);
		if (story != "") {
			s += story;
		}
		else {
			s += Text(t.LoadingLabelText) + Text(t.PlayButtonText) + Text(t.MenuButtonText) + Text(t.PrivacyPolicy);
			if (t.gameObject.activeInHierarchy && t.imgLogo.sprite != null) {
				s += "\n  Logo: " + t.imgLogo.sprite.name;
			}
		}
		AudioSource music = MusicManager.Instance.GetComponent<AudioSource>();
		if (music.isPlaying) {
			s += "\n  Music: " + music.clip.name;
		}
		return s;
	}

	static string Text (TextMeshProUGUI text) {
		return Line(text.gameObject, "Text: " + text.text);
	}

	static string Line (GameObject go, string line) {
		return go.activeInHierarchy ? "\n  " + line : "";
	}
}
