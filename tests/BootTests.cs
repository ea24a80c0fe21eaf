/*
 * Exercises the boot flow and the sound control by driving the frame loop and checking state after
 * each step. The state checked covers scene changes that keep the GlobalControl object while scene
 * objects are dropped, the splash timeline that ends in the menu, music crossfades, pooled copies
 * of busy sounds, rat voice lines and a whole run of Program.Main. Most tests either load the Boot
 * scene after Program.RegisterScenes or build the global control directly with
 * Boot.BuildGlobalControl. Time is then advanced with FrameLoop.Step, FrameLoop.Run or RunUntil.
 * Sound reaches the SoundControl child of the global control, Playing counts playing sources, and
 * RunTo waits for a time mark since the scene loaded.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BootTests : World
{
    [Fact]
    public void GlobalControlSurvivesSceneChangesAndSceneObjectsGo()
    {
        Program.RegisterScenes();
        SceneManager.LoadScene("Boot");
        var gc = GameObject.Find("GlobalControl");
        FrameLoop.Step();
        var sc = gc.GetComponent<SceneControl>();

        sc.loadScene("Meta");
        FrameLoop.Step();
        Assert.Equal("Meta", SceneManager.GetActiveScene().name);
        Assert.Equal("Meta", Application.loadedLevelName);
        Assert.Equal("Meta", sc.currentScene);
        Assert.NotNull(GameObject.Find("MetaCanvas"));
        Assert.Null(GameObject.Find("SplashCanvas"));
        // Unity-style truth test: a destroyed object converts to false, so this shows the global
        // control outlived the Boot scene.
        Assert.True(gc);

        sc.loadSceneWithLoadingScreen("LevelBase");
        FrameLoop.Step();
        // The loading screen exists one step after the call and is gone again within 0.1 s, once
        // LevelBase is current.
        Assert.NotNull(Object.FindObjectOfType<LoadingSceneManager>());
        FrameLoop.Run(0.1f);
        Assert.Equal("LevelBase", sc.currentScene);
        Assert.Null(GameObject.Find("MetaCanvas"));
        Assert.Null(Object.FindObjectOfType<LoadingSceneManager>());
        // Same reference, not merely an object with the same name, so the global control was never
        // rebuilt.
        Assert.Same(gc, GameObject.Find("GlobalControl"));

        // Kept so that, after reloadCurrent, the old StageController can be shown destroyed
        // (false) while a fresh one is found.
        var level = GameObject.Find("StageController");
        sc.reloadCurrent();
        FrameLoop.Step();
        Assert.False(level);
        Assert.NotNull(GameObject.Find("StageController"));
        Assert.Equal("LevelBase", sc.currentScene);
    }

    [Fact]
    public void ABusySoundSpillsToAPooledCopyReusedOnceItEnds()
    {
        var sound = Sound(Boot.BuildGlobalControl());
        FrameLoop.Step();

        // The first play takes boom itself; the second finds it busy and spills to one copy,
        // parented under the sound control and holding the same clip; a third play adds a second
        // copy.
        sound.playSound(sound.boom);
        sound.playSound(sound.boom);
        Assert.True(sound.boom.isPlaying);
        var copy = Assert.Single(sound.multiples);
        Assert.True(copy.isPlaying);
        Assert.Same(sound.boom.clip, copy.clip);
        Assert.Same(sound.transform, copy.transform.parent);
        sound.playSound(sound.boom);
        Assert.Equal(2, sound.multiples.Count);

        FrameLoop.Run(1.1f); // the one-second clips end
        Assert.False(sound.boom.isPlaying || copy.isPlaying);
        // After 1.1 s all are idle, so the first play takes boom again and the second reuses the
        // first idle copy: the count stays 2 and multiples[1] stays silent.
        sound.playSound(sound.boom);
        sound.playSound(sound.boom);
        Assert.Equal(2, sound.multiples.Count);
        Assert.True(copy.isPlaying);
        Assert.False(sound.multiples[1].isPlaying);

        // An idle copy of another clip is not taken.
        sound.playSound(sound.crack);
        // multiples[1] is idle but holds boom's clip, so crack's second play makes a third copy
        // with crack's clip.
        sound.playSound(sound.crack);
        Assert.Equal(3, sound.multiples.Count);
        Assert.Same(sound.crack.clip, sound.multiples[2].clip);

        // Stops boom and its copies only; crack and its copy keep playing.
        sound.stopAll(sound.boom);
        Assert.False(sound.boom.isPlaying || copy.isPlaying);
        Assert.True(sound.crack.isPlaying && sound.multiples[2].isPlaying);
    }

    [Fact]
    public void SceneChangesCrossFadeTheMusic()
    {
        SceneManager.LoadScene("Start");
        var gc = Boot.BuildGlobalControl();
        var sound = Sound(gc);
        // Looping keeps the one-second clips from ending on their own, so "not playing" below can
        // only come from the fade.
        sound.menuMusic.loop = sound.mainTheme.loop = true; // music loops in the scene
        var sc = gc.GetComponent<SceneControl>();
        FrameLoop.Step();

        sc.loadScene("Meta");
        Assert.Equal(0f, sound.menuMusic.volume);
        // With nothing to fade out, the menu music rises from 0 to about half at 0.75 s and is
        // full by 1.1 s.
        FrameLoop.Run(0.75f);
        Assert.InRange(sound.menuMusic.volume, 0.4f, 0.6f);
        FrameLoop.Run(0.35f);
        Assert.Equal(1f, sound.menuMusic.volume);
        Assert.False(sound.mainTheme.isPlaying);

        sc.loadScene("LevelBase");
        Assert.True(sound.mainTheme.isPlaying);
        Assert.Equal(0f, sound.mainTheme.volume);
        // The assertions fit a one-second crossfade: the old track falls over the first half
        // second (0.7–0.9 at 0.1 s, 0.1–0.3 at 0.4 s) while the theme waits at 0, then the theme
        // rises to about half at 0.75 s and to full by 1.1 s.
        FrameLoop.Run(0.1f); // the menu music fades out in the first half
        Assert.InRange(sound.menuMusic.volume, 0.7f, 0.9f);
        FrameLoop.Run(0.3f);
        Assert.InRange(sound.menuMusic.volume, 0.1f, 0.3f);
        Assert.Equal(0f, sound.mainTheme.volume);
        FrameLoop.Run(0.35f); // the theme fades in in the second half
        Assert.False(sound.menuMusic.isPlaying);
        Assert.InRange(sound.mainTheme.volume, 0.4f, 0.6f);
        FrameLoop.Run(0.35f);
        Assert.Equal(1f, sound.mainTheme.volume);

        // Reloading the current scene leaves the theme at full volume with no crossfade.
        sc.reloadCurrent(); // same scene: no fade
        FrameLoop.Step();
        Assert.Equal(1f, sound.mainTheme.volume);
        Assert.False(sound.menuMusic.isPlaying);

        sc.loadScene("Meta");
        FrameLoop.Run(0.1f);
        Assert.InRange(sound.mainTheme.volume, 0.7f, 0.9f);
        FrameLoop.Run(1f);
        Assert.False(sound.mainTheme.isPlaying);
        Assert.Equal(1f, sound.menuMusic.volume);
    }

    [Fact]
    public void TheThemeAndFactoryFadesEndAtTheirVolumes()
    {
        var sound = Sound(Boot.BuildGlobalControl());
        // Looping here too, so only the fades can stop the tracks.
        sound.mainTheme.loop = sound.factoryRun.loop = true;
        FrameLoop.Step();

        sound.startMainTheme();
        sound.fadeOutMainTheme();
        // Halfway down at 1.1 s and stopped by 2.3 s, after which the volume is set back to 1.
        FrameLoop.Run(1.1f);
        Assert.InRange(sound.mainTheme.volume, 0.4f, 0.6f);
        FrameLoop.Run(1.2f);
        Assert.False(sound.mainTheme.isPlaying);
        Assert.Equal(1f, sound.mainTheme.volume); // ready for the next play

        sound.startFactory();
        Assert.True(sound.factoryRun.isPlaying);
        // The factory sound rises to about half at 0.3 s and to full by 0.7 s; stopFactory mirrors
        // it, half at 0.3 s and stopped by 0.7 s.
        FrameLoop.Run(0.3f);
        Assert.InRange(sound.factoryRun.volume, 0.4f, 0.6f);
        FrameLoop.Run(0.4f);
        Assert.Equal(1f, sound.factoryRun.volume);
        sound.stopFactory();
        FrameLoop.Run(0.3f);
        Assert.InRange(sound.factoryRun.volume, 0.4f, 0.6f);
        FrameLoop.Run(0.4f);
        Assert.False(sound.factoryRun.isPlaying);
        // A further half second shows the looping sound stays stopped.
        FrameLoop.Run(0.5f);
        Assert.False(sound.factoryRun.isPlaying);
    }

    [Fact]
    public void RatLinesFollowTheRatTypeAndBoosterLinesAreThrottled()
    {
        var sound = Sound(Boot.BuildGlobalControl());
        FrameLoop.Run(1f);

        // Collected once before any line plays; three playing sources after the goal call for type
        // 3 show that call started nothing.
        var all = sound.GetComponentsInChildren<AudioSource>();
        // Type 2 spawns with helwoah5 and type 3 with bombRat.
        sound.playRatSound("spawn", 2);
        sound.playRatSound("spawn", 3);
        Assert.True(sound.helwoah5.isPlaying && sound.bombRat.isPlaying);
        sound.playRatSound("goal", 1);
        // One of the two goal lines for type 1 is picked, never both.
        Assert.Equal(1, Playing(sound.fatAlrite1, sound.fatAlrite2));
        sound.playRatSound("goal", 3); // the bomb rat has no goal line
        Assert.Equal(3, Playing(all));
        sound.playRatSound("wall", 2);
        Assert.Equal(1, Playing(sound.helau1, sound.helau2, sound.helau3, sound.helau4, sound.helau5, sound.helau6));

        sound.playRatSound("booster", 0);
        Assert.Equal(1, Playing(sound.woah1, sound.woah2, sound.woah3));
        FrameLoop.Run(0.5f);
        sound.playRatSound("booster", 4);
        Assert.False(sound.spayes.isPlaying);
        FrameLoop.Run(0.5f);
        sound.playRatSound("booster", 4);
        Assert.True(sound.spayes.isPlaying);
    }

    [Fact]
    public void TheSplashRunsItsTimedStepsThenSceneControlOpensTheMenu()
    {
        Program.RegisterScenes();
        SceneManager.LoadScene("Boot");
        var sc = GameObject.Find("GlobalControl").GetComponent<SceneControl>();
        var sound = Sound(sc.gameObject);
        var splash = Object.FindObjectOfType<Logobounce>();
        var logo = splash.GetComponent<Image>();
        var animator = splash.GetComponent<Animator>();

        // At the first frame the roar plays, both logos are transparent and the animator is held
        // at speed 0.
        FrameLoop.Step();
        Assert.Equal(0, Application.loadedLevel);
        Assert.True(sound.dinoRoar.isPlaying);
        Assert.Equal(0f, logo.canvasRenderer.GetAlpha());
        Assert.Equal(0f, splash.ratLogo.canvasRenderer.GetAlpha());
        Assert.Equal(0f, animator.speed);

        RunTo(1.2f); // the logo has faded in (0.55 s + 0.45 s) and dances at half speed
        Assert.Equal(1f, logo.canvasRenderer.GetAlpha());
        // The logo's scale follows the dance curve at half the elapsed time, compared to 4 decimal
        // places.
        Assert.Equal(splash.dance.Evaluate(Time.timeSinceLevelLoad / 2), logo.transform.localScale.x, 4);
        Assert.Equal(0f, animator.speed);
        RunTo(1.4f);
        Assert.Equal(1f, animator.speed);
        RunTo(3.0f);
        Assert.Equal(0f, logo.canvasRenderer.GetAlpha());
        Assert.False(sound.applause.isPlaying);

        // Applause and the first rat line start by 3.4 s; the cheer, laugh and yes lines only by
        // 4.1 s.
        RunTo(3.4f);
        Assert.True(sound.applause.isPlaying && sound.fatAlrite1.isPlaying);
        Assert.False(sound.helcheer1.isPlaying || sound.laugh.isPlaying || sound.yes1.isPlaying);
        RunTo(4.1f);
        Assert.True(sound.helcheer1.isPlaying && sound.laugh.isPlaying && sound.yes1.isPlaying);
        Assert.Equal(1f, splash.ratLogo.canvasRenderer.GetAlpha());
        Assert.True(splash.ratLogo.transform.localScale.x > 1.02f);

        // At 5.95 s the rat logo is nearly faded out, yet SceneControl is still in Boot.
        RunTo(5.95f); // the rat logo fades out from 5.5 s to 6 s, then the menu opens
        Assert.InRange(splash.ratLogo.canvasRenderer.GetAlpha(), 0.01f, 0.2f);
        Assert.Equal("Boot", sc.currentScene);
        RunUntil(() => sc.currentScene == "Meta", 30, "the menu");
        FrameLoop.Step();
        Assert.Equal(1, Application.loadedLevel);
        Assert.False(splash); // the splash went with the boot scene
        Assert.True(sound.menuMusic.isPlaying);
        FrameLoop.Run(0.1f);
        Assert.Null(Object.FindObjectOfType<LoadingSceneManager>());
        // In Unity, timeSinceLevelLoad restarts on each scene load, so passing 7 s shows Meta was
        // not loaded a second time.
        FrameLoop.Run(7f, 0.25f);
        Assert.True(Time.timeSinceLevelLoad > 7); // the menu is not opened again
    }

    [Fact]
    public void TheHostOpensTheMenuAfterTheSplashThenPlaysTheLevelFromTheMap()
    {
        // The run writes its prefs to a temporary file named by PREFS_FILE and its report to a
        // captured console; the finally restores both and deletes the file.
        string file = System.IO.Path.GetTempFileName();
        var output = new System.IO.StringWriter();
        var console = System.Console.Out;
        try
        {
            System.Environment.SetEnvironmentVariable("PREFS_FILE", file);
            System.Console.SetOut(output);
            Assert.Equal(0, Program.Main(new[] { "5" }));
        }
        finally { System.Console.SetOut(console); System.Environment.SetEnvironmentVariable("PREFS_FILE", null); System.IO.File.Delete(file); }
        // The first six lines of output, trimmed, must match in order; the argument 5 gives the
        // Level 6 report.
        Assert.Equal(new[] { "Menu opened", "Level 6: won", "Stages passed: 1/1", "Snacks: 1/1", "Stars: 3/3", "Rats lost: 0" },
            output.ToString().Split('\n').Take(6).Select(l => l.Trim()));
        Assert.Equal(5, PlayerPrefs.GetInt("ltbl"));
    }

    /// <summary>
    /// Reaches the SoundControl child of the given global control by name.
    /// </summary>
    static SoundControl Sound(GameObject gc) { return gc.transform.Find("SoundControl").GetComponent<SoundControl>(); }

    static int Playing(params AudioSource[] sources) { return sources.Count(s => s.isPlaying); }

    /// <summary>
    /// Steps until the time since the scene loaded reaches the mark, passing 1000 and a label to
    /// RunUntil.
    /// </summary>
    static void RunTo(float seconds) { RunUntil(() => Time.timeSinceLevelLoad >= seconds, 1000, seconds + " s"); }
}
