/*
 * Describes one war: its enemy squads, fragment item, images, name and the time windows it runs
 * in. IsHolding and FindActiveHoldingTime scan advent_list in order for a window containing the
 * given time, with the parameterless overload using the server time, and DeepCopy builds a copy
 * with its own arrays.
 */
using UnityEngine;

public class WarSetting : IBodyTargetData
{
	public class HoldingTime
	{
		public int start;
		public int end;

		public HoldingTime DeepCopy()
		{
			HoldingTime ret = new HoldingTime();
			
			ret.start = this.start;
			ret.end   = this.end;

			return ret;
		}
	}


	public EventEnesetInfo[] 	eneset_list;	//エネミーの小隊リスト
	
	public int 					war_id;			//戦　ID
	public int 					fragment_item_id;//かけらアイテムid
	public string				gadget_img;		//ガジェット画像
	public string				info_img;		//依頼画像	
	public string				name;			//名前
	public HoldingTime[]		advent_list;	//常設リストの開催時間


	//　ユニークキー:Keyに使用する
	public long _uniqueKey { get { return war_id; } }


	//　常設であるか
	public bool IsHolding()
	{
		return IsHolding( DataManager.getServerTime() );
	}
	/// <summary>
	/// Windows are half-open: with start 100 and end 200, time 100 matches and time 200 does not. A
	/// null list means the war is not holding.
	/// </summary>
	public bool IsHolding( int curtime )
	{
		if( advent_list == null )
		{
			return false;
		}
		
		for( int i=0; i<advent_list.Length; ++i )
		{
			HoldingTime time = advent_list[i];
			if( time.start <= curtime && curtime < time.end )
			{
				return true;
			}
		}
		
		return false;
	}


	//　有効な常設時間を検索
	public HoldingTime FindActiveHoldingTime( int curtime )
	{
		if( advent_list == null )
		{
			return null;
		}
		
		// The first matching window is returned, so where windows overlap, the earlier entry wins.
		for( int i=0; i<advent_list.Length; ++i )
		{
			HoldingTime time = advent_list[i];
			if( time.start <= curtime && curtime < time.end )
			{
				return time;
			}
		}
		
		return null;
	}



	
	public WarSetting DeepCopy()
	{
		WarSetting ret = new WarSetting();

		//　エネミー小隊
		if( eneset_list != null )
		{
			// A new array is built so the copy never shares eneset_list with the original; a null
			// list stays null in the copy, as does advent_list below.
			ret.eneset_list = new EventEnesetInfo[eneset_list.Length];
			for( int i=0; i<eneset_list.Length; ++i )
			{
				ret.eneset_list[i] = eneset_list[i].ShallowCopy();
			}
		}

		//　その他
		ret.fragment_item_id = this.fragment_item_id;
		ret.gadget_img       = this.gadget_img;
		ret.info_img         = this.info_img;
		ret.name             = this.name;
		ret.war_id           = this.war_id;
		
		//　常設情報
		if( advent_list != null )
		{
			ret.advent_list = new HoldingTime[advent_list.Length];
			for( int i=0; i<advent_list.Length; ++i )
			{
				ret.advent_list[i] = advent_list[i].DeepCopy();
			}
		}


		return ret;
	}
}
