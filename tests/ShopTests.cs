using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : EngineTest {

	static void SetUser(int coins, int highscore, int[] owned, int[] active) {
		User.ListOfGamesPlayed = new List<GamePlayed>();
		User.ListOfItemsPurchased = new List<ItemPurchased>();
		User.ListOfItemsActive = new List<ItemPurchased>();
		User.coinsEarned = coins;
		User.tournamentHighscore = highscore;
		foreach (int id in owned) User.ListOfItemsPurchased.Add(new ItemPurchased(id));
		foreach (int id in active) User.ListOfItemsActive.Add(new ItemPurchased(id));
	}

	// What the save file holds (read the way the game reads it).
	static SavingUserData.HelperSerialization Saved() {
		SavingUserData saving = new SavingUserData();
		saving.LoadUserData();
		return saving._instance;
	}

	static T UI<T>(string name, Transform parent) where T : Component {
		return Make<T>(name, Vector3.zero, parent);
	}

	static ItemScript Item(ItemData data, Transform parent) {
		ItemScript item = UI<Image>("Item" + data.itemId, parent).gameObject.AddComponent<ItemScript>();
		item.SpriteItemBackground = item.GetComponent<Image>();
		item.ItemNameValue = UI<TextMeshProUGUI>("Name", item.transform);
		item.ItemDescriptionValue = UI<TextMeshProUGUI>("Description", item.transform);
		item.SpriteItemBought = UI<Image>("Bought", item.transform);
		item.SpriteItemBoughtInactive = UI<Image>("BoughtInactive", item.transform);
		item.ItemPriceGroup = UI<Image>("PriceGroup", item.transform).transform;
		item.ItemPriceValue = UI<TextMeshProUGUI>("Price", item.ItemPriceGroup);
		Button button = item.gameObject.AddComponent<Button>();
		button.onClick.AddListener(item.PlaySoundClick);
		button.onClick.AddListener(item.BuyItem);
		item.ItemId = data.itemId;
		item.SetItemName(data.itemName);
		item.SetItemDescription(data.itemDescription);
		item.SetItemPrice(ShopController.Instance.GetItemPrice(data.priceType).ToString());
		item.Refresh();
		return item;
	}

	static JudoShopControl JudoScene() {
		JudoShopControl judo = Make<JudoShopControl>("ShopControl", Vector3.zero);
		judo.Icebear = Make<SpriteRenderer>("Icebear", Vector3.zero);
		judo.Leaves = Make<ParticleSystem>("Leaves", Vector3.zero);
		judo.SmallAnimals = new GameObject("SmallAnimals").transform;
		judo.LargeAnimals = new GameObject("LargeAnimals").transform;
		judo.throwingStars = new GameObject("ThrowingStars").transform;
		EngineLoop.Step();
		return judo;
	}

	static void Tap(Component c) {
		c.GetComponent<Button>().onClick.Invoke();
	}

	[Fact]
	public void ShopShowsGroupItemsTogglesOwnedOnesSpendsCoinsAndDecoratesJiujitsu() {
		SetUser(1500, 0, new[] { 101, 102, 103 }, new[] { 101, 103 });
		User.ListOfGamesPlayed.Add(new GamePlayed(1, 700, false));
		new SavingUserData().SaveUserData();
		SetUser(0, 0, new int[0], new int[0]);

		Make<PlayerController>("PlayerController", Vector3.zero);
		Make<SystemAudioController>("SystemAudio", Vector3.zero).clips.Add(new AudioClip { name = "ButtonClick" });
		GUI_Controller gui = UI<Canvas>("Canvas", null).gameObject.AddComponent<GUI_Controller>();
		Transform groups = UI<Image>("ShopGroups", gui.transform).transform;
		Transform items = UI<Image>("ShopItems", gui.transform).transform;
		Transform modal = UI<Image>("PurchaseWindow", items).transform;
		groups.gameObject.SetActive(false);
		modal.gameObject.SetActive(false);
		gui.GUIGroups.Add(new GUIGroup { gameState = GameState.State_Title, root = groups.gameObject });
		gui.GUIGroups.Add(new GUIGroup { gameState = GameState.State_ShopItems, root = items.gameObject, guiModalWindow = modal });
		Script_GUI_TotalCoins coins = UI<TextMeshProUGUI>("TotalCoins", groups).gameObject.AddComponent<Script_GUI_TotalCoins>();
		coins.totalCoins = coins.GetComponent<TextMeshProUGUI>();
		ShopGroupScript group = UI<Button>("Group1", groups).gameObject.AddComponent<ShopGroupScript>();
		group.shopGroupIcon = UI<Image>("Icon", group.transform);
		group.groupName = UI<TextMeshProUGUI>("Name", group.transform);
		group.purchasedItems = UI<TextMeshProUGUI>("Purchased", group.transform);
		group.GetComponent<Button>().onClick.AddListener(group.PlaySoundClick);
		group.GetComponent<Button>().onClick.AddListener(group.SelectGroup);
		Button buy = UI<Button>("Buy", modal);
		buy.onClick.AddListener(() => ShopController.Instance.UpdateUserCoins(ShopController.Instance.GetCurrentItemId()));
		buy.onClick.AddListener(coins.UpdateGUIElements);
		GameDataController data = GameDataController.Instance;
		ShopController shop = ShopController.Instance;
		EngineLoop.Step();

		GameController.Instance.UpdateGameState(0);
		Assert.Equal("1500", coins.totalCoins.text);
		group.SetGroupId(1);
		group.SetGroupName(data.GetGameByGameId(1).gameName);
		group.SetCountOfPurchasedItems(User.ListOfItemsPurchased.Count);
		Assert.Equal("Jiu-jitsu", group.groupName.text);
		Assert.Equal("3", group.purchasedItems.text);
		Tap(group);
		Assert.Equal(GameState.State_ShopItems, GameController.Instance.currentGameState);
		Assert.True(items.gameObject.activeSelf);
		Assert.False(groups.gameObject.activeSelf);

		Dictionary<int, ItemScript> shown = new Dictionary<int, ItemScript>();
		foreach (ItemData itemData in data.GetListOfItems().FindAll(x => x.itemGameId == shop.GetCurrentGroupId())) {
			shown[itemData.itemId] = Item(itemData, items);
		}
		Assert.Equal(5, shown.Count);
		Assert.Equal("Falling Leaves", shown[101].ItemNameValue.text);
		Assert.False(shown[101].ItemPriceGroup.gameObject.activeSelf);
		Assert.True(shown[101].SpriteItemBought.gameObject.activeSelf);
		Assert.True(shown[102].SpriteItemBoughtInactive.gameObject.activeSelf);
		Assert.True(shown[104].ItemPriceGroup.gameObject.activeSelf);
		Assert.Equal("1000", shown[104].ItemPriceValue.text);
		Assert.False(shop.IsLocked(PriceType.Gold, User.ListOfGamesPlayed[0].Highscore));
		Assert.True(shop.IsLocked(PriceType.Platinum, User.ListOfGamesPlayed[0].Highscore));

		Tap(shown[101]);
		Assert.True(shown[101].SpriteItemBoughtInactive.gameObject.activeSelf);
		Assert.False(shown[101].SpriteItemBought.gameObject.activeSelf);
		Assert.DoesNotContain(Saved().ListOfItemsActive, x => x.ItemId == 101);
		Tap(shown[101]);
		Assert.True(shown[101].SpriteItemBought.gameObject.activeSelf);
		Assert.Contains(Saved().ListOfItemsActive, x => x.ItemId == 101);
		Assert.False(modal.gameObject.activeSelf);

		Tap(shown[104]);
		Assert.True(modal.gameObject.activeSelf);
		Assert.Equal(104, shop.GetCurrentItemId());
		Tap(buy);
		Assert.Equal(500, User.coinsEarned);
		Assert.Equal("500", coins.totalCoins.text);
		Assert.Equal(500, Saved().coinsEarned);

		GameController.Instance.SetCurrentGame(1);
		Application.LoadLevel(2);
		EngineLoop.Step();
		JudoShopControl judo = JudoScene();
		Assert.True(judo.Leaves.isPlaying);
		Assert.False(judo.throwingStars.gameObject.activeSelf);
		Assert.Equal(0f, judo.Icebear.material.GetFloat("_Saturation"));
		Assert.False(judo.SmallAnimals.gameObject.activeSelf);
		Assert.False(judo.LargeAnimals.gameObject.activeSelf);
	}

	[Fact]
	public void UserDataSurvivesARestart() {
		SetUser(320, 900, new[] { 101, 102 }, new[] { 102 });
		User.ListOfGamesPlayed.Add(new GamePlayed(1, 450, false));
		User.ListOfGamesPlayed.Add(new GamePlayed(2, 120, true));
		Make<PlayerController>("PlayerController", Vector3.zero).SaveUserDataToDevice();

		EngineLoop.Reset();
		SetUser(0, 0, new int[0], new int[0]);
		Make<PlayerController>("PlayerController", Vector3.zero);

		Assert.Equal(new[] { 1, 2 }, User.ListOfGamesPlayed.ConvertAll(x => x.GameId));
		Assert.Equal(new[] { 450, 120 }, User.ListOfGamesPlayed.ConvertAll(x => x.Highscore));
		Assert.Equal(new[] { 101, 102 }, User.ListOfItemsPurchased.ConvertAll(x => x.ItemId));
		Assert.Equal(new[] { 102 }, User.ListOfItemsActive.ConvertAll(x => x.ItemId));
		Assert.Equal(320, User.coinsEarned);
		Assert.Equal(900, User.tournamentHighscore);
	}

	[Fact]
	public void EachTierIsLockedBelowItsHighscoreOnly() {
		SetUser(0, 0, new int[0], new int[0]);
		ShopController shop = ShopController.Instance;
		int last = -1;
		foreach (PriceType tier in Enum.GetValues(typeof(PriceType))) {
			int highscore = shop.GetUnlockingHighScore(tier);
			Assert.True(highscore > last || tier == PriceType.Free);
			// ShopController.IsLocked leaves the Normal tier out.
			Assert.Equal(tier != PriceType.Normal, shop.IsLocked(tier, highscore - 1));
			Assert.False(shop.IsLocked(tier, highscore), tier + " at");
			last = highscore;
		}
	}

	[Fact]
	public void ACorruptSaveFileIsDeletedAndTheDataKept() {
		string file = Path.Combine(dataPath, "UserData.dat");
		File.WriteAllText(file, "not a save");
		SetUser(70, 0, new[] { 101 }, new[] { 101 });
		Make<PlayerController>("PlayerController", Vector3.zero);
		Assert.False(File.Exists(file));
		Assert.Equal(70, User.coinsEarned);
		Assert.Single(User.ListOfItemsPurchased);
	}

	[Fact]
	public void ItemsOfAnotherGameDecorateNothing() {
		int[] all = { 101, 102, 103, 104, 105 };
		SetUser(0, 0, all, all);
		GameController.Instance.SetCurrentGame(2);
		JudoShopControl judo = JudoScene();
		Assert.False(judo.Leaves.isPlaying);
		Assert.False(judo.throwingStars.gameObject.activeSelf);
		Assert.Equal(0.5f, judo.Icebear.material.GetFloat("_Saturation"));
		Assert.False(judo.SmallAnimals.gameObject.activeSelf);
		Assert.False(judo.LargeAnimals.gameObject.activeSelf);
	}
}
