/*
 * Sets up an exit pipe. It picks the draw order by whether the pipe is upright and links the lid
 * to the first TriggerButton among its siblings. If the lid has a trigger, the glow and the circle
 * collider stay off until that button is hit; otherwise the pipe is open from the start.
 */
using UnityEngine;

public class Goal : MonoBehaviour {
    
	public GameObject glow;
	public LidOpener lid;
	public GameObject bricks;
	SpriteRenderer pipeSprite;
	bool hasLid;

	// Use this for initialization
	void Start () {
		pipeSprite=GetComponent<SpriteRenderer>();
		// Upright pipes show bricks, drawn above both the pipe and the lid.
		if(transform.eulerAngles.z==0){
			bricks.SetActive(true);
			pipeSprite.sortingOrder=210;
			lid.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder=211;
			bricks.GetComponent<SpriteRenderer>().sortingOrder=212;
			
		}else{
			pipeSprite.sortingOrder=197;
			lid.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder=211;		
		}
		for (int i = 0; i < transform.parent.childCount; i++) {
			TriggerButton curOpener=transform.parent.GetChild(i).GetComponent<TriggerButton>();
			if(curOpener){
				lid.trigger=curOpener;
				break;
			}
		}
		
		if(lid.trigger!=null){
			hasLid=true;
			gameObject.GetComponent<CircleCollider2D>().enabled=false;
		}else{
			hasLid=false;
		}

		if(hasLid){
			glow.SetActive(false);
			lid.gameObject.SetActive(true);
		}else{
			glow.SetActive(true);
			lid.gameObject.SetActive(false);
		}

	}
	
	// Update is called once per frame
	void Update () {
		// The glow check makes this switch run only once.
		if(hasLid && !glow.activeSelf && lid.trigger.hasCollided){
			glow.SetActive(true);
			gameObject.GetComponent<CircleCollider2D>().enabled=true;
		}
	}
}
