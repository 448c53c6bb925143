using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// On each shop screen, fills what that screen holds when it opens: the group buttons, or the
/// chosen group's item rows made from the scene's row. The purchase window's Buy and Cancel call it.
/// </summary>
public class ShopScreenScript : MonoBehaviour {
	public List<ShopGroupScript> shopGroups = new List<ShopGroupScript>();
	public ItemSeparator itemSeparator;
	public ItemScript itemRow;
	private List<ItemScript> itemRows = new List<ItemScript>();

	void OnEnable()
	{
		foreach (ShopGroupScript group in shopGroups)
		{
			group.SetGroupName(GameDataController.Instance.GetGameByGameId(group.groupId).gameName);
			group.SetCountOfPurchasedItems(User.ListOfItemsPurchased.FindAll(x => GameDataController.Instance.GetGameIdByItemId(x.ItemId) == group.groupId).Count);
		}
		if (itemRow != null)
		{
			ShowItems(ShopController.Instance.GetCurrentGroupId());
		}
	}

	void ShowItems(int gameId)
	{
		GameDataController.Instance.UpdateShopData();
		itemSeparator.SetGameName(GameDataController.Instance.GetGameByGameId(gameId).gameName);
		foreach (ItemScript row in itemRows)
		{
			Destroy(row.gameObject);
		}
		itemRows.Clear();
		foreach (ItemData itemData in GameDataController.Instance.GetListOfItems().FindAll(x => x.itemGameId == gameId))
		{
			ItemScript row = Instantiate(itemRow);
			row.transform.SetParent(itemRow.transform.parent, false);
			// Listeners added in code are not copied with the row.
			row.GetComponent<Button>().onClick.AddListener(row.BuyItem);
			row.ItemId = itemData.itemId;
			row.SetItemName(itemData.itemName);
			row.SetItemDescription(itemData.itemDescription);
			row.SetItemPrice(ShopController.Instance.GetItemPrice(itemData.priceType).ToString());
			row.Refresh();
			row.gameObject.SetActive(true);
			itemRows.Add(row);
		}
	}

	/// <summary>
	/// Buys the current item when the player has its price and its tier is unlocked for the
	/// player's best score in its game; either way the window closes.
	/// </summary>
	public void BuyCurrentItem()
	{
		int itemId = ShopController.Instance.GetCurrentItemId();
		ItemData itemData = GameDataController.Instance.GetListOfItems().Find(x => x.itemId == itemId);
		GamePlayed played = User.ListOfGamesPlayed.Find(x => x.GameId == itemData.itemGameId);
		int highscore = played == null ? 0 : played.Highscore;
		if (User.coinsEarned >= ShopController.Instance.GetItemPrice(itemData.priceType) && !ShopController.Instance.IsLocked(itemData.priceType, highscore))
		{
			User.ListOfItemsPurchased.Add(new ItemPurchased(itemId));
			ShopController.Instance.UpdateUserCoins(itemId);
			GameDataController.Instance.UpdateShopData();
			foreach (ItemScript row in itemRows)
			{
				row.Refresh();
			}
			foreach (Script_GUI_TotalCoins coins in FindObjectsOfType<Script_GUI_TotalCoins>())
			{
				coins.UpdateGUIElements();
			}
		}
		ClosePurchaseWindow();
	}

	public void ClosePurchaseWindow()
	{
		GUI_Controller.Instance.GetCurrentGUIGroup().guiModalWindow.gameObject.SetActive(false);
	}
}
