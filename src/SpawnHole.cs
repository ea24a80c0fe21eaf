/*
 * Shows one rat-brewing hole as empty, counting down or ready to collect. SpawnHoleController sets
 * the brew type, start stamp, unlock seconds and reduce seconds through holeReset, and keeps
 * secondsGone current. The hole turns these into secondsLeft and its visuals each frame. Clicks
 * and hover only write indices back to the controller, which acts on them in its own Update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpawnHole : MonoBehaviour
{
	MetaControl metaControl;

	[HideInInspector]
	public int index;

	public int brewingRatType;

	public int ratCount;

	public int startedBrewTime;

	public int unlockSeconds;

	public int reduceSeconds;
	
	public Sprite rat;

	public bool collectable;

	public Text timerText;

	public Image ratIcon;
	
	public Sprite opened;

	public Sprite closed;
	
	public SpawnHoleController control;
	
	private int tillUnlock;

	public GameObject cheesePrefab;
	
	private float lastAddedReduce;

	public Transform cheeseIcons;

	public List<GameObject> cheeses; 

	/// <summary>
	/// Never assigned, so it keeps the default all-zero colour, which is fully transparent and
	/// hides ratIcon.
	/// </summary>
	private Color transparent;

	public float secondsLeft;

	private bool started;

	private AnimatorHelper ah;

	private float lastBlink;

	private float waitForBlink;

	// Use this for initialization
	void Start ()
	{
		// The controller may already have run overStart through holeReset, which must happen
		// before addCheese; the flag stops a second setup here.
		if (!started)
		{
			overStart();
		}
	}

	public void overStart()
	{
		metaControl = GameObject.Find("MetaCanvas").GetComponent<MetaControl>();
		
		ah = transform.Find("Blinker").GetComponent<AnimatorHelper>();
		
		ah.stopAtStart();

		waitForBlink = Random.Range(3f, 11f);
		
		cheeses = new List<GameObject>();
		
		control = transform.parent.GetComponent<SpawnHoleController>();

		index = transform.GetSiblingIndex();

		started = true;
	}

	// Update is called once per frame
	void Update ()
	{
		if (brewingRatType >= 0)
		{
			// For example, unlockSeconds 600, a start at 1000, secondsGone 1200 and reduceSeconds
			// 100 give 600 - (200 + 100) = 300.
			secondsLeft = unlockSeconds - (control.secondsGone - startedBrewTime + reduceSeconds);
			
			if (secondsLeft > 0)
			{
				timerText.text = getTimeLeftText();

				timerText.color = metaControl.timerColor;
				
				ratIcon.color = transparent;
				
				GetComponent<Image>().sprite = opened;
				
				cheeseIcons.gameObject.SetActive(true);
				
				collectable = false;
				
				updateBlinker();
			}
			else
			{
				// Runs only on the first ready frame, so the cheese icons are destroyed once.
				if (!collectable)
				{
					foreach (GameObject gameobject in cheeses)
					{
						Destroy(gameobject);
					}
					
					cheeses = new List<GameObject>();
				}

				ratIcon.color = Color.white;

				timerText.color = metaControl.collectColor;
				
				timerText.text = "Collect!";
			
				GetComponent<Image>().sprite = opened;
				
				cheeseIcons.gameObject.SetActive(false);

				collectable = true;

				control.anyHoleFilled = true;
			}
		}
		else
		{
			timerText.text = "Empty";
			
			timerText.color = Color.white;

			ratIcon.color = transparent;

			// An empty hole reports the largest time left instead of a stale value.
			secondsLeft = float.MaxValue;
			
			GetComponent<Image>().sprite = closed;
		}
	}

	private void updateBlinker()
	{
		lastBlink += Time.unscaledDeltaTime;

		// Blinks play at random gaps of 3 to 11 seconds of unscaled time, counted only while the
		// hole is brewing.
		if (lastBlink > waitForBlink)
		{
			ah.playAtStart();
			
			lastBlink = 0;

			waitForBlink = Random.Range(3f, 11f);
		}
	}

	public void addCheese(int whatType)
	{
		control.sc.playSound(control.sc.cheeseToHole);
		
		GameObject newCheese = Instantiate(cheesePrefab, cheeseIcons);
	
		// Each new cheese is shifted 35 units further left for every cheese already present, and a
		// sixth of the screen height down.
		newCheese.transform.position += Vector3.left * 35 * cheeses.Count + Vector3.down * Screen.height / 6;

		newCheese.transform.localScale *= 0.5f;
		
		newCheese.GetComponent<Image>().sprite = metaControl.globalThings.cheeseIcons[whatType];
		
		cheeses.Add(newCheese);
	}

	public void wasClicked()
	{
		if (secondsLeft <= 0 && brewingRatType >= 0)
		{
			control.wasClickedIndex = index;
		}
	}

	public void onHover()
	{
		control.hoverIndex = index;
	}
	
	public void quitHover()
	{
		control.hoverIndex = -1;
	}

	/// <summary>
	/// Works on a copy of secondsLeft: the tray, the ad button and clicks read the field between
	/// updates.
	/// </summary>
	private string getTimeLeftText()
	{
		string timeLeft = string.Empty;
		
		bool secondsLocked = true;

		float secondsLeft = this.secondsLeft;

		// 3725 seconds gives "1h 2m ", with seconds dropped once hours are shown; 125 gives "2m
		// 5s".
		if (secondsLeft / 3600 >= 1)
		{
			timeLeft += Mathf.FloorToInt(secondsLeft / 3600) + "h ";

			secondsLeft -= Mathf.FloorToInt(secondsLeft / 3600) * 3600;
			
			secondsLocked = false;
		}

		if (secondsLeft / 60 >= 1)
		{
			timeLeft += Mathf.FloorToInt(secondsLeft / 60) + "m ";

			secondsLeft -= Mathf.FloorToInt(secondsLeft / 60) * 60;
		}

		if (secondsLocked)
		{
			timeLeft += Mathf.RoundToInt(secondsLeft) + "s";
		}
		
		return timeLeft;
	}
}
