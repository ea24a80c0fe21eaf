/*
 * Runs the level-select meta screen. Start makes sure GlobalControl exists, counts levels from two
 * text assets and calls updateLevels. updateLevels reads saved progress to show lids and stars,
 * and for the level just returned from it queues that level's stars and the next level's lid for
 * animation. Update then grows those stars, spawns a lid flyer for three stars and hands the lid
 * to the tracker. It also drives curve moves started by move and watches a hidden tap sequence
 * over cheatRects that unlocks levels, fills storage or resets progress.
 */
using UnityEngine;
using DigitalRuby.Tween;

using System.Collections.Generic;

public class MetaControl : MonoBehaviour
{
    public TextAsset levelFileProduction;
    public TextAsset stageFile;
    public Color timerColor;
    public Color collectColor;
    public GameObject globalPrefab;
    public SelectCheese factory;
    public GameObject[] ratMakerTutObjects;
    public GameObject[] factoryTutObjects;
    
    public Transform levelParent;

    public GlobalThings globalThings;
    SceneControl sceneControl;
    public SoundControl soundControl;

    public UITracker tracker;

    public RectTransform main;
    public ScreenDrag sd;

    public AnimationCurve moveCurve;
    public float moveSpeed;
    float moveTime;
    Vector3 startPos;
    Vector3 endPos;
    public float tweenHeight;
    public bool instant;
    public int levelAmount;

    public bool moving;
    int oldDirection;

    public Transform[] partLocations;
    public Rect[] cheatRects;
    public int cheatIndex;

    public bool openInLevels;
    public bool freezeMovement;

    public AnimationCurve starSpawnCurve;
    List<Transform> animatedStars;
    List<Vector3> starScales;
    float starAnimTime;

    SpriteRenderer lidToOpen;
    public GameObject lidFlyerPrefab;
    public FadeSprite fadeSprite;

    public ProfileButton profileButton;
    public Transform uiTarget;
    float lastLidTest;

    void Start()
    {
        // In the editor the scene can start without GlobalControl, so one is created under that
        // name before the lookups below run.
        if(Application.isEditor && GameObject.Find("GlobalControl") == null)
        {
            GameObject obj = Instantiate(globalPrefab);
            obj.name = "GlobalControl";
        }
        sceneControl = GameObject.Find("GlobalControl").GetComponent<SceneControl>();
        soundControl = GameObject.Find("GlobalControl/SoundControl").GetComponent<SoundControl>();
        globalThings = GameObject.Find("GlobalControl").GetComponent<GlobalThings>();
        
        if(!openInLevels)
        {
            // moveTime 1 marks the curve move as finished.
            moveTime = 1f;
        }
        
        // Every production line counts as one level and every two stage lines as one, less 2: 30
        // and 10 lines give 30 + 5 - 2 = 33. RoundToInt rounds halves to even, so 5 stage lines
        // add 2.
        levelAmount = levelFileProduction.text.Split("\n"[0]).Length + Mathf.RoundToInt(stageFile.text.Split("\n"[0]).Length * 0.5f);
        levelAmount -= 2;
        animatedStars = new List<Transform>();
        starScales = new List<Vector3>();
        // The timer runs at 3 units per second, so starting at -6.3 puts the first star sound, at
        // 1, about 2.4 seconds after load.
        starAnimTime = -6.3f;
        if(PlayerPrefs.GetInt("td0") == 0)
        {
            foreach (GameObject g in ratMakerTutObjects)
            {
                g.SetActive(true);
            }
        }
        if(PlayerPrefs.GetInt("td1") == 0)
        {
            foreach (GameObject g in factoryTutObjects)
            {
                g.SetActive(true);
            }
        }
        updateLevels();
        lastLidTest = 2;
    }

