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

    /// <summary>Cleans up, and fails the test if a script threw along the way (the engine logs
    /// those and goes on).</summary>
    public virtual void Dispose()
    {
        var errors = new System.Collections.Generic.List<Exception>(Engine.Errors);
        Engine.Reset();
        if (Directory.Exists(Application.dataPath))
        {
            Directory.Delete(Application.dataPath, true);
        }
        Assert.Empty(errors);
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

    /// <summary>A scene of Ralph on a long flat ground (y 0) with the given powers; extras adds the
    /// test's own objects before Ralph.</summary>
    protected static GameObject Playground(bool push = true, bool crystal = false, bool magnet = false, Action extras = null)
    {
        Engine.RegisterScene("Playground", () =>
        {
            Scenes.Activate(Scenes.Carryover(), Scenes.FadeDeath(), Scenes.Ground("Ground", 0, -0.5f, 400, 1));
            extras?.Invoke();
            Scenes.Activate(Scenes.Ralph(0, 0.5f));
        });
        Engine.LoadNow("Playground");
        Info.hasPushPower = push;
        Info.hasCrystalPower = crystal;
        Info.hasMagnetPower = magnet;
        Engine.Frame();
        return GameObject.Find("Ralph");
    }

    protected static Rigidbody2D Body(GameObject go) => go.GetComponent<Rigidbody2D>();

    protected static void Point(Vector3 world) => Input.mousePosition = Camera.main.WorldToScreenPoint(world);

    /// <summary>Presses a mouse button with the pointer at a world point, holds it, lets go.</summary>
    protected static void Click(int button, Vector3 world, float hold = 0)
    {
        Point(world);
        Input.SetMouseButton(button, true);
        Engine.Frame();
        Run(hold);
        Input.SetMouseButton(button, false);
        Engine.Frame();
    }

    /// <summary>A trigger box on a root object, switched on after the callback wires it.</summary>
    protected static T Trigger<T>(string name, float x, float y, float w = 1, float h = 1, Action<T> wire = null) where T : Component
    {
        GameObject go = Scenes.Obj(name, null, x, y);
        Scenes.Box(go, w, h, true);
        T component = go.AddComponent<T>();
        wire?.Invoke(component);
        Scenes.Activate(go);
        return component;
    }
}
