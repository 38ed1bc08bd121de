/*
 * Drives the warnet management screen. It mirrors the game manager's money into a text label,
 * switches the open and closed status visuals, and offers three rewarded-ad actions: free money, a
 * random decoration, and swapping day and night. Start subscribes to the game manager's money,
 * open and close events and to the player's open-screen event, so the screen reacts to state
 * changed elsewhere. Each ad button's visibility is refreshed from the external manager's ad
 * readiness when the screen opens and right after any ad is requested. Rewards are applied only in
 * the success callbacks passed to ShowRewardedVideo, while the failure callbacks only play a
 * sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OPWarnetScreenScript : MonoBehaviour
{
    /// <summary>
    /// SetWarnetOpen(true) runs last, after the open and close listeners are registered, and the
    /// status visuals are never set directly here, only through those listeners.
    /// </summary>
    private void Start() 
    {
        SceneInstance<GameManager>.Instance.OnMoneyChange.AddListener(SetMoneyText);
        SceneInstance<GameManager>.Instance.PlayerScript.OnOpenWarnetScreen.AddListener(CheckAdsButton);

        // Seeds the label with the current balance, since the listener above only updates it when
        // OnMoneyChange is raised.
        SetMoneyText(SceneInstance<GameManager>.Instance.Money);

        // Both ad buttons start hidden until CheckAdsButton runs on the player's open-screen
        // event, while the midnight button keeps its scene state.
        _freeMoneyBtn.SetActive(false);
        _freeDekorBtn.SetActive(false);

        SceneInstance<GameManager>.Instance.OnWarnetClose.AddListener(() => 
        {
            SetVisualWarnetOpen(false);
        });
        SceneInstance<GameManager>.Instance.OnWarnetOpen.AddListener(() => 
        {
            SetVisualWarnetOpen(true);
        });

        SetWarnetOpen(true);
    }

    /// <summary>
    /// Doubles as the OnMoneyChange listener, so it takes the new balance as a float and formats it
    /// with the Lp prefix and CurrencyDigit.
    /// </summary>
    private void SetMoneyText(float val)
    {
        MoneyText.text = $"Lp{val.CurrencyDigit()}";
    }

    /// <summary>
    /// Only writes the flag on the game manager, and the buttons change through the OnWarnetOpen
    /// and OnWarnetClose listeners registered in Start.
    /// </summary>
    public void SetWarnetOpen(bool state)
    {
        SceneInstance<GameManager>.Instance.IsWarnetOpen = state;
    }

    /// <summary>
    /// Open and closed mirror each other: the active state's marker is shown and its button greyed,
    /// while the other button turns white. For example, true shows _selectedOpen, greys _openBtn
    /// and whitens _tutupBtn.
    /// </summary>
    private void SetVisualWarnetOpen(bool state)
    {
        _selectedOpen.SetActive(state);
        _openBtn.color = state ? Color.grey : Color.white;
        _selectedTutup.SetActive(!state);
        _tutupBtn.color = state ? Color.white : Color.grey;
    }

    /// <summary>
    /// Each button is shown only while its AdType reports ready, so a button disappears once no ad
    /// of that type is available.
    /// </summary>
    private void CheckAdsButton()
    {
        _freeMoneyBtn.SetActive(Singleton<ExternalManager>.Instance.IsAdvertisementReady(AdType.FreeMoney));
        _freeDekorBtn.SetActive(Singleton<ExternalManager>.Instance.IsAdvertisementReady(AdType.FreeDekor));
        _midnightBtn.SetActive(Singleton<ExternalManager>.Instance.IsAdvertisementReady(AdType.Midnight));
    }

    public void EarnMoney()
    {
        Singleton<ExternalManager>.Instance.ShowRewardedVideo(() => 
        {
            SceneInstance<GameManager>.Instance.Money += FREE_MONEY;
            Singleton<AudioManager>.Instance.PlayAudio("receiveMoney");
            Singleton<UIUtilityManager>.Instance.PopUpText($"Lp{FREE_MONEY.CurrencyDigit()}");
        }, () => 
        {
            Singleton<AudioManager>.Instance.PlayAudio("fart");
        }, AdType.FreeMoney);

        // Runs right after the request rather than inside the callbacks, so the buttons reflect
        // readiness at the moment of the call.
        CheckAdsButton();
    }
    /// <summary>
    /// Fixed reward of 2,500,000 added to the balance per successful free-money ad.
    /// </summary>
    private const float FREE_MONEY = 2500000;

    [Header("Free Money")]
    [SerializeField] private GameObject _freeMoneyBtn;

    public void EarnDekor()
    {
        Singleton<ExternalManager>.Instance.ShowRewardedVideo(() => 
        {
            // The int overload of Random.Range excludes the upper bound, so any index from 0 to
            // Length-1 can be picked, and at least one prefab is required.
            GameObject dekorSpawned = Instantiate(_dekorItemPrefabs[UnityEngine.Random.Range(0, _dekorItemPrefabs.Length)], _dekorSpawner);
            // Setting transform.parent keeps the world position, so the item stays where the
            // spawner placed it but moves into the warnet item hierarchy.
            dekorSpawned.transform.parent = SceneInstance<GameManager>.Instance.WarnetItemParent;
            Singleton<AudioManager>.Instance.PlayAudio("CasinoMedium");
        }, () => 
        {
            Singleton<AudioManager>.Instance.PlayAudio("fart");
        }, AdType.FreeDekor);

        CheckAdsButton();
    }

    [Header("Free Dekor")]
    [SerializeField] private GameObject _freeDekorBtn;
    [SerializeField] private Transform _dekorSpawner;
    [SerializeField] private GameObject[] _dekorItemPrefabs;


    /// <summary>
    /// After a Midnight ad, flips the day phase: at night timeOfDay jumps to dayStartsNightEnds,
    /// otherwise to nightStartsDayEnds.
    /// </summary>
    public void SetTime()
    {
        Singleton<ExternalManager>.Instance.ShowRewardedVideo(() => 
        {
            if (SceneInstance<GameManager>.Instance.dayNightManager.IsNight == true)
            {
                SceneInstance<GameManager>.Instance.dayNightManager.timeOfDay = SceneInstance<GameManager>.Instance.dayNightManager.dayStartsNightEnds;
            }
            else
            {
                SceneInstance<GameManager>.Instance.dayNightManager.timeOfDay = SceneInstance<GameManager>.Instance.dayNightManager.nightStartsDayEnds;
            }

            Singleton<AudioManager>.Instance.PlayAudio("drama");
        }, () => 
        {
            Singleton<AudioManager>.Instance.PlayAudio("fart");
        }, AdType.Midnight);

        CheckAdsButton();
    }

    [Header("Free Dekor")]
    [SerializeField] private GameObject _midnightBtn;

    [Header("Buka Status")]
    [SerializeField] private Image _tutupBtn;
    [SerializeField] private Image _openBtn;
    [SerializeField] private GameObject _selectedOpen;
    [SerializeField] private GameObject _selectedTutup;

    [Header("Reference")]
    public TextMeshProUGUI MoneyText;
}
