// Tests of the cheese factory on the menu (issue 11): juice into containers, paying dust, brewing, collecting cheeses.
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class FactoryTests : World
{
    class Factory
    {
        public SelectCheese factory;
        public ScreenDrag sd;
        public JuiceDrag[] juices = new JuiceDrag[5];
        public Transform[] containers = new Transform[4];
        public DustDrag dust;
        public Button build, yes, finishNow, collectAll;
        public Text[] owned = new Text[5];
    }

    static Button MakeButton(string name, GameObject parent, UnityEngine.Events.UnityAction call)
    {
        var b = Make<Button>(name, parent);
        b.onClick.AddListener(call);
        return b;
    }

    // The Meta scene's factory screen: Main with the screens ScreenDrag looks up; CheeseFactory holds the machine
    // (ShowContentInMachine), the juices, the containers with their timers, the dust pot, the pile and the cheese tray.
    static Factory BuildFactory()
    {
        var t = new Factory();
        Boot.BuildGlobalControl();
        var main = Make("Main");
        foreach (string screen in new[] { "RatMaker", "Achievements", "CheeseFactory", "IAP", "LevelChooser" }) Make(screen, main);
        t.sd = Make<ScreenDrag>("ScreenDrag", main);
        var screenObject = main.transform.Find("CheeseFactory").gameObject;

        var prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        var juiceIcon = Make<Image>("JuiceIcon", prefabs).gameObject;
        var dustIcon = Make<Image>("DustIcon", prefabs).gameObject;
        var collectable = Make<Image>("Collectable", prefabs).gameObject;
        var cc = collectable.AddComponent<CollectableCheese>();
        cc.jumpCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        cc.jumpSpeed = 2;

        var machine = Make("ShowContentInMachine", screenObject);
        machine.transform.position = new Vector3(640, 400, 0);
        var f = t.factory = machine.AddComponent<SelectCheese>();
        f.sd = t.sd;
        f.fillers = Boot.Blanks(5);
        f.poof = Make<Animator>("Poof", screenObject);
        f.getMoreGurrencyButton = MakeText("DustAmount", screenObject).gameObject;
        f.playerDust = MakeText("PlayerDust", screenObject);
        f.dustCost = MakeText("DustCost", machine, "");
        f.finishCost = MakeText("FinishCost", machine, "");
        f.confirmationCost = MakeText("ConfirmationCost", machine, "");
        f.dustIcon = Make<Image>("Dust", machine).gameObject;
        f.claimForcer = Make("ClaimForcer", screenObject);
        f.resetButton = MakeButton("Reset", machine, f.reset).gameObject;
        t.build = MakeButton("Build", machine, f.askToConfirm);
        f.buildCheeseButton = t.build.gameObject;
        t.finishNow = MakeButton("FinishNow", machine, f.boostAll);
        f.finishNowButton = t.finishNow.gameObject;
        t.collectAll = MakeButton("CollectAll", screenObject, f.collectAllCheeses);
        f.collectAllButton = t.collectAll.gameObject;
        f.confirm = Make("Confirm", screenObject);
        t.yes = MakeButton("Yes", f.confirm, f.startMachine);
        MakeButton("No", f.confirm, f.cancel);
        f.confirm.SetActive(false);
        f.collectableSpawnPoint = Make("Pile", screenObject).transform;
        f.collectableSpawnPoint.position = new Vector3(640, 200, 0);
        f.collectablePrefab = collectable;

        var tray = Make("CheeseInfo", screenObject);
        f.ownCheese = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            var info = Make<Image>("Cheese" + i, tray);
            info.sprite = Boot.Blank("cheese" + i);
            info.transform.position = new Vector3(100 + 100 * i, 760, 0);
            t.owned[i] = MakeText("Owned", info.gameObject);
            f.ownCheese[i] = t.owned[i].gameObject;
        }
        f.cheeseInfoParent = tray.transform;

        f.sliders = new Slider[4];
        f.timers = new ContainerTimer[4];
        for (int i = 0; i < 4; i++)
        {
            var c = Make("Container" + i, machine);
            c.transform.position = new Vector3(340 + 200 * i, 400, 0);
            t.containers[i] = c.transform;
            f.sliders[i] = Make<Slider>("Slider", c);
            Make<Image>("Fill", Make("Fill Area", f.sliders[i].gameObject));
            var timerObject = Make("Timer", c);
            timerObject.AddComponent<Text>();
            var timer = f.timers[i] = timerObject.AddComponent<ContainerTimer>();
            timer.index = i;
            timer.pointer1 = Make("Pointer1", c).transform;
            timer.pointer2 = Make("Pointer2", c).transform;
            timer.light1 = Make<Image>("Light1", c);
            timer.light2 = Make<Image>("Light2", c);
        }

        // The juices in type order, each with its icon (first child) and price.
        var juices = Make("Juices", screenObject);
        f.gooPrices = new Text[5];
        for (int i = 0; i < 5; i++)
        {
            var j = Make<Image>("Juice" + i, juices).gameObject;
            j.transform.position = new Vector3(100 + 100 * i, 100, 0);
            Make<Image>("Icon", j);
            f.gooPrices[i] = MakeText("Price", j);
            var drag = t.juices[i] = j.AddComponent<JuiceDrag>();
            drag.juiceObj = juiceIcon;
            drag.juices = Boot.Blanks(5);
            drag.target = t.containers;
        }

        t.dust = Make<DustDrag>("DustPot", screenObject);
        t.dust.transform.position = new Vector3(1100, 100, 0);
        t.dust.dustObj = dustIcon;
        t.dust.target = machine.transform;
        return t;
    }

    static PointerEventData Pointer(Vector3 at) { return new PointerEventData(EventSystem.current) { position = at }; }

    static void Click(Button b) { b.OnPointerClick(Pointer(b.transform.position)); }

    static void Drag(IBeginDragHandler handler, Vector3 from, Vector3 to)
    {
        handler.OnBeginDrag(Pointer(from));
        ((IDragHandler)handler).OnDrag(Pointer(to));
        ((IEndDragHandler)handler).OnEndDrag(Pointer(to));
        FrameLoop.Step();
    }

    static void DragJuice(Factory t, int type, int container) { Drag(t.juices[type], t.juices[type].transform.position, t.containers[container].position); }

    static void DragDust(Factory t) { Drag(t.dust, t.dust.transform.position, t.dust.target.position); }

    // Opens the menu's factory screen (MetaControl.move(1) tells ScreenDrag so).
    static Factory OpenFactory()
    {
        var t = BuildFactory();
        FrameLoop.Step();
        t.sd.UpdateScreen(1);
        FrameLoop.Step();
        return t;
    }

    static void StartBuild(Factory t, int type, int container)
    {
        DragJuice(t, type, container);
        DragDust(t);
        Click(t.build);
        Click(t.yes);
        FrameLoop.Step();
    }

    [Fact]
    public void JuicePaidWithDustBrewsCheesesThatAreCollected()
    {
        PlayerPrefs.SetInt("td1", 1);
        PlayerPrefs.SetInt("dust", 1000);
        var t = OpenFactory();
        var f = t.factory;
        Assert.True(t.juices[0].enabled);
        Assert.False(t.juices[1].enabled);

        DragJuice(t, 0, 0);
        Assert.Equal("450", f.dustCost.text);
        Assert.Equal(0.85f, f.sliders[0].value);
        Assert.False(f.buildCheeseButton.activeSelf);
        DragDust(t);
        Assert.True(f.buildCheeseButton.activeSelf);
        Click(t.build);
        Assert.Equal("Costs 450", f.confirmationCost.text);
        Click(t.yes);
        FrameLoop.Step();
        Assert.Equal(550, PlayerPrefs.GetInt("dust"));
        Assert.Equal(0, PlayerPrefs.GetInt("fct0"));
        Assert.Equal("270", f.finishCost.text);
        Assert.True(f.finishNowButton.activeSelf);
        Assert.False(f.checkIfContFree(0));

        // Off the devices the clock counts from app start: 1-second frames move it on.
        Time.fixedDeltaTime = 1f;
        Assert.True(FrameLoop.RunUntil(() => f.collectableSpawnPoint.childCount == 3, 400, 1f), "no pile of cheeses");
        Assert.Equal(-1, PlayerPrefs.GetInt("fct0"));
        Assert.True(f.checkIfContFree(0));
        Click(t.collectAll);
        RunUntil(() => PlayerPrefs.GetInt("cs0") == 3, 300, "the cheeses to reach the tray");
        FrameLoop.Step();
        Assert.Equal("3", t.owned[0].text);
        Assert.Equal(0, f.collectableSpawnPoint.childCount);
        Assert.Equal(550, PlayerPrefs.GetInt("dust"));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void NotEnoughDustStopsTheBuild()
    {
        PlayerPrefs.SetInt("td1", 1);
        PlayerPrefs.SetInt("ctu1", 1);
        PlayerPrefs.SetInt("dust", 500);
        var t = OpenFactory();
        var f = t.factory;

        DragJuice(t, 1, 0);
        DragDust(t);
        Assert.False(f.dustIcon.activeSelf);
        Assert.Equal("", f.dustCost.text);
        Assert.Equal(0, f.sliders[0].value);
        Assert.False(f.buildCheeseButton.activeSelf);

        // Enough dust when the pot is dragged, spent elsewhere before the build is confirmed.
        PlayerPrefs.SetInt("dust", 1000);
        DragJuice(t, 1, 0);
        DragDust(t);
        PlayerPrefs.SetInt("dust", 800);
        Click(t.build);
        Assert.False(f.confirm.activeSelf);
        Click(t.yes);
        FrameLoop.Step();
        Assert.Equal(800, PlayerPrefs.GetInt("dust"));
        Assert.True(f.checkIfContFree(0));
        Assert.False(PlayerPrefs.HasKey("fct0"));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void BusyContainerRefusesAJuice()
    {
        PlayerPrefs.SetInt("td1", 1);
        PlayerPrefs.SetInt("ctu1", 1);
        PlayerPrefs.SetInt("ctu2", 1);
        PlayerPrefs.SetInt("dust", 2000);
        var t = OpenFactory();
        StartBuild(t, 1, 0);

        DragJuice(t, 2, 0);
        Assert.Equal("", t.factory.dustCost.text);
        Assert.Equal(1, PlayerPrefs.GetInt("fct0"));
        DragJuice(t, 2, 1);
        Assert.Equal("500", t.factory.dustCost.text);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void FinishNowCostsSixtyPercentOfTheBuildAndEndsIt()
    {
        PlayerPrefs.SetInt("td1", 1);
        PlayerPrefs.SetInt("ctu1", 1);
        PlayerPrefs.SetInt("dust", 1000);
        var t = OpenFactory();
        var f = t.factory;
        StartBuild(t, 1, 0);
        Assert.Equal(540, f.boostCost);

        Click(t.finishNow);
        FrameLoop.Run(0.5f);
        Assert.Equal(100, PlayerPrefs.GetInt("dust"));
        Assert.Equal(1, PlayerPrefs.GetInt("fct0"));
        Assert.Equal(0, f.collectableSpawnPoint.childCount);

        PlayerPrefs.SetInt("dust", 600);
        Click(t.finishNow);
        RunUntil(() => f.collectableSpawnPoint.childCount == 3, 60, "the pile");
        Assert.Equal(60, PlayerPrefs.GetInt("dust"));
        Assert.Equal(-1, PlayerPrefs.GetInt("fct0"));
        Assert.False(f.finishNowButton.activeSelf);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void BuildUnderWayComesBackAfterRestart()
    {
        string file = Path.GetTempFileName();
        try
        {
            Application.platform = RuntimePlatform.Android;
            PlayerPrefs.UseFile(file);
            PlayerPrefs.SetInt("td1", 1);
            PlayerPrefs.SetInt("ctu1", 1);
            PlayerPrefs.SetInt("dust", 1000);
            StartBuild(OpenFactory(), 1, 2);
            int stamp = PlayerPrefs.GetInt("fst2");
            PlayerPrefs.Save();

            // The game closes; 200 seconds later it starts again.
            FrameLoop.Reset();
            Application.platform = RuntimePlatform.Android;
            PlayerPrefs.UseFile(file);
            PlayerPrefs.SetInt("fst2", stamp - 200);
            var t = OpenFactory();
            FrameLoop.Step();
            var f = t.factory;
            Assert.False(f.checkIfContFree(2));
            Assert.True(f.checkIfContFree(0));
            Assert.Equal(0.85f, f.sliders[2].value);
            Assert.InRange(f.timers[2].secondsLeft, 450 - 200 - 2, 450 - 200);
            Assert.Equal("540", f.finishCost.text);
            Assert.True(f.finishNowButton.activeSelf);
            Assert.Equal(0, f.collectableSpawnPoint.childCount);
            Assert.Equal(100, PlayerPrefs.GetInt("dust"));
            Assert.Empty(Debug.errors);
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void TimeLeftTexts()
    {
        PlayerPrefs.SetInt("td1", 1);
        PlayerPrefs.SetInt("ctu1", 1);
        PlayerPrefs.SetInt("dust", 1000);
        var t = OpenFactory();
        var timer = t.factory.timers[0];
        Assert.Equal("--:--", timer.timerText.text);
        StartBuild(t, 1, 0);
        Assert.Equal("07:30", timer.timerText.text);
        Time.fixedDeltaTime = 1f;
        FrameLoop.Step(405f);
        Assert.Equal("00:45", timer.timerText.text);
        FrameLoop.Step(60f);
        Assert.Equal("--:--", timer.timerText.text);

        var countdown = MakeText("Countdown", t.factory.gameObject, "");
        var factoryTimer = countdown.gameObject.AddComponent<CheeseFactoryTimer>();
        factoryTimer.timerText = countdown;
        int now = SpawnHoleController.getSecondsFromBoot();
        factoryTimer.boost(now + 3725);
        FrameLoop.Step(0.01f);
        Assert.Equal("1h 2m ", countdown.text);
        FrameLoop.Step(3635f);
        Assert.Equal("1m 30s", countdown.text);
        FrameLoop.Step(60f);
        Assert.Equal("30s", countdown.text);
        factoryTimer.boost(0);
        Assert.Empty(Debug.errors);
    }
}
