/*
 * Shrinks the object on each click of its Button and grows it back, listening only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Presses the button down and lets it back up on each click while enabled.
/// </summary>
public class AnimationClickDownAndUp : MonoBehaviour
{
    [SerializeField] float _downScale = 0.9f;
    [SerializeField] float _duration = 0.1f;

    Button _button;
    Vector3 _initialScale;

    void Awake()
    {
        _button = GetComponent<Button>();
        _initialScale = transform.localScale;
    }

    void OnEnable()
    {
        if (_button != null)
            _button.onClick.AddListener(PlayClick);
    }

    void OnDisable()
    {
        if (_button != null)
            _button.onClick.RemoveListener(PlayClick);
    }

    void PlayClick()
    {
        // Cancelling and resetting first stops rapid clicks from compounding, so each press starts
        // from the scale saved in Awake.
        LeanTween.cancel(gameObject);
        transform.localScale = _initialScale;
        // Each half takes half the duration: with 0.9 and 0.1, the object shrinks to 0.9 times its
        // size in 0.05 seconds, then grows back in 0.05.
        gameObject.LeanScale(_initialScale * _downScale, _duration / 2f)
            .setOnComplete(() => gameObject.LeanScale(_initialScale, _duration / 2f));
    }
}
