/*
 * Shows the player's progress as a collected-over-possible count summed from saved per-level
 * values. It also loads a level chosen by a button click, ignoring any clicks after the first.
 */
using UnityEngine;

public class LevelChooser : MonoBehaviour
{
    public GameObject ratChooser;
    SceneControl sc;
    MetaControl mc;
    public UnityEngine.UI.Text progressText;
    public int levelToBeLoaded;
    bool loading;
    // Start is called before the first frame update
    void Start()
    {
        sc = GameObject.Find("GlobalControl").GetComponent<SceneControl>();
        mc = GameObject.Find("MetaCanvas").GetComponent<MetaControl>();
        setProgressText();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void setProgressText()
    {
        int L = mc.levelAmount;
        int cur = 0;
        // Each level can add at most 3. With 10 levels, the maximum is 30.
        int max = L * 3;
        for (int i = 0; i < L; i++)
        {
            cur += PlayerPrefs.GetInt("sgl" + i);
        }

        progressText.text = cur + "/" + max;
    }

    public void setLevel()
    {
        // The flag is only set here, so any further clicks on this chooser are ignored.
        if (loading) return;
        loading = true;

        GameObject data = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        // The level number is read from the clicked object's Text. int.Parse throws if that text
        // is not an integer.
        levelToBeLoaded = int.Parse(data.GetComponent<UnityEngine.UI.Text>().text);
        mc.playButtonSound();
        loadLevel();
    }

    public void loadLevel()
    {
        // The chosen level is passed through PlayerPrefs before the scene switch.
        PlayerPrefs.SetInt("ltbl", levelToBeLoaded);
        sc.loadSceneWithLoadingScreen("LevelBase");
    }
}
