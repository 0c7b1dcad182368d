/*
 * Covers world objects placed in a test playground: waterfalls and puddles, a level button, a bat,
 * a patrolling robot, camera follow, zoom and parallax, the audio manager and assorted effects.
 * Root creates an object, lets the caller add components through wire and then activates it, so
 * components get their fields before activation. Scenes.Set fills fields by name. The tests
 * advance time with Run, RunUntil and Engine.Frame and check enabled flags, Animator values,
 * positions and volumes.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Water (14), creatures (15), the camera (16), sound (17) and effects (20).</summary>
public class WorldTests : GameTest
{
    static GameObject Root(string name, float x, float y, Action<GameObject> wire)
    {
        GameObject go = Scenes.Obj(name, null, x, y);
        // wire is called directly, so a null wire throws here. Every caller passes at least an
        // empty lambda.
        wire(go);
        Scenes.Activate(go);
        return go;
    }

    [Fact]
    public void AWaterfallRunsDownToTheFirstObstacleAndSplashesThere()
    {
        WaterfallSource source = null;
        Playground(extras: () => Root("Waterfall", 10, 6, go =>
        {
            Scenes.Box(go, 1, 1, true);
            Scenes.Obj("Audio", go.transform);
            GameObject segment = Scenes.Prefab("Segment");
            segment.AddComponent<SpriteRenderer>();
            Scenes.Box(segment, 1, 1, true);
            source = go.AddComponent<WaterfallSource>();
            Scenes.Set(source, "segmentPrefab", segment);
            Scenes.Set(source, "splashPrefab", Scenes.Prefab("Splash"));
            // The collision mask holds only the solid layer, so only solids stop the fall.
            Scenes.Set(source, "collisionLayer", (LayerMask)(1 << Scenes.SolidLayer));
        }));
        // Falling from y 6, the water uses five active segment colliders and splashes at (10, 0),
        // on the ground.
        Run(0.1f);
        Assert.Equal(5, source.Segments.Count(s => s.collider.enabled));
        Assert.Equal(new Vector3(10, 0, 0), GameObject.Find("Splash(Clone)").transform.position);

        // A block 1 unit high at y 2.5 stops the water at its top, y 3, leaving two visible
        // segments. Tagging the block WaterPass lets the water through, and ten segments then
        // show.
        GameObject block = Scenes.Ground("Block", 10, 2.5f, 2, 1);
        Scenes.Activate(block);
        Run(0.1f);
        Assert.Equal(2, source.Segments.Count(s => s.spriteRenderer.enabled));
        block.tag = "WaterPass";
        Run(0.1f);
        Assert.Equal(10, source.Segments.Count(s => s.spriteRenderer.enabled));
    }

    [Fact]
    public void TheLevelFiveButtonStartsThePlatformAndPlaysTheWaterfalls()
    {
        GameObject[] falls = null;
        GameObject extra = null;
        MovePlatform platform = null;
        GameObject ralph = Playground(extras: () =>
        {
            falls = Enumerable.Range(0, 4).Select(i => Scenes.Obj("Fall" + i, null, 30 + i, 5)).ToArray();
            extra = Scenes.Obj("ExtraFall", null, 40, 5);
            platform = Root("Platform", 20, 5, go =>
            {
                go.AddComponent<Rigidbody2D>().isKinematic = true;
                go.AddComponent<MovePlatform>().wait = true;
            }).GetComponent<MovePlatform>();
            Root("Button", 3, 0.5f, go =>
            {
                go.AddComponent<PolygonCollider2D>().isTrigger = true;
                go.AddComponent<SpriteRenderer>();
                Level5PlatformWaterfall button = go.AddComponent<Level5PlatformWaterfall>();
                button.sprites = new[] { new Sprite(), new Sprite() };
                button.waterfallsToLoop = falls;
                button.waterFallsToTurnOn = new[] { extra };
                button.platformObject = platform.gameObject;
            });
        });
        // Ralph on the button plays ButtonPressed, starts the waiting platform, turns on the extra
        // fall and disables the button's collider.
        ralph.transform.position = new Vector3(3, 0.5f, 0);
        Run(0.1f);
        Assert.True(Audio.getSound("ButtonPressed").isPlaying);
        Assert.False(platform.wait);
        Assert.True(extra.activeSelf);
        Assert.False(GameObject.Find("Button").GetComponent<PolygonCollider2D>().enabled);
        // After 1.1 s only the first of the four looping falls is on. After 21 more seconds all of
        // them are active.
        Run(1.1f);
        Assert.Equal(new[] { true, false, false, false }, falls.Select(f => f.activeSelf));
        Run(21);
        Assert.All(falls, f => Assert.True(f.activeSelf));
    }

    [Fact]
    public void PuddlesSplashAndWaterfallsPickTheirAnimation()
    {
        var controllers = Enumerable.Range(0, 4).Select(i => new RuntimeAnimatorController()).ToArray();
        Animator puddle = null, fall = null;
        Playground(extras: () =>
        {
            puddle = Root("Puddle", 0, 0.5f, go =>
            {
                Scenes.Box(go, 1, 1, true);
                go.AddComponent<Animator>();
                go.AddComponent<Puddle>();
            }).GetComponent<Animator>();
            fall = Root("Fall", 20, 5, go => Scenes.Set(go.AddComponent<WaterfallAnimatorSelector>(), "animators", controllers)).GetComponent<Animator>();
        });
        // On the first frame the puddle at Ralph's spot gets its Splash trigger and sound, and the
        // selector assigns the fourth controller, index 3.
        Engine.Frame();
        Assert.Contains("Splash", puddle.triggers);
        Assert.True(Audio.getSound("PuddleSplash").isPlaying);
        Assert.Same(controllers[3], fall.runtimeAnimatorController);
    }

    [Fact]
    public void ABatFliesOffWhenRalphComesAndRestsAgain()
    {
        GameObject bat = null;
        GameObject ralph = Playground(extras: () => bat = Root("Bat", 5, 4, go =>
        {
            Scenes.Box(go, 2, 2, true);
            go.AddComponent<SpriteRenderer>().sprite = new Sprite();
            go.AddComponent<Animator>();
            go.AddComponent<SpatialSoundManager>();
            go.AddComponent<Bat>();
        }));
        Run(0.1f);
        Assert.True(bat.GetComponent<Animator>().GetBool("isIdle"));
        // Ralph next to the bat at (5, 4) clears isIdle. 0.5 s later its sound is above 0.9, and
        // after 1.6 s more it is idle again 10 to 15 units sideways from where it started.
        ralph.transform.position = new Vector3(5, 3, 0);
        Run(0.1f);
        Assert.False(bat.GetComponent<Animator>().GetBool("isIdle"));
        Run(0.5f);
        Assert.True(bat.GetComponent<AudioSource>().volume > 0.9f);
        Run(1.6f);
        Assert.True(bat.GetComponent<Animator>().GetBool("isIdle"));
        Assert.InRange(Math.Abs(bat.transform.position.x - 5), 10f, 15f);
    }

    [Fact]
    public void ARobotPatrolsAndTurnsAtAWall()
    {
        GameObject robot = null;
        Playground(extras: () =>
        {
            Scenes.Activate(Scenes.Ground("Wall", 5, 2, 1, 4));
            robot = Root("Robot", 2, 0.5f, go =>
            {
                go.AddComponent<Rigidbody2D>();
                Scenes.Box(go, 1, 1, false);
                Scenes.Set(go.AddComponent<RoboEnemyLogic>(), "speed", 2f).solidLayer = 1 << Scenes.SolidLayer;
            });
        });
        // The robot walks right at its speed of 2 toward the wall at x 5. By 2 s it is walking
        // left at -2, with a -1 x scale flipping it.
        Run(0.5f);
        Assert.Equal(2f, Body(robot).velocity.x, 3);
        Run(1.5f);
        Assert.Equal(-2f, Body(robot).velocity.x, 3);
        Assert.Equal(-1f, robot.transform.localScale.x);
    }

    [Fact]
    public void TheCameraFollowsRalphAndZoomZonesZoomIt()
    {
        GameObject ralph = Playground(extras: () =>
        {
            Root("ZoomOut", 10, 0.5f, go =>
            {
                Scenes.Box(go, 1, 1, true);
                Scenes.Set(go.AddComponent<ZoomScript>(), "zoomOutAmount", 3f).zoomOut = true;
            });
            Root("ZoomIn", -10, 0.5f, go =>
            {
                Scenes.Box(go, 1, 1, true);
                go.AddComponent<ZoomScript>();
            });
            // Far sits at z 25 with the Parallax tag. After the first frame it must be on layer
            // 12, and the inactive child Layer must be active.
            Root("Far", 3, 3, go => go.tag = "Parallax").transform.position = new Vector3(3, 3, 25);
            Root("Parallax", 0, 0, go =>
            {
                Scenes.Set(go.AddComponent<CamParallax_RealPerspective>(), "backgrounLayer1", (LayerMask)(1 << 12));
                Scenes.Obj("Layer", go.transform).SetActive(false);
            });
        });
        Engine.Frame();
        Assert.Equal(12, GameObject.Find("Far").layer);
        Assert.True(GameObject.Find("Parallax/Layer").activeSelf);
        // After 3 s in ZoomOut the camera is centred on x 10 with a size of 8, the base 5 plus
        // zoomOutAmount 3. At x -10, ZoomIn brings the size back to 5.
        ralph.transform.position = new Vector3(10, 0.5f, 0);
        Run(3);
        Assert.Equal(10f, Camera.main.transform.position.x, 1);
        Assert.Equal(8f, Camera.main.orthographicSize, 0);
        ralph.transform.position = new Vector3(-10, 0.5f, 0);
        Run(5);
        Assert.Equal(-10f, Camera.main.transform.position.x, 1);
        Assert.Equal(5f, Camera.main.orthographicSize, 0);
    }

    [Fact]
    public void TheAudioManagerPlaysStopsAndFades()
    {
        Engine.LoadNow("IntroMenu");
        Engine.Frame();
        Audio.PlayToStop("Jump");
        Assert.True(Audio.IsPlaying("Jump"));
        // After a timed PlayToStop on Jump, a further plain PlayToStop on the same sound throws
        // ArgumentException.
        Audio.PlayToStop("Jump", 1.2f);
        Assert.Throws<ArgumentException>(() => Audio.PlayToStop("Jump"));
        Audio.Stop("Jump");
        Assert.False(Audio.getSound("Jump").isPlaying);

        // Play sets the volume to 0.5. SetVolume raises it to 0.8, and a stopping fade to 0 over 1
        // s puts it near 0.4 at the halfway point, checked within 0.3 to 0.5. At the end the sound
        // is stopped and its volume is restored to 0.8.
        Audio.Play("Die", -1, 0.5f);
        Assert.Equal(0.5f, Audio.getVolume("Die"));
        Audio.SetVolume("Die", 0.8f);
        Audio.FadeToVolume("Die", 0, 1, true);
        Run(0.5f);
        Assert.InRange(Audio.getVolume("Die"), 0.3f, 0.5f);
        Run(0.6f);
        Assert.False(Audio.getSound("Die").isPlaying);
        Assert.Equal(0.8f, Audio.getVolume("Die"));
        Audio.Play("Die");
        // A fade to 1 over 0.5 s, started 0.3 s into a stopping fade, takes over: the sound keeps
        // playing and ends at full volume.
        Audio.FadeToVolume("Die", 0, 1, true);
        Run(0.3f);
        Audio.FadeToVolume("Die", 1, 0.5f);
        Run(1f);
        Assert.True(Audio.getSound("Die").isPlaying);
        Assert.Equal(1f, Audio.getVolume("Die"));

        GameObject go = Scenes.Obj("Music");
        AudioManager music = go.AddComponent<AudioManager>();
        // PlayMusic starts all six sounds on the first frame. The q key fades Main_e1 to 0 within
        // 1.6 s, and the a key brings it back to 1.
        music.sounds = new[] { "Main", "Main_e1", "Main_e2", "Main_e3", "Main_e4", "Main_e5" }.Select(n => new Sound { name = n }).ToArray();
        go.AddComponent<PlayMusic>();
        go.AddComponent<AudioController>();
        Scenes.Activate(go);
        Engine.Frame();
        Assert.All(music.sounds, s => Assert.True(s.source.isPlaying));
        Input.PressKey("q");
        Run(1.6f);
        Assert.Equal(0f, music.getVolume("Main_e1"));
        Input.PressKey("a");
        Run(1.6f);
        Assert.Equal(1f, music.getVolume("Main_e1"));
    }

    [Fact]
    public void EffectsFlickerTeleportBlowAndTidyUp()
    {
        GameObject lamp = null, cloud = null, animated = null;
        GameObject ralph = Playground(extras: () =>
        {
            lamp = Root("Lamp", 30, 5, go =>
            {
                go.AddComponent<SpriteRenderer>();
                go.AddComponent<LightFlicker>();
                GameObject dust = Scenes.Obj("Dust", go.transform);
                dust.AddComponent<ParticleSystem>();
                dust.AddComponent<DustParticles>();
            });
            lamp.GetComponent<SpriteRenderer>().sprite = new Sprite { size = new Vector2(6, 8) };
            GameObject destination = Root("Destination", 50, 5, go => { });
            Root("Teleporter", 0, 0.5f, go =>
            {
                Scenes.Box(go, 1, 1, true);
                Teleporter teleporter = go.AddComponent<Teleporter>();
                Scenes.Set(teleporter, "destination", destination.transform);
                Scenes.Set(teleporter, "solidLayer", (LayerMask)(1 << Scenes.SolidLayer));
            });
            cloud = Root("Cloud", 20, 5, go => go.AddComponent<DestroyCloud>());
            animated = Root("Animated", 25, 5, go =>
            {
                go.AddComponent<Animator>().events = new[] { new AnimationEvent { time = 0.5f, functionName = "FreezeAnimation" } };
                go.AddComponent<StopAnimation>();
                go.AddComponent<StickCarryoverToRalph>();
            });
        });
        // Ralph starts in the Teleporter, so the first frame sends him to the destination at x 50.
        Engine.Frame();
        Assert.Equal(50f, ralph.transform.position.x);
        // The FreezeAnimation event at 0.5 s disables the Animator: it is still on at 0.4 s and
        // off by 0.6 s.
        Run(0.4f);
        Assert.True(animated.GetComponent<Animator>().enabled);
        Run(0.2f);
        Assert.False(animated.GetComponent<Animator>().enabled);
        // The lamp's dust emits at a rate of 5. Its light alpha must dip below 0.6 and recover
        // above 0.9, each within 4 s, and the dust's colour alpha tracks the light.
        Assert.Equal(5f, lamp.GetComponentInChildren<ParticleSystem>().emission.rateOverTime.constant, 3);
        SpriteRenderer light = lamp.GetComponent<SpriteRenderer>();
        Assert.True(RunUntil(() => light.color.a < 0.6f, 4));
        Assert.True(RunUntil(() => light.color.a > 0.9f, 4));
        Assert.Equal(light.color.a, lamp.GetComponentInChildren<ParticleSystem>().colorOverLifetime.color.color.a, 1);
        // By now DestroyCloud has removed the cloud, and Info sits at (25, 5, 0), the Animated
        // object's position.
        Assert.True(cloud == null);
        Assert.Equal(new Vector3(25, 5, 0), Info.transform.position);

        // A fan 3 units left of Ralph whose wind covers him blows him away from it.
        Body(ralph).velocity = Vector2.zero;
        Root("Fan", ralph.transform.position.x - 3, ralph.transform.position.y, go =>
        {
            ParticleSystem.ShapeModule wind = go.AddComponent<ParticleSystem>().shape;
            // The shape is offset 3 units from the fan with a scale of 6 by 2, so its area is
            // centred on Ralph. 0.05 s is enough to push him right.
            wind.position = new Vector3(3, 0, 0);
            wind.scale = new Vector3(6, 2, 1);
            go.AddComponent<WindBlower>();
        });
        Run(0.05f);
        Assert.True(Body(ralph).velocity.x > 0);
    }
}
