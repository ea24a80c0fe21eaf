// Test helper: GlobalControl from the host's boot code and the "Meta" scene (menu, achievements, shop, factory
// juices, level map with rewards and stickers, profile) built as the scene holds it, for MetaShopTests and ProfileTests.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public abstract class MetaWorld : World, IDisposable
{
    protected GameObject gc;
    protected MetaControl mc;
    protected UITracker tracker;
    protected Transform levels;
    protected LevelRewards rewards;
    protected AchievementControlMeta acm;
    protected ExtraBoosterMeta shop;
    protected StoreControl store;
    protected SelectCheese factory;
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

    /// <summary>GlobalControl, then the Meta scene; one frame run.</summary>
    protected void StartGame()
    {
        gc = Boot.BuildGlobalControl();
        gc.GetComponent<GlobalThings>().achRewards = Boot.Blanks(11); // reward index 10 is dust
        gc.AddComponent<LocationGetter>();
        SceneManager.sceneBuilder = name => { if (name == "Meta") BuildMeta(); };
        LoadMeta();
    }

    protected static void LoadMeta() { SceneManager.LoadScene("Meta"); FrameLoop.Step(); }

    /// <summary>The menu's button to the level map.</summary>
    protected void ToLevels() { mc.move(4); RunUntil(() => !mc.moving, 120, "the move to the map"); FrameLoop.Step(); }

    /// <summary>A finger tap on a point of the map.</summary>
    protected static void Tap(Vector3 world)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(world);
        Input.SetMouseButton(0, true); FrameLoop.Step();
        Input.SetMouseButton(0, false); FrameLoop.Step();
    }

    void BuildMeta()
    {
        var prefabs = Make("Prefabs"); // prefab assets: not in the running scene
        prefabs.SetActive(false);
        var cam = Make<Camera>("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        var canvas = Make("MetaCanvas");
        mc = canvas.AddComponent<MetaControl>();
        var main = Make("Main", canvas);
        foreach (var screen in new[] { "RatMaker", "Achievements", "CheeseFactory", "IAP", "LevelChooser" }) Make(screen, main);
        main.AddComponent<ResolutionAdapter>();
        var sd = Make<ScreenDrag>("Swipe", main);
        sd.metacontrol = mc;

        // Achievements: cards from AchPrefab, rewards that fly, sparkles.
        var bling = Make<Bling>("Bling", prefabs);
        bling.speed = 2;
        var reward = Make<Reward>("Reward", prefabs);
        reward.gameObject.AddComponent<Image>();
        MakeText("Count", reward.gameObject);
        reward.blingPrefab = bling.gameObject;
        var card = Make<Achievement>("Achievement", prefabs);
        Make<Slider>("Slider", card.gameObject);
        Make<Button>("Claim", card.gameObject).gameObject.SetActive(false);
        foreach (var t in new[] { "BarText", "NameText", "DescText" }) MakeText(t, card.gameObject);
        Wire(card).shakeInterval = 1;
        var scroll = Make("Scroll View", main.transform.Find("Achievements").gameObject);
        acm = scroll.AddComponent<AchievementControlMeta>();
        acm.AchPrefab = card.gameObject; acm.rewardPrefab = reward.gameObject; acm.blingPrefab = bling.gameObject;
        acm.content = Make("Content", Make("Viewport", scroll)).transform;
        acm.blingTargets = new[] { Make("Sparkles", scroll).transform };
        Wire(acm).speed = 2;

        // Shop: boosters for dust, the dust display, prices.
        var iap = main.transform.Find("IAP").gameObject;
        store = Make<StoreControl>("Store", iap);
        store.dustText = new[] { MakeText("Dust", iap), MakeText("ShopDust", iap) };
        shop = Make<ExtraBoosterMeta>("Boosters", iap);
        shop.acm = acm;
        shop.normi = ShopItem(shop, "Super", "1000");
        shop.dubbel = ShopItem(shop, "Gravity", "2000");
        shop.img1 = Make("Img", shop.normi.gameObject).transform;
        shop.img2 = Make("Img", shop.dubbel.gameObject).transform;
        Wire(shop).confirmation.SetActive(false);
        shop.claimable.SetActive(false);

        // Factory: the juices whose locks level rewards open.
        factory = Make<SelectCheese>("ShowContentInMachine", main.transform.Find("CheeseFactory").gameObject);
        factory.sd = sd;
        factory.getMoreGurrencyButton = MakeText("GetMore", factory.gameObject).gameObject;
        factory.sliders = Enumerable.Range(0, 4).Select(i => Make<Slider>("Slider" + i, factory.gameObject)).ToArray();
        factory.gooPrices = Enumerable.Range(0, 5).Select(i =>
        {
            var juice = Make<JuiceDrag>("Juice" + i, factory.gameObject);
            juice.gameObject.AddComponent<Image>();
            Make<Image>("Icon", juice.gameObject);
            return MakeText("Price", juice.gameObject);
        }).ToArray();
        Wire(factory);

        // Level map: level nodes (child 0 is no level; children 1-3 stars, 4 the lid), the camera that tracks it.
        levels = Make("LevelVisuals").transform;
        for (int i = 0; i < 40; i++)
        {
            var node = Make("Level" + i, levels.gameObject);
            node.transform.position = new Vector3(1.5f * i, -2, 0);
            for (int j = 0; j < 4; j++) Make(j == 0 ? "Button" : "Star" + j, node).SetActive(j == 0);
            Make<SpriteRenderer>("Lid", node).sprite = Boot.Blank("lid");
        }
        tracker = cam.gameObject.AddComponent<UITracker>();
        foreach (var part in new[] { "Cities", "CitiesFront" }) Make("Light", Make("Block", Make(part, cam.gameObject)));
        foreach (var part in new[] { "Top", "Ground" }) Make<SpriteRenderer>("Tile", Make(part, cam.gameObject)).sprite = Boot.Blank();
        tracker.bg = Make<SpriteRenderer>("BG", cam.gameObject).transform;
        tracker.bg.GetComponent<SpriteRenderer>().sprite = Boot.Blank();
        tracker.pipes2Parent = Make("Pipes2").transform; tracker.pipes3Parent = Make("Pipes3").transform;
        Make<SpriteRenderer>("Pipe", tracker.pipes2Parent.gameObject); Make<SpriteRenderer>("Pipe", tracker.pipes3Parent.gameObject);
        tracker.velOnPress = 0.01f; tracker.velOnRelease = 0.01f; tracker.slowDown = 0.9f;
        tracker.forceCurve = Boot.Linear();
        tracker.metaCtrl = mc; tracker.sd = sd; tracker.main = main.GetComponent<RectTransform>(); tracker.visualParent = levels;
        var chooserPanel = main.transform.Find("LevelChooser").gameObject;
        tracker.infoList = Make<InfoList>("InfoList", chooserPanel);
        tracker.infoList.transform.position = new Vector3(5000, 5000, 0);

        // Rewards on the map and the players' stickers.
        var visual = Make<LevelRewardVisual>("RewardVisual", prefabs);
        visual.rewardIcon = Make<SpriteRenderer>("GameObject", visual.gameObject);
        Wire(visual);
        var sticker = Make<SpriteRenderer>("Sticker", prefabs).gameObject.AddComponent<PlayerIcon>();
        Make<MeshRenderer>("Name", sticker.gameObject);
        sticker.text = sticker.transform.GetChild(0).gameObject.AddComponent<TextMesh>();
        rewards = levels.gameObject.AddComponent<LevelRewards>();
        rewards.rewardVisualPrefab = visual.gameObject; rewards.transparentLid = Boot.Blank("transparent");
        rewards.factory = factory; rewards.extraMeta = shop; rewards.rewardParent = Make("Rewards").transform;
        rewards.mc = mc; rewards.tracker = tracker;
        rewards.stickerSprites = Boot.Blanks(6); rewards.stickers = new[] { sticker.gameObject };
        rewards.colors = new Color[6]; rewards.sprites = Boot.Blanks(6);
        tracker.levelRewards = rewards;

        // Profile: the button with the leaders, the naming panel with the icon chooser.
        profile = Make<ProfileButton>("Profile", chooserPanel);
        profile.iconSprites = rewards.stickerSprites;
        profile.leaders = Enumerable.Range(0, 3).Select(i =>
        {
            var icon = Make<Image>("Icon", Make("Leader" + i, profile.gameObject));
            MakeText("Text", Make("Name", icon.gameObject)); MakeText("Text", Make("Score", icon.gameObject));
            return icon.transform.parent.gameObject;
        }).ToArray();
        Wire(profile).profileInfo.SetActive(false);
        profile.uITracker = tracker; profile.levelRewards = rewards;
        proximity = Make<ProximityOptions>("Proximity", chooserPanel);
        proximity.gameObject.AddComponent<Image>().enabled = false;
        chooser = Make<IconChooser>("Icon", proximity.gameObject);
        chooser.sd = sd;
        proximity.icon = chooser.gameObject;
        proximity.naming = Make("Naming", proximity.gameObject);
        proximity.nameInput = MakeText("Input", proximity.naming, "");
        Wire(proximity).profileButton = profile;
        foreach (var panel in new[] { proximity.question, proximity.naming, proximity.icon }) panel.SetActive(false);
        profile.proximitySettings = proximity;
        rewards.iconChooser = proximity; tracker.iconChooser = proximity;

        // The menu itself.
        mc.levelFileProduction = new TextAsset(LevelScene.DataText("LevelDataProduction.txt"));
        mc.stageFile = new TextAsset(LevelScene.DataText("stagesData.txt"));
        mc.factory = factory; mc.levelParent = levels; mc.tracker = tracker; mc.sd = sd;
        mc.main = main.GetComponent<RectTransform>(); mc.profileButton = profile; mc.uiTarget = profile.transform;
        mc.partLocations = Enumerable.Range(0, 5).Select(i => Make("Location" + i, canvas).transform).ToArray();
        mc.partLocations[4].position = new Vector3(0, -800, 0); // the map is a screen above: main moves down
        mc.cheatRects = new[] { new Rect(0, 0, 0.01f, 0.01f) };
    }

    static Transform ShopItem(ExtraBoosterMeta shop, string name, string price)
    {
        var item = Make(name, shop.gameObject);
        Make<PriceColor>("Price", item).gameObject.AddComponent<Text>().text = price;
        return item.transform;
    }

    /// <summary>Fills the inspector fields still empty: GameObjects, Transforms and engine components as children named
    /// after the field, Sprites as blanks. Script references are left to the caller.</summary>
    protected static T Wire<T>(T c) where T : Component
    {
        foreach (FieldInfo f in typeof(T).GetFields())
        {
            Type t = f.FieldType;
            if (f.GetValue(c) != null || !(t == typeof(GameObject) || t == typeof(Sprite) || typeof(Component).IsAssignableFrom(t) && (t.Namespace ?? "").StartsWith("UnityEngine"))) continue;
            if (t == typeof(Sprite)) f.SetValue(c, Boot.Blank(f.Name));
            else if (t == typeof(GameObject)) f.SetValue(c, Make(f.Name, c.gameObject));
            else f.SetValue(c, Make(f.Name, c.gameObject).AddComponent(t));
        }
        return c;
    }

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
