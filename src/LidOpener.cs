/*
 * Swings a lid 150 degrees open once its trigger has been hit or overRideOpen is set, turning off
 * the lid's collider first. Nothing moves while trigger is null.
 */
using UnityEngine;

public class LidOpener : MonoBehaviour {

	public TriggerButton trigger;
	StageCtrl stageControl;
	public BoxCollider2D lidColl;
	float startAngle;
	float targetAngle;
	float openingTime;
	public bool overRideOpen;

	// Use this for initialization
	void Start () {
		stageControl=GameObject.Find("StageController").GetComponent<StageCtrl>();
		startAngle=transform.localEulerAngles.z;
		targetAngle=transform.localEulerAngles.z+150;
	}
	
	// Update is called once per frame
	void Update () {
		if(trigger!=null){
			
			if(trigger.hasCollided || overRideOpen){
				if(lidColl.enabled)lidColl.enabled=false;
				// At 1.1 per second the swing takes about 0.91 seconds; openingTime is held at 1
				// afterwards.
				openingTime+=Time.deltaTime*1.1f;
				if(openingTime>1)openingTime=1;
				transform.localEulerAngles=Vector3.forward*Mathf.LerpAngle(startAngle,targetAngle,openingTime);
			}
		}
	}
}
