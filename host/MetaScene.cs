// The engine's part for the menu scene ("Meta"): its prefabs and the objects the menu scripts look up or are handed, built in code.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the menu scene entirely in code: Build creates every object and wires the scripts' fields
/// to each other, and the private builders below each return the one component that later steps
/// must hand on. The helpers At, Button, Image and Sprite place a named child at a local position
/// and add one component.
/// </summary>
public static class MetaScene
{
    /// <summary>
    /// Builds the menu scene. The canvas works in screen pixels: Main shows the rat maker at the origin and slides by a
    /// screen to show the others (ResolutionAdapter places them). The level map is in world units before the camera.
    /// </summary>
    public static void Build()
    {
        // Prefabs sit under an inactive holder: they neither run nor are found, and their clones are active.
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        // The menu's Buttons and drag handlers receive pointer events only when an EventSystem is
        // in the scene.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var canvas = new GameObject("MetaCanvas");
        // MetaControl is the hub: most builders below get mc, and several of its fields are filled
        // only after those builders return.
        var mc = canvas.AddComponent<MetaControl>();
        var main = Boot.Child(canvas, "Main");
        main.AddComponent<ResolutionAdapter>();
        // The five screens are children of Main, so moving Main carries all of them together.
        GameObject ratMaker = Boot.Child(main, "RatMaker"), factory = Boot.Child(main, "CheeseFactory"), shop = Boot.Child(main, "IAP"),
            levelChooser = Boot.Child(main, "LevelChooser"), achievements = Boot.Child(main, "Achievements");
        var sd = Boot.Child(main, "ScreenDrag").AddComponent<ScreenDrag>();
        // ScreenDrag is created first because the factory, the rat maker, the tutorials, the map
        // camera and the icon chooser all take it.
        sd.metacontrol = mc;
        // Where Main goes for each move, as children of Main (so each move is relative to the screen shown): 0 stays,
        // 1 the factory (right), 2 one screen down (achievements, or back from the map), 3 the shop (left), 4 the map (up).
        mc.partLocations = new[] { At(main, "Here", 0, 0), At(main, "ToFactory", -1280, 0), At(main, "ToAchievements", 0, 800),
            At(main, "ToShop", 1280, 0), At(main, "ToLevels", 0, -800) }.Select(g => g.transform).ToArray();
        // Every call to Boot.Linear makes a new curve, so these fields do not share one curve
        // instance.
        mc.moveCurve = Boot.Linear(); mc.moveSpeed = 2; mc.starSpawnCurve = Boot.Linear();
        mc.timerColor = Color.yellow; mc.collectColor = Color.green;
        // Four squares, each 0.1 by 0.1 in a unit square, taken in turn from (0,0), (0.9,0),
        // (0.9,0.9) and (0,0.9).
        mc.cheatRects = new[] { new Rect(0, 0, .1f, .1f), new Rect(.9f, 0, .1f, .1f), new Rect(.9f, .9f, .1f, .1f), new Rect(0, .9f, .1f, .1f) };
        mc.fadeSprite = Boot.Child(canvas, "Fade").AddComponent<FadeSprite>();
        // LevelScene.DataText reads the file from Assets/Resources, looking upward from the
        // program's folder, and throws FileNotFoundException if no folder has it, so the menu
        // cannot be built without the shipped data files.
        mc.levelFileProduction = new TextAsset(LevelScene.DataText("LevelDataProduction.txt"));
        mc.stageFile = new TextAsset(LevelScene.DataText("stagesData.txt"));
        // The numbers passed to move index partLocations: 4 slides Main up to the map, and 2
        // slides it one screen down. Button positions are canvas pixels relative to the screen's
        // own object.
        Button(ratMaker, "LevelsButton", 640, 740, () => mc.move(4));
        Button(ratMaker, "AchievementsButton", 640, 160, () => mc.move(2));
        Button(levelChooser, "Back", 640, 40, () => mc.move(2));
        // The achievements screen goes back with move(4), the reverse of the rat maker's move(2).
        Button(achievements, "Back", 640, 760, () => mc.move(4));

        // The order matters: the factory must exist before the tutorials and the rewards use
        // mc.factory, Shop needs the AchievementControlMeta from Achievements, and RatMaker
        // returns the SpawnHoleController that the tutorials take.
        mc.factory = Factory(holder, factory, sd, mc);
        var acm = Achievements(holder, achievements);
        var extra = Shop(shop, acm);
        var holes = RatMaker(holder, ratMaker, sd, mc);
        Fiesta(ratMaker);

        // The level map: node 0 is the start, then a node per level the menu counts (MetaControl.levelAmount), each
        // with its button, three stars and a lid (children 0 to 4).
        var levels = new GameObject("LevelVisuals");
        var chooser = Boot.Child(levelChooser, "Chooser").AddComponent<LevelChooser>();
        // The count of level-map nodes comes from the two data files: the level file's line count
        // plus half the stage file's, rounded, minus two. Split('\n') counts a trailing newline as
        // one more empty line. With 10 and 5 pieces: 10 + RoundToInt(2.5) - 2 = 10 + 2 - 2 = 10,
        // since Mathf.RoundToInt rounds a .5 to the even number.
        int levelAmount = mc.levelFileProduction.text.Split('\n').Length + Mathf.RoundToInt(mc.stageFile.text.Split('\n').Length * 0.5f) - 2;
        // The loop is inclusive, so it builds levelAmount + 1 nodes: Start at i = 0, then Level1
        // to LevelN.
        for (int i = 0; i <= levelAmount; i++)
        {
            // Nodes sit 1.5 world units apart on one row: Start at x = -1.5, Level1 at 0, Level2
            // at 1.5.
            var node = At(levels, i == 0 ? "Start" : "Level" + i, 1.5f * (i - 1), 0);
            var button = Boot.Child(node, "Button");
            // Only the level nodes get a working button; Start keeps an empty Button child so that
            // every node has the same child slots.
            if (i > 0)
            {
                // The level's button (UILevelButton): its Text is the level as "ltbl" holds it, zero-based.
                button.AddComponent<Button>();
                // Level1 shows "0", Level2 "1", one less than the node's number.
                button.AddComponent<Text>().text = "" + (i - 1);
                button.AddComponent<UILevelButton>().levelChooser = chooser;
            }
            // Every node's three stars start hidden.
            for (int j = 1; j <= 3; j++) Boot.Child(node, "Star" + j).SetActive(false);
            // Each lid is a SpriteRenderer holding a blank sprite named after it.
            Sprite(node, "Lid");
        }
        mc.levelParent = levels.transform;
        // The tracker is built only now because it needs the finished level parent and Main's
        // RectTransform.
        var tracker = MapCamera(levels, mc, sd, (RectTransform)main.transform);
        mc.tracker = tracker;
        mc.main = (RectTransform)main.transform;
        mc.sd = sd;

        chooser.progressText = LevelScene.Label(levelChooser, "Progress");
        chooser.ratChooser = RatChooser(holder, levelChooser);
        // The info list sits at (1180, 60) on the level chooser screen and is sized 160 by 80.
        tracker.infoList = At(levelChooser, "InfoList", 1180, 60).AddComponent<InfoList>();
        ((RectTransform)tracker.infoList.transform).sizeDelta = new Vector2(160, 80);

        // LevelRewards sits on the map's root and is linked both ways with the tracker, which gets
        // it as levelRewards.
        var rewards = levels.AddComponent<LevelRewards>();
        tracker.levelRewards = rewards;
        rewards.factory = mc.factory; rewards.extraMeta = extra; rewards.mc = mc; rewards.tracker = tracker;
        rewards.rewardParent = new GameObject("Rewards").transform;
        rewards.transparentLid = Boot.Blank("transparentLid");
        // Six colours, six reward sprites and six sticker sprites, one for each of the six icons
        // the icon chooser offers.
        rewards.colors = new[] { Color.yellow, Color.green, Color.blue, Color.red, Color.white, Color.cyan };
        rewards.sprites = Boot.Blanks(6);
        rewards.stickerSprites = Boot.Blanks(6);
        // The reward visual is a prefab under the inactive holder; its four glow and icon parts
        // are SpriteRenderers with blank sprites.
        var visual = Boot.Child(holder, "LevelRewardVisual").AddComponent<LevelRewardVisual>();
        visual.glow1 = Sprite(visual.gameObject, "Glow1"); visual.glow2 = Sprite(visual.gameObject, "Glow2");
        visual.glowCenter = Sprite(visual.gameObject, "GlowCenter"); visual.rewardIcon = Sprite(visual.gameObject, "GameObject");
        // The close curve runs from 1 down to 0.
        visual.closeCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        visual.liveCurve = LevelScene.Arc();
        rewards.rewardVisualPrefab = visual.gameObject;
        // The sticker prefab is a sprite with a PlayerIcon; its Name child draws a TextMesh
        // through the MeshRenderer added just before it.
        var sticker = Sprite(holder, "Sticker").gameObject.AddComponent<PlayerIcon>();
        var stickerName = Boot.Child(sticker.gameObject, "Name");
        stickerName.AddComponent<MeshRenderer>();
        sticker.text = stickerName.AddComponent<TextMesh>();
        sticker.bounceCurve = LevelScene.Arc();
        // A one-element array: the same sticker prefab serves every entry.
        rewards.stickers = new[] { sticker.gameObject };

        // The reward claim popup over the map.
        extra.claimable = Boot.Child(levelChooser, "Claim");
        extra.claimImg = Boot.Child(extra.claimable, "Image").AddComponent<Image>();
        extra.claimTitle = LevelScene.Label(extra.claimable, "Title");
        Button(extra.claimable, "Collect", 640, 200, rewards.collectReward);
        extra.claimable.SetActive(false);

        // Profile comes after the rewards because it reads rewards.stickerSprites and keeps a
        // reference to rewards.
        var profile = Profile(levelChooser, sd, tracker, rewards);
        // The rewards and the tracker both get the same ProximityOptions object that the profile
        // holds.
        rewards.iconChooser = tracker.iconChooser = profile.proximitySettings;
        mc.profileButton = profile;
        // MetaControl's UI target is the transform of the profile's lid count label.
        mc.uiTarget = profile.lidCount;
        // The lid flyer is a sprite prefab under the holder, handed to MetaControl to clone.
        var flyer = Sprite(holder, "LidFlyer").gameObject;
        flyer.AddComponent<LidFlyer>();
        mc.lidFlyerPrefab = flyer;
        // The rat maker's tutorial and the factory's (pointers, background, advisor) are shown by MetaControl on a first visit.
        mc.ratMakerTutObjects = Tutorial(ratMaker, false, 0, holes, mc.factory, sd, 100, 100, 200, 440);
        mc.factoryTutObjects = Tutorial(factory, true, 1, holes, mc.factory, sd, 100, 100, 340, 440)
            .Concat(Tutorial(factory, true, 2, holes, mc.factory, sd, 1100, 100, 640, 440))
            .Concat(Tutorial(factory, true, 3, holes, mc.factory, sd, 640, 520, 640, 520))
            .Concat(Tutorial(factory, true, 4, holes, mc.factory, sd, 640, 280, 640, 280)).ToArray();
    }

