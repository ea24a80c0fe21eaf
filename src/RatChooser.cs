/*
 * Runs the pre-level rat picker. Each pick sends an icon flying from its type's button to that
 * type's counter in RatTypeDisplay, which raises the stage's per-type count when the icon lands.
 * Undo flies the newest pick back and returns it to the available stock. Every pick occupies one
 * of max slots, and the slot's flyingTimes value encodes its state: 1 free, 0 up to 1 in flight, 2
 * landed. Start must run before Update, since it builds the slot arrays and icons that Update,
 * pickRat and undo index. hide shrinks the panel away, hands the picked types to the stage and
 * deactivates the object once no icon is still flying forward.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RatChooser : MonoBehaviour {
    /// <summary>
    /// Tutorial objects: all are shown on a first run, index 0 is hidden once a rat lands, and
    /// index 1 becomes the tray's advisor.
    /// </summary>
    public GameObject[] tutObjects;
    public Text counter;
    /// <summary>
    /// One label per rat type holding its available count as integer text; its length sets how many
    /// types ratAvailable tracks, and textUpdate parses it every frame, so each label must start
    /// out holding a whole number.
    /// </summary>
    public Text[] ratTexts;
    Image[] ratImages;
    /// <summary>
    /// Overwritten in Start with one freshly instantiated icon per slot, so entries set in the
    /// inspector are discarded.
    /// </summary>
    public Image[] chosenRatIcons;
    /// <summary>
    /// Button positions per rat type, index-aligned with ratTexts; forward flights start here and
    /// undos end here, and their Image components become ratImages for greying.
    /// </summary>
    public RectTransform[] startPositions;
    public GameObject closeButton;
    public GameObject ratIconPrefab;
    public Button undoButton;

    RatTypeDisplay ratTypeDisp;

    public AnimationCurve rotCurve;
    public AnimationCurve squeezeCurve;
    public float squeezeSpeed;
    /// <summary>
    /// Panel animation progress: grows from 0 to past 1 on open and falls from 0.99 to below 0 on
    /// hide; outside (0,1) Update leaves the panel alone.
    /// </summary>
    float squeezeTime;
    public  bool shrinking;

    /// <summary>
    /// Recomputed every frame in textUpdate from the stage counts, so the changes made in pickRat
    /// and undo only last until the next frame.
    /// </summary>
    int picked;
    int max;

    public AnimationCurve flyCurve;
    public float flySpeed;
    /// <summary>
    /// Rat type carried by each slot; it stays meaningful while the slot is busy or being undone.
    /// </summary>
    int[] flyingTypes;
    /// <summary>
    /// Per-slot state: 1 free, 0 up to 1 flying toward the display, 2 landed.
    /// </summary>
    float[] flyingTimes;

    /// <summary>
    /// Slots flying back on undo, parallel to undoTimes, which counts down from where the flight
    /// stood to 0.
    /// </summary>
    List<int> undoIndexes;
    List<float> undoTimes; 

    Sprite[] ratIcons;
    
    /// <summary>
    /// Next free slot for pickRat, or -1 when all slots are busy.
    /// </summary>
    public int index;
    /// <summary>
    /// Number of slots currently flying forward; hide waits for it to reach 0 before deactivating
    /// the object.
    /// </summary>
    int flyers;

    /// <summary>
    /// Rats still available per type, loaded from PlayerPrefs, lowered by picks and raised again
    /// when an undo finishes.
    /// </summary>
    public int[] ratAvailable;

    GlobalThings gt;
    SoundControl sc;
    StageCtrl stageCtrl;

    /// <summary>
    /// World position captured on the first shrinking frame as the base of the fly-off; zero means
    /// it has not been captured yet.
    /// </summary>
    Vector3 startPos;
    void Start() {
        gt = GameObject.Find("GlobalControl").GetComponent<GlobalThings>();
        sc = GameObject.Find("GlobalControl/SoundControl").GetComponent<SoundControl>();
        stageCtrl = GameObject.Find("StageController").GetComponent<StageCtrl>();

        // A stored zero under this key turns on the tutorial objects and marks the stage as its
        // first level.
        if (PlayerPrefs.GetInt("ltbl") == 0) {
            foreach (GameObject go in tutObjects) {
                go.SetActive(true);
            }
            stageCtrl.currentStage.boosters.GetComponent<PlaceableTray>().advisorRat = tutObjects[1];
            stageCtrl.firstLevel = true;
        }

        max = ValuesGlobal.maxRatLoad;

        undoIndexes = new List<int>();
        undoTimes = new List<float>();

        ratIcons = gt.ratIcons;
        ratTypeDisp = transform.parent.Find("RatType").GetComponent<RatTypeDisplay>();

        resetRatInfo();

        chosenRatIcons = new Image[ValuesGlobal.maxRatLoad];
        ratImages = new Image[ValuesGlobal.ratTypeCount];
        flyingTimes = new float[ValuesGlobal.maxRatLoad];
        flyingTypes = new int[ValuesGlobal.maxRatLoad];
        // Each slot gets its own icon parented under the display and starts free with flyingTimes
        // 1.
        for (int i = 0; i < ValuesGlobal.maxRatLoad; i++) {
            GameObject newRatIcon = Instantiate(ratIconPrefab, ratTypeDisp.transform);
            chosenRatIcons[i] = newRatIcon.GetComponent<Image>();
            flyingTimes[i] = 1;
        }

        for (int i = 0; i < startPositions.Length; i++) {
            ratImages[i] = startPositions[i].GetComponent<Image>();
        }

        // Stays closed until at least one rat is counted; textUpdate takes over from the next
        // frame.
        closeButton.GetComponent<Button>().interactable = false;

        // A value just above 0 with shrinking false starts the grow-in branch of Update, which
        // snaps to full size once the value passes 1.
        squeezeTime = 0.001f;
    }

    void Update() {
        textUpdate();


        // Runs only while the panel animation is in progress; once squeezeTime leaves (0,1) the
        // block stops, so the end-of-shrink work below runs a single time.
        if ((squeezeTime > 0 && squeezeTime < 1)) {
            if (shrinking) {
                if (startPos == Vector3.zero) {
                    startPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
                }
                // The fly-off direction is up rotated 40 degrees about the view axis; the panel
                // moves 10 units along it while spinning by up to 130 degrees times the curve
                // value.
                Quaternion target = Quaternion.Euler(Vector3.back * 40);
                Vector3 result = target * Vector3.up;
                transform.position = Vector3.Lerp(startPos, startPos + result * 10, 1 - squeezeTime);
                transform.eulerAngles = Vector3.forward * rotCurve.Evaluate(1 - squeezeTime) * 130;
                transform.localScale = Vector3.one * squeezeCurve.Evaluate(squeezeTime);
                // With squeezeSpeed 2 at 60 frames per second, hide's 0.99 drops by about 0.033
                // per frame and crosses 0 after roughly 30 frames.
                squeezeTime -= Time.deltaTime * squeezeSpeed;
                if (squeezeTime < 0) {
                    transform.localScale = Vector3.zero;
                    // Once the shrink has finished, the stage leaves choosing mode and its alive
                    // ball count is set from the recounted total.
                    ratTypeDisp.stageControl.choosingRats = false;
                    ratTypeDisp.stageControl.checkTotalCount();
                    ratTypeDisp.stageControl.aliveBalls = ratTypeDisp.stageControl.totalCount;
                }
                
            }
            else {
                transform.localScale = Vector3.one * squeezeCurve.Evaluate(squeezeTime);
                squeezeTime += Time.deltaTime * squeezeSpeed;
                if (squeezeTime > 1) {
                    transform.localScale = Vector3.one;
                }
            }
        }

        // Each slot in flight is placed between its type's button and the display icon for that
        // type, lifted by the arc curve; getOrCreateTypeIndex adds the display icon on first use.
        for (int i = 0; i < flyingTimes.Length; i++) {
            if (flyingTimes[i] < 1) {
                chosenRatIcons[i].GetComponent<RectTransform>().position =
                    Vector3.Lerp(startPositions[flyingTypes[i]].position, 
                                 ratTypeDisp.iconObjects[ratTypeDisp.getOrCreateTypeIndex(flyingTypes[i])].GetComponent<RectTransform>().position, flyingTimes[i]) + 
                                 Vector3.up * flyCurve.Evaluate(flyingTimes[i]) * 5;
                chosenRatIcons[i].transform.localScale = Vector3.one * (flyCurve.Evaluate(flyingTimes[i]) + 0.7f);
                flyingTimes[i] += Time.deltaTime * flySpeed;
                // On landing the icon is hidden and addonRat adds the rat to the stage count; the
                // value 2 marks the slot as landed so undo can find it.
                if (flyingTimes[i] > 1) {
                    chosenRatIcons[i].enabled = false;
                    ratTypeDisp.addonRat(flyingTypes[i]);
                    if (tutObjects[0].activeSelf) {
                        tutObjects[0].SetActive(false);
                    }
                    flyingTimes[i] = 2;
                    flyers--;
                }
            }

            // Deactivation waits until the panel has shrunk to zero and no slot is still flying
            // forward.
            if (flyers == 0 && shrinking && transform.localScale == Vector3.zero) {
                gameObject.SetActive(false);
            }
        }

        // Undo flights follow the same path in reverse at 1.25 times the forward speed, starting
        // from undoTimes.
        for (int i = 0; i < undoIndexes.Count; i++) {
            chosenRatIcons[undoIndexes[i]].GetComponent<RectTransform>().position =
                    Vector3.Lerp(startPositions[flyingTypes[undoIndexes[i]]].position,
                                 ratTypeDisp.iconObjects[ratTypeDisp.getOrCreateTypeIndex(flyingTypes[undoIndexes[i]])].GetComponent<RectTransform>().position,
                                 undoTimes[i]) +
                                 Vector3.up * flyCurve.Evaluate(undoTimes[i]) * 5;
            chosenRatIcons[undoIndexes[i]].transform.localScale = Vector3.one * (flyCurve.Evaluate(undoTimes[i]) + 0.7f);
            undoTimes[i] -= Time.deltaTime * flySpeed * 1.25f;
            // When the return ends, the rat goes back into ratAvailable and its slot becomes the
            // next one pickRat fills.
            if (undoTimes[i] < 0) {
                chosenRatIcons[undoIndexes[i]].enabled = false;
                ratAvailable[flyingTypes[undoIndexes[i]]]++;
                index = undoIndexes[i];
                undoIndexes.RemoveAt(i);
                undoTimes.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Scans from the last slot down and reverses the first one that is neither free nor already
    /// returning, so at most one slot is undone per call.
    /// </summary>
    public void undo() {
        for (int i = max-1; i >= 0; i--) {
            if (flyingTimes[i] != 1 && !isUndoed(i)) {
                // A landed rat first leaves the stage count and then flies back from the display
                // end at time 1; its icon was hidden on landing, so it is re-enabled with its
                // sprite.
                if (flyingTimes[i] == 2) {
                    if (stageCtrl.typeCounts[flyingTypes[i]] > 0) {
                        ratTypeDisp.deleteRat(flyingTypes[i]);
                    }
                    else {
                        // Leaves before the slot is queued, so no index waits without an undo time.
                        return;
                    }
                    undoTimes.Add(1);
                    chosenRatIcons[i].enabled = true;
                    chosenRatIcons[i].sprite = ratIcons[flyingTypes[i]];
                }
                else {
                    // A rat still in flight turns around from where it is, so one at 0.4 takes
                    // 0.4/(flySpeed*1.25) seconds to return, and it no longer counts as a forward
                    // flyer.
                    undoTimes.Add(flyingTimes[i]);
                    flyers--;
                }
                undoIndexes.Add(i);
                // The slot is marked free at once, but isUndoed keeps setNextIndex from choosing
                // it until the return finishes.
                flyingTimes[i] = 1;
                picked--;
                break;
            }
        }
    }

    bool isUndoed(int point) {
        foreach (int i in undoIndexes) {
            if (i == point) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Looks for a free slot that is not still being undone from index up to max, then wraps around;
    /// -1 means every slot is taken.
    /// </summary>
    void setNextIndex() {
        // pickRat calls this after filling index, so the scan starts on that busy slot; with max
        // 4, index 2 and slots 2 and 3 busy, the first loop finds nothing and the second picks
        // slot 0 if it is free.
        for (int i = index; i < max; i++) {
            if (flyingTimes[i] == 1 && !isUndoed(i)) {
                index = i;
                return;
            }
        }
        for (int i = 0; i < index; i++) {
            if (flyingTimes[i] == 1 && !isUndoed(i)) {
                index = i;
                return;
            }
        }
        index = -1;
    }

    public void playButtonSound() {
        sc.playSound(sc.button1);
    }

    public void hide() {
        sc.playSound(sc.woosh);
        // 0.99 lies inside (0,1), so Update's shrink branch starts; the play button's grow in
        // RatTypeDisplay is started the same way, with a small positive growTime.
        squeezeTime = 0.99f;
        shrinking = true;
        ratTypeDisp.growTime = Time.deltaTime;

        // Hands the picks to the stage as one list entry per rat, so typeCounts {2,0,1} appends 0,
        // 0, 2.
        for (int i = 0; i < stageCtrl.typeCounts.Length; i++) {
            for (int j = 0; j < stageCtrl.typeCounts[i]; j++) {
                stageCtrl.ratsInPlayTypes.Add(i);
            }
        }
    }

    public void pickRat(int type) {
        // -1 means every slot is busy; a pick also needs stock left for that type.
        if (index == -1) {
            return;
        }
        if (ratAvailable[type] > 0 && index < ValuesGlobal.maxRatLoad) {
            ratAvailable[type]--;
            picked++;
            chosenRatIcons[index].enabled = true;
            chosenRatIcons[index].sprite = ratIcons[type];
            // The icon starts on the type's button, and flying time 0 hands it to Update's flight
            // loop.
            chosenRatIcons[index].GetComponent<RectTransform>().anchoredPosition = startPositions[type].anchoredPosition;
            flyingTimes[index] = 0;
            flyingTypes[index] = type;
            flyers++;
            setNextIndex();
        }
    }

    public void resetRatInfo() {
        // One entry per label in ratTexts, each read from PlayerPrefs under "rs" plus the type
        // index; keys never saved read as 0.
        ratAvailable = new int[ratTexts.Length];
        for (int i = 0; i < ratAvailable.Length; i++) {
            ratAvailable[i] = PlayerPrefs.GetInt("rs" + i);
        }
    }

    void textUpdate() {
        int totalPicked = 0;
        // The count shown is the sum of the stage's per-type counts, which only grow when an icon
        // lands, so rats still in flight are not counted yet.
        for (int i = 0; i < stageCtrl.typeCounts.Length; i++) {
            totalPicked += stageCtrl.typeCounts[i];
        }
        picked = totalPicked;

        if (picked == 0) {
            undoButton.interactable = false;
            closeButton.GetComponent<Button>().interactable = false;
        }
        else {
            undoButton.interactable = true;
            closeButton.GetComponent<Button>().interactable = true;
        }
        counter.text = picked + "/" + max;

        // Red when the landed count equals max, yellow otherwise.
        if (picked == max) {
            counter.color = Color.red;
        }
        else {
            counter.color = Color.yellow;
        }

        for (int i = 0; i < ratAvailable.Length; i++) {
            int newCount = ratAvailable[i];
            // A label is rewritten only when the stock differs from the number shown; types with
            // none left are greyed along with their button image.
            if (newCount != int.Parse(ratTexts[i].text)) {
                ratTexts[i].text = string.Empty + newCount;
                if (newCount <= 0) {
                    ratTexts[i].color = Color.grey;
                    ratImages[i].color = Color.grey;
                }
                else {
                    ratTexts[i].color = Color.white;
                    ratImages[i].color = Color.white;
                }
            }
        }
    }
}
