/*
 * Drives the scene from text commands read from standard input, stepping it in fixed 1/60-second
 * frames paced against a stopwatch. A background thread queues each input line, and the frame loop
 * takes commands only when no hold or wait is still running. A press lasts exactly one frame. A
 * hold keeps its keys down until its time runs out, and a wait just lets frames pass. The program
 * ends on quit, when the application requests quitting, or once input is closed and nothing is
 * pending. Screen turns the visible state into text lines for canvases, sprites, audio and camera.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host: builds the scene, runs it at about 60 frames a second and plays typed commands, one a
/// line: press KEY, hold KEY[,KEY...] SECONDS, wait SECONDS, screen, quit.
/// </summary>
public static class Program
{
    /// <summary>
    /// Every frame advances the host by this fixed step whatever the real time, and the pacing
    /// below sleeps to keep frames near real time.
    /// </summary>
    const float FrameTime = 1f / 60f;

    /// <summary>
    /// Checked before the enum names in Key, and case-insensitive, so "Up" and "UP" both give
    /// UpArrow.
    /// </summary>
    static readonly Dictionary<string, KeyCode> Aliases = new Dictionary<string, KeyCode>(StringComparer.OrdinalIgnoreCase)
    {
        ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["left"] = KeyCode.LeftArrow,
        ["right"] = KeyCode.RightArrow, ["enter"] = KeyCode.Return, ["esc"] = KeyCode.Escape, ["space"] = KeyCode.Space,
    };

    /// <summary>
    /// Kept so Screen can read the mixer volumes; Screen falls back to 0 dB while this is null.
    /// </summary>
    static GameScene scene;

    public static void Main(string[] args)
    {
        // --test-config may be followed by name=value pairs that set the test config's fields.
        scene = GameScene.Build(args.Contains("--test-config"), config => Set(config.testConfig, args.Where(a => a.Contains('='))));
        scene.inputManager.useRewired = args.Contains("--rewired");

        // Console.ReadLine blocks, so a separate thread reads lines and the frame loop never
        // stalls waiting for input.
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            // Marks end of input, which lets the loop tell an empty queue from closed input.
            lines.CompleteAdding();
        });
        // A background thread does not keep the process alive, so returning from Main ends it even
        // while ReadLine is still blocked.
        reader.IsBackground = true;
        reader.Start();

        var clock = Stopwatch.StartNew();
        long frame = 0;
        float busy = 0;                          // seconds left of the current wait or hold
        var held = new List<KeyCode>();          // keys of the current hold
        var pressed = new List<KeyCode>();       // keys to release on this frame
        while (!Application.QuitRequested)
        {
            // Keys pressed last frame go up at the start of the next one, so each press spans one
            // Host.Frame.
            foreach (var key in pressed)
            {
                Host.KeyUp(key);
            }
            pressed.Clear();
            // Only after a hold or wait has run out are held keys released and new commands taken.
            if (busy <= 0)
            {
                foreach (var key in held)
                {
                    Host.KeyUp(key);
                }
                held.Clear();
                // Take commands until one of them needs frames to pass.
                while (pressed.Count == 0 && busy <= 0 && lines.TryTake(out var line))
                {
                    // Only quit makes Run return false, and that leaves Main at once.
                    if (!Run(line.Trim(), pressed, held, ref busy))
                    {
                        return;
                    }
                }
                // Input closed and drained with nothing left to run, so the program ends.
                if (pressed.Count == 0 && busy <= 0 && held.Count == 0 && lines.IsCompleted)
                {
                    return;
                }
            }

            Host.Frame(FrameTime);
            // For example, "wait 0.5" sets busy to 0.5, which reaches about zero after 30 frames;
            // float rounding may leave a tiny remainder and add one more frame.
            busy -= FrameTime;
            frame++;
            // Milliseconds until this frame is due. For example, frame 60 is due at 1000 ms, so
            // with 980 ms elapsed it sleeps 20 ms. When behind, it does not sleep and frames run
            // back to back.
            int ahead = (int)(frame * 1000 * FrameTime - clock.ElapsedMilliseconds);
            if (ahead > 0)
            {
                Thread.Sleep(ahead);
            }
        }
    }

    // Runs one command; false ends the program.
    static bool Run(string line, List<KeyCode> pressed, List<KeyCode> held, ref float busy)
    {
        // Blank or space-only lines give no words and are ignored.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        // A missing argument raises IndexOutOfRangeException, a bad number FormatException and an
        // unknown key ArgumentException from Key. Each one is reported, and input continues.
        try
        {
            switch (words[0].ToLowerInvariant())
            {
                case "press":
                    // Goes down now; Main releases it at the start of the next frame.
                    var key = Key(words[1]);
                    Host.KeyDown(key);
                    pressed.Add(key);
                    break;
                case "hold":
                    // Keys are comma-separated, as in "hold left,space 2".
                    held.AddRange(words[1].Split(',').Select(Key));
                    held.ForEach(Host.KeyDown);
                    // Main releases the held keys once this many seconds of frames have passed.
                    busy = float.Parse(words[2], CultureInfo.InvariantCulture);
                    break;
                case "wait":
                    busy = float.Parse(words[1], CultureInfo.InvariantCulture);
                    break;
                case "screen":
                    Console.Write(Screen());
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine($"Unknown command \"{line}\"");
                    break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            Console.WriteLine($"Cannot read \"{line}\": {e.Message}");
        }
        return true;
    }

    // Sets each name=value on the object's field of that name; a bad pair is reported and skipped.
    static void Set(object target, IEnumerable<string> pairs)
    {
        foreach (var pair in pairs)
        {
            // Split at the first '=' only, so a value may itself hold '='. Main passes only
            // arguments containing '=', so parts[1] always exists.
            var parts = pair.Split('=', 2);
            var field = target.GetType().GetField(parts[0]);
            if (field == null)
            {
                Console.WriteLine($"Cannot read \"{pair}\": no setting \"{parts[0]}\"");
                continue;
            }
            try
            {
                // Converts the text to the field's type using the invariant culture, so a decimal
                // is written with '.'.
                field.SetValue(target, Convert.ChangeType(parts[1], field.FieldType, CultureInfo.InvariantCulture));
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                Console.WriteLine($"Cannot read \"{pair}\": {e.Message}");
            }
        }
    }

    static KeyCode Key(string name)
    {
        if (Aliases.TryGetValue(name, out var alias))
        {
            return alias;
        }
        // Case-insensitive, so "a" gives KeyCode.A.
        if (Enum.TryParse(name, true, out KeyCode key))
        {
            return key;
        }
        throw new ArgumentException($"no key \"{name}\"");
    }

    /// <summary>
    /// What would be drawn: each shown canvas group with its texts (and image fills), each visible
    /// sprite in the main camera's view with its object's name, position and scale, and the camera.
    /// </summary>
    public static string Screen()
    {
        var text = new System.Text.StringBuilder();
        // Inactive objects and their children are never listed.
        var objects = Host.SceneObjects.Where(o => o.activeInHierarchy).ToList();
        // Alpha multiplies every enclosing group's alpha, so a group inside a hidden one is
        // skipped too.
        foreach (var group in objects.Select(o => o.GetComponent<CanvasGroup>()).Where(g => g != null && Alpha(g.transform) > 0))
        {
            var items = new List<string>();
            // Each object is listed under its nearest group only, so nested groups list their own
            // contents separately.
            foreach (var o in objects.Where(o => NearestGroup(o.transform) == group))
            {
                var label = o.GetComponent<Text>();
                if (label != null && !string.IsNullOrEmpty(label.text))
                {
                    // Multi-line text is joined with " / " to keep each canvas on one output line.
                    items.Add(label.text.Replace("\n", " / "));
                }
                var image = o.GetComponent<Image>();
                if (image != null)
                {
                    items.Add(F($"{o.name} fill {image.fillAmount:0.00}"));
                }
            }
            var scroll = group.GetComponent<ScrollRect>();
            if (scroll != null)
            {
                items.Add(F($"scroll {scroll.verticalNormalizedPosition:0.00}"));
            }
            text.AppendLine($"[canvas] {group.name}: {string.Join(" | ", items)}");
        }
        var camera = Camera.main;
        // The viewport corners (0,0) and (1,1) map to the world rectangle the camera shows.
        var low = camera.ViewportToWorldPoint(Vector3.zero);
        var high = camera.ViewportToWorldPoint(Vector3.one);
        foreach (var sprite in objects.Select(o => o.GetComponent<SpriteRenderer>())
            .Where(s => s != null && s.enabled && s.color.a > 0 && Alpha(s.transform) > 0 && InView(s.bounds, low, high)))
        {
            var p = sprite.transform.position;
            var s = sprite.transform.lossyScale;
            // Alpha appears only below 1.
            var alpha = sprite.color.a < 1 ? F($" alpha {sprite.color.a:0.00}") : "";
            var z = sprite.transform.rotation.eulerAngles.z;
            // Angle appears unless z rounds to a multiple of 360, so 359.96 rounds to 360.0 and is
            // left out.
            var angle = Math.Round(z, 1) % 360 != 0 ? F($" angle {z:0.0}") : "";
            var animator = sprite.GetComponent<Animator>();
            var states = animator == null ? "" : string.Concat(animator.integerParameters.Select(i => $" {i.Key} {i.Value}"));
            text.AppendLine(F($"[sprite] {sprite.name} ({p.x:0.00}, {p.y:0.00}) scale ({s.x:0.00}, {s.y:0.00}){alpha}{angle}{states}"));
        }
        var sources = UnityEngine.Object.FindObjectsOfType<AudioSource>();
        var playing = sources.Where(a => a.isPlaying).Select(a => a.clip.name);
        // The source with the latest lastOneShotTime gives the clip name, or "none" if no source
        // has one.
        var oneShot = sources.Where(a => a.lastOneShotClip != null).OrderBy(a => a.lastOneShotTime).LastOrDefault()?.lastOneShotClip.name ?? "none";
        float music = 0, sfx = 0;
        scene?.mixer.GetFloat("MusicVolume", out music);
        scene?.mixer.GetFloat("SfxVolume", out sfx);
        text.AppendLine(F($"[audio] playing: {string.Join(", ", playing)}; last one-shot: {oneShot}; MusicVolume {music:0.0} dB, SfxVolume {sfx:0.0} dB"));
        // Only the first light found is reported, as intensity 0 when there is none.
        var light = UnityEngine.Object.FindObjectsOfType<Light>().FirstOrDefault();
        var c = camera.backgroundColor;
        text.AppendLine(F($"[camera] ({camera.transform.position.x:0.00}, {camera.transform.position.y:0.00}) background ({c.r:0.00}, {c.g:0.00}, {c.b:0.00}) light {light?.intensity ?? 0:0.00}"));
        return text.ToString();
    }

    /// <summary>
    /// Overlap test with edges included, so a sprite just touching the view counts as shown.
    /// </summary>
    static bool InView(Bounds b, Vector3 low, Vector3 high) =>
        b.max.x >= low.x && b.min.x <= high.x && b.max.y >= low.y && b.min.y <= high.y;

    /// <summary>
    /// Invariant culture keeps '.' as the decimal separator in every output line.
    /// </summary>
    static string F(FormattableString s) => s.ToString(CultureInfo.InvariantCulture);

    // The alpha a thing is drawn with: the product of the canvas groups it sits in.
    static float Alpha(Transform t)
    {
        // For example, a group at 0.5 inside another at 0.5 gives 0.25.
        float alpha = 1;
        for (; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null)
            {
                alpha *= group.alpha;
            }
        }
        return alpha;
    }

    static CanvasGroup NearestGroup(Transform t)
    {
        // Starts at the object itself, so its own group counts first.
        for (; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null)
            {
                return group;
            }
        }
        return null;
    }
}
