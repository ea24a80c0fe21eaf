using UnityEngine;

public class ResetButton : MonoBehaviour {
    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        // A release within one world unit of the button reloads the scene.
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pos.z = 0;
        if (Vector3.Distance(transform.position, pos) < 1) {
            if (Input.GetMouseButtonUp(0)) {
                Application.LoadLevel(Application.loadedLevelName);
            }
        }
    }
}
