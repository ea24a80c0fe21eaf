/*
 * Floating text that lasts one second: over unscaled time it rises up to 300 units along
 * moveCurve, scales by scaleCurve and fades out, then destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class MulEffect : MonoBehaviour {

    public AnimationCurve scaleCurve;
    public AnimationCurve moveCurve;
    private Vector3 startScale;
    private Text img;
    public Vector3 startPos;
    private float moveTime;

    private void Start() {
        startScale = transform.localScale;
        img = GetComponent<Text>();
    }

    private void Update() {
        moveTime += Time.unscaledDeltaTime;

        transform.localPosition = startPos + Vector3.up * moveCurve.Evaluate(moveTime) * 300;
        transform.localScale = startScale * scaleCurve.Evaluate(moveTime);

        Color c = img.color;
        // At moveTime 0.25 the alpha is 0.75; it reaches 0 just as the object is removed.
        c.a = 1 - moveTime;
        img.color = c;

        if (moveTime > 1) {
            Destroy(gameObject);
        }
    }

}
