/*
 * Builds the scrollable list of items the player holds. Refresh collects one ItemDetail each for
 * the stone total, a fixed set of item codes, each core and a small id range, skipping anything
 * with a count below one. It then sizes the scroll view and refreshes one row per entry in that
 * order. AwakeImpl runs Refresh once; InitElem connects each row's clicks to this list, which
 * forwards them to the callbacks given in Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptionItemList : CommonScrollViewBase<OptionItemElem>
{	
	/// ViewのInitで使用する情報
	public struct InitDesc
	{
		public Action<ItemDetailParam>	_onClickUseCallback;
		public Action<ItemDetailParam>	_onClickExplanation;
	}

	//==============================================================================
	// 変数
	//==============================================================================

	// 初期化情報
	private InitDesc _initdesc = new InitDesc();
	// Cubeデータ
	private	List<ItemDetail>	_itemDetailList = new List<ItemDetail>();

	//==============================================================================
	// 関数
	//==============================================================================
	public void Init( InitDesc desc )
	{
		_initdesc = desc;
	}

	// リフレッシュ
	public void Refresh()
	{
		PlayerInfo info = DataManager.user.player;

		// ストーンのセット
		_itemDetailList.Clear();
		// The stone row carries only its kind and the ECubeTotal count; it has no id.
		if(info.ECubeTotal >= 1)
		{
			ItemDetail stone_item = new ItemDetail();
			stone_item.type = TreasureKind.stone;
			stone_item.val = info.ECubeTotal;

			_itemDetailList.Add(stone_item);
		}

		// 各アイテムを取得(ハードコーディング極まってるが。。)
		if(info.GetOwnItem(ItemCode.STAMINA_DRINK) >= 1)
		{
			// スタミナ
			ItemDetail stamina_item = new ItemDetail();
			// Fixed item codes are added in this order, which is also their order on screen, after
			// the stone row.
			stamina_item.type = TreasureKind.item;
			stamina_item.id = (int)ItemCode.STAMINA_DRINK;
			stamina_item.val = info.GetOwnItem(ItemCode.STAMINA_DRINK);
			_itemDetailList.Add(stamina_item);
		}
		if(info.GetOwnItem(ItemCode.STAMINA_DRINK10) >= 1)
		{
			// スタミナ
			ItemDetail stamina_item = new ItemDetail();
			stamina_item.type = TreasureKind.item;
			stamina_item.id = (int)ItemCode.STAMINA_DRINK10;
			stamina_item.val = info.GetOwnItem(ItemCode.STAMINA_DRINK10);
			_itemDetailList.Add(stamina_item);
		}
		if(info.GetOwnItem(ItemCode.GACHA_TICKET) >= 1)
		{
			// ガチャチケット
			ItemDetail ticket_item = new ItemDetail();
			ticket_item.type = TreasureKind.item;
			ticket_item.id = (int)ItemCode.GACHA_TICKET;
			ticket_item.val = info.GetOwnItem(ItemCode.GACHA_TICKET);
			_itemDetailList.Add(ticket_item);
		}
		if (info.GetOwnItem(ItemCode.SEARCH_TICKET) >= 1)
		{
			// 探索チケット
			ItemDetail ticket_item = new ItemDetail();
			ticket_item.type = TreasureKind.item;
			ticket_item.id = (int)ItemCode.SEARCH_TICKET;
			ticket_item.val = info.GetOwnItem(ItemCode.SEARCH_TICKET);
			_itemDetailList.Add(ticket_item);
		}
		if(info.GetOwnItem(ItemCode.RAID_SKIP) >= 1)
		{
			// レイドスキップ
			ItemDetail item = new ItemDetail();
			item.type = TreasureKind.item;
			item.id = (int)ItemCode.RAID_SKIP;
			item.val = info.GetOwnItem(ItemCode.RAID_SKIP);
			_itemDetailList.Add(item);
		}
		if(info.GetOwnItem(ItemCode.VIP_PT) >= 1)
		{
			// VIP
			ItemDetail item = new ItemDetail();
			item.type = TreasureKind.item;
			item.id = (int)ItemCode.VIP_PT;
			item.val = info.GetOwnItem(ItemCode.VIP_PT);
			_itemDetailList.Add(item);
		}
		// コア
		if(info.core != null && info.core.Count > 0)
		{
			// Each core becomes its own row; cores with a zero count are skipped.
			foreach(var core in info.core)
			{
				if (core.Cnt == 0)
				{
					continue;
				}
				
				ItemDetail core_item = new ItemDetail();
				core_item.type = TreasureKind.potential_item;
				core_item.id = core.ID;
				core_item.val = core.Cnt;

				_itemDetailList.Add(core_item);
			}
		}

		//増えたアイテム系を足す
		for(int ii = 200001; ii < 200004 ; ii++)
		{
			// Covers ids 200001, 200002 and 200003, since the upper bound is exclusive.
			if(info.GetOwnItem(ii) >= 1)
			{
				//　使用できるアイテム以下の条件で表示。
				ItemDetail item = new ItemDetail();
				item.type = TreasureKind.item;
				item.id = ii;
				item.val = info.GetOwnItem(ii);
				item.isClosed = false;  //OptionItem管理では全て表示で対応。（今後はわからぬが）

				_itemDetailList.Add(item);
			}
		}

		// Rows are then indexed from 0 to count-1, which assumes CreateScrollView provides at
		// least that many elements in _elemList.
		CreateScrollView(_itemDetailList.Count);
		for(int i = 0; i < _itemDetailList.Count; i++)
		{
			ItemDetail data = _itemDetailList[i];
			OptionItemElem list = _elemList[i];
			list.Refresh(data);
		}
	}

	protected override void AwakeImpl()
	{
		base.AwakeImpl();
		
		// The list reflects the data at creation time; later changes show only after Refresh is
		// called again.
		Refresh();
	}

	/// GetResPath
	protected override string GetResPath()
	{
		return OptionItemElem.kResPath;
	}

	/// 初期化
	protected override void InitElem(int idx)
	{
		base.InitElem(idx);
		
		var obj = _elemList[idx];
		OptionItemElem.InitDesc desc;
		desc = new OptionItemElem.InitDesc();

		// Rows call this list's forwarders, which read _initdesc at click time, so Init on the
		// list can come after the rows are built.
		desc._onClickExplanation = OnClickExplanation;
		desc._onClickUseCallback = OnClickUse;
		obj.Init(desc);
	}

	private void OnClickExplanation(ItemDetailParam param)
	{
		if( _initdesc._onClickExplanation != null )
		{
			_initdesc._onClickExplanation(param);
		}
	}

	private void OnClickUse(ItemDetailParam param)
	{
		if( _initdesc._onClickUseCallback != null )
		{
			_initdesc._onClickUseCallback(param);
		}
	}
}
