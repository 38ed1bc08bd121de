using System.Collections.Generic;
using System.Linq;
using StarterAssets;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The game scene's manager: holds the scene references and tuning values the scripts read, the
/// money and the warnet-wide states (open, blackout, fight, outage), brings the save back into the
/// scene on Start and rolls the random events of an open warnet.
/// </summary>
public class GameManager : SceneInstance<GameManager>
{
    public const string ITEM_SULTAN_ID = "skill-sultan";
    public const string ITEM_UNLOCK_WALL_ID = "skill-unlock-wall";
    public const string ITEM_ONE_PUNCH_ID = "skill-one-punch";

    [Header("Player")]
    public PlayerScript PlayerScript;
    public PlayerInteractScript playerInteractScript;
    public FirstPersonController playerFirstPersonController;

    [Header("Menus")]
    public SettingsScript settingsMenu;
    public PauseMenuScript pauseMenu;

    [Header("Managers")]
    public DayNightManager dayNightManager;
    public CustomerNPCSpawner customerSpawner;
    public NPCManager npcManager;
    public PoliceSystemManager policeManager;
    public RandomColorManager randomColorManager;
    public WallManager wallManager;

    [Header("NPC")]
    public EmakScript emakScript;
    public SatpamScript SatpamScript;
    public NPCListrikScript TukangListrikScript;
    public ShamanScript ShamanScript;

    /// <summary>Holds every placed item; its children and the held item are what SaveAll stores.</summary>
    [Header("Warnet")]
    public Transform WarnetItemParent;
    public List<ComputerSetScript> computers = new List<ComputerSetScript>();
    public Billing[] Billings;
    public PintuWarnetMusangScript pintuWarnetMusang;
    /// <summary>The wall to the second room, switched off once the wall is unlocked.</summary>
    public GameObject secondRoomWall;

    [Header("Wallpapers")]
    public Sprite offWallpaper;
    public Sprite waitBillingWallpaper;
    public Sprite[] inUseWallpaper;

    [Header("Customer")]
    public float minCustomerCallDur;
    public float maxCustomerCallDur;
    public float sultanSpawnChance;
    public float bocahSMPSpawnChance;
    public float guruSpawnShance;
    public float sultanPriceMultiplier = 1;
    public float angryPayPercentage = 100;

    [Header("Chair")]
    public float chairVelocityThreshold;
    public float chairMiringThreshold;

    [Header("Bocah")]
    public float percentageChanceSpawnBocahNonton;
    public float percentageChanceSpawnBocahBerantem;
    public float delayDitontonSampeMarah;
    public float delayBocahBerantem;

    [Header("Recycle")]
    public float trashPartsDuration;
    public float recyclePricePercentage;

    [Header("Bomber")]
    public float bomberSpawnDurSec;
    public float bomberSpawnChance;
    float bomberSpawnTimer;

    [Header("Mati Lampu")]
    public float matiLampuDurSec;
    public float matiLampuChance;
    float matiLampuTimer;

    [Header("Internet Mati")]
    public float internetMatiDurSec;
    public float internetMatiChance;
    /// <summary>Percent taken off internetMatiChance for each owned router upgrade.</summary>
    public float internetMatiChanceReductionPerRouter;
    float internetMatiTimer;

    [Header("Events")]
    public UnityEvent<float> OnMoneyChange = new UnityEvent<float>();
    public UnityEvent OnWarnetOpen = new UnityEvent();
    public UnityEvent OnWarnetClose = new UnityEvent();
    public UnityEvent OnMatiLampuMati = new UnityEvent();
    public UnityEvent OnInternetMati = new UnityEvent();

    private float _money;
    private bool _isWarnetOpen;
    private bool _isMatiLampu;
    private bool _isInternetMati;
    private bool isPaused;

    public float Money
    {
        get => _money;
        set
        {
            _money = value;
            OnMoneyChange?.Invoke(_money);
        }
    }

    /// <summary>
    /// Standby desks only call customers while open.
    /// </summary>
    public bool IsWarnetOpen
    {
        get => _isWarnetOpen;
        set
        {
            _isWarnetOpen = value;
            if (_isWarnetOpen)
                OnWarnetOpen?.Invoke();
            else
                OnWarnetClose?.Invoke();
        }
    }

