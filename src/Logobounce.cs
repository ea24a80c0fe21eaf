/*
 * Runs a timed splash sequence on a UI logo, keyed to Time.timeSinceLevelLoad in Update. The logo
 * pulses along the dance curve and a roar plays; the logo then fades in, its Animator starts, and
 * it fades out. A second rat logo then fades in with a burst of staggered voice clips, slowly
 * grows and fades out. Each one-off step is guarded by its own bool flag.
 */
using UnityEngine;

public class Logobounce : MonoBehaviour {

	public SoundControl sc;
    //bounce size
    public UnityEngine.UI.Image logo;
    public AnimationCurve dance;
	public AnimationCurve fadeOut;
	public Vector3 startScale;
	public UnityEngine.UI.Image logoImage;
	public UnityEngine.UI.Image ratLogo;
	public bool faded;
	public bool fadedin;
	public bool ratFadedIn;
	public bool ratFadedOut;
	private bool fadedout;
	private bool fadedinlogo;
	private bool playedSound;
    

    // Use this for initialization
    void Start () {
        //make the parent unactive. Skip the splash screen. The animation has not time to finish
        GetComponent<Animator>().speed = 0;

        // In scene index 1 the parent is deactivated, which also stops this Update, so the fields
        // below are left unset.
        if (Application.loadedLevel == 1){
            transform.parent.gameObject.SetActive(false);
            return;
        }
        logo = GetComponent<UnityEngine.UI.Image>();
		startScale = logo.transform.localScale;
		logoImage = logo.GetComponent<UnityEngine.UI.Image>();
		// Both logos start fully transparent so the CrossFadeAlpha calls below fade them in from
		// zero.
		logoImage.canvasRenderer.SetAlpha(0);
		ratLogo.canvasRenderer.SetAlpha(0);
    }
    
    // Update is called once per frame
    void Update ()
	{
		// The curve is sampled at half speed, so one second after load it reads dance at 0.5.
		logo.transform.localScale = startScale * dance.Evaluate (Time.timeSinceLevelLoad / 2);

        if (Time.timeSinceLevelLoad > 0 && !playedSound){
			sc.playSound (sc.dinoRoar);
            playedSound = true;
		}

		if (Time.timeSinceLevelLoad > 0.55f && !fadedinlogo) {
			logoImage.CrossFadeAlpha (1, 0.45f, true);
			fadedinlogo = true;
		}
		
		if(Time.timeSinceLevelLoad > 1.3f){
			GetComponent<Animator>().speed = 1;
		}

		if (Time.timeSinceLevelLoad > 2.6f && !faded) {
			logoImage.CrossFadeAlpha (0, 0.35f, true);
			faded = true;
		}

		if (Time.timeSinceLevelLoad > 3.3f && !ratFadedIn) {
			ratLogo.CrossFadeAlpha (1, 0.4f, true);
			ratFadedIn = true;
            sc.playSound(sc.applause);
			Invoke ("playLaugh", 0.4f);
            sc.playSound(sc.fatAlrite1);
            Invoke("playHel", 0.35f);
            Invoke("playYes", 0.75f);
		}

		if (Time.timeSinceLevelLoad > 3.3f) {
			// Grows by 0.031 per unscaled second, so by the 5.5 s fade-out the scale has gained
			// about 0.068.
			ratLogo.transform.localScale += Vector3.one * Time.unscaledDeltaTime * 0.031f;
		}

		if (Time.timeSinceLevelLoad > 5.5f && !ratFadedOut) {
			ratLogo.CrossFadeAlpha (0, 0.5f, true);
			ratFadedOut = true;
		}
    }
    public void playYes()
    {
        sc.playSound(sc.yes1);

    }

    public void playHel()
    {
        sc.playSound(sc.helcheer1);
    }
    public void playLaugh()
    {
        sc.playSound(sc.laugh);
    }
}