    /// <summary>
    /// Positions are local: canvas pixels for the UI screens, world units for the level map's
    /// nodes.
    /// </summary>
    static GameObject At(GameObject parent, string name, float x, float y)
    {
        var go = Boot.Child(parent, name);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// Creates a positioned child with a Button and adds one click listener; callers add more
    /// listeners to the returned Button where needed.
    /// </summary>
    static Button Button(GameObject parent, string name, float x, float y, UnityAction call)
    {
        var button = At(parent, name, x, y).AddComponent<Button>();
        button.onClick.AddListener(call);
        return button;
    }

    static Image Image(GameObject parent, string name, float x = 0, float y = 0) { return At(parent, name, x, y).AddComponent<Image>(); }

    /// <summary>
    /// The sprite is a fresh blank 4x4 sprite named after the object.
    /// </summary>
    static SpriteRenderer Sprite(GameObject parent, string name)
    {
        var r = Boot.Child(parent, name).AddComponent<SpriteRenderer>();
        r.sprite = Boot.Blank(name);
        return r;
    }

    // The map camera (UITracker): background, city layers with their lights, top and ground tiles, the pipes.
    static UITracker MapCamera(GameObject levels, MetaControl mc, ScreenDrag sd, RectTransform main)
    {
        // The map camera is tagged MainCamera and sits at z = -10, in front of the map's sprites
        // at z = 0.
        var cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();
        var tracker = cam.AddComponent<UITracker>();
        tracker.bg = Sprite(cam, "BG").transform;
        // Two layers, each with two cities, each with a Light child.
        foreach (string layer in new[] { "Cities", "CitiesFront" })
        {
            var parent = Boot.Child(cam, layer);
            for (int i = 0; i < 2; i++) Boot.Child(Boot.Child(parent, "City" + i), "Light");
        }
        Sprite(Boot.Child(cam, "Top"), "Tile");
        Sprite(Boot.Child(cam, "Ground"), "Tile");
        // Sprite returns the Pipe renderer, so .transform.parent gives back the Pipes2 object
        // itself.
        tracker.pipes2Parent = Sprite(Boot.Child(cam, "Pipes2"), "Pipe").transform.parent;
        tracker.pipes3Parent = Sprite(Boot.Child(cam, "Pipes3"), "Pipe").transform.parent;
        tracker.pipes2 = Boot.Blanks(2); tracker.pipes3 = Boot.Blanks(2);
        // The tracker gets the same two TextAssets as MetaControl, not copies loaded a second
        // time.
        tracker.levelFileProduction = mc.levelFileProduction; tracker.stageFile = mc.stageFile;
        // A drag moves the map with the finger (80 px a unit), and a flick coasts on.
        tracker.velOnPress = 0.0125f; tracker.velOnRelease = 0.0125f; tracker.slowDown = 0.9f;
        // The press and release velocities above are 1/80, so a drag of 80 pixels moves the map
        // one unit.
        tracker.forceCurve = Boot.Linear();
        tracker.metaCtrl = mc; tracker.sd = sd; tracker.main = main; tracker.visualParent = levels.transform;
        return tracker;
    }

    // The rat maker: the tray (cheeses, then the rat counts the collected rats fly to), five spawn holes, the ad
    // speed-up button and panel, and the rat cards.
    static SpawnHoleController RatMaker(GameObject holder, GameObject screen, ScreenDrag sd, MetaControl mc)
    {
        // One cheese icon prefab is shared by the tray's five cheese drags and by every spawn
        // hole's cheesePrefab.
        var cheeseIcon = Image(holder, "CheeseIcon").gameObject;
        var tray = Boot.Child(screen, "MetaTray").AddComponent<MetaTray>();
        tray.cheeses = new Text[5];
        tray.ratObjects = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            // The tray cheeses are named "Cheese", "Cheese (1)" to "Cheese (4)" and sit at x =
            // 100, 180, 260, 340 and 420.
            var cheese = Image(tray.gameObject, i == 0 ? "Cheese" : "Cheese (" + i + ")", 100 + 80 * i, 60).gameObject;
            cheese.AddComponent<CheeseDrag>().cheeseobj = cheeseIcon;
            LevelScene.Label(cheese, "Text");
        }
        var ratInfos = Boot.Child(tray.gameObject, "RatInfos");

        // The tray and the hole controller hold each other: control.tray and tray.holeControl.
        var control = Boot.Child(screen, "SpawnHoles").AddComponent<SpawnHoleController>();
        control.tray = tray;
        tray.holeControl = control;
        control.ratInfos = ratInfos.transform;
        control.ratIconPrefab = Image(holder, "RatIcon").gameObject;
        // The VisualRed prefab is a "-" label animated by a MulEffect with a pop scale and a
        // linear move.
        var red = Boot.Child(holder, "VisualRed");
        red.AddComponent<Text>().text = "-";
        var mul = red.AddComponent<MulEffect>();
        mul.scaleCurve = LevelScene.Pop(); mul.moveCurve = Boot.Linear();
        control.visualRedPrefab = red;
        control.speedCurve = Boot.Linear();
        control.flyCurve = LevelScene.Arc();
        control.flySpeed = 2;

        var popup = Boot.Child(screen, "TutorialPopup").AddComponent<TutorialPopup>();
        popup.bg = Image(popup.gameObject, "Bg", 640, 300).transform;
        // The popup's background starts at scale 0 in x and y, so it is invisible until its spawn
        // curves grow it.
        popup.bg.localScale = new Vector3(0, 0, 1);
        popup.screenImage = Image(popup.bg.gameObject, "Image");
        popup.screenText = LevelScene.Label(popup.bg.gameObject, "Text");
        popup.tutImages = Boot.Blanks(5);
        // Both axes share one curve instance.
        popup.spawnCurveX = popup.spawnCurveY = Boot.Linear();
        popup.spawnSpeed = 4;
        control.tutPopup = popup;
        for (int i = 0; i < 5; i++)
        {
            // The loop variable is copied into type so that each lambda keeps its own rat type;
            // capturing i itself would leave all five buttons calling triggerTutorial(5) after the
            // loop ends.
            int type = i;
            // Pressing a rat count shows that rat's card.
            var rat = Button(ratInfos, "Rat" + i, 700 + 80 * i, 60, () => control.triggerTutorial(type)).gameObject;
            rat.AddComponent<Image>();
            LevelScene.Label(rat, "Text");
            tray.ratObjects[i] = rat;

            // The holes are the only children of SpawnHoles, created in order, so child index i is
            // Hole i; the rat maker tutorial depends on this when it disables children 2 to 4.
            // Each hole's Button calls its own wasClicked.
            var hole = Image(control.gameObject, "Hole" + i, 200 + 200 * i, 400).gameObject.AddComponent<SpawnHole>();
            hole.gameObject.AddComponent<Button>().onClick.AddListener(hole.wasClicked);
            var blinker = Boot.Child(hole.gameObject, "Blinker");
            blinker.AddComponent<Animator>();
            // The blinker's Animator gets an AnimatorHelper whose main state is "Blink".
            blinker.AddComponent<AnimatorHelper>().mainState = "Blink";
            hole.timerText = LevelScene.Label(hole.gameObject, "Timer");
            hole.ratIcon = Image(hole.gameObject, "RatIcon");
            hole.cheeseIcons = Boot.Child(hole.gameObject, "CheeseIcons").transform;
            hole.cheesePrefab = cheeseIcon;
            hole.opened = Boot.Blank("opened");
            hole.closed = Boot.Blank("closed");
        }

        // The speed-up button shows a rewarded ad and knows the hole controller through holeCtrl.
        var ad = Boot.Child(screen, "SpeedUp").AddComponent<AdManager>();
        ad.holeCtrl = control;
        Image(ad.gameObject, "Free");
        ad.gameObject.AddComponent<Button>().onClick.AddListener(ad.ShowRewardedAd);
        var panel = Boot.Child(screen, "SpeedUpPanel").AddComponent<MetaSpeedUp>();
        panel.spawnCtrl = control;
        var enabler = Boot.Child(panel.gameObject, "Enabler");
        LevelScene.Label(enabler, "InfoText");
        // The speed-up panel's info text starts hidden under its Enabler.
        enabler.SetActive(false);
        return control;
    }

