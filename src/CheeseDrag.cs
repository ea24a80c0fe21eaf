/*
 * Drags a copy of a tray cheese across the UI. A drag starts only when the parent tray's
 * currentlyMoving equals this object's sibling index. The copy follows the pointer, and once
 * released it flies back to where the drag began while shrinking, unless end(true) removes it
 * first. end(false) starts the same return. jumpTime is both the animation clock and its on/off
 * switch, with -1 meaning idle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CheeseDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	public GameObject cheeseobj;
	private GameObject dragObj;
	private GlobalThings gt;
	private MetaTray mt;

	private Vector3 startPos;

	//end animation
	private Vector3 endPos;
	public float jumpTime;
	private bool dragEnded;
	private Vector3 lastPos;

	void Start(){
		gt = GameObject.Find ("GlobalControl").GetComponent<GlobalThings> ();
		mt = transform.parent.GetComponent<MetaTray> ();

		jumpTime = -1f;
	}

	void Update(){
		// jumpTime advances 2.5 per unscaled second, so the return takes 0.4 s and still runs when
		// the game's time scale is zero. Over that time the copy's scale goes from the source
		// cheese's scale down to zero.
		if (jumpTime < 1f && jumpTime >= 0f) {
			jumpTime += (Time.unscaledDeltaTime * 2.5f);
			dragObj.transform.position = Vector3.Lerp (endPos, startPos, jumpTime);
			dragObj.transform.localScale = Vector3.Lerp (cheeseobj.transform.localScale, Vector3.zero, jumpTime);

			if (jumpTime > 1f) {
				Destroy (dragObj);
			}
		} else if(dragEnded && lastPos==transform.position){//extra check
			Destroy (dragObj);
		}

		lastPos = transform.position;
	}

	public void OnBeginDrag(PointerEventData pointerdata){
		if (mt.currentlyMoving == transform.GetSiblingIndex ()) {
			if (dragObj != null) {
				Destroy (dragObj);
				dragObj = null;
			}
			jumpTime = -1f;

			GameObject canvas = GameObject.Find ("Main");

			dragObj = GameObject.Instantiate (cheeseobj);
			dragObj.transform.position = (Vector3)pointerdata.position;
			startPos = (Vector3)pointerdata.position;
			dragObj.transform.SetParent (canvas.transform);
			dragObj.GetComponent<Image> ().sprite = gt.cheeseIcons [transform.parent.GetComponent<MetaTray> ().currentlyMoving];
			dragEnded = false;
		}
	}

	public void OnDrag(PointerEventData pointerdata){
		if (dragObj == null) {
			return;
		}
		dragObj.transform.position = (Vector3)pointerdata.position;
	}

	public void OnEndDrag(PointerEventData pointerdata){
		if (dragObj == null) {
			return;
		}
		jumpTime = 0f;
		endPos = dragObj.transform.position;
		}

	public void end(bool success){
		if (success) {
			jumpTime = -1f;
			Destroy (dragObj);
		} else {
			if (dragObj == null) {
				return;
			}
			jumpTime = 0f;
			endPos = dragObj.transform.position;
		}
	}
}
