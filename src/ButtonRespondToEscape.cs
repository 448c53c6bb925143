using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets the Escape or Android back key press this button while the button is interactable.
/// </summary>
public class ButtonRespondToEscape : MonoBehaviour {
	public bool overrideOthers = false;
	public bool isEnabled = true;

	void Update () {
		if(isEnabled && Input.GetKeyDown(KeyCode.Escape))
		{
			Button button = GetComponent<Button>();
			if(button.interactable)
			{
				button.onClick.Invoke();
			}
		}
	}

	ButtonRespondToEscape[] list;

	/// <summary>
	/// An override button turns Escape handling off for the others while it is shown, and back on
	/// when it is hidden.
	/// </summary>
	void OnEnable()
	{
		if(overrideOthers)
		{
			list = FindObjectsOfType<ButtonRespondToEscape>();
			foreach(ButtonRespondToEscape respond in list)
			{
				if(respond != this)
				{
					respond.isEnabled = false;
				}
			}
		}
	}

	void OnDisable()
	{
		if(overrideOthers)
		{
			// The list is only filled in OnEnable when overrideOthers is set.
			foreach(ButtonRespondToEscape respond in list)
			{
				if(respond != this)
				{
					respond.isEnabled = true;
				}
			}
		}
	}
}
