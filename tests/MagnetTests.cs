/*
 * Builds magnets in code and checks how they turn Ralph's gravity, and how buttons, switches,
 * interval triggers and the last-magnet trigger change them. BoxMagnet sets private fields with
 * Scenes.Set, shares one Piece prefab for every sprite part, and activates the object only after
 * all its fields are in place. Each test builds its objects inside the extras callback of
 * Playground, then reads Gravity.currentDirection and Ralph's position after timed runs.
 */
using UnityEngine;
using Xunit;

/// <summary>Magnets, their buttons and switches.</summary>
public class MagnetTests : GameTest
{
    /// <summary>
    /// Shared sprites let the tests check by reference which state each magnet piece shows.
    /// </summary>
    static readonly Sprite On = new Sprite(), Off = new Sprite();

    /// <summary>A 3 by 1 box magnet facing down (it pulls along its up), reaching 5 below it.</summary>
    /// <summary>With circle, a circle magnet of radius 0.5 instead.</summary>
    public static Magnet BoxMagnet(float x, float y, bool activated, bool circle = false)
    {
        GameObject go = Scenes.Obj("Magnet", null, x, y);
        go.tag = "Magnet";
        go.layer = Scenes.SolidLayer;
        // A circle magnet keeps the box collider but disabled, so only the circle collider is
        // active.
        Scenes.Box(go, 3, 1, false).enabled = !circle;
        Scenes.Obj("Background", go.transform).AddComponent<SpriteRenderer>();
        if (circle)
        {
            go.AddComponent<CircleCollider2D>().radius = 0.5f;
            Scenes.Obj("Core", go.transform).AddComponent<SpriteRenderer>();
        }
        // One prefab fills all four sprite slots; a box magnet yields three MagnetSprite children,
        // as the first test asserts.
        GameObject piece = Scenes.Prefab("Piece");
        piece.AddComponent<SpriteRenderer>();
        Scenes.Set(Scenes.Set(piece.AddComponent<MagnetSprite>(), "onSprite", On), "offSprite", Off);
        Magnet magnet = go.AddComponent<Magnet>();
        // A single-bit mask: 1 shifted left by the player layer number.
        Scenes.Set(magnet, "playerLayer", (LayerMask)(1 << Scenes.PlayerLayer));
        // A length of 5 from y 4 reaches Ralph standing at y 0.5.
        Scenes.Set(magnet, "length", 5f);
        Scenes.Set(magnet, "upwardsEffect", Scenes.Obj("Up", go.transform).AddComponent<ParticleSystem>());
        Scenes.Set(magnet, "lightning", Scenes.Obj("Sparks", go.transform).AddComponent<ParticleSystem>());
        Scenes.Set(magnet, "fadeSpeed", 1f);
        Scenes.Set(magnet, "maxFade", 0.5f);
        foreach (string part in new[] { "RightPiece", "LeftPiece", "MiddlePiece", "CirclePiece" })
        {
            Scenes.Set(magnet, part, piece);
        }
        magnet.activated = activated;
        // Activated last so the component starts with every field set.
        Scenes.Activate(go);
        return magnet;
    }

    [Fact]
    public void AMagnetAbovePullsRalphUpUntilItIsSwitchedOff()
    {
        Magnet magnet = null;
        GameObject ralph = Playground(extras: () => magnet = BoxMagnet(0, 4, true));
        Assert.Equal(3, magnet.GetComponentsInChildren<MagnetSprite>().Length);
        Assert.All(magnet.GetComponentsInChildren<MagnetSprite>(), m => Assert.Same(On, m.GetComponent<SpriteRenderer>().sprite));
        Run(1.5f);
        // Ralph's gravity turns up and he rests at y 3, under the magnet.
        Assert.Equal(Vector2.up, ralph.GetComponent<Gravity>().currentDirection);
        Assert.Equal(3f, ralph.transform.position.y, 1);

        // Activate toggles the magnet, so on an active magnet it switches it off.
        magnet.Activate();
        Run(1.5f);
        Assert.Equal(0.5f, ralph.transform.position.y, 1);
        Assert.Equal(Vector2.down, ralph.GetComponent<Gravity>().currentDirection);
        Assert.All(magnet.GetComponentsInChildren<MagnetSprite>(), m => Assert.Same(Off, m.GetComponent<SpriteRenderer>().sprite));
    }

