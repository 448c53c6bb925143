/*
 * A shop group tile that shows an icon, a name and a purchased count. On selection it stores its
 * groupId in ShopController and switches the game state to the shop items screen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShopGroupScript : MonoBehaviour {
	public Image shopGroupIcon;
	public TextMeshProUGUI groupName;
	public TextMeshProUGUI purchasedItems;
	public int groupId;
	

	public void SetIconGroup(Sprite iconGroupSprite)
	{
		shopGroupIcon.sprite = iconGroupSprite;
	}
	public void SetGroupName (string gameName)
	{
		groupName.text = gameName;
	}
	public void SetPurchasedString(string str)
	{
		purchasedItems.text = str;
	}
	public void SetCountOfPurchasedItems (int count)
	{
		// Writes the same label as SetPurchasedString, so the last call wins.
		purchasedItems.text = count.ToString();
	}
	public void SetGroupId(int gameId)
	{
		groupId = gameId;
	}
	public void SelectGroup()
	{
		// The group is stored before the state changes.
		ShopController.Instance.SetCurrentGroupOfItems(groupId);
		GameController.Instance.UpdateGameState((int)GameState.State_ShopItems);
	}
    public void PlaySoundClick()
    {
         SystemAudioController.Instance.PlayOneShot("ButtonClick");
    }
}
