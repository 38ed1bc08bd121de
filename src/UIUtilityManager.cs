/*
 * Drives shared screen overlays with LeanTween: a fading pop-up message, a fade panel that runs in
 * then out, a short-lived invisible blocker, and a loader screen with an optional timeout. Each
 * timed overlay keeps its tween's unique id in an int field that is -1 while idle, and completion
 * callbacks reset it. The language variants pick one string by the saved language's enum value,
 * then call the plain versions.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIUtilityManager : Singleton<UIUtilityManager>
{
    [Header("Text Popup")]
    [SerializeField] TextMeshProUGUI _popUpText;
    [SerializeField] AnimationCurve _popUpTextAnimation = new AnimationCurve();
    readonly Color POP_UP_TEXT_DEFAULT_COLOR = Color.white;
    CanvasGroup _popUpTextCG;

    [Header("Transition Panel")]
    [SerializeField] CanvasGroup _fadeTransitionCG;
    [SerializeField] LTAnimationData _fadeInTransition = new LTAnimationData();
    [SerializeField] LTAnimationData _fadeOutTransition = new LTAnimationData();

    [Header("Invisible Blocker")]
    [SerializeField] GameObject _invisibleBlockerGO;

    [Header("Loader Screen")]
    [SerializeField] GameObject _loaderScreenGO;

    const float POP_UP_TEXT_DEFAULT_DURATION = 2f;

    /// <summary>
    /// Tween ids, with -1 meaning idle: the pop-up uses its id to refuse overlap, while the blocker
    /// and loader use theirs to cancel and restart.
    /// </summary>
    int _ltPopUpText = -1;
    int _ltInvisBlock = -1;
    int _ltLoaderScreen = -1;


    /// <summary>
    /// Fetches the CanvasGroup from the pop-up text on first use and caches it; it stays null while
    /// the text is unassigned.
    /// </summary>
    CanvasGroup popUpTextCG
    {
        get
        {
            if (_popUpTextCG == null && _popUpText != null)
                _popUpTextCG = _popUpText.GetComponent<CanvasGroup>();

            return _popUpTextCG;
        }
    }

    public void PopUpTextLanguage(IList<string> message, float duration = -1f, Color? color = null)
    {
        bool isValid = true;

        // Expects one string per language, indexed by the Language enum's integer value; an empty
        // list returns early, and a single null or empty entry drops the whole message.
        if (message == null || message.Count <= 0)
            return;

        foreach (var msg in message)
            if (string.IsNullOrEmpty(msg))
                isValid = false;

        if (isValid)
        {
            
            int language = (int)SaveLoadDataManager.Instance.GetLanguage;
            // An index past the list falls back to entry 0, e.g. value 2 with a two-entry list
            // shows message[0].
            if(language >= message.Count)
            {
                language = 0;
            }
            PopUpText(message[language], duration, color);
        }
    }

    public void PopUpText(string message, float duration = -1f, Color? color = null)
    {
        if (string.IsNullOrEmpty(message))
            return;

        // While a pop-up is animating, a new message is discarded rather than queued.
        if (_ltPopUpText != -1)
            return;

        Color textColor = color ?? POP_UP_TEXT_DEFAULT_COLOR;
        // Zero or negative means the 2-second default, so the -1 default gives 2 seconds.
        float pauseDuration = duration <= 0f ? POP_UP_TEXT_DEFAULT_DURATION : duration;

        _popUpText.text = message;
        _popUpText.color = textColor;
        popUpTextCG.alpha = 0f;
        // Alpha tweens from 0 to 1 over the whole duration, shaped by the curve; on completion the
        // text is cleared and the id freed so the next pop-up can run.
        _ltPopUpText = LeanTween.alphaCanvas(popUpTextCG, 1, pauseDuration).setEase(_popUpTextAnimation)
            .setOnComplete(() =>
            {
                _ltPopUpText = -1;
                popUpTextCG.alpha = 1f;
                _popUpText.text = "";
            })
            .uniqueId;
    }

    public void FadeTransition(Action onFadeInDone = null, Action onFadeOutDone = null, float fadeInDur = -1f, float fadeOutDur = -1f,
        LeanTweenType fadeInType = LeanTweenType.easeInSine, LeanTweenType fadeOutType = LeanTweenType.easeOutSine)
    {
        // The fade-out starts only inside the fade-in callback, after onFadeInDone has run, so
        // work done there happens between the two fades.
        FadeInTransition(() =>
        {
            onFadeInDone?.Invoke();
            FadeOutTransition(onFadeOutDone, fadeOutDur, fadeOutType);
        }, fadeInDur, fadeInType);
    }

    public void FadeInTransition(Action onFadeInDone = null, float fadeInDur = -1f, 
        LeanTweenType fadeInType = LeanTweenType.easeInSine)
    {
        // Builds new data from the inspector settings; only -1 keeps the configured duration,
        // while easing is always replaced by the argument.
        LTAnimationData fadeInTransitionData = new LTAnimationData(_fadeInTransition);

        if (fadeInDur != -1f)
            fadeInTransitionData.Duration = fadeInDur;
        fadeInTransitionData.Easing = fadeInType;

        // The panel is activated only here; FadeOutTransition does not activate it, so a fade-out
        // alone expects it already active.
        _fadeTransitionCG.gameObject.SetActive(true);
        LTAnimationController.AnimateWithEvents(_fadeTransitionCG.gameObject, fadeInTransitionData,
            null, null, () =>
            {
                onFadeInDone?.Invoke();
            });
    }

    public void FadeOutTransition(Action onFadeOutDone = null, float fadeOutDur = -1f,
        LeanTweenType fadeOutType = LeanTweenType.easeOutSine)
    {
        LTAnimationData fadeOutTransitionData = new LTAnimationData(_fadeOutTransition);
        if (fadeOutDur != -1f)
            fadeOutTransitionData.Duration = fadeOutDur;
        fadeOutTransitionData.Easing = fadeOutType;

        LTAnimationController.AnimateWithEvents(_fadeTransitionCG.gameObject, fadeOutTransitionData,
            null, null, () =>
            {
                onFadeOutDone?.Invoke();
                // Deactivation follows the callback, so the panel hides only after onFadeOutDone
                // returns.
                _fadeTransitionCG.gameObject.SetActive(false);
            });
    }

    public void InvisibleBlocker(float duration = 0.1f)
    {
        // A repeat call cancels the pending hide and restarts the timer, so the blocker stays up
        // for duration after the latest call.
        if(_ltInvisBlock != -1)
        {
            LeanTween.cancel(_ltInvisBlock);
            _ltInvisBlock = -1;
        }
        _invisibleBlockerGO.SetActive(true);
        _ltInvisBlock = LeanTween.delayedCall(duration, () =>
        {
            _ltInvisBlock = -1;
            _invisibleBlockerGO.SetActive(false);
        }).uniqueId;
    }

    public void StartLoaderScreen(float duration = 10f, string msgOnFullDuration = "", UnityAction onFullDuration = null)
    {
        if (_ltLoaderScreen != -1)
        {
            LeanTween.cancel(_ltLoaderScreen);
        }

        _loaderScreenGO.SetActive(true);
        // A negative duration starts no timer, leaving the loader up until DoneLoaderScreen hides
        // it.
        if(duration >= 0f)
        {
            _ltLoaderScreen = LeanTween.delayedCall(duration, () =>
            {
                _ltLoaderScreen = -1;
                _loaderScreenGO.SetActive(false);
                // An empty message is ignored by PopUpText, so the default "" shows nothing before
                // onFullDuration runs.
                PopUpText(msgOnFullDuration);
                onFullDuration?.Invoke();
            }).uniqueId;
        }
    }

    public void StartLoaderScreenLanguage(float duration = 10f, IList<string> msgOnFullDuration = null, UnityAction onFullDuration = null)
    {
        // A null list returns without showing the loader at all, while an empty list shows it with
        // no timeout message.
        if (msgOnFullDuration == null)
            return;
        int language = (int)SaveLoadDataManager.Instance.GetLanguage;
        if (language >= msgOnFullDuration.Count)
            language = 0;
        StartLoaderScreen(duration, msgOnFullDuration.Count > 0 ? msgOnFullDuration[language] : "", onFullDuration);
    }

    public void DoneLoaderScreen()
    {
        // Hides the loader, cancelling its timeout if one is still pending.
        if (_ltLoaderScreen != -1)
        {
            LeanTween.cancel(_ltLoaderScreen);
            _ltLoaderScreen = -1;
        }
        _loaderScreenGO.SetActive(false);
    }
}
