/*
 * Rebuilds the table of drawable characters: it clears all rows, then adds an SR header, one row
 * per SR entry, an R header and one row per rare entry. Each row is named with a running
 * four-digit index so that name order matches creation order, and the table is repositioned once
 * at the end. Reset binds the table and its transform from the children.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 排出キャラリストを表示する
/// </summary>
public class LotteryPackScrollView : BaseObject
{
	const string kResPathSR = "2D_WC/Prefab/Lottery/LotteryPackRowElemSR";
	const string kResPathR = "2D_WC/Prefab/Lottery/LotteryPackRowElemR";
	const string kResPathElem = "2D_WC/Prefab/Lottery/LotteryPackRowElem";

	[SerializeField] UITable _uitable;
	[SerializeField] Transform _trTable;
	
	public LotteryPackScrollView()
	{
	}

	public void Refresh( List<heroCharaParameter> srList, List<heroCharaParameter> rareList )
	{
		// Rows from an earlier call are removed first, so calling Refresh again replaces the list
		// instead of adding to it.
		NGUITools.DestroyChildren( _trTable );

		int i = 0;
		{// SR用
			var elem = WidgetUtil.Create<Transform>( kResPathSR, _trTable.gameObject );
			// For example, with two SR entries the SR header is 0000, the entries are 0001 and
			// 0002, and the R header becomes 0003.
			elem.name = string.Format("{0:D4}", i);
			i++;
		}

		foreach ( var item in srList )
		{
			var item_comp = WidgetUtil.Create<LotteryPackRowElem>( kResPathElem, _trTable.gameObject );
			item_comp.name = string.Format("{0:D4}", i);

			item_comp.Refresh( item );
			i++;
		}

		{// R用
			var elem = WidgetUtil.Create<Transform>( kResPathR, _trTable.gameObject );
			elem.name = string.Format("{0:D4}", i);
			i++;
		}

		foreach ( var item in rareList )
		{
			var item_comp = WidgetUtil.Create<LotteryPackRowElem>( kResPathElem, _trTable.gameObject );
			item_comp.name = string.Format("{0:D4}", i);

			item_comp.Refresh( item );
			i++;
		}
		
		// Reposition runs only after every row exists, so the layout is computed once for the
		// final set.
		_uitable.Reposition();
	}

	void Reset()
	{
		_uitable = WidgetUtil.GetComponentInChildrenWarn<UITable>( this );
		_trTable = _uitable.transform;
	}
 }
