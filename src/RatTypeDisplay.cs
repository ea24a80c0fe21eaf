/*
 * Shows a row of icons, one per rat type picked so far, each with a count label mirroring the
 * stage's typeCounts, plus a selection circle over the current type and the animated play button.
 * RatChooser calls addonRat when a flying icon lands and deleteRat on undo; both change
 * stageControl.typeCounts and then refresh the row through iconUpdate. iconObjects, iconTexts,
 * iconTypes and iconAddonTimes are parallel lists sharing one index per type. Icons can only be
 * created after Update has copied the sprite array from the stage, which happens once the stage
 * reports hasInitiated.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RatTypeDisplay : MonoBehaviour {
    public Color grey;

    public StageCtrl stageControl;
    public GameObject ex;
    public GameObject circle;
	RatChooser rc;
	
    Transform playButton;

    public AnimationCurve playCurve;
    public float playSpeed;
    /// <summary>
    /// Play button pop progress; above 0 while running, reset to 0 once it passes 1.
    /// </summary>
    float playTime;

    public float growSpeed;
    /// <summary>
    /// Play button grow progress, started by setting a small positive value; 0 means idle.
    /// </summary>
    public float growTime;

    public Text amountText;
    public Text totalText;

    public AnimationCurve addonCurve;
    public float addonSpeed;

    public GameObject iconPrefab;
    public List<GameObject> iconObjects;
    public List<Text> iconTexts;
    public List<int> iconTypes;
    /// <summary>
    /// Per-icon bounce progress: -1 idle, 0 up to 1 animating.
    /// </summary>
    List<float> iconAddonTimes;

    Sprite[] icons;

    // Use this for initialization
	void Start () {
        stageControl = GameObject.Find("StageController").GetComponent<StageCtrl>();
        rc = transform.parent.Find("RatChooser").GetComponent<RatChooser>();
		playButton = transform.parent.Find("Play");
        iconObjects = new List<GameObject>();
        iconTexts = new List<Text>();
        iconTypes = new List<int>();
        iconAddonTimes = new List<float>();
        playButton.localScale = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update () {
        // A running pop overrides any grow and ends with the button hidden, which lets the branch
        // below grow it back once the stage is idle again.
        if (playTime > 0) {
            if (growTime > 0) {
                growTime = 0;
            }
            playButton.localScale = Vector3.one * playCurve.Evaluate(playTime);
            playTime += Time.deltaTime * playSpeed;
            if (playTime > 1) {
                playTime = 0;
                playButton.localScale = Vector3.zero;
            }
        }
        else {
            if (playButton.localScale == Vector3.zero) {
                // The hidden play button regrows only when no rat is active, the chooser is closed
                // and the stage is not waiting to dim.
                if (!stageControl.ratActive && !stageControl.choosingRats && !stageControl.readyForDim) {
                    growTime = Time.deltaTime;
                }
            }
        }

        if (growTime > 0) {
            playButton.localScale = Vector3.one * growTime;
            growTime += Time.deltaTime * growSpeed;
            if (growTime > 1) {
                playButton.localScale = Vector3.one;
                growTime = 0;
            }
        }

        if (icons == null) {
            if (stageControl.hasInitiated) {
                icons = stageControl.globalThings.ratIcons;
            }
        }
        else {
            // When a bounce passes 1 it is marked idle, and on that last frame the curve is
            // evaluated at -1, so the curve's value there sets the icon's resting scale.
            for (int i = 0; i < iconAddonTimes.Count; i++) {
                if (iconAddonTimes[i] >= 0) {
                    iconAddonTimes[i] += Time.deltaTime * addonSpeed;
                    if (iconAddonTimes[i] > 1) {
                        iconAddonTimes[i] = -1;
                        iconTexts[i].text = string.Empty + int.Parse(iconTexts[i].text);
                        // A count of 1 after the bounce resets the icon to white.
                        if (int.Parse(iconTexts[i].text) == 1) {
                            iconObjects[i].GetComponent<Image>().color = Color.white;
                        }
                    }
                    iconObjects[i].transform.localScale = Vector3.one * addonCurve.Evaluate(iconAddonTimes[i]);
                }
            }
        }
    }

    /// <summary>
    /// Linear search; an unknown type is appended, so its index is the last one.
    /// </summary>
    public int getOrCreateTypeIndex(int type) {
        for (int i = 0; i < iconTypes.Count; i++) {
            if (iconTypes[i] == type) {
                return i;
            }
        }
        addNewType(type);
        return iconTypes.Count-1;
    }

    public void addNewType(int type) {
        GameObject newIcon = Instantiate(iconPrefab);
        newIcon.transform.SetParent(transform);
        newIcon.transform.localScale = Vector3.one;
        iconObjects.Add(newIcon);
        // Icons run leftwards 100 units apart from an offset of 70, so the third icon sits at x =
        // -370; iconUpdate places the circle with the same formula.
        newIcon.GetComponent<RectTransform>().anchoredPosition = (Vector3.left * iconObjects.Count * 100) + (Vector3.left * 70);
        newIcon.GetComponent<Image>().sprite = icons[type];
        newIcon.GetComponent<Button>().onClick.AddListener(switchToType);
        iconTexts.Add(newIcon.transform.GetChild(0).GetComponent<Text>());
        iconTypes.Add(type);
        iconAddonTimes.Add(-1);
        // Created hidden; iconUpdate shows it once its type's count is above 0.
        newIcon.SetActive(false);
        iconUpdate(stageControl.currentType);
    }

    public void deleteRat(int whatType) {
        bool trueType = false;
        // Each type appears at most once in iconTypes, so the count drops exactly once, whether or
        // not the type has an icon.
        for (int i = 0; i < iconTypes.Count; i++) {
            if (iconTypes[i] == whatType) {
                stageControl.typeCounts[whatType]--;
                trueType = true;
            }
        }

        if (!circle.activeSelf) {
            circle.SetActive(true);
            stageControl.currentType = whatType;
        }

        if (!trueType) {
            stageControl.typeCounts[whatType]--;
        }
        // When the type runs out, the stage is told to swap with -1 and the icon is hidden; the
        // circle hides too if the resulting current type has nothing left.
        if (stageControl.typeCounts[whatType] == 0) {
            stageControl.swapType(-1);
            iconObjects[getOrCreateTypeIndex(whatType)].SetActive(false);
            if (stageControl.typeCounts[stageControl.currentType] <= 0) {
                circle.SetActive(false);
            }
        }
        iconUpdate(stageControl.currentType);
    }

    public void addonRat(int whatType) {
        bool trueType = false;
        // Either branch adds exactly one: a bouncing icon counts here, while an idle one at -1
        // falls through to the increment below; the bounce restarts from 0 in both cases.
        for (int i = 0; i < iconTypes.Count; i++) {
            if (iconTypes[i] == whatType) {
                if (iconAddonTimes[i] >= 0) {
                    stageControl.typeCounts[whatType]++;
                    trueType = true;
                }
                iconAddonTimes[i] = 0;
            }
        }
        // The first rat shown also makes its type current and reveals the circle.
        if (!circle.activeSelf) {
            circle.SetActive(true);
            stageControl.currentType = whatType;
        }

        if (!trueType) {
            stageControl.typeCounts[whatType]++;
        }
        iconUpdate(stageControl.currentType);
    }

    public void switchToType() {
        // Finds the clicked icon through the event system's selected object; clicks on anything
        // else, or on a type with no rats left, are ignored.
        GameObject eventObj = EventSystem.current.currentSelectedGameObject;
        int targetType = -1;
        for (int i = 0; i < iconObjects.Count; i++) {
            if (iconObjects[i] == eventObj) {
                targetType = iconTypes[i];
            }
        }

        if (targetType == -1) {
            return;
        }

        if (stageControl.typeCounts[targetType] < 1) {
            return;
        }

        stageControl.swapType(targetType);
    }

    public void grayType(int target) {
        for(int i = 0; i < iconTypes.Count; i++) {
            if (iconTypes[i] == target) {
                iconObjects[i].GetComponent<Image>().color = grey;
            }
        }
    }

    public void iconUpdate(int type) {

        // Moves the circle over the given type's icon and rewrites every label; icons with a
        // positive count turn white and visible, while icons at zero keep their current state.
        for (int i = 0; i < iconTypes.Count; i++) {
            if (iconTypes[i] == type) {
                circle.GetComponent<RectTransform>().anchoredPosition = (Vector3.left * (i + 1) * 100) + (Vector3.left * 70);
            }
            iconTexts[i].text = string.Empty + stageControl.typeCounts[iconTypes[i]];
            if (stageControl.typeCounts[iconTypes[i]] > 0) {
                iconObjects[i].GetComponent<Image>().color = Color.white;
                if (!iconObjects[i].activeSelf) {
                    iconObjects[i].SetActive(true);
                }
            }
        }
    }

    public void shootRat() {
        // Play press: starts the pop, hides the chooser if it is still open and not already
        // leaving, and starts the spawn animation when no rat is active.
        playTime = Time.deltaTime;
        if (stageControl.choosingRats) {
            if (!rc.shrinking) {
                rc.hide();
            }
        }
        if (!stageControl.ratActive) {
            stageControl.startSpawnAnim();
        }
    }

    public void reloadLevel() {
        // Rats are stored on the stage before the scene is reloaded or swapped.
        stageControl.storeRats();

        stageControl.globalThings.GetComponent<SceneControl>().reloadCurrent();
    }

    public void gotoMeta() {
        stageControl.storeRats();
        stageControl.globalThings.GetComponent<SceneControl>().loadMeta();
    }
}
