using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Factory screen controller: each of the containerCount slots holds a waiting cheese type (paid
/// for on confirm) and a building type (timer running), each -1 when empty.
/// </summary>
public class SelectCheese : MonoBehaviour {

	/// <summary>
	/// Sizes both slot arrays; sliders and timers must have at least this many entries.
	/// </summary>
	public static int containerCount=4;
	private int[] cheesesWaiting;//what index machine has, -1 if empty
	private int[] cheesesBuilding;//what index machine has, -1 if empty
	public Text[] gooPrices;
	public Sprite[] fillers;
	Sprite[] cheeses;
	GlobalThings gt;
	public ScreenDrag sd;
	public bool startedUp;
	//scenario
	public bool cheeseDragged;//trigger to dust drag
	public bool dustDragged;//trigger to tray drag
	public bool cheeseBuildStarted;//trigger to tray drag
	public bool cheeseDone;//trigger to tray drag
	public bool cheeseCollected;//trigger to tray drag
	public int whatStage;
	float lastCheeseReady;
	public List<int> readyCheeseTypes;
	//for holes
	public GameObject[] ownCheese;
	public Slider[] sliders;
	public ContainerTimer[] timers;
	public Text playerDust;
	public Transform cheeseInfoParent;
	public GameObject collectablePrefab;
	public Transform collectableSpawnPoint;
	public GameObject claimForcer;
	public GameObject finishNowButton;
	public GameObject buildCheeseButton;
	public GameObject collectAllButton;
	public GameObject confirm;
	public GameObject dustIcon;
	public GameObject resetButton;
	public Text dustCost;
	public Text finishCost;
	public Text confirmationCost;
	public Animator poof;
	public int boostCost;
	public GameObject getMoreGurrencyButton;
	private bool startCollectingAll;
	private float lastCollectTime;
	private SoundControl soundControl;
	// Use this for initialization
	void Start () {
		poof.speed = 0;
		gt=GameObject.Find("GlobalControl").GetComponent<GlobalThings>();
		soundControl=gt.transform.Find("SoundControl").GetComponent<SoundControl>();

		cheeses=new Sprite[gt.cheeseIcons.Length];
		for (int i = 0; i < gt.cheeseIcons.Length; i++) {
			cheeses[i]=gt.cheeseIcons[i];
		}

		for (int i = 0; i < ValuesGlobal.cheesePrices.Length; i++) {
			gooPrices[i].text =""+ValuesGlobal.cheesePrices[i];
		}

		// Created here rather than at declaration, so Update must not run before Start has filled
		// them in setState.
		cheesesWaiting=new int[containerCount];
		cheesesBuilding=new int[containerCount];

		for (int i = 0; i < ownCheese.Length; i++) {
			ownCheese[i].GetComponent<Text>().text=PlayerPrefs.GetInt("cs"+i).ToString();
		}

		getMoreGurrencyButton.GetComponent<Text>().text=""+PlayerPrefs.GetInt("dust");

		readyCheeseTypes=new List<int>();
		// whatStage is only ever assigned, never read, in this class: 1 here, 2 on cheese drop, 3
		// on start, 4 on pile build.
		whatStage=1;//(1 : new Holes screen opened, all animations ended)

		// setState must run before setDustCost, since getTotalCost reads cheesesWaiting, which
		// setState resets to -1.
		setState();
		setDustCost();
		updateGooStates();
		startedUp=true;
	}


	void Update(){
		bool buildGoing=false;
		for (int i = 0; i < containerCount; i++) {
			if(cheesesBuilding[i]>=0)buildGoing=true;
		}
		if (buildGoing) {
			finishNowButton.SetActive(true);

			if (sd.currentScreen.Equals("factory")) {
				if(!soundControl.factoryRun.isPlaying){
					soundControl.startFactory();
				}
			}else{
				if(soundControl.factoryRun.isPlaying && soundControl.factoryFade==-2){
					soundControl.stopFactory();
				}
			}

		}else{
			finishNowButton.SetActive(false);
			if(soundControl.factoryRun.isPlaying && soundControl.factoryFade==-2){
				soundControl.stopFactory();
			}
		}

		if(collectableSpawnPoint.childCount>0){
			claimForcer.SetActive(true);
		}else{
			claimForcer.SetActive(false);
		}

		bool buildPending=false;
		for (int i = 0; i < containerCount; i++) {
			if(cheesesWaiting[i]>=0)buildPending=true;
		}
		if (buildPending) {
			resetButton.SetActive(true);
		}else{
			resetButton.SetActive(false);
		}

		
		//if cheese dragged and trauyo has gel in it, show build button
		if(getTotalCost()>0 && dustIcon.activeSelf){
			buildCheeseButton.SetActive(true);
		}else{
			buildCheeseButton.SetActive(false);
		}


		// Waits 0.12s after the last cheeseReady so several slots finishing in the same moment
		// land in one pile.
		if (lastCheeseReady>0.12f && readyCheeseTypes.Count>0) {
			buildPile();
		}

		if (!startCollectingAll) {
			if (collectableSpawnPoint.childCount > 0) {
				collectAllButton.SetActive(true);
			}else{
				collectAllButton.SetActive(false);
			}
		}else{
			// Collect-all sends one cheese every 0.14s of unscaled time, topmost first, until the
			// pile is empty.
			if(lastCollectTime>0.14f){
				lastCollectTime=0;
				collectHighestCheese();
				if(collectableSpawnPoint.childCount==0){
					startCollectingAll=false;
				}
			}

			collectAllButton.SetActive(false);

			lastCollectTime+=Time.unscaledDeltaTime;
		}

		lastCheeseReady+=Time.unscaledDeltaTime;
	}

	//called from container to empty itself from gels
	public void emptyContainer(int what){
		// While td1 is 0, containers cannot be emptied.
		if(PlayerPrefs.GetInt("td1")==0){
			return;
		}

		soundControl.playSound(soundControl.cheeseToHole);
		//if the container is indeed going to be emptied, clear it
		if (cheesesWaiting[what]>=0) {
			sliders[what].value=0;
			cheesesWaiting[what]=-1;
			setDustCost();
		}

	}

	public void updateGooStates(){
		for (int i = 0; i < gooPrices.Length; i++) {
			GameObject g=gooPrices[i].transform.parent.gameObject;
			//juice 0 is the starter one; level rewards unlock the others (ctu type+1)
			if(PlayerPrefs.GetInt("ctu"+i,i==0?1:0)==0){
				g.GetComponent<JuiceDrag>().enabled=false;
				g.GetComponent<Image>().color=Color.grey;
				g.transform.GetChild(0).GetComponent<Image>().color=Color.grey;
				gooPrices[i].gameObject.SetActive(false);
			}else{
				g.GetComponent<JuiceDrag>().enabled=true;
				g.GetComponent<Image>().color=Color.white;
				g.transform.GetChild(0).GetComponent<Image>().color=Color.white;
				gooPrices[i].gameObject.SetActive(true);
			}
		}
	}

	//called at the beginning to recover animations if necessary
	void setState(){

		for (int i = 0; i < containerCount; i++) {
			cheesesWaiting[i]=-1;
		}
		buildCheeseButton.SetActive(false);

		//manage having activated machine in the past
		bool atLeastOne=false;
		for (int i = 0; i < containerCount; i++) {
			cheesesBuilding[i]=PlayerPrefs.GetInt("fct"+i,-1);

			//if the hole has animation
			if(cheesesBuilding[i]>=0){
				// A start time later than the current seconds-from-boot counter is reset to 0, so
				// the timer turns on with start 0.
				if(PlayerPrefs.GetInt("fst"+i)>SpawnHoleController.getSecondsFromBoot()){
					PlayerPrefs.SetInt("fst"+i,0);
				}
				timers[i].turnOn(PlayerPrefs.GetInt("fst"+i),ValuesGlobal.cheeseTimes[cheesesBuilding[i]]);
				addJuice(cheesesBuilding[i],i,false);
				atLeastOne=true;
			}else{
				sliders[i].value=0;//all gel machine start as empty
			}
		}

		if (atLeastOne) {
			// Finish-now fee is 60% of the cost of what is building, e.g. prices 10 and 15 give
			// RoundToInt(15) = 15.
			boostCost=Mathf.RoundToInt(getTotalBuildingCost()*0.6f);
			finishCost.text=""+boostCost;
		}
	}

	//when machine cancel is pressed, clear what was left
	public void reset(){
		soundControl.playButtonSound();
		for (int i = 0; i < containerCount; i++) {
			if(cheesesWaiting[i]>=0){
				sliders[i].value=0;
				cheesesWaiting[i]=-1;
			}
		}
		dustCost.text="";
	}

	//machine timer reports that gel finished
	public void cheeseReady(int index){
		// Guards against a timer reporting twice for the same slot.
		if(cheesesBuilding[index]==-1){
			return;
		}
		poof.speed=1;
		// Each finished slot yields three collectables of its type.
		for (int i = 0; i < 3; i++) {
			readyCheeseTypes.Add(cheesesBuilding[index]);
		}

		cheesesBuilding[index]=-1;
		// The finish-now fee drops to what is still building.
		boostCost=Mathf.RoundToInt(getTotalBuildingCost()*0.6f);
		finishCost.text=""+boostCost;
		sliders[index].value=0;
		// Persisted so a restart does not resume this slot's build.
		PlayerPrefs.SetInt("fct"+index,-1);
		lastCheeseReady=0;
	}

	//create a collectable gel specific type
	public void addCollectable(int index,Vector3 pos){
		GameObject newCollectable=Instantiate(collectablePrefab,collectableSpawnPoint);
		newCollectable.transform.localPosition=pos;
		newCollectable.GetComponent<Image>().sprite=cheeseInfoParent.GetChild(index).GetComponent<Image>().sprite;
		newCollectable.GetComponent<CollectableCheese>().target=cheeseInfoParent.GetChild(index).position;
		newCollectable.GetComponent<CollectableCheese>().type=index;
		newCollectable.GetComponent<CollectableCheese>().factory=this;
	}

	//dust from the pot is dragged, open requried machine interface
	public void dropDust(){

		//a check to avoid dragging dust if its used to make another meal
		if (PlayerPrefs.GetInt("td1")==1 && getTotalCost()>PlayerPrefs.GetInt("dust")) {
			clearWaitingGoos();//if not enough powder, call off everything
			dustCost.text="";
			return;
		}

		soundControl.playSound(soundControl.dustToMachine);
		dustDragged=true;
		dustIcon.SetActive(true);
	}

	//show collectable meals after cheese is ready
	public void buildPile(){
		cheeseDone=true;
		whatStage=4;//(4 : All cheeses collected)

		//pile building variables
		float hSpace=55;
		float vSpace=43;
		int dir=1;//which direction to count
		int count=1;//index counter
		//find base size
		while(count<=readyCheeseTypes.Count){
			dir++;
			count+=dir;
		}
		//count
		int baseCount=dir;
		count=0;
		int baseTraverser=0;
		int vCount=0;
		for(int i=0;i<readyCheeseTypes.Count;i++){
			// Each row is one shorter than the one below and shifted half a spacing right,
			// stacking into a triangle centred on the spawn point.
			addCollectable(readyCheeseTypes[i],Vector3.right*((baseTraverser-baseCount)*hSpace-vCount*hSpace/2+dir/2f*hSpace)+Vector3.up*vCount*vSpace);
			baseTraverser++;

			if(baseTraverser==baseCount){
				baseCount--;
				baseTraverser=0;
				vCount++;
			}
		}
		// Cleared so Update does not rebuild the same pile next frame.
		readyCheeseTypes=new List<int>();
	}

	//clear currently waiting gels if 1st experience is done
	void clearWaitingGoos(){
		if(PlayerPrefs.GetInt("td1")==0){
			return;
		}
		for (int i = 0; i < containerCount; i++) {
			if(cheesesWaiting[i]>=0){
				cheesesWaiting[i]=-1;
				sliders[i].value=0;
			}
		}
	}

	//sauce flies to the tray it belongs
	public void addCheeseToTray(int type){
		PlayerPrefs.SetInt("cs"+type,PlayerPrefs.GetInt("cs"+type)+1);
		updateTexts();
	}

	//if a hole screen is open, press cook button
	public void askToConfirm(){

		//if not enough dust, stop here
		if (PlayerPrefs.GetInt("td1")==1 && getTotalCost()>PlayerPrefs.GetInt("dust")) {
			return;
		}

		soundControl.playButtonSound();
		confirmationCost.text="Costs "+getTotalCost();
		confirm.SetActive(true);
	}

	//build powder drop cost
	void setDustCost(){
		int totalCost=getTotalCost();
		dustIcon.SetActive(false);
		if (totalCost==0) {
			dustCost.text="";
		}else{
			dustCost.text=""+totalCost;
		}
	}

	//total cost of waited gels
	int getTotalCost(){
		int totalCost=0;
		for (int i = 0; i < containerCount; i++) {
			if(cheesesWaiting[i]>=0){
				// cheesePrices is indexed by cheese type, so a type must be within its length.
				totalCost+=ValuesGlobal.cheesePrices[cheesesWaiting[i]];
			}
		}
		return totalCost;
	}

	//total cost of crafting currently built sauce
	int getTotalBuildingCost(){
		int totalCost=0;
		for (int i = 0; i < containerCount; i++) {
			if(cheesesBuilding[i]>=0){
				totalCost+=ValuesGlobal.cheesePrices[cheesesBuilding[i]];
			}
		}
		return totalCost;
	}

	//container free or not
	public bool checkIfContFree(int index){
		if(cheesesBuilding[index]==-1){
			return true;
		}

		return false;
	}

	//gel is dragged down from the tray, fill in the container it belongs
	public void dropCheese(int type,int targetIndex){
		soundControl.playSound(soundControl.cheeseToHole);
		//add sauce
		addJuice(type,targetIndex,true);
		setDustCost();
		cheeseDragged=true;

		whatStage=2;
	}

	public void collectAllCheeses(){
		soundControl.playSound(soundControl.collectCheeses);
		startCollectingAll=true;
	}

	//collect the topmost cheese of the pile
	public void collectHighestCheese(){
		soundControl.playSound(soundControl.cheeseToHole);
		if(collectableSpawnPoint.childCount==0){
			return;
		}

		cheeseCollected=true;
		// The last child is the most recently spawned, which buildPile places at the top.
		collectableSpawnPoint.GetChild(collectableSpawnPoint.childCount-1).GetComponent<CollectableCheese>().jump();
	}

	//confirmation to time spending canceled
	public void cancel(){
		soundControl.playButtonSound();
		confirm.SetActive(false);
	}

	//confirmation to use dust for crafting accepted
	public void startMachine(){
		soundControl.playButtonSound();
		confirm.SetActive(false);
		whatStage=3;
		int cost=getTotalCost();
		//fill in all sliders and catch state
		for (int i = 0; i < containerCount; i++) {
			if(cheesesWaiting[i]>=0){
				PlayerPrefs.SetInt("fct"+i,cheesesWaiting[i]);//keep what is being built down
				PlayerPrefs.SetInt("fst"+i,SpawnHoleController.getSecondsFromBoot());//keep what time is started
				cheesesBuilding[i]=cheesesWaiting[i];
				timers[i].turnOn(SpawnHoleController.getSecondsFromBoot(),ValuesGlobal.cheeseTimes[cheesesWaiting[i]]);//turn on for if screen is on
				cheesesWaiting[i]=-1;
			}
		}

		// Fee is worked out before dust is taken, from what is building now, including slots that
		// were already running.
		boostCost=Mathf.RoundToInt(getTotalBuildingCost()*0.6f);
		finishCost.text=""+boostCost;

		dustIcon.SetActive(false);
		dustCost.text="";

		cheeseBuildStarted=true;

		if(PlayerPrefs.GetInt("td1")==1){
			PlayerPrefs.SetInt("dust",PlayerPrefs.GetInt("dust")-cost);
		}
	}

    //add sauce to juice,if its in queue or in craft state
    void addJuice(int type, int target,bool waiting){

		//sauce to juice
		sliders[target].transform.Find("Fill Area/Fill").GetComponent<Image>().sprite=fillers[type];

		//set slider value
		sliders[target].value=0.85f;

		//add to waiting list
		if(waiting){
			cheesesWaiting[target]=type;
		}else{
			cheesesBuilding[target]=type;
		}
	}

	//finish now button
    public void boostAll(){
		if(PlayerPrefs.GetInt("dust")<boostCost){
			return;
		}
		// Boosts every timer and clears every saved slot, whether or not it is building.
		for (int i = 0; i < containerCount; i++) {
			timers[i].boost();
			PlayerPrefs.SetInt("fct"+i,-1);
		}
		PlayerPrefs.SetInt("dust",PlayerPrefs.GetInt("dust")-boostCost);
	}

	//update owned cheese counts
	public void updateTexts(){
		for (int i = 0; i < ownCheese.Length; i++) {
			ownCheese[i].GetComponent<Text>().text=""+PlayerPrefs.GetInt("cs"+i);
		}
	}
}
