/*
 * Runs a leap attack as a task. CheckEntry checks remaining uses, motion, nearby enemies and a
 * target found by GetAttackTarget, and fixes the start and landing points. StartTask faces the
 * target and adds a guard flag. ExecActionEvent arms the leap; after that Execute lerps the
 * character to the landing point, strikes on landing, calls ResetFlag, and ends after the cool
 * time. RequestMove records whether the last move request was manual, which lets a player's tapped
 * target skip the motion check; FinishTask spends one use.
 */
using UnityEngine;
using System.Collections.Generic;

//====================================================================================
// ジャンプアタック
//
//------ドキュメントより抜粋------
//第４引数＜ボス以外 プレイヤー＞に向かって攻撃step。
//攻撃時に第２引数＜なし 枠内＞の第３引数＜アイテム どろん＞
//攻撃時第１引数＜1 2＞ヒットで効果時間リセット
//(プレイヤーが射程をつまむとつまんだ敵へ攻撃　攻撃時距離＜第５引数＞以上、距離差が＜第６引数＞秒前に射程に入った敵優先)
//プレイヤーが射程をつまむと、つまんだ敵へ攻撃の追記　攻撃時距離が第５引数以下であってもつまんだ敵を対象とし
//その敵が遠かったら補正をかけた値で移動してくる (初回発動間隔を超えるまでの秒が第６引数でつまんだ方を優先しなくなる)
//====================================================================================
public class abJumpAttack : abActionBase
{
	CharaBehavior _target;              //攻撃対象
	Vector3 _targetPos;                 //終点座標
	float _timeCounter;                 //時間カウンタ
	Vector3 _startPos;                  //開始座標
	bool _attackReq;                    //アクション中フラグ
	/// <summary>
	/// Uses left; a parameter of 0 is stored as -1, which keeps counting down and never reaches the
	/// 0 that blocks entry.
	/// </summary>
	int _count;						//カウント
	bool _isManual;			//プレイヤーがタップしたかのフラグ


	//------------------------------------------------------------------------------
	// コンストラクタ
	//------------------------------------------------------------------------------
	public abJumpAttack( CharaBehavior chr, AbilityEffect ability )
		: base( chr, ability )
	{
		_count = this.Param.GetInt( 1 );
		if( _count == 0 )
		{
			_count = -1;
		}
	}


	//------------------------------------------------------------------------------
	// [CheckEntry]
	//------------------------------------------------------------------------------
	public override bool CheckEntry()
	{
		if( _count == 0 )
		{
			return false;
		}
		
		if(_chara._duringAttack)
		{
			return false;
		}
		
		// Manual mode needs a player, a current enemy target, and a non-auto move request since
		// the last StartTask.
		bool isManualAttack = _chara._type.IsPlayer() && _chara._enemyTarget != null && _isManual;
		
		if( !isManualAttack )
		{
			// 歩いている または 立っている 時のみ発動する（タップで狙われている時は待機状態以外でも動く）
			CharaMotionType motionType = _chara.GetMotion();
			if (!motionType.IsWalk() && !motionType.IsWait())
			{
				return false;
			}
		}
		
		// 第２引数は射程に敵がいない時に発動する
		if( _chara._type.IsEnemy() )
		{
			// For enemies Param float 2 is a keep-away range: any opposite character inside it
			// blocks the leap.
			float attackRange = this.Param.GetFloat( 2 );
			List<BattleUtil.Pair<CharaBehavior, float>> charas = CharacterManager.Instance.FindNear(_chara, _chara._type.GetOpposition(), attackRange);
			
			//ヒットしたらダメ
			if( charas.Count > 0 )
			{
				return false;
			}
		}
		
		//攻撃対象のキャラを見つける
		CharaBehavior target = GetAttackTarget( isManualAttack );
		if (target != null)
		{
			_target = target;
			
			_startPos = _chara._transform.position;
			// 攻撃するポイントは、接触点手前で留まるイメージにする
					Vector3 targetPos = _target._transform.position;
					Vector3 targetDir = (targetPos - _startPos).normalized;
					// The landing point stops short along the approach line by 80% of the attack
					// radius; a start at (0,0,0), a target at (10,0,0) and radius 2 give a landing
					// at (8.4,0,0).
					_targetPos = targetPos - targetDir * (_chara._param.attackRadius * 0.8f);
			
			_chara.SetAttackTarget(_target);
			
			return true;
		}
		
		return false;
	}


