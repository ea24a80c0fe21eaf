/*
 * Drives the camera on the scrolling level map. Start builds the repeated background tiles and
 * pipes and randomises the city lights. It then moves all existing children under one "parent"
 * object so that their vertical offset can be set in one place. Each frame on the "levels" screen,
 * Update turns drag input into horizontal camera motion with release inertia, or plays a scripted
 * move started by forceTo. It detects taps on level markers to start a level or collect a reward,
 * and moves the background layers at different rates for parallax. PlayerPrefs "ltbl" links a
 * tapped level to the camera's starting position on a later visit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
public class UITracker : MonoBehaviour
{
    public TextAsset levelFileProduction, stageFile;
    public float velOnPress, velOnRelease, slowDown;
    public Sprite[] pipes2, pipes3;
    public Transform pipes2Parent, pipes3Parent;
    public LevelRewards levelRewards;
    public ProximityOptions iconChooser;

    private ResolutionAdapter ra;
    public MetaControl metaCtrl;
    public ScreenDrag sd;

    public RectTransform main;
    public Transform bg, visualParent;

    private float
        lastTargetPos = 0, defRatio = 1.6f;
    private Vector3 velocity, velocityOnRelease;
    public float offset, modifier;
    public int currentLidOpened;

    public List<int> rewards;
    /// <summary>
    /// Positions of the level markers, taken from the children of visualParent starting at child 1.
    /// Entry i belongs to child i+1, so level numbers are child indices.
    /// </summary>
    List<Vector3> levels;
    /// <summary>
    /// The level under the pointer at press time, or -1. A tap counts only if the release lands on
    /// the same level.
    /// </summary>
    int wentDownOnLevel;


    //Public floats that will affect the final look of the game

    public float worldScreenHeight;
    public float worldScreenWidth;
    float bgOffset;

    public float groundLevel;
    public float targetAddonHorizontal;
    public Vector3 spriteSize;

    Camera cam;

    Vector3 currentMousePos, lastMousePos;

    Transform cityParent, cityFrontParent, topParent, groundParent;
    List<Transform> cities;
    float lastLightSwitch;
    Vector3 mouseDownStart;
    SceneControl sc;
    GameObject yParent;

    public AnimationCurve forceCurve;
    float forceStart, forceEnd, forceTime;
    bool forcing;
    public SpriteRenderer lidToOpen;
    bool lidOpened;

    float maxX;
    public InfoList infoList;
    void Start()
    {
        currentLidOpened = -1;
        // Must run before the tiles are laid out, because it sets worldScreenWidth, which is used
        // for the first tile position.
        ResizeSpriteToScreen(bg);
        sc = GameObject.Find("GlobalControl").GetComponent<SceneControl>();
        ra = main.GetComponent<ResolutionAdapter>();
        cam = GetComponent<Camera>();
        levels = new List<Vector3>();
        for (int i = 1; i < visualParent.childCount; i++)
        {
            Vector3 pos = visualParent.GetChild(i).position;
            pos.z = 0;
            levels.Add(pos);
        }

        groundLevel = 3f;

        //Create the background by cloning the top and ground tiles on start
        cityParent = transform.Find("Cities");
        cityFrontParent = transform.Find("CitiesFront");
        topParent = transform.Find("Top");
        Vector3 v = Vector3.zero;
        GameObject topTemplate = topParent.GetChild(0).gameObject;
        v = topTemplate.transform.localPosition;
        v.x = -worldScreenWidth / 2;
        topTemplate.transform.localPosition = v;
        // Lays 41 copies of the top tile to the right of the template, each one sprite width
        // further along. The ground strip below uses the same steps.
        for (int i = 1; i < 42; i++)
        {
            GameObject go = Instantiate(topTemplate, topParent);
            go.transform.localPosition += Vector3.right * topTemplate.GetComponent<SpriteRenderer>().bounds.size.x * i;
        }
        groundParent = transform.Find("Ground");
        GameObject groundTemplate = groundParent.GetChild(0).gameObject;
        v = groundTemplate.transform.localPosition;
        v.x = -worldScreenWidth / 2;
        groundTemplate.transform.localPosition = v;
        for (int i = 1; i < 42; i++)
        {
            GameObject go = Instantiate(groundTemplate, groundParent);
            go.transform.localPosition += Vector3.right * groundTemplate.GetComponent<SpriteRenderer>().bounds.size.x * i;
        }

        GameObject pipes2Template = pipes2Parent.GetChild(0).gameObject;
        // Makes one copy per extra sprite, using pipes2[0] as the template. A list with one sprite
        // adds nothing.
        for (int i = 1; i < pipes2.Length; i++)
        {
            GameObject go = Instantiate(pipes2Template, pipes2Parent);
            go.GetComponent<SpriteRenderer>().sprite = pipes2[i];
            go.transform.localPosition += Vector3.right * pipes2Template.GetComponent<SpriteRenderer>().bounds.size.x * i;
        }

        GameObject pipes3Template = pipes3Parent.GetChild(0).gameObject;
        for (int i = 1; i < pipes3.Length; i++)
        {
            GameObject go = Instantiate(pipes3Template, pipes3Parent);
            go.GetComponent<SpriteRenderer>().sprite = pipes3[i];
            go.transform.localPosition += Vector3.right * pipes3Template.GetComponent<SpriteRenderer>().bounds.size.x * i;
        }
        // Toggles 100 random lights so the city starts with a mixed pattern.
        for (int i = 0; i < 100; i++)
        {
            lightSwitch();
        }

        //Collect the current children to move them under a common parent

        yParent = new GameObject();
        yParent.name = "parent";
        // yParent is parented before the children are collected, and its name "parent" keeps it
        // out of the list below.
        yParent.transform.SetParent(transform);
        yParent.transform.localPosition = Vector3.zero;
        List<Transform> toSet = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name != "parent")
            {
                toSet.Add(transform.GetChild(i));
            }
        }
        // Only sets targetAddonHorizontal. The camera jumps there on the next Update.
        moveToLastLevelLoaded();
        // The last marker's x is the furthest right the camera may scroll.
        maxX = visualParent.GetChild(visualParent.childCount-1).localPosition.x;
        //Adjust new y positions through the common parent
        foreach (Transform t in toSet)
        {
            t.SetParent(yParent.transform, true);
        }
    }
    private void Update()
    {
        Vector3 pos = transform.position;

        // Moves the grouped children by the opposite of the camera's vertical shift set at the end
        // of Update. With a main y of 0 the camera goes to y -10 and the group to local y +10.
        // With a main y of -800 both are 0.
        yParent.transform.localPosition = Vector3.up * ((800 + main.anchoredPosition3D.y) / 80);

        if (sd.currentScreen == "levels" && !metaCtrl.moving)
        {
            currentMousePos = Input.mousePosition;
            currentMousePos.z = 0;

            //Toggle city lights
            lastLightSwitch += Time.unscaledDeltaTime;
            if (lastLightSwitch > 0.24f)
            {
                lastLightSwitch = 0;
                lightSwitch();
            }

            if(Application.isEditor){
                ResizeSpriteToScreen(bg);
            }
            if (Input.GetMouseButtonUp(0))
            {
                velocityOnRelease = (currentMousePos - lastMousePos) * velOnRelease;
                bool levelTapped = false;
                // A tap must release on the level it was pressed on and move less than 35 pixels.
                // It must also happen while no reward is being collected, no icon is being chosen
                // and the pointer is not over the info list.
                if (wentDownOnLevel == getCurrentLevel(currentMousePos) && wentDownOnLevel != -1)
                {
                    if ((mouseDownStart - currentMousePos).magnitude < 35 && levelRewards.collecting == -1 && !iconChooser.choosing && !infoList.isMouseOver)
                    {
                        // Level 1 is always open. Level n opens once key "sgl{n-2}" is positive,
                        // so level 3 checks sgl1.
                        if (PlayerPrefs.GetInt("sgl" + (wentDownOnLevel - 2)) > 0 || wentDownOnLevel == 1)
                        {
                            levelTapped = true;
                            int rewardIndex = -1;
                            // If the level appears in rewards more than once, the last match wins.
                            for (int i = 0; i < rewards.Count; i++)
                            {
                                if (wentDownOnLevel == rewards[i])
                                {
                                    rewardIndex = i;
                                }
                            }
                            sd.metacontrol.playButtonSound();
                            if (rewardIndex == -1)
                            {
                                // Stores level minus 1 as "ltbl". moveToLastLevelLoaded adds 1
                                // back to find the same marker child.
                                PlayerPrefs.SetInt("ltbl", wentDownOnLevel - 1);
                                sc.loadSceneWithLoadingScreen("LevelBase");
                            }
                            else
                            {
                                levelRewards.askToCollect(rewardIndex);
                                // Marks the reward as used, so the next tap on this level starts
                                // it instead.
                                rewards[rewardIndex] = -1;
                            }
                        }
                    }
                }

                if (!levelTapped)
                {
                    wentDownOnLevel = -1;
                }
            }

            modifier = ra.currentHeight / worldScreenHeight;

            //Change the float such as while in a 16/10, we get zero as an offset
            offset = (((worldScreenWidth / worldScreenHeight) - defRatio) / defRatio) * 8;

            if (!forcing)
            {
                if (!infoList.isMouseOver) { 
                if (Input.GetMouseButtonDown(0))
                {
                    mouseDownStart = currentMousePos;
                    wentDownOnLevel = getCurrentLevel(currentMousePos);
                    lastMousePos = currentMousePos;
                }

                if (Input.GetMouseButton(0))
                {
                    // While held, the camera moves against the finger by the pixel change since
                    // the last frame times velOnPress.
                    pos.x -= (currentMousePos.x - lastMousePos.x) * velOnPress;
                }
                else
                {
                    // After release the camera coasts by the speed measured in the last frame.
                    // slowDown shrinks that speed each frame, so the decay depends on frame rate.
                    pos.x -= velocityOnRelease.x;
                }
                }

                // Fades the lid given to forceTo at 2 alpha per second, so it is gone in about
                // half a second. Then it stores the sibling index of the lid's parent. This only
                // starts after the forced move has ended.
                if (lidToOpen != null && !lidOpened)
                {
                    Color c = lidToOpen.color;
                    c.a -= Time.unscaledDeltaTime * 2f;
                    if (c.a < 0)
                    {
                        c.a = 0;
                        lidOpened = true;
                        lidToOpen.enabled = false;
                        currentLidOpened = lidToOpen.transform.parent.GetSiblingIndex();
                    }
                    lidToOpen.color = c;
                }
            }
            else
            {
                // The forced move lasts about 1/2.1 ≈ 0.48 seconds of unscaled time. The frame
                // that passes 1 still places the camera with the curve at that time.
                forceTime += Time.unscaledDeltaTime * 2.1f;
                if (forceTime > 1)
                {
                    if (lidToOpen != null)
                    {
                        metaCtrl.soundControl.playSound(metaCtrl.soundControl.levelUnlock);
                    }
                    forcing = false;
                }
                pos.x = forceStart + ((forceEnd - forceStart) * forceCurve.Evaluate(forceTime));
            }
            // Release speed decays even during a forced move.
            velocityOnRelease *= slowDown;

            //No negative position on the x axis
            if (pos.x < 0)
            {
                pos.x = 0;
            }

            Vector3 oldBGPos = bg.localPosition;
            // The background eases 10% per frame toward -0.04 times the camera x. It uses the
            // camera position from the last frame, because pos is assigned only at the end. At
            // camera x 100 the goal is -4. Cities then settle at -2 and -2.72, top, ground and
            // pipes2 at -6.8, and pipes3 at -4.2.
            oldBGPos.x = Mathf.Lerp(oldBGPos.x, -transform.position.x * 0.04f, 0.1f);

            Vector3 newCityParentPos = cityParent.localPosition;
            newCityParentPos.x = oldBGPos.x * 0.5f;
            cityParent.localPosition = newCityParentPos;

            Vector3 newCityFrontParentPos = cityFrontParent.localPosition;
            newCityFrontParentPos.x = oldBGPos.x * 0.68f;
            cityFrontParent.localPosition = newCityFrontParentPos;

            Vector3 topParentPos = topParent.localPosition;
            topParentPos.x = oldBGPos.x * 1.7f;
            topParent.localPosition = topParentPos;

            Vector3 groundParentPos = groundParent.localPosition;
            groundParentPos.x = oldBGPos.x * 1.7f;
            groundParent.localPosition = groundParentPos;

            Vector3 pipes2ParentPos = pipes2Parent.localPosition;
            pipes2ParentPos.x = oldBGPos.x * 1.7f;
            pipes2Parent.localPosition = pipes2ParentPos;

            Vector3 pipes3ParentPos = pipes3Parent.localPosition;
            pipes3ParentPos.x = oldBGPos.x * 1.05f;
            pipes3Parent.localPosition = pipes3ParentPos;

            oldBGPos.y = 0;
            // The background is pinned to y 0 and z 30, whatever the eased x.
            oldBGPos.z = 30;
            bg.localPosition = oldBGPos;
            lastMousePos = currentMousePos;
        }

        // Only positive targets apply, so a marker at x 0 or less never moves the camera. The jump
        // replaces any drag or forced x for that frame and runs even off the levels screen.
        if (targetAddonHorizontal > 0)
        {
            pos.x = targetAddonHorizontal;
            targetAddonHorizontal = 0;
        }

        // The limit of maxX applies on every screen. The limit of zero applies only on the levels
        // screen.
        if (pos.x > maxX)
        {
            pos.x = maxX;
        }
        pos.y = -((800 + main.anchoredPosition3D.y) / 80);
        transform.position = pos;
    }
    void lightSwitch()
    {
        // Picks the back or front city with equal chance, then a random group and a random light
        // in that group. The chosen light toggles between on and off.
        if (Random.Range(0, 1f) < 0.5)
        {
            int orderedPerLevel = Random.Range(0, cityParent.childCount);
            int orderedInLevel = Random.Range(0, cityParent.GetChild(orderedPerLevel).childCount);
            GameObject toSet = cityParent.GetChild(orderedPerLevel).GetChild(orderedInLevel).gameObject;

            if (toSet.activeSelf)
            {
                toSet.SetActive(false);
            }
            else
            {

                toSet.SetActive(true);
            }
        }
        else
        {


            int orderedPerLevel = Random.Range(0, cityFrontParent.childCount);
            int orderedInLevel = Random.Range(0, cityFrontParent.GetChild(orderedPerLevel).childCount);
            GameObject toSet = cityFrontParent.GetChild(orderedPerLevel).GetChild(orderedInLevel).gameObject;

            if (toSet.activeSelf)
            {
                toSet.SetActive(false);
            }
            else
            {

                toSet.SetActive(true);
            }
        }
    }

    public void forceTo(float target, SpriteRenderer lid = null)
    {
        // Starts a move from the current camera x to target, shaped by forceCurve. With a lid, the
        // unlock sound plays when the move ends. Without one, the woosh sound plays now.
        forceStart = transform.position.x;
        forceEnd = target;
        forcing = true;
        forceTime = 0;
        lidToOpen = lid;
        lidOpened = false;
        if (lid==null)
        {
            metaCtrl.soundControl.playSound(metaCtrl.soundControl.woosh);
        }
    }

    public void moveCameraWithDelay()
    {
        // Calls moveToLastLevelLoaded by name after 2.15 seconds.
        Invoke("moveToLastLevelLoaded", 2.15f);
    }

    public void moveToLastLevelLoaded()
    {
        // An unset "ltbl" reads as 0 and selects child 1, the first level marker.
        targetAddonHorizontal = visualParent.GetChild(PlayerPrefs.GetInt("ltbl") + 1).localPosition.x;
    }

    /// <summary>
    /// Returns the first marker within 50 screen pixels, as its child index, or -1. The distance is
    /// measured to the field currentMousePos, which callers set to the value they pass.
    /// </summary>
    int getCurrentLevel(Vector3 pos)
    {
        int currentLevel = -1;

        //We do a very close up and unprecise check since this is only to see if you're tapping on it
        for (int i = 0; i < levels.Count; i++)
        {
            Vector3 viewPos = cam.WorldToScreenPoint(levels[i]);
            viewPos.z = 0;
            if (Vector3.Distance(viewPos, currentMousePos) < 50)
            {
                return i + 1;
            }
        }
        return currentLevel;
    }

    /// <summary>
    /// Ignores the first sticker within 50 pixels of the pointer and returns the PlayerIcon
    /// position of the second one. It returns -1 if fewer than two are that close.
    /// </summary>
    public int GetCurrentStack()
    {
        int currentLevel = -1;
        Vector3 viewPos1 = currentMousePos;
        bool skippedFirst = false;
        for(int i = 0; i < levelRewards.stickerObjects.Count; i++)
        {

            Vector3 viewPosi = cam.WorldToScreenPoint(levelRewards.stickerObjects[i].transform.position);
            viewPosi.z = 0;
            if (Vector3.Distance(viewPosi, currentMousePos) < 50)
            {
                if (!skippedFirst)
                {
                    skippedFirst = true;
                    continue;
                }
                return levelRewards.stickerObjects[i].GetComponent<PlayerIcon>().position;
            }
        }
        return currentLevel;
    }
    void camUpdateOrtho()
    {
        
    }


    /// <summary>
    /// Without a SpriteRenderer it returns early, leaving worldScreenHeight and worldScreenWidth as
    /// they were.
    /// </summary>
    void ResizeSpriteToScreen(Transform background)
    {
        SpriteRenderer sr = background.GetComponent<SpriteRenderer>();
        if (sr == null)
        {
            return;
        }

        background.localScale = Vector3.one;

        float width = sr.sprite.bounds.size.x;
        float heigth = sr.sprite.bounds.size.y;

        worldScreenHeight = Camera.main.orthographicSize * 2.0f;
        // The world width is the height times the screen aspect. An orthographic size of 5 on
        // 1920x1080 gives 10 by 17.78.
        worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

        spriteSize = Vector3.one;

        // Stretches the sprite to 2.8 screen widths, leaving room for the parallax shift, and to
        // 0.9 of the height. A sprite 10 units wide on a 17.78-wide view gets an x scale of about
        // 4.98.
        spriteSize.x = worldScreenWidth / width * 2.8f;
        spriteSize.y = worldScreenHeight / heigth * 0.9f;

        bgOffset = 1;
        background.localScale = spriteSize;
    }
}
