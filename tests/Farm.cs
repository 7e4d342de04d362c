/*
 * Shared fixture for the tests: it starts the plugin once, with its config in a fresh temporary
 * folder, and starts scenes on request. It also gives the config path, reflective access to the
 * plugin's private static fields and a polling wait, and LogCapture gathers console output.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using BepInEx;
using TheFarmer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The plugin starts once a process, as under BepInEx; each test starts its own scene.
internal static class Farm
{
    public static readonly TheFarmerPlugin Plugin = Start();

    private static TheFarmerPlugin Start()
    {
        // A new folder for each run means no config file is left from an earlier run.
        Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "TheFarmerTests-" + Guid.NewGuid());
        return FarmHost.StartPlugin();
    }

    public static GameObject Scene(string language = "English", params string[] leftOut)
    {
        // Touching Plugin makes sure the plugin has started before the scene does.
        _ = Plugin;
        return FarmHost.StartScene(language, leftOut);
    }

    public static string ConfigFile => Plugin.Config.ConfigFilePath;

    public static T PluginStatic<T>(string field) => (T)typeof(TheFarmerPlugin).GetField(field, BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;

    public static bool Eventually(Func<bool> condition)
    {
        // Polls up to 100 times, 50 ms apart (about 5 seconds), then checks once more, so a
        // condition met after the last wait still counts.
        for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
        return condition();
    }
}

// What the plugin and its libraries log to the console while it is open.
internal sealed class LogCapture : IDisposable
{
    private readonly StringWriter log = new();
    private readonly TextWriter synchronizedLog;
    private readonly TextWriter console = Console.Out;

    public LogCapture() => Console.SetOut(synchronizedLog = TextWriter.Synchronized(log));

    public string Text
    {
        // Locks the writer the console writes through, so the text isn't read while another thread
        // is writing to it.
        get { lock (synchronizedLog) return log.ToString(); }
    }

    public void Dispose() => Console.SetOut(console);
}
