/*
 * Runs a close-range normal attack as a behavior. CheckEntry either hands the whole cycle to the
 * character's extra attack object or picks a target. StartTask resets the per-attack flags, and
 * Execute waits out the previous cooldown, starts the motion once and counts it down until it
 * reports completion. ExecActionEvent applies the hit, and Execute also calls it directly to
 * release a combo early. Combo progress lives in the character's _attackCount and _lockTarget, so
 * it carries across separate runs of this behavior, while the local _attackCount is a snapshot
 * that Execute reads.
 */
using UnityEngine;
using System.Collections.Generic;

///////////////////////////////////////////////////////////////////////////

/// <summary>
/// 攻撃ビヘイビア.
/// </summary>
public class bhAttackNear : bhMoveBase
{
	/// <summary>
	/// Set once ExecActionEvent has resolved the hit; it keeps the hit from being applied twice and
	/// makes Execute skip the cooldown wait and the motion start.
	/// </summary>
	bool _bAttack;
	/// <summary>
	/// Battle time at which the next attack may begin, computed in SetAttackMotion and copied to
	/// _chara._nextAttackTime when the hit resolves.
	/// </summary>
	float _tempTime;
	float _motionTime;	// _animationTimeのうちモーションを開始してから固定時間の部分.
	float _cancelTime;	// 移動のキャンセルを受け付ける時間.
	float _coolTime;	// 行動のキャンセルを受け付ける時間.
	bool _isWait;
	bool _isChain;
	bool _start;
	bool _canCancel;
	/// <summary>
	/// Zero until the motion starts, then the combo step being played (1 to 3), taken as the
	/// character's count plus one; Execute uses it to decide whether to chase the target and when
	/// to release early.
	/// </summary>
	int _attackCount;

	CharaBehavior _targetChara;
	/// <summary>
	/// When set, every overridden step is forwarded to it and this class's own attack logic is
	/// skipped; FinishTask resets it to null.
	/// </summary>
	protected abAttack _exAttack;

	public bhAttackNear( CharaBehavior chr )
		: base( chr )
	{
		mode = BehaviorState.AttackNear;
	}

	public override bool CheckEntry()
	{
		if( _chara.IsRiderRush() )
		{
			return false;
		}

		if( _chara._ability.HasAbility( AbilitySkillType.DashAttackAction ) )
		{
			return false;
		}

		// The extra attack is taken from the character only outside shooter movement; otherwise
		// the field keeps its current value.
		if( !_chara.IsShooterMove() )
		{
			_exAttack = _chara._exAttack;
		}
		if( _exAttack != null )
		{
			return _exAttack.CheckEntry();
		}

		// With no extra attack, entry needs a target, either the near attack target or the nearest
		// enemy; it fails when neither exists.
		SetTarget();
		if( _targetChara != null )
		{
			return true;
		}
		return false;
	}

	public override void StartTask()
	{
		_bAttack = false;
		_isWait = false;
		_start = false;
		_canCancel = false;
		_attackCount = 0;
		_chara._duringAttack = true;

		if( _exAttack != null )
		{
			_exAttack.StartTask();
		}else
		{
			// While the previous cooldown is still running, the character idles facing the target;
			// Execute then holds until battle time passes _nextAttackTime.
			if( SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() <= _chara._nextAttackTime )
			{
				_chara.SetMotion( CharaMotionType.Wait, 1f, 0f );
				if( _targetChara != null )
				{
					_chara._material.SetDirection( _targetChara._transform.position );
				}
			}
		}

		// Cancel is allowed only on the normal path; RequestMove then clears _duringAttack, which
		// bhMoveBase.CheckEntry checks before letting a move behavior in.
		SetEnableCancel();
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetDragMarker().ClearTarget( _chara, false );
	}

	public override void FinishTask()
	{
		if( _exAttack != null )
		{
			_exAttack.FinishTask();
			_exAttack = null;
		}
		_chara._param.guardDownBonus = 0;
		_chara._move._moveDistance = 0f;
		_targetChara = null;
	}

