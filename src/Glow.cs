/*
 * Fades a sprite's alpha up and down along glowCurve, scaled by maxAlpha. Once the player is
 * sucked in at the stage that owns this object, it instead fades the alpha from its current value
 * up to fully opaque. In the scene named Generation it sets no references and does nothing.
 */
using UnityEngine;

public class Glow : MonoBehaviour {

    private SpriteRenderer sprite;
    public AnimationCurve glowCurve;
    public float glowSpeed;
    private float glowTime;
    public float maxAlpha;
    private StageCtrl sc;
    private bool startedBrighten;
    private StageInstance si;
    private float alphaStart;
    private float brightenTime;

	private bool isInGeneration;

	private void Start() {
		if (Application.loadedLevelName == "Generation") {
			isInGeneration = true;
		} else {
			sc = GameObject.Find("StageController").GetComponent<StageCtrl>();
			// The owning StageInstance is looked up two levels up the hierarchy, and Update
			// compares it with sc.currentStage.
			si = transform.parent.parent.GetComponent<StageInstance>();
			sprite = GetComponent<SpriteRenderer>();
		}
    }

	private void Update() {

		if (!isInGeneration) {

            if (!startedBrighten) {
                if (sc.playerSucked || sc.playerSuckedNotLast) {
                    if (sc.currentStage == si) {
                        startedBrighten = true;
                        alphaStart = sprite.color.a;
                    }
                }
            }

            if (!startedBrighten) {
                Color c = sprite.color;
                c.a = glowCurve.Evaluate(glowTime) * maxAlpha;
                sprite.color = c;
                glowTime += Time.deltaTime * glowSpeed;
            }
            else {
                // Unscaled time times 2 makes the fade to alpha 1 take half a second, even while
                // the time scale is slowed or zero. Lerp clamps brightenTime past 1.
                brightenTime += Time.unscaledDeltaTime * 2;
                Color c = sprite.color;
                c.a = Mathf.Lerp(alphaStart, 1, brightenTime);
                sprite.color = c;
            }
		}

	}

}
