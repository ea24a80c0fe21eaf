/*
 * Slides a door toward endMarker once its button has been hit. endMarker is turned from an offset
 * into a world position once, after this door's stage is current and swapTime passes 1.
 */
using UnityEngine;

public class DoorOpen : MonoBehaviour {

	public Vector3 endMarker;
	public TriggerButton collision;

    StageCtrl stageControl;
    bool markerSet;
	// Use this for initialization
	void Start () {
        stageControl = GameObject.Find("StageController").GetComponent<StageCtrl>();
	}
	
	// Update is called once per frame
	void Update () {
        if(!markerSet && stageControl.currentStage.transform==transform.parent.parent && stageControl.swapTime>1)
        {
            endMarker += transform.position;
            markerSet = true;
        }
        if (collision.hasCollided)
        {
            // Each frame covers a dt*3 share of the gap left, so it slows as it nears the target.
            transform.position = Vector3.Lerp(transform.position, endMarker, Time.deltaTime*3);
        }
	}
}
