/*
 * Scene-wide catalogue set up in the Inspector, holding build prefabs, rare and common poster
 * pools, and paint items. Each is found by an ID through a linear Array.Find scan. Poster lookups
 * try the rare pool before the common one, and the random getters pick one ID from a single pool.
 */
using System;
using UnityEngine;

public class DataManager : SceneInstance<DataManager>
{
    [SerializeField] private BuildSystem.BuildItem[] _buildItems;
    [Header("Poster")]
    [SerializeField] private PosterData[] _posterRareDatas;
    [SerializeField] private PosterData[] _posterCommonDatas;
    [Header("Paint")]
    [SerializeField] private PaintDataItem[] _paintDatas;
    
    public BuildSystem.BuildItem GetBuildItemPrefab(string id)
    {
        // Matches against the prefab's Unity object name, so renaming the asset changes the ID it
        // answers to.
        return Array.Find(_buildItems, x => id == x.name);
    }
    
    public Texture GetPosterTexture(string id)
    {
        Texture texture = null;

        // An ID present in both pools resolves to the rare texture, and an ID in neither yields
        // null.
        PosterData res = Array.Find(_posterRareDatas, x => id == x.PosterID);
        if (res != null)
            texture = res.PosterTexture;
        else
        {
            res = Array.Find(_posterCommonDatas, x => id == x.PosterID);
            if (res != null)
                texture = res.PosterTexture;
        }

        return texture;
    }
    
    public string GetRandomRarePosterID()
    {
        // The int overload of Random.Range excludes its maximum, so the index runs from 0 to
        // Length-1; with 3 posters it is 0, 1 or 2.
        return _posterRareDatas[UnityEngine.Random.Range(0, _posterRareDatas.Length)].PosterID;
    }
    
    public string GetRandomCommonPosterID()
    {
        return _posterCommonDatas[UnityEngine.Random.Range(0, _posterCommonDatas.Length)].PosterID;
    }
    
    public Color GetPaintColor(string id)
    {
        return Array.Find(_paintDatas, x => id == x.ItemID).color;
    }

    public PaintDataItem GetPaintData(string id)
    {
        return Array.Find(_paintDatas, x => id == x.ItemID);
    }
}

[Serializable]
public class PosterData
{
    [SerializeField] private string _posterID = "poster-c-1";
    [SerializeField] private Texture _posterSprite;
    public string PosterID { get => _posterID; }
    
    public Texture PosterTexture { get => _posterSprite; }
}
