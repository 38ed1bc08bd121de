/*
 * Runs a one-time gift. If the save data has no HadiahAndy record, Execute spawns each ShopItemPC
 * prefab at a random spawner under the warnet item parent, records the update, plays a cheer and
 * clears the player's trigger event. UpdateCanvas hides the collider and the prompt after the gift
 * and shows the thank-you text; Start applies this state when the scene loads.
 */
using System;
using UnityEngine;

public class OnTriggerNPCAndy : MonoBehaviour, ITriggerEvent
{
    [SerializeField]
    private ShopItemPC[] shopItemPCs;
    [SerializeField]
    private Transform[] _spawners;


    [Header("Canvas")]
    [SerializeField]
    private GameObject _interact;
    [SerializeField]
    private GameObject _thankyouText;

    [Header("Collider")]
    private BoxCollider _collider;

    void Start()
    {
        _collider = GetComponent<BoxCollider>();

        UpdateCanvas();
    }

    public void Execute()
    {
        if(!SaveLoadDataManager.Instance.IsUpdateCompleted(UpdateID.HadiahAndy.ToString()))
        {
            foreach(ShopItemPC spawnObject in shopItemPCs)
            {
                // A spawner is drawn separately for each item, so several items can land on the
                // same spawner; the int Range excludes _spawners.Length.
                GameObject obj = Instantiate(spawnObject.ItemPrefab, _spawners[UnityEngine.Random.Range(0, _spawners.Length)]);
                obj.transform.parent = SceneInstance<GameManager>.Instance.WarnetItemParent;
            }

            SaveLoadDataManager.Instance.AddUpdateCompleted(UpdateID.HadiahAndy.ToString(), false);
            Singleton<AudioManager>.Instance.PlayAudio("basketcheer2");
            SceneInstance<GameManager>.Instance.playerInteractScript.ClearTriggerEvent();
        }

        UpdateCanvas();
    }

    private void UpdateCanvas()
    {
        _collider.enabled = !SaveLoadDataManager.Instance.IsUpdateCompleted(UpdateID.HadiahAndy.ToString());
        _interact.SetActive(!SaveLoadDataManager.Instance.IsUpdateCompleted(UpdateID.HadiahAndy.ToString()));
        // The thank-you text is the inverse of the prompt and is visible only once the gift has
        // been given.
        _thankyouText.SetActive(SaveLoadDataManager.Instance.IsUpdateCompleted(UpdateID.HadiahAndy.ToString()));
    }
}
