/*
 * Performs a shooter's line attack, or forwards every phase to an extra attack when the character
 * has one. Execute waits for the battle time to pass _nextAttackTime, picks a target once and
 * starts the shot motion; ExecActionEvent then fires the bullet once and moves _nextAttackTime
 * forward. The animation length counts down in frame time and the cooldown in battle time.
 */
using UnityEngine;

public class bhAttackLine : bhBase {
	private bool _bAttack;
	/// <summary>
	/// Next permitted attack time, computed when the motion starts but copied to _nextAttackTime
	/// only when the bullet is fired.
	/// </summary>
	private float _tempTime;
	/// <summary>
	/// Time left of the shot clip at its adjusted speed; at zero the wait motion is shown while
	/// _animationTime keeps running.
	/// </summary>
	private float _motionTime;
	private float _coolTime;
	private bool _isWait;
	/// <summary>
	/// Set for a strong shooter whose fire-time count is 3 or more; it only triggers the attack
	/// voice.
	/// </summary>
	private bool _isChain;
	private bool _start;
    private bool _canCancel;

	protected abAttack _exAttack;

    private CharaBehavior _targetChara;
	private Vector3 _targetPos;

	public bhAttackLine( CharaBehavior chr ) : base( chr ) {
		mode = BehaviorState.AttackLine;
	}

	public override bool CheckEntry() {
		if ( !_chara.IsShooterMove() ) { return false; }
		// Re-read on each entry check; when present, its own CheckEntry replaces the shot test
		// below.
		_exAttack = _chara._exAttack;
        if ( _chara._ability.HasAbility( AbilitySkillType.SupportShotAction ) || _chara._ability.HasAbility( AbilitySkillType.MoveShot ) ) {
            return false;
        }

		if ( _exAttack != null ) {
			return _exAttack.CheckEntry();
		}
		if ( SingletonMonoBehaviour<CharacterManager>.Instance.CheckShot( _chara, _chara._type.GetOpposition(), _chara._transform.position, false ) ) {
			return true;
		}
		return false;
	}

	public override void StartTask() {
		_bAttack = false;
		_isWait = false;
		_start = false;
        _canCancel = false;
		_chara._duringAttack = true;
		if ( _exAttack != null ) {
			_exAttack.StartTask();
		} else {
			// start でターゲットを探さない
			if ( SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() <= _chara._nextAttackTime ) {
				_chara.SetMotion( CharaMotionType.Wait, Constants.StopSpeed );
				_chara._material.SetDirection( _chara._type );
			}
		}
        // Cancel is enabled only for the plain shot, so RequestMove never clears _duringAttack
        // while an extra attack runs.
        SetEnableCancel();
	}

	public override void FinishTask() {
		if ( _exAttack != null ) {
			_exAttack.FinishTask();
			_exAttack = null;
		}
		_chara._param.guardDownBonus = 0;
	}

	public override bool Execute() {
		if ( _exAttack != null ) {
			return _exAttack.Execute();
		}
		if ( !_bAttack ) {
			if ( SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() <= _chara._nextAttackTime ) {
				return false;
			}
			if ( !_start ) {
				// A null target here ends the task without firing.
				SetTargetChara( false );
				if ( _targetChara == null ) {
					return true;
				}
				SetAttackMotion();
				_chara._material.SetDirection( _chara._type );
				_start = true;
			}
		}
		_animationTime -= Time.deltaTime;
		if ( _animationTime <= 0 ) {
			return true;
		}
		if ( !_isWait ) {
			_motionTime -= Time.deltaTime;
			if ( _motionTime <= 0f ) {
				_chara.SetMotion( CharaMotionType.Wait, Constants.StopSpeed );
				_isWait = true;
			}
		}
		return false;
	}

