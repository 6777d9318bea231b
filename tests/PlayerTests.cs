/*
 * Plays the player through the scene and checks what shows from outside: position and velocity
 * from the Rigidbody2D, the sprite's colour and visibility, the transform, the time scale and the
 * clones spawned. Each test gets a newly built scene from the field initializer. Tests that
 * compare two runs rebuild it and assign m_Player again, because the three properties read through
 * that field. Live, shared with ManagerTests, counts spawned effects by prefab name. The asserts
 * put the player's centre at half its height above the ground, 0.5 at full scale.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// The player's jobs, played through the example's scene. The mouse at (460, 590) points left of the
// player, at (1460, 590) right into the wall, and (1560, 590) is on the wall.
public class PlayerTests
{
    private GameObject m_Player = Program.BuildScene();

    private Vector3 Position => m_Player.transform.position;
    private Vector2 Velocity => m_Player.GetComponent<Rigidbody2D>().velocity;
    private SpriteRenderer Sprite => m_Player.GetComponent<SpriteRenderer>();

    internal static GameObject[] Live(string strPrefab)
    {
        // Instantiate names only a clone's root with "(Clone)", so children keep plain names and
        // are not counted; prefab templates are out of the scene and destroyed objects are
        // unregistered, so neither is found.
        return Object.FindObjectsOfType<GameObject>().Where(obj => obj.name == strPrefab + "(Clone)").ToArray();
    }

    // The highest the player gets while strLine is played iFrames frames and then nothing.
    private float Peak(string strLine, int iFrames)
    {
        // Starts from where the player already is, so a peak is never below the height before the
        // jump.
        float flPeak = Position.y;
        // The extra 80 frames, 1.6 s, with no input let the rise finish so its maximum is caught.
        for (int i = 0; i < iFrames + 80; ++i)
        {
            // "1" plays one frame with nothing held, which also releases the key.
            Program.Play(i < iFrames ? strLine : "1");
            flPeak = Mathf.Max(flPeak, Position.y);
        }
        return flPeak;
    }

    [Fact]
    public void WalkingMovesAtMoveSpeedAndTheStickOnlyPastItsDeadZone()
    {
        // 25 frames at 8.5 would cover 4.25 units; the range allows for a frame or so before that
        // speed is reached.
        Program.Play("25 D");
        Assert.Equal(8.5f, Velocity.x);
        Assert.InRange(Position.x, 3.5f, 4.5f);

        Program.Play("10 A");
        Assert.Equal(-8.5f, Velocity.x);

        // A frame with the pad first, so it exists before the starting x is taken.
        Program.Play("1 pad");
        float flStart = Position.x;
        // The stub's sticks pass values unprocessed, so the 0.2 deflection is stopped by the
        // player's own dead zone, while 0.6 gives 0.6 × 8.5 = 5.1, a plain linear scale.
        Program.Play("10 pad leftStick=0.2,0");
        Assert.Equal(flStart, Position.x, 3);
        Program.Play("10 pad leftStick=0.6,0");
        Assert.Equal(0.6f * 8.5f, Velocity.x, 3);
    }

    [Fact]
    public void JumpRisesThenLandsOnTheGround()
    {
        Program.Play("20 Space");
        Assert.True(Position.y > 2.0f);

        Program.Play("100");
        // Back on the ground the centre is at 0.5, half the unit height, and landing has set
        // vertical speed to exactly zero.
        Assert.Equal(0.5f, Position.y, 3);
        Assert.Equal(0.0f, Velocity.y);
    }

    [Fact]
    public void ReleasedJumpRisesLessAndHoldingDownFallsFaster()
    {
        // Two frames of Space against twenty: the held jump must peak more than a unit higher.
        float flTapped = Peak("1 Space", 2);
        m_Player = Program.BuildScene();
        Assert.True(Peak("1 Space", 20) > flTapped + 1.0f);

        // Two fresh runs that differ only in S held for the last 15 frames; holding it must end
        // lower.
        m_Player = Program.BuildScene();
        Program.Play("20 Space");
        Program.Play("15");
        float flFalling = Position.y;
        m_Player = Program.BuildScene();
        Program.Play("20 Space");
        Program.Play("15 S");
        Assert.True(Position.y < flFalling);
    }

    [Fact]
    public void DoubleJumpChargesHiddenThenLaunchesSpinning()
    {
        // Jump, then one frame up so the next Space is a new press, then hold it: while charging,
        // the sprite is hidden, the body still and the tint set.
        Program.Play("15 Space");
        Program.Play("1");
        Program.Play("10 Space");
        Assert.False(Sprite.enabled);
        Assert.Equal(new Vector2(0.0f, 0.0f), Velocity);
        Assert.Equal(new Color(0.59607846f, 0.9843137f, 0.59607846f), Sprite.color);

        // Held 15 more frames, the charge launches: shown again, rising faster than 9, rotated and
        // with one DoubleJumpEffect spawned.
        Program.Play("15 Space");
        Assert.True(Sprite.enabled);
        Assert.True(Velocity.y > 9.0f);
        Assert.NotEqual(0.0f, m_Player.transform.eulerAngles.z);
        Assert.Equal(new Color(0.49803922f, 1.0f, 0.0f), Sprite.color);
        Assert.Single(Live("DoubleJumpEffect"));
    }

    [Fact]
    public void ReleasingADoubleJumpChargeFallsWithoutLaunching()
    {
        Program.Play("15 Space");
        Program.Play("1");
        // Let go after 5 charging frames, before any launch, so the player reappears and falls
        // with no effect spawned.
        Program.Play("5 Space");
        Program.Play("5");
        Assert.True(Sprite.enabled);
        Assert.True(Velocity.y < 0.0f);
        Assert.Empty(Live("DoubleJumpEffect"));
    }

    [Fact]
    public void ShootingBurnsTheWallWithABeamThenCoolsDown()
    {
        // Aimed at the wall, the first frame already has the beam, an impact effect at the wall
        // face x = 5 and a burn decal parented to the Wall, so it moves with the wall.
        Program.Play("1 Mouse0 mouse=1560,590");
        Assert.Single(Live("Beam"));
        Assert.Equal(5.0f, Live("ShootImpactEffect")[0].transform.position.x, 3);
        GameObject burn = Assert.Single(Live("Decal"));
        Assert.Equal("Wall", burn.transform.parent.gameObject.name);
        Assert.Equal(new Color(0.0f, 0.0f, 0.5019608f), Sprite.color);

        // 3 frames on, the beam has widened past 1; 5 more, 8 in all (0.16 s), and it is gone.
        Program.Play("3");
        Assert.True(Live("Beam")[0].GetComponent<LineRenderer>().widthMultiplier > 1.0f);
        Program.Play("5");
        Assert.Empty(Live("Beam"));

        // With the button held, the next shot waits on the cool-down: 26 frames after the first
        // there is still one burn, and by frame 31, about 0.6 s, there are two.
        Program.Play("17 Mouse0");
        Assert.Single(Live("Decal"));
        Program.Play("5 Mouse0");
        Assert.Equal(2, Live("Decal").Length);
    }

    [Fact]
    public void TunnelMovesEighteenUnitsWhileTimeSlows()
    {
        // Mouse1 pressed aiming left, then held: while aiming, time slows, and one indicator and
        // four phantoms show.
        Program.Play("1 Mouse1 mouse=460,590");
        Program.Play("5 Mouse1");
        Assert.True(Time.timeScale < 1.0f);
        Assert.Single(Live("TunnelIndicator"));
        Assert.Equal(4, Live("TunnelPhantom").Length);
        Assert.Equal(new Color(0.25490198f, 0.4117647f, 0.88235295f), Sprite.color);

        // Mouse0 while Mouse1 is held confirms: the player lands 18 units left of x 0, and a frame
        // later time is back to 1 and the markers are gone.
        Program.Play("1 Mouse1 Mouse0");
        Assert.Equal(-18.0f, Position.x, 3);
        Program.Play("1");
        Assert.Equal(1.0f, Time.timeScale);
        Assert.Empty(Live("TunnelIndicator"));
        Assert.Empty(Live("TunnelPhantom"));
    }

    [Fact]
    public void TunnelEndsInPlaceWhenBlockedReleasedOrHeldTooLong()
    {
        // Aimed into the wall, exactly one of the four phantoms has a blue channel of 1, and
        // confirming leaves the player at 0.
        Program.Play("1 Mouse1 mouse=1460,590");
        Program.Play("5 Mouse1");
        Color[] phantomColours = Live("TunnelPhantom").Select(phantom => phantom.GetComponent<SpriteRenderer>().color).ToArray();
        Assert.Equal(1, phantomColours.Count(colour => colour.b == 1.0f));
        Program.Play("1 Mouse1 Mouse0");
        Assert.Equal(0.0f, Position.x);
        Assert.Empty(Live("TunnelIndicator"));

        // One idle frame so Mouse1 is up, making the next frame a new press.
        Program.Play("1");
        Program.Play("1 Mouse1 mouse=460,590");
        Program.Play("5 Mouse1");
        // Two frames with Mouse1 up end the aim: indicator gone, time restored.
        Program.Play("2");
        Assert.Empty(Live("TunnelIndicator"));
        Assert.Equal(1.0f, Time.timeScale);

        Program.Play("1 Mouse1");
        // 461 frames held, 9.22 s, outlasts the hold limit, so the aim ends by itself and the
        // later confirm doesn't move the player.
        Program.Play("460 Mouse1");
        Assert.Empty(Live("TunnelIndicator"));
        Program.Play("1 Mouse1 Mouse0");
        Assert.Equal(0.0f, Position.x);
        Assert.Equal(1.0f, Time.timeScale);
    }

    [Fact]
    public void BounceChargesFrozenThenSlamsDownAndBouncesUp()
    {
        Program.Play("15 Space");
        Program.Play("1");
        // Jump, release, then LeftControl in mid-air starts the bounce charge, and for 40 frames
        // the player hangs at the height where it began.
        Program.Play("1 LeftControl");
        Assert.Equal(new Color(1.0f, 0.64705884f, 0.0f), Sprite.color);
        float flChargeHeight = Position.y;
        Program.Play("40");
        Assert.Equal(flChargeHeight, Position.y, 3);

        float flLastFalling = 0.0f;
        // Steps until the velocity turns upward; the player must never dip under 0.5, the resting
        // height, and the 5 s cap on Time.time stops the loop if no bounce comes.
        while (Velocity.y <= 0.0f)
        {
            flLastFalling = Velocity.y;
            Program.Play("1");
            Assert.True(Position.y >= 0.5f);
            Assert.True(Time.time < 5.0f);
        }
        // One more step of the slam's gravity meets the ground; the bounce adds 1.1 for each unit fallen.
        float flExpected = -flLastFalling + 15.0f * 9.81f * 0.02f + 1.1f * (flChargeHeight - 0.5f);
        // If the last falling speed were -20 and the charge began at 3.5, the bounce would be 20 +
        // 15 × 9.81 × 0.02 + 1.1 × 3.0 = 20 + 2.943 + 3.3 = 26.243, give or take 0.1.
        Assert.InRange(Velocity.y, flExpected - 0.1f, flExpected + 0.1f);
        Assert.NotEmpty(Live("Phantom"));
    }

    [Fact]
    public void MeltShrinksLeavesATrailAndRegrows()
    {
        // Forty frames of W melt the player to a quarter of its height; the centre then sits at
        // half of 0.25, which is 0.125, and one MeltGloop and trail decals appear.
        Program.Play("40 W");
        Assert.Equal(0.25f, m_Player.transform.localScale.y, 3);
        Assert.Equal(0.125f, Position.y, 2);
        Assert.Single(Live("MeltGloop"));
        int iMeltingTrail = Live("Decal").Length;
        Assert.True(iMeltingTrail > 0);

        // Moving while melted keeps adding trail decals.
        Program.Play("10 W D");
        Assert.True(Live("Decal").Length > iMeltingTrail);

        // 60 idle frames regrow it to full height and raise the centre back to 0.5.
        Program.Play("60");
        Assert.Equal(1.0f, m_Player.transform.localScale.y);
        Assert.Equal(0.5f, Position.y, 2);
    }

    [Fact]
    public void MeltUnderTheCeilingRegrowsOnlyOnceOut()
    {
        Program.Play("40 W");
        // Moving left while melted puts the player under the ceiling between x -5 and -2, where 60
        // idle frames leave it below 0.6 of its height; once it walks out to the right, it regrows
        // fully.
        Program.Play("25 W A");
        Assert.InRange(Position.x, -5.0f, -2.0f);
        Program.Play("60");
        Assert.True(m_Player.transform.localScale.y < 0.6f);

        Program.Play("30 D");
        Program.Play("60");
        Assert.Equal(1.0f, m_Player.transform.localScale.y);
    }

    [Fact]
    public void HeldPortalIsPlacedAndATapTeleportsToIt()
    {
        // Forty frames of F held place a portal where the player stands, (0, 0.5, 0), with an exit
        // effect.
        Program.Play("40 F");
        Assert.Equal(new Vector3(0.0f, 0.5f, 0.0f), Assert.Single(Live("Portal")).transform.position);
        Assert.Single(Live("TeleportExitEffect"));

        Program.Play("1");
        // 30 frames right at 8.5 would cover up to 5.1, but the wall face at x 5 stops the centre
        // at 4.5; then a 3-frame tap shows magenta and, on the release frame, takes the player
        // back to x 0 with a second exit effect.
        Program.Play("30 D");
        Program.Play("3 F");
        Assert.Equal(Color.magenta, Sprite.color);
        Program.Play("1");
        Assert.Equal(0.0f, Position.x);
        Assert.Single(Live("TeleportEffect"));
        Assert.Equal(2, Live("TeleportExitEffect").Length);
    }

    [Fact]
    public void PortalTapWithoutPortalOrHeldTooLongDoesNotTeleport()
    {
        // A tap with no portal placed teleports nowhere.
        Program.Play("3 F");
        Program.Play("1");
        Assert.Empty(Live("TeleportEffect"));

        Program.Play("40 F");
        Program.Play("1");
        Program.Play("30 D");
        // 20 frames of F is no longer a tap, so on release the player stays at the wall, 4.5, and
        // no teleport runs.
        Program.Play("20 F");
        Program.Play("1");
        Assert.Equal(4.5f, Position.x, 3);
        Assert.Empty(Live("TeleportEffect"));
    }

    [Fact]
    public void ColourIsTheStateInForceElseIdle()
    {
        // Magenta only while F is held; once it is released with no portal, the idle white
        // returns.
        Program.Play("3 F");
        Assert.Equal(Color.magenta, Sprite.color);
        Program.Play("1");
        Assert.Equal(new Color(1.0f, 1.0f, 1.0f), Sprite.color);

        Program.Play("1 Mouse0 mouse=1560,590");
        // Ten frames after a shot, the shooting tint is gone although no second shot was fired.
        Program.Play("10");
        Assert.Equal(new Color(1.0f, 1.0f, 1.0f), Sprite.color);
    }

    [Fact]
    public void PhantomsScaleOverTheirDurationAndExpire()
    {
        Program.Play("1 Mouse0 mouse=1560,590");
        // A shot spawns two Phantom clones, and the one parented to the player is picked out by
        // its parent.
        GameObject[] phantoms = Live("Phantom");
        Assert.Equal(2, phantoms.Length);
        GameObject parented = Assert.Single(phantoms, phantom => phantom.transform.parent == m_Player.transform);

        // 4 frames in, its local scale has grown into 1.1 to 1.79; at 9 frames, 0.18 s, both are
        // gone.
        Program.Play("4");
        Assert.InRange(parented.transform.localScale.x, 1.1f, 1.79f);
        Program.Play("5");
        Assert.Empty(Live("Phantom"));
    }
}
