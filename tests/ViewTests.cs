/*
 * Tests for view behaviour. Each test builds a small level or object, steps the engine, and checks
 * the result. The tests cover note playback order and wrap-around, camera size after an aspect
 * change, the camera settling on a room centre, and UI bobbing.
 */
using UnityEngine;
using Xunit;

public class ViewTests
{
    [Fact]
    public void NotesPlayInSongOrderAndWrap()
    {
        Scene s = Play.Level("###", "#@#", "###");
        for (int i = 0; i < 4; i++)
            s.playSong.Raise();
        // After sol, the fourth raise wraps back to do.
        Assert.Equal(new[] { "do", "mi", "sol", "do" }, AudioSource.played);
        Engine.Reset();
        // Once Engine.Reset has run, the same raise must record no notes.
        s.playSong.Raise();
        Assert.Empty(AudioSource.played);
    }

    [Fact]
    public void CameraScalerFitsWidthWhenNarrowerElseHeight()
    {
        Scene s = Play.Level("###", "#@#", "###");
        Camera camera = s.cameraTransform.GetComponent<Camera>();
        Assert.Equal(4.5f, camera.orthographicSize);
        // The default aspect gives size 4.5; an aspect of 1 must give 8 after one frame.
        camera.aspect = 1;
        Engine.Frame(Scene.FRAME);
        Assert.Equal(8, camera.orthographicSize);
    }

    [Fact]
    public void CameraWorldTestSettlesOnRoomCentreOnPixelGrid()
    {
        Scene s = Play.Level("###", "#@#", "###");
        s.screenX.value = 1;
        GameObject cameraObject = new GameObject("camera");
        // Fields are assigned while the object is inactive, so they are set before the component
        // is enabled.
        cameraObject.SetActive(false);
        CameraWorldTest follow = cameraObject.AddComponent<CameraWorldTest>();
        follow.screenX = s.screenX;
        follow.screenY = s.screenY;
        follow.screenWidth = s.screenWidth;
        follow.screenHeight = s.screenHeight;
        cameraObject.SetActive(true);
        Play.Run(0.2f);
        Vector3 moving = cameraObject.transform.position;
        Assert.InRange(moving.x, 1, 23);
        // Mid-move, x times 16 must be a whole number, so the camera sits on a 1/16 grid.
        Assert.Equal(moving.x * 16, Mathf.Round(moving.x * 16));
        Play.Run(10);
        // Setting screenX to 1 moves the room centre to x 24.
        Assert.Equal(new Vector3(24, 4.5f, 0), cameraObject.transform.position);
    }

    [Fact]
    public void UIBobSwingsAroundRestAndReturnsWhenDisabled()
    {
        Engine.Reset();
        GameObject element = new GameObject("element");
        element.SetActive(false);
        RectTransform rect = element.AddComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(10, 0);
        UIBob bob = element.AddComponent<UIBob>();
        bob.xAmount = 2;
        bob.period = 1;
        element.SetActive(true);
        float min = 10, max = 10;
        for (int frame = 0; frame < 60; frame++)
        {
            Engine.Frame(Scene.FRAME);
            min = System.Math.Min(min, rect.anchoredPosition.x);
            max = System.Math.Max(max, rect.anchoredPosition.x);
        }
        // The swing must reach xAmount 2 either side of the rest x of 10.
        Assert.InRange(min, 7.99f, 8.01f);
        Assert.InRange(max, 11.99f, 12.01f);
        bob.enabled = false;
        // Disabling restores the rest position at once, with no extra frame.
        Assert.Equal(new Vector2(10, 0), rect.anchoredPosition);
    }
}