    // A tutorial pointer (MetaTutorial) with its background, timer and advisor; they start hidden.
    static GameObject[] Tutorial(GameObject screen, bool isFactory, int type, SpawnHoleController holes, SelectCheese factory, ScreenDrag sd,
        float startX, float startY, float targetX, float targetY)
    {
        // The pointer starts at its own start marker: both are placed at (startX, startY).
        var tut = At(screen, "Pointer" + type, startX, startY).AddComponent<MetaTutorial>();
        tut.gameObject.AddComponent<Image>();
        tut.control = holes; tut.selectCheese = factory; tut.sd = sd;
        tut.isFactory = isFactory;
        tut.pointerType = type;
        // The pointers at the factory's building steps (3, 4) have no drag to show first.
        tut.hasEndedMoveTut = type >= 3;
        tut.tutorialStartPos = (RectTransform)At(screen, "TutStart" + type, startX, startY).transform;
        tut.tutorialTargetPos = (RectTransform)At(screen, "TutTarget" + type, targetX, targetY).transform;
        // All five curves point to the same single linear curve instance.
        tut.timerMoveCurve = tut.timerSizeCurve = tut.tutSpawnCurve = tut.pointCurve = tut.holeSpawnCurve = Boot.Linear();
        tut.holeSpawnSpeed = 2;
        tut.gameObject.SetActive(false);
        // Types 1, 2 and 3 stop here with only the pointer: no background, advisor, advice texts
        // or disabled holes.
        if (type != 0 && type != 4) return new[] { tut.gameObject };

        // The holes past the first two open when the rat maker's tutorial ends.
        tut.disabledHoles = isFactory ? new System.Collections.Generic.List<Transform>() : Enumerable.Range(2, 3).Select(holes.transform.GetChild).ToList();
        // The factory tutorial has six advice lines and the rat maker's has five.
        tut.ratAdviceTexts = isFactory
            ? new[] { "Welcome to the;cheese factory!", "Drag a juice into;a container", "Now drag the dust;into the machine", "Press build!", "Wait for;the cheese", "Collect your;cheeses!" }
            : new[] { "Feed the holes;with cheese", "Drag a cheese;into a hole", "One more cheese!", "Wait for the rats", "Tap the hole to;collect them" };
        tut.tutBg = Image(screen, "TutBg" + type, 640, 400).gameObject;
        // Only the rat maker's tutorial gets the clock at (200, 520).
        if (!isFactory) tut.timer = Image(screen, "Clock", 200, 520).gameObject;
        tut.advisorObject = At(screen, "Advisor" + type, 1000, 600);
        At(tut.advisorObject, "Cone", 80, 0);
        tut.adviceText = LevelScene.Label(tut.advisorObject, "Text");
        // Label starts every text at "0", so the advice text is cleared here.
        tut.adviceText.text = "";
        tut.tutBg.SetActive(false);
        tut.advisorObject.SetActive(false);
        // MetaControl gets back the pointer, its background and its advisor, in that order.
        return new[] { tut.gameObject, tut.tutBg, tut.advisorObject };
    }

