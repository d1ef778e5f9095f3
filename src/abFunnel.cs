/*
 * Drives a floating effect that circles its owner and darts at opposite-side characters. A
 * three-state machine runs the flight. Wait eases toward an orbit point and searches for a target
 * once the shared _timer has run down. Attack flies at the chosen target and strikes after 0.2
 * seconds, and Return eases back for 0.5 seconds before going to Wait again. Update advances the
 * orbit angle, steps the state machine, moves the effect to _position and then counts _timer down;
 * Finish destroys the effect.
 */
using UnityEngine;
using System.Collections.Generic;
//====================================================================================
// 弾跳ね返し(ファンネル)
//
//------ドキュメントより抜粋------
//召喚者中心に敵の弾速低下手動で敵に攻撃、複数召喚で攻撃時間が重複して増加する、
//第１引数攻撃間隔、第２引数索敵間隔、第３引数攻撃時間
//======================================================================
public class abFunnel : abBase
{
	public enum State
	{
		Wait,					// 待機
		Attack,					// 攻撃
		Return,					// 帰還
	}
	
	StateMachine<State> _stateMachine;
	Transform _effect;
	CharaBehavior _target;
	/// <summary>
	/// Seconds until the next search; Wait adds the attack interval to it and Update subtracts
	/// frame time.
	/// </summary>
	float _timer;
	/// <summary>
	/// Orbit angle fed to GetOffset, advanced only by frame time.
	/// </summary>
	float _rotateTimer;
	
	Vector3 DefaultPos = Vector3.zero;
	Vector3 _position;
	
	//------------------------------------------------------------------------------
	// コンストラクタ
	//------------------------------------------------------------------------------
	public abFunnel( CharaBehavior chr, AbilityEffect ability )
		: base( chr, ability )
	{
		_stateMachine = new StateMachine<State>(State.Wait, ToString());
		
		SetupState();
		
		_effect = BattleEffectManager.Instance.StartEffect(
			Motion.bullet_effect, null, true, false, true );
		
		_position = DefaultPos + _chara._transform.position;
		_effect.position = _position; 
	}

	public override void Finish()
	{
		if( _effect != null )
		{
			Object.Destroy(_effect.gameObject);
			_effect = null;
		}
	}

	void SetupState()
	{
		_stateMachine.Add(State.Wait, null, () => {
			Vector3 offset = this.GetOffset();
			Vector3 to = _chara._transform.position + offset;
			// Closes 10% of the gap each frame, so the effect trails the moving orbit point
			// smoothly.
			_position = _position + (to - _position) * 0.1f;
			
			if( _timer > 0.0f )
			{
				return;
			}
			
			//射程取得
			float rangeRadius = this.Param.GetFloat( 2 );
			CharaType type = CharaTypeExt.GetOpposition(_chara._type);
			List<BattleUtil.Pair<CharaBehavior, float>> Charas = CharacterManager.Instance.FindNear(_chara, type, rangeRadius);
			//射程距離＜第２引数＞、時間＜第３引数＞索敵
			if ( Charas.Count > 0 )
			{
				// The first entry FindNear returns becomes the target.
				_target = Charas[0].Chara;
				// Adding keeps any overshoot: if Param.GetInt(1) is not 1, a timer that drifted to
				// -3 with an interval of 2 ends at -1, so the next Wait search fires right after
				// Return.
				_timer += this.Param.GetFloat( 1 );
				_stateMachine.SetNextState( State.Attack );
			}
		}, null);
		_stateMachine.Add(State.Attack, null, () => {
			// A target that is gone or untargetable mid-flight sends the effect home without
			// attacking.
			if ( _target == null || !_target.IsTargetable())
			{
				_stateMachine.SetNextState( State.Return );
				return;
			}

			//移動
			Vector3 delta = _target._transform.position - _position;
			_position = _position + delta * 0.2f;
			
			
			// State time counts from entering Attack, so the hit lands 0.2 seconds after launch,
			// and only once because Return follows at once.
			if( _stateMachine.Time > 0.2f )
			{
				//攻撃
				_chara.Attack(
						DamageType.Skill, _target, 
						GetAttack(),
						GetPushPower(),
						GetAttackDown(),
						GetAttackFlag(),
						GetFixAttack()
						);
				_target = null;
				_stateMachine.SetNextState( State.Return );
			}
		}, null);
		_stateMachine.Add(State.Return, null, () => {
			Vector3 offset = this.GetOffset();
			Vector3 to = _chara._transform.position + offset;
			Vector3 delta = to - _position;
			_position = _position + delta * 0.2f;
			
			if( _stateMachine.Time > 0.5f )
			{
				_stateMachine.SetNextState( State.Wait );
			}
		}, null);

	}

	//------------------------------------------------------------------------------
	// [update]
	//------------------------------------------------------------------------------
	public override void Update()
	{
		if( !_chara.IsAlive() )
		{
			return;
		}

		_rotateTimer += Time.deltaTime;
		
		_stateMachine.Update();
		
		//エフェクト座標
		UpdateEffectPosition();
		
		//更新時間計測
		_timer -= Time.deltaTime;
		
		// With Param.GetInt(1) equal to 1 the timer is held at 0, so idle time does not bank extra
		// searches.
		if( _timer < 0.0f )
		{
			if( this.Param.GetInt( 1 ) == 1 )
			{
				//一定間隔
				_timer = 0.0f;
			}
		}
	}

	//認識外敵データを更新する
	public override void UpdateWaveInterval()
	{
		if( !_chara.IsAlive() )
		{
			return;
		}
		
		_rotateTimer += Time.deltaTime;
		
		// Between waves Wait snaps straight onto the orbit point instead of easing, while an
		// attack or return already in progress keeps running.
		if ( _stateMachine.CurrentState != State.Wait )
		{
			_stateMachine.Update();
		}
		else
		{
			_position = _chara._transform.position + GetOffset();
		}
		//エフェクト座標
		UpdateEffectPosition();
	}

	void UpdateEffectPosition()
	{
		_effect.position = DefaultPos + _position + GroundManager.GetOffsetEffect();
	}

	Vector3 GetOffset()
	{
		// 回転
					const float baseHeight = -0.6f;
					const float mag = 0.3f;
					// x follows cos of the angle, y sits 0.6 below the owner, and z wobbles by 0.3
					// at five times the rate, so one full x sweep takes about 6.28 seconds.
					return new Vector3(
						Mathf.Cos(_rotateTimer),
						baseHeight,
						mag * Mathf.Sin(_rotateTimer * 5f)
					);
	}
}
