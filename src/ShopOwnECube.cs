/*
 * Shows an integer in the child label LabelValue with group separators, for example 12345 shown as
 * 12,345.
 */
using UnityEngine;

public class ShopOwnECube : BaseObject
{
    void Awake()
    {
        _labelECube = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "LabelValue");
    }

    public void SetECube(int value)
    {
        _labelECube.text = string.Format("{0:#,0}", value);
    }

    UILabel _labelECube;
}
