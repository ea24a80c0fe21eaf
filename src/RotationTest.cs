/*
 * Turns the object, in edit mode as well as in play mode, so that its local up axis points at a
 * Goal child of its grandparent, which is looked up while missing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RotationTest : MonoBehaviour {
    Transform goal;

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
        if (!goal) {
            goal = transform.parent.parent.Find("Goal");
        }
        else {
            Vector3 vectorToTarget = goal.position - transform.position;
            float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
            // Atan2 measures from the x axis, so subtracting 90 degrees aims the up axis instead;
            // Slerp with t of 1 yields q.
            Quaternion q = Quaternion.AngleAxis(angle + -90, Vector3.forward);
            transform.rotation = Quaternion.Slerp(transform.rotation, q, 1);
        }
	}
}
