/*
 * Shows a poster texture, fetched from DataManager by poster ID, on one material of a mesh
 * renderer. Placing the poster switches to a separate special poster ID and can also play the
 * "drama" audio.
 */
using UnityEngine;

public class PosterController : MonoBehaviour
{
    [Header("Special")]
    private bool _isSpecial;
    [SerializeField] private MeshRenderer _posterMeshRenderer;
    [SerializeField] private string _posterID = "poster-c-1";
    [Space]
    [SerializeField] private int _materialChildIndex = 2;
    
    public string PosterID
    {
        get => _posterID;
        set
        {
            _posterID = value;
            // Every assignment fetches and applies the texture again, even when the ID has not
            // changed.
            SetPosterTexture(SceneInstance<DataManager>.Instance.GetPosterTexture(_posterID));
        }
    }
    public bool IsSpecial { get => _isSpecial; set => _isSpecial = value; }
    public string SpecialPosterID { get => _specialPosterID; set => _specialPosterID = value; }
    private string _specialPosterID = "poster-c-1";
    
    private void SetPosterTexture(Texture poster)
    {
        // Renderer.materials returns instanced copies, so the texture changes only this renderer's
        // material.
        _posterMeshRenderer.materials[_materialChildIndex].SetTexture("_BaseMap", poster);
    }
    
    public void ChangeTextureWhenPlaced(bool isDrama = false)
    {
        // Goes through the PosterID setter so the texture updates; SpecialPosterID itself stays
        // unchanged.
        PosterID = SpecialPosterID;

        if (isDrama)
        {
            Singleton<AudioManager>.Instance.PlayAudio("drama");
        }
    }
}
