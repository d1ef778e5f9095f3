/*
 * Shows the battle's bonus conditions and a few counters in a balloon. SetBonusInfo marks each
 * condition as succeeded or failed using RecordManager and writes the elapsed time and the retreat
 * and revive counts. A click only hides the window; Destroy removes it.
 */
using UnityEngine;
using System;

public class BonusBalloonWindow : MonoBehaviour
{
    [Serializable]
    public class ConditionInfo
    {
        public GameObject successBase;
        public GameObject success;
        public GameObject failBase;
        public UILabel failLable;
        public GameObject fail;
    }

    [SerializeField]
    private UILabel[] _bonusTitle;
    [SerializeField]
    private UILabel _timeLable;
    [SerializeField]
    private UILabel _deadLabel;
    [SerializeField]
    private UILabel _summonLabel;

    public ConditionInfo[] _conditionInfo;
    
    /// <summary>
    /// Condition i fills title slot i, so the conditions list must hold at least as many entries as
    /// _bonusTitle, and _conditionInfo must as well. A failed condition hides the normal title and
    /// shows the fail label with the same text.
    /// </summary>
    public void SetBonusInfo()
    {
        gameObject.SetActive(true);

        var conditions = DataManager.battle.GetConditions();
        if (conditions != null)
        {
            for (var i = 0; i < _bonusTitle.Length; ++i)
            {
                var condition = conditions[i];
                _bonusTitle[i].text = DataManager.battleBonus.GetByCondition(condition);

                var info = _conditionInfo[i];
                var success = SingletonMonoBehaviour<RecordManager>.Instance.CheckBonusConditionSuccess(condition);
                var fail = SingletonMonoBehaviour<RecordManager>.Instance.CheckBonusConditionFail(condition);

                info.successBase.SetActive(success);
                info.success.SetActive(success);

                info.failBase.SetActive(fail);
                info.failLable.gameObject.SetActive(fail);
                _bonusTitle[i].gameObject.SetActive(!fail);

                info.failLable.text = _bonusTitle[i].text;
                info.fail.SetActive(fail);
            }
        }

        // Time is floored after adding 1, then capped: 12.3 becomes 13 and is shown right-aligned
        // in four places. Retreat and revive counts are capped at 99 to fit two places.
        var time = Math.Min(Mathf.FloorToInt(SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() + 1), 9999);
        var dead = Math.Min(SingletonMonoBehaviour<RecordManager>.Instance.GetDeadNum(), 99);
        var summon = Math.Min(SingletonMonoBehaviour<RecordManager>.Instance.GetSummonNum(), 99);
        _timeLable.text = string.Format("経過時間：{0, 4}秒", time);
        _deadLabel.text = string.Format("撤退回数：{0, 2}回", dead);
        _summonLabel.text = string.Format("リヴァイブ回数：{0, 2}回", summon);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }
    
    /// <summary>
    /// Only hides the window, so SetBonusInfo can show it again with fresh values.
    /// </summary>
    public void OnClick()
    {
        Disable();
    }
}
