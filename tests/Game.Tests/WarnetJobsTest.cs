/*
 * Drives the Warnet scene through its time, shop, settings, pause and save systems to check their
 * visible results. Most tests set state directly, such as the clock, money or spawn chances. They
 * then advance frames with PlayerLoop, or click named buttons under a UI root. Afterwards they
 * read text, active flags, Sfx and Music clips, money and save data. Purchases are checked by the
 * money left over and by the new child added under WarnetItemParent. The last two tests leave for
 * the main menu and load the scene again, so that saved state can be compared with what was set
 * before leaving.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The teacher, day and night, the shop, the settings and the pause menu (jobs 6 to 10).</summary>
public class WarnetJobsTest : SceneTest
{
    [Fact]
    public void TeacherTakesThePupilAwayByDayButNotAtNight()
    {
        GameManager gm = LoadWarnet();
        // Forces every new customer to be a pupil with a teacher, with no other kinds and no side
        // events. Both of the first two PCs can then reach WaitBilling within 30 s.
        gm.sultanSpawnChance = 0;
        gm.bocahSMPSpawnChance = gm.guruSpawnShance = 100;
        gm.percentageChanceSpawnBocahNonton = gm.percentageChanceSpawnBocahBerantem = 0;
        ComputerSetScript atNight = gm.computers[0], byDay = gm.computers[1];
        Assert.True(RunUntil(() => atNight.State == PCState.WaitBilling && byDay.State == PCState.WaitBilling, 30));
        var rows = SceneInstance<BillingManager>.Instance.ListBillingPC;

        // The clock is read when a billing row is accepted. The first PC is accepted at 22:00 and
        // the second at 10:00.
        gm.dayNightManager.timeOfDay = 22;
        PlayerLoop.Tick(0.02f);
        Click(rows[0], "Accept");
        gm.dayNightManager.timeOfDay = 10;
        PlayerLoop.Tick(0.02f);
        Click(rows[1], "Accept");
        PlayerLoop.Tick(0.02f);

        GuruNPCScript teacher = Object.FindObjectsOfType<GuruNPCScript>().Single();
        CustomerNPCScript pupil = byDay.customer;
        Assert.True(pupil.isBocahSMP);
        // Only the daytime pupil is targeted. The teacher ends the session, which frees the PC to
        // Standby and sends the pupil out. The teacher then switches to kaburMoveSpeed, and both
        // are destroyed within 10 s. The night PC stays InUse.
        Assert.Same(pupil.transform, teacher.target);
        Assert.True(RunUntil(() => byDay.State == PCState.Standby, 15));
        Assert.Null(byDay.customer);
        Assert.Equal(CustomerState.Exit, pupil.state);
        Assert.Equal(teacher.kaburMoveSpeed, teacher.nmAgent.speed);
        Assert.True(RunUntil(() => pupil == null && teacher == null, 10));
        Assert.Equal(PCState.InUse, atNight.State);
        Assert.Equal(1, gm.customerSpawner.currBocahSMPSpawned);
    }

    [Fact]
    public void ClockRunsAtItsRateAndNightFallsAtEighteen()
    {
        GameManager gm = LoadWarnet();
        DayNightManager day = gm.dayNightManager;
        TextMeshProUGUI clock = Object.FindObjectOfType<TimeDisplay>().text;
        GameObject streetLight = Object.FindObjectsOfType<Transform>(true).First(t => t.name == "StreetLight1").gameObject;
        Assert.Equal("bgm", Music.clip.name);
        Assert.False(streetLight.activeSelf);

        // 17.9525 h is 1077.15 minutes. With one game minute per real second, 1 s gives 1078.15,
        // which shows as 17:58. Three more seconds give 18:01, and one more gives 18:02.
        day.timeOfDay = 17.9525f;
        PlayerLoop.RunFor(1);
        Assert.Equal("17:58", clock.text);
        Assert.False(day.IsNight);
        PlayerLoop.RunFor(3);
        Assert.Equal("18:01", clock.text);
        // Turning the display off and on must not stop it from updating.
        clock.gameObject.SetActive(false);
        clock.gameObject.SetActive(true);
        PlayerLoop.RunFor(1);
        Assert.Equal("18:02", clock.text);
        // At 18:00 it becomes night: the street light turns on, music switches to night ambience,
        // and the mother heads for her night idle spot.
        Assert.True(day.IsNight);
        Assert.True(streetLight.activeSelf);
        Assert.Equal("nightambience", Music.clip.name);
        Assert.Equal(gm.emakScript.nightIdlePos.position, gm.emakScript.GetComponent<UnityEngine.AI.NavMeshAgent>().destination);
    }

    [Fact]
    public void LightFollowsThePresetAndTheSunClimbsByDay()
    {
        GameManager gm = LoadWarnet();
        DayNightManager day = gm.dayNightManager;
        // Two-key gradients let each colour be read as a fraction of the day. At 12:00 the
        // fraction is 12 / 24 = 0.5, so ambient red and light blue both read 0.5.
        day.lightPreset.ambientSkyColor.SetKeys(new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) }, null);
        day.lightPreset.directionalLightColor.SetKeys(new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.blue, 1) }, null);

        day.timeOfDay = 12;
        PlayerLoop.Tick(0.02f);
        Assert.Equal(0.5f, RenderSettings.ambientSkyColor.r, 2);
        Assert.Equal(0.5f, day.directionalLight.color.b, 2);
        // The skybox blend reads 0 at noon, 0.5 at 18:00 and 1 at 03:00. The sun's pitch is 45° at
        // 09:00 and 0° at 03:00.
        Assert.Equal(0f, RenderSettings.skybox.GetFloat("_CubemapTransition"));
        day.timeOfDay = 9;
        PlayerLoop.Tick(0.02f);
        Assert.Equal(45f, day.directionalLight.transform.localRotation.eulerAngles.x, 0);
        day.timeOfDay = 18;
        PlayerLoop.Tick(0.02f);
        Assert.Equal(0.5f, RenderSettings.skybox.GetFloat("_CubemapTransition"), 2);
        day.timeOfDay = 3;
        PlayerLoop.Tick(0.02f);
        Assert.Equal(0f, day.directionalLight.transform.localRotation.eulerAngles.x, 0);
        Assert.Equal(1f, RenderSettings.skybox.GetFloat("_CubemapTransition"));
    }

    [Fact]
    public void MidnightOpensTheBlackMarketWhoseItemsCanBeBought()
    {
        GameManager gm = LoadWarnet();
        var market = Object.FindObjectOfType<BlackMarketManager>();
        GameObject icon = Object.FindObjectsOfType<Transform>(true).First(t => t.name == "BlackMarketIcon").gameObject;
        Assert.False(icon.activeSelf);

        // Crossing midnight within one second of frames activates the market icon.
        gm.dayNightManager.timeOfDay = 23.99f;
        PlayerLoop.RunFor(1);
        Assert.True(icon.activeSelf);
        Click(icon.transform.parent, "BlackMarketIcon");
        ShopUIContent camera = market.GetComponentsInChildren<ShopUIContent>()[1];
        // The second card is the camera at Lp3.000.000. A first buy plays "duck" and spawns
        // nothing. With 4,000,000 money, the buy leaves 4,000,000 - 3,000,000 = 1,000,000 and
        // appends a kamera pickable as the next child.
        Assert.Equal(new[] { "Kamera", "Lp3.000.000" }, camera.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
        int items = gm.WarnetItemParent.childCount;
        Click(camera, "Buy");
        Assert.Equal("duck", Sfx.lastPlayed.name);
        Assert.Equal(items, gm.WarnetItemParent.childCount);
        gm.Money = 4000000;
        Click(camera, "Buy");
        Assert.Equal(1000000, gm.Money);
        Assert.Equal("kamera", gm.WarnetItemParent.GetChild(items).GetComponent<PickablesScript>().itemToPlace.name);

        // By 02:01 the market has closed and the icon is hidden again.
        gm.dayNightManager.timeOfDay = 2.01f;
        PlayerLoop.Tick(0.02f);
        Assert.False(icon.activeSelf);
    }

    [Fact]
    public void ShopTabShowsItsItemsAndBuyingSpawnsOneForItsPrice()
    {
        GameManager gm = LoadWarnet();
        ShopInstance shop = SceneInstance<ShopInstance>.Instance;
        Click(shop, "Tab1");
        // Tab1 lists three monitors with dot-grouped prices. Only the second badge shows a billing
        // bonus, and only the second item's focus object is active.
        Assert.Equal(new[] { "Monitor Kentang", "Monitor Gaming", "Monitor Sultan" }, shop.ShopItemNamesText.Select(t => t.text));
        Assert.Equal(new[] { "300.000", "1.200.000", "4.500.000" }, shop.ShopItemPriceText.Select(t => t.text));
        Assert.Equal("monitor-2", shop.ShopImages[1].sprite.name);
        ShopBonusBilling[] badges = shop.GetComponentsInChildren<ShopBonusBilling>();
        Assert.False(badges[0].transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal("+Lp1.000", badges[1].GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.True(shop.FocusObjects[1].activeSelf && !shop.FocusObjects[0].activeSelf);

        gm.Money = 2000000;
        // Buying the 1,200,000 monitor from 2,000,000 leaves 800,000. The pickable is appended
        // last under WarnetItemParent, placed at one of the spawner positions.
        Click(shop.ShopItemPriceText[1].transform.parent, "Buy");
        Assert.Equal(800000, gm.Money);
        Assert.Equal("cash", Sfx.lastPlayed.name);
        Transform bought = gm.WarnetItemParent.Cast<Transform>().Last();
        Assert.Equal("monitor-2", bought.GetComponent<PickablesScript>().itemToPlace.name);
        Assert.Contains(bought.position, shop.ItemSpawnerParent.Cast<Transform>().Select(s => s.position));
    }

    [Fact]
    public void ItemBoughtIntoTheFirstSpawnerIsFreeToPickUp()
    {
        GameManager gm = LoadWarnet();
        ShopInstance shop = SceneInstance<ShopInstance>.Instance;
        // 400,000 drops to exactly 0, so the first item of the shop's opening tab costs 400,000
        // and an exact balance is enough.
        gm.Money = 400000;
        Click(shop.ShopItemPriceText[0].transform.parent, "Buy");
        Transform bought = gm.WarnetItemParent.Cast<Transform>().Last();
        Assert.Equal(0, gm.Money);
        // Moves the item onto the first spawner to check that an item resting there can still be
        // picked up with E.
        bought.position = shop.ItemSpawnerParent.GetChild(0).position;
        Stand(gm, bought.position - new Vector3(0, 0.5f, 1.5f), 0, 36.25f);
        Input.Press(KeyCode.E);
        PlayerLoop.RunFor(0.4f);
        Assert.Same(gm.PlayerScript.transform, bought.parent);
    }

    [Fact]
    public void SpecialItemIsBoughtOnlyWithItsPriceAndTakesEffect()
    {
        GameManager gm = LoadWarnet();
        ShopInstance shop = SceneInstance<ShopInstance>.Instance;
        Transform secondRoom = shop.SoldPanel[1].transform.parent;
        gm.Money = 40000000;
        // 40,000,000 is refused with "duck" and leaves the money and the wall untouched. From
        // 60,000,000 the buy leaves 10,000,000, so the price is 50,000,000. The wall is unlocked
        // and hidden, the sold panel is shown, and the wall's id is the only saved skill.
        Click(secondRoom, "Buy");
        Assert.Equal("duck", Sfx.lastPlayed.name);
        Assert.Equal(40000000, gm.Money);
        Assert.True(gm.secondRoomWall.activeSelf);

        gm.Money = 60000000;
        Click(secondRoom, "Buy");
        Assert.Equal(10000000, gm.Money);
        Assert.True(gm.IsUnlockWall);
        Assert.False(gm.secondRoomWall.activeSelf);
        Assert.True(shop.SoldPanel[1].activeSelf);
        Assert.Equal(new[] { GameManager.ITEM_UNLOCK_WALL_ID }, SaveLoadDataManager.Instance.PlayerSaveData.ListSkills);
    }

    [Fact]
    public void SoundTogglesMuteTheAudioAndAreSaved()
    {
        GameManager gm = LoadWarnet();
        gm.pauseMenu.OpenSettings();
        PlayerLoop.Tick(0.02f);
        SettingsScript settings = gm.settingsMenu;
        // Each On button mutes its source and swaps to its Off button. The new flags are written
        // to the player save file at once, as reading it back shows.
        Click(settings, "BgmOn");
        Click(settings, "SfxOn");
        Assert.True(Music.mute && Sfx.mute);
        Assert.True(settings.bgmOff.activeSelf && settings.sfxOff.activeSelf && !settings.bgmOn.activeSelf);
        var saved = (PlayerSaveData)SaveSystem.Load(SaveLoadDataManager.PLAYER_FILE_NAME);
        Assert.False(saved.IsBGMOn || saved.IsSFXOn);

        // The two toggles are independent: turning music back on leaves sound effects muted.
        Click(settings, "BgmOff");
        Assert.False(Music.mute);
        Assert.True(Sfx.mute);
    }

    [Fact]
    public void SensitivityKeepsToTheSliderAndSetsTheLookSpeedPotatoLowersQuality()
    {
        GameManager gm = LoadWarnet();
        gm.pauseMenu.OpenSettings();
        PlayerLoop.Tick(0.02f);
        SettingsScript settings = gm.settingsMenu;
        var look = gm.playerFirstPersonController;
        // Thirty presses each way go past both ends, showing that sensitivity is clamped to 0.2 to
        // 5. Look speed is always sensitivity times BaseRotationSpeed, and the slider drives it
        // directly too.
        for (int i = 0; i < 30; i++)
            Click(settings, "SensUp");
        Assert.Equal(5, SaveLoadDataManager.Instance.PlayerSaveData.CameraSensitivity);
        Assert.Equal(5 * look.BaseRotationSpeed, look.RotationSpeed);
        for (int i = 0; i < 30; i++)
            Click(settings, "SensDown");
        Assert.Equal(0.2f, settings.sensSlider.value);
        Assert.Equal(0.2f * look.BaseRotationSpeed, look.RotationSpeed);
        settings.sensSlider.value = 2;
        Assert.Equal(2 * look.BaseRotationSpeed, look.RotationSpeed);

        // The scene starts at quality level 2. Clicking the button named PotatoOff drops to level
        // 0, shows the potatoOn button, and assigns potatoQualityPC as the render pipeline.
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Click(settings, "PotatoOff");
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.True(settings.potatoOn.activeSelf);
        Assert.Same(settings.potatoQualityPC, QualitySettings.renderPipeline);
    }

    [Fact]
    public void LanguageToggleSwitchesTheTextsAndPopUps()
    {
        GameManager gm = LoadWarnet();
        gm.pauseMenu.OpenSettings();
        PlayerLoop.Tick(0.02f);
        ShopInstance shop = SceneInstance<ShopInstance>.Instance;
        // Tab 11 holds the texts checked here. Before switching, every non-empty language text
        // shows entry 1 of its stringText.
        shop.ChangeShopTabIndex(11);
        var names = Object.FindObjectsOfType<TextMeshProUGUILanguage>().Where(t => !string.IsNullOrEmpty(t.text)).ToList();
        Assert.Contains(names, t => t.text == "Tong sampah");
        Assert.All(names, t => Assert.Equal(t.stringText[1], t.text));

        // The toggle swaps every such text to entry 0 and shows the EN marker. Pop-ups follow it
        // too: buying the Carpet with 50,000 shows the English no-money message and leaves the
        // money unchanged.
        Click(gm.settingsMenu, "LanguageID");
        Assert.True(gm.settingsMenu.languageEN.activeSelf);
        Assert.All(names, t => Assert.Equal(t.stringText[0], t.text));
        Assert.Contains(names, t => t.text == "Trash bin");

        Click(shop.GetComponentsInChildren<TextMeshProUGUILanguage>().First(t => t.text == "Carpet").transform.parent, "Buy");
        Assert.Equal("duck", Sfx.lastPlayed.name);
        Assert.Equal("No money! Peasant", Object.FindObjectOfType<UIUtilityManager>().GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.Equal(50000, gm.Money);
    }

    [Fact]
    public void PauseKeyStopsTimeAndResumeRestoresIt()
    {
        GameManager gm = LoadWarnet();
        gm.Money = 1234567;
        Input.Press(KeyCode.Escape);
        PlayerLoop.Tick(0.02f);
        // Escape sets timeScale to 0, formats money with dot groups behind "Lp", and frees the
        // cursor. One second of frames then leaves the clock exactly where it was.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("Lp1.234.567", gm.pauseMenu.moneyText.text);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        float clock = gm.dayNightManager.timeOfDay;
        Click(gm.pauseMenu, "Settings");
        PlayerLoop.RunFor(1);
        Assert.Equal(clock, gm.dayNightManager.timeOfDay);
        Assert.True(gm.settingsMenu.gameObject.activeSelf);

        // Resume restores timeScale 1, hides both menus and locks the cursor. The clock then
        // advances again.
        Click(gm.pauseMenu, "Resume");
        PlayerLoop.RunFor(0.5f);
        Assert.Equal(1, Time.timeScale);
        Assert.False(gm.pauseMenu.gameObject.activeSelf || gm.settingsMenu.gameObject.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.True(gm.dayNightManager.timeOfDay > clock);
    }

    [Fact]
    public void ItemHeldWhenLeavingThroughThePauseMenuIsSavedWhereItIs()
    {
        GameManager gm = LoadWarnet();
        // The aquarium is parented under WarnetItemParent from the start, so it belongs to the
        // saved items.
        var aquarium = Object.Instantiate(SceneInstance<DataManager>.Instance.GetBuildItemPrefab("akuarium").Prefab, new Vector3(0, 1.6f, 2.5f),
            Quaternion.identity, gm.WarnetItemParent).transform;
        PlayerLoop.Tick(0.02f);
        Input.Press(KeyCode.E);
        PlayerLoop.RunFor(0.4f);
        Assert.Same(gm.PlayerScript.transform, aquarium.parent);
        Vector3 held = aquarium.position;
        Input.Press(KeyCode.Escape);
        PlayerLoop.Tick(0.02f);
        Click(gm.pauseMenu, "MainMenu");
        // Leaving from the pause menu while holding the aquarium saves it at its held world
        // position, within 0.01 units, rather than dropping or losing it.
        Assert.True(RunUntil(() => Object.FindObjectOfType<MainMenuScript>() != null, 5));

        gm = LoadWarnet();
        Transform saved = gm.WarnetItemParent.GetComponentsInChildren<PickablesScript>().Single(p => p.itemToPlace.name == "akuarium").transform;
        Assert.True(Vector3.Distance(held, saved.position) < 0.01f);
    }

    [Fact]
    public void MainMenuButtonSavesAndTheNextRunRestoresTheWarnet()
    {
        GameManager gm = LoadWarnet();
        // 30,000,000 minus the first sold item leaves 10,000,000, so that item costs 20,000,000,
        // and it also sets IsSultan.
        gm.Money = 30000000;
        Click(SceneInstance<ShopInstance>.Instance.SoldPanel[0].transform.parent, "Buy");
        DataManager data = SceneInstance<DataManager>.Instance;
        Object.Instantiate(data.GetBuildItemPrefab("poster").Prefab, new Vector3(-6, 1.5f, 3), Quaternion.identity, gm.WarnetItemParent)
            .GetComponent<PosterController>().PosterID = "poster-r-1";
        Object.Instantiate(data.GetBuildItemPrefab("kaleng-cat").Prefab, new Vector3(-4, 0.5f, 3), Quaternion.identity, gm.WarnetItemParent)
            .GetComponent<PaintCanScript>().PaintID = "paint-merah";
        Singleton<QuestManager>.Instance.StartQuest(QuestManager.QUEST_EMAK_1_ID);
        Singleton<QuestManager>.Instance.AddQuestProgress(QuestManager.QUEST_EMAK_1_ID);
        // Sets one value in each kind of saved state: poster and paint ids, quest progress, a
        // timer, a wall's paint and the clock.
        gm.TukangListrikScript.timerPay = 45;
        Object.FindObjectsOfType<PaintableWallScript>().First(w => w.WallID == "wall-warnet-kiri").ApplyPaint(Color.blue, "paint-biru");
        gm.dayNightManager.timeOfDay = 20.5f;
        int objects = gm.WarnetItemParent.childCount;
        Input.Press(KeyCode.Escape);
        PlayerLoop.Tick(0.02f);
        Click(gm.pauseMenu, "MainMenu");
        Assert.True(RunUntil(() => Object.FindObjectOfType<MainMenuScript>() != null, 5));

        // Resets the frame loop and scene registry and passes through the main menu, so that the
        // Warnet below is loaded from the save as on a new run.
        PlayerLoop.Reset();
        Scenes.Register();
        SceneManager.LoadScene(Scenes.MainMenuScene);
        PlayerLoop.RunFor(0.1f);
        gm = LoadWarnet();
        Assert.Equal(10000000, gm.Money);
        // The item count, the ids, the quest progress, the timer, the wall paint and the clock (to
        // two decimals) must all match what was set before leaving.
        Assert.Equal(objects, gm.WarnetItemParent.childCount);
        Assert.Equal("poster-r-1", gm.WarnetItemParent.GetComponentsInChildren<PosterController>().Single().PosterID);
        Assert.Equal("paint-merah", gm.WarnetItemParent.GetComponentsInChildren<PaintCanScript>().Single().PaintID);
        Assert.Equal(1, Singleton<QuestManager>.Instance.GetQuestData(QuestManager.QUEST_EMAK_1_ID).CurrentProgress);
        Assert.Equal(45, gm.TukangListrikScript.timerPay);
        Assert.Equal("paint-biru", Object.FindObjectsOfType<PaintableWallScript>().First(w => w.WallID == "wall-warnet-kiri").GetSavedWallPaintData().appliedPaintID);
        Assert.Equal(20.5f, gm.dayNightManager.timeOfDay, 2);
        Assert.True(gm.IsSultan);
        Assert.True(SceneInstance<ShopInstance>.Instance.SoldPanel[0].activeSelf);
    }
}
