/*
 * Runs a dash skill as a task: CheckEntry picks a target and checks cooldown and motion, StartTask
 * faces the target and resets per-use state, and Execute then runs each frame until it returns
 * true. Each step waits a grace period. It then slides the character along x and hits each
 * opposite-side character in reach once per step. At the end of each step it turns around and
 * repeats until the step counter runs out. The first moving frame also stores the next usable
 * battle time in _coolTime through AttackHit, and CheckEntry compares against that value.
 */
using UnityEngine;
using System.Collections.Generic;

//====================================================================================
// ダッシュアタック
//
//------ドキュメントより抜粋------
//（スキルを発動した方向）＜第１引数＞ｍ移動しながら半径＜第３引数＞ｍ以内の対象に攻撃を行う
//効果時間中＜第２引数＞秒ごとに移動後振り返り攻撃、以降は反対方向へ移動して攻撃。
//====================================================================================
public class abDashAttack : abActionBase
{
	//索敵時の奥行き半径に掛ける割合
	private const float SearchRadiusRate = 0.8f;

	CharaBehavior _target;                   //攻撃対象
	/// <summary>
	/// Number of turnarounds left; loaded from Param.GetInt(1) on the first moving frame and
	/// post-decremented at each step end, so a value of 2 gives three dashes.
	/// </summary>
	int _numCounter;                         //ダッシュ数値カウンタ
	float _timeCounter;                      //時間カウンタ
	/// <summary>
	/// Computed once in StartTask and copied into _coolTime by AttackHit on the first moving frame.
	/// </summary>
	float _tempTime; //発動中に戦闘時間が一時停止するのでここで戦闘時間を保存
	bool _bAttack;                           //攻撃フラグ
	bool _isInitDashAttack;                  // 初期設定が済んだかフラグ
	/// <summary>
	/// Distance still to cover in the current step; each frame moves a fraction of it, so it
	/// shrinks geometrically, and it is reset to the full step range on each turnaround.
	/// </summary>
	float _dashDistance;                     //距離
	/// <summary>
	/// Indices of characters already hit in the current step; cleared in StartTask and on each
	/// turnaround, so a target takes at most one hit per step.
	/// </summary>
	List<int> _attackEnemies = new List<int>();     //攻撃した敵を格納していくリスト


	//------------------------------------------------------------------------------
	// コンストラクタ
	//------------------------------------------------------------------------------
	public abDashAttack(CharaBehavior chr, AbilityEffect ability)
		: base(chr, ability)
	{
	}


