/*
 * Saves and loads levels as lines of text, one level per line, with each line holding stage
 * strings separated by spaces. A level is built by instantiating stagePrefab once per part and
 * handing that part to StageSaveLoader; a level is saved by joining the strings of the child
 * stages. readFile returns the level lines followed by lines built from pairs of lines in the
 * stages file. In the editor both come from disk paths, elsewhere from the assigned TextAssets,
 * and levelTarget indexes into that combined list.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[ExecuteInEditMode]
public class LevelSaveLoader : MonoBehaviour {

    /// <summary>
    /// Disk paths used in the editor; saveLevel and replaceLevel write only to the level file,
    /// never to the stages file.
    /// </summary>
    public static string levelFilePath = "Assets/Resources/LevelDataProduction.txt";
    public static string stageFilePath = "Assets/Resources/stagesData.txt";
    public TextAsset levelFileProduction;
    public TextAsset stageFile;

    public bool isGeneration;
    public bool testMode;
    public GameObject stagePrefab;
    public int levelTarget;
    public int amountOfLevels;

    public Transform helmetParent;

    private void Start() {
        // On device or in test mode, the level index comes from the stored key ltbl (0 when it is
        // unset), and the level is built at once.
        if (Application.isMobilePlatform || testMode) {
            levelTarget = PlayerPrefs.GetInt("ltbl");
            loadLevel();
        }
    }

    private void Update() {

    }

    public void clearLevel() {
        // Children are collected first and destroyed afterwards, because DestroyImmediate inside
        // an index loop would shift the child indices and skip objects.
        List<GameObject> queue = new List<GameObject>();
        for (int i = 0; i < transform.childCount; i++) {
            queue.Add(transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < helmetParent.childCount; i++) {
            queue.Add(helmetParent.GetChild(i).gameObject);
        }
        foreach (GameObject g in queue) {
            DestroyImmediate(g);
        }
    }

    public void saveLevel() {
        // Appends the current level as a new last line, then recounts amountOfLevels from the
        // combined list, which also includes the stage pairs.
        string levelAsString = getLevelAsString();
        writeLine(levelAsString);
        string[] lines = readFile();
        amountOfLevels = lines.Length;
    }

    public void loadNext() {
        string[] lines = readFile();
        amountOfLevels = lines.Length;
        levelTarget++;
        // Wraps around: with 12 combined lines, index 11 moves to 0, and in loadPrev index 0 moves
        // to 11.
        if (levelTarget >= amountOfLevels) {
            levelTarget = 0;
        }
        clearLevel();
        loadLevel();
    }

    public void loadPrev() {
        string[] lines = readFile();
        amountOfLevels = lines.Length;
        levelTarget--;
        if (levelTarget < 0) {
            levelTarget = amountOfLevels - 1;
        }
        clearLevel();
        loadLevel();
    }

    public void replaceLevel() {
        string levelAsString = getLevelAsString();
        saveStructureToTarget(levelAsString);
        string[] lines = readFile();
        amountOfLevels = lines.Length;
    }

    private string getLevelAsString() {
        string final = string.Empty;
        for (int i = 0; i < transform.childCount; i++) {
            StageSaveLoader child = transform.GetChild(i).GetComponent<StageSaveLoader>();
            // Only the last stage gets no trailing space, so splitting on spaces gives the parts
            // back; three stages give "a b c".
            if (i < transform.childCount - 1) {
                final += child.getStageAsString() + " ";
            }
            else {
                final += child.getStageAsString() + string.Empty;
            }
        }
        return final;
    }

    public void loadLevel() {
        clearLevel();
        string[] lines = readFile();
        amountOfLevels = lines.Length - 1;
        // lines[levelTarget] throws if levelTarget lies outside the combined list.
        string[] parts = lines[levelTarget].Split(" "[0]);
        for (int i = 0; i < parts.Length; i++) {
            GameObject g = Instantiate(stagePrefab, transform);
            // Stages are laid out 22 units apart along x in file order, so the third part sits at
            // x 44.
            g.transform.localPosition = Vector3.right * i * 22;
            g.GetComponent<StageSaveLoader>().isGeneration = isGeneration;
            g.GetComponent<StageSaveLoader>().loadStageFromString(parts[i], levelTarget);
        }
    }

    private void moveStructureToTarget(string line) {

    }

    private List<int> getBoosterCounts() {
        string[] lines = readFile();
        amountOfLevels = lines.Length;
        List<int> counts = new List<int>();
        return counts;
    }

    private void saveStructureToTarget(string line) {
        // Reads only the level file, not the combined list, so a levelTarget that points at a
        // stage pair line counts as out of range and nothing is written.
        string[] lines = readMainFile();
        if (levelTarget < 0 || levelTarget >= lines.Length) {
            Debug.Log("Save target not found");
            return;
        }
        lines[levelTarget] = line;
        string final = string.Empty;
        for (int i = 0; i < lines.Length; i++) {
            // Every line, the last one included, ends with a newline, matching what writeLine
            // appends.
            final += lines[i] + System.Environment.NewLine;
        }
        File.WriteAllText(levelFilePath, final);
    }

    private static void writeLine(string input) {
        File.AppendAllText(levelFilePath, input + System.Environment.NewLine);
    }

    private string[] readStageFile() {
        if (Application.isEditor) {
            return File.ReadAllLines((stageFilePath));
        }
        else {
            return stageFile.text.Split("\n"[0]);
        }
    }

    private string[] readMainFile() {
        return File.ReadAllLines(levelFilePath);
    }

    private string[] readFile() {
        if (Application.isEditor) {
            string[] linesLevel = File.ReadAllLines((levelFilePath));
            string[] linesStages = File.ReadAllLines((stageFilePath));
            // The size is the level count plus half the stage line count rounded down, so an
            // unpaired last stage line is dropped.
            string[] allLines = new string[linesLevel.Length + Mathf.FloorToInt(linesStages.Length / 2f)];
            for (int i = 0; i < linesLevel.Length; i++) {
                allLines[i] = linesLevel[i];
            }
            // Builds pair lines (0,1), (2,3), ... as on device. With 6 stage lines this fills slots 10
            // to 12.
            for (int i = 0; i < linesStages.Length - 1; i += 2) {
                allLines[linesLevel.Length + Mathf.FloorToInt(i / 2f)] = linesStages[i] + " " + linesStages[i + 1];
            }
            return allLines;
        }
        else {
            // On device the TextAssets are split on '\n' only, so any '\r' stays at the end of
            // each line, whereas File.ReadAllLines in the editor removes it.
            string[] linesLevel = levelFileProduction.text.Split("\n"[0]);
            string[] linesStages = stageFile.text.Split("\n"[0]);
            string[] allLines = new string[linesLevel.Length + Mathf.FloorToInt(linesStages.Length / 2f)];
            for (int i = 0; i < linesLevel.Length; i++) {
                allLines[i] = linesLevel[i];
            }
            for (int i = 0; i < linesStages.Length - 1; i += 2) {
                allLines[linesLevel.Length + Mathf.FloorToInt(i / 2f)] = linesStages[i] + " " + linesStages[i + 1];
            }
            return allLines;
        }
    }

}
