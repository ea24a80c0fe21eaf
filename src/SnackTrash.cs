using UnityEngine;

public class SnackTrash : MonoBehaviour {
    public SnackTrashGravity snackGravity;
    public Vector2 gravity;
    public Rigidbody2D rb;
    // Use this for initialization
    void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

    void FixedUpdate() {
        if (!rb) {
            rb = GetComponent<Rigidbody2D>();
        }

        // The shared gravity is added to velocity every physics step; it is not scaled by time.
        rb.velocity += snackGravity.gravity;
    }
}
