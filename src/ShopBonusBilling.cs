/*
 * Shows a billing bonus badge for a shop entry. A bonus of exactly zero hides the badge, and any
 * other value shows it with a +Lp formatted amount.
 */
using TMPro;
using UnityEngine;

public class ShopBonusBilling : MonoBehaviour
{
    public void SetBillingBonus(float val)
    {
        if (val == 0f)
        {
            _billingBonusParent.SetActive(false);
            return;
        }

        _billingBonusParent.SetActive(true);
        _billingBonusText.text = $"+Lp{val.CurrencyDigit()}";
    }

    [SerializeField] private GameObject _billingBonusParent;
    [SerializeField] private TextMeshProUGUI _billingBonusText;
}
