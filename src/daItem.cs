/*
 * Item master list with lookup by item ID, plus text getters that fall back to fixed strings when
 * the ID is missing.
 */
using UnityEngine;

public class ItemDesc {
	//	ID.
	public int item_id;
	//	名前.
	public string name;
	//	コメント.
	public string comment;
	//	単位.
	public string unit;
}

public class daItem {

	//	マスタデータのアイテムリスト.
	public ItemDesc[]		itemlist;
	
	//	クリア.
	public void clear()
	{
		itemlist = null;
	}
	
	//	検索
	public ItemDesc find(int id)
	{
		if (itemlist == null)
			return null;
		// Linear scan in array order; if IDs repeat, the first entry wins.
		foreach(ItemDesc i in itemlist)
		{
			if (i.item_id == id)
				return i;
		}
		return null;
	}

	//	指定アイテムのコメントを得る.
	public string	GetComment( ItemCode e )
	{
		return GetComment( (int)e );
	}

	public string	GetComment( int id )
	{
		ItemDesc	item =	find(id);
		// A missing ID is formatted into the fallback text, so ID 5 produces 不明ITEM[5].
		if (item==null) return string.Format("不明ITEM[{0}]",id);
		return item.comment;
	}

	// アイテムの名称を得る
	public string	GetName( ItemCode e )
	{
		return GetName( (int)e );
	}

	public string	GetName( int id )
	{
		ItemDesc	item =	find(id);
		if (item==null) return "このアイテム";
		return item.name;
	}

	// 単位を得る.
	public string	GetUnit( ItemCode e )
	{
		return GetUnit( (int)e );
	}

	public string	GetUnit( int id )
	{
		ItemDesc	item =	find(id);
		if (item==null) return "?";
		return item.unit;
	}
}
