/*
 * Drives the player through quest characters in the loaded game scene and checks what each
 * character's quest bubble shows as quests are accepted, advanced, completed and claimed. Use
 * teleports the player onto a trigger and presses E. Drop spawns a build item at a point. Reload
 * writes chosen quest progress, saves, resets the frame loop and loads the scene again from that
 * save. Each helper runs a short burst of frames after acting, so the next assertion sees the
 * game's reaction. Reload needs a scene already loaded, because it edits the live QuestManager
 * data before saving.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The player's moves around quest characters: walking into triggers, dropping items, restarting.</summary>
public abstract class QuestSceneTest : SceneTest
{
    /// <summary>Walks the player into the trigger and presses the interact key.</summary>
    protected static void Use(Component trigger)
    {
        // The first burst of frames lets the trigger see the player before E is pressed; the
        // second burst lets the game handle the press.
        GameManager.Instance.playerFirstPersonController.transform.position = trigger.transform.position;
        PlayerLoop.RunFor(0.1f);
        Input.Press(KeyCode.E);
        PlayerLoop.RunFor(0.1f);
    }

    /// <summary>An item (bought or found) dropped at a spot, e.g. into a character's trigger.</summary>
    protected static GameObject Drop(string id, Vector3 at)
    {
        // The prefab is the DataManager's build item for the id. The frames let a trigger at that
        // spot react, which may destroy the item, so callers compare the result with null.
        var item = Object.Instantiate(SceneInstance<DataManager>.Instance.GetBuildItemPrefab(id).Prefab, at, Quaternion.identity);
        PlayerLoop.RunFor(0.1f);
        return item;
    }

    /// <summary>Saves with these quests' progress, then starts the game again from the save file.</summary>
    protected static GameManager Reload(params (string id, int progress, bool claimed)[] quests)
    {
        // Only the listed quests are overwritten; all others are saved with their live values.
        foreach (var (id, progress, claimed) in quests)
        {
            QuestData data = QuestManager.Instance.GetQuestData(id);
            data.CurrentProgress = progress;
            data.isClaimed = claimed;
        }
        GameManager.Instance.SaveAll();
        // Fails the test here if saving threw, before the reset below.
        Assert.Null(Debug.lastException);
        // This is the same reset and registration as the base constructor. The save folder stays,
        // so the new scene loads the progress just saved.
        PlayerLoop.Reset();
        Scenes.Register();
        return LoadWarnet();
    }
}

public class QuestsTest : QuestSceneTest
{
    /// <summary>What the bubble over the character shows: off, the marker, or icon, description and n/max, image or done.</summary>
    static string Bubble(NPCQuestScript npc)
    {
        NPCQuestCanvasScript c = npc.canvas;
        // An inactive canvas is "off". An active canvas showing the available marker is
        // "available", whatever else it shows.
        if (!c.gameObject.activeSelf || c.availableQuestMarker.activeSelf)
        {
            return c.gameObject.activeSelf ? "available" : "off";
        }
        // Otherwise the text is "<icon sprite>: <description> <state>". The state is "done",
        // "image" for a quest shown without a counter, or the progress text, e.g. "Satpam1: Hajar
        // 3 pengebom 0/3" right after accepting.
        string state = c.completed.activeSelf ? "done" : c.onProgressImageOnly.activeSelf ? "image" : c.progressText.text;
        return $"{c.icon[0].sprite.name}: {c.descText.text} {state}";
    }

    /// <summary>
    /// Searches inactive objects too, and First throws if no object has that name; true means the
    /// named panel is shown.
    /// </summary>
    static bool Locked(string panel) => Object.FindObjectsOfType<Transform>(true).First(t => t.name == panel).gameObject.activeSelf;

    [Fact]
    public void SatpamChainCountsBomberDeathsTakesTheBatonAndHiresTheGuard()
    {
        GameManager gm = LoadWarnet();
        var satpam = gm.SatpamScript.GetComponent<NPCQuestScript>();
        Assert.Equal("available", Bubble(satpam));

        Use(satpam.interactionTrigger.transform);
        Assert.Equal("Satpam1: Hajar 3 pengebom 0/3", Bubble(satpam));
        // A baton dropped before its quest is active is left alone; it is moved out of the way and
        // used later.
        GameObject early = Drop("pentungan", satpam.transform.position + Vector3.up);
        Assert.True(early != null);
        early.transform.position = new Vector3(0, 0, 40);
        // Four kills against a target of three: i = 0 and 1 give 1/3 and 2/3, i = 2 gives done,
        // and the fourth kill leaves it done with progress held at 3.
        for (int i = 0; i < 4; i++)
        {
            gm.customerSpawner.SpawnBomberRandomTarget();
            PlayerLoop.RunFor(0.1f);
            Object.FindObjectsOfType<BomberNPCScript>().Last().GetComponent<HealthController>().ReduceHealth(100);
            PlayerLoop.RunFor(0.1f);
            Assert.Equal(i < 2 ? $"Satpam1: Hajar 3 pengebom {i + 1}/3" : "Satpam1: Hajar 3 pengebom done", Bubble(satpam));
        }
        Assert.Equal(3, QuestManager.Instance.GetQuestData("Satpam1").CurrentProgress);

        // Claiming brings the marker back for the next quest, and the second Use accepts it.
        Use(satpam.interactionTrigger.transform);
        Assert.Equal("available", Bubble(satpam));
        Use(satpam.interactionTrigger.transform);
        Assert.Equal("Satpam2: Bawakan pentungan satpam 0/1", Bubble(satpam));
        // Carrying the earlier baton into the trigger now consumes it and completes the quest.
        early.transform.position = satpam.transform.position + Vector3.up;
        PlayerLoop.RunFor(0.1f);
        Assert.True(early == null);
        Assert.Equal("Satpam2: Bawakan pentungan satpam done", Bubble(satpam));
        // The baton shows on the guard, but the lock panel stays up until the last claim.
        Assert.True(gm.SatpamScript.pentunganModel.activeSelf);
        Assert.True(Locked("SatpamLocked"));

        // The last claim turns the bubble and trigger off, hides the panel and leaves the player
        // with no current trigger.
        Use(satpam.interactionTrigger.transform);
        Assert.Equal("off", Bubble(satpam));
        Assert.False(satpam.interactionTrigger.activeSelf);
        Assert.False(Locked("SatpamLocked"));
        Assert.Null(gm.playerInteractScript.CurrentTriggerEvent);
    }

    [Fact]
    public void ListrikEmakAndShamanChainsCountTheirSourcesAndHireTheirHelpers()
    {
        GameManager gm = LoadWarnet();
        var listrik = gm.TukangListrikScript.GetComponent<NPCQuestScript>();
        // Accepts the quest, cuts the power, then clicks every wire button in the box's panel,
        // which restores power and finishes the quest.
        Use(listrik.interactionTrigger.transform);
        gm.IsMatiLampu = true;
        var box = Object.FindObjectOfType<OnTriggerEnterElectricBox>();
        Use(box);
        foreach (Button wire in box.AmogusPanel.GetComponentsInChildren<Button>())
        {
            wire.OnPointerClick(new PointerEventData(null));
        }
        Assert.False(gm.IsMatiLampu);
        Assert.Equal("Listrik1: Benerin kotak listrik pas mati lampu done", Bubble(listrik));
        Use(listrik.interactionTrigger.transform);
        Use(listrik.interactionTrigger.transform);
        Drop("toolbox", listrik.transform.position + Vector3.up);
        Assert.True(gm.TukangListrikScript.toolboxModel.activeSelf);
        Use(listrik.interactionTrigger.transform);
        Assert.Equal("off", Bubble(listrik));
        Assert.False(Locked("ListrikLocked"));

        var emak = gm.emakScript.GetComponent<NPCQuestScript>();
        Use(emak.interactionTrigger.transform);
        // Five kids are spawned at the first computer, and each is hit and runs off; five meets
        // the target.
        for (int i = 0; i < 5; i++)
        {
            GameObject kid = gm.customerSpawner.SpawnBocahNonton(gm.computers[0].transform, gm.computers[0]);
            PlayerLoop.RunFor(0.1f);
            kid.GetComponent<BocahNPCScript>().BocahDipukulKabur();
        }
        Assert.Equal("Emak1: Tonjok 5 bocah nakal done", Bubble(emak));
        Use(emak.interactionTrigger.transform);
        Use(emak.interactionTrigger.transform);
        Drop("sendal", emak.transform.position + Vector3.up);
        Use(emak.interactionTrigger.transform);
        Assert.Equal("off", Bubble(emak));
        Assert.True(gm.emakScript.isHired);

        var shaman = gm.ShamanScript.GetComponent<NPCQuestScript>();
        Use(shaman.interactionTrigger.transform);
        gm.customerSpawner.SpawnHantu();
        PlayerLoop.RunFor(0.1f);
        Object.FindObjectOfType<HantuNPCScript>().GetComponent<HealthController>().ReduceHealth(100);
        PlayerLoop.RunFor(0.1f);
        Use(shaman.interactionTrigger.transform);
        Use(shaman.interactionTrigger.transform);
        Drop("garam", shaman.transform.position + Vector3.up);
        Assert.Equal("Shaman2: Bawakan garam ke dukun done", Bubble(shaman));
        Use(shaman.interactionTrigger.transform);
        Use(shaman.interactionTrigger.transform);
        Assert.Equal("Shaman3: Persembahkan boneka terkutuk di sumur image", Bubble(shaman));
        // Hour 20 is night. The doll is dropped just above the well, and 3.5 s of frames let the
        // offering finish.
        gm.dayNightManager.timeOfDay = 20;
        PlayerLoop.RunFor(0.1f);
        Drop("boneka-terkutuk", Object.FindObjectOfType<WishingWellSceneInstance>().transform.position + new Vector3(0, 0.5f, 0));
        PlayerLoop.RunFor(3.5f);
        Assert.Equal("Shaman3: Persembahkan boneka terkutuk di sumur done", Bubble(shaman));
        Use(shaman.interactionTrigger.transform);
        Assert.Equal("off", Bubble(shaman));
        Assert.True(gm.ShamanScript.isHired);
    }

    [Fact]
    public void CursedDollLiesInTheWorldAndCarriedToTheWellAtNightFinishesTheShamansChain()
    {
        LoadWarnet();
        GameManager gm = Reload(("Shaman1", 1, true), ("Shaman2", 1, true), ("Shaman3", 0, false));
        gm.dayNightManager.timeOfDay = 20;
        // The one pickable whose wishingWellPoint is -1 is taken as the doll; Single throws unless
        // there is exactly one.
        Transform doll = Object.FindObjectsOfType<PickablesScript>().Single(p => p.itemToPlace.wishingWellPoint == -1).transform;
        // Feet 1.5 m behind and 0.2 m below the doll, looking 43 degrees down, so E picks it up
        // and it becomes a child of the player.
        Stand(gm, doll.position - new Vector3(0, 0.2f, 1.5f), 0, 43);
        Input.Press(KeyCode.E);
        PlayerLoop.RunFor(0.4f);
        Assert.Same(gm.PlayerScript.transform, doll.parent);

        // Placed three metres ahead, in the well's offering area.
        Stand(gm, Object.FindObjectOfType<WishingWellSceneInstance>().transform.position - new Vector3(0, 0, 2.8f), 0, 21.5f);
        // Mouse0 places the held doll; 3.5 s later the well has taken it, and claiming hires the
        // shaman.
        Input.Press(KeyCode.Mouse0);
        PlayerLoop.RunFor(3.5f);
        Assert.True(doll == null);
        Use(gm.ShamanScript.GetComponent<NPCQuestScript>().interactionTrigger.transform);
        Assert.True(gm.ShamanScript.isHired);
    }

    [Fact]
    public void AfterAReloadEachCharacterShowsItsChainsQuestAndAFinishedChainHiresAtOnce()
    {
        LoadWarnet();
        // The Satpam chain is claimed, Listrik is on its second quest at 0, and Emak1 is at its
        // target but unclaimed. The shaman keeps a fresh load's state.
        GameManager gm = Reload(("Satpam1", 3, true), ("Satpam2", 1, true), ("Listrik1", 1, true), ("Listrik2", 0, false), ("Emak1", 5, false));

        var satpam = gm.SatpamScript.GetComponent<NPCQuestScript>();
        // A claimed chain applies its hire at load: bubble and trigger off, the guard idle at his
        // post with the baton, and the panel hidden.
        Assert.Equal("off", Bubble(satpam));
        Assert.False(satpam.interactionTrigger.activeSelf);
        Assert.Equal(SatpamState.Idle, gm.SatpamScript.State);
        Assert.Equal(gm.SatpamScript.idlePos.position, gm.SatpamScript.transform.position);
        Assert.True(gm.SatpamScript.pentunganModel.activeSelf);
        Assert.False(Locked("SatpamLocked"));
        // Unfinished chains show their current quest: Listrik2 at 0/1 with its panel up, Emak1
        // done awaiting its claim, and the untouched shaman "available".
        Assert.Equal("Listrik2: Bawakan toolbox tukang listrik 0/1", Bubble(gm.TukangListrikScript.GetComponent<NPCQuestScript>()));
        Assert.True(Locked("ListrikLocked"));
        Assert.Equal("Emak1: Tonjok 5 bocah nakal done", Bubble(gm.emakScript.GetComponent<NPCQuestScript>()));
        Assert.Equal("available", Bubble(gm.ShamanScript.GetComponent<NPCQuestScript>()));
    }

    [Fact]
    public void PayTriggerChecksAndChargesTheFeeItShows()
    {
        GameManager gm = LoadWarnet();
        var story = SceneInstance<StoryManager>.Instance;
        OnTriggerPayMoney pay = story.mayorPayTrigger;
        // The inspector's percentage fee: 10% of the money on top of the fixed 500.000.
        foreach (var (field, value) in new (string, object)[] { ("alsoUsePercentage", true), ("moneyCostPercent", 10f) })
        {
            // Writes the two private fields by reflection; a wrong field name would throw on the
            // null FieldInfo.
            typeof(OnTriggerPayMoney).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pay, value);
        }
        gm.Money = 520000;
        Use(story.mayorQuestInteractionTrigger);
        // The pay trigger appears within 5 s. Its label is 500.000 plus 10% of 520.000, which
        // gives 552.000.
        Assert.True(RunUntil(() => pay.gameObject.activeSelf, 5));
        Assert.Equal("Lp552.000", pay.GetComponentInChildren<TextMeshProUGUILanguage>().text);

        // 520.000 is below the 552.000 fee, so nothing is paid and the quest stays at 0.
        Use(pay);
        Assert.Equal(520000, gm.Money);
        Assert.Equal(0, QuestManager.Instance.GetQuestData("Chapter1-1").CurrentProgress);
        // The player is still in the trigger, so E pays. The result 600.000 − 552.000 = 48.000
        // shows that the fee shown earlier is charged, not 10% of the new balance.
        gm.Money = 600000;
        Input.Press(KeyCode.E);
        PlayerLoop.RunFor(0.1f);
        Assert.Equal(48000, gm.Money);
        Assert.Equal(1, QuestManager.Instance.GetQuestData("Chapter1-1").CurrentProgress);
    }
}
