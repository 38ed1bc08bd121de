/*
 * Passes any Bomber-tagged collider entering this trigger to the guard as a target.
 */
using UnityEngine;

public class SatpamAreaDetectorScript : MonoBehaviour
{
    public SatpamScript satpam;

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("Bomber"))
        {
            satpam.SetTarget(other.transform);
        }
    }
}
