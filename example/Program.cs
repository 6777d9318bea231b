// Does Unity's part for the scripts in src/ and no more: builds the scene and the prefabs that the editor
// would hold (art is blank), then plays frames from input lines and prints what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

public static class Program
{
    /// <summary>
    /// Set by BuildScene and read by Describe, so BuildScene must run first; a later BuildScene
    /// replaces it, since NewScene destroys the old player.
    /// </summary>
    private static GameObject m_Player;

    /// <summary>
    /// Host.NewScene has to come first because it clears Resources and the object list, so an
    /// AddResource made before it would be lost. Prefabs made here stay out of the running scene,
    /// so their behaviours get no Start or Update until Instantiate copies them.
    /// </summary>
    public static GameObject BuildScene()
    {
        Host.NewScene();
        // One blank sprite serves the player and both decal lists; the other renderers are left
        // with no sprite.
        Sprite blankSprite = new Sprite();

        // The camera sits over the origin, 100 pixels to a unit.
        GameObject camera = new GameObject("Main Camera");
        camera.transform.position = new Vector3(0.0f, 0.0f, -10.0f);
        // An orthographic size is half the view's height: 5.4 units up and down make 10.8 units,
        // or 1080 pixels at 100 to a unit.
        camera.AddComponent<Camera>().orthographicSize = 5.4f;

        GameObject managers = new GameObject("Managers");
        managers.AddComponent<TimeManager>();
        DecalManager decalManager = managers.AddComponent<DecalManager>();
        // Each list holds one entry, so neither is empty.
        decalManager.m_BurnSprites = new List<Sprite> { blankSprite };
        decalManager.m_MeltSprites = new List<Sprite> { blankSprite };
        managers.AddComponent<CursorManager>();
        managers.AddComponent<QuitGame>();

        // Ground with its top at y = 0, a wall to the right, and a low ceiling to the left.
        StaticBox("Ground", new Vector2(0.0f, -5.0f), new Vector2(200.0f, 10.0f));
        // Boxes take a centre and a full size: the ground spans y -10 to 0, the wall spans x 5 to
        // 7 and y 0 to 6, standing on the ground, and the ceiling spans x -5 to -2 and y 0.5 to
        // 1.5.
        StaticBox("Wall", new Vector2(6.0f, 3.0f), new Vector2(2.0f, 6.0f));
        StaticBox("Ceiling", new Vector2(-3.5f, 1.0f), new Vector2(3.0f, 1.0f));

        // Prefabs
        GameObject beam = Prefab("Beam");
        beam.AddComponent<LineRenderer>().positionCount = 2;
        beam.AddComponent<BeamLogic>();

        GameObject portal = Prefab("Portal");
        portal.AddComponent<SpriteRenderer>();

        GameObject phantom = Prefab("Phantom");
        phantom.AddComponent<SpriteRenderer>();
        phantom.AddComponent<PhantomPlayer>();

        GameObject decal = Prefab("Decal");
        decal.AddComponent<SpriteRenderer>();
        decal.AddComponent<DecalLogic>();
        // Resources.Load finds an asset only by this exact path string. The beam, portal and
        // phantom prefabs are handed over through the controller's fields instead.
        Host.AddResource("Prefabs/Decal/DecalBase", decal);

        GameObject tunnelIndicator = Prefab("TunnelIndicator");
        LineRenderer tunnelLine = tunnelIndicator.AddComponent<LineRenderer>();
        tunnelLine.positionCount = 4;
        Gradient tunnelGradient = new Gradient();
        // i / 3.0 puts the keys at 0, 0.33, 0.67 and 1, one white key for each of the line's four
        // points.
        tunnelGradient.colorKeys = Enumerable.Range(0, 4).Select(i => new GradientColorKey(new Color(1.0f, 1.0f, 1.0f), i / 3.0f)).ToArray();
        tunnelLine.colorGradient = tunnelGradient;
        tunnelIndicator.AddComponent<TunnelIndicator>();
        Host.AddResource("Prefabs/Player/Tunneling/TunnelIndicator", tunnelIndicator);

        GameObject tunnelPhantom = Prefab("TunnelPhantom");
        tunnelPhantom.AddComponent<SpriteRenderer>();
        // A trigger, so the stub's physics, rays and overlaps pass over it.
        tunnelPhantom.AddComponent<BoxCollider2D>().isTrigger = true;
        GameObject tunnelPhantomGlow = new GameObject("Glow");
        tunnelPhantomGlow.AddComponent<SpriteRenderer>();
        // Instantiate copies children too, and the glow is kept out of the scene because its root
        // is a prefab.
        tunnelPhantomGlow.transform.parent = tunnelPhantom.transform;
        Host.AddResource("Prefabs/Player/Tunneling/TunnelPhantom", tunnelPhantom);

        Host.AddResource("Prefabs/Player/Melting/MeltGloop", Effect("MeltGloop"));

        // The player, standing on the ground with everything unlocked.
        m_Player = new GameObject("Player");
        // The default box is 1 by 1, so at y = 0.5 its bottom rests on the ground's top.
        m_Player.transform.position = new Vector3(0.0f, 0.5f, 0.0f);
        m_Player.AddComponent<SpriteRenderer>().sprite = blankSprite;
        m_Player.AddComponent<Rigidbody2D>();
        m_Player.AddComponent<BoxCollider2D>();
        m_Player.AddComponent<GamepadVibrator>();
        PlayerController controller = m_Player.AddComponent<PlayerController>();
        controller.m_bHasUnlockedShooting = true;
        controller.m_bHasUnlockedDoubleJump = true;
        controller.m_bHasUnlockedBounce = true;
        controller.m_bHasUnlockedSurfaceMelt = true;
        controller.m_bHasUnlockedTunneling = true;
        controller.m_bHasUnlockedPortals = true;
        controller.m_Beam = beam;
        controller.m_ShootImpactEffect = Effect("ShootImpactEffect");
        controller.m_DoubleJumpEffect = Effect("DoubleJumpEffect");
        controller.m_PortalPrefab = portal;
        controller.m_TeleportEffectPrefab = Effect("TeleportEffect");
        controller.m_TeleportExitEffectPrefab = Effect("TeleportExitEffect");
        controller.m_PhantomPrefab = phantom;
        return m_Player;
    }

