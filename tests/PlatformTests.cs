/*
 * Exercises the moving-platform components in a small test playground. Each test builds platforms,
 * edges and triggers inside the extras callback given to Playground, and stores them in locals
 * declared outside it so the assertions can reach them afterwards. It then advances simulated time
 * with Run, RunUntil and Engine.Frame and checks positions, speeds and flags. Platform attaches
 * the mover only after the collider and Rigidbody2D exist, and the wiring callback runs before
 * Scenes.Activate.
 */
using System;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

/// <summary>Platforms, their triggers and buttons, pads and shards.</summary>
public class PlatformTests : GameTest
{
    /// <summary>A solid 2 by 0.5 platform with a body (kinematic unless told) and its mover.</summary>
    static T Platform<T>(string name, float x, float y, Action<T> wire = null, bool kinematic = true) where T : Component
    {
        GameObject go = Scenes.Obj(name, null, x, y);
        go.layer = Scenes.SolidLayer;
        Scenes.Box(go, 2, 0.5f, false);
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        // kinematic defaults to true. The driller test passes false for a dynamic body, and a
        // gravityScale of 0 keeps that body at its height instead of falling.
        body.isKinematic = kinematic;
        body.gravityScale = 0;
        T component = go.AddComponent<T>();
        // wire runs before Scenes.Activate, so values such as direction and speed are in place
        // when the object becomes active. A null wire leaves the component's defaults.
        wire?.Invoke(component);
        Scenes.Activate(go);
        return component;
    }

    /// <summary>
    /// Builds a thin 0.2 by 2 box tagged "edge". The first test places one at x 12.5, just past the
    /// platform's right end at 11.
    /// </summary>
    static GameObject Edge(float x, float y)
    {
        GameObject edge = Scenes.Obj("Edge", null, x, y);
        edge.tag = "edge";
        Scenes.Box(edge, 0.2f, 2, true);
        Scenes.Activate(edge);
        return edge;
    }

    [Fact]
    public void ATriggerStartsAPlatformThatTurnsAtTheEdges()
    {
        MovePlatform platform = null;
        Playground(extras: () =>
        {
            platform = Platform<MovePlatform>("Mover", 10, 5, p =>
            {
                p.direction = Vector2.right;
                p.speed = 2;
                p.wait = true;
                p.waitBetweenCollisionsTime = 0.25f;
            });
            Edge(12.5f, 5);
            Trigger<ActivatePlatformTrigger>("Start", 0, 0.5f, 1, 1, t => t.platformToMove = platform.gameObject);
        });
        // The Start trigger sits at (0, 0.5), the spot where the other tests put Ralph to fire a
        // trigger. After 0.5 s the platform must no longer be waiting.
        Run(0.5f);
        Assert.False(platform.wait);
        // Moving right at speed 2, the platform's right end (x + 1) meets the edge's left face at
        // 12.4 when its centre is near 11.4. That is why the turn is expected within 2 s and
        // between 10.3 and 11.6.
        Assert.True(RunUntil(() => platform.wait, 2));
        float turnedAt = platform.transform.position.x;
        Assert.InRange(turnedAt, 10.3f, 11.6f);
        // waitBetweenCollisionsTime is 0.25, so 0.2 s after the turn the platform must still be
        // parked there to three decimals.
        Run(0.2f);
        Assert.Equal(turnedAt, platform.transform.position.x, 3);
        // After a further 0.5 s the pause is over: the platform has moved left of the turn point
        // and its direction is flipped.
        Run(0.5f);
        Assert.True(platform.transform.position.x < turnedAt);
        Assert.Equal(Vector2.left, platform.direction);
    }

    [Fact]
    public void SpeedTriggersChangeAPlatformsSpeed()
    {
        MovePlatform platform = null;
        GameObject ralph = Playground(extras: () =>
        {
            platform = Platform<MovePlatform>("Machine", 10, 5, p => p.direction = Vector2.right);
            platform.tag = "Machine";
            Trigger<ActivatePlatformTrigger>("Faster", 0, 0.5f, 1, 1, t =>
            {
                t.platformToMove = platform.gameObject;
                t.increaseSpeedInstead = true;
                t.howMuch = 0.5f;
            });
            Trigger<PlatformChangeSpeed>("Change", 13, 5).changeSpeedToThis = 3;
            Trigger<IncreaseSpeed>("Increase", 17, 5).increaseTo = 5;
        });
        // Ralph starts inside the Faster trigger, which adds howMuch to the speed instead of
        // starting the platform. The expected 1.5 means an unset speed of 1 plus 0.5.
        Run(0.1f);
        Assert.Equal(1.5f, platform.speed);
        // Stepping Ralph out to x -3 and back re-enters the trigger, which adds another 0.5 to
        // reach 2.
        ralph.transform.position = new Vector3(-3, 0.5f, 0);
        Run(0.1f);
        ralph.transform.position = new Vector3(0, 0.5f, 0);
        Run(0.1f);
        Assert.Equal(2f, platform.speed);
        // Moving right, the platform hits the Change trigger at x 13, which sets speed 3, and then
        // the Increase trigger at x 17, which raises it to 5. Each wait has a time limit, so the
        // assertion fails if the platform never arrives.
        Assert.True(RunUntil(() => platform.speed == 3, 2));
        Assert.True(RunUntil(() => platform.speed == 5, 3));
    }

