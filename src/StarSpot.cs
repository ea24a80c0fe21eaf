/*
 * Grows and fades a UI image in from zero size along liveCurve, at half the curve's alpha and 1.1
 * times its start scale. It runs on unscaled time, so it keeps playing while the game is paused,
 * and deactivates once curve time passes 1, after about 5.6 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarSpot : MonoBehaviour
{
    public AnimationCurve liveCurve;
    float liveTime = 0;
    public float angularSpeed;
    public float deadTime;
    RectTransform rt;
    Vector3 startSize;

    Image img;
    // Start is called before the first frame update
    void Start()
    {
        rt = GetComponent<RectTransform>();
        startSize = rt.localScale;
        rt.localScale = Vector3.zero;
        img = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        Color tempa = img.color;
        tempa.a = liveCurve.Evaluate(liveTime) * 0.5f;
        img.color = tempa;
        rt.localScale = startSize * liveCurve.Evaluate(liveTime) * 1.1f;
        if(liveTime > 1)
        {
            gameObject.SetActive(false);
        }
        liveTime += Time.unscaledDeltaTime * 0.18f;
    }
}
