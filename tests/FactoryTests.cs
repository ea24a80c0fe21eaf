// Tests of the cheese factory on the menu (issue 11): juice into containers, paying dust, brewing, collecting cheeses.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every test seeds PlayerPrefs keys before OpenFactory, because the factory reads unlocks, dust
/// and container state from them at start. The tests then drive the screen through the same drag
/// and click handlers a player uses and check the figures it writes back.
/// </summary>
public class FactoryTests : MetaWorld
{
    /// <summary>
    /// The draggable juice is found on the parent of price label gooPrices[type], so the label
    /// array's order is also the juice order.
    /// </summary>
    JuiceDrag Juice(int type) { return factory.gooPrices[type].transform.parent.GetComponent<JuiceDrag>(); }
    /// <summary>
    /// Paths are looked up under the factory's parent, so "ShowContentInMachine/Build" and
    /// "Confirm/Yes" name objects beside the factory.
    /// </summary>
    Button Button(string path) { return factory.transform.parent.Find(path).GetComponent<Button>(); }

    /// <summary>
    /// The drag and the end both use `to`, so the drop lands exactly there. The single frame step
    /// afterwards lets whatever the drop started run before the caller asserts.
    /// </summary>
    static void Drag(IBeginDragHandler handler, Vector3 from, Vector3 to)
    {
        handler.OnBeginDrag(Pointer(from));
        ((IDragHandler)handler).OnDrag(Pointer(to));
        ((IEndDragHandler)handler).OnEndDrag(Pointer(to));
        FrameLoop.Step();
    }

    /// <summary>
    /// Juice(type).target[container] is that container's drop spot, so the container index picks
    /// where the juice goes.
    /// </summary>
    void DragJuice(int type, int container) { Drag(Juice(type), Juice(type).transform.position, Juice(type).target[container].position); }

    /// <summary>
    /// The dust pot has one target, and the scene is expected to hold exactly one DustDrag.
    /// </summary>
    static void DragDust() { var dust = Object.FindObjectOfType<DustDrag>(); Drag(dust, dust.transform.position, dust.target.position); }

    // Opens the menu and swipes to its factory screen.
    void OpenFactory()
    {
        StartGame();
        // This is a 400-pixel leftward swipe. The wait then allows up to 120 frames for mc to stop
        // moving, so no click lands while the screen is still sliding.
        Swipe(new Vector2(900, 400), new Vector2(500, 400));
        RunUntil(() => !mc.moving, 120, "the move to the factory");
    }

    /// <summary>
    /// This is the player's full path: juice to a container, dust pot to its target, Build, then
    /// Yes, with a closing frame for the confirmed build to take effect.
    /// </summary>
    void StartBuild(int type, int container)
    {
        DragJuice(type, container);
        DragDust();
        Click(Button("ShowContentInMachine/Build"));
        Click(Button("Confirm/Yes"));
        FrameLoop.Step();
    }

