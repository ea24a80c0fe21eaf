/*
 * Offers one extra booster whose kind comes from a stored preference: the value minus one picks
 * the prefab, icon and background, and a value of 0 hides the button. Tapping the button turns the
 * icon by 90 degrees, while pressing and dragging off it spawns a matching booster into the
 * current stage's tray and hands it to the tray's drag. If the tray flags the extra for removal,
 * the spawned booster is destroyed and the button and preference are restored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ExtraBooster : MonoBehaviour
{
    public int boosterType;
    private StageCtrl sc;

    public GameObject[] boosterPrefabs;
    public Sprite[] boosterIcons;

    private Transform img;

    private PlaceableTray currentTray;

    public Image bg;
    public Sprite[] bgs;

    private float currentRotation;

    public bool pointerHasGoneDown = false;
    // Start is called before the first frame update
    void Start()
    {
        boosterType = PlayerPrefs.GetInt("ebt") -1;

        if (boosterType  == -1)
        {
            //Disable Sprite object
            gameObject.SetActive(false);
            return;
        }

        sc = GameObject.Find("StageController").GetComponent<StageCtrl>();
        img = transform.GetChild(1);
        currentRotation = -45;

        img.GetComponent<Image>().sprite = boosterIcons[boosterType];
        bg.sprite = bgs[boosterType];
    }

    // Update is called once per frame
    void Update()
    {
        currentTray = sc.currentStage.boosters.GetComponent<PlaceableTray>();

        if (currentTray.extraIsToBeRemoved)
        {
            currentTray.extraIsToBeRemoved = false;
            currentTray.extraInMix = false;
            currentTray.draggingExtra = false;
            cancelDrag();
        }
    }

    public void pointerDown()
    {
        pointerHasGoneDown = true;
    }

    public void pointerUp()
    {
        // A press followed by a release without leaving the button counts as a tap. pointerExit
        // clears the flag when the press drags off, so one press never both rotates and spawns.
        if (pointerHasGoneDown)
        {
            //Rotate
            currentRotation -= 90;
            img.transform.eulerAngles = Vector3.forward * currentRotation;


        }

        pointerHasGoneDown = false;
    }

    public void pointerExit()
    {
        if (pointerHasGoneDown)
        {
            spawnDragged();
        }

        pointerHasGoneDown = false;
    }

    void spawnDragged()
    {
        // && binds first, so spawning is blocked when rats are active but not being chosen, or
        // when the button background is hidden, which happens after a spawn.
        if (currentTray.stageControl.ratActive && !currentTray.stageControl.choosingRats || !bg.gameObject.activeSelf)
        {
            return;
        }

        GameObject newDrag = Instantiate(boosterPrefabs[boosterType], currentTray.transform);
        newDrag.GetComponent<CollisionCheck>().stageControl = sc;
        newDrag.transform.eulerAngles = Vector3.forward * currentRotation;
        // Counter-rotates the "Rot" child so it keeps its world orientation.
        newDrag.transform.Find("Rot").localEulerAngles = Vector3.back * currentRotation;

        currentTray.placeables.Add(newDrag.transform);
        currentTray.scales.Add(newDrag.transform.localScale);
        img.GetComponent<Image>().enabled = false;
        currentTray.extraInMix = true;

        currentTray.startDragging(newDrag.transform, newDrag.GetComponent<Booster>());
        bg.gameObject.SetActive(false);
        // Clears the stored preference so a spent booster is not offered again; cancelDrag writes
        // it back.
        PlayerPrefs.SetInt("ebt", 0);
    }

    void cancelDrag()
    {
        // Assumes the extra is still the last entry of placeables and scales, where spawnDragged
        // appended it; the two lists are kept in step.
        GameObject toBeDestroyed = currentTray.placeables[currentTray.placeables.Count-1].gameObject;
        currentTray.placeables.RemoveAt(currentTray.placeables.Count - 1);
        currentTray.scales.RemoveAt(currentTray.scales.Count - 1);
        Destroy(toBeDestroyed);

        currentRotation = -45;
        img.transform.eulerAngles = Vector3.forward * currentRotation;

        img.GetComponent<Image>().enabled = true;
        bg.gameObject.SetActive(true);

        PlayerPrefs.SetInt("ebt", boosterType+1);
    }
}
