/*
 * Tests how the plugin watches and reloads its config file, on the single plugin instance Farm
 * starts. Force Server Config must be ConfigSync's locking entry and must follow edits to the
 * file. An unreadable file must log two errors and keep its values, and a missing file must log
 * nothing. Tests that rewrite the file put the saved text back, since later tests read the same
 * file.
 */
using System;
using System.IO;
using System.Threading;
using BepInEx.Configuration;
using ServerSync;
using Xunit;

public class ConfigTests
{
    /// <summary>
    /// Read by reflection from the plugin's private static field, so the test sees the very entry
    /// that ConfigSync is asked to lock on.
    /// </summary>
    private static ConfigEntry<bool> Locked => Farm.PluginStatic<ConfigEntry<bool>>("_serverConfigLocked");

    [Fact]
    public void ForceServerConfigIsTheLockingEntryAndEditingTheFileReloadsIt()
    {
        Assert.Contains("[General]\n\n## Force Server Config [Synced with Server]\nForce Server Config = true\n", File.ReadAllText(Farm.ConfigFile));
        Assert.Same(Locked, Farm.PluginStatic<ConfigSync>("ConfigSync").LockingConfigEntry);
        GC.Collect();
        GC.WaitForPendingFinalizers();

        using (LogCapture log = new())
        {
            File.WriteAllText(Farm.ConfigFile, File.ReadAllText(Farm.ConfigFile).Replace("Force Server Config = true", "Force Server Config = false"));
            Assert.True(Farm.Eventually(() => !Locked.Value));
            Assert.Contains("[Debug:TheFarmer] ReadConfigValues called", log.Text);
        }

        // Editing the file can raise more than one event: the late ones' reloads are let through first.
        Thread.Sleep(500);
        Locked.Value = true;
        // Running the plugin's OnDestroy writes the entry's current value, true, back into the
        // file, which the next line checks.
        Farm.Plugin.gameObject.SendMessage("OnDestroy");
        Assert.Contains("Force Server Config = true", File.ReadAllText(Farm.ConfigFile));
    }

    [Fact]
    public void AFileThatCantBeReadLogsTwoErrorsAndKeepsTheValues()
    {
        string saved = File.ReadAllText(Farm.ConfigFile);
        using (LogCapture log = new())
        {
            File.WriteAllText(Farm.ConfigFile, saved.Replace("Force Server Config = true", "Force Server Config = false") + "not a setting\n");
            Assert.True(Farm.Eventually(() => log.Text.Contains("[Error:TheFarmer] Please check your config entries for spelling and format!")));
            Assert.Contains("[Error:TheFarmer] There was an issue loading your quaririx.TheFarmer.cfg", log.Text);
            // Still true: the file said false, but a file that fails to load changes no value.
            Assert.True(Locked.Value);
        }
        // Restores the saved text, which raises one more reload after the capture has closed.
        File.WriteAllText(Farm.ConfigFile, saved);
    }

    [Fact]
    public void AMissingFileIsNotReloaded()
    {
        // Lets late change events from earlier tests' edits pass before the capture starts, so
        // they don't log into it.
        Thread.Sleep(500);
        LogCapture log = new();
        try
        {
            File.Move(Farm.ConfigFile, Farm.ConfigFile + ".moved");
            Thread.Sleep(1000);
            // An empty log shows that the vanishing file caused neither a reload nor an error.
            Assert.Equal("", log.Text);
        }
        finally
        {
            // The finally block puts the file back even when an assertion fails, so later tests
            // still find it.
            log.Dispose();
            File.Move(Farm.ConfigFile + ".moved", Farm.ConfigFile);
        }
    }
}
