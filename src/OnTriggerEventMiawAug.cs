/*
 * Runs a one-time interaction. If the save data has no MiawAugGelas2 record, Execute spawns
 * _gelasMiawAug at each spawner, moves the copies under the warnet item parent, records the
 * update, plays a sound and clears the player's trigger event. UpdateCanvas then turns off the
 * collider and the prompt once the record exists, and Start applies the same check when the scene
 * loads.
 */
using UnityEngine;
using UnityEngine.Playables;

public class OnTriggerEventMiawAug : MonoBehaviour, ITriggerEvent
{
    [Header("Event")]
    [SerializeField]
    private Transform[] _spawner;
    [SerializeField]
    private GameObject _gelasMiawAug;

    [Header("Canvas")]
    [SerializeField]
    private GameObject _interact;

    [Header("Collider")]
    private BoxCollider _collider;

    void Start()
    {
        _collider = GetComponent<BoxCollider>();

        UpdateCanvas();
    }

    public void Execute()
    {
        if (!SaveLoadDataManager.Instance.IsUpdateCompleted(UpdateID.MiawAugGelas2.ToString()))
        {
            for (int i = 0; i < _spawner.Length; i++)
            {
                // Instantiating under the spawner takes its pose, and the reparent below keeps
                // that world pose.
                GameObject obj = Instantiate(_gelasMiawAug, _spawner[i]);
                obj.transform.parent = SceneInstance<GameManager>.Instance.WarnetItemParent;
            }

            SaveLoadDataManager.Instance.AddUpdateCompleted(UpdateID.MiawAugGelas2.ToString(), false);
            Singleton<AudioManager>.Instance.PlayAudio("miawaug");
            SceneInstance<GameManager>.Instance.playerInteractScript.ClearTriggerEvent();
        }

        UpdateCanvas();
    }

    private void UpdateCanvas()
    {
        // The record is read on every call, so after a reload the trigger stays off.
        _collider.enabled = !SaveLoadDataManager.Instance.IsUpdateCompleted(UpdateID.MiawAugGelas2.ToString());
        _interact.SetActive(!SaveLoadDataManager.Instance.IsUpdateCompleted(UpdateID.MiawAugGelas2.ToString()));
    }
}
