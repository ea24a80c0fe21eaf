/*
 * Colours a price label every frame: red when the "dust" amount stored in PlayerPrefs is below the
 * number shown, yellow otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class PriceColor : MonoBehaviour {
    Text text;
    int currentCost;
	// Use this for initialization
	void Start () {
        text = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
        try
        {
            currentCost = int.Parse(text.text);
        }
        catch
        {
            currentCost = 0;
        }
		if(PlayerPrefs.GetInt("dust") < currentCost)
        {
            text.color = Color.red;
        }
        else
        {
            text.color = Color.yellow;
        }
    }
}
