/*
 * Finds the nearest usable child block of the current stage and pushes a position out of that
 * block.
 */
using UnityEngine;

public class CollisionCheck : MonoBehaviour
{
    public int closestBlock;
    public StageCtrl stageControl;
    void Start()
    {
        if (GameObject.Find("StageController"))
        {
            stageControl = GameObject.Find("StageController").GetComponent<StageCtrl>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Uses closestBlock from the last getNearestBlock call, so that call must come first. Returns
    /// a point 1.1 hit-box distances from the block's centre, toward this object.
    /// </summary>
    public Vector3 solvePosition()
    {
        Vector3 placeablePos = stageControl.currentStage.transform.GetChild(closestBlock).position;
        return placeablePos + (transform.position - placeablePos).normalized * ValuesGlobal.hitBoxDistance * 1.1f;
    }

    public float getNearestBlock(Vector3 pos)
    {
        // If no child qualifies, MaxValue is returned and closestBlock keeps its old value. A zero
        // distance is skipped, so a block at exactly the given position is ignored.
        float distance = float.MaxValue;
        for (int i = 0; i < stageControl.currentStage.transform.childCount; i++)
        {
            Transform child = stageControl.currentStage.transform.GetChild(i);
            float currentDist = Vector3.Distance(pos, child.position);

            if (currentDist < distance && currentDist != 0 && child.gameObject.activeSelf && child.name != "PlaceableTray" && child.name != "LevelSides" && child.name != "Snacks")
            {
                distance = currentDist;
                closestBlock = i;
            }
        }

        return distance;
    }
}
