/*
 * Launches rats from the current stage's spawn point, using the stage's current type, which Update
 * copies every frame.
 */
using UnityEngine;

public class Shooter : MonoBehaviour {
    public Color pColor;
    public GameObject player;
    StageCtrl stageControl;
    public int ratType;
    Vector3 playerStartPos;
    public int maxDots;
    public float dotDrawInterval;
    float dotLastSpawnTime;
    int dotIndex;
    GameObject lastSpawned;
    public Transform tray;
    public Transform level;
    public GameObject dotPrefab;
    GameObject[] dots;

    // Use this for initialization
    void Start() {
        stageControl = GameObject.Find("StageController").GetComponent<StageCtrl>();
    }

    // Update is called once per frame
    void Update() {
        ratType = stageControl.currentType;
    }

    public void dotReset() {
        // Parks every used dot far off to the right and restarts the dot count.
        for (int i = 0; i < dotIndex; i++) {
            dots[i].transform.position = Vector3.right * 1000;
        }
        dotIndex = 0;
    }

    public void spawnBall() {
        // Nothing spawns once the stage's total is 0; a rat starts 0.8 units along the spawn's
        // down direction and moves that way at spawnVelocity, and the stage is then told which
        // type was shot.
        if (stageControl.totalCount > 0) {
            GameObject pl = Instantiate(player, stageControl.currentStage.spawn.transform.position - stageControl.currentStage.spawn.transform.up * 0.8f, player.transform.rotation);
            pl.GetComponent<Rigidbody2D>().velocity = -stageControl.currentStage.spawn.transform.up * ValuesGlobal.spawnVelocity;
            pl.GetComponent<Player>().stageControl = stageControl;
            pl.GetComponent<Player>().type = ratType;
            lastSpawned = pl;
            stageControl.shot(ratType);
        }
    }

    /// <summary>
    /// Returns the first tray child within 0.7 units, then the first level child, or null; tray
    /// objects win when both are in range.
    /// </summary>
    GameObject getCollision(Vector3 pos) {
        for (int i = 0; i < tray.childCount; i++) {
            if (Vector3.Distance(pos, tray.GetChild(i).position) < 0.7f) {
                return tray.GetChild(i).gameObject;
            }
        }
        for (int i = 0; i < level.childCount; i++) {
            if (Vector3.Distance(pos, level.GetChild(i).position) < 0.7f) {
                return level.GetChild(i).gameObject;
            }
        }
        return null;
    }
}
