/*
 * Connects the game to Unity Ads. It registers itself as the SDK listener, initializes with a
 * fixed game id, and maps each AdType to a placement id to show or to check readiness. It holds
 * the caller's callbacks until the SDK reports that the ad has finished. Only one set of callbacks
 * is held at a time, so a new show request replaces whatever an earlier, unfinished request
 * stored.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;

public class UnityAdsHandler : IUnityAdsListener
{
    public const string INTERSTITIAL_RECYCLE_ID = "RecycleInterstitial";
    public const string INTERSTITIAL_BASKET_ID = "Basketball";
    public const string INTERSTITIAL_WISHING_WELL_ID = "WishingWell";

    private const string REWARD_MONEY_ID = "MoneyRewarded";
    private const string REWARD_PAINT_ID = "PaintRewarded";
    private const string REWARD_CASINO_ID = "Casino";
    private const string REWARD_JAIL_ID = "JailRewarded";
    private const string REWARD_DEKOR_ID = "DekorRewarded";
    private const string REWARD_MIDNIGHT_ID = "NightRewarded";

    private string gameId = "PC";

    /// <summary>
    /// These are set by the Show methods and consumed once by OnUnityAdsDidFinish, which clears
    /// them afterwards.
    /// </summary>
    public UnityAction OnAdSuccess;
    public UnityAction OnAdFail;
    public UnityAction OnClose;

    public void Activate()
    {
        // The listener is registered before Initialize, so events raised from initialization
        // onward reach this instance.
        Advertisement.AddListener(this);
        Advertisement.Initialize(gameId);
    }

    public void ShowRewardedAds(UnityAction actionSuccess, UnityAction actionFail, AdType _adType)
    {
        // Clearing first discards callbacks left from an earlier request, so only this request's
        // actions can fire.
        OnAdSuccess = null;
        OnAdFail = null;

        OnAdSuccess += actionSuccess;
        OnAdFail += actionFail;

        // Any type without its own branch here, including Jail, falls through to the jail
        // placement.
        if (_adType == AdType.Money)
            Advertisement.Show(REWARD_MONEY_ID);
        else if (_adType == AdType.Paint)
            Advertisement.Show(REWARD_PAINT_ID);
        else if (_adType == AdType.Casino)
            Advertisement.Show(REWARD_CASINO_ID);
        else if (_adType == AdType.FreeDekor)
            Advertisement.Show(REWARD_DEKOR_ID);
        else if (_adType == AdType.Midnight)
            Advertisement.Show(REWARD_MIDNIGHT_ID);
        else
            Advertisement.Show(REWARD_JAIL_ID);
    }

    public void ShowInterstitialAds(UnityAction onClose, AdType _adType)
    {
        OnClose = null;
        OnClose += onClose;

        // Any type other than Basketball and Recycle shows the wishing-well placement.
        if (_adType == AdType.Basketball)
            Advertisement.Show(INTERSTITIAL_BASKET_ID);
        else if (_adType == AdType.Recycle)
            Advertisement.Show(INTERSTITIAL_RECYCLE_ID);
        else
            Advertisement.Show(INTERSTITIAL_WISHING_WELL_ID);
    }

    #region CALLBACK AD

    public void OnUnityAdsReady(string surfacingId)
    {

    }

    /// <summary>
    /// Finished runs the success callback and Skipped runs the fail callback; any other result runs
    /// neither. OnClose runs in every case. All three are then cleared, so a later finish event
    /// cannot repeat them.
    /// </summary>
    public void OnUnityAdsDidFinish(string surfacingId, ShowResult showResult)
    {
        if (showResult == ShowResult.Finished)
        {
            OnAdSuccess?.Invoke();
        }
        else if (showResult == ShowResult.Skipped)
        {
            OnAdFail?.Invoke();
        }
        OnClose?.Invoke();

        OnAdSuccess = null;
        OnAdFail = null;
        OnClose = null;
    }

    public void OnUnityAdsDidError(string message)
    {

    }

    public void OnUnityAdsDidStart(string surfacingId)
    {

    }
    #endregion

    /// <summary>
    /// Unlike the Show methods, an unlisted type returns false here instead of falling back to a
    /// default placement.
    /// </summary>
    public bool IsAdvertisementReady(AdType _adType)
    {
        if (_adType == AdType.Money)
        {
            return Advertisement.IsReady(REWARD_MONEY_ID);
        }
        else if (_adType == AdType.Paint)
        {
            return Advertisement.IsReady(REWARD_PAINT_ID);

        }
        else if (_adType == AdType.Casino)
        {
            return Advertisement.IsReady(REWARD_CASINO_ID);
        }
        else if (_adType == AdType.Jail)
        {
            return Advertisement.IsReady(REWARD_JAIL_ID);
        }
        else if (_adType == AdType.Basketball)
        {
            return Advertisement.IsReady(INTERSTITIAL_BASKET_ID);
        }
        else if (_adType == AdType.Recycle)
        {
            return Advertisement.IsReady(INTERSTITIAL_RECYCLE_ID);
        }
        else if (_adType == AdType.WishingWell)
        {
            return Advertisement.IsReady(INTERSTITIAL_WISHING_WELL_ID);
        }
        else if (_adType == AdType.FreeDekor)
        {
            return Advertisement.IsReady(REWARD_DEKOR_ID);
        }
        else if (_adType == AdType.Midnight)
        {
            return Advertisement.IsReady(REWARD_MIDNIGHT_ID);
        }
        else
            return false;
    }
}