    // The fiesta button: its text counts down to the next fiesta; a press starts one and shows the fiesta's rats.
    static void Fiesta(GameObject screen)
    {
        // FiestaCanvas is a scene root of its own, not a child of the screen passed in; only its
        // button goes on the rat maker.
        var fiesta = new GameObject("FiestaCanvas");
        fiesta.AddComponent<Canvas>();
        var rf = fiesta.AddComponent<RatFiesta>();
        for (int i = 0; i < 4; i++)
        {
            // Four fiesta rats across the top at x = 200, 500, 800 and 1100, each knowing the
            // RatFiesta and its own type 0 to 3.
            var rat = Image(fiesta, "Rat" + i, 200 + 300 * i, 900).gameObject.AddComponent<RatFiestaRatMovement>();
            rat.rf = rf;
            rat.type = i;
            // The wiggle goes 0, up to 1 at a quarter, down to -1 at three quarters, back to 0.
            rat.wiggleCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 1), new Keyframe(0.75f, -1), new Keyframe(1, 0));
        }
        // The canvas stays hidden until the button is pressed.
        fiesta.SetActive(false);
        // Listeners run in the order they are added: a press first shows the fiesta canvas, then
        // resets the timer.
        var button = Button(screen, "Fiesta", 160, 680, () => fiesta.SetActive(true));
        var timer = button.gameObject.AddComponent<RatFiestaTimerTextUpdate>();
        button.gameObject.AddComponent<Text>();
        // 4 × 3600 = 14400 seconds, four hours.
        timer.unlockSeconds = 4 * 3600;
        button.onClick.AddListener(timer.resetFiestaTimer);
    }

    // The factory: the machine with its four containers and their timers, the juices, the dust pot, the pile and the
    // cheese counts, the confirm panel and the buttons.
    static SelectCheese Factory(GameObject holder, GameObject screen, ScreenDrag sd, MetaControl mc)
    {
        // The machine is placed at (640, 400) on the factory screen; the containers and buttons
        // below are positioned relative to it.
        var machine = At(screen, "ShowContentInMachine", 640, 400);
        var f = machine.AddComponent<SelectCheese>();
        f.sd = sd;
        f.fillers = Boot.Blanks(5);
        f.poof = Boot.Child(screen, "Poof").AddComponent<Animator>();
        // GetMore switches the menu to the shop through MetaControl.
        var getMore = Button(screen, "GetMore", 1000, 760, mc.moveToshopFromFactory).gameObject;
        getMore.AddComponent<Text>();
        f.getMoreGurrencyButton = getMore;
        f.playerDust = LevelScene.Label(screen, "PlayerDust");
        f.dustCost = LevelScene.Label(machine, "DustCost");
        f.finishCost = LevelScene.Label(machine, "FinishCost");
        f.confirmationCost = LevelScene.Label(machine, "ConfirmationCost");
        f.dustIcon = Image(machine, "Dust").gameObject;
        f.claimForcer = Boot.Child(screen, "ClaimForcer");
        f.resetButton = Button(machine, "Reset", 200, -150, f.reset).gameObject;
        // Build opens the confirmation panel, and the panel's Yes is what starts the machine.
        f.buildCheeseButton = Button(machine, "Build", 0, -150, f.askToConfirm).gameObject;
        f.finishNowButton = Button(machine, "FinishNow", 0, 150, f.boostAll).gameObject;
        f.collectAllButton = Button(screen, "CollectAll", 900, 200, f.collectAllCheeses).gameObject;
        f.confirm = Boot.Child(screen, "Confirm");
        Button(f.confirm, "Yes", 540, 400, f.startMachine);
        Button(f.confirm, "No", 740, 400, f.cancel);
        // The confirmation panel starts hidden.
        f.confirm.SetActive(false);
        f.collectableSpawnPoint = At(screen, "Pile", 640, 200).transform;
        // The collectable cheese prefab jumps along an arc; the factory clones it at the Pile
        // point.
        var collectable = Image(holder, "Collectable").gameObject.AddComponent<CollectableCheese>();
        collectable.jumpCurve = LevelScene.Arc();
        collectable.jumpSpeed = 2;
        f.collectablePrefab = collectable.gameObject;

        var info = Boot.Child(screen, "CheeseInfo");
        f.cheeseInfoParent = info.transform;
        // Five owned-cheese labels at x = 100 to 500, each under its cheese Image. The array keeps
        // the label GameObjects, not their Text components.
        f.ownCheese = Enumerable.Range(0, 5).Select(i => LevelScene.Label(Image(info, "Cheese" + i, 100 + 100 * i, 760).gameObject, "Owned").gameObject).ToArray();
        f.sliders = new Slider[4];
        f.timers = new ContainerTimer[4];
        var containers = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            // The four containers sit at x = -300, -100, 100 and 300 relative to the machine.
            var c = At(machine, "Container" + i, -300 + 200 * i, 0);
            containers[i] = c.transform;
            f.sliders[i] = Boot.Child(c, "Slider").AddComponent<Slider>();
            Image(Boot.Child(f.sliders[i].gameObject, "Fill Area"), "Fill");
            // Each timer's index is its container's number 0 to 3, the same index as f.sliders and
            // f.timers.
            var timer = f.timers[i] = LevelScene.Label(c, "Timer").gameObject.AddComponent<ContainerTimer>();
            timer.index = i;
            timer.pointer1 = Boot.Child(c, "Pointer1").transform;
            timer.pointer2 = Boot.Child(c, "Pointer2").transform;
            timer.light1 = Image(c, "Light1");
            timer.light2 = Image(c, "Light2");
        }
        // The juices in type order, each with its icon (first child) and its price.
        var juiceIcon = Image(holder, "JuiceIcon").gameObject;
        var juices = Boot.Child(screen, "Juices");
        f.gooPrices = new Text[5];
        for (int i = 0; i < 5; i++)
        {
            var juice = Image(juices, "Juice" + i, 100 + 100 * i, 100).gameObject;
            Image(juice, "Icon");
            f.gooPrices[i] = LevelScene.Label(juice, "Price");
            // Every juice drag can drop on any of the four containers, since all of them share one
            // containers array.
            var drag = juice.AddComponent<JuiceDrag>();
            drag.juiceObj = juiceIcon;
            drag.juices = Boot.Blanks(5);
            drag.target = containers;
        }
        // The dust pot's only drop target is the machine.
        var dust = At(screen, "DustPot", 1100, 100).AddComponent<DustDrag>();
        dust.dustObj = Image(holder, "DustIcon").gameObject;
        dust.target = machine.transform;
        var countdown = LevelScene.Label(screen, "FactoryTimer");
        // The countdown label also holds the CheeseFactoryTimer that writes to it.
        countdown.gameObject.AddComponent<CheeseFactoryTimer>().timerText = countdown;
        return f;
    }

    // Achievements: the list (cards from a prefab, two to a row), the rewards that fly from a claim, the sparkles.
    static AchievementControlMeta Achievements(GameObject holder, GameObject screen)
    {
        var scroll = Boot.Child(screen, "Scroll View");
        var acm = scroll.AddComponent<AchievementControlMeta>();
        acm.content = Boot.Child(Boot.Child(scroll, "Viewport"), "Content").transform;
        acm.achGeneralProgressText = LevelScene.Label(screen, "Progress");
        // The menu's card is wide, its rewards off its centre (mirrored on the right column).
        acm.AchPrefab = LevelScene.AchievementCard(holder);
        var card = acm.AchPrefab.GetComponent<Achievement>();
        card.isWide = true;
        card.rewardPos.localPosition = new Vector3(50, 0, 0);
        // This Bling prefab is built here, separate from the level scene's, with the same arc,
        // linear curve and speed.
        var bling = Image(holder, "Bling").gameObject.AddComponent<Bling>();
        bling.scaleCurve = LevelScene.Arc(); bling.rotateCurve = Boot.Linear(); bling.speed = 2;
        acm.blingPrefab = bling.gameObject;
        var reward = Image(holder, "Reward").gameObject;
        reward.AddComponent<Reward>().blingPrefab = bling.gameObject;
        // The menu's reward label is named "Count", where the level scene's is "Amount".
        LevelScene.Label(reward, "Count");
        acm.rewardPrefab = reward;
        // A single sparkle target at (640, 700).
        acm.blingTargets = new[] { At(screen, "Sparkles", 640, 700).transform };
        acm.rotateCurve = LevelScene.Arc(); acm.scaleCurve = LevelScene.Pop(); acm.moveCurve = Boot.Linear();
        acm.achCloseCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        acm.speed = 2;
        return acm;
    }

    // The shop: the two extra boosters sold for dust with their confirmation, and the dust packs sold in the store.
    static ExtraBoosterMeta Shop(GameObject screen, AchievementControlMeta acm)
    {
        var store = Boot.Child(screen, "Store").AddComponent<StoreControl>();
        store.dustText = new[] { LevelScene.Label(screen, "Dust"), LevelScene.Label(store.gameObject, "ShopDust") };
        // x += 300 runs before each button is made, placing the packs at x = 340, 640 and 940.
        int x = 40;
        foreach (int pack in new[] { 500, 1000, 2500 })
            Button(store.gameObject, "Dust" + pack, x += 300, 150, () => store.BuyButtonClick(pack));

        var shop = Boot.Child(screen, "Boosters").AddComponent<ExtraBoosterMeta>();
        shop.acm = acm;
        shop.booster1 = Boot.Blank("booster1");
        shop.booster2 = Boot.Blank("booster2");
        // Super buys booster 1 and Gravity booster 2.
        shop.normi = Button(shop.gameObject, "Super", 400, 450, () => shop.buy(1)).transform;
        shop.dubbel = Button(shop.gameObject, "Gravity", 880, 450, () => shop.buy(2)).transform;
        // Each booster button gets a price label ("1000", "2000") with a PriceColor.
        foreach (var (item, price) in new[] { (shop.normi, "1000"), (shop.dubbel, "2000") })
        {
            var label = LevelScene.Label(item.gameObject, "Price");
            label.text = price;
            label.gameObject.AddComponent<PriceColor>();
        }
        shop.img1 = Image(shop.normi.gameObject, "Img").transform;
        shop.img2 = Image(shop.dubbel.gameObject, "Img").transform;
        shop.confirmation = Boot.Child(shop.gameObject, "Confirmation");
        shop.costText = LevelScene.Label(shop.confirmation, "Cost");
        shop.titleText = LevelScene.Label(shop.confirmation, "Title");
        shop.descText = LevelScene.Label(shop.confirmation, "Desc");
        shop.infoImg = Image(shop.confirmation, "Info");
        Button(shop.confirmation, "Yes", 540, 300, shop.confirm);
        Button(shop.confirmation, "No", 740, 300, shop.cancelBuy);
        // The confirmation panel starts hidden until a booster is chosen.
        shop.confirmation.SetActive(false);
        shop.unlockScaleCurve = LevelScene.Pop();
        shop.unlockPosCurve = Boot.Linear();
        return shop;
    }

    // The rat chooser before a level: a button per rat type, the picks count, ten slots for the chosen rats.
    static GameObject RatChooser(GameObject holder, GameObject screen)
    {
        var chooser = Boot.Child(screen, "RatChooser").AddComponent<MetaRatChooser>();
        chooser.playButton = Image(chooser.gameObject, "Play");
        // The play image starts disabled.
        chooser.playButton.enabled = false;
        chooser.pickCounter = LevelScene.Label(chooser.gameObject, "Counter");
        chooser.ratTexts = new Text[5];
        for (int i = 0; i < 5; i++)
        {
            int type = i;
            // Five rat buttons at x = 300 to 980, in 170-pixel steps; type is copied so each
            // button picks its own rat.
            chooser.ratTexts[i] = LevelScene.Label(Button(chooser.gameObject, "Rat" + i, 300 + 170 * i, 300, () => chooser.pickRat(type)).gameObject, "Count");
        }
        chooser.ratIconPrefab = Image(holder, "ChosenRat").gameObject;
        // The chosen-rat prefab's Image starts disabled.
        chooser.ratIconPrefab.GetComponent<Image>().enabled = false;
        chooser.ratIconParent = At(chooser.gameObject, "Chosen", 450, 200);
        return chooser.gameObject;
    }

    // The profile on the map: the button with the player's name, rank and lids, the three leaders, the info panel;
    // the naming panel (ProximityOptions) with its icon chooser.
    static ProfileButton Profile(GameObject screen, ScreenDrag sd, UITracker tracker, LevelRewards rewards)
    {
        var profile = At(screen, "Profile", 200, 720).AddComponent<ProfileButton>();
        var go = profile.gameObject;
        // Pressing the profile opens its info panel.
        go.AddComponent<Button>().onClick.AddListener(profile.EnableInfo);
        profile.icon = Image(go, "Icon");
        profile.questionMark = LevelScene.Label(go, "QuestionMark");
        profile.nameText = LevelScene.Label(go, "Name");
        profile.rankText = LevelScene.Label(go, "Rank");
        profile.lidText = LevelScene.Label(go, "Lids");
        profile.lidCount = profile.lidText.transform;
        profile.bounceCurve = LevelScene.Pop();
        profile.iconSprites = rewards.stickerSprites;
        profile.uITracker = tracker;
        profile.levelRewards = rewards;
        profile.leaders = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            int rank = i;
            // Leaders 0 to 2 move to the stickers ranked 0 to 2; the info panel's Me button below
            // uses 3.
            var leader = Button(go, "Leader" + i, 400 + 200 * i, 0, () => profile.moveToSticker(rank)).gameObject;
            var icon = Image(leader, "Icon").gameObject;
            LevelScene.Label(Boot.Child(icon, "Name"), "Text");
            LevelScene.Label(Boot.Child(icon, "Score"), "Text");
            profile.leaders[i] = leader;
        }
        var info = profile.profileInfo = Boot.Child(screen, "ProfileInfo");
        profile.infoIcon = Image(info, "Icon");
        profile.infoName = LevelScene.Label(info, "Name");
        profile.infoRank = LevelScene.Label(info, "Rank");
        profile.infoLids = LevelScene.Label(info, "Lids");
        Button(info, "Me", 640, 500, () => profile.moveToSticker(3));
        Button(info, "ChangeName", 640, 300, profile.ChangeName);
        Button(info, "Close", 900, 600, profile.DisableInfo);
        // The info panel starts hidden.
        info.SetActive(false);

        var proximity = At(screen, "Proximity", 0, 0).AddComponent<ProximityOptions>();
        // The proximity root has an Image that starts disabled.
        proximity.gameObject.AddComponent<Image>().enabled = false;
        proximity.profileButton = profile;
        proximity.question = Boot.Child(proximity.gameObject, "Question");
        Button(proximity.question, "Yes", 540, 400, proximity.StartNaming);
        Button(proximity.question, "No", 740, 400, proximity.CancelHighScore);
        proximity.naming = Boot.Child(proximity.gameObject, "Naming");
        proximity.nameInput = LevelScene.Label(proximity.naming, "Input");
        // The name input starts empty rather than at Label's "0".
        proximity.nameInput.text = "";
        proximity.typerContinue = Button(proximity.naming, "Continue", 740, 300, proximity.StartIconChooser).gameObject;
        Button(proximity.naming, "Cancel", 540, 300, () => proximity.Cancel());
        var chooser = Boot.Child(proximity.gameObject, "Icons").AddComponent<IconChooser>();
        chooser.sd = sd;
        chooser.sizeCurve = Boot.Linear();
        // The icons are numbered 1 to 6, not from 0, and sit at x = 300 to 1100; sticker is copied
        // so each button chooses its own icon.
        for (int i = 1; i <= 6; i++)
        {
            int sticker = i;
            Button(chooser.gameObject, "Icon" + i, 140 + 160 * i, 400, () => chooser.chooseIcon(sticker)).gameObject.AddComponent<Image>();
        }
        proximity.icon = chooser.gameObject;
        // The naming and icon panels start hidden; only the question panel is shown at first.
        foreach (var panel in new[] { proximity.naming, proximity.icon }) panel.SetActive(false);
        profile.proximitySettings = proximity;
        return profile;
    }
}