	private void SetAttackMotion() {
		if ( _targetChara != null ) {
			_targetPos = _targetChara._transform.position;
		} else {
			_targetPos = _chara._transform.position;
			_targetPos.x += _chara._type.IsPlayer() ? -4.0f : 4.0f;
		}
        bool isStrong = _chara.IsStrongShooter();
        float attackRate = _chara._status.GetAttackSlowRate();
        float attackUp = _chara._support.GetSupportAttackSpeed();
        float attackCoolUp = _chara._support.GetSupportAttackSpeed();
        // NormalShotUp multiplies the speed factor by float 1 and the cool factor by float 2.
        var attackUpAbility = _chara._ability.GetAbility( AbilitySkillType.NormalShotUp );
        if ( attackUpAbility != null ) {
            attackUp *= attackUpAbility._param.GetFloat( 1 );
            attackCoolUp *= attackUpAbility._param.GetFloat( 2 );
        }
        if ( isStrong ) {
            _animationTime = _chara._param.attackShotSpeed * attackRate * attackUp;
            _coolTime = _chara._param.attackShotCoolTime * attackRate * attackCoolUp;
            _chara.SetMotion( CharaMotionType.Shot );
            // _tempTime = now + animation + cool time, e.g. 10 + 0.8 + 1.2 = 12.
            _tempTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() + _animationTime + _coolTime;
        } else {
            _animationTime = _chara._param.attackShotSpeed * attackRate * attackUp;
            _coolTime = _chara._param.attackShotCoolTime * attackRate * attackCoolUp;
			_chara.SetMotion( CharaMotionType.Shot );
            _tempTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() + _animationTime + _coolTime;
        }
        // rate stretches the clip to _animationTime: a 1.0 clip with a time of 0.5 gives rate 2,
        // and with a time of 4 gives 0.25, raised to 0.5 unless slowed. _motionTime = clip/rate,
        // which is 0.5 and 2 in those cases.
        float rate = 1.0f;
		if ( _animationTime != 0.0f ) {
			if ( _animationTime < _chara._motion.GetAnimeLength() ) {
				rate = _chara._motion.GetAnimeLength() / _animationTime;
			} else if ( _chara._motion.GetAnimeLength() < _animationTime ) {
				rate = _chara._motion.GetAnimeLength() / _animationTime;
                if ( !_chara._status.IsSlow() && rate <= 0.5f ) { rate = 0.5f; }
            }
        }
		_chara._motion.SetAnimeSpeed( rate );
		_motionTime = _chara._motion.GetAnimeLength() / rate;
		_chara._attackWaitHit = true;
	}

	public override void ExecActionEvent() {
		if ( _exAttack != null ) {
			_exAttack.ExecActionEvent();
			return;
		}
		if ( !_bAttack ) {
			// Target and count are taken again at fire time, so the bullet aims at the target's
			// current position.
			int count = SetTargetChara( true );
			if ( _targetChara != null ) {
				_targetPos = _targetChara._transform.position;
			}
            bool isStrong = _chara.IsStrongShooter();
            _isChain = isStrong && ( count >= 3 );
			CreateBullet();
			_bAttack = true;
			if ( _isChain ) {
				_chara.PlayAttackVoice();
			}
			_chara._nextAttackTime = _tempTime;
			_chara.DecrementGuardDownBonus();
        }
        _chara._attackWaitHit = false;
	}

	/// <summary>
	/// Bows keep the enemy target if a shot reaches it, else take the last FindShot entry for
	/// AIType.Far or the first one otherwise; count is the number of opponents within
	/// BowAttackChainRange of that target, computed only for the player side with checkCount. Other
	/// weapons take the first entry and count the whole list. No hit leaves the target null and the
	/// count 0.
	/// </summary>
	private int SetTargetChara(bool checkCount) {
		int count = 0;
        var oppType = _chara._type.GetOpposition();
        CharaBehavior target = null;
		if ( _chara._param.weaponType.IsBow() ) {
			CharaBehavior eTarget = null;
			if ( _chara._enemyTarget != null && SingletonMonoBehaviour<CharacterManager>.Instance.CheckShot( _chara, oppType, _chara._transform.position, false, _chara._enemyTarget ) ) {
				eTarget = _chara._enemyTarget;
			} else {
				var lists = SingletonMonoBehaviour<CharacterManager>.Instance.FindShot( _chara, oppType, _chara._transform.position );
				if ( lists.Count > 0 ) {
					if ( _chara._param.aiType == AIType.Far ) {
						eTarget = lists[lists.Count-1].Chara;
					} else {
						eTarget = lists[0].Chara;
					}
				}
			}
			if ( eTarget != null ) {
				target = eTarget;
				if ( checkCount && _chara._type.IsPlayer() ) {
                    var charas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas( oppType );
                    foreach ( var c in charas ) {
                        if ( _chara._range.IsCircleIn( c, target._transform.position, Constants.BowAttackChainRange ) ) {
                            count += 1;
						}
					}
				}
			}
		} else {
			var lists = SingletonMonoBehaviour<CharacterManager>.Instance.FindShot( _chara, oppType, _chara._transform.position );
			count = lists.Count;
			if ( count > 0 ) {
				target = lists[0].Chara;
			}
		}

		_targetChara = target;
		return count;
	}

