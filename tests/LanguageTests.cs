using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Language, settings and font updates; Launch starts on a device whose system language ("de") the game lacks.
/// The language server is a local folder reached by a file:// URL from the config.
/// </summary>
public class LanguageTests : EngineTest {

	/// <summary>
	/// This folder sits inside dataPath, so the base class deletes it along with everything else.
	/// </summary>
	readonly string server;

	public LanguageTests() {
		server = Path.Combine(dataPath, "server");
		Directory.CreateDirectory(server);
	}

	static string BuiltIn(string code) {
		// Reads the shipped Language.<code>.resx next to the test binaries; for example,
		// BuiltIn("es") reads the Spanish file.
		return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", "Language." + code + ".resx"));
	}

	static void Save(string key, object value) {
		// Only int and string values are handled; any other type fails the string cast.
		if (value is int) PlayerPrefs.SetInt(key, (int)value);
		else PlayerPrefs.SetString(key, (string)value);
		PlayerPrefs.Save();
	}

	// Starts the game as the title scene does (game data, then the config loader), on a German device.
	GameDataController Launch(int fontVersion, Action whileRunning = null) {
		// Clears the private static current language so a second launch in one test does not reuse
		// the first launch's choice.
		typeof(GameDataController).GetField("currentLanguage", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		AppInitializer.HasLoadedJSON = false;
		AssetBundleManager.Unload("fonts", true);
		string config = Path.Combine(dataPath, "config.json");
		File.WriteAllText(config, "{\"LocalizationURL\": \"file://" + server + "/\", \"fontVersion\": " + fontVersion + "}");
		CultureInfo ui = CultureInfo.CurrentUICulture;
		// The German culture lasts only inside the try; the finally restores it even when an
		// assertion fails.
		CultureInfo.CurrentUICulture = new CultureInfo("de");
		try {
			// The game data exists before whileRunning runs, so objects made there, like the font
			// test's styled title, exist before the AppInitializer starts.
			GameDataController data = GameDataController.Instance;
			if (whileRunning != null) whileRunning();
			Make<AppInitializer>("AppInitializer", Vector3.zero).configURL = "file://" + config;
			EngineLoop.Run(3f);
			Assert.True(AppInitializer.HasLoadedJSON);
			return data;
		}
		finally {
			CultureInfo.CurrentUICulture = ui;
		}
	}

	[Fact]
	public void SettingsScreenChoosesLanguageAndMuteAndTheNextStartRestoresThem() {
		// NewAppRun and TitleScene.Build come from TitleScreenTests. After Quit and Reset the same
		// two calls model a second start of the app.
		TitleScreenTests.NewAppRun();
		TitleScene scene = TitleScene.Build();
		EngineLoop.Run(2f);
		scene.settings.onClick.Invoke();
		Assert.Equal(GameState.State_Settings, GameController.Instance.currentGameState);
		scene.languages.Find(x => x.languageCode == "es").GetComponent<Button>().onClick.Invoke();
		scene.mute.onClick.Invoke();
		// Choosing es renames game 2 to the Spanish text at once, while the settings screen is
		// still open.
		Assert.Equal("Paseo en segway", GameDataController.Instance.GetGameByGameId(2).gameName);
		scene.settingsBack.onClick.Invoke();
		Assert.Equal(GameState.State_Title, GameController.Instance.currentGameState);
		Assert.Equal("Jugar", scene.title.PlayButtonText.text);
		Assert.Equal("WBB_FFA_Logo_2004x586_es", scene.title.imgLogo.sprite.name);

		Application.Quit();
		EngineLoop.Reset();
		TitleScreenTests.NewAppRun();
		scene = TitleScene.Build();
		EngineLoop.Run(2f);
		Assert.Equal("es", GameDataController.Instance.GetCurrentLanguage().languageCode);
		Assert.Equal("Jugar", scene.title.PlayButtonText.text);
		Assert.True(GameController.Instance.IsMute());
		Assert.Equal(0f, AudioListener.volume);
	}

	[Fact]
	public void DownloadedTextsAreUsedAtOnceAndTheSavedCopyWhenOffline() {
		Save("LanguageSettings", "es");
		// The served Spanish file differs from the built-in one only in game 2's name, so "Segway
		// nuevo" can only come from the download.
		File.WriteAllText(Path.Combine(server, "Language.es.resx"), BuiltIn("es").Replace(">Paseo en segway<", ">Segway nuevo<"));

		GameDataController data = Launch(0);
		Assert.Equal("es", data.GetCurrentLanguage().languageCode);
		Assert.Equal("Segway nuevo", data.GetGameByGameId(2).gameName);
		Assert.Equal("Desliza por los movimientos antes de que se vacíe el medidor.", data.GetGameByGameId(1).gameIntroduction);

		// Next start with the server gone: the saved copy is used.
		Directory.Delete(server, true);
		// dataPath is deleted only in Dispose, so files written by the first launch are still
		// there for the second.
		EngineLoop.Reset();
		data = Launch(0);
		Assert.Equal("Segway nuevo", data.GetGameByGameId(2).gameName);
		Assert.Equal("es", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
	}

	[Fact]
	public void NewFontVersionReachesStyledTexts() {
		// The served fonts file lists two atlas names, one per line; the third entry, Font_Ko, is
		// not in it and is expected to stay as it is.
		File.WriteAllText(Path.Combine(server, "fonts"), "en_es_pt_fr_it\nru_tr\n");
		TextMeshProUGUI title = null;

		GameDataController data = Launch(2, () => {
			title = Make<TextMeshProUGUI>("Title", Vector3.zero);
			title.gameObject.AddComponent<GlitchTextMeshProStyle>();
		});

		Assert.Equal(2, PlayerPrefs.GetInt("fontVersion"));
		Assert.True(File.Exists(Path.Combine(dataPath, "fonts")));
		List<GlitchTextMeshProStyleFontProps> entries = data.FontStyles[0].FontLanguageList;
		Assert.Equal("en_es_pt_fr_it", entries[0].Atlas.name);
		Assert.Equal("ru_tr", entries[1].Atlas.name);
		Assert.Equal("Font_Ko", entries[2].Atlas.name);
		TextMeshProFont built = data.CurrentFontAssets[0].font;
		Assert.NotNull(built);
		// The built font shares the first entry's atlas texture and is the same font given to the
		// title made during the launch.
		Assert.Same(entries[0].Atlas.atlas, built.atlas);
		Assert.Same(built, title.font);
	}

	[Fact]
	public void UnsupportedLanguageIsRefused() {
		Save("LanguageSettings", "es");
		GameDataController data = Launch(0);

		// de is refused, and the update that follows keeps es loaded with the built-in Spanish
		// name.
		Assert.False(GameDataController.SetCurrentLanguage("de"));
		data.UpdateGameLocalizedVariables();
		Assert.Equal("es", data.GetCurrentLanguage().languageCode);
		Assert.Equal("es", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
		Assert.Equal("Paseo en segway", data.GetGameByGameId(2).gameName);
	}

	[Fact]
	public void BrokenSavedLanguageFileIsDeleted() {
		Save("LanguageSettings", "es");
		string saved = Path.Combine(dataPath, "Language.es.resx");
		// A truncated resx saved in dataPath must be deleted at launch, with the built-in Spanish
		// text used instead.
		File.WriteAllText(saved, "<root><data name=");

		GameDataController data = Launch(0);
		Assert.False(File.Exists(saved));
		Assert.Equal("Paseo en segway", data.GetGameByGameId(2).gameName);
	}

	[Fact]
	public void FailedFontDownloadResetsFontVersion() {
		// Version 1 is saved and version 2 is asked for, but the server holds no fonts file. The
		// version falls to 0 and the first atlas is the built-in Font_Latin.
		Save("fontVersion", 1);
		GameDataController data = Launch(2);
		Assert.Equal(0, PlayerPrefs.GetInt("fontVersion"));
		Assert.Equal("Font_Latin", data.FontStyles[0].FontLanguageList[0].Atlas.name);
	}
}
