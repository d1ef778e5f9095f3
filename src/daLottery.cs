/*
 * Keeps the gacha list and a simple-info list and finds simple info by gacha ID. On each
 * RefreshPastMap call it compares the simple-info list with the snapshot taken on the previous
 * call and reports one gacha that has newly opened.
 */
using System.Collections.Generic;
using UnityEngine;

public class daLottery
{
	public GachaInfo[]	gacha_list;
	private GachaSimpleInfo _newSimpleInfo;
	public List<GachaSimpleInfo> gacha_simple_info = new List<GachaSimpleInfo>();
	/// <summary>
	/// Snapshot of gacha_simple_info from the last RefreshPastMap; it holds the same object
	/// references, not copies.
	/// </summary>
	private List<GachaSimpleInfo> _curSimpleInfoList = new List<GachaSimpleInfo>();

	public GachaSimpleInfo GetSimpleInfoByID( int gachaID )
	{
		if( gacha_simple_info == null || gacha_simple_info.Count == 0 )
		{
			return null;
		}

		for( int i = 0, maxi = gacha_simple_info.Count; i < maxi; i++ )
		{
			GachaSimpleInfo info = gacha_simple_info[i];
			if( info.gacha_id == gachaID )
			{
				return info;
			}
		}

		return null;
	}

	public GachaSimpleInfo GetNewSimpleInfo()
	{
		return _newSimpleInfo;
	}

	public void RefreshPastMap()
	{
		_newSimpleInfo = null;
		// An empty snapshot, as on the first call, skips the comparison, so nothing is reported
		// until a second refresh.
		if( _curSimpleInfoList.Count != 0 )
		{
			for( int i = 0; i < gacha_simple_info.Count; i++ )
			{
				GachaSimpleInfo tInfo = gacha_simple_info[i];
				GachaSimpleInfo same = null;
				for( int j = 0; j < _curSimpleInfoList.Count; j++ )
				{
					GachaSimpleInfo tCurInfo = _curSimpleInfoList[j];
					if( tCurInfo.IsSame( tInfo ) )
					{
						same = tCurInfo;
						break;
					}
				}

				// The first entry that is open now but was missing or closed in the snapshot wins;
				// any later ones are not reported.
				if( tInfo.open && ( same == null || !same.open ) )
				{
					_newSimpleInfo = tInfo;
					break;
				}
			}
			_curSimpleInfoList.Clear();
		}
		_curSimpleInfoList.AddRange( gacha_simple_info );
	}
}

/// <summary>
/// ガチャ簡易情報
/// </summary>
public class GachaSimpleInfo : IBodyTragetDataMulti
{
	/// <summary>
	/// ガチャID
	/// </summary>
	public int gacha_id;

	/// <summary>
	/// ガチャ種別
	/// </summary>
	public GachaInfo.LotteryType type;

	/// <summary>
	/// 北欧神話・ギリシャ神話
	/// </summary>
	public GachaInfo.EraKind kind;

	/// <summary>
	/// ガチャ名
	/// </summary>
	public string name;

	/// <summary>
	/// 開放済み？
	/// </summary>
	public bool open;

	/// <summary>
	/// 解放条件
	/// </summary>
	public Condition condition;

	/// <summary>
	/// 条件
	/// </summary>
	public class Condition
	{
		public string type;
		public int id;
	}

	/// <summary>
	/// keyType 0 gives the gacha ID, 1 the type and 2 the era kind, each as a number; any other key
	/// gives 0.
	/// </summary>
	public long GetUniqueKey( int keyType )
	{
		switch( keyType )
		{
		case 0: return gacha_id;
		case 1: return (int)type;
		case 2: return (int)kind;
		}
		return 0;
	}

	public bool IsSame( GachaSimpleInfo a )
	{
		return a.gacha_id == this.gacha_id && a.type == this.type && a.kind == this.kind;
	}
}
