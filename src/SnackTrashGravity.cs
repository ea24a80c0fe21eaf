/*
 * Computes the 2D gravity that SnackTrash adds to its body's velocity every physics step: device
 * acceleration scaled by 0.11 on mobile, a fixed downward pull elsewhere.
 */
using UnityEngine;

public class SnackTrashGravity : MonoBehaviour {
    Vector3 grav3D;
    public Vector2 gravity;
    bool forceDefaultGravity;

	// Use this for initialization
	void Start () {
        if (!Application.isMobilePlatform) {
            forceDefaultGravity = true;
        }
	}
	
	// Update is called once per frame
	void Update () {
        if (!forceDefaultGravity) {
            grav3D = Input.acceleration * 0.11f;
        }
        else {
            grav3D = Vector3.down * 0.11f;
        }
        // The z component is folded into y, so an input of (0,-1,0) gives (0,-0.11).
        gravity = Vector2.right * grav3D.x + Vector2.up * (grav3D.y + grav3D.z);
    }
}
