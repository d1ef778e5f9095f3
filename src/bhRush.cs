/*
 * Resolves a mounted rush into an opponent roughly in front of the rider. CheckEntry picks
 * _targetChara from nearby opponents within 30 degrees of the move direction. The first Execute
 * call runs ExecActionEvent once, which compares both sides' rush strength and then wins through
 * AttackWin, draws through AttackDraw on both sides with knockback reactions, or loses silently.
 * AttackWin either lands a single hit or stores a three-hit sequence in _attackAction, which
 * Execute replays on _hitTimer while chasing the target. The task ends once _rushHit is set and
 * both _animationTime and _coolTime have run down.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ラッシュ.
/// </summary>
public class bhRush : bhBase
{
	/// <summary>
	/// バトルスティック攻撃有効かどうか.
	/// </summary>
	private bool _bAttack;
	/// <summary>
	/// ターゲットキャラ.
	/// </summary>
	private CharaBehavior _targetChara;
	/// <summary>
	/// 攻撃アクション.
	/// </summary>
	private System.Action _attackAction;
	/// <summary>
	/// 攻撃タイマー.
	/// </summary>
	private float _hitTimer;
	/// <summary>
	/// ヒットカウント.
	/// </summary>
	private int _hitCount;
	/// <summary>
	/// ラッシュヒット.
	/// </summary>
	private bool _rushHit;
	/// <summary>
	/// スライディング中かどうか.
	/// </summary>
	private bool _slide;
	/// <summary>
	/// クールタイム.
	/// </summary>
	private float _coolTime;
	/// <summary>
	/// 強制ラッシュ移動速度.
	/// </summary>
	private float _forceRushMoveSpeed = -1.0f;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="chr">キャラ.</param>
	public bhRush( CharaBehavior chr ) : base( chr )
	{
		mode = BehaviorState.Rush;
	}

	/// <summary>
	/// 強制ダッシュ移動速度.
	/// </summary>
	public float ForceRushMoveSpeed
    {
		// Any value above zero replaces the chase speed in Execute. The default of -1, restored by
		// FinishTask, keeps the normal speed.
		set { _forceRushMoveSpeed = value; }
    }

	/// <summary>
	/// エントリーチェック.
	/// </summary>
	/// <returns></returns>
	public override bool CheckEntry()
	{
		// Only a rider that is currently rushing can enter, and only with no dash-attack or attack
		// ability override and with a positive attack radius.
		if( !_chara.IsRiderRush() )
		{
			return false;
		}
		if( _chara._ability.HasAbility( AbilitySkillType.DashAttackAction ) )
		{
			return false;
		}
		if( _chara._ability.AttackAbility != AbilitySkillType.None )
		{
			return false;
		}
		if( _chara._param.attackRadius <= 0.0f )
		{
			return false;
		}

		// Candidates are the opponents FindNear returns for argument 2.0. A player rider that
		// already has an _enemyTarget considers only that one.
		List<BattleUtil.Pair<CharaBehavior, float>> nearlist =
			CharacterManager.Instance.FindNear( _chara, _chara._type.GetOpposition(), 2.0f );

		if( 0 < nearlist.Count )
		{
			Vector3 move = _chara._move._moveDirection;
			move.y = 0.0f;
			
			foreach( var near in nearlist )
			{
				if( _chara._type.IsPlayer() )
				{
					if( _chara._enemyTarget != null && _chara._enemyTarget != near.Chara )
					{
						continue;
					}
				}

				// 距離ベクトルを正規化して内積取る
				Vector3 diff = near.Chara._transform.position - _chara._transform.position;
				// Height is zeroed on both vectors, so vertical offsets do not change the angle.
				diff.y = 0.0f;

				// Vector3.Angle returns degrees. The first candidate in list order within 30
				// degrees of the move direction becomes the target.
				float cos = Vector3.Angle( move, diff );
				if( cos < 30.0f )
				{
					_targetChara = near.Chara;
					break;
				}
			}
		}

		if( _targetChara != null )
		{
			return true;
		}
		
		return false;
	}
	/// <summary>
	/// タスク開始.
	/// </summary>
	public override void StartTask()
	{
		// 次の攻撃間隔を設定
		_chara._nextAttackTime =
			BattleManager.Instance.GetBattleTime() +
			( _chara._param.attackSpeed * _chara._status.GetAttackSlowRate() );

		// Before this point, the next attack time was set to battle time plus attack speed times
		// the slow rate, for example 10 + 2 × 1.5 = 13. Resetting _bAttack lets ExecActionEvent
		// act once per rush. _rushHit starts true with zero timers, so a loss, draw or missing
		// target ends the task on the first Execute.
		_bAttack = false;
		_animationTime = 0.0f;
		_coolTime = 0.0f;
		_rushHit = true;
		_attackAction = null;
		_hitCount = 0;
		_hitTimer = 0.0f;
		_slide = false;

		bhMoveAway moveAway = _chara.GetBehavior<bhMoveAway>();
		if( moveAway != null )
		{
			// The bhMoveAway behavior, if the character has one, is flagged through IsAttackOnce.
			moveAway.IsAttackOnce = true;
		}

		// マーカを消す
		InterfaceManager.Instance.GetDragMarker().ClearTarget( _chara, false );

		// スライド判定
		AbilityEffect ability = _chara._ability.GetAbility( AbilitySkillType.RushSpear );
		if( ability != null )
		{
			abRiderSpear spear = ability._ability as abRiderSpear;
			if( spear != null )
			{
				// A spear rush at its maximum turns on sliding, and Execute uses that to keep
				// closing in on the target.
				_slide = spear.IsMaxRush();
			}
		}
	}
    /// <summary>
    /// タスク終了.
    /// </summary>
    public override void FinishTask()
	{
		_chara._effect.ClearRush();

		// The RushHit pose is kept if a winning hit set it; otherwise the character returns to
		// walking.
		if( _chara.GetMotion() != CharaMotionType.RushHit )
		{
			_chara.SetMotion( CharaMotionType.Walk );
		}
		_chara._move._moveDistance = 0.0f;
		// Clearing the target matters because CheckEntry only assigns _targetChara when a
		// candidate is found.
		_targetChara = null;
		_forceRushMoveSpeed = -1.0f;
	}
	/// <summary>
	/// 実行.
	/// </summary>
	public override bool Execute()
	{
		float deltaTime = Time.deltaTime;

		// Only the first call in each task does anything; later calls return at the _bAttack
		// guard.
		ExecActionEvent();

		if( _attackAction != null )
		{
			// While the three-hit sequence has hits left, the rider chases a target more than 1
			// unit away. Players chase at 0.8× move speed and enemies at 1.0×, unless a positive
			// forced speed is set.
			if( _hitCount < 3 )
			{
				if( _targetChara != null )
				{
					// 必殺技追跡
					Vector3 target = _chara._transform.position - _targetChara._transform.position;
					if( 1.0f < target.sqrMagnitude )
					{
						float rateSpeed = _chara._type.IsPlayer() ? 0.8f : 1.0f;
						float speed = rateSpeed * _chara._param.moveSpeed;
						if( 0 < _forceRushMoveSpeed )
                        {
							speed = _forceRushMoveSpeed;
                        }
						_chara._move.MoveToSpeed( _targetChara._transform.position, false, speed );
					}
				}

				// 頭打ち
				_hitTimer -= deltaTime;
				// Each time _hitTimer drops below zero the next hit fires. The action resets the
				// timer to 0.375, so the hits land at about 0, 0.375 and 0.75 seconds.
				if( _hitTimer < 0.0f )
				{
					_attackAction();
				}
			}
		}
		else if( _slide && _targetChara != null && ( _chara._transform.position - _targetChara._transform.position ).sqrMagnitude > 1.2f * 1.2f )
		{
			// A sliding spear rush with no multi-hit keeps closing in at 1.5× move speed until it
			// is within 1.2 of the target.
			_chara._move.MoveToSpeed( _targetChara._transform.position, false, _chara._param.moveSpeed * 1.5f );
		}

		// 攻撃中
		if( _rushHit )
		{
			// Once _rushHit is set, the hold time runs down first and then the cool time. Only the
			// rush-ability branch sets a nonzero cool time.
			_animationTime -= deltaTime;
			if( _animationTime <= 0.0f )
			{
				_coolTime -= deltaTime;
				if( _coolTime <= 0.0f )
				{
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// アクションイベント実行.
	/// </summary>
	public override void ExecActionEvent()
	{
		if( _bAttack )
		{
			return;
		}

		_bAttack = true;

		if( _targetChara == null )
		{
			return;
		}

		// 必殺技
		if( _targetChara._ability.HasAbility( AbilitySkillType.BackStepAction ) )
		{
			abBackStep backAbility = _targetChara._ability.GetAbilityClass<abBackStep>( AbilitySkillType.BackStepAction );
			// A target with a usable back step dodges: the request is sent and no damage is dealt.
			// _rushHit stays true, so the task ends in this frame's Execute.
			if( backAbility != null && backAbility.CanBackStep() )
			{
				backAbility.RequestBackStep();
				return;
			}
		}

		// もしくは先行時
		Vector3 move = _chara._move._moveDirection;
		Vector3 diff = _targetChara._transform.position - _chara._transform.position;
		float cos = Vector3.Angle( move, diff );
		// A target 30 degrees or more off the move direction counts as a loss, and nothing further
		// happens.
		if( cos >= 30.0f )
		{
			// 負け
			return;
		}

		// Rush strength is attack down plus rush-ability down plus a bonus: 2 for players and
		// strong enemies, 1 for other enemies.
		int down = _chara.GetAttackDown() + _chara._ability.GetRushAttackDown();
		if( _chara._type.IsPlayer() )
        {
			down += 2;
		}
        else
        {
			down += _chara._param.isStrong ? 2 : 1;
		}

		bool isOpRush = false;
		// The target resists only if it is itself rushing and facing this rider within 30 degrees.
		// Otherwise opDown gets no bonus and this rider wins outright.
		if( _targetChara.IsRiderRush() )
		{
			Vector3 opMove = _targetChara._move._moveDirection;
			Vector3 opDiff = _chara._transform.position - _targetChara._transform.position;
			float opCos = Vector3.Angle( opMove, opDiff );
			isOpRush = opCos < 30.0f;
		}

		int opDown = _targetChara.GetAttackDown() + _targetChara._ability.GetRushAttackDown();
		if( isOpRush )
        {
			if( _targetChara._type.IsPlayer() )
			{
				opDown += 2;
			}
			else
			{
				opDown += _targetChara._param.isStrong ? 2 : 1;
			}
		}

		// Each score subtracts the other side's guard down. For example, down 5 against guard 1
		// gives 4, and opDown 4 against guard 2 gives 2, so this rider wins. Enemies also win when
		// the target is aimed at someone else. Equal scores draw only when no win rule applies,
		// and anything else is a silent loss.
		int myAttack = down - _targetChara.GetGuardDown();
		int opAttack = opDown - _chara.GetGuardDown();

		bool isWin = !isOpRush || ( myAttack > opAttack ) ||
			( _chara._type.IsEnemy() && _targetChara._enemyTarget != _chara );
		bool isDraw = isOpRush && ( myAttack == opAttack );
		if( isWin )
		{
			// 勝ち
			_rushHit = false;
			AttackWin( _targetChara, down, move );

			// After a win, the rider faces along its move direction.
			_chara._material.SetDirection( _chara._transform.position + _chara._move._moveDirection );
		}
		else if( isDraw )
		{
			// 引き分け
			AttackDraw( _chara, _targetChara, down );
			AttackDraw( _targetChara, _chara, opDown );
			// On a draw, both sides hit and are pushed back, then both are sent into an Action
			// reaction with the RushKnockback motion.
			_chara.ReqReaction( bhReaction.eReactionType.Action, CharaMotionType.RushKnockback );
			_targetChara.ReqReaction( bhReaction.eReactionType.Action, CharaMotionType.RushKnockback );
		}
	}

	/// <summary>
	/// 攻撃(引き分け).
	/// </summary>
	/// <param name="chara">攻撃者.</param>
	/// <param name="target">被害者.</param>
	/// <param name="downLevel">根性.</param>
	private void AttackDraw( CharaBehavior chara, CharaBehavior target, int downLevel )
    {
		// 攻撃力計算
		int atkVal = Mathf.FloorToInt( chara._param.atk * 1.0f );

		// ラッシュ攻撃変更アビリティ
		int attackFlag = chara.GetAttackFlag();
		int atkFix = 0;
		// Damage is base attack scaled by the RushEffect factor GetFloat(0), which also supplies a
		// fixed bonus and flags, then compounded by each RushUp ability with flooring at every
		// step. For example, atk 100 with factor 1.5 and two RushUp of 0.1 gives 150, then 165,
		// then 181.
		AbilityEffect rushEffect = chara._ability.GetAbility( AbilitySkillType.RushEffect );
		if( rushEffect != null )
		{
			// 攻撃力計算
			atkVal = Mathf.FloorToInt( atkVal * rushEffect._param.GetFloat( 0 ) );
			atkFix = rushEffect._param.GetInt( 0 );

			// フラグ設定
			attackFlag |= rushEffect._param.attack_flag;
		}

		// ラッシュ攻撃力増加アビリティ
		List<AbilityEffect> upAbilities = chara._ability.GetAbilityList( AbilitySkillType.RushUp );
		if( upAbilities != null )
		{
			foreach( var upAbility in upAbilities )
			{
				atkVal = Mathf.FloorToInt( atkVal * ( 1.0f + upAbility._param.GetFloat( 0 ) ) );
			}
		}

		// 攻撃
		chara.Attack( DamageType.Normal, target, atkVal, 0.0f, downLevel, attackFlag, atkFix );

		// 引き分けの場合は押し戻される
		chara._move.Knockback( 0.3f, -chara._move._moveDirection );
	}

    /// <summary>
    /// 攻撃(勝ち).
    /// </summary>
    /// <param name="target">被害者.</param>
    /// <param name="downLevel">根性.</param>
    /// <param name="moveDir">移動方向.</param>
    private void AttackWin( CharaBehavior target, int downLevel, Vector3 moveDir )
	{
		// 攻撃力計算
		int atkVal = _chara._param.atk;

		// ラッシュ攻撃変更アビリティ
		int attackFlag = _chara.GetAttackFlag();
		int atkFix = 0;
		AbilityEffect rushEffect = _chara._ability.GetAbility( AbilitySkillType.RushEffect );
		float pushPower = 0.0f;
		// pushPowerAdd is the RushEffect push bonus GetFloat(1), and every branch below starts its
		// push power from it.
		float pushPowerAdd = 0.0f;

		if( rushEffect != null )
		{
			// 攻撃力計算
			atkVal = Mathf.FloorToInt( atkVal * rushEffect._param.GetFloat( 0 ) );
			atkFix = rushEffect._param.GetInt( 0 );

			// フラグ設定
			attackFlag |= rushEffect._param.attack_flag;

			// 押し出し
			pushPowerAdd = rushEffect._param.GetFloat( 1 );
		}

		// ラッシュ攻撃力増加アビリティ
		List<AbilityEffect> upAbilities = _chara._ability.GetAbilityList( AbilitySkillType.RushUp );
		if( upAbilities != null )
		{
			foreach( var upAbility in upAbilities )
			{
				atkVal = Mathf.FloorToInt( atkVal * ( 1.0f + upAbility._param.GetFloat( 0 ) ) );
			}
		}

		// 槍スキル（必殺技ラッシュ攻撃）
		AbilityEffect abSpear = _chara._ability.GetAbility( AbilitySkillType.RushSpear );

		// 必殺技ラッシュ攻撃
		AbilityEffect abRush = _chara._ability.GetAbility( AbilitySkillType.Rush );

		// 槍スキル（必殺技ラッシュ攻撃）
		if( abSpear != null )
        {
			// For a spear rush, the abRiderSpear attack rate and push power stack on top, the
			// RushHit clip length becomes the hold time, and the hit counts as Skill damage.
			pushPower = pushPowerAdd;

			_chara.SetMotion( CharaMotionType.RushHit );
			_animationTime = _chara._motion.GetAnimeLength();

			// エフェクト削除
			_chara._effect.ClearRush( false );

			// スキル
			var spearSkill = abSpear._ability as abRiderSpear;
			if( spearSkill != null )
			{
				// 攻撃力変化
				atkVal = Mathf.FloorToInt( atkVal * spearSkill.GetAttackRate() );

				// 突き飛ばし
				pushPower += spearSkill.GetPushPower();
					
				// 必殺技エフェクト
				if( spearSkill.Motion != null )
				{
					_chara._effect.StartEffect( spearSkill.Motion.logic_effect[2] );
				}
			}

			// 攻撃
			_chara.Attack( DamageType.Skill, target, atkVal, pushPower, downLevel, attackFlag, atkFix );
			_chara.PlayAttackVoice();
			_rushHit = true;
		}
		// 必殺技ラッシュ攻撃
		else if( abRush != null )
        {
			pushPower = pushPowerAdd;

			_chara.SetMotion( CharaMotionType.RushHit, 1.0f, 0.0f );

			float speed = 1.0f;
			// A nonzero motion_time[0] stretches the clip to fit. For example, length 1.2 with
			// motion_time 0.6 plays at speed 2 and holds for 0.6 seconds; zero keeps speed 1 and
			// the clip length.
			if( abRush._param.motion_time[0] != 0.0f )
            {
				float motionTime = abRush._param.motion_time[0];

				// 速度調節
				speed = _chara._motion.GetAnimeLength() / motionTime;

				// 硬直
				_animationTime = motionTime;
			}
            else
            {
				_animationTime = _chara._motion.GetAnimeLength();
			}
			_chara._motion.SetAnimeSpeed( speed );

			// クールタイム
			_coolTime = abRush._param.cool_time;

			// エフェクト削除
			_chara._effect.ClearRush( false );

			// 攻撃力変化
			atkVal = Mathf.FloorToInt( atkVal * abRush._param.GetFloat( 0 ) );
			atkFix += abRush._param.GetInt( 0 );

			// 突き飛ばし
			pushPower += abRush._param.push_power;

			// 攻撃
			_chara.Attack( DamageType.Skill, target, atkVal, pushPower, downLevel, attackFlag, atkFix );
			_chara.PlayAttackVoice();
			_rushHit = true;
		}
		// 雑魚
		else if( !_chara._param.isStrong )
		{
			// Non-strong characters land one normal hit and are knocked back 0.3 against their
			// move direction.
			pushPower = pushPowerAdd;
			_chara.SetMotion( CharaMotionType.RushHit, 1.0f, 0.0f );
			_animationTime = _chara._motion.GetAnimeLength();

			// エフェクト削除
			_chara._effect.ClearRush( false );

			// 攻撃
			_chara.Attack( DamageType.Normal, target, atkVal, pushPower, downLevel, attackFlag, atkFix );

			// 押し返される
			_chara._move.Knockback( 0.3f, -_chara._move._moveDirection );

			_rushHit = true;
		}
		// ヘビーナイトor隣モンスター
		else if( _chara.IsHeavyKnight() )
		{
			pushPower = pushPowerAdd;
			// Heavy knights hit once at double attack with a 0.55 second hold. LastHitAbility may
			// raise the down level and fire a projectile before the hit.
			_chara.SetMotion( CharaMotionType.RushHit, 1.0f, 0.55f );
			_animationTime = 0.55f;

			// エフェクト削除
			_chara._effect.ClearRush( false );

			// 攻撃力2倍
			atkVal = Mathf.FloorToInt( atkVal * 2.0f );

			// ラストアタックアビリティ
			downLevel = LastHitAbility( downLevel, attackFlag, target, moveDir, rushEffect, upAbilities );

			// 攻撃
			int damage = _chara.Attack( DamageType.Normal, target, atkVal, pushPower, downLevel, attackFlag, atkFix );

			// 押し返される
			_chara._move.Knockback( 0.3f, -_chara._move._moveDirection );

			// The chain and attack voice follow only when the hit dealt damage.
			if( damage > 0 )
			{
				_chara.Chain( target, ChainMessage.HitType.Normal );
				_chara.PlayAttackVoice();
			}

			_rushHit = true;
		}
		// 騎士
		else
		{
			// All remaining strong riders use the three-hit sequence. The closure captures atkVal,
			// pushPower and downLevel, so each replay from Execute reads their current values.
			// Hits 1 and 2 use downLevel - 1 and set the 0.375 second wait. Hit 3 uses the full
			// level, plays RushHit, sets _rushHit, and applies knockback and LastHitAbility.
			_attackAction = () =>
			{
				_hitCount++;

				DamageType type = DamageType.Normal;

				// 頭打ち
				int down = 0;
				if( _hitCount == 1 )
				{
					pushPower = pushPowerAdd;
					_hitTimer = 0.375f;
					down = downLevel - 1;
					// The first hit resets guardDownBonus and speeds the clip up to 1.7.
					_chara._param.guardDownBonus = 0;

					// 3hit打ち毎に速度上げ
					_chara._motion.SetAnimeSpeed( 1.7f );
				}
				else if( _hitCount == 2 )
				{
					pushPower = pushPowerAdd;
					_hitTimer = 0.375f;
					down = downLevel - 1;
				}
				else if( _hitCount == 3 )
				{
					pushPower = pushPowerAdd;
					_chara.SetMotion( CharaMotionType.RushHit, 1.0f, 0.0f );
					_animationTime = _chara._motion.GetAnimeLength();

					// エフェクト削除
					_chara._effect.ClearRush( false );

					_rushHit = true;

					atkVal = Mathf.FloorToInt( atkVal * 1.0f );

					// 通常はここ
					down = downLevel;

					// 押し返される
					_chara._move.Knockback( 0.3f, -_chara._move._moveDirection );

					// ラストアタックアビリティ
					down = LastHitAbility( down, attackFlag, target, moveDir, rushEffect, upAbilities );
				}

				// 攻撃
				int damage = _chara.Attack( type, target, atkVal, pushPower, down, attackFlag, atkFix );

				// As with the heavy knight, only a final hit that deals damage chains and plays
				// the voice.
				if( _hitCount == 3 && damage > 0 )
				{
					_chara.Chain( target, ChainMessage.HitType.Normal );
					_chara.PlayAttackVoice();
				}
			};
			// The first hit lands immediately, and Execute fires the other two.
			_attackAction();
		}
    }

	/// <summary>
	/// ラストアタック型アビリティ.
	/// </summary>
	/// <param name="down">根性.</param>
	/// <param name="attackFlag">攻撃フラグ.</param>
	/// <param name="target">ターゲット.</param>
	/// <param name="moveDir">移動方向.</param>
	/// <param name="ability">アビリティ効果.</param>
	/// <param name="upAbilities">攻撃アップ効果.</param>
	private int LastHitAbility( int down, int attackFlag, CharaBehavior target, Vector3 moveDir, AbilityEffect ability, List<AbilityEffect> upAbilities )
	{
		// Without a RushEffect ability the down level passes through unchanged.
		if( ability == null )
        {
			return down;
        }

		// 根性
		down += ability._param.GetInt( 1 );

		// 突進
		float projectileAtkRate = ability._param.GetFloat( 5 );
		// A positive GetFloat(5) fires a projectile along the rush direction. Its attack is base
		// atk times that rate, compounded by RushUp but not by the RushEffect factor.
		if( projectileAtkRate > 0.0f )
		{
			// 攻撃力計算
			int atkVal = Mathf.FloorToInt( _chara._param.atk * projectileAtkRate );
			int atkFix = 0;
			float pushPower = ability._param.GetFloat( 6 );

			if( upAbilities != null )
			{
				foreach( var upAbility in upAbilities )
				{
					atkVal = Mathf.FloorToInt( atkVal * ( 1.0f + upAbility._param.GetFloat( 0 ) ) );
				}
			}

			// モーション
			SkillMotionList motion = DataManager.motionlist.GetSkill( ability._param.motion, JobType.Rider, WeaponType.None );

			// 生成
			GameObject bullet =
				Bullet.CreateBullet(
					new Bullet.CreateParam
					{
						parent = _chara,
						radius = ability._param.GetFloat( 3 ),
						velocity = moveDir.normalized * ability._param.GetFloat( 4 ),
						attack = atkVal,
						fixAttack = atkFix,
						attackflag = Constants.AddAttackFlag( attackFlag, AttackFlag.RejectBreak ),
						pushPower = pushPower,
						attackDown = ability._param.GetInt( 2 ),
						effectName = motion != null ? motion.bullet_effect : string.Empty,
						dmgtype = DamageType.Skill,
						weaponType = _chara._param.weaponType,
						limitDistance = ability._param.GetFloat( 7 ),
						isMultiHit = true,
						effectDirChara = ability._param.GetInt( 3 ) == 1
					} );

			if( bullet != null )
			{
				var bulletBhv = bullet.GetComponent<Bullet>();
				if( bulletBhv != null )
				{
					// The target that was hit directly is passed to IgnoreHit on the spawned
					// Bullet.
					bulletBhv.IgnoreHit( target );
				}
			}
		}
		// The returned level includes GetInt(1), and the caller uses it for its own hit.
		return down;
	}
}