    [Fact]
    public void APlatformEnabledByATriggerWaitsForRalphsTouch()
    {
        MovePlatform platform = null;
        GameObject ralph = Playground(extras: () =>
        {
            platform = Platform<MovePlatform>("Mover", 10, 0.25f, p =>
            {
                p.direction = Vector2.up;
                p.wait = true;
            });
            Trigger<EnableMovePlatform>("Enable", 0, 0.5f).movePlatform = platform;
        });
        // The Enable trigger at Ralph's spot sets enableOnPlayerTouch, but the platform must stay
        // at its start height of 0.25 until something touches it.
        Run(0.5f);
        Assert.True(platform.enableOnPlayerTouch);
        Assert.Equal(0.25f, platform.transform.position.y, 3);
        // Ralph rolls right at 8 toward the platform, whose left end is at 9. Within 2 s his touch
        // must have sent it upward past y 0.5.
        Body(ralph).velocity = new Vector2(8, 0);
        Run(2f);
        Assert.True(platform.transform.position.y > 0.5f);
    }

    [Fact]
    public void TheBossPlatformStopsAtItsMarkAndATeleportTriggerMovesAPlatformOnce()
    {
        BossMovePlatform boss = null;
        GameObject target = null;
        GameObject ralph = Playground(extras: () =>
        {
            GameObject stop = Scenes.Obj("StopHere", null, 13, 5);
            Scenes.Box(stop, 1, 1, true);
            Scenes.Activate(stop);
            boss = Platform<BossMovePlatform>("Boss", 10, 5, p =>
            {
                p.direction = Vector2.right;
                p.speed = 4;
                p.stopHere = stop;
            });
            target = Scenes.Obj("Target", null, 30, 8);
            Scenes.Activate(target);
            Trigger<TeleportPlatform>("Teleport", 0, 0.5f, 1, 1, t =>
            {
                t.platformToTeleport = boss.gameObject;
                t.teleportTo = target.transform;
            });
        });
        // Ralph starts inside the Teleport trigger, so a single frame moves the boss to the target
        // at (30, 8).
        Engine.Frame();
        Assert.Equal(new Vector3(30, 8, 0), boss.transform.position);
        // The target moves to (5, 5), the boss goes back to x 10 and Ralph steps out and in again.
        // A boss later found near x 12 rather than at 5 shows the teleport did not fire a second
        // time.
        target.transform.position = new Vector3(5, 5, 0);
        boss.transform.position = new Vector3(10, 5, 0);
        ralph.transform.position = new Vector3(-3, 0.5f, 0);
        Run(0.1f);
        ralph.transform.position = new Vector3(0, 0.5f, 0);
        Run(1.5f);
        // At speed 4 the boss's right end reaches the StopHere box's left face at 12.5 when its
        // centre is near 11.5. It sets wait there instead of passing through.
        Assert.True(boss.wait);
        Assert.InRange(boss.transform.position.x, 11.3f, 12.2f);
    }

    [Fact]
    public void ADestroyingPlatformBreaksWhatItMeets()
    {
        MovePlatform platform = null;
        DestroyMe wall = null;
        ShakePlatform1 shaky = null;
        Tilemap tiles = null;
        Playground(extras: () =>
        {
            GameObject wallGo = Scenes.Obj("Wall", null, 5, 5);
            wallGo.tag = "Destructible";
            Scenes.Box(wallGo, 0.5f, 2, false);
            wall = wallGo.AddComponent<DestroyMe>();
            GameObject shakyGo = Scenes.Obj("Shaky", null, 8, 5);
            shakyGo.tag = "Destructible";
            Scenes.Box(shakyGo, 0.5f, 2, false);
            shaky = shakyGo.AddComponent<ShakePlatform1>();
            shaky.stopAutoShake = true;
            GameObject tileGo = Scenes.Obj("Tiles", null, 0, 0);
            tileGo.tag = "Destructible";
            tiles = tileGo.AddComponent<Tilemap>();
            // The tile fills cell (11, 5), which spans x 11 to 12 and y 5 to 6. The collider
            // offset of (11.5, 5.5) centres a 1 by 1 box on that cell, so the driller has
            // something to hit.
            tiles.SetTile(new Vector3Int(11, 5, 0), new TileBase());
            BoxCollider2D box = Scenes.Box(tileGo, 1, 1, false);
            box.offset = new Vector2(11.5f, 5.5f);
            Scenes.Activate(wallGo, shakyGo, tileGo);
            platform = Platform<MovePlatform>("Driller", 2, 5.5f, p =>
            {
                p.direction = Vector2.right;
                p.speed = 3;
            }, false);
            // DestroyPlatform gets the same tilemap, so it can clear cell (11, 5), which the last
            // assertion checks.
            platform.gameObject.AddComponent<DestroyPlatform>().tilemap = tiles;
        });
        // Meeting the wall at x 5 cuts the speed from 3 to 0.75, a quarter of it. Once the wall is
        // destroyed the speed must be back to 3.
        Assert.True(RunUntil(() => platform.speed == 0.75f, 2));
        Assert.True(RunUntil(() => wall == null, 1));
        Assert.Equal(3f, platform.speed);
        // The ShakePlatform1 block at x 8, with stopAutoShake set, must be gone within 3 s and the
        // speed restored again.
        Assert.True(RunUntil(() => shaky == null, 3));
        Assert.Equal(3f, platform.speed);
        Assert.True(RunUntil(() => tiles.GetTile(new Vector3Int(11, 5, 0)) == null, 3));
    }

