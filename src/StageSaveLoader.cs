/*
 * Saves and loads stages as text, one line per stage, from a file on disk in the editor and from a
 * bundled text asset otherwise. A line holds spawn x, y and z angle, goal x, y and z angle, then
 * six numbers per piece: prefab index, local x and y, z angle, x and y scale. enforceIntegrity
 * keeps children 0 to 4 as spawn, goal, side walls, tray and snacks, so clearing and saving touch
 * only what follows them and the tray's and snacks' children. Start must run first to look up
 * those children.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Globalization;

[ExecuteInEditMode]
public class StageSaveLoader : MonoBehaviour
{
    /// <summary>
    /// Relative to the working directory, which in the editor is the project folder; Start creates
    /// it empty when missing so the first read finds a file.
    /// </summary>
    public static string stageFile = "Assets/Resources/stagesData.txt";
    /// <summary>
    /// Holds the stage lines read outside the editor, in the same format as the file on disk.
    /// </summary>
    public TextAsset stageFileAsset;

    /// <summary>
    /// A piece's index in this array is the type number saved for it; getObjectType maps an
    /// instance back by name, and loading puts type 5 under the snacks and types 6, 11 and 13 under
    /// the tray.
    /// </summary>
    public GameObject[] prefabs;
    public int stageTarget;
    public int amountOfStages;
    public bool isGeneration;
    
    GameObject spawn;
    GameObject goal;
    /// <summary>
    /// Half of width and half of height bound the random spots getPossiblePosition picks, and
    /// offsetY moves that area down.
    /// </summary>
    public float width = 15.05f;
    public float height = 8.66f;

    public float offsetY = 1.26f;

    Transform levelSides;
    Transform boosterParent;
    Transform snackParent;

    Transform helmetParent;
    
    // Start is called before the first frame update
    void Start()
    {
        // The disk file is used only in the editor, so only there is it created; an empty file
        // reads as zero stages.
        if (Application.isEditor)
        {
            if (!File.Exists(StageSaveLoader.stageFile))
            {
                StreamWriter writer = File.CreateText(StageSaveLoader.stageFile);
                writer.Close();
            }
        }
        spawn = transform.Find("SpawnAnimated").gameObject;
        goal = transform.Find("Goal").gameObject;
        levelSides = transform.Find("LevelSides");
        boosterParent = transform.Find("PlaceableTray");
        snackParent = transform.Find("Snacks");

        // Helmets lifted out of loaded pieces are moved under this object, which is looked up only
        // when isGeneration is off.
        if (!isGeneration) { helmetParent = GameObject.Find("HelmetParent").transform; }
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Puts spawn, goal, side walls, tray and snacks at child slots 0 to 4, which clearStage and
    /// getStageAsString count on to skip them, then flattens every piece to world z 0. Loaded
    /// pieces are placed at local z 1, so this pass is what brings them back onto the plane.
    /// </summary>
    void enforceIntegrity()
    {
        spawn.transform.SetSiblingIndex(0);
        goal.transform.SetSiblingIndex(1);
        // Once the sides have been detached (parent null, or no longer found under this stage) they
        // are not at slot 2.
        if(levelSides != null && levelSides.transform.parent != null)
            levelSides.transform.SetSiblingIndex(2);

        boosterParent.SetSiblingIndex(3);
        snackParent.SetSiblingIndex(4);

        // The tray's pieces, the snacks, then every direct child are set to z 0.
        for(int i = 0; i < boosterParent.childCount; i ++)
        {
            Transform instance = boosterParent.GetChild(i);
            Vector3 temp = instance.position;
            temp.z = 0;
            instance.position = temp;
        }
        for (int i = 0; i < snackParent.childCount; i++)
        {
            Transform instance = snackParent.GetChild(i);
            Vector3 temp = instance.position;
            temp.z = 0;
            instance.position = temp;
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform instance = transform.GetChild(i);
            Vector3 temp = instance.position;
            temp.z = 0;
            instance.position = temp;
        }
    }

    /// <summary>
    /// Appends the current stage as a new last line, then recounts lines so amountOfStages includes
    /// it; stageTarget does not move.
    /// </summary>
    public void saveLevel()
    {
        string line = getStageAsString();
        writeLine(line);
        string[] lines = readFile();
        amountOfStages = lines.Length;
    }

    /// <summary>
    /// Steps stageTarget forward and wraps: with 4 stages, target 3 becomes 4 and then 0. With an
    /// empty file the target becomes 0, loadLevel rejects it, and the stage is left cleared.
    /// </summary>
    public void loadNext()
    {
        string[] lines = readFile();
        amountOfStages = lines.Length;

        stageTarget++;
        if(stageTarget >= amountOfStages)
            stageTarget = 0;
        clearStage();
        loadLevel();
    }

    /// <summary>
    /// Steps stageTarget back and wraps: with 4 stages, target 0 becomes -1 and then 3. An empty
    /// file gives -1, which loadLevel rejects.
    /// </summary>
    public void loadPrev()
    {
        string[] lines = readFile();
        amountOfStages = lines.Length;

        stageTarget--;
        if (stageTarget < 0)
            stageTarget = amountOfStages - 1;

        clearStage();
        loadLevel();
    }

    /// <summary>
    /// Writes the current stage over line stageTarget instead of appending; an out-of-range target
    /// writes nothing.
    /// </summary>
    public void replaceLevel()
    {
        string line = getStageAsString();
        saveStructureToTarget(line);
        string[] lines = readFile();
        amountOfStages = lines.Length;
    }

    /// <summary>
    /// Builds a stage from a line handed in by the caller instead of the file. Unlike loadLevel it
    /// lifts helmets out of their pieces, turns on the tray tutorial for levelIndex 0 and shuffles
    /// the tray for any higher index, and it looks up the tray, snacks and helmet parent again
    /// before placing anything.
    /// </summary>
    public void loadStageFromString(string input, int levelIndex)
    {
        clearStage();
        boosterParent = transform.Find("PlaceableTray");
        snackParent = transform.Find("Snacks");
        if (!isGeneration) { helmetParent = GameObject.Find("HelmetParent").transform; }
        if (boosterParent == null || snackParent == null)
            return;

        string[] coords = input.Split(","[0]);
        float[] param = new float[coords.Length];
        for (int i = 0; i < coords.Length; i++)
        {
            // Lines are written and read with '.' decimals whatever the machine's culture.
            param[i] = float.Parse(coords[i], CultureInfo.InvariantCulture);
        }
        Transform spawn = GetComponent<StageInstance>().spawn;
        Transform goal = GetComponent<StageInstance>().goal;

        spawn.localPosition = Vector3.right * float.Parse(coords[0], CultureInfo.InvariantCulture) + Vector3.up * float.Parse(coords[1], CultureInfo.InvariantCulture);
        spawn.localEulerAngles = Vector3.forward * float.Parse(coords[2], CultureInfo.InvariantCulture);

        goal.localPosition = Vector3.right * float.Parse(coords[3], CultureInfo.InvariantCulture) + Vector3.up * float.Parse(coords[4], CultureInfo.InvariantCulture);
        goal.localEulerAngles = Vector3.forward * float.Parse(coords[5], CultureInfo.InvariantCulture);

        // Each piece takes six numbers, so a record starts at every sixth index: in
        // "0,0,0,5,0,90,6,1,2,0,1,1" the one piece is type 6 at (1, 2), angle 0, scale 1 by 1,
        // placed under the tray.
        for (int i = 6; i < coords.Length; i += 6)
        {
            int typeIndex = Mathf.RoundToInt(param[i]);
            Transform parent = transform;
            if (typeIndex == 5)
                parent = snackParent;

            if (typeIndex == 6 || typeIndex == 11 || typeIndex == 13)
                parent = boosterParent;

            GameObject newObject = Instantiate(prefabs[typeIndex], parent);
            // Local z is set to 1 here, and the saved lines carry no z scale, so that is fixed at
            // 1; enforceIntegrity at the end sets world z to 0.
            newObject.transform.localPosition = Vector3.right * param[i + 1] + Vector3.up * param[i + 2] + Vector3.forward;
            newObject.transform.eulerAngles = Vector3.forward * param[i + 3];
            newObject.transform.localScale = Vector3.right * param[i + 4] + Vector3.up * param[i + 5] + Vector3.forward;

            // Types 1 and 3 carry the helmet as their first child; it moves under helmetParent
            // keeping its world position, and its circle collider is switched on. Type 3 does this
            // only outside generation.
            if(typeIndex == 1 || (typeIndex == 3 && !isGeneration)) //helmet
            {
                Transform hel = newObject.transform.GetChild(0);
                hel.SetParent(helmetParent, true);
                hel.GetComponent<CircleCollider2D>().enabled = true;
            }
        }

        // The first level shows the tray tutorial and keeps its saved layout; later levels get
        // their tray pieces shuffled below.
        if(levelIndex == 0)
        {
            PlaceableTray placeable = transform.Find("PlaceableTray").GetComponent<PlaceableTray>();
            placeable.enableTutorial = true;
        }
        //Randomize
        if (levelIndex > 0)
        {
            Transform trayInstance = transform.Find("PlaceableTray");
            for (int i = 0; i < trayInstance.childCount; i++)
            {
                Transform piece = trayInstance.GetChild(i);

                // Each piece gets a random spot, then up to 10 more while it lands too near
                // something; after the tenth retry the last spot stays even if it overlaps.
                placeToNewPos(piece);
                int circularProtection = 10;
                while (circularProtection > 0)
                {
                    // With radius 1.5 a spot overlaps within 1.34 of another tray piece, within
                    // 1.275 of a loose piece, or within 1.785 of spawn or goal.
                    if (singularOverLapCheck(piece.transform.position, 1.5f))
                    {
                        placeToNewPos(piece);
                        circularProtection--;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        // The references are found again and enforceIntegrity runs last, so the fixed slots and
        // flat z hold for the pieces this load added.
        this.spawn = transform.Find("SpawnAnimated").gameObject;
        this.goal = transform.Find("Goal").gameObject;
        levelSides = this.transform.Find("LevelSides");
        boosterParent = transform.Find("PlaceableTray");
        snackParent = transform.Find("Snacks");
        enforceIntegrity();
    }

    /// <summary>
    /// Rebuilds the stage from line stageTarget of the stage file; with shuffle on, tray pieces get
    /// random spots as in loadStageFromString. Helmets stay inside their pieces here and no
    /// tutorial is set.
    /// </summary>
    public void loadLevel(bool shuffle = false)
    {
        string[] lines = readFile();
        amountOfStages = lines.Length;

        // A bad target only logs; the stage is not cleared, since clearStage comes after this
        // check.
        if (stageTarget < 0 || stageTarget >= lines.Length)
        {
            Debug.Log("Level target invalid");
            return;
        }

        clearStage();

        string[] coords = lines[stageTarget].Split(","[0]);
        float[] param = new float[coords.Length];
        for (int i = 0; i < coords.Length; i++)
        {
            param[i] = float.Parse(coords[i], CultureInfo.InvariantCulture);
        }
        Transform spawn = GetComponent<StageInstance>().spawn;
        Transform goal = GetComponent<StageInstance>().goal;

        spawn.localPosition = Vector3.right * float.Parse(coords[0], CultureInfo.InvariantCulture) + Vector3.up * float.Parse(coords[1], CultureInfo.InvariantCulture);
        spawn.localEulerAngles = Vector3.forward * float.Parse(coords[2], CultureInfo.InvariantCulture);

        goal.localPosition = Vector3.right * float.Parse(coords[3], CultureInfo.InvariantCulture) + Vector3.up * float.Parse(coords[4], CultureInfo.InvariantCulture);
        goal.localEulerAngles = Vector3.forward * float.Parse(coords[5], CultureInfo.InvariantCulture);

        for (int i = 6; i < coords.Length; i += 6)
        {
            int typeIndex = Mathf.RoundToInt(param[i]);
            Transform parent = transform;
            if (typeIndex == 5)
                parent = snackParent;

            if (typeIndex == 6 || typeIndex == 11 || typeIndex == 13)
                parent = boosterParent;

            GameObject newObject = Instantiate(prefabs[typeIndex], parent);
            newObject.transform.localPosition = Vector3.right * param[i + 1] + Vector3.up * param[i + 2] + Vector3.forward;
            newObject.transform.eulerAngles = Vector3.forward * param[i + 3];
            newObject.transform.localScale = Vector3.right * param[i + 4] + Vector3.up * param[i + 5] + Vector3.forward;
        }
        if (shuffle)
        {
            Transform trayInstance = transform.Find("PlaceableTray");
            for (int i = 0; i < trayInstance.childCount; i++)
            {
                Transform piece = trayInstance.GetChild(i);

                placeToNewPos(piece);
                int circularProtection = 10;
                while (circularProtection > 0)
                {
                    if (singularOverLapCheck(piece.transform.position, 1.5f))
                    {
                        placeToNewPos(piece);
                        circularProtection--;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        enforceIntegrity();
    }

    /// <summary>
    /// Picks a local spot by align. Align 0 is random inside the area: with the default sizes x
    /// runs from -7.525 to 7.525 and y from -5.59 to 3.07. Aligns 1 to 4 fix y high, x right, y low
    /// or x left and randomize the other coordinate; any other value gives the origin. Only align 0
    /// is used in this class.
    /// </summary>
    Vector3 getPossiblePosition(int align)
    {
        if (align == 0)
            return Vector3.right * Random.Range(-width / 2, width / 2) + Vector3.up * (Random.Range(-height / 2 - offsetY, height / 2 - offsetY));
        else if (align == 1)
            return Vector3.up * (height / 2 + offsetY) + Vector3.right * Random.Range(-width / 2, width / 2);
        else if (align == 2)
            return Vector3.right * (width / 2) + Vector3.down * (Random.Range(-height / 2 - offsetY, height / 2 - offsetY));
        else if (align == 3)
            return Vector3.down * (height / 2 - offsetY) + Vector3.right * Random.Range(-width / 2, width / 2);
        else if (align == 4)
            return Vector3.left * (width / 2) + Vector3.down * (Random.Range(-height / 2 - offsetY, height / 2 - offsetY));

        return Vector3.zero;
    }

    /// <summary>
    /// Reports whether invaderPos is too near something, scaled by radius: a tray piece within
    /// 0.8925 times radius, or another direct child of the stage within 0.85 times radius. Side
    /// walls, the snacks holder and its snacks are not checked, and anything exactly at invaderPos
    /// counts as the piece itself and is skipped.
    /// </summary>
    bool singularOverLapCheck(Vector3 invaderPos, float radius = 1)
    {
        Transform snacks = transform.Find("Snacks");
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform instance = transform.GetChild(i);
            if (instance.name == "PlaceableTray")
            {
                for (int j = 0; j < instance.childCount; j++)
                {
                    float dist = Vector3.Distance(instance.GetChild(j).position, invaderPos);
                    if (dist < 0.8925f * radius && dist > 0)
                    {
                        return true;
                    }
                }

                continue;
            }
            if (instance.name != "LevelSides" && instance.name != "PlaceableTray" && instance.transform.position != invaderPos && instance != snacks)
            {
                if (Vector3.Distance(invaderPos, instance.position) < 0.85f * radius)
                {
                    return true;
                }
                else if (instance.name == "Goal" || instance.name == "SpawnAnimated")
                {
                    // Reached only when the 0.85 test failed, so spawn and goal in effect use the
                    // wider 1.19 bound.
                    if (Vector3.Distance(invaderPos, instance.position) < 1.19f * radius)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Sets local position, so the spot is relative to the piece's parent, the tray when shuffling,
    /// and local z becomes 0.
    /// </summary>
    void placeToNewPos(Transform what)
    {
        what.transform.localPosition = getPossiblePosition(0);
    }

    /// <summary>
    /// Gathers the targets first and destroys them after, because destroying inside the index loops
    /// would shift the child indices. Slots 0 to 4 are kept. A fresh stage whose tray and snacks
    /// are not looked up yet has nothing to clear.
    /// </summary>
    public void clearStage()
    {
        if (transform.childCount <= 5 && snackParent == null)
            return;
        List<Transform> instances = new List<Transform>();
        for (int i = 5; i < transform.childCount; i++)
        {
            instances.Add(transform.GetChild(i));
        }
        for (int i = 0; i < snackParent.childCount; i++)
        {
            instances.Add(snackParent.GetChild(i));
        }
        for (int i = 0; i < boosterParent.childCount; i++)
        {
            instances.Add(boosterParent.GetChild(i));
        }
        foreach (Transform instance in instances)
        {
            // DestroyImmediate also works in edit mode, where this component runs too, and the
            // objects are gone before new pieces are added and counted.
            DestroyImmediate(instance.gameObject);
        }
    }

    /// <summary>
    /// Builds the line for the current stage. Before writing, a tray or snacks holder that has
    /// moved is put back at its local origin while its children keep their world places, so the
    /// holder's offset ends up in the pieces' own saved local positions.
    /// </summary>
    public string getStageAsString()
    {
        string line = string.Empty;
        enforceIntegrity();
        Transform spawn = GetComponent<StageInstance>().spawn;
        Transform goal = GetComponent<StageInstance>().goal;
        if(boosterParent.localPosition != Vector3.zero)
        {
            List<Transform> transfers = new List<Transform>(); ;
            for(int i = 0; i < boosterParent.childCount; i ++)
            {
                transfers.Add(boosterParent.GetChild(i));
            }
            for (int i = 0; i < transfers.Count; i++)
            {
                // Unparented with world position kept, then reparented the same way: a tray at (2,
                // 0) holding a piece at local (1, 1) ends at the origin with the piece at local
                // (3, 1).
                transfers[i].SetParent(null, true);
            }
            boosterParent.localPosition = Vector3.zero;
            for (int i = 0; i < transfers.Count; i++)
            {
                transfers[i].SetParent(boosterParent, true);
            }
        }
        if(snackParent.localPosition != Vector3.zero)
        {
            List<Transform> transfers = new List<Transform>();
            for (int i = 0; i < snackParent.childCount; i++)
            {
                transfers.Add(snackParent.GetChild(i));
            }
            for (int i = 0; i < transfers.Count; i++)
            {
                transfers[i].SetParent(null, true);
            }
            snackParent.localPosition = Vector3.zero;
            for (int i = 0; i < transfers.Count; i++)
            {
                transfers[i].SetParent(snackParent, true);
            }
        }

        line += spawn.localPosition.x.ToString(CultureInfo.InvariantCulture) + "," + spawn.localPosition.y.ToString(CultureInfo.InvariantCulture) + "," + spawn.localEulerAngles.z.ToString(CultureInfo.InvariantCulture) + "," + goal.localPosition.x.ToString(CultureInfo.InvariantCulture) + "," + goal.localPosition.y.ToString(CultureInfo.InvariantCulture) + "," + goal.localEulerAngles.z.ToString(CultureInfo.InvariantCulture) + ",";
        
        // Starts after the five slots enforceIntegrity fixes, so spawn, goal, walls and holders
        // are not written as pieces.
        for (int i = 5; i < this.transform.childCount; i++)
        {
            GameObject instance = transform.GetChild(i).gameObject;
            // Pieces whose prefab is not recognized (-1) are left out of the line, here and in the
            // tray and snacks.
            if (getObjectType(instance) >= 0)
            {
                line += getObjectType(instance) + "," + instance.transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + "," + instance.transform.localPosition.y.ToString(CultureInfo.InvariantCulture) + "," + instance.transform.localEulerAngles.z.ToString(CultureInfo.InvariantCulture) + "," + instance.transform.localScale.x.ToString(CultureInfo.InvariantCulture) + "," + instance.transform.localScale.y.ToString(CultureInfo.InvariantCulture);
                line += ",";
            }
        }
        // Tray pieces are written after the loose ones and snacks last; loading puts each back
        // under its holder by type, not by this order.
        for (int i = 0; i < boosterParent.childCount; i++)
        {
            GameObject instance = boosterParent.GetChild(i).gameObject;
            if (getObjectType(instance) < 0)
                continue;
            line += getObjectType(instance) + "," + instance.transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + "," + instance.transform.localPosition.y.ToString(CultureInfo.InvariantCulture) + "," + instance.transform.localEulerAngles.z.ToString(CultureInfo.InvariantCulture) + "," + instance.transform.localScale.x.ToString(CultureInfo.InvariantCulture) + "," + instance.transform.localScale.y.ToString(CultureInfo.InvariantCulture);
            line += ",";
        }
        for (int i = 0; i < snackParent.childCount; i++)
        {
            GameObject instance = snackParent.GetChild(i).gameObject;
            if (getObjectType(instance) < 0)
                continue;
            line += getObjectType(instance) + "," + instance.transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + "," + instance.transform.localPosition.y.ToString(CultureInfo.InvariantCulture) + "," + instance.transform.localEulerAngles.z.ToString(CultureInfo.InvariantCulture) + "," + instance.transform.localScale.x.ToString(CultureInfo.InvariantCulture) + "," + instance.transform.localScale.y.ToString(CultureInfo.InvariantCulture);
            line += ",";
        }
        //remove last comma
        line = line.Remove(line.Length - 1, 1);
        return line;
    }

    /// <summary>
    /// Rebuilds the whole file with line stageTarget replaced, each line followed by the platform
    /// newline.
    /// </summary>
    void saveStructureToTarget(string line)
    {
        string[] lines = readFile();
        if (stageTarget < 0 || stageTarget >= lines.Length)
        {
            Debug.Log("Save target not found");
            return;
        }
        lines[stageTarget] = line;
        string finalLines = string.Empty;
        for (int i = 0; i < lines.Length; i++)
        {
            finalLines = finalLines + lines[i] + System.Environment.NewLine;
        }

        File.WriteAllText(stageFile, finalLines);
    }

    static void writeLine(string input)
    {
        File.AppendAllText(StageSaveLoader.stageFile, input + System.Environment.NewLine);
    }

    string[] readFile()
    {
        // In the editor the disk file is read on every call, so lines just saved are seen at once.
        if(Application.isEditor)
            return File.ReadAllLines(StageSaveLoader.stageFile);
        // Outside the editor the bundled asset is split on '\n' only, so a '\r' from Windows line
        // endings stays at the end of each line; its last newline ends a line and starts none.
        return stageFileAsset.text.TrimEnd("\n"[0]).Split("\n"[0]);
    }

    /// <summary>
    /// Finds an instance's prefabs index by name. The name is cut at the first space and at the
    /// first '(', so "Rock(Clone)" and "Rock (1)" both match a prefab named "Rock", and the
    /// earliest matching prefab wins. A name with Placeable before the cut that matches no prefab
    /// counts as type 6; anything else logs its name and gives -1.
    /// </summary>
    public int getObjectType(GameObject target)
    {
        string[] s = target.name.Split(" ("[0]);
        string[] t = target.name.Split("(C"[0]);

        for (int i = 0; i < prefabs.Length; i++)
        {
            if(t[0] == prefabs[i].name)
                return i;
            if (s[0] == prefabs[i].name)
                return i;
            if (target.name == prefabs[i].name)
                return i;
        }
        if(t[0] == "Placeable")
            return 6;
        if (s[0] == "Placeable")
            return 6;
        if (target.name == "Placeable")
            return 6;

        Debug.Log(target.name);

        return -1;
    }
}
