/*
 * Keeps horse parameters sorted by id and finds one with a binary search. Each horse stores its
 * values in wrapper objects, and its properties read and write through Value. SortList must run
 * after horseinfo is filled, because GetHorse's search needs id order.
 */
using UnityEngine;
using System;
using MiniJSON;
using System.Collections;
using System.Collections.Generic;

using static MemShuffle;

/// <summary>
/// キャラクタ用馬リストクラス
/// </summary>
public class horseParameter
{
	private ParamS_int		_id		 = new ParamS_int();
	private ParamS_string	_model_name = new ParamS_string();

	public int id
	{
		get { return _id.Value; }
		set { _id.Value = value; }
	}
	public string model_name
	{
		get { return _model_name.Value; }
		set { _model_name.Value = value; }
	}
}

/// <summary>
/// キャラクタ馬パラメーターデータ
/// </summary>
public class daOther : IComparer<horseParameter>
{
	public horseParameter[] horseinfo;

	//--------------------------

	int IComparer<horseParameter>.Compare( horseParameter x, horseParameter y )
	{
		// Orders horses by id; both SortList and GetHorse use this, so they agree on the order.
		return x.id.CompareTo( y.id );
	}

	//--------------------------

	public void clear()
	{
		horseinfo = null;
	}

	/// <summary>
	/// IDに合致した馬のパラメータを取得する
	/// </summary>
	public horseParameter GetHorse(int id)
	{
		if ( horseinfo == null )
			return( null );
		
		// A temporary probe carrying only the id is compared against the array through this
		// class's comparer.
		horseParameter temp = new horseParameter();
		temp.id = id;
		
		int index = Array.BinarySearch( horseinfo, temp, this );
		
		// BinarySearch returns a negative value when no horse has this id, which becomes null.
		if ( index >= 0 )
			return( horseinfo[ index ] );
		else
			return( null );
	}

	/// <summary>
	/// 並び変え
	/// </summary>
	public void SortList()
	{
		if ( horseinfo != null )
		{
			System.Array.Sort( horseinfo, this );
		}
	}
}