    [Fact]
    public void AStickyPlatformCarriesRalphAndAPlatformRotates()
    {
        GameObject sticky = null, next = null;
        Rigidbody spinner = null;
        GameObject ralph = Playground(extras: () =>
        {
            sticky = Platform<MakeSticky>("Sticky", 0, 3).gameObject;
            next = Platform<MakeSticky>("NextSticky", 2, 3).gameObject;
            GameObject spin = Scenes.Obj("Spinner", null, 20, 5);
            spinner = spin.AddComponent<Rigidbody>();
            spin.AddComponent<RotatePlatform>().speed = 0.5f;
            Scenes.Activate(spin);
        });
        // Dropped from y 4 onto the sticky platform at (0, 3), Ralph must be parented to it within
        // 0.5 s.
        ralph.transform.position = new Vector3(0, 4, 0);
        Run(0.5f);
        Assert.Same(sticky.transform, ralph.transform.parent);
        // In the same 0.5 s, the 3D Rigidbody of the spinner must reach 90 degrees about z.
        Assert.Equal(90f, spinner.rotation.eulerAngles.z, 0);
        // Rolling right at 4 carries Ralph past x 1.8 onto NextSticky, which spans x 1 to 3, and
        // he is reparented to it. A jump at (10, 8) then leaves him with no parent.
        Body(ralph).velocity = new Vector2(4, 0);
        Assert.True(RunUntil(() => ralph.transform.position.x > 1.8f, 1));
        Run(0.1f);
        Assert.Same(next.transform, ralph.transform.parent);
        Body(ralph).velocity = new Vector2(10, 8);
        Run(0.5f);
        Assert.Null(ralph.transform.parent);
    }

