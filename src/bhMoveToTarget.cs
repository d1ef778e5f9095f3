/*
 * Moves a character toward _chara._moveTarget as a behavior task. CheckEntry decides whether a
 * pending move request should start, StartTask picks the walk or enemy-appear motion, and Execute
 * steps the character each frame until it arrives, is blocked, or the request is dropped. Exits
 * that end the move reset _moveReq, the drag marker, or both. The two stored positions and _count
 * feed CheckChara, which lets a player stop when it has stalled next to an idle ally standing on
 * the target.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ターゲットへ移動.
/// </summary>
public class bhMoveToTarget : bhMoveBase
{
	/// <summary>
	/// カウント.
	/// </summary>
	private int _count;

	/// <summary>
	/// 前回位置.
	/// </summary>
	private Vector3 _prevPos;

	/// <summary>
	/// 前々回位置.
	/// </summary>
	private Vector3 _prevPrevPos;

	/// <summary>
	/// Initializes a new instance of the <see cref="bhMoveToTarget"/> class.
	/// </summary>
	public bhMoveToTarget( CharaBehavior chr ) : base( chr )
	{
		mode = BehaviorState.MoveToTarget;
	}

	/// <summary>
	/// エントリーチェック.
	/// </summary>
	/// <returns></returns>
	public override bool CheckEntry()
	{
		// A move request must be pending. If the target is already reached, the request and marker
		// are cleared here so the task never starts for it.
		if( _chara._moveReq == MoveReqType.None )
		{
			return false;
		}
		if( !base.CheckEntry() )
		{
			return false;
		}
		if( CheckFrontEnemy( _chara._moveTarget ) )
		{
			return false;
		}
		if( _chara._move.IsArrived( _chara._moveTarget ) )
		{
			_chara._moveReq = MoveReqType.None;
			InterfaceManager.Instance.GetDragMarker().ClearTarget( _chara, false );
			return false;
		}
		return true;
	}

	/// <summary>
	/// タスク開始.
	/// </summary>
	public override void StartTask()
	{
		_count = 0;
		// Enemies with advent 0 enter with the EnemyAppear motion, and Execute moves them at four
		// times their move speed.
		if( _chara._enemyInfo != null && _chara._enemyInfo.advent == 0 )
		{
			_chara.SetMotion( CharaMotionType.EnemyAppear, 1.0f, 0.0f );
		}
		else
		{
			_chara.SetMotion( CharaMotionType.Walk, 1.0f, 0.0f );
		}
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override bool Execute()
	{
		if( _chara._type.IsEnemy() )
		{
			// For enemies, passing the target on x drops the request, so the check just below ends
			// the task this frame.
			if( _chara._transform.position.x > _chara._moveTarget.x )
			{
				_chara._moveReq = MoveReqType.None;
			}
		}

		if( _chara._moveReq == MoveReqType.None )
		{
			return true;
		}
		SetTarget( _chara._moveTarget );
		if( CheckFrontEnemy( GetTarget() ) )
		{
			InterfaceManager.Instance.GetDragMarker().ClearTarget( _chara, false );
			return true;
		}

		// The position history shifts before moving, so _prevPos minus _prevPrevPos is the
		// distance covered during the previous frame, which CheckChara uses to spot a stall.
		_prevPrevPos = _prevPos;
		_prevPos = _chara._transform.position;
		_count++;

		float rate = 1.0f;
		if( _chara._enemyInfo != null && _chara._enemyInfo.advent == 0 )
		{
			rate = 4.0f;
		}

		float realMove = MoveToSpeed( GetTarget(), _chara._param.moveSpeed * rate );
		// Only players give up when stalled near an ally occupying the target; the request and
		// marker are cleared without snapping into place.
		if( _chara._type.IsPlayer() && CheckChara( realMove ) )
		{
			_chara._moveReq = MoveReqType.None;
			InterfaceManager.Instance.GetDragMarker().ClearTarget( _chara, false );
			return true;
		}
		// A step shorter than PositionDiffThres counts as arrival: the position snaps exactly onto
		// the target and the marker is cleared with true.
		if( realMove < Constants.PositionDiffThres )
		{
			_chara._moveReq = MoveReqType.None;
			_chara._transform.position = _chara._moveTarget;
			InterfaceManager.Instance.GetDragMarker().ClearTarget( _chara, true );
			return true;
		}

		return false;
	}

	/// <summary>
	/// キャラ衝突チェック.
	/// </summary>
	/// <param name="len"></param>
	/// <returns></returns>
	protected bool CheckChara( float len )
	{
		// The check runs only when the remaining step is under 1.2 and more than two frames have
		// passed, so both stored positions come from this task. The last frame's movement must
		// also be tiny, with a squared length of at most 0.001, about 0.03 units.
		if( 1.2f <= len )
		{
			return false;
		}
		if( _count <= 2 )
		{
			return false;
		}
		Vector3 local = _prevPos - _prevPrevPos;
		float dist = local.sqrMagnitude;
		if( 0.001f < dist )
		{
			return false;
		}

		Vector3 target = GetTarget();
		List<CharaBehavior> charaList = CharacterManager.Instance.GetCharas( _chara._type );
		// The move is blocked when any other same-side character that can act and is not walking
		// stands within 1.2 of the target. For example, an ally 1.0 away gives 1.0 < 1.44.
		foreach( CharaBehavior chara in charaList )
		{
			if( chara == null )
			{
				continue;
			}
			if( chara == _chara )
			{
				continue;
			}
			if( !chara.CanAction() )
			{
				continue;
			}
			if( chara.GetMotion().IsWalk() )
			{
				continue;
			}

			Vector3 diff = target - chara._transform.position;
			float len2 = diff.sqrMagnitude;
			if( len2 < 1.2f * 1.2f )
			{
				return true;
			}
		}
		return false;
	}
}
