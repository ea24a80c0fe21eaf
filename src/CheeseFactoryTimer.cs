/*
 * Shows a countdown for a brew. Each frame Update reads the seconds since boot from
 * SpawnHoleController, subtracts the static start time from the static duration, and formats what
 * is left with getTimeLeftText. The static fields are shared by every instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheeseFactoryTimer : MonoBehaviour
{
    public Text timerText;
    public int reduceSeconds;
    public long secondsGone;
    public static int startedBrewTime;
    public static int unlockSeconds;
    public static float secondsLeft;
    int stamp;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        secondsGone = SpawnHoleController.getSecondsFromBoot();
        secondsLeft = unlockSeconds - (secondsGone - startedBrewTime);
        // While the countdown is zero or negative, the text keeps the last value written.
        if (secondsLeft > 0)
        {
            timerText.text = getTimeLeftText();
        }
    }

    public void boost(int time)
    {
        unlockSeconds = time;
    }

    public string getTimeLeftText()
    {
        string timeLeftText = string.Empty;

        bool onlyS = true;

        float secondsLeft2 = secondsLeft;

        // When there are hours, seconds are left out: 3725 gives "1h 2m ", while 125 gives "2m
        // 5s".
        if ((secondsLeft2 / 3600) >= 1)
        {
            timeLeftText += Mathf.FloorToInt(secondsLeft2 / 3600) + "h ";
            secondsLeft2 -= Mathf.FloorToInt(secondsLeft2 / 3600) * 3600;
            onlyS = false;
        }

        if ((secondsLeft2 / 60) >= 1)
        {
            timeLeftText += Mathf.FloorToInt(secondsLeft2 / 60) + "m ";
            secondsLeft2 -= Mathf.FloorToInt(secondsLeft2 / 60) * 60;
        }

        if (onlyS)
        {
            timeLeftText += Mathf.RoundToInt(secondsLeft2) + "s";
        }

        return timeLeftText;
    }
}
