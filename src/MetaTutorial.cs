/*
 * Runs a scripted tutorial made of a pointer, an advisor and some hint text. The pointer grows,
 * slides and shrinks to show drag gestures. The advisor's hint text types itself out. On the meta
 * screen the tutorial also plays a timer highlight and a staggered reveal of hidden holes. Update
 * reads progress flags from SpawnHoleController on the meta screen and from SelectCheese on the
 * factory screen, and uses them to advance adviceIndex and a chain of phase flags
 * (hasStartedMoveTut, shrinkingFinger, hasEndedMoveTut, hasStartedPlayTut, hasEndedPlayTut) that
 * pick which animation branch runs each frame. All timing uses unscaled delta time, so it ignores
 * Time.timeScale; when a sequence finishes it stores "td0" or "td1" in PlayerPrefs and hides the
 * tutorial objects.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class MetaTutorial : MonoBehaviour
{
    #region Pointer parts
    public GameObject tutBg;
    public GameObject advisorObject;
    public GameObject timer;
    public AnimationCurve timerMoveCurve;
    public AnimationCurve timerSizeCurve;
    /// <summary>
    /// Progress along timerMoveCurve and timerSizeCurve; it rises at 1.6 per second while
    /// isAnimatingTimer is set, then runs back down to zero.
    /// </summary>
    float timerTime;
    bool isAnimatingTimer;
    /// <summary>
    /// Local position of the timer when its animation began; both the forward and the return
    /// offsets are measured from it.
    /// </summary>
    Vector3 timerStartPos;
    public AnimationCurve holeSpawnCurve;
    public float holeSpawnSpeed;
    /// <summary>
    /// Per-hole progress along holeSpawnCurve, matched to disabledHoles by index; starting values
    /// in [-1, 0) give each hole a random delay before it grows.
    /// </summary>
    List<float> holeSpawnTimes;
    public List<Transform> disabledHoles;
    #endregion
    public SpawnHoleController control;
    public SelectCheese selectCheese;
    public ScreenDrag sd;
    /// <summary>
    /// Chooses which tutorial this instance plays on the factory screen: values below 3 are drag
    /// demonstrations (2 for dust, the others for cheese), 3 and above are the bobbing build
    /// pointers, and 4 also drives the factory hint text.
    /// </summary>
    public int pointerType;
    public bool isFactory;
    #region Advice parts
    public Text adviceText;
    public string[] ratAdviceTexts;
    /// <summary>
    /// Index of the hint currently shown; it only increases, so ratAdviceTexts needs at least 5
    /// entries on the meta screen (index 4 is reached) and at least 6 on the factory screen (index
    /// 5).
    /// </summary>
    int adviceIndex;
    /// <summary>
    /// Typing progress of the current hint: from 0 to 1 it reveals the text character by character,
    /// above 1 it shows the whole hint, and negative values act as a delay.
    /// </summary>
    float ratAdviceSpawnTime;
    #endregion
    void Start()
    {
        // Holes for the meta reveal start hidden at zero scale, each with its own random delay;
        // factory instances have nothing to reveal and leave holeSpawnTimes unset.
        if (!isFactory)
        {
            holeSpawnTimes = new List<float>();
            foreach (Transform tr in disabledHoles)
            {
                holeSpawnTimes.Add(Random.Range(-1f, 0f));
                tr.localScale = Vector3.zero;
            }
        }
        if (!isFactory)
        {
            // Both screens start at -0.5, so typing begins after 1.25 s on the meta screen (0.4
            // per second) and after about 0.77 s on the factory screen (0.65 per second).
            ratAdviceSpawnTime = -0.5f;
        }
        else
        {
            ratAdviceSpawnTime = -0.5f;
        }
    }

    public bool someHoleIsReady;
    public bool holeCollected;
    public bool hasShot;
    public bool hasStartedMoveTut;
    public bool hasEndedMoveTut;
    public bool shrinkingFinger;

    public bool hasStartedPlayTut;
    public bool hasEndedPlayTut;
    /// <summary>
    /// Grow progress of the pointer in the play phase, fed to tutSpawnCurve; at 1 or more the
    /// pointer switches to bobbing.
    /// </summary>
    public float pointSpawnTime;
    public float pointMoveTime;
    public AnimationCurve tutSpawnCurve;
    /// <summary>
    /// Grow and shrink progress of the pointer in the move phase; setting it to 0.99 starts a
    /// shrink from nearly full size.
    /// </summary>
    float tutTime;
    public AnimationCurve pointCurve;

    float timeSinceMoveTutEnd;

    public RectTransform tutorialStartPos;
    public RectTransform tutorialTargetPos;
    /// <summary>
    /// Origin the pointer bobs from in the play phase.
    /// </summary>
    Vector3 pointStartPos;

    bool illegalPlacing;
    void Update()
    {
        // pointerScale is 1 for every pointerType, so the multiplications by it below leave sizes
        // unchanged.
        float pointerScale = 1f;
        if(pointerType == 1)
        {
            pointerScale = 1f;
        }
        // Grow and shrink rate of the pointer: a full grow from 0 to 1 takes 1 / 3.5, about 0.29
        // s.
        float spawnSpeed = 3.5f;
        // The meta tutorial needs a non-factory instance while ScreenDrag reports "meta"; every
        // other case reaches the factory branch, which checks the screen name again.
        if (!isFactory && sd.currentScreen == "meta")
        {
            #region advice text
            // Typing from 0 to 1 takes 2.5 s; for example, a 40-character hint at 0.5 shows its
            // first 20 characters.
            ratAdviceSpawnTime += Time.unscaledDeltaTime * 0.4f;
            if(ratAdviceSpawnTime < 1f)
            {
                if(ratAdviceSpawnTime > 0f)
                {
                    adviceText.text = cutString(ratAdviceTexts[adviceIndex], Mathf.RoundToInt(ratAdviceTexts[adviceIndex].Length * ratAdviceSpawnTime));
                }
                else
                {
                    adviceText.text = string.Empty;
                }
            }
            else
            {
                adviceText.text = cutString(ratAdviceTexts[adviceIndex], ratAdviceTexts[adviceIndex].Length);
            }
            
            // The first hint advances on a cheese drag, or on its own at 2, which is 2.5 s after
            // it finished typing.
            if (control.anyCheeseDragged || ratAdviceSpawnTime > 2f)
            {
                if (adviceIndex == 0)
                {
                    adviceIndex++;
                    ratAdviceSpawnTime = 0f;
                }
            }
            // This check follows the previous one in the same frame, so a drag while the first
            // hint is showing moves from index 0 straight through to 2.
            if (control.anyCheeseDragged && adviceIndex == 1)
            {
                adviceIndex++;
                ratAdviceSpawnTime = 0f;
            }
            // A double drag at index 2 also moves the timer to the front of its siblings and
            // starts its animation from where it stands.
            if (control.doubleCheeseDragged && adviceIndex == 2)
            {
                adviceIndex++;
                timer.transform.SetAsLastSibling();
                isAnimatingTimer = true;
                timerStartPos = timer.transform.localPosition;
                ratAdviceSpawnTime = 0f;
            }
            if(control.anyHoleFilled && adviceIndex == 3)
            {
                adviceIndex++;
                isAnimatingTimer = false;
                // Keeps only the fraction plus one, so the return always starts in [1, 2); for
                // example, 3.4 becomes 3.4 - (3 - 1) = 1.4, which takes 1.4 / 1.6, about 0.9 s, to
                // reach zero.
                timerTime -= Mathf.FloorToInt(timerTime) - 1f;
                ratAdviceSpawnTime = 0f;
            }
            #endregion
            #region Pointer behaviour
            someHoleIsReady = control.anyHoleFilled;
            holeCollected = control.anyHoleCollected;
            // The move pointer first appears one second after the level loads, and only if no hole
            // is filled yet, 40 units below the start marker.
            if (!hasStartedMoveTut && !someHoleIsReady && Time.timeSinceLevelLoad > 1f)
            {
                #region MoveTut start
                transform.position = tutorialStartPos.position + Vector3.down * 40f;
                transform.localScale *= pointerScale;
                hasStartedMoveTut = true;
                #endregion
            }
            // A double drag interrupts the pointer wherever it is and shrinks it from nearly full
            // size; the shrink branch below then ends the move phase.
            if (control.doubleCheeseDragged && !shrinkingFinger && !hasEndedMoveTut)
            {
                #region MoveTut end
                shrinkingFinger = true;
                tutTime = 0.99f;
                #endregion
            }
            #region Timer stuff
            if (isAnimatingTimer)
            {
                timerTime += Time.unscaledDeltaTime * 1.6f;
                // The timer slides equally right and down by 50 units times timerMoveCurve, and
                // its scale is timerSizeCurve plus 0.43 times the move curve.
                timer.transform.localPosition = timerStartPos + Vector3.right * timerMoveCurve.Evaluate(timerTime) * 50f + Vector3.down * timerMoveCurve.Evaluate(timerTime) * 50f;
                timer.transform.localScale = Vector3.one * (timerSizeCurve.Evaluate(timerTime) + timerMoveCurve.Evaluate(timerTime) * 0.43f);
            }
            if (!isAnimatingTimer)
            {
                // Plays the same curves backwards until timerTime is clamped at zero.
                if (timerTime > 0f)
                {
                    timerTime -= Time.unscaledDeltaTime * 1.6f;
                    if (timerTime < 0f)
                    {
                        timerTime = 0f;
                    }
                    
                    timer.transform.localPosition = timerStartPos + Vector3.right * timerMoveCurve.Evaluate(timerTime) * 50f + Vector3.down * timerMoveCurve.Evaluate(timerTime) * 50f;
                    timer.transform.localScale = Vector3.one * (timerSizeCurve.Evaluate(timerTime) + timerMoveCurve.Evaluate(timerTime) * 0.43f);
                }
            }
            #endregion
            #region MoveTut
            // The move phase loops: the pointer grows at the start marker, slides toward the
            // target, shrinks within 15 units, jumps back and grows again; the loop stops once the
            // play phase starts.
            if (hasStartedMoveTut && !hasStartedPlayTut)
            {
                // This grow branch is entered again after every shrink, because tutTime is then
                // negative and shrinkingFinger is false.
                if (tutTime < 1f && !hasEndedMoveTut && !shrinkingFinger)
                {
                    transform.localScale = Vector3.one * tutSpawnCurve.Evaluate(tutTime) * pointerScale;
                    tutTime += Time.unscaledDeltaTime * spawnSpeed;
                }
                else if (hasEndedMoveTut)
                {
                    transform.localScale = Vector3.one * tutSpawnCurve.Evaluate(tutTime) * pointerScale;
                    tutTime -= Time.unscaledDeltaTime * spawnSpeed;
                    if (tutTime < 0f)
                    {
                    }
                }
                else if (shrinkingFinger)
                {
                    transform.localScale = Vector3.one * tutSpawnCurve.Evaluate(tutTime) * pointerScale;
                    tutTime -= Time.unscaledDeltaTime * spawnSpeed;
                    // When the shrink finishes, the pointer goes back below the start marker; the
                    // move phase ends only if the double drag has happened, otherwise the loop
                    // repeats.
                    if (tutTime < 0f)
                    {
                        shrinkingFinger = false;
                        transform.position = tutorialStartPos.position + Vector3.down * 40f;
                        transform.localScale *= pointerScale;

                        if (control.doubleCheeseDragged)
                        {
                            hasEndedMoveTut = true;
                        }
                    }
                }
                else if(!control.doubleCheeseDragged)
                {
                    // Slides at 250 units per second toward a point 40 units below the target
                    // marker, the same offset used at the start marker.
                    transform.Translate(((tutorialTargetPos.position + Vector3.down * 40f)- transform.position).normalized * Time.unscaledDeltaTime * 250f);
                    if(Vector3.Distance(transform.position, tutorialTargetPos.position + Vector3.down * 40f) < 15f)
                    {
                        shrinkingFinger = true;
                    }
                }
                else
                {

                }
            }
            #endregion
            #region PlayTut
            // Play phase: once the move phase is over and while a hole is filled, the pointer
            // grows below the target and bobs there.
            if (hasEndedMoveTut && !hasEndedPlayTut && control.anyHoleFilled)
            {
                // Collecting a hole ends the play phase at once and hides the pointer and the
                // advisor; from the next frame the hole-reveal branch below takes over.
                if (holeCollected)
                {
                    shrinkingFinger = true;
                    pointSpawnTime = 0f;
                    tutBg.SetActive(false);
                    advisorObject.SetActive(false);
                    hasEndedPlayTut = true;
                    transform.localScale = Vector3.zero;
                }
                if (!hasStartedPlayTut)
                {
                    hasStartedPlayTut = true;
                    
                    transform.localScale *= pointerScale;
                    // The origin is Screen.height / 20 below the target, and the bob adds
                    // pointCurve times Screen.height / 14 downwards; on a 1080-pixel screen that
                    // is 54 pixels, plus 77 pixels per unit of the curve.
                    pointStartPos = tutorialTargetPos.position + Vector3.down * ((float)Screen.height / 20f);
                }
                if(hasStartedPlayTut)
                {
                    if(pointSpawnTime < 1f)
                    {
                        if (shrinkingFinger)
                        {
                            transform.localScale = Vector3.one * tutSpawnCurve.Evaluate(pointSpawnTime) * pointerScale;
                            pointSpawnTime -= Time.unscaledDeltaTime * spawnSpeed;
                            if (pointSpawnTime < 0f)
                            {
                                hasEndedPlayTut = true;
                            }
                        }
                        else
                        {
                            transform.localScale = Vector3.one * tutSpawnCurve.Evaluate(pointSpawnTime) * pointerScale;
                            pointSpawnTime += Time.unscaledDeltaTime * spawnSpeed;
                        }
                    }
                    else
                    {
                        transform.position = pointStartPos + Vector3.down * pointCurve.Evaluate(pointMoveTime) * ((float)Screen.height / 14f);
                        pointMoveTime += Time.unscaledDeltaTime * 2f;
                    }
                }
            }
            else if(holeCollected)
            {
                tutBg.SetActive(false);
                advisorObject.SetActive(false);
                transform.localScale = Vector3.zero;
                bool allSpawned = true;
                // Each hole grows at holeSpawnSpeed per second once its random delay has run out.
                for (int i = 0; i < holeSpawnTimes.Count; i++)
                {
                    holeSpawnTimes[i] += Time.unscaledDeltaTime * holeSpawnSpeed;
                    disabledHoles[i].localScale = Vector3.one * holeSpawnCurve.Evaluate(holeSpawnTimes[i]);
                    if (holeSpawnTimes[i] < 1f)
                    {
                        allSpawned = false;
                    }
                }
                // When every hole has reached 1, the meta tutorial records "td0" and deactivates
                // its own object, which stops further Update calls.
                if (allSpawned)
                {
                    PlayerPrefs.SetInt("td0", 1);
                    gameObject.SetActive(false);
                }
            }
            #endregion
            #endregion
        }
        else if (this.sd.currentScreen == "factory")
        {
            #region advice text
            // Only the instance with pointerType 4 types the factory hints; at 0.65 per second a
            // hint takes about 1.5 s to appear in full.
            if(pointerType == 4)
            {
                ratAdviceSpawnTime += Time.unscaledDeltaTime * 0.65f;
                if (ratAdviceSpawnTime < 1f)
                {
                    if (ratAdviceSpawnTime > 0f)
                    {
                        adviceText.text = cutString(ratAdviceTexts[adviceIndex], Mathf.RoundToInt(ratAdviceTexts[adviceIndex].Length * ratAdviceSpawnTime));
                    }
                    else
                    {
                        adviceText.text = string.Empty;
                    }
                }
                else
                {
                    adviceText.text = cutString(ratAdviceTexts[adviceIndex], ratAdviceTexts[adviceIndex].Length);
                }
                
                // The first hint advances by itself at 1.85, about 1.3 s after it finished typing;
                // a cheese drag jumps to index 2 from index 0 or 1.
                if (ratAdviceSpawnTime > 1.85f && adviceIndex == 0)
                {
                    adviceIndex++;
                    ratAdviceSpawnTime = 0f;
                }
                if (selectCheese.cheeseDragged && adviceIndex < 2)
                {
                    adviceIndex = 2;
                    ratAdviceSpawnTime = 0f;
                }
                if (selectCheese.dustDragged && adviceIndex == 2)
                {
                    adviceIndex++;
                    ratAdviceSpawnTime = 0f;
                }
                // Starting a cheese build advances to index 4 and mirrors the advisor to the
                // opposite side.
                if (selectCheese.cheeseBuildStarted && adviceIndex == 3)
                {
                    adviceIndex++;
                    ratAdviceSpawnTime = 0f;
                    flipAdvisor();
                }
                if (adviceIndex == 4 && selectCheese.cheeseDone)
                {
                    adviceIndex++;
                    ratAdviceSpawnTime = 0f;
                }
            }
            #endregion
            #region Pointer behaviour
            if(pointerType < 3)
            {
                #region Cheese/dust dragging
                // The dust pointer appears as soon as a cheese has been dragged; the cheese
                // pointer appears one second after load, once SelectCheese reports stage 1.
                if(pointerType == 2)
                {
                    //Dust
                    if (!hasStartedMoveTut && selectCheese.cheeseDragged)
                    {
                        #region MoveTut start
                        transform.position = tutorialStartPos.position + Vector3.down * 40f;
                        transform.localScale *= pointerScale;
                        hasStartedMoveTut = true;
                        #endregion
                    }
                }
                else
                {
                    //Cheese
                    if (!hasStartedMoveTut && selectCheese.whatStage == 1 && Time.timeSinceLevelLoad > 1f)
                    {
                        #region MoveTut start
                        transform.position = tutorialStartPos.position + Vector3.down * 40f;
                        transform.localScale *= pointerScale;
                        hasStartedMoveTut = true;
                        #endregion
                    }
                }
                
                if (hasStartedMoveTut && !hasStartedPlayTut)
                {
                    if (tutTime < 1f && !hasEndedMoveTut && !shrinkingFinger)
                    {
                        transform.localScale = Vector3.one * tutSpawnCurve.Evaluate(tutTime) * pointerScale;
                        tutTime += Time.unscaledDeltaTime * spawnSpeed;
                    }
                    else if (hasEndedMoveTut)
                    {
                        // Runs only if hasEndedMoveTut has been set; after it shrinks out, the
                        // pointer returns to the start marker without the 40-unit offset.
                        transform.localScale = Vector3.one * tutSpawnCurve.Evaluate(tutTime) * pointerScale;
                        tutTime -= Time.unscaledDeltaTime * spawnSpeed;
                        if (tutTime < 0f)
                        {
                            transform.position = tutorialStartPos.position;
                            shrinkingFinger = false;
                            hasStartedMoveTut = true;
                        }
                    }
                    else if (shrinkingFinger)
                    {
                        transform.localScale = Vector3.one * tutSpawnCurve.Evaluate(tutTime) * pointerScale;
                        tutTime -= Time.unscaledDeltaTime * spawnSpeed;
                        if (tutTime < 0f)
                        {
                            // tutTime is now negative, so the grow branch restarts the loop on the
                            // next frame.
                            shrinkingFinger = false;
                            transform.position = tutorialStartPos.position + Vector3.down * 40f;
                        }
                    }
                    else if(!selectCheese.cheeseDragged && pointerType == 1)
                    {
                        // The cheese pointer keeps sliding until a cheese is dragged; the dust
                        // pointer below does the same until dust is dragged.
                        transform.Translate(((tutorialTargetPos.position + Vector3.down * 40f) - transform.position).normalized * Time.unscaledDeltaTime * 250f);
                        if (Vector3.Distance(transform.position, tutorialTargetPos.position + Vector3.down * 40f) < 15f)
                        {
                            shrinkingFinger = true;
                        }
                    }
                    else if(!selectCheese.dustDragged && pointerType == 2)
                    {
                        transform.Translate(((tutorialTargetPos.position + Vector3.down * 40f) - transform.position).normalized * Time.unscaledDeltaTime * 250f);
                        if (Vector3.Distance(transform.position, tutorialTargetPos.position + Vector3.down * 40f) < 15f)
                        {
                            shrinkingFinger = true;
                        }
                    }
                    else
                    {
                        // Reached once the matching drag has happened, or for any other type below
                        // 3 once it is fully grown; the pointer then deactivates itself.
                        gameObject.SetActive(false);
                    }
                }
            #endregion
            }
            #region Factory building
            else
            {
                // Build pointers act only while hasEndedMoveTut is true; inside this branch that
                // flag is set only after the play phase ends.
                if(hasEndedMoveTut)
                {
                    // The pointSpawnTime > 1 tests let a shrink begin only after the pointer is
                    // fully grown and bobbing.
                    if(selectCheese.cheeseDone && pointSpawnTime > 1f && pointerType == 3)
                    {
                        shrinkingFinger = true;
                        pointSpawnTime = 0.99f;
                    }
                    if(selectCheese.cheeseCollected && pointSpawnTime > 1f)
                    {
                        shrinkingFinger = true;
                        pointSpawnTime = 0.99f;
                    }
                    // A build pointer starts when SelectCheese's stage equals its pointerType, and
                    // it bobs around its placed local position.
                    if(!hasStartedPlayTut && pointerType == selectCheese.whatStage)
                    {
                        hasStartedPlayTut = true;

                        transform.localScale *= pointerScale;
                        pointStartPos = transform.localPosition;
                    }
                    if (hasStartedPlayTut)
                    {
                        if (pointSpawnTime < 1f)
                        {
                            if (shrinkingFinger)
                            {
                                transform.localScale = Vector3.one * tutSpawnCurve.Evaluate(pointSpawnTime) * pointerScale;
                                pointSpawnTime -= Time.unscaledDeltaTime * spawnSpeed;
                                // Deactivating does not cut this Update short, so the
                                // hasEndedPlayTut block below still runs in the same frame.
                                if (pointSpawnTime < 0f)
                                {
                                    gameObject.SetActive(false);
                                    hasEndedPlayTut = true;
                                }
                            }
                            else
                            {
                                transform.localScale = Vector3.one * tutSpawnCurve.Evaluate(pointSpawnTime) * pointerScale;
                                pointSpawnTime += Time.unscaledDeltaTime * spawnSpeed;
                            }
                        }
                        else
                        {
                            // Bobs upward by pointCurve times 50 local units, at half the meta bob
                            // rate.
                            transform.localPosition = pointStartPos + Vector3.up * pointCurve.Evaluate(pointMoveTime) * 50f;
                            pointMoveTime += Time.unscaledDeltaTime * 1f;
                        }
                    }
                }
                // Type 3 only deactivates; type 4 also hides the background and the advisor and
                // records "td1".
                if(hasEndedPlayTut)
                {
                    if(pointerType == 3)
                    {
                        hasEndedMoveTut = true;
                        
                        if(pointerType == 3)
                        {
                            gameObject.SetActive(false);
                        }
                    }
                    if(pointerType == 4)
                    {
                        hasEndedMoveTut = true;

                        if (pointerType == 4)
                        {
                            tutBg.SetActive(false);
                            advisorObject.SetActive(false);
                            PlayerPrefs.SetInt("td1", 1);
                        }
                    }
                }
            }
            #endregion
            #endregion
        }
    }

    /// <summary>
    /// Mirrors the advisor horizontally. Negating the root's x scale mirrors its whole subtree, and
    /// negating it again on each direct child turns the children's own content back the right way
    /// while their positions stay mirrored. The anchors are then pinned to the bottom-left and the
    /// anchored x is negated, and the same is done for the child named "Cone", which must exist.
    /// </summary>
    void flipAdvisor()
    {
        flip(advisorObject.transform);
        for(int i = 0; i < advisorObject.transform.childCount; i++)
        {
            flip(advisorObject.transform.GetChild(i));
        }
        RectTransform rt = advisorObject.GetComponent<RectTransform>();
        rt.anchorMax = Vector2.zero;
        rt.anchorMin = Vector2.zero;
        Vector3 pos = rt.anchoredPosition3D;
        pos.x *= -1f;
        rt.anchoredPosition3D = pos;

        rt = advisorObject.transform.Find("Cone").GetComponent<RectTransform>();
        pos = rt.anchoredPosition3D;
        pos.x *= -1f;
        rt.anchoredPosition3D = pos;
    }

    void flip(Transform t)
    {
        Vector3 sc = t.localScale;
        sc.x *= -1;
        t.localScale = sc;
    }

    #region Advice/loading text processing
    /// <summary>
    /// Returns the first pos characters of input with each ';' turned into a line break, so a ';'
    /// counts as one character of typing progress. pos must not exceed the input's length; for
    /// example, "ab;cd" with pos 4 gives "ab", a line break, then "c".
    /// </summary>
    string cutString(string input, int pos)
    {
        string final = string.Empty;
        for (int i = 0; i < pos; i++)
        {
            if (input[i] != ';')
            {
                final += input[i];
            }
            else
            {
                final += System.Environment.NewLine;
            }
        }
        return final;
    }
    #endregion
}
