using UnityEngine;

///////////////////////////////////////////////////////////////////////////

/// <summary>
/// ビヘイビア基底クラス.
/// </summary>
public class bhBase
{
	protected CharaBehavior _chara;
	protected float _ctr;		// 経過時間カウンタ.
	protected float _animationTime;	// アニメーション再生にかける時間.
	protected BattleAIState _param;
	protected SkillMotionList _motion;
	protected skillRange _range;

	/// <summary>
	/// Initializes a new instance of the <see cref="bhBase"/> class.
	/// </summary>
	/// <param name="chr">このビヘイビアを使用するキャラクター.</param>
	public bhBase( CharaBehavior chr )
	{
		mode = BehaviorState.None;
		_chara = chr;
	}

	/// <summary>
	/// このビヘイビアの状態.
	/// </summary>
	/// <value>The mode.</value>
	public BehaviorState mode { get; set; }

	/// <summary>
	/// 次行動の指定（連続ビヘイビア）.
	/// </summary>
	/// <value>The continue.</value>
	public bool Continue { get; set; }
	
	/// <summary>
	/// 連続ビヘイビアの動作.
	/// </summary>
	/// <value>The state of the continue.</value>
	public BehaviorState ContinueState { get; set; }
	
	/// <summary>
	/// スペシャルスキル指定.
	/// </summary>
	/// <value>The state of the sp.</value>
	protected SpSkillType SpSkill
	{
		get{
			return _param.sp_type;
		}
	}
	
	/// <summary>
	/// 特殊スキル用パラメータ取得.
	/// </summary>
	protected float GetFloat( int no )
	{
		return _param.param_f[ no ];
	}
	/// <summary>
	/// 特殊スキル用パラメータ取得.
	/// </summary>
	protected int GetInt( int no )
	{
		return _param.param_i[ no ];
	}

	/// <summary>
	/// フロート攻撃か否か.
	/// </summary>
	/// <returns><c>true</c> if is charge; otherwise, <c>false</c>.</returns>
	protected bool IsCharge()
	{
		// A positive second motion_time marks a charge attack.
		return GetChargeTime() > 0f;
	}

	/// <summary>
	/// 攻撃モーションの再生時間を返す.
	/// </summary>
	/// <returns>The motion time.</returns>
	protected float GetMotionTime()
	{
		return _param.motion_time[ 0 ];
	}

	/// <summary>
	/// フロート時間を返す.
	/// </summary>
	/// <returns>The charge time.</returns>
	protected float GetChargeTime()
	{
		return _param.motion_time[ 1 ];
	}

	/// <summary>
	/// パラメータの設定.
	/// ビヘイビアが使うデータを設定する.
	/// </summary>
	/// <param name="param">Parameter.</param>
	public void SetParam( BattleAIState param )
	{
		_param = param;

		// Motion and range are resolved on the first SetParam only; later params with other values
		// keep the first ones.
		if( _motion == null && _param.motion > 0 )
		{
			_motion = DataManager.motionlist.GetSkill( _param.motion, _chara._param.jobType, _chara._param.weaponType );
		}
		if( _range == null && _param.range > 0 )
		{
			_range = _param.Range;
		}
	}

	/// <summary>
	/// command から呼ばれる、このビヘイビアに入れるかどうかのチェック関数.
	/// </summary>
	/// <returns><c>true</c>, if entry was checked, <c>false</c> otherwise.</returns>
	public virtual bool CheckEntry()
	{
		return false;
	}

	/// <summary>
	/// Execute this behavior.
	/// </summary>
	public virtual bool Execute()
	{
		return false;
	}
	
	/// <summary>
	/// モーション再生中のアクションイベント.
	/// </summary>
	public virtual void ExecActionEvent()
	{
	}

	/// <summary>
	/// このビヘイビアを開始.
	/// コマンドから呼ばれる.
	/// </summary>
	public virtual void StartTask()
	{
	}

	/// <summary>
	/// このビヘイビアを終了.
	/// command から呼ばれる.
	/// </summary>
	public virtual void FinishTask()
	{
	}

	/// <summary>
	/// 他のビヘイビアからの移動リクエストが来た時の処理を記述する.
	/// デフォルト実装は特に何も行わないこと.
	/// </summary>
	public virtual void RequestMove()
	{
	}

	/// <summary>
	/// このビヘイビアを開始.
	/// コマンドから呼ばれる.
	/// </summary>
	public void StartBaseTask()
	{
		if( _param != null )
		{
			// Flag states are ORed in, so they accumulate until ResetFlag in FinishBaseTask, while
			// the down states are overwritten.
			_chara._param.attackFlagState |= (int)_param.attack_flag;
			_chara._param.guardFlagState |= (int)_param.guard_flag;
			_chara._param.attackDownState = _param.attack_down;
			_chara._param.guardDownState = _param.guard_down;
		}
		StartTask();
		// Cleared after StartTask, so a StartTask that sets Continue loses it.
		Continue = false;
		ContinueState = BehaviorState.None;
	}
	
	/// <summary>
	/// このビヘイビアを終了.
	/// commandから呼ばれる.
	/// </summary>
	public void FinishBaseTask()
	{
		FinishTask();
		_chara.ResetFlag();
		_chara._param.attackDownState = 0;
		_chara._param.guardDownState = 0;
		_chara._range._skillRange = null;
		_chara._duringAttack = false;
		_chara._attackWaitHit = false;
	}

	protected CharaBehavior SearchTarget( AITargetType type )
	{
		return SearchTargetAI.Get( type, _chara );
	}

	protected CharaBehavior SearchTargetFromParam()
	{
		if( _param != null )
		{
			return SearchTargetAI.Get( _param.move_target, _chara );
		}

		return SearchTargetAI.GetRandom( _chara );
	}

	protected string GetLogicEffect( int no )
	{
		// The bound is checked against effect, but logic_effect is what gets indexed, so the two
		// arrays are expected to be the same length.
		if( no >= 0 && no < _motion.effect.Length )
		{
			if( !string.IsNullOrEmpty( _motion.logic_effect[ no ] ) )
			{
				return _motion.logic_effect[ no ];
			}
		}
		return null;
	}
}