    [Fact]
    public void JuicePaidWithDustBrewsCheesesThatAreCollected()
    {
        // td1 = 1 is the key the tutorial tests see set when the factory tutorial ends, so its
        // pointer stays out of the way. 1000 dust covers one build of juice 0.
        PlayerPrefs.SetInt("td1", 1);
        PlayerPrefs.SetInt("dust", 1000);
        OpenFactory();
        var f = factory;
        Assert.True(Juice(0).enabled);
        Assert.False(Juice(1).enabled);

        DragJuice(0, 0);
        // Juice 0 costs 450 dust and fills its container's slider to 0.85. The Build button waits
        // for the dust pot.
        Assert.Equal("450", f.dustCost.text);
        Assert.Equal(0.85f, f.sliders[0].value);
        Assert.False(f.buildCheeseButton.activeSelf);
        DragDust();
        Assert.True(f.buildCheeseButton.activeSelf);
        Click(Button("ShowContentInMachine/Build"));
        Assert.Equal("Costs 450", f.confirmationCost.text);
        Click(Button("Confirm/Yes"));
        FrameLoop.Step();
        // 1000 - 450 = 550 is left after Yes. fct0 holds juice type 0, and the finish-now price is
        // 60% of 450, which is 270.
        Assert.Equal(550, PlayerPrefs.GetInt("dust"));
        Assert.Equal(0, PlayerPrefs.GetInt("fct0"));
        Assert.Equal("270", f.finishCost.text);
        Assert.True(f.finishNowButton.activeSelf);
        Assert.False(f.checkIfContFree(0));

        // Off the devices the clock counts from app start: 1-second frames move it on.
        Time.fixedDeltaTime = 1f;
        // Up to 400 one-second frames are allowed for the brew. When it ends, the container is
        // free again, fct0 returns to -1 and a pile of three cheeses waits.
        Assert.True(FrameLoop.RunUntil(() => f.collectableSpawnPoint.childCount == 3, 400, 1f), "no pile of cheeses");
        Assert.Equal(-1, PlayerPrefs.GetInt("fct0"));
        Assert.True(f.checkIfContFree(0));
        Click(Button("CollectAll"));
        // cs0 counts type 0 cheeses. Once it reaches 3, the owned label shows 3, the pile is gone
        // and collecting has cost no dust.
        RunUntil(() => PlayerPrefs.GetInt("cs0") == 3, 300, "the cheeses to reach the tray");
        FrameLoop.Step();
        Assert.Equal("3", factory.ownCheese[0].GetComponent<Text>().text);
        Assert.Equal(0, f.collectableSpawnPoint.childCount);
        Assert.Equal(550, PlayerPrefs.GetInt("dust"));
    }

    [Fact]
    public void NotEnoughDustStopsTheBuild()
    {
        PlayerPrefs.SetInt("td1", 1);
        // ctu1 unlocks juice 1, which the first test shows disabled without it. Juice 1 costs 900,
        // more than the 500 held.
        PlayerPrefs.SetInt("ctu1", 1);
        PlayerPrefs.SetInt("dust", 500);
        OpenFactory();
        var f = factory;

        // The pot dragged while no juice waits: nothing to pay, nothing to build.
        DragDust();
        Assert.False(f.buildCheeseButton.activeSelf);

        // With 500 of the 900 needed, the pot drag leaves no dust icon, an empty cost text, a zero
        // slider and no Build button.
        DragJuice(1, 0);
        DragDust();
        Assert.False(f.dustIcon.activeSelf);
        Assert.Equal("", f.dustCost.text);
        Assert.Equal(0, f.sliders[0].value);
        Assert.False(f.buildCheeseButton.activeSelf);

        // Enough dust when the pot is dragged, spent elsewhere before the build is confirmed.
        PlayerPrefs.SetInt("dust", 1000);
        DragJuice(1, 0);
        DragDust();
        // Dust drops to 800 after the pot is accepted. The amount is checked again on Build, so no
        // confirmation opens, Yes changes nothing and container 0 stays free.
        PlayerPrefs.SetInt("dust", 800);
        Click(Button("ShowContentInMachine/Build"));
        Assert.False(f.confirm.activeSelf);
        Click(Button("Confirm/Yes"));
        FrameLoop.Step();
        Assert.Equal(800, PlayerPrefs.GetInt("dust"));
        Assert.True(f.checkIfContFree(0));
        Assert.Equal(-1, PlayerPrefs.GetInt("fct0"));
    }

    [Fact]
    public void BusyContainerRefusesAJuiceAndABuildBesideItCostsItsOwnJuice()
    {
        PlayerPrefs.SetInt("td1", 1);
        PlayerPrefs.SetInt("ctu1", 1);
        PlayerPrefs.SetInt("ctu2", 1);
        PlayerPrefs.SetInt("dust", 2000);
        OpenFactory();
        StartBuild(1, 0);

        // Busy container 0 refuses the juice: no price appears and fct0 still holds juice 1.
        DragJuice(2, 0);
        Assert.Equal("", factory.dustCost.text);
        Assert.Equal(1, PlayerPrefs.GetInt("fct0"));
        // Container 1 takes juice 2 for 500, leaving 2000 - 900 - 500 = 600. Finish-now covers
        // both builds: 60% of 1400 is 840.
        DragJuice(2, 1);
        Assert.Equal("500", factory.dustCost.text);
        DragDust();
        Click(Button("ShowContentInMachine/Build"));
        Click(Button("Confirm/Yes"));
        Assert.Equal(2000 - 900 - 500, PlayerPrefs.GetInt("dust"));
        Assert.Equal("840", factory.finishCost.text);
    }

