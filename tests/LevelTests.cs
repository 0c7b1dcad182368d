/*
 * Exercises level play in the game's scenes plus objects built in code: dying and respawning at
 * checkpoints, drowning and the reset key, finishing a level and saving its time and progress,
 * power-ups and secrets, and the Level 1 intro cinematic. Hazards and triggers are made with
 * Scenes helpers, which create an object, add a box and activate it. Most checks depend on timing,
 * so Run advances a given amount of game time and RunUntil waits for a scene change with a limit
 * in seconds. Ralph is looked up afresh on each use, because a water death or a restart replaces
 * the object.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;

/// <summary>Death and checkpoints (11), finishing a level (12), power-ups and secrets (13) and the
/// Level 1 intro (18).</summary>
public class LevelTests : GameTest
{
    /// <summary>
    /// Looked up on every access because a water death or the reset key replaces Ralph with a new
    /// object, as the water test asserts.
    /// </summary>
    static GameObject Ralph => GameObject.Find("Ralph");

    /// <summary>
    /// The tag decides the kind of death; Lethal, WaterTiles and Waterfall are used below.
    /// </summary>
    static GameObject Hazard(string tag, float x)
    {
        GameObject hazard = Scenes.Obj("Hazard", null, x, 0.5f);
        hazard.tag = tag;
        Scenes.Box(hazard, 1, 1, true);
        Scenes.Activate(hazard);
        return hazard;
    }

    [Fact]
    public void AfterDyingRalphStartsAgainAtTheLastCheckpoint()
    {
        EnterLevel(2);
        Scenes.Activate(Scenes.Checkpoint(12, 1));
        // Zero drag keeps the speed of 8 constant, so Ralph passes the checkpoint at x 12 and
        // reaches x 13.
        Body(Ralph).drag = 0;
        Body(Ralph).velocity = new Vector2(8, 0);
        Assert.True(RunUntil(() => Ralph.transform.position.x > 13, 3));
        Assert.True(Info.checkpointUsed);
        Assert.True(Audio.getSound("Checkpoint").isPlaying);
        Hazard("Lethal", Ralph.transform.position.x + 0.5f);
        Engine.Frame();
        Engine.Frame();
        Assert.True(Audio.getSound("Die").isPlaying);
        // A dying Ralph loses control, his sprite and his tag, while the RalphPieces child is
        // shown.
        Assert.False(Ralph.GetComponent<RalphController>().enabled);
        Assert.False(Ralph.GetComponent<SpriteRenderer>().enabled);
        Assert.True(Ralph.transform.Find("RalphPieces").gameObject.activeSelf);
        Assert.Equal("Untagged", Ralph.tag);
        // Timeline: 0.35 s after death the fade is fully black, 0.1 s later Ralph is back at the
        // checkpoint at x 12 and enabled, and 0.5 s after that the fade is clear again.
        Run(0.35f);
        Assert.Equal(1f, Find<Image>("FadeDeath").color.a);

        Run(0.1f);
        Assert.Equal(12f, Ralph.transform.position.x);
        Assert.True(Ralph.GetComponent<RalphController>().enabled);
        Run(0.5f);
        Assert.Equal(0f, Find<Image>("FadeDeath").color.a);
    }

    [Fact]
    public void WaterAndWaterfallsKillRalphAndTheResetKeyRestartsALevelButNotLevelOne()
    {
        EnterLevel(2);
        Hazard("WaterTiles", 0.5f);
        Engine.Frame();
        Engine.Frame();
        // One of two drowning sounds plays, so either one is accepted.
        Assert.True(Audio.getSound("DieDrowning1").isPlaying || Audio.getSound("DieDrowning2").isPlaying);
        Assert.Same(Ralph.GetComponent<RalphController>().ralphFace.drowning, Ralph.GetComponent<SpriteRenderer>().sprite);
        GameObject before = Ralph;
        // 0.6 s is enough for a water death to reload the level, giving a new Ralph at x 0.
        Run(0.6f);
        Assert.NotSame(before, Ralph);
        Assert.Equal(0f, Ralph.transform.position.x);

        Hazard("Waterfall", 0.5f);
        Engine.Frame();
        Engine.Frame();
        Assert.True(Audio.getSound("DieWaterfall").isPlaying);
        Run(0.6f);

        before = Ralph;
        // In level 2 the t key restarts the level with a new Ralph.
        Input.PressKey("t");
        Run(0.6f);
        Assert.NotSame(before, Ralph);

        // In level 1 the same key leaves Ralph in place.
        EnterLevel(1);
        before = Ralph;
        Input.PressKey("t");
        Run(0.6f);
        Assert.Same(before, Ralph);
    }

    [Fact]
    public void FinishingALevelSavesItsTimeRaisesTheFurthestLevelAndLoadsTheNext()
    {
        EnterLevel(1);
        // Set to true so the check at the end shows that finishing the level clears it.
        Info.lvl5State = true;
        Ralph.transform.position = new Vector3(1.5f, 0.5f, 0);
        // Two seconds after starting at x 1.5 the level timer reads about 2; the saved best time
        // allows a little more for the frames until the end is reached.
        Run(2);
        Assert.InRange(Info.levelTimerInst.theTime, 1.9f, 2.1f);
        Ralph.transform.position = new Vector3(20, 0.5f, 0);
        Assert.True(RunUntil(() => Scene == "Level2", 3));
        // furthestLevel becomes 2, and levelDataList index 1 holds Level 1, so list indices match
        // level numbers.
        Assert.Equal(2, SavedGame().furthestLevel);
        Assert.InRange(SavedGame().levelDataList[1].bestTime, 1.9f, 2.2f);
        Run(0.6f);
        Assert.Equal("Level 2", Info.levelTextRef.theText.text);
        // The next level's timer is already running: about 0.6 s after the load.
        Assert.InRange(Info.levelTimerInst.theTime, 0.5f, 0.7f);
        Assert.False(Info.lvl5State);
    }

    [Fact]
    public void OnlyABetterTimeIsKeptAndTheLevelSelectSendsPlayersBack()
    {
        Engine.LoadNow("IntroMenu");
        Info.furthestLevel = 2;
        // A stored best of 1 s beats the two-second run below, so it must be kept, and
        // furthestLevel must stay at 2.
        Info.levelDataList[1].bestTime = 1;
        Find<IntroButtons>("MainMenuCanvas").LevelSelect();
        Assert.True(RunUntil(() => Scene == "LevelSelect", 1));
        Find<IntroButtons>("MainMenuCanvas").SpecificLevel(1);
        Assert.True(RunUntil(() => Scene == "Level1", 5));
        Run(2);
        Ralph.transform.position = new Vector3(20, 0.5f, 0);
        // A level entered from the level select returns there when finished instead of loading
        // Level 2.
        Assert.True(RunUntil(() => Scene == "LevelSelect", 3));
        Assert.Equal(1f, SavedGame().levelDataList[1].bestTime);
        Assert.Equal(2, SavedGame().furthestLevel);
    }

    [Fact]
    public void APowerUpGrantsItsPowerAndMarksTheSecret()
    {
        EnterLevel(1);
        RalphController controller = Ralph.GetComponent<RalphController>();
        Assert.False(controller.hasPushPower);
        // The Collected trigger has already fired at level start, while the push power is not yet
        // granted.
        Assert.Contains("Collected", GameObject.Find("PowerUp_push").GetComponent<Animator>().triggers);
        Run(1);
        // The particles exist during the collect animation and are gone once the power is granted.
        Assert.NotNull(GameObject.Find("PowerupParticles(Clone)"));
        Assert.True(RunUntil(() => controller.hasPushPower, 4));
        Assert.True(Info.hasPushPower);
        Assert.True(Info.levelDataList[1].foundSecret);
        // One more frame lets the powerup sound and face take effect.
        Engine.Frame();
        Assert.True(Audio.getSound("Powerup").isPlaying);
        Assert.Same(controller.ralphFace.powerup, Ralph.GetComponent<SpriteRenderer>().sprite);
        Assert.Null(GameObject.Find("PowerupParticles(Clone)"));
    }

    [Fact]
    public void ASecretIsSavedAndShownAndAPowerUpsShellSounds()
    {
        EnterLevel(2);
        GameObject sign = Scenes.Obj("SecretSign");
        // The sign's animator starts disabled, so finding it enabled shows that the secret was
        // found.
        sign.AddComponent<Animator>().enabled = false;
        GameObject light = Scenes.Obj("SecretLight");
        Scenes.Activate(sign);
        // The secret at x 3 and the shell at x 6 are reached at speed 5 in about 0.6 s and 1.2 s.
        Trigger<SecretTrigger>("Secret", 3, 0.5f, 1, 1, t =>
        {
            t.sign = sign;
            t.secretLight = light;
        });
        AnimationEventAudioTrigger shell = Trigger<AnimationEventAudioTrigger>("Shell", 6, 0.5f);
        AudioSource crack = Scenes.Obj("Crack", shell.transform).AddComponent<AudioSource>();
        crack.playOnAwake = false;
        Body(Ralph).drag = 0;
        Body(Ralph).velocity = new Vector2(5, 0);
        Run(0.6f);
        Assert.True(SavedGame().levelDataList[2].foundSecret);
        Assert.True(sign.GetComponent<Animator>().enabled);
        Assert.True(Find<CheckSecretFound>("Scripts").skiltet.enabled);
        Run(0.6f);
        Assert.True(Audio.getSound("PowerupBreak").isPlaying);
        Body(Ralph).velocity = Vector2.zero;
        // Fires the crack sound by name, as an animation event would.
        shell.TriggerAudio("crack");
        Assert.True(crack.isPlaying);
        // The secret banner is fully shown 1.5 s later and has faded out after 3 s more.
        Run(1.5f);
        Assert.Equal(1f, Info.secretDisplayInst.color.a);
        Assert.True(light.activeSelf);
        Run(3f);
        Assert.Equal(0f, Info.secretDisplayInst.color.a);
    }

    [Fact]
    public void TheLevelOneIntroEndsAtTheBarsAndStartsTheRunTimers()
    {
        Engine.LoadNow("IntroMenu");
        // With furthestLevel 1, StartGame opens Level 1 with its intro.
        Info.furthestLevel = 1;
        Find<IntroButtons>("MainMenuCanvas").StartGame();
        Assert.True(RunUntil(() => Scene == "Level1", 5));
        Engine.Frame();
        RalphController controller = Ralph.GetComponent<RalphController>();
        // Ralph starts in the pre-push-power state; stepping to x 1.5 ends it and plays the bar
        // removal once.
        Assert.True(controller.level1PrePushPower);
        Ralph.transform.position = new Vector3(1.5f, 0.5f, 0);
        Engine.Frame();
        Engine.Frame();
        Assert.False(controller.level1PrePushPower);
        Assert.Equal(1, Find<RemoveBars>("RemoveBars").top.playCount);
        // All three timers start at that moment, so 1.1 s later the total is 1 whole second.
        Assert.True(Info.timerRef.initiated && Info.startTimer && Info.levelTimerInst.initiated);
        Run(1.1f);
        Assert.Equal(1, Info.totalSeconds);
        Assert.False(GameObject.Find("IntroCan/WText").GetComponent<Text>().enabled);
    }

    /// <summary>
    /// Builds a Ralphina with a one-second timeline, a hidden robot child and a start canvas; force
    /// is set to push her left at -4.
    /// </summary>
    static Ralphina_Cinematic_start Ralphina(out GameObject robo, out GameObject canvas)
    {
        GameObject go = Scenes.Obj("Ralphina", null, -3, 0.5f);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Rigidbody2D>().gravityScale = 0;
        Ralphina_Cinematic_start ralphina = go.AddComponent<Ralphina_Cinematic_start>();
        ralphina.director = go.AddComponent<PlayableDirector>();
        ralphina.director.duration = 1;
        ralphina.roboBoyo = robo = Scenes.Obj("Robo1", go.transform);
        robo.SetActive(false);
        ralphina.startCanvas = canvas = Scenes.Obj("StartCanvas", go.transform);
        Scenes.Set(ralphina, "force", new Vector2(-4, 0));
        return ralphina;
    }

    [Fact]
    public void TheIntroScenePlaysRalphinasTimelineAndTheRobotKnocksRalphOut()
    {
        EnterLevel(2);
        Ralphina_Cinematic_start ralphina = Ralphina(out GameObject robo, out GameObject canvas);
        GameObject happy = Scenes.Obj("RalphinaHappy", null, 3, 0.5f);
        Scenes.Box(happy, 1, 1, true);
        happy.AddComponent<OpeningRalph>().RalphAnimSprite = Scenes.Obj("AnimSprite", happy.transform);
        Scenes.Activate(happy);
        GameObject hidden = Scenes.Obj("Hidden");
        Scenes.Obj("Inner", hidden.transform).SetActive(false);
        // The activator targets Hidden, whose inactive Inner child is expected to be active
        // afterwards.
        Trigger<ObjectActivator>("Activator", 0, 0.5f, 1, 1, a =>
        {
            Scenes.Set(a, "objToActivate", hidden);
            Scenes.Set(a, "SetActive", true);
        });
        Trigger<EnableRalphina>("EnableRalphina", 0, 0.5f).ralphina = ralphina.gameObject;
        Run(0.1f);
        // Ralphina and the robot are shown while the start canvas is hidden.
        Assert.True(ralphina.gameObject.activeSelf && robo.activeSelf && !canvas.activeSelf);
        Assert.True(hidden.transform.Find("Inner").gameObject.activeSelf);
        // After the one-second timeline ends, Ralphina moves left at -4 and the die sound plays.
        Run(1.1f);
        Assert.True(Audio.getSound("Die").isPlaying);
        Assert.Equal(-4f, Body(ralphina.gameObject).velocity.x, 3);

        // The robot is detached and given its own body and box at x 3, on RalphinaHappy, where it
        // knocks Ralph out and hides the opening animation sprite.
        robo.transform.SetParent(null);
        robo.transform.position = new Vector3(3, 0.5f, 0);
        robo.AddComponent<Rigidbody2D>().gravityScale = 0;
        Scenes.Box(robo, 0.5f, 0.5f, false);
        Run(0.1f);
        Assert.Same(Ralph.GetComponent<RalphController>().ralphFace.dying, Ralph.GetComponent<SpriteRenderer>().sprite);
        Assert.False(happy.transform.Find("AnimSprite").gameObject.activeSelf);
    }

    [Fact]
    public void PlayersWhoFinishedLevelOneBeforeCanSkipTheIntroWithW()
    {
        Engine.LoadNow("IntroMenu");
        // furthestLevel 2 means Level 1 has been finished before, so the W prompt is shown.
        Info.furthestLevel = 2;
        Find<IntroButtons>("MainMenuCanvas").SpecificLevel(1);
        Assert.True(RunUntil(() => Scene == "Level1", 5));
        Run(0.1f);
        Text w = GameObject.Find("IntroCan/WText").GetComponent<Text>();
        Assert.True(w.enabled);
        Input.PressKey("w");
        Engine.Frame();
        Assert.False(w.enabled);
        // W launches Ralph to the right at 20 to 30 units per second.
        Assert.InRange(Body(Ralph).velocity.x, 20f, 30f);
    }
}
