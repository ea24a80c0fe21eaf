/*
 * Generates a level-select map at edit time. generateVisuals derives a level count from two text
 * files, lays out one button position per level in a row that wanders up and down, threads one
 * Ferr2D pipe path through them and places a numbered marker on each. reset first destroys
 * everything under master, so regenerating replaces the old layout. Outside the editor the
 * component disables itself in Start.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class PipeVisual : MonoBehaviour {

    public TextAsset levelFileProduction;
    public TextAsset stageFile;
    public LevelChooser levelChooser;

    public Transform master;
    public GameObject pipePrefab;
    public GameObject levelPrefab;

    public List<Ferr2D_Path> pipes;
    public List<Vector3> buttons;

    public int offset;
    public int amountOfLevels;

    // Use this for initialization
    void Start () {
        if(!Application.isEditor)
        {
            enabled = false;
            return;
        }
        pipes = new List<Ferr2D_Path>();
        buttons = new List<Vector3>();
    }
	
	// Update is called once per frame
	void Update () {
        if(Application.isEditor)
        {
        }
	}

    public void spawnLevelAtLatest(int index)
    {
        GameObject ob = Instantiate(levelPrefab, master);
        // The marker sits one unit lower in z than its button position.
        ob.transform.localPosition = buttons[index] + Vector3.back;
        GameObject numb = ob.transform.GetChild(0).gameObject;
        // Labels are 1-based; two-digit numbers shrink to 0.8 and three-digit numbers to 0.6 of
        // the prefab size.
        numb.GetComponent<TextMesh>().text = string.Empty + (index + 1);
        if(index + 1 < 10)
        {
        }
        else if(index + 1 < 100)
        {
            numb.transform.localScale *= 0.8f;
        }
        else if(index + 1 < 1000)
        {
            numb.transform.localScale *= 0.6f;
        }
    }

    public void spawnPipe()
    {
        GameObject ob = Instantiate(pipePrefab, master);
        ob.transform.position = buttons[0];
        pipes.Add(ob.GetComponent<Ferr2D_Path>());
        for(int i = 0; i < buttons.Count - 1; i++)
        {
            Vector3 referenceA = buttons[i];
            Vector3 referenceB = buttons[i +1];
            referenceA.z = 10f;
            referenceB.z = 10f;
            if (i == 0)
            {
                // Drops the prefab path's first two vertices, which requires at least two, then
                // starts the path 10% of the first gap before the first button: B + (A - B) * 1.1
                // = A + 0.1 * (A - B).
                pipes[pipes.Count - 1].pathVerts.RemoveAt(1);
                pipes[pipes.Count - 1].pathVerts.RemoveAt(0);
                Vector3 newPoint = referenceB + (referenceA - referenceB) * 1.1f;
                pipes[pipes.Count - 1].Add(Vector2.right * newPoint.x + Vector2.up * newPoint.y - (Vector2.right * ob.transform.position.x + Vector2.up * ob.transform.position.y));
            }
            // The last vertex extends 20% of the final gap past the last button; for example,
            // buttons at x 10 and 13 give an end at x 13.6.
            if(i == buttons.Count - 2)
            {
                referenceB += (referenceB - referenceA) * 0.2f;
            }
            // Vertices are 2D offsets from the pipe object's position, hence the subtraction, and
            // z is dropped.
            pipes[pipes.Count - 1].Add(Vector2.right * referenceB.x + Vector2.up * referenceB.y - (Vector2.right * ob.transform.position.x + Vector2.up * ob.transform.position.y));
        }
        pipes[pipes.Count - 1].UpdateDependants(true);
    }

    public void generateVisuals()
    {
        // Level count is production lines plus half the stage lines, rounded, minus 3; for
        // example, 10 and 7 lines give 10 + 4 - 3 = 11. A trailing newline adds an empty entry to
        // a split.
        amountOfLevels = levelFileProduction.text.Split("\n"[0]).Length + Mathf.RoundToInt(stageFile.text.Split("\n"[0]).Length / 2f) - 3;
        reset();
        buttons = new List<Vector3>();
        buttons.Add(new Vector3(0f, 0f, 10f));
        for (int i = 1; i < amountOfLevels; i++)
        {
            Vector3 newPos = buttons[i-1];
            // x steps right by 2.5 to 4.5 each time, while y is drawn fresh in [-1.2, 1.2] rather
            // than offset from the previous button.
            newPos.x += Random.Range(2.5f, 4.5f);
            newPos.y = Random.Range(-1.2f, 1.2f);
            buttons.Add(newPos);
        }
        spawnPipe();
        for(int i = 0; i < amountOfLevels; i++)
        {
            spawnLevelAtLatest(i);
        }
    }

    public void reset()
    {
        List<GameObject> relevantObjects = new List<GameObject>();
        // Children are collected first because DestroyImmediate removes them at once, which would
        // shift indices during the loop.
        for(int i = 0; i < master.childCount; i++)
        {
            relevantObjects.Add(master.GetChild(i).gameObject);
        }
        foreach (GameObject ch in relevantObjects)
        {
            DestroyImmediate(ch);
        }

        pipes = new List<Ferr2D_Path>();
        buttons = new List<Vector3>();
    }
}
