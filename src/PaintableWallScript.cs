/*
 * A wall whose chosen material slot is tinted through a property block. It remembers the last
 * applied paint ID so its state can be saved and restored by ID.
 */
using UnityEngine;

public class PaintableWallScript : MonoBehaviour
{
    [SerializeField]
    private string wallID;

    [SerializeField]
    private string appliedPaintID;
    public MeshRenderer wallMesh;
    public int materialIdx;

    public string WallID
    {
        get { return wallID; }
        set { wallID = value; }
    }

    public void ApplyPaint(Color paintColor, string paintID)
    {
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        wallMesh.GetPropertyBlock(block, materialIdx);
        block.SetColor("_BaseColor", paintColor);
        wallMesh.SetPropertyBlock(block, materialIdx);
        // Only the ID is saved; on load, WallManager looks the colour up again from it.
        appliedPaintID = paintID;
    }

    public SavedWallPaintData GetSavedWallPaintData()
    {
        return new SavedWallPaintData(wallID, appliedPaintID);
    }
}
