// Tests of the rat maker on the menu (issue 10): cheese into spawn holes, brewing, collecting rats, the ad speed-up.
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class RatMakerTests : World
{
    class Maker
    {
        public SpawnHoleController control;
        public MetaTray tray;
        public SpawnHole[] holes = new SpawnHole[5];
        public Button adButton;
    }

    // The Meta scene's rat maker: MetaCanvas (MetaControl) / Main / RatMaker with the tray, the holes and the ad button.
    static Maker BuildMeta()
    {
        var m = new Maker();
        Boot.BuildGlobalControl();
        Make<Camera>("Main Camera").tag = "MainCamera";
        var canvas = Make("MetaCanvas");
        var meta = canvas.AddComponent<MetaControl>();
        meta.levelFileProduction = new TextAsset("");
        meta.stageFile = new TextAsset("");
        meta.cheatRects = new[] { new Rect(0.95f, 0.95f, 0.05f, 0.05f) };
        meta.timerColor = Color.yellow;
        meta.collectColor = Color.green;
        var main = Make("Main", canvas);
        meta.main = (RectTransform)main.transform;
        var maker = Make("RatMaker", main);

        var prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        var cheeseIcon = Make<Image>("CheeseIcon", prefabs).gameObject;
        var ratIcon = Make<Image>("RatIcon", prefabs).gameObject;
        var red = Make("VisualRed", prefabs);
        red.AddComponent<Text>();
        red.AddComponent<MulEffect>().moveCurve = Boot.Linear();

        // The tray: the cheeses first (child index = cheese type), then the rats the collected icons fly to.
        var trayObject = Make("MetaTray", maker);
        m.tray = trayObject.AddComponent<MetaTray>();
        m.tray.cheeses = new Text[5];
        m.tray.ratObjects = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            var cheese = Make<Image>(i == 0 ? "Cheese" : "Cheese (" + i + ")", trayObject).gameObject;
            cheese.transform.position = new Vector3(100 + 80 * i, 60, 0);
            cheese.AddComponent<CheeseDrag>().cheeseobj = cheeseIcon;
            MakeText("Text", cheese);
        }
        var ratInfos = Make("RatInfos", trayObject);
        for (int i = 0; i < 5; i++)
        {
            var rat = Make<Image>("Rat" + i, ratInfos).gameObject;
            rat.transform.position = new Vector3(700 + 80 * i, 60, 0);
            MakeText("Text", rat);
            m.tray.ratObjects[i] = rat;
        }

        var holesObject = Make("SpawnHoles", maker);
        m.control = holesObject.AddComponent<SpawnHoleController>();
        m.control.tray = m.tray;
        m.tray.holeControl = m.control;
        m.control.ratInfos = ratInfos.transform;
        m.control.tutPopup = Make<TutorialPopup>("TutorialPopup", maker);
        m.control.ratIconPrefab = ratIcon;
        m.control.visualRedPrefab = red;
        m.control.speedCurve = Boot.Linear();
        m.control.flyCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        m.control.flySpeed = 2;
        for (int i = 0; i < 5; i++)
        {
            var h = Make<Image>("Hole" + i, holesObject).gameObject;
            h.transform.position = new Vector3(200 + 200 * i, 400, 0);
            var hole = m.holes[i] = h.AddComponent<SpawnHole>();
            var blinker = Make("Blinker", h);
            blinker.AddComponent<Animator>();
            blinker.AddComponent<AnimatorHelper>().mainState = "Blink";
            hole.timerText = MakeText("Timer", h, "");
            hole.ratIcon = Make<Image>("RatIcon", h);
            hole.cheeseIcons = Make("CheeseIcons", h).transform;
            hole.cheesePrefab = cheeseIcon;
            hole.opened = Boot.Blank("opened");
            hole.closed = Boot.Blank("closed");
            h.AddComponent<Button>().onClick.AddListener(hole.wasClicked);
        }

        var speedUp = Make("SpeedUp", maker);
        m.adButton = speedUp.AddComponent<Button>();
        var ad = speedUp.AddComponent<AdManager>();
        ad.holeCtrl = m.control;
        Make<Image>("Free", speedUp);
        m.adButton.onClick.AddListener(ad.ShowRewardedAd);
        return m;
    }

    static PointerEventData Pointer(Vector3 at) { return new PointerEventData(EventSystem.current) { position = at }; }

    static void Click(Button b) { b.OnPointerClick(Pointer(b.transform.position)); }

    // Press a tray cheese, drag it over a hole and let go, as the touch would.
    static void DropCheese(Maker m, int type, int hole)
    {
        var drag = m.tray.transform.GetChild(type).GetComponent<CheeseDrag>();
        Vector3 from = drag.transform.position, to = m.holes[hole].transform.position;
        Input.mousePosition = from;
        Input.SetMouseButton(0, true);
        FrameLoop.Step();
        m.tray.cheesePressedDown(type);
        drag.OnBeginDrag(Pointer(from));
        Input.mousePosition = to;
        drag.OnDrag(Pointer(to));
        m.holes[hole].onHover();
        FrameLoop.Step();
        Input.SetMouseButton(0, false);
        drag.OnEndDrag(Pointer(to));
        FrameLoop.Step();
        m.holes[hole].quitHover();
        FrameLoop.Step();
    }

    [Fact]
    public void CheeseInEmptyHoleBrewsRatsThatAreCollectedIntoTheTray()
    {
        PlayerPrefs.SetInt("cs0", 1);
        var m = BuildMeta();
        FrameLoop.Step();
        var hole = m.holes[0];
        Assert.Equal("Empty", hole.timerText.text);

        DropCheese(m, 0, 0);
        Assert.Equal(0, PlayerPrefs.GetInt("cs0"));
        Assert.Equal("0", m.tray.cheeses[0].text);
        Assert.Equal(0, hole.brewingRatType);
        Assert.Equal(1, PlayerPrefs.GetInt("rhrc0"));
        Assert.Single(hole.cheeses);
        Assert.EndsWith("s", hole.timerText.text);

        // Off the devices the clock counts from app start: 1-second frames move it on (the menu has no
        // physics, so a coarse fixed step keeps them quick).
        Time.fixedDeltaTime = 1f;
        Assert.True(FrameLoop.RunUntil(() => hole.secondsLeft < 0, 700, 1f), "the brew never finished");
        Assert.Equal("Collect!", hole.timerText.text);

        Click(hole.GetComponent<Button>());
        RunUntil(() => PlayerPrefs.GetInt("rs0") == 1, 300, "the rat to land in the tray");
        FrameLoop.Step();
        Assert.Equal("1", m.tray.ratObjects[0].transform.Find("Text").GetComponent<Text>().text);
        Assert.Equal(1, PlayerPrefs.GetInt("ap2-0"));
        Assert.Equal(-1, hole.brewingRatType);
        Assert.Equal(-1, PlayerPrefs.GetInt("rhbt0"));
        Assert.Equal("Empty", hole.timerText.text);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void SameCheeseLengthensTheBrewOtherCheeseOrFullHoleIsRefused()
    {
        PlayerPrefs.SetInt("cs0", 6);
        PlayerPrefs.SetInt("cs1", 1);
        var m = BuildMeta();
        FrameLoop.Step();
        var hole = m.holes[0];

        DropCheese(m, 0, 0);
        DropCheese(m, 0, 0);
        Assert.Equal(2, hole.ratCount);
        Assert.Equal(2 * 600, hole.unlockSeconds);
        Assert.InRange(hole.secondsLeft, 1195, 1200);
        Assert.Equal(2, PlayerPrefs.GetInt("rhrc0"));
        Assert.Equal(2, hole.cheeses.Count);

        DropCheese(m, 1, 0);
        Assert.Equal(1, PlayerPrefs.GetInt("cs1"));
        Assert.Equal(0, hole.brewingRatType);
        Assert.Equal(2, hole.ratCount);

        for (int i = 0; i < 4; i++) DropCheese(m, 0, 0);
        Assert.Equal(5, hole.ratCount);
        Assert.Equal(5 * 600, hole.unlockSeconds);
        Assert.Equal(1, PlayerPrefs.GetInt("cs0"));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void SavedBrewComesBackAfterRestart()
    {
        string file = Path.GetTempFileName();
        try
        {
            Application.platform = RuntimePlatform.Android;
            PlayerPrefs.UseFile(file);
            PlayerPrefs.SetInt("cs1", 2);
            var m = BuildMeta();
            FrameLoop.Step();
            DropCheese(m, 1, 2);
            DropCheese(m, 1, 2);
            int stamp = PlayerPrefs.GetInt("rht2");
            PlayerPrefs.Save();

            // The game closes; 1000 seconds later it starts again.
            FrameLoop.Reset();
            Application.platform = RuntimePlatform.Android;
            PlayerPrefs.UseFile(file);
            PlayerPrefs.SetInt("rht2", stamp - 1000);
            m = BuildMeta();
            FrameLoop.Step();
            FrameLoop.Step();
            var hole = m.holes[2];
            Assert.Equal(1, hole.brewingRatType);
            Assert.Equal(2, hole.ratCount);
            Assert.Equal(2, hole.cheeses.Count);
            Assert.InRange(hole.secondsLeft, 2 * 800 - 1000 - 2, 2 * 800 - 1000);
            Assert.Equal(-1, m.holes[0].brewingRatType);
            Assert.Equal("0", m.tray.cheeses[1].text);

            // A stamp later than the boot clock means the device rebooted: the brew counts from boot.
            PlayerPrefs.SetInt("rht2", SpawnHoleController.getSecondsFromBoot() + 5000);
            PlayerPrefs.Save();
            FrameLoop.Reset();
            Application.platform = RuntimePlatform.Android;
            PlayerPrefs.UseFile(file);
            m = BuildMeta();
            FrameLoop.Step();
            Assert.Equal(0, m.holes[2].startedBrewTime);
            Assert.Equal(0, PlayerPrefs.GetInt("rht2"));
            Assert.Empty(Debug.errors);
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void SpeedUpShortensTheTimeLeftFreeFirstThenByAd()
    {
        Application.platform = RuntimePlatform.Android;
        PlayerPrefs.SetInt("cs4", 3);
        var m = BuildMeta();
        FrameLoop.Step();
        var hole = m.holes[0];
        Click(m.adButton);
        FrameLoop.Run(2f);
        Assert.False(m.control.spedUp);
        Assert.Equal(0, hole.reduceSeconds);

        for (int i = 0; i < 3; i++) DropCheese(m, 4, 0);
        Assert.InRange(hole.secondsLeft, 5998, 6000);

        // The first speed-up (rat maker tutorial still on) is free and larger.
        Advertisement.nextResult = ShowResult.Failed;
        Click(m.adButton);
        Assert.True(m.adButton.transform.Find("Free").gameObject.activeSelf);
        FrameLoop.Run(2f);
        Assert.Equal(4000, hole.reduceSeconds);
        Assert.Equal(4000, PlayerPrefs.GetInt("rhc0"));
        Assert.InRange(hole.secondsLeft, 1998, 2000);
        Assert.Equal(0, m.holes[1].reduceSeconds);

        // After the tutorial a watched ad adds the normal boost on top.
        PlayerPrefs.SetInt("td0", 1);
        Advertisement.nextResult = ShowResult.Finished;
        Click(m.adButton);
        FrameLoop.Run(2f);
        Assert.Equal(5800, PlayerPrefs.GetInt("rhc0"));
        Assert.InRange(hole.secondsLeft, 198, 200);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void SkippedOrFailedAdGrantsNothing()
    {
        Application.platform = RuntimePlatform.Android;
        PlayerPrefs.SetInt("td0", 1);
        PlayerPrefs.SetInt("cs4", 1);
        var m = BuildMeta();
        FrameLoop.Step();
        DropCheese(m, 4, 0);

        foreach (var result in new[] { ShowResult.Skipped, ShowResult.Failed })
        {
            Advertisement.nextResult = result;
            Click(m.adButton);
            FrameLoop.Run(2f);
            Assert.False(m.control.spedUp);
            Assert.Equal(0, m.holes[0].reduceSeconds);
            Assert.Equal(0, PlayerPrefs.GetInt("rhc0"));
        }
        Assert.InRange(m.holes[0].secondsLeft, 1998, 2000);
        Assert.Equal(new[] { "The ad failed to be shown." }, Debug.errors);
    }
}
