/*
 * Runs the game's behaviour tests under xunit. Tests that need only standard input and output hand
 * a command script to example.dll through Exec. The others call Fresh first, which relaunches
 * tests.dll with the test's name and any theory argument; Main there sets child and invokes that
 * same method, whose body then goes on past Fresh. A failed assert in the child ends it with a
 * nonzero exit code, which Exec turns into a failure in the xunit process carrying both output
 * streams. Inside a child, the helpers drive the game through Program.Run, read positions with
 * GameObject.Find and move objects directly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

/// <summary>
/// Init keeps its game in static fields, as Unity reloads them for each play, so every test plays a
/// fresh game in a process of its own: the example fed a command script, or this assembly running
/// the test's own body, which drives the example's Load and Run and places objects as an editor would.
/// </summary>
public class Jobs
{
    /// <summary>
    /// False in the xunit process; only Main sets it.
    /// </summary>
    private static bool child;

    private static void Main(string[] args)
    {
        child = true;
        // args[0] names the test method and the rest are its string arguments. DoNotWrapExceptions
        // lets an assert's own exception escape, so the process fails with that message rather
        // than with a TargetInvocationException.
        typeof(Jobs).GetMethod(args[0]).Invoke(new Jobs(), BindingFlags.DoNotWrapExceptions, null, args.Skip(1).ToArray<object>(), null);
    }

    #region process
    private static string Exec(string dll, string input, params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, dll));
        args.ToList().ForEach(start.ArgumentList.Add);
        using (var process = Process.Start(start))
        {
            process.StandardInput.Write(input);
            // Closing standard input after the script makes the example's ReadLine return null, so
            // its Main ends.
            process.StandardInput.Close();
            // Standard error is drained in the background while standard output is read to its
            // end, so a child that fills either pipe cannot stall.
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, output + error.Result);
            return output;
        }
    }

    // In xunit's process: runs the calling test in a child and returns true once it has passed there.
    private static bool Fresh(string arg = null, [CallerMemberName] string test = null)
    {
        if (!child)
        {
            Exec("tests.dll", "", arg == null ? new[] { test } : new[] { test, arg });
        }
        // A child gets false, so the test body continues and plays the game there.
        return !child;
    }
    #endregion

    #region play
    /// <summary>
    /// These are screen pixels on the stub camera's 540 × 960 screen at 96 px a unit: 366 931 lands
    /// (366 − 270) / 96 = 1 unit right of the camera and (931 − 480) / 96 ≈ 4.7 above it.
    /// </summary>
    private const string ClickRefr = "click 366 931", ClickBackspace = "click 78 931", ClickQuestion = "click 222 931";
    private const string MainPage = "OpenURL https://games-portal.example/GP/GamePortal/index.html";
    private const string AboutPage = "OpenURL https://games-portal.example/Pg/Index/PgF-PgFGP_XonixAbout-GP";

    private static void Run(params string[] lines)
    {
        foreach (var line in lines)
        {
            // This is the same parser as the example's standard input, so wait plays real-time
            // frames here too.
            Program.Run(line);
        }
    }

    // One cell: the key is held for 0.1 s, less than the marker's 160 ms between steps.
    private static void Step(string key)
    {
        Run("down " + key, "wait 0.1", "up " + key, "wait 0.1");
    }

    private static Vector3 Pos(string name) => GameObject.Find(name).transform.position;

    /// <summary>
    /// The object's own z is kept, so Raycast's choice of the nearest collider does not change.
    /// </summary>
    private static void Place(string name, Vector3 pos) => GameObject.Find(name).transform.position = new Vector3(pos.x, pos.y, Pos(name).z);

    private static void At(string name, float x, float y)
    {
        // The 0.01 units of slack are a twenty-fifth of a 0.25-unit cell.
        Assert.True(Math.Abs(Pos(name).x - x) < 0.01 && Math.Abs(Pos(name).y - y) < 0.01, $"{name} at {Pos(name).x} {Pos(name).y}, not {x} {y}");
    }

    /// <summary>
    /// Hidden objects sit parked at x = 100, so anything left of x = 50 is on screen; a name that
    /// is not found counts as hidden.
    /// </summary>
    private static bool Shown(string name) => (GameObject.Find(name)?.transform.position.x ?? 100) < 50;

    private static int Blocks() => Player.Scene.Count(go => go.name.StartsWith("block") && Shown(go.name));

    /// <summary>
    /// This covers names starting with red or purple, plus the marker itself, in scene order; two
    /// equal strings mean none of them moved.
    /// </summary>
    private static string Snapshot() => string.Join(" ", Player.Scene.Where(go => go.name.StartsWith("red") || go.name.StartsWith("purple") || go.name == "black").Select(go => go.transform.position.x + "," + go.transform.position.y));

    private static void AssertFrozen()
    {
        var frozen = Snapshot();
        Run("wait 0.3");
        Assert.Equal(frozen, Snapshot());
    }

    // How far each ball moves along x in a frame of 0.01 s.
    private static float[] StepX(string[] balls)
    {
        // A single direct frame of exactly 0.01 s, unlike Wait's measured frames, lets two results
        // be compared as speeds.
        var before = balls.Select(Pos).ToArray();
        Player.Frame(0.01f);
        return balls.Select((name, i) => Math.Abs(Pos(name).x - before[i].x)).ToArray();
    }

    // The arrows that lead from the marker's corner along its row into the field, down or up its column, and back.
    private static (string along, string inward, string back) Directions()
    {
        // The marker starts on a corner; at (−2.375, 4.2), the top left, this gives RightArrow,
        // DownArrow and LeftArrow.
        var black = Pos("black");
        return black.x < 0 ? ("RightArrow", black.y > 0 ? "DownArrow" : "UpArrow", "LeftArrow") : ("LeftArrow", black.y > 0 ? "DownArrow" : "UpArrow", "RightArrow");
    }

    /// <summary>
    /// Only ever given DownArrow or UpArrow.
    /// </summary>
    private static string Opposite(string key) => key == "DownArrow" ? "UpArrow" : "DownArrow";

    // Starts a game; the first step comes 160 ms after the game's own start at the earliest.
    private static void Play()
    {
        // Load makes the camera and Init and runs one frame of length 0.
        Program.Load(true);
        Run("wait 0.2");
    }

    // Starts a game, then lays one open trail block two cells along a wall and two into the field.
    private static Vector3 OpenTrail()
    {
        // The wall is two cells thick, so the two steps along stay on it. The first inward step
        // lands on the wall's inner row, and only the second enters the field, where the block is
        // laid.
        Play();
        var (along, inward, _) = Directions();
        Step(along);
        Step(along);
        Step(inward);
        Step(inward);
        Assert.False(Shown("black_red"));
        return Pos("black");
    }
    #endregion

    [Fact]
    public void StartBuildsTheFieldAndTheFirstFrameLaunchesTheEnemies()
    {
        // show prints 37 grid rows, then one line per other sprite in view as name, x and y; the
        // first line without a space is the next grid's first row.
        var output = Exec("example.dll", "show\nwait 0.5\nshow\n").Split('\n', StringSplitOptions.RemoveEmptyEntries);
        var field = output.Take(37).ToArray();
        var others = output.Skip(37).TakeWhile(line => line.Contains(' ')).Select(line => line.Split(' ')[0]);
        var later = output.Skip(37 + others.Count()).Take(37).ToArray();
        for (int row = 0; row < 37; row++)
        {
            for (int column = 0; column < 20; column++)
            {
                // The walls are two cells thick: rows 0–1 and 35–36, columns 0–1 and 18–19.
                var wall = row < 2 || row > 34 || column < 2 || column > 17;
                var corner = (row == 0 || row == 36) && (column == 0 || column == 19);
                var purple = row == 17 && (column == 1 || column == 19);
                // Show writes its marks in the order block, purple, red, black, black_red, so a
                // ball or the marker over a wall shows its own letter. The red cell, row 17 column
                // 10, is at x = 10 × 0.25 − 2.375 = 0.125, y = 4.2 − 17 × 0.25 = −0.05.
                Assert.Contains(field[row][column], wall ? (corner ? "#B" : purple ? "#p" : "#") : row == 17 && column == 10 ? "r" : ".");
            }
        }
        Assert.Equal(1, string.Concat(field).Count(c => c == 'B'));
        Assert.Contains('p', string.Concat(field));
        Assert.Equal(new[] { "backspace", "question", "refr", "ver2", "ver1", "ver0", "pikoUp1off", "pikoUp2off", "pikoDown1off", "pikoDown2off",
            "pikoRight1off", "pikoRight2off", "pikoLeft1off", "pikoLeft2off", "panel" }, others);
        Assert.Equal('.', later[17][10]);
        // At least four of the five red balls must show, as two may round to the same cell.
        Assert.True(string.Concat(later).Count(c => c == 'r') >= 4);
    }

    [Fact]
    public void StartWithoutACameraReportsInsteadOfHalting()
    {
        var output = Exec("example.dll", "wait 0.1\nshow\n", "--no-camera");
        // With no camera, both error reports are up at their place, (0, −0.3), printed in Show's
        // 0.### form.
        Assert.Contains("repStart 0 -0.3\n", output);
        Assert.Contains("repUpdate 0 -0.3\n", output);
    }

    [Fact]
    public void ArrowKeysMoveTheMarkerAndLayATrailThatAWallCloses()
    {
        if (Fresh()) return;
        Play();
        var start = Pos("black");
        var (along, inward, back) = Directions();
        var walls = Blocks();
        Step(along);
        Step(along);
        Step(inward);
        Assert.False(Shown("pikoUp1off"));
        Assert.Equal(walls, Blocks());
        Step(inward);
        var trail = Pos("black");
        // Two cells of 0.25 units each way from the corner.
        Assert.Equal(0.5f, Math.Abs(trail.x - start.x), 3);
        Assert.Equal(0.5f, Math.Abs(trail.y - start.y), 3);
        Assert.Equal(walls + 1, Blocks());
        At(Player.Scene.Last(go => go.name.StartsWith("block")).name, trail.x, trail.y);
        // Stepping back onto the wall closes the trail, so stepping along onto its cell again is
        // no loss and adds no block.
        Step(back);
        Step(along);
        At("black", trail.x, trail.y);
        Assert.Equal(walls + 1, Blocks());
        Assert.False(Shown("black_red"));
    }

    [Fact]
    public void ThePadSteersByMouseOrTouchAndStopsOnRelease()
    {
        if (Fresh()) return;
        Play();
        var start = Pos("black");
        var (along, inward, _) = Directions();
        // The outer left column at the pad's height is no arrow's zone.
        Run("click 49 216", "wait 0.1");
        Assert.False(Shown("pikoLeft1on"));
        At("black", start.x, start.y);
        Run("release", "wait 0.1");
        var arrow = along.Replace("Arrow", "");
        // At the pad's height, 414 and 126 pixels are 1.5 units right and left of the camera's
        // centre.
        Run(along == "RightArrow" ? "click 414 216" : "click 126 216", "wait 0.1");
        Assert.True(Shown($"piko{arrow}1on") && !Shown($"piko{arrow}1off"));
        Assert.Equal(1, new[] { "Up", "Down", "Right", "Left" }.Count(a => Shown($"piko{a}1on")));
        Run("release", "wait 0.3");
        Assert.True(new[] { "Up", "Down", "Right", "Left" }.All(a => !Shown($"piko{a}1on") && Shown($"piko{a}1off")));
        // Held from click to release, the arrow moved the marker exactly one cell.
        At("black", start.x + (along == "RightArrow" ? 0.25f : -0.25f), start.y);
        Run("down UpArrow", "up UpArrow", "wait 0.1");
        Assert.False(Shown("pikoUp1off"));
        // 96 px is 4 units below the camera's centre and 360 px is 1.25 units below; the lower
        // point is taken when inward is down.
        var zone = inward == "DownArrow" ? "touch 270 96" : "touch 270 360";
        Run(zone, "wait 0.3");
        Assert.True(Shown("pikoUp1off"));
        foreach (var end in new[] { "cancel", "lift" })
        {
            var stopped = Pos("black");
            // The stub keeps a touch for one frame only, so the one cell moved here requires the
            // game itself to hold the began touch until cancel or lift arrives.
            Run(zone, "wait 0.1", end, "wait 0.3");
            At("black", stopped.x, stopped.y + (inward == "UpArrow" ? 0.25f : -0.25f));
            Assert.False(Shown("pikoUp1on") || Shown("pikoDown1on"));
        }
    }

    [Fact]
    public void RedBallsBounceOffTheWallsAndPurpleBallsRunAlongThem()
    {
        if (Fresh()) return;
        Program.Load(true);
        var reds = Enumerable.Range(0, 5).Select(i => "red" + i).ToArray();
        var purples = Enumerable.Range(0, 3).Select(i => "purple" + i).ToArray();
        var last = reds.Select(Pos).ToArray();
        var startY = purples.Select(name => Pos(name).y).ToArray();
        var direction = new int[5];
        var turned = new bool[5];
        // 60 waits of 0.05 s give about three seconds of frames.
        for (int frame = 0; frame < 60; frame++)
        {
            Run("wait 0.05");
            for (int i = 0; i < 5; i++)
            {
                var now = Pos(reds[i]);
                // These are the inner field's outer edges: column 2 starts at −2.125 and row 34
                // ends at −4.55.
                Assert.InRange(now.x, -2.125f, 2.125f);
                Assert.InRange(now.y, -4.55f, 3.95f);
                var sign = Math.Sign(now.x - last[i].x);
                // A sign of x motion opposite to the last nonzero one marks a bounce.
                turned[i] |= sign * direction[i] < 0;
                direction[i] = sign == 0 ? direction[i] : sign;
                last[i] = now;
            }
            // Purple centres on wall columns 0–1 or 18–19 have an |x| of 2.375 or 2.125.
            Assert.All(purples, name => Assert.InRange(Math.Abs(Pos(name).x), 1.99f, 2.51f));
        }
        Assert.All(turned, Assert.True);
        // Each purple ball must move more than two cells along y.
        Assert.All(purples.Select((name, i) => Math.Abs(Pos(name).y - startY[i])), moved => Assert.True(moved > 0.5f));
    }

    [Theory]
    [InlineData("own trail")]
    [InlineData("red")]
    [InlineData("purple")]
    public void LosingShowsTheLossMarkerOnTheMarkerAndFreezesTheField(string how)
    {
        // The child receives how as its argument.
        if (Fresh(how)) return;
        var trail = OpenTrail();
        var (_, inward, _) = Directions();
        if (how == "own trail")
        {
            Step(inward);
            // Into the field and straight back onto the marker's own open trail cell.
            Step(Opposite(inward));
        }
        else
        {
            // red0 or purple0 is dropped onto the open trail block.
            Place(how + "0", trail);
        }
        Run("wait 0.1");
        At("black_red", Pos("black").x, Pos("black").y);
        AssertFrozen();
    }

    [Fact]
    public void TrappedRedBallsSpeedTheOthersUpAndFiveTrappedWin()
    {
        if (Fresh()) return;
        Program.Load(true);
        // Parked off screen, so that no purple ball reaches the marker in the 8 s this takes.
        foreach (var purple in new[] { "purple0", "purple1", "purple2" })
        {
            Place(purple, new Vector3(100, 10));
        }
        var reds = new[] { "red1", "red2", "red3", "red4" };
        // Per-frame x steps before any ball is trapped, as the baseline.
        var step = StepX(reds);
        // Inside the left wall, cut off from every other red ball.
        Place("red0", new Vector3(-2.375f, 3.7f));
        Run("wait 4.3");
        var faster = StepX(reds);
        // Only balls with an x step in both samples are compared, which also keeps a zero out of
        // the divisor.
        var moved = Enumerable.Range(0, 4).Where(i => step[i] > 0 && faster[i] > 0).ToArray();
        Assert.NotEmpty(moved);
        // One trapped ball makes the others 20 % faster, to two decimals.
        Assert.All(moved, i => Assert.Equal(1.2, faster[i] / step[i], 2));
        Assert.False(Shown("win"));
        for (int i = 0; i < 4; i++)
        {
            // The other four go on the same wall column at rows 4, 6, 8 and 10: y = 3.2 − 0.5 i
            // gives row (4.2 − y) / 0.25 = 4 + 2 i.
            Place(reds[i], new Vector3(-2.375f, 3.2f - 0.5f * i));
        }
        Run("wait 4.2");
        // The win plate sits at its report place.
        At("win", 0f, -0.3f);
        AssertFrozen();
    }

    [Fact]
    public void RefrRestartsTheGame()
    {
        if (Fresh()) return;
        var output = new StringWriter();
        // Application.OpenURL prints to the console, so each portal page opened lands in this
        // writer.
        Console.SetOut(output);
        var trail = OpenTrail();
        Place("purple0", trail);
        Run("wait 0.1");
        Assert.True(Shown("black_red"));
        Run(ClickRefr, "wait 0.1", ClickBackspace, "wait 0.1");
        // Once clicked, the refr button is shrunk to 1.9 / 1.3, and a backspace click this soon
        // opens no page.
        Assert.Equal(1.9f / 1.3f, GameObject.Find("refr").transform.localScale.x, 3);
        Assert.Equal("", output.ToString());
        Assert.False(Shown("black_red"));
        var black = Pos("black");
        // Back at a corner: column 0 or 19, row 0 (y = 4.2) or row 36 (y = −4.8).
        Assert.True(Math.Abs(black.x) == 2.375f && (black.y == 4.2f || black.y == -4.8f));
        Assert.Equal(228, Blocks());
        var launched = Snapshot();
        // Every red ball is back within half a unit of the centre.
        Assert.All(new[] { "red0", "red1", "red2", "red3", "red4" }, name => Assert.True(Math.Abs(Pos(name).x) < 0.5 && Math.Abs(Pos(name).y) < 0.5));
        // After 0.2 s the button is back to scale 1.9 and backspace opens the main page; by then
        // the balls have moved since the restart.
        Run("wait 0.2", ClickBackspace, "wait 0.1");
        Assert.Equal(1.9f, GameObject.Find("refr").transform.localScale.x);
        Assert.Equal(MainPage + "\n", output.ToString());
        Assert.NotEqual(launched, Snapshot());
    }

    [Fact]
    public void ButtonsAndKeysOpenThePortalPages()
    {
        // The buttons, then the Backspace and Question keys, each open their page once, in that
        // order.
        var output = Exec("example.dll", $"{ClickBackspace}\nwait 0.4\n{ClickQuestion}\nwait 0.4\ndown Backspace\nwait 0.1\ndown Question\nwait 0.1\n");
        Assert.Equal($"{MainPage}\n{AboutPage}\n{MainPage}\n{AboutPage}\n", output);
    }

    [Theory]
    [InlineData("Escape")]
    [InlineData("Q")]
    public void EscapeOrQEndsTheGame(string key)
    {
        // The key quits with exit code 0 before show runs, so nothing is printed.
        Assert.Equal("", Exec("example.dll", $"down {key}\nwait 0.1\nshow\n"));
    }
}
