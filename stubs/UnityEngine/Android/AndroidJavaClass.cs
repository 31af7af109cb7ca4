// Stand-in for the Unity engine (not the engine itself): AndroidJavaClass, a Java class on the device; there is no Java here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// No Java class is reached: a call does nothing a device would do and returns the type's
    /// default. Each static call is kept in <see cref="calls"/> (class, method, arguments), so the
    /// host or a test can see what the game asked of the device.
    /// </summary>
    public partial class AndroidJavaClass : IDisposable
    {
        public struct Call
        {
            public string className;
            public string methodName;
            public object[] args;
        }

        /// <summary>Every static call made, oldest first.</summary>
        public static readonly List<Call> calls = new List<Call>();

        public AndroidJavaClass(string className) { this.className = className; }

        public string className { get; private set; }

        public void CallStatic(string methodName, params object[] args)
        {
            calls.Add(new Call { className = className, methodName = methodName, args = args });
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            CallStatic(methodName, args);
            return default(T);
        }

        public T GetStatic<T>(string fieldName) { return default(T); }

        public void Dispose() { }
    }
}
