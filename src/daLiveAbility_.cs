/*
 * Turns raw ability records into liveAbilityInfo objects and copies the ID list of each record
 * into a new array.
 */
using UnityEngine;

// JSON取得用
public class liveAbilityInfo_
{
	public int cid;				// キャラID
	public int ability_idx;		// アビリティリストへのインデックス
	public int[] ability_list;	// アビリティIDのリスト

	//  ダミー情報値渡し用の関数
	public void ToObject( liveAbilityInfo obj )
	{
		obj.cid = cid;
		obj.ability_idx	= ability_idx;
		// ability_list must be non-null here, because its Length is read without a check.
		obj.ability_list = new int[ability_list.Length];
		for( int i = 0; i < ability_list.Length; ++i )
		{
			obj.ability_list[i] = ability_list[i];
		}
	}
}

public class daLiveAbility_
{
	public liveAbilityInfo_[]	charaability;

	//  ダミー値渡し発動
	public void ToObject( daLiveAbility obj )
	{
		//    charaabilityをパース
		if( charaability != null && charaability.Length > 0 )
		{
			// A null or empty charaability leaves obj.charaability untouched.
			obj.charaability = new liveAbilityInfo[charaability.Length];
			for( int i = 0; i < charaability.Length; ++i )
			{
				obj.charaability[i] = new liveAbilityInfo();
				charaability[i].ToObject( obj.charaability[i] );
			}
		}
	}
}
