/*
 * Drives one billing row of the UI. The row has a status image that switches between the Green and
 * Red sprites, and three panels (empty, proposal, running timer) that are shown or hidden by PC
 * state. SetBillingProposal fills a two-language proposal text and a price. UpdateBilling shows
 * the remaining time as mm:ss and sets a slider to the fraction of time remaining. BillingManager
 * calls these methods on the row that matches a computer's index.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class BillingPrefab : MonoBehaviour
{
    [Header("UI")]
    public Image BillingHolderStatus;
    public Sprite Green;
    public Sprite Red;
    public TextMeshProUGUI PCNumberText;

    [Header("Ongoing")]
    public GameObject BillingTimerParent;
    public TextMeshProUGUI DurationText;
    public Slider BillingFill;

    [Header("Proposal")]
    public GameObject BillingOptionsParent;
    public TextMeshProUGUILanguage ProposalText;
    public TextMeshProUGUI PriceText;

    [Header("Kosong")]
    public GameObject BillingKosongParent;

    [Header("Buttons")]
    public Button Accept;
    public Button Reject;

    public void SetBillingProposal(float price, float durationHours)
    {
        // TextMeshProUGUILanguage picks entry 0 or 1 by Language value; 2 gives "2 hours" or
        // "Paket 2 jam". Assigning the array does not refresh the shown text, which only changes
        // when ChangeLanguage next runs, such as on enable or on a language change.
        ProposalText.stringText = new string[] { durationHours + " hours", "Paket " + durationHours + " jam" };
        // CurrencyDigit groups digits in the id-ID style, so 15000 shows as "Lp15.000".
        PriceText.text = "Lp" + TextFormat.CurrencyDigit(price); 
    }

    /// <summary>
    /// Each state changes only some parts. WaitBilling leaves the sprite and the timer panel as
    /// they were, and InUse leaves the empty panel as it was, so the result depends on the previous
    /// state.
    /// </summary>
    public void SetBillingState(PCState pCState)
    {
        if (pCState == PCState.Standby)
        {
            BillingHolderStatus.sprite = Green;
            BillingKosongParent.SetActive(true);
            BillingTimerParent.SetActive(false);
            BillingOptionsParent.SetActive(false);
        }
        else if (pCState == PCState.WaitBilling)
        {
            BillingKosongParent.SetActive(false);
            BillingOptionsParent.SetActive(true);
        }
        else if (pCState == PCState.InUse)
        {
            BillingTimerParent.SetActive(true);
            BillingOptionsParent.SetActive(false);
            BillingHolderStatus.sprite = Red;
        }
    }

    public void AcceptBilling()
    {

    }    

    public void RejectBilling()
    {

    }

    public void UpdateBilling(float remainingSeconds, float totalSeconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(remainingSeconds);
        // Only the Minutes and Seconds parts are shown, so 3725 seconds displays as "02:05".
        string formatted = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
        // totalSeconds must be non-zero, or the slider gets NaN or infinity.
        BillingFill.value = remainingSeconds / totalSeconds;
        // For example, 30 seconds left of 120 sets the slider to 0.25.
        DurationText.text = formatted;
    }
}
