/*
 * Queues a collider entering this trigger as a target for the EmakScript. It only does so when the
 * collider is tagged Bocah, it is daytime and its BocahNPCScript is not exiting.
 */
using UnityEngine;

public class EmakAreaDetectorScript : MonoBehaviour
{
    public EmakScript emak;
    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("Bocah") && !SceneInstance<GameManager>.Instance.dayNightManager.IsNight && other.GetComponent<BocahNPCScript>().state != CustomerState.Exit)
        {
            emak.AddTarget(other.transform);
        }
    }

}
