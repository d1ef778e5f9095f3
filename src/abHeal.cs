/*
 * Heals allies in the skill range on a repeating timer. Update counts _timer down, and when it
 * expires it raises _abilityRequest and re-arms the timer with the interval scaled by the slow
 * rate. CheckEntry lets the task start only while that request is up and the character waits or
 * walks. Execute waits out _animationTime, heals each same-side character in range once, drops the
 * request, and then waits out _coolTime before ending.
 */
using UnityEngine;
using System.Collections.Generic;

//====================================================================================
// 定期回復
//
//------ドキュメントより抜粋------
//回復基準＜第１引数＞回復
//効果時間＜第２引数＞秒毎に回復
//効果＜第３引数＞、エフェクト＜第４引数＞
//判定は発動者基準のため、発信者が範囲外に出ると回復を受けられない
//====================================================================================
public class abHeal : abActionBase
{
	bool _isHeal;       //回復したかフラグ
	/// <summary>
	/// Seconds until the next heal request; the first interval is not scaled, and later ones are
	/// multiplied by the slow rate.
	/// </summary>
	float _timer;       //更新時間


	//------------------------------------------------------------------------------
	// コンストラクタ
	//------------------------------------------------------------------------------
	public abHeal( CharaBehavior chr, AbilityEffect ability )
		: base( chr, ability )
	{
		//更新時間はダメージ間隔
		_timer = this.Param.GetFloat( 1 );
	}


	//------------------------------------------------------------------------------
	// [CheckEntry]
	//------------------------------------------------------------------------------
	public override bool CheckEntry()
	{
		//待機中か歩き中なら
		CharaMotionType type = _chara._motion.GetMotionType();
		if (type.IsWait() || type.IsWalk()) {
			// Returns the pending request, so entry waits for Update to raise it.
			return _abilityRequest;
		}
		return false;
	}


	//------------------------------------------------------------------------------
	// [StartTask]
	//------------------------------------------------------------------------------
	public override void StartTask()
	{
		base.StartTask();
		SetMotion( 0, 0 );
		_isHeal = false;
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

		// The heal fires only after the motion time has passed.
		_animationTime -= Time.deltaTime;
		if( _animationTime < 0.0f )
		{
			//効果
			if( !_isHeal )
			{
				//回復
				List<CharaBehavior> list = CharacterManager.Instance.GetCharas( _chara._type );
				// Range is tested from this character's position, not from each ally's.
				foreach (CharaBehavior chr in list) {
                    //反映
                    if (_chara._range.IsRangeIn(this.Param.Range, chr))
                    {
                        chr._ability.AbilityHeal(this.Param, _chara);
                    }
				}
				//1回のみなのでリクエストを下げる
				_abilityRequest = false;
				// The flag keeps later frames of this task from healing again while the cool time
				// runs.
				_isHeal = true;
			}
			
			_coolTime -= Time.deltaTime;
			if( _coolTime <= 0.0f )
			{
				return true;
			}
		}
		
		return false;
	}


	//------------------------------------------------------------------------------
	// [Update]
	//------------------------------------------------------------------------------
	public override void Update()
	{
		if( !_chara.IsAlive() )
		{
			return;
		}
		
		_timer -= Time.deltaTime;
		if( _timer > 0.0f )
		{
			return;
		}

		//更新秒数に速度の補正を掛ける
		float spd = _chara._status.GetAttackSlowRate();
		// Adding keeps the overshoot: with interval 5, slow rate 1.5 and a timer at -0.02, the
		// next request comes in 7.48 seconds.
		_timer += this.Param.GetFloat( 1 ) * spd;
		
		//リクエスト
		_abilityRequest = true;
	}
}
