/*
 * Writes the score and meter straight to their scene widgets, and shows one shared bonus text with
 * a message's words, colour, size and position, hiding it again after that message's time.
 */
using UnityEngine;
using System.Collections;
using TMPro;

/// <summary>
/// The mini-game's GUI: score, meter and bonus messages.
/// </summary>
public class MiniGameGUIControl : MonoBehaviour {

	public TextMeshProUGUI scoreText;
	public CurvedProgressBar progressBar;
	public TextMeshProUGUI bonusText;

	public void UpdateScore (int score) {
		scoreText.text = score.ToString();
	}

	public void UpdateProgressBar (float fill) {
		progressBar.fillAmount = fill;
	}

	public void SpawnBonusMessage (BonusText bonus, Vector3 position) {
		bonusText.text = bonus.text;
		bonusText.color = bonus.color;
		bonusText.fontSize = bonus.size;
		bonusText.transform.position = position;
		bonusText.gameObject.SetActive(true);
		// WaitForSeconds counts scaled time, so the text stays up longer while Time.timeScale is
		// below 1.
		StartCoroutine(HideBonusMessage(bonus.time));
	}

	IEnumerator HideBonusMessage (float time) {
		yield return new WaitForSeconds(time);
		bonusText.gameObject.SetActive(false);
	}
}
