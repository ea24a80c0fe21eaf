/*
 * Runs a level built from child StageInstance objects. Start looks up the global controllers and
 * UI parts, collects one stage per child and counts the level's snacks. Once choosingRats is
 * cleared, Update advances stages, raises the win and lose flags, moves the camera between stages
 * and applies screen shake. Rat stock per type lives in typeCounts: shot takes one from the
 * current type and swapType moves to another type that still has stock. goalReached tallies rats
 * per type in ratTypesInGoal, and nextStage adds those back into typeCounts through reload, so
 * only rats that reach the goal carry over to the next stage.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

//The brain of the level
public class StageCtrl : MonoBehaviour {

	//SCREENSHAKE:
	public float screenShakeAmount;
	public float screenShakeTime;
	/// <summary>
	/// Offset into the shake noise for the current shake. A value of -1 means none has been picked
	/// yet, so Update draws one in 0 to 5 when a shake starts and sets it back to -1 when the shake
	/// ends.
	/// </summary>
	float randomAddon;
	public Vector3 defCamPos;


	public bool skip;

	public bool choosingRats;

	public bool ratsStored, ratActive, levelWon, readyForWinScreen, readyForLoseScreen, readyForDim,
	playerInGoal, playerSucked, playerSuckedNotLast, lastShotInstedOfMoved, readyForAchievements, firstLevel, hasStartedSnackTut;

	float snackTutTime;

	public SoundControl soundControl;
	public GlobalThings globalThings;

	public FireBaseEvents fbEvents;
	public RatTypeDisplay ratTypeDisplay;

	public Shooter shooter;
	public StarCount starControl;

	public GameObject globalControlPrefab;

	public List<Trail> lastTrail;

	public Transform snackTrashParent, helCollParent;
	public GameObject dummyPrefab;
	public Sprite[] ratIcons;
	/// <summary>
	/// Rats per type that reached the goal in the current stage, indexed by type and sized to
	/// ValuesGlobal.ratTypeCount in Start.
	/// </summary>
	public int[] ratTypesInGoal;
	public List<int> deadRatTypes, ratsInPlayTypes;
	public int starsCollected, aliveBalls, restingBalls, ballsInGoal, ballsBeingTransitioned, stagesClearedWithNoLosses, ratsDiedInCurrentStage,
	thingsExploded, allStarsInLevel;
	public StageInstance[] stages;
	public StageInstance currentStage;
	public int stageIndex;

	public AnimationCurve swapCurve;
	/// <summary>
	/// swapTime runs from 0 to past 1 during a camera move and rises by swapSpeed per second. Start
	/// sets it to 2 so that no move runs and the lose check, which needs swapTime &gt;= 1, is
	/// allowed.
	/// </summary>
	public float swapSpeed, swapTime;
	Vector3 swapStartPos,swapEndPos;

	//Stuff for randomization of dot appearance etc.:
	public int[] typeCounts;
	/// <summary>
	/// totalCount is the sum of typeCounts as last stored by checkTotalCount, and currentType
	/// indexes typeCounts.
	/// </summary>
	public int currentType, totalCount, amountOfTypes;

	//Also checks for them. Set by StageCtrl, read by Shooter
	public bool hasInitiated;

	public float distanceToWin;

	void Start(){

		skip = false;
		distanceToWin = 100;

		//Long editor loadlist
		if(Application.isEditor){
			// In the editor a scene can be opened on its own, so a GlobalControl is made from the
			// prefab with its Logo hidden; the lookups below need that object.
			if (GameObject.Find ("GlobalControl") == null) {
				GameObject gc = Instantiate (globalControlPrefab);
				gc.name = "GlobalControl";
				gc.transform.Find ("Logo").gameObject.SetActive (false);
			}
		}

		// GetInt returns 0 for a missing key, so firstLevel is set when ltbl was never stored or
		// was stored as 0.
		if (PlayerPrefs.GetInt ("ltbl") == 0) {
			firstLevel = true;
		}

		globalThings = GameObject.Find("GlobalControl").GetComponent<GlobalThings>();
		fbEvents = globalThings.GetComponent<FireBaseEvents> ();
		soundControl = GameObject.Find("GlobalControl/SoundControl").GetComponent<SoundControl>();
		soundControl.startMainTheme();
		ratTypeDisplay = GameObject.Find("UI/RatType").GetComponent<RatTypeDisplay>();
		shooter = GameObject.Find("UI/BallsTotal").GetComponent<Shooter>();
		starControl = GameObject.Find("UI/Stars").GetComponent<StarCount>();
	
		helCollParent = GameObject.Find ("HelmetParent").transform;
		ratTypesInGoal = new int[ValuesGlobal.ratTypeCount];
		//StageInstances loaded automatically through child amount:
		stages = new StageInstance[transform.childCount];
		// Every child must carry a StageInstance, in play order. Only the first stage keeps its
		// boosters on; the others are switched on when the camera arrives at them.
		for(int i = 0; i < transform.childCount; i++){
			
			stages[i] = transform.GetChild(i).GetComponent<StageInstance>();
			if(i > 0){
				stages[i].boosters.gameObject.SetActive(false);
			}
		}
		currentStage = stages[stageIndex];

		typeCounts = new int[ValuesGlobal.ratTypeCount];


		if(GameObject.Find("Cross")){
			GameObject.Find("Cross").transform.position = Vector3.left*1000;
		}

		swapTime = 2;
		randomAddon = -1;

		defCamPos =  Camera.main.transform.position;

		allStarsInLevel = countStarsInLevel();

		hasInitiated = true;

		choosingRats = true;
	}

	void Update(){
		
		if(!choosingRats){
			
			// The first prediction dotline comes on the first frame after rat choosing ends; later
			// ones come at the end of each camera swap.
			if (!hasPredictedFirst) {
				hasPredictedFirst = true;
				spawnAimDummy (  );
			}
			
			if(skip){
				nextStage();
			}

			// A rat in the goal ends the stage. On the last stage the level is won; otherwise
			// nextStage waits until no balls are in transition and playerSuckedNotLast is set.
			if(ballsInGoal > 0){
				 
				if(ratsDiedInCurrentStage == 0 && !levelWon){
					stagesClearedWithNoLosses ++;
				}

				ratsDiedInCurrentStage = 0;
			
				if(stages.Length == stageIndex + 1){
					levelWon = true;
				}
				else if(ballsBeingTransitioned == 0 && playerSuckedNotLast){
					
					nextStage();
				}
			}

			// Lose check: no balls are alive, or every live ball is resting, while no rat is
			// active, the player wasn't sucked and no swap is running. The flags are set again on
			// every frame this holds.
			if(aliveBalls == 0 || aliveBalls == restingBalls){
				if(!ratActive && !playerSucked && swapTime >= 1){
					readyForDim = true;
					readyForLoseScreen = true;
					soundControl.fadeOutMainTheme();
				}
			}

			// Camera swap started by nextStage. With swapSpeed 0.5 it takes about 2 seconds. Past
			// 1 the camera snaps to swapEndPos, which becomes the shake base defCamPos, and the
			// new stage's boosters and aim dummy appear.
			if(swapTime < 1){
				Camera.main.transform.position = Vector3.Lerp(swapStartPos, swapEndPos, swapCurve.Evaluate( swapTime ) );
				swapTime += Time.deltaTime*swapSpeed;
				if(swapTime > 1){
					spawnAimDummy( );

					Camera.main.transform.position = swapEndPos;
					defCamPos = swapEndPos;
					currentStage.boosters.gameObject.SetActive(true);
					ratActive = false;
				}
			}

		}
		if (firstLevel) {
			// On the first level, more than 3 snacks starts the snack tutorial once and slows time
			// to 0.033. The timer uses unscaled time, so it ends after 3.1 real seconds and
			// restores the default time scale.
			if (starsCollected > 3 && !hasStartedSnackTut) {
				hasStartedSnackTut = true;
				Time.timeScale = 0.033f;
				currentStage.boosters.GetComponent<PlaceableTray> ().snackTut ();
			}

			if (hasStartedSnackTut) {
				snackTutTime += Time.unscaledDeltaTime;
				if (snackTutTime > 3.1f) {
					firstLevel = false;
					Time.timeScale = ValuesGlobal.defaultTimeScale;
				}
			}
		}




		//screenshako:

		if (screenShakeTime > 0) {

			if(randomAddon < 0){
				//"random" enough?:)
				randomAddon = UnityEngine.Random.Range(0f,5f);
			}


			//I STILL DON'T KNOW WHY BUT ALL THE SHAKE STUFF NEEDS TO BE 2D
			Camera.main.transform.position =  defCamPos + StageCtrl.Shake2D( 0.35f, 0.992f, 2, 0.1f, 10f, 0.4f, 2, (1f - (screenShakeTime/ValuesGlobal.screenShakeSpeed) + randomAddon));
			screenShakeAmount -= ValuesGlobal.screenShakeAmountDecrease*Time.deltaTime;


			// As screenShakeTime falls, the noise time passed to Shake2D (1 -
			// screenShakeTime/screenShakeSpeed + randomAddon) rises, so the offset keeps moving
			// along the noise.
			screenShakeTime -= Time.deltaTime*ValuesGlobal.screenShakeSpeed;

			// Ending the shake returns the camera to defCamPos and clears randomAddon so the next
			// shake picks a new one.
			if(screenShakeTime < 0){
				Camera.main.transform.position = defCamPos;
				screenShakeTime = 0;
				randomAddon = -1;
			}
		}
	}

	void OnApplicationQuit(){

		storeRats ();
	}


	public void storeRats(){


	}



	/// <summary>
	/// Sums octaves layers of Perlin noise, each sampled at time/(1-freq)/10, mapped to about -1..1
	/// and weighted by amp. amp shrinks by persistance and freq grows by lacunarity. The sum is
	/// scaled by a burst factor (noise at time/(1-burstFrequency) raised to burstContrast), divided
	/// by the total weight and multiplied by amplitude; z is always 0. For example, octaves 2 and
	/// persistance 0.1 give weights 1 and 0.1, for a total of 1.1.
	/// </summary>
	public static Vector3 Shake2D( float amplitude, float frequency, int octaves, float persistance, float lacunarity, float burstFrequency, int burstContrast, float time ) {
		float sampleZ = time / (1 - burstFrequency);
		
		float total = 0;
		float resultX = 0;
		float resultY = 0;
		float amp = 1;
		float freq = frequency;

		float burst = Mathf.PerlinNoise( sampleZ, sampleZ );
		burst = Mathf.Pow( burst, burstContrast );
		
		for ( int i = 0; i < octaves; i++ ) {
			
			float sampleW = (time / (1 - freq))/10;
			
			float perlinX = Mathf.PerlinNoise(sampleW, 0.5f);
			float perlinY = Mathf.PerlinNoise(0.5f, sampleW);
			// Each axis gets its own small shift before 0..1 is mapped to -1..1.
			perlinX = (perlinX + 0.0352f);
			perlinX *= 2;
			perlinX -= 1;
			
			perlinY = (perlinY + 0.0345f);
			perlinY *= 2;
			perlinY -= 1;

			resultX += perlinX * amp;
			resultY += perlinY * amp;
			total += amp;
			
			amp *= persistance;
			freq *= lacunarity;
			
		}

		resultX *= burst;
		resultY *= burst;
		resultX /= total;
		resultY /= total;

		resultX *= amplitude;
		resultY *= amplitude;
		return new Vector3( resultX, resultY, 0 );
	}





	public void startSpawnAnim(){
		currentStage.spawn.GetComponent<Animator>().speed = 1;
	}


	public int countStarsInLevel(){
		int starTotal = 0;
		for (int i= 0; i < stages.Length; i++) {
			// Every stage needs a child named Snacks; its child count is taken as that stage's
			// snacks.
			starTotal += stages [i].transform.Find ("Snacks").childCount;
		}
		return starTotal;
	}


	//Spawn the prediction dotline:

	bool hasPredictedFirst;

	public void spawnAimDummy(){
		
		lastTrail = new List<Trail> ();



		// The dummy starts 0.8 units in front of the spawn and takes the spawn velocity. Its Trail
		// is the only entry in lastTrail, so the next shot fades it.
		GameObject newDummy = Instantiate(dummyPrefab, currentStage.spawn.transform.position - (currentStage.spawn.transform.up*0.8f),  dummyPrefab.transform.rotation);
		lastTrail.Add( newDummy.transform.Find("Trail").GetComponent<Trail>());
		newDummy.GetComponent<Rigidbody2D>().velocity = (-currentStage.spawn.transform.up*ValuesGlobal.spawnVelocity);



	}

	//called for every shot the player takes. Also before. Pass in the shooter sht.
	public void shot( int type ) {

		if (lastTrail.Count > 0) {
			foreach (Trail t in lastTrail) {
				t.disappear = true;
			}
		}

		lastShotInstedOfMoved = true;

		// Removes one rat of the current type. When that empties the type while totalCount is
		// still positive, the type is grayed out and swapType moves on. totalCount is not
		// recomputed here.
		typeCounts[currentType]--;

		if(typeCounts[currentType] == 0 && totalCount > 0){
			amountOfTypes--;
			ratTypeDisplay.grayType(currentType);
			swapType();
		}
		//it's not done yet
		else{
			ratTypeDisplay.iconUpdate( currentType );
		}
	}

	public void checkTotalCount(){
		totalCount = 0;
		for(int i = 0; i < ValuesGlobal.ratTypeCount; i++){
			totalCount += typeCounts[i];
		}
	}

	public void levelReset(){
		Application.LoadLevel( Application.loadedLevelName );
	}

	public void playButtonSound(){
		soundControl.playSound(soundControl.button1);
	}

	//used for the boosters thrown off
	//mostly used in boostermanager mb
	public Vector3 getRatStashPos(int type){
		// Returns the position of the first icon showing the type, or the world origin when no
		// icon shows it.
		for (int i = 0; i < ratTypeDisplay.iconTypes.Count; i++) {

			if (ratTypeDisplay.iconTypes [i] == type) {
				return ratTypeDisplay.iconObjects [i].transform.position;
			}
		}
		return Vector3.zero;
	}

	//It's easy to point out that most of this is pretty pointless
	public void swapType( int target = -1 ){
		//Scrollin
		if (target == -1) {
			// Searches from the type after currentType to the end, wrapping to 0 past the last.
			// With 4 types, counts {2,0,0,1} and currentType 0, the search starts at 1 and finds
			// 3. From 3 it starts at 0 and finds 0.
			currentType++;

			int searchStart;
			if (currentType < ValuesGlobal.ratTypeCount) {
				searchStart = currentType;
			} else {
				searchStart = 0;
			}
			//Prioritize types after currentType
			for (int i = searchStart; i < ValuesGlobal.ratTypeCount; i++) {
				if (typeCounts [i] > 0) {
					currentType = i;
					break;
				}
			}
			//Now check types before currentType, only if none after it has stock
			for (int i = 0; i < searchStart && typeCounts [currentType] <= 0; i++) {
				if (typeCounts [i] > 0) {
					currentType = i;
					break;
				}
			}
		} 
		//Target
		else {
			// The target is used as given, with no check of its stock.
			currentType = target;
		}
		ratTypeDisplay.iconUpdate( currentType );
		
	}

	void nextStage(){
		
		lastShotInstedOfMoved = false;
		skip = false;
		stageIndex++;
		
		currentStage = stages[stageIndex];




		swapTime = 0;
		swapStartPos = Camera.main.transform.position;
		// The target is the stage's offset from the first stage's local position, plus 10 back and
		// 1 up, so the first stage must sit where the camera starts.
		swapEndPos = stages [stageIndex].transform.localPosition - stages  [0].transform.localPosition + (Vector3.back * 10f) + (Vector3.up);

		//Update the ratamount and shit
		shooter.dotReset();
		// reload must come before ratTypesInGoal is cleared, since it adds those counts into
		// typeCounts and sets aliveBalls to the new total.
		reload();
		ballsInGoal = 0;
		playerSuckedNotLast = false;
		soundControl.playSound(soundControl.stageTransition);
		for(int i = 0; i < ValuesGlobal.ratTypeCount; i++){
			ratTypesInGoal[i] = 0;

		}

		//Prevents the bug if there's no  NEXT type in the sequence
		if(typeCounts [currentType] <= 0){

			// If the current type is empty, the lowest-numbered type with stock is picked.
			for(int i = 0; i < ValuesGlobal.ratTypeCount; i++){
				if(typeCounts [i] > 0){
					currentType = i;
					break;
				}

			}
		}

		ratTypeDisplay.iconUpdate( currentType );
		
	}

	void reload(){

		for(int i = 0; i < ValuesGlobal.ratTypeCount; i++){
			typeCounts[i] += ratTypesInGoal[i];
		}


		checkTotalCount();
		aliveBalls = totalCount;

	}


	public void disableStages(){
		GameObject.Find("Backgrounds").SetActive(false);
		for(int i = 0; i < stages.Length; i++){
			// Each stage's sides are switched off along with the stage itself, after the
			// Backgrounds object is hidden.
			stages[i].GetComponent<StageInstance>().sides.gameObject.SetActive(false);
			stages[i].gameObject.SetActive(false);
		}
	}



	public void goalReached(int type){
		// Update reads ballsInGoal to end the stage, and nextStage clears both counters.
		ballsInGoal++;
		ratTypesInGoal[type]++;
	}
}
