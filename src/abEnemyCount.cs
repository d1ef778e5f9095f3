/*
 * Tracks how many enemies remain and marks the owner's ability values for recalculation when that
 * number changes, exposing the cached number through EnemyCount. The count is taken in the
 * constructor and refreshed in Update and between waves, but only while Param.GetInt(2) is 0;
 * otherwise it keeps the constructor value.
 */
using UnityEngine;

//====================================================================================
// 残り敵数反映
//
//------ドキュメントより抜粋------
//画面に残っている敵の数によって、HPとATKが変化し、
//＜第１引数＞残りの数(以上)が条件となり、HPが＜第２引数＞％、ATKが＜第３引数＞％で反映
//====================================================================================
public class abEnemyCount : abBase
{
	int _enemyCount;                    //画面に残っている敵の数


	//------------------------------------------------------------------------------
	// コンストラクタ
	//------------------------------------------------------------------------------
	public abEnemyCount( CharaBehavior chr, AbilityEffect ability )
		: base( chr, ability )
	{
		// Dirty is set at once so the starting count is applied without waiting for a change.
		_enemyCount = CharacterManager.Instance.GetEnemyCount();
		
		//数値の再計算を実行
		_chara._ability.Dirty = true;
	}


	//------------------------------------------------------------------------------
	// [EnemyCount]
	//------------------------------------------------------------------------------
	public int EnemyCount
	{
		get{ return _enemyCount; }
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
		
		//ウェーブ中のみ動作
		if( this.Param.GetInt(2) == 0 )
		{
			int num = CharacterManager.Instance.GetEnemyCount();
			// Only a change sets Dirty, so a steady count causes no recalculation.
			if( num != _enemyCount )
			{
				//数値の再計算を実行
				_chara._ability.Dirty = true;
			}
			
			_enemyCount = num;
		}
	}
	
	//認識外敵データを更新する
	public override void UpdateWaveInterval()
	{
		// Between waves the same refresh runs as during a wave.
		Update();
	}
}
