/*
 * In the editor, outside play mode, snaps each child to the nearest point of a grid laid over the
 * main camera's view. This runs once every ValuesGlobal.gridUpdateInterval frames.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GridPlacer : MonoBehaviour {

    public int gridWidth;
    public int gridHeight;

    private int count;

    private void Start() {
    }

    private void Update() {
        count++;
        // count resets only when it equals the interval exactly, so snapping runs once per
        // interval of editor frames.
        if (!Application.isPlaying && count == ValuesGlobal.gridUpdateInterval) {
            count = 0;
            setObjectsToGrid();
        }
    }

    private void setObjectsToGrid() {
        for (int i = 0; i < transform.childCount; i++) {
            Vector3 closest = Vector3.zero;
            float closestDis = float.MaxValue;
            Transform target = transform.GetChild(i);
            for (int j = 0; j < gridWidth + 1; j++) {
                for (int k = 0; k < gridHeight + 1; k++) {
                    // Grid points run from viewport 0 to 1 in steps of 1/gridWidth and
                    // 1/gridHeight, so both edges are included; with gridWidth 4, x takes the
                    // values 0, 0.25, 0.5, 0.75 and 1.
                    Vector3 location = Camera.main.ViewportToWorldPoint(Vector3.right * j / gridWidth + Vector3.up * k / gridHeight);
                    location.z = 0;
                    float dis = Vector3.Distance(location, target.localPosition);
                    if (dis < closestDis) {
                        closestDis = dis;
                        closest = location;
                    }
                }
            }
            target.localPosition = closest;
        }
    }

}