    /// <summary>
    /// Blackout: true sends every desk dark; false brings dark desks back to Standby unless a fight
    /// is on.
    /// </summary>
    public bool IsMatiLampu
    {
        get => _isMatiLampu;
        set
        {
            _isMatiLampu = value;
            if (_isMatiLampu)
            {
                foreach (var computer in computers)
                    computer.MatiListrik();
                OnMatiLampuMati?.Invoke();
            }
            else if (!IsLagiBerantem)
            {
                NyalakanKomputer();
            }
        }
    }

    public bool IsLagiBerantem { get; private set; }

    /// <summary>
    /// Outage: true angers the customers now using a desk; new sessions get angry in AcceptBilling.
    /// </summary>
    public bool IsInternetMati
    {
        get => _isInternetMati;
        set
        {
            _isInternetMati = value;
            if (_isInternetMati)
            {
                foreach (var computer in computers)
                {
                    if (computer.State == PCState.InUse && computer.customer != null)
                        computer.customer.SetAngry(true);
                }
                OnInternetMati?.Invoke();
            }
        }
    }

    public bool IsSultan { get; private set; }
    public bool IsUnlockWall { get; private set; }
    public bool IsOnePunch { get; private set; }

    private void Start()
    {
        var saveData = SaveLoadDataManager.Instance.PlayerSaveData;
        Money = saveData.Money;

        // Posters and paint cans take their IDs in the order SaveAll stored them.
        int posterIdx = 0;
        int paintIdx = 0;
        foreach (var obj in saveData.WarnetObjects)
        {
            var prefab = SceneInstance<DataManager>.Instance.GetBuildItemPrefab(obj.ObjectID).Prefab;
            var item = Instantiate(prefab, obj.ObjectPos, obj.ObjectRot, WarnetItemParent);

            var poster = item.GetComponent<PosterController>();
            if (poster && posterIdx < saveData.ListPosters.Count)
                poster.PosterID = saveData.ListPosters[posterIdx++];

            var paintCan = item.GetComponent<PaintCanScript>();
            if (paintCan && paintIdx < saveData.ListPaintCans.Count)
                paintCan.PaintID = saveData.ListPaintCans[paintIdx++];
        }

        Singleton<QuestManager>.Instance.LoadQuestData(saveData.QuestDatas);
        SatpamScript.timerPay = saveData.SatpamDuration;
        TukangListrikScript.timerPay = saveData.TukangListrikDuration;
        dayNightManager.timeOfDay = saveData.CurrentTime;

        foreach (var itemID in saveData.ListSkills)
            SetSkills(itemID);

        SceneInstance<PaintShopManager>.Instance.Initialize();
        wallManager.LoadWallPaint();
        pintuWarnetMusang.Initialize();
        playerFirstPersonController.SetRotationSpeedBasedOnSave();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            PauseGame(!isPaused);

        if (IsWarnetOpen)
        {
            // Each event rolls once per period; Random.Range(0, 100) < chance, as NPCManager does.
            bomberSpawnTimer += Time.deltaTime;
            if (bomberSpawnTimer >= bomberSpawnDurSec)
            {
                bomberSpawnTimer = 0;
                if (Random.Range(0, 100) < bomberSpawnChance)
                    customerSpawner.SpawnBomberRandomTarget();
            }

            // The electrician at work (Idle) keeps the power on.
            matiLampuTimer += Time.deltaTime;
            if (matiLampuTimer >= matiLampuDurSec)
            {
                matiLampuTimer = 0;
                if (!IsMatiLampu && TukangListrikScript.State != SatpamState.Idle && Random.Range(0, 100) < matiLampuChance)
                    IsMatiLampu = true;
            }

            internetMatiTimer += Time.deltaTime;
            if (internetMatiTimer >= internetMatiDurSec)
            {
                internetMatiTimer = 0;
                if (!IsInternetMati && Random.Range(0, 100) < GetCalculatedPercentage())
                    IsInternetMati = true;
            }
        }
    }

    public float GetCustomerCallDur()
    {
        return Random.Range(minCustomerCallDur, maxCustomerCallDur);
    }

