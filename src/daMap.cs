/*
 * Keeps the area and place master data parsed from world info, plus the list of areas and places
 * the player has opened. It also keeps a snapshot of that list taken before a battle, which can be
 * compared with later progress. Area enable and mission checks query the open-place list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using MiniJSON;

public class daMap
{
	private daAreaInfo[]	_areas;
	private daPlaceInfo[]	_places;

    /// <summary>
    /// バトル開始前のプレイスリスト。クエスト進捗情報メッセージ用。
    /// </summary>
    public List<PlaceCurrent> _placeListBeforeBattle = new List<PlaceCurrent>();

    /// <summary>
    /// プレイスステータスデータ
    /// </summary>
    public List<PlaceCurrent> _placeCurrentList = new List<PlaceCurrent>();


    ////////////////////////////////////////////////////////////////

	/// <summary>
	/// クエストリストをコピー
	/// </summary>
	public void CopyPlaceList()
	{
		// Rebuilds the snapshot with new PlaceCurrent objects and new place_id arrays, so later
		// changes to _placeCurrentList do not change it.
		_placeListBeforeBattle.Clear();
		for (int i = 0; i < _placeCurrentList.Count; i++)
		{
			_placeListBeforeBattle.Add(new PlaceCurrent());
			_placeListBeforeBattle[i].area_id = _placeCurrentList[i].area_id;
			int place_cnt = _placeCurrentList[i].place_id.Length;
			_placeListBeforeBattle[i].place_id = new int [place_cnt];
			for (int j = 0; j < place_cnt; j++)
			{
				_placeListBeforeBattle[i].place_id[j] = _placeCurrentList[i].place_id[j];
			}
		}
	}

	////////////////////////////////////////////////////////////////

	public void clear()
	{
		// Clears only the area array; places and progress lists are kept.
		_areas = null;
	}

	/// <summary>
	/// 開放されているスターポイント情報を全削除
	/// </summary>
	public void ClearProgress()
	{
		_placeCurrentList.Clear();
	}

	////////////////////////////////////////////////////////////////

	public daAreaInfo[] getAreas()
	{
		return _areas;
	}

	public int areas
	{
		get {
			// Reads the length of the area array, so this needs createAreaInfo to have run.
			return getAreas().Length;
		}
	}

	public daAreaInfo getArea( int areaId )
	{
		if ( _areas != null ) {
			foreach ( daAreaInfo area in _areas ) {
				if ( area.areaId == areaId )
					return(area);
			}
		}

		return( null );
	}

	public daPlaceInfo FindPlaceInfo(int areaID, int placeID)
	{
		// Skips null entries and returns the first match, or null when there is none.
		daPlaceInfo info = Array.Find(_places, delegate(daPlaceInfo p) {
			return (p != null && p.areaId == areaID && p.placeId == placeID);
		});

		return info;
	}

	/// <summary>
	/// プレイスステータスデータフラグが存在するかどうか
	/// </summary>
	public bool DoExistPlaceCurrent(int areaID)
	{
		// Areas count as open when any progress entry exists for them; daAreaInfo.enable relies on
		// this.
		return _placeCurrentList.Exists(p => p != null && p.area_id == areaID);
	}

	public PlaceCurrent FindPlaceCurrent(int areaID)
	{
		PlaceCurrent info = _placeCurrentList.Find(p => p != null && p.area_id == areaID);
		return info;
	}

    /// <summary>
    /// 指定した場所が開放された状態かどうか
    /// </summary>
    public bool IsOpenPlace(int areaID, int placeID)
    {
        // The existence check comes first, so the lookup below finds an entry; an open place must
        // appear in that entry's place_id array.
        if (!DoExistPlaceCurrent(areaID)) return false;
		PlaceCurrent info = FindPlaceCurrent(areaID);
        return info.place_id.Any(p => p == placeID);
    }

	public void createAreaInfo( Dictionary<string,object> worldinfo )
	{
		// Reads the "area" and "place" arrays from the world info and replaces both master arrays.
		List<object>	arealist	= worldinfo[ "area" ] as List<object>;
		List<object>	placelist	= worldinfo[ "place" ] as List<object>;

		_areas = Json.ToObjectArray<daAreaInfo[]>(arealist);
		_places = Json.ToObjectArray<daPlaceInfo[]>(placelist);
	}
}
