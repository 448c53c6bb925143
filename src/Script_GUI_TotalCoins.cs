/*
 * Shows User.coinsEarned in a text label, refreshed on enable and on each UpdateGUIElements call.
 */
using UnityEngine;
using TMPro;
public class Script_GUI_TotalCoins : MonoBehaviour 
{
	public TextMeshProUGUI totalCoins;
  

	void OnEnable () 
	{
		UpdateGUIElements();

	}
	
public void UpdateGUIElements()
{
  totalCoins.text=User.coinsEarned.ToString();
}
}
