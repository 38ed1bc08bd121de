/*
 * Runs a one-time interaction. If the save data has no WindahPoster record, Execute spawns a
 * special poster at _transform, records the update, plays a cheer and clears the player's trigger
 * event. UpdateCanvas turns off the collider and the prompt once the record exists; Start runs the
 * same check when the scene loads.
 */
using UnityEngine;

public class OnTriggerEventWindah : MonoBehaviour, ITriggerEvent
{
    [SerializeField]
    private PosterController _poster;
    [SerializeField]
    private string _textureIDPickup;
    [SerializeField]
    private string _textureIDPlaced;

    [SerializeField]
    private GameObject _interact;
    [SerializeField]
    private Transform _transform;

    private BoxCollider _collider;

    void Start()
    {
        _collider = GetComponent<BoxCollider>();

        UpdateCanvas();
    }

    public void Execute()
    {
        if (!SaveLoadDataManager.Instance.IsUpdateCompleted(UpdateID.WindahPoster.ToString()))
        {
            PosterController posterController = Instantiate(_poster);

            // The spawned poster is flagged special and given separate texture IDs for its
            // picked-up and placed states.
            posterController.IsSpecial = true;

            posterController.PosterID = _textureIDPickup;
            posterController.SpecialPosterID = _textureIDPlaced;
            posterController.transform.position = _transform.position;
            posterController.transform.rotation = _transform.rotation;
            // The parent is set after the pose is copied, and the transform.parent setter keeps
            // the world position and rotation.
            posterController.transform.parent = SceneInstance<GameManager>.Instance.WarnetItemParent;

            SaveLoadDataManager.Instance.AddUpdateCompleted(UpdateID.WindahPoster.ToString(), false);
            Singleton<AudioManager>.Instance.PlayAudio("basketcheer1");
            SceneInstance<GameManager>.Instance.playerInteractScript.ClearTriggerEvent();
        }

        UpdateCanvas();
    }

    private void UpdateCanvas()
    {
        // Both the collider and the prompt depend only on the saved record, so later calls to
        // Execute do nothing but refresh them.
        _collider.enabled = !SaveLoadDataManager.Instance.IsUpdateCompleted(UpdateID.WindahPoster.ToString());
        _interact.SetActive(!SaveLoadDataManager.Instance.IsUpdateCompleted(UpdateID.WindahPoster.ToString()));
    }
}
