/*
 * Toggles show when the mouse button is released within one world unit of this object. The first
 * child's sprite is visible while show is false and hidden while it is true.
 */
using UnityEngine;

public class MagnifyEnabler : MonoBehaviour {

    public bool show;

    private void Start() {
        show = true;
    }

    private void Update() {
        Vector3 pwp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pwp.z = 0;
        if (Vector3.Distance(transform.position, pwp) < 1 && Input.GetMouseButtonUp(0)) {
            click();
        }
    }

    public void click() {
        show = !show;
        if (!show) {
            transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
        }
        else {
            transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
        }
    }
}
