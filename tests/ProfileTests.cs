// Jobs 11-12: the profile and nearby leaderboard on the level map; notifications through the game's backend.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProfileTests : MetaWorld
{
    /// <summary>
    /// Fetched from gc on every access, so it always reads the NearUsers component currently
    /// attached there.
    /// </summary>
    NearUsers near { get { return gc.GetComponent<NearUsers>(); } }

    /// <summary>
    /// Reads the Text three first-children deep in a leaderboard entry; an entry with any other
    /// layout throws.
    /// </summary>
    static string LeaderName(GameObject leader) { return leader.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text; }

    [Fact]
    public void NamedPlayerIsRankedAmongNearUsersWithStickersAtTheirLevels()
    {
        // With no stored name, the highest level of 4 becomes the player's Score of "4" once the
        // name is chosen.
        PlayerPrefs.SetInt("highestlevel", 4);
        PlayerPrefs.SetInt("sgl0", 3);
        PlayerPrefs.SetInt("sgl1", 3);
        PlayerPrefs.SetInt("sgl2", 1);
        // Two seeded neighbours; the checks below rank ZED above the player and BO below.
        Seed("zed", "ZED", 6, 2, 5);
        Seed("bo", "BO", 2, 3, 1);
        StartGame();
        ToLevels();
        // Without a stored username, reaching the level map leaves the proximity panel in choosing
        // mode with naming open.
        Assert.True(proximity.choosing);
        Assert.True(proximity.naming.activeSelf);

        proximity.nameInput.text = "ann";
        // The continue button is checked only after a frame has run with the typed name.
        FrameLoop.Step();
        Assert.True(proximity.typerContinue.activeSelf);
        Press("MetaCanvas/Main/LevelChooser/Proximity/Naming/Continue");
        Assert.True(chooser.gameObject.activeSelf);
        // The icon buttons are pressed only after the chooser has finished growing in.
        FrameLoop.Run(0.3f); // the chooser grows in
        Press("MetaCanvas/Main/LevelChooser/Proximity/Icons/Icon1");
        // Three stickers are expected, one each for ANN, ZED and BO; the limit of 120 bounds the
        // wait.
        RunUntil(() => !proximity.gameObject.activeSelf && rewards.stickerObjects.Count == 3, 120, "the stickers");
        FrameLoop.Run(3f); // the stickers hop to their levels

        // The first entry in users is the player's own, and it carries the new name in upper case.
        User me = near.users[0];
        Assert.Equal(new[] { "ANN", "4", "2" }, new[] { me.PlayerName, me.Score, me.competitiveScore });
        // rankOrderUsers has its own ordering, separate from users, which starts with the player.
        Assert.Equal(new[] { "ZED", "ANN", "BO" }, near.rankOrderUsers.Select(u => u.PlayerName));
        // The rank text "2" is ANN's place in the rank order above, counted from 1.
        Assert.Equal(new[] { "ANN", "2", "2" }, new[] { profile.nameText.text, profile.rankText.text, profile.lidText.text });
        Assert.Equal("ZED", LeaderName(profile.leaders[0]));
        foreach (GameObject s in rewards.stickerObjects)
        {
            PlayerIcon icon = s.GetComponent<PlayerIcon>();
            // Each sticker's position is its user's Score parsed as a number, and the sticker sits
            // at that level child's x within 3 decimal places.
            Assert.Equal(int.Parse(near.users.Single(u => u.Uid == icon.uid).Score), icon.position);
            Assert.Equal(levels.GetChild(icon.position).position.x, s.transform.position.x, 3);
        }
        // The player's sticker is the first one, and it uses sprite index 0 even though Icon1 was
        // pressed.
        GameObject mine = rewards.stickerObjects[0];
        Assert.Equal(me.Uid, mine.GetComponent<PlayerIcon>().uid);
        Assert.Same(rewards.stickerSprites[0], mine.GetComponent<SpriteRenderer>().sprite);
        Assert.Same(profile.iconSprites[0], profile.icon.sprite);

        Press("MetaCanvas/Main/LevelChooser/Profile");
        Press("MetaCanvas/Main/LevelChooser/ProfileInfo/Me");
        Assert.True(profile.profileInfo.activeSelf);
        FrameLoop.Run(1f);
        // After a second the tracker has moved onto the player's sticker.
        Assert.Equal(mine.transform.position.x, tracker.transform.position.x, 3);
    }

    [Fact]
    public void TiesKeepThePlayerFirstAndTheOwnRankCounts()
    {
        // The device location is 52,4, and the seeds' last two values lie at growing distances
        // from it: NEAR, LOW, FAR, then TOP.
        Input.location.isEnabledByUser = true;
        Input.location.lastData = new LocationInfo { latitude = 52, longitude = 4 };
        PlayerPrefs.SetString("username", "ANN");
        PlayerPrefs.SetInt("pi", 1);
        PlayerPrefs.SetInt("sgl0", 3);
        PlayerPrefs.SetInt("sgl1", 3);
        Seed("a", "FAR", 2, 1, 2, 53, 4);
        Seed("b", "TOP", 5, 1, 10, 60, 4);
        Seed("c", "LOW", 3, 1, 9, 52.02, 4);
        Seed("d", "NEAR", 2, 1, 2, 52.01, 4);
        StartGame();
        // Five stickers: the player plus the four seeded users.
        RunUntil(() => rewards.stickerObjects.Count == 5, 10, "the stickers");

        // users lists the player first, then the others in order of distance from 52,4.
        Assert.Equal(new[] { "ANN", "NEAR", "LOW", "FAR", "TOP" }, near.users.Select(u => u.PlayerName));
        // ANN ties with NEAR and FAR and comes before them, while NEAR keeps its place ahead of
        // FAR as in users.
        Assert.Equal(new[] { "TOP", "LOW", "ANN", "NEAR", "FAR" }, near.rankOrderUsers.Select(u => u.PlayerName));
        // The own rank counts from 1: third place gives 3.
        Assert.Equal(3, near.GetOwnRank());
        Assert.Equal("3", profile.rankText.text);
        Assert.Equal("Rank #3", profile.infoRank.text);
        // The leaderboard shows only the top three of the rank order.
        Assert.Equal(new[] { "TOP", "LOW", "ANN" }, profile.leaders.Select(LeaderName));
    }

    [Fact]
    public void AFirstStartAsksAboutTheLeaderboard()
    {
        // With nothing stored, the first start shows the leaderboard question.
        StartGame();
        Assert.True(proximity.question.activeSelf);
        Press("MetaCanvas/Main/LevelChooser/Proximity/Question/Yes");
        Assert.False(proximity.question.activeSelf);
        Assert.True(proximity.naming.activeSelf);

        // The meta scene is reloaded so the question can be answered the other way.
        LoadMeta();
        Press("MetaCanvas/Main/LevelChooser/Proximity/Question/No");
        // Saying no stores the name "spectator" and hides the question, naming and icon panels.
        Assert.Equal("spectator", PlayerPrefs.GetString("username"));
        Assert.All(new[] { proximity.question, proximity.naming, proximity.icon }, panel => Assert.False(panel.activeSelf));
    }

    [Fact]
    public void CancelledNamingClearsTheName()
    {
        PlayerPrefs.SetString("username", "ANN");
        // A stored name and icon skip the question and go straight to building stickers for the
        // player and ZED.
        PlayerPrefs.SetInt("pi", 2);
        Seed("zed", "ZED", 6, 2, 5);
        StartGame();
        RunUntil(() => rewards.stickerObjects.Count == 2, 10, "the stickers");
        Assert.Equal("ANN", profile.nameText.text);

        Press("MetaCanvas/Main/LevelChooser/Profile");
        Press("MetaCanvas/Main/LevelChooser/ProfileInfo/ChangeName");
        Assert.True(proximity.naming.activeSelf);
        Press("MetaCanvas/Main/LevelChooser/Proximity/Naming/Cancel");
        // Cancelling the rename wipes both the name and the icon choice.
        Assert.Equal("", PlayerPrefs.GetString("username"));
        Assert.Equal(0, PlayerPrefs.GetInt("pi"));
        Assert.Equal("---", profile.nameText.text);
        Assert.False(proximity.gameObject.activeSelf);
        FrameLoop.Run(0.5f);
        // Half a second later the near users and their stickers have been torn down.
        Assert.Empty(near.users);
        Assert.Empty(rewards.stickerObjects);

        Press("MetaCanvas/Main/LevelChooser/Profile");
        // With no name, the profile button reopens naming instead of the profile info.
        Assert.True(proximity.choosing);
        Assert.True(proximity.naming.activeSelf);
        Assert.False(profile.profileInfo.activeSelf);
    }

    [Fact]
    public void StoredTokenLeadsToOneReminderRequest()
    {
        Boot.BuildGlobalControl();
        FrameLoop.Run(5f);
        string token = PlayerPrefs.GetString("fcm");
        Assert.NotEqual("", token);
        var reminder = Assert.Single(GameBackend.recordedNotifications);
        // Exactly one reminder goes out with the stored token, of type 1, with a wait of 85600.
        Assert.Equal((token, 1, 85600), (reminder.token, reminder.type, reminder.wait));
    }

    [Fact]
    public void NoRequestWithoutAToken()
    {
        // Without messaging there is no token, so no backend URL is requested and the firstnoti
        // flag stays 0.
        Firebase.Messaging.FirebaseMessaging.available = false;
        Boot.BuildGlobalControl();
        FrameLoop.Run(5f);
        Assert.Equal("", PlayerPrefs.GetString("fcm"));
        Assert.Empty(GameBackend.requestedUrls);
        Assert.Equal(0, PlayerPrefs.GetInt("firstnoti"));
    }

    [Fact]
    public void PauseRequestWaitsForTheLongestTimer()
    {
        // Rat holes: type (spawnTimes index), raised at, rat count, time taken off; factory slots: type, start.
        int[][] holes = { new[] { 0, 10, 1, 0 }, new[] { 1, 20, 3, 500 }, new[] { 2, 0, 1, 0 } };
        for (int i = 0; i < holes.Length; i++)
        {
            // Each hole is saved under indexed keys: rhbt for type, rht for raise time, rhrc for
            // rat count and rhc for time taken off.
            PlayerPrefs.SetInt("rhbt" + i, holes[i][0]); PlayerPrefs.SetInt("rht" + i, holes[i][1]);
            PlayerPrefs.SetInt("rhrc" + i, holes[i][2]); PlayerPrefs.SetInt("rhc" + i, holes[i][3]);
        }
        PlayerPrefs.SetInt("fct2", 4);
        PlayerPrefs.SetInt("fst2", 30);
        Boot.BuildGlobalControl();
        FrameLoop.Run(1f);

        // Resuming sends nothing; only the pause that follows records a reminder.
        FrameLoop.Broadcast("OnApplicationPause", false);
        Assert.Empty(GameBackend.recordedNotifications);
        FrameLoop.Broadcast("OnApplicationPause", true);
        var reminder = Assert.Single(GameBackend.recordedNotifications);
        Assert.Equal(2, reminder.type);
        // The longest timer is hole 1: a type-1 brew of 800 s per rat, so 20 + 3 × 800 − 500 =
        // 1920 on the boot clock, minus the seconds since boot.
        Assert.Equal(20 + 800 * 3 - 500 - SpawnHoleController.getSecondsFromBoot(), reminder.wait);
        Assert.Equal(PlayerPrefs.GetString("fcm"), reminder.token);
    }
}
