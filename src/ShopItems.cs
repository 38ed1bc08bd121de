using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Base for purchasable items. Subclasses decide use, preview and equip state.
/// </summary>
[CreateAssetMenu(fileName = "Shop Item Unlock", menuName = "WarnetKW/Shop aaa Unlock")]
[Serializable]
public abstract class ShopItems : ScriptableObject
{
    [SerializeField] protected string _itemID = "";
    [SerializeField] protected string _itemName = "";

    [SerializeField] protected Sprite _icon; 

    [Space]
    [SerializeField] protected float _price;

    public virtual string ItemID => _itemID;
    public virtual string ItemName => _itemName;
    public virtual Sprite Icon => _icon;
    public virtual float Price => _price;

    /// <summary>
    /// Use item.<br/>
    /// Use case: equip skin, equip skill
    /// </summary>
    public virtual void UseItem() { }

    /// <summary>
    /// Preview item.<br/>
    /// Use case: preview skin
    /// </summary>
    public virtual void PreviewItem() { }

    /// <summary>
    /// A balance exactly equal to the price is enough.
    /// </summary>
    public virtual bool CheckPurchasedMoney(float val) => val >= Price; 

    /// <summary>
    /// Used for checking for item purchases conditions
    /// </summary>
    public virtual bool CheckPurchase(out int code, params object[] parameter)
    {
        // Result codes: -99 for a null parameter array, -3 when the balance is below price, 1 when
        // allowed. With no parameters the purchase passes.
        if (parameter == null)
        {
            code = -99;
            return false;
        }

        //Check money
        if (parameter.Length >= 1)
        {
            // The first parameter must be a boxed float, because a boxed int or double makes this
            // cast throw.
            var balance = (float) parameter[0];
            if (!CheckPurchasedMoney(balance))
            {
                code = -3;
                return false;
            }
        }
        
        code = 1;
        return true;
    }

    /// <summary>
    /// Used for doing stuff when the item has been purchased
    /// </summary>
    public virtual void OnPurchased() { }

    public abstract bool IsEquipped();
}
