/*
 * Runs one launched rat ball in a 2D stage: its physics, face sprites, reactions to hazards,
 * boosters, teleports, stars and explosions, and how it leaves through a goal. Start finds the
 * named child objects and applies the per-type setup, and Update then runs several frame-timed
 * sequences in order: rest detection, grey fade, the hash jump, the booster pull, regrowth after a
 * teleport, debris upkeep and goal suction. The collision and trigger callbacks mostly set flags
 * such as inBooster, squeezed, starFly and isSucked, which Update and FixedUpdate act on later.
 * Counters on the shared StageCtrl (aliveBalls, restingBalls, ballsBeingTransitioned, typeCounts)
 * are raised and lowered here. The ball ends by deactivating itself, through died, the end of a
 * hash jump, or reaching the goal in suckIntoGoal.
 */
using System.Collections.Generic;
using UnityEngine;
using Anima2D;

public class Player : MonoBehaviour
{
    /// <summary>
    /// When true, died returns at once and OnTriggerEnter2D skips all hazard, booster, goal, star
    /// and valve handling.
    /// </summary>
    public bool debug;

    /// <summary>
    /// Index into colors, icons and each per-type sprite array; setProperties gives types 1 to 4
    /// their abilities, while type 0 gets none.
    /// </summary>
    public int type;
    /// <summary>
    /// Saws or spikes this rat can break instead of dying on them; setProperties sets it to 1 only
    /// for type 1.
    /// </summary>
    public int eat;
    /// <summary>
    /// Type 2 starts at 2. Each hard collision outside layer 11 lowers it, and reaching 0 breaks
    /// the helmet; saws and spikes kill only once it is 0 or less.
    /// </summary>
    public int surviveHits;
    public int explosions;
    /// <summary>
    /// Type 4 starts at 3. While it is above 0, FixedUpdate holds a constant speed, and each hard
    /// hit shows spaceStages[cosmoHits] (2, then 1, then 0), so spaceStages needs at least three
    /// sprites.
    /// </summary>
    public int cosmoHits;

    /// <summary>
    /// Seconds since hitSomething, counted 1.85 times faster for type 1; once it passes
    /// playerHitAnimationLength, Update swaps the hit face back to "fly".
    /// </summary>
    float lastHitTime = 0f;

    public Color[] colors;
    public Sprite[] icons;
    public Sprite[] hitIcons;
    public Sprite[] hurtIcons;
    public Sprite[] wowIcons;
    public Sprite[] spaceStages;
    public Sprite[] helmetParts;
    public Sprite[] bombParts;
    public Sprite[] sawParts;
    public Sprite[] spikeParts;
    /// <summary>
    /// spawnEffect uses indices 0 and 1 for impact sparks and 2 and 3 for clouds, so at least four
    /// sprites are needed.
    /// </summary>
    public Sprite[] effects;

    public GameObject trashPrefab;
    public GameObject effectPrefab;
    public Splatter splatterPrefab;

    public SpriteRenderer sprite;

    Rigidbody2D rb;
    Collider2D coll;

    /// <summary>
    /// Child "Poof" animation, held frozen at speed 0 until died unfreezes and detaches it.
    /// </summary>
    Transform deathAnim;

    Animator explosionAnim;

    public SqueezePlayer squeezable;
    public StageCtrl stageControl;

    SpriteMeshInstance tailSprite;

    /// <summary>
    /// Set when a normal booster launch ends; the next "fly" face for types 0 and 1 clears it
    /// again, and so does hitSomething.
    /// </summary>
    bool wasInBooster;

    /// <summary>
    /// Face state last shown by faceUpdate: 2 hit, 3 hurt, 4 wow.
    /// </summary>
    int spriteType;

    /// <summary>
    /// The trail currently attached. It is detached at 2 s, at death and on teleport entry, and
    /// renewTrail clones a new one after a teleport.
    /// </summary>
    GameObject trail;

    /// <summary>
    /// Copied from the 3D Physics.gravity in setProperties and applied in FixedUpdate as a force of
    /// gravity times mass, which gives an acceleration equal to this vector.
    /// </summary>
    public Vector3 gravity;

    /// <summary>
    /// Decaying sum of speed: each frame the speed is added and then the total is multiplied by
    /// 0.94, so a steady speed v settles near 0.94v/0.06, about 15.7v. Update treats the rat as
    /// resting once this drops below disableRatTreshold.
    /// </summary>
    float moveHistory;
    

    public GameObject starEffectPrefab;
    /// <summary>
    /// Made once on the first star flight, then reused by turning it on and off.
    /// </summary>
    GameObject starEffect;

    float starTime;

    Booster currentBooster;

    bool inBooster = false;
    bool starFly = false;

    /// <summary>
    /// Hard hits taken during star flight; the fourth one ends it.
    /// </summary>
    int starHits;

    /// <summary>
    /// The booster's up direction times its power, given to the rat as velocity on the frame after
    /// the booster animation ends.
    /// </summary>
    Vector3 boosterPower;
    Vector3 boosterCenter;

    /// <summary>
    /// Stored by explode, so the blast that runs 0.18 s later is centred where the ball was at that
    /// moment.
    /// </summary>
    Vector3 explodePosition;

    

    /// <summary>
    /// Debris made by spawnTrash; Update grows each piece and culls it once it is far from the
    /// stage.
    /// </summary>
    List<GameObject> trashList;

    float lastSqueeze = 0f;

    /// <summary>
    /// Velocity at the moment of a squeeze, made 2.5% larger; release gives it back.
    /// </summary>
    Vector2 squeezeVel;

    float distanceToGoal;
    bool hasBeenCloseToGoal;

    /// <summary>
    /// Angular velocity when the goal is entered; suckIntoGoal keeps growing its size while keeping
    /// its sign.
    /// </summary>
    float spinStart;

    /// <summary>
    /// True on the final stage once the goal trigger is hit; suckedNotLast is the same for earlier
    /// stages.
    /// </summary>
    bool isSucked;

