/*
 * Grants stat support to allies inside the skill range around the spot where the owner stood when
 * the ability was created. Each Update re-creates the area effect if it is gone. It then gives
 * support with four parameter values to each qualifying same-side character and withdraws it from
 * the rest, keyed by owner and ability id. Between waves and in Finish the effect is destroyed, so
 * the next Update brings it back.
 */
using UnityEngine;

//====================================================================================
// 射程ステータス上昇
//
//------ドキュメントより抜粋------
//常時＜第１引数ATK＞＜第２引数HP＞＜第３引数素早さ＞＜第４引数回復力＞上昇する、
//上昇幅は射程中の重複数＜最大５重複＞。
//====================================================================================

public class abRangeParamUp : abBase
{
	Vector3		_position;
	Transform	_effect;
	
	//------------------------------------------------------------------------------
	// コンストラクタ
	//------------------------------------------------------------------------------
	public abRangeParamUp( CharaBehavior chr, AbilityEffect ability )
		: base( chr, ability )
	{
		// The position is taken once, so the area does not follow the owner.
		_position = _chara._transform.position;
		StartEffect();
	}
	public override void Finish()
	{
		WcUtil.SafeDestroyGameObject( ref _effect );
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
		
		//エフェクト
		StartEffect();
		
		//射程取得
		System.Collections.Generic.List<CharaBehavior> list = CharacterManager.Instance.GetCharas( _chara._type );
		foreach( CharaBehavior character in list )
		{
			skillRange range = this.Param.Range;
			// && binds before ||: with no range set, any ally that can act qualifies; otherwise
			// the range test around _position decides.
			if( range == null && character.CanAction() || _chara._range.IsRangeIn( range, character, _position, true, true ) )
			{
				character._support.SetSupport(
					this.Param.GetFloat( 0 ),
					this.Param.GetFloat( 1 ),
					this.Param.GetFloat( 2 ),
					this.Param.GetFloat( 3 ),
					_chara, this.Ability._info.Param.ability_id, false );
			}
			else
			{
				// Allies that leave the area lose this owner's support on the next Update.
				character._support.RemoveSupport(_chara, this.Ability._info.Param.ability_id );
			}
		}
	}
	
	//認識外敵データを更新する
	public override void UpdateWaveInterval()
	{
		WcUtil.SafeDestroyGameObject( ref _effect );
	}
	
	//特殊能力エフェクト生成
	void StartEffect()
	{
		// Nothing is created while an effect exists or while no motion is set.
		if( _effect == null && Motion != null )
		{
			_effect = BattleEffectManager.Instance.StartEffect(
				GetLogicEffect(0), null, _chara._type.IsPlayer(), false, true );
			if ( _effect != null )
			{
				Vector3 pos = _position;
				skillRange range = Param.Range;
				if( range != null )
				{
					// The range x offset is mirrored for players, and the y offset moves the
					// effect along z.
					pos.x += _chara._type.IsPlayer() ? -range.offset_x : range.offset_x;
					pos.z += range.offset_y;
				}
				_effect.position = pos;
			}
		}
	}
}
