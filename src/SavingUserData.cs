/*
 * Saves and restores the static User progress (games played, purchased and active items, coins and
 * tournament highscore) as a BinaryFormatter file in Application.persistentDataPath. SaveUserData
 * copies the User lists into a HelperSerialization snapshot and overwrites the file. LoadUserData
 * reads it back through UserDataBinder and copies the arrays into new User lists. A load that
 * fails for any reason deletes the file, so the next load finds nothing and User keeps its current
 * values.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;

public class SavingUserData
{
    //Const FIELDS
    private const string FileName = "/UserData.dat";

    //PUBLIC FIELDS
    public HelperSerialization _instance = new HelperSerialization();

    //PRIVATE FIELDS
    BinaryFormatter format = new BinaryFormatter { Binder = new UserDataBinder() };

    //PROPERTIES
    private string FileFullPath
    {
        get { return Application.persistentDataPath + FileName; }
    }


    //FUNCTION THAT SAVE USER DATA TO EXTERNAL DEVICE
    public void SaveUserData()
    {
        try
        {
            GlitchDebug.Log("************************* SavingData", "GUI");

            _instance.ListOfGamesPlayed = User.ListOfGamesPlayed.ToArray();
            _instance.ListOfItemsPurchased = User.ListOfItemsPurchased.ToArray();
            _instance.ListOfItemsActive = User.ListOfItemsActive.ToArray();
            _instance.coinsEarned = User.coinsEarned;
            _instance.tournamentHighscore = User.tournamentHighscore;

            // File.Create overwrites any existing file.
            using (FileStream fileStream = File.Create(FileFullPath))
            {
                format.Serialize(fileStream, _instance);
            }
        }
        catch (System.Exception e)
        {
            GlitchDebug.Log("FAILED TO SAVE USER DATA! - "+e.Message, "error");
        }
    }

    //FUTCION THAT LOAD USER DATA FROM EXTERNAL DEVICE
    public void LoadUserData()
    {
        if (File.Exists(FileFullPath))
        {
            try
            {
                GlitchDebug.Log("FileExist", "GUI");
                using (FileStream fileStream = File.OpenRead(FileFullPath))
                {
                    _instance = (HelperSerialization)format.Deserialize(fileStream);
                }

                // Each array is copied into a new list; a null array makes the List constructor
                // throw, which also ends with the file being deleted.
                User.ListOfGamesPlayed = new List<GamePlayed>(_instance.ListOfGamesPlayed);
                User.ListOfItemsPurchased = new List<ItemPurchased>(_instance.ListOfItemsPurchased);
                User.ListOfItemsActive = new List<ItemPurchased>(_instance.ListOfItemsActive);
                User.coinsEarned = _instance.coinsEarned;
                User.tournamentHighscore = _instance.tournamentHighscore;

                PrintUserData();
            }
            catch (Exception e)
            {
                GlitchDebug.Log("FAILED TO LOAD USER DATA, DELETING USER DATA! - " + e.Message, "error");
                if (File.Exists(FileFullPath))
                {
                    File.Delete(FileFullPath);
                }
            }            
        }
    }

    void PrintUserData()
    {
        GlitchDebug.Log("UserCoins= " + _instance.coinsEarned, "GUI");

        foreach(GamePlayed game in _instance.ListOfGamesPlayed)
        {
            GlitchDebug.Log("The Game is =  " + game.GameId, "GUI");
            GlitchDebug.Log("The GameHighscore = " + game.Highscore, "GUI");
        }

        GlitchDebug.Log("The AllPlay highScore = " + _instance.tournamentHighscore, "GUI");
    }

    [Serializable]
    public class HelperSerialization
    {
        public ItemPurchased[] ListOfItemsPurchased;
        public ItemPurchased[] ListOfItemsActive;
        public GamePlayed[] ListOfGamesPlayed;
        public int coinsEarned;
        public int tournamentHighscore;
    }

    // Reads back only the types that SaveUserData writes; any other type in the file fails the
    // load, which then deletes the file.
    class UserDataBinder : SerializationBinder
    {
        /// <summary>
        /// Matches on the type's full name only and does not check assemblyName; nested types such
        /// as HelperSerialization carry the outer class in their full name.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (Type type in new Type[] { typeof(HelperSerialization), typeof(GamePlayed), typeof(ItemPurchased) })
            {
                if (type.FullName == typeName)
                {
                    return type;
                }
            }
            throw new SerializationException("Unexpected type in user data: " + typeName);
        }
    }
}
