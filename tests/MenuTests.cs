/*
 * Covers the intro menu, the level select and the in-level options by calling IntroButtons methods
 * directly and checking the loaded scene, saved data, time scale and audio. Level data is indexed
 * by level number, so levelDataList index 1 feeds the first level select panel and the first entry
 * of each list display. Best times are shown as Best: mm:ss.t, and a level without a stored time
 * shows Too slow. The last test drives the idle video by advancing time and moving the mouse, and
 * captures console output to read the link that OpenLink passes on.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void StartGameLoadsTheFurthestLevelWithItsPowersAndMusic()
    {
        Engine.LoadNow("IntroMenu");
        Run(0.1f);
        Assert.True(Audio.IsPlaying("MainTheme"));
        // With furthestLevel 2, StartGame loads Level 2 with the push power but not the magnet
        // power.
        Info.furthestLevel = 2;

        Find<IntroButtons>("MainMenuCanvas").StartGame();

        Assert.True(RunUntil(() => Scene == "Level2", 5));
        Assert.True(Info.hasPushPower);
        Assert.False(Info.hasMagnetPower);
        // No name was entered, so the saved name is Anonymous.
        Assert.Equal("Anonymous", SavedGame().playerName);
        Assert.True(Audio.getSound("Main").isPlaying);
    }

    [Fact]
    public void TheLevelSelectShowsUnlockedLevelsTimesAndSecretsAndLevelsCanBeEnteredAgain()
    {
        Engine.LoadNow("IntroMenu");
        Info.furthestLevel = 2;
        // 125.34 s is 2 min 5.34 s, shown as Best: 02:05.3.
        Info.levelDataList[1].bestTime = 125.34f;
        Info.levelDataList[2].foundSecret = true;
        Info.SaveEverything();
        Find<IntroButtons>("MainMenuCanvas").LevelSelect();
        Assert.True(RunUntil(() => Scene == "LevelSelect", 1));
        Engine.Frame();
        Transform panel = GameObject.Find("LevelPanel").transform;
        // Only the panels up to furthestLevel are active.
        Assert.Equal(new[] { true, true, false, false }, new[] { 0, 1, 2, 3 }.Select(i => panel.GetChild(i).gameObject.activeSelf));
        Assert.Equal("Best: 02:05.3", panel.GetChild(0).Find("BT").GetComponent<Text>().text);
        Assert.Equal("Too slow", panel.GetChild(1).Find("BT").GetComponent<Text>().text);
        // Level 2's found secret shows the checkmark on the second panel.
        Assert.True(panel.GetChild(1).Find("CM").GetComponent<Image>().enabled);
        Assert.True(GameObject.Find("MainMenuCanvas").transform.Find("InfoButton").gameObject.activeSelf);

        Find<IntroButtons>("MainMenuCanvas").SpecificLevel(1);
        Assert.True(RunUntil(() => Scene == "Level1", 5));
        Run(0.1f);
        // Leaving through the options freezes Ralph and fades to black; the scene is still Level1
        // after 1.9 s and changes within one more second.
        GameObject.Find("UIOptions(Clone)").GetComponent<IntroButtons>().LevelSelectFromOptions();
        Assert.Equal(RigidbodyConstraints2D.FreezeAll, GameObject.Find("Ralph").GetComponent<Rigidbody2D>().constraints);
        Assert.True(Info.isFadingToBlack);
        Run(1.9f);
        Assert.Equal("Level1", Scene);
        Assert.True(RunUntil(() => Scene == "LevelSelect", 1));
        Assert.True(Info.fromSceneSelect);
        Assert.True(Audio.IsPlaying("MainTheme"));
        Find<IntroButtons>("MainMenuCanvas").SpecificLevel(2);
        Assert.True(RunUntil(() => Scene == "Level2", 5));
    }

    [Fact]
    public void BestTimesAndSecretMarksAreListedPerLevel()
    {
        Engine.LoadNow("IntroMenu");
        // 65.5 s is shown as Best: 01:05.5 in the second field; the first level has no time and
        // shows Too slow.
        Info.levelDataList[2].bestTime = 65.5f;
        Info.levelDataList[1].foundSecret = true;
        GameObject go = Scenes.Obj("Lists");
        DisplayIndiTimers timers = go.AddComponent<DisplayIndiTimers>();
        timers.textFields = new[] { Scenes.TextObj("T1", go.transform), Scenes.TextObj("T2", go.transform) };
        LoadCheckSecrets secrets = go.AddComponent<LoadCheckSecrets>();
        secrets.checkmarks = new[] { Scenes.Obj("C1", go.transform).AddComponent<Image>(), Scenes.Obj("C2", go.transform).AddComponent<Image>() };
        // Both checkmarks start off, so only a found secret can turn one on.
        secrets.checkmarks[0].enabled = secrets.checkmarks[1].enabled = false;
        Scenes.Activate(go);
        Engine.Frame();
        Assert.Equal(new[] { "Too slow", "Best: 01:05.5" }, timers.textFields.Select(t => t.text));
        Assert.Equal(new[] { true, false }, secrets.checkmarks.Select(c => c.enabled));
    }

    [Fact]
    public void EscapePausesAndTheOptionsRestartOrLeave()
    {
        EnterLevel(2);
        GameObject ui = GameObject.Find("UIOptions(Clone)");
        GameObject panel = ui.transform.Find("OptionsPanel").gameObject;
        IntroButtons options = ui.GetComponent<IntroButtons>();
        // Escape toggles the pause: time scale 0 with the panel open, then 1 with it closed.
        Input.PressKey("escape");
        Engine.Frame();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(panel.activeSelf);
        Input.PressKey("escape");
        Engine.Frame();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(panel.activeSelf);

        options.OpenOptions();
        Assert.Equal(0f, Time.timeScale);
        options.CloseOptions();
        Assert.Equal(1f, Time.timeScale);

        // UseTimer toggles the on-screen timer.
        options.UseTimer();
        Assert.True(Info.useTimer && Info.timerRef.text.enabled);
        options.UseTimer();
        Assert.False(Info.timerRef.text.enabled);

        GameObject ralph = GameObject.Find("Ralph");
        // RestartLevel reloads at once and RestartCP after a short delay, each giving a new Ralph.
        options.RestartLevel();
        Engine.Frame();
        Assert.NotSame(ralph, GameObject.Find("Ralph"));
        ralph = GameObject.Find("Ralph");
        // Looked up again because the reload replaced the options object.
        GameObject.Find("UIOptions(Clone)").GetComponent<IntroButtons>().RestartCP();
        Run(0.5f);
        Assert.NotSame(ralph, GameObject.Find("Ralph"));

        GameObject.Find("UIOptions(Clone)").GetComponent<IntroButtons>().OpenOptions();
        GameObject.Find("UIOptions(Clone)").GetComponent<IntroButtons>().StartMenu();
        Engine.Frame();
        Assert.Equal("IntroMenu", Scene);
        // QuitGame sets Engine.QuitRequested without leaving the menu, so StartGame still works
        // afterwards.
        Find<IntroButtons>("MainMenuCanvas").QuitGame();
        Assert.True(Engine.QuitRequested);
        Find<IntroButtons>("MainMenuCanvas").StartGame();
        Assert.True(RunUntil(() => Scene == "Level1", 5));
    }

    [Fact]
    public void TheMenuPlaysItsVideoWhenIdleAndOpensLinks()
    {
        Engine.LoadNow("IntroMenu");
        GameObject go = Scenes.Obj("Video");
        VideoPlayer player = go.AddComponent<VideoPlayer>();
        VideoController video = go.AddComponent<VideoController>();
        // With a timeout of 2, the video is still off at 1.5 s and is playing by 2.5 s, with the
        // cursor hidden.
        Scenes.Set(video, "timeout", 2f);
        Scenes.Set(video, "target", go.AddComponent<RawImage>());
        Scenes.Set(video, "overlayImage", go.AddComponent<Image>());
        go.AddComponent<openURL>();
        Scenes.Activate(go);
        Run(1.5f);
        Assert.False(player.isPlaying);
        Run(1f);
        Assert.True(player.isPlaying);
        Assert.False(Cursor.visible);
        // A mouse move stops the video and shows the cursor again within two frames.
        Input.mousePosition = new Vector3(300, 300, 0);
        Engine.Frame();
        Engine.Frame();
        Assert.False(player.isPlaying);
        Assert.True(Cursor.visible);

        var output = new System.IO.StringWriter();
        // Console output is redirected so the opened link can be read back, then restored to
        // standard output with auto-flush.
        System.Console.SetOut(output);
        go.GetComponent<openURL>().OpenLink("https://example.org/discord");
        System.Console.SetOut(new System.IO.StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.Contains("https://example.org/discord", output.ToString());
    }
}
