/*
 * Drives a rigidbody back and forth between its start and its first child's starting position by
 * setting its velocity each physics step. It turns around when it is a full path length away from
 * the point it left. As a transporter, it also stops any Player that enters its trigger.
 */
using UnityEngine;

public class MoverBlock : MonoBehaviour {
    public float moveSpeed;
    private Vector3 endPos;
    private bool goingBack;
    private Rigidbody2D rb;
    private Vector3 defPos;
    public bool isTransporter;
    Vector3 directionForward;
    Vector3 directionBack;

    // Use this for initialization
    void Start () {
        defPos = transform.position;
        rb = GetComponent<Rigidbody2D>();
        // The first child marks the far end, so it must exist.
        endPos = transform.GetChild(0).position;
        directionBack = (defPos - endPos).normalized;
        directionForward = (endPos - defPos).normalized;
    }
	
	// Update is called once per frame
	void FixedUpdate () {
        if (!goingBack)
        {
            // The turn is decided by distance from the point left behind, not by progress along
            // the path, so the block can pass the end by up to one step. For example, that is 0.04
            // units at speed 2 with 0.02 second steps.
            if(Vector3.Distance(defPos, transform.position)<Vector3.Distance(defPos,endPos))
            {
                rb.velocity = (Vector2)directionForward*moveSpeed;
            }else
            {
                goingBack = true;
            }
        }
        else
        {
            if(Vector3.Distance(endPos, transform.position)< Vector3.Distance(defPos, endPos))
            {
                rb.velocity = (Vector2)directionBack * moveSpeed;
            }else
            {
                goingBack = false;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (isTransporter)
        {
            if (collision.gameObject.tag == "Player")
            {
                Rigidbody2D RB = collision.gameObject.GetComponent<Rigidbody2D>();
                // A player that enters loses both its linear and its angular velocity.
                RB.velocity = Vector2.zero;
                RB.angularVelocity = 0;
            }
        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (isTransporter )
        {
            if (collision.gameObject.tag == "Player")
            {
                Rigidbody2D RB = collision.gameObject.GetComponent<Rigidbody2D>(); 
            }
        }
    }
    // Update is called once per frame
    void Update () {
		
	}
}
