/*
 * Builds random stages inside a fixed rectangle, then searches for a booster layout that carries a
 * physics dummy from the spawn through each checkpoint into the goal. Parts are read as
 * comma-separated records from partsFile and placed as direct children of this object, after its
 * first five fixed children. Each spawned dummy records a route, and dummyDeath uses those routes
 * to keep, turn, swap or replace the newest booster. dummyInGoal checks a finished layout, lays
 * snacks along the goal route and, in endless mode, saves the stage. In endless mode Update drives
 * the whole cycle, using endlessTime as a phase clock, and rolls which special features the next
 * stage gets.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Globalization;
using UnityEngine.UI;

/// <summary>
/// Children at indices 0 to 4 are fixed pieces. Every loop over stage content starts at index 5, so
/// childCount - 5 is the number of placed part objects.
/// </summary>
public class StageGenerator : MonoBehaviour
{
    /// <summary>
    /// Time.timeScale used while searching. Update switches to ValuesGlobal.defaultTimeScale while
    /// testRun is set.
    /// </summary>
    [Range(1, 6f)]
    public float generationTimeScale;
    /// <summary>
    /// Scales the acceptance roll in loadPart: a random part is kept while Random(0,1) *
    /// amountOfStuff * 130 exceeds the running object count. At 0 nothing is added beyond the
    /// minimum; at 1 parts are accepted until about 130 objects.
    /// </summary>
    [Range(0, 1)]
    public float amountOfStuff;         //how much unnecessary stuff
	/// <summary>
	/// Chance that loadPart throws back a record whose first field, its edge alignment, is
	/// non-zero. Higher values favour parts that float freely inside the area.
	/// </summary>
	[Range(0, 1f)]
	public float preferFloatingStuff;
    /// <summary>
    /// Rolled in Update once per endless stage to turn on a free checkpoint placed by
    /// startGenerating.
    /// </summary>
    [Range(0, 1f)]
    public float chanceToAllowCheckPoints;

    /// <summary>
    /// Per-stage roll that turns on allowDouble. chanceToDouble is then rolled on each trial where
    /// the newest booster was used.
    /// </summary>
    [Range(0, 1f)]
    public float chanceToAllowDoubles;
    [Range(0, 1f)]
    public float chanceToDouble;

    /// <summary>
    /// Per-stage roll for the steam part. It also turns on useCheckPoint; checkPointReached spawns
    /// the valve at checkpoint 0 when steam is allowed.
    /// </summary>
    [Range(0, 1f)]
    public float chanceToAllowSteam;
    [Range(0, 1f)]
    public float chanceToSteam;
    /// <summary>
    /// Rolled only when no checkpoint was chosen, so a stage gets either a button checkpoint or a
    /// free checkpoint from these rolls.
    /// </summary>
    [Range(0, 1f)]
    public float chanceToAllowButton;
    /// <summary>
    /// Per-stage roll for loading a portal part. chanceToTeleport then decides, per trial, whether
    /// the newest booster becomes a portal booster.
    /// </summary>
    [Range(0, 1f)]
    public float chanceToAllowTeleport;
    [Range(0, 1f)]
    public float chanceToTeleport;

    /// <summary>
    /// Lower bound on placed objects (children past the first five). startGenerating keeps loading
    /// single parts until it is reached.
    /// </summary>
    [Range(40, 120f)]
    public int minimunAmountOfStuff;
    /// <summary>
    /// An advancing route is accepted only when it holds more than this many recorded points.
    /// </summary>
    [Range(1, 10)]
    public int minimunRouteLength;

    /// <summary>
    /// Set by the per-stage roll. startGenerating then forces a part containing prefab 10, and
    /// loadPart turns its position into the first checkpoint.
    /// </summary>
    [HideInInspector]
    public bool useButton;
    /// <summary>
    /// True once a free checkpoint has been placed. spawnSnacks then puts its first snack ring on
    /// that checkpoint.
    /// </summary>
    private bool useCheckPoint;
    private bool usePortal;
    /// <summary>
    /// Switches Update into the automatic generate, test and save cycle that startEndless begins.
    /// </summary>
    private bool endless;
    private bool allowDouble;
    private bool allowSteam;

    /// <summary>
    /// Real seconds in the current endless phase; negative values are pauses. After a save it is
    /// -2, after a failure -1. Between -1 and -0.1 the stage is cleared, and once it is above 0
    /// with only the fixed children left, a new stage starts.
    /// </summary>
    public float endlessTime;
    /// <summary>
    /// Real seconds since the booster count last changed. dummyDeath fails the stage once this
    /// passes 15.
    /// </summary>
    public float endlessStuckTime;
    /// <summary>
    /// Booster count seen at the previous dummyDeath, used to restart the stuck timer.
    /// </summary>
    int boosterCountLastTime;

    /// <summary>
    /// True while a layout that already reached the goal is re-run with jittered boosters.
    /// </summary>
    [HideInInspector]
    public bool testRun;

    /// <summary>
    /// Total real seconds since endless mode began, shown as uptime.
    /// </summary>
    float endlessRuntime;
    private bool usedSteam;
    /// <summary>
    /// The prefab-12 object of the forced portal part. Its distance to the goal decides where that
    /// part may be placed.
    /// </summary>
    private Transform outPutPortal;
    /// <summary>
    /// Targets the dummies steer toward, in order. After startGenerating the last entry is the
    /// point in front of the goal; earlier entries come from a button or a free checkpoint.
    /// </summary>
    public List<Vector3> checkPoints;
    /// <summary>
    /// Index of the target the dummies currently steer toward. checkPointReached moves it forward.
    /// </summary>
    public int indexCheckPoint;
    /// <summary>
    /// Index in checkPoints of the free checkpoint, where the first snack ring goes.
    /// </summary>
    private int indexSnackCheckPoint;
    /// <summary>
    /// Booster types recorded during the current trial batch. Cleared together with the routes.
    /// </summary>
    List<int> boosterTypesUsed;

    /// <summary>
    /// Real seconds each solved or failed endless stage took from its start, used for the
    /// statistics text.
    /// </summary>
    List<float> solvedTimes;
    List<float> failedTimes;
    /// <summary>
    /// Each line is one part: an alignment, an x and y offset, then one group of six values per
    /// object (prefab index, local x, local y, z rotation, x scale, y scale).
    /// </summary>
    public static string partsFile = "Assets/Resources/LevelPartsData.txt";
    /// <summary>
    /// Size of the playable rectangle, centred on this object and shifted up by offsetY. Used for
    /// the outline, random positions and bounds checks.
    /// </summary>
    public static float width = 15.05f;
    public static float height = 8.66f;
    public static float offsetY = 1.26f;
    /// <summary>
    /// Running count of objects in accepted random parts (fields / 6, rounded), compared against
    /// the amountOfStuff roll.
    /// </summary>
    int objects;
    /// <summary>
    /// Dummies that reached the goal in the current stage. 1 means a verification run is pending or
    /// under way.
    /// </summary>
    public int dummiesInGoal;
    public Text infoText;

    public GameObject testRatPrefab;
    public GameObject currentTestRat;
    /// <summary>
    /// Index of the route on which a checkpoint was reached, or -1. When set, that route is
    /// accepted at the end of the batch.
    /// </summary>
    public int checkPointRoute;
    public GameObject snackPrefab;
    Transform snackParent;
    GameObject nextBoosterPrefab;
    public GameObject boosterPrefab;
    public GameObject doubleBoosterPrefab;
    public GameObject portalPrefab;
    public GameObject valvePrefab;
    public List<GameObject> boosters;
    List<int> usedStructures;
    public GameObject spawnPrefab;
    public GameObject goalPrefab;
    /// <summary>
    /// Supplies the prefab array that the part records index into.
    /// </summary>
    public GeneratorTool gt;
    /// <summary>
    /// Line index chosen by getNewTarget and read by loadPart.
    /// </summary>
    public int target;
    /// <summary>
    /// One list of recorded points per dummy spawned in the current batch. testRots holds the
    /// newest booster's angle for the same index.
    /// </summary>
    public List<List<Vector3>> dummyRoutes;
    /// <summary>
    /// Index of the list the current dummy writes to. It is -1 after a reset, so the first spawn
    /// makes it 0.
    /// </summary>
    public int currentRouteIndex;
    GameObject spawn;
    GameObject goal;
    GameObject tray;
    GameObject button;
    /// <summary>
    /// Consecutive abandoned placements since the last accepted booster. It is passed as aim
    /// variance, so the random spread widens each time, capped at ±180 degrees.
    /// </summary>
    public int abandonTimes;
    /// <summary>
    /// Trials per booster position. When currentIterations passes this value, dummyDeath judges the
    /// batch.
    /// </summary>
    public int testIterations;
    public int currentIterations;
    /// <summary>
    /// Angle of the newest booster while each route in dummyRoutes was recorded.
    /// </summary>
    List<float> testRots;
    /// <summary>
    /// Part lines already placed in this stage. getNewTarget avoids drawing them again.
    /// </summary>
    List<int> usedSets;
    /// <summary>
    /// Boosters spawned while an intermediate checkpoint, not the goal, was the target.
    /// </summary>
    public List<GameObject> nonDeleteable;
    /// <summary>
    /// Objects examined by checkIfMetalDelete; five or more at one position are destroyed together.
    /// </summary>
    public List<GameObject> collidedMetals;

    /// <summary>
    /// Best distance an accepted route has reached to the current checkpoint. It is MaxValue after
    /// a reset or a reached checkpoint.
    /// </summary>
    float lastClosestDistance;

    /// <summary>
    /// Route the next booster is placed on. It is also drawn in red and, after a goal, is the path
    /// the snacks are laid along.
    /// </summary>
    List<Vector3> lastRouteAdvance;

    /// <summary>
    /// Position picked by setBestPosForBooster and used by the next spawnBooster.
    /// </summary>
    Vector3 testPos;

    /// <summary>
    /// Trail of the dummy that reached the goal, kept after that dummy is destroyed.
    /// </summary>
    private GameObject goalTrail;
    /// <summary>
    /// When set, the next dummyDeath stops testing and leaves the fallback layout instead of
    /// spawning another dummy.
    /// </summary>
    public bool resetWhenPossible;

    bool isPlaying;
    /// <summary>
    /// Looks up the fixed children by name. startGenerating does nothing until isPlaying has been
    /// set here.
    /// </summary>
    void Start()
    {
        isPlaying = true;
        resetLists();
        spawn = transform.Find("SpawnAnimated").gameObject;
        goal = transform.Find("Goal").gameObject;
        tray = transform.Find("PlaceableTray").gameObject;

        snackParent = transform.Find("Snacks");
        failedTimes = new List<float>();
        solvedTimes = new List<float>();
    }

    void Update()
    {
        drawOutLines();
        drawAdvanceLine();
        if (!testRun)
        {
            Time.timeScale = generationTimeScale;
        }
        else
        {
            Time.timeScale = ValuesGlobal.defaultTimeScale;
        }

        // The timers use unscaled time, so they count real seconds whatever the generation time
        // scale is.
        if (endless)
        {
            endlessTime += Time.unscaledDeltaTime;
            endlessRuntime += Time.unscaledDeltaTime;
            endlessStuckTime += Time.unscaledDeltaTime;

            float actualTime = 0;
            float successTime = 0;
            float failTime = 0;
            for (int i = 0; i < solvedTimes.Count; i++)
            {
                successTime += solvedTimes[i];
                actualTime += solvedTimes[i];
            }
            for (int i = 0; i < failedTimes.Count; i++)
            {
                failTime += failedTimes[i];
                actualTime += failedTimes[i];
            }
            infoText.text = "Uptime: " + getTimeLeftText(endlessRuntime) + "\n";
            infoText.text += "Stages mained: " + solvedTimes.Count + "\n";
            infoText.text += "Failed stages: " + failedTimes.Count + "\n\n";
            // The rates need at least one success and one failure. Mining rate is solved stages
            // per minute: 20 solved in 600 s gives 60 / 30 = 2.00/min.
            if (solvedTimes.Count > 0 && failedTimes.Count > 0)
            {
                infoText.text += "Success rate: " + (((float)solvedTimes.Count / ((float)solvedTimes.Count + (float)failedTimes.Count)) * 100).ToString("F1") + "%" + "\n";
                infoText.text += "Mining rate: " + (60f / (endlessRuntime / (float)solvedTimes.Count)).ToString("F2") + "/min" + "\n";
                infoText.text += "Average success time: " + ((successTime / solvedTimes.Count)).ToString("F2") + "s" + "\n";
                infoText.text += "Average fail time: " + ((failTime / failedTimes.Count)).ToString("F2") + "s" + "\n";
            }
            else
            {
                infoText.text += "Success rate: wait..." + "\n";
                infoText.text += "Average try time: wait..." + "\n";
                infoText.text += "Average success time: wait..." + "\n";
                infoText.text += "Average fail time: wait..." + "\n";
            }

            // Draws a cross on the current target checkpoint.
            if (checkPoints.Count > indexCheckPoint)
            {
                Debug.DrawLine(checkPoints[indexCheckPoint] - Vector3.right, checkPoints[indexCheckPoint] + Vector3.right);
                Debug.DrawLine(checkPoints[indexCheckPoint] - Vector3.up, checkPoints[indexCheckPoint] + Vector3.up);
            }
            // Inside the window from -1 to -0.1 the previous stage is torn down, but only while
            // placed children remain.
            if (endlessTime > -1f && endlessTime < -.1f && transform.childCount > 5)
            {
                resetGenerator();
            }

            // Once the timer is positive and only the five fixed children remain, the features for
            // this stage are rolled and generation starts. The flags are only switched on here;
            // resetGenerator switches them off.
            if (endlessTime > 0 && transform.childCount < 6)
            {
                endlessStuckTime = 0;
                if (Random.Range(0f, 1f) < chanceToAllowCheckPoints)
                {
                    useCheckPoint = true;
                }
                if (Random.Range(0f, 1f) < chanceToAllowDoubles)
                {
                    allowDouble = true;
                }
                if (Random.Range(0f, 1f) < chanceToAllowSteam)
                {
                    useCheckPoint = true;
                    allowSteam = true;
                }
                if (!useCheckPoint && Random.Range(0f, 1f) < chanceToAllowButton)
                {
                    useButton = true;
                }
                if (Random.Range(0f, 1f) < chanceToAllowTeleport)
                {
                    usePortal = true;
                }
                startGenerating();
            }
        }
    }

    /// <summary>
    /// Formats a duration. For 3725 s it writes "1h ", leaving 125 s, then "2m ", leaving 5 s;
    /// seconds are added only when no hour part was written, so the result is "1h 2m ". For 125 s
    /// the result is "2m 5s".
    /// </summary>
    private string getTimeLeftText(float seconds)
    {
        string returner = string.Empty;
        bool smallerThanMinute = true;
        if (seconds / 3600f > 1)
        {
            returner += Mathf.FloorToInt(seconds / 3600) + "h ";
            seconds -= Mathf.FloorToInt(seconds / 3600) * 3600;
            smallerThanMinute = false;
        }
        if (seconds / 60 > 1)
        {
            returner += Mathf.FloorToInt(seconds / 60) + "m ";
            seconds -= Mathf.FloorToInt(seconds / 60) * 60;
        }
        if (smallerThanMinute)
        {
            returner += Mathf.RoundToInt(seconds) + "s";
        }
        return returner;
    }
    /// <summary>
    /// Draws the four sides of the area as editor debug lines. The corners are at ±width/2 and
    /// ±height/2 around this object's position, raised by offsetY.
    /// </summary>
    private void drawOutLines()
    {
        Debug.DrawLine(transform.position + Vector3.right * (-width / 2) + Vector3.up * (height / 2) + Vector3.up * offsetY, transform.position + Vector3.right * (width / 2) + Vector3.up * (height / 2) + Vector3.up * offsetY);
        Debug.DrawLine(transform.position + Vector3.right * (width / 2) + Vector3.up * (height / 2) + Vector3.up * offsetY, transform.position + Vector3.right * (width / 2) + Vector3.up * (-height / 2) + Vector3.up * offsetY);
        Debug.DrawLine(transform.position + Vector3.right * (width / 2) + Vector3.up * (-height / 2) + Vector3.up * offsetY, transform.position + Vector3.right * (-width / 2) + Vector3.up * (-height / 2) + Vector3.up * offsetY);
        Debug.DrawLine(transform.position + Vector3.right * (-width / 2) + Vector3.up * (-height / 2) + Vector3.up * offsetY, transform.position + Vector3.right * (-width / 2) + Vector3.up * (height / 2) + Vector3.up * offsetY);
    }

    /// <summary>
    /// Draws lastRouteAdvance as a red polyline. The list needs at least one point once it is set.
    /// </summary>
    private void drawAdvanceLine()
    {
        if (dummyRoutes.Count == 0 || lastRouteAdvance == null)
        {
            return;
        }
        Vector3 lastPos = lastRouteAdvance[0];
        for (int i = 1; i < lastRouteAdvance.Count; i++)
        {
            Debug.DrawLine(lastPos, lastRouteAdvance[i], Color.red);
            lastPos = lastRouteAdvance[i];
        }
    }

    /// <summary>
    /// Refuses to run while routes exist, meaning a search is already going; resetGenerator clears
    /// them. currentIterations starts at testIterations, so the first dummyDeath goes straight to
    /// batch judging, and with no boosters yet it places the first one on the first route.
    /// </summary>
    public void startGenerating()
    {
        if (dummyRoutes.Count > 0)
        {

            return;
        }
        if (!isPlaying)
        {
            return;
        }

        checkPointRoute = -1;
        currentIterations = testIterations;
        resetWhenPossible = false;
        resetDummyRoute();
        // Special parts are loaded before the filler, so they are placed while the area is still
        // mostly empty.
        if (useButton)
        {
            loadPart(1);
        }
        if (usePortal)
        {
            loadPart(2);
        }
        if (allowSteam)
        {
            loadPart(3);
        }

        // Twenty random parts, each of which may be rejected, followed by single parts until
        // minimunAmountOfStuff objects are placed.
        loadX(20);
        while (transform.childCount - 5 < minimunAmountOfStuff)
        {
            loadX(1);
        }

        // Tries up to 20 random spots. The first one clear at radius 1.6 becomes a checkpoint:
        // 1.36 units from parts, 1.904 from the goal or spawn, 2.312 from boosters. If no spot is
        // clear, useCheckPoint stays false.
        if (useCheckPoint)
        {
            int tries = 20;
            useCheckPoint = false;
            for (int i = 0; i < tries; i++)
            {
                Vector3 theCheckPoint = getPossiblePosition(0) + transform.position;
                if (singularOverLapCheck(theCheckPoint, 1.6f))
                {
                    theCheckPoint = getPossiblePosition(0) + transform.position;
                }
                else
                {
                    useCheckPoint = true;
                    checkPoints.Add(theCheckPoint);
                    indexSnackCheckPoint = checkPoints.Count - 1;
                    break;
                }
            }
        }
        // The goal target sits 0.52 × 1.18 ≈ 0.61 units along the goal's up axis. It is added
        // last, which canEnterGoal relies on.
        checkPoints.Add(goal.transform.position - goal.transform.up * -0.52f * 1.18f);

        Debug.Log("checkpoints: " + checkPoints.Count);
        // Invoke counts scaled time, so multiplying by timeScale keeps the delay near 0.3 real
        // seconds.
        Invoke("spawnTestRat", 0.3f * Time.timeScale);
    }

    /// <summary>
    /// A forced type is loaded first. Then flags whose part did not get placed are cleared: the
    /// portal when type 2 left no output portal, and steam whenever no steam part has been placed
    /// yet. Each of the amount parts gets a fresh target from getNewTarget before loadPart reads
    /// it.
    /// </summary>
    public void loadX(int amount, int type = 0)
    {
        string[] contents = File.ReadAllLines(partsFile);
        int length = contents.Length;
        if (type > 0)
        {
            loadPart(type);
        }
        if (type == 2 && outPutPortal == null)
        {
            usePortal = false;
        }
        if (allowSteam && !usedSteam)
        {
            allowSteam = false;
        }
        for (int i = 0; i < amount; i++)
        {
            getNewTarget(length, contents);
            loadPart();
        }
    }

    /// <summary>
    /// Same as ten iterations of loadX's loop, without the flag checks.
    /// </summary>
    public void loadTen()
    {
        string[] contents = File.ReadAllLines(partsFile);
        int length = contents.Length;
        for (int i = 0; i < 10; i++)
        {
            getNewTarget(length, contents);
            loadPart();
        }
    }

    /// <summary>
    /// Starting at -1 makes Update clear any existing stage within the first second. The first
    /// generated stage starts once the timer passes 0.
    /// </summary>
    public void startEndless()
    {
        endless = true;
        endlessTime = -1;
    }


    /// <summary>
    /// Removes every placed part and snack but keeps the five fixed children. Children are
    /// collected first and destroyed afterwards.
    /// </summary>
    public void clearStage()
    {
        List<Transform> childsToDestroy = new List<Transform>();
        for (int i = 5; i < transform.childCount; i++)
        {
            childsToDestroy.Add(transform.GetChild(i));
        }
        foreach (Transform item in childsToDestroy)
        {
            Destroy(item.gameObject);
        }

        childsToDestroy = new List<Transform>();
        for (int i = 0; i < snackParent.childCount; i++)
        {
            childsToDestroy.Add(snackParent.transform.GetChild(i));
        }
        foreach (Transform item in childsToDestroy)
        {
            Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Clears only the per-batch trial state. Boosters, checkpoints and placed parts stay.
    /// </summary>
    void resetDummyRoute()
    {
        testRots = new List<float>();
        dummyRoutes = new List<List<Vector3>>();
        boosterTypesUsed = new List<int>();
        currentRouteIndex = -1;
    }

    /// <summary>
    /// Clears every per-stage list, boosters and checkpoints included. The booster objects
    /// themselves are destroyed separately in resetGenerator.
    /// </summary>
    void resetLists()
    {
        collidedMetals = new List<GameObject>();
        dummyRoutes = new List<List<Vector3>>();
        testRots = new List<float>();
        boosters = new List<GameObject>();
        usedSets = new List<int>();
        nonDeleteable = new List<GameObject>();
        boosterTypesUsed = new List<int>();
        checkPoints = new List<Vector3>();
        usedStructures = new List<int>();
        usedSets = new List<int>();
    }

    /// <summary>
    /// In endless mode the goal and spawn move to a new random local height in [-2, 4) before the
    /// stage is cleared.
    /// </summary>
    public void resetGenerator()
    {
        if (endless)
        {
            Debug.Log("Reseted endless");
            Vector3 goalPos = goal.transform.localPosition;
            goalPos.y = Random.Range(-2f, 4f);
            goal.transform.localPosition = goalPos;

            Vector3 spawnPos = spawn.transform.localPosition;
            spawnPos.y = Random.Range(-2f, 4f);
            spawn.transform.localPosition = spawnPos;
        }
        resetDummyRoute();
        Destroy(currentTestRat);
        lastClosestDistance = float.MaxValue;
        resetLists();
        button = null;
        useButton = false;
        allowDouble = false;
        useCheckPoint = false;
        allowSteam = false;
        usedSteam = false;
        usePortal = false;
        objects = 0;
        dummiesInGoal = 0;
        indexCheckPoint = 0;
        clearStage();
        // Destroys the booster objects on the tray, whose list resetLists has just emptied.
        for (int i = 0; i < tray.transform.childCount; i++)
        {
            Destroy(tray.transform.GetChild(i).gameObject);
        }
        if (goalTrail != null)
        {
            Destroy(goalTrail);
        }
    }

    /// <summary>
    /// Moves each booster by up to ±amount on both axes. With 0.027, a layout that only works at
    /// its exact positions fails the re-run.
    /// </summary>
    void miniShuffleBoosters(float amount)
    {
        for (int i = 0; i < boosters.Count; i++)
        {
            boosters[i].transform.position += Vector3.right * Random.Range(-amount, amount) + Vector3.up * Random.Range(-amount, amount);
        }
    }

    /// <summary>
    /// In endless mode the first arrival only starts a verification run. Fewer than two boosters
    /// fails the stage outright; otherwise the boosters are jittered and a new dummy is spawned.
    /// The second arrival, or any arrival outside endless mode, goes on to the wall-bounce check
    /// and the snack setup.
    /// </summary>
    public void dummyInGoal()
    {
        dummiesInGoal++;
        if (endless && dummiesInGoal < 2)
        {
            if (boosters.Count < 2)
            {
                failedTimes.Add(endlessTime);
                endlessTime = -1;
                resetGenerator();
                return;
            }
            // If none of the boosters is a portal booster (type 3), the placed output portal
            // object is removed.
            bool usedPortal = false;
            for (int i = 0; i < boosters.Count; i++)
            {
                if (boosters[i].GetComponent<Booster>().boosterType == 3)
                {
                    usedPortal = true;
                }
            }
            if (!usedPortal && outPutPortal != null)
            {
                outPutPortal.SetParent(null);
                Destroy(outPutPortal.gameObject);
            }

            Destroy(currentTestRat);

            miniShuffleBoosters(0.027f);
            testRun = true;
            spawnTestRat();
            return;
        }
        // A run with fewer than 3 wall bounces counts as a failure and resets the stage.
        testRun = false;
        if (currentTestRat.GetComponent<GeneratorDummie>().wallBounces < 3)
        {
            
            failedTimes.Add(endlessTime);
            endlessTime = -1;
            resetGenerator();
            return;
        }
        // Stops the simulation for this frame; Update sets Time.timeScale again on the next frame.
        Time.timeScale = 0f;

        goalTrail = currentTestRat.transform.Find("Trail").gameObject;

        // GetPositions returns how many points it copied into the 10000-slot buffer. That count
        // sizes the exact array, which the second call then fills.
        lastRouteAdvance = new List<Vector3>();
        Vector3[] positions = new Vector3[goalTrail.GetComponent<TrailRenderer>().GetPositions(new Vector3[10000])];
        goalTrail.GetComponent<TrailRenderer>().GetPositions(positions);
        for (int i = 0; i < positions.Length; i++)
        {
            lastRouteAdvance.Add(positions[i]);
        }

        spawnSnacks();

        // The trail is detached so it outlives the dummy and stays visible. resetGenerator
        // destroys it.
        goalTrail.transform.SetParent(null);
        Destroy(currentTestRat);

        if (endless)
        {

            // After saving, the timer is set to -2, which leaves about one real second before
            // Update clears the stage.
            solvedTimes.Add(endlessTime);

            GetComponent<StageSaveLoader>().saveLevel();
            endlessTime = -2f;
        }
    }

    /// <summary>
    /// Removes the later of two consecutive boosters when they are closer than 2.6 units and within
    /// 19 degrees of each other in z angle. The extra i++ steps past that pair, and Debug.Break
    /// pauses the editor when it happens.
    /// </summary>
    void deleteChainedBoosters()
    {
        for (int i = 0; i < boosters.Count - 1; i++)
        {
            if (Vector3.Distance(boosters[i].transform.position, boosters[i + 1].transform.position) < 2.6f)
            {
                if (Mathf.Abs(boosters[i].transform.eulerAngles.z - boosters[i + 1].transform.eulerAngles.z) < 19f)
                {
                    GameObject destroy = boosters[i + 1];
                    boosters.RemoveAt(i + 1);
                    destroy.transform.SetParent(null);
                    Destroy(destroy);
                    i++;
                    Debug.Break();
                }
            }
        }
    }

    /// <summary>
    /// Same search as in startGenerating, but it overwrites the current checkpoint. If all 20 tries
    /// overlap, the checkpoint keeps its old place and useCheckPoint ends false.
    /// </summary>
    public void rePositionCheckPoint()
    {
        int tries = 20;
        useCheckPoint = false;
        for (int i = 0; i < tries; i++)
        {
            Vector3 theCheckPoint = getPossiblePosition(0) + transform.position;
            if (singularOverLapCheck(theCheckPoint, 1.6f))
            {
                theCheckPoint = getPossiblePosition(0) + transform.position;
            }
            else
            {
                useCheckPoint = true;
                checkPoints[indexCheckPoint] = theCheckPoint;
                break;
            }
        }
    }

    /// <summary>
    /// Lays three rings of three snacks along the goal route; the first ring moves onto the free
    /// checkpoint when there is one. Each chosen point is remembered, so later rings stay at least
    /// 2 units from earlier ones. Even the checkpoint ring first needs a valid route point. Returns
    /// false as soon as no point qualifies, leaving the rings already made.
    /// </summary>
    bool spawnSnacks()
    {
        float randRot;
        List<Vector3> extraUsedPositions = new List<Vector3>();
        for (int i = 0; i < 3; i++)
        {
            int newIndex = getPosForSnacks(lastRouteAdvance, extraUsedPositions);
            bool onCheckPoint = false;
            if (newIndex == -1)
            {
                return false;
            }
            Vector3 position = lastRouteAdvance[newIndex];
            if (i == 0)
            {
                if (useCheckPoint)
                {
                    position = checkPoints[indexSnackCheckPoint];
                    onCheckPoint = true;
                }
            }
            extraUsedPositions.Add(position);
            randRot = Random.Range(0, 360);
            // Each snack starts 0.3 units above the point and is swung around it in 120-degree
            // steps from a random start. Its rotation is then zeroed, so only its position turns.
            for (int j = 0; j < 3; j++)
            {
                GameObject sandwich = GameObject.Instantiate(snackPrefab, snackParent);
                sandwich.transform.position = position + Vector3.up * 0.3f;
                sandwich.transform.RotateAround(position, Vector3.forward, randRot + j * 120);
                sandwich.transform.localEulerAngles = Vector3.zero;
            }
        }
        return true;
    }

    /// <summary>
    /// Fallback layout used when the search gives up outside endless mode: one snack ring at the
    /// snack holder, and one plain booster 2.5 units right of the tray origin at a random angle.
    /// </summary>
    void spawnDefaultSnacksAndBooster()
    {
        float randRot = Random.Range(0, 360);
        for (int j = 0; j < 3; j++)
        {
            GameObject sandwich = GameObject.Instantiate(snackPrefab, snackParent);
            sandwich.transform.localPosition = Vector3.up * 0.3f;
            sandwich.transform.RotateAround(sandwich.transform.position - Vector3.up * 0.3f, Vector3.forward, randRot + j * 120);
            sandwich.transform.localEulerAngles = Vector3.zero;
        }
        //spawn new booster1-----------------------------------------------------
        GameObject newBooster = GameObject.Instantiate(boosterPrefab, tray.transform);
        boosters.Add(newBooster);
        newBooster.transform.localPosition = Vector3.right * 2.5f;
        newBooster.transform.localEulerAngles = Vector3.forward * Random.Range(0, 360);
    }

    /// <summary>
    /// Skips the first 18% of the route and its last two points; for 100 points it scans indices 18
    /// to 97. From points that overlap nothing and are at least 2 units from earlier rings, it
    /// picks the one farthest from its nearest placed part. A best distance of 0 means nothing
    /// qualified, and -1 is returned.
    /// </summary>
    int getPosForSnacks(List<Vector3> route, List<Vector3> extra)
    {
        float bestDistance = 0f;
        int newIndex = -1;
        float checkDistance = 2f;
        bool extraFailed = false;
        for (int i = Mathf.RoundToInt(route.Count * .18f); i < route.Count - 2; i++)
        {
            float measuredDistance = getDistanceToClosest(route[i]);
            extraFailed = false;
            foreach (var item in extra)
            {
                if (Vector3.Distance(item, route[i]) < checkDistance)
                {
                    extraFailed = true;
                }
            }
            if (!extraFailed && !singularOverLapCheck(route[i]) && measuredDistance > bestDistance)
            {
                bestDistance = measuredDistance;
                newIndex = i;
            }
        }
        if (bestDistance > 0)
        {
            return newIndex;
        }
        return -1;
    }

    /// <summary>
    /// Nearest distance to placed parts only (children from index 5). Returns MaxValue when no part
    /// is placed.
    /// </summary>
    float getDistanceToClosest(Vector3 pos)
    {
        float distance = float.MaxValue;
        int activeIndex = -1;
        for (int i = 5; i < transform.childCount; i++)
        {
            Transform item = transform.GetChild(i);
            if (Vector3.Distance(pos, item.position) < distance)
            {
                activeIndex = i;
                distance = Vector3.Distance(pos, item.position);
            }
        }
        return distance;
    }

    /// <summary>
    /// Destroys every booster object on the tray. The boosters list itself is not changed here.
    /// </summary>
    private void deleteBoosters()
    {
        for (int i = 0; i < tray.transform.childCount; i++)
        {
            Destroy(tray.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Judges each finished trial. Within a batch it adjusts the newest booster for the next trial.
    /// At the end of a batch it either accepts the newest booster and adds a new one, or abandons
    /// it and places a replacement. Every path that continues records the newest booster's angle
    /// for the next route and spawns the next dummy.
    /// </summary>
    public void dummyDeath()
    {
        currentIterations++;
        // More than five boosters ends the search: the fallback layout outside endless mode, a
        // hard reset inside it.
        if (boosters.Count > 5)
        {

            if (!endless)
            {
                Destroy(currentTestRat);
                deleteBoosters();
                spawnDefaultSnacksAndBooster();
            }
            else
            {
                Debug.Log("Hard reset, too many boosters");
                failedTimes.Add(endlessTime);
                endlessTime = -1;
                resetGenerator();
            }
            return;
        }

        // A dummy dying after another has already reached the goal means the jittered re-run
        // failed.
        if (dummiesInGoal > 0 && endless)
        {

            failedTimes.Add(endlessTime);
            endlessTime = -1f;
            testRun = false;
            resetGenerator();
            Debug.Log("Hard reset, did not survive tests");
            return;
        }

        GeneratorDummie dummieComp = currentTestRat.GetComponent<GeneratorDummie>();
        bool lastBoosterUsed = checkIfLastBoosterWasUsed(dummieComp);
        bool boosterOrderChanged = checkIfBoosterOrderChanged(dummieComp);

        if (currentIterations > testIterations)
        {
            if (boosters.Count > 0)
            {
                // Picks the route whose closest point is nearest the current checkpoint. If a
                // checkpoint was hit during the batch, the route that hit it wins outright.
                int bestRoute = getBestRoute();
                bool forcedCheckPass = false;
                if (checkPointRoute >= 0)
                {
                    bestRoute = checkPointRoute;
                    checkPointRoute = -1;
                    forcedCheckPass = true;
                }


                // Accepted when forced, or when the route touched the checkpoint or got 0.8 units
                // closer than the best so far, the newest booster was touched, and the route has
                // more than minimunRouteLength points. checkIfAdvance also lowers
                // lastClosestDistance when it returns true.
                if ((forcedCheckPass || (checkIfAdvance(dummyRoutes[bestRoute], dummieComp.hasHitCP) && checkIfLastBoosterWasUsed(dummieComp) && dummyRoutes[bestRoute].Count > minimunRouteLength)))
                {
                    abandonTimes = 0;
                    currentIterations = 0;
                    boosterTypesUsed.Add(boosters[boosters.Count - 1].GetComponent<Booster>().boosterType);
                    Debug.Log("<color=green>Advanced, spawn new</color>");
                    //spawn new booster
                    boosters[boosters.Count - 1].transform.eulerAngles = Vector3.forward * testRots[bestRoute];
                    swapNewestBooster(boosterTypesUsed[bestRoute]);
                    // Once a portal booster is accepted, usePortal is cleared, so later trials no
                    // longer roll portals.
                    if (boosterTypesUsed[bestRoute] == 3)
                    {
                        usePortal = false;
                    }
                    // The next booster needs a free spot on the winning route. Without one, the
                    // search falls back or resets.
                    if (!setBestPosForBooster(dummyRoutes[bestRoute]))
                    {
                        Debug.Log("couldnt find new position for booster1");
                        if (!endless)
                        {
                            Destroy(currentTestRat);
                            deleteBoosters();
                            spawnDefaultSnacksAndBooster();
                        }
                        else
                        {
                            failedTimes.Add(endlessTime);
                            endlessTime = -1f;
                            resetGenerator();
                        }
                        return;
                    }
                    nextBoosterPrefab = boosterPrefab;
                    spawnBooster();
                    // lastRouteAdvance becomes the route nearest the checkpoint, and its closest
                    // distance becomes the new benchmark.
                    lastRouteAdvance = dummyRoutes[getBestRoute()];
                    lastClosestDistance = getClosestDistOnRoute(lastRouteAdvance);
                }
                else
                {
                    //remove newest booster and spawn new one
                    GameObject newestBooster = boosters[boosters.Count - 1];
                    // Abandon: the newest booster is dropped and a new one is placed on the last
                    // accepted route. abandonTimes widens its random aim each time.
                    boosters.Remove(newestBooster);
                    newestBooster.transform.SetParent(null);
                    Destroy(newestBooster);

                    Debug.Log("Abandon, no advance");
                    currentIterations = 0;
                    resetDummyRoute();

                    //spawn new booster
                    if (setBestPosForBooster(lastRouteAdvance))
                    {
                        spawnBooster(abandonTimes);
                        if (abandonTimes == 0)
                        {
                            currentIterations = 0;
                        }
                        abandonTimes++;
                    }
                    else
                    {
                        Debug.Log("couldnt find new position for booster2");
                        if (!endless)
                        {
                            Destroy(currentTestRat);
                            deleteBoosters();
                            spawnDefaultSnacksAndBooster();
                        }
                        else
                        {
                            failedTimes.Add(endlessTime);
                            endlessTime = -1f;
                            resetGenerator();
                        }
                        return;
                    }

                }
                // Clears the forced route so the next batch is judged normally.
                if (checkPointRoute >= 0)
                {
                    checkPointRoute = -1;
                }
            }
            else
            {
                // First booster of a stage: placed on the first dummy's route, which ran with no
                // boosters, and aimed with no extra spread.
                currentIterations = 0;
                setBestPosForBooster(dummyRoutes[0]);

                nextBoosterPrefab = boosterPrefab;

                //spawn very first booster
                spawnBooster();
                lastRouteAdvance = dummyRoutes[0];
                lastClosestDistance = getClosestDistOnRoute(lastRouteAdvance);
            }

            resetDummyRoute();
        }
        else
        {
            // The newest booster was touched and the earlier ones were hit in order. It is rebuilt
            // as a plain booster, possibly turned into a double or a portal; the portal needs
            // another booster already placed, and both rolls need at least two trials. It is then
            // re-aimed with currentIterations as the spread, and a Slerp with t = 1 returns the
            // target rotation itself.
            if (lastBoosterUsed && !boosterOrderChanged)
            {
                int boosterType = boosters[boosters.Count - 1].GetComponent<Booster>().boosterType;
                boosterTypesUsed.Add(boosterType);
                swapNewestBooster(1);
                if (allowDouble && Random.Range(0f, 1f) < chanceToDouble && currentIterations > 1)
                {
                    swapNewestBooster(2);
                }
                if (boosters.Count > 1 && usePortal && Random.Range(0f, 1f) < chanceToTeleport && currentIterations > 1)
                {
                    swapNewestBooster(3);
                }

                boosters[boosters.Count - 1].transform.rotation = Quaternion.Slerp(boosters[boosters.Count - 1].transform.rotation, getBoosterAngle(boosters[boosters.Count - 1].transform.position, currentIterations), 1f);
            }
            else
            {
                for (int i = 0; i < dummieComp.visitedBoosters.Count; i++)
                {
                    Debug.Log(boosterOrderChanged + "  " + lastBoosterUsed + "  " + boosters[i].transform.position + "   " + dummieComp.visitedBoosters[i].transform.position);
                }
                // When the newest booster was simply missed, the replacement is placed on this
                // dummy's route, where the dummy actually went.
                if (!lastBoosterUsed && !boosterOrderChanged)
                {
                    lastRouteAdvance = dummyRoutes[currentRouteIndex];
                }

                //remove newest booster and spawn new one
                GameObject newestBooster = boosters[boosters.Count - 1];
                boosters.Remove(newestBooster);
                newestBooster.transform.SetParent(null);
                Destroy(newestBooster);

                Debug.Log("<color=blue>Abandon, last booster not used or booster order was changed</color>");

                currentIterations = 0;
                resetDummyRoute();

                //spawn new booster
                nextBoosterPrefab = boosterPrefab;
                if (setBestPosForBooster(lastRouteAdvance))
                {
                    spawnBooster(abandonTimes);
                    if (abandonTimes == 0)
                    {
                        currentIterations = 0;
                    }
                    abandonTimes++;
                }
                else
                {
                    Debug.Log("<color=orange>couldnt find new position for booster</color>");
                    if (!endless)
                    {
                        Destroy(currentTestRat);
                        deleteBoosters();
                        spawnDefaultSnacksAndBooster();
                    }
                    else
                    {
                        Debug.Log("confirm");
                        failedTimes.Add(endlessTime);
                        endlessTime = -1;
                        resetGenerator();
                    }
                    return;
                }
                
            }
        }

        // testRots gets one entry per spawned dummy, so testRots[i] is the newest booster's angle
        // while route i is recorded.
        testRots.Add(boosters[boosters.Count - 1].transform.eulerAngles.z);
        Destroy(currentTestRat);
        // Endless watchdog: the stuck timer restarts whenever the booster count changes. A stage
        // fails after 45 real seconds overall or 15 seconds without a change.
        if (endless)
        {
            if (boosterCountLastTime != boosters.Count)
            {
                endlessStuckTime = 0;
            }
            boosterCountLastTime = boosters.Count;
            if (endlessTime > 45 || endlessStuckTime > 15)
            {
                Debug.Log("Time ran out");
                failedTimes.Add(endlessTime);
                endlessTime = -1;
                resetGenerator();
                return;
            }
        }
        // Leaves the fallback layout in place and spawns no further dummy.
        if (resetWhenPossible)
        {

            Debug.Log("reset when possible");
            deleteBoosters();
            spawnDefaultSnacksAndBooster();
            return;
        }
        spawnTestRat();
    }

    /// <summary>
    /// With one booster or none, the order cannot change. Fewer visits than boosters counts as
    /// changed, as does any index-by-index mismatch in local position. The dummy's first visits
    /// must therefore follow the list order exactly.
    /// </summary>
    bool checkIfBoosterOrderChanged(GeneratorDummie dummie)
    {
        if (boosters.Count <= 1)
        {
            return false;
        }
        if (dummie.visitedBoosters.Count < boosters.Count)
        {
            return true;
        }
        for (int i = 0; i < boosters.Count; i++)
        {
            if (dummie.visitedBoosters[i].transform.localPosition != boosters[i].transform.localPosition)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Matches by world position: any visited entry placed exactly where the newest booster sits
    /// counts as a hit.
    /// </summary>
    bool checkIfLastBoosterWasUsed(GeneratorDummie dummie)
    {
        for (int i = 0; i < dummie.visitedBoosters.Count; i++)
        {
            if (boosters[boosters.Count - 1].transform.position == dummie.visitedBoosters[i].transform.position)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only when the current target is the last checkpoint, which after startGenerating is the
    /// goal.
    /// </summary>
    public bool canEnterGoal()
    {
        if (checkPoints.Count - 1 != indexCheckPoint)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Shortest distance from any point of the route to the current checkpoint. Returns MaxValue
    /// for an empty route.
    /// </summary>
    float getClosestDistOnRoute(List<Vector3> route)
    {
        float distance = float.MaxValue;
        for (int i = 0; i < route.Count; i++)
        {
            float actualDistance = Vector3.Distance(checkPoints[indexCheckPoint], route[i]);
            if (actualDistance < distance)
            {
                distance = actualDistance;
            }
        }
        return distance;
    }

    /// <summary>
    /// A touched checkpoint always counts as progress. Otherwise the first point more than 0.8
    /// units closer than the record counts, and its distance becomes the new record. Example:
    /// record 5.0, a point at 4.1 is below 4.2, so it returns true and the record becomes 4.1.
    /// </summary>
    bool checkIfAdvance(List<Vector3> route, bool dummyTouchedCp)
    {
        if (dummyTouchedCp)
        {
            return true;
        }
        for (int i = 0; i < route.Count; i++)
        {
            if (Vector3.Distance(route[i], checkPoints[indexCheckPoint]) < lastClosestDistance - .8f)
            {
                lastClosestDistance = Vector3.Distance(route[i], checkPoints[indexCheckPoint]);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Ignored while the current target equals the button object's own position. The index then
    /// moves to the next target. Setting currentIterations makes the next dummyDeath end the batch,
    /// this route is marked to be accepted, and its point list is replaced with an empty one.
    /// </summary>
    public void checkPointReached()
    {
        if (button != null && checkPoints[indexCheckPoint] == button.transform.position)
        {
            return;
        }

        // On a steam stage the valve appears at the first checkpoint when that checkpoint is
        // reached.
        if (indexCheckPoint == 0 && allowSteam)
        {
            GameObject createdValve = Instantiate(valvePrefab, transform);
            createdValve.transform.position = checkPoints[0];
        }

        // The target changed, so the distance record restarts from MaxValue.
        indexCheckPoint++;
        currentIterations = testIterations;
        checkPointRoute = currentRouteIndex;
        dummyRoutes[currentRouteIndex] = new List<Vector3>();
        lastClosestDistance = float.MaxValue;
    }

    /// <summary>
    /// Counts tracked objects sitting exactly at pos. When more than four are there, all of them
    /// are removed from the list and destroyed.
    /// </summary>
    public void checkIfMetalDelete(Vector3 pos)
    {
        int amount = 0;
        List<GameObject> dst = new List<GameObject>();
        List<int> dst2 = new List<int>();
        for (int i = 0; i < collidedMetals.Count; i++)
        {
            if (collidedMetals[i].transform.position == pos)
            {
                amount++;
                dst2.Add(i);
                dst.Add(collidedMetals[i]);
            }
        }
        if (amount > 4)
        {
            for (int i = 0; i < dst.Count; i++)
            {
                collidedMetals.Remove(dst[i]);
                Destroy(dst[i]);
            }
        }
    }

    /// <summary>
    /// Up to three rounds of three random samples from index 2 to the end; Random.Range's int upper
    /// bound is exclusive. The first round with any free sample returns true, with testPos set to
    /// the free sample nearest the current checkpoint. Routes with fewer than three points return
    /// false.
    /// </summary>
    bool setBestPosForBooster(List<Vector3> route)
    {
        int index = 0;
        float minOffset = float.MaxValue;
        if (route.Count < 3)
        {
            return false;
        }
        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 3; i++)
            {
                int newIndex = Random.Range(2, route.Count);
                float newDist = Vector3.Distance(route[newIndex], checkPoints[indexCheckPoint]);
                if (!singularOverLapCheck(route[newIndex]) && newDist < minOffset)
                {
                    minOffset = newDist;
                    index = newIndex;
                    testPos = route[index];
                }
            }
            if (minOffset < float.MaxValue)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the index of the route whose closest point lies nearest the current checkpoint, or 0
    /// when there are no routes or points.
    /// </summary>
    int getBestRoute()
    {
        int index = 0;
        float minOffset = float.MaxValue;
        for (int i = 0; i < dummyRoutes.Count; i++)
        {
            foreach (var item in dummyRoutes[i])
            {
                if (Vector3.Distance(item, checkPoints[indexCheckPoint]) < minOffset)
                {
                    minOffset = Vector3.Distance(item, checkPoints[indexCheckPoint]);
                    index = i;
                }
            }
        }
        return index;
    }

    /// <summary>
    /// Moves the placement onto the given route and restores the newest booster's recorded angle.
    /// With no routes it sets resetWhenPossible and returns false.
    /// </summary>
    bool calcBestRotation(int bestRoute)
    {
        setBestPosForBooster(dummyRoutes[bestRoute]);

        if (dummyRoutes.Count == 0)
        {
            resetWhenPossible = true;
            return false;
        }
        boosters[boosters.Count - 1].transform.eulerAngles = Vector3.forward * testRots[bestRoute];
        return true;
    }

    /// <summary>
    /// Replaces the newest booster with a new one at the same position and angle, keeping it last
    /// in the list: 1 is plain, 2 double, 3 portal. SetParent(null) takes the old one off the tray
    /// at once, because Destroy only takes effect at the end of the frame.
    /// </summary>
    void swapNewestBooster(int type)
    {
        GameObject newestBooster = boosters[boosters.Count - 1];
        Vector3 pos = newestBooster.transform.position;
        Vector3 angle = newestBooster.transform.eulerAngles;
        boosters.Remove(newestBooster);
        newestBooster.transform.SetParent(null);
        Destroy(newestBooster);
        GameObject newBooster = null;
        if (type == 1)
        {
            newBooster = GameObject.Instantiate(boosterPrefab, tray.transform);
        }
        else if (type == 2)
        {
            newBooster = GameObject.Instantiate(doubleBoosterPrefab, tray.transform);
        }
        else if (type == 3)
        {
            newBooster = GameObject.Instantiate(portalPrefab, tray.transform);
        }
        boosters.Add(newBooster);
        newBooster.transform.position = pos;
        newBooster.transform.eulerAngles = angle;
    }

    /// <summary>
    /// Places a booster of nextBoosterPrefab at testPos, aimed by getBoosterAngle with the given
    /// spread.
    /// </summary>
    void spawnBooster(int variance = 0)
    {
        GameObject newBooster = GameObject.Instantiate(nextBoosterPrefab, tray.transform);
        boosters.Add(newBooster);
        // Boosters aimed at an intermediate checkpoint rather than the goal are listed as
        // nonDeleteable.
        if (checkPoints.Count - 1 != indexCheckPoint)
        {
            nonDeleteable.Add(newBooster);
        }

        newBooster.transform.position = testPos;
        newBooster.transform.rotation = Quaternion.Slerp(transform.rotation, getBoosterAngle(testPos, variance), 1f);
    }

    /// <summary>
    /// Aims the booster's up axis at the current checkpoint. atan2 gives the direction, and
    /// subtracting 90 turns the up vector onto it; a bend of dx^1.5 + 2dx toward the horizontal gap
    /// dx is added, plus a random spread of ±60° per variance step. Example: checkpoint 4 units to
    /// the right gives 0 - 90 + 8 + 8 = -74, so the booster points 16 degrees above the right,
    /// before spread.
    /// </summary>
    Quaternion getBoosterAngle(Vector3 pos, int variance)
    {
        if (Random.Range(0f, 1f) < .5f)
        {
        }
        // Spread is capped at 3 steps, ±180 degrees, which is any direction.
        if (variance > 3)
        {
            variance = 3;
        }
        Quaternion rot;
        Vector3 cp = checkPoints[indexCheckPoint];
        Vector3 dist = cp - pos;
        // Beyond 5 units, 80% of calls use the full spread whatever variance was passed.
        if (Random.Range(0f, 1f) < .8f && dist.magnitude > 5f)
        {
            variance = 3;
        }
        // The two branches keep Pow's base non-negative; on the left side both bend terms turn the
        // angle the other way.
        float copiedAtan = Mathf.Atan2(dist.y, dist.x) * Mathf.Rad2Deg;
        float varI = variance * 60f;
        if (cp.x - pos.x > 0)
        {
            rot = Quaternion.AngleAxis(copiedAtan + (-90 + Mathf.Pow(cp.x - pos.x, 1.5f) + (cp.x - pos.x) * 2 + Random.Range(-varI, varI)), Vector3.forward);
        }
        else
        {
            rot = Quaternion.AngleAxis(copiedAtan + (-90 - Mathf.Pow(pos.x - cp.x, 1.5f) + (cp.x - pos.x) * 2 + Random.Range(-varI, varI)), Vector3.forward);
        }
        return rot;
    }

    /// <summary>
    /// Drops a dummy 0.52 units below the spawn along its axis, moving at 1.05 × the global spawn
    /// speed, and gives it a back reference. It also opens a new route list, so currentRouteIndex
    /// then points at that list.
    /// </summary>
    void spawnTestRat()
    {
        currentTestRat = GameObject.Instantiate(testRatPrefab, spawn.transform.position + spawn.transform.up * -0.52f, new Quaternion(0, 0, 0, 0));
        currentTestRat.GetComponent<Rigidbody2D>().velocity = -spawn.transform.up * ValuesGlobal.spawnVelocity * 1.05f;
        currentTestRat.GetComponent<GeneratorDummie>().sg = this;
        dummyRoutes.Add(new List<Vector3>());
        currentRouteIndex++;
    }

    /// <summary>
    /// Returns the file line indices of parts that contain the special prefab in any object group:
    /// 10 for type 1 (button), 12 for type 2 (portal), 15 for type 3 (steam).
    /// </summary>
    List<int> getCertainTypeParts(int type)
    {
        List<int> parts = new List<int>();
        string[] contents = File.ReadAllLines(partsFile);
        int length = contents.Length;
        int matchType = -1;
        if (type == 1)
        {
            matchType = 10;
        }
        if (type == 2)
        {
            matchType = 12;
        }
        if (type == 3)
        {
            matchType = 15;
        }

        for (int i = 0; i < contents.Length; i++)
        {
            string[] tInfo = contents[i].Split(","[0]);
            for (int j = 3; j < tInfo.Length; j += 6)
            {
                if (int.Parse(tInfo[j]) == matchType)
                {
                    parts.Add(i);
                    break;
                }
            }
        }
        return parts;
    }

    /// <summary>
    /// Turns one record into objects. It builds them under a temporary holder, tries up to 10
    /// random positions for the whole group, then makes each object a direct child of this object
    /// and destroys the holder. A forced type picks a random part containing that special prefab;
    /// otherwise the part at target is accepted or swapped through the amountOfStuff roll.
    /// </summary>
    public void loadPart(int forceType = 0)
    {

        GameObject mp = new GameObject();
        string[] contents = File.ReadAllLines(partsFile);
        int length = contents.Length;


        if (contents.Length < target || target < 0)
        {
            Debug.Log("Out of Range");
            return;
        }
        float[] tInfo = new float[1];
        int trys = 0;
        if (forceType > 0)
        {
            List<int> specialIndex = getCertainTypeParts(forceType);
            int rand = Random.Range(0, specialIndex.Count);
            string[] sp = contents[specialIndex[rand]].Split(","[0]);
            tInfo = new float[sp.Length];
            for (int i = 0; i < sp.Length; i++)
            {
                tInfo[i] = float.Parse(sp[i], CultureInfo.InvariantCulture);
            }
        }
        else
        {

            // Each rejection by the floating preference adds one more try, so only the stuff roll
            // uses up the four tries. If the last try is spent without acceptance, no part is
            // placed.
            trys = 4;
            for (int i = 0; i < trys; i++)
            {
                string[] fTInfo = contents[target].Split(","[0]);
                float[] values = new float[fTInfo.Length];

                for (int j = 0; j < fTInfo.Length; j++)
                {
                    values[j] = float.Parse(fTInfo[j], CultureInfo.InvariantCulture);
                }
                int localObjects = Mathf.RoundToInt(fTInfo.Length / 6f);
                // Acceptance odds fall as objects grows toward amountOfStuff * 130, so fewer extra
                // parts are placed later. Below minimunAmountOfStuff parts every roll passes, so
                // startGenerating's filler loop can end.
                if (Random.Range(0f, 1f) * amountOfStuff * 130 > objects || transform.childCount - 5 < minimunAmountOfStuff)
                {
                    // A non-zero alignment means an edge part. With chance preferFloatingStuff it
                    // is swapped for a new draw.
                    if (Random.Range(0f, 1f) < preferFloatingStuff && values[0] != 0)
                    {
                        getNewTarget(length, contents);
                        trys++;
                    }
                    else
                    {
                        objects += localObjects;
                        tInfo = new float[fTInfo.Length];
                        for (int j = 0; j < fTInfo.Length; j++)
                        {
                            tInfo[j] = float.Parse(fTInfo[j], CultureInfo.InvariantCulture);
                        }
                        break;
                    }
                }
                else
                {
                    getNewTarget(length, contents);
                }
                if (i == trys - 1)
                {
                    Destroy(mp);
                    return;
                }
            }
        }
        mp.transform.position += Vector3.right * tInfo[1] + Vector3.up * tInfo[2];

        // Field 0 is the alignment passed to getPossiblePosition: 0 anywhere, 1 top, 2 right, 3
        // bottom, 4 left edge.
        int floating = Mathf.RoundToInt(tInfo[0]);
        for (int i = 3; i < tInfo.Length; i += 6)
        {
            // A prefab index beyond gt.prefabs stops reading the record.
            if (gt.prefabs.Length - 1 < tInfo[i])
            {
                return;
            }
            GameObject newObject = GameObject.Instantiate(gt.prefabs[Mathf.RoundToInt(tInfo[i])], mp.transform);
            newObject.transform.localPosition = Vector3.right * tInfo[i + 1] + Vector3.up * tInfo[i + 2];
            newObject.transform.eulerAngles = Vector3.forward * tInfo[i + 3];

            if (Mathf.RoundToInt(tInfo[i]) == 7)
            {
                newObject.GetComponent<Rigidbody2D>().isKinematic = true;
            }

            newObject.transform.localScale = Vector3.right * tInfo[i + 4] + Vector3.up * tInfo[i + 5] + Vector3.forward;
            if (Mathf.RoundToInt(tInfo[i]) == 1)
            {
                newObject.GetComponent<BoxCollider2D>().size *= 1.28f;
            }

            if (forceType == 1 && Mathf.RoundToInt(tInfo[i]) == 10)
            {
                button = newObject;
            }

            if (forceType == 2 && Mathf.RoundToInt(tInfo[i]) == 12)
            {
                outPutPortal = newObject.transform;
            }
            // Three empty markers at 1.2, 2.4 and 3.6 units along the steam part's up axis become
            // ordinary stage children. The distance-based overlap checks then treat that column as
            // occupied.
            if (forceType == 3 && Mathf.RoundToInt(tInfo[i]) == 15)
            {
                for (int j = 1; j < 4; j++)
                {
                    GameObject createdCp = new GameObject();
                    createdCp.transform.SetParent(mp.transform);
                    createdCp.transform.position = newObject.transform.position + newObject.transform.up * j * 1.2f;
                }
                usedSteam = true;
            }
        }

        // Reparenting keeps world positions; the holder then jumps to a random local spot for its
        // alignment.
        mp.transform.SetParent(transform, true);
        mp.transform.localPosition = getPossiblePosition(floating);
        trys = 10;
        for (int i = 0; i < trys; i++)
        {
            // A portal part is accepted only where its output sits about halfway between spawn and
            // goal. With spawn and goal 12 apart, its distance to the goal must lie between 4.4
            // and 7.6.
            if (forceType == 2)
            {
                float distance = Vector3.Distance(outPutPortal.position, goal.transform.position);
                float distance2 = Vector3.Distance(outPutPortal.position, spawn.transform.position);
                float distance3 = (Vector3.Distance(goal.transform.position, spawn.transform.position) / 2f);
                if (!overLapCheck(mp.transform) && Mathf.Abs(distance3 - distance) < 1.6f)
                {
                    Debug.Log(distance + "  " + distance3 + "  " + i);
                    break;
                }
                else
                {
                    mp.transform.localPosition = getPossiblePosition(floating);
                }
                
            }
            else if (overLapCheck(mp.transform))
            {
                // An overlapping group is moved to a new random spot and tested again.
                mp.transform.localPosition = getPossiblePosition(floating);
            }
            else
            {
                break;
            }
            // After 10 failed positions the whole part is dropped.
            if (i == trys - 1)
            {
                Destroy(mp);
                return;
            }
        }

        // Marks this line as used so getNewTarget does not draw it again in this stage.
        usedSets.Add(target);
        // A button part adds a checkpoint 0.5 units along the button's up axis. startGenerating
        // loads the button first, so this checkpoint comes before the free checkpoint and the
        // goal.
        if (forceType == 1)
        {
            getNewTarget(length, contents);
            checkPoints.Add(button.transform.position + 0.5f * button.transform.up);
        }

        // Children are collected before reparenting, because moving a child changes the holder's
        // child indices.
        List<Transform> childsToSend = new List<Transform>();
        for (int i = 0; i < mp.transform.childCount; i++)
        {
            childsToSend.Add(mp.transform.GetChild(i));
        }
        foreach (Transform item in childsToSend)
        {
            item.SetParent(transform, true);
        }
        Destroy(mp);
    }

    /// <summary>
    /// Draws up to 20 random lines and keeps the first one not yet used in this stage that contains
    /// no prefab 10, 12 or 15. Special parts therefore enter only through forced loads. After 20
    /// failures the last draw is kept.
    /// </summary>
    void getNewTarget(int amountOfStructures, string[] fileContents)
    {
        for (int k = 0; k < 20; k++)
        {
            bool failedSpecial = false;
            target = int.MaxValue;
            
                target = Random.Range(0, amountOfStructures);
            
            foreach (int i in usedSets)
            {
                if (i == target)
                {
                    failedSpecial = true;
                    break;
                }
            }
            string[] parts = fileContents[target].Split(","[0]);
            for (int i = 3; i < parts.Length; i += 6)
            {
                if (Mathf.RoundToInt(float.Parse(parts[i], CultureInfo.InvariantCulture)) == 10 || Mathf.RoundToInt(float.Parse(parts[i], CultureInfo.InvariantCulture)) == 12 || Mathf.RoundToInt(float.Parse(parts[i], CultureInfo.InvariantCulture)) == 15)
                {
                    failedSpecial = true;
                    break;
                }
            }
            if (!failedSpecial)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Local positions inside the area. 0 is anywhere. 1 is on the top edge at height/2 + offsetY.
    /// 2 and 4 are on the right and left edges, where negating through Vector3.down still gives
    /// heights from -height/2 + offsetY to height/2 + offsetY. 3 is on the bottom edge. Any other
    /// value gives the centre.
    /// </summary>
    public Vector3 getPossiblePosition(int align)
    {
        if (align == 0)
        {
            return Vector3.right * Random.Range(-width / 2, width / 2) + Vector3.up * Random.Range(-height / 2 + offsetY, height / 2 + offsetY);
        }
        else if (align == 1)
        {
            return Vector3.up * (height / 2 + offsetY) + Vector3.right * Random.Range(-width / 2, width / 2);
        }
        else if (align == 2)
        {
            return Vector3.right * (width / 2) + Vector3.down * Random.Range(-height / 2 - offsetY, height / 2 - offsetY);
        }
        else if (align == 3)
        {
            return Vector3.down * (height / 2 - offsetY) + Vector3.right * Random.Range(-width / 2, width / 2);
        }
        else if (align == 4)
        {
            return Vector3.left * (width / 2) + Vector3.down * Random.Range(-height / 2 - offsetY, height / 2 - offsetY);
        }
        return Vector3.zero;
    }

    /// <summary>
    /// True when a point is too close to anything: boosters within 1.445 × radius, placed objects
    /// within 0.85 × radius, the goal or spawn within 1.19 × radius. The outer sides, the snack
    /// holder and any object exactly at the point are skipped.
    /// </summary>
    public bool singularOverLapCheck(Vector3 invaderPos, float radius = 1f)
    {
        Transform snackParent = transform.Find("Snacks");
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform objectI = transform.GetChild(i);
            // The tray itself is not an obstacle; its child boosters are measured instead.
            if (objectI.name == "PlaceableTray")
            {
                
                for (int j = 0; j < objectI.childCount; j++)
                {
                    if (Vector3.Distance(objectI.GetChild(j).position, invaderPos) < 1.445f * radius)
                    {
                        return true;
                    }
                }
            }
            else if (objectI.name != "LevelSides" && objectI.name != "PlaceableTray" && objectI.transform.position != invaderPos && objectI != snackParent)
            {
                // At radius 1, for example, a point 0.9 units from a part is clear, but the same
                // point 0.9 units from the goal is not.
                if (Vector3.Distance(invaderPos, objectI.position) < 0.85f * radius)
                {
                    return true;
                }
                if (objectI.name == "Goal" || objectI.name == "SpawnAnimated")
                {
                    if (Vector3.Distance(invaderPos, objectI.position) < 1.19f * radius)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// For each object of a group, checks that it stays inside the area and keeps its distance from
    /// every placed object. The group's own holder is skipped.
    /// </summary>
    bool overLapCheck(Transform invader)
    {
        for (int i = 0; i < invader.childCount; i++)
        {

            Transform invaderI = invader.GetChild(i);

            float invaderI_x = invaderI.transform.position.x - transform.position.x;
            float invaderI_y = invaderI.transform.position.y - transform.position.y;
            float size = 3;
            for (int k = 0; k < transform.childCount; k++)
            {
                Transform objectI = transform.GetChild(k);
                // Margin of 0.85 / 3 ≈ 0.283. With width 15.05 the x limit is 7.525 × 1.01 ≈ 7.60,
                // so an object at x 7.4 reaches 7.683 and fails. The y range runs from -height/2 +
                // 0.99 × offsetY up to height/2 + 1.51 × offsetY.
                if (invaderI_x + .85f / size > width / 2 * 1.01f || invaderI_x - .85f / size < -width / 2 * 1.01f || invaderI_y + .85f / size > height / 2 + offsetY * 1.51f || invaderI_y - .85f / size < -height / 2 + offsetY * .99f)
                {
                    return true;
                }
                // Distances are 1.2325 to any placed object and 2.465 to the goal or spawn. Steam
                // markers count as placed objects too.
                if (objectI.name != "LevelSides" && objectI.name != "PlaceableTray" && objectI.transform != invader && objectI != snackParent)
                {
                    if (Vector3.Distance(invaderI.position, objectI.position) < 1.2325001f)
                    {
                        return true;
                    }
                    if (objectI.name == "Goal" || objectI.name == "SpawnAnimated")
                    {
                        if (Vector3.Distance(invaderI.position, objectI.position) < 2.4650002f)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
}
