// Plays the engine's part: builds the scene, runs frames from typed keys and prints the screen.
// A line is tokens run in order: KEY presses it for one frame, KEY*S holds it S seconds, S waits S seconds.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Build only wires objects; the frame after it calls each script's Start, so the first print shows
// the launched state.
var scene = Scene.Build();
Engine.Frame();
PrintScreen();
string line;
while ((line = Console.ReadLine()) != null)
{
    foreach (var token in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
    {
        var keys = new KeyCode[0];
        string wait = token;
        // A token that starts with a digit is a bare wait: no key is held, and the whole token is
        // the seconds, as in "1".
        if (!char.IsDigit(token[0]))
        {
            var parts = token.Split('*');
            // IsDefined rejects values that TryParse accepts but that name no key, such as "-1".
            if (!Enum.TryParse(parts[0], out KeyCode key) || !Enum.IsDefined(key))
            {
                Console.WriteLine($"unknown key: {parts[0]}");
                continue;
            }
            keys = new[] { key };
            // A key with no time gets "0", which the frame count below lifts to one frame.
            wait = parts.Length > 1 ? parts[1] : "0";
        }
        if (!float.TryParse(wait, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            Console.WriteLine($"unknown time: {wait}");
            continue;
        }
        // Frames are the seconds over 1/60, rounded, with at least one: "A*0.5" holds A for 30
        // frames.
        for (int frame = 0; frame < Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime)); frame++)
            Engine.Frame(keys);
        // A pressed or held key is let go before the next token.
        if (keys.Length > 0)
            Engine.Frame();
    }
    // The screen is printed once per input line, after all of its tokens.
    PrintScreen();
}
// The end of input ends the program here and writes the prefs; Application.Quit instead exits from
// inside Engine.Frame.
Engine.Quit();

void PrintScreen()
{
    var menu = scene.Menu;
    bool menuShown = menu.GetComponent<Canvas>().enabled;
    Console.WriteLine($"screen {Screen.width}x{Screen.height} | title {(menu.Title.enabled ? "shown" : "hidden")} | menu {(menuShown ? "shown" : "hidden")}");
    var pointer = menu.transform.Cast<Transform>().First(t => t.name == "Pointer");
    foreach (Transform panel in menu.transform)
    {
        // Only the panel at local x 0 is on screen; the pointer is a marker, not a panel.
        if (!menuShown || panel.localPosition.x != 0 || panel == pointer)
            continue;
        var items = panel.Cast<Transform>().ToList();
        if (panel.name == "HighScores")
        {
            // Each item prints its name and its first child's Text, as in "Score 1 | Best 1".
            Console.WriteLine(string.Join(" | ", items.Select(i => $"{i.name} {i.GetChild(0).GetComponent<Text>().text}")));
            continue;
        }
        // The marked item is the one nearest the pointer in world y.
        var marked = items.OrderBy(i => Math.Abs(i.position.y - pointer.position.y)).First();
        Console.WriteLine($"{panel.name}: " + string.Join(" ", items.Select(i => i == marked ? $"[{i.name}]" : i.name)));
    }
    Console.WriteLine($"music bar {menu.MusicBar.GetFloat("_Progress"):0.00} | sfx bar {menu.SFXBar.GetFloat("_Progress"):0.00} | palette {Engine.LastBlit?.name}");
    var camera = scene.CameraScript;
    // A Faller with no parent is still falling; landed ones hang under the cube and are counted
    // per side and column below.
    int inFlight = Engine.Scene.Count(g => g.tag == "Faller" && g.transform.parent == null);
    Console.WriteLine($"camera fov {camera.GetComponent<Camera>().fieldOfView:0.0} roll {camera.transform.localEulerAngles.z:0.0}"
        + $" | cube {scene.Cube.transform.localEulerAngles.z:0.0} | fallers in flight {inFlight} | music {(scene.Emitter.bgmsrc.isPlaying ? "playing" : "off")}");
    var landed = scene.Cube.GetComponentsInChildren<Faller>();
    Console.WriteLine("stacks " + string.Join(" | ", Enumerable.Range(0, 4).Select(side => $"side {side}: "
        + string.Join(" ", Enumerable.Range(0, 3).Select(col => landed.Count(f => f.side == side && f.colnum == col))))));
}
