/*
 * Describes the shop catalogs the server sends: premium stone packs with incentives and monthly
 * passes, regular goods in daShopItem, and the Shimatora exchange list. Times are compared with
 * DataManager.getServerTime(). A start, end or limit of -1 means that bound does not apply. The
 * enable properties combine a sold-out check with the sale window. daShopItem finds goods by id or
 * title and tests whether an enabled product contains an item. FindItemArr filters the exchange
 * list by kind into a list the caller owns, then sorts it for display.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class StoneIncentive 
{
	public string msg;
	public string msg_detail;
	public int start;
	public int end;
	public int icon;
}

[System.Serializable]
public class MonthlyItemParam 
{
	public int id;
	public int monthly_type;
	public int start;
	public string detail_text;
	// 約款系でもらえるもの Login system
	public MonthlyItemDetail[] login_bonus;
	// 購入時にもらえるもの Immeditate
	public MonthlyItemDetail[] immeditate_list;
	// 毎日貰えるもの　Continuous
	public MonthlyItemDetail[] continuous_list;
	// 効果一覧 Immeditate
	public MonthlyItemEffect immediate_effect;
	// 永続効果一覧 Immeditate
	public MonthlyItemEternalEffect immediate_eternal_effect;
}

[System.Serializable]
public class MonthlyItemDetail 
{
	public int id;
	public int sub_id;
	public int val;
	public int receivelimit;
	public int option_val;
	public string option_type;
	public TreasureKind type;
}

[System.Serializable]
public class MonthlyItemEffect
{
	public int player_exp;
	public int revenant_ext;
	public int discount_ap;
	public int ap_limit_up;
	public int skip_ticket_limit_up;
	public int skip_ticket_bonus;
}

[System.Serializable]
public class MonthlyItemEternalEffect
{
	public int extend_card_max;
	public int extend_weapon_max;
}

[System.Serializable]
public class ShopStoneDetailInfo {
	public string name;
	public string price;
	public string itemid;
	public int itemnum;
	public int foxid;
	public int monthly_type;
	public int icon;
	public string sale;	// 商品金装備
	public string bonus;	// 限定ボーナス装備
	public int incentive_left_cnt;
	public bool enable;
	public bool monthly_enable;
	public StoneIncentive incentive;
	public MonthlyItemParam monthly_param;
	
	
	public bool isSaleItem {get{return (sale!=null && sale.Length>0);}}
	/// <summary>
	/// 今セールしているかどうか
	/// </summary>
	/// <value><c>true</c> if on sale now; otherwise, <c>false</c>.</value>
	public bool onSaleNow
	{
		get
		{
			// Only the incentive's end is checked. A positive end later than the current server
			// time means on sale; an end of 0 or a missing incentive means not on sale.
			if(incentive!=null && incentive.end>0 && incentive.end>DataManager.getServerTime())
			{
				return true;
			}

			return false;
		}
	}

	public bool isMonthlyItem { get { return monthly_type != 0; } }
	/// <summary>
	/// Only monthly types 2 and 4 count as continuous; any other non-zero type is monthly but not
	/// continuous.
	/// </summary>
	public bool isMonthyContinuosItem { get { return monthly_type == 4 || monthly_type == 2; } }
}

[System.Serializable]
public class daStoneShopItem {
	public ShopStoneDetailInfo[] itemlist;
}


[System.Serializable]
public class ShopItemDesc {

	public enum ResetType
	{
		None = -1,
		Month = 2,
		Week = 4,
		Date = 5,
	}

	public int	 goods_id;
	public string title;
	public string text;
	public string img;
	public int	 start;
	public int	 end;
	public int next_reset;
	public int	 limit;
	// ゴールドの場合コストになります
	public int price;
	public int bought;
	public BadgeType icon_type;
	public PaymentType payment_type;
	public bool new_flag;
	public ItemDetail[] item_list;
	public ResetType reset_type;

/// <summary>
/// 期間限定商品の場合true　時間で判断なので、売り切れ商品の判断などが入っていないことに注意
/// </summary>
/// <returns></returns>
	public bool IsLimitedTime()
	{
		if (start != -1 && end != -1) {
			return true;
		}
		return false;
	}
	
/// <summary>
/// 数制限がある商品
/// </summary>
/// <returns>The limited product.</returns>
	public bool IsLimitedProduct()
	{
		// A limit of 0 counts as limited here, although enable treats only positive limits as sold
		// out.
		if (limit != -1) {
			return true;
		}
		return false;
	}

	public bool enable
	{
		get {
			
			// 売り切れ
			if (limit > 0 && bought >= limit) {
				// For example, limit 3 with bought 3 is sold out, while limit 0 or -1 never is.
				return false;
			}
			
			// 購入可能な時間ではない
			var serverTime = DataManager.getServerTime();
			// With start 1000, a server time of 999 is refused and 1000 passes. end is inclusive
			// too, so a time equal to end is still buyable. A negative start or end skips its
			// check.
			if( start >= 0 && start > serverTime ) {
				return false;
			}
			//購入期限切れ
			if( end >= 0 && end < serverTime ) {
				return false;
			}
			
			return true;
		}
	}
};

/// <summary>
/// 購入ダイヤモンド変換リスト
/// 同じ構造体になるので…
/// </summary>
[System.Serializable]
public class ShopStoneDigestInfo
{
	public string id;
	public string sale;
	public string bonus;
	public bool monthly_enable;
	public bool enable;
	public int monthly_type;
	public int fox;
	public int incentive_left_cnt;
	public int icon;
	public StoneIncentive incentive;
	public MonthlyItemParam monthly_param;
}
[System.Serializable]
public class purchaseItem
{
	public ShopStoneDigestInfo[] list;
	public int	 validtime;
	public int limit;
	public bool sale;

	public string[] GetItems()
	{
		// Collects the id of each entry in list order; list must not be null.
		List<string> args = new List<string>();
		foreach(var arg in list)
		{
			args.Add(arg.id);
		}
		return args.ToArray();
	}
}

[System.Serializable]
public class daShopItem {
 	public ShopItemDesc[] list;
	public int	 validtime;
	// リアルマネー課金(直接引いてくるので、ipAddがサーバからどうなっているか不明　
	public purchaseItem purchase;
	public MonthlyItemParam[] purchaseMonthly;

	/// <summary>
	/// Finds the item by goods I.
	/// </summary>
	/// <returns>The item by goods I.</returns>
	/// <param name="goods_id">Goods I.</param>
	public ShopItemDesc findItemByGoodsID(int goods_id)
	{
		// Linear scan that returns the first item with this goods_id, or null; list must be set.
		foreach (var item in list) {
			if (item.goods_id == goods_id) {
				return item;
			}
		}
		return null;
	}	
	
	/// <summary>
	/// Finds the item by title.
	/// </summary>
	/// <returns>The item by title.</returns>
	/// <param name="title">Title.</param>
	public ShopItemDesc findItemByTitle(string title)
	{
		// Titles are compared with string equality, so case and spacing must match exactly.
		foreach (var item in list) {
			if (item.title == title) {
				return item;
			}
		}
		return null;
	}

	public bool isItemBuyable(ItemCode code)
	{
		foreach (var item in list) {
			// Disabled goods are skipped, so a product that is sold out or outside its window does
			// not count even if it contains the item.
			if (item.enable) {
				foreach (var insideItem in item.item_list) {
					// Only entries of kind item match, and their id must equal the ItemCode's
					// integer value; an entry of another kind with the same id does not count.
					if (insideItem.type == TreasureKind.item && insideItem.id == (int)code) {
						return true;
					}
				}
			}
		}
		return false;
	}

	public MonthlyItemParam GetMonthlyItem(int id)
	{
		MonthlyItemParam ret = null;
		if (purchaseMonthly != null) {
			// Returns null both when purchaseMonthly is missing and when no pass has this id.
			ret = Array.Find(purchaseMonthly, p => p.id == id);
		}
		return ret;
	}
};

[System.Serializable]
public class ShimatoraItemDesc {

	public enum GoodsType {
		item = 0,
		item_rm,
		chara_rm,
		fragment,
		gadget,
	}
	
	public TreasureKind type;
	public int	 id ;
	public int val;
	public int limit;
	public int price;
	public int bought;
	public GoodsType goods_type;
	public int goods_id;
	
	/// <summary>
	/// With the -1 defaults, IsLimitedTime stays false unless both bounds are set, and enable
	/// applies no time bounds.
	/// </summary>
	public int start = -1;
	public int end = -1;

	/// <summary>
	/// 幻影のPtを利用する商品か
	/// </summary>
	/// <returns><c>true</c>, if need shimatora p was ised, <c>false</c> otherwise.</returns>
	public bool IsNeedShimatoraPt()
	{
		return IsNeedShimatoraPt(this.goods_type);
	}

	public static bool IsNeedShimatoraPt(GoodsType type)
	{
		// Only item and gadget goods cost Shimatora points; FindItemArr uses this for the
		// ShimatoraPt search.
		return type == GoodsType.item || type == GoodsType.gadget;
	}


	/// <summary>
	/// 期間限定商品の場合true　時間で判断なので、売り切れ商品の判断などが入っていないことに注意
	/// </summary>
	/// <returns></returns>
	public bool IsLimitedTime()
	{
		if (start != -1 && end != -1) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 数制限がある商品
	/// </summary>
	/// <returns>The limited product.</returns>
	public bool IsLimitedProduct()
	{
		if (limit != -1) {
			return true;
		}
		return false;
	}

	public bool enable
	{
		get {
			
			// 売り切れ
			if (limit > 0 && bought >= limit) {
				return false;
			}
			
			// 購入可能な時間ではない
			var serverTime = DataManager.getServerTime();
			if( start >= 0 && start > serverTime ) {
				return false;
			}
			//購入期限切れ
			if( end >= 0 && end < serverTime ) {
				return false;
			}
			
			return true;
		}
	}
}

[System.Serializable]
public class daShimatoraItemList {
	public ShimatoraItemDesc[] list;

	public enum SearchType
	{
		RevenantMemory	= 0,
		ShimatoraPt		= 1,
		Fragment		= 2,
	}

	public void FindItemArr(SearchType kind, List<ShimatoraItemDesc> retList)
	{
		// The caller's list is emptied first, so none of its earlier contents survive into the
		// result.
		retList.Clear();
		
		if( kind == SearchType.RevenantMemory ) {

			Array.ForEach(list, p=>{	
				if(p.goods_type == ShimatoraItemDesc.GoodsType.chara_rm || p.goods_type == ShimatoraItemDesc.GoodsType.item_rm ) {
					retList.Add(p);
				}
			});
			
		}
		else if( kind == SearchType.ShimatoraPt ) {
			
			Array.ForEach(list, p=>{
				if(p.IsNeedShimatoraPt()) {
					retList.Add(p);
				}
			});
			
		}
		else {

			// Any kind other than RevenantMemory and ShimatoraPt, such as Fragment, takes this
			// branch.
			Array.ForEach(list, p=>{	
				if( p.goods_type == ShimatoraItemDesc.GoodsType.fragment ) {
					retList.Add(p);
				}
			});
			
		}
		
		/*
		 * ソート方法
			期間限定商品を優先。
			それ以外は、種類の優先度順（カード > 武器 > ガジェット > アイテム > 他）
			なおかつ、  値段が高い順
			なおかつ、id 若い順
		 */
		
		retList.Sort( (a, b)=>
		         {
			// 期間限定商品があれば優位に立たせる
			var _aLimitedTime = a.IsLimitedTime() ? 1 : 0;
			var _bLimitedTime = b.IsLimitedTime() ? 1 : 0;
			if (_aLimitedTime != _bLimitedTime) {
				// Sorting the 0/1 flag in descending order puts limited-time goods first.
				return _bLimitedTime.CompareTo(_aLimitedTime);
			}

			// アイテムのアイコンカテゴリでのソート
			var _aShowingPriority = GetPrioirty(a.type);
			var _bShowingPriority = GetPrioirty(b.type);
			if (_aShowingPriority != _bShowingPriority) {
				// Higher priority comes first: a card (10) sorts before a gadget (8), and kinds
				// with no case get -1 and go last.
				return _bShowingPriority.CompareTo(_aShowingPriority);
			}
			 
			// 値段が違う場合
			if (a.price != b.price) {
				// Among equal kinds the dearer item comes first, for example price 500 before 300;
				// equal prices fall back to ascending id.
				return b.price.CompareTo(a.price);
			}
				
			// idの優劣チェック
			return a.id.CompareTo(b.id);
	    });

	}

	private int GetPrioirty(TreasureKind type)
	{
		// greatbattle_item ranks highest at 11, and any kind not listed falls to -1, below every
		// listed kind.
		switch (type) {
			case TreasureKind.greatbattle_item:
				return 11;

			case TreasureKind.card:
				return 10;

			case TreasureKind.weapon:
				return 9;
				
			case TreasureKind.gadget:
				return 8;
				
			case TreasureKind.item:
				return 5;
				
			case TreasureKind.card_lb:
				return 4;
				
			case TreasureKind.card_rf:
				return 3;
			
			default:
				return -1;
		}
	}

};