    void Update()
    {
        if(Input.GetMouseButtonUp(0))
        {
            Vector3 p = Input.mousePosition;
            p.z = 0f;
            // Each release must land in the next rect in viewport coordinates, and any miss
            // restarts the sequence. A completed sequence unlocks all levels while sgl10 is 0,
            // else fills storage while cs2 is under 30 (fillStorage sets it to 99), else resets
            // progress, so repeated completions step through these in turn.
            if(cheatRects[cheatIndex].Contains(Camera.main.ScreenToViewportPoint(p)))
            {
                cheatIndex++;
                if(cheatIndex >= cheatRects.Length)
                {
                    if(PlayerPrefs.GetInt("sgl10") == 0)
                    {
                        cheatOpenAll();
                    }
                    else
                    {
                        if(PlayerPrefs.GetInt("cs" + 2) < 30)
                        {
                            fillStorage();
                        }
                        else
                        {
                            SceneControl.resetEverything();
                            updateLevels();
                        }
                    }
                    cheatIndex = 0;
                }
            }
            else
            {
                cheatIndex = 0;
            }
        }

        lastLidTest += Time.unscaledDeltaTime * 0.61f;
        // Editor-only test: lastLidTest grows 0.61 per second, so holding Space spawns a lid about
        // every 1.64 seconds at the mouse, 10 units from the camera.
        if(Input.GetKey(KeyCode.Space) && Application.isEditor && lastLidTest > 1f)
        {
            lastLidTest = 0f;
            GameObject g = Instantiate(lidFlyerPrefab);
            Vector3 p = Input.mousePosition;
            p.z = 10f;
            p = Camera.main.ScreenToWorldPoint(p);
            g.transform.position = p;
            LidFlyer l = g.GetComponent<LidFlyer>();
            l.profileButton = profileButton;
            l.uiTarget = uiTarget;
            l.FastStart();
            profileButton.lidToBeAdded = true;
            profileButton.AddLid();
        }

        if(animatedStars.Count > 0 && starAnimTime < 3f)
        {
            // One sound plays as this frame's step crosses each whole number from 1 to 3.
            if(starAnimTime < 1f && starAnimTime + Time.unscaledDeltaTime * 3f > 1f)
            {
                soundControl.playSound(soundControl.star);
            }
            if(starAnimTime < 2f && starAnimTime + Time.unscaledDeltaTime * 3f > 2f)
            {
                soundControl.playSound(soundControl.star);
            }
            if(starAnimTime < 3f && starAnimTime + Time.unscaledDeltaTime * 3f > 3f)
            {
                soundControl.playSound(soundControl.star);
            }

            starAnimTime += Time.unscaledDeltaTime * 3f;
            // Clamping to 3 ends the outer condition, so the lid flyer and forceTo run once per
            // animation. The child index ltbl plus 2 is the next level: ltbl 4 means child 5 was
            // just played, and child 6 holds the lid.
            if(starAnimTime > 3f)
            {
                starAnimTime = 3f;
                // Only three stars earn a lid, which flies from the third star.
                if(animatedStars.Count == 3)
                {
                    GameObject g = Instantiate(lidFlyerPrefab);
                    LidFlyer l = g.GetComponent<LidFlyer>();
                    g.transform.position = animatedStars[2].transform.position;
                    l.profileButton = profileButton;
                    l.uiTarget = uiTarget;
                    l.FastStart();
                    profileButton.AddLid();
                    soundControl.playSound(soundControl.lidLevels);
                }
                if(lidToOpen != null)
                {
                    tracker.forceTo(levelParent.GetChild(PlayerPrefs.GetInt("ltbl") + 2).localPosition.x, lidToOpen);
                }
            }
            for (int i = 0; i < animatedStars.Count; i++)
            {
                // Each star lags the one before it by one unit, about a third of a second.
                animatedStars[i].localScale = starScales[i] * starSpawnCurve.Evaluate(starAnimTime - i);
            }
        }

            // Move Animations
            if(moveTime < 1f)
            {
                moveTime += Time.unscaledDeltaTime * moveSpeed;
                if(moveTime > 1f)
                {
                    moveTime = 1f;
                    moving = false;
                }
                // endPos already includes startPos, so the panel runs from startPos to the negated
                // target: startPos (0,0,0) and target (800,0,0) end at (-800,0,0).
                main.anchoredPosition3D = startPos - (endPos * moveCurve.Evaluate(moveTime));
            }
    
    }

