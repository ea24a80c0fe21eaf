/*
 * Shows the lose screen once StageCtrl reports readyForLoseScreen: it enables the Canvas, plays
 * the game-over music and grows scaler from zero along spawnCurve. The two public methods pass
 * button presses on to SceneControl.
 */
using UnityEngine;
using UnityEngine.UI;

public class LostGame : MonoBehaviour {

    public AnimationCurve spawnCurve;
    public float spawnSpeed;
    private float spawnTime;
    public GameObject scaler;
    private StageCtrl stageControl;
    private SceneControl sc;

    private void Start() {
        stageControl = GameObject.Find("StageController").GetComponent<StageCtrl>();
        sc = GameObject.Find("GlobalControl").GetComponent<SceneControl>();
        // -1 marks the screen as not shown yet; Update sets it to 0, so the trigger runs only
        // once.
        spawnTime = -1;
    }

    private void Update() {
        if (stageControl.readyForLoseScreen && spawnTime < 0) {
            spawnTime = 0;
            scaler.transform.localScale = Vector3.zero;
            GetComponent<Canvas>().enabled = true;
            stageControl.soundControl.playSound(stageControl.soundControl.gameOverMusic);
        }
        if (spawnTime >= 0 && spawnTime < 1) {
            spawnTime += Time.deltaTime * spawnSpeed;
            // Clamped so the last frame evaluates the curve at exactly 1; after that the growth
            // block stops running.
            if (spawnTime > 1) {
                spawnTime = 1;
            }
            scaler.transform.localScale = Vector3.one * spawnCurve.Evaluate(spawnTime);
        }
    }

    public void gotoMeta() {
        sc.loadMeta();
    }

    public void reload() {
        sc.reloadCurrent();
    }

}
