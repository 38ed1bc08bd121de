/*
 * Scene-wide access point for paint can spawn points and for the membership shop panel. Initialize
 * creates one PaintUIShop per configured group under _paintParent. It unlocks a row when the save
 * data's ListSkills already contains that group's unlockable ID, which also shows or hides that
 * group's paint cans.
 */
using UnityEngine;
using UnityEngine.UI;

public class PaintShopManager : SceneInstance<PaintShopManager>
{
    public GameObject paintCanPrefab;
    public Transform[] boughtPaintCanSpawnPos;

    [Header("UI Paint Membership")]
    [SerializeField]
    private PaintShopGroup[] _paintShopGroups;

    [SerializeField]
    private PaintUIShop _paintUIShopPrefab;

    [SerializeField]
    private Transform _paintParent;

    public Transform GetRandomSpawnPoint()
    {
        // The array must not be empty; the integer Random.Range excludes the upper bound, so every
        // spawn point can be chosen.
        return boughtPaintCanSpawnPos[Random.Range(0, boughtPaintCanSpawnPos.Length)];
    }

    public void Initialize()
    {
        // Ownership of membership unlockables is read from the skills list in the player save
        // data.
        var OwnedList = SaveLoadDataManager.Instance.PlayerSaveData.ListSkills;

        foreach (PaintShopGroup i in _paintShopGroups)
        {
            PaintUIShop paintUIShop = Instantiate(_paintUIShopPrefab, _paintParent);
            // The group must be assigned before SetUnlock, because SetUnlock toggles the group's
            // own can object.
            paintUIShop.SetPaintShopGroup(i);

            // CHECK IF ALREADY BOUGHT
            if (OwnedList.Contains(i.ShopItemUnlockable.ItemID))
            {
                paintUIShop.SetUnlock(true);
            }
            else
            {
                paintUIShop.SetUnlock(false);
            }
        }
    }
}

[System.Serializable]
public class PaintShopGroup
{
    public ShopItemUnlockable ShopItemUnlockable;
    public PaintDataItem[] PaintDataItems;
    /// <summary>
    /// Shown or hidden by PaintUIShop.SetUnlock to reveal the racks that come with the membership.
    /// </summary>
    public GameObject PaintCanGroup;
}
