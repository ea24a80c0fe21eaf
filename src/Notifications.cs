/*
 * Asks a backend to schedule push notifications for the token stored under "fcm". Four seconds
 * after start, Update sends a one-time first request (type 1, delay 85600) and can start a check
 * request. Both coroutines report back through readyForFirstCheck and checkingSelf, which decide
 * whether more requests are made. When the app pauses, OnApplicationPause finds the longest
 * remaining rat-hole or factory timer and asks for a type 2 notification after that many seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Notifications : MonoBehaviour
{
    private bool askingForFirstNoti;
    private int firstNotiTryTimes;
    private bool readyForFirstCheck;
    private bool checkingSelf;
    private float liveTime;
    /// <summary>
    /// Starts above the 5-second threshold so the first pause can send a request.
    /// </summary>
    private float lastPause = 6;

	// Use this for initialization
	void Start ()
    {
        if (PlayerPrefs.GetInt("firstnoti") == 1 && PlayerPrefs.GetInt("fiestaavailable") == 0)
        {
            // A player who already sent the first request and has "fiestaavailable" 0 skips the
            // check for this run.
            readyForFirstCheck = true;
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        liveTime += Time.unscaledDeltaTime;

        if (liveTime > 4)
        {
            if (!checkingSelf && !readyForFirstCheck && PlayerPrefs.GetInt("fiestaavailable") == 0 && PlayerPrefs.GetString("fcm") != string.Empty)
            {
                readyForFirstCheck = false;
                checkingSelf = true;
                StartCoroutine(CheckForTypeEnum(1));
            }
            
            
            lastPause += Time.unscaledDeltaTime;

            // "firstnoti" is set before the request goes out, so later frames and runs skip this
            // branch.
            if(PlayerPrefs.GetInt("firstnoti") == 0 && PlayerPrefs.GetString("fcm") != string.Empty)
            {
                PlayerPrefs.SetInt("firstnoti", 1);
                SendNotification(1, 85600);
            }
        }
	}

    public void SendNotification(int type, int secondsDelay)
    {
        StartCoroutine(AskNotiAsync(type,secondsDelay));
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Pauses less than five counted seconds apart are ignored, and lastPause only grows after
        // the first four seconds.
        if (lastPause > 5 && pauseStatus)
        {
            lastPause = 0;

            int max = 1;
            for (int i = 0; i < 5; i++)
            {
                // Slots whose stored type is negative are skipped.
                if(PlayerPrefs.GetInt("rhbt"+i) >= 0)
                {
                    int seconds = SpawnHoleController.getSecondsFromBoot();

                    int raiseTime = PlayerPrefs.GetInt("rht" + i);
                    int ratGrowTime = ValuesGlobal.spawnTimes[PlayerPrefs.GetInt("rhbt" + i)] * PlayerPrefs.GetInt("rhrc" + i);
                    int collected = PlayerPrefs.GetInt("rhc" + i);

                    // Seconds until the hole's rats are grown. For example, a raise time of 1000,
                    // plus a spawn time of 60 times a count of 5, minus 100 collected and a
                    // current time of 1100, leaves 100.
                    int remainingTime = raiseTime + ratGrowTime - collected - seconds;

                    if(remainingTime > max)
                    {
                        max = remainingTime;
                    }
                }
            }

            for (int i = 0; i < 4; i++) //fact
            {
                if (PlayerPrefs.GetInt("fct"+i) >= 0)
                {
                    // A factory's remaining time is its start time plus the brew time for its
                    // type, minus now.
                    if(PlayerPrefs.GetInt("fst"+i) + ValuesGlobal.cheeseTimes[PlayerPrefs.GetInt("fct" + i)] - SpawnHoleController.getSecondsFromBoot() > max)
                    {
                        max = PlayerPrefs.GetInt("fst" + i) + ValuesGlobal.cheeseTimes[PlayerPrefs.GetInt("fct" + i)] - SpawnHoleController.getSecondsFromBoot();
                    }
                }
            }

            // max starts at 1, so a request is sent only when some timer has more than one second
            // left.
            if (max > 1)
            {
                Debug.Log("pause request send");

                // The WWW starts its request when it is constructed; it is not awaited here, so
                // the response is not read.
                WWW reqSelfReq = new WWW("https://game-backend.example/notify_me?fcm="+PlayerPrefs.GetString("fcm")+"&type=" + 2 + "&wait="+ max);
            }
        }
    }

    IEnumerator AskNotiAsync(int type, int secondsDelay)
    {
        WWW reqSelfReq = new WWW("https://game-backend.example/notify_me?fcm=" + PlayerPrefs.GetString("fcm") + "&type=" + type+"&wait="+secondsDelay);
        Debug.Log("IEnumerator: " + reqSelfReq.url);
        yield return reqSelfReq;
        if (reqSelfReq.error == null)
        {
            Debug.Log("IEnumerator: " + reqSelfReq.url + " no error");
            // Success marks the first check as done, so Update does not start CheckForTypeEnum
            // afterwards.
            readyForFirstCheck = true;
        }
        else
        {
            Debug.Log("IEnumerator: " + reqSelfReq.url + " " + reqSelfReq.error);
            Debug.Log("WWW Error: " + reqSelfReq.error);
            firstNotiTryTimes--;
        }
    }

    IEnumerator CheckForTypeEnum(int type)
    {
        WWW reqSelfReq = new WWW("https://game-backend.example/check_me?fcm=" + PlayerPrefs.GetString("fcm") + "&type=" + type);
        Debug.Log("IEnumerator: " + reqSelfReq.url);
        yield return reqSelfReq;
        askingForFirstNoti = false;
        if (reqSelfReq.error == null)
        {
            // An answered check is not asked again in this run.
            checkingSelf = false;
            readyForFirstCheck = true;
            Debug.Log("IEnumerator: " + reqSelfReq.url + " no error");
            if (reqSelfReq.text == "exists" && type == 1)
            {
                PlayerPrefs.SetInt("fiestaavailable", 0);
            }
        }
        else
        {
            Debug.Log("IEnumerator: " + reqSelfReq.url + " " + reqSelfReq.error);
            Debug.Log("WWW Error: " + reqSelfReq.error);
            firstNotiTryTimes--;
            // After a failure, checkingSelf stays true until askNoti runs 1.4 seconds later.
            Invoke("askNoti", 1.4f);
        }
    }

    // The retry after a failed check: Update starts it again.
    void askNoti()
    {
        checkingSelf = false;
    }
}
