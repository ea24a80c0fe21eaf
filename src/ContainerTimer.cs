/*
 * Drives one factory brewing slot's countdown. The elapsed time since startedBrewTime is refreshed
 * from SpawnHoleController about once a second. While time remains, the lights flicker between red
 * and yellow, the pointers turn and the label shows the remaining time. When the time runs out on
 * the factory screen, cheeseReady is reported once for this slot's index, and afterwards the
 * lights ease to green. turnOn arms the timer and boost ends it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContainerTimer : MonoBehaviour {

	public SelectCheese factory;
	public Text timerText;

	public long startedBrewTime;
	public int unlockSeconds;
	public float secondsLeft;
	public long secondsGone;
	public int index;
	public bool cheeseDone;
	public Transform pointer1;
	public Transform pointer2;
	public Image light1;
	public Image light2;
	public Color light1Target;
	public Color light2Target;

	private int siblingInd;
	float lastSecondUpdate;

	// Use this for initialization
	void Start () {
		timerText = GetComponent<Text>();
		factory = GameObject.Find ("ShowContentInMachine").GetComponent<SelectCheese>();
		timerText.text = "--:--";
		siblingInd = transform.GetSiblingIndex();
		// Starting above 1 makes the first Update fetch the elapsed seconds at once instead of a
		// second later.
		lastSecondUpdate = 2f;
	}
	
	// Update is called once per frame
	void Update () {
		if (factory.startedUp) {

			lastSecondUpdate += Time.unscaledDeltaTime;
			if (lastSecondUpdate > 1f) {
				secondsGone = SpawnHoleController.getSecondsFromBoot ();
				lastSecondUpdate = 0f;
			}

			secondsLeft = unlockSeconds - (secondsGone - startedBrewTime);
			if (secondsLeft > 0f) {

				float pointerLerpBy = 0.27f;
				updateLightTargets ();

				// The sibling index offsets the noise sample so that neighbouring timers flicker
				// out of step. light1 samples along x and light2 along y.
				light1.color =  Color.Lerp (light1.color, light1Target, pointerLerpBy*Mathf.PerlinNoise(Time.timeSinceLevelLoad+siblingInd*100f,0f));
				light2.color =  Color.Lerp (light2.color, light2Target, pointerLerpBy*Mathf.PerlinNoise(0f,Time.timeSinceLevelLoad+siblingInd*100f));

				pointer1.eulerAngles -= Vector3.forward * 60f * pointerLerpBy*Mathf.PerlinNoise (Time.timeSinceLevelLoad+siblingInd*100f, 0f);
				pointer2.eulerAngles -= Vector3.forward * 60f * pointerLerpBy*Mathf.PerlinNoise (0f, Time.timeSinceLevelLoad+siblingInd*100f);

				timerText.text = getTimeLeftText ();
			} else if (!cheeseDone && factory.sd.currentScreen=="factory") {
				factory.cheeseReady (index);
				cheeseDone = true;
				timerText.text = "--:--";
			} else {
				light1.color =  Color.Lerp (light1.color, Color.green, Time.unscaledDeltaTime*50f);
				light2.color =  Color.Lerp (light2.color, Color.green, Time.unscaledDeltaTime*50f);
			}
		}
	}

	public void boost(){
		unlockSeconds = 0;
	}

	public void turnOn(int start,int duration){
		startedBrewTime = start;
		unlockSeconds = duration;
		cheeseDone = false;
	}

	/// <summary>
	/// Each light heads for red or yellow and switches target once its RGB distance to the current
	/// target drops below 0.05, so it ping-pongs between the two colours.
	/// </summary>
	public void updateLightTargets(){
		if (light1Target == Color.red) {
			if (getColorDifference (light1.color, Color.red) < 0.05f ) {
				light1Target = Color.yellow;
			}
		} else {
			if (getColorDifference (light1.color, Color.yellow) < 0.05f ) {
				light1Target = Color.red;
			}
		}

		if (light2Target == Color.red) {
			if (getColorDifference (light2.color, Color.red) < 0.05f ) {
				light2Target = Color.yellow;
			}
		} else {
			if (getColorDifference (light2.color, Color.yellow) < 0.05f ) {
				light2Target = Color.red;
			}
		}
	}

	public float getColorDifference(Color c1,Color c2){
		return Mathf.Sqrt (Mathf.Pow(c2.r-c1.r,2f)+Mathf.Pow(c2.g-c1.g,2f)+Mathf.Pow(c2.b-c1.b,2f));
	}

	public string getTimeLeftText(){
		string time = string.Empty;
		bool showSeconds = true;

		float secCopy = secondsLeft;

		// For 3630 seconds this step writes "1:" and leaves 30. The minutes test below uses the
		// full secondsLeft, so it still writes "00:", and the result is "1:00:30". For 45 seconds
		// the result is "00:45".
		if (secCopy / 3600f > 1f) {
			//the time is more than 1 hour left;
			time += Mathf.FloorToInt (secCopy / 3600f) + ":";
			secCopy -= Mathf.FloorToInt (secCopy / 3600) * 3600;
		}

		if (secondsLeft / 60f > 1f) {
			if (Mathf.FloorToInt (secCopy / 60f) < 10) {
				time += "0";
			}
			time += Mathf.FloorToInt (secCopy / 60f) + ":";
			secCopy -= Mathf.FloorToInt (secCopy / 60) * 60;
		} else {
			time += "00" + ":";
		}
		if (showSeconds) {
			if (Mathf.FloorToInt (secCopy) < 10) {
				time += "0";
			}
			time += Mathf.RoundToInt (secCopy) + string.Empty;
		}

		return time;
	}
}