    /// <summary>
    /// Real seconds spent near the final goal; once it reaches 2.9 the excite face and the
    /// distanceToWin updates stop.
    /// </summary>
    public float goalEffectTime = 0f;

    bool squeezed = false;
    bool suckedNotLast = false;
    bool resting = false;
    /// <summary>
    /// Never reset once set, so restingBalls is raised only once for each rat.
    /// </summary>
    bool hasRested = false;

    /// <summary>
    /// True for type 4 until its cosmoHits run out; FixedUpdate skips the custom gravity force
    /// while it is set.
    /// </summary>
    bool disableGravity = false;

    /// <summary>
    /// Teleport exit position; Vector3.zero means no teleport is pending, and the booster code
    /// branches on that.
    /// </summary>
    Vector3 prepareForTp;

    /// <summary>
    /// Set when the booster animation ends, so the launch happens on the next Update after physics
    /// is switched back on.
    /// </summary>
    bool toBeShootedFromBooster;

    /// <summary>
    /// Adds a vertical arc, scaled by 2 units, on top of the straight lerp from jumpStartPos to
    /// hashPos.
    /// </summary>
    public AnimationCurve hashJumpCurve;
    public float hashJumpSpeed;
    float hashJumpTime;

    public Vector3 hashPos;
    public Vector3 jumpStartPos;

    /// <summary>
    /// Random delay of 0.5 to 1.9 s before this rat's hash jump, so rats don't all leave at once.
    /// </summary>
    float waitTillJump;
    /// <summary>
    /// -1 means no hash jump is scheduled; from 0 upward it counts seconds, and it also blocks a
    /// second scheduling.
    /// </summary>
    float jumpTime;

    bool jumpingToHash;

    float lastHelmetHit;

    /// <summary>
    /// -1 when idle; otherwise booster progress from 0 to 1, rising 3.5 per unscaled second, so the
    /// pull takes about 0.29 s.
    /// </summary>
    float timeInBooster = -1;

    Vector3 enterBoosterPos;

    /// <summary>
    /// Asks the next Update to clone a fresh trail after a teleport.
    /// </summary>
    bool renewTrail = false;

    Vector3 defScale;

    /// <summary>
    /// After a teleport, the rat waits until timeInTele passes 0.6 s and then grows back from zero
    /// at 4 per second, taking about 0.25 s.
    /// </summary>
    bool needToReGrow;
    float growTime;
    float timeInTele;

    float lastSnackSound;

    /// <summary>
    /// Grey-fade progress from 0 to 1, rising about 1 per second after the rat first rests.
    /// </summary>
    float toGreyTime;

    // Use this for initialization
    void Start()
    {
        // Made before anything can call spawnTrash.
        trashList = new List<GameObject>();
        rb = GetComponent<Rigidbody2D>();
        coll = GetComponent<Collider2D>();
        // Needs child objects named "Trail", "TailNew", "Poof", "Explosion" and, later,
        // "TailBones".
        trail = transform.Find("Trail").gameObject;
        tailSprite = transform.Find("TailNew").GetComponent<SpriteMeshInstance>();
        deathAnim = transform.Find("Poof");
        deathAnim.GetComponent<Animator>().speed = 0f;

        explosionAnim = transform.Find("Explosion").GetComponent<Animator>();
        explosionAnim.speed = 0;

        sprite.sprite = icons[type];

        // Runs after the child lookups and rb, because it colours deathAnim and trail and may
        // change rb.gravityScale.
        setProperties();

        waitTillJump = Random.Range(0.5f, 1.9f);
        jumpTime = -1;

        timeInBooster = -1;

        // Replaced with a fresh list for each spawned rat, so it holds only this rat's trail and
        // the clones made after its teleports.
        stageControl.lastTrail = new List<Trail>();

        stageControl.lastTrail.Add(trail.GetComponent<Trail>());
        stageControl.ratActive = true;

        // Starts above zero; with no motion it decays 50, 47, 44.2 and so on, which delays the
        // first rest check.
        moveHistory = 50;
        // stopTrail detaches the trail after 2 s, leaving the launch streak where it was drawn.
        Invoke("stopTrail", 2);
        stageControl.soundControl.playSound(stageControl.soundControl.pipeOut);

        playSound("spawn");

        // Saved for the teleport shrink and regrow, which lerp to and from this scale.
        defScale = transform.localScale;
    }
	
