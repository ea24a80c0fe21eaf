using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the countdown until fiesta can start again, stored as a boot-time stamp under "fiest".
/// </summary>
public class RatFiestaTimerTextUpdate : MonoBehaviour
{
	public Text updateText;
	
	public int unlockSeconds;

	public static bool timesUp = false;

	public string startFiesta = "Start fiesta!";

	// Use this for initialization
	void Start ()
	{
		updateText = GetComponent<Text>();

		// If fiesta PlayerPref is ahead, it means it sets in the past, so resetting it to 0
		if (PlayerPrefs.GetInt("fiest") > SpawnHoleController.getSecondsFromBoot())
		{
			PlayerPrefs.SetInt("fiest", 0);
		}
		
		if (Application.isEditor)
		{
			unlockSeconds = 10;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// In the editor the fiesta is always available.
		if (Application.isEditor || (float)SpawnHoleController.getSecondsFromBoot() - (float)PlayerPrefs.GetInt("fiest") > unlockSeconds)
		{
			updateText.text = "Start\nfiesta!";
			
			timesUp = true;
		}
		else
		{
			// timesUp is static, so once any instance sees the timer expire the countdown text
			// stops updating until resetFiestaTimer starts a new wait.
			if (!timesUp)
			{
				updateText.text = getTimeLeftText(unlockSeconds - (SpawnHoleController.getSecondsFromBoot() - PlayerPrefs.GetInt("fiest")));
			}
		}
	}
	
	public void resetFiestaTimer()
	{
		PlayerPrefs.SetInt("fiest", SpawnHoleController.getSecondsFromBoot());
		timesUp = false;
	}

	/// <summary>
	/// Formats seconds as "Xh Ym" above an hour, otherwise "Ym Zs" or "Zs"; 3725 gives "1h 2m ".
	/// </summary>
	public string getTimeLeftText(float secondsLeft)
	{
		string timeLeft = string.Empty;
		
		bool secondsLocked = true;
		
		float timeLeftRef = secondsLeft;

		if (timeLeftRef / 3600 > 1)
		{
			timeLeft += Mathf.FloorToInt(timeLeftRef / 3600) + "h ";

			timeLeftRef -= Mathf.FloorToInt(timeLeftRef / 3600) * 3600;
			
			secondsLocked = false;
		}
		
		// Tests the original secondsLeft, so with hours shown the minutes line appears even when
		// the remainder is zero.
		if (secondsLeft / 60 > 1)
		{
			timeLeft += Mathf.FloorToInt(timeLeftRef / 60) + "m ";

			timeLeftRef -= Mathf.FloorToInt(timeLeftRef / 60) * 60;
		}

		if (secondsLocked)
		{
			timeLeft += Mathf.RoundToInt(timeLeftRef) + "s";
		}

		return timeLeft;
	}
}
