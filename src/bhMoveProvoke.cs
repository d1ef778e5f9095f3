/*
 * Walks the character toward the enemy that provoked it, after a one-second standstill the first
 * time. Entry needs normal move entry and a provoke target that is not already mutually near.
 * Execute ends when the target is gone or both characters are near each other.
 */
using UnityEngine;

///////////////////////////////////////////////////////////////////////////

/// <summary>
/// 挑発用移動ビヘイビア.
/// </summary>
public class bhMoveProvoke : bhMoveBase
{
	/// <summary>
	/// Set only at construction and cleared after the first pause, so later runs of this instance
	/// start walking at once.
	/// </summary>
	bool _firstWait = true;

	public bhMoveProvoke( CharaBehavior chr )
		: base( chr )
	{
		mode = BehaviorState.MoveProvoke;
	}
	
	/// <summary>
	/// command から呼ばれる、このビヘイビアに入れるかどうかのチェック関数.
	/// </summary>
	/// <returns><c>true</c>, if entry was checked, <c>false</c> otherwise.</returns>
	public override bool CheckEntry()
	{
		if( !base.CheckEntry() )
		{
			return false;
		}
		if( _chara._provokeTarget != null )
		{
			// 挑発.
			if( _chara._provokeTarget.IsNearEnemy( _chara, 1f ) && _chara.IsNearEnemy( _chara._provokeTarget, 1f ) )
			{
				return false;
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// このビヘイビアを開始.
	/// コマンドから呼ばれる.
	/// </summary>
	public override void StartTask()
	{
		// The one-second timer is used only while _firstWait is set.
		_animationTime = 1f;
		if( _firstWait )
		{
			_chara.SetMotion( CharaMotionType.Wait, 1f, 0f );
		}else
		{
			_chara.SetMotion( CharaMotionType.Walk, 1f, 0f );
		}
		_chara.CancelRequest();
	}

	/// <summary>
	/// Execute this behavior. a bhMoveProvoke.
	/// </summary>
	public override bool Execute()
	{
		// 挑発状態の時の立ち止まり.
		if( _firstWait )
		{
			if( _animationTime > 0f )
			{
				_animationTime -= Time.deltaTime;
				return false;
			}
			_chara.SetMotion( CharaMotionType.Walk, 1f, 0f );
			_firstWait = false;
		}
		if( _chara._provokeTarget == null )
		{
			return true;
		}
		if( _chara._provokeTarget.IsNearEnemy( _chara, 1f ) && _chara.IsNearEnemy( _chara._provokeTarget, 1f ) )
		{
			return true;
		}

		Vector3 target = _chara._provokeTarget._transform.position;
		MoveTo( target );

		return false;
	}
};
