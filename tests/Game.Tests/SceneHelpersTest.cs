/*
 * Checks the game's small scene components inside the loaded game scene: camera letterboxing,
 * colour and texture randomizers, monitor wallpapers, button sounds, head bob, trigger and
 * collision forwarders, layer mask checks, scene changing, pop-ups and screen overlays, audio and
 * ads. Most tests build bare GameObjects, add the component, set its public fields and run a few
 * frames through PlayerLoop so Start and Update act. Results are read back from renderer property
 * blocks, audio sources or recorded callbacks. WatchedAd acts as the ad service for the ad test by
 * reporting a finished ad to the game's handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StarterAssets;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The scene helpers, audio and ads, on the example's scenes.</summary>
public class SceneHelpersTest : SceneTest
{
    /// <summary>
    /// Property blocks are per material slot, so each randomizer is checked on the slot index it
    /// was given; every call fills a fresh block from the renderer.
    /// </summary>
    internal static MaterialPropertyBlock Block(Renderer mesh, int slot)
    {
        var block = new MaterialPropertyBlock();
        mesh.GetPropertyBlock(block, slot);
        return block;
    }

    [Fact]
    public void CameraCropBarsA16To9ViewInWiderAndNarrowerWindows()
    {
        LoadWarnet();
        Camera camera = Camera.main;
        (double, double, double, double) View() =>
            (Math.Round(camera.rect.x, 3), Math.Round(camera.rect.y, 3), Math.Round(camera.rect.width, 3), Math.Round(camera.rect.height, 3));
        // The expected rects match a 1080-pixel height. At 2520 wide the window is wider than
        // 16:9, so the view keeps 1920/2520 ≈ 0.762 of the width, centred at x = 0.119.
        Screen.width = 2520;
        CameraCrop crop = camera.gameObject.AddComponent<CameraCrop>();
        // The first tick lets the new component crop on its own; later width changes are applied
        // by calling UpdateCrop.
        PlayerLoop.Tick(0.02f);
        Assert.Equal((0.119, 0, 0.762, 1), View());
        // At 1440 wide a 16:9 view is 810 pixels high, which is 0.75 of 1080, centred at y =
        // 0.125. At exactly 16:9, 1920 wide, it fills the window.
        Screen.width = 1440;
        crop.UpdateCrop();
        Assert.Equal((0, 0.125, 1, 0.75), View());
        Screen.width = 1920;
        crop.UpdateCrop();
        Assert.Equal((0, 0, 1, 1), View());
    }

    [Fact]
    public void RandomizersShowOneVariantAndPaintSkinColourSetsAndTexturesThatAFollowerCopies()
    {
        GameManager gm = LoadWarnet();
        var variants = new GameObject("Variants");
        // There are three children; after the randomizer runs, only one stays active.
        for (int i = 0; i < 3; i++)
            new GameObject("Variant" + i).transform.SetParent(variants.transform);
        variants.AddComponent<ChildRandomizer>();

        var npc = new GameObject("Npc");
        var body = npc.AddComponent<MeshRenderer>();
        var skin = npc.AddComponent<MeshColorRandomizer>();
        skin.type = ColorType.Skin;
        skin.mesh = body;
        // Slot 0 gets a skin colour, slots 1 and 2 get the single packet's two colours in order,
        // and slot 3 gets the one texture. The hand copies the skin randomizer's colour into its
        // own slot 0.
        skin.materialIndex = new[] { 0 };
        var shirt = npc.AddComponent<MeshColorRandomizerPaketan>();
        shirt.mesh = body;
        shirt.materialIndex = new[] { 1, 2 };
        shirt.paketColors = new[] { new MeshColorRandomizerPaketan.ColorPaket { colors = new[] { Color.red, Color.blue } } };
        var face = npc.AddComponent<MeshTextureRandomizer>();
        face.mesh = body;
        face.materialIndex = new[] { 3 };
        face.textures = new[] { new Texture2D(1, 1) };
        var hand = new GameObject("Hand").AddComponent<MeshColorFollower>();
        hand.mesh = hand.gameObject.AddComponent<MeshRenderer>();
        hand.colorRandomizers = new[] { skin };
        hand.materialIndex = new[] { 0 };
        // 0.04 s of frames lets each added component's Start run.
        PlayerLoop.RunFor(0.04f);

        // GetComponentsInChildren skips inactive objects by default, and skipping the parent
        // leaves the one active variant.
        Assert.Single(variants.GetComponentsInChildren<Transform>().Skip(1));
        Color skinColour = Block(body, 0).GetColor("_BaseColor");
        Assert.Contains(skinColour, gm.randomColorManager.skinColors);
        Assert.Equal(new[] { Color.red, Color.blue }, new[] { 1, 2 }.Select(i => Block(body, i).GetColor("_BaseColor")));
        Assert.Same(face.textures[0], Block(body, 3).GetTexture("_BaseMap"));
        Assert.Equal(skinColour, Block(hand.mesh, 0).GetColor("_BaseColor"));
    }

    [Fact]
    public void MonitorsCycleWallpapersOnlyWhenGivenSeveralAndQuestBubblesFaceTheCamera()
    {
        GameManager gm = LoadWarnet();
        var monitor = new GameObject("Monitor").AddComponent<MonitorScreenScript>();
        monitor.mesh = monitor.gameObject.AddComponent<MeshRenderer>();
        monitor.imgChangeDur = 1;
        Texture Shown() => Block(monitor.mesh, 0).GetTexture("_BaseMap");
        // With a single wallpaper the screen keeps it across two change intervals.
        monitor.SetScreen(new[] { gm.offWallpaper });
        PlayerLoop.RunFor(2);
        Assert.Same(gm.offWallpaper.texture, Shown());
        monitor.SetScreen(gm.inUseWallpaper);
        var seen = new HashSet<Texture>();
        // Samples ten times, one interval apart. More than one distinct texture, each from the
        // in-use set, shows that the wallpapers cycle.
        for (int i = 0; i < 10; i++, PlayerLoop.RunFor(monitor.imgChangeDur))
            seen.Add(Shown());
        Assert.True(seen.Count > 1 && seen.IsSubsetOf(gm.inUseWallpaper.Select(w => w.texture)));

        Transform bubble = Object.FindObjectOfType<NPCQuestCanvasScript>().transform;
        // The bubble's forward axis must match the direction from the camera to the bubble within
        // 1e-3.
        Assert.True((bubble.forward - (bubble.position - Camera.main.transform.position).normalized).magnitude < 1e-3f);
    }

    [Fact]
    public void ButtonsClickWithTheirSoundAndImagesTakeHexColoursAndClampedAlpha()
    {
        LoadWarnet();
        ButtonWithSound button = Object.FindObjectsOfType<ButtonWithSound>().First(b => b.name == "OpenGaji");
        AudioSource sfx = Sfx;
        // A left click plays "click". A right click, and a click on a non-interactable button, add
        // no play.
        button.OnPointerClick(new PointerEventData(null));
        Assert.Equal("click", sfx.lastPlayed.name);
        int plays = sfx.playCount;
        button.OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Right });
        button.interactable = false;
        button.OnPointerClick(new PointerEventData(null));
        Assert.Equal(plays, sfx.playCount);

        var image = new GameObject("Tint").AddComponent<ImageChangeColor>();
        // Six hex digits set red; a string that doesn't parse leaves the colour as it was.
        image.SetColor("FF0000");
        image.SetColor("not a colour");
        Assert.Equal(Color.red, image.Image.color);
        // Alpha is clamped to at most 1.
        image.SetAlpha(2);
        Assert.Equal(1, image.Image.color.a);
        image.SetAlpha(0.5f);
        Assert.Equal(0.5f, image.Image.color.a);
    }

    [Fact]
    public void WalkingBobsTheHeadAndPushesLooseItems()
    {
        GameManager gm = LoadWarnet();
        Transform player = gm.playerFirstPersonController.transform;
        Transform head = gm.playerFirstPersonController.CinemachineCameraTarget.transform;
        var input = player.GetComponent<StarterAssetsInputs>();
        // The "kardus" item is placed 1 m ahead and 0.5 m up, in the walking path.
        GameObject box = Object.Instantiate(DataManager.Instance.GetBuildItemPrefab("kardus").Prefab, player.position + new Vector3(0, 0.5f, 1), Quaternion.identity);
        Vector3 start = box.transform.position;
        input.move = Vector2.up;
        // Within 0.1 s of walking the head rises above its resting 1.6. Another 0.3 s pushes the
        // box more than 0.5 m along z.
        PlayerLoop.RunFor(0.1f);
        Assert.True(head.localPosition.y > 1.61f);
        PlayerLoop.RunFor(0.3f);
        Assert.True(box.transform.position.z > start.z + 0.5f);
        input.move = Vector2.zero;
        // Half a second after stopping, the head is back at 1.6 to three places.
        PlayerLoop.RunFor(0.5f);
        Assert.Equal(1.6f, head.localPosition.y, 3);
    }

    [Fact]
    public void TriggerAndCollisionForwardersPassTheOtherColliderAndLayerChecksReadTheMask()
    {
        GameManager gm = LoadWarnet();
        var log = new List<string>();
        var zone = new GameObject("Zone");
        zone.transform.position = Vector3.up * 100;
        zone.AddComponent<BoxCollider>().isTrigger = true;
        zone.AddComponent<OnTriggerEnterEvent>().onTriggerEnter.AddListener(c => log.Add("enter " + c.name));
        zone.AddComponent<OnTriggerStayEvent>().onTriggerStay.AddListener(c => log.Add("stay " + c.name));
        zone.AddComponent<OnTriggerExitEvent>().onTriggerExit.AddListener(c => log.Add("exit " + c.name));
        var wall = new GameObject("Wall");
        wall.transform.position = Vector3.up * 110;
        wall.AddComponent<BoxCollider>();
        wall.AddComponent<OnCollisionEnterEvent>().onCollisionEnter.AddListener(c => log.Add("hit by " + c.gameObject.name));
        var ball = new GameObject("Ball");
        ball.AddComponent<BoxCollider>();
        ball.AddComponent<Rigidbody>();
        // The first tick at 100 enters the zone and the second stays. Moving to 110 then leaves
        // the zone and hits the wall in one tick, giving the logged order.
        foreach (float y in new[] { 100f, 100f, 110f })
        {
            ball.transform.position = Vector3.up * y;
            PlayerLoop.Tick(0.02f);
        }
        Assert.Equal(new[] { "enter Ball", "stay Ball", "exit Ball", "hit by Ball" }, log);

        // Pickables is in the player's raycast mask and NonCollision is not; one check goes by
        // layer name, the other by layer index.
        Assert.True(CheckLayerInLayerMask.CheckLayerName(gm.PlayerScript.raycastLayers, "Pickables"));
        Assert.False(CheckLayerInLayerMask.CheckLayer(gm.PlayerScript.raycastLayers, LayerMask.NameToLayer("NonCollision")));
    }

    [Fact]
    public void SceneChangerLoadsAsyncReportingProgressOrAtOnce()
    {
        // Starts from the main menu, so no GameManager exists until the game scene loads.
        SceneManager.LoadScene(Scenes.MainMenuScene);
        PlayerLoop.RunFor(0.1f);
        var changer = new GameObject("Changer").AddComponent<SceneChanger>();
        // The private _loadAsync flag is set through SideGamesTest.Field.
        SideGamesTest.Field(changer, "_loadAsync").SetValue(changer, true);
        var progress = new List<float>();
        changer.onAsyncProgress.AddListener(progress.Add);
        changer.ChangeScene(Scenes.WarnetScene);
        // An async change leaves the old scene in place right after the call. The game scene
        // arrives within 1 s, and the last reported progress is 1.
        Assert.True(GameManager.Instance == null);
        Assert.True(RunUntil(() => GameManager.Instance != null, 1));
        Assert.Equal(1, progress.Last());

        var leave = GameManager.Instance.pauseMenu.GetComponent<SceneChanger>();
        bool started = false;
        leave.onStartChangingScene.AddListener(() => started = true);
        // The pause menu's changer loads at once: its start event fires and the main menu is
        // present before any frame runs.
        leave.ChangeScene();
        Assert.True(started);
        Assert.NotNull(Object.FindObjectOfType<MainMenuScript>());
    }

    [Fact]
    public void PopUpsShowInTheSavedLanguageOneAtATimeAndTheScreensFadeBlockAndLoad()
    {
        LoadWarnet();
        UIUtilityManager ui = UIUtilityManager.Instance;
        // Before a language is set, index 1 of each pair is shown. The second pop-up, sent while
        // "Halo" shows, never appears, since nothing shows after 1.1 s.
        ui.PopUpTextLanguage(new[] { "Hello", "Halo" }, 1);
        ui.PopUpTextLanguage(new[] { "Bye", "Dah" }, 1);
        Assert.Equal("Halo", SideGamesTest.PopUp());
        PlayerLoop.RunFor(1.1f);
        Assert.Equal("", SideGamesTest.PopUp());
        // After switching to English, the first text of the pair is shown.
        SaveLoadDataManager.Instance.SetLanguage(Language.English);
        ui.PopUpTextLanguage(new[] { "Hello", "Halo" }, 0.5f);
        Assert.Equal("Hello", SideGamesTest.PopUp());

        var fade = SideGamesTest.Get<CanvasGroup>(ui, "_fadeTransitionCG");
        string log = "";
        // The first callback runs when the fade covers the screen (alpha 1) and the second when it
        // has cleared (alpha 0); afterwards the fade object is hidden.
        ui.FadeTransition(() => log += "covered " + fade.alpha, () => log += ", clear " + fade.alpha);
        PlayerLoop.RunFor(1.1f);
        Assert.Equal("covered 1, clear 0", log);
        Assert.False(fade.gameObject.activeSelf);

        var blocker = SideGamesTest.Get<GameObject>(ui, "_invisibleBlockerGO");
        // The second call at 0.1 s restarts the 0.2 s, so the blocker ends at 0.3: still up at
        // 0.25, gone at 0.35.
        ui.InvisibleBlocker(0.2f);
        PlayerLoop.RunFor(0.1f);
        ui.InvisibleBlocker(0.2f);
        PlayerLoop.RunFor(0.15f);
        Assert.True(blocker.activeSelf);
        PlayerLoop.RunFor(0.1f);
        Assert.False(blocker.activeSelf);

        var loader = SideGamesTest.Get<GameObject>(ui, "_loaderScreenGO");
        bool timedOut = false;
        // The 1 s timeout calls the callback, hides the loader and pops up the English text.
        // Without a timeout, or with -1, DoneLoaderScreen is what hides it.
        ui.StartLoaderScreenLanguage(1, new[] { "Too slow", "Kelamaan" }, () => timedOut = true);
        Assert.True(loader.activeSelf);
        PlayerLoop.RunFor(1.1f);
        Assert.True(timedOut && !loader.activeSelf);
        Assert.Equal("Too slow", SideGamesTest.PopUp());
        ui.StartLoaderScreen();
        ui.DoneLoaderScreen();
        Assert.False(loader.activeSelf);
        ui.StartLoaderScreen(-1);
        ui.DoneLoaderScreen();
        Assert.False(loader.activeSelf);
    }

    [Fact]
    public void AudioPlaysOneOfTheNamesReplacesPausesAndResumesTheMusicAndFollowsTheSfxToggle()
    {
        LoadWarnet();
        AudioManager audio = AudioManager.Instance;
        AudioSource sfx = Sfx, music = Music;
        Assert.Equal("bgm", music.clip.name);
        var heard = new HashSet<string>();
        // Twenty calls with two names hear both. The base constructor seeds Random with 1, so the
        // picks repeat from run to run.
        for (int i = 0; i < 20; i++, heard.Add(sfx.lastPlayed.name))
            audio.PlayAudio("punchSwing1", "punchSwing2");
        Assert.Equal(2, heard.Count);
        int plays = sfx.playCount;
        // An unknown name plays nothing.
        audio.PlayAudio("no-such-sound");
        Assert.Equal(plays, sfx.playCount);

        // A music name replaces the music source's clip and loops; pause and resume act on that
        // source.
        audio.PlayAudio("bgmfight");
        Assert.True(music.clip.name == "bgmfight" && music.isPlaying && music.loop);
        audio.PauseBGM();
        Assert.False(music.isPlaying);
        audio.ResumeBGM();
        Assert.True(music.isPlaying);
        // Turning SFX off in the saved settings mutes the one-shot source.
        SaveLoadDataManager.Instance.IsSFXOn = false;
        Assert.True(sfx.mute);
    }

    /// <summary>An ad watched to the end: told before the game's handler, it reports Finished to it once.</summary>
    sealed class WatchedAd : IUnityAdsListener
    {
        /// <summary>
        /// Null until the test sets it, so finishes before then are dropped.
        /// </summary>
        public UnityAdsHandler Handler;
        public void OnUnityAdsReady(string placementId) { }
        public void OnUnityAdsDidError(string message) { }
        public void OnUnityAdsDidStart(string placementId) { }

        public void OnUnityAdsDidFinish(string placementId, ShowResult showResult)
        {
            // Reports Finished whatever result the service passed.
            Handler?.OnUnityAdsDidFinish(placementId, ShowResult.Finished);
            Handler = null;
        }
    }

    [Fact]
    public void FreeMoneyAdIsHandedToTheAdServiceAndWatchedToTheEndPaysAndResumesTheMusic()
    {
        var ad = new WatchedAd();
        // Registered before the scene loads; the game's handler is read from ExternalManager's
        // private _AdsUnity field.
        Advertisement.AddListener(ad);
        GameManager gm = LoadWarnet();
        ad.Handler = SideGamesTest.Get<UnityAdsHandler>(ExternalManager.Instance, "_AdsUnity");
        float money = gm.Money;
        // Watching the free-money ad to the end adds 2.500.000 and leaves the music playing.
        Object.FindObjectOfType<OPWarnetScreenScript>().EarnMoney();
        Assert.Equal(money + 2500000, gm.Money);
        Assert.True(Music.isPlaying);
    }

    [Fact]
    public void AdsHandlerRoutesFinishedToSuccessSkippedToFailAndClosesAfterEach()
    {
        // Each round asks a bare handler for a rewarded and an interstitial ad, then finishes with
        // one result.
        var ads = new UnityAdsHandler();
        string log = "";
        foreach (ShowResult result in new[] { ShowResult.Finished, ShowResult.Skipped, ShowResult.Failed })
        {
            ads.ShowRewardedAds(() => log += "success ", () => log += "fail ", AdType.Casino);
            ads.ShowInterstitialAds(() => log += "close; ", AdType.Recycle);
            // Finished logs success then close, Skipped logs fail then close, and Failed logs only
            // close. The extra Finished, with nothing pending, logs nothing.
            ads.OnUnityAdsDidFinish("Casino", result);
        }
        ads.OnUnityAdsDidFinish("Casino", ShowResult.Finished);
        Assert.Equal("success close; fail close; close; ", log);
        // A handler made outside any scene reports no Casino ad ready.
        Assert.False(ads.IsAdvertisementReady(AdType.Casino));
    }
}
