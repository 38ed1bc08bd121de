/*
 * Plays the warnet scene's side games and one-off events through the inputs a player uses:
 * simulated button clicks, key presses followed by a run of the player loop, and walking the
 * player into triggers. Private fields of the scene's managers are read through reflection to
 * check UI and state that have no public accessor. Rewards and drops are parented under the warnet
 * item parent, so the last child is taken as the item just given. Restart saves, resets the loop
 * and loads the scene again, so any assertion after it checks what the save file brought back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The side games and one-off events, played in the warnet scene as the player plays them.</summary>
public class SideGamesTest : SceneTest
{
    /// <summary>
    /// Finds an instance field, public or non-public, on the target's runtime type. An unknown name
    /// gives null, so Get then throws a NullReferenceException instead of quietly returning a
    /// default value.
    /// </summary>
    internal static FieldInfo Field(object target, string name) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

    /// <summary>
    /// The cast is only checked when the field is read: a field of another type throws
    /// InvalidCastException at that point.
    /// </summary>
    internal static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

    internal static string PopUp() => Get<TextMeshProUGUI>(UIUtilityManager.Instance, "_popUpText").text;

    /// <summary>
    /// Goes through Button.OnPointerClick with a fresh event whose button defaults to the left one.
    /// A button that is inactive or not interactable therefore ignores the click, just as it would
    /// for the player.
    /// </summary>
    static void Click(Component button) => button.GetComponent<Button>().OnPointerClick(new PointerEventData(null));

    /// <summary>
    /// FindObjectsOfType skips inactive objects, so the named button must be showing. First throws
    /// when no active button has the name, which fails the test right at the click.
    /// </summary>
    static void Click(string name) => Click(Object.FindObjectsOfType<Button>().First(b => b.name == name));

    static Transform Items => GameManager.Instance.WarnetItemParent;

    /// <summary>
    /// Rewards and drops are added as the last child of the item parent, so this is the item most
    /// recently given.
    /// </summary>
    static Transform Last => Items.GetChild(Items.childCount - 1);

    /// <summary>
    /// First throws if no active EntityEnumFlag carries the name.
    /// </summary>
    static Vector3 Area(string name) => Object.FindObjectsOfType<EntityEnumFlag>().First(f => f.name == name).transform.position;

    static Color ColourOf(Renderer mesh) => SceneHelpersTest.Block(mesh, 0).GetColor("_BaseColor");

    /// <summary>Stands the player a distance before the target (looking along +z), eyes level with it.</summary>
    static void Face(Vector3 target, float distance = 1.5f)
    {
        Player.rotation = Quaternion.identity;
        // The eyes are taken as 1.6 above the feet. For example, a target at (2, 1.6, 5) with
        // distance 1.5 puts the feet at (2, 0, 3.5).
        Player.position = target - new Vector3(0, 1.6f, distance);
    }

    static void Press(KeyCode key, float seconds = 0.02f)
    {
        // Running the loop after the press lets the scripts that read the key act on it. Longer
        // times are passed where a pick-up, a throw or a shot must finish before the next step.
        Input.Press(key);
        PlayerLoop.RunFor(seconds);
    }

    /// <summary>Walks the player into a trigger from afar and presses the interact key.</summary>
    static void Use(Component trigger)
    {
        // Parking the player 50 below the origin and ticking once takes him out of every trigger.
        // The move that follows is then a fresh entry, even if he already stood in this one.
        Player.position = Vector3.down * 50;
        PlayerLoop.Tick(0.02f);
        // Only the trigger's x and z are kept, with the feet at height 0. The 0.1 s run lets the
        // physics register the entry before E is pressed.
        Player.position = Vector3.Scale(trigger.transform.position, new Vector3(1, 0, 1));
        PlayerLoop.RunFor(0.1f);
        Press(KeyCode.E, 0.1f);
    }

    /// <summary>
    /// Parented under the item parent, so the dropped object counts among the warnet's items and
    /// becomes Last.
    /// </summary>
    static GameObject Drop(string id, Vector3 at) =>
        Object.Instantiate(DataManager.Instance.GetBuildItemPrefab(id).Prefab, at, Quaternion.identity, Items);

    /// <summary>Quits and starts the game again: a new world that reads the save file.</summary>
    static GameManager Restart()
    {
        // Asserting no logged exception right after SaveAll makes a failing save fail here, not
        // later during the load. Reset clears the loop before LoadWarnet builds the new world.
        GameManager.Instance.SaveAll();
        Assert.Null(Debug.lastException);
        PlayerLoop.Reset();
        return LoadWarnet();
    }

    [Fact]
    public void LootboxTakesItsPriceHidesAndShufflesTheCardsThenPaysThePickedPc()
    {
        GameManager gm = LoadWarnet();
        // 12,000,000 less the high tier's price leaves the 2,000,000 asserted below, so that tier
        // costs 10,000,000.
        gm.Money = 12_000_000;
        Click("PCGameButton");
        Click("HighTier");
        Transform grid = Get<Transform>(CasinoManager.Instance, "_UICasinoPCItemParent");
        // The child order is taken before Play, so the comparison below proves that playing
        // reordered the cards.
        var order = grid.Cast<Transform>().ToList();
        Click("Play");
        // 0.6 s lets the cards turn face down and reorder before they are checked.
        PlayerLoop.RunFor(0.6f);

        UICasinoItem[] cards = Object.FindObjectsOfType<UICasinoItem>();
        Assert.Equal(2_000_000, gm.Money);
        Assert.All(cards, c => Assert.True(Get<GameObject>(c, "backsideItem").activeSelf && c.GetComponent<Image>().enabled));
        Assert.False(order.SequenceEqual(grid.Cast<Transform>()));

        // The card is found by its face sprite, which stays set while its back is shown. Picking
        // it spawns that PC as the newest item.
        Click(cards.First(c => Get<Image>(c, "pcImage").sprite.name == "cpu-3"));
        Assert.Equal("cpu-3(Clone)", Last.name);
        // After 1.1 s no card shows its back or its image, and the play cover is off again.
        PlayerLoop.RunFor(1.1f);
        Assert.All(cards, c => Assert.False(Get<GameObject>(c, "backsideItem").activeSelf || c.GetComponent<Image>().enabled));
        Assert.False(Get<GameObject>(CasinoManager.Instance, "_coverWhenPlaying").activeSelf);
    }

    [Fact]
    public void MoneyGameOpensAtTheLowTierPlaysDuckWithoutMoneyAndPaysThePickedCard()
    {
        GameManager gm = LoadWarnet();
        CasinoManager casino = CasinoManager.Instance;
        // Switching to the high tier and then pressing the money game again must bring back the
        // low tier, with four cards.
        Click("MoneyGameButton");
        Click("HighTier");
        Click("MoneyGameButton");
        Assert.True(casino.casinoMoneyUIParent.activeSelf && !casino.casinoPCUIParent.activeSelf);
        Assert.Equal(4, Object.FindObjectsOfType<UICasinoItem>().Length);
        Assert.Equal("Lp2.000.000", Get<TextMeshProUGUI>(casino, "_casinoLowTierPriceText").text);
        Assert.Equal("Lp10.000.000", Get<TextMeshProUGUI>(casino, "_casinoHighTierPriceText").text);

        // One below the 2,000,000 low price: nothing is charged, the duck sound plays and the play
        // cover never comes up.
        gm.Money = 1_999_999;
        Click("Play");
        PlayerLoop.RunFor(0.2f);
        Assert.Equal(1_999_999, gm.Money);
        Assert.Equal("duck", Sfx.lastPlayed.name);
        Assert.False(Get<GameObject>(casino, "_coverWhenPlaying").activeSelf);

        // Exactly the price is enough. The 8,000,000 afterwards is the sparkle card's prize added
        // to the zero left after paying 2,000,000.
        gm.Money = 2_000_000;
        Click("Play");
        PlayerLoop.RunFor(0.8f);
        // After 0.8 s the cards have settled, and the card showing its sparkle is the one picked.
        Click(Object.FindObjectsOfType<UICasinoItem>().First(c => Get<GameObject>(c, "_sparkle").activeSelf));
        Assert.Equal(8_000_000, gm.Money);
        Assert.Equal("Celebration", Sfx.lastPlayed.name);
    }

    [Fact]
    public void LootboxPosterIsRareOnlyForAHighReward()
    {
        LoadWarnet();
        // Calls the reward directly, without playing. A low-tier item gives one of three common
        // posters with the drama sound, while high-tier item 1 gives one of two rare ones.
        CasinoManager.Instance.casinoPCItemDatasLow[0].GetReward();
        Assert.Contains(Last.GetComponent<PosterController>().PosterID, new[] { "poster-c-1", "poster-c-2", "poster-windah-1" });
        Assert.Equal("drama", Sfx.lastPlayed.name);
        CasinoManager.Instance.casinoPCItemDatasHigh[1].GetReward();
        Assert.Contains(Last.GetComponent<PosterController>().PosterID, new[] { "poster-r-1", "poster-windah-2" });
    }

    [Fact]
    public void PaintBoughtAtTheRackAndThrownColoursAQuestWallThatKeepsItAfterARestart()
    {
        GameManager gm = LoadWarnet();
        // 100,000 down to the 25,000 asserted below puts the red paint at 75,000.
        gm.Money = 100_000;
        QuestManager.Instance.StartQuest(QuestManager.QUEST_STORY_3_ID);
        // The rack is chosen by its data colour, the same red that the can's mesh must then show.
        Face(Object.FindObjectsOfType<PaintRackScript>().First(r => r.data.color == Color.red).transform.position);
        Press(KeyCode.E);
        PaintCanScript can = Object.FindObjectOfType<PaintCanScript>();
        Assert.Equal(25_000, gm.Money);
        Assert.Equal(Color.red, ColourOf(can.paintCanMesh));

        Face(can.transform.position);
        // Holding E for 0.5 s picks the can up. Holding G for 1 s, standing 3 back from the quest
        // wall, throws the can at it.
        Press(KeyCode.E, 0.5f);
        string wallID = WallManager.QUEST_WALLS_ID[3];
        Face(Object.FindObjectsOfType<PaintableWallScript>().First(w => w.WallID == wallID).transform.position, 3);
        Press(KeyCode.G, 1);
        // Unity's overloaded == reports a destroyed can as null, so the throw used the can up.
        Assert.True(can == null);
        Assert.Equal(1, Progress(QuestManager.QUEST_STORY_3_ID));

        // After the restart, the colour and the saved paint ID are checked on a new wall object,
        // so both must have come from the save.
        Restart();
        PaintableWallScript wall = Object.FindObjectsOfType<PaintableWallScript>().First(w => w.WallID == wallID);
        Assert.Equal(Color.red, ColourOf(wall.wallMesh));
        Assert.Equal("paint-merah", wall.GetSavedWallPaintData().appliedPaintID);
    }

    [Fact]
    public void OnlyTheFourQuestWallsAddPaintingProgress()
    {
        LoadWarnet();
        QuestManager.Instance.StartQuest(QuestManager.QUEST_STORY_3_ID);
        // Splits every wall by whether its ID is a quest wall ID. The non-quest group is painted
        // first, so any progress it wrongly added would already show as nonzero.
        var walls = Object.FindObjectsOfType<PaintableWallScript>().ToLookup(w => WallManager.QUEST_WALLS_ID.Contains(w.WallID));
        foreach (bool quest in new[] { false, true })
        {
            // Each can is dropped right onto a wall. Its paint ID is set right after Instantiate,
            // before any physics step, so the hit already carries blue.
            foreach (PaintableWallScript wall in walls[quest])
                Drop("kaleng-cat", wall.transform.position).GetComponent<PaintCanScript>().PaintID = "paint-biru";
            PlayerLoop.RunFor(0.1f);
            // Progress is 0 after the other walls, then 4: one step for each of the four quest
            // walls.
            Assert.Equal(quest ? 4 : 0, Progress(QuestManager.QUEST_STORY_3_ID));
        }
        Assert.All(walls.SelectMany(w => w), w => Assert.Equal(Color.blue, ColourOf(w.wallMesh)));
        // Every can was used up, on the quest walls and the other walls alike.
        Assert.Empty(Object.FindObjectsOfType<PaintCanScript>());
    }

    [Fact]
    public void PaintWithoutMoneyPopsTheClerkAndSellsNothingAndTheRandomRackHides()
    {
        GameManager gm = LoadWarnet();
        // Passing true includes inactive racks, which is needed to find RandomRack while it is
        // hidden.
        var racks = Object.FindObjectsOfType<PaintRackScript>(true);
        Assert.False(racks.First(r => r.name == "RandomRack").gameObject.activeSelf);
        Face(racks.First(r => r.name == "Rack0").transform.position);
        // The starting 50,000 buys nothing at Rack0, and the clerk's line pops up.
        Press(KeyCode.E);
        Assert.Equal("PEGAWAI:\"DIH? KISMIN BANGET\"", PopUp());
        PaintUIShop membership = Object.FindObjectOfType<PaintUIShop>();
        // The membership button also fails with 50,000: the money stays, no can appears, the sold
        // panel stays off and the duck sound plays.
        Click(membership.GetComponentInChildren<Button>());
        Assert.Equal(50_000, gm.Money);
        Assert.Null(Object.FindObjectOfType<PaintCanScript>());
        Assert.False(Get<GameObject>(membership, "_soldPanel").activeSelf);
        Assert.Equal("duck", Sfx.lastPlayed.name);
    }

    [Fact]
    public void PaintMembershipUnlocksItsRacksAndStaysOwnedAfterARestart()
    {
        GameManager gm = LoadWarnet();
        // 1,000,000 down to 0 puts the membership at exactly that price.
        gm.Money = 1_000_000;
        Click(Object.FindObjectOfType<PaintUIShop>().GetComponentInChildren<Button>());
        Assert.Equal(0, gm.Money);
        // Without includeInactive only an active RackPink passes, so the membership unlocked it.
        // After the restart the same holds, and the sold panel comes up from the save.
        Assert.Contains(Object.FindObjectsOfType<PaintRackScript>(), r => r.name == "RackPink");

        Restart();
        Assert.Contains(Object.FindObjectsOfType<PaintRackScript>(), r => r.name == "RackPink");
        Assert.True(Get<GameObject>(Object.FindObjectOfType<PaintUIShop>(), "_soldPanel").activeSelf);
    }

    [Fact]
    public void TrashThrownIntoTheRecycleAreaIsRecycledAfterItsStayForQuestProgress()
    {
        LoadWarnet();
        QuestManager.Instance.StartQuest(QuestManager.QUEST_STORY_4_ID);
        // Unity returns objects in no guaranteed order, so any pickable whose name starts with
        // sampah serves.
        PickablesScript trash = Object.FindObjectsOfType<PickablesScript>().First(p => p.name.StartsWith("sampah"));
        Face(trash.transform.position);
        // E held 0.5 s picks it up, and G held 2.5 s from 4.5 back throws it into the area. The
        // item is still there afterwards and gone 1.5 s later, so recycling waits for the item to
        // stay rather than just to land.
        Press(KeyCode.E, 0.5f);
        Face(Area("RecycleArea"), 4.5f);
        Press(KeyCode.G, 2.5f);
        Assert.True(trash != null);
        PlayerLoop.RunFor(1.5f);
        Assert.True(trash == null);
        Assert.Equal(1, Progress(QuestManager.QUEST_STORY_4_ID));
    }

    [Fact]
    public void RecyclingPaysAShareAfterAFullStayAndCountsStolenGoods()
    {
        GameManager gm = LoadWarnet();
        // The chair stays 2 s, leaves for 0.1 s and comes back. 2.5 s later it is still there,
        // although it has spent 4.5 s in the area in all, so leaving restarts its stay. One second
        // later both it and the stolen goods are gone.
        QuestManager.Instance.StartQuest(QuestManager.QUEST_STORY_6_ID);
        Vector3 area = Area("RecycleArea");
        GameObject chair = Drop("kursi-1", area);
        PlayerLoop.RunFor(2);
        chair.transform.position += Vector3.right * 5;
        PlayerLoop.RunFor(0.1f);
        chair.transform.position = area;
        GameObject stolen = Drop("barang-curian", area);
        PlayerLoop.RunFor(2.5f);
        Assert.True(chair != null);
        PlayerLoop.RunFor(1);
        Assert.True(chair == null && stolen == null);
        // The starting 50,000 plus 30% of 150,000, which is 45,000, gives 95,000.
        Assert.Equal(50_000 + 150_000 * 0.3f, gm.Money);
        Assert.Equal(1, Progress(QuestManager.QUEST_STORY_6_ID));
    }

    sealed class AdLog : IUnityAdsListener
    {
        /// <summary>
        /// Records only finished ads, one placement ID per finish, in the order they finish.
        /// </summary>
        public readonly List<string> Shown = new List<string>();
        public void OnUnityAdsReady(string placementId) { }
        public void OnUnityAdsDidError(string message) { }
        public void OnUnityAdsDidStart(string placementId) { }
        public void OnUnityAdsDidFinish(string placementId, ShowResult showResult) => Shown.Add(placementId);
    }

    [Fact]
    public void EveryFourthRecycleAsksForAnAdAndTheMusicPlaysOn()
    {
        LoadWarnet();
        var ads = new AdLog();
        Advertisement.AddListener(ads);
        // Three boxes recycled together raise the counter to 3 with no ad. The fourth wraps the
        // counter to 0 and shows the recycle interstitial once. 3.1 s is long enough for the stay
        // to end.
        for (int i = 0; i < 3; i++)
            Drop("kardus", Area("RecycleArea"));
        PlayerLoop.RunFor(3.1f);
        Assert.Equal(3, ExternalManager.Instance.AdsReycleIndex);
        Assert.Empty(ads.Shown);
        Drop("kardus", Area("RecycleArea"));
        PlayerLoop.RunFor(3.1f);
        Assert.Equal(0, ExternalManager.Instance.AdsReycleIndex);
        Assert.Equal(new[] { UnityAdsHandler.INTERSTITIAL_RECYCLE_ID }, ads.Shown);
        // The second AudioSource under the AudioManager is still playing after the ad.
        Assert.True(AudioManager.Instance.GetComponentsInChildren<AudioSource>()[1].isPlaying);
    }

    [Fact]
    public void WishingWellTakesOfferingsAtNightAndTradesThePointsForAnItemOfTheirTier()
    {
        GameManager gm = LoadWarnet();
        WishingWellSceneInstance well = WishingWellSceneInstance.Instance;
        // The well's trigger, read by reflection, is also the object Use later walks into to
        // claim.
        var trigger = Get<GameObject>(well, "_trigger");
        // An offering made by day is still taken: the item is destroyed and the popup shows, but
        // the trigger stays inactive, so nothing can be claimed.
        GameObject byDay = Drop("cpu-3", Area("Offering"));
        PlayerLoop.RunFor(3.1f);
        Assert.True(byDay == null);
        Assert.StartsWith("Barangmu menghilang", PopUp());
        Assert.False(trigger.activeSelf);

        // At hour 20, 3 s lets the first street light come on; it is checked as the sign that
        // night has begun.
        gm.dayNightManager.timeOfDay = 20;
        PlayerLoop.RunFor(3);
        Assert.True(Get<GameObject[]>(Object.FindObjectOfType<EnvironmentScript>(), "_streetLights")[0].activeSelf);
        // Four cpu-3 offerings, each given 3.1 s, start the first statue effect, index 0.
        for (int i = 0; i < 4; i++)
        {
            Drop("cpu-3", Area("Offering"));
            PlayerLoop.RunFor(3.1f);
        }
        Assert.Equal("Barang ini disukai banget sama dia", PopUp());
        ParticleSystem lowTier = Get<ParticleSystem[]>(well, "_statueEffect")[0];
        Assert.True(lowTier.isPlaying);

        // Claiming gives one of two items and stops the effect.
        Use(trigger.transform);
        Assert.Contains(Last.name, new[] { "tanaman(Clone)", "lampu(Clone)" });
        Assert.False(lowTier.isPlaying);
    }

    [Fact]
    public void WishingWellBelowTenGivesATierZeroItemAndTheCursedDollWipesThePoints()
    {
        GameManager gm = LoadWarnet();
        // At night, one kardus offering alone gives a kardus or a galon when claimed.
        gm.dayNightManager.timeOfDay = 20;
        QuestManager.Instance.StartQuest(QuestManager.QUEST_SHAMAN_3_ID);
        Transform trigger = Get<GameObject>(WishingWellSceneInstance.Instance, "_trigger").transform;
        Drop("kardus", Area("Offering"));
        PlayerLoop.RunFor(6.1f);
        Use(trigger);
        Assert.Contains(Last.name, new[] { "kardus(Clone)", "galon(Clone)" });

        // The cursed doll offered after a cpu-3 pops its line and adds shaman quest progress. The
        // next claim then adds no item, so the points were wiped.
        PlayerLoop.RunFor(3);
        Drop("cpu-3", Area("Offering"));
        PlayerLoop.RunFor(6.1f);
        Drop("boneka-terkutuk", Area("Offering"));
        PlayerLoop.RunFor(3.1f);
        Assert.Equal("??? : AKU TIDAK LUPA MAS!", PopUp());
        Assert.Equal(1, Progress(QuestManager.QUEST_SHAMAN_3_ID));
        int items = Items.childCount;
        Use(trigger);
        Assert.Equal(items, Items.childCount);
    }

    [Fact]
    public void BasketballTakesItsPriceAndPaysAPrizeForTheBallsThroughTheRing()
    {
        GameManager gm = LoadWarnet();
        OnTriggerNPCBasket basket = Object.FindObjectOfType<OnTriggerNPCBasket>();
        // The price shown on the NPC's text, 50,000, takes all of the starting money.
        Use(basket);
        Assert.Equal(0, gm.Money);
        // Each of the three stages waits 1.5 s, holds E for 0.4 s to take a ball, and holds G for
        // 3.5 s to throw it.
        for (int stage = 0; stage < 3; stage++)
        {
            PlayerLoop.RunFor(1.5f);
            Press(KeyCode.E, 0.4f);
            Press(KeyCode.G, 3.5f);
        }
        PlayerLoop.RunFor(1.5f);
        // The prize for the balls thrown is a lampu. The player is put at playerDonePos with his
        // controller turned back on.
        Assert.Equal("lampu(Clone)", Last.name);
        Assert.Equal("KANG BASKET: \"MANTAP JUGA SKILL LU BRO!\"", PopUp());
        Assert.Equal(basket.playerDonePos.position, Player.position);
        Assert.True(gm.playerFirstPersonController.enabled);
    }

    [Fact]
    public void BasketballWithoutMoneyPopsTheNpcAndThePrizeFollowsThePoints()
    {
        GameManager gm = LoadWarnet();
        // One below the 50,000 price.
        gm.Money = 49_999;
        OnTriggerNPCBasket basket = Object.FindObjectOfType<OnTriggerNPCBasket>();
        Assert.Equal("Main basket seharga Lp50.000", Get<TextMeshProUGUILanguage>(basket, "_textNPC").text);
        Use(basket);
        Assert.Equal("Kang Basket: \"Cari duit dulu bro!\"", PopUp());
        Assert.Equal(49_999, gm.Money);
        // The ring's trigger stays off, so no game started.
        Assert.False(basket.triggerRingBasket.activeSelf);

        int items = Items.childCount;
        PlayerLoop.RunFor(3);
        // WinPrize is called directly. 0 points gives no item and one line, while 5 points gives
        // keyboard-3 and another line.
        basket.WinPrize(0);
        Assert.Equal(items, Items.childCount);
        Assert.Equal("KANG BASKET: \"BELAJAR LAGI, CUPU BANGET LU BRO!\"", PopUp());
        PlayerLoop.RunFor(3.1f);
        basket.WinPrize(5);
        Assert.Equal("keyboard-3(Clone)", Last.name);
        Assert.Equal("KANG BASKET: \"LO CURANG YA?\"", PopUp());
    }

    [Fact]
    public void GiftsAreGivenOnceAndTheirTriggersStayOffAfterARestart()
    {
        GameManager gm = LoadWarnet();
        int items = Items.childCount;
        var gifts = new MonoBehaviour[]
        {
            Object.FindObjectOfType<OnTriggerNPCAndy>(), Object.FindObjectOfType<OnTriggerEventMiawAug>(), Object.FindObjectOfType<OnTriggerEventWindah>(),
        };
        foreach (MonoBehaviour gift in gifts)
            Use(gift);
        // The three triggers together add five items, and the last of them is a poster.
        Assert.Equal(items + 5, Items.childCount);
        Assert.Equal("poster-windah-1", Last.GetComponent<PosterController>().PosterID);
        // Each gift also implements ITriggerEvent. Running Execute again adds nothing, so each
        // gift is given only once.
        foreach (ITriggerEvent gift in gifts)
            gift.Execute();
        Assert.Equal(items + 5, Items.childCount);

        Restart();
        Assert.Equal(items + 5, Items.childCount);
        // Each gift's type is looked up again in the new world, and every one of their colliders
        // is off after the restart.
        Assert.All(gifts, g => Assert.False(((Component)Object.FindObjectOfType(g.GetType())).GetComponent<Collider>().enabled));
    }

    [Fact]
    public void RivalDoorCracksUnderPunchesBreaksAndGivesItsFurnitureOncePerSave()
    {
        GameManager gm = LoadWarnet();
        PintuWarnetMusangScript door = gm.pintuWarnetMusang;
        int items = Items.childCount;
        Face(door.transform.position);
        var stages = new List<string>();
        // Each punch is a right-click followed by the hit and ready events called directly. Single
        // requires exactly one door model to be active after each punch. The sixth punch breaks
        // the door, which adds three items and turns off its collider.
        for (int i = 0; i < 6; i++)
        {
            Press(KeyCode.Mouse1);
            gm.PlayerScript.HitEvent();
            gm.PlayerScript.ReadyToHit();
            stages.Add(door.doors.Single(d => d.activeSelf).name);
        }
        Assert.Equal(new[] { "Whole", "Dented", "Dented", "Cracked", "Cracked", "Broken" }, stages);
        Assert.Equal(items + 3, Items.childCount);
        Assert.False(door.GetComponent<Collider>().enabled);

        // After a restart the door is whole again, but hitting it gives nothing more: the
        // furniture comes once per save.
        door = Restart().pintuWarnetMusang;
        Assert.True(door.doors[0].activeSelf);
        door.HitDoor();
        Assert.Equal(items + 3, Items.childCount);
    }
}
