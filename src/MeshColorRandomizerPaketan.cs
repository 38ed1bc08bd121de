/*
 * Applies one randomly chosen color set to several material slots at Start. A set is picked from
 * paketColors, and its colors are paired with materialIndex by position. Each color is written to
 * _BaseColor of its slot through a property block.
 */
using UnityEngine;

public class MeshColorRandomizerPaketan : MonoBehaviour
{
    [Header("Isi salah satu aja")]
    public MeshRenderer mesh;
    public SkinnedMeshRenderer skinnedMesh;
    [Space]
    public int[] materialIndex;

    [Header("Banyaknya warna di tiap paket harus sama ama banyaknya material idx")]
    [SerializeField] public ColorPaket[] paketColors;

    private Color[] colorsToApply;

    [System.Serializable]
    public struct ColorPaket
    {
        public Color[] colors;
    }

    // Start is called before the first frame update
    private void Start()
    {
        SetColors();
    }

    void SetColors()
    {
        colorsToApply = paketColors[Random.Range(0, paketColors.Length)].colors;

        MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
        // Slots and colors pair by position: with three slots and two colors, slots 0 and 1 get
        // colors 0 and 1 and the third slot is left as it was; extra colors go unused.
        for(int i = 0; i < materialIndex.Length; i++)
        {
            if (i >= colorsToApply.Length)
                break;

            if (mesh != null)
            {
                mesh.GetPropertyBlock(propertyBlock, materialIndex[i]);
                propertyBlock.SetColor("_BaseColor", colorsToApply[i]);
                mesh.SetPropertyBlock(propertyBlock, materialIndex[i]);
            }
            else
            {
                skinnedMesh.GetPropertyBlock(propertyBlock, materialIndex[i]);
                propertyBlock.SetColor("_BaseColor", colorsToApply[i]);
                skinnedMesh.SetPropertyBlock(propertyBlock, materialIndex[i]);
            }
        }
    }
}
