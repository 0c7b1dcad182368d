/*
 * Checks persistence through SaveManager and the game-wide Info. Progress written by
 * SaveEverything must survive a simulated restart, and ClearSaves must empty the store. A missing
 * save must give default data, and a file holding another serialized type must be refused. NewRun
 * imitates a fresh launch: it resets the engine, drops the CarryoverInfo instance and registers
 * the scenes again before loading IntroMenu, so the values read afterwards come from the save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

/// <summary>Saving and the game-wide manager that holds the save.</summary>
public class SaveTests : GameTest
{
    static void NewRun()
    {
        Engine.Reset();
        CarryoverInfo.Instance = null;
        Scenes.Register();
        Engine.LoadNow("IntroMenu");
    }

    [Fact]
    public void TheSaveKeepsProgressAcrossRunsUntilItIsCleared()
    {
        Engine.LoadNow("IntroMenu");
        Info.furthestLevel = 3;
        Info.playerName = "Ralph";
        Info.levelDataList[3].bestTime = 42;
        Info.levelDataList[3].foundSecret = true;
        Guid id = Info.uniqueID;
        Info.SaveEverything();

        // After the restart every value set before saving must come back, including the same
        // uniqueID.
        NewRun();
        Assert.Equal(3, Info.furthestLevel);
        Assert.Equal("Ralph", Info.playerName);
        Assert.Equal(id, Info.uniqueID);
        Assert.Equal(42f, Info.levelDataList[3].bestTime);
        Assert.True(Info.levelDataList[3].foundSecret);

        // After ClearSaves there is nothing to load, so wasEmpty is true, and the next run starts
        // at level 1 with a new id.
        SaveManager.ClearSaves();
        SaveManager.LoadGameData(out bool wasEmpty);
        Assert.True(wasEmpty);
        NewRun();
        Assert.Equal(1, Info.furthestLevel);
        Assert.NotEqual(id, Info.uniqueID);
    }

    [Fact]
    public void WinningUnlocksEveryLevelAndANewGameStartsAtLevelOne()
    {
        EnterLevel(2);
        // Placing Ralph at x 20 in level 2 ends the level. The scene becomes Test4 and the win
        // flag is set. The save keeps furthestLevel 2 with currentLevel at 1, so StartGame opens
        // Level1.
        GameObject.Find("Ralph").transform.position = new Vector3(20, 0.5f, 0);
        Assert.True(RunUntil(() => Scene == "Test4", 3));
        Engine.Frame();
        Assert.True(Info.wonGame);
        Assert.Equal(2, SavedGame().furthestLevel);
        Assert.Equal(1, SavedGame().currentLevel);

        Engine.LoadNow("IntroMenu");
        Find<IntroButtons>("MainMenuCanvas").StartGame();
        Assert.True(RunUntil(() => Scene == "Level1", 5));
    }

    [Fact]
    public void AMissingSaveGivesThirtyThreeUnplayedLevels()
    {
        SaveData data = SaveManager.LoadGameData(out bool wasEmpty);
        Assert.True(wasEmpty);
        Assert.Equal(Enumerable.Range(1, 33), data.levelDataList.Keys);
        Assert.All(data.levelDataList.Values, l => Assert.True(l.bestTime == 3601 && !l.foundSecret));
        Assert.Equal(1, data.furthestLevel);
        Assert.Equal(string.Empty, data.playerName);
    }

    [Fact]
    public void ASaveHoldingAForeignTypeIsRefused()
    {
        string folder = Application.dataPath + "/Saves/";
        Directory.CreateDirectory(folder);
        // A List<string> is written where the save is read from, and LoadGameData must throw
        // SerializationException instead of accepting it.
        using (FileStream file = File.Create(folder + "SavedGame.mrs"))
        {
            new BinaryFormatter().Serialize(file, new List<string> { "not a save" });
        }
        Assert.Throws<SerializationException>(() => SaveManager.LoadGameData(out bool _));
    }
}
