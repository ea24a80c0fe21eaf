/*
 * Cycles the Text through the texts array, showing one entry with a leading space about every 0.5
 * seconds of unscaled time, and resets Time.timeScale to the global default every frame.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class SpicyText : MonoBehaviour {
    Text text;

    public AnimationCurve spawnCurve;
    public float spawnSpeed;
    float spawnTime;
    float spacingMult;

    LetterSpacing ls;

    Keyframe[] keys;

    public string[] texts;
    int textIndex;

    float lastTextChange;

    // Use this for initialization
    void Start () {
        text = GetComponent<Text>();
        spawnTime = 0;
	}
	
	// Update is called once per frame
	void Update () {
        Time.timeScale = ValuesGlobal.defaultTimeScale;
        // 0.3 / 0.6 gives the 0.5 s step; texts must hold at least one entry, or the indexing
        // fails.
        lastTextChange += Time.unscaledDeltaTime * 0.6f;
        if (lastTextChange > 0.3f) {
            lastTextChange = 0;
            textIndex++;
            if (textIndex >= texts.Length) {
                textIndex = 0;
            }
            text.text = " " + texts[textIndex];
        }
    }
}
