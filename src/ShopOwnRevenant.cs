/*
 * Shows owned and maximum counts as own/max in LabelValue, each grouped, for example 1200 and 1500
 * shown as 1,200/1,500.
 */
using System;
using UnityEngine;

public class ShopOwnRevenant : BaseObject
{
    void Awake()
    {
        _labelRevenant = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "LabelValue");            
    }

    public void SetOwnRevenant(int own, int max)
    {
        _labelRevenant.text = String.Format("{0}/{1}", own.ToString("#,0"), max.ToString("#,0"));
    }

    UILabel _labelRevenant;
}
