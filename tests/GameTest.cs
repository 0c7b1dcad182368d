using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a fresh stand-in engine with the example's build scenes and its own
/// save folder.</summary>
public abstract class GameTest : IDisposable
{
    /// <summary>The port of the leaderboard stand-in; the game reaches it through http_proxy.</summary>
    protected static readonly int LeaderboardPort;

    static GameTest()
    {
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        LeaderboardPort = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + LeaderboardPort);
    }

    protected GameTest()
    {
        Engine.Reset();
        Debug.printLogs = false;
        Application.dataPath = Path.Combine(Path.GetTempPath(), "ralph-tests-" + Guid.NewGuid().ToString("N"));
        CarryoverInfo.Instance = null;
        Scenes.Register();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(Application.dataPath))
        {
            Directory.Delete(Application.dataPath, true);
        }
    }

    protected static CarryoverInfo Info => CarryoverInfo.Instance;
    protected static string Scene => SceneManager.GetActiveScene().name;
    protected static AudioManager Audio => CarryoverInfo.Instance.audioManager;
    protected static void Run(float seconds) => Engine.Run(seconds);

    protected static bool RunUntil(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds; t += 1f / 60f)
        {
            if (done()) return true;
            Engine.Frame();
        }
        return done();
    }

    protected static SaveData SavedGame() => SaveManager.LoadGameData(out bool _);

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>Loads a level the way the menu does, through IntroButtons.</summary>
    protected static void EnterLevel(int level)
    {
        Engine.LoadNow("IntroMenu");
        Run(0.05f);
        Find<IntroButtons>("MainMenuCanvas").SpecificLevel(level);
        Assert.True(RunUntil(() => Scene == "Level" + level, 5));
        Run(0.05f);
    }
}
