/*
 * Plays levels through the frame loop: each test opens the level scene with a stage text and a rat
 * stock, picks rats, shoots them or drags pieces with mouse input, runs frames until a condition
 * holds, then checks stage fields, saved prefs and object positions. Open must come first, since
 * it builds the global control, routes the scene load to LevelScene.Build, saves the level and
 * stock and runs the frame in which StageCtrl appears. ShootAndSettle, Mouse and At are the shared
 * steps. Each Mouse call runs one frame, so a drag is a press, a held move and a release.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// RunUntil and the other frame helpers used below come from World, since this class declares none
/// of them.
/// </summary>
public class LevelPlayTests : World
{
    // Stage lines: spawn x,y,angle, goal x,y,angle, then index,x,y,angle,sx,sy per piece (3 saw, 0 brick, 5 snack, 6 booster).
    // A spawn at angle 0 shoots straight down.

    [Fact]
    public void AShotOnTheFirstLevelTakesItsFourSnacksWithTheSnackTutorialReachesTheGoalAndWins()
    {
        // Level 0 comes from the shipped files, with one rat of type 0 in stock.
        StageCtrl stage = Open(0, null, 1);
        Program.ChooseRats(stage, 0);
        var tray = stage.currentStage.boosters.GetComponent<PlaceableTray>();
        Mouse(new Vector3(-4, 1), true); // the tray tutorial: the booster moved aside, then the advice to shoot
        // Held at (-4,3) for a frame, then released there, so the booster lands two units above
        // its spot in the tray.
        Mouse(new Vector3(-4, 3), true);
        Mouse(new Vector3(-4, 3), false);
        // Gives the tutorial one and a half seconds of frames before the shot.
        FrameLoop.Run(1.5f);
        Program.Shoot(stage);
        RunUntil(() => stage.starsCollected == 4, 300, "the fourth snack");
        Assert.Equal(0.033f, Time.timeScale); // more than three snacks: slow motion for 3.1 s and the snack advice
        // Only after the slow motion has ended is the snack advice checked.
        RunUntil(() => Time.timeScale == 0.875f, 300, "the end of the slow motion");
        Assert.StartsWith("Snacks earns you dust", tray.adviceText.text);
        RunUntil(() => stage.readyForWinScreen || stage.readyForLoseScreen, 900, "the level's end");

        Assert.True(stage.readyForWinScreen);
        Assert.False(stage.readyForLoseScreen);
        Assert.True(stage.playerInGoal);
        Assert.Equal(4, stage.allStarsInLevel);
        Assert.Equal(4, stage.starsCollected);
        // Each star the star control shows is fully filled.
        Assert.All(stage.starControl.stars, s => Assert.Equal(1f, s.value));
        Assert.Empty(stage.deadRatTypes);
        // The one rat reached the goal, so "rs0" still reads 1; compare the saw test, where a rat
        // that dies takes it from 1 to 0.
        Assert.Equal(1, PlayerPrefs.GetInt("rs0"));
    }

    [Fact]
    public void ASawKillsAPlainRatWhileTheHelmetRatPassesAndTheEatingRatBreaksIt()
    {
        StageCtrl stage = Open(1, "\n0,4,0,6,-2,0,3,0,1,0,1,1", 1, 1, 1);
        // The first piece of a stage line is child 5 of the stage, as the other tests that fetch a
        // piece also assume.
        GameObject saw = stage.currentStage.transform.GetChild(5).gameObject;
        Program.ChooseRats(stage, 0, 1, 2);

        // Type 0 falls straight onto the saw.
        Player plain = ShootAndSettle(stage, 0);
        Assert.False(plain.gameObject.activeSelf);
        Assert.Equal(new[] { 0 }, stage.deadRatTypes);
        Assert.Equal(0, PlayerPrefs.GetInt("rs0"));
        // Three rats were stocked; the dead one leaves two.
        Assert.Equal(2, stage.aliveBalls);

        // Type 2 is the helmet rat; it survives and the saw stays.
        Player helmet = ShootAndSettle(stage, 2);
        Assert.True(helmet.gameObject.activeSelf);
        Assert.True(saw.activeSelf);

        // Type 1 is the eating rat, which leaves the saw inactive.
        Player eater = ShootAndSettle(stage, 1);
        Assert.True(eater.gameObject.activeSelf);
        Assert.False(saw.activeSelf);
        // Neither later rat was added to the dead list.
        Assert.Equal(new[] { 0 }, stage.deadRatTypes);
    }

    [Fact]
    public void ABoosterLaunchesTheRatAlongItsUpIntoAGoalBesideTheSpawn()
    {
        // No leading "\n", so this is level 0: a booster at (0,1) turned -90, which points its up
        // (0,1) along +x, and a goal at (6,-1) to the right.
        StageCtrl stage = Open(0, "0,4,0,6,-1,0,6,0,1,-90,1,1", 1);
        Program.ChooseRats(stage, 0);
        Program.Shoot(stage);
        // Shoot has already created the rat, so it can be found straight away.
        var body = Object.FindObjectOfType<Player>().GetComponent<Rigidbody2D>();
        RunUntil(() => body.velocity.x > 14, 120, "the launch");
        // The launch speed is 14.5 along x, with no vertical speed, to one decimal.
        Assert.Equal(14.5f, body.velocity.x, 1);
        Assert.Equal(0f, body.velocity.y, 1);

        RunUntil(() => stage.readyForWinScreen || stage.readyForLoseScreen, 900, "the level's end");
        Assert.True(stage.readyForWinScreen);
    }

    [Fact]
    public void ARatInTheGoalOfAStageIsCarriedOverToTheNextStage()
    {
        // Goal (0,-2) straight under the spawn, a snack at (0,1) on the way; three copies joined
        // by spaces make three stages of level 1, with two rats of type 0.
        string line = "0,4,0,0,-2,0,5,0,1,0,1,1";
        StageCtrl stage = Open(1, "\n" + line + " " + line + " " + line, 2);
        Program.ChooseRats(stage, 0, 0);
        Program.Shoot(stage);
        // The wait needs both the new stage index and swapTime reaching 1, not just the index
        // change.
        RunUntil(() => stage.stageIndex == 1 && stage.swapTime >= 1, 900, "the next stage");

        // The rat that reached the goal went back to the stock, so two rats of type 0 are counted
        // again and none is left in the goal.
        Assert.Equal(2, stage.typeCounts[0]);
        Assert.Equal(2, stage.aliveBalls);
        Assert.Equal(0, stage.ratTypesInGoal[0]);
        Assert.False(stage.readyForWinScreen);
        // The stages are 22 units apart: stage 1 at x 22, stage 2 at x 44.
        Assert.Equal(22f, Camera.main.transform.position.x, 3);
        Assert.NotNull(GameObject.Find("Backgrounds/Background1")); // BGControl turns on a background per stage

        Program.Shoot(stage);
        RunUntil(() => stage.stageIndex == 2 && stage.swapTime >= 1, 900, "the third stage");
        Assert.Equal(44f, Camera.main.transform.position.x, 3);

        Assert.True(Program.PlayToEnd(stage, 900));
        // One snack per stage, three stages.
        Assert.Equal(3, stage.starsCollected);
    }

    // Stage 1 ends with the first rat, which rested, moving again: blown about by the steam until it hops to the stash
    // as the second rat, launched right by the booster dragged under the spawn, opens the valve on its way to the goal;
    // or falling into the goal as the wide mover block slides away from under it. Stage 2: a shot rests, a rat is left.
    [Theory]
    [InlineData("0,5,0,6,1.9,0,0,0,-1,0,1,1,4,2,3.9,0,1,1,15,0,-3.07,0,1,1,6,-4,-2,-90,1,1")]
    [InlineData("0,4,0,0,-2.5,0,8,2,1,180,3,1")]
    public void ARatThatRestedThenMovedAgainLeavesNoRestingCountForTheNextStage(string first)
    {
        // The second stage puts its snack at (-5,1) and its goal at (6,-2), away from the straight
        // drop, so a shot there only rests; two rats of type 0 are stocked.
        StageCtrl stage = Open(1, "\n" + first + " 0,4,0,6,-2,0,5,-5,1,0,1,1", 2);
        Program.ChooseRats(stage, 0, 0);
        ShootAndSettle(stage, 0);
        // Only the first data line has a booster piece (index 6), so only it fills the boosters
        // parent; the mover case skips the drag and second shot.
        if (stage.currentStage.boosters.childCount > 0)
        {
            // Grabs the booster at its own spot and drops it at (0,3.9), just under the spawn at
            // (0,5).
            Mouse(stage.currentStage.boosters.GetChild(0).position, true);
            Mouse(new Vector3(0, 3.9f), true);
            Mouse(new Vector3(0, 3.9f), false);
            Program.Shoot(stage);
        }
        RunUntil(() => stage.stageIndex == 1 && stage.swapTime >= 1, 900, "the next stage");
        // The count of resting rats must read 0 once stage 2 has come in.
        Assert.Equal(0, stage.restingBalls);

        ShootAndSettle(stage, 0);
        // One frame after the single rest of stage 2, the lose screen must still be off.
        FrameLoop.Step();
        Assert.False(stage.readyForLoseScreen);
    }

    [Fact]
    public void ADominoFallingFastOntoASpikeStaysPinnedOnIt()
    {
        // A domino (7) at (3,4) above a spike (1) at (3,0); no rat is shot, the domino just falls.
        StageCtrl stage = Open(1, "\n0,4,0,6,-2,0,7,3,4,0,1,1,1,3,0,0,1,1", 1);
        Transform domino = stage.currentStage.transform.GetChild(5);
        // The spike turns the domino kinematic when it pins it; the half second after that shows
        // it stays put.
        RunUntil(() => domino.GetComponent<Rigidbody2D>().isKinematic, 120, "the spike");
        FrameLoop.Run(0.5f);
        At(new Vector3(3, 0.5f), domino.position); // on the spike's tip
        Assert.Equal(90f, domino.eulerAngles.z, 2);
    }

    [Fact]
    public void AMoverBlockSlidesTowardItsEnd()
    {
        // A mover block (8) at (-3,0); nothing else acts on it.
        StageCtrl stage = Open(1, "\n0,4,0,6,-2,0,8,-3,0,0,1,1", 1);
        Transform mover = stage.currentStage.transform.GetChild(5);
        // The measured elapsed time, not the requested second, sets the expected x: after 1 s it
        // is about -2.
        float start = Time.time;
        FrameLoop.Run(1f);
        Assert.Equal(-3 + (Time.time - start), mover.position.x, 1); // moveSpeed 1 toward its end 2 units to the right
        Assert.Equal(0f, mover.position.y, 3);
    }

    [Fact]
    public void TheAimDummyStopsOnTheBrickItHitsAndTheRatPassesIt()
    {
        // A brick (0) at (0,0) straight under the spawn at (0,4).
        StageCtrl stage = Open(1, "\n0,4,0,6,-2,0,0,0,0,0,1,1", 1);
        Program.ChooseRats(stage, 0);
        // The aim dummy shows up within a few frames of choosing the rat.
        RunUntil(() => Object.FindObjectOfType<Dummie>() != null, 10, "the aim dummy");
        Transform trail = Object.FindObjectOfType<Dummie>().transform.Find("Trail");
        Program.Shoot(stage);
        var rat = Object.FindObjectOfType<Player>().GetComponent<Rigidbody2D>();
        // A vertical speed above -1 means the fall has stopped.
        RunUntil(() => rat.velocity.y > -1, 120, "the rat's landing");

        Assert.True(trail.gameObject.activeInHierarchy); // the dummy still lies on the brick (top at 0.5)
        Assert.InRange(trail.position.y, 0.83f, 0.87f);
        Assert.InRange(rat.position.y, 0.83f, 0.87f); // the rat lands on the brick, not on the dummy
    }

    [Fact]
    public void OnLevel20TheRatHitsTheDoorsButtonAndTheDoorSlidesOpenOnItsWayToTheGoal()
    {
        // Index 19 is the twentieth level of the shipped files.
        StageCtrl stage = Open(19, null, 1);
        Transform door = stage.currentStage.transform.Find("Door(Clone)"), slab = door.Find("DoorSlab");
        // The slab's closed position, recorded before the shot.
        Vector3 closed = slab.position;
        Program.ChooseRats(stage, 0);
        Program.Shoot(stage);
        RunUntil(() => stage.readyForWinScreen || stage.readyForLoseScreen, 900, "the level's end");

        Assert.True(stage.readyForWinScreen);
        Assert.True(door.Find("Button").GetComponent<TriggerButton>().hasCollided);
        RunUntil(() => slab.position.x > closed.x + 2.95f, 300, "the open door"); // 3 units to the right
        // The slab moves only sideways.
        Assert.Equal(closed.y, slab.position.y, 3);
    }

    [Fact]
    public void TheLevelIsLostOnlyOnceEveryRatRests()
    {
        // Snack at (-5,1) and goal at (6,-2) are both off the straight drop, so every shot rests;
        // two rats of type 0.
        StageCtrl stage = Open(1, "\n0,4,0,6,-2,0,5,-5,1,0,1,1", 2);
        Program.ChooseRats(stage, 0, 0);

        ShootAndSettle(stage, 0);
        // With one rat still unshot, half a second after the first rest is not yet a loss.
        FrameLoop.Run(0.5f);
        Assert.False(stage.readyForLoseScreen);

        ShootAndSettle(stage, 0);
        // One frame after the second rest, the lose screen is on.
        FrameLoop.Step();
        Assert.True(stage.readyForLoseScreen);
        Assert.False(stage.readyForWinScreen);
    }

    [Fact]
    public void ATapOnARatTypeIconSwitchesToThatTypeAndWhenItRunsOutTheTypeAfterItIsNext()
    {
        // One rat each of types 0, 1 and 2; type 0 starts selected.
        StageCtrl stage = Open(1, "\n0,4,0,6,-2,0,5,0,1,0,1,1", 1, 1, 1);
        Program.ChooseRats(stage, 0, 1, 2);
        var display = GameObject.Find("UI/RatType").GetComponent<RatTypeDisplay>();
        Assert.Equal(0, stage.currentType);
        // iconTypes holds the types in icon order, so IndexOf(1) finds type 1's icon among
        // iconObjects.
        display.iconObjects[display.iconTypes.IndexOf(1)].GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.Equal(1, stage.currentType);

        Program.Shoot(stage);
        // Shooting the only type 1 rat empties that type.
        Assert.Equal(0, stage.typeCounts[1]);
        Assert.Equal(2, stage.currentType); // before type 0
    }

    [Fact]
    public void TheTrayRefusesADropNearABlockTakesALegalOneAndTurnsABoosterOnATap()
    {
        StageCtrl stage = Open(0, null, 1);
        Program.ChooseRats(stage, 0);
        Transform booster = stage.currentStage.boosters.GetChild(0);
        Transform cross = GameObject.Find("Cross").transform;

        // Grabs the tray booster at (-4,1) and drags it to (0,-1.5), near a block; the cross
        // follows the held position.
        Mouse(new Vector3(-4, 1), true);
        Mouse(new Vector3(0, -1.5f), true);
        At(new Vector3(0, -1.5f), cross.position);
        Mouse(new Vector3(0, -1.5f), false);
        // The refused drop puts the booster back at its local spot in the tray.
        At(new Vector3(-4, 1), booster.localPosition);

        Mouse(new Vector3(-4, 1), true);
        // (0,2.5) is a legal spot; the booster stays there after release.
        Mouse(new Vector3(0, 2.5f), true);
        Mouse(new Vector3(0, 2.5f), false);
        At(new Vector3(0, 2.5f), booster.position);

        // Press and release on the placed booster without moving it turns it to 90 degrees.
        Mouse(new Vector3(0, 2.5f), true);
        Mouse(new Vector3(0, 2.5f), false);
        Assert.Equal(90f, booster.eulerAngles.z, 2);
    }

    [Fact]
    public void TheBoughtExtraBoosterIsDraggedIntoTheTrayAndAnIllegalDropGivesItBackThenTheTraysOwnReturns()
    {
        // "ebt" is 1 before the level opens, which brings up the extra booster.
        PlayerPrefs.SetInt("ebt", 1);
        // The stage line's booster (6) at (-4,1) becomes the tray's own first placeable.
        StageCtrl stage = Open(1, "\n0,4,0,6,-2,0,5,0,1,0,1,1,6,-4,1,0,1,1", 1);
        var extra = Object.FindObjectOfType<ExtraBooster>();
        Program.ChooseRats(stage, 0);
        var tray = stage.currentStage.boosters.GetComponent<PlaceableTray>();
        Transform own = tray.placeables[0];

        // The mouse is set before the extra booster's pointer calls; pressing and leaving it takes
        // the booster and sets "ebt" to 0.
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(3, 2));
        extra.pointerDown();
        extra.pointerExit();
        Assert.Equal(0, PlayerPrefs.GetInt("ebt"));
        Mouse(new Vector3(3, 2), true);
        Mouse(new Vector3(3, 2), false);
        // The dragged-in booster is appended after the tray's own.
        Transform added = tray.placeables.Last();
        Assert.Equal(2, tray.placeables.Count);
        At(new Vector3(3, 2), added.position);

        Mouse(new Vector3(3, 2), true);
        Mouse(new Vector3(6, -1.5f), true);
        Mouse(new Vector3(6, -1.5f), false);
        // Destroy takes effect at the end of a frame, so one frame must run before the removed
        // booster compares as false.
        FrameLoop.Step();
        Assert.Equal(new[] { own }, tray.placeables);
        Assert.False(added);
        // The refused extra booster returns "ebt" to 1 and shows the extra booster's background
        // again.
        Assert.Equal(1, PlayerPrefs.GetInt("ebt"));
        Assert.True(extra.bg.gameObject.activeSelf);

        // The tray's own booster, dropped illegally next, goes back to its place.
        Vector3 start = own.position;
        Mouse(start, true);
        Mouse(new Vector3(6, -1.5f), true);
        Mouse(new Vector3(6, -1.5f), false);
        FrameLoop.Step();
        Assert.True(own);
        At(start, own.position);
    }

    [Fact]
    public void TheBombRatExplodesOnASawClearingPiecesAndTakingSnacksInReach()
    {
        // Saw at (0,1) under the spawn, a brick at (2,1) and a snack at (-1,1) beside it; only
        // type 3 is stocked.
        StageCtrl stage = Open(1, "\n0,4,0,6,-2,0,3,0,1,0,1,1,0,2,1,0,1,1,5,-1,1,0,1,1", 0, 0, 0, 1);
        Transform pieces = stage.currentStage.transform;
        // Children 5 and 6 are the first two pieces, the saw and the brick.
        GameObject saw = pieces.GetChild(5).gameObject, brick = pieces.GetChild(6).gameObject;
        GameObject helmetCollider = GameObject.Find("HelmetParent").transform.GetChild(0).gameObject;
        Program.ChooseRats(stage, 3);

        Player bomb = ShootAndSettle(stage, 3);
        FrameLoop.Run(0.5f);

        Assert.False(bomb.gameObject.activeSelf);
        Assert.Equal(new[] { 3 }, stage.deadRatTypes);
        Assert.False(saw.activeSelf);
        Assert.False(brick.activeSelf);
        Assert.False(helmetCollider.activeSelf);
        // Two things exploded, the saw and the brick, and the snack in reach counts as collected.
        Assert.Equal(2, stage.thingsExploded);
        Assert.Equal(1, stage.starsCollected);
    }

    // The boot objects and the level scene on level `level` of levelText (null: the shipped files), with the rat stock
    // by type, run to its first frame.
    internal static StageCtrl Open(int level, string levelText, params int[] stock)
    {
        Boot.BuildGlobalControl();
        // The lambda ignores the scene name, so any scene loaded now is built from levelText.
        SceneManager.sceneBuilder = name => LevelScene.Build(levelText);
        PlayerPrefs.SetInt("ltbl", level);
        // stock[i] is saved under "rs" + i, so stock 1,1,1 means one rat each of types 0, 1 and 2.
        for (int i = 0; i < stock.Length; i++) PlayerPrefs.SetInt("rs" + i, stock[i]);
        SceneManager.LoadScene("LevelBase");
        // One frame so the scene's objects, StageCtrl among them, start before it is looked up.
        FrameLoop.Step();
        return Object.FindObjectOfType<StageCtrl>();
    }

    // Switches to the rat type (as a tap on its icon does), shoots it and runs until it rests or is gone.
    static Player ShootAndSettle(StageCtrl stage, int type)
    {
        // Selecting the type first means Shoot takes a rat of that type.
        stage.swapType(type);
        Program.Shoot(stage);
        // The rat is taken right after the shot, since FindObjectsOfType skips inactive objects
        // and would miss a rat that later dies.
        Player rat = Object.FindObjectsOfType<Player>().Last();
        // Waits until the stage no longer reports an active rat, which also holds once the rat is
        // gone.
        RunUntil(() => !stage.ratActive, 900, "the rat to rest");
        return rat;
    }

    /// <summary>
    /// Passes when the two points are less than 0.01 apart.
    /// </summary>
    static void At(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual); }

    static void Mouse(Vector3 world, bool down)
    {
        // World point to screen pixels through the main camera, then the button state, then one
        // frame so scripts read both.
        Input.mousePosition = Camera.main.WorldToScreenPoint(world);
        Input.SetMouseButton(0, down);
        FrameLoop.Step();
    }
}
