/*
 * Knocks a body out of play once it moves faster than 8 units per second with no contacts. It
 * becomes a trigger, randomly grows toward the viewer or shrinks away, spins and speeds up, and is
 * switched off below the screen. A Spike hit during the fall pins it for good, and the collision
 * callbacks keep the contact count that gates the fall.
 */
using UnityEngine;

public class Domino : MonoBehaviour {
    bool falling;
    float direction;
    public int countCollisions;
    Rigidbody2D rb;
    BoxCollider2D coll;
    Vector3 defScale;
    bool stuck=false;
	// Use this for initialization
	void Start () {
        coll = GetComponent<BoxCollider2D>();
        rb = GetComponent<Rigidbody2D>();
        defScale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
        //random fall chance
        if(rb.velocity.magnitude>8 && countCollisions<1 && !falling && !stuck)
        {
            falling = true;
            coll.isTrigger = true;
            // Direction +1 grows and is drawn in front; -1 shrinks and is drawn behind.
            if (Random.Range(0f,1f)>0.5f)
            {
                direction = 1;
                GetComponent<SpriteRenderer>().sortingOrder = 500;
            }
            else
            {
                direction = -1;
                GetComponent<SpriteRenderer>().sortingOrder = -100;
            }
        }

        if (falling)
        {
            if(defScale.magnitude*6>transform.localScale.magnitude)
            {
                if (defScale.magnitude * 0.2f < transform.localScale.magnitude)
                {
                    // Scale changes only while it is between 0.2 and 6 times its starting size; at
                    // 50 fps with direction 1, each frame multiplies it by 1.04.
                    transform.localScale *= 1 + Time.deltaTime * direction * 2;
                }
            }
            if(transform.localScale.magnitude > defScale.magnitude * 1.7f)
            {
                GetComponent<Collider2D>().enabled = false;
            }
            // Spin is raised by about 6.5 times its value per second until it reaches 200 degrees
            // per second.
            if (Mathf.Abs(rb.angularVelocity) < 200)
            {
                rb.angularVelocity *= 1f + Time.deltaTime * 6.5f;
            }

            rb.velocity *= 1 + Time.deltaTime * 2;
            if(transform.position.y<Camera.main.ViewportToWorldPoint(Vector3.zero).y - 5)
            {
                gameObject.SetActive(false);
            }
        }
	}

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag=="Spike")
        {
            // It is pinned half a unit along the spike's up axis and turned 90 degrees from it.
            // That spike's collider is turned off, and stuck keeps the fall check from ever
            // running again.
            transform.position = collision.transform.position+collision.transform.up*0.5f;
            transform.eulerAngles = Vector3.forward * 90 + collision.transform.eulerAngles;
            transform.localScale = defScale;
            collision.gameObject.GetComponent<BoxCollider2D>().enabled = false;
            GetComponent<Rigidbody2D>().isKinematic = true;
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            GetComponent<Rigidbody2D>().angularVelocity = 0;
            stuck = true;
            falling = false;
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        if (countCollisions < 1)
        {
            // Stay brings the count back to one if enter and exit pairs left it below one during
            // contact.
            countCollisions = 1;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        countCollisions++;
    }
    private void OnCollisionExit2D(Collision2D collision)
    {
        countCollisions--;
    }
}
