/*
 * Scriptable asset describing a buyable PC shop item, with localized name strings, a billing bonus
 * amount and the prefab spawned on purchase. Use and preview defer to the base shop item, and it
 * never reports itself as equipped.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Shop Item PC", menuName = "WarnetKW/Shop Item PC")]
public class ShopItemPC : ShopItems
{
    [SerializeField, Space] private string[] _itemNames;
    public virtual string[] ItemNames { get => _itemNames; }
    
    [SerializeField, Space] protected float _bonus;
    public virtual float Bonus { get => _bonus; }

    public GameObject ItemPrefab;

    public override void UseItem()
    {
        base.UseItem();
    }

    public override void PreviewItem()
    {
        base.PreviewItem();
    }

    public override bool IsEquipped()
    {
        return false;
    }
}
