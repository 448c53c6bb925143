/*
 * Keeps one persistent controller for the game, shop, sprite and score lists, and drives language
 * and font setup. Awake settles the singleton, copies the game list and applies a language; Start
 * fills game and shop texts for that language and creates one font slot per configured style.
 * UpdateFontAssets loads font assets from a bundle and swaps each language entry's atlas, then
 * RefreshStyles builds runtime fonts for the loaded culture and notifies
 * OnRefreshTextMeshProStyles. currentLanguage is static, so the chosen culture outlives any single
 * instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Linq.Expressions;
using SmartLocalization;

using TMPro; // TextMeshPro Plugin

[ScriptOrder(-50)]
public class GameDataController : MonoBehaviour {
    private static GameDataController _instance = null;
    public static GameDataController Instance {
        get {
            // Lazy creation: the first read with no live instance clones the _GameDataController
            // prefab from Resources and keeps it across scene loads.
            if (_instance == null) {
                GameObject instanceOBJ = Instantiate(Resources.Load("_GameDataController", typeof(GameObject))) as GameObject;
                _instance = instanceOBJ.GetComponent<GameDataController>();
                if (_instance != null) {
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }
            return _instance;
        }
    }

    public List<GameData> ListOfGames = new List<GameData>();
    public List<ItemData> ListShop = new List<ItemData>();
    public List<Sprite> ListOfPlayerSprites = new List<Sprite>();
    public List<ScoreDefinition> ListOfScoreDefinitions = new List<ScoreDefinition>();
    public int TournamentBonus = 50;
    /// <summary>
    /// Filled in Awake as a copy of ListOfGames and handed out by GetListOfGames.
    /// </summary>
    private List<GameData> currentListOfGames = new List<GameData>();

    /// <summary>
    /// Static, so a culture chosen by an earlier SetCurrentLanguage survives instance replacement
    /// and is reapplied by InitializeLocalization in place of the system language.
    /// </summary>
    private static SmartCultureInfo currentLanguage;
    private SavingSettings _instanceSavingSettings = new SavingSettings();

    #region TextMeshPro
    public List<GlitchTextMeshProFontStyleRef> FontStyles;
    public GlitchTextMeshProFont[] CurrentFontAssets;
    #endregion

    #region Initialization
    void Awake () {
        // The first instance to wake becomes the singleton; a later one with a different identity
        // destroys its own GameObject.
        if (_instance == null) {
            _instance = this;
            DontDestroyOnLoad(this);
        }
        else if (this != _instance) {
            Destroy(gameObject);
        }

        // A separate list over the same GameData objects, so field changes are shared with
        // ListOfGames but later adds and removes are not.
        currentListOfGames = new List<GameData>(ListOfGames);

        InitializeLocalization();
    }

    void Start () {
        UpdateGameLocalizedVariables();

        #region TextMeshPro
        // One slot per FontStyles entry at the same index, with only the style set; RefreshStyles
        // later fills the font at index i from FontStyles[i].
        CurrentFontAssets = new GlitchTextMeshProFont[FontStyles.Count()];
        for (int i = 0; i < FontStyles.Count(); i++) {
            CurrentFontAssets[i] = new GlitchTextMeshProFont() { style = FontStyles[i].style };
        }
        #endregion
    }

    // Language setup and management
    void InitializeLocalization () {
        // Set our LanguageManager
        LanguageManager.Instance.VerboseLogging = true;
        LanguageManager.SetDontDestroyOnLoad();

        // Load our saved settings
        _instanceSavingSettings.LoadSettings();

        SmartCultureInfo localLanguage = LanguageManager.Instance.GetSupportedSystemLanguage();

        // If we have the system language and haven't already set a language, default to that language
        if (localLanguage != null) {
            // Because currentLanguage is static, a culture stored by an earlier SetCurrentLanguage
            // call takes priority over the system language.
            if (currentLanguage == null) {
                Debug.Log("DEFAULTING TO SUPPORTED LANGUAGE: " + localLanguage.languageCode);
                SetCurrentLanguage(localLanguage.languageCode);
            }
            else {
                Debug.Log("STORED LANGUAGE: " + currentLanguage.languageCode);
                SetCurrentLanguage(currentLanguage.languageCode);
            }

        }
        // Otherwise, default to English unless a saved language is already set
        else if (currentLanguage == null) {
            Debug.Log("DEFAULTING TO ENGLISH");
            SetCurrentLanguage("en");
        }
    }
    #endregion

    #region TextMeshPro
    public delegate void RefreshTextMeshProStyles ();
    public RefreshTextMeshProStyles OnRefreshTextMeshProStyles = null;
    private bool RefreshingStyles;
    /// <summary>
    /// For each style, picks the first FontLanguageList entry whose LanguageCodes include the
    /// loaded culture's code and builds a fresh runtime font from that entry's Atlas and
    /// MaterialStyle. Styles with no matching entry are skipped and keep whatever font their slot
    /// held. Example: with culture "ja" and entries {"en","fr"} then {"ja"}, the second entry's
    /// Atlas is used.
    /// </summary>
    private void RefreshStyles () {
        // While this is set, UpdateFontAssets waits before doing its own work.
        RefreshingStyles = true;
        for (int i = 0; i < FontStyles.Count; i++) {
            GlitchTextMeshProStyleFontProps fontProps = null;
            foreach (GlitchTextMeshProStyleFontProps props in FontStyles[i].FontLanguageList) {
                if (props.LanguageCodes.Any(item => item.Equals(LanguageManager.Instance.CurrentlyLoadedCulture.languageCode))) {
                    fontProps = props;
                    break;
                }
            }

            if (fontProps == null) {
                continue;
            }

            // A new asset is built rather than reusing Atlas: it copies Atlas's face, glyph and
            // kerning data and shares its atlas texture.
            TextMeshProFont FontAsset = ScriptableObject.CreateInstance<TextMeshProFont>();
            FontAsset.AddFaceInfo(fontProps.Atlas.fontInfo);
            FontAsset.AddGlyphInfo(fontProps.Atlas.characterDictionary.Values.ToArray());
            FontAsset.AddKerningInfo(fontProps.Atlas.kerningInfo);
            FontAsset.atlas = fontProps.Atlas.atlas;

            // A null MaterialStyle fails this test, so for that entry the built font is not stored
            // in CurrentFontAssets.
            if (fontProps.MaterialStyle is Material) {
                // The copy gets the new atlas texture and its size, leaving the source material
                // unchanged.
                Material mat = new Material(fontProps.MaterialStyle);
                mat.shaderKeywords = fontProps.MaterialStyle.shaderKeywords;
                // Fills the ShaderUtilities property IDs used by the SetTexture and SetFloat calls
                // below.
                ShaderUtilities.GetShaderPropertyIDs();
                mat.name = fontProps.MaterialStyle.name;
                mat.SetTexture(ShaderUtilities.ID_MainTex, FontAsset.atlas);
                mat.SetFloat(ShaderUtilities.ID_TextureWidth, FontAsset.atlas.width);
                mat.SetFloat(ShaderUtilities.ID_TextureHeight, FontAsset.atlas.height);
                mat.SetFloat(ShaderUtilities.ID_WeightNormal, FontAsset.NormalStyle);
                mat.SetFloat(ShaderUtilities.ID_WeightBold, FontAsset.BoldStyle);
                mat.SetFloat(ShaderUtilities.ID_GradientScale, 6.0f);
                FontAsset.material = mat;
                mat.hideFlags = HideFlags.HideInHierarchy;
                FontAsset.ReadFontDefinition();
                // Raises TextMeshPro's font-property-changed event for the new asset.
                TMPro_EventManager.ON_FONT_PROPERTY_CHANGED(true, FontAsset);
                if (CurrentFontAssets != null && CurrentFontAssets[i] != null)
                    CurrentFontAssets[i].font = FontAsset;
                else {
                    // Covers a run before Start has made the array, or a null slot: every slot is
                    // created anew with a null font, as in Start, then index i is filled; later
                    // iterations find the slots present and take the branch above.
                    CurrentFontAssets = new GlitchTextMeshProFont[FontStyles.Count()];
                    for (int x = 0; x < FontStyles.Count(); x++) {
                        CurrentFontAssets[x] = new GlitchTextMeshProFont() { style = FontStyles[x].style };
                    }
                    CurrentFontAssets[i].font = FontAsset;
                }
            }
        }
        // Subscribers are called once, after all styles have been processed; the delegate is read
        // from Instance rather than this.
        if (Instance.OnRefreshTextMeshProStyles != null) {
            Instance.OnRefreshTextMeshProStyles();
        }
        RefreshingStyles = false;
    }


    /// <summary>
    /// Loads TextMeshProFont assets from the given bundle or, when null, from the "fonts" file in
    /// persistentDataPath, then points each language entry's Atlas at the matching font and, when
    /// any changed, rebuilds the styles.
    /// </summary>
    public IEnumerator UpdateFontAssets (AssetBundle fontBundle = null) {
        // Waits in one-second steps while a RefreshStyles pass has RefreshingStyles set.
        while (RefreshingStyles) {
            yield return new WaitForSeconds(1);
        }
        // Only the first two characters of each name are used below: en, ru, ko, ja and zh.
        string en_FontName = "en_es_pt_fr_it";
        string ru_FontName = "ru_tr";
        string ko_FontName = "ko";
        string ja_FontName = "ja";
        string zh_FontName = "zh";
        TextMeshProFont[] fonts = null;

        // With no bundle argument, fonts come from the file "fonts" in persistentDataPath, and a
        // bundle already loaded under that name is unloaded before the file is read.
        if (fontBundle == null) {
            // unload asset bundle if it is already loaded...
            if (AssetBundleManager.getAssetBundle("fonts") != null) {
                AssetBundleManager.Unload("fonts", false);
            }

            // Read font assets (bundle) file from local storage
            yield return StartCoroutine(AssetBundleManager.readAssetBundleFromFile("fonts", Application.persistentDataPath));

            // Retrieve AssetBundle from bundlename
            fontBundle = AssetBundleManager.getAssetBundle("fonts");
            if (fontBundle != null) {
                GlitchDebug.Log("Bundle loaded !", "warning");

                // Load all fonts
                fonts = fontBundle.LoadAllAssets<TextMeshProFont>();
                if (fonts != null && fonts.Length > 0) {
                    GlitchDebug.Log("Fonts loaded from file!", "warning");
                }
                else       // delete fonts file if anything goes wrong with it
                {
                    // A bundle with no fonts gets its file deleted and fontVersion set to 0 and
                    // saved; fonts stays null or empty, so no atlas changes and RefreshStyles is
                    // not called.
                    string fontsPath = Application.persistentDataPath + "/" + "fonts";
                    GlitchDebug.Log("FAILED TO LOAD TextMeshProFont Assets FROM FILE, DELETING FILE: " + fontsPath, "warning");
                    File.Delete(fontsPath);
                    PlayerPrefs.SetInt("fontVersion", 0);
                    PlayerPrefs.Save();
                }
            }
            else       // delete fonts file if anything goes wrong with it
            {
                // Same cleanup when the bundle could not be read from the file at all.
                string fontsPath = Application.persistentDataPath + "/" + "fonts";
                GlitchDebug.Log("FAILED TO LOAD FONTS FROM FILE, DELETING FILE: " + fontsPath, "warning");
                File.Delete(fontsPath);
                PlayerPrefs.SetInt("fontVersion", 0);
                PlayerPrefs.Save();
            }
        }
        else {
            // Load all fonts
            fonts = fontBundle.LoadAllAssets<TextMeshProFont>();
            // A bundle passed in is used as is and is not deleted or unloaded here; an empty
            // result reaches the loop below and changes nothing.
            if (fonts != null) {
                GlitchDebug.Log("Fonts loaded from web!", "warning");
            }
        }



        if (fonts != null) {
            TextMeshProFont enFont = null;
            TextMeshProFont ruFont = null;
            TextMeshProFont koFont = null;
            TextMeshProFont jaFont = null;
            TextMeshProFont zhFont = null;

            bool fontsUpdated = false;

            foreach (TextMeshProFont item in fonts) {
                GlitchDebug.Log("Found font: " + item.name, "warning");
                // Branch order settles ties: a name holding both "en" and "ru" counts as en, and a
                // later font with the same code replaces an earlier one. Example: "Font_ja_Atlas"
                // misses en, ru and ko, then matches ja.
                if (item.name.Contains(en_FontName.Substring(0, 2))) {
                    enFont = item;
                    // DontSave keeps the asset from being saved with the scene or freed when
                    // unused assets are unloaded.
                    enFont.hideFlags = HideFlags.DontSave;
                }
                else if (item.name.Contains(ru_FontName.Substring(0, 2))) {
                    ruFont = item;
                    ruFont.hideFlags = HideFlags.DontSave;
                }
                else if (item.name.Contains(ko_FontName.Substring(0, 2))) {
                    koFont = item;
                    koFont.hideFlags = HideFlags.DontSave;
                }
                else if (item.name.Contains(ja_FontName.Substring(0, 2))) {
                    jaFont = item;
                    jaFont.hideFlags = HideFlags.DontSave;
                }
                else if (item.name.Contains(zh_FontName.Substring(0, 2))) {
                    zhFont = item;
                    zhFont.hideFlags = HideFlags.DontSave;
                }
            }

            // Each entry is tested against the codes in the same en, ru, ko, ja, zh order, and
            // only its first matching code counts: an entry listing {"ru","en"} goes to the en
            // branch, and if enFont is null it stays unchanged instead of falling through to
            // ruFont.
            foreach (GlitchTextMeshProFontStyleRef fontStyle in Instance.FontStyles) {
                foreach (GlitchTextMeshProStyleFontProps fontProps in fontStyle.FontLanguageList) {
                    if (fontProps.LanguageCodes.Any(item => item.Equals(en_FontName.Substring(0, 2)))) {
                        if (enFont != null) {
                            // Each swap waits for the end of a frame, so updating n entries takes
                            // n frames.
                            yield return new WaitForEndOfFrame();
                            GlitchDebug.Log("Setting: " + enFont.name, "warning");
                            fontProps.Atlas = enFont;
                            fontsUpdated = true;
                        }
                    }
                    else if (fontProps.LanguageCodes.Any(item => item.Equals(ru_FontName.Substring(0, 2)))) {
                        if (ruFont != null) {
                            yield return new WaitForEndOfFrame();
                            GlitchDebug.Log("Setting: " + ruFont.name, "warning");
                            fontProps.Atlas = ruFont;
                            fontsUpdated = true;
                        }
                    }
                    else if (fontProps.LanguageCodes.Any(item => item.Equals(ko_FontName.Substring(0, 2)))) {
                        if (koFont) {
                            yield return new WaitForEndOfFrame();
                            GlitchDebug.Log("Setting: " + koFont.name, "warning");
                            fontProps.Atlas = koFont;
                            fontsUpdated = true;
                        }
                    }
                    else if (fontProps.LanguageCodes.Any(item => item.Equals(ja_FontName.Substring(0, 2)))) {
                        if (jaFont) {
                            yield return new WaitForEndOfFrame();
                            GlitchDebug.Log("Setting: " + jaFont.name, "warning");
                            fontProps.Atlas = jaFont;
                            fontsUpdated = true;
                        }
                    }
                    else if (fontProps.LanguageCodes.Any(item => item.Equals(zh_FontName.Substring(0, 2))) && zhFont) {
                        yield return new WaitForEndOfFrame();
                        GlitchDebug.Log("Setting: " + zhFont.name, "warning");
                        fontProps.Atlas = zhFont;
                        fontsUpdated = true;
                    }
                }
            }
            // RefreshStyles runs only if at least one Atlas was replaced.
            if (fontsUpdated)
            {
                GlitchDebug.Log("Refreshing styles!", "warning");
                RefreshStyles();
            }
        }
    }
    #endregion

    public void UpdateGameLocalizedVariables () {
        foreach (GameData gameData in ListOfGames) {
            // Keys are built from gameId; for gameId 3 they are
            // "GameIntroState.Value.GameIntroduction_3" and "GameDataController.Label.Game_3".
            gameData.gameIntroduction = LanguageManager.Instance.GetTextValue("GameIntroState.Value.GameIntroduction_" + gameData.gameId);
            gameData.gameName = LanguageManager.Instance.GetTextValue("GameDataController.Label.Game_" + gameData.gameId);

            // Null or empty tutorial arrays are skipped; each message ID is trimmed before lookup.
            if (gameData.tutorialMessages != null && gameData.tutorialMessages.Length != 0) {
                for (int j = 0; j < gameData.tutorialMessages.Length; j++) {
                    gameData.tutorialMessages[j].text = LanguageManager.Instance.GetTextValue(gameData.tutorialMessages[j].localizationStringID.Trim());
                }
            }
        }

        foreach (ItemData itemData in ListShop) {
            // For itemId 7 the keys are "Shop_Item7.Value.Name" and
            // "Shop_Item7.Value.Description".
            itemData.itemName = LanguageManager.Instance.GetTextValue("Shop_Item" + itemData.itemId + ".Value.Name");
            itemData.itemDescription = LanguageManager.Instance.GetTextValue("Shop_Item" + itemData.itemId + ".Value.Description");
        }
    }

    /// <summary>
    /// Returns the list copied in Awake, not ListOfGames itself.
    /// </summary>
    public List<GameData> GetListOfGames () {
        // The list object differs from ListOfGames, but its entries are the same GameData objects,
        // so texts set by UpdateGameLocalizedVariables show up here too.
        return currentListOfGames;
    }

    public List<ItemData> GetListOfItems () {
        return ListShop;
    }

    public List<ScoreDefinition> GetListOfScoreDefinitions () {
        return ListOfScoreDefinitions;
    }

    #region Get items
    public GameData GetGameByGameId (int gameId) {
        // Returns null when no game has this gameId.
        return ListOfGames.Find(x => x.gameId == gameId);
    }

    public PriceType GetPriceTypeByItemId (int itemId) {
        // itemId must exist in ListShop: otherwise Find returns null and reading priceType throws.
        return ListShop.Find(x => x.itemId == itemId).priceType;
    }

    public int GetGameIdByItemId (int itemId) {
        // Same precondition on itemId as GetPriceTypeByItemId.
        return ListShop.Find(x => x.itemId == itemId).itemGameId;
    }

    public Sprite GetPlayerIcon (int iconId) {
        // iconId is a direct index, valid from 0 to ListOfPlayerSprites.Count - 1.
        return ListOfPlayerSprites[iconId];
    }

    public int GetGameIdByLevelId (int levelId) {
        // levelId must match some game's LevelId; the first match supplies the gameId.
        return ListOfGames.Find(x => x.LevelId == levelId).gameId;
    }
    #endregion

    /// <summary>
    /// Empties inputList: each step moves one random remaining element to the result. Example: from
    /// [a,b,c], Next(0,3) returning 1 moves b, leaving [a,c] for Next(0,2). Pass a copy to keep the
    /// original.
    /// </summary>
    public List<E> ShuffleList<E> (List<E> inputList) {
        List<E> randomList = new List<E>();

        System.Random r = new System.Random();
        int randomIndex = 0;
        while (inputList.Count > 0) {
            randomIndex = r.Next(0, inputList.Count); //Choose a random object in the list
            randomList.Add(inputList[randomIndex]); //add it to the new, random list
            inputList.RemoveAt(randomIndex); //remove to avoid duplicates
        }

        return randomList; //return the new random list
    }

    public SmartCultureInfo GetCurrentLanguage () {
        return currentLanguage;
    }

    public static void RefreshLangaugeManager () {
        // Re-sends the stored culture to LanguageManager; with none stored it only logs.
        if (currentLanguage != null) {
            GlitchDebug.Log("Refreshing language (" + currentLanguage.languageCode + ")", "localization");
            LanguageManager.Instance.ChangeLanguage(currentLanguage);
        }
        else {
            GlitchDebug.Log("Could not refresh", "localization");
        }
    }

    public static bool SetCurrentLanguage (string languageCode) {
        GlitchDebug.Log("Attempting localization (" + languageCode + ")", "localization");
        // An unsupported code returns false and leaves currentLanguage unchanged.
        if (LanguageManager.Instance.IsLanguageSupported(languageCode)) {
            LanguageManager.SetDontDestroyOnLoad();
            LanguageManager.Instance.VerboseLogging = true;
            LanguageManager.Instance.ChangeLanguage(languageCode);
            LocalizationUpdateController.TryUpdateLanguage(LanguageManager.Instance.CurrentlyLoadedCulture);
            // Stored from the culture LanguageManager actually loaded, not rebuilt from the
            // argument.
            currentLanguage = LanguageManager.Instance.CurrentlyLoadedCulture;

            GlitchDebug.Log("Successfully localized (" + currentLanguage.languageCode + ")", "localization");
            GameDataController.RefreshLangaugeManager();
            return true;
        }
        GlitchDebug.Log("Could not localize (" + languageCode + ")", "localization");
        return false;
    }

    public void UpdateShopData () {
        if (PlayerController.Instance != null) {
            // Only purchased items are touched; shop items absent from User.ListOfItemsPurchased
            // keep their earlier flags. Every purchased ItemId must be in ListShop, or Find
            // returns null and the assignment throws.
            foreach (ItemPurchased item in User.ListOfItemsPurchased) {

                ListShop.Find(x => x.itemId == item.ItemId).itemPurchased = true;

                // check if item is equipped by finding it in the equipment list
                ListShop.Find(x => x.itemId == item.ItemId).itemActive = (User.ListOfItemsActive.Find(x => x.ItemId == item.ItemId) != null);
            }
        }
        else {
            GlitchDebug.Log("PlayerController needs to be instantiated before calling this function", "important");
        }
    }

    public void SaveSettingsToDevice () {
        _instanceSavingSettings.SaveSettings();
    }
    void OnApplicationQuit () {
        Destroy(this.gameObject);
    }
}

[System.Serializable]
public class GUI_GameIntroData {
    public string GameName;
    public string GameIntroduction;
    public string GameScoreLabel;
    public string GameScoreCount;
}

[System.Serializable]
public class ScoringData {
    public int achievement1;
    public int achievement2;
    public int achievement3;
    public int gameTime;
}

[System.Serializable]
public class Item {
    public string ItemName;
    public int ItemId;
    public PriceType PriceType;
    public Sprite ItemSprite;
}

[System.Serializable]
public class ItemPrice {
    public PriceType PriceType;
    public int UnlockingHighScore;
    public int Price;
}
