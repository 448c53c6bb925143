using UnityEngine;

/// <summary>
/// A bonus message: its text, how long it shows, its colour and size.
/// </summary>
public class BonusText {
	public string text;
	public float time;
	public Color color;
	public int size;

	public BonusText (string text, float time, Color color, int size) {
		this.text = text;
		this.time = time;
		this.color = color;
		this.size = size;
	}
}
