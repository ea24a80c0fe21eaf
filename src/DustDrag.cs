/*
 * Lets the player drag a tripled copy of the dust icon across the UI and drop it on target.
 * Releasing within 450 units of the target calls the factory's dropDust and removes the copy. A
 * release farther away sends the copy back to the drag's start, shrinking to nothing over 0.4 s.
 * Once a drag has ended and no return is running, the copy is also destroyed on any frame where
 * this object has not moved since the previous one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DustDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	private SelectCheese factory;

	public GameObject dustObj;
	private GameObject dragObj;
	private Vector3 startPos;

	//end animation
	private Vector3 endPos;
	public float jumpTime;
	private bool dragEnded;
	private Vector3 lastPos;

	public Transform target;

	void Start(){
		factory = GameObject.Find ("ShowContentInMachine").GetComponent<SelectCheese>();

		jumpTime = -1f;
	}

	void Update(){
		if (jumpTime < 1f && jumpTime >= 0f) {
			jumpTime += (Time.unscaledDeltaTime * 2.5f);
			dragObj.transform.position = Vector3.Lerp (endPos, startPos, jumpTime);
			// The shrink starts from the source's scale, not from the tripled drag size.
			dragObj.transform.localScale = Vector3.Lerp (dustObj.transform.localScale, Vector3.zero, jumpTime);

			if (jumpTime > 1f) {
				Destroy (dragObj);
			}
		} else if(dragEnded && lastPos==transform.position){//extra check
			Destroy (dragObj);
		}

		lastPos = transform.position;
	}

	public void OnBeginDrag(PointerEventData pointerdata){
		GameObject canvas = GameObject.Find ("Main");

		// A copy still flying back from a missed drop goes, and its animation stops.
		if (dragObj != null) {
			Destroy (dragObj);
		}
		jumpTime = -1f;

		dragObj = GameObject.Instantiate (dustObj, canvas.transform);

		dragObj.transform.localScale *= 3f;
		dragObj.transform.position = (Vector3)pointerdata.position;
		startPos = (Vector3)pointerdata.position;
		dragEnded = false;
	}

	public void OnDrag(PointerEventData pointerdata){
		dragObj.transform.position = (Vector3)pointerdata.position;
	}

	public void OnEndDrag(PointerEventData pointerdata){
		dragEnded = true;

		//check if close to target
		if (Vector3.Distance ((Vector3)pointerdata.position, target.position) < 450f) {
			end (true);
		} else {
			end (false);
		}
	}

	public void end(bool success){
		if (success) {
			factory.dropDust ();
			Destroy (dragObj);
		} else {
			jumpTime = 0f;
			endPos = dragObj.transform.position;
		}
	}

}
