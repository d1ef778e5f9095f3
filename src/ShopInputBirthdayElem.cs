/*
 * Holds one integer choice for birthday input and shows its text on a serialized label; Init sets
 * both, and SetMsg skips the write when no label is assigned.
 */
using UnityEngine;

public class ShopInputBirthdayElem : BaseObject
{

    public const string kResPathElemYear = "2D_WC/Prefab/Shop/ShopInputBirthdayElem";
    [SerializeField]
    private UILabel _label;

    public int _value { get; private set; }


    public void Init (int val,string msg)
    {
		_value = val;

        SetMsg (msg);
    }


    public void SetMsg (string sz)
    {
        if (_label != null)
        {
            _label.text = sz;
        }
    }

}
