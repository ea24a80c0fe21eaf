/*
 * Fills three star sliders, each standing for a third of the stage's stars. The total is taken
 * from StageCtrl once it reports stars in the level, and the shown count climbs by one per frame
 * toward StageCtrl's collected count, so several stars gained at once fill in over successive
 * frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarCount : MonoBehaviour
{
    public Color disableColor;
    StageCtrl stageControl;

    public int starsTotal = 0;
    public int starsCollected = 0;
    public Slider[] stars;

    public float[] juiceTargets;
    public float[] juiceStarts;
    public AnimationCurve juiceCurve;
    public float juiceSpeed;
    float[] juiceTimes;

    public AnimationCurve bounceCurve;
    public float bounceSpeed;
    float[] bounceTimes;
    // Start is called before the first frame update
    void Start()
    {
        stageControl = GameObject.Find("StageController").GetComponent<StageCtrl>();
        juiceTargets = new float[3];
        juiceStarts = new float[3];
        juiceTimes = new float[3];
        for (int i = 0; i < 3; i ++)
        {
            juiceTimes[i] = 1;
        }
        bounceTimes = new float[3];
        for (int i = 0; i < 3; i++)
        {
            bounceTimes[i] = 1;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(stageControl.allStarsInLevel > 0 && starsTotal == 0)
        {
            starsTotal = stageControl.countStarsInLevel();
        }

        if(starsCollected < stageControl.starsCollected)
        {
            starsCollected++;
        }

        // Collected stars measured in thirds: with 6 stars and 3 collected this is 1.5, so slider
        // 1 gets 0.5 and slider 0 gets 1.5; targets for thirds not yet reached keep their earlier
        // value.
        float collected = starsCollected / ((float)starsTotal / 3);
        for(int i = 2; i >= 0; i--)
        {
            if(collected > i)
            {
                juiceTargets[i] = (collected - i);
            }
        }
        for (int i = 0; i < 3; i ++)
        {
            stars[i].value = juiceTargets[i];
        }
    }
}
