/*
 * Picks one color per object at Start and writes it into _BaseColor of the listed material slots
 * through a property block, so the shared materials are not edited. Skin and Hair draw from the
 * scene GameManager's randomColorManager, and Custom draws from customColors. The result is kept
 * in ColorToApply, which MeshColorFollower reads.
 */
using UnityEngine;

public class MeshColorRandomizer : MonoBehaviour
{
    public ColorType type;

    [Header("Gak perlu diisi kalo type bukan custom")]
    public Color[] customColors;

    [Header("Isi salah satu aja")]
    public MeshRenderer mesh;
    public SkinnedMeshRenderer skinnedMesh;
    [Space]
    public int[] materialIndex;

    /// <summary>
    /// White is kept when the scene has no GameManager, when customColors is empty, or when type
    /// matches none of the three branches.
    /// </summary>
    private Color _colorToApply = Color.white;
    public Color ColorToApply { get => _colorToApply; set => _colorToApply = value; }

    // Start is called before the first frame update
    private void Start()
    {
        SetColor();
    }

    void SetColor()
    {
        if(type == ColorType.Skin)
        {
            if (SceneInstance<GameManager>.Instance != null)
                ColorToApply = SceneInstance<GameManager>.Instance.randomColorManager.GetRandomSkinColor();
        }
        else if(type == ColorType.Hair)
        {
            if (SceneInstance<GameManager>.Instance != null)
                ColorToApply = SceneInstance<GameManager>.Instance.randomColorManager.GetRandomHairColor();
        }
        else if(type == ColorType.Custom)
        {
            if (customColors.Length > 0)
                ColorToApply = customColors[Random.Range(0, customColors.Length)];
        }

        MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
        foreach (var item in materialIndex)
        {
            if(mesh != null)
            {
                // Reading the slot's block first keeps any other properties already set on it, so
                // only _BaseColor is replaced.
                mesh.GetPropertyBlock(propertyBlock, item);
                propertyBlock.SetColor("_BaseColor", ColorToApply);
                mesh.SetPropertyBlock(propertyBlock, item);
            }
            else
            {
                skinnedMesh.GetPropertyBlock(propertyBlock, item);
                propertyBlock.SetColor("_BaseColor", ColorToApply);
                skinnedMesh.SetPropertyBlock(propertyBlock, item);
            }
        }
    }
}
