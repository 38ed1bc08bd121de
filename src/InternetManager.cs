/*
 * Handles internet outages and the router upgrade shop. While GameManager reports the internet
 * down, CallNPCInternet charges one of three call tiers and sends that tier's handling speed
 * through OnCallNPC. Only one call is allowed per outage, because _hasCalled is reset by the
 * OnInternetMati listener. The shop side fills the upgrade panels at Start; a purchase marks the
 * item owned, applies it, shows its sold panel and charges its price.
 */
using UnityEngine;
using UnityEngine.Events;

public class InternetManager : SceneInstance<InternetManager>
{
    /// <summary>
    /// Prices are picked by the tier number passed to CallNPCInternet: 0 slow, 1 fast, 2 instant.
    /// </summary>
    public static readonly float CALL_NPC_PRICE_SLOW = 50000;
    public static readonly float CALL_NPC_PRICE_FAST = 250000;
    public static readonly float CALL_NPC_PRICE_INSTAN = 690000;

    /// <summary>
    /// Speed values handed to OnCallNPC listeners; the instant tier passes 0.
    /// </summary>
    public static readonly float SPEED_NPC_PRICE_SLOW = 1;
    public static readonly float SPEED_NPC_PRICE_FAST = 3.5f;
    public static readonly float SPEED_NPC_PRICE_INSTAN = 0;

    public UnityEvent<float> OnCallNPC;
    bool _hasCalled = false;

    [Header("UI Unlockable")]
    public ShopItemUnlockable[] ShopItemUnlockables;
    public GameObject[] SoldPanel;
    [SerializeField] TextMeshProUGUILanguage[] _titles;
    [SerializeField] TextMeshProUGUILanguage[] _descriptions;
    [SerializeField] TMPro.TextMeshProUGUI[] _prices;

    static readonly string[] TEXT_CANNOT_CALL = new string[2]
    {
        "Your router is doing fine!",
        "Routernya tidak ada masalah"
    };

    [Header("Router Down Chance")]
    [SerializeField] TMPro.TextMeshProUGUI _chance;

    [Header("Routers")]
    [SerializeField] GameObject[] _routerAntennas;

    void Start()
    {
        SceneInstance<GameManager>.Instance.OnInternetMati.AddListener(() =>
        {
            _hasCalled = false;
        });

        // The loop runs to _titles.Length but indexes _descriptions, _prices and
        // ShopItemUnlockables, so each must be at least that long. The titles themselves are not
        // set here.
        for(int i = 0; i < _titles.Length; i++)
        {
            _descriptions[i].stringText = ShopItemUnlockables[i].ItemDescriptions;
            _prices[i].text = $"Lp{TextFormat.CurrencyDigit(ShopItemUnlockables[i].Price)}";
        }

        _chance.text = SceneInstance<GameManager>.Instance.GetCalculatedPercentage().ToString()+"%";
    }

    public void CallNPCInternet(int tier)
    {
        if (SceneInstance<GameManager>.Instance.IsInternetMati && !_hasCalled)
        {
            float pricePaid = CALL_NPC_PRICE_SLOW;
            float speedHandling = SPEED_NPC_PRICE_SLOW;
            // Any tier other than 1 or 2 keeps the slow price and speed.
            if(tier == 1)
            {
                pricePaid = CALL_NPC_PRICE_FAST;
                speedHandling = SPEED_NPC_PRICE_FAST;
            }
            else if (tier == 2)
            {
                pricePaid = CALL_NPC_PRICE_INSTAN;
                speedHandling = SPEED_NPC_PRICE_INSTAN;
            }
            SceneInstance<GameManager>.Instance.Money -= pricePaid;
            _hasCalled = true;

            OnCallNPC?.Invoke(speedHandling);   // Update NPC
        }
        else
        {
            Singleton<AudioManager>.Instance.PlayAudio("duck");

            // The same pop-up, in English or Indonesian, also appears when a call was already made
            // during this outage.
            Singleton<UIUtilityManager>.Instance.PopUpTextLanguage(TEXT_CANNOT_CALL, 4);
        }
    }

    /// <summary>
    /// Shows an upgrade as owned without charging or calling UseItem, and refreshes the chance text
    /// itself.
    /// </summary>
    public void SetSpecialItemPurchased(int index)
    {
        SoldPanel[index].SetActive(true);
        _routerAntennas[index].SetActive(true);
        _chance.text = SceneInstance<GameManager>.Instance.GetCalculatedPercentage().ToString() + "%";
    }

    public void PurchaseSpecialItem(int index)
    {
        // CheckPurchase decides against the current Money; its out value is discarded.
        if (ShopItemUnlockables[index].CheckPurchase(out _, SceneInstance<GameManager>.Instance.Money))
        {
            // Owned first: UseItem refreshes the chance shown, which counts owned upgrades.
            SaveLoadDataManager.Instance.AddItemOwned(ShopItemUnlockables[index].ItemID, true);
            ShopItemUnlockables[index].UseItem();
            SoldPanel[index].SetActive(true);
            SceneInstance<GameManager>.Instance.Money -= ShopItemUnlockables[index].Price;

            Singleton<AudioManager>.Instance.PlayAudio("cash");
        }
        else
        {
            Singleton<AudioManager>.Instance.PlayAudio("duck");
        }
    }
}
