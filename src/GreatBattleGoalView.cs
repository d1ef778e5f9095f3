/*
 * Plays the battle-level result after reaching the goal: Start reads the last server response and
 * the previous difficulty's master data, then shows the level before and after the base clear
 * bonus and reveals any retire-count bonus rows that qualify. A state machine created in Awake
 * waits for the intro animation, then counts the shown level up toward the bonus target one step
 * per 0.1 seconds, and plays the bonus animation and sound once the target is reached. Update
 * drives the state machine every frame.
 */
using UnityEngine;
using System;

public class GreatBattleGoalView : BaseObject
{
	[SerializeField] private UILabel _textLevelPre;
	[SerializeField] private UILabel _textLevelPost;
	[SerializeField] private UILabel _textLevelPostEffect;
	/// <summary>
	/// Multiplier on elapsed time for the count-up; at 1 the level rises one step per 0.1 seconds.
	/// </summary>
	private float _speed = 1f;
	[SerializeField] private GameObject _objLevelMax;
	[SerializeField] private GameObject _objAbility;

	#region 撤退数ボーナス用

	[SerializeField] private GameObject _bonusTitle;
	[SerializeField] private GameObject[] _bonus;
	[SerializeField] private UILabel[] _bonusLabel;
	[SerializeField] private UILabel[] _bonusParamLabel;

	#endregion

    #region 立絵用

	[SerializeField] private GameObject[] _bonusBG;

    #endregion

	/// <summary>
	/// Time accumulated since the last count-up step.
	/// </summary>
	private float _time = 0;
	/// <summary>
	/// Level currently shown; the count-up stops when it equals _currentLevelBonus, the target
	/// capped at the difficulty's maximum.
	/// </summary>
	private int _currentLevel = 0;
	private int _currentLevelBonus = 0;

    /// <summary>
    /// 状態
    /// </summary>
    public enum State
    {
        /// <summary>開始</summary>
        Start,

        /// <summary>ボーナス</summary>
        Bonus,

        /// <summary>ボーナス終了演出中</summary>
        BonusFinish,

        /// <summary>終了</summary>
        Finish
    }

	Animation _animation;
	/// <summary>ステートマシン</summary>
	StateMachine<State> _stateMachine;



	/// <summary>
	/// 開始
	/// </summary>
    private void Awake()
    {
        // Built in Awake so the machine exists before Update first runs.
        _stateMachine = new StateMachine<State>(State.Start, this.ToString());
        SetupState();
    }

	/// <summary>
	/// 開始
	/// </summary>
	private void Start ()
	{
        GreatBattle.MetaDataManager.ResponseData lastResponse = GreatBattle.MetaDataManager.GetInstance().lastResponse;
        int prevDifficulty = (int)GreatBattle.MetaDataManager.GetInstance().PrevDifficulty;
        GreatBattle.MasterData.Setting setting = DataManager.greatBattle.GetSetting( lastResponse.greatbattle_id );
        GreatBattle.MasterData.Difficulty diff = setting.difficulty_list[ prevDifficulty ];

        // Both the previous level and the target are capped at the difficulty maximum.
        int currentLevel = System.Math.Min( lastResponse.battle_lv_max_before, diff.battle_lv_max );
        int currentLevelBonus = System.Math.Min( lastResponse.battle_lv_max, diff.battle_lv_max );

        _currentLevelBonus = currentLevelBonus;
        // Shown level is the previous level plus the clear base bonus, capped by the maximum and
        // by the current level, but never below the previous level; for example previous 8, base
        // 3, max 50 and current 10 give 11, then 10.
        _currentLevel = currentLevel + diff.clear_base_battle_lv;

        _currentLevel = System.Math.Min( _currentLevel, diff.battle_lv_max );
        _currentLevel = System.Math.Min( _currentLevel, lastResponse.battle_lv_current );
        if( _currentLevel < currentLevel )
        {
            _currentLevel = currentLevel;
        }

		_textLevelPre.text = currentLevel.ToString();
		_textLevelPost.text = _currentLevel.ToString();
		_textLevelPostEffect.text = _currentLevel.ToString();

		int retireCount = GreatBattle.MetaDataManager.GetInstance().lastResponse.retire_cnt;

		if( _objLevelMax != null )
		{
			_objLevelMax.SetActive( diff.battle_lv_max == _currentLevel );
		}

		if( _objAbility != null )
		{
			int count = GreatBattle.ViewManager.GetInstance().GetBattleLevelUpSpecialAbilityCount();
			_objAbility.SetActive( count > 0 );
		}

		#region 立絵演出

        for( int i = 0; i < _bonusBG.Length; i++ )
        {
            _bonusBG[i].SetActive( false );
        }
        // One background is chosen by the target level: 100 or more uses entry 2, 10 or more entry
        // 1, otherwise entry 0, so at least three entries are needed.
        if( _currentLevelBonus >= 100 )
        {
            _bonusBG[2].SetActive( true );
        }
        else if( _currentLevelBonus >= 10 )
        {
            _bonusBG[1].SetActive( true );
        }
        else
        {
            _bonusBG[0].SetActive( true );
        }

		#endregion

		#region 撤退数ボーナス

		// タイトル
		if( _bonusTitle != null )
		{
			_bonusTitle.SetActive( false );
		}

		// 初期化
		for( int i = 0; i < _bonus.Length; i++ )
		{
			// Every bonus row's children are hidden first, so only the rows that qualify below end
			// up visible.
			Transform root = _bonus[i].transform;
			for( int c = 0; c < root.childCount; c++ )
			{
				Transform child = root.GetChild( c );
				child.gameObject.SetActive( false );
			}
		}

		GreatBattle.MasterData.BonusBattleLv[] clear_bonus_battle_lv = diff.clear_bonus_battle_lv;
		if( clear_bonus_battle_lv != null && clear_bonus_battle_lv.Length > 0 )
		{
			// ボーナス用アニメーション
			for( int i = 0; i < _bonus.Length; i++ )
			{
				// Row i pairs with bonus entry i, and only retire-count rules apply; a row
				// qualifies when retires are at or below its limit, so 2 retires against a limit
				// of 3 qualify.
				if( i < clear_bonus_battle_lv.Length && clear_bonus_battle_lv[i].regulation_type == GreatBattle.MasterData.BonusRegulationType.RetireCount )
				{
					if( retireCount <= clear_bonus_battle_lv[i].regulation_val )
					{
						// タイトル
						if( _bonusTitle != null )
						{
							_bonusTitle.SetActive( true );
						}

						GreatBattle.MasterData.BonusBattleLv bonus = clear_bonus_battle_lv[i];
						Transform root = _bonus[i].transform;
						for( int c = 0; c < root.childCount; c++ )
						{
							Transform child = root.GetChild( c );
							child.gameObject.SetActive( true );
						}
						_bonusLabel[i].text = bonus.GetBonusRegulationText();
						_bonusParamLabel[i].text = bonus.GetBonusParamText();
					}
				}
			}
		}

		#endregion

		_animation = GetComponent<Animation>();
	}