    [Fact]
    public void AMagnetTurnedOnAWallPullsRalphInFrontOfItToItsFace()
    {
        // Rotated 90 degrees about z, the magnet pulls along negative x toward Ralph at x 6, who
        // ends at x 4.
        GameObject ralph = Playground(extras: () => BoxMagnet(3, 2, true).transform.rotation = Quaternion.Euler(0, 0, 90));
        Run(0.1f);
        // Moved after the first run so Ralph starts in front of the magnet's face.
        ralph.transform.position = new Vector3(6, 0.5f, 0);
        Run(2);
        Assert.Equal(-1f, ralph.GetComponent<Gravity>().currentDirection.x, 3);
        Assert.Equal(4f, ralph.transform.position.x, 1);
    }

    ActivateMagnets Button(float x, Magnet magnet, bool isSwitch)
    {
        return Trigger<ActivateMagnets>("Button", x, 0.5f, 1, 1, b =>
        {
            b.gameObject.AddComponent<SpriteRenderer>();
            b.sprites = new[] { new Sprite(), new Sprite(), new Sprite() };
            b.MagnetsToTurnOn = new[] { magnet.gameObject };
            // Empty rather than null, so the button has nothing to switch off.
            b.MagnetsToTurnOff = new GameObject[0];
            b.isSwitch = isSwitch;
            b.isBlack = !isSwitch;
        });
    }

    [Fact]
    public void AButtonSwitchesItsMagnetOnceAndASwitchTogglesItEachTime()
    {
        Magnet held = null, switched = null, preset = null;
        ActivateMagnets button = null, lever = null;
        GameObject ralph = Playground(extras: () =>
        {
            held = BoxMagnet(20, 6, false);
            switched = BoxMagnet(40, 6, false);
            preset = BoxMagnet(60, 6, false);
            button = Button(3, held, false);
            lever = Button(-3, switched, true);
            // A button already marked as activated turns its magnet on at the start without a
            // press.
            Button(10, preset, false).hasBeenActivated = true;
        });
        button.isDown = false;
        Run(0.1f);
        Assert.True(preset.activated);
        ralph.transform.position = new Vector3(3, 0.5f, 0);
        Run(0.1f);
        Assert.True(held.activated && button.isDown);
        // Stepping off and on again leaves the held magnet on: a button works only once.
        ralph.transform.position = new Vector3(0, 0.5f, 0);
        Run(0.1f);
        ralph.transform.position = new Vector3(3, 0.5f, 0);
        Run(0.1f);
        Assert.True(held.activated);

        // Each press of the switch toggles it: on after presses 1 and 3, off after press 2.
        for (int i = 1; i <= 3; i++)
        {
            ralph.transform.position = new Vector3(-3, 0.5f, 0);
            Run(0.1f);
            Assert.Equal(i % 2 == 1, switched.activated);
            ralph.transform.position = new Vector3(0, 0.5f, 0);
            Run(0.1f);
        }
    }

    [Fact]
    public void IntervalsToggleTheirMagnetsAndSetLastMagnetPresetsTheLightning()
    {
        Magnet magnet = null;
        GameObject ralph = Playground(extras: () =>
        {
            magnet = BoxMagnet(20, 6, false);
            Trigger<ActivateMagnetsIntervals>("Intervals", 0, 0.5f, 1, 1, t => t.magnets = new[] { magnet.gameObject });
            Trigger<SetLastMagnet>("SetLast", 0, 0.5f, 1, 1, t => Scenes.Set(t, "magnetToSet", magnet.gameObject));
        });
        Run(0.1f);
        Assert.True(magnet.activated);
        Assert.Same(magnet.gameObject, ralph.GetComponent<RalphLightning>().lastMagnet);
        // After 1.5 s the interval has turned the magnet off, and after 3 s it is on again.
        Run(1.5f);
        Assert.False(magnet.activated);
        Run(1.5f);
        Assert.True(magnet.activated);
    }

    [Fact]
    public void ACircleMagnetPullsTowardItsCentre()
    {
        Magnet magnet = null;
        // A circle magnet of radius 0.5 at x 3, y 1; Ralph's gravity turns to positive x and he is
        // pulled to between 1.6 and 2.1.
        GameObject ralph = Playground(extras: () => magnet = BoxMagnet(3, 1, true, true));
        Run(0.1f);
        Assert.Equal(1f, ralph.GetComponent<Gravity>().currentDirection.x, 1);
        Run(1f);
        Assert.InRange(ralph.transform.position.x, 1.6f, 2.1f);
    }
}
