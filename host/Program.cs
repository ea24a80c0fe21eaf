// The start: does the engine's part for one run: boot objects, the level scene's builder, scripted play, a report.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        PlayerPrefs.UseFile(Environment.GetEnvironmentVariable("PREFS_FILE") ?? "playerprefs.txt");
        Boot.BuildGlobalControl();
        FrameLoop.Step();
        Console.WriteLine("Booted: " + (GameObject.Find("GlobalControl") != null));
        return 0;
    }
}
