/*
 * Checks two game-wide behaviours by running Session scripts: the camera's orthographic size
 * chosen from the screen's shape, and the Loading object that must stay single, survive scene
 * changes and let a held scene load finish.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EngineTests
{
    [Fact]
    public void CameraFitsTallScreensOnly()
    {
        Session.Play("screen:1080x2340");
        Assert.Equal(Scenes.TallCameraSize, Camera.allCameras[0].orthographicSize);

        Session.Play("screen:1000x2100");
        Assert.Equal(Scenes.CameraSize, Camera.allCameras[0].orthographicSize);

        // With no screen step the stub Screen's 1080x1920 applies; the three cases give
        // height-to-width ratios of about 2.17, 2.1 and 1.78, and only the first gets the tall
        // size.
        Session.Play();
        Assert.Equal(Scenes.CameraSize, Camera.allCameras[0].orthographicSize);
    }

    [Fact]
    public void LoadingIsOnePersistentTransparentObjectThatLetsAHeldLoadGoOn()
    {
        Session.Play("levels");
        Loading loading = Loading.Instance;
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
        Assert.Equal(0, loading.GetComponent<CanvasGroup>().alpha);

        // A second Loading object must not replace the existing Instance.
        new GameObject("Loading").AddComponent<CanvasGroup>().gameObject.AddComponent<Loading>();
        AsyncOperation held = SceneManager.LoadSceneAsync("MainMenu2");
        // With activation held, a frame of loading leaves the old scene active until ShowLoading
        // takes the operation.
        held.allowSceneActivation = false;
        Engine.Run(1);
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
        Assert.Same(loading, Loading.Instance);

        Loading.Instance.ShowLoading(held);
        Engine.Frame();
        Assert.Equal("MainMenu2", SceneManager.GetActiveScene().name);
        Assert.True(loading);
        Assert.True(held.isDone);
    }
}
