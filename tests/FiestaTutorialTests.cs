// Jobs 13 and 14: the rat fiesta (countdown, rats, bomb) and the tutorials (menu, rat cards, first level's finger).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// These tests start the menu or a level, set the flags and prefs that game scripts would set (the
/// comments name those scripts), and step FrameLoop time to check texts, positions and saved
/// tutorial keys.
/// </summary>
public class FiestaTutorialTests : MetaWorld
{
    /// <summary>
    /// This object carries both the countdown Text and the RatFiestaTimerTextUpdate that holds the
    /// wait.
    /// </summary>
    const string FiestaButton = "MetaCanvas/Main/RatMaker/Fiesta";

    /// <summary>The menu, with the static flag as at app start; its fiesta button's text.</summary>
    Text FiestaTimer()
    {
        // timesUp is static, so without this reset it keeps whatever an earlier test left in it.
        RatFiestaTimerTextUpdate.timesUp = false;
        StartGame();
        return GameObject.Find(FiestaButton).GetComponent<Text>();
    }

    /// <summary>Stamps the last fiesta so that the countdown has `left` seconds to go.</summary>
    static void FiestaIn(int left)
    {
        int wait = GameObject.Find(FiestaButton).GetComponent<RatFiestaTimerTextUpdate>().unlockSeconds;
        // The stamp sits `left` seconds short of a full wait: with left 120, now - stamp =
        // unlockSeconds - 120.
        PlayerPrefs.SetInt("fiest", SpawnHoleController.getSecondsFromBoot() - wait + left);
    }

    [Fact]
    public void FiestaCountsDownOffersAStartAndCountsDownAgainAfterOne()
    {
        var text = FiestaTimer();
        FiestaIn(120);
        FrameLoop.Step(1f);
        // One second in, 119 seconds remain, shown as "1m 59s".
        Assert.Equal("1m 59s", text.text);
        // 120 one-second steps carry the countdown past zero, and the button then offers the
        // start.
        FrameLoop.Run(120f, 1f);
        Assert.Equal("Start\nfiesta!", text.text);

        Press(FiestaButton); // the fiesta is started
        Assert.NotNull(Object.FindObjectOfType<RatFiesta>());
        FrameLoop.Step(1f);
        // The press starts a new wait. One second later it reads "3h 59m ", in hours and minutes
        // only.
        Assert.Equal("3h 59m ", text.text);
    }

    [Fact]
    public void CountdownTextAndAStampAheadOfTheBootClock()
    {
        PlayerPrefs.SetInt("fiest", 5000); // stamped before the device restarted
        var text = FiestaTimer();
        // A stamp ahead of the boot clock is set back to 0 at start.
        Assert.Equal(0, PlayerPrefs.GetInt("fiest"));
        FiestaIn(3726);
        FrameLoop.Step(1f);
        // 3726 - 1 = 3725 seconds is 1h 2m 5s; the seconds are dropped in hour form.
        Assert.Equal("1h 2m ", text.text);
        FiestaIn(27);
        FrameLoop.Step(1f);
        // 27 - 1 = 26 seconds, and with no whole minute only seconds show.
        Assert.Equal("26s", text.text);
    }

    [Fact]
    public void FiestaRatsFallAndWiggleUntilTheBombThenFlyAwayFromIt()
    {
        StartGame();
        Press(FiestaButton);
        var fiesta = Object.FindObjectOfType<RatFiesta>();
        var rats = fiesta.GetComponentsInChildren<RatFiestaRatMovement>().Select(r => r.transform).ToArray();
        var startX = rats.Select(r => r.position.x).ToArray();

        // After one second each rat is below y 800 and has moved sideways by more than 1 and at
        // most 42 units.
        FrameLoop.Run(1f);
        for (int i = 0; i < rats.Length; i++)
        {
            Assert.True(rats[i].position.y < 800, "rat " + i + " falls");
            float wiggle = Mathf.Abs(rats[i].position.x - startX[i]);
            Assert.True(wiggle > 1 && wiggle <= 42, "rat " + i + " wiggles");
        }

        var bomb = new Vector3(640, 400, 0);
        // A click at (640, 400) drops the bomb there and starts the boom sound.
        Input.mousePosition = bomb;
        Input.SetMouseButton(0, true);
        FrameLoop.Step();
        Input.SetMouseButton(0, false);
        Assert.Equal(bomb, fiesta.bombPos);
        Assert.True(gc.transform.Find("SoundControl/boom").GetComponent<AudioSource>().isPlaying);

        // In 0.3 seconds each rat must get more than 100 units farther from the bomb and move
        // outward on x, keeping its side of the bomb.
        var before = rats.Select(r => r.position - bomb).ToArray();
        FrameLoop.Run(0.3f);
        for (int i = 0; i < rats.Length; i++)
        {
            Vector3 now = rats[i].position - bomb;
            Assert.True(now.magnitude > before[i].magnitude + 100, "rat " + i + " flies off");
            Assert.True(Mathf.Sign(now.x) == Mathf.Sign(before[i].x) && Mathf.Abs(now.x) > Mathf.Abs(before[i].x), "rat " + i + " away from the bomb");
        }
    }

