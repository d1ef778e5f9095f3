/*
 * Drives a character while auto-play is on and no nearby enemy, running attack, higher move
 * request or enemy target is present. Shooters search up and down the z grid for a cell from which
 * a shot lands and walk there along z. Other characters pick the closest targetable opponent at
 * positive x and pass it to RequestEnemyTarget instead of entering. Execute stops as soon as any
 * of these entry conditions fails.
 */
using UnityEngine;

public class bhAutoPlay : bhMoveBase {
	private Vector3 _moveTarget;
	private float _thinkingTime = 0f;
	private CharaBehavior _autoPlayAttackTarget;

	public bhAutoPlay(CharaBehavior chr) : base(chr) {
        mode = BehaviorState.AutoPlay;
	}

	public override bool CheckEntry() {
		if ( !_chara.IsAutoPlay() ) { return false; }

		if ( _chara._duringAttack == true ) { return false; }
		if ( _chara.GetNearEnemy() != null ) { return false; }

		CharaType oppType = _chara._type.GetOpposition();
		var charas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas( oppType );
		if ( charas.Count == 0 ) {
			return false;
		}

		// A move request above Auto, or an enemy target already set, takes priority over
		// auto-play, so any stored pick is dropped.
		if ( _chara._moveReq > MoveReqType.Auto || _chara._enemyTarget != null ) {
			_autoPlayAttackTarget = null;
			return false;
		}

		var playerPos = _chara._transform.position;
		if ( _chara.IsShooterMove() == true ) {
			if ( _chara._ability.AttackAbility.IsAllDirShot() == true ) {
				return false;
			}
			if ( SingletonMonoBehaviour<CharacterManager>.Instance.CheckShot( _chara, oppType, _chara._transform.position, false ) ) {
				return false;
			}
			// Cells are checked in widening steps, up then down at each step, out to
			// AutoPlayShooterSearchGridZ; rows outside 0 to 3 are skipped and the first cell from
			// which a shot lands is taken.
			int gridX = GroundManager.GetGroundX( playerPos.x );
			int gridZ = GroundManager.GetGroundZ( playerPos.z );
			for ( int checkGrid = 1; checkGrid <= Constants.AutoPlayShooterSearchGridZ; ++checkGrid ) {
				//上方向
				if ( gridZ + checkGrid < 4 ) {
					Vector3 dstPos = GroundManager.GetPos( gridX, gridZ + checkGrid );
					if ( SingletonMonoBehaviour<CharacterManager>.Instance.CheckShot( _chara, oppType, dstPos, false ) == true ) {
						if ( CheckGrid( dstPos ) == false ) {
							_moveTarget = dstPos;
							return true;
						}
					}
				}
				//下方向
				if ( gridZ - checkGrid >= 0 ) {
					Vector3 dstPos = GroundManager.GetPos( gridX, gridZ - checkGrid );
					if ( SingletonMonoBehaviour<CharacterManager>.Instance.CheckShot( _chara, oppType, dstPos, false ) == true ) {
						if ( CheckGrid( dstPos ) == false ) {
							_moveTarget = dstPos;
							return true;
						}
					}
				}
			} // for
		} else {
			// A pick kept from an earlier call is reused while it stays targetable and stands on a
			// targetable ground position.
			if ( _autoPlayAttackTarget != null ) {
				if ( _autoPlayAttackTarget.IsTargetable() && GroundManager.IsTargetable( _autoPlayAttackTarget._transform.position ) ) {
					return true;
				}
				_autoPlayAttackTarget = null;
			}
			// Opponents farther than 99.9 are ignored, and with <= a later opponent at equal
			// distance replaces an earlier one.
			float length = 99.9f;
			for ( int i = 0; i < charas.Count; ++i ) {
				var chara = charas[i];
				if ( !chara.IsTargetable() || !GroundManager.IsTargetable( chara._transform.position ) ) {
					continue;
				}
				Vector3 tpos = chara._transform.position;
				if ( tpos.x > 0 ) {
					float l = ( playerPos - tpos ).magnitude;
					if ( l <= length ) {
						length = l;
						_autoPlayAttackTarget = chara;
					}
				}
			}
			// The non-shooter never enters here: it hands the nearest opponent over as an enemy
			// target, clears its own pick and returns false.
			if ( _autoPlayAttackTarget != null ) {
				_chara.RequestEnemyTarget( _autoPlayAttackTarget, true );
				_autoPlayAttackTarget = null;
			}
		}
		return false;
	}

	public override void StartTask() {
		// Passes the chosen cell to the character and marks the request as Auto; FinishTask clears
		// it only if no other request has replaced it.
		_chara._moveTarget = _moveTarget;
		_chara._moveReq = MoveReqType.Auto;
		_thinkingTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime();
		_chara.SetMotion( CharaMotionType.Wait, 1f );
		_chara.StartRiderAttack( _autoPlayAttackTarget );
	}

	public override void FinishTask() {
		if ( _chara._moveReq == MoveReqType.Auto ) {
			_chara._moveReq = MoveReqType.None;
		}
	}

	public override bool Execute() {
		if ( !_chara.IsAutoPlay() ) { return true; }

		if ( _chara.GetNearEnemy() != null ) { return true; }

		if ( _chara._moveReq > MoveReqType.Auto || _chara._enemyTarget != null ) { return true; }

		if ( _thinkingTime > 0f ) {
			float st = _thinkingTime - SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime();
			if ( st > 0 ) {
				return false;
			}
			_chara.SetMotion( CharaMotionType.Walk, Constants.WalkSpeed );
			_thinkingTime = 0f;
		}

		if ( _chara.IsShooterMove() == true ) {
			// x is pinned to the current position so only z is travelled; the move ends when no
			// shot lands from the target cell or z is within PositionDiffThres.
			_moveTarget.x = _chara._transform.position.x;
			if ( SingletonMonoBehaviour<CharacterManager>.Instance.CheckShot( _chara, _chara._type.GetOpposition(), _moveTarget, false ) == false ) {
				return true;
			}
			if ( CheckGrid( _moveTarget ) == true ) {
				return true;
			}
			MoveTo( _moveTarget );
			if ( Mathf.Abs( _chara._transform.position.z - _moveTarget.z ) < Constants.PositionDiffThres ) {
				return true;
			}
		} else {
			if ( _autoPlayAttackTarget == null || !_autoPlayAttackTarget.IsTargetable() || !GroundManager.IsTargetable( _autoPlayAttackTarget._transform.position ) ) {
				return true;
			}
			SetTarget( _autoPlayAttackTarget._transform.position );

			// The speed used for the nearness test drops to ActWalkSpeedRate while the target
			// walks within 45 degrees of this character's direction.
			float spd = Constants.WalkSpeed;
			float angle = Vector3.Angle( _chara._move._moveDirection, _autoPlayAttackTarget._move._moveDirection );
			if ( _autoPlayAttackTarget.GetMotion().IsWalk() && angle < 45.0f ) {
				spd = Constants.ActWalkSpeedRate;
			}
			if ( _chara.IsNearEnemy( _autoPlayAttackTarget, spd ) == true ) {
				return true;
			}

			if ( ExecuteMoveCollision( _autoPlayAttackTarget, Constants.WalkSpeed ) == true ) {
				return true;
			}
		}
		return false;
	}

	private bool CheckGrid( Vector3 target ) {
		return false;
	}


}
