/*
 * Lets the player pay two hired workers, Satpam and Tukang Listrik, for more time on their pay
 * timers. Start builds each pay button's two-language label from the cost and duration constants.
 * Update shows both timers as hours, minutes and seconds while the window flag is set. PaySalary
 * charges the cost and passes the added seconds to that worker's script on GameManager. The two
 * lock-panel methods only hide their panels.
 */
using System;
using TMPro;
using UnityEngine;

public class GajiManager : SceneInstance<GajiManager>
{
    /// <summary>
    /// Durations are in seconds: 300 is 5 minutes and 480 is 8 minutes, as the labels built in
    /// Start show.
    /// </summary>
    const float ADD_SATPAM_DURATION = 300;
    const float SATPAM_COST = 100000;
    const float ADD_TUKANG_LISTRIK_DURATION = 480;
    const float TUKANG_LISTRIK_COST = 150000;

    [SerializeField] GameObject _lockedSatpamPanel;
    [SerializeField] GameObject _lockedTukangListrikPanel;

    [Header("Timer")]
    [SerializeField] TextMeshProUGUI _satpamTimerText;
    [SerializeField] TextMeshProUGUI _tukangListrikTimerText;

    [Header("Gaji Text")]
    [SerializeField] TextMeshProUGUILanguage _satpamButtonText;
    [SerializeField] TextMeshProUGUILanguage _tukangListrikButtonText;

    /// <summary>
    /// Set from outside through SetIsWindowOpen; Update skips all timer formatting while it is
    /// false.
    /// </summary>
    bool _isWindowOpen;


    public void SetIsWindowOpen(bool state) => _isWindowOpen = state;

    void Start()
    {
        // The duration is divided by 60 for the label, so 300 shows as "/5 minutes". A duration
        // that is not a multiple of 60 would show a decimal, such as 330 giving 5.5.
        string SatpamButtonTextENG = "Lp" + TextFormat.CurrencyDigit(SATPAM_COST) + "/" + ADD_SATPAM_DURATION / 60 + " minutes";
        string SatpamButtonTextINDO = "Lp" + TextFormat.CurrencyDigit(SATPAM_COST) + "/" + ADD_SATPAM_DURATION / 60 + " menit";

        // English comes first and Indonesian second, the same order TEXT_CANNOT_CALL uses for its
        // two languages.
        string[] SatpamButtonText =
            {
                SatpamButtonTextENG,
                SatpamButtonTextINDO
            };

        string TukangListrikButtonTextENG = "Lp" + TextFormat.CurrencyDigit(TUKANG_LISTRIK_COST) + "/" + ADD_TUKANG_LISTRIK_DURATION / 60 + " minutes";
        string TukangListrikButtonTextINDO = "Lp" + TextFormat.CurrencyDigit(TUKANG_LISTRIK_COST) + "/" + ADD_TUKANG_LISTRIK_DURATION / 60 + " menit";

        string[] TukangListrikButtonText =
            {
                TukangListrikButtonTextENG,
                TukangListrikButtonTextINDO
            };

        _satpamButtonText.stringText = SatpamButtonText;
        _tukangListrikButtonText.stringText = TukangListrikButtonText;
    }

    void Update()
    {
        // Satpam Timer Text
        if (_isWindowOpen)
        {
            // timerPay is read as seconds, so 3725 becomes 01:02:05. Hours excludes whole days, so
            // 90000 seconds (25 h) shows as 01:00:00.
            _satpamTimerText.text = TimeSpan.FromSeconds(SceneInstance<GameManager>.Instance.SatpamScript.timerPay).Hours.ToString("00") + ":" +
                                    TimeSpan.FromSeconds(SceneInstance<GameManager>.Instance.SatpamScript.timerPay).Minutes.ToString("00") + ":" +
                                    TimeSpan.FromSeconds(SceneInstance<GameManager>.Instance.SatpamScript.timerPay).Seconds.ToString("00");

            _tukangListrikTimerText.text = TimeSpan.FromSeconds(SceneInstance<GameManager>.Instance.TukangListrikScript.timerPay).Hours.ToString("00") + ":" +
                                           TimeSpan.FromSeconds(SceneInstance<GameManager>.Instance.TukangListrikScript.timerPay).Minutes.ToString("00") + ":" +
                                           TimeSpan.FromSeconds(SceneInstance<GameManager>.Instance.TukangListrikScript.timerPay).Seconds.ToString("00");
        }

    }

    public void SetSatpamLockPanel() => _lockedSatpamPanel.SetActive(false);

    public void SetTukangListrikLockPanel() => _lockedTukangListrikPanel.SetActive(false);

    /// <summary>
    /// Index 0 pays the Satpam and index 1 the Tukang Listrik; any other index does nothing.
    /// </summary>
    public void PaySalary(int index = 0)
    {
        if (index == 0)
        {                                 // index 0: Satpam
            // Money must be strictly greater than the cost. A balance of exactly 100,000 is
            // refused with the "duck" sound.
            if (SceneInstance<GameManager>.Instance.Money > SATPAM_COST)
            {
                SceneInstance<GameManager>.Instance.SatpamScript.PaySatpam(ADD_SATPAM_DURATION);
                SceneInstance<GameManager>.Instance.Money -= SATPAM_COST;

                Singleton<AudioManager>.Instance.PlayAudio("cash");
            }
            else
            {
                Singleton<AudioManager>.Instance.PlayAudio("duck");
            }
        }
        else if (index == 1)
        {                          // index 1: Tukang Listrik
            if (SceneInstance<GameManager>.Instance.Money > TUKANG_LISTRIK_COST)
            {
                SceneInstance<GameManager>.Instance.TukangListrikScript.PayListrik(ADD_TUKANG_LISTRIK_DURATION);
                SceneInstance<GameManager>.Instance.Money -= TUKANG_LISTRIK_COST;

                Singleton<AudioManager>.Instance.PlayAudio("cash");
            }
            else
            {
                Singleton<AudioManager>.Instance.PlayAudio("duck");
            }
        }
    }
}
