/*
 * Hands each Bocah-tagged collider that enters this trigger to emak as a target, but only in
 * daytime and only if that NPC isn't already exiting; SetTarget just logs.
 */
using UnityEngine;

public class ShamanTargetDetector : MonoBehaviour
{
    public EmakScript emak;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Bocah") && !SceneInstance<GameManager>.Instance.dayNightManager.IsNight
            && other.GetComponent<BocahNPCScript>().state != CustomerState.Exit)
        {
            emak.AddTarget(other.transform);
        }
    }
    public void SetTarget(Collider other) {
        Debug.Log(other);
    }
}
