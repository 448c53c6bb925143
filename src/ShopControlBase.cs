/*
 * Base class for per-game shop hooks. LoopThroughItems walks the user's purchased items. Each item
 * that is also in the active list and belongs to the current game goes to ReplaceGameElements,
 * which subclasses override to apply it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopControlBase : MonoBehaviour 
{
	public virtual void ReplaceGameElements(ItemData itemData)
	{
       Debug.Log("THIS WAS RAN");
	}
	public void LoopThroughItems()
	{
		//Check the users purchased list in case they bought something
	    List<ItemData> listOfItemData =   GameDataController.Instance.GetListOfItems(); 
		foreach(ItemPurchased item in User.ListOfItemsPurchased)
		{
			ItemData itemData =  listOfItemData.Find(x=>x.itemId == item.ItemId);
			
            if(User.ListOfItemsActive.Find(x=>x.ItemId==	item.ItemId)!=null && GameController.Instance.GetCurrentGameId() == itemData.itemGameId)
            {
			 ReplaceGameElements(itemData);
            }
		}
      
	}
}
