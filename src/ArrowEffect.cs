using UnityEngine;

/// <summary>
/// Child arrows scroll upward and fade in as they rise, then jump back to the origin.
/// </summary>
public class ArrowEffect : MonoBehaviour
{
    public float speed;

    Transform[] arrows;
    float maxDist;

    public float maxAlpha;

    StageCtrl stageControl;

    // Start is called before the first frame update
    void Start()
    {
        if (GameObject.Find("StageController")) stageControl = GameObject.Find("StageController").GetComponent<StageCtrl>();
        arrows = new Transform[transform.childCount];
        for (int i = 0; i < arrows.Length; i++) arrows[i] = transform.GetChild(i);
        // The rise distance comes from the last child's starting height, so children must be
        // ordered bottom to top.
        maxDist = arrows[arrows.Length - 1].localPosition.y;
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < arrows.Length; i++)
        {
            Color col = arrows[i].GetComponent<SpriteRenderer>().color;
            if (stageControl != null)
            {
                // The arrows are hidden after a shot; without a StageController the sprite's own
                // alpha stays as it is.
                if (stageControl.lastShotInstedOfMoved) col.a = 0;
                else col.a = (arrows[i].localPosition.y/maxDist)*maxAlpha;
            }
            arrows[i].GetComponent<SpriteRenderer>().color = col;
            arrows[i].localPosition += Vector3.up * speed * Time.deltaTime;
            if (arrows[i].localPosition.y > maxDist+1)
            {
                // The alpha is reset on wrap so an arrow back at the bottom does not flash at its
                // old opacity; without a StageController nothing raises it again, so it is kept.
                arrows[i].localPosition = Vector3.zero;
                col = arrows[i].GetComponent<SpriteRenderer>().color;
                if (stageControl != null) col.a = 0;
                arrows[i].GetComponent<SpriteRenderer>().color = col;
            }
        }
    }
}
