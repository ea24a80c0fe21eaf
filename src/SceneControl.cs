using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene changes, on "GlobalControl" (kept across scenes). A change behind the loading screen
/// (LoadingSceneManager) shows the screen for a frame, loads the scene the next frame and takes the
/// screen away the frame after. Moving between the menu and a level cross-fades the music.
/// </summary>
public class SceneControl : MonoBehaviour
{
	public string currentScene;

	// The scene waiting behind the loading screen, null when none.
	string sceneBehindLoading;
	bool unloadLoadingScreen;
	// Set by loadLevelSelect for the next "Meta" load, then until it has loaded.
	bool levelsWanted;
	bool levelsPending;
	Logobounce splash;
	bool splashDone;
	SoundControl soundControl;

	void Awake()
	{
		currentScene = SceneManager.GetActiveScene().name;
		SceneManager.sceneLoaded += sceneLoaded;
	}

	void Start()
	{
		// A splash in the first scene plays to its end and then opens the menu.
		splash = (Logobounce)FindObjectOfType(typeof(Logobounce));
	}

	void Update()
	{
		// Application.LoadLevel (StageCtrl, ResetButton) changes the scene without passing here.
		currentScene = SceneManager.GetActiveScene().name;

		if (unloadLoadingScreen)
		{
			unloadLoadingScreen = false;
			if (LoadingSceneManager.instance != null)
			{
				LoadingSceneManager.UnloadLoadingScene();
			}
		}
		if (sceneBehindLoading != null)
		{
			string name = sceneBehindLoading;
			sceneBehindLoading = null;
			loadScene(name);
			unloadLoadingScreen = true;
		}

		// The splash's rat logo fades out from 5.5 s to 6 s after load (Logobounce); then the menu.
		if (splash != null && !splashDone && splash.isActiveAndEnabled && splash.ratFadedOut && Time.timeSinceLevelLoad > 6f)
		{
			splashDone = true;
			loadSceneWithLoadingScreen("Meta");
		}
	}

	public void loadScene(string name)
	{
		fadeMusic(name);
		SceneManager.LoadScene(name);
		currentScene = name;
		if (levelsWanted && name == "Meta")
		{
			levelsWanted = false;
			levelsPending = true;
		}
	}

	/// <summary>
	/// Puts up the loading screen now and loads the scene on the next frame. A second call while
	/// one is waiting is ignored.
	/// </summary>
	public void loadSceneWithLoadingScreen(string name)
	{
		if (sceneBehindLoading != null)
		{
			return;
		}
		if (LoadingSceneManager.instance == null)
		{
			GameObject screen = new GameObject();
			screen.name = "LoadingScreen";
			screen.AddComponent<LoadingSceneManager>();
		}
		// Kept through the load, then removed with UnloadLoadingScene.
		DontDestroyOnLoad(LoadingSceneManager.instance.gameObject);
		sceneBehindLoading = name;
	}

	public void loadMeta()
	{
		loadSceneWithLoadingScreen("Meta");
	}

	public void reloadCurrent()
	{
		loadScene(SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// The menu, opened on its level map (MetaControl.openInLevels).
	/// </summary>
	public void loadLevelSelect()
	{
		levelsWanted = true;
		loadMeta();
	}

	/// <summary>
	/// Clears all saved progress (MetaControl's cheat). Every key then reads 0 or empty, which the
	/// scripts take for a first start; only the rat holes and factory slots are set to -1, the
	/// value they use for "empty" (0 would be a brew of type 0).
	/// </summary>
	public static void resetEverything()
	{
		PlayerPrefs.DeleteAll();
		for (int i = 0; i < 5; i++)
		{
			PlayerPrefs.SetInt("rhbt" + i, -1);
		}
		for (int i = 0; i < 4; i++)
		{
			PlayerPrefs.SetInt("fct" + i, -1);
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// SceneManager.sceneLoaded: the new scene's objects are there but none has had its Start yet.
	/// </summary>
	void sceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (levelsPending)
		{
			openInLevels();
		}
	}

	/// <summary>
	/// MetaControl reads openInLevels in its Start, so this must find it before that; its instant
	/// move puts the menu on the level map, screen tracker (ScreenDrag) and all.
	/// </summary>
	void openInLevels()
	{
		MetaControl mc = (MetaControl)FindObjectOfType(typeof(MetaControl));
		if (mc == null)
		{
			return;
		}
		levelsPending = false;
		mc.openInLevels = true;
		if (mc.sd != null)
		{
			mc.instant = true;
			mc.move(4);
			mc.instant = false;
		}
	}

	/// <summary>
	/// Menu music fades in when coming to "Meta" from elsewhere, the level theme when coming to
	/// "LevelBase" from elsewhere (SoundControl).
	/// </summary>
	void fadeMusic(string name)
	{
		if (soundControl == null)
		{
			Transform t = transform.Find("SoundControl");
			if (t != null)
			{
				soundControl = t.GetComponent<SoundControl>();
			}
		}
		if (soundControl == null || soundControl.menuMusic == null || soundControl.mainTheme == null)
		{
			return;
		}
		string from = SceneManager.GetActiveScene().name;
		if (name == "Meta" && from != "Meta")
		{
			soundControl.startToMenuFade();
		}
		else if (name == "LevelBase" && from != "LevelBase")
		{
			soundControl.startToLevelFade();
		}
	}
}