	// Update is called once per frame
	void Update()
    {
        lastSnackSound += Time.deltaTime;

        // A squeezed rat has its velocity zeroed and frozen, so the sum isn't fed during the
        // squeeze.
        if (!squeezed)
        {
            moveHistory += rb.velocity.magnitude;
            moveHistory *= 0.94f;
        }

        if (moveHistory < ValuesGlobal.disableRatTreshold)
        {
            faceUpdate("rest");
            if (!resting)
            {
                
                // Runs once per rat: it frees the stage's active flag, counts the rat as resting,
                // stops the type 3 fuse sound and moves the face to sorting order 499.
                if (!hasRested)
                {
                    stageControl.ratActive = false;
                    hasRested = true;
                    stageControl.restingBalls++;
                  
                    if (type == 3)
                    {
                        stageControl.soundControl.fuse.Stop();
                    }
                    sprite.sortingOrder = 499;
                }

                resting = true;
            }
        }
        else if (resting)
        {
            resting = false;
        }

        // Fades the face and tail from white to grey over about 1 s; triggerHashJump resets both
        // to white.
        if (hasRested && toGreyTime < 1)
        {
            toGreyTime += Time.deltaTime * 1f;

            if (toGreyTime > 1f)
            {
                toGreyTime = 1f;
            }

            tailSprite.color = Color.Lerp(Color.white, Color.grey, toGreyTime);
            sprite.color = Color.Lerp(Color.white, Color.grey, toGreyTime);
        }

        // Once another rat is sucked into a non-final goal, every other rat schedules one hash
        // jump. The jumpTime guard stops a repeat, and suckedNotLast leaves out the rat that
        // entered the goal.
        if (stageControl.playerSuckedNotLast && jumpTime < 0 && !(suckedNotLast))
        {
            Invoke("triggerHashJump", waitTillJump);
            jumpTime = 0;
            stageControl.ballsBeingTransitioned++;
        }

        if (jumpTime >= 0)
        {
            jumpTime += Time.deltaTime;
        }

        // Hash jump progress: the landing adds this type to ratTypeDisplay, undoes this rat's
        // resting and in-transition counts, and deactivates the rat.
        if (jumpingToHash)
        {
            hashJumpTime += Time.deltaTime * hashJumpSpeed;

            if (hashJumpTime > 1)
            {
                stageControl.ratTypeDisplay.addonRat(type);
                if (hasRested)
                {
                    stageControl.restingBalls--;
                }
                stageControl.ballsBeingTransitioned--;

                gameObject.SetActive(false);
            }

            // Vector3.Lerp clamps its factor, so on the final frame, with hashJumpTime past 1, the
            // position stays at hashPos plus the curve value.
            transform.position = Vector3.Lerp(jumpStartPos, hashPos, hashJumpTime) + Vector3.up * hashJumpCurve.Evaluate(hashJumpTime) * 2f;
            
            if (hashJumpTime > 0.5f)
            {
                // Shrinks by a fraction each frame for the second half of the jump, about 3.3% per
                // frame at 60 fps.
                transform.localScale *= 1 - Time.deltaTime * 2;
            }

        }

        // A swap below 1 removes the rat through died(true), which returns it to typeCounts
        // instead of counting it as dead.
        if (stageControl.swapTime < 1)
        {
            died(true);
        }

        if (spriteType == 2 && lastHitTime > ValuesGlobal.playerHitAnimationLength)
        {
            faceUpdate("fly");
        }
        // On the frame after the booster ends, a normal booster sets the launch velocity, while a
        // teleport only clears its pending target.
        if (toBeShootedFromBooster)
        {
            toBeShootedFromBooster = false;

            if (prepareForTp == Vector3.zero)
            {
                rb.velocity = boosterPower;
            }
            else
            {
                prepareForTp = Vector3.zero;
            }
            
        }

        // Clones the detached trail as a child at local zero and clears its points, so no streak
        // is drawn from the portal entry to the exit.
        if (renewTrail)
        {
            renewTrail = false;

            GameObject n = Instantiate(trail, transform);
            n.transform.localPosition = Vector3.zero;
            n.GetComponent<TrailRenderer>().Clear();
            stageControl.lastTrail.Add(n.GetComponent<Trail>());
            trail = n;
        }
        // Always advances; it matters only after a teleport resets it to 0.
        timeInTele += Time.deltaTime * 1;

        // When regrowth ends, physics and the tail bones come back on, and the rat uses them
        // again.
        if (needToReGrow && timeInTele > 0.6f)
        {
            growTime += Time.deltaTime * 4;

            transform.localScale = Vector3.Lerp(Vector3.zero, defScale, growTime);
            if (growTime > 1)
            {
                needToReGrow = false;
                transform.localScale = defScale;

                transform.Find("TailBones").gameObject.SetActive(true);
                rb.simulated = true;
            }

        }

        // On the first booster frame, the start position is recorded and physics and the tail
        // bones are switched off. The pull then runs on unscaled time, so it keeps its speed under
        // slow motion.
        if (inBooster)
        {
      

            if (timeInBooster == -1)
            {
                enterBoosterPos = transform.position;
                timeInBooster = 0;
                transform.Find("TailBones").gameObject.SetActive(false);
                rb.simulated = false;
            }

            transform.position = Vector3.Lerp(enterBoosterPos, boosterCenter, timeInBooster);

            transform.Rotate(Vector3.forward * 600 * Time.unscaledDeltaTime);

            // Teleporting rats also shrink to nothing as they reach the centre.
            if (prepareForTp != Vector3.zero)
            {
                transform.localScale = Vector3.Lerp(defScale, Vector3.zero, timeInBooster);
            }

            timeInBooster += Time.unscaledDeltaTime * 3.5f;

            // At the end, a teleport moves the rat to the exit and leaves physics off until the
            // regrowth. A normal booster restores physics at the centre with zero velocity and
            // hides its smoke.
            if (timeInBooster > 1)
            {
                timeInBooster = -1;

                if (prepareForTp != Vector3.zero)
                {
                    transform.position = prepareForTp;
                    renewTrail = true;
                    needToReGrow = true;
                    growTime = 0;
                    timeInTele = 0;
                }
                else
                {
                    transform.Find("TailBones").gameObject.SetActive(true);
                    rb.simulated = true;
             
                    transform.position = boosterCenter;
                    currentBooster.hideSmoke = true;
                    rb.velocity = Vector3.zero;
                    rb.angularVelocity = 0;

                    playSound("booster");
                }
                
                inBooster = false;
                wasInBooster = true;

                // The collider becomes solid again; it was made a trigger on booster entry.
                coll.isTrigger = false;
                toBeShootedFromBooster = true;
            }
        }

        // Debris grows until its scale magnitude reaches three times the rat's and is turned off
        // once it is more than 25 units from the current stage.
        if (trashList.Count > 0)
        {
            // Removals are gathered into a second list because changing trashList inside its own
            // foreach would throw.
            List<GameObject> destroyedTrash = new List<GameObject>();
            foreach (GameObject trash in trashList)
            {
                if (trash.transform.localScale.magnitude < transform.localScale.magnitude * 3)
                {
                    trash.transform.localScale += Vector3.one * Time.deltaTime;
                }

                if (Vector3.Distance(stageControl.currentStage.transform.position, trash.transform.position) > 25)
                {
                    destroyedTrash.Add(trash);
                }
            }

            foreach (GameObject trash in destroyedTrash)
            {
                trash.SetActive(false);
                trashList.Remove(trash);
            }
        }

        // The goal effects below apply only on the last stage.
        if (stageControl.stages.Length == stageControl.stageIndex + 1)
        {
            // The target point sits goalTargetLift units along the goal's negative up axis.
            distanceToGoal = Vector3.Distance(transform.position, stageControl.currentStage.goal.position - stageControl.currentStage.goal.up * ValuesGlobal.goalTargetLift);

            if (distanceToGoal < ValuesGlobal.winEffectStartDistance && goalEffectTime < 2.9f)
            {
                stageControl.distanceToWin = distanceToGoal;

                if (!hasBeenCloseToGoal)
                {
                    goalEffectTime = 0f;
                }

                // deltaTime divided by timeScale gives real time: at timeScale 0.5, a 0.02 s real
                // frame reports 0.01, and 0.02 is added.
                goalEffectTime += (Time.deltaTime /Time.timeScale);

                faceUpdate("excite");
                hasBeenCloseToGoal = true;
            }
            else if (hasBeenCloseToGoal)
            {
                // 100 stands for "far from the goal" once the rat leaves the near range.
                stageControl.distanceToWin = 100;
            }

            if (isSucked)
            {
                suckIntoGoal(true);
            }
        }
        else
        {
            if (suckedNotLast)
            {
                suckIntoGoal(false);
            }
        }

        lastSqueeze += Time.deltaTime;

        // With a playerHitAnimationLength of 0.5 s, for example, a type 1 rat leaves the hit face
        // after about 0.27 s.
        if (type == 1)
        {
            lastHitTime += Time.deltaTime * 1.85f;
        }
        else
        {
            lastHitTime += Time.deltaTime;
        }

        if (type == 2)
        {
            lastHelmetHit += Time.deltaTime;
        }
    }

