// Issue 4: the shipped data files, and loading level N into stages on the game path.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelLoadTests : World
{
    // The level scene's StageController: a LevelSaveLoader fed the data files as TextAssets.
    static LevelSaveLoader Controller(out Transform helmets)
    {
        Application.isMobilePlatform = true;
        helmets = new GameObject("HelmetParent").transform;
        var loader = new GameObject("StageController").AddComponent<LevelSaveLoader>();
        loader.stagePrefab = LevelScene.Stage(Kit.Holder(), Kit.Pieces());
        loader.levelFileProduction = new TextAsset(LevelScene.DataText("LevelDataProduction.txt"));
        loader.stageFile = new TextAsset(LevelScene.DataText("stagesData.txt"));
        loader.helmetParent = helmets;
        return loader;
    }

    static Transform Stage(LevelSaveLoader loader, int i) { return loader.transform.GetChild(i); }

    [Fact]
    public void SavedLevelLoadsIntoStagesWithTheirPieces()
    {
        PlayerPrefs.SetInt("ltbl", 12);
        var loader = Controller(out Transform helmets);
        FrameLoop.Step();

        // ltbl 12: stage 0 = snacks, steam nozzle, valve; stage 1 = snack, three spikes, a tray booster.
        Assert.Equal(12, loader.levelTarget);
        Assert.Equal(2, loader.transform.childCount);
        Transform s0 = Stage(loader, 0), s1 = Stage(loader, 1);
        Assert.Equal(new Vector3(22, 0, 0), s1.localPosition);
        Assert.Equal(new Vector3(1, 5, 0), s0.GetComponent<StageInstance>().spawn.localPosition);
        Assert.Equal(new Vector3(-1, -1, 0), s1.GetComponent<StageInstance>().goal.localPosition);
        Assert.Equal(new[] { "SpawnAnimated", "Goal", "LevelSides", "PlaceableTray", "Snacks", "SteamNozzle(Clone)", "Valve(Clone)" },
            s0.Cast<Transform>().Select(t => t.name));
        Assert.Equal(new Vector3(-4, -3, 0), s0.GetChild(5).localPosition);
        Assert.Equal(2, s0.Find("Snacks").childCount);
        Assert.Equal(new Vector3(1, 1, 0), s0.Find("Snacks").GetChild(1).localPosition);
        Assert.Equal(3, s1.Cast<Transform>().Count(t => t.name == "Spike(Clone)"));

        // Each spike's helmet collider moved to HelmetParent where the spike stands, and is on.
        Assert.Equal(3, helmets.childCount);
        Assert.Equal(new Vector2(26, -3), (Vector2)helmets.GetChild(0).position);
        Assert.True(helmets.GetChild(2).GetComponent<CircleCollider2D>().enabled);

        // From level 1 on, the tray booster is put at a random free spot inside the play area.
        Transform booster = s1.Find("PlaceableTray").GetChild(0);
        Assert.Equal(6, s1.GetComponent<StageSaveLoader>().getObjectType(booster.gameObject));
        Assert.NotEqual(new Vector3(4, 2, 1), booster.localPosition);
        Assert.InRange(booster.localPosition.x, -7.53f, 7.53f);
        Assert.InRange(booster.localPosition.y, -5.6f, 3.08f);
        Assert.False(s1.Find("PlaceableTray").GetComponent<PlaceableTray>().enableTutorial);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void StageFileLinesPairIntoLevelsAfterTheLevelFileAndNextPrevWrap()
    {
        PlayerPrefs.SetInt("ltbl", 30);
        var loader = Controller(out _);
        FrameLoop.Step();
        // Slot 30 = stage lines 0 and 1.
        Assert.Equal(2, loader.transform.childCount);
        Assert.Equal(new Vector3(-3, 4, 0), Stage(loader, 0).Find("SpawnAnimated").localPosition);
        Assert.Equal(new Vector3(3, 4, 0), Stage(loader, 1).Find("SpawnAnimated").localPosition);

        // Below 0 wraps to the last slot, 35 = stage lines 10 and 11.
        loader.levelTarget = 0;
        loader.loadPrev();
        Assert.Equal(35, loader.levelTarget);
        Assert.Equal(2, loader.transform.childCount);
        Assert.Equal(new Vector3(-3, 4, 0), Stage(loader, 1).Find("SpawnAnimated").localPosition);
        Assert.Equal(new Vector3(3, -2, 0), Stage(loader, 0).Find("Goal").localPosition);

        // Past the last slot wraps to level 0: one stage, its tray booster left in place for the tutorial.
        loader.loadNext();
        Assert.Equal(0, loader.levelTarget);
        Assert.Equal(1, loader.transform.childCount);
        Transform tray = Stage(loader, 0).Find("PlaceableTray");
        Assert.Equal(new Vector3(-4, 1, 0), tray.GetChild(0).localPosition);
        Assert.True(tray.GetComponent<PlaceableTray>().enableTutorial);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void AStageLoadsALineAfterItsSideWallsAreDetached()
    {
        StageCtrl ctrl = LevelPlayTests.Open(12, null);
        FrameLoop.Step();
        // StageInstance has taken the side walls out of the stage; stage 1 then loads stage 0's line.
        Transform s1 = Stage(ctrl.GetComponent<LevelSaveLoader>(), 1);
        Assert.Null(s1.Find("LevelSides"));
        s1.GetComponent<StageSaveLoader>().loadStageFromString(LevelScene.DataText("LevelDataProduction.txt").Split('\n')[12].Split(' ')[0], 12);
        Assert.Equal(new Vector3(1, 5, 0), s1.GetComponent<StageInstance>().spawn.localPosition);
        Assert.Equal(2, s1.Find("Snacks").childCount);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void LevelTargetPastTheMergedListBuildsNoStage()
    {
        PlayerPrefs.SetInt("ltbl", 36);
        var loader = Controller(out _);
        FrameLoop.Step();
        Assert.Equal(0, loader.transform.childCount);
        Assert.Contains(Debug.errors, e => e.Contains("IndexOutOfRange"));
    }
}

/// <summary>Plain prefabs for the loaders and the editor tools (names, tags, colliders and the parts the scripts read).</summary>
static class Kit
{
    static GameObject holder;

    /// <summary>Prefabs live under an inactive holder (one per test world), so they never run themselves.</summary>
    public static GameObject Holder()
    {
        if (holder != null) return holder;
        holder = new GameObject("Prefabs");
        holder.SetActive(false);
        return holder;
    }

    public static GameObject Make(string name, string tag = "Untagged", Transform parent = null)
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent ?? Holder().transform, false);
        return go;
    }

    /// <summary>The level scene's prefab list in index order (StageSaveLoader.prefabs == GeneratorTool.prefabs).</summary>
    public static GameObject[] Pieces() { return LevelScene.Pieces(Holder()); }

    /// <summary>The Generation scene's stage (StageSaveLoader + StageInstance, children 0..4 in the loaders' order, no tray script).</summary>
    public static GameObject Stage(GameObject[] pieces)
    {
        var stage = Make("Stage");
        var spawn = Make("SpawnAnimated", "Untagged", stage.transform);
        var goal = Make("Goal", "Goal", stage.transform);
        goal.AddComponent<CircleCollider2D>().isTrigger = true;
        var sides = Make("LevelSides", "Untagged", stage.transform);
        Make("Collider", "LevelSides", sides.transform).SetActive(false);
        var tray = Make("PlaceableTray", "Untagged", stage.transform);
        Make("Snacks", "Untagged", stage.transform);
        stage.AddComponent<StageSaveLoader>().prefabs = pieces;
        var instance = stage.AddComponent<StageInstance>();
        instance.spawn = spawn.transform; instance.goal = goal.transform; instance.boosters = tray.transform; instance.sides = sides.transform;
        return stage;
    }
}
