/*
 * Checks the warnet's core jobs by driving whole scenes through PlayerLoop and asserting on what
 * they show and change. Each test loads a scene (LoadMainMenu here, LoadWarnet from the SceneTest
 * base) and sets chances, timers or the clock on the GameManager so that only one outcome can
 * happen. It then advances time with PlayerLoop.Tick, RunFor or RunUntil. Actions come from Click
 * with a button name, from moving parts or the player, or from calling the method a punch or an
 * animation event would call. The helpers find a desk's billing row by the desk's index in
 * GameManager.computers and its parts by tag and nearness.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The warnet's core jobs: the main menu, building a desk, a customer's session, the warnet screen,
/// kids at a desk and the hired mother.
/// </summary>
public class CoreJobsTest : SceneTest
{
    /// <summary>
    /// Assumes ListBillingPC keeps the same order as gm.computers, so a desk's index in one list
    /// picks its row in the other; the numbering asserts in the tests below rely on this.
    /// </summary>
    static BillingPrefab Row(ComputerSetScript desk) =>
        SceneInstance<BillingManager>.Instance.ListBillingPC[GameManager.Instance.computers.IndexOf(desk)];

    /// <summary>Runs until a seated customer proposes a billing; returns that desk.</summary>
    static ComputerSetScript Proposal(GameManager gm, bool all = false)
    {
        // With all set, the wait lasts until every desk is in WaitBilling, not just one. Either
        // way the test fails if that does not happen within 40 at 0.1 steps.
        Assert.True(RunUntil(() => all ? gm.computers.All(Proposing) : gm.computers.Any(Proposing), 40, 0.1f));
        // When several desks are proposing, the one earliest in gm.computers is returned.
        return gm.computers.First(Proposing);
    }

    static bool Proposing(ComputerSetScript desk) => desk.State == PCState.WaitBilling;

    /// <summary>The desk part (by tag) nearest the desk.</summary>
    static Transform Part(ComputerSetScript desk, string tag) => Object.FindObjectsOfType<PickablesScript>()
        .Where(p => p.CompareTag(tag)).OrderBy(p => Vector3.Distance(p.transform.position, desk.transform.position)).First().transform;

    /// <summary>
    /// Loads the menu and runs it briefly so its objects exist and their start-up code has run
    /// before the test reads them.
    /// </summary>
    static void LoadMainMenu()
    {
        SceneManager.LoadScene(Scenes.MainMenuScene);
        PlayerLoop.RunFor(0.1f);
    }

    /// <summary>
    /// Play shows the fade panel, loads the warnet while the panel is still nearly opaque, then
    /// fades it to alpha 0 and hides it.
    /// </summary>
    [Fact]
    public void PlayFadesTheMainMenuIntoTheWarnet()
    {
        LoadMainMenu();
        var menu = Object.FindObjectOfType<MainMenuScript>();
        Assert.False(menu.settings.gameObject.activeSelf);
        Assert.Equal("v" + Application.version, menu.versionText.text);

        Click(menu, "Play");
        // The true argument includes inactive objects; the fade panel is looked up here and its
        // active state is then checked.
        var fade = Object.FindObjectsOfType<CanvasGroup>(true).Single(c => c.name == "FadePanel");
        Assert.True(fade.gameObject.activeSelf);
        Assert.True(RunUntil(() => GameManager.Instance != null, 1));
        // When GameManager.Instance first appears the panel is still almost opaque, so the scene
        // change happens behind it.
        Assert.True(fade.alpha > 0.9f);
        Assert.True(RunUntil(() => !fade.gameObject.activeSelf, 1));
        Assert.Equal(0, fade.alpha);
        Assert.Equal(Scenes.WarnetScene, SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// The delete button opens the confirmation panel. No closes it, and Yes empties SaveFolder and
    /// restores the starting save.
    /// </summary>
    [Fact]
    public void ConfirmationPanelOpensClosesAndDeleteResetsTheSaveAndQuitAsksToQuit()
    {
        LoadMainMenu();
        var menu = Object.FindObjectOfType<MainMenuScript>();
        var panel = Object.FindObjectsOfType<AnimationOpenClose>(true).Single(a => a.name == "ConfirmDelete").gameObject;
        // This PC build shows its delete-data and quit buttons and the hint.
        Assert.True(menu.hapusData.activeSelf && menu.tempHint.activeSelf);
        Click(menu, "DeleteData");
        Assert.True(panel.activeSelf);
        Click(panel.transform, "No");
        Assert.True(RunUntil(() => !panel.activeSelf, 1));

        var data = SaveLoadDataManager.Instance;
        data.SetMoney(999, true);
        // SetMoney with true has put at least one file in SaveFolder, so the empty folder after
        // Yes shows the delete removed it.
        Assert.NotEmpty(Directory.GetFiles(SaveFolder));
        Click(menu, "DeleteData");
        Click(panel.transform, "Yes");
        Assert.Empty(Directory.GetFiles(SaveFolder));
        // Starting money after a reset is 50000; the 999 set above is gone.
        Assert.Equal(50000, data.PlayerSaveData.Money);
        // Progress made after a reset is gone at the next one.
        data.AddItemOwned("poster-1");
        data.PlayerSaveData.QuestDatas[0].AddProgress();
        // The panel is not reopened here, so this Yes works on the panel from the previous click.
        Click(panel.transform, "Yes");
        Assert.Empty(data.PlayerSaveData.ListSkills);
        Assert.False(data.PlayerSaveData.QuestDatas[0].IsQuestStarted());

        Click(menu, "Quit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void FivePartsInATablesTriggerMakeANumberedStandbyDesk()
    {
        GameManager gm = LoadWarnet();
        // Instantiates the build item prefab with that id under WarnetItemParent, the way a placed
        // item is parented.
        GameObject Spawn(string id, Vector3 at) => Object.Instantiate(SceneInstance<DataManager>.Instance.GetBuildItemPrefab(id).Prefab,
            at, Quaternion.identity, gm.WarnetItemParent);
        // Beside the first desk: the two triggers overlap between x -1.2 and -1.1.
        var at = new Vector3(-0.3f, 0, 6);
        var desk = Spawn("meja-1", at).GetComponentInChildren<ComputerSetScript>();
        // Chair, monitor, keyboard and CPU go in now and the mouse later, so the desk first has
        // four of its five parts.
        Spawn("kursi-1", at + new Vector3(0, 0, -0.9f));
        Spawn("monitor-1", at + new Vector3(0, 0.8f, 0.1f));
        Spawn("keyboard-1", at + new Vector3(0, 0.8f, -0.2f));
        Spawn("cpu-1", at + new Vector3(0.5f, 0.8f, 0.1f));
        // The first desk's mouse, still in that desk, is ignored by this one.
        Part(gm.computers[0], "Mouse").position = new Vector3(-1.15f, 0.8f, 5.8f);
        // One physics tick lets the triggers see the new parts.
        PlayerLoop.Tick(0.02f);
        // With the mouse still missing, the desk stays NotReady and is not added: the list still
        // holds only the two scene desks.
        Assert.Equal(PCState.NotReady, desk.State);
        Assert.Equal(2, gm.computers.Count);
        // The only missing part is the mouse and the chair is placed, so the mouse icon shows its
        // first child and the chair icon its second.
        Assert.True(desk.mouseImg.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(desk.chairImg.transform.GetChild(1).gameObject.activeSelf);

        Spawn("mouse-1", at + new Vector3(0.35f, 0.8f, -0.2f));
        PlayerLoop.Tick(0.02f);
        // With all five parts, the desk becomes Standby and joins the list third, so its row and
        // table labels read 3 (counting from 1).
        Assert.Equal(PCState.Standby, desk.State);
        Assert.Same(desk, gm.computers[2]);
        Assert.Equal("PC #3", Row(desk).PCNumberText.text);
        Assert.Equal("3", desk.tableNumText[0].text);
        // The desk's canvas is hidden once it is Standby.
        Assert.False(desk.canvas.activeSelf);
        // The first desk is still Standby, so its mouse, though moved into the overlap, still
        // counts only for its own desk.
        Assert.Equal(PCState.Standby, gm.computers[0].State);
    }

    [Fact]
    public void LeavingPartUnregistersAndRenumbersAndAPickedUpTableFreesItsParts()
    {
        GameManager gm = LoadWarnet();
        var (first, second) = (gm.computers[0], gm.computers[1]);
        var keyboard = Part(first, "Keyboard");
        // Moves the keyboard well away from the first desk so it leaves that desk's trigger.
        keyboard.position = new Vector3(0, 0.2f, -4);
        PlayerLoop.Tick(0.02f);
        Assert.Equal(PCState.NotReady, first.State);
        Assert.False(keyboard.GetComponent<PickablesScript>().IsPartOfSet);
        Assert.False(first.tableNumCanvas[0].activeSelf);
        // Only the second desk is left, and it and its billing row are renumbered from 2 to 1.
        Assert.Equal(new[] { second }, gm.computers);
        Assert.Equal("1", second.tableNumText[0].text);
        Assert.Equal("PC #1", SceneInstance<BillingManager>.Instance.ListBillingPC.Single().PCNumberText.text);

        // What PlayerScript does when the player picks a table up.
        second.TablePickedUp();
        // Picking up a table takes its desk out of the list and frees all five of its parts.
        Assert.Empty(gm.computers);
        Assert.All(new[] { "Chair", "Monitor", "Keyboard", "Tower", "Mouse" },
            tag => Assert.False(Part(second, tag).GetComponent<PickablesScript>().IsPartOfSet));
    }

    /// <summary>
    /// Two customers are accepted with opposite runaway chances. The payer pays the start price at
    /// the end; the runner pays only when punched.
    /// </summary>
    [Fact]
    public void AcceptedCustomerPaysAtTheEndAndARunawayPaysOncePunched()
    {
        GameManager gm = LoadWarnet();
        // Reads what the monitor shows: the _BaseMap texture in the property block stored for the
        // screen's material slot.
        Texture Wallpaper(ComputerSetScript desk)
        {
            var screen = Part(desk, "Monitor").GetComponent<MonitorScreenScript>();
            var block = new MaterialPropertyBlock();
            screen.mesh.GetPropertyBlock(block, screen.screenMatIdx);
            return block.GetTexture("_BaseMap");
        }
        // The chained assignment sets both kid chances to 0, so no kids join these sessions.
        gm.percentageChanceSpawnBocahNonton = gm.percentageChanceSpawnBocahBerantem = 0;
        Proposal(gm, true);
        var (desk, other) = (gm.computers[0], gm.computers[1]);
        var (payer, runner) = (desk.customer, other.customer);
        Assert.Equal(CustomerState.OnPC, payer.state);
        Assert.Equal(Part(desk, "Chair").Cast<Transform>().First(t => t.name == "SitPosition").position, payer.transform.position);
        float price = gm.GetInitialBillingPrice(desk.billingDuration, 0, false);
        float runnerPrice = gm.GetInitialBillingPrice(other.billingDuration, 0, false);
        // The row shows the package in units of 60 of billingDuration; for example, 120 gives
        // "Paket 2 jam".
        Assert.Equal($"Paket {desk.billingDuration / 60} jam", Row(desk).ProposalText.text);
        Assert.Equal("Lp" + price.CurrencyDigit(), Row(desk).PriceText.text);
        Assert.Same(gm.waitBillingWallpaper.texture, Wallpaper(desk));

        // A 0 and a 100 chance make the payer always pay and the runner always run, so the money
        // checks below are exact.
        payer.percentageChanceKabur = 0;
        runner.percentageChanceKabur = 100;
        Click(Row(desk), "Accept");
        Click(Row(other), "Accept");
        // Closed: no new customers, blackouts or outages while the sessions run.
        Click(Object.FindObjectOfType<OPWarnetScreenScript>(), "Close");
        Assert.Equal(PCState.InUse, desk.State);
        Assert.Contains(Wallpaper(desk), gm.inUseWallpaper.Select(w => w.texture));
        // Ten units of time pass at 0.1 steps.
        PlayerLoop.RunFor(10, 0.1f);
        // The fill should fall by elapsed time over billingDuration, give or take 0.5. With a
        // duration of 120 it must lie between 1 - 10.5/120 = 0.9125 and 1 - 9.5/120 ≈ 0.9208.
        Assert.InRange(Row(desk).BillingFill.value, 1 - 10.5f / desk.billingDuration, 1 - 9.5f / desk.billingDuration);

        float money = gm.Money;
        Assert.True(RunUntil(() => desk.State == PCState.Standby && other.State == PCState.Standby, 200, 0.1f));
        // Money rises by the payer's price only; the runner has paid nothing yet.
        Assert.Equal(money + price, gm.Money);
        // The reaction shows the price in thousands; for example, 41000 gives "Lp41K".
        Assert.Equal($"Lp{price / 1000}K", payer.reactionCanvas.bayarText.text);
        Assert.Same(gm.offWallpaper.texture, Wallpaper(desk));
        Assert.Equal("CustomerKabur", runner.tag);
        // Two punches land on the runner (PlayerScript.HitEvent); only the first collects.
        runner.DitonjokPasKabur();
        runner.DitonjokPasKabur();
        // The two punches add runnerPrice once, not twice.
        Assert.Equal(money + price + runnerPrice, gm.Money);
        // Destroyed objects compare equal to null through UnityEngine.Object's == operator, so
        // this waits for both customers to leave and be destroyed.
        Assert.True(RunUntil(() => payer == null && runner == null, 30, 0.1f));
    }

    /// <summary>
    /// Reject ends a proposal at once. After Accept, only a chair speed above
    /// chairVelocityThreshold ends the session.
    /// </summary>
    [Fact]
    public void RejectingOrKnockingTheChairHardEndsTheSession()
    {
        GameManager gm = LoadWarnet();
        Proposal(gm, true);
        var (rejected, knocked) = (gm.computers[0], gm.computers[1]);
        var (left, sent) = (rejected.customer, knocked.customer);
        Click(Row(rejected), "Reject");
        Assert.Equal(PCState.Standby, rejected.State);
        Assert.Equal(CustomerState.Exit, left.state);
        Assert.True(Row(rejected).BillingKosongParent.activeSelf);

        Click(Row(knocked), "Accept");
        var chair = Part(knocked, "Chair").GetComponent<Rigidbody>();
        // Three quarters of the threshold is too slow, so the session goes on.
        chair.velocity = new Vector3(gm.chairVelocityThreshold * 0.75f, 0, 0);
        PlayerLoop.Tick(0.02f);
        Assert.Equal(PCState.InUse, knocked.State);
        // One and a half times the threshold ends it: the desk goes to Standby and its customer
        // leaves.
        chair.velocity = new Vector3(gm.chairVelocityThreshold * 1.5f, 0, 0);
        PlayerLoop.Tick(0.02f);
        Assert.Equal(PCState.Standby, knocked.State);
        Assert.Equal(CustomerState.Exit, sent.state);
        Assert.True(RunUntil(() => left == null && sent == null, 30, 0.1f));
    }

    [Fact]
    public void SchoolKidSitsAtItsSeatAndASultanIsBilledTheSultanPrice()
    {
        GameManager gm = LoadWarnet();
        // The first customer must be a school kid (sultan chance 0, kid chance 100). Only after
        // that are the sultan skill and a 100 sultan chance set, so the next customer is a sultan.
        gm.sultanSpawnChance = 0;
        gm.bocahSMPSpawnChance = 100;
        Assert.True(RunUntil(() => gm.computers.Any(c => c.customer != null), 20, 0.1f));
        var kidDesk = gm.computers.First(c => c.customer != null);
        gm.SetSkills(GameManager.ITEM_SULTAN_ID);
        gm.sultanSpawnChance = 100;
        Proposal(gm, true);
        var sultanDesk = gm.computers.First(c => c != kidDesk);

        Assert.True(kidDesk.customer.isBocahSMP);
        Assert.Equal(Part(kidDesk, "Chair").Cast<Transform>().First(t => t.name == "BocahSMPSitPosition").position, kidDesk.customer.transform.position);
        Assert.True(sultanDesk.customer.isSultan);
        // A sultan's proposal is the normal start price times sultanPriceMultiplier.
        float price = gm.GetInitialBillingPrice(sultanDesk.billingDuration, 0, false) * gm.sultanPriceMultiplier;
        Assert.Equal("Lp" + price.CurrencyDigit(), Row(sultanDesk).PriceText.text);
    }

    [Fact]
    public void BillAddsTheBonusTimesSultanMultiplierAndAnAngryCustomerPaysItsShare()
    {
        GameManager gm = LoadWarnet();
        float money = gm.Money;
        // Same duration and bonus: 41000 plain, and 123000 with the sultan flag, three times as
        // much.
        Assert.Equal(41000, gm.GetInitialBillingPrice(120, 1000, false));
        Assert.Equal(123000, gm.GetInitialBillingPrice(120, 1000, true));
        Assert.Equal(41000, gm.PayBilling(120, 1000, false, false));
        // With both flags set, the sultan price of 123000 is halved to 61500, so the two bills add
        // 41000 + 61500 = 102500 to the money.
        Assert.Equal(61500, gm.PayBilling(120, 1000, true, true));
        Assert.Equal(money + 102500, gm.Money);
    }

    [Fact]
    public void ScreenButtonsOpenAndCloseAndItsTriggerSwitchesToTheWarnetCamera()
    {
        GameManager gm = LoadWarnet();
        var op = Object.FindObjectOfType<OPWarnetScreenScript>();
        GameObject Child(string name) => op.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
        // True if any of the three ad panels is showing; they are hidden at first and while the
        // screen is in use.
        bool AdShown() => new[] { "FreeMoney", "FreeDekor", "Midnight" }.Any(n => Child(n).activeSelf);
        Assert.True(gm.IsWarnetOpen);
        Assert.False(AdShown());

        Click(op, "Close");
        Assert.False(gm.IsWarnetOpen);
        Assert.True(Child("SelectedClose").activeSelf);
        Assert.False(Child("SelectedOpen").activeSelf);
        // The Close button is greyed while the warnet is closed.
        Assert.Equal(Color.grey, Child("Close").GetComponent<Image>().color);
        // Running past the longest customer call time plus 2 shows that no customer arrives while
        // closed.
        PlayerLoop.RunFor(gm.maxCustomerCallDur + 2, 0.1f);
        Assert.All(gm.computers, desk => Assert.Equal(PCState.Standby, desk.State));
        Click(op, "Open");
        Assert.True(gm.IsWarnetOpen);
        Assert.True(Child("SelectedOpen").activeSelf);
        gm.Money += 1234567;
        // Starting money of 50000 plus 1234567 gives 1284567, shown with dots between groups of
        // three digits.
        Assert.Equal("Lp1.284.567", op.MoneyText.text);

        var player = gm.playerInteractScript;
        // Puts the player inside the screen's trigger, and the tick lets the trigger register it
        // before E is pressed.
        player.transform.position = new Vector3(-5, 0, 1);
        PlayerLoop.Tick(0.02f);
        Input.Press(KeyCode.E);
        PlayerLoop.Tick(0.02f);
        // On the screen, the warnet camera is on, the cursor is free and walking is off; a second
        // E reverses all three.
        Assert.True(gm.PlayerScript.WarnetCamera.enabled);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.False(gm.playerFirstPersonController.enabled);
        Assert.False(AdShown());
        Input.Press(KeyCode.E);
        PlayerLoop.Tick(0.02f);
        Assert.False(gm.PlayerScript.WarnetCamera.enabled);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.True(gm.playerFirstPersonController.enabled);

        // Walking off the trigger while on the screen leaves it too.
        Input.Press(KeyCode.E);
        PlayerLoop.Tick(0.02f);
        // Leaving the trigger while on the screen also switches back to the walking camera.
        player.transform.position = new Vector3(0, 0, 1);
        PlayerLoop.Tick(0.02f);
        Assert.False(gm.PlayerScript.WarnetCamera.enabled);
        Assert.True(gm.playerFirstPersonController.enabled);
    }

    [Fact]
    public void AppWindowsStartClosedAndTheScreensButtonsOpenAndCloseThem()
    {
        GameManager gm = LoadWarnet();
        var op = Object.FindObjectOfType<OPWarnetScreenScript>();
        GameObject Child(string name) => op.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
        // Sets the clock just short of 24, so the one-second run below passes midnight before the
        // windows are checked.
        gm.dayNightManager.timeOfDay = 23.99f;
        PlayerLoop.RunFor(1);
        // Each tuple holds an open button, its window, its close button and a text in the window
        // that must not be empty.
        foreach (var (open, window, close, label) in new[]
        {
            ("OpenGaji", "GajiWindow", "CloseGaji", "SatpamPay"), ("OpenRouter", "RouterWindow", "CloseRouter", "Description1"),
            ("MoneyGameButton", "CasinoWindow", "CloseCasino", "CasinoLowPrice"), ("BlackMarketIcon", "Items", "CloseBlackMarket", "Title"),
        })
        {
            Assert.False(Child(window).activeSelf);
            Click(op, open);
            Assert.True(Child(window).activeSelf);
            Assert.NotEmpty(Child(window).GetComponentsInChildren<TMPro.TextMeshProUGUI>().First(t => t.name == label).text);
            Click(op, close);
            Assert.False(Child(window).activeSelf);
        }
        Click(op, "PCGameButton");
        // The PC game button fills the casino list with three items.
        Assert.Equal(3, Object.FindObjectsOfType<UICasinoItem>().Length);
    }

    /// <summary>
    /// A fighting kid pair cuts power to the other desks, shown as MatiListrik, until one kid is
    /// punched.
    /// </summary>
    [Fact]
    public void KidPairFightsAndDarkensTheOtherDesksUntilOneIsPunched()
    {
        GameManager gm = LoadWarnet();
        gm.percentageChanceSpawnBocahNonton = 0;
        gm.percentageChanceSpawnBocahBerantem = 100;
        var desk = Proposal(gm);
        var other = gm.computers.Single(c => c != desk);
        Click(Row(desk), "Accept");
        Assert.True(RunUntil(() => gm.IsLagiBerantem, 30, 0.1f));
        Assert.Equal(CustomerState.Berantem, desk.bocah1.state);
        Assert.Equal(CustomerState.Berantem, desk.bocah2.state);
        Assert.Equal(PCState.MatiListrik, other.State);
        Assert.Equal(PCState.InUse, desk.State);
        // Picks the particle system whose parent is the instantiated FightEffect clone.
        var effect = Object.FindObjectsOfType<ParticleSystem>().Single(p => p.transform.parent.name == "FightEffect(Clone)");
        effect.Play(); // it plays on awake in the engine

        var kid = desk.bocah1;
        kid.BocahDipukulKabur(); // the player's punch lands (PlayerScript.HitEvent)
        Assert.False(gm.IsLagiBerantem);
        Assert.Equal(PCState.Standby, other.State);
        // Ending the fight stops the effect and powers the other desk back to Standby.
        Assert.False(effect.isPlaying);
        Assert.Equal(CustomerState.Exit, kid.state);
        // Punching one kid sends it off and also clears the desk's second kid.
        Assert.Null(desk.bocah2);
    }

    [Fact]
    public void FightEndsWhenItsSessionEndsOrABlackoutSendsTheKidsAway()
    {
        GameManager gm = LoadWarnet();
        gm.percentageChanceSpawnBocahNonton = 0;
        gm.percentageChanceSpawnBocahBerantem = 100;
        gm.bocahSMPSpawnChance = 0; // no teacher comes for a pupil
        var desk = Proposal(gm);
        var other = gm.computers.Single(c => c != desk);
        Click(Row(desk), "Accept");
        Assert.True(RunUntil(() => gm.IsLagiBerantem, 30, 0.1f));
        // Setting the timer to billingDuration makes the next tick end the session, which also
        // ends the fight.
        desk.timer = desk.billingDuration;
        PlayerLoop.Tick(0.02f);
        Assert.False(gm.IsLagiBerantem);
        Assert.Equal(PCState.Standby, other.State);

        Assert.True(RunUntil(() => desk.State == PCState.WaitBilling, 40, 0.1f));
        Click(Row(desk), "Accept");
        Assert.True(RunUntil(() => gm.IsLagiBerantem, 30, 0.1f));
        // Switching the lights off and on again is enough to send the kids away, end the fight and
        // leave every desk Standby.
        gm.IsMatiLampu = true;
        gm.IsMatiLampu = false;
        Assert.False(gm.IsLagiBerantem);
        Assert.All(gm.computers, c => Assert.Equal(PCState.Standby, c.State));
    }

    [Fact]
    public void NextSessionsWatcherAngersItsCustomerOnlyAfterItsOwnDelay()
    {
        GameManager gm = LoadWarnet();
        gm.percentageChanceSpawnBocahNonton = 100;
        gm.bocahSMPSpawnChance = 0; // no teacher comes for a pupil
        var desk = Proposal(gm);
        Click(Row(desk), "Accept");
        // A watcher makes the customer angry within delayDitontonSampeMarah plus 10.
        Assert.True(RunUntil(() => desk.customer.IsAngry, gm.delayDitontonSampeMarah + 10, 0.1f));
        desk.timer = desk.billingDuration;
        Assert.True(RunUntil(() => desk.State == PCState.WaitBilling, 40, 0.1f));
        Click(Row(desk), "Accept");
        // The next session's watcher starts its own delay: one unit of time after it sits, the new
        // customer is not angry.
        Assert.True(RunUntil(() => desk.bocah1.state == CustomerState.OnPC, 10, 0.1f));
        PlayerLoop.RunFor(1, 0.1f);
        Assert.False(desk.customer.IsAngry);
    }

    [Fact]
    public void WatcherAngersTheCustomerAndPunchingItCalmsUnlessTheInternetIsDown()
    {
        GameManager gm = LoadWarnet();
        gm.percentageChanceSpawnBocahNonton = 100;
        Proposal(gm, true);
        var (a, b) = (gm.computers[0], gm.computers[1]);
        Click(Row(a), "Accept");
        Click(Row(b), "Accept");
        // A watching kid comes alone, so the desk has no second kid.
        Assert.Null(a.bocah2);
        Assert.True(RunUntil(() => a.bocah1.state == CustomerState.OnPC, 10, 0.1f));
        // One unit before the delay, neither customer is angry yet; both are within 3 units more.
        PlayerLoop.RunFor(gm.delayDitontonSampeMarah - 1, 0.1f);
        Assert.False(a.customer.IsAngry);
        Assert.True(RunUntil(() => a.customer.IsAngry && b.customer.IsAngry, 3, 0.1f));

        // With the internet down, punching the watcher removes it but leaves its customer angry;
        // once the internet is back, a punch calms the customer.
        gm.IsInternetMati = true;
        a.bocah1.BocahDipukulKabur();
        Assert.Null(a.bocah1);
        Assert.True(a.customer.IsAngry);
        gm.IsInternetMati = false;
        b.bocah1.BocahDipukulKabur();
        Assert.False(b.customer.IsAngry);
    }

    [Fact]
    public void NoKidComesToADeskAtNight()
    {
        GameManager gm = LoadWarnet();
        gm.percentageChanceSpawnBocahNonton = 100;
        // One hour past nightStartsDayEnds counts as night, and then no kid is sent to the desk
        // even at a 100 chance.
        gm.dayNightManager.timeOfDay = gm.dayNightManager.nightStartsDayEnds + 1;
        var desk = Proposal(gm);
        Assert.True(gm.dayNightManager.IsNight);
        Click(Row(desk), "Accept");
        Assert.Equal(PCState.InUse, desk.State);
        Assert.Null(desk.bocah1);
    }

    [Fact]
    public void HiredMotherHitsKidsInHerAreaThenWalksHerChatSpots()
    {
        GameManager gm = LoadWarnet();
        var mom = gm.emakScript;
        var quests = Singleton<QuestManager>.Instance;
        // The mother works only after her quest has started and she is unlocked.
        quests.StartQuest(QuestManager.QUEST_EMAK_1_ID);
        gm.SetNPCUnlock(QuestNPCType.Emak);
        gm.percentageChanceSpawnBocahNonton = 100;
        var desk = Proposal(gm);
        Click(Row(desk), "Accept");
        var kid = desk.bocah1;
        // She walks to the watching kid and sets her hit trigger.
        Assert.True(RunUntil(() => mom.State == EmakState.HitBocah, 30, 0.1f));
        Assert.True(mom.GetComponent<Animator>().GetTrigger("hit"));

        // Her hit animation's events.
        mom.HitBocah();
        mom.FinishHit();
        Assert.Equal(CustomerState.Exit, kid.state);
        Assert.Equal(EmakState.WalkBack, mom.State);
        kid.BocahDipukulKabur();
        // Her hit counts once toward her first quest. The later punch on the same kid adds
        // nothing.
        Assert.Equal(1, quests.GetQuestData(QuestManager.QUEST_EMAK_1_ID).CurrentProgress);

        // After hitting she walks back and idles, then reaches her first chat spot, within 0.5 of
        // it.
        Assert.True(RunUntil(() => mom.State == EmakState.Ngobrol, mom.diemDiIdleDur + 20, 0.1f));
        Assert.True(Vector3.Distance(mom.transform.position, mom.ngobrolPos[0].position) < 0.5f);
    }
}
