/*
 * Charges the player a fee when its interaction trigger executes. OnEnable fixes the fee, shows it
 * and hides the progress text. A successful Pay reverses that view, fires onPaid and plays a
 * sound.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OnTriggerPayMoney : MonoBehaviour, ITriggerEvent
{
    public float moneyCost;
    [SerializeField] bool alsoUsePercentage;
    [SerializeField] float moneyCostPercent;
    [SerializeField] bool canGoNegative;


    [Header("Canvas")]
    [SerializeField] GameObject[] _progressText;
    [SerializeField] TextMeshProUGUILanguage _payText;
    [SerializeField] GameObject _progressParent;

    float _money;

    // Start is called before the first frame update
    void Start()
    {
    }

    private void OnEnable()
    {
        if (SceneInstance<GameManager>.Instance != null) {
            // The fee is fixed here, not at payment: moneyCost 100 with 10 percent of 500 money
            // gives 150. Without a GameManager, the previous fee is kept.
            _money = moneyCost + (alsoUsePercentage ? SceneInstance<GameManager>.Instance.Money * moneyCostPercent/100 : 0);
        }
        // The same text goes in both entries, one per language.
        _payText.stringText = new string[] { "Lp" + TextFormat.CurrencyDigit(_money), "Lp" + TextFormat.CurrencyDigit(_money) };
        _payText.UpdateCurrentLanguage();
        foreach (var item in _progressText)
        {
            item.SetActive(false);
        }
        _progressParent.SetActive(true);
    }
    [Space]
    public UnityEvent onPaid = new UnityEvent();
    /// <summary>
    /// With too little money and canGoNegative false, nothing happens and the view stays unchanged.
    /// </summary>
    public void Execute()
    {
        // Both the check and the charge use _money, the fee shown, percentage included.
        if (SceneInstance<GameManager>.Instance.Money >= _money) {
            Pay();
        }
        else if (canGoNegative) {
            Pay();
        }
    }
    void Pay() {
        SceneInstance<GameManager>.Instance.Money -= _money;
        Singleton<AudioManager>.Instance.PlayAudio("cash");
        onPaid?.Invoke();
        foreach (var item in _progressText)
        {
            item.SetActive(true);
        }
        _progressParent.SetActive(false);
    }

    /// <summary>
    /// Hides the trigger and drops the player's reference to it.
    /// </summary>
    public void DisableAndClearTriggerInteract() {
        gameObject.SetActive(false);
        SceneInstance<GameManager>.Instance.playerInteractScript.ClearTriggerEvent();
    }
}
