/*
 * Serves as a base for shop scroll elements whose button object is named btnPrice; Refresh does
 * nothing until a subclass overrides it.
 */
using UnityEngine;


public class ShopScViewElemBase : CommonScViewElemBase
{
    protected override string ButtonGameObjectName
    {
        get
        {
            return "btnPrice";
        }
    }

    public virtual void Refresh(ShopItemDesc desc)
    {
    }
};