    [Fact]
    public void ButtonsStartTheirLerpingPlatforms()
    {
        Lvl2Button1 button2 = null;
        SimpleLerp hoverBot = null, repeater = null;
        GameObject platform2 = null, platform3 = null;
        GameObject ralph = Playground(extras: () =>
        {
            platform2 = Platform<LerpPlatformLvl2>("Lerp2", 10, 5).gameObject;
            platform3 = Platform<LerpPlatformLvl3>("Lerp3", 20, 5).gameObject;
            hoverBot = Platform<SimpleLerp>("HoverBot", 30, 5, l => l.offset = new Vector2(0, 4));
            hoverBot.speed = 5;
            // The repeater has repeat and moveNow set, so it moves by (0, 1) without any button.
            // From y 3.1 it is later expected above 4.09 and then back below 3.5.
            repeater = Platform<SimpleLerp>("Repeater", 40, 3.1f, l => { l.offset = Vector2.up; l.speed = 2; l.repeat = l.moveNow = true; });
            button2 = Trigger<Lvl2Button1>("Button2", 3, 0.5f, 1, 1, b => b.platformToMove = platform2);
            Trigger<lvl5savestate>("SaveState", 5, 0.5f, 1, 1, s => s.leButton = button2.gameObject);
            Trigger<Lvl3Button1>("Button3", 7, 0.5f, 1, 1, b =>
            {
                b.gameObject.AddComponent<SpriteRenderer>();
                b.sprites = new[] { new Sprite(), new Sprite() };
                b.platformToMove = platform3;
            });
            SimpleLerpButton lerpButton = Trigger<SimpleLerpButton>("HoverButton", 9, 0.5f, 1, 1, b => b.platformToMove = hoverBot.gameObject);
            GameObject sound = Scenes.Obj("HoverSound");
            sound.AddComponent<PlayHoverBotSound>().button = lerpButton;
            Scenes.Activate(sound);
        });
        // Zero drag keeps Ralph's roll at 6 steady. He crosses Button2 at x 3, SaveState at x 5,
        // Button3 at x 7 and HoverButton at x 9, in that order.
        Body(ralph).drag = 0;
        Run(0.1f);
        Body(ralph).velocity = new Vector2(6, 0);
        Run(0.3f);
        // After 0.3 s Ralph is near x 1.8, short of SaveState, so the saved state is still false.
        // After 0.5 s more he has pressed Button2 and reached SaveState.
        Assert.False(Info.lvl5State);
        Run(0.5f);
        Assert.True(button2.isDown);
        Assert.True(Info.lvl5State);
        Assert.True(RunUntil(() => Audio.getSound("HoverBot").isPlaying, 2));
        Run(4);
        // After 4 more seconds each lerp has finished. HoverBot's y of 9 is its start of 5 plus
        // its offset of 4, and its sound has played exactly once.
        Assert.InRange(platform2.transform.position.x, 12.3f, 12.5f);
        Assert.Equal(17.5f, platform3.transform.position.x, 1);
        Assert.Equal(9f, hoverBot.transform.position.y, 1);
        Assert.Equal(1, Audio.getSound("HoverBot").playCount);

        // After a death the saved level state brings the button back pressed.
        ralph.GetComponent<PlayerDie>().Die(PlayerDie.DeathType.None);
        // Die replaces Ralph, so the wait ends when the object found by the name Ralph is no
        // longer the original one.
        Assert.True(RunUntil(() => GameObject.Find("Ralph") != ralph, 3));
        Run(1);
        // After the respawn Button2 is still down and platform2 lies between 11 and 12.4. The
        // repeater going up past 4.09 and back below 3.5 shows that it loops.
        Assert.True(button2.isDown);
        Assert.InRange(platform2.transform.position.x, 11, 12.4f);
        Assert.True(RunUntil(() => repeater.transform.position.y > 4.09f, 4));
        Assert.True(RunUntil(() => repeater.transform.position.y < 3.5f, 4));
    }

    [Fact]
    public void ASpeedPadLaunchesRalphAtItsAngleAndRefreshesThePush()
    {
        SpeedPlatform pad = null;
        GameObject ralph = Playground(extras: () =>
        {
            pad = Trigger<SpeedPlatform>("Pad", 0, 2.5f, 1, 1, p =>
            {
                p.overrideAngle = true;
                p.angle = 90;
                p.alsoResetJump = true;
            });
            pad.tag = "SpeedPlatform";
        });
        RalphController controller = ralph.GetComponent<RalphController>();
        Run(0.1f);
        // The click pushes Ralph away from a point just below him and spends the push, so
        // pushPowerReady turns false.
        Click(0, ralph.transform.position + Vector3.down);
        Assert.False(controller.pushPowerReady);
        // Ralph rises into the pad at (0, 2.5). The pad turns not ready, and alsoResetJump has
        // made the push ready again.
        Assert.True(RunUntil(() => !pad.isReady, 1));
        Assert.True(controller.pushPowerReady);
        Engine.Frame();
        // With the angle overridden to 90 the launch is straight up: one frame later the vertical
        // speed is 24 to the nearest unit.
        Assert.Equal(24f, Body(ralph).velocity.y, 0);
        Run(1.1f);
        Assert.True(pad.isReady);
    }

    [Fact]
    public void AGreenShardLightensGravityBrieflyAndRefreshesThePushInTheAir()
    {
        RefreshJump shard = null;
        GameObject ralph = Playground(extras: () =>
        {
            shard = Trigger<RefreshJump>("Shard", 0, 3, 1, 1, s =>
            {
                // isReady is set in wire so the shard can be taken on Ralph's first pass.
                s.isReady = true;
                s.gameObject.AddComponent<SpriteRenderer>();
            });
            shard.tag = "GreenShard";
        });
        Run(0.1f);
        Click(0, ralph.transform.position + Vector3.down);
        Gravity gravity = ralph.GetComponent<Gravity>();
        // Flying up into the shard at (0, 3) lowers Gravity.force to 7 and makes the push ready
        // again. The spent shard becomes not ready and fades to an alpha of 0.3.
        Assert.True(RunUntil(() => gravity.force == 7, 1));
        Assert.True(ralph.GetComponent<RalphController>().pushPowerReady);
        Assert.False(shard.isReady);
        Assert.Equal(0.3f, shard.GetComponent<SpriteRenderer>().color.a, 3);
        Run(0.1f);
        // 0.1 s later the force is back to 15, and the restored push lets a click in mid-air lift
        // Ralph above 8.
        Assert.Equal(15f, gravity.force);
        Click(0, ralph.transform.position + Vector3.down);
        Assert.True(Body(ralph).velocity.y > 8);
    }
}
