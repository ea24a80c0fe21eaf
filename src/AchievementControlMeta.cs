/*
 * Shows the menu list of achievements, one card for each achievement's first unclaimed tier, laid
 * out two per row, and handles claiming from that list. Start counts all tiers and the claimed
 * ones for the "completed/total" text. Update animates the closing card and spawns sparkles, and
 * claim flies the reward icons, stores the tier as -1, starts the next tier at 0 and adds the
 * rewards to PlayerPrefs. spawnCustomReward lets other code fly a reward icon from a world
 * position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AchievementControlMeta : MonoBehaviour
{
    public AnimationCurve rotateCurve;
    public AnimationCurve scaleCurve;
    public AnimationCurve moveCurve;

    public Text achGeneralProgressText;

    Transform achToBeClosed;
    public AnimationCurve achCloseCurve;
    float achCloseTime;

    public float speed;

    /// <summary>
    /// Cards in display order; the grid fills row by row in this order.
    /// </summary>
    List<Achievement> achList;

    public GameObject AchPrefab, rewardPrefab, blingPrefab;
    public Transform[] blingTargets;
    /// <summary>
    /// Seconds since the last sparkle; one is attempted every 0.3 s of unscaled time.
    /// </summary>
    float lastBling;

    public Transform content;
    public GlobalThings gt;

    // Start is called before the first frame update
    void Start()
    {
        gt = GameObject.Find("GlobalControl").GetComponent<GlobalThings>();
        achList = new List<Achievement>();
        for (int i = 0; i < ValuesGlobal.achievements.Length; i++)
        {
            // Each full group of 5 ';' fields is one tier, so 12 fields count 2.
            amountOfAchs += Mathf.FloorToInt(ValuesGlobal.achievements[i].Split(';').Length / 5f);
            for (int j = 0; j < 5; j++)
            {
                // A claimed tier (stored -1) counts as completed and the walk goes on; the first
                // tier not claimed gets the card and ends the walk.
                if (ValuesGlobal.achievements[i].Split(';').Length > (j + 1) * 5)
                {
                    if (PlayerPrefs.GetInt("ap" + i + "-" + j) >= 0) //not done and can be done
                    {
                        GameObject go = Instantiate(AchPrefab, content);
                        go.GetComponent<Achievement>().acm = this;
                        achList.Add(go.GetComponent<Achievement>());
                        go.GetComponent<Achievement>().type = i;

                        // Two cards per row, in the order the cards are listed.
                        int itemIndex = Mathf.FloorToInt((achList.Count - 1) / 2f);
                        int xValue = (achList.Count - 1) % 2;

                        Vector3 pos = go.GetComponent<RectTransform>().anchoredPosition;
                        // Row pitch is 440 (420 plus 20) and columns sit at -200 and 220: card 1
                        // at (-200, 10), card 2 at (220, 10), card 3 at (-200, -430).
                        pos.y = -(itemIndex * 420 - 10 + itemIndex * 20);
                        pos.x = xValue * 420 - 200;
                        go.GetComponent<RectTransform>().anchoredPosition = pos;
                        // After placing, so a wide card right of centre mirrors its reward spot.
                        go.GetComponent<Achievement>().fastStart();
                        break; //if not done, done is locked so no further
                    }
                    completedAchs++;
                }
            }
        }

        // The height counts every row, a last row with one card too.
        float contentHeight = achList.Count * 10 + Mathf.CeilToInt(achList.Count / 2f) * 420 + 20;

        RectTransform contentRT = content.GetComponent<RectTransform>();

        contentRT.sizeDelta = Vector2.right * contentRT.sizeDelta.x + Vector2.up * contentHeight;

        content.GetComponent<RectTransform>().sizeDelta = contentRT.sizeDelta;
        // For 3 cards the height is 30 + 840 + 20 = 890, and every card is raised by 445.
        foreach (Achievement ach in achList) {
            Vector3 pos = ach.GetComponent<RectTransform>().anchoredPosition;
            pos.y += contentHeight / 2;
            ach.GetComponent<RectTransform>().anchoredPosition = pos;
        }

        setProgressText();
    }

    // Update is called once per frame
    void Update()
    {
        if (achToBeClosed != null)
        {
            // claim starts this at -0.47 and it runs at 2.8 per second, about 0.53 s; the scale is
            // based on Vector3.one, not a stored card scale.
            achCloseTime += Time.unscaledDeltaTime * 2.8f;
            achToBeClosed.localScale = Vector3.one* achCloseCurve.Evaluate(achCloseTime);
            if (achCloseTime > 1)
            {
                achToBeClosed.localScale = Vector3.zero;
                achToBeClosed = null;
            }
        }
        
        lastBling += Time.unscaledDeltaTime;
        if (lastBling > 0.3f)
        {
            lastBling = 0;
            spawnBling();
        }
    }

    void spawnBling()
    {
        // If the random target is inactive, this tick spawns nothing, and the timer has already
        // restarted.
        Transform target = blingTargets[Random.Range(0,blingTargets.Length)];
        if (!target.gameObject.activeSelf)
        {
            return;
        }
        GameObject go = Instantiate(blingPrefab, target);

        // Random offset of up to 80 sideways and 60 up or down in the target's local space.
        go.transform.localPosition = Vector3.right*Random.Range(-80f,80f) + Vector3.up * Random.Range(-60f,60f);

        go.GetComponent<Bling>().fastStart();
    }

    /// <summary>
    /// Flies a reward icon showing img and count from the screen point of worldPos toward a spot
    /// 200 right and 200 above it, using Camera.main; the icon's width is multiplied by xScale.
    /// </summary>
    public void spawnCustomReward(Vector3 worldPos, Sprite img, string count, float xScale = 0.6f)
    {
        GameObject go = Instantiate(rewardPrefab, transform.parent);
        Reward r = go.GetComponent<Reward>();
        r.moveCurve = moveCurve;
        r.rotateCurve = rotateCurve;
        r.scaleCurve = scaleCurve;
        r.speed = speed;

        r.startPos = Camera.main.WorldToScreenPoint(worldPos);

        r.checkPointPos = Camera.main.WorldToScreenPoint(worldPos) + Vector3.right* 200 + Vector3.up*200; //adjust checkpoint so it is above head

        go.GetComponent<UnityEngine.UI.Image>().sprite = img;

        go.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = count;

        Vector3 s = go.transform.localScale;
        s.x *= xScale;
        go.transform.localScale = s;

        r.fastStart();
    }

    public int amountOfAchs = 0;
    public int completedAchs = 0;

    /// <summary>
    /// Shows a text such as "3/12" from the counts filled in Start.
    /// </summary>
    public void setProgressText()
    {
        achGeneralProgressText.text = completedAchs + "/" + amountOfAchs;
    }


    /// <summary>
    /// Works like the stage-end claim, but both icons always fly toward the card's own rewardPos,
    /// and the next tier starts at 0 because no overflow is kept here; only the saving of the
    /// second reward checks reward2Index.
    /// </summary>
    public void claim(Achievement ach)
    {
        GameObject go = Instantiate(rewardPrefab, transform.parent);
        Reward r = go.GetComponent<Reward>();
        r.moveCurve = moveCurve;
        r.rotateCurve = rotateCurve;
        r.scaleCurve = scaleCurve;
        r.speed = speed;

        r.startPos = ach.transform.position;

        r.checkPointPos = ach.rewardPos.transform.position;

        go.GetComponent<UnityEngine.UI.Image>().sprite = ach.rewardType.sprite;

        go.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = ach.rewardAmountText.text;

        r.fastStart();

        go = Instantiate(rewardPrefab, transform.parent);
        r = go.GetComponent<Reward>();
        r.moveCurve = moveCurve;
        r.rotateCurve = rotateCurve;
        r.scaleCurve = scaleCurve;
        r.speed = speed;

        r.startPos = ach.transform.position;

        r.checkPointPos = ach.rewardPos.transform.position + Vector3.down * 150;
        r.moveTime = -0.3f;

        go.GetComponent<UnityEngine.UI.Image>().sprite = ach.reward2Type.sprite;

        go.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = ach.reward2AmountText.text;

        r.fastStart();

        achToBeClosed = ach.transform;
        achCloseTime = -0.47f;

        //save new progress with old old progress
        PlayerPrefs.SetInt("ap" + ach.type + "-" + ach.achLevel, -1);
        PlayerPrefs.SetInt("ap" + ach.type + "-" + (ach.achLevel + 1), 0);

        //save rewards
        if (ach.rewardIndex < 5)
        {
            // Same mapping as after a stage: 0–4 to "rs", 5–9 to "cs" minus 5, otherwise "dust".
            PlayerPrefs.SetInt("rs" + ach.rewardIndex, PlayerPrefs.GetInt("rs" + ach.rewardIndex) + ach.rewardAmount);
        }
        else if (ach.rewardIndex < 10)
        {
            PlayerPrefs.SetInt("cs" + (ach.rewardIndex - 5), PlayerPrefs.GetInt("cs" + (ach.rewardIndex - 5)) + ach.rewardAmount);
        }
        else
        {
            PlayerPrefs.SetInt("dust", PlayerPrefs.GetInt("dust") + ach.rewardAmount);
        }
        if (ach.reward2Index >= 0)
        {
            if (ach.reward2Index < 5)
            {
                PlayerPrefs.SetInt("rs" + ach.reward2Index, PlayerPrefs.GetInt("rs" + ach.reward2Index) + ach.reward2Amount);
            }
            else if (ach.reward2Index < 10)
            {
                PlayerPrefs.SetInt("cs" + (ach.reward2Index - 5), PlayerPrefs.GetInt("cs" + (ach.reward2Index - 5)) + ach.reward2Amount);
            }
            else
            {
                PlayerPrefs.SetInt("dust", PlayerPrefs.GetInt("dust") + ach.reward2Amount);
            }
        }
    }
}
