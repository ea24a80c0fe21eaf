/*
 * Animates a sprite in one of two modes. Normally it pulses its scale around defScale along
 * pulseCurve and spins slowly. Once flyToTarget is set, it drifts toward a random point within one
 * unit on each axis of where it started, then flies to flyTarget while shrinking and spinning, and
 * finally hides itself.
 */
using UnityEngine;

public class Pulse : MonoBehaviour {

    public float pulseSpeed = 1f;
    public float pulseAmount = 1f;
    public float rotateAmount = 10f;

    private StarCount starControl;
    public AnimationCurve pulseCurve;
    private float pulseTime;
    public bool setUpByPosition;

    public Vector3 defScale;

    public bool flyToTarget;
    public Vector3 flyTarget;
    private Vector3 startPos;
    public AnimationCurve flyCurve;
    public float flySpeed;
    public float flyTime;
    private Vector3 tmpFlyTarget;
    public int index;

    private void Start() {
        if (GameObject.Find("UI/Stars")) {
            starControl = GameObject.Find("UI/Stars").GetComponent<StarCount>();
        }
        startPos = transform.position;
        defScale = transform.localScale;
        tmpFlyTarget = startPos + Vector3.right * Random.Range(-1.0f, 1.0f) + Vector3.up * Random.Range(-1.0f, 1.0f);
        if (setUpByPosition) {
            // The phase comes from the x position, so neighbouring objects pulse in a wave; local
            // x 8 gives pulseTime 0.5 and x 16 gives 0.
            pulseTime = 1 - (transform.localPosition.x / 16);
            transform.Rotate(Vector3.forward * transform.position.x * 50);
        }
        else {
            pulseTime = Random.Range(0, 1.0f);
            transform.Rotate(Vector3.forward * Random.Range(0f, 360f));
        }
    }

    private void Update() {
        if (!flyToTarget) {
            transform.localScale = defScale + Vector3.one * pulseCurve.Evaluate(pulseTime) * pulseAmount;
            transform.Rotate(Vector3.back * rotateAmount * Time.deltaTime);
            pulseTime += Time.deltaTime * pulseSpeed;
        }
        else {
            flyTime += Time.deltaTime * flySpeed;
            if (flyTime > 1) {
                GetComponent<SpriteRenderer>().enabled = false;
                // Past flyTime 1 the sprite is hidden and the component disables itself, so Update
                // stops running.
                enabled = false;
            }
            if (flyTime > 1.4f) {
                gameObject.SetActive(false);
            }
            if (flyTime < 0.4f) {
                // For the first 0.4 of flyTime the object eases toward tmpFlyTarget; at flyTime
                // 0.2 the factor is 0.1. startPos is overwritten every frame, so the second phase
                // starts from wherever the drift ended.
                transform.position = Vector3.Lerp(startPos, tmpFlyTarget, (flyTime) * (flyTime / 0.4f));
                startPos = transform.position;
            }
            else {
                // Second phase: a straight move to flyTarget over flyTime 0.4 to 1, halfway at
                // 0.7. The scale shrinks only while its magnitude is above 0.13.
                transform.position = Vector3.Lerp(startPos, flyTarget, (flyTime - 0.4f) / 0.6f);
                if (transform.localScale.magnitude > 0.13f) {
                    transform.localScale = defScale * flyCurve.Evaluate(flyTime);
                }
                transform.Rotate((1 - flyCurve.Evaluate(flyTime)) * Vector3.forward * 30);
            }
        }
    }
}