    /// <summary>The tutorial pointer of the given type, as MetaControl shows it on a first visit.</summary>
    MetaTutorial Pointer(int type)
    {
        // Both tutorial lists are searched and objects without MetaTutorial are skipped. First
        // throws if no pointer has the type.
        return mc.ratMakerTutObjects.Concat(mc.factoryTutObjects).Select(g => g.GetComponent<MetaTutorial>()).First(t => t != null && t.pointerType == type);
    }

    /// <summary>
    /// Advice texts store line breaks as semicolons; this builds the text the label shows.
    /// </summary>
    static string Advice(MetaTutorial tut, int index) { return tut.ratAdviceTexts[index].Replace(";", System.Environment.NewLine); }

    [Fact]
    public void MenuTutorialWalksThroughTheRatMakerAndRevealsTheHoles()
    {
        StartGame();
        var tut = Pointer(0);
        var control = tut.control;
        var pointer = tut.transform;

        // At 1.6 seconds the holes are at zero scale and the advice is only partly typed, so just
        // its first two characters are checked. The pointer then moves right of its start spot,
        // and 3 seconds later advice 0 is complete.
        FrameLoop.Run(1.6f);
        Assert.Equal(Vector3.zero, tut.disabledHoles[0].localScale);
        Assert.StartsWith(Advice(tut, 0).Substring(0, 2), tut.adviceText.text);
        float x = pointer.position.x;
        FrameLoop.Run(0.5f);
        Assert.True(pointer.position.x > x && x >= tut.tutorialStartPos.position.x, "the pointer heads for the holes");
        FrameLoop.Run(3f);
        Assert.Equal(Advice(tut, 0), tut.adviceText.text);

        // MetaTray.cheeseDropped: a first cheese in a hole, then a second.
        control.anyCheeseDragged = true;
        FrameLoop.Run(3f);
        // After the second cheese, the drag pointer must leave before advice 3 shows.
        Assert.Equal(Advice(tut, 2), tut.adviceText.text);
        control.doubleCheeseDragged = true;
        RunUntil(() => tut.hasEndedMoveTut, 120, "the drag pointer to go");
        FrameLoop.Run(3f);
        Assert.Equal(Advice(tut, 3), tut.adviceText.text);

        // SpawnHole: the brew is done and the hole can be collected.
        control.anyHoleFilled = true;
        FrameLoop.Run(1f);
        Assert.True(tut.hasStartedPlayTut && pointer.localScale.x > 0.9f, "the pointer shows the hole");
        // td0 stays 0 while the hole waits to be collected.
        Assert.Equal(0, PlayerPrefs.GetInt("td0"));

        control.tray.collectRat(2); // the collected rats land on the tray
        RunUntil(() => !tut.gameObject.activeSelf, 120, "the tutorial to end");
        // Collecting ends the tutorial: td0 becomes 1, the advisor and background hide, and every
        // hidden hole is back at full scale.
        Assert.Equal(1, PlayerPrefs.GetInt("td0"));
        Assert.False(tut.advisorObject.activeSelf || tut.tutBg.activeSelf);
        Assert.All(tut.disabledHoles, h => Assert.Equal(Vector3.one, h.localScale));
    }

    [Fact]
    public void FactoryTutorialEndsOnlyOnceTheBrewedCheeseIsCollected()
    {
        // td0 = 1 skips the menu tutorial, so the factory pointer, type 4, is the one that runs.
        PlayerPrefs.SetInt("td0", 1);
        StartGame();
        var tut = Pointer(4);
        Swipe(new Vector2(900, 400), new Vector2(500, 400)); // to the factory

        FrameLoop.Run(6f);
        Assert.Equal(Advice(tut, 1), tut.adviceText.text);
        factory.cheeseDragged = true; // dropCheese
        factory.dustDragged = true;   // dropDust
        factory.cheeseBuildStarted = true; // startMachine
        FrameLoop.Run(3f);
        Assert.Equal(Advice(tut, 4), tut.adviceText.text);
        // Once the build has started, the advice is text 4 and the advisor's Cone sits at x -80.
        Assert.Equal(-80, tut.advisorObject.transform.Find("Cone").localPosition.x); // the advisor flips

        factory.cheeseDone = true; // buildPile
        // With the pile waiting at stage 4, the tutorial and advisor stay on and td1 stays 0.
        factory.whatStage = 4;
        FrameLoop.Run(2f);
        Assert.True(tut.hasStartedPlayTut && tut.gameObject.activeSelf && tut.advisorObject.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("td1"));

        factory.cheeseCollected = true; // collectHighestCheese
        RunUntil(() => !tut.gameObject.activeSelf, 120, "the pointer to go");
        Assert.Equal(1, PlayerPrefs.GetInt("td1"));
        Assert.False(tut.advisorObject.activeSelf || tut.tutBg.activeSelf);
    }

