/*
 * Runs in the editor as well as in play to save and load structures, one per line of a text file.
 * Each line holds the alignment, the Anchor child's local position, and six numbers for each
 * active child that matches a prefab. load, loadNext and loadPrev clear every child except Anchor
 * and rebuild the line at target; save appends the current children as a new line, and
 * saveToTarget overwrites the target line. Each load and save rereads the file and refreshes
 * amountOfStructures.
 */
using System;
using System.IO;
using UnityEngine;
using Stores;
using System.Collections.Generic;
using System.Globalization;

[ExecuteInEditMode]
public class GeneratorTool : MonoBehaviour
{

    //Save Load
    public static string fileName = "Assets/Resources/LevelPartsData.txt";
    public GameObject[] prefabs;

    [Range(0, 20)]
    public int target;
    public int amountOfStructures;

    public int alignment;

    void Start()
    {
        // Creates an empty file so that ReadAllLines below does not fail on a missing path.
        if (!File.Exists(fileName))
        {
            StreamWriter writer = File.CreateText(fileName);
            writer.Close();
        }

        string[] lines = readFile();
        amountOfStructures = lines.Length;
    }

    void Update()
    {
        
    }


    public void load()
    {
        cleanUpCurrent();

        string[] lines = readFile();
        amountOfStructures = lines.Length;

        if (lines.Length <= target || target < 0)
        {
            Debug.Log("Out of Range");
        }
        else
        {
            setStructure(lines[target]);
        }

    }

    public void loadNext()
    {
        target++;
        cleanUpCurrent();

        // Wraps using the count from the previous read, before the file is reread below.
        if (target >= amountOfStructures)
        {
            target = 0;
        }

        string[] lines = readFile();
        amountOfStructures = lines.Length;

        if (lines.Length <= target || target < 0)
        {
            Debug.Log("Out of Range");
        }
        else
        {
            setStructure(lines[target]);
        }
    }

    public void loadPrev()
    {
        target--;
        cleanUpCurrent();

        string[] lines = readFile();
        amountOfStructures = lines.Length;

        // Going below 0 wraps to the last line; on an empty file this leaves -1, which the range
        // check below reports.
        if (target < 0)
        {
            target = amountOfStructures - 1;
        }

        if (lines.Length <= target || target < 0)
        {
            Debug.Log("Out of Range");
        }
        else
        {
            setStructure(lines[target]);
        }
    }



    public void save()
    {
        string line = getPartAsString();
        writeLine(line);

        string[] lines = readFile();
        amountOfStructures = lines.Length;
    }

    public void saveToTarget()
    {
        string line = getPartAsString();
        saveStructureToTarget(line);

        string[] lines = readFile();
        amountOfStructures = lines.Length;
    }

    private string getPartAsString()
    {
        // Line format: alignment, anchor x, anchor y, then for each part its type index, offset x,
        // offset y, world z rotation, scale x and scale y, all with '.' decimals. For example,
        // "0,1.5,2,3,0.5,-1,90,1,1" is one part of prefab 3 at local (2, 1), turned 90 degrees, at
        // scale 1.
        Vector3 anchorPos = transform.Find("Anchor").localPosition;
        string lineToSave = string.Empty + alignment + "," + anchorPos.x.ToString(CultureInfo.InvariantCulture) + "," + anchorPos.y.ToString(CultureInfo.InvariantCulture);

        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject current = transform.GetChild(i).gameObject;

            if (current.activeSelf && current.name != "Anchor")
            {
                Vector3 offsetPosition = current.transform.localPosition - anchorPos;

                //Know what object it is

                int objectType = getObjectType(current);

                // Children that match no prefab give -1 and are left out of the line.
                if (objectType >= 0)
                {
                    lineToSave += "," + objectType + "," + offsetPosition.x.ToString(CultureInfo.InvariantCulture) + "," + offsetPosition.y.ToString(CultureInfo.InvariantCulture) + "," + current.transform.eulerAngles.z.ToString(CultureInfo.InvariantCulture) + "," + current.transform.localScale.x.ToString(CultureInfo.InvariantCulture) + "," + current.transform.localScale.y.ToString(CultureInfo.InvariantCulture);
                }

            }

        }

        return lineToSave;
    }

    private void setStructure(string infoLine)
    {
        // Lines are written and read with '.' decimals whatever the machine's culture.
        string[] splitLine = infoLine.Split(","[0]);
        float[] values = new float[splitLine.Length];

        for (int i = 0; i < splitLine.Length; i++)
        {
            values[i] = float.Parse(splitLine[i], CultureInfo.InvariantCulture);
        }

        //Set Alignment
        alignment = Mathf.RoundToInt(values[0]);
        //Set Anchor
        transform.Find("Anchor").transform.localPosition = Vector3.right * (values[1]) + Vector3.up * (values[2]) + Vector3.forward;

        // Expects 3 plus a multiple of 6 values. Offsets are added back to the anchor, and z is
        // set to 1 for both position and scale.
        for (int i = 3; i < values.Length; i += 6)
        {
            GameObject newSpawn = Instantiate(prefabs[Mathf.RoundToInt(values[i])], transform);
            newSpawn.transform.localPosition = Vector3.right * (values[i+1] + values[1]) + Vector3.up * (values[i + 2] + values[2]) + Vector3.forward;
            newSpawn.transform.eulerAngles = Vector3.forward * values[i+3];
            newSpawn.transform.localScale = Vector3.right * values[i + 4] + Vector3.up * values[i + 5] + Vector3.forward;
        }
    }

    public void cleanUpCurrent()
    {
        List<GameObject> remove = new List<GameObject>();

        // Children are collected first and destroyed afterwards, because destroying during the
        // loop would shift the child indices. DestroyImmediate is used because Destroy is not
        // allowed in edit mode.
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject current = transform.GetChild(i).gameObject;
            if (current.name != "Anchor")
            {
                remove.Add(current);
            }
        }

        foreach (GameObject obj in remove)
        {
            DestroyImmediate(obj);
        }
    }

    private void saveStructureToTarget(string line)
    {
        string[] lines = readFile();

        if (lines.Length <= target || target < 0)
        {
            Debug.Log("Save target not found");
            return;
        }

        lines[target] = line;

        string SaveFile = string.Empty;

        // Rebuilds the whole file with a newline after every line, matching what writeLine
        // appends.
        for (int i = 0; i < lines.Length; i++)
        {
            SaveFile += lines[i] + Environment.NewLine;
        }

        File.WriteAllText(fileName, SaveFile);
    }

    private static void writeLine(string input)
    {
        File.AppendAllText(fileName, input + Environment.NewLine);
    }

    private string[] readFile()
    {
        return System.IO.File.ReadAllLines(fileName);
    }

    public int getObjectType(GameObject target)
    {
        for (int i = 0; i < prefabs.Length; i++)
        {
            // Each split is by a single char: name1 is cut at the first space and name2 at the
            // first '('. Instance names such as "Block (2)" or "Block(Clone)" therefore reduce to
            // "Block" through one of them, and the first prefab in array order that matches wins.
            string[] name1 = target.name.Split(" ("[0]);
            string[] name2 = target.name.Split("(C"[0]);

            if (name2[0] == prefabs[i].name)
            {
                return i;
            }

            if (name1[0] == prefabs[i].name)
            {
                return i;
            }

            if (target.name == prefabs[i].name)
            {
                return i;
            }
        }

        return -1;
    }
}