	/// <summary>
	/// Bows fly straight at _targetPos at shotSpeed; other weapons get a velocity set from the
	/// character's side. NormalShotUp then adjusts the damage fields.
	/// </summary>
	private void CreateBullet() {
		BattleParam param = _chara._param;
		int attackflag  = _chara.GetAttackFlag();
		int atk1        = param.atk;
		float pow       = 0f;					// push_power
		int attackDown  = _chara.GetAttackDown();
		DamageType type = DamageType.Normal;
		float spd = param.shotSpeed;
		Bullet.CreateParam p = new Bullet.CreateParam();

		if ( param.weaponType.IsBow() ) {
			Vector3 vec = _targetPos - _chara._transform.position;
			vec.Normalize();
			p.velocity = vec * spd;
			p.targetPos = _targetPos;
		} else {
			p.SetVelocity( _chara._type, spd );
		}
        bool isStrong = _chara.IsStrongShooter();
        // Strong shots are multi-hit with multiHitNum -1 and rate 1; bow shots are also raised by
        // 0.3.
        if ( isStrong ) {
            p.isMultiHit = true;
            p.multiHitNum = -1;
            p.multiHitRate = 1f;
            p.offsetY = param.weaponType.IsBow() ? 0.3f : 0f;
        }

        int fixAtk = 0;
		var atkUpAbility = _chara._ability.GetAbility( AbilitySkillType.NormalShotUp );
		if ( atkUpAbility != null ) {
			// Attack is scaled by float 0 and floored, e.g. 105 at 1.2 gives 126; flags, push
			// power and attack-down are added.
			atk1 = Mathf.FloorToInt( atk1 * atkUpAbility._param.GetFloat( 0 ) );
			fixAtk = atkUpAbility._param.GetInt( 0 );
			attackflag |= atkUpAbility._param.attack_flag;
			pow += atkUpAbility._param.push_power;
			attackDown += atkUpAbility._param.attack_down;
		}

		p.parent        = _chara;
		p.attack        = atk1;
		p.fixAttack		= fixAtk;
		p.attackflag    = attackflag;
		p.pushPower     = pow;
		p.attackDown    = attackDown;
		p.dmgtype       = type;
		p.weaponType	= param.weaponType;
		p.isFall		= param.weaponType.IsBow();
		p.isGroundAttack = param.weaponType.IsBow();

		p.type = Bullet.BulletType.Normal;
		Bullet.CreateBullet( p );
		// Strong bow shots add two zero-attack arrows aimed one unit from the target at a random
		// angle from 0 to pi, so the z offset is never negative.
		if ( isStrong && p.isFall ) {
			p.attack = 0;
			var pos = p.targetPos;
			for ( int i = 0; i < 2; ++i ) {
				var rad = Random.Range( 0f, Mathf.PI );
				float cosf = Mathf.Cos( rad );
				float sinf = Mathf.Sin( rad );
				p.targetPos = pos + new Vector3( cosf, 0f, sinf );
				var vec = ( p.targetPos - _chara._transform.position ).normalized;
				p.velocity = vec * spd;
				Bullet.CreateBullet( p );
			}
		}
	} // CreateBullet

	private void SetEnableCancel() {
		if ( _exAttack == null ) {
			_canCancel = true;
		}
	}

	public override void RequestMove() {
		// StartTask sets _duringAttack; this is the only place in the class that clears it.
		if ( _canCancel ) {
			_chara._duringAttack = false;
		}
	}


}
