/*
 * Runs a paid basketball minigame started through ITriggerEvent. Execute charges
 * basketBallItem.Price times _priceMultiplier and calls StartGame, which hides the move behind a
 * fade, freezes the player, and places a ball and the player at a randomly chosen pair of spots
 * for stand currIdx. Each ball calls MoveToNextPoint through onThrowDestroy, advancing currIdx
 * until playerPositions runs out. FinishGame then restores the player and WinPrize picks a prize
 * from totalPoint. Points arrive through AddPoint while triggerRingBasket is active.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class OnTriggerNPCBasket : MonoBehaviour, ITriggerEvent
{
    [Header("Texts")]
    [SerializeField] TextMeshProUGUILanguage _textNPC;
    /// <summary>
    /// Each text pair holds English first and Indonesian second, the same order as the price text
    /// built in Start.
    /// </summary>
    private static readonly string[] TEXT_NO_MONEY = { "Basket Guy: \"Find some money first bro!\"", "Kang Basket: \"Cari duit dulu bro!\"" };
    private static readonly string[] TEXT_0_POIN = { "BASKET GUY: \"LEARN HOW TO PLAY, YOU SUCK BRO!\"", "KANG BASKET: \"BELAJAR LAGI, CUPU BANGET LU BRO!\"" };
    private static readonly string[] TEXT_1_POIN = { "BASKET GUY: \"IS THAT ALL YOU GOT?\"", "KANG BASKET: \"SEGINI DOANG KEMAMPUAN LU BRO?\"" };
    private static readonly string[] TEXT_2_POIN = { "BASKET GUY: \"NOT BAD BRO!\"", "KANG BASKET: \"BOLEH JUGA LU BRO!\"" };
    private static readonly string[] TEXT_3_POIN = { "BASKET GUY: \"NICE MOVE BRO!\"", "KANG BASKET: \"MANTAP JUGA SKILL LU BRO!\"" };
    private static readonly string[] TEXT_4_POIN = { "BASKET GUY: \"WOW, ARE YOU AN NBA PLAYER?\"", "KANG BASKET: \"WOW LO PEMAIN NBA YA BRO?\"" };
    private static readonly string[] TEXT_5_POIN = { "BASKET GUY: \"DID YOU CHEAT BRO?\"", "KANG BASKET: \"LO CURANG YA?\"" };

    [SerializeField] ShopItemPC basketBallItem;
    public GameObject triggerRingBasket;
    /// <summary>
    /// Wrapping the array in a serializable class lets the Unity inspector edit what is in effect
    /// an array of arrays, which Unity cannot serialize directly.
    /// </summary>
    [System.Serializable]
    public class TransformArrays
    {
        public Transform[] positions;
    }
    /// <summary>
    /// spawnBasketBalls and playerPositions are paired by index, and one random index picks from
    /// both, so each playerPositions entry needs at least as many positions as its spawnBasketBalls
    /// entry.
    /// </summary>
    public TransformArrays[] spawnBasketBalls;
    public TransformArrays[] playerPositions;
    public Transform playerDonePos;   
    /// <summary>
    /// Current stand, reset to 0 by StartGame; it also selects the OnPlayerTeleport entry.
    /// </summary>
    int currIdx;

    /// <summary>
    /// The game costs Price times _priceMultiplier: a Price of 5000 with the default 2 costs 10000.
    /// </summary>
    [Header("Basket Stuff")]
    [SerializeField] float _priceMultiplier = 2f;

    [Header("Basket Prizes")]
    [SerializeField] Transform _spawnPrizePosition;
    [SerializeField] GameObject[] _prizePoin1;
    [SerializeField] GameObject[] _prizePoin2;
    [SerializeField] GameObject[] _prizePoin3;
    [SerializeField] GameObject[] _prizePoin4;
    [SerializeField] GameObject[] _prizePoin5;

    [Header("Events")]
    public UnityEvent[] OnPlayerTeleport;
    public UnityEvent OnScore, OnFinishGame;

    /// <summary>
    /// Disabled for the length of a game so the player cannot start a second one.
    /// </summary>
    Collider coll;
    int totalPoint;
    int _counter;

    private void Start()
    {
        coll = GetComponent<Collider>();

        // The ring stays off outside a game, so nothing can score before StartGame.
        triggerRingBasket.SetActive(false);

        string priceStr = TextFormat.CurrencyDigit(basketBallItem.Price * _priceMultiplier);
        string[] arr = { $"Play basketball for Lp{priceStr}", $"Main basket seharga Lp{priceStr}" };
        _textNPC.stringText = arr;
        _textNPC.UpdateCurrentLanguage();
    }

    public void Execute()
    {
        // The same product is used for the check and the deduction, so Money cannot go below zero
        // here.
        if (SceneInstance<GameManager>.Instance.Money >= basketBallItem.Price * _priceMultiplier)
        {
            SceneInstance<GameManager>.Instance.Money -= basketBallItem.Price * _priceMultiplier;

            Singleton<AudioManager>.Instance.PlayAudio("cash");

            StartGame();
        }
        else
        {
            Singleton<AudioManager>.Instance.PlayAudio("duck");
            Singleton<UIUtilityManager>.Instance.PopUpTextLanguage(TEXT_NO_MONEY, 3);
        }
    }

    private void StartGame()
    {
        currIdx = 0;
        totalPoint = 0;
        triggerRingBasket.SetActive(true);

        // The spawn, freeze and teleport run inside the fade callback, so the player does not see
        // the jump.
        Singleton<UIUtilityManager>.Instance.FadeTransition(delegate ()
        {
            // One random index, drawn from the spawn array's length, chooses both the ball spot
            // and the matching player spot.
            int random = Random.Range(0, spawnBasketBalls[currIdx].positions.Length);
            SpawnBall(spawnBasketBalls[currIdx].positions[random]);
            SceneInstance<GameManager>.Instance.SetPlayerCanMove(false);
            TeleportPlayer(playerPositions[currIdx].positions[random]);
        }, null, 0.5f, 1f, LeanTweenType.easeInSine, LeanTweenType.easeInCubic);

        coll.enabled = false;

        // Clearing the interact target together with disabling coll stops Execute from being
        // triggered again mid-game.
        SceneInstance<GameManager>.Instance.PlayerScript.PlayerInteractScript.ClearTriggerEvent();
    }

    public void SpawnBall(Transform trans)
    {
        // The ball is created as a child of the spawn transform.
        GameObject ball = Instantiate(basketBallItem.ItemPrefab, trans);
        // The game advances on each thrown ball, whether or not it scored.
        ball.GetComponent<PickablesScript>().onThrowDestroy.AddListener(MoveToNextPoint);
    }

    public void TeleportPlayer(Transform trans)
    {
        SceneInstance<GameManager>.Instance.playerFirstPersonController.transform.position = trans.position;
        SceneInstance<GameManager>.Instance.playerFirstPersonController.transform.rotation = trans.rotation;

        // OnPlayerTeleport may be shorter than the stand list. At finish currIdx equals
        // playerPositions.Length, so with 3 stands a fourth entry fires on the final teleport.
        if(currIdx < OnPlayerTeleport.Length)
            OnPlayerTeleport[currIdx]?.Invoke();
    }

    public void MoveToNextPoint()
    {
        currIdx++;

        // With 3 stands, the third throw makes currIdx 3 and leads to FinishGame instead of
        // another stand.
        if(currIdx < playerPositions.Length)
        {
            Singleton<UIUtilityManager>.Instance.FadeTransition(delegate ()
            {
                int random = Random.Range(0, spawnBasketBalls[currIdx].positions.Length);
                SpawnBall(spawnBasketBalls[currIdx].positions[random]);
                TeleportPlayer(playerPositions[currIdx].positions[random]);
            }, null, 0.5f, 1f, LeanTweenType.easeInSine, LeanTweenType.easeInCubic);
        }
        else
        {
            Singleton<UIUtilityManager>.Instance.FadeTransition(delegate ()
            {
                FinishGame();
            }, null, 0.5f, 1f, LeanTweenType.easeInSine, LeanTweenType.easeInCubic);
        }
    }

    public void AddPoint(int add = 1)
    {
        // Points accumulate until StartGame resets them; a call with no argument adds 1.
        totalPoint += add;

        Singleton<AudioManager>.Instance.PlayAudio("basketcheer1", "basketcheer2", "basketcheer3");

        OnScore?.Invoke();
    }

    private void FinishGame()
    {
        // Re-enabling coll and hiding the ring before the prize lets a new game start and stops
        // late balls from scoring.
        coll.enabled = true;

        triggerRingBasket.SetActive(false);

        TeleportPlayer(playerDonePos);

        SceneInstance<GameManager>.Instance.SetPlayerCanMove(true);

        OnFinishGame?.Invoke();

        WinPrize(totalPoint);
    }

    /// <summary>
    /// The prize prefab is chosen at random from the tier matching the score. 0 gives only a sound
    /// and text, and scores outside 0 to 5 match no branch, so nothing happens.
    /// </summary>
    public void WinPrize(int poin)
    {
        if(poin == 1)
        {
            // The prize spawns at _spawnPrizePosition and is then re-parented to WarnetItemParent;
            // setting Transform.parent keeps its world position.
            Instantiate(_prizePoin1[Random.Range(0, _prizePoin1.Length)], _spawnPrizePosition)
                .transform.parent = SceneInstance<GameManager>.Instance.WarnetItemParent;

            Singleton<AudioManager>.Instance.PlayAudio("fart");
            Singleton<UIUtilityManager>.Instance.PopUpTextLanguage(TEXT_1_POIN, 3);
        }
        else if(poin == 2)
        {
            Instantiate(_prizePoin2[Random.Range(0, _prizePoin2.Length)], _spawnPrizePosition)
                .transform.parent = SceneInstance<GameManager>.Instance.WarnetItemParent;

            Singleton<AudioManager>.Instance.PlayAudio("CasinoMedium");
            Singleton<UIUtilityManager>.Instance.PopUpTextLanguage(TEXT_2_POIN, 3);
        }
        else if (poin == 3)
        {
            Instantiate(_prizePoin3[Random.Range(0, _prizePoin3.Length)], _spawnPrizePosition)
                .transform.parent = SceneInstance<GameManager>.Instance.WarnetItemParent;

            Singleton<AudioManager>.Instance.PlayAudio("CasinoMedium");
            Singleton<UIUtilityManager>.Instance.PopUpTextLanguage(TEXT_3_POIN, 3);
        }
        else if (poin == 4)
        {
            Instantiate(_prizePoin4[Random.Range(0, _prizePoin4.Length)], _spawnPrizePosition)
                .transform.parent = SceneInstance<GameManager>.Instance.WarnetItemParent;

            Singleton<AudioManager>.Instance.PlayAudio("Celebration");
            Singleton<UIUtilityManager>.Instance.PopUpTextLanguage(TEXT_4_POIN, 3);
        }
        else if (poin == 5)
        {
            Instantiate(_prizePoin5[Random.Range(0, _prizePoin5.Length)], _spawnPrizePosition)
                .transform.parent = SceneInstance<GameManager>.Instance.WarnetItemParent;

            Singleton<AudioManager>.Instance.PlayAudio("Celebration");
            Singleton<UIUtilityManager>.Instance.PopUpTextLanguage(TEXT_5_POIN, 3);
        }
        else if(poin == 0)
        {
            Singleton<AudioManager>.Instance.PlayAudio("fart");
            Singleton<UIUtilityManager>.Instance.PopUpTextLanguage(TEXT_0_POIN, 3);
        }
    }
}
