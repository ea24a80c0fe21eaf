/*
 * Colours each stage's side and floor sprites and picks background sprites once at start, using a
 * scheme number derived from a stored integer preference. It reads the stage list from the
 * StageCtrl on the "StageController" object and enables one background object and one side object
 * per stage. It then fills every background with sprites from the index range that the scheme
 * selects.
 */
using UnityEngine;
using UnityEngine.UI;

public class BGControl : MonoBehaviour
{
    private StageCtrl sc;

    public Color[] sideColors;

    public Sprite[] backgroundVariations;

    public GameObject[] backgrounds;
    public GameObject[] sides;


    // Start is called before the first frame update
    void Start()
    {
        sc = GameObject.Find("StageController").GetComponent<StageCtrl>();

        int amount = sc.stages.Length;

        // The scheme is the tens digit of the stored value, modulo 3. For example, 27 gives 2.7,
        // which floors to 2 and stays 2; 143 gives 14.3, which floors to 14 and becomes 2.
        float scheme = PlayerPrefs.GetInt("ltbl") / 10f;
        scheme = Mathf.FloorToInt(scheme) % 3;


        for (int i = 0; i < amount; i++)
        {
            backgrounds[i].SetActive(true);
            sides[i].SetActive(true);

            sc.stages[i].sides.Find("Sides").GetComponent<SpriteRenderer>().color = sideColors[(int)scheme];
            sc.stages[i].sides.Find("Floor").GetComponent<SpriteRenderer>().color = sideColors[(int)scheme];
        }


        if (scheme == 2)
        {
            for (int i = 0; i < backgrounds.Length; i++)
            {
                backgrounds[i].GetComponent<SpriteRenderer>().sprite = backgroundVariations[Random.Range(0,3)];
            }
        }

        if (scheme == 1)
        {
            for (int i = 0; i < backgrounds.Length; i++)
            {
                backgrounds[i].GetComponent<SpriteRenderer>().sprite = backgroundVariations[Random.Range(3, 6)];
            }
        }

        if (scheme == 0)
        {
            for (int i = 0; i < backgrounds.Length; i++)
            {
                backgrounds[i].GetComponent<SpriteRenderer>().sprite = backgroundVariations[6];
            }
        }
    }
}
