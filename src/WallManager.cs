/*
 * Saves and restores paint on the scene's configured walls. SaveWallPaint collects each wall's ID
 * and applied paint ID and passes the list to the save manager. LoadWallPaint matches saved
 * entries to walls by ID and reapplies their colours. QUEST_WALLS_ID lists the walls whose
 * painting counts toward a chapter quest.
 */
using System.Collections.Generic;
using UnityEngine;

public class WallManager : MonoBehaviour
{
    [SerializeField]
    private PaintableWallScript[] _walls;

    public void LoadWallPaint()
    {
        // With no save data or no wall list, the walls keep their scene colours.
        if(SaveLoadDataManager.Instance.PlayerSaveData == null || SaveLoadDataManager.Instance.PlayerSaveData.ListSavedWallPaintData == null) {
            return;
        }

        foreach (var data in SaveLoadDataManager.Instance.PlayerSaveData.ListSavedWallPaintData)
        {
            // Takes the first wall with a matching ID; saved IDs with no matching wall are
            // skipped.
            PaintableWallScript p = System.Array.Find(_walls, x => data.wallID == x.WallID);

            if (p)
            {
                p.ApplyPaint(SceneInstance<DataManager>.Instance.GetPaintColor(data.appliedPaintID), data.appliedPaintID);
            }
        }
    }

    public void SaveWallPaint()
    {
        List<SavedWallPaintData> savedWallPaintDatas = new List<SavedWallPaintData>();

        // Every configured wall is saved, painted or not, so the saved list matches _walls entry
        // for entry.
        for(int i = 0; i < _walls.Length; i++) 
        {
            savedWallPaintDatas.Add(_walls[i].GetSavedWallPaintData());
        }

        SaveLoadDataManager.Instance.SavePaintWall(savedWallPaintDatas, false);
    }

    /// <summary>
    /// Compared against WallID by PaintCanScript when a can hits a wall.
    /// </summary>
    public static readonly string[] QUEST_WALLS_ID = new string[] {
        "wall-top-quest",
        "wall-kiri-quest",
        "wall-kanan-quest",
        "wall-belakang-quest"
    };
}