    void updateLevels()
    {
        for (int i = 1; i < levelAmount; i++)
        {
            // Child i is a level slot, with stars in children 1 to 3 and its lid in child 4. A
            // level is unlocked when key i-2 is above 0, level 1 always is, and key i-1 gives its
            // star count.
            int previousAmount = PlayerPrefs.GetInt("sgl" + (i - 2));            
            if(i == 1)
            {
                previousAmount = 1;
            }
            if(previousAmount > 0)
            {
                // Once lidToOpen is set, unlocked levels keep their current lid state.
                if(lidToOpen == null)
                {
                    levelParent.GetChild(i).GetChild(4).gameObject.SetActive(false);
                }
                int amount = PlayerPrefs.GetInt("sgl" + (i - 1));
                for (int j = 1; j <= amount; j++)
                {
                    levelParent.GetChild(i).GetChild(j).gameObject.SetActive(true);
                }
                // This applies only to the level just returned from, and only in the level view.
                // Its stars are collected for Update to grow from zero, three stars flag a lid for
                // the profile, and the next level's lid is shown and queued to open if that level
                // has no saved value yet.
                if(openInLevels && PlayerPrefs.GetInt("ltbl") == i - 1)
                {
                    if(amount == 3)
                    {
                        profileButton.lidToBeAdded = true;
                    }
                    for (int j = 1; j <= amount; j++)
                    {
                        animatedStars.Add(levelParent.GetChild(i).GetChild(j));
                        starScales.Add(levelParent.GetChild(i).GetChild(j).localScale);
                        animatedStars[animatedStars.Count - 1].transform.localScale = Vector3.zero;
                    }
                    levelParent.GetChild(i + 1).GetChild(4).gameObject.SetActive(true);
                    if(lidToOpen == null && PlayerPrefs.GetInt("sgl" + i) == 0)
                    {
                        
                        lidToOpen = levelParent.GetChild(i + 1).GetChild(4).GetComponent<SpriteRenderer>();
                    }
                }
            }
            else
            {
                levelParent.GetChild(i).GetChild(4).gameObject.SetActive(true);
            }
        }
    }

    void cheatOpenAll()
    {
        // Writes 1 under every level key from 0 to levelAmount-1, which unlocks all levels in
        // updateLevels.
        for (int i = 0; i < levelAmount; i++)
        {
            PlayerPrefs.SetInt("sgl" + i, 1);
        }
        foreach (GameObject g in ratMakerTutObjects)
        {
            g.SetActive(false);
        }
        foreach (GameObject g in factoryTutObjects)
        {
            g.SetActive(false);
        }
        updateLevels();
    }

    public void fillStorage()
    {
        for (int i = 0; i < 5; i++)
        {
            // MetaRatChooser reads the rs counts as the rats available.
            PlayerPrefs.SetInt("rs" + i, 99);
            PlayerPrefs.SetInt("cs" + i, 99);
        }
    }

    public void playButtonSound()
    {
        soundControl.playButtonSound();
    }

    public void move(int direction)
    {
        // Non-instant moves are ignored while one is running. Direction 5 uses the curve toward
        // partLocations[1]. Other directions tween the world position from partLocations[0] to
        // partLocations[direction] over 0.5 seconds and clear moving when the tween completes.
        if(!instant)
        {
            factory.updateTexts();
            if(!moving)
            {
                moving = true;
                if(direction != 5)
                {
                    TweenFactory.Tween(
                    "moveMain",
                        partLocations[0].position,
                        partLocations[direction].position,
                        .5f,
                        TweenScaleFunctions.CubicEaseIn,
                        (t) => { main.transform.position = t.CurrentValue; }, (t) => {moving = false; }
                        );
                }
                else
                {
                    moveTime = 0f;
                    startPos = main.anchoredPosition3D;
                    endPos = partLocations[1].GetComponent<RectTransform>().anchoredPosition3D + startPos;
                }
                sd.UpdateScreen(direction);
            }
        }
        else
        {
            moving = true;
            // 0.999 makes the next Update finish the curve in one frame, always toward
            // partLocations[2] whatever the direction.
            moveTime = 0.999f;
            startPos = main.anchoredPosition3D;
            endPos = partLocations[2].GetComponent<RectTransform>().anchoredPosition3D + startPos;
            sd.UpdateScreen(direction);
        }
    }

    public void moveToshopFromFactory()
    {
        move(5);
    }
}
