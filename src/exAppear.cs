using UnityEngine;

/// <summary>
/// 前に出てくる登場演出.
/// </summary>
public class exAppear : bhBase
{
	/// <summary>
	/// 開始位置.
	/// </summary>
	private Vector3 _startPosition;
	/// <summary>
	/// 目的位置.
	/// </summary>
	private Vector3 _targetPosition;
	/// <summary>
	/// 定位時間.
	/// </summary>
	private float _appearTime;
	/// <summary>
	/// 最大定位時間.
	/// </summary>
	private float _appearTimeMax;
	/// <summary>
	/// 自分がターゲット可能になるまで他キャラを出さない.
	/// </summary>
	private bool _isCheckEnemy;
	/// <summary>
	/// 復帰演出中.
	/// </summary>
	private bool _isResurrect;

	/// <summary>
	/// Initializes a new instance of the <see cref="exAppear"/> class.
	/// </summary>
	public exAppear( CharaBehavior chr ) : base( chr )
	{
		mode = BehaviorState.exAppear;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="isBack">ベンチ位置から登場するか.</param>
	public void Initialize( bool isBack, bool isCheckEnemy, bool isResurrect )
	{
		_targetPosition = _chara._transform.position;

		// 前か後かで開始位置を決める
		float backValue = isBack ? -5.0f : 5.0f;
		_startPosition = new Vector3( _targetPosition.x + backValue, _targetPosition.y, _targetPosition.z );

		// 定位時間
		_appearTimeMax = _appearTime = 1.3f;

		// 初期位置
		_chara._transform.position = _startPosition;
		// Clearing the motion type lets SetMotion(Walk) apply even if Walk was already set.
		_chara._motion._type = CharaMotionType.None;

		// モーションと向き
		_chara.SetMotion( CharaMotionType.Walk );
		if( isBack )
		{
			_chara._material.SetDirection( CharaType.Enemy );
			_chara._move._moveDirection = new Vector3( 1.0f, 0.0f, 0.0f );
		}
		else
		{
			_chara._material.SetDirection( CharaType.Player );
			_chara._move._moveDirection = new Vector3( -1.0f, 0.0f, 0.0f );
		}

		// ターゲット判定
		_isCheckEnemy = isCheckEnemy;

		// 復帰演出
		_isResurrect = isResurrect;
	}

	/// <summary>
	/// タスク終了.
	/// </summary>
	public override void FinishTask()
	{
		_chara.SetMotion( CharaMotionType.Wait );
		_chara._material.SetDirection( _chara._type );
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override bool Execute()
	{
		return ExecuteImpl( Time.deltaTime );
	}

	/// <summary>
	/// 実行.
	/// </summary>
	/// <param name="delta">The delta.</param>
	public bool ExecuteImpl( float delta )
	{
		_appearTime -= delta;
		// The rate runs from 0 to 1 and is clamped at 1. For example, 0.65 s into 1.3 s the
		// character is halfway.
		float rate = 1.0f - Mathf.Max( _appearTime / _appearTimeMax, 0.0f );
		Vector3 lerpPosition = Vector3.Lerp( _startPosition, _targetPosition, rate );
		_chara._transform.position = lerpPosition;

		bool isFinish = 1.0f <= rate;
		if( _isCheckEnemy )
		{
			// ターゲットの判断
			_chara.UpdateNearEnemyList();

			// ターゲットが可能になるまで待つ
			if( _chara.GetNearEnemy() != null )
			{
				isFinish = true;
			}
		}

		if( isFinish && _isResurrect )
        {
			_chara._statusGauge.SetStatusText( CharaStatus.StatusType.Resurrection, CharaStatus.StatusType.None );
			_isResurrect = false;
		}

		return isFinish;
	}
}
