// Job 5: the menu screens (MetaControl, ScreenDrag, ResolutionAdapter) and the level map (UITracker, LevelChooser).
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The MetaWorld constructor starts each test from a reset save, and LoadMeta gathers the menu
/// parts used here.
/// </summary>
public class MenuTests : MetaWorld
{
    // Level n's pin on the map is at world x 1.5(n-1), y 0; on screen with the map camera at x camX, y 0.
    static Vector2 LevelOnScreen(int n, float camX) { return new Vector2(640 + 80 * (1.5f * (n - 1) - camX), 400); }

    /// <summary>
    /// The first call in a test boots the game; once gc is set, later calls reload only the menu.
    /// </summary>
    void LoadMenu(bool levelSelect = false)
    {
        PlayerPrefs.SetString("username", "spectator"); // the naming popup was dismissed before
        if (gc == null) StartGame(levelSelect); else LoadMeta(levelSelect);
    }

    [Fact]
    public void SwipeToAScreenThenTapAnOpenLevelToPlayIt()
    {
        LoadMenu();
        // 400 px to the left with a 10 px drift counts as a horizontal swipe and slides in the
        // factory.
        Swipe(new Vector2(900, 400), new Vector2(500, 410));
        Assert.Equal("factory", sd.currentScreen);
        FrameLoop.Run(0.6f);
        Assert.False(mc.moving);
        Assert.Equal(Vector3.zero, GameObject.Find("MetaCanvas/Main/CheeseFactory").transform.position);

        // Swiping right goes back to the main screen.
        Swipe(new Vector2(500, 400), new Vector2(900, 400));
        FrameLoop.Run(0.6f);
        Assert.Equal("meta", sd.currentScreen);
        Assert.Equal(Vector3.zero, mc.main.position);

        Press("MetaCanvas/Main/RatMaker/LevelsButton");
        FrameLoop.Run(0.6f);
        Assert.Equal("levels", sd.currentScreen);
        Assert.Equal(Vector3.zero, GameObject.Find("MetaCanvas/Main/LevelChooser").transform.position);

        Input.mousePosition = new Vector2(1000, 300); // drag the map 240 px to the left: the camera goes 3 units right
        Input.SetMouseButton(0, true);
        // Seven frames from x 1000 to 760, 40 px each; at 80 px per unit, 240 px moves the camera
        // 3 units.
        for (int x = 1000; x >= 760; x -= 40) { Input.mousePosition = new Vector2(x, 300); FrameLoop.Step(); }
        Input.SetMouseButton(0, false);
        FrameLoop.Step();
        Assert.Equal(3f, Camera.main.transform.position.x, 3);

        // LevelOnScreen(2, 3) is x 640 + 80 × (1.5 − 3) = 520.
        Tap(LevelOnScreen(2, 3)); // locked: level 1 has no stars yet
        FrameLoop.Run(0.2f);
        Assert.Equal("Meta", SceneManager.GetActiveScene().name);
        // No "ltbl" key means no level was chosen.
        Assert.False(PlayerPrefs.HasKey("ltbl"));

        // LevelOnScreen(1, 3) is x 400; level 1 is open from the start.
        Tap(LevelOnScreen(1, 3));
        RunUntil(() => SceneManager.GetActiveScene().name == "LevelBase", 10, "the level to load");
        // Level n is saved as "ltbl" n − 1, so level 1 gives 0.
        Assert.Equal(0, PlayerPrefs.GetInt("ltbl"));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ALevelButtonOpensItsLevelOnce()
    {
        LoadMenu();
        ToLevels();
        Press("LevelVisuals/Level4/Button");
        Press("LevelVisuals/Level6/Button"); // while the first loads: nothing more
        RunUntil(() => SceneManager.GetActiveScene().name == "LevelBase", 10, "the level to load");
        // Level4 gives "ltbl" 3, so the Level6 press had no effect.
        Assert.Equal(3, PlayerPrefs.GetInt("ltbl"));
    }

    [Fact]
    public void LevelsOpenAfterAPlayedLevelAndShowTheirStars()
    {
        PlayerPrefs.SetInt("sgl0", 3);
        PlayerPrefs.SetInt("sgl1", 1);
        LoadMenu();
        // Child n of levels is level n's pin, whose child 4 is the lid and children 1 to 3 the
        // stars; so level 1 reads "sgl0".
        bool Lid(int n) { return levels.GetChild(n).GetChild(4).gameObject.activeSelf; }
        int Stars(int n) { int s = 0; for (int j = 1; j <= 3; j++) if (levels.GetChild(n).GetChild(j).gameObject.activeSelf) s++; return s; }

        Assert.False(Lid(1)); Assert.False(Lid(2)); Assert.False(Lid(3)); // 3 opens on level 2's star ("sgl1")
        Assert.True(Lid(4)); Assert.True(Lid(mc.levelAmount - 1));
        Assert.Equal(3, Stars(1)); Assert.Equal(1, Stars(2)); Assert.Equal(0, Stars(3));
        // 3 + 1 saved stars over three per level.
        Assert.Equal("4/" + 3 * mc.levelAmount, GameObject.Find("MetaCanvas/Main/LevelChooser/Progress").GetComponent<Text>().text);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void BackFromALevelTheMapShowsItsStarsPopInAndTheNextLidOpen()
    {
        PlayerPrefs.SetInt("ltbl", 0);
        // The 2-star pass boots the game; the 3-star pass reloads only the menu.
        foreach (int stars in new[] { 2, 3 })
        {
            PlayerPrefs.SetInt("sgl0", stars); // as the win screen saves them, before "level menu"
            LoadMenu(levelSelect: true);
            Assert.Equal("levels", sd.currentScreen);
            // Before the pop-in runs, level 1's first star sits at zero scale and level 2's lid is
            // still shown.
            Assert.Equal(Vector3.zero, levels.GetChild(1).GetChild(1).localScale);
            Assert.True(levels.GetChild(2).GetChild(4).gameObject.activeSelf);
            FrameLoop.Run(5f);
            Assert.Equal(Vector3.zero, GameObject.Find("MetaCanvas/Main/LevelChooser").transform.position);
            Assert.Equal(Vector3.one, levels.GetChild(1).GetChild(stars).localScale);
            // After the run the lid's renderer is off, while the check above shows its object was
            // still active at the start.
            Assert.False(levels.GetChild(2).GetChild(4).GetComponent<SpriteRenderer>().enabled);
            Assert.Equal(stars == 3 ? 1f : 2f, mc.profileButton.lidBounceTime); // a lid flew to the counter only for three
            Assert.Empty(Debug.errors);
        }
    }

    [Fact]
    public void SwipesMoveOnlyWhereTheScreenAllows()
    {
        LoadMenu();
        // A half-pixel move is too short to start a slide.
        Swipe(new Vector2(640, 400), new Vector2(640.5f, 400)); // a tap, not a swipe
        Assert.False(mc.moving);

        Swipe(new Vector2(900, 400), new Vector2(500, 400));
        Swipe(new Vector2(500, 400), new Vector2(900, 400)); // back while the slide runs: ignored
        FrameLoop.Run(0.6f);
        Assert.Equal("factory", sd.currentScreen);
        Assert.Equal(Vector3.zero, GameObject.Find("MetaCanvas/Main/CheeseFactory").transform.position);
        Swipe(new Vector2(900, 400), new Vector2(500, 400)); // further left: nothing there
        Assert.False(mc.moving);
        Assert.Equal("factory", sd.currentScreen);

        // Two right swipes go factory, main, then shop.
        Swipe(new Vector2(500, 400), new Vector2(900, 400));
        FrameLoop.Run(0.6f);
        Swipe(new Vector2(500, 400), new Vector2(900, 400));
        FrameLoop.Run(0.6f);
        Assert.Equal("shop", sd.currentScreen);
        Assert.Equal(Vector3.zero, GameObject.Find("MetaCanvas/Main/IAP").transform.position);
        // Nothing lies right of the shop.
        Swipe(new Vector2(500, 400), new Vector2(900, 400));
        Assert.False(mc.moving);
        Swipe(new Vector2(900, 400), new Vector2(500, 400));
        FrameLoop.Run(0.6f);
        Assert.Equal("meta", sd.currentScreen);
        Assert.Equal(Vector3.zero, mc.main.position);

        Swipe(new Vector2(640, 600), new Vector2(650, 200)); // down: the map above comes in
        FrameLoop.Run(0.6f);
        Assert.Equal("levels", sd.currentScreen);
        Assert.Equal(Vector3.zero, GameObject.Find("MetaCanvas/Main/LevelChooser").transform.position);
        Swipe(new Vector2(640, 600), new Vector2(640, 200)); // nothing above the map
        Assert.False(mc.moving);
        // Each tuple is start y, end y, the expected screen and the panel that ends at the origin:
        // up to the main screen, up again to achievements, down back to the main screen.
        foreach (var (from, to, screen, shown) in new[] { (200, 600, "meta", "RatMaker"), (200, 600, "achievements", "Achievements"), (600, 200, "meta", "RatMaker") })
        {
            Swipe(new Vector2(640, from), new Vector2(640, to));
            FrameLoop.Run(0.6f);
            Assert.Equal(screen, sd.currentScreen);
            Assert.Equal(Vector3.zero, GameObject.Find("MetaCanvas/Main/" + shown).transform.position);
        }
    }

    [Fact]
    public void CheatTapsCountOnlyInOrderAndAMissStartsOver()
    {
        LoadMenu();
        Assert.True(mc.ratMakerTutObjects[0].activeSelf);
        // The four screen corners, counter-clockwise from bottom left.
        Vector2[] corners = { new Vector2(20, 20), new Vector2(1260, 20), new Vector2(1260, 780), new Vector2(20, 780) };

        // The centre tap between the second and third corner breaks the sequence, so "sgl10" stays
        // 0.
        Tap(corners[0]); Tap(corners[1]); Tap(new Vector2(640, 400)); Tap(corners[2]); Tap(corners[3]);
        Assert.Equal(0, PlayerPrefs.GetInt("sgl10"));

        // A full round sets "sgl10" to 1, lifts the last level's lid and hides the first tutorial
        // object.
        foreach (var p in corners) Tap(p);
        Assert.Equal(1, PlayerPrefs.GetInt("sgl10"));
        Assert.False(levels.GetChild(mc.levelAmount - 1).GetChild(4).gameObject.activeSelf);
        Assert.False(mc.ratMakerTutObjects[0].activeSelf);

        // A second round sets "cs2" to 99.
        foreach (var p in corners) Tap(p);
        Assert.Equal(99, PlayerPrefs.GetInt("cs2"));

        // A third round sets "sgl10" back to 0, "rhbt0" to -1, closes level 2's lid again and
        // rewinds cheatIndex to 0.
        foreach (var p in corners) Tap(p);
        Assert.Equal(0, PlayerPrefs.GetInt("sgl10"));
        Assert.Equal(-1, PlayerPrefs.GetInt("rhbt0"));
        Assert.True(levels.GetChild(2).GetChild(4).gameObject.activeSelf);
        Assert.Equal(0, mc.cheatIndex);
    }
}
