/*
 * Times a using block. Begin stores a label, restarts one shared stopwatch and returns the single
 * shared instance, whose Dispose records the elapsed span and logs it if asked. Overlapping
 * timings overwrite each other's static state.
 */
using System;
using UnityEngine;

public class Bench : IDisposable
{
    public static string name;
    public static string results;
    public static TimeSpan lastTimeSpan;
    public static bool debugLog = false;

    public static Bench Begin(string _name, bool showLog = true)
    {
        name = _name;
        stopwatch.Reset();
        stopwatch.Start();

        debugLog = showLog;
        return Bench.bench;
    }

    public static Bench bench = new Bench();
    public static System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

    public void Dispose()
    {
        stopwatch.Stop();
        lastTimeSpan = stopwatch.Elapsed;
        // Minutes and Seconds are parts of the span, while milliseconds is the whole total.
        string time = "Min: " + lastTimeSpan.Minutes + " Sec: " + lastTimeSpan.Seconds + " Ms: " + lastTimeSpan.TotalMilliseconds;
        results = "[BENCH (" + name + ")] ==> " + time;

        if (debugLog)
            Debug.Log(results);
    }
}
