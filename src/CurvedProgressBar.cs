/*
 * Drives a curved bar image from a 0–1 fillAmount, and also runs in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CurvedProgressBar : MonoBehaviour {

	/// <summary>
	/// The bar covers a sixth of a full radial fill, so a fillAmount of 0.5 sets the image fill to
	/// 1/12.
	/// </summary>
	const float maxFill = 1f/6f;

	[SerializeField] private Image barFill;
	[SerializeField] private Image barFillBG;
	[Range(0, 1)] public float fillAmount = 0.0f;
	private float lastFillAmount;


	void Update () {
		// Writes to the image only when the value has changed since the last write.
		if(fillAmount != lastFillAmount)
		{
			lastFillAmount = fillAmount;
			barFill.fillAmount = fillAmount * maxFill;
		}
	}
}
