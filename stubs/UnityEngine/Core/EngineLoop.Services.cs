// Stand-in for the Unity engine (not the engine itself): the app leaving and coming back to the foreground, as the device tells the engine.
namespace UnityEngine
{
    public static partial class EngineLoop
    {
        /// <summary>
        /// The app goes to the background: every active behaviour gets OnApplicationFocus(false),
        /// then OnApplicationPause(true).
        /// </summary>
        public static void Pause()
        {
            SendToAll("OnApplicationFocus", false);
            SendToAll("OnApplicationPause", true);
        }

        /// <summary>
        /// The app comes back: OnApplicationPause(false), then OnApplicationFocus(true).
        /// </summary>
        public static void Resume()
        {
            SendToAll("OnApplicationPause", false);
            SendToAll("OnApplicationFocus", true);
        }

        static void SendToAll(string message, bool value)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b is MonoBehaviour mb && mb.isActiveAndEnabled)
                    Messages.Invoke(mb, message, value);
            }
        }
    }
}
