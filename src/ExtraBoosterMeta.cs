/*
 * Runs the shop panel for two extra boosters paid with dust. buy fills the info texts and opens a
 * confirmation only if enough dust is stored. confirm then spawns the reward, deducts the cost,
 * records the chosen type and hides the panel. The panel stays hidden once a type is stored, each
 * booster icon is shown only when its unlock flag is set, and animate flies a newly unlocked icon
 * into place.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExtraBoosterMeta : MonoBehaviour {

	public AchievementControlMeta acm;

	public Sprite booster1;
	public Sprite booster2;

	public Transform img1;
	public Transform img2;

	public Transform normi;
	public Transform dubbel;

	public GameObject confirmation;

	public GameObject claimable;
	public Image claimImg;
	public Text claimTitle;

	public Text costText;
	public Text titleText;
	public Text descText;
	public Image infoImg;

	private Transform animatable;
	private Vector3 targetAnimPos;
	private Vector3 animStartPos;
	private Vector3 unlockStartScale;
	public AnimationCurve unlockScaleCurve;
	public AnimationCurve unlockPosCurve;
	private float unlockTime;

	public int selectedBooster;
	public int cost;

	void Start(){
		unlockTime = -1f;

		//active
		if (PlayerPrefs.GetInt (ValuesGlobal.prefExtraBoosterType) > 0) {
			gameObject.SetActive (false);
		}

		if (PlayerPrefs.GetInt (ValuesGlobal.prefNormalExtraUnlocked) == 0) {
			normi.gameObject.SetActive (false);
		}

		if (PlayerPrefs.GetInt (ValuesGlobal.prefDoubleExtraUnlocked) == 0) {
			dubbel.gameObject.SetActive (false);
		}
	}

	void Update(){
		img1.Rotate (Vector3.back * Time.unscaledDeltaTime * 60);
		img2.Rotate (Vector3.back * Time.unscaledDeltaTime * 60);

		if (unlockTime >= 0f && unlockTime < 1f) {
			// At 0.5 per unscaled second the unlock takes 2 s. Clamping to 1 gives a last frame at
			// the curves' end values, after which the check above stops the animation.
			unlockTime += Time.unscaledDeltaTime * 0.5f;
			if(unlockTime>1f){
				unlockTime=1f;
			}

			animatable.localScale = unlockStartScale * unlockScaleCurve.Evaluate(unlockTime);
            animatable.position =animStartPos+(targetAnimPos-animStartPos)*unlockPosCurve.Evaluate(unlockTime);
		}
	}

	public void cancelBuy(){
		confirmation.SetActive (false);
	}

	public void confirm(){
		Vector3 targetPos = Camera.main.ViewportToWorldPoint (Vector3.one * 0.5f);

		if(selectedBooster==1){
			// The icon's position is converted from screen to world space before the reward is
			// spawned there.
			acm.spawnCustomReward (Camera.main.ScreenToWorldPoint (img1.position), booster1,string.Empty,1f);
		}else{
			acm.spawnCustomReward (Camera.main.ScreenToWorldPoint (img2.position), booster2,string.Empty,1f);
		}

		PlayerPrefs.SetInt (ValuesGlobal.prefDust, PlayerPrefs.GetInt(ValuesGlobal.prefDust) - cost);
		PlayerPrefs.SetInt (ValuesGlobal.prefExtraBoosterType, selectedBooster);
		gameObject.SetActive (false);
		confirmation.SetActive (false);
	}

	public void animate(int what,Vector3 pos){
		if (what == 1) {
			normi.gameObject.SetActive (true);
			animatable = normi;
			targetAnimPos = normi.position;
		} else {
			dubbel.gameObject.SetActive (true);
			animatable = dubbel;
			targetAnimPos = dubbel.position;
		}

		animStartPos = pos;
		unlockTime = 0f;
		unlockStartScale = animatable.localScale;
		animatable.localScale = Vector3.zero;
	}

	public void buy(int what){
		selectedBooster = what;
		// A value of 1 selects the 1000-dust booster, and any other value selects the 2000-dust
		// one. This matches how confirm falls back to img2 and booster2.
		if (what == 1) {
			cost = 1000;
			titleText.text = "Super booster";
			descText.text = "• Single use\n• Rotatable";
			infoImg.sprite = booster1;
		} else {
			cost = 2000;
			titleText.text = "Gravity booster";
			descText.text = "• Single use\n• Rotatable\n• Defies gravity";
			infoImg.sprite = booster2;
		}

		// When dust is short, the texts and sprite have already been updated, but the confirmation
		// stays closed.
		if (PlayerPrefs.GetInt (ValuesGlobal.prefDust) < cost) {
			return;
		}
		costText.text = string.Empty+cost;
		confirmation.SetActive (true);
	}
}
