/*
 * Shows a value with group separators plus a unit label taken from DataManager.item.GetUnit(16).
 * Reset fills both label references in the editor, and a label that is not assigned is skipped.
 */
using System;
using UnityEngine;

public class ShopOwnRM : BaseObject
{
    [SerializeField]
    UILabel _labelRM;
    [SerializeField]
    UILabel _labelUnit;

    void Reset()
    {
        _labelRM = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "LabelValue");
        _labelUnit = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Label");
    }

    public void SetRM(int value)
    {
        if (_labelRM != null)
        {
            _labelRM.text = String.Format("{0:#,0}", value);
        }

        if (_labelUnit != null)
        {
            _labelUnit.text = DataManager.item.GetUnit(16);
        }
    }
}
