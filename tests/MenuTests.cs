// Job 5: the menu screens (MetaControl, ScreenDrag, ResolutionAdapter) and the level map (UITracker, LevelChooser).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : World
{
    const int LevelCount = 35; // map children: 0 is the start, then levels 1..34 (the data files' level count)
    readonly List<string> loaded = new List<string>();
    MetaControl mc;
    ScreenDrag sd;
    RectTransform main;

    // Level n's pin on the map is at world x 3(n-1), y 0; on screen with the map camera at x camX, y 0.
    static Vector2 LevelOnScreen(int n, float camX) { return new Vector2(640 + 80 * (3 * (n - 1) - camX), 400); }

    [Fact]
    public void SwipeToAScreenThenTapAnOpenLevelToPlayIt()
    {
        LoadMeta();
        Swipe(new Vector2(900, 400), new Vector2(500, 410));
        Assert.Equal("factory", sd.currentScreen);
        FrameLoop.Run(0.6f);
        Assert.False(mc.moving);
        Assert.Equal(Vector3.zero, GameObject.Find("MetaCanvas/Main/CheeseFactory").transform.position);

        Swipe(new Vector2(500, 400), new Vector2(900, 400));
        FrameLoop.Run(0.6f);
        Assert.Equal("meta", sd.currentScreen);
        Assert.Equal(Vector3.zero, main.position);

        GameObject.Find("MetaCanvas/Main/RatMaker/LevelsButton").GetComponent<Button>().onClick.Invoke();
        FrameLoop.Run(0.6f);
        Assert.Equal("levels", sd.currentScreen);
        Assert.Equal(Vector3.zero, GameObject.Find("MetaCanvas/Main/LevelChooser").transform.position);

        Input.mousePosition = new Vector2(1000, 300); // drag the map 240 px to the left: the camera goes 3 units right
        Input.SetMouseButton(0, true);
        for (int x = 1000; x >= 760; x -= 40) { Input.mousePosition = new Vector2(x, 300); FrameLoop.Step(); }
        Input.SetMouseButton(0, false);
        FrameLoop.Step();
        Assert.Equal(3f, Camera.main.transform.position.x, 3);

        Tap(LevelOnScreen(2, 3)); // locked: level 1 has no stars yet
        FrameLoop.Run(0.2f);
        Assert.Equal(new[] { "Meta" }, loaded);
        Assert.False(PlayerPrefs.HasKey("ltbl"));

        Tap(LevelOnScreen(1, 3));
        RunUntil(() => loaded.Contains("LevelBase"), 10, "the level to load");
        Assert.Equal(0, PlayerPrefs.GetInt("ltbl"));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void LevelsOpenAfterAPlayedLevelAndShowTheirStars()
    {
        PlayerPrefs.SetInt("sgl0", 3);
        PlayerPrefs.SetInt("sgl1", 1);
        LoadMeta();
        Transform levels = GameObject.Find("Levels").transform;
        bool Lid(int n) { return levels.GetChild(n).GetChild(4).gameObject.activeSelf; }
        int Stars(int n) { int s = 0; for (int j = 1; j <= 3; j++) if (levels.GetChild(n).GetChild(j).gameObject.activeSelf) s++; return s; }

        Assert.False(Lid(1)); Assert.False(Lid(2)); Assert.False(Lid(3)); // 3 opens on level 2's star ("sgl1")
        Assert.True(Lid(4)); Assert.True(Lid(33));
        Assert.Equal(3, Stars(1)); Assert.Equal(1, Stars(2)); Assert.Equal(0, Stars(3));
        Assert.Equal("4/102", GameObject.Find("MetaCanvas/Main/LevelChooser/Progress").GetComponent<Text>().text);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void BackFromALevelTheMapShowsItsStarsPopInAndTheNextLidOpen()
    {
        PlayerPrefs.SetInt("ltbl", 0);
        foreach (int stars in new[] { 2, 3 })
        {
            PlayerPrefs.SetInt("sgl0", stars); // as the win screen saves them, before "level menu"
            LoadMeta(levelSelect: true);
            Transform levels = GameObject.Find("Levels").transform;
            Assert.Equal("levels", sd.currentScreen);
            Assert.Equal(Vector3.zero, levels.GetChild(1).GetChild(1).localScale);
            Assert.True(levels.GetChild(2).GetChild(4).gameObject.activeSelf);
            FrameLoop.Run(5f);
            Assert.Equal(Vector3.zero, GameObject.Find("MetaCanvas/Main/LevelChooser").transform.position);
            Assert.Equal(Vector3.one, levels.GetChild(1).GetChild(stars).localScale);
            Assert.False(levels.GetChild(2).GetChild(4).GetComponent<SpriteRenderer>().enabled);
            Assert.Equal(stars == 3 ? 1f : 2f, mc.profileButton.lidBounceTime); // a lid flew to the counter only for three
            Assert.Empty(Debug.errors);
        }
    }

    [Fact]
    public void SwipesMoveOnlyWhereTheScreenAllows()
    {
        LoadMeta();
        Swipe(new Vector2(640, 400), new Vector2(640.5f, 400)); // a tap, not a swipe
        Assert.False(mc.moving);

        Swipe(new Vector2(900, 400), new Vector2(500, 400));
        Swipe(new Vector2(500, 400), new Vector2(900, 400)); // back while the slide runs: ignored
        FrameLoop.Run(0.6f);
        Assert.Equal("factory", sd.currentScreen);
        Assert.Equal(Vector3.zero, GameObject.Find("MetaCanvas/Main/CheeseFactory").transform.position);
        Swipe(new Vector2(900, 400), new Vector2(500, 400)); // further left: nothing there
        Assert.False(mc.moving);
        Assert.Equal("factory", sd.currentScreen);

        Swipe(new Vector2(500, 400), new Vector2(900, 400));
        FrameLoop.Run(0.6f);
        Swipe(new Vector2(500, 400), new Vector2(900, 400));
        FrameLoop.Run(0.6f);
        Assert.Equal("shop", sd.currentScreen);
        Assert.Equal(Vector3.zero, GameObject.Find("MetaCanvas/Main/IAP").transform.position);
        Swipe(new Vector2(500, 400), new Vector2(900, 400));
        Assert.False(mc.moving);
        Swipe(new Vector2(900, 400), new Vector2(500, 400));
        FrameLoop.Run(0.6f);
        Assert.Equal("meta", sd.currentScreen);
        Assert.Equal(Vector3.zero, main.position);
    }

    [Fact]
    public void CheatTapsCountOnlyInOrderAndAMissStartsOver()
    {
        LoadMeta();
        Transform levels = GameObject.Find("Levels").transform;
        Assert.True(mc.ratMakerTutObjects[0].activeSelf);
        Vector2[] corners = { new Vector2(20, 20), new Vector2(1260, 20), new Vector2(1260, 780), new Vector2(20, 780) };

        Tap(corners[0]); Tap(corners[1]); Tap(new Vector2(640, 400)); Tap(corners[2]); Tap(corners[3]);
        Assert.Equal(0, PlayerPrefs.GetInt("sgl10"));

        foreach (var p in corners) Tap(p);
        Assert.Equal(1, PlayerPrefs.GetInt("sgl10"));
        Assert.False(levels.GetChild(33).GetChild(4).gameObject.activeSelf);
        Assert.False(mc.ratMakerTutObjects[0].activeSelf);

        foreach (var p in corners) Tap(p);
        Assert.Equal(99, PlayerPrefs.GetInt("cs2"));

        foreach (var p in corners) Tap(p);
        Assert.Equal(0, PlayerPrefs.GetInt("sgl10"));
        Assert.Equal(-1, PlayerPrefs.GetInt("rhbt0"));
        Assert.True(levels.GetChild(2).GetChild(4).gameObject.activeSelf);
        Assert.Equal(0, mc.cheatIndex);
    }

    // --- the Meta scene, as its objects are named and joined ---

    void LoadMeta(bool levelSelect = false)
    {
        PlayerPrefs.SetString("username", "spectator"); // the naming popup was dismissed before
        GameObject gc = GameObject.Find("GlobalControl") ?? global::Boot.BuildGlobalControl();
        SceneManager.sceneBuilder = name => { loaded.Add(name); if (name == "Meta") BuildMeta(); };
        var sc = gc.GetComponent<SceneControl>();
        if (levelSelect) { sc.loadLevelSelect(); FrameLoop.Step(); } // the win screen's "level menu", behind the loading screen
        else sc.loadScene("Meta");
        FrameLoop.Step();
    }

    void Swipe(Vector2 from, Vector2 to)
    {
        var pd = new PointerEventData(EventSystem.current) { position = from, pointerDrag = sd.gameObject };
        sd.OnBeginDrag(pd);
        pd.position = to;
        if (pd.pointerDrag == sd.gameObject) sd.OnDrag(pd);
        if (pd.pointerDrag == sd.gameObject) sd.OnEndDrag(pd);
        FrameLoop.Step();
    }

    static void Tap(Vector2 p)
    {
        Input.mousePosition = p;
        Input.SetMouseButton(0, true);
        FrameLoop.Step();
        Input.SetMouseButton(0, false);
        FrameLoop.Step();
    }

    static SpriteRenderer Sprite(string name, GameObject parent)
    {
        var r = Make<SpriteRenderer>(name, parent);
        r.sprite = global::Boot.Blank(name);
        return r;
    }

    static GameObject At(string name, GameObject parent, float x, float y)
    {
        var go = Make(name, parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    void BuildMeta()
    {
        GameObject prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        GameObject reward = Make("LevelRewardVisual", prefabs);
        var visual = reward.AddComponent<LevelRewardVisual>();
        visual.glow1 = Sprite("Glow1", reward); visual.glow2 = Sprite("Glow2", reward);
        visual.glowCenter = Sprite("GlowCenter", reward); visual.rewardIcon = Sprite("GameObject", reward);

        GameObject canvas = Make("MetaCanvas");
        mc = canvas.AddComponent<MetaControl>();
        main = (RectTransform)Make<ResolutionAdapter>("Main", canvas).transform;
        GameObject m = main.gameObject;
        GameObject ratMaker = Make("RatMaker", m);
        GameObject factory = Make("CheeseFactory", m);
        Make("IAP", m);
        GameObject chooser = Make("LevelChooser", m);
        GameObject achievements = Make("Achievements", m);
        Make("Scroll View", achievements);
        sd = Make<ScreenDrag>("ScreenDrag", m);
        sd.metacontrol = mc;
        // Where Main goes to show each screen: 0 here, 1 the factory (right), 2 achievements (below), 3 the shop (left), 4 the levels (above).
        mc.partLocations = new[] { At("Here", m, 0, 0).transform, At("ToFactory", m, -1280, 0).transform,
            At("ToAchievements", m, 0, 800).transform, At("ToShop", m, 1280, 0).transform, At("ToLevels", m, 0, -800).transform };
        Button levelsButton = Make<Button>("LevelsButton", ratMaker);
        levelsButton.onClick.AddListener(() => mc.move(4));
        GameObject tutorial = Make("Tutorial", ratMaker);
        tutorial.SetActive(false);
        var select = Make<SelectCheese>("Factory", factory);
        select.enabled = false; // the factory's own job; here only its texts are refreshed on a move
        select.sd = sd;
        Make<LevelChooser>("Chooser", chooser).progressText = MakeText("Progress", chooser);
        var options = Make<ProximityOptions>("ProximityOptions", canvas);
        var info = Make<InfoList>("InfoList", canvas);
        info.transform.position = new Vector3(1180, 60, 0);
        ((RectTransform)info.transform).sizeDelta = new Vector2(160, 80);

        GameObject camObject = Make("Main Camera");
        camObject.tag = "MainCamera";
        camObject.transform.position = new Vector3(0, 0, -10);
        camObject.AddComponent<Camera>();
        var bg = Sprite("BG", camObject);
        foreach (string layer in new[] { "Cities", "CitiesFront" })
        {
            GameObject l = Make(layer, camObject);
            for (int i = 0; i < 2; i++) Make("Light", Make("City" + i, l));
        }
        Sprite("Tile", Make("Top", camObject));
        Sprite("Tile", Make("Ground", camObject));
        GameObject pipes2 = Make("Pipes2", camObject), pipes3 = Make("Pipes3", camObject);
        Sprite("Pipe", pipes2); Sprite("Pipe", pipes3);

        GameObject levels = Make("Levels");
        for (int i = 0; i < LevelCount; i++)
        {
            GameObject level = At(i == 0 ? "Start" : "Level" + i, levels, 3 * (i - 1), 0);
            Make("Pin", level);
            for (int j = 1; j <= 3; j++) Make("Star" + j, level).SetActive(false);
            Sprite("Lid", level);
        }
        var rewards = levels.AddComponent<LevelRewards>();

        var tracker = camObject.AddComponent<UITracker>();
        tracker.levelFileProduction = mc.levelFileProduction = new TextAsset(LevelScene.DataText("LevelDataProduction.txt"));
        tracker.stageFile = mc.stageFile = new TextAsset(LevelScene.DataText("stagesData.txt"));
        tracker.velOnPress = 0.0125f; tracker.velOnRelease = 0.0125f; tracker.slowDown = 0.9f;
        tracker.pipes2 = global::Boot.Blanks(2); tracker.pipes3 = global::Boot.Blanks(2);
        tracker.pipes2Parent = pipes2.transform; tracker.pipes3Parent = pipes3.transform;
        tracker.levelRewards = rewards; tracker.iconChooser = options; tracker.infoList = info;
        tracker.metaCtrl = mc; tracker.sd = sd; tracker.main = main;
        tracker.bg = bg.transform; tracker.visualParent = levels.transform;
        tracker.forceCurve = global::Boot.Linear();

        rewards.rewardVisualPrefab = reward; rewards.transparentLid = global::Boot.Blank("clear");
        rewards.factory = select; rewards.rewardParent = Make("Rewards").transform;
        rewards.mc = mc; rewards.tracker = tracker; rewards.iconChooser = options;
        rewards.colors = new[] { Color.red, Color.green, Color.blue, Color.yellow, Color.white, Color.cyan };
        rewards.sprites = global::Boot.Blanks(6);

        mc.factory = select; mc.tracker = tracker; mc.main = main; mc.sd = sd; mc.levelParent = levels.transform;
        mc.moveCurve = global::Boot.Linear(); mc.moveSpeed = 2; mc.starSpawnCurve = global::Boot.Linear();
        mc.ratMakerTutObjects = new[] { tutorial };
        var profile = Make<ProfileButton>("ProfileButton", canvas);
        profile.lidCount = Make("LidCount", profile.gameObject).transform;
        profile.proximitySettings = options; profile.bounceCurve = global::Boot.Linear();
        GameObject flyer = Make("LidFlyer", prefabs);
        flyer.AddComponent<LidFlyer>();
        mc.profileButton = profile; mc.uiTarget = profile.lidCount; mc.lidFlyerPrefab = flyer;
        mc.cheatRects = new[] { new Rect(0, 0, .1f, .1f), new Rect(.9f, 0, .1f, .1f), new Rect(.9f, .9f, .1f, .1f), new Rect(0, .9f, .1f, .1f) };
    }
}
