// The start: builds the scene and runs the engine stand-in's frame loop, taking typed commands
// on standard input: tap NAME [N], type NAME [N] TEXT, wait SECONDS, show, back, pause, resume, quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Settings come from environment variables first. Command-line pairs then override them, and
    /// the match servers default to the local address on port 5090.
    /// </summary>
    public static int Main(string[] args)
    {
        string api = Environment.GetEnvironmentVariable("ARENA_API_URL");
        string match = Environment.GetEnvironmentVariable("ARENA_MATCH_SERVERS") ?? "127.0.0.1:5090";
        // The i + 1 bound means a flag that is the last argument, with no value after it, is
        // ignored. The ++i steps past the value it takes, and any other arguments are passed over.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--api") api = args[++i];
            else if (args[i] == "--match") match = args[++i];
        }
        // The code's own address stays the default; the setting points it at this machine.
        if (!string.IsNullOrEmpty(api)) Environment.SetEnvironmentVariable("ARENA_API_URL", api);

        PlayerScene.Build(PlayerScene.ParseServers(match));

        var commands = new BlockingCollection<string>();
        // Console.ReadLine blocks, so input is read on its own thread to keep frames ticking. It
        // is a background thread so it never holds the process open. When input ends, "quit" is
        // queued so the loop returns.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0, waitUntil = 0;
        string music = string.Empty;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            // The step is capped at 0.1 s, so a stall does not become one huge frame. For example,
            // a 0.5 s gap ticks only 0.1.
            EngineLoop.Tick((float)Math.Min(now - last, 0.1));
            last = now;
            // The host's speaker: the music the game starts is printed.
            string playing = TinyAudio.musicSources == null ? string.Empty : string.Join(", ", TinyAudio.musicSources.Where(m => m.isPlaying).Select(m => m.clip.name));
            // Music is printed only when the playing list changes to something non-empty, so music
            // stopping prints nothing.
            if (playing != music && playing.Length > 0) Console.WriteLine("music: " + playing);
            music = playing;
            Thread.Sleep(15);
            // At most one command is taken per frame. While a wait runs, commands stay queued
            // rather than being dropped.
            if (now < waitUntil || !commands.TryTake(out var command)) continue;

            var parts = command.Trim().Split(' ', 2);
            switch (parts[0])
            {
                case "tap":
                    // tap NAME N: the N-th of that name as `show` lists them.
                    var name = parts.Length > 1 ? parts[1].Split(' ') : new string[0];
                    // If the last word is an integer, the words before it name the target and the
                    // number picks which match. For example, "tap Play 2" looks up
                    // FindShown("Play", 2). Otherwise the whole rest of the line is the name.
                    bool tapped = name.Length > 1 && int.TryParse(name[name.Length - 1], out int nth)
                        ? Tap(UICamera.FindShown(string.Join(" ", name, 0, name.Length - 1), nth))
                        : parts.Length > 1 && UICamera.Tap(parts[1]);
                    Console.WriteLine(tapped ? "tapped " + parts[1] : "nothing to tap: " + command);
                    break;
                case "type":
                    // type NAME N TEXT: into the N-th of that name as `show` lists them.
                    var field = parts.Length > 1 ? parts[1].Split(' ', 3) : new string[0];
                    // "type Name hello world" splits into Name, hello and "world". Because "hello"
                    // is not a number, the text becomes everything after the name plus its space,
                    // which is "hello world".
                    bool typed = field.Length == 3 && int.TryParse(field[1], out int fieldNth)
                        ? UICamera.Type(UICamera.FindShown(field[0], fieldNth), field[2])
                        : field.Length >= 2 && UICamera.Type(field[0], parts[1].Substring(field[0].Length + 1));
                    Console.WriteLine(typed ? "typed into " + field[0] : "nothing to type into: " + command);
                    break;
                case "wait":
                    // A missing or unreadable number waits 1 second. The invariant culture makes
                    // "0.5" parse the same in every locale.
                    waitUntil = now + (parts.Length > 1 && double.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var s) ? s : 1);
                    break;
                case "show":
                    Console.WriteLine(UICamera.DescribeScreen());
                    break;
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    break;
                case "pause":
                    EngineLoop.Pause();
                    // After pausing, each scheduled notification is listed with its fire time in
                    // universal format.
                    foreach (var n in Assets.SimpleAndroidNotifications.NotificationManager.scheduled.Values)
                        Console.WriteLine("notification " + n.notification.Id + " at " + n.fireTime.ToString("u") + ": " + n.notification.Title + " / " + n.notification.Message);
                    break;
                case "resume":
                    EngineLoop.Resume();
                    break;
                case "quit":
                    return 0;
                case "":
                    break;
                default:
                    Console.WriteLine("commands: tap NAME [N], type NAME [N] TEXT, wait SECONDS, show, back, pause, resume, quit");
                    break;
            }
        }
    }

    /// <summary>
    /// Turns a lookup that found nothing into false instead of passing null to UICamera.Tap.
    /// </summary>
    static bool Tap(GameObject target)
    {
        if (target == null) return false;
        UICamera.Tap(target);
        return true;
    }
}
