/*
 * Restarts the Animator state named mainState on layer 0 from its beginning, either playing or
 * frozen on its first frame; stopAnim freezes playback by zeroing speed.
 */
using UnityEngine;

public class AnimatorHelper : MonoBehaviour {
    private Animator anim;
    public string mainState;

    // Use this for initialization
    void Start () {
        anim = GetComponent<Animator> ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void playAtStart() {
        anim.Play(mainState, 0, 0f);
        anim.speed = 1;

    }

    public void stopAtStart() {
        // Fetches the Animator here too, so this works even when called before Start has run.
        if (anim == null) anim = GetComponent<Animator>();
        anim.Play (mainState, 0, 0f);
        anim.speed = 0;
    }

    public void stopAnim() {
        anim.speed = 0;
    }
}
