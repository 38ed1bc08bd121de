/*
 * Runs the in-scene shop: it gathers item spawn points, groups the item arrays into tabs, fills
 * three UI slots for the selected tab, and buys items by deducting the price and spawning the
 * prefab at a random spawn point. Tabs 0 to 5 use the main slots, while tabs 6 to 11 are
 * decoration sets shown in a separate slot set. Special unlockable items are bought separately,
 * recorded in save data, and marked with a sold panel. Awake fills _spawners and Start fills
 * AllShopItems, so both must run before any purchase or tab change.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Globalization;

public class ShopInstance : SceneInstance<ShopInstance>
{
    /// <summary>
    /// Picks one spawn point uniformly, and the int Random.Range excludes the upper bound, so every
    /// cached child can be chosen.
    /// </summary>
    public Transform GetRandomSpawner()
    {   
        return _spawners[UnityEngine.Random.Range(0, _spawners.Length)];
    }

    protected override void Awake() 
    {
        base.Awake();

        // Caches each direct child of ItemSpawnerParent once, in hierarchy order, and
        // grandchildren are not included.
        _spawners = new Transform[ItemSpawnerParent.childCount];
        for (int i = 0; i < _spawners.Length; i++)
        {
            _spawners[i] = ItemSpawnerParent.GetChild(i);
        }
    }

    private void Start()
    {
        // Array order defines the tab indices: 0 CasingShopItems, 1 MonitorShopItems, 2
        // KeyboardShopItems, 3 MejaShopItems, 4 MouseShopItems, 5 BangkuItems, then 6 to 11 the
        // decoration sets. ChangeShopTabIndex relies on 6 being the first decoration tab.
        AllShopItems = new ShopItemPC[][] { CasingShopItems, MonitorShopItems, KeyboardShopItems, MejaShopItems, MouseShopItems, BangkuItems, DecorationItems, DecorationItems2, DecorationItems3, DecorationItems4, DecorationItems5, DecorationItems6 };
        // Loops over the price labels, so ShopItemUnlockables needs at least as many entries as
        // _shopSpecialPrices.
        for (int i = 0; i < _shopSpecialPrices.Length; i++)
        {
            _shopSpecialPrices[i].text = $"Lp{ShopItemUnlockables[i].Price.CurrencyDigit()}";
        }
    }

    /// <summary>
    /// An index below 6 fills the main slots and 6 or above fills the decoration slots, so 7 shows
    /// DecorationItems2. Every focus object is then hidden and only the one at the tab index is
    /// shown, so FocusObjects needs an entry for each tab.
    /// </summary>
    public void ChangeShopTabIndex (int val)
    {
        _currentShopTabIndex = val;
        if (val < 6)
        {
            ChangeItemShown(ShopItemNamesText, ShopItemPriceText, ShopImages);
        }
        else
        {
            ChangeItemShown(_decorationsShopItemNamesText, _decorationsShopItemPriceText, _decorationsShopImages);
        }

        foreach (GameObject obj in FocusObjects)
        {
            obj.SetActive(false);
        }

        FocusObjects[_currentShopTabIndex].SetActive(true);
    }

    /// <summary>
    /// Fills exactly three slots, so each tab array, each UI array passed in and
    /// _shopBonusBillingUI need at least three entries, and items past index 2 are never shown.
    /// </summary>
    private void ChangeItemShown(TextMeshProUGUILanguage[] nameText, TextMeshProUGUI[] priceText, Image[] iconImage)
    {
        for (int i = 0; i < 3; i++)
        {
            nameText[i].stringText = AllShopItems[_currentShopTabIndex][i].ItemNames;
            nameText[i].UpdateCurrentLanguage();

            // Indonesian formatting with "n0" gives no decimals and dot grouping, so 1500000
            // becomes 1.500.000, and the culture is built anew for each slot.
            System.Globalization.NumberFormatInfo nfi = new CultureInfo("id-ID", false).NumberFormat;
            priceText[i].text = AllShopItems[_currentShopTabIndex][i].Price.ToString("n0", nfi);
            iconImage[i].sprite = AllShopItems[_currentShopTabIndex][i].Icon;
            // The same bonus UI array serves both the main and the decoration slot sets.
            _shopBonusBillingUI[i].SetBillingBonus(AllShopItems[_currentShopTabIndex][i].Bonus);
        }
    }

    /// <summary>
    /// Buys slot val of the current tab after CheckPurchase checks the money, and its out value is
    /// not used. Unlike PurchaseSpecialItem, nothing is written to save data.
    /// </summary>
    public void PurchaseItem(int val)
    {
        ShopItemPC shopItem = AllShopItems[_currentShopTabIndex][val];

        if (shopItem.CheckPurchase(out int value, SceneInstance<GameManager>.Instance.Money))
        {
            // The price is deducted before spawning, and the item appears at a random spawn point,
            // then is reparented under WarnetItemParent with its world position kept.
            SceneInstance<GameManager>.Instance.Money -= shopItem.Price;
            GameObject itemSpawned = Instantiate(shopItem.ItemPrefab, _spawners[UnityEngine.Random.Range(0, _spawners.Length)]);
            itemSpawned.transform.parent = SceneInstance<GameManager>.Instance.WarnetItemParent;
            Singleton<AudioManager>.Instance.PlayAudio("cash");
        }
        else
        {
            // On failure only a sound and a language-dependent pop-up appear, and TEXT_NO_MONEY
            // holds an English and an Indonesian string.
            Singleton<AudioManager>.Instance.PlayAudio("duck");
            Singleton<UIUtilityManager>.Instance.PopUpTextLanguage(TEXT_NO_MONEY);
        }
    }

    private static readonly string[] TEXT_NO_MONEY = new string[] { "No money! Peasant", "Gak ada duit, kismin!" };

    [Header("PC Shop")]
    public Transform ItemSpawnerParent;
    private Transform[] _spawners;

    [SerializeField, Header("Scriptable Objects")] 
    public ShopItemPC[] CasingShopItems, MonitorShopItems, KeyboardShopItems, MejaShopItems, MouseShopItems, BangkuItems;
    private ShopItemPC[][] AllShopItems;

    [Header("UI References")]
    public TextMeshProUGUILanguage[] ShopItemNamesText;
    public TextMeshProUGUI[] ShopItemPriceText;
    public Image[] ShopImages;
    [SerializeField] private ShopBonusBilling[] _shopBonusBillingUI;

    [Space]
    public GameObject[] FocusObjects;
    
    [Header("Variables")]
    private int _currentShopTabIndex;

    [Header("WARUNG ASAL")]
    public ShopItemUnlockable[] ShopItemUnlockables;
    public GameObject[] SoldPanel;

    //Special Shop Items
    [SerializeField] private TextMeshProUGUI[] _shopSpecialPrices;

    #region Decorations
    [Header("Decorations")]
    [SerializeField] private ShopItemPC[] DecorationItems, DecorationItems2, DecorationItems3, DecorationItems4, DecorationItems5, DecorationItems6;

    [Header("Decorations UI References")]
    [SerializeField] private TextMeshProUGUILanguage[] _decorationsShopItemNamesText;
    [SerializeField] private TextMeshProUGUI[] _decorationsShopItemPriceText;
    [SerializeField] private Image[] _decorationsShopImages;
    #endregion

    /// <summary>
    /// Shows the sold panel only, with no money change and no save call.
    /// </summary>
    public void SetSpecialItemPurchased(int index)
    {
        SoldPanel[index].SetActive(true);
    }

    /// <summary>
    /// On success the steps run in order: apply the item, show its sold panel, deduct the price,
    /// then record its ItemID as owned in save data. On failure only a sound plays.
    /// </summary>
    public void PurchaseSpecialItem(int index)
    {
        if (ShopItemUnlockables[index].CheckPurchase(out int returnVal, SceneInstance<GameManager>.Instance.Money))
        {
            ShopItemUnlockables[index].UseItem();
            SoldPanel[index].SetActive(true);
            SceneInstance<GameManager>.Instance.Money -= ShopItemUnlockables[index].Price;
            SaveLoadDataManager.Instance.AddItemOwned(ShopItemUnlockables[index].ItemID);
            Singleton<AudioManager>.Instance.PlayAudio("cash");
        }
        else
        {
            Singleton<AudioManager>.Instance.PlayAudio("duck");
        }
    }
}
