/*
 * Looks up a character's ability slot by cid and slot index with a linear scan, returning the
 * first match.
 */
using UnityEngine;
using static MemShuffle;

/// <summary>
/// LIVEスキルの情報
/// </summary>
public class liveAbilityInfo {
	public int			ability_idx;		// アビリティリストへのインデックス
	public int[]		ability_list;		// アビリティIDのリスト
	private ParamS_int _cid = new ParamS_int();
	public int cid
	{
		set { _cid.Value = value; }
		get { return _cid.Value; }
	}
}

public class daLiveAbility
{
	public liveAbilityInfo[]		charaability;

	// クリア
	public void Clear()
	{
		charaability =	null;
	}


	//	指定のキャラがもっているアビリティ情報を見つける.
	public liveAbilityInfo GetInfo( int cid, int idx )
	{
		if( charaability != null )
		{
			foreach( liveAbilityInfo liveAbi in charaability )
			{
				if( liveAbi.cid == cid && liveAbi.ability_idx == idx )
				{
					return liveAbi;
				}
			}
		}
		
		return null;
	}

	//	指定のキャラがもっているアビリティ情報を見つける.
	public int GetAbilityId( int cid, int idx, int level )
	{
		if( charaability != null )
		{
			foreach( liveAbilityInfo liveAbi in charaability )
			{
				// level is 1-based, so level 1 reads ability_list[0]. When level is 0 or past the
				// end of the list, the entry is skipped and the scan goes on, returning -1 if no
				// other entry fits.
				if( liveAbi.cid == cid && liveAbi.ability_idx == idx &&
					level > 0 && level - 1 < liveAbi.ability_list.Length )
				{
					return liveAbi.ability_list[level - 1];
				}
			}
		}
		
		return -1;
	}
}
