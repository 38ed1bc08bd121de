/*
 * A shop item asset that passes its ItemID to GameManager.SetSkills when used. It never reports
 * itself as equipped, and its preview does only what the base item does.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "Shop Item Unlock", menuName = "WarnetKW/Shop Item Unlock")]
public class ShopItemUnlockable : ShopItems
{
    public string[] ItemDescriptions;
    public override void UseItem()
    {
        base.UseItem();
        SceneInstance<GameManager>.Instance.SetSkills(ItemID);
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
