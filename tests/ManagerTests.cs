/*
 * Tests for the scene's managers: gamepad rumble, cursor visibility, decals, the time-scale
 * manager, single-instance managers and quitting. xUnit makes a new ManagerTests for each test, so
 * the field initializer builds a fresh scene every time. Each test then drives it with
 * Program.Play lines whose leading number is the count of frames to play. Results are read back
 * through Gamepad.current, Cursor, Time, Host and the live clones that PlayerTests.Live finds. At
 * the host's fixed 0.02 s per frame, frame counts turn into seconds, so 10 frames is 0.2 s.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// The scene, time and input are the engine's, one for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ManagerTests
{
    /// <summary>
    /// Initialised once per test instance, so every test starts from a newly built scene; only the
    /// vibration test reads the returned player.
    /// </summary>
    private GameObject m_Player = Program.BuildScene();

    /// <summary>
    /// Read afresh on each use as a new array, so Assert.Equal compares the two speeds by value; it
    /// needs Gamepad.current, so it is only read after a frame played with pad.
    /// </summary>
    private static float[] Motors => new[] { Gamepad.current.lowFrequencyMotorSpeed, Gamepad.current.highFrequencyMotorSpeed };

    [Fact]
    public void ShootingWithTheStickRumblesForItsDuration()
    {
        // One frame with the right stick fully deflected shoots, and the rumble is already at 0.42
        // on both motors.
        Program.Play("1 pad rightStick=1,0");
        Assert.Equal(new[] { 0.42f, 0.42f }, Motors);
        // Ten more frames, 0.2 s, are enough for that rumble to end.
        Program.Play("10 pad");
        Assert.Equal(new[] { 0.0f, 0.0f }, Motors);
    }

    [Fact]
    public void VibrationFadesAfterItsDurationThenEnds()
    {
        Program.Play("1 pad");
        GamepadVibrator vibrator = m_Player.GetComponent<GamepadVibrator>();
        vibrator.StartNewLeftVibration(0.8f, 0.1f, 0.4f);
        vibrator.StartNewRightVibration(0.6f, 0.1f, 0.4f);

        // The asserts take 0.1 s as the time at full strength and 0.4 s as the fade after it: 4
        // frames is 0.08 s, still full; 14 frames is 0.28 s, part way down for each motor; 26
        // frames is 0.52 s, past the 0.5 s end, so both are zero.
        Program.Play("4 pad");
        Assert.Equal(new[] { 0.8f, 0.6f }, Motors);
        Program.Play("10 pad");
        Assert.InRange(Motors[0], 0.3f, 0.5f);
        Assert.InRange(Motors[1], 0.2f, 0.4f);
        Program.Play("12 pad");
        Assert.Equal(new[] { 0.0f, 0.0f }, Motors);
    }

    [Fact]
    public void CursorHidesWhileAGamepadIsThere()
    {
        // Present at start: CursorManager.Start hides it.
        InputSystem.AddDevice<Gamepad>();
        // Shown again by hand, so a hidden cursor after the next frame can only come from the
        // reaction to the gamepad.
        Cursor.visible = true;
        Program.Play("1");
        Assert.False(Cursor.visible);

        Program.Play("1 nopad");
        Assert.True(Cursor.visible);
        Program.Play("1 pad");
        Assert.False(Cursor.visible);

        // Only the last gamepad going shows it, and other devices don't hide it.
        Gamepad first = Gamepad.current;
        InputSystem.AddDevice<Gamepad>();
        InputSystem.RemoveDevice(first);
        // No frame is played here, so this checks what the device events alone leave behind.
        Assert.False(Cursor.visible);
        Program.Play("1 nopad");
        InputSystem.AddDevice<InputDevice>();
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void DecalTakesItsLookThenFadesAndIsDeleted()
    {
        Program.Play("1");
        Color tint = new Color(0.2f, 0.4f, 0.6f);
        DecalManager.m_DecalManager.CreateNewDecal(new Vector3(1.0f, 2.0f, 0.0f), 0.4f, false, DecalTypes.DECAL_MELT_TRAIL, tint, null, 0.2f, 0.4f);
        // Decal timing counts from its creation: after these 5 frames (0.1 s) it has its tint, a
        // sprite and a scale of 0.4 on x and y from the size argument, with z left at 1.
        Program.Play("5");
        GameObject decal = Assert.Single(PlayerTests.Live("Decal"));
        SpriteRenderer sprite = decal.GetComponent<SpriteRenderer>();
        Assert.Equal(tint, sprite.color);
        Assert.NotNull(sprite.sprite);
        Assert.Equal(new Vector3(0.4f, 0.4f, 1.0f), decal.transform.localScale);

        // The asserts fit a fade starting after the 0.2 argument and deletion by the 0.4 argument:
        // 15 frames is 0.3 s, so alpha is part way, and 21 frames is 0.42 s, so the decal is gone.
        Program.Play("10");
        Assert.InRange(sprite.color.a, 0.01f, 0.99f);
        Program.Play("6");
        Assert.Empty(PlayerTests.Live("Decal"));
    }

    [Fact]
    public void DecalsAtTheCapKillTheOldestOrAreRefused()
    {
        Program.Play("1");
        DecalManager manager = DecalManager.m_DecalManager;
        manager.m_iMaxDecals = 2;
        for (int i = 1; i <= 3; ++i)
        {
            // With the cap at 2, the last argument lets a decal at the cap kill the oldest, so the
            // third call removes the one at x 1.
            manager.CreateNewDecal(new Vector3(i, 1.0f, 0.0f), 0.4f, false, DecalTypes.DECAL_BURN, new Color(1.0f, 1.0f, 1.0f), null, -1.0f, 20.0f, true);
        }
        // Left at its default, the same call at the cap is refused, as x 4 never shows in the
        // result.
        manager.CreateNewDecal(new Vector3(4.0f, 1.0f, 0.0f), 0.4f, false, DecalTypes.DECAL_BURN, new Color(1.0f, 1.0f, 1.0f), null);
        // One frame so that any destroy queued for the end of a frame has been carried out before
        // the decals are counted.
        Program.Play("1");

        float[] flPositions = PlayerTests.Live("Decal").Select(decal => decal.transform.position.x).OrderBy(x => x).ToArray();
        Assert.Equal(new[] { 2.0f, 3.0f }, flPositions);
    }

    [Fact]
    public void ASecondManagerIsDestroyedAndTheFirstStays()
    {
        Program.Play("1");
        TimeManager timeManager = TimeManager.m_TimeManagerInstance;
        DecalManager decalManager = DecalManager.m_DecalManager;

        GameObject extra = new GameObject("Extra managers");
        TimeManager extraTimeManager = extra.AddComponent<TimeManager>();
        DecalManager extraDecalManager = extra.AddComponent<DecalManager>();
        // In this frame the new managers' Start runs, and a destroy queued then is done at the end
        // of that same frame.
        Program.Play("1");

        // Assert.True with == rather than Assert.Null, because a destroyed Object only equals null
        // through its overloaded operator; the reference itself stays set.
        Assert.True(extraTimeManager == null);
        Assert.True(extraDecalManager == null);
        Assert.Same(timeManager, TimeManager.m_TimeManagerInstance);
        Assert.Same(decalManager, DecalManager.m_DecalManager);
    }

    [Fact]
    public void TunnelingSlowdownEasesTimeDownAndRemovingItRestoresIt()
    {
        Program.Play("1");
        // Per the asserts, time eases from 1.0 towards 0.15: 5 frames in, the scale is still
        // between the two, and after 100 more it sits at 0.15 to three places.
        TimeManager.m_TimeManagerInstance.CreateTimeChangeEvent(1.0f, 0.15f, 0.3f, 0.0f, TimeChangeEventType.TUNNELING_SLOWDOWN_EVENT, false, true);

        Program.Play("5");
        Assert.InRange(Time.timeScale, 0.16f, 0.99f);
        Program.Play("100");
        Assert.Equal(0.15f, Time.timeScale, 3);

        // RemoveEventWithID reports true for the event it found, and the very next frame is back
        // at full speed, with no easing up.
        Assert.True(TimeManager.m_TimeManagerInstance.RemoveEventWithID(TimeChangeEventType.TUNNELING_SLOWDOWN_EVENT));
        Program.Play("1");
        Assert.Equal(1.0f, Time.timeScale);
    }

    [Fact]
    public void TimeChangesMultiplyAndExpiredOnesAreDropped()
    {
        Program.Play("1");
        TimeManager.m_TimeManagerInstance.CreateTimeChangeEvent(0.5f, 0.5f, 10.0f, 10.0f, TimeChangeEventType.TUNNELING_SLOWDOWN_EVENT, false);
        // Both events halve time and their effects multiply: 0.5 × 0.5 = 0.25, exact in float, so
        // plain Equal works.
        TimeManager.m_TimeManagerInstance.CreateTimeChangeEvent(0.5f, 0.5f, 0.1f, 0.1f, TimeChangeEventType.TUNNELING_SLOWDOWN_EVENT, false);
        Program.Play("1");
        Assert.Equal(0.25f, Time.timeScale);

        // 30 frames is 0.6 s, past the second event's 0.1 and 0.1 arguments, so only the first
        // event's 0.5 is left.
        Program.Play("30");
        Assert.Equal(0.5f, Time.timeScale);

        // A pause ends on the real clock, and one set to stop all ends the others with it.
        TimeManager.m_TimeManagerInstance.CreateTimeChangeEvent(0.0f, 0.0f, 0.1f, 0.1f, TimeChangeEventType.TUNNELING_SLOWDOWN_EVENT, true);
        Program.Play("1");
        Assert.Equal(0.0f, Time.timeScale);
        // Game time does not advance at scale 0; 5 frames of real time bring back 1.0, not 0.5, so
        // the 10 s event from above ended along with the pause.
        Program.Play("5");
        Assert.Equal(1.0f, Time.timeScale);
    }

    [Fact]
    public void EscapeQuits()
    {
        Program.Play("1");
        Assert.False(Host.QuitRequested);
        // Escape held for a frame sets the request that Host.QuitRequested reports; only a new
        // scene clears it.
        Program.Play("1 Escape");
        Assert.True(Host.QuitRequested);
    }
}