	//------------------------------------------------------------------------------
	// [CheckEntry]
	//------------------------------------------------------------------------------
	public override bool CheckEntry()
	{
		if(_chara._duringAttack)
		{
			return false;
		}

		// Battle time must be past the value AttackHit stored last use; until then the skill
		// cannot start again.
		if(BattleManager.Instance.GetBattleTime() <= _coolTime)
		{
			return false;
		}

		// 歩いている または 立っている 時のみ発動する
		CharaMotionType motionType = _chara.GetMotion();
		if (!motionType.IsWalk() && !motionType.IsWait())
		{
			return false;
		}

		//攻撃対象のキャラを見つける
		CharaBehavior target = GetAttackTarget();
		// The target is kept because StartTask turns toward it, so StartTask relies on a
		// successful CheckEntry before it.
		if( target != null )
		{
			_target = target;
			_chara.SetAttackTarget( _target );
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

		_isInitDashAttack = false;

		//攻撃した敵を格納していくリストをクリア
		_attackEnemies.Clear();

		//時間カウンタ初期
		_timeCounter = 0.0f;

		//攻撃フラグOFF
		_bAttack = false;

		//カウンタリセット
		_numCounter = 0;

		//攻撃対象方向に回転
		_chara._material.InitDirection(_target._transform.position);

		//移動モーションに切り替え
		SetMotion(0, 0);

		// Start battle time plus _animationTime plus GetCoolTime(); saved here but applied only
		// later by AttackHit.
		_tempTime = BattleManager.Instance.GetBattleTime() + this._animationTime + GetCoolTime();

		// Makes the _duringAttack checks in CheckEntry calls fail while the dash runs.
		_chara._duringAttack = true;
	}


	//------------------------------------------------------------------------------
	// [FinishTask]
	//------------------------------------------------------------------------------
	public override void FinishTask()
	{
		base.FinishTask();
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

		//前回の経過時間
		float prevTime = _timeCounter;
		_timeCounter += Time.deltaTime;

		//1ステップの総距離
		float dashRange = Param.GetFloat( 1 );

		//1回の行動のステップ数
		float stepNum = Param.GetFloat( 3 );
		//1step時間
		float dashTime = dashRange;
		// Worked example: range 6, step count 3, grace 0.5 and slow rate 1 give dashTime 2,
		// timeStart 0.5 and timeCycle 2.5 seconds; a step count of 0 leaves dashTime equal to the
		// range.
		if( stepNum != 0 )
		{
			dashTime /= stepNum;
		}

		// The slow rate stretches both the grace period and the dash time.
		float spd = _chara._status.GetAttackSlowRate();

		//猶予時間
		float timeStart = Param.GetFloat(2) * spd;
		//1stepのトータル時間
		float timeCycle = timeStart + dashTime * spd;

		//猶予時間
		if (_timeCounter < timeStart)
		{
			return false;
		}

		//猶予時間を超えたらDashAttack開始
		if (_timeCounter >= timeStart)
		{
			_chara._attackWaitHit = true;

			// Enemies hit with their own attack radius and others with 1.3; once the first dashing
			// frame is past (prevTime already beyond timeStart), the skill range radius takes over
			// if a range is set.
			float radius = CharaTypeExt.IsEnemy(_chara._type) ? _chara._param.attackRadius : 1.3f;

			if( this.Param.Range != null )
			{
				if( prevTime > timeStart )
				{
					radius = this.Param.Range.radius;
				}
			}

			//射程取得
			List<BattleUtil.Pair<CharaBehavior, float>> Charas = CharacterManager.Instance.FindNear(_chara, _chara._type.GetOpposition(), radius );
			if( Charas.Count > 0 )
			{
				int attack = GetAttack();
				float pushPower = GetPushPower();
				int attackFlag = GetAttackFlag();
				int attackDown = GetAttackDown();
				foreach( BattleUtil.Pair<CharaBehavior, float> entry in Charas )
				{
					if( _attackEnemies.IndexOf( entry.Chara._index ) < 0 )			//攻撃していない敵なら
					{
						_chara.Attack( DamageType.Skill, entry.Chara, attack, pushPower, attackDown, attackFlag, GetFixAttack() );
						_attackEnemies.Add( entry.Chara._index );
					}
				}
			}

		}

		//ステップ数分距離移動したら終わり
		if (_timeCounter >= timeCycle)
		{
			// Post-decrement: the test uses the old count, so the dash that starts with the
			// counter at 0 is the last one.
			if (_numCounter-- <= 0)
			{
				//最終ステップのダッシュアタック後停止
				return true;
			}
			else
			{
				//振り返り判定
				_timeCounter = 0.0f;
				// Clearing the hit list lets the same characters be hit again on the way back.
				_attackEnemies.Clear();
				// Resetting time and distance gives the next step its own grace period before
				// moving, along the flipped direction.
				_dashDistance = dashRange;
				//方向転換
				_chara._material.InitDirection((_chara._material.IsPlayerDirection() ? CharaType.Enemy : CharaType.Player), true);
				//移動モーションに切り替え
				SetMotion(0, 0);
				return false;
			}
		}

		//移動
		if( _isInitDashAttack == false )
		{
			// Runs once per task, on the first frame that gets here, because StartTask clears the
			// flag.
			_dashDistance = dashRange;
			_isInitDashAttack = true;
			_numCounter = Param.GetInt(1);
		}

		if (_timeCounter >= timeStart)
		{
			Transform tra = _chara._transform;
			float moveTime = timeCycle - timeStart;
			// Each frame moves 2·dt/moveTime of the remaining distance; with moveTime 2 that is dt
			// of it, so over one step the character covers about 86% of the range (1 − e^-2), not
			// all of it.
			float delta = 2.0f * Time.deltaTime;
			if( moveTime != 0 )
			{
				delta /= moveTime;
			}
			float move = _dashDistance * delta;
			_dashDistance -= move;
			// Facing the player side moves toward negative x, otherwise toward positive x.
			Vector3 moveVec = new Vector3(_chara._material.IsPlayerDirection() ? -1.0f : 1.0f, 0.0f, 0.0f) * move;
			Vector3 ptDsetination = tra.position + moveVec;
			_chara._move.MoveTo(ptDsetination, true);
		}
		// Only the first call in each task has any effect; see AttackHit.
		AttackHit();
		return false;
	}

	//------------------------------------------------------------------------------
	// [GetAttackTarget]
	// 攻撃対象取得
	//------------------------------------------------------------------------------
	CharaBehavior GetAttackTarget()
	{
		CharaBehavior retTarget = null;

		//敵リスト取得
		List<CharaBehavior> list = CharacterManager.Instance.GetCharas( _chara._type.GetOpposition() );		

		//ダッシュのボディサイズ取得
		float bodyRadius = _chara._type.IsPlayer() ? 1.3f : _chara._param.attackRadius;
		float radius = Param.Range.radius * SearchRadiusRate;
		
		//対象と左右が距離3rd以下で奥行きが半径(2nd or 3rd)以下の敵を探す
		foreach( CharaBehavior chara in list )
		{
			if ( chara.IsTargetable() )
			{
				bool ok = false;
				if( _chara._range.IsCircleIn( chara, bodyRadius ) )
				{
					ok = true;
				}
				else
				{
					// The box test applies to every candidate when this character is an enemy, but
					// otherwise only to _chara._enemyTarget.
					bool isCheck = _chara._type.IsEnemy() || chara == _chara._enemyTarget;
					if( isCheck )
					{
						Vector3 posSub = chara._transform.position - _chara._transform.position;
						float dx = posSub.x;
						float dz = posSub.z;
						// Both gaps are measured from the candidate's body edge: the x gap against
						// Param float 1 and the z gap against 80% of the range radius.
						if(	Mathf.Abs( dx ) - chara._param.bodyRadius < this.Param.GetFloat( 1 )	//3rd　左右間距離
						&&	Mathf.Abs( dz ) - chara._param.bodyRadius < radius					//奥行き間距離
							)
						{
							ok = true;
						}
					}
				}
				
				if( ok )
				{
					// A candidate that is already the attack target is returned at once; otherwise
					// retTarget is overwritten, so the last qualifying character in list order is
					// returned.
					if( _chara.IsAttackTarget( chara ) )
					{
						return chara;
					}
					
					retTarget = chara;
				}
			}
		}
	
		return retTarget;
	}
	
	
	//------------------------------------------------------------------------------
	// [AttackHit]
	// 一回限りの攻撃処理
	//------------------------------------------------------------------------------
	void AttackHit()
	{
		// StartTask clears _bAttack, so the cool time is stored once per use.
		if( _bAttack )
		{
			return;
		}

		_bAttack = true;
		//戦闘時間一時停止していた分を足して補正しないとクールタイム短くなっちゃう
		_coolTime = _tempTime;
		return;
	}

	//------------------------------------------------------------------------------
	// [RequestMove]
	//------------------------------------------------------------------------------
	public override void RequestMove(bool isEnemyTarget, bool isAuto)
	{
		// A move request cancels the dash only after the cancel time has run out and the step
		// timer has reached the animation time.
		if (_cancelTime <= 0.0f && _timeCounter >= _animationTime)
		{
			_isCanceled = true;
		}
	}
}
