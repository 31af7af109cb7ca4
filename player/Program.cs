// The start: builds the scene and runs the engine stand-in's frame loop, taking typed commands
// on standard input: tap NAME, type NAME TEXT, wait SECONDS, show, back, pause, resume, quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string api = Environment.GetEnvironmentVariable("ARENA_API_URL");
        string match = Environment.GetEnvironmentVariable("ARENA_MATCH_SERVERS") ?? "127.0.0.1:5090";
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--api") api = args[++i];
            else if (args[i] == "--match") match = args[++i];
        }
        // The code's own address stays the default; the setting points it at this machine.
        if (!string.IsNullOrEmpty(api)) Environment.SetEnvironmentVariable("ARENA_API_URL", api);

        PlayerScene.Build(PlayerScene.ParseServers(match));

        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0, waitUntil = 0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            EngineLoop.Tick((float)Math.Min(now - last, 0.1));
            last = now;
            Thread.Sleep(15);
            if (now < waitUntil || !commands.TryTake(out var command)) continue;

            var parts = command.Trim().Split(' ', 2);
            switch (parts[0])
            {
                case "tap":
                    Console.WriteLine(parts.Length > 1 && UICamera.Tap(parts[1]) ? "tapped " + parts[1] : "nothing to tap: " + command);
                    break;
                case "type":
                    var field = parts.Length > 1 ? parts[1].Split(' ', 2) : new string[0];
                    Console.WriteLine(field.Length == 2 && UICamera.Type(field[0], field[1]) ? "typed into " + field[0] : "nothing to type into: " + command);
                    break;
                case "wait":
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
                    Console.WriteLine("commands: tap NAME, type NAME TEXT, wait SECONDS, show, back, pause, resume, quit");
                    break;
            }
        }
    }
}
