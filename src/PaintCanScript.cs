/*
 * A thrown paint can that shows its paint colour and acts on its first hit against an object
 * tagged PaintableWall. On that hit it paints the wall and counts quest progress if the wall is a
 * quest wall, then spawns a destroy effect and removes itself. Setting PaintID tints the can's
 * mesh through a property block, with the colour looked up by ID from DataManager.
 */
using System;
using UnityEngine;

public class PaintCanScript : MonoBehaviour
{
    [SerializeField]
    private string _paintID;
    public MeshRenderer paintCanMesh;
    public int materialIdx;
    /// <summary>
    /// Stops a second wall contact from painting again before the deferred Destroy takes effect.
    /// </summary>
    private bool isUsed = false;

    public string PaintID
    {
        get { return _paintID; }
        set
        {
            _paintID = value;
            // Assigning the ID also retints the can, so a freshly spawned can only needs this one
            // assignment.
            SetPaintData();
        }
    }

    public void SetPaintData()
    {
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        paintCanMesh.GetPropertyBlock(block, materialIdx);
        block.SetColor("_BaseColor", SceneInstance<DataManager>.Instance.GetPaintColor(PaintID));
        paintCanMesh.SetPropertyBlock(block, materialIdx);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("PaintableWall") && !isUsed)
        {
            isUsed = true;
            PaintableWallScript paintableWallScript = collision.gameObject.GetComponent<PaintableWallScript>();
            if (paintableWallScript)
            {
                paintableWallScript.ApplyPaint(SceneInstance<DataManager>.Instance.GetPaintColor(PaintID), PaintID);
                
                // Adds one progress point per matching entry, so every can that hits a quest wall
                // counts, even if the wall was painted before.
                foreach(string i in WallManager.QUEST_WALLS_ID) {
                    if(i.Equals(paintableWallScript.WallID)) {
                        Singleton<QuestManager>.Instance.AddQuestProgress("Chapter1-3", 1);
                    }
                }
            }

            PickablesScript pickablesScript = GetComponent<PickablesScript>();
            if (pickablesScript)
            {
                pickablesScript.SpawnDestroyParticle();
            }
            // The can is used up even when the tagged object has no PaintableWallScript.
            Destroy(gameObject);
        }
    }
}
