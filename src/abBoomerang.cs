/*
 * Throws a boomerang effect driven by a state machine. Go carries it outward, Wait holds it, and
 * Return brings it back in one of four modes chosen by integer parameter 0. CoolTime then removes
 * the effect before the cycle restarts at Go. Update runs the machine each frame once the throw
 * motion's action event has fired, or at once when motion time 0 is zero. It then damages enemies
 * in range, with a per-target repeat delay, and moves the effect to the tracked position.
 * UpdateWaveInterval resets everything to WaveInterval between waves.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Random = UnityEngine.Random;

public class abBoomerang : abActionBase {
	/// <summary>
	/// Keeps a cooldown per target index, so an enemy is hit again only after float parameter 6
	/// seconds.
	/// </summary>
	private RepeatHit _repeatHit = new RepeatHit();

	private StateMachine<State> _stateMachine;

	private Transform _effect;

	private Vector3 _position;

	private Vector3 _prevPosition;

	private Vector3 _nextPosition;

	private bool _isMotion;

	private bool _attackReq;

	private float _vel;

	private float _accel;

	private int _returnCount;

	private bool _isOverChara;

	private Vector3 _prevDir;

	public enum State {
		// ディレイ
		WaveInterval,
		// 進む
		Go,
		Wait,
		// 戻る
		Return,
		// CD
		CoolTime,
	}

	public abBoomerang( CharaBehavior chr, AbilityEffect ability ) : base( chr, ability ) {
		// Starts in WaveInterval; Update switches to Go on the first active frame.
		_stateMachine = new StateMachine<State>( State.WaveInterval, ToString() );
		SetupState();
		_position = _chara._transform.position;
		UpdateEffectPosition();
	}

	public override bool CheckEntry() {
		if ( _isMotion ) {
			return false;
		}
		_isMotion = true;
		// With no throw motion the action task is skipped and Update starts the throw directly;
		// _isMotion stays true until CoolTime ends, so this runs once per cycle.
		if ( Param.motion_time[ 0 ] <= 0f ) {
			// モーションオーバーレイしないため用
			_attackReq = true;
			return false;
		}
		return true;
	}

	public override void StartTask() {
		base.StartTask();
		SetMotion( 0, 0 );
		_chara._material.InitDirection( _chara._type, true );
	}

	public override void FinishTask() {
		// Starts the throw even if the motion ends without firing its action event.
		_attackReq = true;
		base.FinishTask();
	}

	public override void ExecActionEvent() {
		_attackReq = true;
	}

	public override bool Execute() {
		if ( base.Execute() ) {
			return true;
		}

		_animationTime -= Time.deltaTime;
		if ( _animationTime < 0f ) {
			_coolTime -= Time.deltaTime;
			if ( _coolTime <= 0f ) {
				return true;
			}
		}

		return false;
	}

	public override void Finish() {
		if ( _effect != null ) {
			GameObject.Destroy( _effect.gameObject );
			_effect = null;
		}
	}

	private void SetupState() {
		_stateMachine.Add( State.Go, () => {
			_returnCount = 0;
			if ( _effect == null ) {
				_effect = BattleEffectManager.Instance.StartEffect( Motion.bullet_effect, null, true, false, true );
			} else {
				_effect.gameObject.SetActive( true );
			}
			// Starts half a unit out in the throw direction (negative x for players), and the far
			// point lies float parameter 3 further that way, clamped to the ground.
			float revY = ( _chara._type.IsPlayer() ? -0.5f : 0.5f );
			_prevPosition = _chara._transform.position + new Vector3( revY, 0f, 0f );
			_position = _prevPosition;
			
			float wid = Param.GetFloat( 3 );
			_nextPosition = _prevPosition;
			_nextPosition.x += ( _chara._type.IsPlayer() ? -wid : wid );
			_nextPosition = GroundManager.ClampInbound( _nextPosition, _chara._type );
		}, () => {
			// Rate reaches 1 after float parameter 4 seconds, which ends the outward flight.
			float rate = _stateMachine.Time / Param.GetFloat( 4 );
			_position = WcMath.Hermite( _prevPosition, _nextPosition, rate, 1f, 0f );
			if ( rate >= 1f ) {
				_stateMachine.SetNextState( State.Wait );
			}
		} );

		_stateMachine.Add( State.Wait, () => {
			// Each entry to Wait counts up and shortens the wait to float parameter 5 divided by
			// the count, e.g. 1.2, then 0.6, then 0.4; with integer parameter 2 at 0 the count
			// stays 1.
			++_returnCount;

			if ( Param.GetInt(2) == 0 ) {
				_returnCount = 1;
			}
		}, () => {
			float wait = Param.GetFloat( 5 ) / _returnCount;
			if ( _stateMachine.Time >= wait ) {
				_stateMachine.SetNextState( State.Return );
			}
		} );
		
		_stateMachine.Add( State.Return, () => {
			_prevPosition = _position;
			_isOverChara = false;

			// Mode 3 starts with the direction to the character, speed from float parameter 7 and
			// a deceleration of integer parameter 1 per second.
			if ( Param.GetInt(0) == 3 ) {
				_prevDir = _chara._transform.position - _position;
				_vel = Param.GetFloat( 7 );
				_accel = -Param.GetInt( 1 );
			}
		}, () => {
			switch ( Param.GetInt(0) ) {
			default:
				{
					// Default mode retargets the character's current position every frame and
					// arrives after float parameter 7 seconds.
					_nextPosition = _chara._transform.position;
					float rate = _stateMachine.Time / Param.GetFloat( 7 );
					_position = WcMath.Hermite( _prevPosition, _nextPosition, rate, 0f, 1f );
					if ( rate >= 1f ) {
						_stateMachine.SetNextState( State.CoolTime );
					}
				}
				break;
			// Mode 1 homes toward the character at float parameter 7 units per second until
			// caught.
			case 1:
				if ( IsCatched() ) {
					_stateMachine.SetNextState( State.CoolTime );
				} else {
					Vector3 dir = _chara._transform.position - _position;
					_position += Param.GetFloat( 7 ) * Time.deltaTime * dir.normalized;
				}
				break;
			// Mode 2 flies straight back along x at float parameter 7 units per second, ignoring
			// where the character is, until caught or out of bounds.
			case 2:
				if ( IsCatched() || !GroundManager.IsInbound( _position, _chara._type ) ) {
					_stateMachine.SetNextState( State.CoolTime );
				} else {
					float vel = Param.GetFloat( 7 );
					_position.x += ( _chara._type.IsPlayer() ? vel : ( -vel ) ) * Time.deltaTime;
				}
				break;
			case 3:
				{
					_vel += _accel * Time.deltaTime;

					Vector3 dirAtk = _chara._transform.position - _position;
					Vector3 dir = dirAtk;
					if ( _isOverChara ) {
						dir = _prevDir;
					} else {
						// Integer parameter 3 is the percentage of turn toward the character per
						// frame; e.g. 25 blends a quarter of the way from the previous direction.
						float rate = Param.GetInt( 3 ) / 100f;
						dir = Vector3.Lerp( _prevDir, dir, rate );
					}
					_prevDir = dir;

					Vector3 toPos = _vel * Time.deltaTime * dir.normalized;
					// Once a step would carry past the character along its own direction, steering
					// locks and later frames keep the last direction.
					if ( Vector3.Dot( toPos.normalized, dirAtk ) < toPos.magnitude ) {
						_isOverChara = true;
					}

					bool isInbound = GroundManager.IsInbound( _position + toPos, _chara._type );

					// When it has slowed to a stop or would leave the ground it goes back to Wait,
					// and Wait then returns it to Return again.
					if ( _vel <= 0f || !isInbound ) {
						_stateMachine.SetNextState( State.Wait );
					} else {
						_position += toPos;
					}

					if ( IsCatched() ) {
						_stateMachine.SetNextState( State.CoolTime );
					}
				}
				break;
			}
		} );
		
		_stateMachine.Add( State.CoolTime, () => {
			WcUtil.SafeDestroyGameObject( ref _effect );
		}, () => {
			// Uses the unscaled cool_time; clearing the flags lets the next CheckEntry play the
			// throw motion again.
			if ( _stateMachine.Time >= Param.cool_time ) {
				_isMotion = false;
				_attackReq = false;
				_stateMachine.SetNextState( State.Go );
			}
		} );
	}

	public override void Update() {
		if ( !_chara.IsAlive() ) {
			return;
		}

		// Holds everything until the throw motion's action event when a motion time is set.
		if ( _attackReq == false && Param.motion_time[ 0 ] > 0f ) {
			return;
		}
		if ( _stateMachine.CurrentState == State.WaveInterval ) {
			_stateMachine.SetNextState( State.Go );
			if ( _effect != null ) {
				_effect.gameObject.SetActive( true );
			}
		}
		_stateMachine.Update();

		_repeatHit.UpdateCoolTime();
		UpdateHit();

		UpdateEffectPosition();
	}

	public override void UpdateWaveInterval() {
		_isMotion = false;
		_attackReq = false;
		if ( _effect != null ) {
			// Removes the effect after a 2 second delay instead of at once.
			GameObject.Destroy( _effect.gameObject, 2f );
			_effect = null;
		}
		if ( _stateMachine.CurrentState != State.WaveInterval ) {
			_stateMachine.SetNextStateImmediate( State.WaveInterval );
		}
	}
	
	private void UpdateHit() {
		int atk = 0;
		switch ( _stateMachine.CurrentState ) {
		case State.Go:
			// The damage factor depends on the phase: float parameters 0, 1 and 2 for Go, Wait and
			// Return; other states leave atk at 0.
			atk = Mathf.FloorToInt( _chara._param.atk * Param.GetFloat( 0 ) );
			break;
		case State.Wait:
			atk = Mathf.FloorToInt( _chara._param.atk * Param.GetFloat( 1 ) );
			break;
		case State.Return:
			atk = Mathf.FloorToInt( _chara._param.atk * Param.GetFloat( 2 ) );
			break;
		}
		float push = GetPushPower();
		int attackDown = GetAttackDown();
		int attackFlag = GetAttackFlag();

		List<CharaBehavior> charas = CharacterManager.Instance.GetCharas( _chara._type.GetOpposition() );
		foreach ( CharaBehavior info in charas ) {
			if ( _repeatHit.CanHit( info._index ) && 
					_chara._range.IsRangeIn( Param.Range, info, _position, true ) ) {
				_chara.Attack( DamageType.Action, info, atk, push, attackDown, attackFlag );

				float hitTime = Param.GetFloat( 6 );
				_repeatHit.AddHit( info._index, hitTime );
			}
		}
	}

	private void UpdateEffectPosition() {
		if ( _effect != null ) {
			_effect.position = _position + GroundManager.GetOffsetEffect();
		}
	}

	private bool IsCatched() {
		// Counts as caught within about 0.71 units, since the squared distance is under 0.5.
		return ( ( _chara._transform.position - _position ).sqrMagnitude < 0.5f );
	}
}
