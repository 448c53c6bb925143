/*
 * Shows a game name in a UI Text label through SetGameName.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
public class ItemSeparator : MonoBehaviour {
	public Text GameNameValue;
	public void SetGameName(string gameName)
	{
		GameNameValue.text = gameName;
	}
}
