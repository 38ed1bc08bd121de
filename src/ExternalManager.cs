/*
 * Fronts the game's ad system. It owns a UnityAdsHandler and starts it when the component starts.
 * It wraps each show request so background music pauses before the ad and resumes through the
 * caller's callbacks. It also keeps a counter that decides when a recycle action should trigger an
 * ad.
 */
using UnityEngine;
using UnityEngine.Events;

public class ExternalManager : Singleton<ExternalManager>
{
    public static readonly string[] TEXT_ADS_FAIL = new string[]
    {
        "Sorry, something wrong when showing the ads. Make sure your internet is on", "Maaf, ada kesalahan saat memunculkan ads. Pastikan internetmu nyala"
    };

    public static readonly string[] TEXT_ADS_UNAVAILABLE = new string[]
    {
        "Oops there are no ads available", "Oh no, tidak ada ads tersedia"
    };

    private UnityAdsHandler _AdsUnity;

    [SerializeField] private int _adsRecycleIndex;
    public int AdsReycleIndex
    {
        get => _adsRecycleIndex;
        set => _adsRecycleIndex = value;
    }

    private int ADS_RECYCLE_COUNT = 4;

    public ExternalManager()
    {
        _AdsUnity = new UnityAdsHandler();
    }

    private void Start()
    {
        Activate();
    }

    public void Activate()
    {
        _AdsUnity.Activate();
    }

    #region THIRD PARTY ADS
    public void ShowInterstitial(UnityAction onClose, AdType _adType)
    {
        AudioManager.Instance.PauseBGM();
        // Appending to the delegate runs the caller's action first and then the resume. A null
        // onClose still produces a delegate that resumes the music.
        onClose += delegate {
            AudioManager.Instance.ResumeBGM();
        };
        _AdsUnity.ShowInterstitialAds(onClose, _adType);
    }

    public void ShowRewardedVideo(UnityAction actionSuccess, UnityAction actionFail, AdType _adType)
    {
        AudioManager.Instance.PauseBGM();

        actionSuccess += delegate
        {
            AudioManager.Instance.ResumeBGM();
        };

        actionFail += delegate
        {
            AudioManager.Instance.ResumeBGM();
        };
        _AdsUnity.ShowRewardedAds(actionSuccess, actionFail, _adType);
    }
    #endregion

    public bool IsAdvertisementReady(AdType _adType)
    {
        return false;
    }

    /// <summary>
    /// Returns true and resets the index once it reaches ADS_RECYCLE_COUNT. With 4, an index of 4
    /// returns true and becomes 0, while an index of 3 returns false and is left unchanged. The
    /// index is only advanced by callers through AdsReycleIndex.
    /// </summary>
    public bool ShouldShowAdsWhenRecycle()
    {
        bool result = false;
        if (_adsRecycleIndex >= ADS_RECYCLE_COUNT)
        {
            _adsRecycleIndex = 0;
            result = true;
        }

        return result;
    }
}
