/*
 * Shifts the object away from its start position as the device tilts, capped at maxDifference
 * before scaling by multiplier.
 */
using UnityEngine;

public class BackgroundMover : MonoBehaviour
{
    public float maxDifference;
    public float multiplier;

    Vector3 defpos;

    Vector3 moveAmount;

    Vector3 startAcc;

    Vector3 accDifference;

    // Start is called before the first frame update
    void Start()
    {
        defpos = transform.position;
        startAcc = Input.acceleration;
    }

    // Update is called once per frame
    void Update()
    {
        // The smoothed reading trails the raw one and their difference is summed, so quick tilts
        // move the object and it stays put while held still.
        startAcc = Vector3.Lerp(startAcc, Input.acceleration, Time.deltaTime * 14);
        accDifference = (startAcc - Input.acceleration);
        moveAmount += accDifference;
        moveAmount.z = 0;
        if (moveAmount.magnitude > maxDifference) moveAmount = moveAmount.normalized * maxDifference;

        transform.position = defpos + moveAmount*multiplier;
    }
}