    /// <summary>
    /// The tests append the rat index to this path to reach each card's button.
    /// </summary>
    const string RatInfos = "MetaCanvas/Main/RatMaker/MetaTray/RatInfos/Rat";

    [Fact]
    public void RatCardShowsOverItsRatAndClosesOnRelease()
    {
        StartGame();
        var popup = holes.tutPopup;

        Press(RatInfos + 2);
        FrameLoop.Run(0.5f);
        // Card 2 takes text and image at index 2, and its background is centered over rat info 2
        // at full scale.
        Assert.Equal(popup.tutText[2], popup.screenText.text);
        Assert.Same(popup.tutImages[2], popup.screenImage.sprite);
        Assert.Equal(holes.ratInfos.GetChild(2).position.x, popup.bg.position.x);
        Assert.Equal(new Vector3(1, 1, 1), popup.bg.localScale);

        // A press anywhere shrinks the background to (0, 0, 1) and leaves card 2's text in place.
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
        StartGame();
        var popup = holes.tutPopup;
        Press(RatInfos + 1);
        FrameLoop.Run(0.5f);

        Press(RatInfos + 3);
        // smallest records the lowest x scale seen while card 1's text shows. The wait ends when
        // card 3's text appears, within 60 frames.
        float smallest = 1;
        RunUntil(() =>
        {
            if (popup.screenText.text == popup.tutText[1]) smallest = Mathf.Min(smallest, popup.bg.localScale.x);
            return popup.screenText.text == popup.tutText[3];
        }, 60, "the second card");
        // A scale below 0.1 means card 1 shrank before its text changed, after which card 3 is
        // centered over rat info 3.
        Assert.True(smallest < 0.1f, "the first card closed first");
        Assert.Equal(holes.ratInfos.GetChild(3).position.x, popup.bg.position.x);
    }

    /// <summary>
    /// FirstOrDefault gives null when no sprite shows the finger icon, which the test's last check
    /// relies on.
    /// </summary>
    static SpriteRenderer Finger(PlaceableTray tray) => Object.FindObjectsOfType<SpriteRenderer>().FirstOrDefault(r => r.sprite == tray.fingerIcon);

    [Fact]
    public void FirstLevelFingerShowsTheDragThenTheShot()
    {
        StageCtrl control = LevelPlayTests.Open(0, null, 1);
        Program.ChooseRats(control, 0);
        var tray = control.currentStage.boosters.GetComponent<PlaceableTray>();
        var booster = tray.transform.GetChild(0);

        FrameLoop.Run(1f);
        var finger = Finger(tray);
        Assert.NotNull(finger);
        // After one second the finger is right of x -3.5 and above y 1.
        Assert.True(finger.transform.position.x > -3.5f && finger.transform.position.y > 1, "the finger slides toward the flight path");
        Assert.StartsWith("Drag the booster", tray.adviceText.text);

        var cam = Camera.main;
        // The drag uses screen-space mouse input: press on the booster, move to world point (1.5,
        // 1), then release, one frame each.
        Input.mousePosition = cam.WorldToScreenPoint(booster.position);
        Input.SetMouseButton(0, true);
        FrameLoop.Step();
        Input.mousePosition = cam.WorldToScreenPoint(new Vector3(1.5f, 1, 0));
        FrameLoop.Step();
        Input.SetMouseButton(0, false);
        FrameLoop.Step();
        Assert.True(Vector3.Distance(new Vector3(1.5f, 1, 0), booster.position) < 0.001f, "the booster lies where it was dropped");
        // Once the shot advice shows, the drag finger is hidden and the finger found now points at
        // z rotation 180, compared to two decimals.
        RunUntil(() => tray.adviceText.text == "Shoot your rat!", 180, "the shot advice");
        var point = Finger(tray);
        Assert.False(finger.gameObject.activeSelf);
        Assert.Equal(180, point.transform.eulerAngles.z, 2);

        Program.Shoot(control);
        // After the shot, the pointing finger hides within 120 frames and no finger sprite is
        // left.
        RunUntil(() => !point.gameObject.activeSelf, 120, "the pointing finger to go");
        Assert.Null(Finger(tray));
    }
}
