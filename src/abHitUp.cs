/*
 * Counts hits taken, and Hit reports true when the configured number is reached, starting the
 * count over each time it fires.
 */
using UnityEngine;

//====================================================================================
// 多段ヒットアップ
//
//------ドキュメントより抜粋------
//攻撃を＜第２引数＞回受けたら＜第１引数＞%攻撃力が上昇、複数回受けると重複
//====================================================================================

public class abHitUp : abBase
{
	int	_hitCount;

	public abHitUp(CharaBehavior chr, AbilityEffect ability)
	: base(chr, ability)
	{
		_hitCount = 0;
	}

	//------------------------------------------------------------------------------
	// [Hit]
	// ヒット回数による発動判定
	//------------------------------------------------------------------------------
	public bool Hit()
	{
		++_hitCount;
		
		int count = Param.GetInt( 2 );
		// A count of 0 makes every hit return true.
		if( count == 0 )
		{
			return true;
		}
		
		//＜第２引数＞回に1回発動
		if( _hitCount >= count )
		{
			// Example with count 3: hits one and two return false, and the third returns true and
			// resets the count.
			_hitCount = 0;
			return true;
		}
		
		return false;
	}
}
