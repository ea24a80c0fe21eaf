/*
 * Prepares a placed stage on start: outside the scene named Generation the side walls move to the
 * scene root with their collider switched on, and child sprites not tagged SteamNozzle or Valve
 * get a draw order from their height.
 */
using UnityEngine;

public class StageInstance : MonoBehaviour
{
    public Transform spawn;
    public Transform goal;

    public Transform boosters;
    public Transform sides;

    // Start is called before the first frame update
    void Start()
    {
        sides = transform.Find("LevelSides");
        if (Application.loadedLevelName != "Generation")
        {
            sides.transform.parent = null;
            sides.transform.Find("Collider").gameObject.SetActive(true);
        }


        for (int i = 0; i < transform.childCount; i ++)
        {
            Transform instance = transform.GetChild(i);
            SpriteRenderer spriteTemp = instance.GetComponent<SpriteRenderer>();
            if (instance.tag != "SteamNozzle" && instance.tag != "Valve" && spriteTemp != null)
            {
                // 200 orders per 5.7 units of local height: y 2.85 gives 100 and y -1 gives -35,
                // so higher pieces draw over lower ones.
                spriteTemp.sortingOrder = Mathf.RoundToInt((instance.localPosition.y / (5.7f)) * 200);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