    /// <summary>
    /// The constructor registers the object with the host, and MakePrefab then marks it so that
    /// scene searches, frames and Describe's clone count leave it out.
    /// </summary>
    private static GameObject Prefab(string strName)
    {
        return Host.MakePrefab(new GameObject(strName));
    }

    private static GameObject Effect(string strName)
    {
        GameObject effect = Prefab(strName);
        effect.AddComponent<ParticleSystem>();
        return effect;
    }

    /// <summary>
    /// With no Rigidbody2D, the box is a solid obstacle that stops moving bodies.
    /// </summary>
    private static void StaticBox(string strName, Vector2 vecCenter, Vector2 vecSize)
    {
        GameObject box = new GameObject(strName);
        box.transform.position = vecCenter;
        box.AddComponent<BoxCollider2D>().size = vecSize;
    }

    // "FRAMES [INPUT ...]": holds the inputs for that many frames. Throws FormatException on a line it can't read.
    public static void Play(string strLine)
    {
        // Empty entries are dropped, so repeated spaces between tokens are allowed.
        string[] tokens = strLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Zero frames is accepted: the inputs are set and the state is printed without stepping.
        if (tokens.Length == 0 || !int.TryParse(tokens[0], out int iFrames) || iFrames < 0)
        {
            throw new FormatException("a line starts with how many frames to play");
        }

        List<KeyCode> keys = new List<KeyCode>();
        Dictionary<string, object> padValues = new Dictionary<string, object>();
        // Null means the input is not mentioned on this line: the mouse stays where it was and the
        // gamepad is left as it is.
        Vector2? vecMouse = null;
        bool? bPad = null;
        // Every input is read before anything is changed, so that a bad line changes nothing.
        foreach (string strToken in tokens.Skip(1))
        {
            string[] parts = strToken.Split('=');
            if (strToken == "pad" || strToken == "nopad")
            {
                bPad = strToken == "pad";
            }
            else if (parts[0] == "mouse" && parts.Length == 2)
            {
                vecMouse = ReadVector(parts[1]);
            }
            else if (parts.Length == 1 && Enum.TryParse(strToken, out KeyCode key))
            {
                // Enum.TryParse is case-sensitive here and also accepts a bare number, taken as
                // the KeyCode of that value.
                keys.Add(key);
            }
            else if (PadControl(parts[0]) != null && parts.Length <= 2)
            {
                // A control named with no value counts as pressed, so a button named alone gives
                // 1. For a stick the default "1" is not X,Y, so a bare stick name throws.
                string strValue = parts.Length == 2 ? parts[1] : "1";
                // The value is boxed as float or Vector2 according to the control's type, which
                // matches the as-casts below; a stick given 0.5,-1 stores (0.5, -1).
                padValues[parts[0]] = PadControl(parts[0]).PropertyType == typeof(StickControl) ? (object)ReadVector(strValue) : ReadNumber(strValue);
            }
            else
            {
                throw new FormatException("unknown input: " + strToken);
            }
        }

        // This tells whether a gamepad will exist once the line is applied: an explicit pad or
        // nopad wins, otherwise the current state holds. So "10 nopad" followed by a gamepad
        // control is refused even while a gamepad is attached.
        bool bPadAfter = bPad ?? Gamepad.current != null;
        if (padValues.Count > 0 && !bPadAfter)
        {
            throw new FormatException("gamepad input with no gamepad: say pad first");
        }

        if (bPad == true && Gamepad.current == null)
        {
            InputSystem.AddDevice<Gamepad>();
        }
        if (bPad == false && Gamepad.current != null)
        {
            InputSystem.RemoveDevice(Gamepad.current);
        }
        if (Gamepad.current != null)
        {
            // Every control is set on every line, so one that is not named goes back to 0 or (0,
            // 0). Gamepad input therefore lasts only as long as the line that names it.
            foreach (PropertyInfo property in typeof(Gamepad).GetProperties())
            {
                object value = property.GetValue(Gamepad.current);
                padValues.TryGetValue(property.Name, out object newValue);
                if (value is ButtonControl button)
                {
                    Host.SetControl(button, newValue as float? ?? 0.0f);
                }
                else if (value is StickControl stick)
                {
                    Host.SetControl(stick, newValue as Vector2? ?? new Vector2(0.0f, 0.0f));
                }
            }
        }
        // Unlike keys and gamepad controls, the mouse keeps its last position when a line leaves
        // it out.
        if (vecMouse.HasValue)
        {
            Host.SetMousePosition(vecMouse.Value);
        }
        // The held set replaces the last one but reaches Input only at the next Step. So "5 Space"
        // then "5 Space" gives one key-down in all, while "5 Space", "1", "5 Space" gives two.
        Host.HoldKeys(keys);

        // Stops early once a script calls Application.Quit, leaving the rest of the frames
        // unplayed.
        for (int i = 0; i < iFrames && !Host.QuitRequested; ++i)
        {
            Host.Step();
        }
    }

