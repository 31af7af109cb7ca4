/*
 * Declares a delegate taking an id, a double progress value and a callback that receives a bool.
 */
using System;

namespace GooglePlayGames
{
    internal delegate void ReportProgress(string id, double progress, System.Action<bool> callback);
}
