/*
 * Runs a card-pick gamble with two modes, money and PC, each with a low and a high tier of prize
 * cards built from data assets at Start. ShowCasinoWindow picks the mode and falls back to the low
 * tier. ChooseCasinoTier shows that tier's cards and stores its price and card array in _price and
 * _currentCasinoItems. PlayCasino covers the window and starts a coroutine that charges the price,
 * flips the cards face down, enables their buttons and shuffles them. A picked card runs its data
 * asset's GetReward through OnChoose and calls FinishCasino, which reveals every card after a
 * delay and lifts the cover.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class CasinoManager : SceneInstance<CasinoManager>{

    [Header("Lootbox Money")]
    public GameObject casinoMoneyUIParent;
    /// <summary>
    /// Low-tier money cards. CreateCasinoItems turns each entry into one UICasinoItem, in array
    /// order until Shuffle reorders the UI array.
    /// </summary>
    public CasinoMoneyItemData[] casinoMoneyItemDatasLow;
    [Space]
    public CasinoMoneyItemData[] casinoMoneyItemDatasHigh;

    [Header("Lootbox PC")]
    public GameObject casinoPCUIParent;
    public CasinoPCItemData[] casinoPCItemDatasLow;
    [Space]
    public CasinoPCItemData[] casinoPCItemDatasHigh;

    [Header("UI Casino")]
    [SerializeField] UICasinoItem UICasinoItemPrefab;
    /// <summary>
    /// Low and high money cards are children of this one parent, so switching tiers relies on
    /// SetActive rather than separate containers.
    /// </summary>
    [SerializeField] Transform _UICasinoMoneyItemParent;
    [SerializeField] Transform _UICasinoPCItemParent;

    [Header("UI Item Background")]
    [SerializeField] Sprite lowBackground;
    [SerializeField] Sprite mediumBackground;
    [SerializeField] Sprite highBackground;
    /// <summary>
    /// GetBackground uses this for any RewardType that is not High, Medium or Zonk.
    /// </summary>
    [SerializeField] Sprite dangerBackground;

    [Header("Choose Tier")]
    [SerializeField] GameObject _coverWhenPlaying;
    [SerializeField] GameObject _lowCasinoTier;
    [SerializeField] GameObject _highCasinoTier;
    [SerializeField] GameObject _lowLootboxTier;
    [SerializeField] GameObject _highLootboxTier;
    [SerializeField] TextMeshProUGUI _casinoLowTierPriceText;
    [SerializeField] TextMeshProUGUI _casinoHighTierPriceText;
    [SerializeField] TextMeshProUGUI _lootboxLowTierPriceText;
    [SerializeField] TextMeshProUGUI _lootbotHighTierPriceText;

    [Header("Others")]
    private const float PRICE_CASINO_MONEY_LOW = 2_000_000;
    private const float PRICE_CASINO_MONEY_HIGH = 10_000_000;
    private const float PRICE_CASINO_PC_LOW = 2_000_000;
    private const float PRICE_CASINO_PC_HIGH = 10_000_000;
    private const float PRICE_CASINO_PAINTING = 5_000_000;
    /// <summary>
    /// Pause between flipping one card face down and the next, so n cards take about n × 0.15 s
    /// after the initial 0.1 s wait.
    /// </summary>
    private const float HIDE_CASINO_DELAY = 0.15f;
    /// <summary>
    /// Seconds FinishCasino waits before revealing all cards; the chosen card is already face up,
    /// so for this time it is the only one shown.
    /// </summary>
    public const float SHOW_OTHER_CASINO_ITEMS_WHEN_FINISH = 1f;

    /// <summary>
    /// Set by ChooseCasinoTier, so a round charges whatever tier was last chosen.
    /// </summary>
    float _price;
    CasinoType _currentCasinoType;
    private UICasinoItem[] UIObjectCasinoMoneyLow;
    private UICasinoItem[] UIObjectCasinoMoneyHigh;
    private UICasinoItem[] UIObjectCasinoPCLow;
    private UICasinoItem[] UIObjectCasinoPCHigh;
    /// <summary>
    /// Points at one of the four arrays, not a copy, so Shuffle reorders that tier's array in place
    /// and the order carries over to the next round.
    /// </summary>
    UICasinoItem[] _currentCasinoItems;
    int _paramter;

    // ads
    [Header("Ads")]
    [SerializeField] GameObject _adsButton;
    /// <summary>
    /// When true, the next round skips the charge; HideCasinoItems clears it once used.
    /// </summary>
    bool _isFree = false;
    int _counter = 0;
    private const int MAX_COUNTER = 20;

    protected override void Awake()
    {
        base.Awake();
    }

    void Start()
    {
        SetCasinoPriceText();

        // The four UI arrays are null until this runs, so ChooseCasinoTier and ShowCasinoWindow
        // must not be called before Start.
        CreateCasinoItems();

        _isFree = false;
        _counter = 0;
    }

    void SetCasinoPriceText()
    {
        // Each label is "Lp" followed by the price as formatted by TextFormat.CurrencyDigit.
        _casinoLowTierPriceText.text = $"Lp{TextFormat.CurrencyDigit(PRICE_CASINO_MONEY_LOW)}";
        _casinoHighTierPriceText.text = $"Lp{TextFormat.CurrencyDigit(PRICE_CASINO_MONEY_HIGH)}";
        _lootboxLowTierPriceText.text = $"Lp{TextFormat.CurrencyDigit(PRICE_CASINO_PC_LOW)}";
        _lootbotHighTierPriceText.text = $"Lp{TextFormat.CurrencyDigit(PRICE_CASINO_PC_HIGH)}";
    }

    /// <summary>
    /// val is cast straight to CasinoType. Opening resets the window to the low tier, so _price and
    /// _currentCasinoItems are set before PlayCasino can run.
    /// </summary>
    public void ShowCasinoWindow(int val)
    {
        _currentCasinoType = (CasinoType)val;
        bool isMoney = (_currentCasinoType == CasinoType.Money);
        casinoMoneyUIParent.SetActive(isMoney);
        casinoPCUIParent.SetActive(!isMoney);
        ChooseCasinoTier(false);
        _adsButton.SetActive(false);
    }

    /// <summary>
    /// Hides the other tier's cards so only one tier of the current mode is active, and swaps the
    /// tier highlight objects. Example: isHigh true in PC mode sets _price to 10,000,000 and
    /// _currentCasinoItems to UIObjectCasinoPCHigh.
    /// </summary>
    public void ChooseCasinoTier(bool isHigh)
    {
        if (_currentCasinoType == CasinoType.PC)
        {
            foreach (UICasinoItem item in UIObjectCasinoPCLow)
            {
                item.gameObject.SetActive(!isHigh);
            }
            foreach (UICasinoItem item in UIObjectCasinoPCHigh)
            {
                item.gameObject.SetActive(isHigh);
            }

            _currentCasinoItems = isHigh ? UIObjectCasinoPCHigh : UIObjectCasinoPCLow;

            _price = isHigh ? PRICE_CASINO_PC_HIGH : PRICE_CASINO_PC_LOW;

            _lowLootboxTier.SetActive(!isHigh);
            _highLootboxTier.SetActive(isHigh);
        }
        else
        {
            foreach (UICasinoItem item in UIObjectCasinoMoneyLow)
            {
                item.gameObject.SetActive(!isHigh);
            }
            foreach (UICasinoItem item in UIObjectCasinoMoneyHigh)
            {
                item.gameObject.SetActive(isHigh);
            }

            _currentCasinoItems = isHigh ? UIObjectCasinoMoneyHigh : UIObjectCasinoMoneyLow;

            _price = isHigh ? PRICE_CASINO_MONEY_HIGH : PRICE_CASINO_MONEY_LOW;

            _lowCasinoTier.SetActive(!isHigh);
            _highCasinoTier.SetActive(isHigh);
        }
    }

    public void PlayCasino()
    {
        // A pending free play puts the normal prices back on the labels before the round starts.
        if (_isFree)
        {
            SetCasinoPriceText();
        }
        // The cover goes up before the coroutine's balance check; the failure path takes it down
        // again.
        _coverWhenPlaying.SetActive(true);
        StartCoroutine(HideCasinoItems());
    }

    IEnumerator HideCasinoItems()
    {
        yield return new WaitForSeconds(0.1f);

        // A free play is consumed here without touching Money.
        if(_isFree)
        {
            _isFree = false;
        }
        else
        {
            // Only a balance strictly below the price fails. A balance of exactly 2,000,000 can
            // still play the low tier and ends at 0.
            if(SceneInstance<GameManager>.Instance.Money < _price)
            {
                Singleton<AudioManager>.Instance.PlayAudio("duck");
                _coverWhenPlaying.SetActive(false);
                yield break;
            }

            SceneInstance<GameManager>.Instance.Money -= _price;
        }

        // Cards flip face down one after another with a sound each. Their buttons stay off
        // meanwhile, because Initialize and FinishCasino leave them disabled.
        foreach (UICasinoItem item in _currentCasinoItems)
        {
            Singleton<AudioManager>.Instance.PlayAudio("card");
            item.HideItem();
            yield return new WaitForSeconds(HIDE_CASINO_DELAY);
        }

        foreach (UICasinoItem item in _currentCasinoItems)
        {
            item.EnableButtons(true);
        }

        // Shuffling after every face is hidden keeps the new order out of sight.
        Shuffle(_currentCasinoItems);
    }

    public void FinishCasino()
    {
        // Buttons go off first so no second card can be picked during the delay.
        foreach (UICasinoItem item in _currentCasinoItems)
        {
            item.EnableButtons(false);
        }

        // LeanTween runs this after SHOW_OTHER_CASINO_ITEMS_WHEN_FINISH seconds. The lambda reads
        // _currentCasinoItems when it fires, not when it is scheduled.
        LeanTween.delayedCall(SHOW_OTHER_CASINO_ITEMS_WHEN_FINISH, () =>
        {
            foreach (UICasinoItem item in _currentCasinoItems)
            {
                item.HideItem(false);

                // Each card pops to 1.1× over 0.25 s, then shrinks back to 1× over 0.1 s.
                item.gameObject.LeanScale(Vector3.one * 1.1f, 0.25f).setOnComplete(() =>
                {
                    item.gameObject.LeanScale(Vector3.one * 1f, 0.1f);
                });
            }
            Singleton<AudioManager>.Instance.PlayAudio("card2");
            _coverWhenPlaying.SetActive(false);
        });

    }

    /// <summary>
    /// A Fisher–Yates shuffle in place, working from the last slot down to index 1.
    /// </summary>
    private void Shuffle(UICasinoItem[] casinoItem)
    {
        for (var i = casinoItem.Length - 1; i > 0; i--)
        {
            // The int overload of Random.Range excludes its max, so randomIndex is between 0 and
            // i, and a card may keep its place.
            var randomIndex = Random.Range(0, i + 1);

            var temp = casinoItem[i];
            casinoItem[i] = casinoItem[randomIndex];
            casinoItem[randomIndex] = temp;

            // The card that ended up at i is moved to sibling position randomIndex under its
            // parent. This changes its draw and layout order among the parent's children along
            // with the array.
            casinoItem[i].transform.SetSiblingIndex(randomIndex);
        }
    }

    /// <summary>
    /// Builds one UI card per data asset for all four sets. Each card's OnChoose is wired to its
    /// asset's GetReward, so picking a card pays that asset's prize.
    /// </summary>
    void CreateCasinoItems()
    {
        UIObjectCasinoMoneyLow = new UICasinoItem[casinoMoneyItemDatasLow.Length];
        for (int i = 0; i < casinoMoneyItemDatasLow.Length; i++)
        {
            UICasinoItem item = Instantiate(UICasinoItemPrefab, _UICasinoMoneyItemParent);
            // Initialize must come first: it turns every money stack off, and SetMoneyImage only
            // turns stacks on.
            item.Initialize();

            item.SetCasinoType(CasinoType.Money);
            item.SetMoneyText(casinoMoneyItemDatasLow[i].MoneyReward);

            item.SetMoneyImage(casinoMoneyItemDatasLow[i].RewardType);

            item.SetBackgroundImage(GetBackground(casinoMoneyItemDatasLow[i].RewardType));
            // Only High cards sparkle.
            item.SetSparkle(casinoMoneyItemDatasLow[i].RewardType == RewardType.High);

            item.OnChoose += casinoMoneyItemDatasLow[i].GetReward;
            UIObjectCasinoMoneyLow[i] = item;
        }
        UIObjectCasinoMoneyHigh = new UICasinoItem[casinoMoneyItemDatasHigh.Length];
        for (int i = 0; i < casinoMoneyItemDatasHigh.Length; i++)
        {
            UICasinoItem item = Instantiate(UICasinoItemPrefab, _UICasinoMoneyItemParent);
            item.Initialize();

            item.SetCasinoType(CasinoType.Money);
            item.SetMoneyText(casinoMoneyItemDatasHigh[i].MoneyReward);
            item.SetMoneyImage(casinoMoneyItemDatasHigh[i].RewardType);
            item.SetBackgroundImage(GetBackground(casinoMoneyItemDatasHigh[i].RewardType));
            item.SetSparkle(casinoMoneyItemDatasHigh[i].RewardType == RewardType.High);

            item.OnChoose += casinoMoneyItemDatasHigh[i].GetReward;
            UIObjectCasinoMoneyHigh[i] = item;
        }

        UIObjectCasinoPCLow = new UICasinoItem[casinoPCItemDatasLow.Length];
        for (int i = 0; i < casinoPCItemDatasLow.Length; i++)
        {
            // PC cards skip the money text and stacks; SetCasinoType has already hidden the money
            // face.
            UICasinoItem item = Instantiate(UICasinoItemPrefab, _UICasinoPCItemParent);
            item.Initialize();

            item.SetCasinoType(CasinoType.PC);

            item.SetBackgroundImage(GetBackground(casinoPCItemDatasLow[i].RewardType));
            item.SetSparkle(casinoPCItemDatasLow[i].RewardType == RewardType.High);

            item.SetPCImage(casinoPCItemDatasLow[i].PrefabImage);

            item.OnChoose += casinoPCItemDatasLow[i].GetReward;

            UIObjectCasinoPCLow[i] = item;
        }
        UIObjectCasinoPCHigh = new UICasinoItem[casinoPCItemDatasHigh.Length];
        for (int i = 0; i < casinoPCItemDatasHigh.Length; i++)
        {
            UICasinoItem item = Instantiate(UICasinoItemPrefab, _UICasinoPCItemParent);
            item.Initialize();

            item.SetCasinoType(CasinoType.PC);

            item.SetBackgroundImage(GetBackground(casinoPCItemDatasHigh[i].RewardType));
            item.SetSparkle(casinoPCItemDatasHigh[i].RewardType == RewardType.High);

            item.SetPCImage(casinoPCItemDatasHigh[i].PrefabImage);

            item.OnChoose += casinoPCItemDatasHigh[i].GetReward;
            UIObjectCasinoPCHigh[i] = item;
        }
    }

    /// <summary>
    /// Maps High to highBackground, Medium to mediumBackground and Zonk to lowBackground. Every
    /// other value, Dangerous included, gets dangerBackground.
    /// </summary>
    Sprite GetBackground(RewardType type)
    {
        if (type == RewardType.High)
        {
            return highBackground;
        }
        else if (type == RewardType.Medium)
        {
            return mediumBackground;
        }
        else if (type == RewardType.Zonk)
        {
            return lowBackground;
        }
        else
        {
            return dangerBackground;
        }
    }

    void ShowAllCasinoItems(bool isHigh)
    {
        if (_currentCasinoType == CasinoType.PC)
        {
            foreach (UICasinoItem item in UIObjectCasinoPCLow)
            {
                item.gameObject.SetActive(!isHigh);
            }
            foreach (UICasinoItem item in UIObjectCasinoPCHigh)
            {
                item.gameObject.SetActive(isHigh);
            }

            _currentCasinoItems = isHigh ? UIObjectCasinoPCHigh : UIObjectCasinoPCLow;
        }
        else
        {
            foreach (UICasinoItem item in UIObjectCasinoMoneyLow)
            {
                item.gameObject.SetActive(!isHigh);
            }
            foreach (UICasinoItem item in UIObjectCasinoMoneyHigh)
            {
                item.gameObject.SetActive(isHigh);
            }

            _currentCasinoItems = isHigh ? UIObjectCasinoMoneyHigh : UIObjectCasinoMoneyLow;
        }
    }

    public void WatchAds()
    {
    }

    void SetCasinoPriceTextFree()
    {
        _casinoLowTierPriceText.text = "Lp0";
        _casinoHighTierPriceText.text = "Lp0";
        _lootboxLowTierPriceText.text = "Lp0";
        _lootbotHighTierPriceText.text = "Lp0";
    }

    bool ShouldHideAds()
    {
        return _counter >= MAX_COUNTER;
    }
}

/// <summary>
/// Data asset for a money card; its reward is added to the player's money when the card is picked.
/// </summary>
[CreateAssetMenu(fileName = "Casino Money Data", menuName = "WarnetKW/Casino Money Data")]
public class CasinoMoneyItemData : CasinoItemData
{
    [SerializeField] float _moneyReward;

    public float MoneyReward { get { return _moneyReward; } }

    /// <summary>
    /// Runs the base reward step first, then adds MoneyReward to Money. A High card also calls the
    /// police manager's AddMainCount.
    /// </summary>
    public override void GetReward()
    {
        base.GetReward();
        SceneInstance<GameManager>.Instance.Money += MoneyReward;

        if (RewardType == RewardType.High)
        {
            SceneInstance<GameManager>.Instance.policeManager.AddMainCount();
        }
    }

}

/// <summary>
/// Data asset for a PC card: the prefab spawned as the prize and the sprite shown on the card face.
/// </summary>
[CreateAssetMenu(fileName = "Casino PC Data", menuName = "WarnetKW/Casino PC Data")]
public class CasinoPCItemData : CasinoItemData
{
    [SerializeField] GameObject _prefabPC;
    [SerializeField] Sprite _prefabImage;

    public GameObject PrefabPC { get { return _prefabPC; } }
    public Sprite PrefabImage { get { return _prefabImage; } }

    public override void GetReward()
    {
        base.GetReward();

        // Spawned as a child of a random spawner from ShopInstance, then reparented under
        // WarnetItemParent. Assigning transform.parent keeps the world position, so the PC stays
        // where that spawner placed it.
        GameObject pc = Instantiate(PrefabPC, SceneInstance<ShopInstance>.Instance.GetRandomSpawner());
        pc.transform.parent = SceneInstance<GameManager>.Instance.WarnetItemParent;

        // Only prefabs that carry a PosterController get a poster: High cards draw a rare poster
        // ID, all others a common one.
        PosterController posterController = pc.GetComponent<PosterController>();
        if (posterController)
        {
            if (RewardType == RewardType.High)
            {
                posterController.PosterID = SceneInstance<DataManager>.Instance.GetRandomRarePosterID();
            }
            else
            {
                posterController.PosterID = SceneInstance<DataManager>.Instance.GetRandomCommonPosterID();
            }
        }
    }
}
