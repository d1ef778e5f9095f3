/*
 * Fires bullets on a loop while the owner waits or walks and is not attacking, and keeps the skill
 * animation playing in place of the plain walk or wait animation. Update counts its own
 * _animationTime down, then _coolTime, fires when both are below zero and reloads both. It also
 * restarts the skill motion whenever another animation has taken over or the slow state has
 * flipped. UpdateWaveInterval puts back the plain walk or wait motion between waves.
 */
using UnityEngine;
//====================================================================================
// 移動弾
//
//------ドキュメントより抜粋------
//常時＜第1引数 ぷすぷす＞発射効果時間＜第2引数スキル＞、判定時間＜第3引数なし＞、エフェクト＜第4引数スライム＞
//====================================================================================

public class abMoveShot : abBase
{
	float _animationTime;           //モーション時間
	float _coolTime;                //発射間隔
	bool _prevSlow;
	float _prevMotionTime;
	SkillMotion _skillMotion = new SkillMotion();
	
	//------------------------------------------------------------------------------
	// コンストラクタ
	//------------------------------------------------------------------------------
	public abMoveShot( CharaBehavior chr, AbilityEffect ability )
		: base( chr, ability )
	{
		// Both timers start at 0, so the first shot goes out on the first eligible frame.
		_coolTime = 0.0f;

		_skillMotion.Initialize( _chara, _motion, 0.0f, 0.0f, false );
	}


	//------------------------------------------------------------------------------
	// [Update]
	//------------------------------------------------------------------------------
	public override void Update ()
	{
		if( !_chara.IsAlive() )
		{
			return;
		}

		if( _chara._duringAttack )
		{
			return;
		}
		
		//通常移動、待機以外は無視
		CharaMotionType state = _chara.GetMotion();
		if ( state.IsWait() || state.IsWalk())
		{
			//方向パラメータ
			_chara._material.SetDirection(_chara._type);
			
			// Read before StartMotion, so the check below sees the animation as it was at the
			// start of the frame.
			string name = _chara._motion.GetAnimeName();
			_animationTime -= Time.deltaTime;
			
			//発射リクエスト
			if( _animationTime < 0.0f )
			{
				_coolTime -= Time.deltaTime;
				if( _coolTime < 0.0f )
				{
					//発射
					Bullet.CreateParam param = CreateBulletParam( false );
					param.flashEffectFollowChara = true;
					Bullet.CreateBullet( param );
					
					_chara.PlayAttackVoice();
					
					//モーション時間に合わせて連打する
					_animationTime = GetMotionTime(0);
					_coolTime = GetCoolTime();
				}
			}
			
			//攻撃待ちモーションの変更
			bool isSlow = _chara._status.IsSlow();
			// A changed animation or slow state restarts motion 0 and then puts back the last
			// recorded play time, so the loop keeps its phase.
			if( name != _motion.motion[0] || isSlow != _prevSlow )
			{
				//攻撃アニメ再生時間
				float motionTime = GetMotionTime( 0 );
				_skillMotion.StartMotion( 0, motionTime, 0.2f );
				
				_chara._motion.SetAnimeTime( _prevMotionTime );
			}
			else
			{
				_prevMotionTime = _chara._motion.GetAnimeTime();
			}
			_prevSlow = isSlow;
          
			// Writes back the walk or wait type read above after StartMotion, which
			// UpdateWaveInterval later reads to choose the plain motion.
			_chara._motion._type = state;
		}
	}
	
	//認識外敵データを更新する
	public override void UpdateWaveInterval()
	{
		string name = _chara._motion.GetAnimeName();
		// Acts only while the skill animation is playing; a walking owner is also turned toward
		// its move direction.
		if( name == _motion.motion[0] )
		{
			if( _chara._motion._type.IsWalk() )
			{
				_chara.SetMotion( CharaMotionType.Walk, 1.0f, 0.0f );
				_chara._material.SetFreeDirection( _chara._transform.position + _chara._move._moveDirection, 0.0f );
			}
			else
			{
				_chara.SetMotion( CharaMotionType.Wait, 1.0f, 0.0f );
			}
		}
	}
}
