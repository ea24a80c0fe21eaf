/*
 * Drives a tray of cheese and rat counters whose counts live in PlayerPrefs under "cs" and "rs"
 * plus an index. Each frame it refreshes the tray texts. If a drag is active when the left mouse
 * button is released, it tries to drop the dragged cheese on the hovered hole. cheesePressedDown
 * must run first, because it starts the drag by setting currentlyMoving. A successful drop spends
 * one cheese and either extends a hole brewing that type or resets an idle hole to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MetaTray : MonoBehaviour {

	public SpawnHoleController holeControl;
	public Text[] cheeses;
	private Image[] cheeseIcons;
	private Image[] ratIconImages;

	public GameObject[] ratObjects;
	private Text[] ratTexts;

	private Sprite[] ratIcons;

	/// <summary>
	/// Index of the cheese being dragged, or -1 for none; it is also the child index of that
	/// cheese's CheeseDrag under this tray.
	/// </summary>
	public int currentlyMoving;

	private bool mouseOnHole;
	public int hoverIndex;

	private GlobalThings gt;

	// Use this for initialization
	void Start () {

		gt = GameObject.Find("GlobalControl").GetComponent<GlobalThings> ();

		ratTexts = new Text[gt.ratIcons.Length];
		cheeseIcons = new Image[ratTexts.Length];
		ratIconImages = new Image[ratTexts.Length];

		// Index 0 is the child "Cheese" and index i is "Cheese (i)", so index 2 maps to "Cheese
		// (2)/Text".
		for(int i=0; i < cheeses.Length;i++){
			if(i == 0){
				cheeses[i] = transform.Find("Cheese/Text").GetComponent<Text>();
			}else{
				cheeses[i] = transform.Find("Cheese" + " (" + i + ")" + "/Text").GetComponent<Text>();
			}
		}
		// The loop indexes cheeses and ratTexts with ratObjects' indices, so both must be at least
		// as long as ratObjects.
		for(int i = 0; i < ratObjects.Length; i++){
			ratTexts[i] = ratObjects[i].transform.Find("Text").GetComponent<Text>();
			cheeseIcons[i] = cheeses[i].transform.parent.GetComponent<Image>();
			ratIconImages[i] = ratTexts[i].transform.parent.GetComponent<Image>();
		}
		ratIcons = gt.ratIcons;

		currentlyMoving = -1;

	}

	// Update is called once per frame
	void Update () {

		trayTextUpdate ();
		if (currentlyMoving >= 0 && Input.GetMouseButtonUp (0)) {
			cheeseDropped (hoverIndex);
		}

	}



	public void fillStorage(){
		for(int i = 0; i < ratTexts.Length; i++){
			PlayerPrefs.SetInt("rs" + i, 99);
			PlayerPrefs.SetInt("cs" + i, 99);
		}
	}

	public void collectRat(int type){
		PlayerPrefs.SetInt("rs" + type, PlayerPrefs.GetInt("rs" + type) + 1);
		if(holeControl != null){
			holeControl.anyHoleCollected = true;
		}
		for(int i = 0; i < 5; i++){
			// Slot i counts only while the ';'-split string has more than (i+1)*5 parts; with 11
			// parts, only slots 0 and 1 count.
			if(ValuesGlobal.achievements[2].Split(';').Length > (i + 1)*5){
				int ach = PlayerPrefs.GetInt("ap2-" + i);
				// A negative value leaves that counter unchanged.
				if(ach >= 0){
					PlayerPrefs.SetInt("ap2-" + i, ach + 1);
				}
			}
		}
	}

	public void setCheese(int type){
		PlayerPrefs.SetInt("cs" + type, getCheese(type) + 1);
	}

	public int getCheese(int type){
		return PlayerPrefs.GetInt ("cs" + type);
	}
		
	public void cheeseDropped(int holeIndex){
		
		if (currentlyMoving == -1 || this.hoverIndex == -1){
			this.transform.GetChild(currentlyMoving).GetComponent<CheeseDrag>().end(false);
			currentlyMoving = -1;
			return;
		}else if(holeControl.holes[holeIndex].brewingRatType >= 0 && currentlyMoving != holeControl.holes[holeIndex].brewingRatType){

			this.transform.GetChild(currentlyMoving).GetComponent<CheeseDrag>().end(false);
			currentlyMoving = -1;
			return;
		}

		holeControl.hoverIndex = -1;
		// A drop needs time left on the hole and fewer than 5 rats.
		if (currentlyMoving >= 0 && holeControl.holes[holeIndex].secondsLeft > 0 && holeControl.holes[holeIndex].ratCount < 5) {
			if (holeControl.holes [holeIndex].brewingRatType == currentlyMoving) {
				holeControl.holes [holeIndex].unlockSeconds += ValuesGlobal.spawnTimes[currentlyMoving];
				holeControl.holes [holeIndex].ratCount += 1;
				PlayerPrefs.SetInt ("rhrc" + holeIndex, holeControl.holes [holeIndex].ratCount);
				holeControl.holes [holeIndex].addCheese (currentlyMoving);
			} else {
				holeControl.holeReset (holeIndex, currentlyMoving, -1, false);
			}
			PlayerPrefs.SetInt("cs" + currentlyMoving, PlayerPrefs.GetInt("cs" + currentlyMoving) - 1);
			// A second successful drop also raises doubleCheeseDragged.
			if(holeControl.anyCheeseDragged){
				holeControl.doubleCheeseDragged = true;
			}
			holeControl.anyCheeseDragged = true;
			this.transform.GetChild(currentlyMoving).GetComponent<CheeseDrag>().end(true);
		}
		currentlyMoving = -1;

	}

	public void cheesePressedDown(int index){
		// Clearing the index first means a slot with no cheese starts no drag.
		currentlyMoving = -1;
		if(PlayerPrefs.GetInt("cs" + index) > 0)
			currentlyMoving = index;
	}


	void trayTextUpdate(){
		for(int i = 0; i < cheeses.Length; i++){
			int cs = PlayerPrefs.GetInt ("cs" + i);
			// Colours and text change only when the stored count differs from the displayed
			// number; a count below one greys the entry.
			if(cs != int.Parse(cheeses[i].text)){
				if(cs < 1){
					cheeseIcons[i].color = Color.grey;
					cheeses[i].color = Color.grey;
				}else{
					cheeseIcons[i].color = Color.white;
					cheeses[i].color = Color.white;
				}
				cheeses[i].text = "" + cs;
			}
		}
		for(int i = 0; i < ratTexts.Length; i++){
			int rs = PlayerPrefs.GetInt ("rs" + i);
			if(rs != int.Parse(ratTexts[i].text)){
				if(rs < 1){
					this.ratIconImages[i].color = Color.grey;
					this.ratTexts[i].color = Color.grey;



				}else{
					this.ratIconImages[i].color = Color.white;
					this.ratTexts[i].color = Color.white;
				}
				ratTexts [i].text = "" + rs;
			}
		}


	}


}
