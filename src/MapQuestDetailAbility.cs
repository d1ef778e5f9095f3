/*
 * One recommended ability in the quest detail panel, showing a category icon and the ability's
 * name. MapQuestDetail calls Refresh only with a parameter it has found, and a null parameter
 * leaves the display as it is.
 */
using UnityEngine;

/// <summary>
/// クエスト詳細画面にあるアビリティ表示条件の単体ビュー
/// </summary>
public class MapQuestDetailAbility : BaseObject
{
    // ================================================================================
    // SerializeField
    // ================================================================================
    [SerializeField]
    private UISprite _spriteCategory;
    [SerializeField]
    private UILabel _labelName;

    // ================================================================================
    // Function
    // ================================================================================
    public void Refresh(abilityParameter param)
    {
        if (param == null)
        {
            return;
        }

        // The icon's sprite name is derived from the ability parameter by
        // GlobalUtil.GetAbilityTypeSpName.
        WidgetUtil.SafeSetSpriteName(_spriteCategory, GlobalUtil.GetAbilityTypeSpName(param));
        WidgetUtil.SafeSetLabel(_labelName, param.name);
    }

    private void Reset()
    {
        _spriteCategory = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Sprite_Ability_00");
        _labelName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Label_Ability");
    }
}
