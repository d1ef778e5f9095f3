/*
 * Dashes toward a requested point. RequestDash records the start and a target at most float
 * parameter 0 away, which makes CheckEntry accept. Execute eases the character from start to
 * target over the animation time and stops early once an enemy is in front of the target. It then
 * waits out the cool time, which ends at once when an enemy is near. With integer parameter 0
 * above zero, the dash feeds its speed to the rush behaviour. For riders with no attack ability
 * running, FinishTask may then start a rush based on the distance covered.
 */
using System;

using UnityEngine;

public class abDash : abActionBase {
	private float _timeCounter;

	private Vector3 _startPos;

	private Vector3 _targetPos;

	private Vector3 _prevPos;

	private bool _isRushMove;

	private bool _dash;

	public bool Dash {
		get {
			return _dash;
		}
		set {
			_dash = value;
		}
	}
	
	public abDash( CharaBehavior chr, AbilityEffect ability ) : base( chr, ability ) {
	}

	public override bool CheckEntry() {
		return _abilityRequest;
	}
	
	public override void StartTask() {
		base.StartTask();
		SetMotion( 0, 0 );
		_chara._motion._type = CharaMotionType.Walk;
		_timeCounter = 0;

		Vector3 next = _targetPos - _startPos;
		next.Normalize();
		float y = WcMath.GetAngleY( new Vector3( -1f, 0f, 0f ), next );
		GameObject effect = _chara._effect.StartEffect( GetLogicEffect( 0 ), true, true );
		if ( effect != null ) {
			effect.transform.localRotation = Quaternion.Euler( new Vector3( 0f, y, 0f ) );
		}
		_chara._material.InitDirection( _targetPos );

		_isRushMove = false;
	}
	
	public override void FinishTask() {
		base.FinishTask();
		_dash = false;

		if ( Param.GetInt( 0 ) > 0 && _chara._param.jobType.IsRider() && _chara._ability.AttackAbility == AbilitySkillType.None ) {
			float moveDist = GetMoveDistance();
			// Starts a rush only if the horizontal distance covered reaches the rider rush
			// distance.
			if ( moveDist >= _chara.GetRiderRushDistance() ) {
				_chara._rushRun = CharaBehavior.RushRun.None;
				_chara.SetMotion( CharaMotionType.Rush, 1f, 0f );
				_chara._effect.StartRush();
			}
			_chara._move._moveDistance = moveDist;
			// When the dash did not end by meeting an enemy, the forced rush speed is set back to
			// -1.
			if ( !_isRushMove ) {
				bhRush behavior = _chara.GetBehavior<bhRush>();
				if ( behavior != null ) {
					behavior.ForceRushMoveSpeed = -1f;
				}
			}
		}
	}

	public override bool Execute() {
		if ( base.Execute() ) {
			return true;
		}

		if ( _chara.IsFrontEnemy( _targetPos, null ) ) {
			_isRushMove = true;
			return true;
		}

		float prevTime = _timeCounter;
		_timeCounter += Time.deltaTime;
		// Snaps exactly to the target on the frame that crosses the animation end, since the eased
		// steps before it never reach rate 1.
		if ( prevTime < _animationTime && _timeCounter >= _animationTime ) {
			_chara._move.MoveTo( _targetPos, true );
		}
		if ( _timeCounter < _animationTime ) {
			Vector3 weakPos = WcMath.Hermite( _startPos, _targetPos, _timeCounter / _animationTime, 0f, 0f );
			_chara._move.MoveTo( weakPos, true );
			if ( Param.GetInt( 0 ) > 0 ) {
				bhRush behavior = _chara.GetBehavior<bhRush>();
				if ( behavior != null ) {
					// Speed is the distance to this frame's eased position over the frame time;
					// e.g. 0.2 units in 0.02 seconds gives 10.
					behavior.ForceRushMoveSpeed = ( weakPos - _prevPos ).magnitude / Time.deltaTime;
					_prevPos = _chara._transform.position;
				}
			}
		} else if ( _coolTime > 0f ) {
			_coolTime -= Time.deltaTime;
			if ( _chara.GetNearEnemy() != null ) {
				_coolTime = 0f;
			}
		} else {
			return true;
		}
		return false;
	}

	public void RequestDash( Vector3 target ) {
		// Ignored while a rush is being readied.
		if ( _chara._rushRun == CharaBehavior.RushRun.RushReady ) {
			return;
		}

		_abilityRequest = true;
		Vector3 delta = target - _chara._transform.position;
		_startPos = _chara._transform.position;
		// E.g. from x = 0 toward x = 10 with a limit of 4, the target becomes x = 4.
		if ( delta.magnitude > Param.GetFloat( 0 ) ) {
			_targetPos = _startPos + delta.normalized * Param.GetFloat( 0 );
		} else {
			_targetPos = target;
		}
	}

	public override void RequestMove( bool isEnemyTarget, bool isAuto ) {
		if ( _cancelTime <= 0f && _timeCounter >= _animationTime ) {
			_isCanceled = true;
		}
	}

	private float GetMoveDistance() {
		Vector3 diff = _chara._transform.position - _startPos;
		// Vertical movement does not count toward the distance.
		diff.y = 0f;
		float dist = diff.magnitude;
		return dist;
	}
}
