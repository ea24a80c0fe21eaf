// Test helpers: a fresh stand-in world per test, and small builders for scene objects.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
    protected World()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        FrameLoop.Reset();
        Debug.echo = false;
        Debug.errors.Clear();
    }

    public void Dispose() { FrameLoop.Reset(); }

    protected static GameObject Make(string name, GameObject parent = null) { return Boot.Child(parent, name); }
    protected static T Make<T>(string name, GameObject parent = null) where T : Component { return Boot.Child(parent, name).AddComponent<T>(); }
    protected static Text MakeText(string name, GameObject parent, string text = "0") { var t = Make<Text>(name, parent); t.text = text; return t; }

    /// <summary>Runs frames until the condition holds; fails the test if it never does.</summary>
    protected static void RunUntil(Func<bool> condition, int maxFrames = 600, string what = "condition")
    {
        Assert.True(FrameLoop.RunUntil(condition, maxFrames), "timed out waiting for " + what);
    }
}
