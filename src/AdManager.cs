/*
 * Drives a button that speeds up brewing holes through rewarded video ads. Update makes the button
 * clickable only while some hole is brewing with time left. ShowRewardedAd skips the ad in the
 * editor or when "td0" is 0. Otherwise it plays the "rewardedVideo" placement, and the speed-up
 * comes only when that ad finishes.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class AdManager : MonoBehaviour
{
    public SpawnHoleController holeCtrl;

    private bool testMode = true;

    // Start is called before the first frame update
    void Start()
    {
        // Child 0 stays hidden while "td0" is 0; ShowRewardedAd shows it when it takes the path
        // without an ad.
        if (PlayerPrefs.GetInt("td0") == 0)
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            Advertisement.Initialize("YOUR_ANDROID_GAME_ID", testMode);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Advertisement.Initialize("YOUR_IOS_GAME_ID", testMode);
        }
    }
    private void Update()
    {
        bool shouldBeEnabled = false;

        for (int i = 0; i < holeCtrl.holes.Length; i++)
        {
            // A negative brewingRatType means the hole is not brewing.
            if (holeCtrl.holes[i].brewingRatType >= 0 && holeCtrl.holes[i].secondsLeft > 0) //should be enabled
            {
                shouldBeEnabled = true;
                break;
            }
        }

        if (shouldBeEnabled) {
            GetComponent<Button>().interactable = true;
        } else
        {
            GetComponent<Button>().interactable = false;
        }
    }

    public void ShowRewardedAd()
    {
        if (PlayerPrefs.GetInt("td0") == 0 || Application.isEditor)
        {
            holeCtrl.startSpeedUp();
            transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
            Debug.Log(options);
        }
        else { Debug.Log("Ad Not ready"); }
    }

    /// <summary>
    /// Only Finished speeds up the holes; a skipped or failed ad gives nothing.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                holeCtrl.startSpeedUp();
               
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
               
                break;
        }
    }
}
