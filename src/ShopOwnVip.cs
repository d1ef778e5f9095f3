/*
 * Shows a value with group separators plus a unit label taken from DataManager.item.GetUnit(20).
 * Reset fills both label references in the editor, and a label that is not assigned is skipped.
 */
using System;
using UnityEngine;

public class ShopOwnVip : BaseObject
{
    [SerializeField]
    UILabel _labelVip;
    [SerializeField]
    UILabel _labelUnit;

    void Reset()
    {
        _labelVip = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "LabelValue");
        _labelUnit = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Label");
    }

    public void SetVP(int value)
    {
        if (_labelVip != null)
        {
            _labelVip.text = String.Format("{0:#,0}", value);
        }

        if (_labelUnit != null)
        {
            _labelUnit.text = DataManager.item.GetUnit(20);
        }
    }
}
