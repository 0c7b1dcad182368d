using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One short play: the intro menu, Start, Level1 (the push power-up, a push, the landing and the
/// roll into the level's end) and Level2. Prints one line per step.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Debug.printLogs = false;
        // A fresh save, so Start begins a new game at Level1.
        SaveManager.ClearSaves();
        Scenes.Register();
        Engine.LoadNow("IntroMenu");
        Engine.Run(0.5f);
        Print("intro menu");

        GameObject.Find("MainMenuCanvas").GetComponent<IntroButtons>().StartGame();
        Print("start pressed");
        if (!RunUntil(() => Scene == "Level1", 10)) return Fail("Level1 did not load");
        Print("Level1 loaded");

        GameObject ralph = GameObject.Find("Ralph");
        RalphController controller = ralph.GetComponent<RalphController>();
        if (!RunUntil(() => controller.hasPushPower, 10)) return Fail("the push power-up gave no power");
        Engine.Run(0.5f);
        Print("push power taken");

        // The pointer left of Ralph and a little below: the push sends him right and up.
        Input.mousePosition = Camera.main.WorldToScreenPoint(ralph.transform.position + new Vector3(-2, -0.5f, 0));
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Engine.Run(0.2f);
        Print("pushed");

        if (!RunUntil(() => ralph == null || ralph.GetComponent<Rigidbody2D>().velocity.y == 0 && ralph.transform.position.y < 0.6f, 5)) return Fail("Ralph did not land");
        Print("landed");

        if (!RunUntil(() => Scene == "Level2", 15)) return Fail("Level2 did not load");
        Engine.Run(0.5f);
        Print("Level2 loaded");
        return 0;
    }

    static string Scene => SceneManager.GetActiveScene().name;

    static bool RunUntil(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds; t += 1f / 60f)
        {
            if (done()) return true;
            Engine.Frame();
        }
        return done();
    }

    static void Print(string step)
    {
        GameObject ralph = GameObject.Find("Ralph");
        string where = ralph == null ? "-" : ralph.transform.position.ToString();
        string speed = ralph == null ? "-" : ralph.GetComponent<Rigidbody2D>().velocity.magnitude.ToString("F2");
        CarryoverInfo info = CarryoverInfo.Instance;
        string levelTimer = info.levelTimerInst.theTime.ToString("F2");
        int furthest = SaveManager.LoadGameData(out bool empty).furthestLevel;
        Console.WriteLine($"{step,-18} scene {Scene,-10} Ralph {where,-22} speed {speed,-6} level timer {levelTimer,-6} furthest level saved {(empty ? "-" : furthest.ToString())}");
    }

    static int Fail(string why)
    {
        Print(why);
        return 1;
    }
}
