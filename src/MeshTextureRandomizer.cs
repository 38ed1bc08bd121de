/*
 * Picks one texture from textures at Start and sets it as _BaseMap on every material slot in
 * materialIndex, through property blocks on mesh, or on skinnedMesh when mesh is unset.
 */
using UnityEngine;

public class MeshTextureRandomizer : MonoBehaviour
{
    public Texture2D[] textures;

    [Header("Isi salah satu aja")]
    public MeshRenderer mesh;
    public SkinnedMeshRenderer skinnedMesh;
    [Space]
    public int[] materialIndex;

    // Start is called before the first frame update
    void Start()
    {
        SetTexture();
    }

    void SetTexture()
    {
        // One texture is drawn per object and shared by all listed slots.
        var textureToApply = textures[Random.Range(0, textures.Length)];

        MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
        foreach (var item in materialIndex)
        {
            if (mesh != null)
            {
                // Reading the existing block keeps the other properties already set on that slot.
                mesh.GetPropertyBlock(propertyBlock, item);
                propertyBlock.SetTexture("_BaseMap", textureToApply);
                mesh.SetPropertyBlock(propertyBlock, item);
            }
            else
            {
                skinnedMesh.GetPropertyBlock(propertyBlock, item);
                propertyBlock.SetTexture("_BaseMap", textureToApply);
                skinnedMesh.SetPropertyBlock(propertyBlock, item);
            }
        }
    }
}
