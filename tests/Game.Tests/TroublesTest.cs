/*
 * Starts each trouble in the warnet scene by forcing its spawn chance to 100 with a short
 * interval, by setting its flag, or by spawning it directly. Each is then ended the way the game
 * does: by player input, by a hired NPC or by a payment. Most tests set the chance back to 0 once
 * the first trouble runs, so that no second one starts midway. Hired NPCs' hits, like the player's
 * punches, are landed by calling their animation events directly. Several checks read the player
 * save data for state that a reload must bring back.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The warnet's troubles (blackout, outage, bombers, tuyul, ghost, police) and the helpers that end them.</summary>
public class TroublesTest : SceneTest
{
    static PlayerSaveData Save => SaveLoadDataManager.Instance.PlayerSaveData;

    /// <summary>
    /// Clicks every active button with the name, not just the first. A name with no active button
    /// is a silent no-op, so a following assertion is what catches it.
    /// </summary>
    static void Click(string button) =>
        Object.FindObjectsOfType<Button>().Where(b => b.name == button).ToList().ForEach(b => b.OnPointerClick(new PointerEventData(null)));

    /// <summary>
    /// First throws if no active text carries the name.
    /// </summary>
    static string Text(string name) => Object.FindObjectsOfType<TextMeshProUGUI>().First(t => t.name == name).text;

    static void Press(KeyCode key)
    {
        Input.Press(key);
        // A press is followed by a single 0.02 s tick.
        PlayerLoop.Tick(0.02f);
    }

    /// <summary>Stands in front of the target and punches; the hands' animation events land the hit.</summary>
    static void Punch(Transform target)
    {
        // The player stands 1.5 before the target on z and faces +z, the punch's direction.
        Player.position = target.position + new Vector3(0, 0, -1.5f);
        Player.rotation = Quaternion.identity;
        Press(KeyCode.Mouse1);
        var hands = Object.FindObjectOfType<AnimEventScript>();
        // The hands' Hit and ReadyToHit events are called right after the press, instead of
        // waiting for the animation.
        hands.Hit();
        hands.ReadyToHit();
    }

    static T Await<T>() where T : Object
    {
        // Waits up to 2 s for one to exist. The assertion fails the test rather than letting the
        // method return null.
        Assert.True(RunUntil(() => Object.FindObjectOfType<T>() != null, 2));
        return Object.FindObjectOfType<T>();
    }

    static void Night(GameManager gm)
    {
        // Hour 22, followed by one tick so the scene reacts to the time.
        gm.dayNightManager.timeOfDay = 22;
        PlayerLoop.Tick(0.02f);
    }

    [Fact]
    public void RandomBlackoutDarkensDesksAndFourWiresInTheElectricBoxEndIt()
    {
        GameManager gm = LoadWarnet();
        Singleton<QuestManager>.Instance.StartQuest(QuestManager.QUEST_LISTRIK_1_ID);
        var box = Object.FindObjectOfType<OnTriggerEnterElectricBox>();
        // Waits up to 15 s for a customer, so the blackout can be seen to remove him.
        Assert.True(RunUntil(() => gm.computers.Any(c => c.customer != null), 15));
        Player.position = box.transform.position - Vector3.up;
        // Without a blackout, E leaves the panel shut.
        Press(KeyCode.E);
        Assert.False(box.AmogusPanel.activeSelf);

        // A duration of 1 s with chance 100 forces a blackout within 2 s. Chance 0 afterwards
        // stops another from starting while the wires are being fixed.
        gm.matiLampuDurSec = 1;
        gm.matiLampuChance = 100;
        Assert.True(RunUntil(() => gm.IsMatiLampu, 2));
        gm.matiLampuChance = 0;
        // Every desk goes dark and loses its customer.
        Assert.All(gm.computers, c => Assert.True(c.State == PCState.MatiListrik && c.customer == null));

        Press(KeyCode.E);
        Assert.True(box.AmogusPanel.activeSelf && gm.PlayerScript.IsDisableFirstPerson);
        // One wire is not enough. The fourth ends the blackout, every desk returns to Standby and
        // the quest gains one step.
        Click("Connect0");
        Assert.True(gm.IsMatiLampu);
        Click("Connect1");
        Click("Connect2");
        Click("Connect3");
        Assert.False(gm.IsMatiLampu);
        Assert.All(gm.computers, c => Assert.Equal(PCState.Standby, c.State));
        Assert.Equal(1, Progress(QuestManager.QUEST_LISTRIK_1_ID));
        Press(KeyCode.E);
        Assert.False(box.AmogusPanel.activeSelf || gm.PlayerScript.IsDisableFirstPerson);
    }

    [Fact]
    public void ElectricBoxPressedWhileLockedStaysShutWhenThePlayerLeavesAfterABlackout()
    {
        GameManager gm = LoadWarnet();
        var box = Object.FindObjectOfType<OnTriggerEnterElectricBox>();
        Player.position = box.transform.position - Vector3.up;
        // The first E, before the blackout, does nothing. After the blackout, E opens the panel.
        // One more E and a step away leave the panel shut with first person back on.
        Press(KeyCode.E);
        gm.IsMatiLampu = true;
        Press(KeyCode.E);
        Assert.True(box.AmogusPanel.activeSelf);
        Press(KeyCode.E);
        Player.position = Vector3.zero;
        PlayerLoop.Tick(0.02f);
        Assert.False(box.AmogusPanel.activeSelf || gm.PlayerScript.IsDisableFirstPerson);
    }

    [Fact]
    public void WiresMustTotalExactlyFourReopeningRestartsThemAndADeskFinishedInTheDarkStartsDark()
    {
        GameManager gm = LoadWarnet();
        var box = Object.FindObjectOfType<OnTriggerEnterElectricBox>();
        gm.IsMatiLampu = true;
        // Six parts of a desk are placed relative to (-3, 0, 2): the meja at (-3, 0, 2), the kursi
        // at (-3, 0, 1.1) and the cpu at (-2.5, 0.8, 2.1).
        var parts = new[] { ("meja-1", 0f, 0f, 0f), ("kursi-1", 0f, 0f, -0.9f), ("monitor-1", 0f, 0.8f, 0.1f), ("keyboard-1", 0f, 0.8f, -0.2f), ("cpu-1", 0.5f, 0.8f, 0.1f), ("mouse-1", 0.35f, 0.8f, -0.2f) };
        foreach (var (id, x, y, z) in parts)
            Object.Instantiate(SceneInstance<DataManager>.Instance.GetBuildItemPrefab(id).Prefab, new Vector3(x - 3, y, z + 2), Quaternion.identity, gm.WarnetItemParent);
        Player.position = box.transform.position - Vector3.up;
        PlayerLoop.Tick(0.02f);
        // The desk completed during the blackout is computers[2], and it starts dark.
        Assert.Equal(PCState.MatiListrik, gm.computers[2].State);

        Press(KeyCode.E);
        // Three connections followed by SwitchChange(2) still leave the blackout on.
        Click("Connect0");
        Click("Connect1");
        Click("Connect2");
        box.SwitchChange(2);
        Assert.True(gm.IsMatiLampu);
        // Closing and reopening the panel starts the wires over. All four clicks are needed again,
        // and then the blackout ends.
        Press(KeyCode.E);
        Press(KeyCode.E);
        Click("Connect0");
        Click("Connect1");
        Click("Connect2");
        Click("Connect3");
        Assert.False(gm.IsMatiLampu);
        // The desk that started dark returns to Standby.
        Assert.Equal(PCState.Standby, gm.computers[2].State);
    }

    [Fact]
    public void HiredElectricianEndsTheBlackoutKeepsThePowerOnAndStopsWhenHisPaidTimeRunsOut()
    {
        GameManager gm = LoadWarnet();
        var man = gm.TukangListrikScript;
        gm.IsMatiLampu = true;
        // Unlocking puts the electrician to work. Once he is Idle, within 5 s, the blackout is
        // over.
        gm.UnlockNPC(QuestNPCType.Listrik);
        Assert.True(RunUntil(() => man.State == SatpamState.Idle, 5));
        Assert.False(gm.IsMatiLampu);
        // Even with chance 100 and a 0.5 s interval, no blackout is on after 1 s while he works.
        gm.matiLampuDurSec = 0.5f;
        gm.matiLampuChance = 100;
        PlayerLoop.RunFor(1);
        Assert.False(gm.IsMatiLampu);

        Click("OpenGaji");
        PlayerLoop.Tick(0.02f);
        // Right after opening, the timer reads between 00:09:50 and 00:09:59.
        Assert.Matches("^00:09:5[0-9]$", Text("ListrikTimer"));
        // With his paid time cut to 0.5 s, it runs out within 1 s.
        man.timerPay = 0.5f;
        PlayerLoop.RunFor(1);
        Assert.Equal(SatpamState.Unpaid, man.State);
        Assert.True(man.canvasReactionGaji.activeSelf);

        // 200,000 down to 50,000 puts his pay at 150,000, and the timer then reads 7:59 or 8:00.
        gm.Money = 200000;
        Click("PayListrik");
        PlayerLoop.Tick(0.02f);
        Assert.Equal(50000, gm.Money);
        Assert.Matches("^00:0(7:59|8:00)$", Text("ListrikTimer"));
        Assert.Equal(SatpamState.Idle, man.State);
        Assert.False(man.canvasReactionGaji.activeSelf);
    }

    [Fact]
    public void SalaryIsPaidOnlyWithMoreMoneyThanItsCostAndPutsTheUnpaidGuardBackToWork()
    {
        GameManager gm = LoadWarnet();
        var guard = gm.SatpamScript;
        // With his paid time cut to 0.1 s, the guard is Unpaid with his reaction shown within 0.5
        // s.
        gm.SetNPCUnlock(QuestNPCType.Satpam);
        guard.timerPay = 0.1f;
        PlayerLoop.RunFor(0.5f);
        Assert.Equal(SatpamState.Unpaid, guard.State);
        Assert.True(guard.canvasReaction.activeSelf);

        // The guard's pay is 100,000, as shown below, so holding exactly that amount fails with
        // the duck sound.
        gm.Money = 100000;
        Click("OpenGaji");
        Click("PaySatpam");
        Assert.Equal("duck", Sfx.lastPlayed.name);
        Assert.Equal(SatpamState.Unpaid, guard.State);
        // Likewise the electrician's 150,000 with 150,000 held: no money is taken, and his timer
        // stays at 600.
        gm.Money = 150000;
        Click("PayListrik");
        Assert.Equal("duck", Sfx.lastPlayed.name);
        Assert.Equal(150000, gm.Money);
        Assert.Equal(600, gm.TukangListrikScript.timerPay);

        // With 150,000 held, the guard's 100,000 is paid, leaving 50,000. His timer restarts at
        // 300 and he is Idle.
        Click("PaySatpam");
        Assert.Equal("cash", Sfx.lastPlayed.name);
        Assert.Equal(50000, gm.Money);
        Assert.InRange(guard.timerPay, 299.9f, 300);
        Assert.Equal(SatpamState.Idle, guard.State);
        Assert.False(guard.canvasReaction.activeSelf);
    }

    [Fact]
    public void OutageAngersSeatedCustomersAndTheCalledTechnicianWalksOverAndFixesIt()
    {
        GameManager gm = LoadWarnet();
        var tech = Object.FindObjectOfType<InternetNPCScript>();
        Vector3 post = tech.transform.position;
        // Up to 60 s for a desk waiting for billing. Accept then seats the customer.
        Assert.True(RunUntil(() => gm.computers.Any(c => c.State == PCState.WaitBilling), 60));
        var desk = gm.computers.First(c => c.State == PCState.WaitBilling);
        Click("Accept");
        Assert.False(desk.customer.IsAngry);
        // The outage is forced within 1 s, and the seated customer turns angry.
        gm.internetMatiDurSec = 0.1f;
        gm.internetMatiChance = 100;
        Assert.True(RunUntil(() => gm.IsInternetMati, 1));
        gm.internetMatiChance = 0;
        Assert.True(desk.customer.IsAngry);

        gm.Money = 100000;
        // Tier 0 costs 50,000 of the 100,000 held. A second call while the first is under way
        // plays the duck sound and charges nothing. Tier 0 walks at speed 1.
        Click("CallTechnician0");
        Click("CallTechnician0");
        Assert.Equal("duck", Sfx.lastPlayed.name);
        Assert.Equal(50000, gm.Money);
        Assert.Equal(1, tech.GetComponent<NavMeshAgent>().speed);
        // He fixes for about 3 s: the outage still holds 2.9 s in and ends within 0.2 s more.
        Assert.True(RunUntil(() => tech.State == TeknisiInternetState.Fixing, 25));
        PlayerLoop.RunFor(2.9f);
        Assert.True(gm.IsInternetMati);
        Assert.True(RunUntil(() => !gm.IsInternetMati, 0.2f));
        Assert.True(RunUntil(() => tech.State == TeknisiInternetState.Standby, 25));
        // He returns to within 0.5 of where he started.
        Assert.True(Vector3.Distance(post, tech.transform.position) < 0.5f);
    }

    [Fact]
    public void TechnicianTierSetsPriceAndSpeedAndACallWithoutOutageOnlySaysTheRouterIsFine()
    {
        GameManager gm = LoadWarnet();
        var tech = Object.FindObjectOfType<InternetNPCScript>();
        gm.Money = 1000000;
        // With no outage, the call only shows the popup and plays the duck sound. The money stays
        // at 1,000,000.
        Click("CallTechnician2");
        Assert.Equal("duck", Sfx.lastPlayed.name);
        Assert.Equal("Routernya tidak ada masalah", Text("PopUpText"));
        Assert.Equal(1000000, gm.Money);

        gm.IsInternetMati = true;
        // Tier 2 costs 690,000, from 1,000,000 to 310,000. It puts him at the router at once, and
        // he fixes the outage within 3.1 s.
        Click("CallTechnician2");
        Assert.Equal(310000, gm.Money);
        Assert.Equal(TeknisiInternetState.Fixing, tech.State);
        Assert.Equal(tech.routerPos.position, tech.transform.position);
        Assert.True(RunUntil(() => !gm.IsInternetMati, 3.1f));

        gm.IsInternetMati = true;
        // Tier 1 costs 250,000, from 310,000 to 60,000, and sets his speed to 3.5.
        Click("CallTechnician1");
        Assert.Equal(60000, gm.Money);
        Assert.Equal(3.5f, tech.GetComponent<NavMeshAgent>().speed);
    }

    [Fact]
    public void RouterUpgradeNeedsItsPriceShowsItsAntennaAndLowersTheChanceShownAlsoAfterReload()
    {
        GameManager gm = LoadWarnet();
        // Passing true includes inactive objects, so the antenna is found while it is hidden.
        var antenna = Object.FindObjectsOfType<Transform>(true).First(t => t.name == "Antenna1").gameObject;
        Click("OpenRouter");
        // The chance reads 20% at first. One below the 2,000,000 price fails with the duck sound,
        // and no antenna shows.
        Assert.Equal("20%", Text("Chance"));
        gm.Money = 1999999;
        Click("BuyRouter0");
        Assert.Equal("duck", Sfx.lastPlayed.name);
        Assert.False(antenna.activeSelf);

        // Exactly 2,000,000 buys the router: the antenna shows, and the chance drops to 12%.
        gm.Money = 2000000;
        Click("BuyRouter0");
        Assert.Equal(0, gm.Money);
        Assert.True(antenna.activeSelf);
        Assert.Equal("12%", Text("Chance"));
        // A fresh load, with no SaveAll called here, must still show 12%.
        LoadWarnet();
        Click("OpenRouter");
        Assert.Equal("12%", Text("Chance"));
    }

    [Fact]
    public void BomberExplodesAtItsTargetAndThePaidGuardBeatsTheNextOnHisAnimationEvents()
    {
        GameManager gm = LoadWarnet();
        Singleton<QuestManager>.Instance.StartQuest(QuestManager.QUEST_SATPAM_1_ID);
        // The spawn is forced within Await's 2 s, then the chance goes to 0 so only this bomber
        // comes.
        gm.bomberSpawnDurSec = 0.1f;
        gm.bomberSpawnChance = 100;
        var bomber = Await<BomberNPCScript>();
        gm.bomberSpawnChance = 0;
        var target = bomber.bomberTarget;
        // A kardus with a Rigidbody placed at the target, to show that the blast moves things.
        var crate = Object.Instantiate(SceneInstance<DataManager>.Instance.GetBuildItemPrefab("kardus").Prefab, target.position, Quaternion.identity).GetComponent<Rigidbody>();
        // Within 15 s he dies within distToExplode of the target, the crate moves, and an
        // Explosion object appears. His own blast adds no quest progress.
        Assert.True(RunUntil(() => bomber.GetComponent<HealthController>().isDead, 15));
        Assert.True(Vector3.Distance(bomber.transform.position, target.position) <= bomber.distToExplode);
        Assert.NotEqual(Vector3.zero, crate.velocity);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("Explosion"));
        Assert.Equal(0, Progress(QuestManager.QUEST_SATPAM_1_ID));

        var guard = gm.SatpamScript;
        gm.SetNPCUnlock(QuestNPCType.Satpam);
        // The unlocked guard goes after the next bomber at the same target. His hit and finish
        // events, called directly, kill it and add one guard quest step, and then he returns to
        // Idle.
        var next = gm.customerSpawner.SpawnBomber(target).GetComponent<HealthController>();
        Assert.True(RunUntil(() => guard.State == SatpamState.HitBomber, 10));
        guard.HitBomber();
        guard.FinishHit();
        Assert.True(next.isDead);
        Assert.Equal(1, Progress(QuestManager.QUEST_SATPAM_1_ID));
        Assert.True(RunUntil(() => guard.State == SatpamState.Idle, 10));
    }

    [Fact]
    public void PunchedBomberDiesAsARagdollCountsForTheGuardQuestAndIsGoneAfterDeathDelay()
    {
        GameManager gm = LoadWarnet();
        Singleton<QuestManager>.Instance.StartQuest(QuestManager.QUEST_SATPAM_1_ID);
        var target = gm.customerSpawner.bomberTargetRoom1[0];
        var hc = gm.customerSpawner.SpawnBomber(target).GetComponent<HealthController>();
        // Waits until the bomber's voice plays before punching.
        Assert.True(RunUntil(() => hc.GetComponent<AudioSource>().isPlaying, 10));
        // Two punches leave him alive, and the third kills him.
        Punch(hc.transform);
        Punch(hc.transform);
        Assert.False(hc.isDead);
        Punch(hc.transform);
        Assert.True(hc.isDead);
        Assert.Equal(1, Progress(QuestManager.QUEST_SATPAM_1_ID));
        // The guard is not hired yet: the death does not set him to work, and his pay does not run down.
        Assert.Equal(SatpamState.NotHired, gm.SatpamScript.State);
        // He is Dead, with the mesh's collider on and its Rigidbody no longer kinematic.
        Assert.Equal(Save.SatpamDuration, gm.SatpamScript.timerPay);
        Assert.True(hc.mesh.GetComponent<Collider>().enabled && !hc.mesh.GetComponent<Rigidbody>().isKinematic);
        // He is still there 0.2 s before DeathDelay and gone within 0.3 s after that point.
        PlayerLoop.RunFor(hc.DeathDelay - 0.2f);
        Assert.True(hc != null);
        Assert.True(RunUntil(() => hc == null, 0.3f));

        // With the one-punch skill, a single punch kills.
        gm.SetSkills(GameManager.ITEM_ONE_PUNCH_ID);
        hc = gm.customerSpawner.SpawnBomber(target).GetComponent<HealthController>();
        Assert.True(RunUntil(() => hc.GetComponent<AudioSource>().isPlaying, 10));
        Punch(hc.transform);
        Assert.True(hc.isDead);
    }

    [Fact]
    public void HealthTakesDamageOnlyWhenAllowedRaisesOnDeadOnceAndPlaysHitThenDeathSounds()
    {
        GameManager gm = LoadWarnet();
        var hc = gm.customerSpawner.SpawnBomber(gm.customerSpawner.bomberTargetRoom1[0]).GetComponent<HealthController>();
        PlayerLoop.Tick(0.02f);
        var voice = hc.GetComponent<AudioSource>();
        int deaths = 0;
        hc.OnDead.AddListener(() => deaths++);
        // With canTakeDmg false, 5 damage leaves 3 health and no sound plays.
        hc.canTakeDmg = false;
        hc.ReduceHealth(5);
        Assert.Equal(3, hc.Health);
        Assert.Equal(0, voice.playCount);

        hc.canTakeDmg = true;
        // 1 damage plays hurt. 5 damage kills and plays dead. Another 5 on the dead body does not
        // raise OnDead a second time.
        hc.ReduceHealth(1);
        Assert.Equal("hurt", voice.lastPlayed.name);
        hc.ReduceHealth(5);
        hc.ReduceHealth(5);
        Assert.Equal(1, deaths);
        Assert.Equal("dead", voice.lastPlayed.name);
    }

    [Fact]
    public void TuyulStealsItsShareAtNightAndAPunchAfterTheTheftGetsTheMoneyBack()
    {
        GameManager gm = LoadWarnet();
        gm.Money = 1000000;
        Night(gm);
        gm.npcManager.tuyulSpawnDurSec = 0.1f;
        gm.npcManager.tuyulSpawnChance = 100;
        var tuyul = Await<NPCTuyulScript>();
        gm.npcManager.tuyulSpawnChance = 0;
        // Once at work, the tuyul takes nothing for 3.9 s. Within 0.2 s more it takes 100,000, a
        // tenth of the 1,000,000 held.
        Assert.True(RunUntil(() => tuyul.State == TeknisiInternetState.Fixing, 10));
        PlayerLoop.RunFor(3.9f);
        Assert.Equal(1000000, gm.Money);
        Assert.True(RunUntil(() => gm.Money == 900000, 0.2f));

        // A punch after the theft returns the 100,000 with a popup, and the tuyul leaves within 10
        // s.
        Punch(tuyul.transform);
        Assert.Equal(1000000, gm.Money);
        Assert.Equal("Duitmu kembali 100.000", Text("PopUpText"));
        Assert.True(RunUntil(() => tuyul == null, 10));
    }

    [Fact]
    public void TuyulComesOnlyAtNightToAnOpenWarnetAndAPunchBeforeTheTheftReturnsNothing()
    {
        GameManager gm = LoadWarnet();
        gm.Money = 1000000;
        gm.npcManager.tuyulSpawnDurSec = 0.1f;
        gm.npcManager.tuyulSpawnChance = 100;
        // By day nothing spawns in 0.5 s, even with the chance at 100.
        PlayerLoop.RunFor(0.5f);
        Night(gm);
        // At night with the warnet closed, still none spawns.
        Click("Close");
        PlayerLoop.RunFor(0.5f);
        Assert.Null(Object.FindObjectOfType<NPCTuyulScript>());

        // Opening the warnet brings one. Punched before its theft, it leaves, and the money stays
        // at 1,000,000.
        Click("Open");
        var tuyul = Await<NPCTuyulScript>();
        gm.npcManager.tuyulSpawnChance = 0;
        Assert.True(RunUntil(() => tuyul.State == TeknisiInternetState.Fixing, 10));
        Punch(tuyul.transform);
        Assert.True(RunUntil(() => tuyul == null, 10));
        Assert.Equal(1000000, gm.Money);
    }

    [Fact]
    public void GhostAtItsSpotPutsTheLightsOutAndTheHiredShamanBeatsItOnHisAnimationEvents()
    {
        GameManager gm = LoadWarnet();
        Singleton<QuestManager>.Instance.StartQuest(QuestManager.QUEST_SHAMAN_1_ID);
        Night(gm);
        gm.SetNPCUnlock(QuestNPCType.Shaman);
        var shaman = gm.ShamanScript;
        gm.npcManager.hantuSpawnDurSec = 0.1f;
        gm.npcManager.hantuSpawnChance = 100;
        var ghost = Await<HantuNPCScript>();
        gm.npcManager.hantuSpawnChance = 0;
        // The ghost puts the lights out, and every desk goes dark.
        Assert.True(RunUntil(() => gm.IsMatiLampu, 10));
        Assert.All(gm.computers, c => Assert.Equal(PCState.MatiListrik, c.State));

        // Each shaman hit is his HitBocah and FinishHit events called directly. One hit leaves the
        // ghost at 2 health.
        Assert.True(RunUntil(() => shaman.State == EmakState.HitBocah, 10));
        shaman.HitBocah();
        shaman.FinishHit();
        Assert.Equal(2, ghost.HealthController.Health);
        Assert.True(RunUntil(() => shaman.State == EmakState.HitBocah, 5));
        shaman.HitBocah();
        shaman.FinishHit();
        // After the second hit, one tick destroys the ghost, adds a shaman quest step and sends
        // the shaman walking back.
        PlayerLoop.Tick(0.02f);
        Assert.True(ghost == null);
        Assert.Equal(1, Progress(QuestManager.QUEST_SHAMAN_1_ID));
        Assert.Equal(EmakState.WalkBack, shaman.State);
    }

    [Fact]
    public void UnhiredShamanSleepsThroughAGhostThatVanishesAndAHiredOneWalksToHisPostsAtNightAndDay()
    {
        GameManager gm = LoadWarnet();
        Singleton<QuestManager>.Instance.StartQuest(QuestManager.QUEST_SHAMAN_1_ID);
        var shaman = gm.ShamanScript;
        Night(gm);
        gm.npcManager.hantuSpawnDurSec = 0.1f;
        gm.npcManager.hantuSpawnChance = 100;
        var ghost = Await<HantuNPCScript>();
        gm.npcManager.hantuSpawnChance = 0;
        Assert.True(RunUntil(() => gm.IsMatiLampu, 10));
        // Unhired, the shaman lets the ghost stay for its hantuIdleDur: it is still there 0.5 s
        // before the end and gone within 1 s. The shaman sleeps, and no progress is added.
        PlayerLoop.RunFor(gm.npcManager.hantuIdleDur - 0.5f);
        Assert.True(ghost != null);
        Assert.True(RunUntil(() => ghost == null, 1));
        Assert.Equal(EmakState.Sleeping, shaman.State);
        Assert.Equal(0, Progress(QuestManager.QUEST_SHAMAN_1_ID));
        // The blackout outlasts the ghost.
        Assert.True(gm.IsMatiLampu);

        gm.UnlockNPC(QuestNPCType.Shaman);
        // Hired at night, he walks to within 0.3 of nightIdlePos. Hour 7 sends him back within 0.1
        // s, and he ends at idlePos.
        Assert.True(RunUntil(() => shaman.State == EmakState.Idle, 15));
        Assert.True(Vector3.Distance(shaman.nightIdlePos.position, shaman.transform.position) < 0.3f);
        gm.dayNightManager.timeOfDay = 7;
        Assert.True(RunUntil(() => shaman.State == EmakState.WalkBack, 0.1f));
        Assert.True(RunUntil(() => shaman.State == EmakState.Idle, 15));
        Assert.True(Vector3.Distance(shaman.idlePos.position, shaman.transform.position) < 0.3f);
    }

    [Fact]
    public void HighCasinoWinsGetARichPlayerArrestedFinedAndJailedAndThePrisonerFreesHimForAFee()
    {
        GameManager gm = LoadWarnet();
        var police = gm.policeManager;
        gm.Money = 150000000;
        Click("MoneyGameButton");
        // Up to 30 money games, each picking the sparkle card, stop as soon as the arrest popup
        // shows.
        for (int play = 0; play < 30 && !police.ketangkepPopUp.activeSelf; play++)
        {
            Click("Play");
            PlayerLoop.RunFor(0.8f);
            Object.FindObjectsOfType<UICasinoItem>().First(c => c.GetComponentsInChildren<Transform>().Any(t => t.name == "Sparkle"))
                .GetComponent<Button>().OnPointerClick(new PointerEventData(null));
            PlayerLoop.RunFor(1.1f);
        }
        Assert.True(police.ketangkepPopUp.activeSelf);
        Assert.False(gm.IsWarnetOpen);
        // The police appear within 5 s with the player at the arrest spot. When their dialogue
        // shows, payPolicePercentCat1 percent of the money held has been taken, and then the
        // player is moved to jail.
        Assert.True(RunUntil(() => police.police.gameObject.activeSelf, 5));
        Assert.Equal(police.playerKetangkepPos.position, Player.position);
        float money = gm.Money;
        Assert.True(RunUntil(() => police.police.dialogueCanvas.activeSelf, 10));
        Assert.Equal(money - money * police.payPolicePercentCat1 / 100, gm.Money);
        Assert.True(RunUntil(() => Player.position == police.playerJailPos.position, 10));
        Assert.True(Save.IsInJail);

        PlayerLoop.RunFor(2);
        // GetTotalPrisonerCost is read before walking to the first prisoner and pressing E, which
        // pays that amount. Within 3 s the warnet reopens, with the player at playerFreePos and
        // out of jail.
        money = gm.Money - police.GetTotalPrisonerCost();
        Player.position = police.prisoner[0].transform.position;
        PlayerLoop.Tick(0.02f);
        Press(KeyCode.E);
        Assert.Equal(money, gm.Money);
        Assert.True(RunUntil(() => gm.IsWarnetOpen, 3));
        Assert.Equal(police.playerFreePos.position, Player.position);
        Assert.False(Save.IsInJail);
    }

    [Fact]
    public void ArrestIsRolledFromEveryNthRichPlayWithAChanceRisingOnEachMissAndResumesAfterReload()
    {
        // Loads the scene directly, not through LoadWarnet, and sets the arrest chances before the
        // loop runs: a start of 0, plus 50 on each miss.
        SceneManager.LoadScene(Scenes.WarnetScene);
        var police = Object.FindObjectOfType<PoliceSystemManager>();
        police.startingChanceKetangkepCat1 = 0;
        police.chancePercentAdditionEveryFail = 50;
        PlayerLoop.RunFor(0.1f);
        // Four plays while the money is low bring no arrest.
        for (int i = 0; i < 4; i++)
            police.AddMainCount();
        Assert.False(police.ketangkepPopUp.activeSelf);

        // With 150,000,000 held, two plays still bring none. Two more do, and the save marks the
        // player caught.
        GameManager.Instance.Money = 150000000;
        police.AddMainCount();
        police.AddMainCount();
        Assert.False(police.ketangkepPopUp.activeSelf);
        police.AddMainCount();
        police.AddMainCount();
        Assert.True(police.ketangkepPopUp.activeSelf);
        Assert.True(Save.IsPoliceCaught);

        // After saving, a fresh load shows the arrest popup again.
        GameManager.Instance.SaveAll();
        Assert.True(LoadWarnet().policeManager.ketangkepPopUp.activeSelf);
    }

    [Fact]
    public void PunchingPoliceEnoughTimesJailsWithAToiletOnlyTheFirstTimeAndJailResumesAfterReload()
    {
        GameManager gm = LoadWarnet();
        // The first NPCMayorScript tagged Polisi.
        var cop = Object.FindObjectsOfType<NPCMayorScript>().First(n => n.CompareTag("Polisi")).transform;
        // Two punches leave the player free. The third jails him, closes the warnet and moves him
        // to jail within 3 s.
        Punch(cop);
        Punch(cop);
        Assert.False(Save.IsInJail);
        Punch(cop);
        Assert.True(Save.IsInJail);
        Assert.False(gm.IsWarnetOpen);
        Assert.True(RunUntil(() => Player.position == gm.policeManager.playerJailPos.position, 3));

        // After 2.5 s in jail, the game is saved and reloaded. He is put back in jail, and exactly
        // one toilet pickable exists.
        PlayerLoop.RunFor(2.5f);
        gm.SaveAll();
        gm = LoadWarnet();
        Assert.True(RunUntil(() => Player.position == gm.policeManager.playerJailPos.position, 3));
        Assert.Single(Object.FindObjectsOfType<PickablesScript>(), p => p.name.StartsWith("toilet"));
    }
}
