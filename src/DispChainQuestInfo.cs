/*
 * Holds the display data for one quest in a chain story: its master values, its state and lock,
 * the conditions that gate it with their clear flags, and the chapter it has reached. DeepCopy
 * gives an independent copy, and the small query methods read _stepNow, _chapterTotal and
 * _conditionArr.
 */
using UnityEngine;


public class DispChainQuestInfo
{
	public enum State
	{
		Close,					// まだ始まってない
		Open,			// 進行中
		Cleared,				// クリア済
	}

	public int				_questID;			// クエストID
	public string			_name;					// クエストの名前(タイトル)
	public string			_unit;
	public int				_stamina;				// 必要スタミナ
	public int				_chapterTotal;		// 章の総数
	public int				_score;				// スコア
	public RewardBoxData	_rewardBoxData;	// 報酬データ
	public BattleBonusCondition[]	_bonusTextList;
	public QDCondition[]	_conditionArr;		// 遊べるかどうか=アクティブ状態かどうかに関わる条件
	public bool[]			_conditionClearArr;	// conditionArrの達成状況
	public State			_state;					// クエストの状態
	public bool				_lock;					// 何かしらの理由でロック中かどうか
	public bool				_hasBattle = true;			// バトルを伴うかどうか
	public bool				_containRaidCondition;	// 襲来を出すための条件を含んでいるかどうか
	public int				_stepNow = -1;		// 遊んでいる章の番号（0～）(クエスト未遊化なら-1)
	public int				_episodeNum;		// エピソード番号。

	/// <summary>
	/// Builds a copy in which reward data, bonus entries and condition entries go through their own
	/// DeepCopy and the clear flags go into a new array. Fields that are null stay null in the
	/// copy.
	/// </summary>
	public DispChainQuestInfo DeepCopy()
	{
		DispChainQuestInfo diInfo = new DispChainQuestInfo();

		diInfo._questID					= _questID;
		diInfo._name					= _name;
		diInfo._unit					= _unit;
		diInfo._stamina					= _stamina;
		diInfo._chapterTotal			= _chapterTotal;
		diInfo._score					= _score;
		if ( _rewardBoxData != null)
		{
			diInfo._rewardBoxData		= _rewardBoxData.DeepCopy();
		}

		if (_bonusTextList != null)
		{
			BattleBonusCondition[]	orgArr = _bonusTextList;
			
			BattleBonusCondition[] dstArr = new BattleBonusCondition[orgArr.Length];
			for(int i=0; i<orgArr.Length; i++)
			{
				BattleBonusCondition org = orgArr[i];
				dstArr[i] = org.DeepCopy();
			}
			diInfo._bonusTextList		= dstArr;
		}		
		
		if (_conditionArr != null)
		{
			QDCondition[]	orgArr = _conditionArr;
			
			QDCondition[] dstArr = new QDCondition[orgArr.Length];
			for(int i=0; i<orgArr.Length; i++)
			{
				QDCondition org = orgArr[i];
				dstArr[i] = org.DeepCopy();
			}
			diInfo._conditionArr		= dstArr;
		}

		if (_conditionClearArr != null)
		{
			bool[]	orgArr = _conditionClearArr;
			
			bool[] dstArr = new bool[orgArr.Length];
			for(int i=0; i<orgArr.Length; i++)
			{
				dstArr[i] = orgArr[i];
			}
			diInfo._conditionClearArr	= dstArr;
		}

		diInfo._state					= _state;
		diInfo._lock					= _lock;
		diInfo._containRaidCondition	= _containRaidCondition;
		diInfo._stepNow					= _stepNow;
		diInfo._hasBattle				= _hasBattle;
		diInfo._episodeNum				= _episodeNum;

		return diInfo;
	}

	/// <summary>
	/// Treats the not-played value -1, or any negative step, as chapter 0.
	/// </summary>
	public int CurrentChapter()
	{
		if (_stepNow < 0)
		{
			return 0;						// 最初
		}

		return _stepNow;
	}

	/// <summary>
	/// Returns true when at least one condition is present, whatever its type; null and empty
	/// arrays both give false.
	/// </summary>
	public bool AnyConditionWithoutPreQuest()
	{
		if (_conditionArr == null)
		{
			return false;
		}

		if (_conditionArr.Length < 1)
		{
			return false;
		}

		return true;
	}

	public bool IsNew()
	{
		return (_stepNow == -1);		// ==-1なら、そのクエストは過去に一度もやったことがない
	}
	
	/// <summary>
	/// A quest built as cleared in DispChainQuestInfoCache has _stepNow equal to chapter_cnt, so
	/// this returns true for it.
	/// </summary>
	public bool DidGetReward()
	{
		return (_stepNow >= _chapterTotal);		// そのクエストの報酬を受け取ったかどうかは、現在章が章の総数以上になっているかによる
	}
}