    [Fact]
    public void AJuiceOrDustDragStartedWhileTheLastFliesBackKeepsItsCopy()
    {
        PlayerPrefs.SetInt("td1", 1);
        PlayerPrefs.SetInt("dust", 1000);
        OpenFactory();
        // Flying copies are children of MetaCanvas/Main, where they are counted by name.
        var main = GameObject.Find("MetaCanvas/Main").transform;
        var dust = Object.FindObjectOfType<DustDrag>();
        // A spot 500 units above the dust target is a drop spot for neither drag, so each released
        // copy flies back.
        Vector3 away = dust.target.position + Vector3.up * 500;
        foreach (var (drag, copyName) in new (IBeginDragHandler, string)[] { (Juice(0), "JuiceIcon(Clone)"), (dust, "DustIcon(Clone)") })
        {
            Vector3 from = ((Component)drag).transform.position;
            // After a release off target, a new drag starts at once from the same spot while that
            // copy is still on its way back.
            Drag(drag, from, away);
            drag.OnBeginDrag(Pointer(from));
            ((IDragHandler)drag).OnDrag(Pointer(away));
            FrameLoop.Run(0.5f);
            // Half a second in, exactly one copy exists and it sits at the pointer, so the
            // returning copy was taken over rather than joined by a second one.
            Assert.Equal(away, Assert.Single(main.Cast<Transform>(), t => t.name == copyName).position);
            ((IEndDragHandler)drag).OnEndDrag(Pointer(away));
            FrameLoop.Run(0.5f);
            Assert.DoesNotContain(main.Cast<Transform>(), t => t.name == copyName);
        }
    }

    [Fact]
    public void FinishNowCostsSixtyPercentOfTheBuildAndEndsIt()
    {
        PlayerPrefs.SetInt("td1", 1);
        PlayerPrefs.SetInt("ctu1", 1);
        PlayerPrefs.SetInt("dust", 1000);
        OpenFactory();
        var f = factory;
        StartBuild(1, 0);
        // boostCost is 60% of juice 1's 900, which is 540.
        Assert.Equal(540, f.boostCost);

        // With 100 dust, finish-now takes nothing: fct0 stays 1 and no pile appears.
        Click(Button("ShowContentInMachine/FinishNow"));
        FrameLoop.Run(0.5f);
        Assert.Equal(100, PlayerPrefs.GetInt("dust"));
        Assert.Equal(1, PlayerPrefs.GetInt("fct0"));
        Assert.Equal(0, f.collectableSpawnPoint.childCount);

        PlayerPrefs.SetInt("dust", 600);
        // At 600 dust the payment goes through, 600 - 540 = 60. The pile appears, the container is
        // freed and the button hides.
        Click(Button("ShowContentInMachine/FinishNow"));
        RunUntil(() => f.collectableSpawnPoint.childCount == 3, 60, "the pile");
        Assert.Equal(60, PlayerPrefs.GetInt("dust"));
        Assert.Equal(-1, PlayerPrefs.GetInt("fct0"));
        Assert.False(f.finishNowButton.activeSelf);
    }