	//------------------------------------------------------------------------------
	// [StartTask]
	//------------------------------------------------------------------------------
	public override void StartTask()
	{
		base.StartTask();
		
		_timeCounter = 0.0f;
		_attackReq = false;
		
		SetMotion( 0, 0 );

		if (_target != null)
		{
			//攻撃対象方向に回転
			Vector3 targetPos = _target._transform.position;
			_chara._material.InitDirection(targetPos);
		}
		
		//第３パラメータを見て、スーパーアーマーか無敵を付与する
		if (this.Param.GetInt(2) > 0)
		{
			// A positive Param.GetInt(2) gives super armor, otherwise Invisible; the landing step
			// calls ResetFlag afterwards.
			_chara.AddGuardFlag(GuardFlag.SuperArmor);
		}
		else
		{
			_chara.AddGuardFlag(GuardFlag.Invisible);
		}

		// Manual mode is used up here, so the next use needs a new non-auto request.
		_isManual = false;
		_chara._move.Reset();
		_chara._duringAttack = true;
		_chara._attackWaitHit = true;
	}


	//------------------------------------------------------------------------------
	// [FinishTask]
	//------------------------------------------------------------------------------
	public override void FinishTask()
	{
		base.FinishTask();

		_count--;
		_chara._nextAttackTime = 0.0f;
	}
	
	
	//------------------------------------------------------------------------------
	// [ExecActionEvent]
	//------------------------------------------------------------------------------
	public override void ExecActionEvent()
	{
		// Execute does nothing until this event sets the flag, so leap timing starts at the action
		// event, not at StartTask.
		_attackReq = true;
		Transform effect = BattleEffectManager.Instance.StartEffect(
			GetLogicEffect(0), null, true, true, true );
		//キャラの位置から
		effect.position = _chara._transform.position;
	}


	//------------------------------------------------------------------------------
	// [Execute]
	//------------------------------------------------------------------------------
	public override bool Execute()
	{
		if (base.Execute())
		{
			return true;
		}
		
		
		if( !_attackReq )
		{
			return false;
		}

		//前回の経過時間(動作開始の初回は0)
		float prevTime = _timeCounter;
		// Landing fires on the one frame where _timeCounter·2.3 crosses _animationTime, at
		// _animationTime/2.3, while movement uses 2.5 and ends at _animationTime/2.5; with
		// _animationTime 1.15 the move ends at 0.46 s and the hit comes at 0.5 s.
		_timeCounter += Time.deltaTime;
		
		//着地タイミングの係数
		float num_a = 2.3f;
		//移動時間の係数
		float num_b = 2.5f;
		
		//着地タイミングで効果
		if( prevTime * num_a < _animationTime && _timeCounter * num_a >= _animationTime )
		{
			if (_target != null && _target.IsTargetable()) {
				_chara.Attack( 
					DamageType.Action, _target,
					GetAttack(), 
					GetPushPower(), 
					GetAttackDown(),
					GetAttackFlag(), 
					GetFixAttack()
					);
			}
			if( this.Param.Range != null )
			{
				//射程内に敵がいるなら攻撃
				List<CharaBehavior> list = CharacterManager.Instance.GetCharas( _chara._type.GetOpposition() );
				foreach( CharaBehavior entry in list )
				{
					// The main target is skipped here because it was already hit above.
					if( entry != _target )
					{
						if( _chara._range.IsRangeIn( this.Param.Range, entry ) )
						{
							_chara.Attack( 
								DamageType.Action, entry, 
								GetAttack(),
								GetPushPower(),
								GetAttackDown(),
								GetAttackFlag(),
								GetFixAttack()
							);
						}
					}
				}
				Transform Effect1 = BattleEffectManager.Instance.StartEffect(
					GetLogicEffect(2),null,true,true,true);
				Effect1.position = _chara._transform.position;
			}
			//無敵等解除
			Transform effect = BattleEffectManager.Instance.StartEffect(
				GetLogicEffect(1), null, true, true, true );
			effect.position = _chara._transform.position;
			_chara.ResetFlag();
			// Landing also clears the waiting-for-hit flag that StartTask set.
			_chara._attackWaitHit = false;
		}
		
		if (_timeCounter < _animationTime)
		{
			//移動
			if( _timeCounter * num_b <= _animationTime )
			{
				// The lerp factor runs from 0 to 1 over the first _animationTime/2.5 seconds,
				// after which the character stays at the landing point.
				Vector3 pos = Vector3.Lerp(_startPos, _targetPos, _timeCounter * num_b / _animationTime);
				_chara._move.MoveTo(pos, true);
			}
		}
		else
		{
			//クールタイム
			if (_coolTime > 0)
			{
				_coolTime -= Time.deltaTime;
			}
			else
			{
				// The task ends only after both the animation time and the cool time have passed.
				return true;
			}
		}
		
		return false;
	}


