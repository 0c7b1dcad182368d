/*
 * Drives Ralph, the player object, through simulated mouse input and time steps. It checks his
 * push, its cooldown, the speed cap, idle sleep, landing effects, music layers, the clamped
 * pointer, cursor colours, and the crystal and lightning powers. Each test builds a playground,
 * optionally with the magnet or crystal power and extra objects, and clicks at a point relative to
 * Ralph. It then inspects his Rigidbody2D, sounds looked up by name and spawned objects found by
 * their "(Clone)" names. Magnets come from MagnetTests.BoxMagnet.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Playing Ralph and his powers.</summary>
public class RalphTests : GameTest
{
    [Fact]
    public void AClickPushesRalphAwayFromThePointer()
    {
        GameObject ralph = Playground();
        Run(0.5f);

        // Clicking at (-2, -2) from Ralph pushes him the other way, up and to the right. The angle
        // to the x axis is about 45 degrees, checked within 40 to 46.
        Click(0, ralph.transform.position + new Vector3(-2, -2, 0));

        Vector2 v = Body(ralph).velocity;
        Assert.True(v.x > 6 && v.y > 6, v.ToString());
        Assert.InRange(Vector2.Angle(Vector2.right, v), 40f, 46f);
        Assert.True(Audio.getSound("Jump").isPlaying);
        GameObject particles = GameObject.Find("PushParticles(Clone)");
        Assert.True(particles.GetComponent<ParticleSystem>().isPlaying);
        // 0.3 s later the push particles sit exactly on Ralph, so they travel with him.
        Run(0.3f);
        Assert.Equal(ralph.transform.position, particles.transform.position);
    }

    [Fact]
    public void ASecondPushWaitsForTheGroundAndTheCooldown()
    {
        GameObject ralph = Playground();
        Run(0.2f);
        Click(0, ralph.transform.position + Vector3.down);
        Run(0.1f);
        float rising = Body(ralph).velocity.y;

        // In the air the push is spent: a second click adds no lift, so the upward speed keeps
        // dropping.
        Click(0, ralph.transform.position + Vector3.down);
        Assert.True(Body(ralph).velocity.y < rising, "no push in the air");

        // Landing is detected as zero vertical speed with y below 0.6. One more frame lets both
        // readiness flags turn true before the third click lifts him above 8.
        Assert.True(RunUntil(() => Body(ralph).velocity.y == 0 && ralph.transform.position.y < 0.6f, 5));
        RalphController controller = ralph.GetComponent<RalphController>();
        Engine.Frame();
        Assert.True(controller.pushPowerReady && controller.pushPowerCDReady);
        Click(0, ralph.transform.position + Vector3.down);
        Assert.True(Body(ralph).velocity.y > 8);
    }

    [Fact]
    public void HoldingTheButtonBoostsThePushAndTheSpeedIsCapped()
    {
        GameObject ralph = Playground();
        Run(0.2f);
        // Holding the button for 0.3 s against a point to Ralph's left gives 12 to 17 on x, more
        // than the above-8 lift of a tap.
        Click(0, ralph.transform.position + Vector3.left, 0.3f);
        float held = Body(ralph).velocity.x;
        Assert.InRange(held, 12f, 17f);

        // Setting a speed of 40 and stepping 0.05 s shows the speed is clamped to 24.
        Body(ralph).velocity = new Vector2(40, 0);
        Run(0.05f);
        Assert.Equal(24f, Body(ralph).velocity.magnitude, 0);
    }

    [Fact]
    public void StandingStillSixSecondsPutsRalphToSleep()
    {
        GameObject ralph = Playground();
        RalphController controller = ralph.GetComponent<RalphController>();
        // After 5 s of standing still Ralph still has the standard face. By 7 s, past six seconds,
        // he shows the sleepy face and the Z particles appear.
        Run(5);
        Assert.Same(controller.ralphFace.standard, ralph.GetComponent<SpriteRenderer>().sprite);
        Run(2);
        Assert.Same(controller.ralphFace.sleepy, ralph.GetComponent<SpriteRenderer>().sprite);
        Assert.NotNull(GameObject.Find("ZParticles(Clone)"));

        // Moving at -11 wakes him, and the Z particles must be gone within 2 s.
        Body(ralph).velocity = new Vector2(-11, 0);
        Assert.True(RunUntil(() => GameObject.Find("ZParticles(Clone)") == null, 2));
    }

    [Fact]
    public void AHardLandingRaisesDustPlaysTheSoundAndShakesTheCamera()
    {
        GameObject ralph = Playground();
        // A drop from y 40 makes a hard landing. The frame after touchdown must play HitGround,
        // spawn Dust and offset the camera, which settles back to zero within 0.5 s.
        ralph.transform.position = new Vector3(0, 40, 0);
        RalphController controller = ralph.GetComponent<RalphController>();
        Transform cam = controller.camInst.transform.Find("Main Camera");
        Assert.False(Audio.getSound("HitGround").isPlaying);

        Assert.True(RunUntil(() => ralph.transform.position.y < 0.6f, 5));
        Engine.Frame();
        Assert.True(Audio.getSound("HitGround").isPlaying);
        Assert.NotNull(GameObject.Find("Dust(Clone)"));
        Assert.NotEqual(Vector3.zero, cam.localPosition);
        Run(0.5f);
        Assert.Equal(Vector3.zero, cam.localPosition);
    }

    [Fact]
    public void RalphsSpeedChoosesTheMusicLayers()
    {
        GameObject ralph = Playground();
        Body(ralph).drag = 0;
        Run(0.1f);
        // Each of the 180 frames resets the velocity to -12 so nothing can slow Ralph. That
        // sustained speed selects level e3, and after 1.5 s layers e1 to e3 are at full volume
        // while e4 and e5 are silent.
        for (int i = 0; i < 180; i++)
        {
            Body(ralph).velocity = new Vector2(-12, 0);
            Engine.Frame();
        }
        Assert.Equal(CarryoverInfo.SoundLevel.e3, Info.currentSoundLevel);
        Run(1.5f);
        Assert.Equal(new[] { 1f, 1f, 1f, 0f, 0f }, new[] { 1, 2, 3, 4, 5 }.Select(i => Audio.getVolume("Main_e" + i)));
    }

    [Fact]
    public void TheClampedPointerStaysNearRalphAndAimsThePush()
    {
        // mouseLocked is set inside extras, so the MouseClamper clone is expected after the first
        // steps.
        GameObject ralph = Playground(extras: () => Info.mouseLocked = true);
        Run(0.1f);
        GameObject cursor = GameObject.Find("MouseClamper(Clone)");
        // A 60-unit mouse move to the right is held 5 units right of Ralph. A press then pushes
        // him left, away from the clamped pointer, faster than 8.
        Input.MoveMouse(60, 0);
        Run(0.1f);
        Assert.Equal(5f, cursor.transform.position.x - ralph.transform.position.x, 1);

        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Assert.True(Body(ralph).velocity.x < -8);
    }

    [Fact]
    public void TheCursorTakesThePowersColourOnItsButtonAndTurnsBack()
    {
        GameObject ralph = Playground(magnet: true);
        // Four distinct textures let Assert.Same tell which one Cursor.current holds.
        CursorScript cursor = new GameObject("Cursor").AddComponent<CursorScript>();
        cursor.cursorNorm = new Texture2D();
        cursor.cursorGreen = new Texture2D();
        cursor.cursorBlue = new Texture2D();
        cursor.cursorYellow = new Texture2D();
        Run(0.1f);
        Point(ralph.transform.position + Vector3.left);
        Input.SetMouseButton(0, true);
        Engine.Frame();
        // Holding the left button shows green during the push, and 0.3 s later the cursor is back
        // to normal. In this magnet-only playground the middle button leaves it normal, and the
        // right button turns it yellow.
        Assert.Same(cursor.cursorGreen, Cursor.current);
        Run(0.3f);
        Assert.Same(cursor.cursorNorm, Cursor.current);
        Input.SetMouseButton(2, true);
        Engine.Frame();
        Assert.Same(cursor.cursorNorm, Cursor.current);
        Input.SetMouseButton(1, true);
        Engine.Frame();
        Assert.Same(cursor.cursorYellow, Cursor.current);
    }

    [Fact]
    public void TheMiddleButtonShootsACrystalThatGrowsWhereItHits()
    {
        GameObject ralph = Playground(crystal: true, extras: () => Scenes.Activate(Scenes.Ground("Wall", 3, 2, 1, 4)));
        Run(0.1f);
        // The projectile flies right toward the 1-wide wall at x 3, whose left face is at 2.5.
        // Once the cluster appears the projectile is gone, and the cluster sits within 0.02 of x
        // 2.5.
        Click(2, ralph.transform.position + Vector3.right);
        Assert.NotNull(GameObject.Find("Crystal Spawner Projectile(Clone)"));
        Assert.True(RunUntil(() => GameObject.Find("Crystal Cluster(Clone)") != null, 1));
        Assert.Null(GameObject.Find("Crystal Spawner Projectile(Clone)"));
        Engine.Frame();
        Assert.True(Audio.getSound("CrystalForm").isPlaying);
        Assert.InRange(GameObject.Find("Crystal Cluster(Clone)").transform.position.x, 2.48f, 2.52f);
    }

    [Fact]
    public void TheRightButtonSendsLightningThatTogglesTheMagnetItHits()
    {
        Magnet magnet = null;
        // Behind the magnet: water the bolt passes, then two solids that touch.
        GameObject ralph = Playground(magnet: true, extras: () =>
        {
            magnet = MagnetTests.BoxMagnet(4, 1, false);
            GameObject water = Scenes.Ground("Water", 6, 0.5f, 0.4f, 2);
            water.tag = "WaterPass";
            Scenes.Activate(water, Scenes.Ground("Crate", 7, 0.5f, 1, 1), Scenes.Ground("Wall", 7, 1, 1, 2));
        });
        Run(0.1f);
        // A bolt aimed one unit to the right turns on the magnet and records it as lastMagnet. The
        // bolt's end lies at 2.5 and the bolt has fired once.
        Click(1, ralph.transform.position + new Vector3(1, 0, 0));
        Assert.True(magnet.activated);
        Assert.Equal(2.5f, GameObject.Find("LightningBolt(Clone)/LightningEnd").transform.position.x, 2);
        Assert.Equal(1, GameObject.Find("LightningBolt(Clone)").GetComponent<DigitalRuby.LightningBolt.LightningBoltScript>().triggerCount);
        Assert.Same(magnet.gameObject, ralph.GetComponent<RalphLightning>().lastMagnet);

        // A second bolt at the same magnet switches it off and clears lastMagnet.
        Click(1, ralph.transform.position + new Vector3(1, 0, 0));
        Assert.False(magnet.activated);
        Assert.Null(ralph.GetComponent<RalphLightning>().lastMagnet);
    }

    [Fact]
    public void LightningStopsAndStartsMachinesAndKeepsOneTargetOn()
    {
        MovePlatform machine = null;
        Magnet magnet = null;
        GameObject ralph = Playground(magnet: true, extras: () =>
        {
            magnet = MagnetTests.BoxMagnet(-4, 0.5f, false);
            GameObject go = Scenes.Ground("Machine", 4, 0.5f, 1, 1);
            go.tag = "Machine";
            go.AddComponent<Rigidbody2D>().isKinematic = true;
            machine = go.AddComponent<MovePlatform>();
            Scenes.Activate(go);
        });
        Run(0.1f);
        // Only one target stays on. Striking the machine on the right halts it and switches off
        // the magnet on the left. Striking the machine again restarts it and clears lastMagnet.
        Click(1, ralph.transform.position + Vector3.left);
        Assert.True(magnet.activated);
        Click(1, ralph.transform.position + Vector3.right);
        Assert.True(machine.wait);
        Assert.False(magnet.activated);
        Assert.Same(machine.gameObject, ralph.GetComponent<RalphLightning>().lastMagnet);
        Click(1, ralph.transform.position + Vector3.right);
        Assert.False(machine.wait);
        Assert.Null(ralph.GetComponent<RalphLightning>().lastMagnet);

        // A magnet turned on after a halted machine restarts the machine.
        Click(1, ralph.transform.position + Vector3.right);
        Click(1, ralph.transform.position + Vector3.left);
        Assert.True(magnet.activated);
        Assert.False(machine.wait);
        Assert.Same(magnet.gameObject, ralph.GetComponent<RalphLightning>().lastMagnet);
        // There are five clicks on the right button in this test, and triggerCount has counted
        // each one.
        Assert.Equal(5, GameObject.Find("LightningBolt(Clone)").GetComponent<DigitalRuby.LightningBolt.LightningBoltScript>().triggerCount);
    }

    [Fact]
    public void AFiredBoltSwitchesTheMagnetItStrikes()
    {
        Magnet magnet = null;
        Lightning gun = null;
        Playground(extras: () =>
        {
            magnet = MagnetTests.BoxMagnet(5, 3, false);
            // The bolt and sparks prefabs are built here, and the gun's bolt prefab and speed are
            // set by field name through Scenes.Set.
            GameObject bolt = Scenes.Prefab("Bolt");
            bolt.AddComponent<Rigidbody2D>().gravityScale = 0;
            bolt.AddComponent<CircleCollider2D>().radius = 0.2f;
            GameObject sparks = Scenes.Prefab("Sparks");
            sparks.AddComponent<ParticleSystem>().Stop();
            Scenes.Set(bolt.AddComponent<LightningBolt>(), "particles", sparks);
            GameObject go = Scenes.Obj("Gun", null, 0, 3);
            gun = go.AddComponent<Lightning>();
            Scenes.Set(gun, "lightningBolt", bolt);
            Scenes.Set(gun, "lightningSpeed", 20f);
            Scenes.Activate(go);
        });
        Engine.Frame();
        // At speed 20 from (0, 3), the bolt heading right covers the 5 units to the magnet in
        // about 0.25 s, inside the 1 s limit. One frame later the bolt clone is gone and its
        // sparks are playing.
        gun.Fire(Vector2.right);
        Assert.True(RunUntil(() => magnet.activated, 1));
        Engine.Frame();
        Assert.Null(GameObject.Find("Bolt(Clone)"));
        Assert.True(GameObject.Find("Sparks(Clone)").GetComponent<ParticleSystem>().isPlaying);
    }
}
