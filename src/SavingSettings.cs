/*
 * Persists two player settings in PlayerPrefs, the current language code and the mute state, and
 * restores them on load, logging any failure instead of throwing.
 */
using System;
using UnityEngine;

public class SavingSettings
{
    //Function that saves the player settings
    public void SaveSettings()
    {
        try
        {
            PlayerPrefs.SetString("LanguageSettings", GameDataController.Instance.GetCurrentLanguage().languageCode);
            // Mute is stored as 1 or 0.
            PlayerPrefs.SetInt("MuteSettings", GameController.Instance.IsMute() ? 1 : 0);

            GlitchDebug.Log("SUCCESSFULY SAVED PLAYER SETTINGS! - ", "GUI");
        }
        catch (Exception e)
        {
            GlitchDebug.Log("FAILED TO SAVE PLAYER SETTINGS! - " + e.Message, "error");
        }
    }



    //Function that loads the player Settings
    public void LoadSettings()
    {
        //Player LanguageSettings
        if (PlayerPrefs.HasKey("LanguageSettings"))
        {
            try
            {
                string language = PlayerPrefs.GetString("LanguageSettings");
                // An empty stored code is ignored and the current language is kept.
                if (language != string.Empty)
                {
                    GameDataController.SetCurrentLanguage(language);
                }
            }
            catch (Exception e)
            {
                GlitchDebug.Log("FAILED TO LOAD LANGUAGE SETTINGS! - " + e.Message, "error");
            }
        }
        else
        {
            GlitchDebug.Log("There is no LanguageState saved in PlayerPrefs", "GUI");
        }

        //Player sound and music settings
        if (PlayerPrefs.HasKey("MuteSettings"))
        {
            try
            {
                int muteState = PlayerPrefs.GetInt("MuteSettings");
                // Only a stored 1 calls MuteSound; any other value leaves sound as it is, so
                // loading never unmutes.
                if (muteState == 1)
                {
                    GameController.Instance.MuteSound();
                }
            }
            catch (Exception e)
            {
                GlitchDebug.Log("FAILED TO LOAD MUTE SETTINGS! - " + e.Message, "error");
            }
        }
        else
        {
            GlitchDebug.Log("There is no MuteState saved in PlayerPrefs", "GUI");
        }
    }
}
