/*
 * Shows one achievement card. It reads a tier table from ValuesGlobal.achievements and the saved
 * progress from PlayerPrefs, then fills in the texts, the progress bar and the reward icons. Once
 * the goal is reached it swaps the bar for a claim button, and claim() passes the card to
 * whichever controller is linked, ac or acm. fastStart must run before Update, because Update
 * reads the UI references that fastStart looks up.
 */
using UnityEngine;
using UnityEngine.UI;

public class Achievement : MonoBehaviour
{
    public AchievementControl ac;
    public AchievementControlMeta acm;
    public bool isWide;
    public AnimationCurve shakeCurve;
    public float shakeSpeed, shakeInterval;
    private float shakeTime;
    Text barText, nameText, descText;
    GameObject claimer;
    Slider slider;
    string[] data;
    /// <summary>
    /// type selects the entry in ValuesGlobal.achievements, and achLevel is the tier shown.
    /// Together they form the PlayerPrefs key "ap{type}-{achLevel}" that holds the progress for
    /// that tier.
    /// </summary>
    public int type, rewardIndex, rewardAmount, reward2Index, reward2Amount;
    public Image rewardType, reward2Type;
    public Text rewardAmountText, reward2AmountText;
    public Transform rewardPos;
    public int completeAmount, achLevel;
    public void fastStart()
    {
        barText = transform.Find("BarText").GetComponent<Text>();
        nameText = transform.Find("NameText").GetComponent<Text>();
        descText = transform.Find("DescText").GetComponent<Text>();
        claimer = transform.Find("Claim").gameObject;
        slider = transform.Find("Slider").GetComponent<Slider>();
        // The entry is separated by ';'. Index 0 is the name and index 1 is the description. From
        // index 2 on, each tier is a group of five numbers: goal, reward index, reward amount,
        // second reward index and second reward amount.
        data = ValuesGlobal.achievements[type].Split(';');
        achLevel = 0;
        // Takes the first tier whose stored progress is not negative; an unset key reads as 0. For
        // example, with 12 fields the tiers start at 2 and 7. If ap3-0 holds -1 and ap3-1 holds 4,
        // the loop ends with achLevel 1 and reads data[7..11].
        for (int i = 2; i < data.Length; i += 5)
        {
            if (PlayerPrefs.GetInt("ap" + type + "-" + achLevel) >= 0)
            {
                completeAmount = int.Parse(data[i]);
                rewardIndex = int.Parse(data[i + 1]);
                rewardAmount = int.Parse(data[i + 2]);
                rewardAmountText.text = "" + rewardAmount;
                // A negative second reward index means the tier has only one reward. Index -1 then
                // hides the second icon further down.
                if (int.Parse(data[i + 3]) >= 0)
                {
                    reward2Index = int.Parse(data[i + 3]);
                    reward2Amount = int.Parse(data[i + 4]);
                    reward2AmountText.text = "" + reward2Amount;
                }
                else
                {
                    reward2Index = -1;
                }
                break;
            }
            achLevel++;
        }
        nameText.text = "" + data[0];
        // Each '%' in the description becomes the goal, so "Win % games" with a goal of 10 reads
        // "Win 10 games".
        descText.text = "" + System.Text.RegularExpressions.Regex.Replace(data[1], "%", "" + completeAmount);

        if (acm != null)
        {
            rewardType.sprite = acm.gt.achRewards[rewardIndex];
            if (reward2Index >= 0)
            {
                reward2Type.sprite = acm.gt.achRewards[reward2Index];
            }
            else
            {
                reward2Type.enabled = false;
                reward2AmountText.text = string.Empty;
            }
        }

        if (ac != null)
        {
            rewardType.sprite = ac.gt.achRewards[rewardIndex];
            if (reward2Index >= 0)
            {
                reward2Type.sprite = ac.gt.achRewards[reward2Index];
            }
            else
            {
                reward2Type.enabled = false;
                reward2AmountText.text = string.Empty;
            }
        }
        
        if (isWide)
        {
            if (GetComponent<RectTransform>().anchoredPosition3D.x > 0)
            {
                // A card to the right of its parent's anchor mirrors its reward block
                // horizontally. A reward x of 120 becomes -120.
                rewardPos.GetComponent<RectTransform>().anchoredPosition3D -= Vector3.right * rewardPos.GetComponent<RectTransform>().anchoredPosition3D.x * 2;
            }
        }

        if (isWide) {
            if (!isDone())
            {
                // Mathf.Lerp clamps t to 0..1, so a t of 2.6 sets the slider straight to progress
                // divided by goal.
                slider.value = Mathf.Lerp(slider.value, PlayerPrefs.GetInt("ap" + type + "-" + achLevel) / (float)completeAmount, 2.6f);

                barText.text = "" + PlayerPrefs.GetInt("ap" + type + "-" + achLevel) + "/" + completeAmount;

            }
            else if (barText.isActiveAndEnabled)
            {
                barText.enabled = false;
                slider.gameObject.SetActive(false);
                claimer.SetActive(true);
                acm.completedAchs++;
                acm.setProgressText();
            }
        }
        // A negative shakeTime means the card is not shaking. Update starts the shake at 0 once a
        // narrow card is done.
        shakeTime = -1;
        updateBar(PlayerPrefs.GetInt("ap" + type + "-" + achLevel));
    }

    void Update()
    {
        if (!isWide)
        {
            // Narrow cards check completion every frame. When the goal is reached, they show the
            // claim button and start the shake.
            if (isDone() && barText.isActiveAndEnabled && shakeTime < 0)
            {
                barText.enabled = false;
                slider.gameObject.SetActive(false);
                claimer.SetActive(true);
                shakeTime = 0;
            }
        }

        if (shakeTime >= 0)
        {
            // Tilts the card around z by three times the curve value. Time is unscaled, so the
            // shake keeps running while the game is paused. shakeTime wraps to 0 after
            // shakeInterval, which repeats the curve.
            transform.eulerAngles = Vector3.forward * shakeCurve.Evaluate(shakeTime) * 3;
            shakeTime += Time.unscaledDeltaTime * shakeSpeed;
            if (shakeTime > shakeInterval)
            {
                shakeTime = 0;
            }
        }
    }

    public void updateBar(int value)
    {
        // The fill is value divided by the goal as a float, so 3 of 10 gives 0.3 and the text
        // "3/10".
        slider.value = value / (float)completeAmount;

        barText.text = "" + value + "/" + (completeAmount);
    }
    public bool isDone()
    {
        // The card is done when the saved progress for the current tier is at least the goal.
        if (PlayerPrefs.GetInt("ap" + type + "-" + achLevel) < completeAmount)
        {
            return false;
        }
        return true;
    }

    public void claim()
    {
        // The button is disabled first, so more taps cannot pass the card to the controllers
        // again. Both ac and acm are called if both are set.
        claimer.GetComponent<Button>().interactable = false;
        if (ac != null)
        {
            ac.claim(this);
        }
        if (acm != null)
        {
            acm.claim(this);
        }
    }
}
