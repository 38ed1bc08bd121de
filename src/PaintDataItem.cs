/*
 * Shop asset that holds a paint colour and never reports itself as equipped.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PaintDataItem", menuName = "Paint/PaintDataItem", order = 1)]
public class PaintDataItem : ShopItems
{
    public UnityEngine.Color color;

    public override bool IsEquipped()
    {
        return false;
    }
}
