// The engine's part for the level scene ("LevelBase"): its prefabs and the objects the level scripts look up by name, built in code.
using System;
using System.IO;
using Anima2D;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class LevelScene
{
    /// <summary>
    /// Builds the level scene. levelText stands in for the level file's text (the shipped file when null);
    /// the level played is the one saved under "ltbl", as in the game.
    /// </summary>
    public static StageCtrl Build(string levelText = null)
    {
        // Prefabs sit under an inactive holder: they neither run nor are found, and their clones are active.
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        GameObject rat = Rat(holder);

        var controller = new GameObject("StageController");
        var loader = controller.AddComponent<LevelSaveLoader>();
        GameObject[] pieces = Pieces(holder);
        loader.stagePrefab = Stage(holder, pieces);
        loader.levelFileProduction = new TextAsset(levelText ?? DataText("LevelDataProduction.txt"));
        loader.stageFile = new TextAsset(DataText("stagesData.txt"));
        loader.helmetParent = new GameObject("HelmetParent").transform;
        loader.testMode = true;
        var stageCtrl = controller.AddComponent<StageCtrl>();
        stageCtrl.dummyPrefab = Dummy(holder);
        stageCtrl.snackTrashParent = new GameObject("SnackTrash").AddComponent<SnackTrashGravity>().transform;
        stageCtrl.swapCurve = Boot.Linear();
        stageCtrl.swapSpeed = 1;

        new GameObject("Cross");
        Backgrounds();
        MainCamera();
        UI(holder, rat, pieces);
        WinCanvas(holder);
        LoseCanvas();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        return stageCtrl;
    }

    /// <summary>The path of a data file in Assets/Resources, found from the program's folder upward.</summary>
    public static string DataPath(string file)
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string path = Path.Combine(dir.FullName, "Assets", "Resources", file);
            if (File.Exists(path)) return path;
        }
        throw new FileNotFoundException("Assets/Resources/" + file);
    }

    public static string DataText(string file) { return File.ReadAllText(DataPath(file)); }

    /// <summary>
    /// The win screen's canvas (hidden until the level is won): WinScreen with its scaler, counters, stars, graves and
    /// buttons, and the level's achievement list (AchievementControl, two levels below the canvas). Its prefabs sit
    /// under holder.
    /// </summary>
    public static GameObject WinCanvas(GameObject holder)
    {
        var canvas = new GameObject("WinCanvas");
        canvas.AddComponent<Canvas>().enabled = false;
        var ws = canvas.AddComponent<WinScreen>();
        GameObject scaler = Boot.Child(canvas, "Scaler");
        ws.scaler = scaler.transform;
        ws.ratsLostText = Label(scaler, "RatsLost");
        ws.cheeseText = Label(scaler, "Snacks");
        ws.mulText = Label(scaler, "Multiplier");
        ws.dustText = Label(scaler, "Dust");
        ws.starIcon = Boot.Child(scaler, "StarIcon").transform;
        ws.snackIcon = Boot.Child(scaler, "SnackIcon").transform;
        ws.dustIcon = Boot.Child(scaler, "DustIcon").transform;
        ws.ratSurviveIcon = Boot.Child(scaler, "RatsSurvived");
        ws.ratSurviveIcon.SetActive(false);
        ws.playedBeforeInfo = Boot.Child(scaler, "PlayedBefore");
        ws.playedBeforeInfo.SetActive(false);
        ws.graveParent = Boot.Child(scaler, "Graves");
        ws.tutBg = Boot.Child(scaler, "TutBg");
        ws.stars = new GameObject[3];
        ws.starCenters = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            ws.stars[i] = Boot.Child(scaler, "Star" + i);
            ws.stars[i].AddComponent<Image>();
            ws.starCenters[i] = Boot.Child(ws.stars[i], "Center");
        }
        ws.effects = new[] { Boot.Child(canvas, "Spots").AddComponent<ParticleSystem>(), Boot.Child(canvas, "Sparks").AddComponent<ParticleSystem>() };
        ws.poof = Boot.Child(scaler, "Poof").AddComponent<Animator>();
        ws.rewardCP = Boot.Child(scaler, "LidTarget").transform;
        ws.lidSprite = Boot.Blank("lid");
        ws.iconCurve = Pop(); ws.iconSpeed = 3;
        ws.spawnCurve = Boot.Linear(); ws.spawnSpeed = 2;
        ws.graveSpawnCurve = Boot.Linear(); ws.graveSpeed = 2;
        ws.textCurve = Boot.Linear(); ws.textSpeed = 1;
        ws.starCurve = Pop(); ws.starSpeed = 2;
        ws.dustCurve = Boot.Linear();
        ws.waveCurve = Pop(); ws.waveSpeed = 2;
        ws.rewardCurve = Boot.Linear();

        // Prefabs: background, grave, sparkles, the star's sparks and spots, the multiplier label, a flying reward.
        ws.backgroundPrefab = Boot.Child(holder, "WinBackground");
        ws.backgroundPrefab.AddComponent<Canvas>();
        ws.gravePrefab = Boot.Child(holder, "Grave");
        ws.gravePrefab.AddComponent<Image>();
        var bling = Boot.Child(holder, "Bling").AddComponent<Bling>();
        bling.gameObject.AddComponent<Image>();
        bling.scaleCurve = Arc(); bling.rotateCurve = Boot.Linear(); bling.speed = 2;
        ws.blingPrefab = bling.gameObject;
        ws.particlePrefab = Boot.Child(holder, "Spark");
        ws.particlePrefab.AddComponent<Image>();
        ws.particlePrefab.AddComponent<UIParticle>();
        ws.starSpotPrefab = Boot.Child(holder, "StarSpot");
        ws.starSpotPrefab.AddComponent<Image>();
        ws.starSpotPrefab.AddComponent<StarSpot>().liveCurve = Arc();
        ws.mulEffectPrefab = Boot.Child(holder, "MulEffect");
        ws.mulEffectPrefab.AddComponent<Text>();
        var mul = ws.mulEffectPrefab.AddComponent<MulEffect>();
        mul.scaleCurve = Pop(); mul.moveCurve = Boot.Linear();
        var reward = Boot.Child(holder, "Reward");
        reward.AddComponent<Image>();
        reward.AddComponent<Reward>().blingPrefab = bling.gameObject;
        Label(reward, "Amount");
        ws.rewardPrefab = reward;

        // The achievement list: cards go into Viewport/Content; a claimed card's rewards fly to RewardTarget.
        var ac = Boot.Child(scaler, "Achievements").AddComponent<AchievementControl>();
        Boot.Child(Boot.Child(ac.gameObject, "Viewport"), "Content");
        ac.AchPrefab = AchievementCard(holder);
        ac.rewardPrefab = reward;
        ac.rewardPos = Boot.Child(scaler, "RewardTarget").transform;
        ac.rotateCurve = Arc(); ac.scaleCurve = Pop(); ac.moveCurve = Boot.Linear();
        ac.achCloseCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        ac.achMoveCurve = Boot.Linear();
        ac.speed = 2;
        ws.ac = ac;

        Boot.Child(scaler, "Next").AddComponent<Button>().onClick.AddListener(ws.loadNextLevel);
        Boot.Child(scaler, "Levels").AddComponent<Button>().onClick.AddListener(ws.loadLevelMenu);
        Boot.Child(scaler, "Menu").AddComponent<Button>().onClick.AddListener(ws.gotoMeta);
        return canvas;
    }

    // An achievement card (Achievement): texts, bar, the claim button (shown once the tier is done) and its rewards.
    internal static GameObject AchievementCard(GameObject holder)
    {
        var card = Boot.Child(holder, "Achievement").AddComponent<Achievement>();
        GameObject go = card.gameObject;
        Label(go, "NameText"); Label(go, "DescText"); Label(go, "BarText");
        Boot.Child(go, "Slider").AddComponent<Slider>();
        var claim = Boot.Child(go, "Claim");
        claim.AddComponent<Button>().onClick.AddListener(card.claim);
        claim.SetActive(false);
        card.rewardPos = Boot.Child(go, "Rewards").transform;
        card.rewardType = Boot.Child(card.rewardPos.gameObject, "Reward").AddComponent<Image>();
        card.rewardAmountText = Label(card.rewardType.gameObject, "Amount");
        card.reward2Type = Boot.Child(card.rewardPos.gameObject, "Reward2").AddComponent<Image>();
        card.reward2AmountText = Label(card.reward2Type.gameObject, "Amount");
        card.shakeCurve = Arc(); card.shakeSpeed = 2; card.shakeInterval = 2;
        return go;
    }

    /// <summary>The lose screen's canvas (hidden until the level is lost): LostGame, its scaler and buttons.</summary>
    public static GameObject LoseCanvas()
    {
        var canvas = new GameObject("LoseCanvas");
        canvas.AddComponent<Canvas>().enabled = false;
        var lost = canvas.AddComponent<LostGame>();
        lost.scaler = Boot.Child(canvas, "Scaler");
        lost.spawnCurve = Pop();
        lost.spawnSpeed = 2;
        Boot.Child(lost.scaler, "Retry").AddComponent<Button>().onClick.AddListener(lost.reload);
        Boot.Child(lost.scaler, "Menu").AddComponent<Button>().onClick.AddListener(lost.gotoMeta);
        return canvas;
    }

    internal static Text Label(GameObject parent, string name)
    {
        var text = Boot.Child(parent, name).AddComponent<Text>();
        text.text = "0";
        return text;
    }

    internal static AnimationCurve Arc() { return new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)); }
    internal static AnimationCurve Pop() { return new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 1.2f), new Keyframe(1, 1)); }

    static GameObject Piece(GameObject parent, string name, string tag = "Untagged")
    {
        var go = Boot.Child(parent, name);
        go.tag = tag;
        go.AddComponent<SpriteRenderer>().sprite = Boot.Blank(name);
        return go;
    }

    static T Collider<T>(GameObject go, bool trigger) where T : Collider2D
    {
        var c = go.AddComponent<T>();
        c.isTrigger = trigger;
        return c;
    }

    /// <summary>The stage pieces by the index the data files use (StageSaveLoader.prefabs).</summary>
    public static GameObject[] Pieces(GameObject holder)
    {
        var brick = Piece(holder, "Brick", "Brick");
        Collider<BoxCollider2D>(brick, false);
        var spike = Piece(holder, "Spike", "Spike");
        Collider<BoxCollider2D>(spike, true);
        HelmetCollider(spike);
        var poison = Piece(holder, "Poison", "Poison");
        Collider<BoxCollider2D>(poison, true);
        var saw = Piece(holder, "Saw", "Saw");
        Collider<CircleCollider2D>(saw, true);
        HelmetCollider(saw);
        var valve = Piece(holder, "Valve", "Valve");
        Collider<CircleCollider2D>(valve, true);
        valve.AddComponent<Valve>();
        var snack = Piece(holder, "Snack", "Star");
        Collider<CircleCollider2D>(snack, true);
        var pulse = snack.AddComponent<Pulse>();
        pulse.pulseCurve = Arc();
        pulse.pulseAmount = 0.1f;
        pulse.flyCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        pulse.flySpeed = 1.5f;
        var domino = Piece(holder, "Domino", "Domino");
        Collider<BoxCollider2D>(domino, false);
        domino.AddComponent<Rigidbody2D>();
        domino.AddComponent<Domino>();
        var mover = Piece(holder, "MoverBlock", "Brick");
        Collider<BoxCollider2D>(mover, false);
        mover.AddComponent<Rigidbody2D>().isKinematic = true;
        mover.AddComponent<MoverBlock>().moveSpeed = 1;
        Boot.Child(mover, "End").transform.localPosition = Vector3.right * 2;
        var arrows = Boot.Child(holder, "Arrows");
        var arrowEffect = arrows.AddComponent<ArrowEffect>();
        arrowEffect.speed = 1;
        arrowEffect.maxAlpha = 1;
        Piece(arrows, "Arrow").transform.localPosition = Vector3.up;
        var button = Piece(holder, "Button", "TriggerButton");
        Collider<CircleCollider2D>(button, true);
        button.AddComponent<TriggerButton>();
        var portalOut = Piece(holder, "PortalOut", "Portal");
        var metal = Piece(holder, "Metal", "Brick");
        metal.layer = 11;
        Collider<BoxCollider2D>(metal, false);
        var nozzle = Piece(holder, "SteamNozzle", "SteamNozzle");
        var steam = Boot.Child(nozzle, "Steam");
        steam.tag = "Steam";
        var steamBox = Collider<BoxCollider2D>(steam, true);
        steamBox.size = new Vector2(1, 4);
        steamBox.offset = new Vector2(0, 2);
        steam.SetActive(false);
        // A door: the holder's button (3 units above it) slides its door 3 units to the right once a rat hits it (DoorOpen).
        var door = Boot.Child(holder, "Door");
        var doorButton = Piece(door, "Button", "TriggerButton");
        doorButton.transform.localPosition = Vector3.up * 3;
        Collider<CircleCollider2D>(doorButton, true);
        var slab = Piece(door, "DoorSlab", "Brick");
        Collider<BoxCollider2D>(slab, false).size = new Vector2(1.2f, 0.4f);
        var doorOpen = slab.AddComponent<DoorOpen>();
        doorOpen.collision = doorButton.AddComponent<TriggerButton>();
        doorOpen.endMarker = Vector3.right * 3;
        return new[] { brick, spike, poison, saw, valve, snack, Booster(holder, "Booster", 1), domino, mover, arrows,
            button, Booster(holder, "DoubleBooster", 2), portalOut, Booster(holder, "PortalBooster", 3), metal, nozzle, door };
    }

    // Child 0 of a spike or saw: the loader moves it under HelmetParent and turns it on. A trigger with no tag here
    // (the host sets no layer matrix entry that would let only the helmet rat hit it).
    static void HelmetCollider(GameObject piece)
    {
        Collider<CircleCollider2D>(Boot.Child(piece, "HelmetCollider"), true).enabled = false;
    }

    // A tray piece: type 1 booster, 2 double booster (star flight), 3 portal.
    static GameObject Booster(GameObject holder, string name, int type)
    {
        var go = Piece(holder, name, "Booster");
        go.AddComponent<Animator>();
        Collider<CircleCollider2D>(go, true);
        var booster = go.AddComponent<Booster>();
        booster.boosterType = type;
        booster.rotatable = type != 3;
        Boot.Child(go, "Glow").AddComponent<SpriteRenderer>().enabled = false;
        Boot.Child(go, "Rot");
        Boot.Child(go, "Trail").AddComponent<TrailRenderer>();
        if (type != 3) booster.smoke = Boot.Child(go, "Smoke").AddComponent<Animator>();
        if (type == 2) booster.smoke2 = Boot.Child(go, "Smoke2").AddComponent<Animator>();
        if (type == 3) go.AddComponent<Portal>();
        go.AddComponent<CollisionCheck>();
        return go;
    }

    /// <summary>The stage prefab: spawn, goal, side walls, tray and snacks at child slots 0 to 4.</summary>
    public static GameObject Stage(GameObject holder, GameObject[] pieces)
    {
        var stage = Boot.Child(holder, "Stage");
        var spawn = Piece(stage, "SpawnAnimated");
        spawn.AddComponent<Animator>().speed = 0;

        var goal = Piece(stage, "Goal", "Goal");
        Collider<CircleCollider2D>(goal, true).radius = 0.6f;
        var g = goal.AddComponent<Goal>();
        g.glow = Piece(goal, "Glow");
        var glow = g.glow.AddComponent<Glow>();
        glow.glowCurve = Arc();
        glow.glowSpeed = 1;
        glow.maxAlpha = 1;
        var lid = Boot.Child(goal, "Lid");
        lid.transform.localPosition = Vector3.up * 0.7f;
        g.lid = lid.AddComponent<LidOpener>();
        g.lid.lidColl = Collider<BoxCollider2D>(lid, false);
        g.lid.lidColl.size = new Vector2(1.4f, 0.2f);
        Piece(lid, "LidSprite");
        g.bricks = Piece(goal, "Bricks");

        // Play area in stage units: x within 7.525, floor top at -3.07, ceiling at 5.59. The walls sit on
        // "Collider" itself (offset boxes), so their parent is LevelSides.
        var sides = Boot.Child(stage, "LevelSides");
        var walls = Boot.Child(sides, "Collider");
        walls.tag = "LevelSides";
        Wall(walls, new Vector2(-8.025f, 1.26f), new Vector2(1, 12));
        Wall(walls, new Vector2(8.025f, 1.26f), new Vector2(1, 12));
        Wall(walls, new Vector2(0, -3.57f), new Vector2(17, 1));
        Wall(walls, new Vector2(0, 6.09f), new Vector2(17, 1));
        walls.SetActive(false);
        Piece(sides, "Sides");
        Piece(sides, "Floor");

        var tray = Boot.Child(stage, "PlaceableTray").AddComponent<PlaceableTray>();
        tray.spawnCurve = Boot.Linear();
        tray.spawnSpeed = 2;
        tray.tutSpawnCurve = Boot.Linear();
        tray.pointCurve = Arc();
        tray.tutorialTargetPos = new Vector3(0, 2, 0);
        tray.fingerIcon = Boot.Blank("finger");
        Boot.Child(stage, "Snacks");

        stage.AddComponent<StageSaveLoader>().prefabs = pieces;
        var instance = stage.AddComponent<StageInstance>();
        instance.spawn = spawn.transform;
        instance.goal = goal.transform;
        instance.boosters = tray.transform;
        instance.sides = sides.transform;
        return stage;
    }

    static void Wall(GameObject walls, Vector2 center, Vector2 size)
    {
        var box = Collider<BoxCollider2D>(walls, false);
        box.offset = center;
        box.size = size;
    }

    /// <summary>The rat Shooter launches (Player).</summary>
    static GameObject Rat(GameObject holder)
    {
        var rat = Boot.Child(holder, "Rat");
        rat.tag = "Player";
        rat.layer = RatLayer; // the helmet rat moves itself to layer 12 (Player.cs)
        rat.AddComponent<Rigidbody2D>();
        rat.AddComponent<CircleCollider2D>().radius = 0.35f;
        var player = rat.AddComponent<Player>();
        player.squeezable = rat.AddComponent<SqueezePlayer>();
        player.sprite = Piece(rat, "Sprite").GetComponent<SpriteRenderer>();
        player.colors = new[] { Color.white, Color.yellow, Color.grey, Color.red, Color.blue };
        player.icons = Boot.Blanks(5);
        player.hitIcons = Boot.Blanks(5);
        player.hurtIcons = Boot.Blanks(5);
        player.wowIcons = Boot.Blanks(5);
        player.spaceStages = Boot.Blanks(3);
        player.helmetParts = Boot.Blanks(2);
        player.bombParts = Boot.Blanks(3);
        player.sawParts = Boot.Blanks(2);
        player.spikeParts = Boot.Blanks(2);
        player.effects = Boot.Blanks(4);
        player.hashJumpCurve = Arc();
        player.hashJumpSpeed = 1.5f;

        // Leftovers and effects: no colliders, so they never stop a rat.
        var trash = Piece(holder, "SnackTrash");
        trash.AddComponent<Rigidbody2D>();
        trash.AddComponent<SnackTrash>();
        player.trashPrefab = trash;
        var effect = Piece(holder, "Effect");
        effect.AddComponent<Effects>().sizeCurve = Arc();
        player.effectPrefab = effect;
        player.splatterPrefab = Piece(holder, "Splatter").AddComponent<Splatter>();
        player.starEffectPrefab = Piece(holder, "StarEffect");

        var trail = Boot.Child(rat, "Trail");
        trail.AddComponent<Trail>();
        trail.AddComponent<TrailRenderer>();
        Boot.Child(rat, "TailNew").AddComponent<SpriteMeshInstance>();
        Piece(rat, "Poof").AddComponent<Animator>();
        Boot.Child(rat, "Explosion").AddComponent<Animator>();
        Boot.Child(rat, "TailBones");
        return rat;
    }

    const int RatLayer = 8, DummyLayer = 9;

    // The aim dummy flies the shot's path and stops at what it hits (Dummie). It is on its own layer, and the layer
    // collision matrix (the engine's project settings) keeps it from touching the rats' layers, so it never stops a rat.
    static GameObject Dummy(GameObject holder)
    {
        var dummy = Boot.Child(holder, "Dummy");
        dummy.layer = DummyLayer;
        Physics2D.IgnoreLayerCollision(DummyLayer, RatLayer);
        Physics2D.IgnoreLayerCollision(DummyLayer, 12);
        dummy.AddComponent<Rigidbody2D>();
        Collider<CircleCollider2D>(dummy, false).radius = 0.35f;
        dummy.AddComponent<Dummie>();
        Boot.Child(dummy, "Trail").AddComponent<Trail>();
        return dummy;
    }

    // BGControl on "Backgrounds": a background and sides per stage (the shipped levels have up to two stages, 22 units
    // apart), off until BGControl turns on one per stage; seven background variations and three side colours for its schemes.
    static void Backgrounds()
    {
        var bg = new GameObject("Backgrounds").AddComponent<BGControl>();
        bg.sideColors = new[] { Color.white, Color.grey, Color.yellow };
        bg.backgroundVariations = Boot.Blanks(7);
        bg.backgrounds = new GameObject[2];
        bg.sides = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            bg.backgrounds[i] = Piece(bg.gameObject, "Background" + i);
            bg.sides[i] = Piece(bg.gameObject, "Sides" + i);
            bg.backgrounds[i].transform.position = bg.sides[i].transform.position = Vector3.right * 22 * i;
            bg.backgrounds[i].SetActive(false);
            bg.sides[i].SetActive(false);
        }
    }

    static void MainCamera()
    {
        var go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 1, -10);
        go.AddComponent<Camera>().orthographicSize = 5.76f;
        var zoom = go.AddComponent<CameraZoomWin>();
        zoom.preRotateCurve = Boot.Linear();
        zoom.zoomSize = 3;
        zoom.zoomSpeed = 1;
    }

    // UI: RatType, RatChooser (its close button hides it), Play (shoots), BallsTotal, Stars, Black, the advisor's text,
    // the bought-booster widget.
    static void UI(GameObject holder, GameObject rat, GameObject[] pieces)
    {
        var ui = new GameObject("UI");
        var display = Boot.Child(ui, "RatType").AddComponent<RatTypeDisplay>();
        display.circle = Boot.Child(display.gameObject, "Circle");
        display.circle.SetActive(false);
        display.ex = Boot.Child(display.gameObject, "Ex");
        var icon = Boot.Child(holder, "RatTypeIcon");
        icon.AddComponent<Image>();
        icon.AddComponent<Button>();
        Boot.Child(icon, "Count").AddComponent<Text>().text = "0";
        display.iconPrefab = icon;
        display.playCurve = Arc();
        display.playSpeed = 3;
        display.growSpeed = 3;
        display.addonCurve = Pop();
        display.addonSpeed = 3;
        display.grey = Color.grey;

        var chooser = Boot.Child(ui, "RatChooser").AddComponent<RatChooser>();
        GameObject go = chooser.gameObject;
        chooser.tutObjects = new[] { Boot.Child(go, "TutHand"), Boot.Child(go, "TutAdvisor") };
        foreach (var tut in chooser.tutObjects) tut.SetActive(false);
        chooser.counter = Boot.Child(go, "Counter").AddComponent<Text>();
        chooser.ratTexts = new Text[5];
        chooser.startPositions = new RectTransform[5];
        for (int i = 0; i < 5; i++)
        {
            var start = Boot.Child(go, "Rat" + i);
            start.AddComponent<Image>();
            chooser.startPositions[i] = (RectTransform)start.transform;
            chooser.ratTexts[i] = Boot.Child(start, "Count").AddComponent<Text>();
            chooser.ratTexts[i].text = "0";
        }
        chooser.closeButton = Boot.Child(go, "Close");
        chooser.closeButton.AddComponent<Button>().onClick.AddListener(chooser.hide);
        chooser.undoButton = Boot.Child(go, "Undo").AddComponent<Button>();
        chooser.undoButton.onClick.AddListener(chooser.undo);
        chooser.ratIconPrefab = Boot.Child(holder, "ChosenRatIcon");
        chooser.ratIconPrefab.AddComponent<Image>();
        chooser.squeezeCurve = Boot.Linear();
        chooser.rotCurve = Boot.Linear();
        chooser.flyCurve = Arc();
        chooser.squeezeSpeed = 3;
        chooser.flySpeed = 2;

        Boot.Child(ui, "Play").AddComponent<Button>().onClick.AddListener(display.shootRat);
        Boot.Child(ui, "BallsTotal").AddComponent<Shooter>().player = rat;
        var stars = Boot.Child(ui, "Stars").AddComponent<StarCount>();
        stars.stars = new Slider[3];
        for (int i = 0; i < 3; i++) stars.stars[i] = Boot.Child(stars.gameObject, "Star" + i).AddComponent<Slider>();
        Boot.Child(ui, "Black").AddComponent<Image>();
        Boot.Child(Boot.Child(Boot.Child(ui, "Bubble"), "Advisor"), "Text").AddComponent<Text>();

        // ExtraBooster: the booster bought in the shop ("ebt" - 1: the super and the gravity booster, tray pieces 6 and
        // 11), its icon at child 1 and its background. Its pointer calls come from the widget's event triggers.
        var extra = Boot.Child(ui, "ExtraBooster").AddComponent<ExtraBooster>();
        Boot.Child(extra.gameObject, "Frame");
        Boot.Child(extra.gameObject, "Icon").AddComponent<Image>();
        extra.bg = Boot.Child(extra.gameObject, "Bg").AddComponent<Image>();
        extra.boosterPrefabs = new[] { pieces[6], pieces[11] };
        extra.boosterIcons = Boot.Blanks(2);
        extra.bgs = Boot.Blanks(2);
    }
}
