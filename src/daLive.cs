/*
 * Live character records keep each value in a ParamS wrapper behind plain properties. daLive_
 * copies raw records into them, and daLive finds a record by cid with binary search.
 * daLive.SortList has to run after liveinfo is filled, because get assumes the array is ordered by
 * cid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static MemShuffle;

public class liveCharaParameter
{
	/// <summary>
	/// Every property below reads and writes through one of these wrappers; sex is stored as its
	/// int enum value.
	/// </summary>
	private ParamS_int _cid = new ParamS_int();
	private ParamS_string _name = new ParamS_string();
	private ParamS_string _name_real = new ParamS_string();
	private ParamS_int _sex = new ParamS_int();
	private ParamS_string _illustrator = new ParamS_string();
	private ParamS_string _voice_actor = new ParamS_string();
	private ParamS_string _profile = new ParamS_string();
	private ParamS_string _win_msg = new ParamS_string();
	private ParamS_int _chain_driver = new ParamS_int();

	public int cid
	{
		set { _cid.Value = value; }
		get { return _cid.Value; }
	}
	public string name
	{
		set { _name.Value = value; }
		get { return _name.Value; }
	}
	public string name_real
	{
		set { _name_real.Value = value; }
		get { return _name_real.Value; }
	}
	public GenderType sex
	{
		set { _sex.Value = (int)value; }
		get { return (GenderType)_sex.Value; }
	}
	public string illustrator
	{
		set { _illustrator.Value = value; }
		get { return _illustrator.Value; }
	}
	public string voice_actor
	{
		set { _voice_actor.Value = value; }
		get { return _voice_actor.Value; }
	}
	public string profile
	{
		set { _profile.Value = value; }
		get { return _profile.Value; }
	}
	public string win_msg
	{
		set { _win_msg.Value = value; }
		get { return _win_msg.Value; }
	}
	public int chain_driver
	{
		set { _chain_driver.Value = value; }
		get { return _chain_driver.Value; }
	}

	/// <summary>
	/// データ用：モデル名（現状ID依存）
	/// </summary>
	public string model_name
	{
		// The cid is zero-padded to at least five digits, so cid 42 gives wac_char00042_body; IDs
		// above 99999 keep all of their digits.
		get { return string.Format("wac_char{0:D5}_body", this.cid); }
	}

	/// <summary>
	/// chain_driver 0 means main and 1 or more means sub; a negative value makes both checks false.
	/// </summary>
	public bool IsMainChara()
	{
		return ( chain_driver == 0 );
	}

	public bool IsSubChara()
	{
		return ( chain_driver >= 1 );
	}
}

public class daLive_
{
	public liveCharaParameter_[]		liveinfo;

	//  ダミー値渡し発動
	public void ToObject( daLive obj )
	{
		//    liveinfoをパース
		if( liveinfo != null && liveinfo.Length > 0 )
		{
			// Only a non-null, non-empty liveinfo replaces the target array; otherwise
			// obj.liveinfo is left as it was.
			obj.liveinfo = new liveCharaParameter[liveinfo.Length];
			for( int i = 0; i < liveinfo.Length; ++i )
			{
				obj.liveinfo[i] = new liveCharaParameter();
				liveinfo[i].ToObject( obj.liveinfo[i] );
			}
		}
	}
}

public class daLive : IComparer<liveCharaParameter>
{
	public liveCharaParameter[]		liveinfo;

	int IComparer<liveCharaParameter>.Compare( liveCharaParameter x, liveCharaParameter y )
	{
		return x.cid.CompareTo(y.cid);
	}

	public void clear()
	{
		liveinfo =	null;
	}

	public liveCharaParameter get(int id)
	{
		if( liveinfo == null )
		{
			return null;
		}

		// ダミーのデータ
		liveCharaParameter		_temp = new liveCharaParameter();
		// A throwaway record that carries only the cid is the search key; a negative BinarySearch
		// result means not found and becomes null.
		_temp.cid = id;						// IDを設定

		// ソートは済んでると思うので、２分探索
		int		i = System.Array.BinarySearch( liveinfo, _temp, this );
		if( i >= 0 )
		{
			return liveinfo[i];
		}
		else {
			return null;
		}
	}

	public void SortList()
	{
		if( liveinfo != null )
		{
			System.Array.Sort( liveinfo, this );
		}
	}
}
