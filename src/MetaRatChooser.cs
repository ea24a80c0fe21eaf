/*
 * Lets the player load up to ValuesGlobal.maxRatLoad rats from stock counts saved under rs keys.
 * pickRat spends one rat from a local copy and fills the next icon slot, resetRatInfo reloads the
 * counts and clears the slots, and Update rewrites the counters each frame. Saved counts are never
 * written here.
 */
using UnityEngine;
using UnityEngine.UI;

public class MetaRatChooser : MonoBehaviour
{
    public Image playButton;
    public Text pickCounter;
    public Text[] ratTexts;
    public Image[] chosenRatIcons;
    public GameObject ratIconPrefab;
    public GameObject ratIconParent;
    Sprite[] ratIcons;
    public int index;
    public int[] ratAvailable;
    GlobalThings gt;

    void Start()
    {
        gt = GameObject.Find("GlobalControl").GetComponent<GlobalThings>();
        ratIcons = gt.ratIcons;
        resetRatInfo();
        chosenRatIcons = new Image[ValuesGlobal.maxRatLoad];
        for (int i = 0; i < ValuesGlobal.maxRatLoad; i++)
        {
            GameObject obj = Instantiate(ratIconPrefab);
            obj.transform.SetParent(ratIconParent.transform, false);
            // Icon i sits i times chosenRatDistance to the right of the prefab's anchored
            // position.
            obj.transform.GetComponent<RectTransform>().anchoredPosition += Vector2.right * ValuesGlobal.chosenRatDistance * i;
            chosenRatIcons[i] = obj.GetComponent<Image>();
        }
    }

    void Update()
    {
        textUpdate();
    }

    public void pickRat(int type)
    {
        // The play button turns on with the first pick that has stock.
        if(index == 0 && ratAvailable[type] > 0)
        {
            playButton.enabled = true;
        }
        // index is both the number picked and the next free slot, so a pick with no stock or a
        // full load changes nothing.
        if(ratAvailable[type] > 0 && index < ValuesGlobal.maxRatLoad)
        {
            ratAvailable[type]--;
            chosenRatIcons[index].enabled = true;
            chosenRatIcons[index].sprite = ratIcons[type];
            index++;
        }
    }

    public void resetRatInfo()
    {
        index = 0;
        playButton.enabled = false;
        for (int i = 0; i < chosenRatIcons.Length; i++)
        {
            chosenRatIcons[i].enabled = false;
        }
        ratAvailable = new int[ratTexts.Length];
        for (int i = 0; i < ratAvailable.Length; i++)
        {
            ratAvailable[i] = PlayerPrefs.GetInt("rs" + i);
        }
    }

    void textUpdate()
    {
        pickCounter.text = "" + index + "/" + ValuesGlobal.maxRatLoad;
        for (int i = 0; i < ratAvailable.Length; i++)
        {
            ratTexts[i].text = "" + ratAvailable[i];
        }
    }
}
