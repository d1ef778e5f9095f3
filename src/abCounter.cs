/*
 * Implements a counter stance. CheckEntry picks the first front enemy that passes the optional
 * target filter, and StartTask plays the motion, which Execute freezes at its hit time. Attacked
 * absorbs the first melee hit from that enemy, turns toward it and stores a damage value scaled
 * from the blocked hit. After a 0.3 second pause Execute plays the motion up to the hit time at
 * speed 5, and ExecActionEvent strikes back once the motion is past that point. If no hit arrives
 * within motion time 1 the stance ends.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class abCounter : abActionBase {
	private float _speed;
	private bool _counter;
	private CharaBehavior _counterTarget;
	private bool _counterHit;
	private float _counterWaitTime;
	private float _counterFailTime;
	private float _pauseTime;
	private int _counterDamage;

	public abCounter( CharaBehavior chr, AbilityEffect ability ) : base( chr, ability ) {
	}

	public override bool CheckEntry() {
		// No counter while an attack ability is waiting for its hit.
		if ( _chara._ability.AttackAbility != AbilitySkillType.None && _chara._attackWaitHit ) {
			return false;
		}

		List<CharaBehavior> charas = CharacterManager.Instance.GetCharas( _chara._type.GetOpposition() );
		foreach ( CharaBehavior info in charas ) {
			if ( !IsFrontEnemy( info ) ) {
				continue;
			}
			if ( Param.target > 0 ) {
				if ( !CharaAbility.CheckTarget( Param.target, info, false ) ) {
					continue;
				}
			}
			_counterTarget = info;
			_counter = true;
			return true;
		}
		return false;
	}
	
	public override void StartTask() {
		base.StartTask();
		SetMotion( 0, 0 );
		_speed = _chara._motion.GetAnimeSpeed();
		_counterHit = false;

		_chara._effect.StartEffect( GetLogicEffect( 0 ), true, true );

		_counterWaitTime = 0.3f;
		_counterFailTime = GetMotionTime( 1 );

		_skillMotion.CalcHitTime();
		_pauseTime = _skillMotion.HitTime;
	}
	
	public override void FinishTask() {
		base.FinishTask();
		_counter = false;
		_counterTarget = null;
	}

	public override bool Execute() {
		if ( base.Execute() ) {
			return true;
		}

		float pauseTime = _pauseTime;

		if ( _counterHit ) {
			_counterWaitTime -= Time.deltaTime;
			if ( _counterWaitTime > 0f ) {
				return false;
			}

			if ( _chara._motion.GetAnimeTime() < pauseTime ) {
				_chara._motion.SetAnimeSpeed( 5f );
			} else {
				_chara._motion.SetAnimeSpeed( _speed );
			}

			_animationTime -= Time.deltaTime;
			// Cool time only starts counting once the remaining animation time falls to pauseTime
			// divided by the normal speed.
			if ( _animationTime <= pauseTime / _speed ) {
				_coolTime -= Time.deltaTime;
				if ( _coolTime <= 0f ) {
					return true;
				}
			}
		} else {
			if ( _chara._motion.GetAnimeTime() >= pauseTime ) {
				_chara._motion.SetAnimeTime( pauseTime );
				_chara._motion.SetAnimeSpeed( 0f );
			}
			_counterFailTime -= Time.deltaTime;
			if ( _counterFailTime <= 0f ) {
				return true;
			}
		}
		return false;
	}

	public override void ExecActionEvent() {
		// Fires only when the animation is more than 0.1 past the pause point, so events at or
		// before the frozen pose do nothing.
		if ( _chara._motion.GetAnimeTime() > _pauseTime + 0.1f && _counterTarget != null ) {
			int attackFlag = GetAttackFlag();
			attackFlag = Constants.AddAttackFlag( attackFlag, AttackFlag.CounterBreak );
			_chara.Attack( DamageType.Counter, _counterTarget, _counterDamage, GetPushPower(), GetAttackDown(), attackFlag, GetFixAttack() );
		}
	}

	public override int Attacked( CharaBehavior attacker, int damage, int attackFlag, Bullet bullet ) {
		if ( _counterTarget != attacker || _counterHit ) {
			return damage;
		}
		// Bullets and hits flagged CounterBreak, which this ability's own strike carries, cannot
		// be countered.
		if ( !Constants.GetAttackFlag( attackFlag, AttackFlag.IsBullet ) &&
				!Constants.GetAttackFlag( attackFlag, AttackFlag.CounterBreak ) && _counter ) {
			_chara.GuardEffect( false );
			_counterHit = true;

			if ( _counterTarget != null ) {
				_chara._material.InitDirection( _counterTarget._transform.position );
				_counterTarget._motion.ClearMotionEffect();
				// E.g. a factor of 1.5 on a blocked hit of 80 stores 120 for the counter.
				_counterDamage = Mathf.FloorToInt( Param.GetFloat( 0 ) * damage );
			}

			// The countered hit deals no damage.
			return 0;
		}
		return damage;
	}
}