    void FixedUpdate()
    {
        // The custom gravity force is skipped during the booster pull, star flight and the type 4
        // zero-gravity phase.
        if (!inBooster && !starFly)
        {
            if (!disableGravity)
            {
                rb.AddForce(gravity * rb.mass);
            }
        }

        // Keeps the direction but fixes the speed at 1.1 times spawnVelocity; a zero velocity
        // normalizes to zero and stays at rest.
        if (cosmoHits > 0 || starFly)
        {
            if (!inBooster && !squeezed)
            {
                rb.velocity = rb.velocity.normalized * ValuesGlobal.spawnVelocity * 1.1f;
            }
        }
    }

    /// <summary>
    /// Adds the stored per-type counts under keys "rs0" and up, one for each of ratTypeCount types;
    /// missing keys read as 0.
    /// </summary>
    public static int getTotalAmountOfRats()
    {
        int totalRats = 0;
   
        for (int i = 0; i < ValuesGlobal.ratTypeCount; i++)
        {
            totalRats += PlayerPrefs.GetInt("rs" + i);
        }
        return totalRats;
    }

    public void spawnTrashSnack(Vector3 pos)
    {
        // Three pieces, each with a random direction of length 5 to 6.3 plus 7 to 9 upward, so
        // they mostly burst upward.
        for (int i = 0; i < 3; i++)
        {
            GameObject trashleftover = Instantiate(trashPrefab, stageControl.snackTrashParent);
            trashleftover.transform.position = pos;

            Vector3 dir = Vector3.right;
            dir = Quaternion.Euler(Vector3.forward * Random.Range(0, 360)) * dir * Random.Range(5f, 6.3f);

            trashleftover.GetComponent<Rigidbody2D>().velocity = Vector2.right * dir.x + Vector2.up * dir.y + Vector2.up * Random.Range(7f, 9f);
            trashleftover.GetComponent<Rigidbody2D>().angularVelocity = Random.Range(-140f, 140f);


            trashleftover.GetComponent<SnackTrash>().snackGravity = stageControl.snackTrashParent.GetComponent<SnackTrashGravity>();
        }
    }

    /// <summary>
    /// Adds five stored values under keys "cs0" to "cs4".
    /// </summary>
    public static int getTotalAmountOfCheese()
    {
        int totalCheese = 0;
        for (int i = 0; i < 5; i++)
        {
            totalCheese += PlayerPrefs.GetInt("cs" + i);
        }
        return totalCheese;
    }

    void playSound(string situation)
    {
        stageControl.soundControl.playRatSound(situation, type);
    }


    void setProperties()
    {
        // Colours the death poof and both ends of the trail with this type's colour.
        deathAnim.GetComponent<SpriteRenderer>().color = colors[type];

        trail.GetComponent<TrailRenderer>().endColor = colors[type];
        trail.GetComponent<TrailRenderer>().startColor = colors[type];

        gravity = Physics.gravity;

        if (type == 0f)
        {


        }
        // Types 1 to 4 each get one ability: 1 eats a hazard, 2 takes two helmet hits on layer 12,
        // 3 carries one explosion and a fuse sound, 4 has three zero-gravity hits.
        if (type == 1)
        {
            eat = 1;
        }
        if (type == 2)
        {
            surviveHits = 2;
            gameObject.layer = 12;
        }
        if (type == 3)
        {
            stageControl.soundControl.fuse.Play();
            explosions = 1;
        }
        if (type == 4)
        {
            disableGravity = true;
            cosmoHits = 3;
            rb.gravityScale = 0;
        }
    }

    void stopTrail()
    {
        // Detaching with worldPositionStays true leaves the trail where it is while the rat moves
        // on.
        trail.transform.SetParent(null, true);
    }

