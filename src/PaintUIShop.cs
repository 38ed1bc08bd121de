/*
 * One row of the paint membership shop. It shows the group's colour swatches, name and price, and
 * sells the group's unlockable. A successful purchase runs UseItem and deducts the money. It then
 * records ownership in save data, which is what PaintShopManager.Initialize checks on later loads,
 * and unlocks the row.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PaintUIShop : MonoBehaviour
{
    private PaintShopGroup _paintShopGroup;

    [SerializeField]
    private TextMeshProUGUILanguage _shopName;

    [SerializeField]
    private Image[] _coloursImage;

    [SerializeField]
    private TextMeshProUGUI _shopSpecialPrice;

    [SerializeField]
    private GameObject _soldPanel;

    public void SetPaintShopGroup(PaintShopGroup shop)
    {
        _paintShopGroup = shop;

        // Both methods read _paintShopGroup, so it is stored first.
        SetColors();
        SetUIDisplay();
    }

    public void SetUIDisplay()
    {
        _shopName.stringText = _paintShopGroup.ShopItemUnlockable.ItemDescriptions;
        // The description is assigned as raw text and then refreshed so it shows in the current
        // language.
        _shopName.UpdateCurrentLanguage();

        _shopSpecialPrice.text = "Lp" + TextFormat.CurrencyDigit(_paintShopGroup.ShopItemUnlockable.Price);
    }

    private void SetColors()
    {
        // Loops over the swatch images, so PaintDataItems needs at least as many entries as there
        // are images; extra items go unshown.
        for (int i = 0; i < _coloursImage.Length; i++)
        {
            _coloursImage[i].color = _paintShopGroup.PaintDataItems[i].color;
        }
    }

    /// <summary>
    /// The same flag shows the sold panel and the group's paint cans, so a row marked sold always
    /// has its cans active.
    /// </summary>
    public void SetUnlock(bool state)
    {
        _soldPanel.SetActive(state);
        _paintShopGroup.PaintCanGroup.SetActive(state);
    }

    public void PurchaseSpecialItem()
    {
        if (_paintShopGroup.ShopItemUnlockable.CheckPurchase(out int code, SceneInstance<GameManager>.Instance.Money))
        {
            _paintShopGroup.ShopItemUnlockable.UseItem();
            SceneInstance<GameManager>.Instance.Money -= _paintShopGroup.ShopItemUnlockable.Price;

            // Ownership is saved with the unlockable's ID, the same ID Initialize looks for in
            // ListSkills.
            SaveLoadDataManager.Instance.AddItemOwned(_paintShopGroup.ShopItemUnlockable.ItemID, true);

            Singleton<AudioManager>.Instance.PlayAudio("cash");
            SetUnlock(true);
        }
        else
        {
            Singleton<AudioManager>.Instance.PlayAudio("duck");
        }
    }
}
