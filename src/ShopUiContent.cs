/*
 * Binds one shop UI entry to a ShopItemPC. SetShopUIContent stores the item and fills the
 * localized title, the Lp-formatted price and the icon, and PurchaseItem buys that stored item. A
 * purchase deducts the price, spawns the prefab at a random spawner from the shop instance and
 * reparents it under the warnet item parent, while a failed check only plays a sound.
 * SetShopUIContent must run before PurchaseItem, since _shopItem starts unset.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ShopUIContent : MonoBehaviour
{
    public void SetShopUIContent(ShopItemPC shopItem)
    {
        _shopItem = shopItem;
        _titleText.stringText = shopItem.ItemNames;
        _titleText.UpdateCurrentLanguage();
        _priceText.text = $"Lp{shopItem.Price.CurrencyDigit()}";
        _shopImage.sprite = shopItem.Icon;
    }

    public void PurchaseItem()
    {
        if (_shopItem.CheckPurchase(out int val, SceneInstance<GameManager>.Instance.Money))
        {
            SceneInstance<GameManager>.Instance.Money -= _shopItem.Price;
            GameObject itemSpawned = Instantiate(_shopItem.ItemPrefab, SceneInstance<ShopInstance>.Instance.GetRandomSpawner());
            itemSpawned.transform.parent = SceneInstance<GameManager>.Instance.WarnetItemParent;
            Singleton<AudioManager>.Instance.PlayAudio("cash");
        }
        else
        {
            Singleton<AudioManager>.Instance.PlayAudio("duck");
        }
    }

    private ShopItemPC _shopItem;

    [SerializeField] private TextMeshProUGUILanguage _titleText;
    [SerializeField] private TextMeshProUGUI _priceText;
    [SerializeField] private Image _shopImage;
}