    /// <summary>
    /// Only public properties of Gamepad whose type is an InputControl count as controls; the
    /// lookup is case-sensitive, and any other name gives null.
    /// </summary>
    private static PropertyInfo PadControl(string strName)
    {
        PropertyInfo property = typeof(Gamepad).GetProperty(strName);
        return property != null && typeof(InputControl).IsAssignableFrom(property.PropertyType) ? property : null;
    }

    private static float ReadNumber(string strValue)
    {
        // With invariant culture and NumberStyles.Float, "0.5" and "1e-2" read the same on any
        // machine, but a thousands separator is refused.
        if (!float.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out float flValue))
        {
            throw new FormatException("not a number: " + strValue);
        }
        return flValue;
    }

    private static Vector2 ReadVector(string strValue)
    {
        // Exactly one comma is allowed: "0.5,-1" works, while "0.5" or "1,2,3" throws.
        string[] parts = strValue.Split(',');
        if (parts.Length != 2)
        {
            throw new FormatException("not X,Y: " + strValue);
        }
        return new Vector2(ReadNumber(parts[0]), ReadNumber(parts[1]));
    }

    // One line of what a player would see.
    public static string Describe()
    {
        Transform player = m_Player.transform;
        SpriteRenderer sprite = m_Player.GetComponent<SpriteRenderer>();
        Gamepad gamepad = Gamepad.current;
        // Only instantiated roots carry "(Clone)", so each group counts the live copies of one
        // prefab and leaves their children out. For example, two decals and a portal give Decal:2
        // and Portal:1.
        string strObjects = string.Join(" ", UnityEngine.Object.FindObjectsOfType<GameObject>()
            .Where(obj => obj.name.EndsWith("(Clone)"))
            .GroupBy(obj => obj.name.Replace("(Clone)", ""))
            .Select(group => group.Key + ":" + group.Count()));

        string strMotors = gamepad == null ? "none" : $"({gamepad.lowFrequencyMotorSpeed:F2}, {gamepad.highFrequencyMotorSpeed:F2})";
        // Casting to Vector2 drops z, and rot shows only the z angle, in whole degrees.
        return $"t={Time.time:F2} pos={(Vector2)player.position} vel={m_Player.GetComponent<Rigidbody2D>().velocity} " +
            $"scale={(Vector2)player.localScale} rot={player.eulerAngles.z:F0} colour={sprite.color} {(sprite.enabled ? "shown" : "hidden")} " +
            $"timeScale={Time.timeScale:F2} motors={strMotors} cursor={(Cursor.visible ? "shown" : "hidden")} objects=[{strObjects}]";
    }

    private static void Main()
    {
        // Invariant culture makes printed numbers use a decimal point whatever the machine's
        // locale, matching how ReadNumber parses them.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        BuildScene();
        string strLine;
        while (!Host.QuitRequested && (strLine = Console.ReadLine()) != null)
        {
            // A blank line is skipped and prints nothing.
            if (strLine.Trim().Length == 0)
            {
                continue;
            }
            try
            {
                // Only FormatException is caught; anything else thrown from here ends the program.
                Play(strLine);
            }
            catch (FormatException error)
            {
                Console.Error.WriteLine("skipped \"" + strLine + "\": " + error.Message);
                // No state line is printed for a skipped line, and the scene stays as the previous
                // line left it.
                continue;
            }
            Console.WriteLine(Describe());
        }
    }
}
