// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Sends the engine's messages to scripts by method name, at any access level, also on base classes.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();

        /// <summary>A method with one parameter when an argument is given (else one without), or one without parameters.</summary>
        internal static MethodInfo Find(Type type, string name, bool hasArg)
        {
            var key = (type, name, hasArg);
            if (cache.TryGetValue(key, out MethodInfo found)) return found;
            MethodInfo fallback = null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int count = m.GetParameters().Length;
                    if (count == (hasArg ? 1 : 0)) { found = m; break; }
                    if (count == 0 && fallback == null) fallback = m;
                }
            found ??= fallback;
            cache[key] = found;
            return found;
        }

        /// <summary>Calls the message on the behaviour if it has it; a returned IEnumerator runs as a coroutine. Exceptions are logged, as the engine does.</summary>
        internal static bool Send(MonoBehaviour target, string name, object arg, bool hasArg)
        {
            MethodInfo m = Find(target.GetType(), name, hasArg);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine && !target.destroyed && target.gameObject.activeInHierarchy)
                    Scheduler.Start(target, routine);
            }
            catch (Exception e) { LogException(e); }
            return true;
        }

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            EngineHost.Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }
}
