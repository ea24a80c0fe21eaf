/*
 * Builds and animates the list of achievement cards shown after a stage, and pays out a card's
 * rewards when it is claimed. Once sc.readyForAchievements and ws.canSpawnAchievements are set,
 * Update creates one card for each achievement whose next unclaimed tier gains progress from this
 * run. Tiers this run completes come first, then tiers it only advances, and the new progress is
 * written to PlayerPrefs as each card is made. Update then walks the cards in order, filling each
 * bar step by step and scrolling one card pitch between them, and it waits on a completed card
 * until claim runs. Progress is kept under "ap{achievement}-{tier}" keys, where -1 marks a claimed
 * tier, and getAchIncrement gives the amount this run adds.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementControl : MonoBehaviour
{
    public AnimationCurve rotateCurve;
    public AnimationCurve scaleCurve;
    public AnimationCurve moveCurve;

    /// <summary>
    /// The card being shrunk away after a claim; Update animates it and clears the field when the
    /// animation ends.
    /// </summary>
    Transform achToBeClosed;
    public AnimationCurve achCloseCurve;
    float achCloseTime;

    public float speed;

    Transform content;

    WinScreen ws;

    public GameObject AchPrefab, rewardPrefab;
    public GlobalThings gt;

    float achievementMoveSpeed = 2.5f;
    /// <summary>
    /// Scroll timer: values below 1 mean a scroll is running; it restarts at -1.5 and, at 2.5 per
    /// second, reaches 1 after one second.
    /// </summary>
    float achievemntMoveTime = 1;

    /// <summary>
    /// achList, achIds and achProgressInStart are parallel lists in card order: the card, its
    /// "achievement-tier" id, and the stored progress before this run was added.
    /// </summary>
    List<Achievement> achList;
    List<string> achIds;

    /// <summary>
    /// Time accumulator for bar steps, grown by elapsed time times the current increment; 0 marks
    /// that the card animation has not started.
    /// </summary>
    float lastInc = 0;

    List<int> achProgressInStart;

    /// <summary>
    /// Index of the card being animated; the animation stops once this reaches the card count.
    /// </summary>
    int targetAchievement = 0;

    string currentAchTypeString = "0-0";
    public int currentAchType = 0;
    public int currentAchIncrement;

    public int currentIncrements;

    Vector3 moveStartPos;

    public AnimationCurve achMoveCurve;

    Vector3 achDefScale;

    public Transform rewardPos;

    // Start is called before the first frame update
    void Start()
    {
        gt = GameObject.Find("GlobalControl").GetComponent<GlobalThings>();
        content = transform.Find("Viewport/Content");
        sc = GameObject.Find("StageController").GetComponent<StageCtrl>();
        ws = transform.parent.parent.GetComponent<WinScreen>();
        achList = new List<Achievement>();
        achIds = new List<string>();
        achProgressInStart = new List<int>();
        // Kept so the closing animation scales cards relative to their prefab size.
        achDefScale = AchPrefab.transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        if (sc.readyForAchievements)
        {
            if (achToBeClosed != null)
            {
                // claim starts this timer at -0.47 and it runs at 1.9 per second, so a card is
                // removed about 0.77 s later; the forced zero scale ends it whatever the curve
                // gives.
                achCloseTime += Time.unscaledDeltaTime * 1.9f;
                achToBeClosed.localScale = achDefScale * achCloseCurve.Evaluate(achCloseTime);
                if (achCloseTime > 1)
                {
                    achToBeClosed.localScale = Vector3.zero;
                    achToBeClosed = null;
                }
            }

            // Cards are spawned once; with ws.playedAlready set the component disables itself
            // instead, so no progress is added.
            if (achList.Count == 0 && ws.canSpawnAchievements)
            {
                if (ws.playedAlready) {
                    this.enabled = false;
                    return;
                }
                // First pass: tiers this run completes. Field 2 + 5*tier of the ';'-separated
                // definition is the tier's target. An increment of 0 still lists a tier already at
                // its target but not claimed. Example: stored 8, increment 3, target 10 gives a
                // card, an "over" of 1 and stored progress 11.
                for (int i = 0; i < ValuesGlobal.achievements.Length; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        if (ValuesGlobal.achievements[i].Split(';').Length >= (j + 1) * 5)
                        {
                            int maxProgress = int.Parse(ValuesGlobal.achievements[i].Split(';')[2 + j * 5]);
                            // A tier that is already claimed is stored as -1 and skipped, as is a
                            // tier whose tier before is not claimed yet (a card shows the first
                            // tier not claimed).
                            if (PlayerPrefs.GetInt("ap" + i + "-" + j) + getAchIncrement(i) >= maxProgress && PlayerPrefs.GetInt("ap" + i + "-" + j) >= 0 && (j == 0 || PlayerPrefs.GetInt("ap" + i + "-" + (j - 1)) < 0)) //not done yet but will be
                            {

                                GameObject go = Instantiate(AchPrefab, content);
                                go.GetComponent<Achievement>().ac = this;
                                achList.Add(go.GetComponent<Achievement>());
                                achProgressInStart.Add(PlayerPrefs.GetInt("ap" + i + "-" + j));
                                // The amount beyond the target is kept so claim can carry it into
                                // the next tier.
                                PlayerPrefs.SetInt("ap" + i + "-" + j + "over", PlayerPrefs.GetInt("ap" + i + "-" + j) + getAchIncrement(i) - maxProgress); //store what for next level
                                go.GetComponent<Achievement>().type = i;
                                go.GetComponent<Achievement>().fastStart();

                                achIds.Add(i + "-" + j);

                                Vector3 pos = go.GetComponent<RectTransform>().anchoredPosition3D;
                                // Cards are 300 high with 20 between them, placed downward from 0:
                                // the first centre is at -150, the second at -470.
                                pos.y = -(achList.Count * 300 - 150 + achList.Count * 20 - 20);
                                pos.x = 0;
                                go.GetComponent<RectTransform>().anchoredPosition3D = pos;

                                // The new total is stored now; the bar animation only replays it,
                                // starting from achProgressInStart.
                                PlayerPrefs.SetInt("ap" + i + "-" + j, PlayerPrefs.GetInt("ap" + i + "-" + j) + getAchIncrement(i));
                            }
                        }
                    }
                }

                // Second pass, only for achievements this run adds to: tiers that stay below their
                // target, so these cards follow the completed ones.
                for (int i = 0; i < ValuesGlobal.achievements.Length; i++)
                {
                    if (getAchIncrement(i) > 0)
                    {
                        for (int j = 0; j < 5; j++)
                        {
                            if (ValuesGlobal.achievements[i].Split(';').Length > (j + 1) * 5)
                            {
                                int maxProgress = int.Parse(ValuesGlobal.achievements[i].Split(';')[2 + j * 5]);
                                // The >= 0 test drops claimed tiers, which are stored as -1; a tier whose
                                // tier before is not claimed yet gets no card (a card shows the first
                                // tier not claimed, as on the menu).
                                if (PlayerPrefs.GetInt("ap" + i + "-" + j) + getAchIncrement(i) < maxProgress && PlayerPrefs.GetInt("ap" + i + "-" + j) >= 0 && (j == 0 || PlayerPrefs.GetInt("ap" + i + "-" + (j - 1)) < 0)) //will be done later
                                {
                                    GameObject go = Instantiate(AchPrefab, content);
                                    go.GetComponent<Achievement>().ac = this;
                                    achList.Add(go.GetComponent<Achievement>());
                                    achProgressInStart.Add(PlayerPrefs.GetInt("ap" + i + "-" + j));
                                    go.GetComponent<Achievement>().type = i;
                                    go.GetComponent<Achievement>().fastStart();

                                    achIds.Add(i + "-" + j);

                                    Vector3 pos = go.GetComponent<RectTransform>().anchoredPosition3D;
                                    pos.y = -(achList.Count * 300 - 150 + achList.Count * 20 - 20);
                                    pos.x = 0;
                                    go.GetComponent<RectTransform>().anchoredPosition3D = pos;

                                    PlayerPrefs.SetInt("ap" + i + "-" + j, PlayerPrefs.GetInt("ap" + i + "-" + j) + getAchIncrement(i));
                                }
                            }
                        }
                    }
                }

                // The height is 320 per card plus 20, and the cards are then raised by half of it;
                // for two cards it is 660 and the first centre moves from -150 to 180.
                float contentHeight = achList.Count * 20 + achList.Count * 300 + 20;

                RectTransform contentRT = content.GetComponent<RectTransform>();

                contentRT.sizeDelta = Vector2.right * contentRT.sizeDelta.x + Vector2.up * contentHeight;

                content.GetComponent<RectTransform>().sizeDelta = contentRT.sizeDelta;
                foreach (Achievement ach in achList)
                {
                    Vector3 pos = ach.GetComponent<RectTransform>().anchoredPosition;
                    pos.y += contentHeight / 2;
                    ach.GetComponent<RectTransform>().anchoredPosition = pos;
                }
            }

            // Card animation: starts once ws.startAnimatingAvhievements is set and stops after the
            // last card.
            if (ws.startAnimatingAvhievements && achList.Count > 0 && targetAchievement < achList.Count)
            {
                // First frame only: reset the scroll, and set the timer to 10 so the first step is
                // not delayed unless the interval exceeds 10.
                if (lastInc == 0)
                {
                    content.localPosition = Vector3.zero;
                    lastInc = 10;
                }

                currentAchTypeString = achIds[targetAchievement];
                currentAchType = int.Parse(currentAchTypeString.Split('-')[0]);
                currentAchIncrement = getAchIncrement(currentAchType);

                // Each frame adds elapsed time times the increment to lastInc, so a step comes
                // every interval/increment seconds and a full bar takes about one interval
                // whatever the increment.
                if (achievemntMoveTime >= 1 && lastInc > ValuesGlobal.achievementIncrementInterval) //inc bar even future acvements
                {
                    lastInc = 0;

                    if (currentIncrements < currentAchIncrement)
                    {
                        currentIncrements++;
                        achList[targetAchievement].updateBar(achProgressInStart[targetAchievement] + currentIncrements);
                    }
                    // Bar full: a card that did not reach its target is passed at once; a
                    // completed one waits until claim sets claimed.
                    if (currentIncrements >= currentAchIncrement)
                    {
                        if (claimed || !achList[targetAchievement].GetComponent<Achievement>().isDone())
                        {
                            currentIncrements = 0;
                            claimed = false;
                            lastInc = 10;
                            targetAchievement++;
                            // The scroll timer restarts at -1.5, and the scroll starts from where
                            // the content is now.
                            achievemntMoveTime = -1.5f;
                            moveStartPos = content.localPosition;
                        }
                    }
                }
                else if (achievemntMoveTime < 1)
                {
                    // One scroll is 320, the card pitch of 300 plus 20.
                    int moveToTarget = 320;
                    if (targetAchievement == 1 || targetAchievement == achList.Count - 1) moveToTarget = 320;
                    content.localPosition = moveStartPos + Vector3.up * achMoveCurve.Evaluate(achievemntMoveTime) * moveToTarget;
                    achievemntMoveTime += Time.unscaledDeltaTime * achievementMoveSpeed;
                    if (achievemntMoveTime > 1)
                    {
                        achievemntMoveTime = 1;
                        // Slightly negative, so the next card's first step comes a little after
                        // its scroll ends.
                        lastInc = -0.19000006f;
                        currentAchTypeString = achList[targetAchievement].GetComponent<Achievement>().type + "-" + achList[targetAchievement].GetComponent<Achievement>().achLevel;
                        content.localPosition = moveStartPos + Vector3.up * achMoveCurve.Evaluate(achievemntMoveTime) * moveToTarget;
                    }
                }
                lastInc += Time.unscaledDeltaTime * currentAchIncrement;
            }
        }
    }

    void collapse()
    {
        
    }

    public void disableTutBg()
    {
        ws.tutBg.SetActive(false);
    }

    bool claimed = false;
    StageCtrl sc;

    /// <summary>
    /// Pays out a completed card: one or two reward icons fly from the card toward rewardPos, the
    /// card starts closing, its tier is stored as -1, the overflow kept when it was listed becomes
    /// the next tier's progress, and the rewards are added to PlayerPrefs. Setting claimed lets
    /// Update move past the card.
    /// </summary>
    public void claim(Achievement ach)
    {
        // The tutBg object is hidden one second after the claim.
        Invoke("disableTutBg", 1);

        sc.soundControl.playSound(sc.soundControl.achClaim); //play sound



        claimed = true;

        GameObject go = Instantiate(rewardPrefab, transform.parent);
        Reward r = go.GetComponent<Reward>();
        r.moveCurve = moveCurve;
        r.rotateCurve = rotateCurve;
        r.scaleCurve = scaleCurve;
        r.speed = speed;

        r.startPos = ach.transform.position;

        r.checkPointPos = rewardPos.transform.position;

        go.GetComponent<UnityEngine.UI.Image>().sprite = ach.rewardType.sprite;

        go.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = ach.rewardAmountText.text;

        r.fastStart();

        if (ach.reward2Index >= 0)
        {
            go = Instantiate(rewardPrefab, transform.parent);
            r = go.GetComponent<Reward>();
            r.moveCurve = moveCurve;
            r.rotateCurve = rotateCurve;
            r.scaleCurve = scaleCurve;
            r.speed = speed;

            r.startPos = ach.transform.position;

            // The second icon aims 150 lower and starts 0.3 behind the first in its own timer.
            r.checkPointPos = rewardPos.transform.position + Vector3.down * 150;
            r.moveTime = -0.3f;

            go.GetComponent<UnityEngine.UI.Image>().sprite = ach.reward2Type.sprite;

            go.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = ach.reward2AmountText.text;

            r.fastStart();
        }

        achToBeClosed = ach.transform;
        achCloseTime = -0.47f;

        //save new progress with old old progress
        PlayerPrefs.SetInt("ap" + ach.type + "-" + ach.achLevel, -1);
        // Example: a card listed at 11 of 10 saved an "over" of 1, so the next tier starts at 1.
        PlayerPrefs.SetInt("ap" + ach.type + "-" + (ach.achLevel + 1), PlayerPrefs.GetInt("ap" + ach.type + "-" + ach.achLevel + "over"));
        PlayerPrefs.SetInt("ap" + ach.type + "-" + ach.achLevel + "over", 0);

        //save rewards
        if (ach.rewardIndex < 5)
        {
            // Reward index 0–4 adds to "rs{index}", 5–9 to "cs{index-5}" (index 7 adds to "cs2"),
            // and 10 or more to "dust".
            PlayerPrefs.SetInt("rs" + ach.rewardIndex, PlayerPrefs.GetInt("rs" + ach.rewardIndex) + ach.rewardAmount);
        }
        else if (ach.rewardIndex < 10)
        {
            PlayerPrefs.SetInt("cs" + (ach.rewardIndex - 5), PlayerPrefs.GetInt("cs" + (ach.rewardIndex - 5)) + ach.rewardAmount);
        } else
        {
            PlayerPrefs.SetInt("dust", PlayerPrefs.GetInt("dust") + ach.rewardAmount);
        }
        // A negative reward2Index means the card has no second reward.
        if (ach.reward2Index >= 0)
        {
            if (ach.reward2Index < 5)
            {
                PlayerPrefs.SetInt("rs" + ach.reward2Index, PlayerPrefs.GetInt("rs" + ach.reward2Index) + ach.reward2Amount);
            } else if (ach.reward2Index < 10)
            {
                PlayerPrefs.SetInt("cs" + (ach.reward2Index - 5), PlayerPrefs.GetInt("cs" + (ach.reward2Index - 5)) + ach.reward2Amount);
            } else
            {
                PlayerPrefs.SetInt("dust", PlayerPrefs.GetInt("dust") + ach.reward2Amount);
            }
        }
    }

    /// <summary>
    /// Amount this run adds to achievement whatAch: 1 for 0; ws.starCount for 1; thingsExploded for
    /// 4; the dead rat type count for 6. Types 5, 8, 7 and 9 give 1 for, in order, a run with no
    /// dead rat types, no stars collected, every type index below ValuesGlobal.ratTypeCount in
    /// ratsInPlayTypes, or every entry there equal to 4 (also true for an empty list). Types 2, 3
    /// and any other value give 0.
    /// </summary>
    int getAchIncrement(int whatAch)
    {
        switch (whatAch)
        {
            case 0:
                return 1;
            case 1:
                return ws.starCount;
            case 2:
                return 0;
            case 3:
                return 0;
            case 4:
                return ws.stageControl.thingsExploded; //bulbedestroy
            case 5:
                return ws.stageControl.deadRatTypes.Count == 0 ? 1 : 0;
            case 6:
                return ws.stageControl.deadRatTypes.Count;
            case 7:
                for (int i = 0; i < ValuesGlobal.ratTypeCount; i++)
                {
                    bool hasAlive = false;
                    foreach (int rat in ws.stageControl.ratsInPlayTypes)
                    {
                        if (rat == i) hasAlive = true;
                    }
                    if (!hasAlive) return 0;
                }
                return 1;
            case 8:
                return ws.stageControl.starsCollected == 0 ? 1 : 0;
            case 9:
                foreach (int rat in ws.stageControl.ratsInPlayTypes)
                {
                    if (rat != 4) return 0;
                }
                return 1;
            default:
                return 0;
        }
    }
}
