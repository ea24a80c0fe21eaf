using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : World
{
    [Fact]
    public void GlobalControlSurvivesSceneChangesAndSceneObjectsGo()
    {
        SceneManager.sceneBuilder = name => new GameObject("SceneObject-" + name);
        SceneManager.LoadScene("Start");
        var gc = Boot.BuildGlobalControl();
        FrameLoop.Step();
        var sc = gc.GetComponent<SceneControl>();

        sc.loadScene("Meta");
        FrameLoop.Step();
        Assert.Equal("Meta", SceneManager.GetActiveScene().name);
        Assert.Equal("Meta", sc.currentScene);
        Assert.NotNull(GameObject.Find("SceneObject-Meta"));
        Assert.Null(GameObject.Find("SceneObject-Start"));
        Assert.True(gc);

        sc.loadSceneWithLoadingScreen("LevelBase");
        FrameLoop.Step();
        Assert.NotNull(Object.FindObjectOfType<LoadingSceneManager>());
        FrameLoop.Run(0.1f);
        Assert.Equal("LevelBase", sc.currentScene);
        Assert.Null(GameObject.Find("SceneObject-Meta"));
        Assert.Null(Object.FindObjectOfType<LoadingSceneManager>());
        Assert.Same(gc, GameObject.Find("GlobalControl"));
    }
}
