// Stand-in for the Unity engine (not the engine itself): engine messages found and called by name, as the engine does.
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly ConcurrentDictionary<(Type, string), MethodInfo[]> cache = new ConcurrentDictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Find(Type type, string name)
        {
            return cache.GetOrAdd((type, name), key =>
            {
                for (var t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var found = Array.FindAll(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        m => m.Name == key.Item2 && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
                    if (found.Length > 0) return found;
                }
                return Array.Empty<MethodInfo>();
            });
        }

        /// <summary>Calls the message on the behaviour if it has one; true when it had.</summary>
        public static bool Invoke(Behaviour target, string name, object value)
        {
            var methods = Find(target.GetType(), name);
            if (methods.Length == 0) return false;
            try { Call(target, methods, value); }
            catch (TargetInvocationException e)
            {
                Debug.LogError(name + " of " + target.GetType().Name + " on '" + (target.gameObject != null ? target.gameObject.name : "?") + "' threw:");
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        /// <summary>Calls the named method and hands back what it returns; exceptions pass through.</summary>
        public static object Call(Behaviour target, string name, object value)
        {
            var methods = Find(target.GetType(), name);
            if (methods.Length == 0) return null;
            try { return Call(target, methods, value); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); return null; }
        }

        static object Call(Behaviour target, MethodInfo[] methods, object value)
        {
            MethodInfo withArg = null, noArg = null;
            foreach (var m in methods)
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) noArg = m;
                else if (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value)) withArg = m;
            }
            if (value != null && withArg != null) return withArg.Invoke(target, new[] { value });
            if (noArg != null) return noArg.Invoke(target, null);
            if (withArg != null) return withArg.Invoke(target, new[] { value });
            return null;
        }
    }
}
