/*
 * Drives the camera through the win sequence by reading StageCtrl flags each frame. As the player
 * nears the goal of the last stage, the camera zooms toward a clamped goal position and time
 * slows. Once the player is sucked in, time speeds back up and the entry pose is recorded. Once
 * the player is in the goal, the camera spins and closes in while the black image fades in; then
 * the stages and UI are shut off and StageCtrl is told the win screen can start. Far from the
 * goal, the camera eases back to its default view.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraZoomWin : MonoBehaviour
{
    public Image black;

    private StageCtrl stageControl;

    private GameObject UI;

    private float boundaryOrthoSize = 5.76f;

    private Camera cam;
    private bool hasStartedWinSpawn;
    private float startSize;

    private float zoomTime;
    public Vector3 goalPos;

    private float suckTime;
    private Vector3 goalEnterPos;
    private float goalEnterSize;
    private Color goalEnterColor;

    public AnimationCurve preRotateCurve;

    private bool hasSetUpWS;

    public float zoomSize;
    public float zoomSpeed;

    private float rotSpeed;
    private float preRotTime;

    private float xBoundary;
    private float yBoundary;
    // Start is called before the first frame update
    void Start()
    {
        stageControl = GameObject.Find("StageController").GetComponent<StageCtrl>();
        black = GameObject.Find("UI/Black").GetComponent<Image>();
        UI = GameObject.Find("UI");

        cam = GetComponent<Camera>();
        startSize = cam.orthographicSize;

        //Boundaries
        yBoundary = boundaryOrthoSize;
        // Half-width of the view at ortho size 5.76: on a 1920x1080 screen, 5.76 / 1080 * 1920 =
        // 10.24 units.
        xBoundary = yBoundary / Screen.height * Screen.width;
    }

    // Update is called once per frame
    void Update()
    {
        if (!stageControl.playerSucked)
        {
            if (stageControl.distanceToWin < ValuesGlobal.winEffectStartDistance)
            {
                if (stageControl.currentStage == stageControl.stages[stageControl.stages.Length - 1])
                {
                    zoom(0.7f, 0);

                    preRotTime = (ValuesGlobal.winEffectStartDistance - stageControl.distanceToWin) / ValuesGlobal.winEffectStartDistance;

                    // Time slows by 20 times the approach fraction: at a fraction of 0.02 the
                    // scale is 0.4 below the default, and the floor of 0.115 keeps it from
                    // reaching zero.
                    float zoomT = ValuesGlobal.defaultTimeScale - (ValuesGlobal.winEffectStartDistance - stageControl.distanceToWin) / ValuesGlobal.winEffectStartDistance * 20;
                    if (zoomT < 0.115f)
                    {
                        zoomT = 0.115f;
                    }

                    Time.timeScale = zoomT;
                }
            }
        }

        if (stageControl.distanceToWin > 50 && !stageControl.playerSucked && stageControl.swapTime > 1)
        {
            // A scale at or below 0.1 is left alone, so only a moderately slowed time is snapped
            // back to the default.
            if (Time.timeScale > 0.1f)
            {
                Time.timeScale = ValuesGlobal.defaultTimeScale;
            }

            //Reset Normal
            transform.position = Vector3.Lerp(transform.position, stageControl.defCamPos, Time.unscaledDeltaTime * 4);
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, startSize, Time.unscaledDeltaTime * 4);
            transform.eulerAngles = Vector3.zero;

            //Boundaries
            goalPos = Vector3.right * stageControl.currentStage.goal.position.x + Vector3.up * stageControl.currentStage.goal.position.y;

            if (goalPos.x > stageControl.defCamPos.x + xBoundary)
            {
                goalPos.x = stageControl.defCamPos.x + xBoundary;
            }

            if (goalPos.y - 1 > yBoundary)
            {
                goalPos.y = yBoundary + 1;
            }

            if (goalPos.y - 1 < -yBoundary)
            {
                goalPos.y = -yBoundary+1;
            } 
        }

        if (stageControl.playerSucked && !stageControl.playerInGoal)
        {
            if (Time.timeScale < ValuesGlobal.defaultTimeScale)
            {
                Time.timeScale += Time.unscaledDeltaTime * 4;
            }

            zoom(0.1f, 0.1f);

            preRotTime += Time.unscaledDeltaTime * 0.5f;
            // These are overwritten on every sucked frame, so the in-goal phase starts its lerps
            // from the camera pose and black colour of the last such frame.
            goalEnterPos = transform.position;
            goalEnterSize = cam.orthographicSize;
            goalEnterColor = black.color;
        }

        if (stageControl.playerInGoal && !hasStartedWinSpawn)
        {
            goalPos = Vector3.right * stageControl.currentStage.goal.position.x + Vector3.up * stageControl.currentStage.goal.position.y + stageControl.currentStage.goal.up * ValuesGlobal.goalTargetLift + Vector3.back * 10;

            // Rotate adds to the current angle, so the spin speeds up as suckTime grows.
            transform.Rotate(Vector3.forward * suckTime * 46);

            // Lerp clamps t, so the camera reaches goalPos when suckTime hits 0.5, while size and
            // colour take until 1; at 0.65 per unscaled second, that takes about 1.5 seconds.
            transform.position = Vector3.Lerp(goalEnterPos, goalPos, suckTime * 2);
            cam.orthographicSize = Mathf.Lerp(goalEnterSize, 0.3f, suckTime);
            black.color = Color.Lerp(goalEnterColor, Color.black, suckTime);

            suckTime += Time.unscaledDeltaTime * 0.65f;

            if (suckTime > 1)
            {
                if (Time.timeScale < ValuesGlobal.defaultTimeScale)
                {
                    Time.timeScale = ValuesGlobal.defaultTimeScale;
                }

                stageControl.disableStages();
                UI.SetActive(false);

                cam.orthographicSize = startSize;
                cam.transform.eulerAngles = Vector3.zero;

                hasStartedWinSpawn = true;
            }

        }

        // Runs once, in the same frame the win spawn begins; hasSetUpWS stops any repeat.
        if (hasStartedWinSpawn && !hasSetUpWS)
        {
            if (!stageControl.readyForWinScreen)
            {
                stageControl.readyForWinScreen = true;

                foreach (Trail trail in stageControl.lastTrail)
                {
                    trail.transform.gameObject.SetActive(false);
                }

            }
            hasSetUpWS = true;
        }
    }


    void zoom(float moveSpeed, float zoomPlus)
    {
        // zoomTime is 0 at 2.2 units from the goal and rises as the player nears it; it is capped at 0.81
        // so the camera never lands fully on the goal.
        zoomTime = (ValuesGlobal.winEffectStartDistance - stageControl.distanceToWin) / ValuesGlobal.winEffectStartDistance;
        if (zoomTime > 0.81f)
        {
            zoomTime = 0.81f;
        }
        Vector3 follow = Vector3.Lerp(stageControl.defCamPos, goalPos, zoomTime);

        cam.orthographicSize = Mathf.Lerp(startSize, zoomSize - zoomPlus, zoomTime);

        // Each frame the camera moves a fixed fraction, moveSpeed, of the remaining distance.
        // Ortho size follows zoomTime directly, and Lerp clamps a negative zoomTime to the start
        // size.
        transform.position = Vector3.Lerp(transform.position, follow + Vector3.back * 10, moveSpeed);
    }
}