    private void SetupState()
    {
        // Only Start and Bonus get update handlers here.
        _stateMachine.Add(State.Start,         null, UpdateStart,  null);
        _stateMachine.Add(State.Bonus,         null, UpdateBonus,  null);
    }

	// 開始
	private void UpdateStart()
	{
		// Waits for the intro animation to end; when the shown level already equals the target,
		// Bonus is skipped and Finish is entered directly.
		if( _animation != null && ! _animation.isPlaying )
		{
			if( _currentLevel == _currentLevelBonus )
			{
				// そもそも強制終了で遷移
				_stateMachine.SetNextState( State.Finish );
			}
			else
			{
				_stateMachine.SetNextState();
			}
		}
	}

	// ボーナス
	private void UpdateBonus()
	{
		// ランク昇格表示がでなくなるので修正
		if( _stateMachine.Time < 1 )
		{
			// Returning during the state's first second delays the count-up.
			return;
		}

		_time += _speed * UnityEngine.Time.deltaTime;

		if( _time > 0.1f )
		{
			// The increment is capped at the target, so the level stops at _currentLevelBonus;
			// each step also plays the level-up sound.
			_currentLevel = Math.Min( _currentLevel += 1, _currentLevelBonus );
			_time = 0;

			Sound.SE.PlaySE( "SE_GBT_RESULT_LVUP" );
		}

		_textLevelPost.text = _currentLevel.ToString();
		_textLevelPostEffect.text = _currentLevel.ToString();

		// On reaching the target, the max marker is re-checked against the target, and the bonus
		// clip plays unless the out clip is already running.
		if( _currentLevel == _currentLevelBonus )
		{
			GreatBattle.MetaDataManager.ResponseData lastResponse = GreatBattle.MetaDataManager.GetInstance().lastResponse;
			int prevDifficulty = (int)GreatBattle.MetaDataManager.GetInstance().PrevDifficulty;
			GreatBattle.MasterData.Setting setting = DataManager.greatBattle.GetSetting( lastResponse.greatbattle_id );
			GreatBattle.MasterData.Difficulty diff = setting.difficulty_list[ prevDifficulty ];

			if( _objLevelMax != null )
			{
				_objLevelMax.SetActive( diff.battle_lv_max == _currentLevelBonus );
			}

			// 表示演出
			if( ! _animation.IsPlaying( "gbt_greatbattle_goal_out" ) )
			{
				_animation.Play( "gbt_greatbattle_goal_bonus" );
			}

			Sound.SE.PlaySE( "SE_SRANK" );

			_stateMachine.SetNextState();
		}
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
        _stateMachine.Update();
	}
}