    [Fact]
    public void FinishNowCostsOnlyWhatIsStillBuilding()
    {
        PlayerPrefs.SetInt("td1", 1);
        PlayerPrefs.SetInt("ctu1", 1);
        PlayerPrefs.SetInt("dust", 2000);
        OpenFactory();
        // Juice 1 waits in container 0 while StartBuild fills container 1 with juice 0. The
        // confirm charges 900 + 450 = 1350 for both, and boostCost is 60% of that, 810.
        DragJuice(1, 0);
        StartBuild(0, 1);
        Assert.Equal(810, factory.boostCost);

        Time.fixedDeltaTime = 1f;
        // Juice 0 ends first, so the price covers only juice 1's 540, leaving 2000 - 1350 - 540 =
        // 110.
        Assert.True(FrameLoop.RunUntil(() => factory.checkIfContFree(1), 400, 1f), "the first cheese never finished");
        Assert.Equal("540", factory.finishCost.text);
        Click(Button("ShowContentInMachine/FinishNow"));
        Assert.Equal(2000 - 1350 - 540, PlayerPrefs.GetInt("dust"));
    }

    [Fact]
    public void BuildUnderWayComesBackAfterRestart()
    {
        // OnDevice keeps PlayerPrefs in this temp file so Restart can read them back; the finally
        // block deletes it even when an assert fails.
        string file = Path.GetTempFileName();
        try
        {
            OnDevice(file);
            PlayerPrefs.SetInt("td1", 1);
            PlayerPrefs.SetInt("ctu1", 1);
            PlayerPrefs.SetInt("dust", 1000);
            OpenFactory();
            StartBuild(1, 2);
            // fst2 is container 2's start stamp on the boot clock. It is read before saving so the
            // restart can move it back.
            int stamp = PlayerPrefs.GetInt("fst2");
            PlayerPrefs.Save();

            // The game closes; 200 seconds later it starts again.
            Restart(file);
            // Moving the stamp 200 seconds earlier makes the factory count 200 seconds as passed
            // while the game was closed.
            PlayerPrefs.SetInt("fst2", stamp - 200);
            OpenFactory();
            FrameLoop.Step();
            var f = factory;
            Assert.False(f.checkIfContFree(2));
            Assert.True(f.checkIfContFree(0));
            Assert.Equal(0.85f, f.sliders[2].value);
            // Juice 1 brews for 450 seconds, so 250 remain, with two seconds allowed for frames.
            // The slider, finish price and paid dust all come back from the saved keys.
            Assert.InRange(f.timers[2].secondsLeft, 450 - 200 - 2, 450 - 200);
            Assert.Equal("540", f.finishCost.text);
            Assert.True(f.finishNowButton.activeSelf);
            Assert.Equal(0, f.collectableSpawnPoint.childCount);
            Assert.Equal(100, PlayerPrefs.GetInt("dust"));
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void TimeLeftTexts()
    {
        PlayerPrefs.SetInt("td1", 1);
        PlayerPrefs.SetInt("ctu1", 1);
        PlayerPrefs.SetInt("dust", 1000);
        OpenFactory();
        var timer = factory.timers[0];
        Assert.Equal("--:--", timer.timerText.text);
        StartBuild(1, 0);
        Time.fixedDeltaTime = 1f;
        FrameLoop.Step(1f);
        // One second into juice 1's 450 leaves 449, shown as 07:29. 404 more leave 45, and 60 more
        // pass the end, so the text returns to "--:--".
        Assert.Equal("07:29", timer.timerText.text);
        FrameLoop.Step(404f);
        Assert.Equal("00:45", timer.timerText.text);
        FrameLoop.Step(60f);
        Assert.Equal("--:--", timer.timerText.text);

        var factoryTimer = Object.FindObjectOfType<CheeseFactoryTimer>();
        var countdown = factoryTimer.timerText;
        int now = SpawnHoleController.getSecondsFromBoot();
        // 3725 seconds is 1h 2m 5s; in hour form the seconds are dropped and a space trails.
        factoryTimer.boost(now + 3725);
        FrameLoop.Step(0.01f);
        Assert.Equal("1h 2m ", countdown.text);
        FrameLoop.Step(3635f);
        // 3635 seconds later 90 remain, shown as 1m 30s. 60 more leave 30, shown as seconds alone.
        Assert.Equal("1m 30s", countdown.text);
        FrameLoop.Step(60f);
        Assert.Equal("30s", countdown.text);
        factoryTimer.boost(0);
    }
}
