using UnityEngine;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// The scene's GUI root: one group of screens per game state, and the popups.
/// </summary>
public class GUI_Controller : MonoBehaviour {

	public static GUI_Controller Instance;

	public Transform TOUPopup;
	public Transform NoInternetPopup;
	public Transform DisconnectPopup;
	public Transform FailedToConnectPopup;
	public TextMeshProUGUI FailedToConnectText;

	public List<GUIGroup> GUIGroups = new List<GUIGroup>();

	void Awake () {
		Instance = this;
	}

	public GUIGroup GetCurrentGUIGroup () {
		return GUIGroups.Find(x => x.gameState == GameController.Instance.currentGameState);
	}

	public void ShowGUIGroup (GameState state) {
		foreach (GUIGroup group in GUIGroups) {
			group.root.SetActive(group.gameState == state);
		}
	}

	/// <summary>
	/// The terms popup's accept button: it is not shown again.
	/// </summary>
	public void AcceptTOU () {
		PlayerPrefs.SetInt("ShowTOUPopup", 0);
		PlayerPrefs.Save();
		TOUPopup.gameObject.SetActive(false);
	}

	public void PopupDisconnect () {
		DisconnectPopup.gameObject.SetActive(true);
	}

	public void PopupFailedToConnect (GlitchConnectionEvent.GlitchConnectionEventType type) {
		FailedToConnectText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Popup.FailedToConnect." + type);
		FailedToConnectPopup.gameObject.SetActive(true);
	}
}

[System.Serializable]
public class GUIGroup {
	public GameState gameState;
	public GameObject root;
	public Transform guiModalWindow;
}
