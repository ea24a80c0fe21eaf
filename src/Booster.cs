using UnityEngine;

public class Booster : MonoBehaviour {

	/// <summary>
	/// Type 4 (boss) skips all setup and updating, so anim and smoke are never assigned for it.
	/// </summary>
	public int boosterType;//(0 Right,1 Left,2 vertical,3 portal,boss->4)
	public bool showSmoke;
	public bool hideSmoke;
	public bool rotatable;
	public float power;
	public Vector3 defScale;
	private Animator anim;
	public Animator smoke;
	public Animator smoke2;
	public float sizeTime=1;
	public Transform portalOutPut;
	public bool onCd;
	private StageCtrl stageController;
	// Use this for initialization
	void Start () {

		//if not boss stage
		if(boosterType!=4){//if its not boss
			if(GameObject.Find("StageController"))stageController=GameObject.Find("StageController").GetComponent<StageCtrl>();
			if(boosterType==3){//PORTAL
	
				anim=GetComponent<Animator>();
				
				//find output on parent
				for (int i = 0; i < transform.parent.parent.childCount; i++) {
					GameObject go=transform.parent.parent.GetChild(i).gameObject;
					if(go.tag=="Portal"){
						portalOutPut=go.transform;
						break;
					}
				}
			}else{
				smoke.transform.eulerAngles=Vector3.zero;
				smoke.speed=0;
				anim=GetComponent<Animator>();
				anim.speed=0;
			
				if(boosterType==1){
					power=ValuesGlobal.boosterOne;
				}
				if(boosterType==2){//VERTICAL
	
					power=ValuesGlobal.boosterTwo;
				}
			}
		}
	}
    
	// Update is called once per frame
	void Update () {

		//if not boss stage
		if (boosterType!=4){

			//manage smoke animation
			if(showSmoke){
				showSmoke=false;
				onCd=true;
				SpriteRenderer sr=GetComponent<SpriteRenderer>();
				sr.sortingOrder+=1;
				anim.speed=1;
				sizeTime=0;
				GetComponent<CircleCollider2D>().enabled=false;
			}

			//once no rat is active, restore normal speed
			if(stageController!=null && onCd && !stageController.ratActive){
				onCd=false;
				playDefSpeed();
			}
		

			if(sizeTime>=0 && sizeTime<1){
				if(!onCd){
					sizeTime+=Time.deltaTime;
				}

				if(sizeTime>1){
					sizeTime=1;
					GetComponent<CircleCollider2D>().enabled=true;
				}
			}
		}
	}

	//called from stage controller
	public void restartIfNotOnCd(){
		if(!onCd){
			anim.Play("TeleIn",0,0f);
		}
	}

	//play cd animation
	public void playSmoke(){
		smoke.speed=1;
		smoke.Play("Smoke");
		if(boosterType==2){//vertical
			smoke2.speed=1;
			smoke2.Play("Smoke");
		}
	}

	//rat is coming
	public void slowAnim(){
		anim.speed=0.35f;
		
	}

	//stop on cd gray booster if a rat is arriving
	public void stopOnCd(){
		// Throws if stageController was not found in Start.
		if(stageController.ratActive){
			anim.speed=0;
		}
	}

	//reset booster speed
	public void playDefSpeed(){
		anim.speed=1;
	}

	public void stopAnim(){
		anim.speed=0;
	}
}