    /// <summary>
    /// The price of the Billings entry with this duration plus its bonus share, times the sultan
    /// multiplier for a sultan.
    /// </summary>
    public float GetInitialBillingPrice(float durationSeconds, float totalBonus, bool isSultan)
    {
        var billing = System.Array.Find(Billings, b => b.BillingDuration == durationSeconds);
        float price = billing.BillingPrice + totalBonus * billing.BillingBonusMultiplier;
        return isSultan ? price * sultanPriceMultiplier : price;
    }

    /// <summary>
    /// Adds the bill to Money, cut to angryPayPercentage when angry, and returns what was paid.
    /// </summary>
    public float PayBilling(float durationSeconds, float totalBonus, bool isAngry, bool isSultan)
    {
        float price = GetInitialBillingPrice(durationSeconds, totalBonus, isSultan);
        if (isAngry)
            price = price * angryPayPercentage / 100;
        Money += price;
        return price;
    }

    /// <summary>
    /// Desk i shows number i + 1.
    /// </summary>
    public void UpdateTableNumbers()
    {
        for (int i = 0; i < computers.Count; i++)
            computers[i].SetCanvasTableNum(i + 1);
    }

    public void RemoveComputer(ComputerSetScript computer)
    {
        computers.Remove(computer);
        UpdateTableNumbers();
    }

    /// <summary>
    /// A fight at one desk sends every other desk dark.
    /// </summary>
    public void BocahBerantem(ComputerSetScript computer)
    {
        IsLagiBerantem = true;
        foreach (var c in computers)
        {
            if (c != computer)
                c.MatiListrik();
        }
    }

    public void SelesaiBerantem()
    {
        IsLagiBerantem = false;
        if (!IsMatiLampu)
            NyalakanKomputer();
    }

    private void NyalakanKomputer()
    {
        foreach (var computer in computers)
        {
            if (computer.State == PCState.MatiListrik)
                computer.State = PCState.Standby;
        }
    }

    /// <summary>
    /// A ghost that reached its spot puts the lights out.
    /// </summary>
    public void AdaHantu()
    {
        IsMatiLampu = true;
    }

    /// <summary>
    /// The internet outage chance in percent, lowered for each owned router upgrade, not below 0.
    /// </summary>
    public float GetCalculatedPercentage()
    {
        float chance = internetMatiChance;
        foreach (var router in SceneInstance<InternetManager>.Instance.ShopItemUnlockables)
        {
            if (SaveLoadDataManager.Instance.IsItemOwned(router.ItemID))
                chance -= internetMatiChanceReductionPerRouter;
        }
        return Mathf.Max(chance, 0);
    }

    public void SetPlayerCanMove(bool canMove)
    {
        playerFirstPersonController.enabled = canMove;
    }

    /// <summary>
    /// Stops time and opens the pause menu with the cursor freed; false closes it and restores
    /// time and the cursor the player had.
    /// </summary>
    public void PauseGame(bool isPause)
    {
        isPaused = isPause;
        Time.timeScale = isPause ? 0 : 1;
        if (isPause)
        {
            pauseMenu.gameObject.SetActive(true);
            pauseMenu.OpenMenu();
        }
        else
        {
            pauseMenu.CloseMenu();
        }
        PlayerScript.DisableCursor(isPause || PlayerScript.IsDisableFirstPerson);
    }

    /// <summary>
    /// Applies a bought or owned item: the skill flags, and the sold mark of a router upgrade or a
    /// shop unlockable.
    /// </summary>
    public void SetSkills(string itemID)
    {
        if (itemID == ITEM_SULTAN_ID)
        {
            IsSultan = true;
        }
        else if (itemID == ITEM_UNLOCK_WALL_ID)
        {
            IsUnlockWall = true;
            secondRoomWall.SetActive(false);
        }
        else if (itemID == ITEM_ONE_PUNCH_ID)
        {
            IsOnePunch = true;
        }

        var routers = SceneInstance<InternetManager>.Instance.ShopItemUnlockables;
        for (int i = 0; i < routers.Length; i++)
        {
            if (routers[i].ItemID == itemID)
                SceneInstance<InternetManager>.Instance.SetSpecialItemPurchased(i);
        }

        var unlockables = SceneInstance<ShopInstance>.Instance.ShopItemUnlockables;
        for (int i = 0; i < unlockables.Length; i++)
        {
            if (unlockables[i].ItemID == itemID)
                SceneInstance<ShopInstance>.Instance.SetSpecialItemPurchased(i);
        }
    }

