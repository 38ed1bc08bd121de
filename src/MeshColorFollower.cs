/*
 * Copies the color picked by a MeshColorRandomizer onto this object's own renderer. After the
 * first frame ends, it takes the first listed randomizer whose GameObject is active. It writes
 * that randomizer's ColorToApply into _BaseColor of each material slot in materialIndex, using
 * mesh when set and skinnedMesh otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MeshColorFollower : MonoBehaviour
{
    public MeshColorRandomizer[] colorRandomizers;
    [Header("Isi salah satu aja")]
    public MeshRenderer mesh;
    public SkinnedMeshRenderer skinnedMesh;
    [Space]
    public int[] materialIndex;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(SetColor());
    }

    IEnumerator SetColor()
    {
        // Waiting until the end of the first frame lets each randomizer's Start, which picks
        // ColorToApply, run first.
        yield return new WaitForEndOfFrame();

        MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
        foreach(var randomizer in colorRandomizers)
        {
            if(randomizer.gameObject.activeSelf)
            {
                foreach (var item in materialIndex)
                {
                    if (mesh != null)
                    {
                        mesh.GetPropertyBlock(propertyBlock, item);
                        propertyBlock.SetColor("_BaseColor", randomizer.ColorToApply);
                        mesh.SetPropertyBlock(propertyBlock, item);
                    }
                    else
                    {
                        skinnedMesh.GetPropertyBlock(propertyBlock, item);
                        propertyBlock.SetColor("_BaseColor", randomizer.ColorToApply);
                        skinnedMesh.SetPropertyBlock(propertyBlock, item);
                    }
                }
                // Only the first active randomizer is used; later ones in the array are ignored.
                break;
            }
        }
    }
}
