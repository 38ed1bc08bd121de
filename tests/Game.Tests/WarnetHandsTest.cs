/*
 * Drives the Warnet scene through simulated key presses and frame steps to check what the player's
 * hands do. Each test loads the scene, stands the player at a spot, and presses keys: E picks up,
 * Mouse0 places, G throws, Mouse1 punches. It then reads back parents, layers, rigidbody flags,
 * sounds and game state. Pickup is given 0.4 s of frames to finish before the next input. The
 * punch test calls the hands' animation-event methods directly, because damage and readiness come
 * only through those events.
 */
using System.Linq;
using BuildSystem;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The player's hands: pick up, place, throw, punch and the interaction triggers (job 11).</summary>
public class WarnetHandsTest : SceneTest
{
    /// <summary>
    /// Instantiates the build-item prefab registered under the id at a world position with no
    /// rotation and no parent, so the object is not under WarnetItemParent until something
    /// reparents it.
    /// </summary>
    static GameObject Spawn(string id, Vector3 at) =>
        Object.Instantiate(SceneInstance<DataManager>.Instance.GetBuildItemPrefab(id).Prefab, at, Quaternion.identity);

    [Fact]
    public void HeldMonitorIsPlacedBackOnItsDeskByThePlacer()
    {
        GameManager gm = LoadWarnet();
        PlayerScript player = gm.PlayerScript;
        ComputerSetScript desk = gm.computers[0];
        // From this stance the monitor on the first desk is targeted, which the green crosshair
        // confirms before E is pressed.
        Stand(gm, new Vector3(-2, 0, 4.6f), 0, 28);
        Assert.Equal(Color.green, player.crosshair.color);
        Input.Press(KeyCode.E);
        PlayerLoop.RunFor(0.4f);
        // While held, the monitor sits in NonCollision so it cannot push the player. The hands
        // drop to handDownY. The desk falls to NotReady, but the computers list still counts one.
        // The single PlaceObjCollisionDetector is the placement ghost.
        GameObject monitor = player.GetComponentInChildren<MonitorScreenScript>().gameObject;
        Assert.Equal(LayerMask.NameToLayer("NonCollision"), monitor.layer);
        Assert.Equal(player.handDownY, player.handsAnim.transform.localPosition.y, 3);
        Assert.Equal(PCState.NotReady, desk.State);
        Assert.Single(gm.computers);
        Assert.Single(Object.FindObjectsOfType<PlaceObjCollisionDetector>());

        // A different look angle aims at a free spot. Mouse0 only places if the ghost there is not
        // colliding.
        Stand(gm, new Vector3(-2, 0, 4.6f), 0, 37);
        Assert.False(player.GetComponent<ObjectPlacer>().isGhostColliding);
        Input.Press(KeyCode.Mouse0);
        PlayerLoop.RunFor(0.1f);
        // Placing reverses every pickup change. The monitor returns under WarnetItemParent on the
        // Pickables layer with physics on, the desk goes to Standby, the computers list grows from
        // 1 to 2, and the ghost detector is removed.
        Assert.Same(gm.WarnetItemParent, monitor.transform.parent);
        Assert.Equal(LayerMask.NameToLayer("Pickables"), monitor.layer);
        Assert.False(monitor.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(PCState.Standby, desk.State);
        Assert.Equal(2, gm.computers.Count);
        Assert.Empty(Object.FindObjectsOfType<PlaceObjCollisionDetector>());
    }

    [Fact]
    public void WallPosterStaysHungAndTheSpecialOneTakesItsPlacedTexture()
    {
        GameManager gm = LoadWarnet();
        // Running the trigger directly spawns the special poster under WarnetItemParent as its
        // only PosterController.
        Object.FindObjectOfType<OnTriggerEventWindah>().Execute();
        PosterController poster = gm.WarnetItemParent.GetComponentsInChildren<PosterController>().Single();
        Assert.Equal("poster-windah-1", poster.PosterID);
        poster.transform.position = new Vector3(0, 1.6f, 2.5f);
        // One tick lets physics register the moved poster before E looks for it.
        PlayerLoop.Tick(0.02f);
        Input.Press(KeyCode.E);
        PlayerLoop.RunFor(0.4f);

        Stand(gm, new Vector3(-5.2f, 0, 5), 270);
        Input.Press(KeyCode.Mouse0);
        PlayerLoop.RunFor(0.1f);
        Assert.Same(gm.WarnetItemParent, poster.transform.parent);
        // The wall snaps the poster to x = -6.2 and leaves it kinematic, so it hangs instead of
        // falling. Placing the special poster switches its id from -1 to -2, clears IsSpecial and
        // plays "drama".
        Assert.Equal(-6.2f, poster.transform.position.x, 1);
        Assert.True(poster.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal("poster-windah-2", poster.PosterID);
        Assert.False(poster.IsSpecial);
        Assert.Equal("drama", Sfx.lastPlayed.name);
    }

    [Fact]
    public void ThrownBallFliesOffAndIsDestroyedAfterItsDelay()
    {
        GameManager gm = LoadWarnet();
        GameObject ball = Spawn("bola-basket", new Vector3(0, 1.6f, 2.5f));
        int destroyed = 0;
        ball.GetComponent<PickablesScript>().onThrowDestroy.AddListener(() => destroyed++);
        // One physics tick is needed before E can find the freshly spawned ball.
        PlayerLoop.Tick(0.02f);
        Input.Press(KeyCode.E);
        PlayerLoop.RunFor(0.4f);
        Input.Press(KeyCode.G);
        PlayerLoop.RunFor(0.1f);
        // A thrown item is unparented, moved to layer 0, and pushed along +z. The placement ghost
        // is cleared as well.
        Assert.Null(ball.transform.parent);
        Assert.Equal(0, ball.layer);
        Assert.True(ball.GetComponent<Rigidbody>().velocity.z > 0);
        Assert.Equal("throw", Sfx.lastPlayed.name);
        Assert.Empty(Object.FindObjectsOfType<PlaceObjCollisionDetector>());

        // The destroy delay falls between 2.9 and 3.1 s after the throw. At 0.1 + 2.8 s the ball
        // and its listener count are untouched. After 0.2 s more the ball is destroyed and
        // onThrowDestroy has fired exactly once.
        PlayerLoop.RunFor(2.8f);
        Assert.True(ball != null && destroyed == 0);
        PlayerLoop.RunFor(0.2f);
        Assert.True(ball == null && destroyed == 1);
    }

    [Fact]
    public void PreviewOfTheHeldItemDeliversNothingToTheCharacterItFaces()
    {
        GameManager gm = LoadWarnet();
        QuestManager.Instance.StartQuest(QuestManager.QUEST_EMAK_2_ID);
        Transform sandal = Object.FindObjectsOfType<EntityEnumFlag>().Single(f => f.EntityEnum == EntityEnum.Sendal).transform;
        // Picks up the sandal that the started quest asks for, then faces the mother while still
        // holding it.
        Stand(gm, sandal.position + new Vector3(0, -0.2f, 1.5f), 180, 43);
        Input.Press(KeyCode.E);
        PlayerLoop.RunFor(0.4f);
        Stand(gm, gm.emakScript.transform.position - new Vector3(0, 0, 2.6f), 0);
        PlayerLoop.RunFor(0.1f);
        // Only looking at her while holding the item must neither progress the quest nor hand the
        // sandal over.
        Assert.Equal(0, Progress(QuestManager.QUEST_EMAK_2_ID));
        Assert.Same(gm.PlayerScript.transform, sandal.parent);
    }

    [Fact]
    public void PunchLandsOnItsAnimationEventAndWaitsUntilReady()
    {
        GameManager gm = LoadWarnet();
        PlayerScript player = gm.PlayerScript;
        var hands = player.handsAnim.GetComponent<AnimEventScript>();
        Stand(gm, new Vector3(30, 0, -6), 0);
        // The red crosshair marks the punchable door in view.
        Assert.Equal(Color.red, player.crosshair.color);
        Input.Press(KeyCode.Mouse1);
        PlayerLoop.Tick(0.02f);
        // The press only sets the animator trigger. The swing sound and the damage come from
        // animation events, which are called here by hand.
        Assert.True(player.handsAnim.GetTrigger("punch"));
        hands.PunchSwingSFX();
        Assert.StartsWith("punchSwing", Sfx.lastPlayed.name);
        hands.Hit();
        Assert.Equal(5, gm.pintuWarnetMusang.CurrHealth);
        Assert.Equal("punchHit", Sfx.lastPlayed.name);

        // After the trigger is cleared, a second press is ignored until ReadyToHit marks the hands
        // ready again.
        player.handsAnim.ResetTrigger("punch");
        Input.Press(KeyCode.Mouse1);
        PlayerLoop.Tick(0.02f);
        Assert.False(player.handsAnim.GetTrigger("punch"));
        hands.ReadyToHit();
        Input.Press(KeyCode.Mouse1);
        PlayerLoop.Tick(0.02f);
        Assert.True(player.handsAnim.GetTrigger("punch"));
    }

    [Fact]
    public void InteractKeyRunsTheTriggerAndLeavingRunsItAgain()
    {
        GameManager gm = LoadWarnet();
        PlayerScript player = gm.PlayerScript;
        PlayerInteractScript interact = gm.playerInteractScript;
        Stand(gm, new Vector3(-5, 0, 1), 0);
        Assert.IsType<OnTriggerEnterOPWarnetScreen>(interact.CurrentTriggerEvent);
        Assert.Equal(Color.green, player.crosshair.color);
        Input.Press(KeyCode.E);
        PlayerLoop.Tick(0.02f);
        // E enters the screen trigger and switches to the warnet camera. Mouse1 is then ignored,
        // so no punch can start while in that view.
        Assert.True(player.IsOnWarnetCamera && interact.HasEntered);
        Input.Press(KeyCode.Mouse1);
        PlayerLoop.Tick(0.02f);
        Assert.False(player.handsAnim.GetTrigger("punch"));

        // Leaving the trigger's area runs it again. This exits the camera view, clears HasEntered
        // and the current trigger, and resets the crosshair to white.
        Stand(gm, new Vector3(0, 0, 1), 0);
        Assert.False(player.IsOnWarnetCamera || interact.HasEntered);
        Assert.Null(interact.CurrentTriggerEvent);
        Assert.Equal(Color.white, player.crosshair.color);
    }
}
