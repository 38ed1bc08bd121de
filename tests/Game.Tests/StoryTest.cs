/*
 * Plays chapter one of the story in the warnet scene step by step, through the inherited helpers
 * that walk into triggers, drop items, run the loop and wait for a state. Chapter builds the
 * per-quest save rows that Reload takes, so the later tests start straight at the boss fight, the
 * prison or a rebuilt quest scene. The times given to RunUntil are upper bounds. The fixed RunFor
 * times let cutscenes, fades and timelines finish before the next step.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StoryTest : QuestSceneTest
{
    /// <summary>The chapter saved at quest n with this progress, every earlier quest claimed (n = 11: all done).</summary>
    static (string, int, bool)[] Chapter(int n, int progress) =>
        Enumerable.Range(1, 10).Select(i => ($"Chapter1-{i}", i < n ? 9 : i == n ? progress : -1, i < n)).ToArray();

    /// <summary>
    /// Reads the controller's own transform, which the cutscenes move.
    /// </summary>
    static Vector3 PlayerAt => GameManager.Instance.playerFirstPersonController.transform.position;

    static QuestData Quest(int n) => QuestManager.Instance.GetQuestData($"Chapter1-{n}");

    /// <summary>Items left in the recycle area until it takes them.</summary>
    static void Recycle(params Component[] items)
    {
        // All the items are placed in the area at once. The following 3.5 s is the time the tests
        // give the area to take them.
        Vector3 area = Object.FindObjectsOfType<EntityEnumFlag>().First(f => f.name == "RecycleArea").transform.position;
        foreach (Component item in items)
        {
            item.transform.position = area;
        }
        PlayerLoop.RunFor(3.5f);
    }

    [Fact]
    public void ChapterOneRunsFromTheMayorsTaxToTheBossFight()
    {
        GameManager gm = LoadWarnet();
        StoryManager story = SceneInstance<StoryManager>.Instance;
        NPCMayorScript mayor = story.mayor;
        OnTriggerEnterNPCQuest mayorTrigger = story.mayorQuestInteractionTrigger;

        // 1: the cutscene (fade, placed, the line in Indonesian for 2 s, fade back), then the tax.
        Use(mayorTrigger);
        PlayerLoop.RunFor(1);
        // During the cutscene the player stands at (0, 0, -4), facing the mayor at (0, 0, -6),
        // with the controller off.
        Assert.Equal(new Vector3(0, 0, -4), PlayerAt);
        Assert.Equal(new Vector3(0, 0, -6), mayor.transform.position);
        Assert.False(gm.playerFirstPersonController.enabled);
        Assert.Equal("Warnet baru? Bayar pajak dong.", mayor.dialogueText.text);
        Assert.False(story.mayorPayTrigger.gameObject.activeSelf);
        // The pay trigger appears within 2 s. 2 s more end the cutscene, with the player at (0, 0,
        // -2).
        Assert.True(RunUntil(() => story.mayorPayTrigger.gameObject.activeSelf, 2));
        PlayerLoop.RunFor(2);
        Assert.Equal(new Vector3(0, 0, -2), PlayerAt);
        Assert.True(gm.playerFirstPersonController.enabled);
        Assert.False(mayor.dialogueCanvas.activeSelf);
        // 600,000 down to 100,000 makes the tax 500,000. Talking to the mayor again then claims
        // quest 1.
        gm.Money = 600000;
        Use(story.mayorPayTrigger);
        Assert.Equal(100000, gm.Money);
        Use(mayorTrigger);
        Assert.True(Quest(1).isClaimed);

        // 2: a bowl brought to the mayor, who then walks to the next building.
        Assert.True(RunUntil(() => mayorTrigger.gameObject.activeSelf, 5));
        // Each talk is made only once the mayor's trigger is back on.
        Use(mayorTrigger);
        // The bowl is dropped one unit above the mayor and then handed in by talking to him.
        Drop("mangkok", mayor.transform.position + Vector3.up);
        Use(mayorTrigger);
        Assert.True(RunUntil(() => mayorTrigger.gameObject.activeSelf, 15));
        // Within 15 s he is within 0.25 of idle spot 2.
        Assert.True(Vector3.Distance(story.mayorIdlePos[2].position, mayor.transform.position) < 0.25f);

        // 3: its door shut while the four quest walls get painted; done, the police take over.
        Use(mayorTrigger);
        // Talking to him shuts the next building's door, and 4.5 s lets his scene finish before
        // painting.
        Assert.False(story.pintuGedungSebelah.activeSelf);
        PlayerLoop.RunFor(4.5f);
        foreach (var wall in Object.FindObjectsOfType<PaintableWallScript>().Where(w => WallManager.QUEST_WALLS_ID.Contains(w.WallID)))
        {
            // Each can is spawned 3 above its wall and given red, then moved onto the wall, with
            // 0.1 s run. Every quest wall is hit once, with the paint ID already set.
            GameObject can = Drop("kaleng-cat", wall.transform.position + Vector3.up * 3);
            can.GetComponent<PaintCanScript>().PaintID = "paint-merah";
            can.transform.position = wall.transform.position;
            PlayerLoop.RunFor(0.1f);
        }
        Assert.True(Quest(3).isClaimed);
        Assert.False(mayor.gameObject.activeSelf);
        Assert.True(story.pintuGedungSebelah.activeSelf);

        // 4: three pieces of trash recycled for the police; their ending brings the mayor back.
        Use(story.polisiQuestInteractionTrigger);
        // Every sampah pickable goes into the area in one batch.
        Recycle(Object.FindObjectsOfType<PickablesScript>().Where(p => p.name.StartsWith("sampah")).ToArray());
        Use(story.polisiQuestInteractionTrigger);
        PlayerLoop.RunFor(4.5f);
        Assert.True(mayor.gameObject.activeSelf);
        Assert.False(story.polisiQuestInteractionTrigger.gameObject.activeSelf);

        // 5: a black-market package; 6: the stolen goods his cutscene leaves, recycled.
        Use(mayorTrigger);
        Drop("paket-gelap", mayor.transform.position + Vector3.up);
        // The progress counts as soon as the package is dropped, before any frame runs.
        Assert.Equal(1, Quest(5).CurrentProgress);
        Use(mayorTrigger);
        Assert.True(RunUntil(() => mayorTrigger.gameObject.activeSelf, 5));
        Use(mayorTrigger);
        PlayerLoop.RunFor(4.5f);
        // Single requires the cutscene to have left exactly one stolen item.
        Recycle(Object.FindObjectsOfType<EntityEnumFlag>().Single(f => f.EntityEnum == EntityEnum.StolenItem));
        Assert.Equal(1, Quest(6).CurrentProgress);
        Use(mayorTrigger);
        Assert.True(RunUntil(() => mayorTrigger.gameObject.activeSelf, 15));

        // 7: reporting to the police ends in the arrest: jail, the warnet closed.
        Use(mayorTrigger);
        PlayerLoop.RunFor(4.5f);
        Use(story.polisiAdvanceQuest7InteractionTrigger);
        Assert.True(Quest(7).isClaimed);
        // 1 s into the arrest the police line shows. 3.5 s more put the player in prison, with the
        // warnet closed.
        PlayerLoop.RunFor(1);
        Assert.Equal("Kamu ditangkap!", story.polisi.dialogueText.text);
        PlayerLoop.RunFor(3.5f);
        Assert.Equal(story.playerPrisonPos.position, PlayerAt);
        Assert.False(gm.IsWarnetOpen);

        // 8: the prisoner's pay, then out of jail; the bakso seller waits by day.
        Use(story.tukangBaksoPenjaraQuestInteractionTrigger);
        PlayerLoop.RunFor(4.5f);
        // 1,500,000 down to 500,000 makes the prisoner's price 1,000,000, and his trigger then
        // turns off.
        gm.Money = 1500000;
        Use(story.napiPayTrigger);
        Assert.Equal(500000, gm.Money);
        Assert.False(story.napiPayTrigger.gameObject.activeSelf);
        Use(story.tukangBaksoPenjaraQuestInteractionTrigger);
        PlayerLoop.RunFor(4.5f);
        // Out of jail, the player is back at (0, 0, -2) with the warnet open, and the seller
        // stands at his day spot.
        Assert.Equal(new Vector3(0, 0, -2), PlayerAt);
        Assert.True(gm.IsWarnetOpen);
        Assert.Equal(story.tukangBaksoSiangPosQuest9.position, story.tukangBaksoDayNight.transform.position);

        // 9: a camera for him; he then waits for the night, when 10 starts.
        var bakso = story.tukangBaksoDayNightQuestInteractionTrigger;
        Use(bakso);
        PlayerLoop.RunFor(4.5f);
        Drop("kamera", story.tukangBaksoDayNight.transform.position + Vector3.up);
        Use(bakso);
        // After the camera, the quest 10 warning shows, and 3 s later the seller's trigger is off
        // until night.
        Assert.True(story.quest10Warning.activeSelf);
        PlayerLoop.RunFor(3);
        Assert.False(bakso.gameObject.activeSelf);
        // Hour 20 brings him to within 0.25 of his night spot, with his trigger back on.
        gm.dayNightManager.timeOfDay = 20;
        Assert.True(RunUntil(() => bakso.gameObject.activeSelf, 15));
        Assert.True(Vector3.Distance(story.tukangBaksoMalemPosQuest10.position, story.tukangBaksoDayNight.transform.position) < 0.25f);

        // 10: his cutscene, then the start timeline; its end moves the player to the fight.
        Use(bakso);
        // Talking to him hides the warning. After 4.5 s an object named TimelineBossFightStarts
        // exists, and its end is reported by calling StartBossFightTimelineFinished directly.
        Assert.False(story.quest10Warning.activeSelf);
        PlayerLoop.RunFor(4.5f);
        Assert.NotNull(Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name.StartsWith("TimelineBossFightStarts")));
        Assert.False(gm.playerFirstPersonController.enabled);
        Assert.True(story.trashAreaBossFight.activeSelf);
        story.StartBossFightTimelineFinished();
        PlayerLoop.RunFor(2);
        Assert.Equal(story.playerBossFightPos.position, PlayerAt);
        Assert.True(story.bossFightStuff.activeSelf && gm.playerFirstPersonController.enabled);
        Assert.False(gm.IsWarnetOpen);
    }

    [Fact]
    public void BossHitsForMoneyDefendsRegeneratesDancesAndDiesIntoTheEnding()
    {
        // The money is set before the reload, and the assertions below treat it as still
        // 1,000,000, the amount the hit price is based on.
        LoadWarnet().Money = 1000000;
        GameManager gm = Reload(Chapter(10, 0));
        StoryManager story = SceneInstance<StoryManager>.Instance;
        PlayerLoop.RunFor(2);
        Assert.True(story.bossFightStuff.activeSelf);
        Assert.Equal(story.playerBossFightPos.position, PlayerAt);
        var boss = Object.FindObjectOfType<MayorBossScript>();
        var health = boss.GetComponent<HealthController>();
        // Each punch places the player 1.5 behind the boss, looking at a point one above his base,
        // and fires HitEvent directly.
        void Punch()
        {
            gm.playerFirstPersonController.transform.position = boss.transform.position + Vector3.back * 1.5f;
            gm.PlayerScript.transform.LookAt(boss.transform.position + Vector3.up);
            gm.PlayerScript.HitEvent();
        }

        // A hit costs 100.000 plus 5% of the money at the fight's start, unless the player stepped away.
        Assert.True(RunUntil(() => boss.State == MayorBossState.HittingPlayer, 10));
        // 5 further back, the hit event takes nothing.
        gm.playerFirstPersonController.transform.position += Vector3.back * 5;
        boss.HitPlayerAnimEvent();
        Assert.Equal(1000000, gm.Money);
        gm.playerFirstPersonController.transform.position += Vector3.forward * 5;
        // Back in reach, each hit costs 100,000 plus 5% of 1,000,000, which is 150,000. Two hits
        // leave 700,000.
        boss.HitPlayerAnimEvent();
        boss.HitPlayerAnimEvent();
        Assert.Equal(700000, gm.Money);
        Punch();
        Punch();
        // Two punches leave his health at 90.
        Assert.Equal(90, health.Health);

        // After timeToDefend he walks to a defend spot: punches do nothing, he regenerates.
        PlayerLoop.RunFor(10);
        // The 10 s runs past timeToDefend. Ending the current hit animation lets him leave the
        // hitting state.
        boss.FinishHitAnimEvent();
        Assert.True(RunUntil(() => boss.State == MayorBossState.Defend, 10));
        Punch();
        // In Defend a punch leaves 90, to one decimal. 1 s of regeneration then brings it to 92
        // when rounded.
        Assert.Equal(90, health.Health, 1);
        PlayerLoop.RunFor(1);
        Assert.Equal(92, health.Health, 0);

        // The disco lamp he spawned, brought to him while he defends, makes him dance and open to punches.
        EntityEnumFlag disco = Object.FindObjectsOfType<EntityEnumFlag>().Single(f => f.EntityEnum.HasFlag(EntityEnum.Disco));
        // HasFlag matches the lamp even when other flags are set on it as well.
        disco.transform.position = boss.transform.position + Vector3.up;
        PlayerLoop.RunFor(0.1f);
        Assert.Equal(MayorBossState.Dance, boss.State);
        Assert.True(disco == null);
        float before = health.Health;
        Punch();
        // While he dances, one punch takes exactly 5.
        Assert.Equal(before - 5, health.Health, 3);

        // At most 30 punches are thrown, stopping at death, so a boss that never dies fails the
        // state check below instead of looping on.
        for (int i = 0; i < 30 && !health.isDead; i++)
        {
            Punch();
        }
        // A hit animation ending after his death does not bring him back.
        boss.FinishHitAnimEvent();
        Assert.Equal(MayorBossState.Dead, boss.State);
        // 2 s after his death the fight objects are off, the end timeline object exists and the
        // controller is off.
        PlayerLoop.RunFor(2);
        Assert.False(story.bossFightStuff.activeSelf);
        Assert.NotNull(Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name.StartsWith("TimelineBossFightEnds")));
        Assert.False(gm.playerFirstPersonController.enabled);

        // The ending timeline's end: the complete image, the town changed, then Chapter1-10's progress.
        story.FinalTimelineFinished();
        // The end of the ending timeline is reported directly. After 2 s the complete image shows,
        // the town's objects are switched and the warnet is open. After 3 s more the image hides
        // and quest 10 is claimed. Then comes the seller's line, then the coming-soon image with
        // the controller off for 5 s.
        PlayerLoop.RunFor(2);
        Assert.True(story.warnetCompleteImage.activeSelf);
        Assert.True(story.objectsToActivateAfterFinalQuest[0].activeSelf);
        Assert.False(story.objectsToDeactivateAfterFinalQuest[0].activeSelf);
        Assert.True(gm.IsWarnetOpen);
        PlayerLoop.RunFor(3);
        Assert.False(story.warnetCompleteImage.activeSelf);
        Assert.True(Quest(10).isClaimed);
        PlayerLoop.RunFor(1);
        Assert.Equal("Kota ini bebas.", story.tukangBaksoDayNight.GetComponent<NPCMayorScript>().dialogueText.text);
        PlayerLoop.RunFor(3.5f);
        Assert.True(story.baksoComingSoonImage.activeSelf);
        Assert.False(gm.playerFirstPersonController.enabled);
        PlayerLoop.RunFor(5);
        Assert.False(story.baksoComingSoonImage.activeSelf);
        Assert.True(gm.playerFirstPersonController.enabled);
    }

    [Fact]
    public void PrisonBaksoSellerEndsHisCutsceneBesideThePlayer()
    {
        LoadWarnet();
        // Starts at quest 8 with progress -1, and 3.5 s passes before the talk.
        Reload(Chapter(8, -1));
        StoryManager story = SceneInstance<StoryManager>.Instance;
        PlayerLoop.RunFor(3.5f);
        Use(story.tukangBaksoPenjaraQuestInteractionTrigger);
        PlayerLoop.RunFor(4.5f);
        Assert.Equal(story.playerPrisonPos.position, PlayerAt);
        // The cutscene leaves the player at the prison spot, with the seller 1 to 3 away.
        Assert.InRange(Vector3.Distance(PlayerAt, story.tukangBaksoPenjara.transform.position), 1, 3);
    }

    [Fact]
    public void ReloadRebuildsTheSceneForTheSavedQuest()
    {
        LoadWarnet();
        // A local function, so that each read takes the instance from the latest reload, not one
        // kept from an earlier scene.
        StoryManager Story() => SceneInstance<StoryManager>.Instance;

        // Quest 1 at progress 0: the pay trigger is already up and the talk trigger is off.
        Reload(Chapter(1, 0));
        Assert.True(Story().mayorPayTrigger.gameObject.activeSelf);
        Assert.False(Story().mayorQuestInteractionTrigger.gameObject.activeSelf);

        // Chapter(3, 2) gives Chapter1-1 and 1-2 at progress 9 and claimed, Chapter1-3 at 2 and
        // unclaimed, and the rest at -1 and unclaimed. The next building's door is shut, and the
        // mayor stands exactly at idle spot 2.
        Reload(Chapter(3, 2));
        Assert.False(Story().pintuGedungSebelah.activeSelf);
        Assert.Equal(Story().mayorIdlePos[2].position, Story().mayor.transform.position);

        // At quest 6, exactly one stolen item is placed.
        Reload(Chapter(6, 0));
        Assert.Single(Object.FindObjectsOfType<EntityEnumFlag>(), f => f.EntityEnum == EntityEnum.StolenItem);

        // At quest 7, the police trigger claims the quest at once.
        Reload(Chapter(7, 0));
        Use(Story().polisiAdvanceQuest7InteractionTrigger);
        Assert.True(Quest(7).isClaimed);

        // At quest 8, after 3.5 s the player is in prison, with the pay trigger up and the warnet
        // closed.
        GameManager gm = Reload(Chapter(8, 0));
        PlayerLoop.RunFor(3.5f);
        Assert.Equal(Story().playerPrisonPos.position, PlayerAt);
        Assert.True(Story().napiPayTrigger.gameObject.activeSelf);
        Assert.False(gm.IsWarnetOpen);

        // Night is set on the old GameManager before reloading. Quest 9 then expects the seller at
        // his night spot, with his trigger off and the mayor gone.
        gm.dayNightManager.timeOfDay = 20;
        Reload(Chapter(9, 0));
        Assert.Equal(Story().tukangBaksoMalemPosQuest9.position, Story().tukangBaksoDayNight.transform.position);
        Assert.False(Story().tukangBaksoDayNightQuestInteractionTrigger.gameObject.activeSelf);
        Assert.False(Story().mayor.gameObject.activeSelf);

        // 11 marks all ten quests claimed: the mayor and the seller are gone, and the after-final
        // objects are on.
        Reload(Chapter(11, 0));
        Assert.False(Story().mayor.gameObject.activeSelf);
        Assert.False(Story().tukangBaksoDayNight.gameObject.activeSelf);
        Assert.True(Story().objectsToActivateAfterFinalQuest[0].activeSelf);
    }
}
