using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;

/// <summary>
/// Saves live in one file under Application.dataPath plus "/Saves/"; every path below is built from
/// these three parts.
/// </summary>
public static class SaveManager
{
    static string path = "/Saves/";
    static string filename = "SavedGame";
    static string ext = ".mrs";

    public static void SaveGameData(SaveData data)
    {
        //If we don't currently have a Saves directory, create it.
        if (!Directory.Exists(Application.dataPath + path))
        {
            Directory.CreateDirectory(Application.dataPath + path);
        }

        //Create a new BinaryFormatter
        BinaryFormatter bf = new BinaryFormatter();

        //Create a new file
        FileStream file = File.Create(Application.dataPath + path + filename + ext);

        //Serialize the file
        bf.Serialize(file, data);

        //Close the file
        file.Close();

        //Log to the console that we have saved the game
        Debug.Log("Saved game!");
    }

    //load game data
    public static SaveData LoadGameData(out bool wasEmpty)
    {
        //if the file exists...
        if (File.Exists(Application.dataPath + path + filename + ext))
        {
            //Declare a new BinaryFormatter that only accepts save data types
            BinaryFormatter bf = new BinaryFormatter();
            // The binder rejects any type not on its list, so a save holding other types throws
            // during Deserialize.
            bf.Binder = new SaveDataBinder();

            //Open the file we want to read
            FileStream file = File.Open(Application.dataPath + path + filename + ext, FileMode.Open);

            //Deserialize into SaveData type
            SaveData data;
            try
            {
                data = bf.Deserialize(file) as SaveData;
            }
            finally
            {
                //Close the file, also when the save can't be read
                file.Close();
            }

            wasEmpty = false;
            return data;
        }
        else
        {
            // With no save file, build defaults for levels 1 to 33, keyed by level number.
            Dictionary<int, LevelData> startLevelList = new Dictionary<int, LevelData>();
            for (int i = 1; i <= 33; i++)
            {
                // 3601 is one above the display limit in UpdateLevelSelect, so unplayed levels
                // show "Too slow". Any real time below it replaces it as a best time.
                LevelData newLevelData = new LevelData(i, 3601.0f, false);
                startLevelList.Add(i, newLevelData);
            }
            Guid assignGuid = Guid.NewGuid();

            wasEmpty = true;
            //Return new save data
            return new SaveData(1, string.Empty, 0, startLevelList, assignGuid, 1);
        }
    }

    //delete saves
    public static void ClearSaves()
    {
        // After this, LoadGameData returns fresh defaults with wasEmpty true.
        File.Delete(Application.dataPath + path + filename + ext);
        Debug.Log("Saves deleted");
    }

    //Restricts deserialization to the types a save file holds
    sealed class SaveDataBinder : SerializationBinder
    {
        /// <summary>
        /// Dictionary serializes its comparer and its entries as a KeyValuePair array, so those
        /// types must be allowed too.
        /// </summary>
        static readonly Type[] allowedTypes =
        {
            typeof(SaveData),
            typeof(LevelData),
            typeof(Dictionary<int, LevelData>),
            typeof(KeyValuePair<int, LevelData>),
            typeof(KeyValuePair<int, LevelData>[]),
            typeof(Guid),
            EqualityComparer<int>.Default.GetType()
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (Type allowed in allowedTypes)
            {
                // Only the full type name is checked; the assembly name is ignored.
                if (allowed.FullName == typeName)
                {
                    return allowed;
                }
            }
            throw new SerializationException("Unexpected type in save file: " + typeName);
        }
    }
}

//Save Data Structure
[Serializable]
public class SaveData
{
    public SaveData(int furthestLevel, string playerName, int totalPlaytimeSeconds,
        Dictionary<int, LevelData> levelDataList, Guid uniqueID, int currentLevel)
    {
        this.furthestLevel = furthestLevel;
        this.playerName = playerName;
        this.totalPlaytimeSeconds = totalPlaytimeSeconds;
        this.levelDataList = levelDataList;
        this.uniqueID = uniqueID;
        this.currentLevel = currentLevel;
    }

    public int furthestLevel;
    public string playerName;
    public int totalPlaytimeSeconds;

    public Dictionary<int, LevelData> levelDataList;

    public Guid uniqueID;

    public int currentLevel;

    public string GetGUIDString()
    {
        return uniqueID.ToString();
    }
}

[Serializable]
public class LevelData
{
    public LevelData(int levelNumber, float bestTime, bool foundSecret)
    {
        this.levelNumber = levelNumber;
        this.bestTime = bestTime;
        this.foundSecret = foundSecret;
    }

    public int levelNumber;
    public float bestTime;
    public bool foundSecret;
}
