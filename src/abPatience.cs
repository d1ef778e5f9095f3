/*
 * Holds a charge pose while its owner takes damage. When the damage reaches a set share of HP, it
 * plays an attack motion and grants an extra ability. CheckEntry accepts until _isFinish is set,
 * so the task starts and stays in its waiting branch, where Execute compares CurrentDamage,
 * written from outside, against Param.GetFloat(0). On the trigger frame it sets motion, cool time,
 * the extra ability, a hit stop and a voice, then waits out the animation and cool time. BlowAway
 * can also set _isFinish, and Finish removes the granted ability when _isFinish is set.
 */
using UnityEngine;

//====================================================================================
// 我慢
//
//------ドキュメントより抜粋------
//受けたダメージが＜第１引数、単位は%＞を超えた時にスキルモーションが発生し、
//＜第２引数の回数＞吹っ飛んでも発動し、＜第３引数＞を付与する。
//
//====================================================================================

public class abPatience : abActionBase
{
	bool _isFinish;             //終了フラグ
	int _blowAwayCount;			//吹っ飛び回数
	int _currentDamage;         //現在のダメージ
	/// <summary>
	/// Reciprocal of the base HP, left at 0 when HP is 0, so a monster's damage share then reads as
	/// 0.
	/// </summary>
	float _currentInvHp;		//敵の残りＨＰを算出するための逆数
	
	
	//------------------------------------------------------------------------------
	// コンストラクタ
	//------------------------------------------------------------------------------
	public abPatience( CharaBehavior chr, AbilityEffect ability )
		: base( chr, ability )
	{
		if( _chara._param.hp != 0 )
		{
			_currentInvHp = 1.0f / _chara._param.hp;
		}

		_blowAwayCount = this.Param.GetInt( 1 );
	}


	//------------------------------------------------------------------------------
	// [CurrentDamage]
	//------------------------------------------------------------------------------
	public int CurrentDamage
	{
		set{ _currentDamage = value; }
		get{ return _currentDamage; }
	}


	//------------------------------------------------------------------------------
	// [CheckEntry]
	//------------------------------------------------------------------------------
	public override bool CheckEntry()
	{
		if( !_isFinish )
		{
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
		
		// スキルチャージモーション再生
		_skillMotion.StartChargeMotion();

		//発動中に方向修正
		_chara._material.SetDirection(_chara._type);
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
		//継承先での判定
		base.Execute();
		
		if( _isFinish )
		{
			//効果終了まで
			_animationTime -= Time.deltaTime;
			if( _animationTime < 0.0f )
			{
				//攻撃モーション終了後クールタイム
				_coolTime -= Time.deltaTime;
				if( _coolTime < 0.0f )
				{
					return true;
				}
			}
		}
		else
		{
			//ダメージ率
			bool result = false;
			//プレイヤーの場合
			if( _chara._type.IsPlayer() )
			{
				// Players divide by max HP and monsters by the base HP from the constructor; for
				// example, HP 1000 and 350 damage give 0.35, which triggers at a threshold of 0.3.
				result = _currentDamage * _chara._param.inv_hpMax >= this.Param.GetFloat( 0 );
			}
			//モンスターの場合
			else
			{
				result = _currentDamage * _currentInvHp >= this.Param.GetFloat( 0 );
			}
			//第１引数より大きい場合
			if( result )
			{
				// スキルチャージ攻撃モーション再生
				_skillMotion.StartChargeAttackMotion( GetMotionTime( 0 ) );
				
				_isFinish = true;
				//アニメ時間を取得
				_animationTime = GetMotionTime( 0 );
				
				// When no motion time is set, the animation length scaled by the slow rate is used
				// instead.
				if( _animationTime == 0.0f )
				{
					float spd = _chara._status.GetAttackSlowRate();
					_animationTime = _chara._motion.GetAnimeLength() * spd;
				}
				
				//クールタイム
				_coolTime = GetCoolTime();

				//既存の付与を解除
				_chara._param.guardDownState = 0;
				// Existing guard states are cleared before the extra ability is added.
				_chara._param.guardFlagState = 0;

				//追加効果
				int id = this.Param.GetInt( 0 );
				_chara._ability.AddExtraAbility( id, null );
				// The forced ability update applies the added ability before the status messages
				// are shown.
				_chara._ability.Update( true );
				
				//ステータステキスト
				foreach( AbilityEffect entry in _chara._ability.Effects )
				{
					if( entry._info.Param.ability_id == id )
					{
						// Each effect whose ability id matches gets a status message.
						_chara._ability.StartStatusMessage( entry );
					}
				}
				
				//ヒットストップ
				GameObject effect = _chara._effect.StartEffect( GetLogicEffect(0), true, true );
				HitStop.Instance.Pause( _chara, effect, 1.5f);

				//発動時ボイス
				if( _chara._type.IsPlayer() )
				{
					Sound.Voice.PlayVoice( _chara._heroWork._battleParam.cid, "btl_skill" );
				}
			}
		}
		
		return false;
	}

	//------------------------------------------------------------------------------
	// [Finish]
	//------------------------------------------------------------------------------
	public override void Finish()
	{
		if( _isFinish )
		{
			//効果終了
			_chara._ability.RemoveExtraAbility( this.Param.GetInt(0) );
		}
	}
	
	//------------------------------------------------------------------------------
	// [BlowAway]
	//------------------------------------------------------------------------------
	public void BlowAway()
	{
		// Counts only if it started positive, so a Param.GetInt(1) of 0 never ends the wait
		// through blow-aways.
		if( _blowAwayCount > 0 )
		{
			_blowAwayCount--;
			
			if( _blowAwayCount <= 0 )
			{
				_isFinish = true;
			}
		}
	}
	
	//------------------------------------------------------------------------------
	// [RequestMove]
	//------------------------------------------------------------------------------
	public override void RequestMove(bool isEnemyTarget, bool isAuto)
	{
		if( _cancelTime <= 0.0f )
		{
			if( _isFinish )
			{
				// Cancel is allowed only after the trigger, once the attack motion time has run
				// out.
				if( _animationTime < 0.0f )
				{
					_isCanceled = true;
				}
			}
		}
	}
}
