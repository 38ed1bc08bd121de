/*
 * Holds mobile tuning values for NPC speed and pedestrian spawn limits, and runs the limit step
 * once at scene start.
 */
using UnityEngine;
using PedestrianSystem;

public class MobileBalancingManager : MonoBehaviour
{
    public float NPC_SpeedReductionPercent = 30f;
    public PedestrianSystemManager[] pedestrianSystems;
    public int mobileMaxSpawnLimit = 2;
    
    private void Start() {
        SetPedestrianSystemLimit();
    }
    
    private void SetPedestrianSystemLimit()
    {
    }
}
