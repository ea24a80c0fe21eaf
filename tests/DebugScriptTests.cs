using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DebugScriptTests : World
{
    [Fact]
    public void TopTextShowsTheSceneOrLevelTheTimePlayedAndTheFps()
    {
        SceneManager.LoadScene("Meta");
        var gc = Boot.BuildGlobalControl();
        var text = MakeText("TopText", Make("DebugCanvas", gc), "");
        text.gameObject.AddComponent<TopText>();

        FrameLoop.Run(2f);
        FrameLoop.Step();
        Assert.Equal("Metatime played:2s   fps: 60.0", text.text);
        Assert.Equal(2, PlayerPrefs.GetInt("secondsplayed"));

        PlayerPrefs.SetInt("ltbl", 7);
        gc.GetComponent<SceneControl>().loadScene("LevelBase");
        FrameLoop.Step(0.1f);
        Assert.StartsWith("7time played:2s   fps: ", text.text);
        Assert.EndsWith("fps: 40.0", text.text); // the last ten frames averaged: nine at 1/60 s, one at 0.1 s
    }

    [Fact]
    public void TimePlayedReadsInHoursMinutesAndSeconds()
    {
        SceneManager.LoadScene("Meta");
        var gc = Boot.BuildGlobalControl();
        var text = MakeText("TopText", Make("DebugCanvas", gc), "");
        text.gameObject.AddComponent<TopText>();
        PlayerPrefs.SetInt("secondsplayed", 3599);

        FrameLoop.Run(1f);
        FrameLoop.Step();
        Assert.Contains("time played:1h    fps", text.text);
        PlayerPrefs.SetInt("secondsplayed", 3659);
        FrameLoop.Run(1f);
        Assert.Contains("time played:1h 1m    fps", text.text);

        Assert.Equal("0s", TopText.secondsToString(0));
        Assert.Equal("59s", TopText.secondsToString(59));
        Assert.Equal("1m 0s", TopText.secondsToString(60));
        Assert.Equal("2m 5s", TopText.secondsToString(125));
        Assert.Equal("2h 3m ", TopText.secondsToString(7385));
    }

    [Fact]
    public void TheMagnifierTogglesOpensAndFollowsThePointer()
    {
        MainCamera();
        var enabler = Make<MagnifyEnabler>("MagnifyButton");
        enabler.transform.position = new Vector3(4, -3, 0);
        var icon = Make<SpriteRenderer>("Icon", enabler.gameObject);
        icon.enabled = false;
        var zoomObject = Make("ZoomCamera");
        var cam = zoomObject.AddComponent<Camera>();
        cam.rect = new Rect(0, 0.6f, 1, 0.4f);
        var zoom = zoomObject.AddComponent<ZoomCamera>();
        zoom.moveSpeed = 3;
        FrameLoop.Step();
        Assert.True(enabler.show);
        Assert.False(cam.enabled);

        Tap(new Vector3(4.5f, -3, 0));
        Assert.False(enabler.show);
        Assert.True(icon.enabled);
        Tap(new Vector3(1, 1, 0)); // away from the button
        Assert.False(enabler.show);
        Tap(new Vector3(4, -2.5f, 0));
        Assert.True(enabler.show);
        Assert.False(icon.enabled);

        zoom.show = true;
        Point(new Vector3(2, 1, 0));
        FrameLoop.Run(0.15f);
        Assert.True(cam.enabled);
        Assert.InRange(cam.rect.height, 0.05f, 0.35f);
        Assert.Equal(1f, cam.rect.y + cam.rect.height, 4);
        FrameLoop.Run(0.5f);
        Assert.Equal(0.4f, cam.rect.height, 4);
        Assert.Equal(0.6f, cam.rect.y, 4);
        FrameLoop.Run(0.5f);
        Assert.True(Vector3.Distance(new Vector3(2, 1, -10), zoom.transform.position) < 0.01f);

        zoom.show = false;
        FrameLoop.Run(0.5f);
        Assert.False(cam.enabled);
        Assert.Equal(0f, cam.rect.height);
    }

    [Fact]
    public void ATapOnASwatchRecoloursAndASwipeShowsOrHidesTheTray()
    {
        MainCamera();
        var bg = Make<SpriteRenderer>("Background");
        var shooter = Make<Shooter>("BallsTotal");
        shooter.enabled = false; // no level here: the shooter only holds its colour
        var tray = Make<ColorTray>("ColorTray");
        tray.transform.position = new Vector3(-2, 2, 0);
        var sample = Make<SpriteRenderer>("sample", tray.gameObject);
        sample.transform.localPosition = new Vector3(4, 0, 0);
        tray.backgroundColors = new[] { Color.red, Color.green, Color.blue };
        tray.playerColors = new[] { Color.yellow, Color.cyan };
        tray.empty = Boot.Blank();
        tray.bg = bg;
        tray.shooter = shooter;
        FrameLoop.Step();
        Assert.Equal(new Vector3(-2, -3, 0), tray.transform.position); // starts hidden
        Assert.Equal(6, tray.transform.childCount);

        Swipe(new Vector3(0, -4.5f, 0), new Vector3(0.5f, 0.5f, 0));
        Assert.Equal(new Vector3(-2, 2, 0), tray.transform.position);

        Tap(new Vector3(-0.8f, 2.2f, 0)); // background swatch 1
        Assert.Equal(Color.green, bg.color);
        Tap(new Vector3(-1, 1, 0)); // player swatch 1
        Assert.Equal(Color.cyan, shooter.pColor);
        Assert.Equal(Color.cyan, sample.color);
        Tap(new Vector3(3, 0, 0)); // no swatch
        Assert.Equal(Color.green, bg.color);
        Assert.Equal(Color.cyan, shooter.pColor);

        Swipe(new Vector3(4, 1, 0), new Vector3(4, -1.5f, 0)); // too short
        Assert.Equal(new Vector3(-2, 2, 0), tray.transform.position);
        Swipe(new Vector3(4, 3, 0), new Vector3(4, -1.5f, 0));
        Assert.Equal(new Vector3(-2, -3, 0), tray.transform.position);
    }

    [Fact]
    public void ATapOnAColliderSplatsWhereTheRayHits()
    {
        MainCamera();
        var wall = Make<BoxCollider2D>("Wall");
        wall.size = new Vector2(2, 2);
        wall.transform.position = new Vector3(2, 0, 0);
        wall.gameObject.layer = 8;
        var other = Make<BoxCollider2D>("OtherLayer");
        other.transform.position = new Vector3(-2, 3, 0);
        var prefab = Make<Splatter>("Splatter");
        prefab.transform.position = new Vector3(100, 100, 0);
        var onTap = Make<SplashOnTap>("Tapper");
        onTap.splatter = prefab;
        SetLayerMask(onTap, 1 << 8);

        Tap(new Vector3(2.5f, 0.5f, 0));
        var splat = Assert.Single(Splats(prefab));
        Assert.True(Vector3.Distance(new Vector3(2.5f, 0.5f, 0), splat.transform.position) < 0.001f);
        Tap(new Vector3(-3, 0, 0)); // nothing there
        Tap(new Vector3(-2, 3, 0)); // a collider on another layer
        Assert.Single(Splats(prefab));

        onTap.enabled = false;
        var gunObject = Make("Shooter");
        gunObject.transform.position = new Vector3(-4, 0, 0);
        var line = gunObject.AddComponent<LineRenderer>();
        var gun = gunObject.AddComponent<ShooterSplatter>();
        gun.splatter = prefab;
        SetLayerMask(gun, 1 << 8);
        Point(new Vector3(4, 0, 0));
        FrameLoop.Step();
        Assert.Equal(new Vector3(4, 0, 0), line.GetPosition(1)); // the aim line follows the pointer
        Assert.Single(Splats(prefab));
        Tap(new Vector3(4, 0, 0)); // fires from the shooter through the wall's near side
        Assert.Equal(2, Splats(prefab).Length);
        Assert.Contains(Splats(prefab), s => Vector3.Distance(s.transform.position, new Vector3(1, 0, 0)) < 0.01f);
    }

    [Fact]
    public void WithoutAStageControllerAnArrowKeepsItsAlphaAfterItWraps()
    {
        var arrows = Object.Instantiate(Kit.Pieces()[9]); // the level's arrow piece, as the editor's stages hold it
        var arrow = arrows.transform.GetChild(0).GetComponent<SpriteRenderer>();
        FrameLoop.Run(1.5f); // 1 unit up at speed 1, it wraps past 2
        Assert.InRange(arrow.transform.localPosition.y, 0f, 1f);
        Assert.Equal(1f, arrow.color.a);
    }

    [Fact]
    public void ATapOnTheResetButtonReloadsTheScene()
    {
        SceneManager.sceneBuilder = name =>
        {
            MainCamera();
            Make<ResetButton>("ResetButton").transform.position = new Vector3(3, 3, 0);
        };
        SceneManager.LoadScene("Test");
        var button = Object.FindObjectOfType<ResetButton>();
        Tap(new Vector3(0, 0, 0)); // away from the button
        Assert.True(button);

        Tap(new Vector3(2.5f, 3, 0));
        Assert.False(button);
        Assert.NotNull(Object.FindObjectOfType<ResetButton>());
        Assert.Equal("Test", SceneManager.GetActiveScene().name);
        Assert.Equal(0f, Time.timeSinceLevelLoad);
    }

    [Fact]
    public void ThePaintedTextureKeepsTheOriginalsTopRows()
    {
        var original = Pixels(6, 50, (x, y) => new Color(0.5f, x / 6f, y / 50f, 1));
        var target = Pixels(6, 50, (x, y) => new Color(x / 6f, y / 50f, 0.5f, 1));
        var painting = Make<SpriteRenderer>("Painting").gameObject.AddComponent<BasicPainting>();
        painting.originalTexture = original;
        painting.targetTexture = target;
        FrameLoop.Step();

        var sprite = painting.GetComponent<SpriteRenderer>().sprite;
        Texture2D painted = sprite.texture;
        Assert.Same(painting.tmpTexture, painted);
        Assert.Equal(new Rect(0, 0, 6, 50), sprite.rect);
        Assert.Equal(new Vector2(3, 25), sprite.pivot);
        for (int y = 0; y < 50; y++)
            for (int x = 0; x < 6; x++)
                Assert.Equal((y < 10 ? target : original).GetPixel(x, y), painted.GetPixel(x, y));
    }

    static Camera MainCamera()
    {
        var cam = Make<Camera>("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        return cam;
    }

    static void Point(Vector3 world) { Input.mousePosition = Camera.main.WorldToScreenPoint(world); }

    static void Tap(Vector3 world) { Swipe(world, world); }

    static void Swipe(Vector3 from, Vector3 to)
    {
        Point(from);
        Input.SetMouseButton(0, true);
        FrameLoop.Step();
        Point(to);
        Input.SetMouseButton(0, false);
        FrameLoop.Step();
    }

    static Splatter[] Splats(Splatter prefab) { return Object.FindObjectsOfType<Splatter>().Where(s => s != prefab).ToArray(); }

    // The inspector sets the private splatterLayer.
    static void SetLayerMask(MonoBehaviour script, int mask)
    {
        script.GetType().GetField("splatterLayer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, (LayerMask)mask);
    }

    static Texture2D Pixels(int width, int height, System.Func<int, int, Color> color)
    {
        var texture = new Texture2D(width, height);
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                texture.SetPixel(x, y, color(x, y));
        return texture;
    }
}