	public override bool Execute()
	{
		if( _exAttack != null )
		{
			return _exAttack.Execute();
		}

		// Before the hit, wait for the cooldown and then start the motion exactly once; after the
		// hit only the timers below run.
		if( !_bAttack )
		{
			if( SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() <= _chara._nextAttackTime )
			{
				return false;
			}
			if( !_start )
			{
				SetAttackMotion();
				if( _targetChara != null )
				{
					_chara._material.SetDirection( _targetChara._transform.position );
				}
				_start = true;
			}
		}
		// The behavior ends when _animationTime, set by SetAttackMotion, runs out; _cancelTime
		// counts down alongside it for the early release below.
		_animationTime -= Time.deltaTime;
		_cancelTime -= Time.deltaTime;
		if( _animationTime <= 0f )
		{
			return true;
		}
		bool isStrongAttacker = _chara.IsStrongAttacker();
		if( isStrongAttacker )
		{
			// On local steps 2 and 3, before the hit, a non-spearman whose target has left the
			// attack radius steps toward it, at 0.8 times move speed for the player and 2.5 times
			// for others.
			if( _attackCount == 2 || _attackCount == 3 )
			{
				if( !_bAttack )
				{
					if( _targetChara != null )
					{
						if( !_chara.IsSpearman() && _chara._range.IsCircleIn( _targetChara, _chara._param.attackRadius ) == false )
						{
							SetTarget( _targetChara._transform.position );
							if( _chara._type.IsPlayer() )
							{
								ExecuteMove( 0.8f );
							}else
							{
								ExecuteMove( 2.5f );
							}
						}
					}
				}
			}
			// Local steps 1 and 2 come from character counts 0 and 1. Once _cancelTime expires
			// with a lock target, the hit is forced at once, and if the attack target is then
			// near, the cooldown is cleared and the behavior ends.
			if( _attackCount == 1 || _attackCount == 2 )	// 仕様上このタイミングでは移動できない.
			{
				if( _cancelTime <= 0f )
				{
					if( _chara._lockTarget != null )
					{
						ExecActionEvent();
						// 特殊攻撃によるターゲットの変更が行われた時、通常移動のキャンセルを行わない.
						CharaBehavior target = _chara.GetAttackTarget();
						if( _chara.IsNearEnemy( target, 1f ) )
						{
// 嫌な書き方だが、追加行動が入るとタイミングが遅すぎるので、
// ここでは移動可能にするのみで戻す.
							_chara._nextAttackTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime();
							return true;
						}
					}
				}
			}
		}else
		{
			// Non-combo attackers switch to the Wait motion once the clip's playback time is over,
			// even though _animationTime may still be running.
			if( _isWait == false )
			{
				_motionTime -= Time.deltaTime;
				if( _motionTime <= 0f )
				{
					_chara.SetMotion( CharaMotionType.Wait, 1f, 0f );
					_isWait = true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Prefers the current attack target when it is within near range, otherwise falls back to the
	/// nearest enemy, which may be null.
	/// </summary>
	protected void SetTarget()
	{
		CharaBehavior targetChara = _chara.GetAttackTarget();
		if( _chara.IsNearEnemy( targetChara, 1f ) == false )
		{
			targetChara = _chara.GetNearEnemy();
		}
		_targetChara = targetChara;
	}
	
	void SetAttackMotion()
	{
		_chara._duringAttack = true;
		bool isStrongAttacker = _chara.IsStrongAttacker();
		// Both rates start as the support attack speed, and NormalAttackUp scales them by its
		// floats 1 and 2; they multiply durations, so values below 1 shorten the motion and the
		// cool time.
		float attackRate = _chara._support.GetSupportAttackSpeed();
		float attackRateCool = _chara._support.GetSupportAttackSpeed();
		AbilityEffect abe = _chara._ability.GetAbility( AbilitySkillType.NormalAttackUp );
		if( abe != null )
		{
			// 通常攻撃速度にボーナスがつく.
			attackRate *= abe._param.GetFloat( 1 );
			attackRateCool *= abe._param.GetFloat( 2 );
		}
		if( isStrongAttacker )
		{
			// A chain happens when this would be at least the third consecutive hit on the same
			// lock target; for example, a character count of 2 gives 2 + 1 >= 3.
			_isChain = _chara._attackCount + 1 >= 3 && _chara._lockTarget == _targetChara;
			if( _chara._lockTarget != _targetChara )
			{
				if( _chara._type.IsPlayer() && _isChain == true
				    && _chara._enemyTarget == null
				    )
				{
// このタイミングでRequestEnemyTargetする場合は、
// _lockTargetと_attackTargetを変更するタイミングをずらさないとおかしいことになる.
					_chara.RequestEnemyTarget( _targetChara, true );
				}
				// Switching targets restarts the combo at step 0.
				_chara._lockTarget = _targetChara;
				_chara._attackCount = 0;
			}

			// For example, with slow and attackRate both 1, step 1 lasts 2.45875 s, allows early
			// release after 1.5 s and then adds a 1.625 s cool time; step 2 sets cancel equal to
			// the full duration, so it never releases early.
			float slow = _chara._status.GetAttackSlowRate() * _chara._param.attackerChainRate;
			switch( _chara._attackCount )
			{
			case 0:
				_animationTime = 1.45875f * slow * attackRate;
				_cancelTime = 0.79125f * slow * attackRate;
				_coolTime = 1.04125f * slow * attackRateCool;
				_chara.SetMotion( CharaMotionType.Combo0, 1f, 0f );
				break;
			case 1:
				_animationTime = 2.45875f * slow * attackRate;
				_cancelTime = 1.5f * slow * attackRate;
				_coolTime = 1.625f * slow * attackRateCool;
				_chara.SetMotion( CharaMotionType.Combo1, 1f, 0f );
				break;
			case 2:
				_animationTime = 1.95875f * slow * attackRate;
				_cancelTime = _animationTime;
				_coolTime = 1.5f * slow * attackRateCool;
				_chara.SetMotion( CharaMotionType.Combo2, 1f, 0f );
				break;
			}
			// パーティの先頭でコンボを継続している時、移動を行わなくなったタイミングで通常のガード硬直を付ける.
			if( _chara._attackCount > 0 )
			{
				_chara.DecrementGuardDownBonus();
			}
			// One ahead of the character's count, so case 0 plays as local step 1.
			_attackCount = _chara._attackCount + 1;
		}else
		{
			float slow = _chara._status.GetAttackSlowRate();
			_animationTime = _chara._param.attackSpeed * slow * attackRate;
			_coolTime = _chara._param.attackCoolTime * slow * attackRateCool;
			_isChain = false;
			_chara.SetMotion( CharaMotionType.Attack, 1f, 0f );
		}
		// 実行時間合わせ.
		float result = 1f;
		// Playback speed is the clip length divided by the desired duration, so the clip fills
		// _animationTime; when the clip is the shorter one and the character is not slowed, the
		// speed is floored at 0.5. For example, a 1 s clip over 2.5 s gives 0.4, raised to 0.5, so
		// _motionTime is 2 s.
		if( _animationTime != 0f )
		{
			float anime = _chara._motion.GetAnimeLength();
			if( _animationTime < anime )
			{
				result = anime / _animationTime;
			}else
			{
				result = anime / _animationTime;
				if( _chara._status.IsSlow() == false )
				{
					if( result <= 0.5f )
					{
						result = 0.5f;
					}
				}
			}
		}
		_chara._motion.SetAnimeSpeed( result );
		_motionTime = _chara._motion.GetAnimeLength() / result;
		
		// The next attack is allowed after the full motion plus cool time, measured from when this
		// motion starts.
		_tempTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() + _animationTime + _coolTime;
		_chara._attackWaitHit = true;
		// 攻撃ターゲットを保持しておいて、必ず移動をキャンセルさせることで、
		// 攻撃しながら移動するようなことが起こらないようになる.
		_chara.SetAttackTarget( _targetChara );
	}

	public override void ExecActionEvent()
	{
		if( _exAttack != null )
		{
			_exAttack.ExecActionEvent();
			return;
		}
		// The hit is applied at most once per motion, whether it comes from the animation event or
		// from the forced release in Execute.
		if( _bAttack )
		{
			return;
		}

		_chara.DecrementGuardDownBonus();
		if( _targetChara != null )
		{
			BattleParam param = _chara._param;
			int attack = param.atk;
			int fixAttack = 0;
			int attackflag = _chara.GetAttackFlag();
			attackflag = Constants.AddAttackFlag( attackflag, AttackFlag.KnockbackXAxis );
			float pushPower = 0f;
			int attackDown = _chara.GetAttackDown();
			DamageType dmgtype = DamageType.Normal;
			bool isStrongAttacker = _chara.IsStrongAttacker();
			bool isSpearman = _chara.IsSpearman();

			// For non-spearmen a chain hit doubles attack and adds 2 to down, and a plain
			// strong-attacker hit adds 1.
			if( isSpearman == false )
			{
				if( _isChain)
				{
					attack = Mathf.FloorToInt( attack * 2f );
					attackDown += 2;
				}else if( isStrongAttacker )
				{
					attackDown += 1;
				}
			}
			// Shooters deal half damage and drop every attack flag gathered so far, knockback
			// included; flags from NormalAttackUp are added afterwards.
			if( JobTypeExt.IsShooter( param.jobType ) )
			{
				float shooterRate = 0.5f;
				attack = Mathf.FloorToInt( attack * shooterRate );
				attackflag = 0;
			}
			if( isSpearman )
			{
				switch( _chara._attackCount )
				{
				case 0:
					pushPower += 0.5f;
					break;
				case 1:
					pushPower += 1f;
					break;
				case 2:
					pushPower += 2f;
					break;
				}
			}
			bool bSpAttack = false;

			AbilityEffect abe = _chara._ability.GetAbility( AbilitySkillType.NormalAttackUp );
			if( abe != null )
			{
				// Applied after the earlier multipliers: base 100, doubled by a chain to 200, then
				// a float 0 of 1.5 gives 300.
				attack = Mathf.FloorToInt( attack * abe._param.GetFloat( 0 ) );
				fixAttack = abe._param.GetInt( 0 );
				attackflag |= abe._param.attack_flag;
				pushPower += abe._param.push_power;
				attackDown += abe._param.attack_down;

				// On a chain with a skill range, the ability replaces the single hit: every
				// opposing character inside the range takes a skill hit, and the combo count
				// resets.
				if( _isChain &&
				    abe._param.Range is skillRange )
				{
					List<CharaBehavior> enemies = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas(
						_chara._type.GetOpposition() );
					int spAttack = Mathf.FloorToInt( attack * abe._param.GetFloat( 3 ) );
					float spPushPower = abe._param.GetFloat( 4 );
					// Starts from the character's own down value, not the chain-boosted one
					// computed above.
					int spAttackDown = _chara.GetAttackDown() + abe._param.GetInt( 1 );
					skillRange range = abe._param.Range;

					foreach( CharaBehavior enemy in enemies )
					{
						if( _chara._range.IsRangeIn( range, enemy ) )
						{
							_chara.Attack( DamageType.Skill, enemy, spAttack, spPushPower, spAttackDown, attackflag, fixAttack );
						}
					}

					if( abe._param.motion > 0 )
					{
						SkillMotionList list = DataManager.motionlist.GetSkill( abe._param.motion, _chara._param.jobType, _chara._param.weaponType );
						if( list is SkillMotionList )
						{
							_chara._effect.StartEffect( list.logic_effect[0], true, true );
						}
					}

					_chara.PlayAttackVoice();

					_chara._attackCount = 0;
					bSpAttack = true;
				}
			}
			if( bSpAttack == false )
			{
				// The hit lands only within the attack radius widened by 2 for players and 1.3 for
				// others; a miss resets the combo count.
				float rate = _chara._type.IsPlayer() ? 2f : 1.3f;
				float radius = _chara._param.attackRadius * rate;
				if( _chara._range.IsCircleIn( _targetChara, radius ) == true )
				{
					int power = _chara.Attack( dmgtype, _targetChara, attack, pushPower, attackDown, attackflag, fixAttack );

					_chara._attackCount++;
					// A chain always resets the count, but only a hit with positive power triggers
					// Chain and the voice.
					if( _isChain )
					{
						if( power > 0 )
						{
							_chara.Chain( _targetChara, ChainMessage.HitType.Normal );
							_chara.PlayAttackVoice();	// ダメを受けてるっぽいので連撃でもボイスはここで入れることにした.
						}
						_chara._attackCount = 0;
					}
				}
				else
				{
					_chara._attackCount = 0;
				}
			}
		}
		// The cooldown is committed even when there was no target.
		_chara._nextAttackTime = _tempTime;
		_bAttack = true;
		_chara._attackWaitHit = false;
	}

	//--------------------------

	void SetEnableCancel()
	{
		if( _exAttack == null )
		{
			_canCancel = true;
		}
	}

	//--------------------------

	public override void RequestMove()
	{
		// Only clears the flag; the attack motion keeps running until Execute ends it.
		if( _canCancel )
		{
			_chara._duringAttack = false;
		}
	}
};
