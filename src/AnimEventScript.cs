/*
 * Forwards animation events to the player script held by GameManager, so animation clips can
 * trigger punch sound and hit timing.
 */
using UnityEngine;

public class AnimEventScript : MonoBehaviour
{
    public void PunchSwingSFX()
    {
        GameManager.Instance.PlayerScript.PunchSwingSound();
    }

    public void Hit()
    {
        GameManager.Instance.PlayerScript.HitEvent();
    }

    public void ReadyToHit()
    {
        GameManager.Instance.PlayerScript.ReadyToHit();
    }
}