    /// <summary>
    /// With restack set, the rat goes back into typeCounts. Otherwise it counts as dead: the alive
    /// and resting counts drop, its type is recorded, and its stored "rs" count is lowered by one.
    /// </summary>
    public void died(bool restack = false)
    {
        if (debug)
        {
            return;
        }

        if (type == 3)
        {
            stageControl.soundControl.fuse.Stop();
        }

        stageControl.ratActive = false;

        distanceToGoal = Vector3.Distance(transform.position, stageControl.currentStage.goal.position - stageControl.currentStage.goal.up * ValuesGlobal.goalTargetLift);

        // If the rat dies while the win effect is running, distanceToWin is reset to the "far"
        // value of 100.
        if (distanceToGoal < ValuesGlobal.winEffectStartDistance && goalEffectTime < 2.9f)
        {
            stageControl.distanceToWin = 100;
        }

        trail.transform.SetParent(null, true);

        
        if (!restack)
        {
            stageControl.aliveBalls--;
            if (hasRested)
            {
               
                stageControl.restingBalls--;
            }
         
            stageControl.deadRatTypes.Add(type);
            stageControl.ratsDiedInCurrentStage++;

            playSound("death");
            PlayerPrefs.SetInt("rs" + type, PlayerPrefs.GetInt("rs" + type) - 1);
        }
        else
        {
            stageControl.typeCounts[type]++;
        }
        



        // The poof is started and detached before the rat is deactivated, so the animation keeps
        // playing.
        deathAnim.GetComponent<Animator>().speed = 1;
        deathAnim.SetParent(null);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Called through Invoke after waitTillJump; physics and the tail bones are turned off so the
    /// scripted arc in Update moves the rat.
    /// </summary>
    void triggerHashJump()
    {
        hashPos = stageControl.getRatStashPos(type);

        jumpTime = 0;

        transform.Find("TailBones").gameObject.SetActive(false);
        rb.simulated = false;

        jumpStartPos = transform.position;

        jumpingToHash = true;
        playSound("goal");

        sprite.color = Color.white;
        tailSprite.color = Color.white;
        // With jumpingToHash already set, faceUpdate shows the wow face for types 0 and 1 whatever
        // action is passed.
        faceUpdate("");
    }

    void faceUpdate(string action)
    {
        // During a hash jump no other face change applies.
        if(jumpingToHash)
        {
            if (type == 0 || type == 1)
            {
                sprite.sprite = wowIcons[type];
                spriteType = 4;
            }
            return;
        }

        // Only types 0 and 1 have the full set of faces; type 2 reacts only to "helmet", and types
        // 3 and 4 keep their face here.
        if (type == 0)
        {
            if (action == "excite")
            {
                sprite.sprite = wowIcons[type];
                spriteType = 4;
            }

            if (action == "fly")
            {
                if (!wasInBooster)
                {
                    sprite.sprite = hurtIcons[type];
                    spriteType = 3;
                }
                else
                {
                    sprite.sprite = wowIcons[type];
                    spriteType = 4;
                    wasInBooster = false;
                }
              
            }

            if (action == "hit")
            {
                sprite.sprite = hitIcons[type];
                spriteType = 2;
            }
            if (action == "star")
            {
                sprite.sprite = wowIcons[type];
                spriteType = 4;
            }
            if (action == "rest")
            {
                sprite.sprite = hurtIcons[type];
                spriteType = 3;
            }
        }

        if (type == 1)
        {
            if (action == "excite")
            {
                sprite.sprite = wowIcons[type];
                spriteType = 4;
            }

            // For type 1, "fly" shows wow while eat is above 0 and hurt otherwise, and clears
            // wasInBooster except when both are unset.
            if (action == "fly")
            {
                if (!wasInBooster && eat == 0)
                {
                    sprite.sprite = hurtIcons[type];
                    spriteType = 3;
                }
                else
                {
                    if (eat > 0)
                    {
                        sprite.sprite = wowIcons[type];
                        spriteType = 4;
                        wasInBooster = false;
                    }
                    else
                    {
                        sprite.sprite = hurtIcons[type];
                        spriteType = 3;
                        wasInBooster = false;
                    }
                }
            }

            if (action == "hit")
            {
                sprite.sprite = hitIcons[type];
                spriteType = 2;
            }
            if (action == "star")
            {
                sprite.sprite = wowIcons[type];
                spriteType = 4;
            }
            if (action == "rest")
            {
                sprite.sprite = hurtIcons[type];
                spriteType = 3;
            }
        }

        if (type == 2 && action == "helmet")
        {
            sprite.sprite = hurtIcons[type];
            spriteType = 3;

            // For a rat moving right at unit direction (1,0), the first piece gets (11,0) minus
            // (23,0), which is (-12,0), so it flies backward.
            spawnTrash(helmetParts[0], rb.velocity.normalized * 11f - Vector2.right * rb.velocity.normalized.x * 23f);
            spawnTrash(helmetParts[1], Vector2.right * Random.Range(-6f, 6f) + Vector2.up * Random.Range(10f, 20f));
        }
    }

    /// <summary>
    /// Makes a bare sprite with a rigidbody but no collider, at the rat's position or the target's,
    /// scaled by the rat's scale times scaler, and adds it to trashList for culling.
    /// </summary>
    void spawnTrash(Sprite img, Vector2 direction, float scaler = 1f, GameObject target = null)
    {
        GameObject objekt = new GameObject();
        objekt.transform.localScale = transform.localScale * scaler;

        if (target == null)
        {
            objekt.transform.position = transform.position;
        }
        else
        {
            objekt.transform.position = target.transform.position;
        }
        SpriteRenderer renderer = objekt.AddComponent<SpriteRenderer>();
        renderer.sprite = img;
        renderer.sortingOrder = 800;

        Rigidbody2D body = objekt.AddComponent<Rigidbody2D>();

        body.velocity = direction;
        // Spin of 180 to 300 degrees per second, in a random direction.
        body.angularVelocity = Random.Range(180f, 300f);
        if (Random.Range(0f, 1f) > 0.5f)
        {
            body.angularVelocity *= -1;
        }
        body.gravityScale = 1.7f;
        body.angularDrag = 0f;

        trashList.Add(objekt);
    }

    /// <summary>
    /// Plays the boom, detaches and starts the explosion animation and throws bomb parts upward at
    /// x -11 to 11 and y 7.7 to 15.4. It then schedules the blast and kills the rat normally.
    /// </summary>
    void explode()
    {
        stageControl.soundControl.playSound(stageControl.soundControl.boom);

        explosionAnim.speed = 1;
        explosionAnim.transform.SetParent(null);
        explodePosition = transform.position;

        for (int i = 0; i < bombParts.Length; i++)
        {
            spawnTrash(bombParts[i], (Vector2.right * Random.Range(-1f, 1f) + Vector2.up * Random.Range(0.7f, 1.4f)) * 11f, 2.2f);
        }

        Invoke("explodeObjects", 0.18f);

        died();
    }
    
    /// <summary>
    /// Blast radius is 3.55 units. Hazard children within range are turned off, and stage children
    /// within range are turned off and counted unless excluded by name or the Portal tag.
    /// </summary>
    public void explodeObjects()
    {
        string[] dontDestroy = new string[] {"SpawnAnimated","Goal","LevelSides","Snacks", "Building", "PlaceableTray"};

        for (int ind = 0; ind < stageControl.helCollParent.childCount; ind++) // hel coll
        {
            GameObject comp = stageControl.helCollParent.GetChild(ind).gameObject;

            if (Vector3.Distance(explodePosition, comp.transform.position) < 3.4f + 0.15f)
            { comp.SetActive(false);
            }
        }

        for (int ind = 0; ind < stageControl.currentStage.transform.childCount; ind++) //normal
        {
            GameObject comp = stageControl.currentStage.transform.GetChild(ind).gameObject;

            bool skipped = false;
            for (int difIndex = 0; difIndex < dontDestroy.Length; difIndex++)
            {
               
                if (comp.name == dontDestroy[difIndex])
                {
                    skipped = true;
                }
            }

            if (comp.tag == "Portal")
            {
                skipped = true;
            }

            // A TriggerButton anywhere among the stage's children opens the lid on the goal's
            // second child, whatever its distance.
            if (comp.tag == "TriggerButton")
            {
                stageControl.currentStage.goal.GetChild(1).GetComponent<LidOpener>().overRideOpen = true;
            }




            if (!skipped)
            {
                if (Vector3.Distance(explodePosition, comp.transform.position) < 3.4f + 0.15f)
                {
                    comp.SetActive(false);
                    stageControl.thingsExploded += 1;
                }
            }

            // Snacks within range are collected as if touched, and Building pieces within range
            // are turned off and counted.
            if (comp.name == "Snacks")
            {
                for (int ind2 = 0; ind2 < comp.transform.childCount; ind2++)
                {
                    if (Vector3.Distance(explodePosition, comp.transform.GetChild(ind2).position) < 3.4f + 0.15f)
                    {

                        triggerStarFly(comp.transform.GetChild(ind2).gameObject);

                        
                    }
                }
            }

            if (comp.name == "Building")
            {
                for (int ind2 = 0; ind2 < comp.transform.childCount; ind2++)
                {
                    if (Vector3.Distance(explodePosition, comp.transform.GetChild(ind2).position) < 3.4f + 0.15f)
                    {
                        comp.transform.GetChild(ind2).gameObject.SetActive(false);
                        stageControl.thingsExploded += 1;
                    }
                }
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Above this speed, the hit face is shown.
        if (rb.velocity.magnitude > 3.2142859f)
        {
            hitSomething();
        }

        string obTag = collision.gameObject.tag;
        // Only objects with a parent other than LevelSides set off the charge; explosions is above
        // 0 only for type 3.
        if (collision.transform.parent != null && collision.transform.parent.name != "LevelSides")
        {
            if (explosions > 0)
            {
                explosions--;
                explode();
            }
        }
        if (rb.velocity.magnitude > 4.5f)
        {
            if (obTag != "Player" && obTag != "Domino")
            {
                // Type 3 and layer 11 objects leave no splatter.
                if (type != 3 && collision.gameObject.layer != 11)
                {
                    spawnSplatter(collision.contacts[0].point, collision.transform);
                    
                }

                if (starFly)
                {
                    starHits++;
                    if (starHits > 3)
                    {
                        disableStars();
                    }
                }

                if (cosmoHits > 0)
                {
                    cosmoHits--;
                    sprite.sprite = spaceStages[cosmoHits];
                    if (cosmoHits == 0)
                    {
                        rb.gravityScale = 1;
                        disableGravity = false;

                    }
                }
                // A hard enough impact freezes the rat and starts the squeeze. It saves the
                // velocity, shakes the screen for 0.2 times the speed, and waits for release to
                // resume.
                if (rb.velocity.magnitude > ValuesGlobal.speedTresholdForSqueeze)
                {
                    spawnEffect(collision.contacts[0].point, false);

                    if (!squeezed)
                    {
                        squeezable.startSqueezing((rb.position - collision.contacts[0].point).normalized);
                        squeezeVel = rb.velocity * 1.025f;
                        stageControl.screenShakeTime = rb.velocity.magnitude * 0.2f;
                        rb.velocity = Vector3.zero;

                        rb.constraints = RigidbodyConstraints2D.FreezeAll;
                        playSound("wall");
                        squeezed = true;
                    }

                    // Each hard impact costs type 2 one helmet hit; when the last one goes,
                    // faceUpdate("helmet") throws the helmet off.
                    if (type == 2 && surviveHits > 0 && collision.gameObject.layer != 11)
                    {
                        surviveHits--;
                        if (surviveHits <= 0)
                        {
                            surviveHits = 0;
                            faceUpdate("helmet");
                        }
                    }
                }
                else
                {
                    spawnEffect(collision.contacts[0].point, true);

                }
            }

            if (obTag == "Brick" || obTag == "LevelSides")
            {
                // Random.Range with ints excludes the top value, so this picks 1, 2 or 3, and the
                // domino case below picks 1 or 2.
                int rndI = Random.Range(1, 4);

                if (rndI == 1)
                {
                    stageControl.soundControl.playSound(stageControl.soundControl.surfaceHit1);
                }
                if (rndI == 2)
                {
                    stageControl.soundControl.playSound(stageControl.soundControl.surfaceHit2);
                }
                if (rndI == 3)
                {
                    stageControl.soundControl.playSound(stageControl.soundControl.surfaceHit3);
                }

            }

            if (obTag == "Domino")
            {
                int rndI = Random.Range(1, 3);

                if (rndI == 1)
                {
                    stageControl.soundControl.playSound(stageControl.soundControl.woodHit1);
                }
                if (rndI == 2)
                {
                    stageControl.soundControl.playSound(stageControl.soundControl.woodHit2);
                }

            }
        }
    }

    public void release()
    {
        rb.constraints = RigidbodyConstraints2D.None;

        // Resumes with the velocity saved at impact, 2.5% larger.
        rb.velocity = squeezeVel;

        squeezed = false;
    }

    void spawnSplatter(Vector3 pos, Transform parent)
    {
        Splatter spl = Instantiate(splatterPrefab, pos, Quaternion.identity);
        // Splatter uses the type colour darkened 35% toward black and is parented to the hit
        // object, so it moves with it.
        spl.splatColor = Color.Lerp(colors[type], Color.black, 0.35f);
        spl.transform.SetParent(parent, true);
        spl.GetComponent<SpriteRenderer>().sortingOrder = ValuesGlobal.splatterOrder;
        spl.transform.localScale *= 0.7f;
    }

    void spawnEffect(Vector3 pos,bool isCloud)
    {
        GameObject ef = Instantiate(effectPrefab);

        ef.transform.position = pos;

        // This local type hides the field and picks an effect sprite: 0 or 1 for sparks, 2 or 3
        // for clouds.
        int type;
        if (isCloud)
        {
            type = Random.Range(2, 4);
        }
        else
        {
            type = Random.Range(0, 2);
        }

        ef.GetComponent<SpriteRenderer>().sprite = effects[type];

        Effects eff = ef.GetComponent<Effects>();
        // Clouds drift slowly, spin and fade; sparks run at speed 3.
        if (type > 1)
        {
            eff.rotationalSpeed = Random.Range(-20f, 20f);
            eff.velocity = Vector2.right * Random.Range(-2f, 2f) + Vector2.up * Random.Range(-2f, 2f);
            eff.speed = 1;
            eff.fade = true;
        }
        else
        {
            eff.speed = 3;
        }
     
    }

    void hitSomething()
    {
        wasInBooster = false;
        lastHitTime = 0;
        faceUpdate("hit");
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Spike" || collision.gameObject.tag == "Saw")
        {
            if (type == 2)
            {
                if (surviveHits == 0)
                {
                }
            }
        }
    }

    /// <summary>
    /// Invoked 0.26 s after a spike is eaten, so during that window the rat can break further
    /// spikes.
    /// </summary>
    void reduceEats()
    {
        eat--;
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "Steam")
        {
            // Steam adds 200 units per second squared upward and 5000 degrees per second squared
            // of spin for as long as the rat stays inside.
            rb.velocity += Vector2.up * 200f * Time.deltaTime;
            rb.angularVelocity += 5000 * Time.deltaTime;
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        string[] explodablePlayerObjects = new string[] { "Saw", "Spike" };

        // Any trigger other than a Star ends star flight.
        if (starFly)
        {
            if (collision.gameObject.tag != "Star" )
            {
                disableStars();
            }
        }


        // Splatter is left on triggers other than boosters, stars and valves, unless the rat is
        // already inside a booster.
        if (collision.gameObject.tag != "Booster" && !inBooster && collision.gameObject.tag != "Star")
        {
            bool noSplatter = false;
            if (collision.gameObject.tag == "Valve")
            {
                noSplatter = true;
            }

            if(!noSplatter)
            {
                spawnSplatter(transform.position + (collision.transform.position - transform.position).normalized * 0.34f, collision.transform);
            }
           
        }

        // A type 3 rat with its charge explodes on a saw or spike and returns, so nothing below
        // runs.
        if (type == 3)
        {
            for (int ind = 0; ind < explodablePlayerObjects.Length; ind++)
            {
                if (explosions > 0)
                {
                    if(collision.gameObject.tag == explodablePlayerObjects[ind])
                    {
                        explosions--;
                        explode();
                        return;
                    }
                }
            }
        }

        if (!debug)
        {
            if (collision.gameObject.tag == "Saw")
            {
                // A saw is eaten at once and breaks into sawParts at its position; without eat,
                // only a rat with no helmet hits left dies.
                if (eat > 0)
                {
                    eat--;
                    collision.gameObject.SetActive(false);

                    for (int i = 0; i < sawParts.Length; i++)
                    {
                        spawnTrash(sawParts[i], Vector2.right * Random.Range(-0.3f, 0.3f) * 13f + Vector2.up * Random.Range(0.4f, 1f) * 13f, 0.9f, collision.gameObject);
                    }

                    stageControl.soundControl.playSound(stageControl.soundControl.crack);
                }
                else
                {
                    if (surviveHits <= 0)
                    {
                        died();

                        stageControl.soundControl.playSound(stageControl.soundControl.sawDeath);
                    }
                }
            }

            if (collision.gameObject.tag == "Spike")
            {
                if (eat > 0)
                {
                    Invoke("reduceEats", 0.26f);
                    collision.gameObject.SetActive(false);

                    for (int i = 0; i < spikeParts.Length; i++)
                    {
                        spawnTrash(spikeParts[i], Vector2.right * Random.Range(-0.3f, 0.3f) * 13f + Vector2.up * Random.Range(0.4f, 1f) * 13f, 0.6f, collision.gameObject);
                    }

                    stageControl.soundControl.playSound(stageControl.soundControl.crack);
                }
                else
                {
                    if (surviveHits <= 0)
                    {
                        died();

                        stageControl.soundControl.playSound(stageControl.soundControl.spikeDeath);
                    }
                }
                
            }

            if (collision.gameObject.tag == "Poison")
            {
                died();
                stageControl.soundControl.playSound(stageControl.soundControl.acidDeath);
            }

            // Boosters are ignored once the rat has rested. The collider becomes a trigger so the
            // rat passes through while Update pulls it to the centre.
            if (collision.gameObject.tag == "Booster" && !hasRested)
            {
                currentBooster = collision.GetComponent<Booster>();

                coll.isTrigger = true;
                boosterPower = collision.transform.up * currentBooster.power;

                if (currentBooster.boosterType == 2 && !starFly)
                {
                    enableStars();
                }

                // boosterType 3 is a teleport: it stores the exit, puts the booster on cooldown
                // and detaches the trail; other types show smoke.
                if (currentBooster.boosterType == 3)
                {
                    stageControl.soundControl.playSound(stageControl.soundControl.teleport);
                    prepareForTp = currentBooster.portalOutPut.position;
                    currentBooster.onCd = true;
                    trail.transform.SetParent(null, true);

                }
                else
                {
                    currentBooster.showSmoke = true;
                }

                

                boosterCenter = collision.transform.position;
                inBooster = true;
                stageControl.soundControl.playSound(stageControl.soundControl.smokeBoost);
            }

            if (collision.gameObject.tag == "Goal")
            {
                // On the final stage the win is reported at once; earlier stages report it when
                // suckIntoGoal arrives.
                if (stageControl.currentStage == stageControl.stages[stageControl.stages.Length - 1])
                {
                    stageControl.goalReached(type);
                    enterGoalRange(true);

                }
                else
                {
                    enterGoalRange(false);
                }

                stageControl.soundControl.playSound(stageControl.soundControl.pipeIn);
            }

            if (collision.gameObject.tag == "Star")
            {
                spawnTrashSnack(collision.gameObject.transform.position);
                faceUpdate("star");
                triggerStarFly(collision.gameObject);
                
                stageControl.soundControl.playSound(stageControl.soundControl.crack);
            }

            if (collision.gameObject.tag == "Valve")
            {
                collision.gameObject.GetComponent<Valve>().open();
            }
        }
    }

    /// <summary>
    /// A star already flying is skipped, so two triggers can't collect it twice.
    /// </summary>
    void triggerStarFly(GameObject star)
    {
        Pulse activate = star.GetComponent<Pulse>();

        if (activate.flyToTarget)
        {
            return;
        }

        activate.flyToTarget = true;
        // Picks one of three counter slots: with 9 stars in total and 4 collected, 4 / 3 floors to
        // 1; at 9 collected it gives 3, capped to 2.
        int starAmount = Mathf.FloorToInt(stageControl.starControl.starsCollected / (stageControl.starControl.starsTotal / 3f));

        if (starAmount > 2)
        {
            starAmount = 2;
        }

        activate.flyTarget = stageControl.starControl.stars[starAmount].transform.position;
        star.GetComponent<CircleCollider2D>().enabled = false;

        star.transform.localScale = activate.defScale;

        activate.index = stageControl.starsCollected;
        stageControl.starsCollected++;
    }

    /// <summary>
    /// Star flight removes Rigidbody2D gravity here, and FixedUpdate also skips the custom force
    /// and holds the speed.
    /// </summary>
    void enableStars()
    {
        starFly = true;

        if(starEffect == null)
        {
            starEffect = Instantiate(starEffectPrefab);
        }
        else
        {
            starEffect.SetActive(true);
        }

        starTime = 0;

        starEffect.transform.SetParent(transform);
        starEffect.transform.localPosition = Vector3.zero;
        rb.gravityScale = 0;
    }

    void disableStars()
    {
        starEffect.SetActive(false);
        // Sets gravityScale to 1, whatever value it had before star flight.
        rb.gravityScale = 1;
        starHits = 0;
        starFly = false;
    }

    /// <summary>
    /// Turns physics off and records the spin for suckIntoGoal. The stage flags it sets start the
    /// other rats' hash jumps on non-final stages.
    /// </summary>
    void enterGoalRange(bool lastLevel)
    {
        transform.Find("TailBones").gameObject.SetActive(false);

        spinStart = rb.angularVelocity;

        rb.simulated = false;
        isSucked = lastLevel;
        suckedNotLast = !lastLevel;
        stageControl.playerSucked = lastLevel;
        if (lastLevel)
        {
            stageControl.soundControl.fadeOutMainTheme();
            
        }

        stageControl.playerSuckedNotLast = !lastLevel;

        if (!lastLevel)
        {
            trail.transform.SetParent(null, true);
            trail.GetComponent<Trail>().disappear = true;
        }

        playSound("goal");
    }

    void suckIntoGoal(bool lastLevel)
    {
        if (type == 3)
        {
            stageControl.soundControl.fuse.Stop();
        }

        // Spin grows by 1250 degrees per second in its own direction; a spin of exactly zero goes
        // negative.
        if (spinStart > 0)
        {
            spinStart += Time.deltaTime * 1250f;
        }
        else
        {
            spinStart -= Time.deltaTime * 1250f;
        }


        // Moves 3 * deltaTime of the remaining gap each frame (5% at 60 fps), so the rat eases in
        // while shrinking at 1.5 per second.
        transform.position = Vector3.Lerp(transform.position, stageControl.currentStage.goal.position - stageControl.currentStage.goal.up * ValuesGlobal.goalTargetLift, 3 * Time.deltaTime);
        transform.Rotate(Vector3.forward * spinStart * Time.deltaTime);
        transform.localScale *= 1 - Time.deltaTime * 1.5f;

        // Within 0.1 units of the goal, the rat finishes. On earlier stages the goal is reported
        // here and its resting count is undone before it deactivates.
        if(Vector3.Distance(transform.position, stageControl.currentStage.goal.position - stageControl.currentStage.goal.up * ValuesGlobal.goalTargetLift) < 0.1f)
        {
            stageControl.playerInGoal = lastLevel;
            if (!lastLevel)
            {
                stageControl.goalReached(type);
                if (hasRested)
                {
                    stageControl.restingBalls--;
                }
            }
            gameObject.SetActive(false);
            
        }
    }
}
