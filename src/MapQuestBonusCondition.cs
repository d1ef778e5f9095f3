/*
 * Shows the three S-rank bonus conditions of a quest in three fixed labels, getting each display
 * string from DataManager.battleBonus. SetSRankConditions is its only method, and MapQuestDetail
 * calls it during its own Refresh.
 */
using UnityEngine;

/// <summary>
/// ID指定によるSランク条件表示をするだけのクラス
/// </summary>
public class MapQuestBonusCondition : BaseObject
{
    // ================================================================================
    // SerializeField
    // ================================================================================
    [SerializeField]
    private UILabel[] _labelSRankConditionArr;

    // ================================================================================
    // Function
    // ================================================================================

    /// <summary>
    /// Sランク条件をセットする
    /// </summary>
    /// <param name="conditions"></param>
    public void SetSRankConditions(BattleBonusCondition[] conditions)
    {
        // Both the condition array and the label array must hold exactly three entries; in any
        // other case nothing is written and the old texts stay.
        if (conditions == null)
        {
            return;
        }
        if (conditions.Length != 3)
        {
            return;
        }
        if (_labelSRankConditionArr == null)
        {
            return;
        }
        if (_labelSRankConditionArr.Length != 3)
        {
            return;
        }

        // 表示用文字列の取得にはdaBattleBonusを使います
        daBattleBonus dba = DataManager.battleBonus;
        for (int i = 0; i < 3; i++)
        {
            BattleBonusCondition condition = conditions[i];
            // A null condition or a missing label skips only that slot, and that slot keeps its
            // previous text.
            if (condition == null)
            {
                continue;
            }
            UILabel label = _labelSRankConditionArr[i];
            if (label == null)
            {
                continue;
            }
            
            // Sランク条件文字列取得
            label.text = dba.GetByCondition(condition);
        }
    }
}
