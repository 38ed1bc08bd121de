/*
 * Represents one prize card in the casino grid. CasinoManager configures it once after
 * Instantiate: Initialize caches the card's own Image and hides every money stack, then the
 * setters choose the money or PC face, background, sparkle and prize art. During a round, HideItem
 * shows the backside cover and EnableButtons toggles the Image that takes the click.
 * ChooseThisCasinoItem pays the prize through OnChoose, turns this card face up and hands control
 * back to CasinoManager.FinishCasino.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Globalization;

public class UICasinoItem : MonoBehaviour
{
    [SerializeField] private Image backgroundImage;
    [SerializeField] private GameObject backsideItem;
    [SerializeField] private GameObject _sparkle;

    [Header("Money")]
    [SerializeField] GameObject moneyItemParent;
    [SerializeField] GameObject smallMoneyParent;
    [SerializeField] GameObject mediumMoneyParent;
    [SerializeField] GameObject highMoneyParent;
    [SerializeField] TextMeshProUGUI moneyText;
    [SerializeField] GameObject loseMoneyParent;
    [Header("PC")]
    [SerializeField] GameObject pcItemParent;
    [SerializeField] Image pcImage;

    public UnityAction OnChoose;
    Image _imageBtn;

    public void Initialize()
    {
        // Disabling this Image turns off clicks on the card until EnableButtons(true).
        _imageBtn = GetComponent<Image>();
        _imageBtn.enabled = false;

        smallMoneyParent.SetActive(false);
        mediumMoneyParent.SetActive(false);
        highMoneyParent.SetActive(false);
        loseMoneyParent.SetActive(false);
    }

    public void SetCasinoType(CasinoType casinoType)
    {
        bool isMoneyType = (casinoType == CasinoType.Money);

        moneyItemParent.SetActive(isMoneyType);
        pcItemParent.SetActive(!isMoneyType);
    }

    public void SetBackgroundImage(Sprite img)
    {
        backgroundImage.sprite = img;
    }

    public void SetSparkle(bool state)
    {
        _sparkle.SetActive(state);
    }

    /// <summary>
    /// true covers the face with the backside; HideItem(false) reveals it.
    /// </summary>
    public void HideItem(bool state = true)
    {
        backsideItem.SetActive(state);
    }
    public void ChooseThisCasinoItem()
    {
        OnChoose?.Invoke();
        HideItem(false);
        SceneInstance<CasinoManager>.Instance.FinishCasino();
    }

    public void EnableButtons(bool state)
    {
        _imageBtn.enabled = state;
    }

    /// <summary>
    /// Stacks add up by tier: High shows small, medium and high; Medium shows small and medium;
    /// other non-Dangerous types show only small; Dangerous shows only the lose stack. Stacks are
    /// only switched on, so this relies on Initialize having cleared them.
    /// </summary>
    public void SetMoneyImage(RewardType type)
    {
        if(type != RewardType.Dangerous)
        {
            smallMoneyParent.SetActive(true);
            if (type == RewardType.High)
            {
                mediumMoneyParent.SetActive(true);
                highMoneyParent.SetActive(true);
            }
            else if (type == RewardType.Medium)
            {
                mediumMoneyParent.SetActive(true);
            }

            loseMoneyParent.SetActive(false);
        }
        else
        {
            loseMoneyParent.SetActive(true);
        }
    }

    public void SetMoneyText(float val)
    {
        // The id-ID culture groups thousands with dots and "n0" drops decimals, so 1500000 shows
        // as "1.500.000".
        NumberFormatInfo info = new CultureInfo("id-ID").NumberFormat;
        moneyText.text = val.ToString("n0", info);
    }

    public void SetPCImage(Sprite img)
    {
        pcImage.sprite = img;
    }
}
