/*
 * Walks a character toward its enemy target while it is not yet near it and no other enemy stands
 * in front. A shooter that can already shoot the target does not enter; while moving, a shooter to
 * the right of the target only matches the target's z.
 */
using UnityEngine;

public class bhMoveToEnemy : bhMoveBase {
	public bhMoveToEnemy(CharaBehavior chr) : base(chr) {
        mode = BehaviorState.MoveToEnemy;
	}

	public override bool CheckEntry() {
		if ( !base.CheckEntry() ) { return false; }

		if ( _chara._enemyTarget != null && _chara._enemyTarget.IsTargetable() ) {
			if ( _chara.IsShooterMove() == true ) {
                var oppType = _chara._type.GetOpposition();
                if ( SingletonMonoBehaviour<CharacterManager>.Instance.CheckShot( _chara, oppType, _chara._transform.position, false, _chara._enemyTarget ) ) {
					return false;
				}
			}
			Vector3 target = _chara._enemyTarget._transform.position;
            if ( !_chara.IsNearEnemy( _chara._enemyTarget, Constants.WalkSpeed ) && !CheckFrontEnemy( target, null ) ) {
				return true;
			}
		}
		return false;
	}

	public override void StartTask() {
		_chara.StartRiderAttack( _chara._enemyTarget );
		// A rider in RushReady uses the back-walk motion; Execute switches to the normal walk once
		// the rush state leaves RushReady.
		if ( _chara._rushRun == CharaBehavior.RushRun.RushReady ) {
			_chara.SetMotion( CharaMotionType.RiderBackWalk, Constants.WalkSpeed );
		} else {
			_chara.SetMotion( CharaMotionType.Walk, Constants.WalkSpeed );
		}
	}

	public override void FinishTask() {
	}

	public override bool Execute() {
		if ( _chara._enemyTarget == null ) { return true; }
        var prevMode = _chara._rushRun;
        SetEnemyTarget();
		if ( !_chara._enemyTarget.IsTargetable() ) { return true; }
		if ( prevMode != _chara._rushRun ) {
			if ( prevMode == CharaBehavior.RushRun.RushReady ) {
				_chara.SetMotion( CharaMotionType.Walk, Constants.WalkSpeed );
			}
		}

		float spd = Constants.WalkSpeed;
		// The same slowdown as auto-play, but with a 60 degree cone, applies to a target walking
		// roughly the same way.
		float angle = Vector3.Angle( _chara._move._moveDirection, _chara._enemyTarget._move._moveDirection );
		if ( _chara._enemyTarget.GetMotion().IsWalk() && angle < 60.0f ) {
			spd = Constants.ActWalkSpeedRate;
		}
		if ( _chara.IsNearEnemy( _chara._enemyTarget, spd ) == true ) {
			return true;
		}

		if ( ExecuteMoveCollision( _chara._enemyTarget, Constants.WalkSpeed ) == true ) {
			return true;
		}
		return false;
	}
	
	private void SetEnemyTarget() {
		if ( _chara.IsShooterMove() == true ) {
			Vector3 tpos = _chara._enemyTarget._transform.position;
			Vector3 tgpos = _chara._transform.position;
			// Example: a shooter at x 3 and a target at x 1 keep x 3 and take the target's z;
			// otherwise the shooter heads straight at the target.
			if ( tgpos.x > tpos.x ) {
				tgpos.z = tpos.z;
				SetTarget( tgpos );
			} else {
				SetTarget( tpos );
			}
		} else {
			SetTarget( _chara._enemyTarget._transform.position );
		}
	}
}
