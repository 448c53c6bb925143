using UnityEngine;
using TMPro;

/// <summary>
/// Gives its text the font of its style for the current language, and again whenever the styles
/// are rebuilt.
/// </summary>
public class GlitchTextMeshProStyle : MonoBehaviour {

	public enum GlitchTextMeshProStyles {
		Default
	}

	public GlitchTextMeshProStyles style;

	private GameDataController gameDataController;

	void OnEnable () {
		gameDataController = GameDataController.Instance;
		gameDataController.OnRefreshTextMeshProStyles += RefreshStyle;
	}

	void OnDisable () {
		if (gameDataController != null) {
			gameDataController.OnRefreshTextMeshProStyles -= RefreshStyle;
		}
	}

	public void RefreshStyle () {
		GlitchTextMeshProFont[] fonts = GameDataController.Instance.CurrentFontAssets;
		if (fonts == null) {
			return;
		}
		foreach (GlitchTextMeshProFont font in fonts) {
			if (font != null && font.style == style && font.font != null) {
				GetComponent<TextMeshProUGUI>().font = font.font;
			}
		}
	}
}
