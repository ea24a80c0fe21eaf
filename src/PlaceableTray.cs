/*
 * Manages the tray of placeable objects that the player drags into a stage, plus an optional
 * tutorial. Start records each child's scale and hides the child. Update grows the children in
 * once the stage swap is done. Then, while rats are not being chosen, checkDragged picks up an
 * object under a mouse press, draggedPosUpdate moves it with the pointer and checks or reverts the
 * drop, and tutorialCheck drives the finger hints and the typed advice text. The dragged field
 * links these steps: startDragging sets it, and a release clears it, except after an illegal drop
 * of the extra object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlaceableTray : MonoBehaviour {

    public GameObject advisorRat;
    public AnimationCurve spawnCurve;
    public float spawnSpeed;
    private float spawnTime;
    public StageCtrl stageControl;
    /// <summary>
    /// Marker placed at the pointer while a drop position is illegal, and parked at x 1000
    /// otherwise.
    /// </summary>
    private GameObject cross;
    private MagnifyEnabler magEnabler;
    private GameObject dragged;
    public List<Transform> placeables;
    /// <summary>
    /// Original scale of each placeable, at the same index as in placeables; used for the grow-in
    /// and given to Booster as defScale.
    /// </summary>
    public List<Vector3> scales;
    public float moveSpeed;
    private float moveTime;
    private bool hidden;
    public bool draggingExtra;
    /// <summary>
    /// When set, the last placeable counts as the extra object.
    /// </summary>
    public bool extraInMix;
    public bool extraIsToBeRemoved;
    private bool triggerSwitch;
    public Vector3 defPos;
    private Vector3 dragStartPos;

    public bool enableTutorial;
    private bool hasMovedAnything;
    private bool hasShot;

    private bool hasStartedMoveTut;
    private bool hasEndedMoveTut;
    private bool shrinkingFinger;
    private bool hasStartedPlayTut;
    private bool hasEndedPlayTut;
    private float pointSpawnTime;
    private float pointMoveTime;
    public AnimationCurve tutSpawnCurve;
    private float tutTime;
    public AnimationCurve pointCurve;

    private float timeSinceMoveTutEnd;
    public Vector3 tutorialTargetPos;
    private Vector3 pointStartPos;
    public Sprite fingerIcon;
    private GameObject fingerMove;
    private GameObject fingerPoint;

    private bool illegalPlacing;
    public Text adviceText;
    /// <summary>
    /// A ';' in each text marks a line break, which cutString turns into a newline.
    /// </summary>
    public string[] ratAdviceTexts;
    private int adviceIndex;
    private float ratAdviceSpawnTime;
    /// <summary>
    /// Offset from the pointer to the object at pickup, so the object keeps its place under the
    /// pointer instead of jumping to it.
    /// </summary>
    private Vector3 startDragDifference;

    private void Start() {
        cross = GameObject.Find("Cross");
        placeables = new List<Transform>();
        scales = new List<Vector3>();
        for (int i = 0; i < transform.childCount; i++) {
            placeables.Add(transform.GetChild(i));
            scales.Add(placeables[i].localScale);
            // Each placeable starts at scale zero and grows in during Update.
            placeables[i].localScale = Vector3.zero;
            Booster b = placeables[i].GetComponent<Booster>();
            if (b != null) {
                b.defScale = scales[i];
            }
        }
        if (enableTutorial) {
            adviceText = GameObject.Find("UI/Bubble/Advisor/Text").GetComponent<Text>();
            ratAdviceTexts = new string[3];
            ratAdviceTexts[0] = "Drag the booster to;the flightpath of the;rat to shoot it forward";
            ratAdviceTexts[1] = "Shoot your rat!";
            ratAdviceTexts[2] = "Snacks earns you dust;that is used to create;different cheeses";
        }
        stageControl = GameObject.Find("StageController").GetComponent<StageCtrl>();
        dragged = null;
        moveTime = 2;
    }

    private void Update() {

        // Grows the placeables only after stageControl.swapTime passes 1. spawnTime is clamped at
        // 1, so the final scale is scales[i] times spawnCurve at 1.
        if (stageControl.swapTime > 1 && spawnTime < 1) {
            spawnTime += Time.deltaTime * spawnSpeed;
            if (spawnTime > 1) {
                spawnTime = 1;
            }
            for (int i = 0; i < placeables.Count; i++) {
                placeables[i].localScale = scales[i] * spawnCurve.Evaluate(spawnTime);
            }
        }

        // Dragging and the tutorial pause while rats are being chosen.
        if (!stageControl.choosingRats) {
            checkDragged();
            draggedPosUpdate();
            if (enableTutorial) {
                tutorialCheck();
            }
        }
    }

    /// <summary>
    /// Returns the first pos characters with each ';' replaced by a newline; for "ab;c" with pos 3
    /// it gives "ab" followed by a newline. pos must not exceed the input length.
    /// </summary>
    private string cutString(string input, int pos) {
        string final = string.Empty;
        for (int i = 0; i < pos; i++) {
            if (input[i] != ';') {
                final += input[i];
            }
            else {
                final += System.Environment.NewLine;
            }
        }
        return final;
    }

    /// <summary>
    /// Moves on to the next advice text and restarts its typing from empty.
    /// </summary>
    public void snackTut() {
        adviceIndex++;
        ratAdviceSpawnTime = 0;
    }

    private void tutorialCheck() {
        float size = 0.3f;
        float speed = 2;
        // Typing advances 0.4 per second, or 1.5 per second for the second text, so a text takes
        // 2.5 seconds, or about 0.67 seconds, to appear in full.
        ratAdviceSpawnTime += Time.unscaledDeltaTime * 0.4f;
        if (adviceIndex == 1) {
            ratAdviceSpawnTime += Time.unscaledDeltaTime * 1.1f;
        }
        if (ratAdviceSpawnTime < 1) {
            if (ratAdviceSpawnTime > 0) {
                // Shows the share of the text that matches the progress; a 40-character text at
                // 0.5 shows 20 characters.
                adviceText.text = cutString(ratAdviceTexts[adviceIndex], Mathf.RoundToInt(ratAdviceTexts[adviceIndex].Length * ratAdviceSpawnTime));
            }
            else {
                adviceText.text = string.Empty;
            }
        }
        else {
            adviceText.text = cutString(ratAdviceTexts[adviceIndex], ratAdviceTexts[adviceIndex].Length);
        }

        // hasShot stays true once StageCtrl reports that the last action was a shot.
        if (stageControl.lastShotInstedOfMoved) {
            hasShot = true;
        }

        if (hasMovedAnything) {
            hasEndedMoveTut = true;
        }


        // Creates the moving finger once, at the first placeable, with a high sorting order so it
        // draws above the stage.
        if (!hasStartedMoveTut && !hasMovedAnything) {
            fingerMove = new GameObject();
            fingerMove.transform.position = placeables[0].position;
            fingerMove.AddComponent<SpriteRenderer>().sprite = fingerIcon;
            fingerMove.GetComponent<SpriteRenderer>().sortingOrder = 1000;
            fingerMove.transform.localScale *= size;
            hasStartedMoveTut = true;
        }

        // Finger cycle: it grows in, slides toward tutorialTargetPos, shrinks, jumps back to the
        // first placeable and repeats. Once anything has been moved, it shrinks out and is
        // deactivated when tutTime drops below 0.
        if (hasStartedMoveTut) {
            if (tutTime < 1 && !hasEndedMoveTut && !shrinkingFinger) {
                fingerMove.transform.localScale = Vector3.one * tutSpawnCurve.Evaluate(tutTime) * size;
                tutTime += Time.deltaTime * speed;
            }
            else if (hasEndedMoveTut) {
                fingerMove.transform.localScale = Vector3.one * tutSpawnCurve.Evaluate(tutTime) * size;
                tutTime -= Time.deltaTime * speed;
                if (tutTime < 0) {
                    fingerMove.SetActive(false);
                }
            }
            else if (shrinkingFinger) {
                fingerMove.transform.localScale = Vector3.one * tutSpawnCurve.Evaluate(tutTime) * size;
                tutTime -= Time.deltaTime * speed;
                if (tutTime < 0) {
                    shrinkingFinger = false;
                    fingerMove.transform.position = placeables[0].position;
                }
            }
            else if (!hasMovedAnything) {
                // Moves at 3 units per second toward the target; Translate works in local space,
                // which matches world space here because the finger is never rotated.
                fingerMove.transform.Translate((tutorialTargetPos - fingerMove.transform.position).normalized * Time.deltaTime * 3);
                if (Vector3.Distance(fingerMove.transform.position, tutorialTargetPos) < 0.1f) {
                    shrinkingFinger = true;
                }
            }
            else if (hasMovedAnything) {
                hasEndedMoveTut = true;
            }
        }

        if (hasEndedMoveTut) {
            timeSinceMoveTutEnd += Time.deltaTime;
        }

        // The play hint begins 1.2 seconds after the move hint ends.
        if (hasEndedMoveTut && timeSinceMoveTutEnd > 1.2f) {

            if (hasShot && !hasEndedPlayTut) {
                hasEndedPlayTut = true;
                // 0.99 sends the pointing finger into the shrink branch below, so it shrinks out
                // from near full size. If the shot happened before the hint appeared, the hint is
                // never created.
                pointSpawnTime = 0.99f;
            }

            // Created once, and only if no shot has happened yet. It also moves the advice on to
            // the next text. The finger sits at viewport (0.5, 0.13), is moved 10 units along z
            // and is turned 180 degrees.
            if (!hasStartedPlayTut && !hasShot) {
                hasStartedPlayTut = true;
                adviceIndex++;
                ratAdviceSpawnTime = 0;
                fingerPoint = new GameObject();
                fingerPoint.transform.localScale = Vector3.zero;
                fingerPoint.transform.Rotate(Vector3.forward * 180);
                fingerPoint.transform.position = Camera.main.ViewportToWorldPoint(Vector3.right * 0.5f + Vector3.up * 0.13f) + Vector3.forward * 10;
                fingerPoint.AddComponent<SpriteRenderer>().sprite = fingerIcon;
                fingerPoint.GetComponent<SpriteRenderer>().sortingOrder = 1000;
                pointStartPos = fingerPoint.transform.position;
            }
            if (hasStartedPlayTut) {
                // Grows in while pointSpawnTime is under 1, then bobs up to 1.3 units above
                // pointStartPos along pointCurve.
                if (pointSpawnTime < 1) {
                    if (hasEndedPlayTut) {
                        fingerPoint.transform.localScale = Vector3.one * tutSpawnCurve.Evaluate(pointSpawnTime) * size;
                        pointSpawnTime -= Time.deltaTime * speed;
                        if (pointSpawnTime < 0) {
                            fingerPoint.SetActive(false);
                        }
                    }
                    else {
                        fingerPoint.transform.localScale = Vector3.one * tutSpawnCurve.Evaluate(pointSpawnTime) * size;
                        pointSpawnTime += Time.deltaTime * speed;
                    }
                }
                else {
                    fingerPoint.transform.position = pointStartPos + Vector3.up * pointCurve.Evaluate(pointMoveTime) * 1.3f;
                    pointMoveTime += Time.deltaTime;
                }
            }
        }


    }

    /// <summary>
    /// Moves the dragged object with the pointer, lifted by ValuesGlobal.liftBlockFromMouse and
    /// kept at its pickup offset. A position closer than ValuesGlobal.hitBoxDistance to a block, or
    /// outside x -7 to 7 and y -2.6 to 5 relative to the tray, is illegal: the object is parked at
    /// x 1000, its trail is turned off and the cross marks the spot.
    /// </summary>
    private void draggedPosUpdate() {
        // The cross is parked out of view every frame and comes back only for an illegal position.
        cross.transform.position = Vector3.right * 1000;
        if (dragged != null) {
            Vector3 pwp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pwp.z = 0;
            Vector3 tpwp = pwp + Vector3.up * ValuesGlobal.liftBlockFromMouse + startDragDifference;
            Vector3 ltpwp = tpwp - transform.position;
            if (dragged.GetComponent<CollisionCheck>().getNearestBlock(tpwp) < ValuesGlobal.hitBoxDistance || ltpwp.x < -7 || ltpwp.x > 7 || ltpwp.y < -2.6f || ltpwp.y > 5) {
                cross.transform.position = tpwp;
                dragged.transform.position = Vector3.right * 1000;
                illegalPlacing = true;
                dragged.GetComponentInChildren<TrailRenderer>().enabled = false;
            }
            else {
                illegalPlacing = false;
                dragged.transform.position = tpwp;
                cross.transform.position = Vector3.right * 1000;
                dragged.GetComponentInChildren<TrailRenderer>().enabled = true;
            }
            // On release, a legal drop leaves the object where it is, and its Glow child is turned
            // off in every case.
            if (Input.GetMouseButtonUp(0)) {
                dragged.transform.Find("Glow").GetComponent<SpriteRenderer>().enabled = false;
                if (!illegalPlacing) {
                    if (dragged.tag == "Booster") {
                        stageControl.soundControl.playSound(stageControl.soundControl.boosterClick);
                    }
                    dragged.GetComponent<SpriteRenderer>().enabled = true;
                    triggerSwitch = true;
                    // A release within 0.5 units of where the drag began, on a rotatable Booster,
                    // counts as a tap. It turns the booster 90 degrees and turns the Rot child
                    // back by 90, so Rot keeps its world orientation.
                    if (dragged.GetComponent<Booster>() && dragged.GetComponent<Booster>().rotatable && Vector3.Distance(dragged.transform.localPosition, dragStartPos) < 0.5f) {
                        dragged.transform.localEulerAngles -= Vector3.back * 90;
                        dragged.transform.Find("Rot").localEulerAngles -= Vector3.forward * 90;
                    }
                    dragged = null;
                }
                else {
                    if (!draggingExtra) {
                        // An illegal drop of an ordinary object puts it back at its local position
                        // from the start of the drag.
                        dragged.transform.localPosition = dragStartPos;
                        triggerSwitch = true;
                        dragged = null;
                    }
                    else {
                        // For the extra object the drag is not ended here; dragged stays set.
                        extraIsToBeRemoved = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts a drag when a press lands within one unit of a placeable, but not while a rat is
    /// active. With extraInMix set, draggingExtra records whether the picked object is the last
    /// placeable.
    /// </summary>
    private void checkDragged() {
        if (Input.GetMouseButtonDown(0) && !stageControl.ratActive) {
            Vector3 pwp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pwp.z = 0;
            if (dragged == null) {
                // The loop continues after a hit, but skips the later hits once dragged is set.
                for (int i = 0; i < placeables.Count; i++) {
                    Transform currentObject = placeables[i];
                    Booster booster = currentObject.GetComponent<Booster>();
                    if (Vector3.Distance(currentObject.position, pwp) < 1 && dragged == null) {
                        if (extraInMix) {
                            if (i == placeables.Count - 1) {
                                draggingExtra = true;
                            }
                            else {
                                draggingExtra = false;
                            }
                        }
                        startDragDifference = currentObject.position - pwp;
                        startDragging(currentObject, booster);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Refuses while a rat is active or while another object is being dragged. A Booster that is
    /// still growing (sizeTime under 1) can't be picked up. Boosters that are allowed and Portals
    /// light their Glow child, which draggedPosUpdate turns off on release. A pickup sets
    /// hasMovedAnything for the tutorial and stores the start position used to revert a drop or
    /// detect a tap.
    /// </summary>
    public void startDragging(Transform currentObject, Booster booster) {
        if (stageControl.ratActive) {
            return;
        }
        if (dragged != null) {
            return;
        }
        bool allowed = true;
        if (booster) {
            if (booster.sizeTime < 1) {
                allowed = false;
            }
            else {
                currentObject.gameObject.transform.Find("Glow").GetComponent<SpriteRenderer>().enabled = true;
            }
        }
        if (currentObject.GetComponent<Portal>()) {
            currentObject.gameObject.transform.Find("Glow").GetComponent<SpriteRenderer>().enabled = true;
        }
        if (allowed) {
            stageControl.lastShotInstedOfMoved = false;
            dragged = currentObject.gameObject;
            hasMovedAnything = true;
            dragStartPos = dragged.transform.localPosition;
            triggerSwitch = true;
        }
    }

}