	//------------------------------------------------------------------------------
	// [GetAttackTarget]
	// 攻撃対象取得
	// isManualTouch:プレイヤーがタップしたかどうか
	//------------------------------------------------------------------------------
	CharaBehavior GetAttackTarget( bool isManualTouch )
	{
		CharaBehavior retTarget = null;
		float distLim = this.Param.GetFloat( 1 );	//ジャンプ距離制限
		float tapTiming = this.Param.GetFloat( 2 );	//タップしていない時の最低距離
		
		//敵リスト取得
		List<BattleUtil.Pair<CharaBehavior,float>> list = 
				CharacterManager.Instance.GetSortCharas( _chara, CharaTypeExt.GetOpposition(_chara._type) );		

		//近い順にジャンプ出来る敵を探す
		foreach( BattleUtil.Pair<CharaBehavior,float> entry in list )
		{
			// While a targetable provoker exists, every other candidate is skipped.
			if( _chara._provokeTarget != null && _chara._provokeTarget.IsTargetable() && _chara._provokeTarget != entry.Chara )
			{
				//挑発されている場合は対象にしない
				continue;
			}
			
			//プレイヤー限定
			if( _chara._type.IsPlayer() )
			{
				if( entry.Chara != _chara._enemyTarget )
				{
					//タップした敵でないので対象にしない
					continue;
				}
				// Without a manual tap, a player ignores its tapped enemy when it is closer than
				// Param float 2.
				if( !isManualTouch && entry.Length < tapTiming )
				{
					continue;
				}
			}

			//対象の距離制限をかける
			if( entry.Chara.IsTargetable() && entry.Length < distLim )
			{
				if( _chara.IsAttackTarget( entry.Chara ) )
				{
					return entry.Chara;
				}
				
				// Entries come nearest first, so a character that is already the attack target is
				// returned at once. Otherwise the first, nearest valid entry is kept.
				if( retTarget == null )
				{
					retTarget = entry.Chara;
				}
			}
		}
	
		return retTarget;
	}
	
	//------------------------------------------------------------------------------
	// [RequestMove]
	//------------------------------------------------------------------------------
	public override void RequestMove(bool isEnemyTarget, bool isAuto)
	{
		_isManual = !isAuto;
		
		// Cancel is allowed only after the cancel time is used up and the leap has run its full
		// animation time.
		if (_cancelTime <= 0.0f && _timeCounter >= _animationTime)
		{
			_isCanceled = true;
		}
	}
}
