// The start: does the engine's part for one run: the scenes' builders, the boot scene, the menu, scripted play, a report.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        PlayerPrefs.UseFile(Environment.GetEnvironmentVariable("PREFS_FILE") ?? "playerprefs.txt");
        RegisterScenes();
        SceneManager.LoadScene("Boot");
        // The splash plays, then SceneControl opens the menu.
        FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Meta", 1200);
        FrameLoop.Step();
        Console.WriteLine("Menu opened");

        // Rats come from the menu's rat maker, whose brews take minutes: an empty stock gets three plain rats.
        if (Player.getTotalAmountOfRats() == 0) PlayerPrefs.SetInt("rs0", 3);
        // The level opens as the level map opens it (LevelChooser), behind the loading screen.
        LevelChooser chooser = UnityEngine.Object.FindObjectOfType<LevelChooser>();
        chooser.levelToBeLoaded = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : PlayerPrefs.GetInt("ltbl");
        int level = chooser.levelToBeLoaded;
        chooser.loadLevel();
        FrameLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<StageCtrl>() != null, 10);
        FrameLoop.Step();

        StageCtrl stage = UnityEngine.Object.FindObjectOfType<StageCtrl>();
        var picks = new List<int>();
        for (int type = 0; type < 5; type++)
            for (int n = PlayerPrefs.GetInt("rs" + type); n > 0 && picks.Count < 10; n--) picks.Add(type);
        ChooseRats(stage, picks.ToArray());
        int dustBefore = PlayerPrefs.GetInt("dust");
        bool won = PlayToEnd(stage);
        // The win screen adds the dust earned and counts it up; it is let run until its count shows the whole sum.
        WinScreen winScreen = UnityEngine.Object.FindObjectOfType<WinScreen>();
        if (won) FrameLoop.RunUntil(() => winScreen.GetComponent<Canvas>().enabled && winScreen.dustText.text == (PlayerPrefs.GetInt("dust") - dustBefore).ToString(), 1200);

        Console.WriteLine("Level " + (level + 1) + ": " + (won ? "won" : stage.readyForLoseScreen ? "lost" : "unfinished"));
        Console.WriteLine("Stages passed: " + (stage.stageIndex + (won ? 1 : 0)) + "/" + stage.stages.Length);
        Console.WriteLine("Snacks: " + stage.starsCollected + "/" + stage.allStarsInLevel);
        Console.WriteLine("Stars: " + stage.starControl.stars.Count(s => s.value >= 1) + "/3");
        Console.WriteLine("Rats lost: " + stage.deadRatTypes.Count);
        Console.WriteLine("Dust saved: " + PlayerPrefs.GetInt("dust"));
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>The scenes in build order (the boot scene 0, "Meta" 1, "LevelBase" 2), each built by its builder when loaded.</summary>
    public static void RegisterScenes()
    {
        SceneManager.buildScenes = new List<string> { "Boot", "Meta", "LevelBase" };
        SceneManager.sceneBuilder = name =>
        {
            if (name == "Boot") Boot.Build();
            else if (name == "Meta") MetaScene.Build();
            else if (name == "LevelBase") LevelScene.Build();
        };
    }

    /// <summary>Picks the given rat types in RatChooser, waits for them to land in RatType, and closes the chooser.</summary>
    public static void ChooseRats(StageCtrl stage, params int[] types)
    {
        RatChooser chooser = UnityEngine.Object.FindObjectOfType<RatChooser>();
        foreach (int type in types) chooser.pickRat(type);
        FrameLoop.RunUntil(() => stage.typeCounts.Sum() == types.Length, 600);
        chooser.closeButton.GetComponent<Button>().onClick.Invoke();
        FrameLoop.RunUntil(() => !stage.choosingRats, 600);
    }

    /// <summary>Presses Play, then a frame on fires the shot as the spawn animation's event does in the game (Shooter.spawnBall).</summary>
    public static void Shoot(StageCtrl stage)
    {
        GameObject.Find("UI/Play").GetComponent<Button>().onClick.Invoke();
        FrameLoop.Step();
        stage.shooter.spawnBall();
        FrameLoop.Step();
    }

    /// <summary>Shoots whenever a shot can be taken and steps frames until StageCtrl readies the win or lose screen; true on a win.</summary>
    public static bool PlayToEnd(StageCtrl stage, int maxFrames = 7200)
    {
        for (int i = 0; i < maxFrames && !stage.readyForWinScreen && !stage.readyForLoseScreen; i++)
        {
            if (!stage.ratActive && !stage.playerSucked && stage.swapTime >= 1 && stage.typeCounts.Sum() > 0) Shoot(stage);
            else FrameLoop.Step();
        }
        return stage.readyForWinScreen;
    }
}
