using System;
using System.IO;
using System.Linq;
using StarterAssets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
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

    protected static Transform Player => GameManager.Instance.playerFirstPersonController.transform;

    /// <summary>Puts the player's feet there facing yaw, then pitches the view with the mouse.</summary>
    protected static void Stand(GameManager gm, Vector3 feet, float yaw, float pitch = 0)
    {
        Transform body = gm.playerFirstPersonController.transform;
        body.position = feet;
        body.rotation = Quaternion.Euler(0, yaw, 0);
        var input = body.GetComponent<StarterAssetsInputs>();
        float now = gm.PlayerScript.transform.localRotation.eulerAngles.x;
        input.look = new Vector2(0, pitch - (now > 180 ? now - 360 : now));
        PlayerLoop.Tick(0.02f);
        input.look = Vector2.zero;
        PlayerLoop.Tick(0.02f);
    }

    /// <summary>The AudioManager's one-shot source (its first; the second plays the music).</summary>
    protected static AudioSource Sfx => Singleton<AudioManager>.Instance.GetComponentsInChildren<AudioSource>()[0];

    protected static AudioSource Music => Singleton<AudioManager>.Instance.GetComponentsInChildren<AudioSource>()[1];

    protected static int Progress(string quest) => Singleton<QuestManager>.Instance.GetQuestData(quest).CurrentProgress;

    /// <summary>Clicks the button of that name under root, as the player does.</summary>
    protected static void Click(Component root, string name) =>
        root.GetComponentsInChildren<Button>(true).First(b => b.name == name).OnPointerClick(new PointerEventData(null));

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
