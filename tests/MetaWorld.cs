// Test helper: the game started as the host starts it (boot scene, then the host's "Meta" scene), with the menu's
// parts at hand for the menu tests.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public abstract class MetaWorld : World, IDisposable
{
    protected GameObject gc;
    protected MetaControl mc;
    protected ScreenDrag sd;
    protected UITracker tracker;
    protected Transform levels;
    protected LevelRewards rewards;
    protected AchievementControlMeta acm;
    protected ExtraBoosterMeta shop;
    protected StoreControl store;
    protected SelectCheese factory;
    protected SpawnHoleController holes;
    protected ProfileButton profile;
    protected ProximityOptions proximity;
    protected IconChooser chooser;

    /// <summary>Each test starts from a fresh save, as the menu's reset leaves it.</summary>
    protected MetaWorld() { SceneControl.resetEverything(); }

    /// <summary>No script may have thrown (the engine only logs what a script throws).</summary>
    public new void Dispose()
    {
        var errors = Debug.errors.ToList();
        base.Dispose();
        Xunit.Assert.Empty(errors);
    }

    /// <summary>The boot scene, then the menu; one frame run.</summary>
    protected void StartGame(bool levelSelect = false)
    {
        Program.RegisterScenes();
        SceneManager.LoadScene("Boot");
        gc = GameObject.Find("GlobalControl");
        LoadMeta(levelSelect);
    }

    /// <summary>A device, whose boot clock runs on across restarts, with its saved prefs in this file.</summary>
    protected static void OnDevice(string prefsFile)
    {
        Application.platform = RuntimePlatform.Android;
        PlayerPrefs.UseFile(prefsFile);
    }

    /// <summary>The game closes and starts afresh on the same device, reading its saved prefs back.</summary>
    protected static void Restart(string prefsFile)
    {
        FrameLoop.Reset();
        OnDevice(prefsFile);
    }

    /// <summary>Opens the menu as SceneControl does (on its level map, as after a level, when asked); one frame run.</summary>
    protected void LoadMeta(bool levelSelect = false)
    {
        var sc = gc.GetComponent<SceneControl>();
        if (levelSelect) { sc.loadLevelSelect(); FrameLoop.Step(); }
        else sc.loadScene("Meta");
        mc = UnityEngine.Object.FindObjectOfType<MetaControl>();
        sd = mc.sd; tracker = mc.tracker; levels = mc.levelParent; factory = mc.factory;
        rewards = tracker.levelRewards; profile = mc.profileButton;
        proximity = profile.proximitySettings; chooser = proximity.icon.GetComponent<IconChooser>();
        acm = UnityEngine.Object.FindObjectOfType<AchievementControlMeta>();
        shop = rewards.extraMeta;
        store = UnityEngine.Object.FindObjectOfType<StoreControl>();
        holes = UnityEngine.Object.FindObjectOfType<SpawnHoleController>();
        FrameLoop.Step();
    }

    /// <summary>The menu's button to the level map.</summary>
    protected void ToLevels() { Press("MetaCanvas/Main/RatMaker/LevelsButton"); RunUntil(() => !mc.moving, 120, "the move to the map"); FrameLoop.Step(); }

    /// <summary>A finger swipe over the menu (ScreenDrag), as the event system hands it on.</summary>
    protected void Swipe(Vector2 from, Vector2 to)
    {
        var pd = new PointerEventData(EventSystem.current) { position = from, pointerDrag = sd.gameObject };
        sd.OnBeginDrag(pd);
        pd.position = to;
        if (pd.pointerDrag == sd.gameObject) sd.OnDrag(pd);
        if (pd.pointerDrag == sd.gameObject) sd.OnEndDrag(pd);
        FrameLoop.Step();
    }

    /// <summary>Presses the scene's button at this path.</summary>
    protected static void Press(string path) { Click(GameObject.Find(path).GetComponent<UnityEngine.UI.Button>()); }

    protected static void Click(UnityEngine.UI.Button b) { b.OnPointerClick(Pointer(b.transform.position)); }

    protected static PointerEventData Pointer(Vector3 at) { return new PointerEventData(EventSystem.current) { position = at }; }

    /// <summary>A finger tap on a point of the screen.</summary>
    protected static void Tap(Vector2 p)
    {
        Input.mousePosition = p;
        Input.SetMouseButton(0, true); FrameLoop.Step();
        Input.SetMouseButton(0, false); FrameLoop.Step();
    }

    /// <summary>A finger tap on a point of the map.</summary>
    protected static void Tap(Vector3 world) { Tap((Vector2)Camera.main.WorldToScreenPoint(world)); }

    /// <summary>Another player's record in the database stand-in, as their own game would have written it.</summary>
    protected static void Seed(string uid, string name, int level, int sticker, int lids, double latitude = 50, double longitude = 5)
    {
        Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference.Child("users/" + uid).SetValueAsync(new System.Collections.Generic.Dictionary<string, object>
        {
            ["PlayerName"] = name, ["Score"] = level.ToString(), ["StickerType"] = sticker.ToString(),
            ["competitiveScore"] = lids.ToString(), ["latitude"] = latitude, ["longitude"] = longitude,
        });
    }
}
