/*
 * Moves the character toward a stored destination. SetTarget adjusts the point for a pending rider
 * rush and clamps it into the ground's z bounds. ExecuteMove and MoveToSpeed then step toward it
 * each frame. Speed is the base move speed times the caller's rate, times param float 0 when
 * parameters exist, plus ability bonuses. MoveAbility also sends dash requests while the character
 * has not moved yet.
 */
using UnityEngine;

///////////////////////////////////////////////////////////////////////////

/// <summary>
/// 移動ビヘイビア.
/// </summary>
public class bhMoveBase : bhBase
{
	Vector3 _target;

	public bhMoveBase( CharaBehavior chr )
		: base( chr )
	{
	}

	/// <summary>
	/// command から呼ばれる、このビヘイビアに入れるかどうかのチェック関数.
	/// </summary>
	/// <returns><c>true</c>, if entry was checked, <c>false</c> otherwise.</returns>
	public override bool CheckEntry()
	{
		if( _chara._duringAttack )
		{
			return false;
		}
		return _chara.CanMove();
	}

	/// <summary>
	/// 目的地の設定.
	/// </summary>
	/// <param name="target">Target.</param>
	public void SetTarget( Vector3 target )
	{
		// During RushReady within the time limit, a target inside rush reach (rush distance minus
		// distance moved plus attack radius plus 0.5) is replaced by a point 10 units along x from
		// the character; a farther target or an expired limit cancels the rush.
		if( _chara._rushRun == CharaBehavior.RushRun.RushReady )
		{
			if( _chara._rushRunLimit < SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() )
			{
				_chara._rushRun = CharaBehavior.RushRun.None;
			}else
			{
				float distance = ( _chara._transform.position - target ).magnitude;
				if( distance <= _chara.GetRiderRushDistance() - _chara._move._moveDistance + _chara._param.attackRadius + 0.5f )
				{
					target.x = _chara._transform.position.x + 10f;
				}else
				{
					_chara._rushRun = CharaBehavior.RushRun.None;
				}
			}
		}

		// An out-of-bounds z is clamped into the inbound rect with a 0.01 margin on each side.
		if( !GroundManager.IsInboundZ( target.z ) )
		{
			Rect box = GroundManager.GetInboundRect( _chara._type );
			float diff = 0.01f;
			target.z = Mathf.Clamp( target.z, box.y + diff, box.y + box.height - diff );
		}
		_target = target;
	}

	public Vector3 GetTarget()
	{
		return _target;
	}

	protected bool CheckFrontEnemy( Vector3 target, CharaBehavior ignoreEnemy = null )
	{
		if( !_chara.CanThrough() )
		{
			if( _chara.IsFrontEnemy( target, ignoreEnemy ) )
			{
				return true;
			}
		}
		return false;
	}

	protected bool ExecuteMoveCollision( CharaBehavior ignoreEnemy = null, float speedRate = 1f )
	{
		// When blocked, only the facing direction is set and the move reports done without moving.
		if( CheckFrontEnemy( GetTarget(), ignoreEnemy ) )
		{
			_chara._move._moveDirection = GetTarget() - _chara._transform.position;
			return true;
		}

		return ExecuteMove( speedRate );
	}

	protected bool ExecuteMove( float speedRate = 1f )
	{
		float moveSpeed = speedRate * _chara._param.moveSpeed;
		if( _param != null )
		{
			moveSpeed *= GetFloat( 0 );
		}
		// Done once the remaining distance falls below the position threshold.
		if( MoveToSpeed( GetTarget(), moveSpeed ) < Constants.PositionDiffThres )
		{
			return true;
		}
		return false;
	}

	public override bool Execute()
	{
		// 通常はここに来ない.
		return ExecuteMoveCollision();
	}

	/// <summary>
	/// 移動処理.
	/// </summary>
	/// <returns>The to.</returns>
	/// <param name="target">Target.</param>
	protected float MoveTo( Vector3 target )
	{
		return MoveToSpeed( target, _chara._param.moveSpeed );
	}

	protected float MoveToSpeed( Vector3 target, float speed )
	{
		speed += MoveAbility( target );

		// Multipliers apply after the bonus: a speed of 3 plus a bonus of 1 is 4, and rider rush
		// raises that to 4.4.
		if( _chara.IsSpearRush() )
		{
			speed *= 0.8f;
		}else
		{
			if( _chara.IsHeavyKnight() )	// ヘビーナイトの場合.
			{
				if( _chara.IsRiderRush() )	// ライダーラッシュの状態.
				{
					speed *= 1.1f;
				}
			}
		}

		return _chara._move.MoveToSpeed( target, false, speed );
	}
	float MoveAbility( Vector3 target )
	{
		float ability = 0f;
		// 常に移動する系.
		if( _chara._move._moveDistance == 0f )
		{
			AbilityEffect abe = _chara._ability.GetAbility( AbilitySkillType.DashAction );
			if( abe != null )
			{
				abDash dash = abe._ability as abDash;
				if( dash != null && dash.Dash )
				{
					dash.RequestDash( target );
				}
			}else
			{
				// クロスボウの場合こっち.
				if( _chara.IsChargeCrossbow() )
				{
					bhDashShot dash = _chara.GetBehavior<bhDashShot>();
					if( dash != null )
					{
						dash.RequestDash( target );
					}
				}
			}
		}
		AbilityEffect abe2 = _chara._ability.GetAbility( AbilitySkillType.RushSpear );
		if( abe2 != null )
		{
			abRiderSpear spear = abe2._ability as abRiderSpear;
			if( spear != null )
			{
				ability += spear.GetMoveSpeed();
			}
		}

		AbilityEffect abe3 = _chara._ability.GetAbility( AbilitySkillType.Rush );
		if( abe3 != null && _chara.GetMotion() == CharaMotionType.Rush )
		{
			ability += abe3._param.GetFloat(2);
		}

		return ability;
	}
};
