/*
 * Trigger event that inverts whether the player uses the warnet camera each time it executes.
 */
using UnityEngine;

public class OnTriggerEnterOPWarnetScreen : MonoBehaviour, ITriggerEvent
{
    public void Execute()
    {
        SceneInstance<GameManager>.Instance.PlayerScript.ChangeCameraWarnet(!SceneInstance<GameManager>.Instance.PlayerScript.IsOnWarnetCamera);
    }
}
