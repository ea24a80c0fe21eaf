/*
 * Runs the level-complete screen. It waits for the stage controller to finish initialising. On the
 * frame the stage reports it is ready for the win screen, it saves progress and rewards to
 * PlayerPrefs, lays out one gravestone per dead rat and turns the canvas on. From then on each
 * frame drives a fixed sequence off float timers: the panel scales in, earned stars pop one after
 * another with particle bursts, the snack count and then the dust reward count up, and with three
 * stars a wave runs over the stars and releases a lid reward. The scale-in, star and star-spot
 * timers use scaled time, while the icon, text, wave and grave timers use unscaled time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WinScreen : MonoBehaviour
{
    /// <summary>
    /// Gap, in starTime units, between one star's pop and the next; star i animates on starTime - i
    /// * 0.75.
    /// </summary>
    float starSpawnInterval = 0.75f;
    float delayFromStarToMeter = 0.33f;
	/// <summary>
	/// Set on the frame the win screen is entered, so the setup block in Update runs only once.
	/// </summary>
	bool enterWin;
	Canvas canvas;
	[HideInInspector]
	public StageCtrl stageControl;
    public bool canSpawnAchievements;

	//points to the scaler of the win screen
	public Transform scaler;

    //prefab when a star spawns
    public GameObject starPrefab;
    public GameObject gravePrefab;
    public GameObject blingPrefab;
    public GameObject graveParent;
    public GameObject tutBg;
    public bool startAnimatingAvhievements;
    bool starsDone;
    bool snackTextDone;
    SceneControl sc;

    //prefab for circle when a star spawns
    public GameObject starSpotPrefab;
    
	//prefab background that gets spawned
	public GameObject backgroundPrefab;
	public GameObject particlePrefab;
	public GameObject mulEffectPrefab;

	public GameObject rewardPrefab;

	//text that show the amount of rats that have died
	//and the amount of snacks the player has collected
	public Text ratsLostText;
	public Text cheeseText;
	public Text mulText;
	public Text dustText;

	//icons that change scale to represent certain events
	public Transform starIcon;
	public Transform dustIcon;
	public Transform snackIcon;

	//icon that just spawns if the player survived without any death
	public GameObject ratSurviveIcon;

	public GameObject playedBeforeInfo;

	//the stars displayed on the win screen
	public GameObject[] stars;
	//centers of stars
	public GameObject[] starCenters;

	//milestone points on the bar below the stars
	public Text[] mileStones;

	//the amount of time the stars need to fly over to the pipe
	public float starFlySpeed;
	float starFlyTime;

	//the amount the stars currently present in the pipe
	public int starsInPipe;

	//the maximum stars that can spawn (symbolically 3 :P)
	public int maxStars;

	//the amount of stars that are currently spawned and animating
	int starsAdded;

	//score multiplier that will multiply the snack score
	float multiplier;

	//the multiplier of the multiplier text with integer point precision
	int visualMultiplier;

	//amount of rats before counting off
	int[] ratStartCounts;

	//sprites of graves to be applied on ratgraves
	Sprite[] ratGraves;

	//the amount of rats per level that were lost
	int[] ratCountAmounts;

	//all the particles that should spawn when the screen appears
	//needed to get their emit rate adjusted
	public ParticleSystem[] effects;

	//the speed at which the rat deaths should tick off
	public float ratCountSpeed;
	//the current time of the counter
	float ratCountTime;

	public AnimationCurve iconCurve;
	public float iconSpeed;
	float mulTime;
	float snackTime;
	float dustTime;

	public AnimationCurve spawnCurve;
	public float spawnSpeed;
	float spawnTime;

	public AnimationCurve graveSpawnCurve;
	public float graveSpeed;
	List<float> graveTimes;
	List<GameObject> graves;

	public AnimationCurve textCurve;
	public float textSpeed;
	float textTime;

	public AnimationCurve starCurve;
	public float starSpeed;
	float starTime;

	public AnimationCurve sliderCurve;
	public float sliderSpeed;
	float sliderTime;

	public AnimationCurve dustCurve;

	public AnimationCurve waveCurve;
	public float waveSpeed;
	float waveTime;

	bool hasCountedRats;

	public bool lidSpawned;

	public AnimationCurve rewardCurve;

	public AchievementControl ac;
	public Transform rewardCP;
	public Sprite lidSprite;

	float sliderStartPos;
	int meterAt;

	//bool which determins wether or not to restart on levelchange
	public bool achClaimable;
	bool toBeRestarted;
	public bool playedAlready;

	bool started;

	//amount of stars gained based on collected stars and maximum amount of stars
	public int starCount;

	int starParticleIndex;

	float lastStarSpotTime;

	//the amount the snacks per second will be multiplied by
	float snackMultiplierAmount;

	//multiplier that is displayed as the players gains stars
	int lastMulEffect;

	//can the level be restarted?
	public bool canRestart;

	float lastBlingSpawned;

	public Animator poof;

	// Use this for initialization
	void Start ()
	{
		// The rest of the class reaches the stage, its sounds and scene loading through
		// stageControl and sc, which are fetched here.
		stageControl = GameObject.Find ("StageController").GetComponent<StageCtrl> ();
        sc = stageControl.globalThings.GetComponent<SceneControl>();

		graves = new List<GameObject> ();
		graveTimes = new List<float> ();

		for (int i = 0; i < effects.Length; i++) 
		{
			// Emission starts at zero so the celebration particles stay idle until setRates raises
			// them after the screen opens.
			ParticleSystem.EmissionModule emission = effects[i].emission;
			emission.rateOverTime = 0;
		}

		scaler.transform.localScale = Vector3.zero;

		// The animator is frozen here and resumed with speed 1 when the win screen is entered.
		poof.speed = 0;

		meterAt = PlayerPrefs.GetInt ("mqa");

        // Starting the pulse timers at 1 leaves the icons at the end of iconCurve; a pulse replays
        // only when one of these timers is set back to 0.
        mulTime = 1;
        snackTime = 1;
        dustTime = 1;
	}

	/// <summary>
	/// Called once from Update, on the first frame in which the stage controller reports it has
	/// initiated; only then are the canvas and the grave sprites read.
	/// </summary>
	void lateStart()
	{
		canvas = GetComponent<Canvas> ();

		ratCountAmounts = new int[5];
		ratStartCounts = new int[5];

		ratGraves = stageControl.globalThings.graveStones;

		started = true;
	}

	void Update()
	{
		// Nothing else in Update may run until lateStart has run, because canvas and the grave
		// arrays are still unset.
		if (!started) 
		{
			if (stageControl.hasInitiated) {
				lateStart ();
			}
			return;
		} 

		// enterWin keeps this one-time setup from repeating while readyForWinScreen stays true.
		if (stageControl.readyForWinScreen && !enterWin) 
		{
			stageControl.levelWon = false;
			stageControl.storeRats ();
			enterWin = true;
			canvas.enabled = true;

			GameObject bg = Instantiate (backgroundPrefab);
			bg.GetComponent<Canvas> ().worldCamera = Camera.main;

			starFlyTime = 2;

			// Random factor for the dust reward, drawn once and used by both the saved amount and
			// the on-screen count, so the two agree.
			snackMultiplierAmount = Random.Range(7f,9.5f);

            // The counters must hold plain integers, because the counting code below parses them
            // back with int.Parse.
            cheeseText.text = "0";
            mulText.text = "0";
            dustText.text = "0";

            // The collected share is scaled to three and rounded. For example, 5 of 8 gives 1.875
            // and so 2; RoundToInt rounds halves to even, so 1 of 6 (0.5) gives 0 and 1 of 2 (1.5)
            // gives 2.
            starCount = Mathf.RoundToInt(((float)stageControl.starsCollected / stageControl.allStarsInLevel) * 3);

            // The "sgl" key for this level holds its best stars and is saved on the first win,
            // even one with no stars, so a missing key means it was never won before. This check
            // and the one below must run before the best is raised further down.
            if (!PlayerPrefs.HasKey("sgl" + PlayerPrefs.GetInt("ltbl")))
            {
                // highestlevel is stored as the current ltbl plus two, and the same number is
                // passed to UpdateScore.
                int toAdd = 2;

                PlayerPrefs.SetInt("highestlevel", PlayerPrefs.GetInt("ltbl") + toAdd);

                playedAlready = false;

                bool fullStars = true;

                if (starCount < 3)
                {
                    fullStars = false;
                }

                // The score is sent only when a username is stored.
                if (PlayerPrefs.GetString("username") != string.Empty)
                {
                    stageControl.globalThings.GetComponent<NearUsers>().UpdateScore(PlayerPrefs.GetInt("ltbl") + toAdd, fullStars);
                }
                
            }
            else
            {
                playedAlready = true;
                playedBeforeInfo.SetActive(true);

                // On a replay, UpdateCompetitive runs only when this run earns three stars and the
                // stored best was below three, which is the level's first three-star clear.
                if(starCount == 3)
                {
                    if (PlayerPrefs.GetInt("sgl" + PlayerPrefs.GetInt("ltbl")) < 3)
                    {
                        stageControl.globalThings.GetComponent<NearUsers>().UpdateCompetitive();
                    }
                }
            }
            
			// The stored best only rises, except on a first win, where the current result is
			// written whatever it is, creating the key.
			if(starCount > PlayerPrefs.GetInt("sgl" + PlayerPrefs.GetInt("ltbl")) || !playedAlready)
			{
				PlayerPrefs.SetInt ("sgl" + PlayerPrefs.GetInt("ltbl"), starCount);
			}
				
            multiplier = 1;
            
			if (starCount == 3) {
				multiplier = 3;
			}

			if (starCount == 2) {
				multiplier = 2;
			}

			// The dust reward is saved at once, before any animation. For example, 4 snacks, two
			// stars and a factor of 8 add RoundToInt(4 * 2 * 8) = 64.
			PlayerPrefs.SetInt ("dust", PlayerPrefs.GetInt ("dust") + Mathf.RoundToInt (stageControl.starsCollected * multiplier*snackMultiplierAmount));

			// The spot burst at 0.22 s comes before steady emission starts at 0.4 s.
			Invoke ("setRates", 0.4f);
			Invoke ("burstSpots", 0.22f);

			stageControl.soundControl.playSound (stageControl.soundControl.winScreenMusic);
			stageControl.soundControl.playSound (stageControl.soundControl.applause);

			// With deaths, the label starts at zero and graveAnimUpdate raises it as each grave
			// finishes appearing.
			if (stageControl.deadRatTypes.Count > 0) {
				ratsLostText.text = "Rats lost: 0";
			} else {
				ratsLostText.text = "Rats survived!";
				ratSurviveIcon.SetActive (true);
			}

			float graveInterval = 30;

			stageControl.readyForAchievements = true;

			// Graves are spaced 30 apart and centred on the row. With fewer than five, all shift
			// left one step; from the sixth on they move 35 down and 150 left into a second row.
			// With 7 deaths, the first row runs from -105 to 15, and graves 5 and 6 sit under the
			// first two at -105 and -75.
			for (int i = 0; i < stageControl.deadRatTypes.Count; i++) 
			{
				Vector2 positionModifier = Vector2.zero;

				if (i > 4) {
					positionModifier = Vector2.down * 35 + Vector2.left * graveInterval * 5;
				}

				if (stageControl.deadRatTypes.Count < 5) {
					positionModifier = Vector2.left * graveInterval;
				}

				GameObject grave = Instantiate (gravePrefab);
				grave.transform.localScale = Vector3.zero;
				grave.transform.SetParent (graveParent.transform);
				grave.GetComponent<RectTransform> ().anchoredPosition = positionModifier + (Vector2.right * i * graveInterval) - (Vector2.right*stageControl.deadRatTypes.Count*graveInterval/2);
				// Each dead rat's type is the index into the grave sprite array.
				grave.GetComponent<Image> ().sprite = ratGraves[stageControl.deadRatTypes[i]];
				graves.Add (grave);
				// A negative start time staggers the graves: grave i begins growing only after its
				// timer climbs from -i/3 to 0.
				graveTimes.Add((-(float)i/3));

			}

			// The half-step shift applies to the whole row; with 3 deaths the graves end centred
			// at -60, -30 and 0.
			graveParent.GetComponent<RectTransform> ().anchoredPosition += Vector2.right * graveInterval/2;

			// All three stars are hidden first; starAnimUpdate later scales in only the earned
			// ones.
			for (int i = 0; i < 3; i++) 
			{
				stars [i].transform.localScale = Vector3.zero;
			}

			poof.speed = 1;
		}

        if (canvas.isActiveAndEnabled)
        {
            canSpawnAchievements = true;

            mulTime += Time.unscaledDeltaTime * iconSpeed;
            snackTime += Time.unscaledDeltaTime * iconSpeed;
            dustTime += Time.unscaledDeltaTime * iconSpeed;
            lastBlingSpawned += Time.unscaledDeltaTime;

            starIcon.localScale = Vector3.one * iconCurve.Evaluate(mulTime);
            snackIcon.localScale = Vector3.one * iconCurve.Evaluate(snackTime);
            // The dust icon uses the curve inverted: it grows by 0.4 times the amount iconCurve
            // falls below 1.
            dustIcon.localScale = Vector3.one + (Vector3.one * (1 - iconCurve.Evaluate(dustTime)) * 0.4f);

            // Phase one scales the panel in on scaled time; when its timer passes 1 it is clamped
            // and the achievement animation may start.
            if (spawnTime < 1)
            {
                spawnTime += Time.deltaTime * spawnSpeed;

                if (spawnTime > 1)
                {
                    spawnTime = 1;
                    startAnimatingAvhievements = true;
                }

                scaler.transform.localScale = Vector3.one * spawnCurve.Evaluate(spawnTime);
            }
            else
            {
                // The three-star wave below begins only once starAnimUpdate marks the stars as
                // done.
                if (!starsDone)
                {
                    starAnimUpdate();
                }
                else
                {
                    if (starCount == 3)
                    {
                        //waveanimation

                        if(waveTime < 1.61f)
                        {
                            // Each star follows waveCurve 0.3 behind the one before, so star 2
                            // runs 0.6 behind star 0.
                            waveTime += Time.unscaledDeltaTime * waveSpeed;

                            if(waveTime < 1.6f)
                            {
                                for (int i = 0; i < 3; i++)
                                {
                                    stars[i].transform.localScale = Vector3.one * waveCurve.Evaluate(waveTime - i * 0.3f);
                                }

                                // The lid reward is created once, as the wave passes 0.9, as a
                                // child of the third star, and is sent from there toward rewardCP.
                                if(waveTime > 0.9f && !lidSpawned)
                                {
                                    lidSpawned = true;

                                    GameObject rew = Instantiate(rewardPrefab, stars[2].transform);
                                    rew.transform.localScale = (Vector3.one - Vector3.right*0.2f)*0.92f;
                                    Reward reward = rew.GetComponent<Reward>();
                                    reward.moveCurve = rewardCurve;
                                    reward.rotateCurve = ac.rotateCurve;
                                    reward.scaleCurve = ac.scaleCurve;
                                    reward.speed = 0.47f;
                                    reward.startPos = stars[2].transform.position;
                                    reward.checkPointPos = rewardCP.position;

                                    rew.GetComponent<Image>().sprite = lidSprite;
                                    rew.transform.GetChild(0).GetComponent<Text>().text = string.Empty;

                                    reward.fastStart();

                                    stageControl.soundControl.playSound(stageControl.soundControl.lidWin);

                                }
                            }
                            else
                            {
                                // From 1.6 the stars are set back to full scale; past 1.61 the
                                // outer check stops updating the wave.
                                for (int i = 0; i < 3; i++)
                                {
                                    stars[i].transform.localScale = Vector3.one;
                                }
                            }
                        }
                    }
                }

                // The snack counter runs alongside the stars, counting cheeseText up to
                // starsCollected over 1 / textSpeed seconds.
                if (!snackTextDone)
                {
                    textTime += Time.unscaledDeltaTime * textSpeed;

                    if (textTime > 1)
                    {

                        // textTime is reset to 0 so the dust count below starts from the beginning
                        // of its curve.
                        textTime = 0;
                        snackTextDone = true;

                        cheeseText.text = string.Empty + stageControl.starsCollected;

                    }
                    else
                    {
                        int newCount = Mathf.RoundToInt(stageControl.starsCollected * textCurve.Evaluate(textTime));

                        // The snack icon pulse restarts when the shown number changes, but no more
                        // than once per 0.19 of pulse time, so a fast count does not restart it
                        // every frame.
                        if (newCount != int.Parse(cheeseText.text))
                        {
                            if (snackTime > 0.19f)
                            {
                                snackTime = 0;
                            }

                        }

                        cheeseText.text = string.Empty + newCount;
                       
                    }

                }
                else
                {

                    // textTime is exactly 0 only on the first frame after the snack count
                    // finishes, so the sound starts once.
                    if (textTime == 0)
                    {
                        //counting up
                        stageControl.soundControl.startDustDiling();
                    }

                    textTime += Time.unscaledDeltaTime * textSpeed;

                    // After finishing, every later frame passes this check again, clamps to 1 and
                    // writes the same final total.
                    if (textTime > 1)
                    {
                        textTime = 1;

                        snackTextDone = true;

                        stageControl.soundControl.stopDustDiling();

                        // The final value uses the same formula as the amount saved on entry.
                        dustText.text = string.Empty + Mathf.RoundToInt(stageControl.starsCollected*multiplier*snackMultiplierAmount);
                    }
                    else
                    {
                        int newCount = Mathf.RoundToInt(stageControl.starsCollected * multiplier * snackMultiplierAmount * dustCurve.Evaluate(textTime));

                        if (newCount != int.Parse(dustText.text))
                        {
                            if (dustTime > 0.19f)
                            {
                                dustTime = 0;
                            }
                        }

                        dustText.text = string.Empty + newCount;

                    }
                    
                }

                // Blings start once the snack count is done. The timer resets to a random 0 to 0.6
                // s, so the next bling follows 0.9 to 1.5 s later.
                if (snackTextDone && lastBlingSpawned > 1.5f)
                {
                    spawnBlingAtDust();
                    lastBlingSpawned = Random.Range(0f, 0.6f);
                }

                graveAnimUpdate();

                // Every 0.55 s of scaled time, each earned star whose pop has started gets a new
                // spot with a random angle and spin. The middle star's spot is 1.3 times larger.
                if(lastStarSpotTime > 0.55f)
                {
                    for (int i = 0; i < starCount; i++)
                    {
                        if (starTime > i * starSpawnInterval)
                        {
                            GameObject obj = Instantiate(starSpotPrefab);
                            obj.transform.SetParent(starCenters[i].transform, false);

                            if(i == 1)
                            {
                                obj.transform.localScale *= 1.3f;
                            }

                            obj.transform.eulerAngles = Vector3.forward * Random.Range(0, 360);

                            obj.GetComponent<StarSpot>().angularSpeed = Random.Range(-40f, 40f);
                        }
                    }

                    lastStarSpotTime = 0;
                }

                lastStarSpotTime += Time.deltaTime;

            }
        }
       		
	}

    void spawnMulEffect()
    {
        // Each call shows the next label, 1x, 2x, 3x, one per star burst.
        lastMulEffect++;

        GameObject mulText = Instantiate(mulEffectPrefab, scaler);
        mulText.transform.localPosition = Vector3.zero;
        mulText.GetComponent<Text>().text = lastMulEffect + "x";
	}

    void spawnBlingAtDust()
    {
		GameObject bling = Instantiate(blingPrefab, dustIcon);
		// The bling appears up to 80 units either side of the dust icon and 20 to 60 above it.
		bling.transform.localPosition = Vector3.right * Random.Range(-80f,80f) + Vector3.up*Random.Range(20f,60f);
		bling.GetComponent<Bling>().fastStart();
	}

	void addStarMul()
	{
		// Shows the multiplier reached so far (any value other than 2 or 3 shows 1) and replays
		// the star icon pulse.
		visualMultiplier++;

		if (visualMultiplier == 3) 
		{
			mulText.text = "3";
		}
		else if (visualMultiplier == 2) {
			mulText.text = "2";
		} else 
		{
			mulText.text = "1";
		}

		mulTime = 0;
	}

	void starParticleBurst(int star)
	{
		// Each burst queues a multiplier label after 0.3 s and sends 14 UI particles from the
		// star's centre to the dust icon.
		Invoke ("spawnMulEffect", 0.3f);

		for (int i = 0; i < 14; i++) 
		{
			GameObject splash = Instantiate (particlePrefab,starCenters[star].transform);
			splash.transform.localPosition = Vector3.zero;
			UIParticle p = splash.GetComponent<UIParticle> ();
			p.targetPos = dustIcon.position;
			p.fastStart ();
		}
	}

	void starAnimUpdate()
	{
		// starsDone is set once starTime passes starCount * 0.75, for example 1.5 for two stars.
		// With zero stars none of the checks match, and the loop has nothing to scale.
		starTime += Time.deltaTime * starSpeed;

        if (starTime > starSpawnInterval * 3 && starCount == 3)
        {
            starsDone = true;
        }
        else if (starTime > starSpawnInterval*2 && starCount > 1 && starCount == 2)
        {
            starsDone = true;
        }

        if(starCount == 1 && starTime > starSpawnInterval)
        {
            starsDone = true;
        }

		for (int i = 0; i < starCount; i++)
        {
			// starParticleIndex makes each star burst once, in order, 0.15 after its own start;
			// its multiplier step follows 0.85 s later.
			if (starTime - i * starSpawnInterval > 0.15f && i == starParticleIndex) 
			{
				starParticleIndex++;
				starParticleBurst (i);
                Invoke("addStarMul", 0.85f);
			}

			// Once the stars are done, the third star is held at full scale instead of following
			// starCurve.
			if(starsDone && i == 2)
            {
                stars[i].transform.localScale = Vector3.one;
            }
            else
            {
                stars[i].transform.localScale = Vector3.one * starCurve.Evaluate(starTime - i * starSpawnInterval);
            }
			
		}
	}

	void graveAnimUpdate()
	{
		for (int i = 0; i < stageControl.deadRatTypes.Count; i++) 
		{
			// A grave stops updating once its timer reaches 1, and the label then shows i + 1.
			// Because the graves finish in order, the label counts up to the total.
			if (graveTimes [i] < 1) 
			{
				graveTimes [i] += Time.unscaledDeltaTime * graveSpeed;

				if (graveTimes [i] > 1) {
					graveTimes [i] = 1;
					ratsLostText.text = "Rats lost: " + (i + 1);
                    
				}

				graves [i].transform.localScale = Vector3.one * graveSpawnCurve.Evaluate (graveTimes [i]);
			}
		}
	}

	void setRates()
	{
		for (int i = 0; i < effects.Length; i++) 
		{
			ParticleSystem.EmissionModule emission = effects[i].emission;

			// The first two systems, which also get the 9-particle burst in burstSpots, emit 5.4
			// per second; the rest emit 2.1.
			if (i < 2) {
				emission.rateOverTime = 5.4f;
			} 
			else 
			{	
				emission.rateOverTime = 2.1f;
			}
		}
	}

	void burstSpots()
	{
		effects [0].Emit (9);
		effects [1].Emit (9);
	}

	/// <summary>
	/// Marks the level for replay, so loadNextLevel reloads LevelBase without advancing ltbl.
	/// </summary>
	public void setToBeRestarted()
	{
		toBeRestarted = true;
	}

    //method that is called when the player clicks the next level button in the winscreen
	public void loadNextLevel()
	{
		// The dust counting sound may still be running, so each exit stops it before changing
		// scene.
		stageControl.soundControl.stopDustDiling ();

		if (!toBeRestarted) {
			PlayerPrefs.SetInt ("ltbl", PlayerPrefs.GetInt ("ltbl") + 1);
		}

		sc.loadScene("LevelBase");
	}

	public void loadLevelMenu()
	{
		stageControl.soundControl.stopDustDiling ();

		sc.loadLevelSelect();
	}

	public void gotoMeta()
	{
		stageControl.soundControl.stopDustDiling ();
        sc.loadSceneWithLoadingScreen("Meta");
	}
}
