// Jobs 13 and 14: the rat fiesta (countdown, rats, bomb) and the tutorials (menu, rat cards, first level's finger).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FiestaTutorialTests : World
{
    /// <summary>The menu's fiesta button text with its countdown; the static flag as at app start.</summary>
    static Text FiestaTimer(int unlockSeconds)
    {
        RatFiestaTimerTextUpdate.timesUp = false;
        var text = Make<Text>("FiestaTimer");
        text.gameObject.AddComponent<RatFiestaTimerTextUpdate>().unlockSeconds = unlockSeconds;
        return text;
    }

    [Fact]
    public void FiestaCountsDownOffersAStartAndCountsDownAgainAfterOne()
    {
        var text = FiestaTimer(120);
        FrameLoop.Step(1f);
        Assert.Equal("1m 59s", text.text);
        FrameLoop.Run(120f, 1f);
        Assert.Equal("Start\nfiesta!", text.text);

        text.GetComponent<RatFiestaTimerTextUpdate>().resetFiestaTimer(); // the fiesta is started
        FrameLoop.Step(1f);
        Assert.Equal("1m 59s", text.text);
    }

    [Fact]
    public void CountdownTextAndAStampAheadOfTheBootClock()
    {
        PlayerPrefs.SetInt("fiest", 5000); // stamped before the device restarted
        var text = FiestaTimer(3726);
        var shortWait = FiestaTimer(27);
        FrameLoop.Step(1f);
        Assert.Equal(0, PlayerPrefs.GetInt("fiest"));
        Assert.Equal("1h 2m ", text.text);
        Assert.Equal("26s", shortWait.text);

        Application.isEditor = true; // the editor always offers the fiesta
        FrameLoop.Step(1f);
        Assert.Equal("Start\nfiesta!", text.text);
    }

    [Fact]
    public void FiestaRatsFallAndWiggleUntilTheBombThenFlyAwayFromIt()
    {
        var gc = Boot.BuildGlobalControl();
        var canvas = Make<Canvas>("FiestaCanvas").gameObject;
        var fiesta = canvas.AddComponent<RatFiesta>();
        var rats = new Transform[3];
        for (int i = 0; i < rats.Length; i++)
        {
            var rat = Make<Image>("Rat" + i, canvas).gameObject.AddComponent<RatFiestaRatMovement>();
            rat.rf = fiesta;
            rat.wiggleCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 1), new Keyframe(0.75f, -1));
            (rats[i] = rat.transform).position = new Vector3(300 + 300 * i, 900, 0);
        }

        FrameLoop.Run(1f);
        for (int i = 0; i < rats.Length; i++)
        {
            Assert.True(rats[i].position.y < 800, "rat " + i + " falls");
            float wiggle = Mathf.Abs(rats[i].position.x - (300 + 300 * i));
            Assert.True(wiggle > 1 && wiggle <= 42, "rat " + i + " wiggles");
        }

        var bomb = new Vector3(640, 400, 0);
        Input.mousePosition = bomb;
        Input.SetMouseButton(0, true);
        FrameLoop.Step();
        Input.SetMouseButton(0, false);
        Assert.Equal(bomb, fiesta.bombPos);
        Assert.True(gc.transform.Find("SoundControl/boom").GetComponent<AudioSource>().isPlaying);

        var before = rats.Select(r => r.position - bomb).ToArray();
        FrameLoop.Run(0.3f);
        for (int i = 0; i < rats.Length; i++)
        {
            Vector3 now = rats[i].position - bomb;
            Assert.True(now.magnitude > before[i].magnitude + 100, "rat " + i + " flies off");
            Assert.True(Mathf.Sign(now.x) == Mathf.Sign(before[i].x) && Mathf.Abs(now.x) > Mathf.Abs(before[i].x), "rat " + i + " away from the bomb");
        }
    }

    /// <summary>The menu canvas: rat maker (hole controller, tray, rat infos), card popup, screen drag.</summary>
    static SpawnHoleController RatMaker()
    {
        Boot.BuildGlobalControl();
        var canvas = Make("MetaCanvas");
        var maker = Make("RatMaker", canvas);
        foreach (string screen in new[] { "Achievements", "CheeseFactory", "IAP", "LevelChooser" }) Make(screen, canvas);
        Make<ScreenDrag>("ScreenDrag", canvas);

        var tray = Make<MetaTray>("MetaTray", maker);
        tray.cheeses = new Text[5];
        tray.ratObjects = new GameObject[5];
        var infos = Make("RatInfos", maker);
        for (int i = 0; i < 5; i++)
        {
            MakeText("Text", Make<Image>(i == 0 ? "Cheese" : "Cheese (" + i + ")", tray.gameObject).gameObject);
            tray.ratObjects[i] = Make<Image>("Rat" + i, maker).gameObject;
            MakeText("Text", tray.ratObjects[i]);
            Make<Image>("RatInfo" + i, infos).transform.position = new Vector3(200 + 150 * i, 100, 0);
        }

        var popup = Make<TutorialPopup>("TutorialPopup", canvas);
        popup.bg = Make<Image>("Bg", popup.gameObject).transform;
        popup.screenImage = Make<Image>("Image", popup.bg.gameObject);
        popup.screenText = MakeText("Text", popup.bg.gameObject, "");
        popup.tutImages = Boot.Blanks(5);
        popup.spawnCurveX = popup.spawnCurveY = Boot.Linear();
        popup.spawnSpeed = 4;

        var control = Make<SpawnHoleController>("Holes", maker);
        control.tray = tray;
        control.ratInfos = infos.transform;
        control.tutPopup = popup;
        tray.holeControl = control;
        return control;
    }

    /// <summary>A tutorial pointer with its advisor bubble, background and anchors.</summary>
    static MetaTutorial Pointer(SpawnHoleController control, bool factory, int pointerType)
    {
        var canvas = GameObject.Find("MetaCanvas");
        var tut = Make<MetaTutorial>("Pointer", canvas);
        tut.control = control;
        tut.sd = canvas.GetComponentInChildren<ScreenDrag>();
        tut.isFactory = factory;
        tut.pointerType = pointerType;
        tut.tutBg = Make("TutBg", canvas);
        tut.timer = Make("Timer", canvas);
        tut.advisorObject = Make("Advisor", canvas);
        tut.advisorObject.transform.localPosition = new Vector3(300, 0, 0);
        Make("Cone", tut.advisorObject).transform.localPosition = new Vector3(80, 0, 0);
        tut.adviceText = MakeText("Text", tut.advisorObject, "");
        tut.ratAdviceTexts = new[] { "Feed the;holes", "Drag a cheese", "One more cheese", "Wait for the rats", "Collect them", "Done" };
        tut.timerMoveCurve = tut.timerSizeCurve = tut.tutSpawnCurve = tut.pointCurve = tut.holeSpawnCurve = Boot.Linear();
        tut.holeSpawnSpeed = 2;
        (tut.tutorialStartPos = (RectTransform)Make("TutStart", canvas).transform).position = new Vector3(200, 300, 0);
        (tut.tutorialTargetPos = (RectTransform)Make("TutTarget", canvas).transform).position = new Vector3(500, 300, 0);
        return tut;
    }

    [Fact]
    public void MenuTutorialWalksThroughTheRatMakerAndRevealsTheHoles()
    {
        var control = RatMaker();
        var tut = Pointer(control, false, 0);
        var holes = new[] { Make("LockedHole0").transform, Make("LockedHole1").transform };
        tut.disabledHoles = holes.ToList();
        var pointer = tut.transform;

        FrameLoop.Run(1.6f);
        Assert.Equal(Vector3.zero, holes[0].localScale);
        Assert.StartsWith("Fe", tut.adviceText.text);
        float x = pointer.position.x;
        FrameLoop.Run(0.5f);
        Assert.True(pointer.position.x > x && x >= 200, "the pointer heads for the holes");
        FrameLoop.Run(3f);
        Assert.Equal("Feed the" + System.Environment.NewLine + "holes", tut.adviceText.text);

        // MetaTray.cheeseDropped: a first cheese in a hole, then a second.
        control.anyCheeseDragged = true;
        FrameLoop.Run(3f);
        Assert.Equal("One more cheese", tut.adviceText.text);
        control.doubleCheeseDragged = true;
        RunUntil(() => tut.hasEndedMoveTut, 120, "the drag pointer to go");
        FrameLoop.Run(3f);
        Assert.Equal("Wait for the rats", tut.adviceText.text);

        // SpawnHole: the brew is done and the hole can be collected.
        control.anyHoleFilled = true;
        FrameLoop.Run(1f);
        Assert.True(tut.hasStartedPlayTut && pointer.localScale.x > 0.9f, "the pointer shows the hole");
        Assert.Equal(0, PlayerPrefs.GetInt("td0"));

        control.tray.collectRat(2); // the collected rats land on the tray
        RunUntil(() => !tut.gameObject.activeSelf, 120, "the tutorial to end");
        Assert.Equal(1, PlayerPrefs.GetInt("td0"));
        Assert.False(tut.advisorObject.activeSelf || tut.tutBg.activeSelf);
        Assert.All(holes, h => Assert.Equal(Vector3.one, h.localScale));
    }

    [Fact]
    public void FactoryTutorialEndsOnlyOnceTheBrewedCheeseIsCollected()
    {
        var control = RatMaker();
        var factory = Make<SelectCheese>("Factory", GameObject.Find("MetaCanvas/CheeseFactory"));
        factory.enabled = false; // the factory's own steps (job 7) set the flags below
        var tut = Pointer(control, true, 4);
        tut.selectCheese = factory;
        tut.hasEndedMoveTut = true; // set in the scene for the building pointers (types 3 and 4)
        FrameLoop.Step();
        tut.sd.UpdateScreen(1); // swiped to the factory

        FrameLoop.Run(6f);
        Assert.Equal("Drag a cheese", tut.adviceText.text);
        factory.cheeseDragged = true; // dropCheese
        factory.dustDragged = true;   // dropDust
        factory.cheeseBuildStarted = true; // startMachine
        FrameLoop.Run(3f);
        Assert.Equal("Collect them", tut.adviceText.text);
        Assert.Equal(-80, tut.advisorObject.transform.Find("Cone").localPosition.x); // the advisor flips

        factory.cheeseDone = true; // buildPile
        factory.whatStage = 4;
        FrameLoop.Run(2f);
        Assert.True(tut.hasStartedPlayTut && tut.gameObject.activeSelf && tut.advisorObject.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("td1"));

        factory.cheeseCollected = true; // collectHighestCheese
        RunUntil(() => !tut.gameObject.activeSelf, 120, "the pointer to go");
        Assert.Equal(1, PlayerPrefs.GetInt("td1"));
        Assert.False(tut.advisorObject.activeSelf || tut.tutBg.activeSelf);
    }

    [Fact]
    public void RatCardShowsOverItsRatAndClosesOnRelease()
    {
        var control = RatMaker();
        var popup = control.tutPopup;
        FrameLoop.Step();

        control.triggerTutorial(2); // pressing rat 2's info
        FrameLoop.Run(0.5f);
        Assert.Equal(popup.tutText[2], popup.screenText.text);
        Assert.Same(popup.tutImages[2], popup.screenImage.sprite);
        Assert.Equal(control.ratInfos.GetChild(2).position.x, popup.bg.position.x);
        Assert.Equal(new Vector3(1, 1, 1), popup.bg.localScale);

        Input.SetMouseButton(0, true);
        FrameLoop.Step();
        Input.SetMouseButton(0, false);
        FrameLoop.Run(1f);
        Assert.Equal(new Vector3(0, 0, 1), popup.bg.localScale);
        Assert.Equal(popup.tutText[2], popup.screenText.text);
    }

    [Fact]
    public void ASecondCardWaitsForTheFirstToClose()
    {
        var control = RatMaker();
        var popup = control.tutPopup;
        FrameLoop.Step();
        control.triggerTutorial(1);
        FrameLoop.Run(0.5f);

        control.triggerTutorial(3);
        float smallest = 1;
        RunUntil(() =>
        {
            if (popup.screenText.text == popup.tutText[1]) smallest = Mathf.Min(smallest, popup.bg.localScale.x);
            return popup.screenText.text == popup.tutText[3];
        }, 60, "the second card");
        Assert.True(smallest < 0.1f, "the first card closed first");
        Assert.Equal(control.ratInfos.GetChild(3).position.x, popup.bg.position.x);
    }

    /// <summary>Level 1's minimum: camera, UI, Cross, HelmetParent, StageController with a stage
    /// (SpawnAnimated, Goal, LevelSides, PlaceableTray with a booster, Snacks); the loader sets enableTutorial.</summary>
    static PlaceableTray FirstLevel()
    {
        Boot.BuildGlobalControl();
        var cam = Make<Camera>("Main Camera");
        cam.tag = "MainCamera";
        cam.orthographicSize = 5.76f;
        cam.transform.position = new Vector3(0, 1, -10);
        var ui = Make("UI");
        foreach (string name in new[] { "RatChooser", "Play", "BallsTotal", "Stars" }) Make(name, ui);
        Make("Cross");
        Make("HelmetParent");
        Make<RatTypeDisplay>("RatType", ui).circle = Make("Circle", ui);
        MakeText("Text", Make("Advisor", Make("Bubble", ui)), "");

        var prefabs = Make("Prefabs"); // inactive holder, as prefabs stay out of the scene
        prefabs.SetActive(false);
        var dummy = Make<Rigidbody2D>("AimDummy", prefabs).gameObject;
        dummy.AddComponent<Dummie>();
        Make<Trail>("Trail", dummy);

        var control = Make<StageCtrl>("StageController");
        control.dummyPrefab = dummy;
        var stage = Make<StageInstance>("Stage", control.gameObject);
        (stage.spawn = Make<Animator>("SpawnAnimated", stage.gameObject).transform).localPosition = new Vector3(0, 4, 0);
        (stage.goal = Make<SpriteRenderer>("Goal", stage.gameObject).transform).localPosition = new Vector3(0, -2, 0);
        stage.sides = Make("LevelSides", stage.gameObject).transform;
        Make("Collider", stage.sides.gameObject).SetActive(false);

        var tray = Make<PlaceableTray>("PlaceableTray", stage.gameObject);
        stage.boosters = tray.transform;
        tray.spawnCurve = tray.tutSpawnCurve = tray.pointCurve = Boot.Linear();
        tray.spawnSpeed = 2;
        tray.tutorialTargetPos = new Vector3(0, 2, 0);
        tray.fingerIcon = Boot.Blank("finger");
        tray.enableTutorial = true;
        Make("Snacks", stage.gameObject);

        var booster = Make<SpriteRenderer>("Booster", tray.gameObject).gameObject;
        booster.tag = "Booster";
        booster.transform.localPosition = new Vector3(-4, 1, 0);
        booster.AddComponent<Animator>();
        booster.AddComponent<CircleCollider2D>().isTrigger = true;
        booster.AddComponent<CollisionCheck>();
        var b = booster.AddComponent<Booster>();
        b.boosterType = 1;
        b.rotatable = true;
        Make<SpriteRenderer>("Glow", booster).enabled = false;
        Make("Rot", booster);
        Make<TrailRenderer>("Trail", booster);
        b.smoke = Make<Animator>("Smoke", booster);
        return tray;
    }

    static SpriteRenderer Finger(PlaceableTray tray) => Object.FindObjectsOfType<SpriteRenderer>().FirstOrDefault(r => r.sprite == tray.fingerIcon);

    [Fact]
    public void FirstLevelFingerShowsTheDragThenTheShot()
    {
        var tray = FirstLevel();
        var control = GameObject.Find("StageController").GetComponent<StageCtrl>();
        var booster = tray.transform.GetChild(0);
        FrameLoop.Step();
        control.choosingRats = false; // the rat chooser has closed

        FrameLoop.Run(1f);
        var finger = Finger(tray);
        Assert.NotNull(finger);
        Assert.True(finger.transform.position.x > -3.5f && finger.transform.position.y > 1, "the finger slides toward the flight path");
        Assert.StartsWith("Drag the booster", tray.adviceText.text);

        var cam = Camera.main;
        Input.mousePosition = cam.WorldToScreenPoint(booster.position);
        Input.SetMouseButton(0, true);
        FrameLoop.Step();
        Input.mousePosition = cam.WorldToScreenPoint(new Vector3(1.5f, 1, 0));
        FrameLoop.Step();
        Input.SetMouseButton(0, false);
        FrameLoop.Step();
        Assert.True(Vector3.Distance(new Vector3(1.5f, 1, 0), booster.position) < 0.001f, "the booster lies where it was dropped");
        RunUntil(() => tray.adviceText.text == "Shoot your rat!", 180, "the shot advice");
        var point = Finger(tray);
        Assert.False(finger.gameObject.activeSelf);
        Assert.Equal(180, point.transform.eulerAngles.z, 2);

        control.shot(control.currentType); // Shooter.spawnBall, fired by the spawn animation
        RunUntil(() => !point.gameObject.activeSelf, 120, "the pointing finger to go");
        Assert.Null(Finger(tray));
    }
}
