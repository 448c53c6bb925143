/*
 * Keeps a hints toggle and its localized label in step with the tutorial setting. OnEnable loads
 * the saved state into the toggle. ToggleTutorial, the toggle's handler, relabels it and flips the
 * setting only when the toggle and the setting differ.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class Script_GUI_ToggleTutorial : MonoBehaviour
{
    int NumberOfChanges;
    public TextMeshProUGUI toggleText;
    void OnEnable()
    {
            GameDataController.RefreshLangaugeManager();
        Toggle toggle = GetComponent<Toggle>();
        // On a first play the object is hidden, but the rest still runs, so the toggle keeps the
        // saved state.
        if(GameController.Instance.IsFirstTimePlayingGame())
        {
            gameObject.SetActive(false);
        }
        if(GameController.Instance.IsTutorialEnabled())
        {
            toggle.isOn = true;
            toggleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("disableHints");
        }
        else
        {
            toggle.isOn = false;
                        toggleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("enableHints");

        }
    }
    public void ToggleTutorial()
    {

            Toggle toggle = GetComponent<Toggle>();

        // The label names the action a click would take, so a toggle that is on offers to disable
        // hints.
        if(toggle.isOn)
        {
                 toggleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("disableHints");
        }
        else
        {
            toggleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("enableHints");
        }
        NumberOfChanges++; 
        // OnEnable setting isOn to the saved value also lands here; only a change saves.
        if(toggle.isOn != GameController.Instance.IsTutorialEnabled())
        {
            GameController.Instance.ToggleTutorial();
        }

  }
}
