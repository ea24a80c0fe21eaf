/*
 * Arcs a cheese to target after jump() is called, then adds it to the factory tray by type and
 * destroys itself.
 */
using UnityEngine;

public class CollectableCheese : MonoBehaviour {

	public SelectCheese factory;
	public int type;
	public Vector3 target;
	public Vector3 startPos;
	public AnimationCurve jumpCurve;

	public float jumpSpeed;
	private float jumpTime;

	void Start(){
		startPos = transform.position;
		jumpTime = 2f;
	}

	void Update(){
		if (jumpTime < 1f) {
			transform.position = Vector3.Lerp (startPos, target, jumpTime)+Vector3.up*jumpCurve.Evaluate(jumpTime)*350f;
			jumpTime += Time.unscaledDeltaTime * jumpSpeed;
			if (jumpTime > 1f) {
				factory.addCheeseToTray (type);
				Destroy (gameObject);
			}
		}
	}

	public void jump(){
		if (jumpTime < 1f) {
			return;
		}

		transform.SetParent (transform.parent.parent,true);
		jumpTime = 0f;

		if (type == 0) {
			return;
		}

		for(int i = 0; i < 5; i++){
			// Entry 3 splits into 22 fields, so tiers 0 to 3 pass this check and tier 4 does not.
			// A negative stored value stops counting for that tier.
			if (ValuesGlobal.achievements [3].Split (';').Length > (i+1) * 5) {
				int prog = PlayerPrefs.GetInt ("ap" + 3 + "-" + i);
				if (prog >= 0) {
					PlayerPrefs.SetInt ("ap" + 3 + "-" + i, prog + 1);
				}
			}
		}
	}
}
