/*
 * Drives the highscore flow against a local leaderboard HTTP service that each test instance
 * starts in its constructor: a timed speedrun whose upload is ranked, the placement and email
 * prompts on the end scene, the board's listing and rename, and error reporting when the service
 * is down. Tests seed the board directly through Get with add URLs, then read it back through pipe
 * and pipe-get URLs to check what the game stored. Scores are stored as 100000 minus the run's
 * seconds, so a shorter run gets the higher score. Wait pumps engine frames with real sleeps,
 * since the web requests finish on wall-clock time rather than game time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The speedrun's upload and the highscore board, against the leaderboard stand-in.</summary>
public class HighscoreTests : GameTest
{
    /// <summary>
    /// The same two codes appear in the Private and Public URL prefixes below, which the tests use
    /// to seed and read this board on LeaderboardPort.
    /// </summary>
    readonly LeaderboardService board = new LeaderboardService(LeaderboardPort, "YOUR_DREAMLO_PRIVATE_CODE", "YOUR_DREAMLO_PUBLIC_CODE");
    /// <summary>
    /// Tracks whether the board still needs stopping, because some tests stop it themselves to take
    /// the service down or to end the run.
    /// </summary>
    bool boardRunning;

    public HighscoreTests()
    {
        board.Start();
        boardRunning = true;
    }

    public override void Dispose()
    {
        // Stops only a board that the test has not already stopped.
        if (boardRunning) board.Stop();
        base.Dispose();
    }

    /// <summary>Runs frames until done, giving the web requests real time.</summary>
    static bool Wait(Func<bool> done)
    {
        // The deadline is ten seconds of real time; the two-millisecond sleep between frames lets
        // the requests make progress.
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!done() && DateTime.Now < end)
        {
            Engine.Frame();
            System.Threading.Thread.Sleep(2);
        }
        // Checks once more after the loop so a condition met on the last frame still counts;
        // returns false on timeout so the caller's Assert.True fails.
        return done();
    }

    /// <summary>
    /// Moves Ralph directly, without physics: x 1.5 starts the run timer and x 20 finishes a level,
    /// as the speedrun test relies on.
    /// </summary>
    static void Teleport(float x) => GameObject.Find("Ralph").transform.position = new Vector3(x, 0.5f, 0);

    [Fact]
    public void ASpeedrunIsTimedFromTheIntroToTheEndAndUploaded()
    {
        Engine.LoadNow("IntroMenu");
        Run(0.1f);
        Find<IntroButtons>("MainMenuCanvas").StartSpeedrun();
        Assert.True(Info.useTimer);
        Assert.True(RunUntil(() => Scene == "Level1", 5));
        Run(0.1f);
        Teleport(1.5f);
        Run(0.5f);
        Assert.True(Info.timerRef.initiated);
        Teleport(20);
        Assert.True(RunUntil(() => Scene == "Level2", 5));
        Run(0.2f);
        Teleport(20);
        Assert.True(RunUntil(() => Scene == "Test4", 5));
        int seconds = Info.totalSeconds;
        // The total is printed below as a single digit, which the 2 to 4 range guarantees.
        Assert.InRange(seconds, 2, 4);

        SendHighscore send = Find<SendHighscore>("EndCanvas");
        Text placement = send.placementText;
        // The placement text stays empty until the upload and position request returns.
        Assert.True(Wait(() => placement.text != string.Empty));
        // With no other entry seeded, this run ranks first.
        Assert.Equal("You're currently the fastest!!!", placement.text);
        // Example: a 3-second run is shown as 00:00:03.
        Assert.Equal("00:00:0" + seconds, send.timerText.text);
        Assert.False(Info.startTimer);
        // Clears the flag so Dispose does not stop the board a second time.
        board.Stop();
        boardRunning = false;
    }

    const string Private = "http://dreamlo.com/lb/YOUR_DREAMLO_PRIVATE_CODE/";
    const string Public = "http://dreamlo.com/lb/YOUR_DREAMLO_PUBLIC_CODE/";

    static string Get(string url)
    {
        var www = new WWW(url);
        Assert.True(Wait(() => www.isDone));
        Assert.Null(www.error);
        return www.text;
    }

    /// <summary>The end scene after a run of the given seconds by the named player.</summary>
    static SendHighscore FinishRun(string player, int seconds)
    {
        Engine.LoadNow("Test4");
        Info.playerName = player;
        Info.totalSeconds = seconds;
        Info.timerRef.initiated = true;
        Engine.Frame();
        return Find<SendHighscore>("EndCanvas");
    }

    [Fact]
    public void ASlowerPlayerIsSecondAndLeavesAnEmail()
    {
        // Seeds a 50-second run as score 99950, above Slow's 80-second run at 99920, so Slow is
        // second.
        Get(Private + "add/Fast_1/" + (100000 - 50));
        SendHighscore send = FinishRun("Slow", 80);

        Assert.True(Wait(() => send.placementText.text != string.Empty));
        Assert.Equal("You're currently the 2nd fastest.", send.placementText.text);
        Assert.True(send.emailPromptField.activeSelf);

        // Fills the MailInputField under the prompt before submitting.
        send.emailPromptField.transform.Find("MailInputField").GetComponent<InputField>().text = "slow@example.org";
        send.SubmitEmailForFirst();
        Assert.True(Wait(() => !send.emailPromptField.activeSelf));
        // pipe-get returns one pipe-separated line for the entry named by player, underscore and
        // uniqueID.
        string[] entry = Get(Public + "pipe-get/Slow_" + Info.uniqueID).Split('|');
        // Fields 0, 1 and 3 are the entry name, the score and the email; field 2 is 0, and field
        // 5, trimmed of its line ending, is 1.
        Assert.Equal(new[] { "Slow_" + Info.uniqueID, (100000 - 80).ToString(), "0", "slow@example.org" }, new[] { entry[0], entry[1], entry[2], entry[3] });
        Assert.Equal("1", entry[5].Trim());
    }

    [Fact]
    public void TheBoardListsTheBestAndOutlinesTheOwnEntryAndARenameMovesIt()
    {
        Engine.LoadNow("IntroMenu");
        Info.playerName = "Ralph";
        Run(0.1f);
        // Other at 30 seconds outranks Ralph at 40, so Ralph's row is the second child of the
        // score panel.
        Get(Private + "add/Other_2/" + (100000 - 30));
        Get(Private + "add/Ralph_" + Info.uniqueID + "/" + (100000 - 40));
        var name = new GameObject("NameField");
        name.AddComponent<InputField>();
        // KeepPlayerName is expected to fill this field with the saved name, which is checked
        // below.
        name.AddComponent<KeepPlayerName>();

        new GameObject("Board").AddComponent<DownloadAndDisplay>();
        Transform panel = GameObject.Find("ScorePanel").transform;
        // Waits on Ralph's row because it appears only after the download; the shown name drops
        // the underscore and ID suffix.
        Assert.True(Wait(() => panel.GetChild(1).Find("Name").GetComponent<Text>().text == "Ralph"));
        Assert.Equal("Other", panel.GetChild(0).Find("Name").GetComponent<Text>().text);
        // Score 99960 is shown as 0:00:40, that is 100000 minus the score in seconds.
        Assert.Equal("0:00:40", panel.GetChild(1).Find("Time").GetComponent<Text>().text);
        Assert.NotNull(panel.GetChild(1).Find("Name").GetComponent<Outline>());
        Assert.Null(panel.GetChild(0).Find("Name").GetComponent<Outline>());
        // The position text is the 1-based rank followed by a dot and a space.
        Assert.True(Wait(() => GameObject.Find("YourScore/Position").GetComponent<Text>().text == "2. "));
        Assert.Equal("Ralph", name.GetComponent<InputField>().text);

        name.GetComponent<InputField>().text = "Rolf";
        Info.highscoreRef.ChangeScoreUsernameButton(name.GetComponent<InputField>());
        // userNameChanged becomes 1 on success and -1 on failure, as the last test checks.
        Assert.True(Wait(() => Info.highscoreRef.userNameChanged == 1));
        Assert.Equal("Rolf", SavedGame().playerName);
        string list = Get(Public + "pipe/10/");
        // The rename stores the entry under the new name with the same score and removes the old
        // one.
        Assert.Contains("Rolf_" + Info.uniqueID + "|" + (100000 - 40), list);
        Assert.DoesNotContain("Ralph_", list);
    }

    [Fact]
    public void WithTheServiceDownUploadAndRenameReportErrors()
    {
        // With the board stopped nothing answers on the port, so both the upload and the rename
        // fail.
        board.Stop();
        boardRunning = false;
        SendHighscore send = FinishRun("Ralph", 60);
        // An uploadAndGetPositionResult of -2 marks the failed upload, and the time field stays
        // hidden.
        Assert.True(Wait(() => Info.highscoreRef.uploadAndGetPositionResult == -2));
        Assert.False(send.timeField.activeSelf);

        Info.highscoreRef.ChangeScoreUsername("Ralph", "Rolf");
        Assert.True(Wait(() => Info.highscoreRef.userNameChanged == -1));

        // A service that finds and deletes the entry, then fails to store it under the new name.
        var failingAdds = new System.Net.HttpListener();
        // Takes over the port the stopped board used.
        failingAdds.Prefixes.Add("http://*:" + LeaderboardPort + "/");
        failingAdds.Start();
        // Serves requests in the background; GetContext blocks until one arrives.
        System.Threading.Tasks.Task.Run(() =>
        {
            while (failingAdds.IsListening)
            {
                System.Net.HttpListenerContext context = failingAdds.GetContext();
                string path = context.Request.Url.AbsolutePath;
                // Any add request gets status 500, while every other path answers 200.
                context.Response.StatusCode = path.Contains("/add/") ? 500 : 200;
                // pipe-get answers with one entry line, so the rename finds the old entry and its
                // re-add under the new name is what fails.
                byte[] body = System.Text.Encoding.UTF8.GetBytes(path.Contains("/pipe-get/") ? "Ralph_1|99940|0||date|0\n" : "OK");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });
        Info.highscoreRef.ChangeScoreUsername("Ralph", "Rolf");
        bool reported = Wait(() => Info.highscoreRef.userNameChanged == -1);
        // The listener is closed before the assertion, so the port is freed even when the
        // assertion fails.
        failingAdds.Close();
        Assert.True(reported);
    }
}
