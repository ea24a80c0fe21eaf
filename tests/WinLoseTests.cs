// Jobs 3 and 4: the win screen with the level's achievements, and the lose screen, on the level scene the host builds.
using System;
using Object = UnityEngine.Object;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class WinLoseTests : World, IDisposable
{
    // Stage lines: spawn x,y,angle, goal x,y,angle, then index,x,y,angle,sx,sy per piece (0 brick, 3 saw, 5 snack).
    // A spawn at angle 0 shoots straight down: the goal at 0,-2 is reached, the snack at 0,1 taken on the way.
    const string Straight = "0,4,0,0,-2,0,5,0,1,0,1,1";

    /// <summary>No script may have thrown (the engine only logs what a script throws).</summary>
    public new void Dispose()
    {
        var errors = Debug.errors.ToList();
        base.Dispose();
        Assert.Empty(errors);
    }

    [Fact]
    public void AWonLevelSavesItsStarsAndDustAndOffersTheFinishedAchievementWhoseClaimPaysItsReward()
    {
        StageCtrl stage = LevelPlayTests.Open(0, null, 1);
        Program.ChooseRats(stage, 0);
        Assert.True(Program.PlayToEnd(stage, 900));
        WinScreen ws = Counted();

        Assert.True(ws.GetComponent<Canvas>().enabled);
        Assert.Equal("4", ws.cheeseText.text);
        Assert.Equal("3", ws.mulText.text); // the third star's step: 3x
        Assert.Equal(3, PlayerPrefs.GetInt("sgl0"));
        int dust = PlayerPrefs.GetInt("dust");
        Assert.InRange(dust, 84, 114); // 4 snacks, 3 stars: 4 x 3 x 7 to 9.5

        // One card per achievement this level advances: a level cleared (done), stars earned, a level with no loss.
        Achievement[] cards = Cards(ws);
        Assert.Equal(new[] { 0, 1, 5 }, cards.Select(c => c.type));
        Assert.Equal("Clear 1 level(s)", Label(cards[0], "DescText"));
        Button claim = cards[0].transform.Find("Claim").GetComponent<Button>();
        Assert.True(claim.gameObject.activeInHierarchy);
        Assert.False(cards[1].transform.Find("Claim").gameObject.activeSelf);

        Click(claim);
        Assert.Equal(dust + 350, PlayerPrefs.GetInt("dust"));
        Assert.Equal(-1, PlayerPrefs.GetInt("ap0-0"));
        Assert.Equal(0, PlayerPrefs.GetInt("ap0-1"));
        Assert.Contains(Object.FindObjectsOfType<Reward>(), r => r.GetComponentInChildren<Text>().text == "350");

        // The bars of the cards after it fill in turn; the claimed card closes.
        RunUntil(() => Label(cards[2], "BarText") == "1/5", 900, "the last bar");
        Assert.Equal("3/5", Label(cards[1], "BarText"));
        Assert.Equal(Vector3.zero, cards[0].transform.localScale);

        Click(GameObject.Find("WinCanvas/Scaler/Next").GetComponent<Button>());
        FrameLoop.Step();
        Assert.Equal(1, PlayerPrefs.GetInt("ltbl"));
        Assert.True(stage == null);
        Assert.Equal("LevelBase", SceneManager.GetActiveScene().name);
        Assert.NotNull(Object.FindObjectOfType<StageCtrl>());
    }

    [Fact]
    public void ALostLevelShowsTheLoseScreenAndReloads()
    {
        StageCtrl stage = LevelPlayTests.Open(1, "\n0,4,0,6,-2,0,5,-5,1,0,1,1", 1);
        Program.ChooseRats(stage, 0);
        Assert.False(Program.PlayToEnd(stage, 900));
        LostGame lost = Object.FindObjectOfType<LostGame>();
        RunUntil(() => lost.scaler.transform.localScale == Vector3.one, 120, "the lose screen");

        Assert.True(lost.GetComponent<Canvas>().enabled);
        Assert.False(GameObject.Find("WinCanvas").GetComponent<Canvas>().enabled);
        Assert.True(GameObject.Find("GlobalControl/SoundControl/gameOverMusic").GetComponent<AudioSource>().isPlaying);

        Click(lost.scaler.transform.Find("Retry").GetComponent<Button>());
        FrameLoop.Step();
        Assert.True(stage == null);
        Assert.Equal(1, PlayerPrefs.GetInt("ltbl"));
        Assert.False(Object.FindObjectOfType<LostGame>().GetComponent<Canvas>().enabled);
        Assert.Equal(1, Object.FindObjectOfType<StageCtrl>().allStarsInLevel);
    }

    [Fact]
    public void AReplayedLevelAddsNoAchievementProgressButRaisesItsBestAndEarnsDust()
    {
        PlayerPrefs.SetInt("sgl1", 2);
        StageCtrl stage = LevelPlayTests.Open(1, "\n" + Straight, 1);
        Program.ChooseRats(stage, 0);
        Assert.True(Program.PlayToEnd(stage, 900));
        WinScreen ws = Counted();

        Assert.True(ws.playedAlready);
        Assert.True(ws.playedBeforeInfo.activeSelf);
        Assert.False(ws.ac.enabled);
        Assert.Empty(Cards(ws));
        Assert.DoesNotContain(Enumerable.Range(0, 10), i => PlayerPrefs.HasKey("ap" + i + "-0"));
        Assert.Equal(3, PlayerPrefs.GetInt("sgl1"));
        Assert.InRange(PlayerPrefs.GetInt("dust"), 21, 29);
    }

    // Stars out of three from the share of snacks taken, rounded half to even; 2 and 3 stars double and triple the dust.
    [Theory]
    [InlineData(2, 2)] // 1.5
    [InlineData(3, 1)]
    [InlineData(6, 0)] // 0.5
    public void TheStarsComeFromTheShareOfSnacksTaken(int snacks, int stars)
    {
        string line = Straight + string.Concat(Enumerable.Range(0, snacks - 1).Select(i => ",5,-6," + i + ",0,1,1"));
        StageCtrl stage = LevelPlayTests.Open(1, "\n" + line, 1);
        Program.ChooseRats(stage, 0);
        Assert.True(Program.PlayToEnd(stage, 900));
        WinScreen ws = Counted();

        Assert.Equal(1, stage.starsCollected);
        Assert.Equal(snacks, stage.allStarsInLevel);
        Assert.Equal(stars, ws.starCount);
        Assert.Equal(stars, PlayerPrefs.GetInt("sgl1"));
        int multiplier = Math.Max(stars, 1);
        Assert.InRange(PlayerPrefs.GetInt("dust"), 7 * multiplier, 9.5f * multiplier + 0.5f);
        Assert.Equal(stars, PlayerPrefs.GetInt("ap1-0"));
    }

    [Fact]
    public void EachAchievementTypeGainsItsOwnIncrement()
    {
        // All five rat types in play; the bomb rat blows up the saw above the goal and a brick, and dies; a plain rat
        // then falls into the goal. The one snack, far off, is left.
        StageCtrl stage = LevelPlayTests.Open(1, "\n0,4,0,0,-2,0,3,0,1,0,1,1,0,2,1,0,1,1,5,-6,3,0,1,1", 1, 1, 1, 1, 1);
        Program.ChooseRats(stage, 0, 1, 2, 3, 4);
        stage.swapType(3);
        Program.Shoot(stage);
        RunUntil(() => stage.thingsExploded == 2 && !stage.ratActive, 900, "the bomb");
        stage.swapType(0);
        Assert.True(Program.PlayToEnd(stage, 900));
        Counted();

        // Levels, stars, lured rats, special cheese, things bombed, no loss, rats lost, all five types, no snack, space only.
        int[] increments = { 1, 0, 0, 0, 2, 0, 1, 1, 1, 0 };
        Assert.Equal(increments, Enumerable.Range(0, 10).Select(i => PlayerPrefs.GetInt("ap" + i + "-0")));
        // Only the tier in progress gains.
        Assert.False(PlayerPrefs.HasKey("ap4-1"));
    }

    [Fact]
    public void AClaimedTierIsNotOfferedAgainWhenTheLevelAddsMoreThanItsTarget()
    {
        PlayerPrefs.SetInt("ap4-0", -1); // "Destroy 10 objects" claimed; the next tier asks 25
        // The bomb rat lands on the brick at 0,1 and blows it up with the ten bricks around it; a plain rat then falls into the goal.
        string bricks = string.Concat(new[] { "0,1", "-1.5,1", "1.5,1", "-2.5,1", "2.5,1", "-1.5,2.5", "1.5,2.5", "-2.5,2.5", "2.5,2.5", "-1.5,-0.5", "1.5,-0.5" }.Select(p => ",0," + p + ",0,1,1"));
        StageCtrl stage = LevelPlayTests.Open(1, "\n0,4,0,0,-2,0" + bricks + ",5,-6,3,0,1,1", 1, 0, 0, 1);
        Program.ChooseRats(stage, 0, 3);
        stage.swapType(3);
        Program.Shoot(stage);
        RunUntil(() => stage.thingsExploded == 11 && !stage.ratActive, 900, "the bomb");
        Assert.True(Program.PlayToEnd(stage, 900));
        WinScreen ws = Counted();

        Assert.Equal(-1, PlayerPrefs.GetInt("ap4-0"));
        Assert.Equal(11, PlayerPrefs.GetInt("ap4-1"));
        Achievement card = Assert.Single(Cards(ws), c => c.type == 4);
        Assert.Equal(1, card.achLevel);
        Assert.False(card.isDone());
    }

    [Fact]
    public void ALevelWonWithNoStarsCountsAsWonWhenReplayed()
    {
        string line = "\n" + Straight + ",5,-6,0,0,1,1,5,-6,1,0,1,1,5,-6,2,0,1,1,5,-6,3,0,1,1,5,-6,4,0,1,1"; // 1 of 6 snacks: no star
        StageCtrl stage = LevelPlayTests.Open(1, line, 1);
        Program.ChooseRats(stage, 0);
        Assert.True(Program.PlayToEnd(stage, 900));
        Assert.False(Counted().playedAlready);
        Assert.Equal(3, PlayerPrefs.GetInt("highestlevel"));
        PlayerPrefs.SetInt("highestlevel", 6); // the next levels played
        PlayerPrefs.SetInt("ltbl", 1);
        PlayerPrefs.SetInt("dust", 0);

        SceneManager.LoadScene("LevelBase");
        FrameLoop.Step();
        stage = Object.FindObjectOfType<StageCtrl>();
        Program.ChooseRats(stage, 0);
        Assert.True(Program.PlayToEnd(stage, 900));
        WinScreen ws = Counted();
        Assert.True(ws.playedAlready);
        Assert.Equal(6, PlayerPrefs.GetInt("highestlevel"));
        Assert.Empty(Cards(ws));
        Assert.Equal(1, PlayerPrefs.GetInt("ap0-0"));
    }

    // The win screen once it has counted up the snacks and the dust earned (the tests start with no dust).
    static WinScreen Counted()
    {
        WinScreen ws = Object.FindObjectOfType<WinScreen>();
        RunUntil(() => ws.startAnimatingAvhievements && ws.dustText.text == "" + PlayerPrefs.GetInt("dust"), 600, "the dust count");
        return ws;
    }

    static Achievement[] Cards(WinScreen ws) { return ws.ac.transform.Find("Viewport/Content").GetComponentsInChildren<Achievement>(); }

    static string Label(Component card, string child) { return card.transform.Find(child).GetComponent<Text>().text; }

    static void Click(Button button) { button.OnPointerClick(new PointerEventData(EventSystem.current)); }
}
