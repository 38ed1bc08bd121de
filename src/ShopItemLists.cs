/*
 * Holds a named set of ShopItems assets and the shop category they belong to.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class ShopItemLists : MonoBehaviour
{
    public string ShopItemName;
    public ShopItems[] ListShopItems;

    [SerializeField] private CategoryShop _categoryShop;

    public CategoryShop CategoryShop => _categoryShop;
}
