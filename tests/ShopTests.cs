/*
 * Runs the shop end to end. SetUser seeds the static User state, SavingUserData writes it, and the
 * state is then wiped so the PlayerController made by BuildShop has to restore it from the save
 * file. BuildShop assembles the groups screen and the items screen, whose inactive template row is
 * copied once per item. Tests drive the screens by invoking button onClick events, find rows by
 * ItemId and check persistence through Saved(). The remaining tests cover restarts, tier lock
 * thresholds, a corrupt save file and the judo scene decorations that equipped items switch on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : EngineTest {

	static void SetUser(int coins, int highscore, int[] owned, int[] active) {
		// Fresh lists rather than Clear, so nothing added by an earlier test or by a loaded save
		// carries over into the new state.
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
		// A new instance on every call, so each assertion reflects what is on disk at that moment
		// rather than the static User values.
		SavingUserData saving = new SavingUserData();
		saving.LoadUserData();
		return saving._instance;
	}

	/// <summary>
	/// Every UI element here sits at a zero position and is placed only through its parent.
	/// </summary>
	static T UI<T>(string name, Transform parent) where T : Component {
		return Make<T>(name, Vector3.zero, parent);
	}

	// The items screen's template row (inactive); the shop screen copies it for each item.
	static ItemScript Row(Transform parent) {
		// The row is a Button so Tap can invoke it, with ItemScript on the same object.
		ItemScript item = UI<Button>("ItemRow", parent).gameObject.AddComponent<ItemScript>();
		item.ItemNameValue = UI<TextMeshProUGUI>("Name", item.transform);
		item.ItemDescriptionValue = UI<TextMeshProUGUI>("Description", item.transform);
		item.SpriteItemBought = UI<Image>("Bought", item.transform);
		item.SpriteItemBoughtInactive = UI<Image>("BoughtInactive", item.transform);
		// The price text is nested under the price group, so hiding the group hides the price; the
		// tests read the group's activeSelf to tell owned rows from unowned ones.
		item.ItemPriceGroup = UI<Image>("PriceGroup", item.transform).transform;
		item.ItemPriceValue = UI<TextMeshProUGUI>("Price", item.ItemPriceGroup);
		// Left inactive so Rows, which finds only active children, never counts the template as an
		// item.
		item.gameObject.SetActive(false);
		return item;
	}

	static JudoShopControl JudoScene() {
		JudoShopControl judo = Make<JudoShopControl>("ShopControl", Vector3.zero);
		judo.Icebear = Make<SpriteRenderer>("Icebear", Vector3.zero);
		judo.Leaves = Make<ParticleSystem>("Leaves", Vector3.zero);
		judo.SmallAnimals = new GameObject("SmallAnimals").transform;
		judo.LargeAnimals = new GameObject("LargeAnimals").transform;
		judo.throwingStars = new GameObject("ThrowingStars").transform;
		// One engine step after every field is assigned, so the control's start-up code sees the
		// wired objects before the test reads the decorations.
		EngineLoop.Step();
		return judo;
	}

	static void Tap(Component c) {
		// Fires the listeners directly, so neither input nor the button's interactable flag is
		// involved; the component must have a Button on its own object.
		c.GetComponent<Button>().onClick.Invoke();
	}

	// The title's shop screens as the scene holds them: the groups screen (state 0) with group 1, and the
	// items screen with its template row and purchase window; the PlayerController loads the saved user.
	ShopGroupScript group;
	/// <summary>
	/// The items screen's script; a second ShopScreenScript on the groups screen only holds the
	/// group list.
	/// </summary>
	ShopScreenScript screen;
	/// <summary>
	/// list is the parent of the template and its copies; modal is the purchase window that item
	/// taps open and Buy or Cancel close.
	/// </summary>
	Transform list, modal;
	Script_GUI_TotalCoins coins;
	Button buy, cancel;

	void BuildShop() {
		Make<PlayerController>("PlayerController", Vector3.zero);
		GUI_Controller gui = UI<Canvas>("Canvas", null).gameObject.AddComponent<GUI_Controller>();
		Transform groups = UI<Image>("ShopGroups", gui.transform).transform;
		Transform items = UI<Image>("ShopItems", gui.transform).transform;
		// Both screens start hidden; the GUI groups below tie each screen to a game state, which
		// is why the tests switch state before reading them.
		groups.gameObject.SetActive(false);
		items.gameObject.SetActive(false);
		modal = UI<Image>("PurchaseWindow", items).transform;
		modal.gameObject.SetActive(false);
		gui.GUIGroups.Add(new GUIGroup { gameState = GameState.State_Title, root = groups.gameObject });
		// The purchase window is registered as this screen's modal.
		gui.GUIGroups.Add(new GUIGroup { gameState = GameState.State_ShopItems, root = items.gameObject, guiModalWindow = modal });
		group = UI<Button>("Group1", groups).gameObject.AddComponent<ShopGroupScript>();
		group.groupName = UI<TextMeshProUGUI>("Name", group.transform);
		group.purchasedItems = UI<TextMeshProUGUI>("Purchased", group.transform);
		group.groupId = 1;
		// Wired by hand as a scene would do it; tapping the group fills the items screen with that
		// group's items.
		group.GetComponent<Button>().onClick.AddListener(group.SelectGroup);
		groups.gameObject.AddComponent<ShopScreenScript>().shopGroups.Add(group);
		screen = items.gameObject.AddComponent<ShopScreenScript>();
		screen.itemSeparator = UI<Text>("Separator", items).gameObject.AddComponent<ItemSeparator>();
		screen.itemSeparator.GameNameValue = screen.itemSeparator.GetComponent<Text>();
		list = UI<Image>("List", items).transform;
		screen.itemRow = Row(list);
		coins = UI<TextMeshProUGUI>("TotalCoins", items).gameObject.AddComponent<Script_GUI_TotalCoins>();
		coins.totalCoins = coins.GetComponent<TextMeshProUGUI>();
		buy = UI<Button>("Buy", modal);
		buy.onClick.AddListener(screen.BuyCurrentItem);
		cancel = UI<Button>("Cancel", modal);
		cancel.onClick.AddListener(screen.ClosePurchaseWindow);
	}

	static Dictionary<int, ItemScript> Rows(Transform list) {
		Dictionary<int, ItemScript> rows = new Dictionary<int, ItemScript>();
		// GetComponentsInChildren skips inactive objects, which excludes the template;
		// Dictionary.Add throws on a repeated ItemId, so a duplicated row fails the test.
		foreach (ItemScript row in list.GetComponentsInChildren<ItemScript>()) rows.Add(row.ItemId, row);
		return rows;
	}

	[Fact]
	public void ShopFillsItsScreensFromTheGameDataAndSellsOnlyWhatThePlayerCanBuy() {
		// The save will hold 900 coins, items 101 and 102 owned with 101 equipped, and a score of
		// 700 for game 1; everything the shop shows later comes from that file.
		SetUser(900, 0, new[] { 101, 102 }, new[] { 101 });
		User.ListOfGamesPlayed.Add(new GamePlayed(1, 700, false));
		new SavingUserData().SaveUserData();
		SetUser(0, 0, new int[0], new int[0]);

		BuildShop();
		ShopController shop = ShopController.Instance;
		// Lets the start-up code load the save before the title state is entered.
		EngineLoop.Run(0.1f);

		GameController.Instance.UpdateGameState((int)GameState.State_Title);
		Assert.Equal("Jiu-jitsu", group.groupName.text);
		// "2" counts the owned items of group 1, that is 101 and 102.
		Assert.Equal("2", group.purchasedItems.text);
		Tap(group);
		Assert.Equal("Jiu-jitsu", screen.itemSeparator.GameNameValue.text);
		Dictionary<int, ItemScript> rows = Rows(list);
		Assert.Equal(new[] { 101, 102, 103, 104, 105 }, rows.Keys);
		Assert.Equal("Falling Leaves", rows[101].ItemNameValue.text);
		Assert.Equal("The bear in black and white.", rows[103].ItemDescriptionValue.text);
		Assert.Equal("1000", rows[104].ItemPriceValue.text);
		// 102 is owned, so its price is hidden, while the unowned 103 still shows one.
		Assert.False(rows[102].ItemPriceGroup.gameObject.activeSelf);
		Assert.True(rows[103].ItemPriceGroup.gameObject.activeSelf);
		Assert.Equal("900", coins.totalCoins.text);

		// 104 costs 1000; Cancel and a refused Buy change nothing and close the window.
		Tap(rows[104]);
		Assert.True(modal.gameObject.activeSelf);
		// A refused purchase: 900 coins against a price of 1000.
		Tap(buy);
		Tap(rows[103]);
		Tap(cancel);
		Assert.False(modal.gameObject.activeSelf);
		Assert.Equal(900, Saved().coinsEarned);
		Assert.Equal(new[] { 101, 102 }, User.ListOfItemsPurchased.ConvertAll(x => x.ItemId));

		// This Buy succeeds: 900 coins minus 103's price of 500 leaves 400, both on screen and in
		// the file.
		Tap(rows[103]);
		Tap(buy);
		Assert.False(modal.gameObject.activeSelf);
		Assert.Equal("400", coins.totalCoins.text);
		Assert.Equal(400, Saved().coinsEarned);
		Assert.Equal(new[] { 101, 102, 103 }, Array.ConvertAll(Saved().ListOfItemsPurchased, x => x.ItemId));
		Assert.False(rows[103].ItemPriceGroup.gameObject.activeSelf);
		// Tapping an owned row equips it, shown by the bought sprite.
		Tap(rows[103]);
		Assert.True(rows[103].SpriteItemBought.gameObject.activeSelf);

		// Platinum unlocks at a best score of 1000: refused even with the coins.
		User.coinsEarned = 2500;
		Tap(rows[105]);
		Tap(buy);
		// Neither the coins nor the purchase list change on a refused tier.
		Assert.Equal(2500, User.coinsEarned);
		Assert.False(shop.IsPurchased(105));
		GameController.Instance.UpdateGameState((int)GameState.State_Title);
		// Re-entering the title state refreshes the count: 101, 102 and 103.
		Assert.Equal("3", group.purchasedItems.text);

		GameController.Instance.SetCurrentGame(1);
		Application.LoadLevel(2);
		EngineLoop.Step();
		JudoShopControl judo = JudoScene();
		Assert.True(judo.Leaves.isPlaying);
		Assert.False(judo.throwingStars.gameObject.activeSelf);
		// Saturation 0 follows from 103, the black-and-white bear, being equipped above; the last
		// test shows 0.5 when no item applies.
		Assert.Equal(0f, judo.Icebear.material.GetFloat("_Saturation"));
		Assert.False(judo.SmallAnimals.gameObject.activeSelf);
	}

	[Fact]
	public void AnItemEquippedBeforeARestartShowsEquippedAndATapUnequipsIt() {
		// Both the owned and equipped lists hold 101, saved through PlayerController, and the quit
		// and reset stand for closing and reopening the app.
		SetUser(0, 0, new[] { 101 }, new[] { 101 });
		Make<PlayerController>("PlayerController", Vector3.zero).SaveUserDataToDevice();
		Application.Quit();
		EngineLoop.Reset();
		SetUser(0, 0, new int[0], new int[0]);

		BuildShop();
		EngineLoop.Step();
		GameController.Instance.UpdateGameState((int)GameState.State_Title);
		Tap(group);
		ItemScript row = Rows(list)[101];
		Assert.True(row.SpriteItemBought.gameObject.activeSelf);
		Assert.False(row.SpriteItemBoughtInactive.gameObject.activeSelf);
		// Tapping an equipped row unequips it, and the save is written at once, as the empty
		// active list read back from the file shows.
		Tap(row);
		Assert.True(row.SpriteItemBoughtInactive.gameObject.activeSelf);
		Assert.Empty(Saved().ListOfItemsActive);
	}

	[Fact]
	public void UserDataSurvivesARestart() {
		SetUser(320, 900, new[] { 101, 102 }, new[] { 102 });
		// Two games in a set order, so the reload can be checked for order as well as values.
		User.ListOfGamesPlayed.Add(new GamePlayed(1, 450, false));
		User.ListOfGamesPlayed.Add(new GamePlayed(2, 120, true));
		Make<PlayerController>("PlayerController", Vector3.zero).SaveUserDataToDevice();

		EngineLoop.Reset();
		SetUser(0, 0, new int[0], new int[0]);
		// Creating a PlayerController is enough to load the file back into User.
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
		// Enum.GetValues yields the tiers in declared order, and each unlock score must be higher
		// than the previous one; Free is exempt.
		foreach (PriceType tier in Enum.GetValues(typeof(PriceType))) {
			int highscore = shop.GetUnlockingHighScore(tier);
			Assert.True(highscore > last || tier == PriceType.Free);
			// ShopController.IsLocked leaves the Normal tier out.
			Assert.Equal(tier != PriceType.Normal, shop.IsLocked(tier, highscore - 1));
			// The threshold itself unlocks: a tier is locked only below its score, so the boundary
			// is inclusive.
			Assert.False(shop.IsLocked(tier, highscore), tier + " at");
			last = highscore;
		}
	}

	[Fact]
	public void ACorruptSaveFileIsDeletedAndTheDataKept() {
		string file = Path.Combine(dataPath, "UserData.dat");
		// Text that cannot be read as a save.
		File.WriteAllText(file, "not a save");
		SetUser(70, 0, new[] { 101 }, new[] { 101 });
		Make<PlayerController>("PlayerController", Vector3.zero);
		// Loading deletes the unreadable file and keeps the in-memory user from SetUser (70 coins,
		// one item) instead of resetting it.
		Assert.False(File.Exists(file));
		Assert.Equal(70, User.coinsEarned);
		Assert.Single(User.ListOfItemsPurchased);
	}

	[Fact]
	public void ItemsOfAnotherGameDecorateNothing() {
		int[] all = { 101, 102, 103, 104, 105 };
		SetUser(0, 0, all, all);
		// All five items are owned and equipped, but with game 2 current none of the judo
		// decorations switch on and the bear keeps saturation 0.5.
		GameController.Instance.SetCurrentGame(2);
		JudoShopControl judo = JudoScene();
		Assert.False(judo.Leaves.isPlaying);
		Assert.False(judo.throwingStars.gameObject.activeSelf);
		Assert.Equal(0.5f, judo.Icebear.material.GetFloat("_Saturation"));
		Assert.False(judo.SmallAnimals.gameObject.activeSelf);
		Assert.False(judo.LargeAnimals.gameObject.activeSelf);
	}
}
