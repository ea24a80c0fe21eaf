/*
 * Plays a one-shot scale-and-spin pop on its object and then destroys it, running on unscaled time
 * so the pop keeps its pace while game time is slowed.
 */
using UnityEngine;

public class Bling : MonoBehaviour
{
    public AnimationCurve scaleCurve;
    public AnimationCurve rotateCurve;
    public float speed;

    private Vector3 defScale;

    private float liveTime;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        liveTime += Time.unscaledDeltaTime * speed;

        transform.eulerAngles = Vector3.forward * rotateCurve.Evaluate(liveTime) * 100;
        transform.localScale = defScale * scaleCurve.Evaluate(liveTime);

        if (liveTime > 1)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Must run before the first Update, because it stores the authored scale that scaleCurve
    /// multiplies; without this call defScale stays zero and the object never shows.
    /// </summary>
    public void fastStart()
    {
        defScale = transform.localScale;
        transform.localScale = Vector3.zero;
    }
}
