using UnityEngine;

/// <summary>
/// The settings screen's buttons: language, mute, achievements, leaderboards and back to the title.
/// </summary>
public class Script_GUI_Settings : MonoBehaviour
{
	public TitleCardScript titleCardScript;

	/// <summary>
	/// An unsupported language code changes nothing.
	/// </summary>
	public void SelectLanguage(LanguageButton button)
	{
		if (GameDataController.SetCurrentLanguage(button.languageCode))
		{
			GameDataController.Instance.UpdateGameLocalizedVariables();
			GameDataController.Instance.SaveSettingsToDevice();
		}
	}

	public void MuteSound()
	{
		GameController.Instance.MuteSound();
		GameDataController.Instance.SaveSettingsToDevice();
	}

	public void ShowAchievements()
	{
		AchievementsManager.ShowAchievements();
	}

	public void ShowLeaderboards()
	{
		AchievementsManager.ShowLeaderboards();
	}

	public void Back()
	{
		GameController.Instance.UpdateGameState((int)GameState.State_Title);
		titleCardScript.SetGUIText();
	}
}
