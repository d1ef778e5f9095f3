/*
 * Implements a backward dodge. CheckEntry fires on request, when a front enemy could hit the
 * character now but not at the landing spot (unless that enemy is shooting), or when an opposing
 * bullet is close and heading in. StartTask fixes the landing point and plays the effect.
 * ExecActionEvent from the motion releases the movement. Execute then glides toward the landing
 * point and runs down the cool time. During the glide direct hits are nullified. Update measures
 * how long the character has gone without _attackWaitHit, and CanBackStep needs 0.3 seconds of
 * that.
 */
using System.Collections.Generic;

using UnityEngine;

public class abBackStep : abActionBase {
	private float _timeCounter;

	private Vector3 _targetPos;

	private bool _attackReq;

	private float _waitTimer;

	public abBackStep( CharaBehavior chr, AbilityEffect ability ) : base( chr, ability ) {
	}
	
	public override bool CheckEntry() {
		if ( !CanBackStep() ) {
			return false;
		}
		if ( _abilityRequest ) {
			return true;
		}

		List<CharaBehavior> charas = CharacterManager.Instance.GetCharas( _chara._type.GetOpposition() );
		foreach ( CharaBehavior info in charas ) {
			if ( !IsFrontEnemy( info ) ) {
				continue;
			}
			if ( !CheckRangeHit( info, _chara._transform.position ) ) {
				continue;
			}
			if ( !info.GetMotion().IsShot() && CheckRangeHit( info, GetTargetPos() ) ) {
				continue;
			}
			return true;
		}

		List<Bullet> bullets = BulletManager.Instance.GetBullets( _chara._type.GetOpposition() );
		// Compared with a squared distance, so 9 means a radius of 3 units.
		float hitDistance = 9f;
		foreach ( Bullet bullet in bullets ) {
			Vector3 direction = bullet.cachedTransform.position - _chara._transform.position;
			direction.y = 0f;
			// Skips bullets on the side the step moves toward (+x in player direction, as in
			// GetTargetPos); only bullets on the opposite side are considered.
			if ( _chara._material.IsPlayerDirection() ? ( direction.x > 0f ) : ( direction.x <= 0f ) ) {
				continue;
			}
			if ( direction.sqrMagnitude > hitDistance ) {
				continue;
			}
			// Measures the angle between the bullet's velocity and the line from the bullet to the
			// character; within 20 degrees the bullet is heading at the character.
			float angle = Vector3.Angle( -direction, bullet.Velocity );
			if ( angle > 20f ) {
				continue;
			}
			return true;
		}
		
		return false;
	}
	
	public override void StartTask() {
		base.StartTask();
		_timeCounter = 0f;
		_attackReq = false;
		_targetPos = GetTargetPos();
		SetMotion( 0, 0 );
		GameObject effect = _chara._effect.StartEffect( GetLogicEffect( 0 ), true, true );
		if ( effect != null ) {
			float direction = ( _chara._material.IsPlayerDirection() ?  0f : 180f );
			effect.transform.localRotation = Quaternion.Euler( new Vector3( 0f, direction, 0f ) );
		}
	}

	private Vector3 GetTargetPos() {
		Vector3 addVec = ( _chara._material.IsPlayerDirection() ?  new Vector3( 1f, 0f, 0f ) : new Vector3( -1f, 0f, 0f ) );
		// Float parameter 0 is the step distance; e.g. at x = 2 in player direction with 3, the
		// target is x = 5 before clamping to the ground bounds.
		Vector3 targetPos = _chara._transform.position + addVec * Param.GetFloat( 0 );
		return GroundManager.ClampInbound( targetPos, _chara._type );
	}

	public override void FinishTask() {
		base.FinishTask();
		_timeCounter = 0f;
		_animationTime = 0f;
		_coolTime = 0f;
		// Lets the character attack again right after the step.
		_chara._nextAttackTime = BattleManager.Instance.GetBattleTime();
	}
	
	public override void ExecActionEvent() {
		_attackReq = true;
	}

	public override bool Execute() {
		if ( base.Execute() ) {
			return true;
		}

		_chara._material.SetDirection( _chara._material.IsPlayerDirection() ? CharaType.Player : CharaType.Enemy );

		_timeCounter += Time.deltaTime;
		if ( !_attackReq ) {
			return false;
		}
		if ( _timeCounter < _animationTime ) {
			Vector3 prevPos = _chara._transform.position;
			// Each frame covers the share _timeCounter / _animationTime of the remaining gap from
			// the current position, so the motion eases out; e.g. at half time with 4 units left
			// it moves 2.
			Vector3 weakPos = prevPos + (_targetPos - prevPos) * _timeCounter / _animationTime;
			_chara._move.MoveTo( weakPos, true );
		} else if ( _coolTime > 0f ) {
			_coolTime -= Time.deltaTime;
		} else {
			return true;
		}
		return false;
	}
	
	public override int Attacked( CharaBehavior attacker, int damage, int attackFlag, Bullet bullet ) {
		// Only direct hits are cancelled while moving; bullets still deal full damage.
		if ( _timeCounter < _animationTime && bullet == null ) {
			return 0;
		}
		return damage;
	}
	
	/// <summary>
	/// Temporarily moves the transform to the tested position so the attacker's range checks test
	/// that spot, then puts it back before returning.
	/// </summary>
	public bool CheckRangeHit( CharaBehavior attacker, Vector3 charaPosition ) {
		if ( attacker == null ) {
			return false;
		}
		
		bool hit = false;
		Vector3 current = _chara._transform.position;
		_chara._transform.position = charaPosition;
		// With a skill range the attacker's shape decides; otherwise only a non-shooting attacker
		// is checked against its attack radius, so a shooter without a skill range never counts.
		if ( attacker._range._skillRange != null ) {
			if ( attacker._range.IsRangeIn( attacker._range._skillRange, _chara ) ) {
				hit = true;
			}
		} else {
			if ( !attacker.GetMotion().IsShot() ) {
				if ( attacker._range.IsCircleIn( _chara, attacker._param.attackRadius ) ) {
					hit = true;
				}
			}
		}
		_chara._transform.position = current;
		return hit;
	}

	public override void RequestMove( bool isEnemyTarget, bool isAuto ) {
		// A move request cancels the step only after the glide has ended and the cancel timer has
		// run out.
		if ( _cancelTime <= 0f && _timeCounter >= _animationTime ) {
			_isCanceled = true;
		}
	}

	public bool CanBackStep() {
		if ( _chara._attackWaitHit ) {
			return false;
		}
		if ( _waitTimer < 0.3f ) {
			return false;
		}
		return _coolTime <= 0f;
	}
	
	public void RequestBackStep() {
		_abilityRequest = true;
	}

	public override void Update() {
		if ( _chara._attackWaitHit ) {
			_waitTimer = 0f;
		} else {
			_waitTimer += Time.deltaTime;
		}
	}
}
