using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The stand-in is one engine per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does (a fresh data folder unless one is given), runs the host's
/// commands and collects what the game logs.
/// </summary>
static class Game
{
    public static readonly List<string> log = new List<string>();
    public static string data;

    /// <summary>A new start: the scripts' lazy singletons are made again, as in a new process.</summary>
    public static void Start(string level = "TargetRange", RuntimePlatform platform = RuntimePlatform.WindowsEditor,
                             SystemLanguage language = SystemLanguage.English, string dataFolder = null)
    {
        data = dataFolder ?? Path.Combine(Path.GetTempPath(), "archery-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        log.Clear();
        EngineHost.log = line => log.Add(line);
        EngineHost.Reset(data, platform, language);
        UnityEngine.Random.seed = 7;
        foreach (Type t in new[] { typeof(ConfigurationManager), typeof(TranslationManager) })
            t.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        EngineHost.LoadLevel(level);
    }

    /// <summary>Starts again on the same data folder.</summary>
    public static void Restart(string level = "TargetRange", RuntimePlatform platform = RuntimePlatform.WindowsEditor,
                               SystemLanguage language = SystemLanguage.English) => Start(level, platform, language, data);

    public static void Do(params string[] commands)
    {
        foreach (string c in commands) Program.Command(c);
    }

    public static void Wait(float seconds) => Do("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));

    public static List<string> Texts() => Program.OnScreen().Where(l => l.StartsWith("text: "))
        .Select(l => l.Substring(6, l.LastIndexOf("  (") - 6)).ToList();

    public static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

    public static T Any<T>() where T : UnityEngine.Object => (T)UnityEngine.Object.FindObjectOfType(typeof(T));

    /// <summary>A field of the object at any access level, also on its base classes.</summary>
    public static object Field(object o, string name)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (f != null) return f.GetValue(o);
        }
        return null;
    }

    /// <summary>Runs tenths of a second until the game is there.</summary>
    public static void Until(Func<bool> done)
    {
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < 150, "waited 15 s");
            Wait(0.1f);
        }
    }

    /// <summary>No script threw.</summary>
    public static void NoErrors() => Assert.DoesNotContain(log, l => l.Contains("Exception"));
}
