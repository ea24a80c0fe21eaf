// The engine's part at start: the boot scene's objects (GlobalControl and its services, the splash), built in code.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Boot
{
    /// <summary>A blank placeholder sprite (no art here).</summary>
    public static Sprite Blank(string name = "blank")
    {
        Sprite s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    public static Sprite[] Blanks(int count)
    {
        var list = new Sprite[count];
        for (int i = 0; i < count; i++) list[i] = Blank("blank" + i);
        return list;
    }

    public static AnimationCurve Linear() { return new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)); }

    public static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>The boot scene (build index 0): GlobalControl and the splash.</summary>
    public static void Build()
    {
        GameObject gc = BuildGlobalControl();
        Splash(gc.transform.Find("SoundControl").GetComponent<SoundControl>());
    }

    /// <summary>
    /// The splash canvas, not kept across scenes: the logo (its Image, Animator and Logobounce with its curves) and the
    /// rat logo beside it. SceneControl opens the menu once the rat logo has faded out.
    /// </summary>
    static void Splash(SoundControl sound)
    {
        var canvas = new GameObject("SplashCanvas");
        canvas.AddComponent<Canvas>();
        var logo = Child(canvas, "Logo");
        logo.AddComponent<Image>();
        logo.AddComponent<Animator>();
        var bounce = logo.AddComponent<Logobounce>();
        bounce.sc = sound;
        bounce.dance = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1.1f), new Keyframe(1, 1));
        bounce.fadeOut = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        bounce.ratLogo = Child(canvas, "RatLogo").AddComponent<Image>();
    }

    /// <summary>GlobalControl: scene changes, shared sprites, sounds, nearby users, notifications and Firebase, kept across scenes.</summary>
    public static GameObject BuildGlobalControl()
    {
        var gc = new GameObject("GlobalControl");
        gc.AddComponent<DontDestroyOnLoad>();
        var things = gc.AddComponent<GlobalThings>();
        things.ratIcons = Blanks(5); things.cheeseIcons = Blanks(5); things.achRewards = Blanks(11); things.graveStones = Blanks(5);
        gc.AddComponent<SceneControl>();
        var soundObject = Child(gc, "SoundControl");
        var sound = soundObject.AddComponent<SoundControl>();
        foreach (FieldInfo f in typeof(SoundControl).GetFields())
        {
            if (f.FieldType == typeof(AudioSource))
                f.SetValue(sound, Source(soundObject, f.Name));
            else if (f.FieldType == typeof(AudioSource[]))
                f.SetValue(sound, new[] { Source(soundObject, f.Name + "0"), Source(soundObject, f.Name + "1") });
        }
        gc.AddComponent<NearUsers>();
        gc.AddComponent<LocationGetter>();
        gc.AddComponent<Notifications>();
        gc.AddComponent<FireBaseEvents>();
        return gc;
    }

    static AudioSource Source(GameObject parent, string name)
    {
        var source = Child(parent, name).AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.loop = name.Contains("Music") || name.Contains("Theme");
        source.clip = AudioClip.Create(name, 44100, 1, 44100, false);
        return source;
    }
}
