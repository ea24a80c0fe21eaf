/*
 * Runs the row of spawn holes under this object. It restores each hole from PlayerPrefs at Start,
 * advances a shared seconds-since-boot clock, applies timed speed-ups to every brewing hole, and
 * turns a collected hole into rat icons that fly to the MetaTray. Holes report clicks and hover by
 * writing wasClickedIndex and hoverIndex, which Update consumes. holeReset fills, empties and
 * saves a hole, and all times are device uptime in seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpawnHoleController : MonoBehaviour
{
	public bool anyHoleFilled;
	
	public bool anyHoleCollected;
	
	public bool anyCheeseDragged;
	
	public bool doubleCheeseDragged;
	
	public long secondsGone;
	
	// for sping to count secnods to boot
	float secondCount;

	public bool spedUp;
	
	public AnimationCurve speedCurve;
	
	private float speedTime;
	
	public MetaTray tray;
	
	public Transform ratInfos;
	
	public TutorialPopup tutPopup;
	
	public SpawnHole[] holes;
	
	private int[] holesStartRed;
	
	public Sprite[] ratIcons;
	
	public int wasClickedIndex;
	
	public int hoverIndex;

	private GlobalThings gt;
	
	private GameObject[] ratTargets; 

	private List<Transform> startHole;
	
	public List<Image> chosenRatIcons;
	
	// Prefab for the rat images / icons that fly to meta tray after the timer is off.
	public GameObject ratIconPrefab;
	
	public GameObject visualRedPrefab;

	public AnimationCurve flyCurve;

	public float flySpeed;
	
	private List<int> flyingTypes;

	private List<float> flyingTimes;
	
	public SoundControl sc;

	private bool infinite;

	private bool redVisualsSpawned;

	// Use this for initialization
	void Start ()
	{
		gt = GameObject.Find("GlobalControl").GetComponent<GlobalThings>();

		sc = gt.transform.Find("SoundControl").GetComponent<SoundControl>();
		
		ratIcons = gt.ratIcons;
				
		wasClickedIndex = -1;

		hoverIndex = -1;

		secondsGone = getSecondsFromBoot();
		
		holes = new SpawnHole[transform.childCount];

		holesStartRed = new int[holes.Length];
		
		chosenRatIcons = new List<Image>();
		
		startHole = new List<Transform>();

		flyingTimes = new List<float>();
		
		flyingTypes = new List<int>();

		ratTargets = new GameObject[ratInfos.childCount];
		
		for (int i = 0; i < ratInfos.childCount; i++)
		{
			ratTargets[i] = ratInfos.GetChild(i).gameObject;
		}
		
		for (int i = 0; i < holes.Length; i++)
		{
			holes[i] = transform.GetChild(i).GetComponent<SpawnHole>();

			// load holes
			
			int stamp = PlayerPrefs.GetInt("rht" + i);
			
			// A stamp later than the current uptime cannot come from this boot's clock, so it is
			// cleared to 0.
			if (stamp > secondsGone)
			{
				stamp = 0;
			}
			
			int newRatType = PlayerPrefs.GetInt("rhbt" + i, -1);
			
			// onLoad makes holeReset run the hole's own setup first and restore its saved rat
			// count and reduction.
			holeReset(i, newRatType, stamp, true);
		}

		if (PlayerPrefs.GetInt("td0") == 0)
		{
			// infinite raises the next speed-up's multiplier from 1800 to 4000; it is cleared when
			// that speed-up ends.
			infinite = true;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Start speedup logic
		if (spedUp)
		{
			speedTime += Time.unscaledDeltaTime * 0.6f;

			if (speedTime > 1)
			{
				speedTime = 1;
			}

			for (int i = 0; i < holes.Length; i++)
			{
				if (holes[i].brewingRatType >= 0)
				{
					// One red effect is spawned per brewing hole, only on the first frame of a
					// speed-up.
					if (!redVisualsSpawned)
					{
						GameObject visual = Instantiate(visualRedPrefab, holes[i].transform);

						visual.GetComponent<MulEffect>().startPos = Vector3.up * 90;
					}

					if (!infinite)
					{
						// The bonus is added to the reduction saved by startSpeedUp, so it does
						// not stack across frames. If speedCurve ends at 1, the hole gains 1800
						// seconds.
						holes[i].reduceSeconds = holesStartRed[i] + Mathf.RoundToInt(speedCurve.Evaluate(speedTime) * 1800);
					}
					else
					{
						holes[i].reduceSeconds = holesStartRed[i] + Mathf.RoundToInt(speedCurve.Evaluate(speedTime) * 4000);
					}
					
					if (speedTime == 1)
					{
						PlayerPrefs.SetInt("rhc" + i, holes[i].reduceSeconds);
					}
				}
			}

			redVisualsSpawned = true;

			if (speedTime == 1)
			{
				spedUp = false;

				infinite = false;

				speedTime = 0f;
			}
		}
		else
		{
			redVisualsSpawned = false;
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			hideTutorial();
		}

		if (spedUp)
		{
			tray.hoverIndex = -1;
		}
		else
		{
			tray.hoverIndex = hoverIndex;
		}
		
		// spawn icons after hole is collected and the collection animation should start to play
		if (wasClickedIndex >= 0)
		{
			// flying rats effect for the strange random icons:
			for (int i = 0; i < holes[wasClickedIndex].ratCount; i++)
			{
				GameObject newRatIcon = Instantiate(ratIconPrefab, ratInfos);
				
				startHole.Add(holes[wasClickedIndex].transform);
				
				newRatIcon.transform.position = holes[wasClickedIndex].transform.position;

				chosenRatIcons.Add(newRatIcon.GetComponent<Image>());
				
				chosenRatIcons[chosenRatIcons.Count -1].sprite = gt.ratIcons[holes[wasClickedIndex].brewingRatType];
	
				chosenRatIcons[chosenRatIcons.Count - 1].enabled = true;

				// Start times are negative and staggered 0.6 apart, so the icons wait at the hole.
				// With 3 rats they are -1.2, -0.6 and 0, and the last icon created leaves first.
				flyingTimes.Add((holes[wasClickedIndex].ratCount - (i+1)) * -0.6f);
				
				flyingTypes.Add(holes[wasClickedIndex].brewingRatType);
			}
			
			// The hole is emptied in the same frame; the flying icons keep their own copies of the
			// type and start hole.
			holeReset(wasClickedIndex);
			
			wasClickedIndex = -1;
		}

		// tick over each second:
		if (secondCount > 1)
		{
			secondCount = 0;

			// secondsGone refreshes about once a second, so the hole countdowns step in whole
			// seconds.
			secondsGone = getSecondsFromBoot();
		}
		
		// move the icons that flying from the hole to the meta tray:
		for (int i = 0; i < flyingTimes.Count; i++)
		{
			// The four lists are parallel and share index i. Finished entries stay at 1 and are
			// skipped, and this class only appends to the lists.
			if (flyingTimes[i]< 1)
			{
				// The spawn sound plays once, on the frame the time crosses from zero or below to
				// above zero.
				if (flyingTimes[i] <= 0 && flyingTimes[i] + Time.deltaTime * flySpeed > 0)
				{
					sc.playRatSound("spawn", flyingTypes[i]);
				}

				// Vector3.Lerp clamps t to 0..1, so waiting icons sit on the hole. ratTargets is
				// indexed by rat type, with child i of ratInfos as the target for type i.
				chosenRatIcons[i].GetComponent<RectTransform>().position =
					Vector3.Lerp(startHole[i].position, ratTargets[flyingTypes[i]].transform.position, flyingTimes[i]) +
					Vector3.up * flyCurve.Evaluate(flyingTimes[i]) * 245;
				
				chosenRatIcons[i].transform.localScale = Vector3.one * (flyCurve.Evaluate(flyingTimes[i]) + 0.7f);
				
				flyingTimes[i] += Time.deltaTime * flySpeed;

				if (flyingTimes[i] > 1)
				{
					// Clamping to 1 takes the entry out of the loop, so each rat reaches the tray
					// once.
					chosenRatIcons[i].enabled = false;
					
					tray.collectRat(flyingTypes[i]);

					flyingTimes[i] = 1;
				}
			}
		}
		
		// update time since boot
		secondCount += Time.unscaledDeltaTime;
	}

	// ratType determines what type of rats to spawn, if -1 then empties hole
	public void holeReset(int index, int ratType = -1, int stamp = -1, bool onLoad = false)
	{
		if (onLoad)
		{
			holes[index].overStart();
		}
		
		if (ratType == -1)
		{
			holes[index].ratCount = 0;
		}
		
		if (ratType >= 0)
		{
			// A new brew holds one rat; only a load restores a larger saved count.
			holes[index].ratCount = 1;
		}

		if (onLoad)
		{
			if (ratType >= 0)
			{
				holes[index].ratCount = PlayerPrefs.GetInt("rhrc" + index);
				
				holes[index].reduceSeconds = PlayerPrefs.GetInt("rhc" + index);
			}
			else
			{
				holes[index].ratCount = 0;
				
				holes[index].reduceSeconds = 0;
				
				PlayerPrefs.SetInt("rhrc" + index, 0);
				
				PlayerPrefs.SetInt("rhc" + index, 0);
			}
		}
		else
		{
			PlayerPrefs.SetInt("rhrc" + index, holes[index].ratCount);

			holes[index].reduceSeconds = 0;
		}
		
		// if does not have a stamp, createn uno
		if (stamp == -1)
		{
			stamp = Mathf.RoundToInt(secondsGone);
		}
		
		holes[index].brewingRatType = ratType;

		holes[index].startedBrewTime = stamp;
		
		PlayerPrefs.SetInt("rhbt" + index, ratType);
		
		PlayerPrefs.SetInt("rht" + index, stamp);
		
		holes[index].index = index;

		
		if (ratType >= 0)
		{
			// With a spawn time of 300 and 3 rats, unlockSeconds is 900.
			holes[index].unlockSeconds = ValuesGlobal.spawnTimes[ratType] * holes[index].ratCount;
			
			holes[index].ratIcon.sprite = ratIcons[ratType];

			for (int i = 0; i < holes[index].ratCount; i++)
			{
				holes[index].addCheese(ratType);
			}
			
			// The stored reduction is read back here. Emptying a hole writes 0 to it, so a brew
			// started on an emptied hole begins with no reduction.
			holes[index].reduceSeconds = PlayerPrefs.GetInt("rhc" + index);
		}
		else
		{
			PlayerPrefs.SetInt("rhc"+index, 0);
		}
	}

	public void startSpeedUp()
	{
		for (int i = 0; i < holes.Length; i++)
		{
			// Takes a snapshot of each hole's current reduction as the base that Update adds the
			// curve bonus to.
			holesStartRed[i] = holes[i].reduceSeconds;
		}
		
		speedTime = 0f;
		
		spedUp = true;
	}

	public void triggerTutorial(int type)
	{
		tutPopup.askToSpawn(type, ratInfos.GetChild(type).position);
	}
	
	public void hideTutorial()
	{
		tutPopup.hideTut();
	}
	
	public static int getSecondsFromBoot()
	{
		// get realtime since device boot
		if (Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass SystemClock = new AndroidJavaClass("android.os.SystemClock"))
			{
				// elapsedRealtime is milliseconds since boot, including deep sleep, rounded here
				// to whole seconds.
				return Mathf.RoundToInt(SystemClock.CallStatic<long>("elapsedRealtime") / 1000f);
			}
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return (int)Bonjour.GetUpTIme();			
		}
		
		return Mathf.RoundToInt(Time.realtimeSinceStartup);
	}

	public static bool isSpeededUp()
	{
		// With tssu 5000 and sul 2, this is true until uptime reaches 12200.
		if (PlayerPrefs.GetInt("tssu") + PlayerPrefs.GetInt("sul")*3600 > getSecondsFromBoot())
		{
			return true;
		}

		return false;
	}

	public static int calcTimeRemaining(int startTime, int duration, int boostStart, int boostLength)
	{
		int timeLeft = 0;
		
		if (boostStart != 0 && boostStart < startTime && startTime - boostStart < boostLength * 3600)
		{
						
		}
		
		return timeLeft;
	}
}
