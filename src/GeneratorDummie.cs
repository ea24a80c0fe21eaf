/*
 * Acts as a simulated ball for StageGenerator: it records its path, rides boosters, and reports
 * checkpoint, goal and death events back to the generator. Triggers decide what happens on
 * contact, FixedUpdate records route points and applies extra gravity, and Update carries out
 * deferred booster launches, the alive timeout and squeeze release. Launches and squeezes are
 * split between the trigger or collision callback and the next Update, which applies the stored
 * velocity.
 */
using Stores;
using System.Collections.Generic;
using UnityEngine;

public class GeneratorDummie : MonoBehaviour
{
    private Rigidbody2D rb;
    public StageGenerator sg;

    private Vector3 lastRoutePoint;

    public List<GameObject> visitedBoosters;

    private bool waitToBeShot;
    private Booster currentBooster;
    private Vector3 boosterPower;

    private float aliveTime;

    private bool hasHitButton;

    public bool hasHitCP;

    bool squeezing = false;
    Vector3 squeezeVel;
    float lastSqueeze;

    bool starFly;
    int starHits;

    public int wallBounces = 0;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        visitedBoosters = new List<GameObject>();
    }

    // Update is called once per frame
    void Update()
    {
        if (waitToBeShot)
        {
            waitToBeShot = false;
            transform.position = currentBooster.transform.position;
            rb.velocity = boosterPower;

        }

        // aliveTime counts from the last new booster or the first button hit; past 3 seconds, or 5
        // seconds in a test run, the generator is told the dummy died.
        aliveTime += Time.deltaTime;
        if (aliveTime > 3 && !sg.testRun)
        {
            sg.dummyDeath();
        }
        else if (aliveTime > 5 && sg.testRun)
        {
            sg.dummyDeath();
        }

        if (squeezing)
        {
            squeezing = false;
            rb.constraints = RigidbodyConstraints2D.None;
            // Releases a squeeze one frame after it froze the body. The stored velocity was
            // already scaled by 1.05, so the net result is 1.05 * 0.97 = 1.0185 times the velocity
            // read at impact.
            rb.velocity = squeezeVel * 0.97f;
        }
        lastSqueeze += Time.deltaTime;
    }

    private void FixedUpdate()
    {
        // A route point is added only after the dummy has moved more than 0.5 units, so recorded
        // points are at least half a unit apart.
        if (Vector3.Distance(lastRoutePoint, transform.position) > 0.5f)
        {
            lastRoutePoint = transform.position;
            sg.dummyRoutes[sg.currentRouteIndex].Add(transform.position);
        }

        if (!starFly)
        {
            // Adds 0.98 of the 3D physics gravity on top of the body's own 2D gravity. Star fly
            // skips this step and zeroes gravityScale, so the dummy then flies without gravity.
            rb.AddForce(Physics.gravity * rb.mass * 0.98f);
        }

        //Check if has hit checkPoint
        if (!hasHitCP && sg.indexCheckPoint < sg.checkPoints.Count - 1 && Vector3.Distance(transform.position, sg.checkPoints[sg.indexCheckPoint]) < 0.6f)
        {
            if (sg.boosters.Count == 0)
            {
                sg.rePositionCheckPoint();
            }
            else
            {
                sg.checkPointReached();
                hasHitCP = true;
            }
        }

    }

    void enableStarFly()
    {
        rb.gravityScale = 0;
        starHits = 0;
        starFly = true;
    }
    void disableStarFly()
    {
        rb.gravityScale = 1f;
        starHits = 0;
        starFly = false;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag != "Domino")
        {
            wallBounces += 1;

            if (starFly)
            {
                starHits += 1;

                // Star fly ends on the fourth non-domino collision, or on entering a new booster.
                if (starHits > 3)
                {
                    disableStarFly();
                }
            }
                
            if (rb.velocity.magnitude > ValuesGlobal.speedTresholdForSqueeze && lastSqueeze > ValuesGlobal.squeezeCooldown)
            {
                lastSqueeze = 0;
                squeezeVel = rb.velocity * 1.05f;
                rb.velocity = Vector3.zero;
                rb.constraints = RigidbodyConstraints2D.FreezeAll;
                squeezing = true;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Booster")
        {
            bool alreadyVisited = false;

            foreach (GameObject visitedBooster in visitedBoosters)
            {
                // Visited boosters are matched by position within 0.1 units, not by reference, so
                // any booster sitting at a visited spot is skipped.
                if (Vector3.Distance(visitedBooster.transform.position, collision.gameObject.transform.position) < 0.1f)
                {
                    alreadyVisited = true;
                }
            }
            if (!alreadyVisited)
            {
                if (starFly)
                {
                    disableStarFly();
                }

                aliveTime = 0;
                // Entering a new booster restarts the route list, so the recorded route covers
                // only the path since the last booster.
                sg.dummyRoutes[sg.currentRouteIndex] = new List<Vector3>();

                visitedBoosters.Add(collision.gameObject);
                currentBooster = collision.GetComponent<Booster>();

                // Type 3 teleports the dummy to its output and keeps the current velocity. Every
                // other type snaps the dummy to the booster, stops it, and launches it along the
                // booster's up axis in the next Update; type 2 does this at double power and with
                // star fly.
                if (currentBooster.boosterType == 3)
                {
                    transform.position = currentBooster.portalOutPut.position;
                }
                else
                {
                    boosterPower = collision.transform.up * currentBooster.power;
                    if (currentBooster.boosterType == 2)
                    {
                        enableStarFly();
                        boosterPower = collision.transform.up * currentBooster.power * 2;
                    }
                    transform.position = collision.transform.position;
                    waitToBeShot = true;
                    rb.velocity = Vector3.zero;
                    rb.angularVelocity = 0;
                }
            }
        }
        else if (collision.gameObject.tag == "Goal")
        {
            if (!sg.canEnterGoal())
            {
                return;
            }
            else
            {
                Transform mixedBoosters = sg.transform.Find("PlaceableTray");
                bool isBaseBooster = false;

                //Go through mixed Boosters

                for (int i = 0; i < mixedBoosters.childCount; i++)
                {
                    isBaseBooster = false;
                    //Check if is base booster

                    for (int o = 0; o < visitedBoosters.Count; o++)
                    {
                        if (visitedBoosters[o] == mixedBoosters.GetChild(i).gameObject)
                        {
                            isBaseBooster = true;
                        }
                    }

                    for (int b = 0; b < sg.nonDeleteable.Count; b++)
                    {
                        if (sg.nonDeleteable[b] == mixedBoosters.GetChild(i).gameObject)
                        {
                            isBaseBooster = true;
                        }
                    }
                }

                // Reached only when the generator allows the goal to be entered.
                sg.dummyInGoal();
            }
        }
        else if (collision.gameObject.tag == "TriggerButton")
        {
            if (!hasHitButton)
            {
                aliveTime = 0;
                hasHitButton = true;
            }

        }
        else if (collision.gameObject.tag == "Portal" || collision.gameObject.tag == "Steam")
        {
            //Ignore
        }
        else if (collision.gameObject.tag == "Valve")
        {
            collision.gameObject.GetComponent<Valve>().open();
        }
        else
        {
            // Any trigger tag not handled above kills the dummy; spikes and saws are first handed
            // to the generator along with their position.
            if ((collision.gameObject.tag == "Spike" || collision.gameObject.tag == "Saw"))
            {
                sg.collidedMetals.Add(collision.gameObject);
                sg.checkIfMetalDelete(collision.gameObject.transform.position);
            }

            sg.dummyDeath();
        }
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "Steam")
        {
            // For each physics step of overlap, steam adds 200 * deltaTime of upward velocity and
            // 5000 * deltaTime of spin.
            rb.velocity += Vector2.up * 200 * Time.deltaTime;
            rb.angularVelocity += 5000 * Time.deltaTime;
        }
    }
}
