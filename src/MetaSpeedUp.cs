/*
 * Shows or hides the Enabler child panel; watchAd sets spedUp on the spawn hole controller, logs
 * it and hides the panel. show and hide rely on the lookups made in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class MetaSpeedUp : MonoBehaviour
{
    Text infoText;
    GameObject enabler;
    public SpawnHoleController spawnCtrl;
    void Start()
    {
        infoText = transform.Find("Enabler/InfoText").GetComponent<Text>();
        enabler = transform.Find("Enabler").gameObject;
    }

    void Update()
    {
        
    }

    public void show()
    {
        enabler.SetActive(true);
    }
    public void hide()
    {
        enabler.SetActive(false);
    }

    public void watchAd()
    {
        spawnCtrl.spedUp = true;
        Debug.Log("watched ad");
        hide();
    }
}
