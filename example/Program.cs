// Does the engine's part: builds the scene Unity would load, with Init on it, runs the first frame
// and then plays the commands read from standard input. `--no-camera` leaves the "Main Camera" out.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Load(!args.Contains("--no-camera"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    public static void Load(bool camera)
    {
        if (camera)
        {
            new GameObject("Main Camera").AddComponent<Camera>();
        }
        new GameObject("Game").AddComponent<Init>();
        Player.Frame(0f);
    }

    public static void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "down": Input.KeyDown(Enum.Parse<KeyCode>(words[1])); break;
            case "up": Input.KeyUp(Enum.Parse<KeyCode>(words[1])); break;
            case "click": Input.MouseDown(new Vector3(Number(words[1]), Number(words[2]))); break;
            case "release": Input.MouseUp(); break;
            case "touch": Input.SetTouch(new Vector2(Number(words[1]), Number(words[2])), TouchPhase.Began); break;
            case "lift": Input.SetTouch(new Vector2(), TouchPhase.Ended); break;
            case "cancel": Input.SetTouch(new Vector2(), TouchPhase.Canceled); break;
            case "wait": Wait(Number(words[1])); break;
            case "show": Show(); break;
        }
    }

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    // About 60 frames a second of real time, each with its real length.
    private static void Wait(float seconds)
    {
        var clock = Stopwatch.StartNew();
        var last = TimeSpan.Zero;
        do
        {
            var now = clock.Elapsed;
            Player.Frame((float)(now - last).TotalSeconds);
            last = now;
            Thread.Sleep(16);
        }
        while (clock.Elapsed.TotalSeconds < seconds);
    }

    // The 20 × 37 grid, each object at its nearest cell, then every other sprite in view.
    private static void Show()
    {
        var grid = Enumerable.Range(0, 37).Select(_ => new StringBuilder(new string('.', 20))).ToArray();
        var marks = new[] { ("block", '#'), ("purple", 'p'), ("red", 'r'), ("black", 'B'), ("black_red", 'X') };
        var others = Player.Scene.Where(go => go.GetComponent<SpriteRenderer>() != null).ToList();
        foreach (var (prefix, mark) in marks)
        {
            foreach (var go in Player.Scene.Where(go => go.name == prefix || go.name.StartsWith(prefix) && char.IsDigit(go.name[prefix.Length])))
            {
                var p = go.transform.position;
                int row = (int)Math.Floor((4.2 - p.y) / 0.25 + 0.5), column = (int)Math.Floor((p.x + 2.375) / 0.25 + 0.5);
                if (row >= 0 && row < 37 && column >= 0 && column < 20)
                {
                    grid[row][column] = mark;
                }
                others.Remove(go);
            }
        }
        foreach (var row in grid)
        {
            Console.WriteLine(row);
        }
        // The camera that Init sets up sees 5.625 × 10 units around the origin.
        foreach (var go in others.Where(go => Math.Abs(go.transform.position.x) <= 2.8125 && Math.Abs(go.transform.position.y) <= 5))
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1:0.###} {2:0.###}", go.name, go.transform.position.x, go.transform.position.y));
        }
    }
}