    /// <summary>
    /// At load, for a quest chain already finished: the helper is hired in place.
    /// </summary>
    public void SetNPCUnlock(QuestNPCType type)
    {
        switch (type)
        {
            case QuestNPCType.Satpam:
                SatpamScript.SetHiredAtStart();
                SceneInstance<GajiManager>.Instance.SetSatpamLockPanel();
                break;
            case QuestNPCType.Listrik:
                TukangListrikScript.SetHiredAtStart();
                SceneInstance<GajiManager>.Instance.SetTukangListrikLockPanel();
                break;
            case QuestNPCType.Emak:
                emakScript.SetHiredAtStart();
                break;
            case QuestNPCType.Shaman:
                ShamanScript.SetHiredAtStart();
                break;
        }
    }

    /// <summary>
    /// When the chain's last quest is claimed: the helper is hired and walks to his post.
    /// </summary>
    public void UnlockNPC(QuestNPCType type)
    {
        switch (type)
        {
            case QuestNPCType.Satpam:
                SatpamScript.State = SatpamState.WalkBack;
                SceneInstance<GajiManager>.Instance.SetSatpamLockPanel();
                break;
            case QuestNPCType.Listrik:
                TukangListrikScript.State = SatpamState.WalkBack;
                SceneInstance<GajiManager>.Instance.SetTukangListrikLockPanel();
                break;
            case QuestNPCType.Emak:
                emakScript.isHired = true;
                emakScript.State = EmakState.WalkBack;
                break;
            case QuestNPCType.Shaman:
                ShamanScript.isHired = true;
                ShamanScript.State = EmakState.WalkBack;
                break;
        }
    }

    /// <summary>
    /// Pays the recycle share of the item's price (nothing without a ShopItemPC) and counts the
    /// recycle toward an ad.
    /// </summary>
    public void RecycleItem(ShopItemPC item)
    {
        if (item != null)
            Money += item.Price * recyclePricePercentage / 100;
        Singleton<AudioManager>.Instance.PlayAudio("cash");

        Singleton<ExternalManager>.Instance.AdsReycleIndex++;
        if (Singleton<ExternalManager>.Instance.ShouldShowAdsWhenRecycle())
            Singleton<ExternalManager>.Instance.ShowInterstitial(null, AdType.Recycle);
    }

    /// <summary>
    /// Stores money, placed objects and the one in the player's hands with their poster and paint
    /// IDs, quests, helper timers, walls and the clock, then writes the save.
    /// </summary>
    public void SaveAll()
    {
        var saveManager = SaveLoadDataManager.Instance;

        var objects = new List<GameObject>();
        var posters = new List<string>();
        var paintCans = new List<string>();
        // A held item sits under the camera holder (PlayerScript); it is stored where it is.
        var items = WarnetItemParent.Cast<Transform>().ToList();
        items.AddRange(PlayerScript.GetComponentsInChildren<PickablesScript>().Select(p => p.transform));
        foreach (Transform child in items)
        {
            objects.Add(child.gameObject);

            var entityEnum = child.GetComponent<EntityEnumFlag>();
            if (entityEnum && entityEnum.EntityEnum.HasFlag(EntityEnum.NoSave))
                continue;

            var poster = child.GetComponent<PosterController>();
            if (poster)
                posters.Add(poster.PosterID);
            var paintCan = child.GetComponent<PaintCanScript>();
            if (paintCan)
                paintCans.Add(paintCan.PaintID);
        }
        // SaveWarnetObjects runs first: it creates the save data when there is none yet.
        saveManager.SaveWarnetObjects(objects);
        saveManager.SetMoney(Money, false);
        saveManager.SavePoster(posters);
        saveManager.SavePaintCan(paintCans);

        saveManager.SaveQuestDatas(Singleton<QuestManager>.Instance.QuestDatas);
        saveManager.SaveNPCTimer(SatpamScript.timerPay, TukangListrikScript.timerPay);
        wallManager.SaveWallPaint();
        saveManager.PlayerSaveData.CurrentTime = dayNightManager.timeOfDay;
        saveManager.Save();
    }
}
