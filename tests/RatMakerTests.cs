// Tests of the rat maker on the menu (issue 10): cheese into spawn holes, brewing, collecting rats, the ad speed-up.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class RatMakerTests : MetaWorld
{
    /// <summary>
    /// Looked up again on every access.
    /// </summary>
    Button AdButton { get { return Object.FindObjectOfType<AdManager>().GetComponent<Button>(); } }

    // Press a tray cheese, drag it over a hole and let go, as the touch would.
    void DropCheese(int type, int hole)
    {
        var drag = holes.tray.transform.GetChild(type).GetComponent<CheeseDrag>();
        Vector3 from = drag.transform.position, to = holes.holes[hole].transform.position;
        // The mouse is held for a frame before the tray press, so input already shows the button
        // down when the drag begins.
        Input.mousePosition = from;
        Input.SetMouseButton(0, true);
        FrameLoop.Step();
        holes.tray.cheesePressedDown(type);
        drag.OnBeginDrag(Pointer(from));
        Input.mousePosition = to;
        drag.OnDrag(Pointer(to));
        // The hole is hovered before release and left only after OnEndDrag, so the drop happens
        // while it counts as hovered.
        holes.holes[hole].onHover();
        FrameLoop.Step();
        Input.SetMouseButton(0, false);
        drag.OnEndDrag(Pointer(to));
        FrameLoop.Step();
        holes.holes[hole].quitHover();
        FrameLoop.Step();
    }

    [Fact]
    public void CheeseInEmptyHoleBrewsRatsThatAreCollectedIntoTheTray()
    {
        PlayerPrefs.SetInt("cs0", 1);
        StartGame();
        var hole = holes.holes[0];
        Assert.Equal("Empty", hole.timerText.text);

        DropCheese(0, 0);
        // Dropping spends the single cheese in both the prefs and the tray label.
        Assert.Equal(0, PlayerPrefs.GetInt("cs0"));
        Assert.Equal("0", holes.tray.cheeses[0].text);
        Assert.Equal(0, hole.brewingRatType);
        // The rat count is saved per hole as soon as the cheese lands.
        Assert.Equal(1, PlayerPrefs.GetInt("rhrc0"));
        Assert.Single(hole.cheeses);
        Assert.EndsWith("s", hole.timerText.text);

        // Off the devices the clock counts from app start: 1-second frames move it on (the menu has no
        // physics, so a coarse fixed step keeps them quick).
        Time.fixedDeltaTime = 1f;
        // One type-0 rat brews for 600 s, so 700 one-second steps leave room for it to finish.
        Assert.True(FrameLoop.RunUntil(() => hole.secondsLeft < 0, 700, 1f), "the brew never finished");
        Assert.Equal("Collect!", hole.timerText.text);

        Click(hole.GetComponent<Button>());
        // Collecting adds the rat to the tray stock rs0 and moves the ap2 achievement counter to
        // 1.
        RunUntil(() => PlayerPrefs.GetInt("rs0") == 1, 300, "the rat to land in the tray");
        FrameLoop.Step();
        Assert.Equal("1", holes.tray.ratObjects[0].transform.Find("Text").GetComponent<Text>().text);
        Assert.Equal(1, PlayerPrefs.GetInt("ap2-0"));
        Assert.Equal(-1, hole.brewingRatType);
        // Once emptied, the hole's saved type goes back to −1 as well.
        Assert.Equal(-1, PlayerPrefs.GetInt("rhbt0"));
        Assert.Equal("Empty", hole.timerText.text);
    }

    [Fact]
    public void ACheeseDragKeepsOneCopyAndACheeseOutOfStockDragsNone()
    {
        PlayerPrefs.SetInt("cs0", 1);
        StartGame();
        var main = GameObject.Find("MetaCanvas/Main").transform;
        var drag = holes.tray.transform.GetChild(0).GetComponent<CheeseDrag>();
        // This point lies away from every hole, so a drop there flies back unspent.
        Vector3 from = drag.transform.position, away = new Vector3(640, 700, 0);

        // A drop beside the holes flies back; a new drag at once keeps its own copy under the finger.
        Input.SetMouseButton(0, true);
        holes.tray.cheesePressedDown(0);
        drag.OnBeginDrag(Pointer(from));
        drag.OnDrag(Pointer(away));
        Input.SetMouseButton(0, false);
        drag.OnEndDrag(Pointer(away));
        FrameLoop.Step();
        Input.SetMouseButton(0, true);
        holes.tray.cheesePressedDown(0);
        drag.OnBeginDrag(Pointer(from));
        drag.OnDrag(Pointer(away));
        FrameLoop.Run(0.5f);
        // Dragging again at once leaves exactly one clone under Main, at the finger, at the tray
        // cheese's scale.
        var copy = Assert.Single(main.Cast<Transform>(), t => t.name == "CheeseIcon(Clone)");
        Assert.Equal(away, copy.position);
        Assert.Equal(drag.cheeseobj.transform.localScale, copy.localScale);
        Input.SetMouseButton(0, false);
        drag.OnEndDrag(Pointer(away));
        FrameLoop.Run(0.5f);

        // None of this cheese is left: the drag has nothing to move and ends quietly.
        var empty = holes.tray.transform.GetChild(1).GetComponent<CheeseDrag>();
        holes.tray.cheesePressedDown(1);
        empty.OnBeginDrag(Pointer(empty.transform.position));
        empty.OnDrag(Pointer(away));
        empty.OnEndDrag(Pointer(away));
        FrameLoop.Step();
        Assert.DoesNotContain(main.Cast<Transform>(), t => t.name == "CheeseIcon(Clone)");
        // The cheese dropped beside the holes was never spent.
        Assert.Equal(1, PlayerPrefs.GetInt("cs0"));
    }

    [Fact]
    public void SameCheeseLengthensTheBrewOtherCheeseOrFullHoleIsRefused()
    {
        PlayerPrefs.SetInt("cs0", 6);
        PlayerPrefs.SetInt("cs1", 1);
        StartGame();
        var hole = holes.holes[0];

        DropCheese(0, 0);
        DropCheese(0, 0);
        Assert.Equal(2, hole.ratCount);
        // Each type-0 rat adds 600 s, so two rats make 1200, with a few seconds of slack on
        // secondsLeft.
        Assert.Equal(2 * 600, hole.unlockSeconds);
        Assert.InRange(hole.secondsLeft, 1195, 1200);
        Assert.Equal(2, PlayerPrefs.GetInt("rhrc0"));
        Assert.Equal(2, hole.cheeses.Count);

        // A hole brewing type 0 refuses type 1: the cheese stays in stock and the count is
        // unchanged.
        DropCheese(1, 0);
        Assert.Equal(1, PlayerPrefs.GetInt("cs1"));
        Assert.Equal(0, hole.brewingRatType);
        Assert.Equal(2, hole.ratCount);

        for (int i = 0; i < 4; i++) DropCheese(0, 0);
        // The count stops at 5. Of six cheeses, two went in earlier and three more are taken here,
        // so one is left.
        Assert.Equal(5, hole.ratCount);
        Assert.Equal(5 * 600, hole.unlockSeconds);
        Assert.Equal(1, PlayerPrefs.GetInt("cs0"));
    }

    [Fact]
    public void SavedBrewComesBackAfterRestart()
    {
        string file = Path.GetTempFileName();
        try
        {
            // The temp file carries the saved prefs across Restart.
            OnDevice(file);
            PlayerPrefs.SetInt("cs1", 2);
            StartGame();
            DropCheese(1, 2);
            DropCheese(1, 2);
            int stamp = PlayerPrefs.GetInt("rht2");
            PlayerPrefs.Save();

            // The game closes; 1000 seconds later it starts again.
            Restart(file);
            // Moving the start stamp back 1000 s makes the brew 1000 s older.
            PlayerPrefs.SetInt("rht2", stamp - 1000);
            StartGame();
            FrameLoop.Step();
            var hole = holes.holes[2];
            Assert.Equal(1, hole.brewingRatType);
            Assert.Equal(2, hole.ratCount);
            Assert.Equal(2, hole.cheeses.Count);
            // Two type-1 rats at 800 s each give 1600; after 1000 s, 600 remain, with 2 s of
            // slack.
            Assert.InRange(hole.secondsLeft, 2 * 800 - 1000 - 2, 2 * 800 - 1000);
            Assert.Equal(-1, holes.holes[0].brewingRatType);
            Assert.Equal("0", holes.tray.cheeses[1].text);

            // A stamp later than the boot clock means the device rebooted: the brew counts from boot.
            PlayerPrefs.SetInt("rht2", SpawnHoleController.getSecondsFromBoot() + 5000);
            PlayerPrefs.Save();
            Restart(file);
            StartGame();
            Assert.Equal(0, holes.holes[2].startedBrewTime);
            Assert.Equal(0, PlayerPrefs.GetInt("rht2"));
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void SpeedUpShortensTheTimeLeftFreeFirstThenByAd()
    {
        Application.platform = RuntimePlatform.Android;
        PlayerPrefs.SetInt("cs4", 3);
        StartGame();
        var hole = holes.holes[0];
        Click(AdButton);
        // With nothing brewing, an ad click changes nothing.
        FrameLoop.Run(2f);
        Assert.False(holes.spedUp);
        Assert.Equal(0, hole.reduceSeconds);

        for (int i = 0; i < 3; i++) DropCheese(4, 0);
        // Three type-4 rats at 2000 s each give 6000 s.
        Assert.InRange(hole.secondsLeft, 5998, 6000);

        // The first speed-up (rat maker tutorial still on) is free and larger.
        Advertisement.nextResult = ShowResult.Failed;
        Click(AdButton);
        Assert.True(AdButton.transform.Find("Free").gameObject.activeSelf);
        FrameLoop.Run(2f);
        // The free boost takes 4000 s off hole 0 only: 6000 − 4000 = 2000 left.
        Assert.Equal(4000, hole.reduceSeconds);
        Assert.Equal(4000, PlayerPrefs.GetInt("rhc0"));
        Assert.InRange(hole.secondsLeft, 1998, 2000);
        Assert.Equal(0, holes.holes[1].reduceSeconds);

        // After the tutorial a watched ad adds the normal boost on top.
        PlayerPrefs.SetInt("td0", 1);
        Advertisement.nextResult = ShowResult.Finished;
        Click(AdButton);
        FrameLoop.Run(2f);
        // A finished ad adds 1800 s on top of the free boost: 4000 + 1800 = 5800, leaving 200.
        Assert.Equal(5800, PlayerPrefs.GetInt("rhc0"));
        Assert.InRange(hole.secondsLeft, 198, 200);
    }

    [Fact]
    public void SkippedOrFailedAdGrantsNothing()
    {
        Application.platform = RuntimePlatform.Android;
        // The tutorial flag is already set, so no free boost applies.
        PlayerPrefs.SetInt("td0", 1);
        PlayerPrefs.SetInt("cs4", 1);
        StartGame();
        DropCheese(4, 0);

        foreach (var result in new[] { ShowResult.Skipped, ShowResult.Failed })
        {
            Advertisement.nextResult = result;
            Click(AdButton);
            FrameLoop.Run(2f);
            Assert.False(holes.spedUp);
            Assert.Equal(0, holes.holes[0].reduceSeconds);
            Assert.Equal(0, PlayerPrefs.GetInt("rhc0"));
        }
        Assert.InRange(holes.holes[0].secondsLeft, 1998, 2000);
        // Only the failed ad logs an error; the check then clears it.
        Assert.Equal(new[] { "The ad failed to be shown." }, Debug.errors);
        Debug.errors.Clear();
    }

    [Fact]
    public void TheRatChooserFillsOneSlotPerPickWhileTheStockLasts()
    {
        PlayerPrefs.SetInt("rs0", 2);
        PlayerPrefs.SetInt("rs3", 1);
        StartGame();
        var chooser = Object.FindObjectOfType<MetaRatChooser>();
        // Rat0 is pressed three times against a stock of two, and Rat1 has no stock, so only three
        // picks land.
        foreach (int type in new[] { 0, 0, 0, 3, 1 }) Press("MetaCanvas/Main/LevelChooser/RatChooser/Rat" + type);
        FrameLoop.Step();
        Assert.Equal(3, chooser.chosenRatIcons.Count(i => i.enabled));
        // The third slot, index 2, shows rat 3's icon.
        Assert.Same(gc.GetComponent<GlobalThings>().ratIcons[3], chooser.chosenRatIcons[2].sprite);
        Assert.Equal("3/10", chooser.pickCounter.text);
        // Every stock label reads 0, since all the stock has been picked.
        Assert.All(chooser.ratTexts, t => Assert.Equal("0", t.text));
        Assert.True(chooser.playButton.enabled);
    }

    [Fact]
    public void TheRatChooserResetDropsThePicksAndARatOutOfStockIsNoPick()
    {
        PlayerPrefs.SetInt("rs0", 2);
        StartGame();
        var chooser = Object.FindObjectOfType<MetaRatChooser>();
        Press("MetaCanvas/Main/LevelChooser/RatChooser/Rat1");
        // Pressing a rat with no stock enables no play.
        Assert.False(chooser.playButton.enabled);
        Press("MetaCanvas/Main/LevelChooser/RatChooser/Rat0");
        Press("MetaCanvas/Main/LevelChooser/RatChooser/Rat0");

        chooser.resetRatInfo();
        FrameLoop.Step();
        Assert.Equal("0/10", chooser.pickCounter.text);
        // Resetting gives both picks back to the stock of 2.
        Assert.Equal("2", chooser.ratTexts[0].text);
        Assert.DoesNotContain(chooser.chosenRatIcons, i => i.enabled);
        Assert.False(chooser.playButton.enabled);
        for (int i = 0; i < 3; i++) Press("MetaCanvas/Main/LevelChooser/RatChooser/Rat0");
        FrameLoop.Step();
        // Three presses against a stock of 2 fill only slots 0 and 1.
        Assert.Equal("2/10", chooser.pickCounter.text);
        Assert.True(chooser.chosenRatIcons[1].enabled);
    }
}
