/*
 * Gives visual feedback for the placement ghost. While anything overlaps its trigger, it tells the
 * ObjectPlacer it is colliding and sets every material slot of its child renderers to the
 * unplaceable material. On exit it clears the flag and switches them back to the placeable
 * material.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaceObjCollisionDetector : MonoBehaviour
{
    public BuildSystem.ObjectPlacer objPlacer;

    public Material placeableMat;
    public Material unplaceableMat;

    List<MeshRenderer> meshes = new List<MeshRenderer>();

    void Start()
    {
        // Renderers are gathered once, so child meshes added after Start are not retinted.
        meshes.AddRange(GetComponentsInChildren<MeshRenderer>());
    }

    void Update()
    {
    }

    void OnTriggerStay(Collider other)
    {
        // Runs every frame of overlap, so the flag and materials are set again even after another
        // collider's exit cleared them.
        objPlacer.isGhostColliding = true;
        foreach (MeshRenderer meshRenderer in meshes)
        {
            // Reading .sharedMaterials makes no instanced copies; the array must be written back
            // for the swap to take effect.
            Material[] materials = meshRenderer.sharedMaterials;

            for (int i = 0; i < materials.Length; i++)
            {
                // Every slot gets the same material, whatever the mesh had before.
                materials[i] = unplaceableMat;
            }
            meshRenderer.sharedMaterials = materials;
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Any single exit clears the flag, even if another collider still overlaps; the next stay
        // frame sets it again.
        objPlacer.isGhostColliding = false;
        foreach (MeshRenderer meshRenderer in meshes)
        {
            Material[] materials = meshRenderer.sharedMaterials;

            for (int i = 0; i < materials.Length; i++)
            {
                materials[i] = placeableMat;
            }
            meshRenderer.sharedMaterials = materials;
        }
    }
}
