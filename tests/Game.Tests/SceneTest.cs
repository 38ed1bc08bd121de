using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Base of the tests: a fresh stand-in world with its own save folder, the example's scenes registered.
/// A test fails if a script threw inside the frame loop.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "warnet-test-" + Guid.NewGuid().ToString("N"));

    protected SceneTest()
    {
        PlayerLoop.Reset();
        Debug.quiet = true;
        Directory.CreateDirectory(SaveFolder);
        Application.persistentDataPath = SaveFolder;
        UnityEngine.Random.InitState(1);
        Scenes.Register();
    }

    /// <summary>Loads the game scene and lets its Start run.</summary>
    protected static GameManager LoadWarnet()
    {
        SceneManager.LoadScene(Scenes.WarnetScene);
        PlayerLoop.RunFor(0.1f);
        return GameManager.Instance;
    }

    /// <summary>Runs frames until the condition holds, at most the given seconds; returns whether it held.</summary>
    protected static bool RunUntil(Func<bool> condition, float seconds, float step = 0.02f)
    {
        for (float t = 0; t < seconds; t += step)
        {
            if (condition())
            {
                return true;
            }
            PlayerLoop.Tick(step);
        }
        return condition();
    }

    public void Dispose()
    {
        Exception thrown = Debug.lastException;
        PlayerLoop.Reset();
        Directory.Delete(SaveFolder, true);
        Assert.Null(thrown);
    }
}
