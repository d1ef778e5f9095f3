/*
 * Display-side data holders for the quest map: DispCureAP carries one AP recovery option, and
 * DispQuestInfo carries one quest's state and decides whether it is completed, not yet started, or
 * partly done. IsCompleted, IsNew and CurrentChapter all read the sentinel values -1 in _stepNow
 * and _winCnt. ShallowCopy gives a new object whose reference fields still point at the same
 * objects.
 */
using UnityEngine;

/// <summary>
/// One row of the AP recovery list; a row can be used when _own is at least _need, so own 2 with
/// need 3 disables it.
/// </summary>
public class DispCureAP
{
    public string _itemName;
    public string _spriteName;
    public int _own;
    public int _need;
    public ITEMUSE_TYPE _useType;
}

public class DispQuestInfo
{
    // =================================
    // Constant
    // =================================
    public enum Type
    {
        Main,
        Free,
        Boss,
    }

    // =================================
    // Define
    // =================================
    public int _questID;
    public string _name;
    public Type _type;
    public int _stamina;
    public int _chapterTotal;
    public int _difficulty;
    public RewardBoxData _rewardBoxData;
    public BattleBonusCondition[] _bonusTextList;
    public string _openConditions;
    public bool _isOpen = true;
    public int _needFragmentTotal;
    public int _ownFragmentTotal;
    public int _fragmentTotal;
    public int _heroOrWeaponID;
    /// <summary>
    /// -1 means the quest has not been started; IsNew checks exactly this value.
    /// </summary>
    public int _stepNow = -1;
    public int _sortNo;
    /// <summary>
    /// -1 means no wins have been recorded; Free and Boss quests count as cleared once this reaches
    /// 1.
    /// </summary>
    public int _winCnt = -1;
    public QuestCurrent.Rank _resultRank = QuestCurrent.Rank.None;
    public int _difficultyLevel = -1;

    /// <summary>
    /// クリア済みかどうか
    /// </summary>
    public bool IsCompleted()
    {
        // Main quests are cleared when the step reaches the chapter count: with _chapterTotal 3, a
        // _stepNow of 3 gives true, while 2 or -1 gives false.
        if (this._type == DispQuestInfo.Type.Main)
        {
            return _stepNow >= _chapterTotal;
        }
        else if (this._type == DispQuestInfo.Type.Free || this._type == DispQuestInfo.Type.Boss)
        {
            return _winCnt >= 1;
        }
        // Only reached for a _type value outside the three enum members.
        return false;
    }

    /// <summary>
    /// 未開始かどうか(true:未開始, false:開始済)
    /// </summary>
    public bool IsNew()
    {
        return this._stepNow == -1;
    }

    /// <summary>
    /// 現在のステップ数を取得
    /// </summary>
    public int CurrentChapter()
    {
        // Clamps the not-started value -1 to 0, so a new quest reports chapter 0.
        return Mathf.Max(0, _stepNow);
    }

    /// <summary>
    /// 浅いコピー
    /// </summary>
    public DispQuestInfo ShallowCopy()
    {
        // _bonusTextList is copied as a reference, so changing an element through either object
        // shows in both.
        return new DispQuestInfo
        {
            _questID = this._questID,
            _name = this._name,
            _type = this._type,
            _stamina = this._stamina,
            _chapterTotal = this._chapterTotal,
            _difficulty = this._difficulty,
            _rewardBoxData = this._rewardBoxData,
            _bonusTextList = this._bonusTextList,
            _openConditions = this._openConditions,
            _isOpen = this._isOpen,
            _needFragmentTotal = this._needFragmentTotal,
            _ownFragmentTotal = this._ownFragmentTotal,
            _heroOrWeaponID = this._heroOrWeaponID,
            _stepNow = this._stepNow,
            _winCnt = this._winCnt,
            _resultRank = this._resultRank,
            _sortNo = _sortNo,
            _difficultyLevel = this._difficultyLevel,
        };
    }
}
