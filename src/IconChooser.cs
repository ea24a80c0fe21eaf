/*
 * Scales the icon picker up from zero along a curve while the levels screen shows and the meta
 * control is still. Picking an icon saves it, refreshes the profile button, plays the curve
 * backwards and cancels the proximity options after 0.3 s.
 */
using UnityEngine;

public class IconChooser : MonoBehaviour
{
    public ScreenDrag sd;
    public AnimationCurve sizeCurve;
    float sizeTime;
    float sizeSpeed = 3.3f;
    public bool choosing;
    private ProximityOptions proximity;
    void Start()
    {
        proximity = transform.parent.GetComponent<ProximityOptions>();
        transform.localScale = Vector3.zero;
    }

    void Update()
    {
        if (sd.currentScreen == "levels" && !sd.metacontrol.moving)
        {
            // Unscaled time keeps the animation running even when Time.timeScale is zero. At speed
            // 3.3, sizeTime reaches 1 in about 0.3 s.
            sizeTime += Time.unscaledDeltaTime * sizeSpeed;
            transform.localScale = Vector3.one * sizeCurve.Evaluate(sizeTime);
        }
    }

    void OnEnable()
    {
        sizeTime = 0;
        // chooseIcon negates the speed, so it must be restored each time the picker reopens.
        sizeSpeed = 3.3f;
    }

    public void disableChoosing()
    {
        choosing = false;
        proximity.Cancel(true);
    }

    public void chooseIcon(int what)
    {
        PlayerPrefs.SetInt("pi", what);
        transform.parent.GetComponent<ProximityOptions>().profileButton.SetInfo();
        // Starting at 1 with a negated speed replays the curve backwards. It reaches 0 in about
        // 0.3 s, matching the Invoke delay below.
        sizeTime = 1f;
        sizeSpeed *= -1;
        Invoke("disableChoosing", 0.3f);

        proximity.nearUsers.UpdateUsers();
    }
}
