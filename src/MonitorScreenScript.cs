/*
 * Draws wallpapers on one material slot of a mesh through a MaterialPropertyBlock, setting
 * _BaseMap from a random sprite's texture. SetScreen shows a random image at once. With more than
 * one sprite, Update swaps in a random one every imgChangeDur seconds.
 */
using UnityEngine;

public class MonitorScreenScript : MonoBehaviour
{
    public MeshRenderer mesh;
    public int screenMatIdx;
    public float imgChangeDur;

    private float timer;
    private Sprite[] wallpapers;
    private MaterialPropertyBlock propBlock;

    private void Awake()
    {
        propBlock = new MaterialPropertyBlock();
    }

    void Start()
    {
    }

    void Update()
    {
        if(wallpapers != null && wallpapers.Length > 1)
        {
            timer += Time.deltaTime;
            if(timer >= imgChangeDur)
            {
                timer = 0;
                mesh.GetPropertyBlock(propBlock, screenMatIdx);
                // Integer Random.Range excludes the max, so indices run 0..Length-1. The same
                // picture can be picked twice in a row.
                propBlock.SetTexture("_BaseMap", wallpapers[Random.Range(0, wallpapers.Length)].texture);
                mesh.SetPropertyBlock(propBlock, screenMatIdx);
            }
        }
    }

    public void SetScreen(Sprite[] images)
    {
        wallpapers = images;

        mesh.GetPropertyBlock(propBlock, screenMatIdx);
        propBlock.SetTexture("_BaseMap", wallpapers[Random.Range(0, wallpapers.Length)].texture);
        mesh.SetPropertyBlock(propBlock, screenMatIdx);

        timer = 0;
    }
}
