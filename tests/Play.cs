using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is one per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene with a save folder of its own, and plays mouse input aimed at world
/// points through the main camera.
/// </summary>
public class Play : IDisposable
{
    protected readonly string saveFolder = Directory.CreateTempSubdirectory().FullName;
    protected Scene scene;

    public Play()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveFolder);
        UnityEngine.Random.InitState(7);
        scene = Scene.build();
        scene.wait(Scene.frameLength);
    }

    public void Dispose() => Directory.Delete(saveFolder, true);

    protected Vector2 player => scene.player.transform.position;

    protected void aim(float x, float y)
    {
        Camera camera = Camera.main;
        float unit = Screen.height / (2 * camera.orthographicSize);
        scene.press(Screen.width / 2f + (x - camera.transform.position.x) * unit, Screen.height / 2f + (y - camera.transform.position.y) * unit);
    }

    protected void dash(float x, float y)
    {
        aim(x, y);
        scene.release();
        scene.wait(1.5f);
    }

    // The far end of the arrow: where the dash would end.
    protected Vector2 arrowEnd()
    {
        GameObject arrow = ArrowController.instance.currArrow;
        float angle = arrow.transform.eulerAngles.z * Mathf.Deg2Rad;
        return (Vector2)arrow.transform.position + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * arrow.GetComponent<SpriteRenderer>().size.x;
    }

    protected static void near(Vector2 expected, Vector2 actual)
    {
        Assert.True((expected - actual).magnitude < 0.01f, $"expected {expected}, got {actual}");
    }
}
