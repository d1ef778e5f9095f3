/*
 * Builds a popup from a prefab under the given parent and fills it with the item's skill name and
 * the text of the ability matching the item's Id, or an empty description when no ability is
 * found.
 */
using UnityEngine;

public class SkillInfoWindow : PartyBasePopupWindow
{
    private const string kResPath = "2D_WC/Prefab/Party/SkillInfoWindow";
    public UILabel _nameTxt;
    public UILabel _instTxt;

    public static SkillInfoWindow Create(GameObject objParent)
    {
        GameObject inst = NGUITools.AddChild(objParent, LoadUtil.ResourcesLoad(kResPath) as GameObject);
        return inst.GetComponent<SkillInfoWindow>();
    }

    public void SetInfo(GameObject owner, SkillListItem item, System.Action onClickCloseCB)
    {
        _nameTxt.text = item.SkillName;

        string instStr = string.Empty;
        abilityParameter param = DataManager.ability.GetAbility(item.Id);
        if (param != null)
        {
            instStr = param.text;
        }
        _instTxt.text = instStr;
        base.InitWindow(owner, onClickCloseCB);
    }
}
