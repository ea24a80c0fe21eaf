/*
 * Plays a one-shot reward flight from startPos to checkPointPos, with rotation, scale and position
 * each driven by its own curve over moveTime, then destroys itself. It uses unscaled time, so its
 * pace ignores Time.timeScale.
 */
using UnityEngine;

public class Reward : MonoBehaviour {
    public GameObject blingPrefab;
    public AnimationCurve rotateCurve;
    public AnimationCurve scaleCurve;
    public AnimationCurve moveCurve;
    public float speed;

    public Vector3 startPos;
    public Vector3 checkPointPos;
    Vector3 defScale;
    public float moveTime;
    bool blingSpawned;
    public float waitBeforeActivate;

    // Update is called once per frame
    void Update() {
        // With speed 2 the flight lasts 0.5 s, and the bling appears after about 0.115 s.
        moveTime += Time.unscaledDeltaTime * speed;
        if (moveTime > 0.23f && !blingSpawned) {
            GameObject bling = Instantiate(blingPrefab, transform);
            bling.transform.localPosition = Vector3.left * 80 + Vector3.up * 20;
            bling.GetComponent<Bling>().fastStart();
            blingSpawned = true;
        }
        transform.eulerAngles = Vector3.forward * rotateCurve.Evaluate(moveTime) * 100;
        transform.localScale = defScale * scaleCurve.Evaluate(moveTime);
        transform.position = startPos + (checkPointPos-startPos) * moveCurve.Evaluate(moveTime);
        if (moveTime > 1) {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Must run before the first Update: it saves the scale the curve multiplies, hides the object
    /// and places it at startPos.
    /// </summary>
    public void fastStart() {
        defScale = transform.localScale;
        transform.localScale = Vector3.zero;
        transform.position = startPos;
    }
}
