/*
 * Each frame the object is turned to face straight away from the main camera, so that a
 * world-space canvas reads the right way round.
 */
using UnityEngine;
using UnityEngine.UI;

public class NPCCanvasScript : MonoBehaviour
{
    private Transform mainCam;

    void Start()
    {
        mainCam = Camera.main.transform;
    }

    void Update()
    {
        UpdateLookAtPlayer();
    }
    
    protected void UpdateLookAtPlayer()
    {
        // The look target 2p − c lies on the far side of the object from the camera: with the
        // object at (0,0,5) and the camera at the origin, it looks at (0,0,10).
        transform.LookAt(2 * transform.position - mainCam.position);
    }
}
