/*
 * Draws a quest's reward icon. Refresh hides all three sprites, then shows the ability sprite if
 * an append skill is given, or else one sprite for the reward box data, with
 * GetSpriteNameForRewardBox choosing its name.
 */
using UnityEngine;

public class MapQuestRewardBox : BaseObject 
{
    [SerializeField] UISprite _spriteRewardItem;
    [SerializeField] UISprite _spriteTreasurebox;
    [SerializeField] UISprite _spriteAbility;


    public void Refresh(RewardBoxData boxData, QDAppendSkill appendSkill, bool isOpen)
    {
        // Everything starts hidden so only one icon shows. With no skill and null data, all stay
        // hidden.
        WidgetUtil.SafeEnableWidget(_spriteAbility, false);
        WidgetUtil.SafeEnableWidget(_spriteRewardItem, false);
        WidgetUtil.SafeEnableWidget(_spriteTreasurebox, false);

        // skill
        if (appendSkill != null)
        {
            WidgetUtil.SafeEnableWidget(_spriteAbility, true);

            // Opened rewards are greyed and unopened ones are white.
            Color nowColor = isOpen ? Color.gray : Color.white;
            WidgetUtil.SafeSetColorWidget(_spriteAbility, nowColor);
        }
            // treasurebox
        else
        {
            if (boxData == null) return;

            string sprName = GetSpriteNameForRewardBox(boxData, isOpen);
            var type = boxData.type;
            // Box rewards switch to an opened sprite instead of being greyed. Other types keep one
            // sprite and are tinted.
            if (type == TreasureBoxType.box)
            {
                WidgetUtil.SafeEnableWidget(_spriteTreasurebox, true);
                WidgetUtil.SafeSetSpriteName(_spriteTreasurebox, sprName);
            }
            else
            {
                WidgetUtil.SafeEnableWidget(_spriteRewardItem, true);
                WidgetUtil.SafeSetSpriteName(_spriteRewardItem, sprName);
                Color nowColor = isOpen ? Color.gray : Color.white;
                WidgetUtil.SafeSetColorWidget(_spriteRewardItem, nowColor);
            }
        }
      
    }

    /// <summary>
    /// Stone uses a fixed icon, card uses a large card icon for data.box, and every other type uses
    /// the treasure box sprite for data.box in its open or closed form.
    /// </summary>
    string GetSpriteNameForRewardBox(RewardBoxData data, bool isOpen)
    {
        if (data == null) return null;

        string spriteName = null;
        if (data.type == TreasureBoxType.stone)
        {
            spriteName = "com_icon_ecube_01";
        }
        else if (data.type == TreasureBoxType.card)
        {
            spriteName = ItemDetailParam.GetSpriteNameCard(data.box, ItemDetailParam.IconType.Large);
        }
        else
        {
            spriteName = ItemDetailParam.GetTreasureboxName(data.box, isOpen);
        }
        return spriteName;
    }

    /// <summary>
    /// Binds only fields that are still null, so references set in the inspector are kept.
    /// </summary>
    void Reset()
    {
        if (_spriteRewardItem == null) _spriteRewardItem = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Sprite_icon_treaure");
        if (_spriteTreasurebox == null) _spriteTreasurebox = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Sprite_icon_treaureBox");
        if (_spriteAbility == null) _spriteAbility = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Sprite_icon_ability_ougi");
    }

}
