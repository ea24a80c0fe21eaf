/*
 * Displays one uncollected level reward. Two glows spin and fade in counter-phase. The icon grows
 * in once the tracker's opened lid matches index or forceShow is set. close or claimEffect shrinks
 * the object and then destroys it. LevelRewards fills the public fields right after instantiating,
 * before Start copies them onto the renderers.
 */
using UnityEngine;

public class LevelRewardVisual : MonoBehaviour
{
    public Color glowColor;
    public Sprite rewardSprite;
    AchievementControlMeta acm;
    public LevelRewards lr;
    public int index;

    public SpriteRenderer glow1;
    public SpriteRenderer glow2;
    public SpriteRenderer rewardIcon;

    public SpriteRenderer glowCenter;
    Vector3 centerStartScale;
    Vector3 iconStartScale;
    Vector3 wholeStartScale;
    public AnimationCurve closeCurve;
    float closeTime;

    public AnimationCurve liveCurve;
    float rewardSpawnTime;

    public bool forceShow;

    // Start is called before the first frame update
    void Start()
    {
        glow1.color = glowColor;
        glow2.color = glowColor;
        glowCenter.color = glowColor;
        rewardIcon.sprite = rewardSprite;
        iconStartScale = rewardIcon.transform.localScale;
        rewardIcon.transform.localScale = Vector3.zero;
        wholeStartScale = transform.localScale;
        centerStartScale = glowCenter.transform.localScale;
        acm = GameObject.Find("MetaCanvas/Main/Achievements/Scroll View").GetComponent<AchievementControlMeta>();
        // closeTime 2 and rewardSpawnTime -1 mark both animations as idle: closing runs only while
        // closeTime is below 1, and spawning only once the timer reaches 0.
        closeTime = 2f;
        rewardSpawnTime = -1f;
    }

    // Update is called once per frame
    void Update()
    {
        // noise1 and noise2 sum to 1, so one glow brightens as the other fades; each spins at 15
        // degrees per second times 1 plus its noise.
        float noise1 = Mathf.PerlinNoise(Time.timeSinceLevelLoad, 0f);
        float noise2 = 1f - noise1;
        glow1.transform.Rotate(Vector3.back * Time.unscaledDeltaTime * 15f * (1f + noise1));
        glow2.transform.Rotate(Vector3.back * Time.unscaledDeltaTime * 15f * (1f + noise2));
        
        Color c1 = glow1.color;
        c1.a = noise1;
        glow1.color = c1;
        c1 = glow2.color;
        c1.a = noise2;
        glow2.color = c1;

        if(rewardSpawnTime >= 0f)
        {
            rewardSpawnTime += Time.unscaledDeltaTime * 1.2f;
        }
        else if(lr.tracker.currentLidOpened == index || forceShow)
        {
            rewardSpawnTime = 0f;
        }
        // The test is strictly positive, so the frame that sets the timer to 0 keeps the icon at
        // zero scale; closeCurve is then read backwards through 1 minus the timer.
        if(rewardSpawnTime > 0f)
        {
            rewardIcon.transform.localScale = 
                iconStartScale * closeCurve.Evaluate(1f - rewardSpawnTime) +
                Vector3.one * liveCurve.Evaluate(rewardSpawnTime) * 0.15f;
        }
        

        if(closeTime < 1f)
        {
            // At 2 per second the shrink lasts about half a second before Destroy.
            closeTime += Time.unscaledDeltaTime * 2f;
            if(closeTime > 1f)
            {
                Destroy(gameObject);
            }
            transform.localScale = wholeStartScale * closeCurve.Evaluate(closeTime);
        }
    }

    public void close()
    {
        closeTime = 0f;
    }

    public void claimEffect()
    {
        rewardIcon.enabled = false;
        acm.spawnCustomReward(transform.position, rewardSprite, string.Empty, 0.6f);
        closeTime = 0f;
    }
}
