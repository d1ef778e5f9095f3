/*
 * Makes opposite-side characters target the owner. While the ability exists the owner cannot be
 * touched or selected. Update puts the provoke bad status on each eligible opposite character that
 * lacks it and shows a provoke or resist text once per character. As a task it starts when no
 * enemy is in range and ends when one is. Finish restores the marker and collider and lifts the
 * provoke status from each character this owner provoked.
 */
using UnityEngine;

//====================================================================================
// 挑発
//
//------ドキュメントより抜粋------
//常時＜第２引数 なし＞枠内の敵を遠隔優先で探し自分を攻撃させる
//====================================================================================
public class abProvoke : abActionBase
{
	GameObject _effect;             //挑発エフェクト
	System.Collections.Generic.List<int> _targets = new System.Collections.Generic.List<int>();


	//------------------------------------------------------------------------------
	// コンストラクタ
	//------------------------------------------------------------------------------
	public abProvoke( CharaBehavior chr, AbilityEffect ability)
	: base( chr, ability )
	{
		//選択マーカを表示しない
		if( _chara._marker != null )
		{
			//触らせない
			Collider collider = _chara._bodyTransform.GetComponent<Collider>();
			// Disabling the body collider keeps taps from reaching the owner; Finish turns it back
			// on.
			collider.enabled = false;
			
			//非表示にして未選択状態にする
			_chara._marker.SetVisible( false );
			_chara.Unselect();
		}
	}

	public override void Finish()
	{
		if( _chara._marker != null )
		{
			//表示する
			_chara._marker.SetVisible( true );
			
			//触れるようにする
			Collider collider = _chara._bodyTransform.GetComponent<Collider>();
			collider.enabled = true;
		}

		// 効果終了時に被挑発者がいれば解除する 
		int provokeFlag = Constants.AddAttackFlag( 0, AttackFlag.Provoke );
		System.Collections.Generic.List<CharaBehavior> list = CharacterManager.Instance.GetCharas( _chara._type.GetOpposition() );
		foreach( CharaBehavior entry in list )
		{
			// Only characters whose provoker is this owner are released.
			if( entry._provokeTarget == _chara )
			{
				entry._status.RemoveBadStatus( provokeFlag );
			}
		}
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
		
		// Starts only when no enemy is in range.
		return _chara.GetRangeEnemy() == null;
	}


	//------------------------------------------------------------------------------
	// [StartTask]
	//------------------------------------------------------------------------------
	public override void StartTask()
	{
		base.StartTask();
		
		//性別による番号を設定する
		int num = _chara._param.genderType == 0 ? 0 : 1;
		// Gender type 0 uses motion and effect 0, and any other value uses 1.
		SetMotion( num, 0 );
		
		//発動中に方向修正
		_chara._material.SetDirection(_chara._type);
		
		//エフェクト生成
		_effect = _chara._effect.StartEffect(GetLogicEffect(num), false, true);
	}


	//------------------------------------------------------------------------------
	// [FinishTask]
	//------------------------------------------------------------------------------
	public override void FinishTask()
	{
		base.FinishTask();
		
		//エフェクト削除
		WcUtil.SafeDestroy( ref _effect );
	}


	//------------------------------------------------------------------------------
	// [Execute]
	//------------------------------------------------------------------------------
	public override bool Execute()
	{
		//継承先での判定
		base.Execute();

		//射程内に敵がいるとき
		if( _chara.GetRangeEnemy() != null )
		{
			//終了
			return true;
		}
		return false;
	}
	
	//------------------------------------------------------------------------------
	// [Update]
	//------------------------------------------------------------------------------
	public override void Update()
	{
		if( !_chara.IsAlive() || !_chara.IsTargetable() )
		{
			return;
		}
		
		// 挑発効果で追加するstatus
		int provokeFlag = Constants.AddAttackFlag( 0, AttackFlag.Provoke );
		
		//射程取得
		System.Collections.Generic.List<CharaBehavior> list = CharacterManager.Instance.GetCharas( _chara._type.GetOpposition() );
		
		//挑発にかかっているか
		foreach( CharaBehavior entry in list )
		{
			//対象外 || 挑発済み
			if( !entry.IsTargetable() || entry._status.IsProvoke() )
			{
				//挑発対象外
				continue;
			}
			
			//2nd で対象指定
			if( Param.target > 0 )
			{
				if( !CharaAbility.CheckTarget( Param.target, entry, false ) )
				{
					continue;
				}
			}
			
			// Characters with the provoke guard flag get only the resist text and no status.
			if( Constants.GetGuardFlag( entry.GetGuardFlag(), GuardFlag.Provoke ) )
			{
				//無効化フラグ
				if( !_targets.Contains( entry._index ) )
				{
					//無効演出
					entry._statusGauge.SetStatusText( CharaStatus.StatusType.ResistProvoke, CharaStatus.StatusType.None );
					// _targets is never cleared, so each character's text shows once for the life
					// of this ability.
					_targets.Add( entry._index );
				}
			}
			else
			{
				// Characters not yet provoked get the status on every Update, while the text stays
				// limited by _targets.
				if( !_targets.Contains( entry._index ) )
				{
					//挑発演出
					entry._statusGauge.SetStatusText( CharaStatus.StatusType.Provoke, CharaStatus.StatusType.None );
					_targets.Add( entry._index );
				}
				
				//状態変更
				entry._status.AddBadStatus( provokeFlag, _chara, -1.0f );
			}
		}
	}
}
