/*
 * Keeps this UI element over the current stage's spawn point by converting the spawn's world
 * position to screen coordinates every frame and using its x and y as the anchored position.
 */
using UnityEngine;
using UnityEngine.UI;

public class RatCount : MonoBehaviour {
    StageCtrl stageControl;
    RectTransform rt;
    // Use this for initialization
    void Start () {
        stageControl = GameObject.Find("StageController").GetComponent<StageCtrl>();
        rt = GetComponent<RectTransform>();
    }
	
	// Update is called once per frame
	void Update () {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(stageControl.currentStage.spawn.position);
        rt.anchoredPosition = Vector2.right * screenPos.x + Vector2.up * screenPos.y;
    }
}
