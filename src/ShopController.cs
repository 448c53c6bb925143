/*
 * Keeps one shop controller alive across scenes, holding the item ids in the shop, the price table
 * and the item and group currently selected. Its queries check item ids against the User purchased
 * and active lists and compare a highscore with the unlock threshold of a price type. A purchase
 * deducts the price from User.coinsEarned and saves through PlayerController. On Start it asks
 * GameDataController to refresh the shop data.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopController : MonoBehaviour
{
    //PUBLIC FIELDS
    public List<int> ListOfItemsInShop;
    public List<ItemPrice> ListOfUnlockingPrices;
    public int CurrentItemId;
    public int CurrentGropupId;


    //PRIVATE FIELDS
    private static ShopController _instance;

    //PROPERTIES
    //SINGLETON
    public static ShopController Instance
    {
        get
        {
            // Created on first access from the _ShopController prefab in Resources and kept across
            // scene loads.
            if (_instance == null)
            {
                GlitchDebug.Log("************************** This is the first time ShopController is instantiated **************************", "GUI");
                GameObject go = Instantiate(Resources.Load("_ShopController", typeof(GameObject))) as GameObject;
                _instance = go.GetComponent<ShopController>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }


    //Initialize MonoBehaviour
    void Awake()
    {
        // Runs for every copy, including a duplicate that is then destroyed.
        ListOfItemsInShop = new List<int>();

        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
        else if (this != _instance)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        GameDataController.Instance.UpdateShopData();
    }


    public int GetCurrentItemId()
    {
        return CurrentItemId;
    }
    //CALLED WHEN A A ITEM FROM A SHOP IS CLICKED
    public void SetCurrentItem(int itemId)
    {
        CurrentItemId = itemId;
    }

    public int GetCurrentGroupId()
    {
        return CurrentGropupId;
    }

    public void SetCurrentGroupOfItems(int gameId)
    {
        CurrentGropupId = gameId;
    }

    public int GetItemPrice(PriceType priceType)
    {
        // Uses the first entry of the price table whose type matches.
        return ListOfUnlockingPrices.Find(x => x.PriceType.Equals(priceType)).Price;
    }

    public int GetUnlockingHighScore(PriceType priceType)
    {
        return ListOfUnlockingPrices.Find(x => x.PriceType.Equals(priceType)).UnlockingHighScore;
    }


    public bool IsPurchased(int itemId)
    {
        bool isPurchased = false;
        // Matched by ItemId; any matching entry in the list counts as purchased.
        if(User.ListOfItemsPurchased.Find(x => x.ItemId.Equals(itemId)) != null)
        {
            isPurchased = true;
        }
        return isPurchased;
    }

    public bool IsActive(int itemId)
    {
        bool isActive = false;
        if (User.ListOfItemsActive.Find(x => x.ItemId.Equals(itemId)) != null)
        {
            isActive = true;
        }
        return isActive;
    }


    //GET LOCKED STATE ON ITEMS
    public bool IsLocked(PriceType priceType, int playerHighscore)
    {
        bool isLocked = false;

        // Only the five listed types can be locked, each one when the highscore is below its
        // threshold in the table, and any other PriceType is never locked. With an
        // UnlockingHighScore of 500, a highscore of 499 is locked and 500 is not.
        if ((priceType.Equals(PriceType.Free) && playerHighscore < GetUnlockingHighScore(priceType)) ||
            (priceType.Equals(PriceType.Bronze) && playerHighscore < GetUnlockingHighScore(priceType)) ||
            (priceType.Equals(PriceType.Silver) && playerHighscore < GetUnlockingHighScore(priceType)) ||
            (priceType.Equals(PriceType.Gold) && playerHighscore < GetUnlockingHighScore(priceType)) ||
            (priceType.Equals(PriceType.Platinum) && playerHighscore < GetUnlockingHighScore(priceType)))
        {
            isLocked = true;
        }

        return isLocked;
    }
    //FUNCTION THAT UPDATES USER COINS WHEN SELECTED ITEM IS PURCHASED
    public void UpdateUserCoins(int itemId)
    {
        // The price comes from the item's price type in GameDataController's item list. This
        // method does not check the balance before subtracting, and it saves the new coin total
        // right away.
        PriceType priceType = GameDataController.Instance.GetListOfItems().Find(x => x.itemId.Equals(itemId)).priceType;
        User.coinsEarned -= GetItemPrice(priceType);
        PlayerController.Instance.SaveUserDataToDevice();
        GlitchDebug.Log("----------------------------- User Coins Left = " + User.coinsEarned, "GUI");
    }
    //FUNCTIONTHAT IS CALLED WHEN YOU ARE IN MENU AND CLICK ON ESCAPE TO CLOSE GAME
    private void OnApplicationQuit()
    {
        // Destroys the controller object when the application quits.
        Destroy(gameObject);
    }
}
