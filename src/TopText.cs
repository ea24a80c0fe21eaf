/*
 * Fills a UI text each frame with the current scene name, or the stored "ltbl" value inside
 * LevelBase, followed by total play time and an fps figure. Also counts play time into the
 * "secondsplayed" preference once per elapsed second.
 */
using UnityEngine;
using System.Collections.Generic;

public class TopText : MonoBehaviour {
	UnityEngine.UI.Text text;
	SceneControl sc;
	List<float> deltaTimes;
	private float average;
	private float lastSecondAdd;
	private bool started;
	
	void Start () {
		if(started){ return;}
		started = true;

		// SceneControl is read from the grandparent, so this object must sit two levels below it.
		sc = transform.parent.parent.GetComponent<SceneControl> ();
		text = GetComponent<UnityEngine.UI.Text>();
		deltaTimes = new List<float> ();
	}
	
	void Update () {
		if (sc.currentScene != "LevelBase") {
			text.text = "" + sc.currentScene;
		} else {
			text.text = "" + Mathf.FloorToInt (PlayerPrefs.GetInt ("ltbl"));

		}

		deltaTimes.Add (Time.unscaledDeltaTime);

		// Keeps only the last ten frame times; ten frames of 0.016 s give an average of 0.016 and
		// about 62.5 fps.
		if (deltaTimes.Count > 10) {
			deltaTimes.RemoveAt (0);
		}

		float total = 0;

		for (int i = 0; i < deltaTimes.Count; i++) {
			total += deltaTimes [i];
		}

		//time played since creation of the save file
		lastSecondAdd += Time.unscaledDeltaTime;
		if (lastSecondAdd > 1) {
			// Subtracting rather than zeroing keeps the fraction, so time is not lost between
			// seconds.
			lastSecondAdd -= 1;
			PlayerPrefs.SetInt ("secondsplayed", PlayerPrefs.GetInt ("secondsplayed") + 1);
		}
		//fps
		text.text += "time played:" + secondsToString (PlayerPrefs.GetInt ("secondsplayed")) + "   fps: " + (1 / (total / deltaTimes.Count)).ToString ("F1");
	}

	/// <summary>
	/// Seconds are shown only when under an hour, so 3725 gives "1h 2m ".
	/// </summary>
	public static string secondsToString(float seconds){
		string text = "";
		bool justSeconds = true;
		if (seconds / 3600f >= 1) {
			text += Mathf.FloorToInt (seconds / 3600f) +"h ";
			seconds -= Mathf.FloorToInt (seconds/3600f) * 3600f;
			justSeconds = false;
		}

		// With no hours, 125 gives "2m 5s"; once hours are present, zero minutes add nothing, so
		// 3600 gives "1h ".
		if (seconds / 60f >= 1) {
			text += Mathf.FloorToInt (seconds / 60f) + "m ";
			seconds -= Mathf.FloorToInt (seconds/60f) * 60f;
		}
		if (justSeconds) {
			text += Mathf.RoundToInt (seconds) + "s";
		}
		return text;
	}
}
