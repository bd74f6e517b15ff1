/*
 * Drives the game from the menu into the hub and checks the hub's texts, its countdown, the door
 * into Level_1, the two camera controllers, cursor locking and the route gizmos of Level_1. Each
 * hub test starts with OpenHub, which clicks Play and requires the hub to be active with a locked
 * cursor, so that later mouse moves can turn the cameras. Expected rotations are derived from the
 * mouse deltas and the per-unit rates, and Near compares them within a tenth of a degree.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using Xunit;

public class HubTests : GameTest
{
    static string Text(string name) => Find<TextMeshProUGUI>(name).text;
    static Transform T(string name) => Find<Transform>(name);

    /// <summary>
    /// Compares by the angle between the two rotations, so equal orientations written as different
    /// Euler triples or quaternion signs still pass.
    /// </summary>
    static void Near(Quaternion expected, Quaternion actual) =>
        Assert.True(Quaternion.Angle(expected, actual) < 0.1f, $"{actual.eulerAngles} is not {expected.eulerAngles}");

    static void OpenHub()
    {
        Run("click Play", "wait 0.1");
        Assert.Equal("Hub", Active);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    /// <summary>
    /// Parses the French countdown label into a TimeSpan. "3 jours, 4 heures, 5 minutes, 6
    /// secondes" gives 3.04:05:06. A label that doesn't match the whole pattern fails the test,
    /// with the label as the message.
    /// </summary>
    static TimeSpan Countdown(string text)
    {
        Match m = Regex.Match(text, @"^(\d+) jours, (\d+) heures, (\d+) minutes, (\d+) secondes$");
        Assert.True(m.Success, text);
        int N(int i) => int.Parse(m.Groups[i].Value);
        return new TimeSpan(N(1), N(2), N(3), N(4));
    }

    [Fact]
    public void PlayOpensTheHubWithItsTextsAndTheDoorOpensItsLevel()
    {
        OpenHub();
        Assert.Equal("Level_1", Text("LevelName"));
        Assert.Equal("Nobody", Text("BestPlayer"));
        Assert.Equal("0s", Text("BestTime"));
        Assert.Equal("Season_1", Text("Season"));
        Assert.Equal("Level_1", Text("LevelText"));

        TimeSpan before = Countdown(Text("Countdown"));
        Run("wait 1.1");
        TimeSpan after = Countdown(Text("Countdown"));
        // The label counts down, so 1.1 s of play must lower it by 0.5 to 2 seconds. The range
        // leaves room for frame timing and whole-second display.
        Assert.InRange((before - after).TotalSeconds, 0.5, 2);
        // The remaining time must equal a fixed target date minus the current clock, within -0.5
        // to 1.5 s.
        Assert.InRange((new DateTime(2027, 9, 1) - DateTime.Now - after).TotalSeconds, -0.5, 1.5);

        // Walking forward from the hub spawn reaches the door, which loads Level_1, and exactly
        // one player must exist there.
        Run("press w");
        WaitFor(() => Active == "Level_1");
        Run("release w", "wait 0.06");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<PlayerStateManager>());
        Assert.Equal("Level_1", Active);
    }

    [Fact]
    public void CamerasTurnWithTheMouseFollowTheBodyAndKeepTheHeadingAcrossTheConstraint()
    {
        OpenHub();
        Transform rig = T("CameraRig"), cam = T("RigCamera"), orientation = T("RigOrientation"), look = T("Look"), body = T("Body");
        CameraController controller = cam.GetComponent<CameraController>();

        // CameraController: 0.02 degree a unit; LookWithMouse: 1 degree for 15 units.
        Run("mouse 150 -50", "wait 0.04");
        // Worked through: 150 units give the rig 3 degrees of yaw and 50 give 1 of pitch. Body
        // turns 150/15 = 10 and Look pitches 50/15 = 10/3. A negative mouse y gives positive
        // pitch.
        Near(Quaternion.Euler(1, 3, 0), rig.rotation);
        Near(Quaternion.Euler(0, 3, 0), orientation.rotation);
        Near(Quaternion.Euler(10 / 3f, 0, 0), look.localRotation);
        Near(Quaternion.Euler(0, 10, 0), body.rotation);

        // The rig follows Body's position 1.5 higher, so (2, 1, 3) gives (2, 2.5, 3).
        body.position = new Vector3(2, 1, 3);
        Run("wait 0.04");
        Assert.Equal(new Vector3(2, 2.5f, 3), rig.position);

        // While constrained, the mouse turns only the camera locally: 100 and -50 give Euler(1, 2,
        // 0), and the rig keeps its earlier (1, 3, 0).
        controller.ChangeConstraint(true);
        Run("mouse 100 -50", "wait 0.04");
        Near(Quaternion.Euler(1, 2, 0), cam.localRotation);
        Near(Quaternion.Euler(1, 3, 0), rig.rotation);
        // RigOrientation is Body's child: LookWithMouse's turn of Body (20/3) carries it.
        float heading = 3 + 20 / 3f;
        Near(Quaternion.Euler(0, heading, 0), orientation.rotation);

        // Releasing the constraint zeroes the camera's local turn at once. On the next frame the
        // rig takes the orientation's heading with no pitch, so the heading gained while
        // constrained is kept.
        controller.ChangeConstraint(false);
        Near(Quaternion.identity, cam.localRotation);
        Run("wait 0.04");
        Near(Quaternion.Euler(0, heading, 0), rig.rotation);
        // 100 more units add 2 degrees of yaw to both the rig and the orientation.
        Run("mouse 100 0", "wait 0.04");
        Near(Quaternion.Euler(0, heading + 2, 0), rig.rotation);
        Near(Quaternion.Euler(0, heading + 2, 0), orientation.rotation);
    }

    [Fact]
    public void PitchStopsAtStraightUpOrDown()
    {
        OpenHub();
        Transform rig = T("CameraRig"), look = T("Look");
        // 6000 units would mean 120 degrees of rig pitch and 400 of Look pitch, and both stop at
        // 90.
        Run("mouse 0 -6000", "wait 0.04");
        Near(Quaternion.Euler(90, 0, 0), rig.rotation);
        Near(Quaternion.Euler(90, 0, 0), look.localRotation);
        // The kept angle is clamped too: turning back starts from 90.
        Run("mouse 0 1500", "wait 0.04");
        // 1500 units bring the rig down by 30, to 60, and Look down by 100, from 90 to -10.
        Near(Quaternion.Euler(60, 0, 0), rig.rotation);
        Near(Quaternion.Euler(-10, 0, 0), look.localRotation);
    }

    [Fact]
    public void LookWithMouseTurnsOnlyWhileTheCursorIsLocked()
    {
        OpenHub();
        // The rig alone: the player's own Escape (pause) would also free the cursor.
        UnityEngine.Object.FindObjectOfType<PlayerStateManager>().gameObject.SetActive(false);
        Transform look = T("Look"), body = T("Body");

        // Escape frees and shows the cursor, after which mouse moves leave Look and Body unturned.
        Run("tap escape", "mouse 150 -150", "wait 0.04");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        Near(Quaternion.identity, look.localRotation);
        Near(Quaternion.identity, body.rotation);

        // A left click locks and hides the cursor again, and 150, -150 then turn Look and Body by
        // 10 degrees each.
        Run("tap leftButton");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        Run("mouse 150 -150", "wait 0.04");
        Near(Quaternion.Euler(10, 0, 0), look.localRotation);
        Near(Quaternion.Euler(0, 10, 0), body.rotation);

        // Escape and a click in one frame: the click wins.
        Run("press escape", "press rightButton", "wait 0.02", "release escape", "release rightButton");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void GizmosDrawTheRouteCurveAndItsHandles()
    {
        // Each sphere line carries a point in parentheses, parsed with the invariant culture, and
        // must end with its radius 0.25.
        Load("Level_1");
        string[] drawn = Run("gizmos").Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Vector3[] p = { new Vector3(0, 1, 0), new Vector3(4, 3, 10), new Vector3(-4, 3, 20), new Vector3(0, 1, 30) };
        Vector3[] spheres = drawn.Where(l => l.StartsWith("sphere")).Select(l =>
        {
            float[] v = l.Split('(', ')')[1].Split(", ").Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            Assert.EndsWith(" r 0.25", l);
            return new Vector3(v[0], v[1], v[2]);
        }).ToArray();
        // Sphere i must lie on the cubic Bezier through P0..P3 at t = i/20. For i = 10, t = 0.5
        // gives 0.125 P0 + 0.375 P1 + 0.375 P2 + 0.125 P3 = (0, 2.5, 15).
        for (int i = 0; i < spheres.Length; i++)
        {
            float t = i / 20f, u = 1 - t;
            Vector3 onCurve = u * u * u * p[0] + 3 * u * u * t * p[1] + 3 * u * t * t * p[2] + t * t * t * p[3];
            Assert.True((spheres[i] - onCurve).magnitude < 0.02f, $"sphere {i}: {spheres[i]} is not {onCurve}");
        }
        // The only lines drawn are the two handles, P0 to P1 and P2 to P3, in Vector3's own string
        // form.
        Assert.Equal(new[] { $"line {p[0]} {p[1]}", $"line {p[2]} {p[3]}" }, drawn.Where(l => l.StartsWith("line")));
        // A sphere every 0.05 of t from P0; the float loop stops at 0.95 or 1.
        Assert.InRange(spheres.Length, 20, 21);
    }
}
