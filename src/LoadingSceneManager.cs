/*
 * Gives a static way to destroy the loading scene's manager object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingSceneManager : Singleton<LoadingSceneManager>
{
    public static void UnloadLoadingScene()
    {
        Destroy(instance.gameObject);
    }
}
