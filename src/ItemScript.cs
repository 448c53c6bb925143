/*
 * Drives one shop item tile. Setters push sprites and text into the UI references.
 * SetStateItemBought hides the price and shows the active or inactive owned marker from the item's
 * data. BuyItem opens the current GUI group's modal window for an unpurchased item; for an owned
 * item it flips whether the item is active, syncs User.ListOfItemsActive and saves user data.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class ItemScript : MonoBehaviour
{
	public Image SpriteItemBackground;
	public TextMeshProUGUI ItemNameValue;
	public TextMeshProUGUI ItemDescriptionValue;
	public TextMeshProUGUI ItemPriceValue;
	public Image SpriteItemBought;
    public Image SpriteItemBoughtInactive;
	public Transform ItemPriceGroup;
	public int ItemId;
public void SetItemSprite(Sprite itemSprite)
{
     SpriteItemBackground.sprite = itemSprite;
}
	public void SetItemName(string itemName)
	{
		ItemNameValue.text = itemName;
	}
	public void SetItemDescription(string itemDescription)
	{
		ItemDescriptionValue.text = itemDescription;
	}
	public string GetItemDescription()
	{
		return ItemDescriptionValue.text;
	}
	public void SetItemPrice (string itemPrice)
	{
		ItemPriceValue.text = itemPrice;
	}
	public void SetSpriteBought(Sprite itemBoughtSprite)
	{
		SpriteItemBought.sprite = itemBoughtSprite;
	}
	public void SetStateItemBought(bool wasBought)
	{
		// The price group shows only while the item is not bought; when false is passed, both
		// owned markers are left as they were.
		ItemPriceGroup.transform.gameObject.SetActive(!wasBought);
		if(wasBought)
		{
           // Looks up this tile's data by ItemId, and its itemActive flag picks which one of the
           // two markers is visible.
           ItemData itemData = GameDataController.Instance.GetListOfItems().Find(x=>x.itemId == ItemId);
           if(itemData.itemActive)
           {
		    SpriteItemBought.transform.gameObject.SetActive(true);
            SpriteItemBoughtInactive.transform.gameObject.SetActive(false);
           }
           else
           {
             SpriteItemBought.transform.gameObject.SetActive(false);
            SpriteItemBoughtInactive.transform.gameObject.SetActive(true);
           }
		}
	}

   public void Refresh()
   {
      // Purchase state comes from ShopController here, while BuyItem checks itemPurchased on the
      // item data.
      SetStateItemBought(ShopController.Instance.IsPurchased(ItemId));
   }
	public void BuyItem()
	{
		ShopController.Instance.SetCurrentItem(ItemId);
        GameObject modalWindow = GUI_Controller.Instance.GetCurrentGUIGroup().guiModalWindow.gameObject;
        ItemData itemData = GameDataController.Instance.GetListOfItems().Find(x=>x.itemId == ItemId);
        if(!itemData.itemPurchased)
        {
           modalWindow.SetActive(true);
        }
        else
        {
           // A click on an owned item flips it between active and inactive. The active list gains
           // an entry only if none exists and loses one only if it is present, so repeated clicks
           // never duplicate it.
           itemData.itemActive = !itemData.itemActive;
           //Add item to user
               if(itemData.itemActive && User.ListOfItemsActive.Find(x=>x.ItemId== itemData.itemId)==null)
               {
                   User.ListOfItemsActive.Add(new ItemPurchased(itemData.itemId));
               }
               else if(!itemData.itemActive&& User.ListOfItemsActive.Find(x=>x.ItemId== itemData.itemId)!=null)
               {
                   User.ListOfItemsActive.Remove(User.ListOfItemsActive.Find(x=>x.ItemId== itemData.itemId));
               }

				// Persists the change after every toggle of an owned item.
				PlayerController.Instance.SaveUserDataToDevice();
                
                
           // Passing true redraws the markers to match the new itemActive value.
           SetStateItemBought(true);
        }
	}
    public void PlaySoundClick()
    {
         SystemAudioController.Instance.PlayOneShot("ButtonClick");
    }
}
