/*
 * Turns an ItemDetail reward (a kind, an id and a count) into the text the UI shows: names,
 * counts, descriptions, sprite names for cards, treasure boxes and category icons, and the asset
 * bundle name and folder of an icon texture. Most static methods switch on TreasureKind, look the
 * id up in the matching DataManager table and fall back to fixed text when the lookup returns
 * null. Refresh runs these lookups once and stores the results in the public fields, so those
 * fields are only current after a Refresh with a non-null item. The GetRewardAlignMessage
 * overloads merge reward lists into rows for an AlignWindow.
 */
using System.Collections.Generic;

/// <summary>
/// Instances hold one cached ItemDetail plus its precomputed display strings; every other member is
/// static and works on any ItemDetail or kind/id pair.
/// </summary>
public class ItemDetailParam
{
	/// <summary>
	/// Selects the sprite variant: Small picks the "_00" names and Large the "_01" names, both in
	/// the card tables below and in GetCategoryIconName.
	/// </summary>
	public enum IconType
	{
		Small,
		Large
	}

	public string _iconName;

	/// <summary>
	/// Treasure box sprite for the item's TreasureType; Refresh always stores the closed variant.
	/// </summary>
	public string _treasureBoxName;

	/// <summary>
	/// Small and large category icon sprite names; null when the kind and code have no category
	/// icon.
	/// </summary>
	public string _categoryIconName;

	public string _categoryIconLarge;

	/// <summary>
	/// Asset bundle file name and folder of the icon texture; both are null for kinds with no
	/// bundled icon, such as item and stone.
	/// </summary>
	public string _assetbundleName;

	public string _assetbundlePath;

	/// <summary>
	/// Display name, with a "×count" suffix when the count is 2 or more.
	/// </summary>
	public string _showName;

	public string _itemName;

	/// <summary>
	/// Description text; null for kinds that GetItemComment does not handle.
	/// </summary>
	public string _itemComment;

	/// <summary>
	/// Unit text from the item master; empty for every kind except item.
	/// </summary>
	public string _unitName;

	public string _itemGetMessage;

	/// <summary>
	/// Last ItemDetail passed to Refresh, possibly null; GetItemDetail, GetItemCode and the
	/// instance IsExistAssetbundleTexture read it.
	/// </summary>
	private ItemDetail _cachedItem;

	/// <summary>
	/// Closed treasure box sprites indexed by (int)TreasureType. Index 0 holds null, so type 0
	/// yields no sprite, and any value above 4 throws IndexOutOfRangeException.
	/// </summary>
	private static readonly string[] s_treasureboxNameLarge = new string[5] { null, "com_icon_box_03_01", "com_icon_box_02_01", "com_icon_box_01_01", "com_icon_box_00_01" };

	/// <summary>
	/// Open box sprites, indexed the same way as the closed table.
	/// </summary>
	private static readonly string[] s_treasureboxNameLargeOpen = new string[5] { null, "com_icon_box_03_02", "com_icon_box_02_02", "com_icon_box_01_02", "com_icon_box_00_02" };

	/// <summary>
	/// Small card sprites indexed by (int)TreasureType like the box tables; the ItemDetail overload
	/// of GetSpriteNameCard first maps high types onto this table through the card's rarity.
	/// </summary>
	private static readonly string[] s_cardNameSmall = new string[5] { null, "com_icon_cardrarity03_00", "com_icon_cardrarity02_00", "com_icon_cardrarity01_00", "com_icon_cardrarity01_00" };

	private static readonly string[] s_cardNameLarge = new string[5] { null, "com_icon_cardrarity03_01", "com_icon_cardrarity02_01", "com_icon_cardrarity01_01", "com_icon_cardrarity00_01" };

	/// <summary>
	/// Large stone icon sprite name; it equals what GetCategoryIconName builds for
	/// TreasureKind.stone with IconType.Large, "com_icon_ecube_" plus "01".
	/// </summary>
	public const string kFileNameStoneL = "com_icon_ecube_01";

	private const string kAchievePtName = "戦功ポイント";

	private const string kWeaponMaterialName = "武器素材";

	private const string kWeaponName = "武器";

	private const string kFragmentName = "フラグメント";

	private const string kCoreName = "コア";

	private const string kUnknownName = "不明なアイテム";

	private const string kNotFound = "not found";

	/// <summary>
	/// Any TreasureType of 4 or more is replaced by a slot computed from rarity. The rarity comes
	/// from the hero master for card items and from the reinforce master for every other kind.
	/// </summary>
	public static string GetSpriteNameCard(ItemDetail item, IconType e)
	{
		TreasureType treasureType = item.treasure;
		if ((int)treasureType >= 4)
		{
			int rarity = 0;
			if (item.type == TreasureKind.card)
			{
				// A missing master entry throws NullReferenceException here and on the reinforce
				// branch, since the result is dereferenced without a null check.
				rarity = DataManager.hero.get(item.id).rarity;
			}
			else
			{
				heroCharaReinParam reinforce = DataManager.hero.getReinforce(item.id);
				rarity = reinforce.rarity;
			}
			// The +1 skips the null slot at index 0 of the card tables; for example, a rarity
			// index of 2 selects slot 3.
			treasureType = (TreasureType)(CardInfo.GetRarityIndex(rarity) + 1);
		}
		return GetSpriteNameCard(treasureType, e);
	}

	/// <summary>
	/// Indexes the small or large card table directly by type, so type 0 yields null.
	/// </summary>
	public static string GetSpriteNameCard(TreasureType type, IconType e)
	{
		if (e == IconType.Small)
		{
			return s_cardNameSmall[(int)type];
		}
		return s_cardNameLarge[(int)type];
	}

	public ItemDetail GetItemDetail()
	{
		return _cachedItem;
	}

	/// <summary>
	/// Only the item kind carries an ItemCode, so its id is cast straight across and every other
	/// kind gives UNDEFINED. _cachedItem is dereferenced, so this throws until Refresh has stored a
	/// non-null item.
	/// </summary>
	public ItemCode GetItemCode()
	{
		if (_cachedItem.type == TreasureKind.item)
		{
			return (ItemCode)_cachedItem.id;
		}
		return ItemCode.UNDEFINED;
	}

	/// <summary>
	/// A texture exists only for kinds that GetAssetbundlePath maps to a folder; a null item gives
	/// false.
	/// </summary>
	public static bool IsExistAssetbundleTexture(ItemDetail item)
	{
		if (item != null)
		{
			return IsExistAssetbundleTexture(item.type);
		}
		return false;
	}

	public static bool IsExistAssetbundleTexture(TreasureKind kind)
	{
		return GetAssetbundlePath(kind) != null;
	}

	/// <summary>
	/// Checks the cached item, so it returns false after Refresh(null).
	/// </summary>
	public bool IsExistAssetbundleTexture()
	{
		return IsExistAssetbundleTexture(_cachedItem);
	}

	/// <summary>
	/// Caches the item and recomputes every display field from the master data. With a null item
	/// only the cache changes, so the string fields keep the previous item's values.
	/// </summary>
	public void Refresh(ItemDetail item)
	{
		_cachedItem = item;
		if (item != null)
		{
			_itemName = GetItemName(item);
			_showName = GetShowName(item);
			_itemComment = GetItemComment(item);
			_unitName = GetUnitName(item);
			// item.treasure indexes the box table directly, so it must lie in 0..4 or this throws.
			_treasureBoxName = GetTreasureboxName(item.treasure, isOpen: false);
			_categoryIconName = GetCategoryIconName(item, IconType.Small);
			_categoryIconLarge = GetCategoryIconName(item, IconType.Large);
			_assetbundleName = GetAssetbundleName(item);
			_assetbundlePath = GetAssetbundlePath(item.type);
			_itemGetMessage = GetRewardMessage(item);
		}
	}

	/// <summary>
	/// Name without a count; a null item throws.
	/// </summary>
	public static string GetItemName(ItemDetail item)
	{
		return GetItemName(item.type, item.id);
	}

	/// <summary>
	/// Looks up the name for each kind. Card, chara and fragment kinds return "not found" when the
	/// master entry is missing. Weapon, core and great-battle kinds return a fixed fallback label
	/// instead, and so does any kind without a case, event_point included.
	/// </summary>
	public static string GetItemName(TreasureKind kind, int id)
	{
		switch (kind)
		{
		case TreasureKind.fragment_item:
		{
			RaidFragment fragment = DataManager.raid.GetFragment(id);
			if (fragment != null)
			{
				return fragment.name;
			}
			return "not found";
		}
		case TreasureKind.card:
		{
			heroCharaParameter heroCharaParameter = DataManager.hero.get(id);
			if (heroCharaParameter != null)
			{
				return heroCharaParameter.name;
			}
			return "not found";
		}
		case TreasureKind.card_lb:
		{
			heroCharaLBParam limitBreak = DataManager.hero.getLimitBreak(id);
			if (limitBreak != null)
			{
				return limitBreak.name;
			}
			return "not found";
		}
		case TreasureKind.card_rf:
		{
			heroCharaReinParam reinforce = DataManager.hero.getReinforce(id);
			if (reinforce != null)
			{
				return reinforce.name;
			}
			return "not found";
		}
		case TreasureKind.chara:
		{
			liveCharaParameter liveCharaParameter = DataManager.live.get(id);
			if (liveCharaParameter != null)
			{
				return liveCharaParameter.name;
			}
			return "not found";
		}
		// There is no fallback here: whatever DataManager.item.GetName returns for an unknown id
		// is passed through.
		case TreasureKind.item:
			return DataManager.item.GetName(id);
		// The stone kind needs no lookup; its name is a fixed literal.
		case TreasureKind.stone:
			return "E\u30ad\u30e5\u30fc\u30d6";
		case TreasureKind.weapon:
		{
			daWeapon weapon = DataManager.weapon;
			weaponParameter weaponParameter = weapon.get(id);
			if (weaponParameter != null)
			{
				return weaponParameter.name;
			}
			return "\u4e0d\u660e\u306a\u30a2\u30a4\u30c6\u30e0";
		}
		case TreasureKind.potential_item:
		{
			CoreParam coreParam = DataManager.core.GetCoreParam(id);
			if (coreParam != null)
			{
				return coreParam.name;
			}
			return "\u4e0d\u660e\u306a\u30a2\u30a4\u30c6\u30e0";
		}
		case TreasureKind.greatbattle_item:
		{
			GreatBattle.MasterData.Item item = DataManager.greatBattle.GetItem(id);
			if (item != null)
			{
				return item.name;
			}
			return "\u4e0d\u660e\u306a\u30a2\u30a4\u30c6\u30e0";
		}
		case TreasureKind.greatbattle_dice:
		{
			GreatBattle.MasterData.Dice dice = DataManager.greatBattle.GetDice(id);
			if (dice != null)
			{
				return dice.name;
			}
			return "\u4e0d\u660e\u306a\u30a2\u30a4\u30c6\u30e0";
		}
		default:
			return "\u4e0d\u660e\u306a\u30a2\u30a4\u30c6\u30e0";
		}
	}

	public static string GetShowName(ItemDetail item)
	{
		return GetShowName(item.type, item.id, item.val);
	}

	/// <summary>
	/// Works like GetItemName but appends the count through ProcMultiply. When a lookup fails,
	/// card, chara and great-battle kinds return "not found" without a count, while weapon,
	/// fragment and core kinds show a generic kind label with the count. event_point always shows a
	/// fixed label with no count.
	/// </summary>
	public static string GetShowName(TreasureKind kind, int id, int val)
	{
		switch (kind)
		{
		case TreasureKind.card:
		{
			heroCharaParameter heroCharaParameter = DataManager.hero.get(id);
			if (heroCharaParameter != null)
			{
				return ProcMultiply(heroCharaParameter.name, val);
			}
			return "not found";
		}
		case TreasureKind.card_lb:
		{
			heroCharaLBParam limitBreak = DataManager.hero.getLimitBreak(id);
			if (limitBreak != null)
			{
				return ProcMultiply(limitBreak.name, val);
			}
			return "not found";
		}
		case TreasureKind.card_rf:
		{
			heroCharaReinParam reinforce = DataManager.hero.getReinforce(id);
			if (reinforce != null)
			{
				return ProcMultiply(reinforce.name, val);
			}
			return "not found";
		}
		case TreasureKind.chara:
		{
			liveCharaParameter liveCharaParameter = DataManager.live.get(id);
			if (liveCharaParameter != null)
			{
				return ProcMultiply(liveCharaParameter.name, val);
			}
			return "not found";
		}
		case TreasureKind.item:
			return ProcMultiply(DataManager.item.GetName(id), val);
		case TreasureKind.event_point:
			return "\u6226\u529f\u30dd\u30a4\u30f3\u30c8";
		case TreasureKind.stone:
			return ProcMultiply("E\u30ad\u30e5\u30fc\u30d6", val);
		case TreasureKind.weapon:
		{
			daWeapon weapon = DataManager.weapon;
			weaponParameter weaponParameter = weapon.get(id);
			if (weaponParameter != null)
			{
				return ProcMultiply(weaponParameter.name, val);
			}
			return ProcMultiply("武器", val);
		}
		case TreasureKind.fragment_item:
		{
			RaidFragment fragment = DataManager.raid.GetFragment(id);
			if (fragment != null)
			{
				return ProcMultiply(fragment.name, val);
			}
			return ProcMultiply("フラグメント", val);
		}
		case TreasureKind.potential_item:
		{
			CoreParam coreParam = DataManager.core.GetCoreParam(id);
			if (coreParam != null)
			{
				return ProcMultiply(coreParam.name, val);
			}
			return ProcMultiply("コア", val);
		}
		case TreasureKind.greatbattle_item:
		{
			GreatBattle.MasterData.Item item = DataManager.greatBattle.GetItem(id);
			if (item != null)
			{
				return ProcMultiply(item.name, val);
			}
			return "not found";
		}
		case TreasureKind.greatbattle_dice:
		{
			GreatBattle.MasterData.Dice dice = DataManager.greatBattle.GetDice(id);
			if (dice != null)
			{
				return ProcMultiply(dice.name, val);
			}
			return "not found";
		}
		default:
			return ProcMultiply("不明なアイテム", val);
		}
	}

	/// <summary>
	/// Item, core and great-battle kinds read a comment from their masters, stone reads its text
	/// from the Message table, and the fragment case returns the fragment's name. Card, chara,
	/// weapon and any unlisted kind return null.
	/// </summary>
	private string GetItemComment(ItemDetail item)
	{
		switch (item.type)
		{
		case TreasureKind.item:
			return DataManager.item.GetComment(item.id);
		case TreasureKind.fragment_item:
		{
			RaidFragment fragment = DataManager.raid.GetFragment(item.id);
			if (fragment != null)
			{
				return fragment.name;
			}
			return "not found";
		}
		case TreasureKind.potential_item:
		{
			CoreParam coreParam = DataManager.core.GetCoreParam(item.id);
			if (coreParam != null)
			{
				return coreParam.comment;
			}
			return "not found";
		}
		case TreasureKind.greatbattle_item:
		{
			GreatBattle.MasterData.Item item2 = DataManager.greatBattle.GetItem(item.id);
			if (item2 != null)
			{
				return item2.comment;
			}
			return "not found";
		}
		case TreasureKind.stone:
			return Message.Get(Message.GameInfo.ECubeExplanation);
		default:
			return null;
		}
	}

	/// <summary>
	/// isOpen selects the open or closed table, and the type indexes it directly, so type 0 gives
	/// null.
	/// </summary>
	public static string GetTreasureboxName(TreasureType type, bool isOpen)
	{
		if (isOpen)
		{
			return s_treasureboxNameLargeOpen[(int)type];
		}
		return s_treasureboxNameLarge[(int)type];
	}

	/// <summary>
	/// The id is cast to ItemCode for every kind. Only the item branch compares it with item codes,
	/// and the great-battle branch casts it back to an int id.
	/// </summary>
	public static string GetCategoryIconName(ItemDetail item, IconType iconType)
	{
		return GetCategoryIconName(item.type, (ItemCode)item.id, iconType);
	}

	/// <summary>
	/// Builds a category sprite from a prefix plus "00" for Small or "01" for Large; for example,
	/// MONEY with Large gives "com_icon_money_01". Returns null when no prefix applies: kinds
	/// without a case, item codes matching none of the tests, and great-battle items missing from
	/// the master.
	/// </summary>
	public static string GetCategoryIconName(TreasureKind kind, ItemCode code, IconType iconType)
	{
		string text = null;
		switch (kind)
		{
		case TreasureKind.card:
		case TreasureKind.card_rf:
		case TreasureKind.card_lb:
			text = "com_icon_wepon_";
			break;
		case TreasureKind.item:
			if (code == ItemCode.MONEY)
			{
				text = "com_icon_money_";
				break;
			}
			if (code == ItemCode.GACHA_COIN)
			{
				text = "com_icon_gachapoint_";
				break;
			}
			if (code == ItemCode.SHIMATORA_PT)
			{
				text = "com_icon_sp_";
				break;
			}
			if (code == ItemCode.STAMINA_DRINK)
			{
				text = "com_icon_stamina_";
				break;
			}
			if (code == ItemCode.STAMINA_DRINK10)
			{
				text = "com_icon_stamina_10_";
				break;
			}
			if (code == ItemCode.TOKEN_ITEM)
			{
				text = "com_icon_memoy_";
				break;
			}
			if (code == ItemCode.GACHA_TICKET)
			{
				text = "com_icon_ticket_";
				break;
			}
			if (code == ItemCode.SEARCH_TICKET)
			{
				text = "com_icon_searchticket_";
				break;
			}
			if (code == ItemCode.RAID_SKIP)
			{
				text = "com_icon_raidskip_";
				break;
			}
			if (code == ItemCode.VIP_PT)
			{
				text = "com_icon_sp_";
				break;
			}
			// This half-open range admits only code 311001.
			if (code >= (ItemCode)311001 && code < (ItemCode)311002)
			{
				text = "com_icon_gbtticket_";
				break;
			}
			// Codes 200001 to 200003 map to numbered key sprites. For example, 200002 gives offset
			// 1, the prefix "com_icon_key_01_" and the small name "com_icon_key_01_00".
			if (code >= (ItemCode)200001 && code < (ItemCode)200004)
			{
				text = "com_icon_key_0" + ((int)(code - 200001)).ToString() + "_";
				break;
			}
			text = null;
			break;
		case TreasureKind.stone:
			text = "com_icon_ecube_";
			break;
		case TreasureKind.greatbattle_item:
		{
			GreatBattle.MasterData.Item item = DataManager.greatBattle.GetItem((int)code);
			// A missing master entry leaves text null, so the method returns null.
			if (item != null)
			{
				// The prefix depends only on the master item's type, not on its id.
				if (item.type == GreatBattle.MasterData.ItemType.TokenItem)
				{
					text = "com_icon_gbtpt_";
				}
				else
				{
					text = "com_icon_gbtlife_";
				}
			}
			break;
		}
		case TreasureKind.greatbattle_dice:
			text = "com_icon_gbtticket_";
			break;
		}
		if (text != null)
		{
			string text2 = ((iconType == IconType.Large) ? "01" : "00");
			return text + text2;
		}
		return null;
	}

	/// <summary>
	/// A null item gives null here instead of throwing.
	/// </summary>
	public static string GetAssetbundleName(ItemDetail item)
	{
		if (item != null)
		{
			return GetAssetbundleName(item.type, item.id);
		}
		return null;
	}

	/// <summary>
	/// Returns the bundle file name for each kind, built by TextureManager. Fragment items use the
	/// hero id from the fragment master and core items the id stored on the core entry, so both
	/// return null when that lookup fails. Item, stone and unhandled kinds have no bundle.
	/// </summary>
	public static string GetAssetbundleName(TreasureKind kind, int id)
	{
		switch (kind)
		{
		case TreasureKind.card:
		case TreasureKind.card_rf:
		case TreasureKind.card_lb:
			return TextureManager.GetHeroIconFileName(id);
		case TreasureKind.chara:
			return TextureManager.GetLiveIconFileName(id);
		case TreasureKind.item:
		case TreasureKind.stone:
			return null;
		case TreasureKind.weapon:
			return TextureManager.GetWeaponIconFileName(id);
		case TreasureKind.fragment_item:
		{
			RaidFragment fragment = DataManager.raid.GetFragment(id);
			if (fragment != null)
			{
				return TextureManager.GetHeroFragmentFileName(fragment.hero_id);
			}
			return null;
		}
		case TreasureKind.potential_item:
		{
			CoreParam coreParam = DataManager.core.GetCoreParam(id);
			if (coreParam != null)
			{
				return TextureManager.GetCoreFileName(coreParam.id);
			}
			return null;
		}
		default:
			return null;
		}
	}

	/// <summary>
	/// The kinds listed here are exactly those for which IsExistAssetbundleTexture returns true; a
	/// kind that gets a bundle name but no folder here would count as having no texture.
	/// </summary>
	public static string GetAssetbundlePath(TreasureKind kind)
	{
		switch (kind)
		{
		case TreasureKind.weapon:
			return "Bundle/WeaponIcon";
		case TreasureKind.card:
		case TreasureKind.card_rf:
		case TreasureKind.card_lb:
			return "Bundle/HeroIcon";
		case TreasureKind.chara:
			return "Bundle/LiveIcon";
		case TreasureKind.fragment_item:
			return "Bundle/HeroFragment";
		case TreasureKind.potential_item:
			return "Bundle/Core";
		default:
			return null;
		}
	}

	/// <summary>
	/// Appends the count only when it is 2 or more: ("Sword", 3) gives "Sword×3", while a count of
	/// 1, 0 or less leaves the name unchanged.
	/// </summary>
	private static string ProcMultiply(string sz, int val)
	{
		if (val >= 2)
		{
			return $"{sz}×{val}";
		}
		return sz;
	}

	/// <summary>
	/// Returns unit text for the item kind only; every other kind, and an item id missing from the
	/// master, gives an empty string.
	/// </summary>
	public static string GetUnitName(ItemDetail item)
	{
		string result = string.Empty;
		int id = item.id;
		if (item.type == TreasureKind.item)
		{
			ItemDesc itemDesc = DataManager.item.find(id);
			if (itemDesc != null)
			{
				result = itemDesc.unit;
			}
		}
		return result;
	}

	/// <summary>
	/// Builds one-line reward text as the name, a separator, then the count concatenated without
	/// formatting. When a lookup fails, card, item and weapon kinds return an empty string, while
	/// fragment, core and great-battle kinds return "not found". Fragment, core and great-battle
	/// lines carry no unit, and unhandled kinds use a fixed fallback label with a unit.
	/// </summary>
	public static string GetRewardMessage(ItemDetail item)
	{
		string text = string.Empty;
		int id = item.id;
		int val = item.val;
		switch (item.type)
		{
		case TreasureKind.stone:
			text = "E\u30ad\u30e5\u30fc\u30d6：" + val + "個";
			break;
		case TreasureKind.card:
		{
			heroCharaParameter heroCharaParameter = DataManager.hero.get(id);
			if (heroCharaParameter != null)
			{
				text = heroCharaParameter.name + "：" + val + "体";
			}
			break;
		}
		case TreasureKind.card_lb:
		{
			heroCharaLBParam limitBreak = DataManager.hero.getLimitBreak(id);
			if (limitBreak != null)
			{
				text = limitBreak.name + "：" + val + "枚";
			}
			break;
		}
		case TreasureKind.card_rf:
		{
			heroCharaReinParam reinforce = DataManager.hero.getReinforce(id);
			if (reinforce != null)
			{
				text = reinforce.name + "：" + val + "枚";
			}
			break;
		}
		case TreasureKind.item:
		{
			ItemDesc itemDesc = DataManager.item.find(id);
			if (itemDesc != null)
			{
				text = itemDesc.name + "：" + val + itemDesc.unit;
			}
			break;
		}
		case TreasureKind.weapon:
		{
			daWeapon weapon = DataManager.weapon;
			weaponParameter weaponParameter = weapon.get(id);
			if (weaponParameter != null)
			{
				text = weaponParameter.name + "：" + val + "個";
			}
			break;
		}
		case TreasureKind.fragment_item:
		{
			RaidFragment fragment = DataManager.raid.GetFragment(id);
			if (fragment != null)
			{
				text = fragment.name + "：" + val;
			}
			else
			{
				text = "not found";
			}
			break;
		}
		case TreasureKind.potential_item:
		{
			CoreParam coreParam = DataManager.core.GetCoreParam(id);
			if (coreParam != null)
			{
				text = coreParam.name + "：" + val;
			}
			else
			{
				text = "not found";
			}
			break;
		}
		case TreasureKind.greatbattle_item:
		{
			GreatBattle.MasterData.Item item2 = DataManager.greatBattle.GetItem(id);
			if (item2 != null)
			{
				text = item2.name + "：" + val;
			}
			else
			{
				text = "not found";
			}
			break;
		}
		case TreasureKind.greatbattle_dice:
		{
			GreatBattle.MasterData.Dice dice = DataManager.greatBattle.GetDice(id);
			if (dice != null)
			{
				text = dice.name + "：" + val;
			}
			else
			{
				text = "not found";
			}
			break;
		}
		default:
			text = "不明なアイテム：" + val + "個";
			break;
		}
		return text;
	}

	/// <summary>
	/// Builds one AlignWindow row with the name on the left, the count formatted with "N0" in the
	/// center and the unit on the right; for example, 12345 becomes "12,345" under an English
	/// culture. Any listed kind whose master lookup fails returns null, so callers must skip null
	/// rows; unhandled kinds get a fallback label instead.
	/// </summary>
	public static AlignWindow.AlignParam GetRewardAlignMessage(ItemDetail item)
	{
		AlignWindow.AlignParam alignParam = new AlignWindow.AlignParam();
		switch (item.type)
		{
		case TreasureKind.stone:
			alignParam.left = "E\u30ad\u30e5\u30fc\u30d6";
			alignParam.center = item.val.ToString("N0");
			alignParam.right = "個";
			break;
		case TreasureKind.card:
		{
			heroCharaParameter heroCharaParameter = DataManager.hero.get(item.id);
			if (heroCharaParameter == null)
			{
				return null;
			}
			alignParam.left = heroCharaParameter.name;
			alignParam.center = item.val.ToString("N0");
			alignParam.right = "体";
			break;
		}
		case TreasureKind.card_lb:
		{
			heroCharaLBParam limitBreak = DataManager.hero.getLimitBreak(item.id);
			if (limitBreak == null)
			{
				return null;
			}
			alignParam.left = limitBreak.name;
			alignParam.center = item.val.ToString("N0");
			alignParam.right = "枚";
			break;
		}
		case TreasureKind.card_rf:
		{
			heroCharaReinParam reinforce = DataManager.hero.getReinforce(item.id);
			if (reinforce == null)
			{
				return null;
			}
			alignParam.left = reinforce.name;
			alignParam.center = item.val.ToString("N0");
			alignParam.right = "枚";
			break;
		}
		case TreasureKind.item:
		{
			ItemDesc itemDesc = DataManager.item.find(item.id);
			if (itemDesc == null)
			{
				return null;
			}
			alignParam.left = itemDesc.name;
			alignParam.center = item.val.ToString("N0");
			alignParam.right = itemDesc.unit;
			break;
		}
		case TreasureKind.weapon:
		{
			daWeapon weapon = DataManager.weapon;
			weaponParameter weaponParameter = weapon.get(item.id);
			if (weaponParameter == null)
			{
				return null;
			}
			alignParam.left = weaponParameter.name;
			alignParam.center = item.val.ToString("N0");
			alignParam.right = "個";
			break;
		}
		case TreasureKind.fragment_item:
		{
			RaidFragment fragment = DataManager.raid.GetFragment(item.id);
			if (fragment == null)
			{
				return null;
			}
			alignParam.left = fragment.name;
			alignParam.center = item.val.ToString("N0");
			alignParam.right = string.Empty;
			break;
		}
		case TreasureKind.potential_item:
		{
			CoreParam coreParam = DataManager.core.GetCoreParam(item.id);
			if (coreParam == null)
			{
				return null;
			}
			alignParam.left = coreParam.name;
			alignParam.center = item.val.ToString("N0");
			alignParam.right = "個";
			break;
		}
		case TreasureKind.greatbattle_item:
		{
			GreatBattle.MasterData.Item item2 = DataManager.greatBattle.GetItem(item.id);
			if (item2 == null)
			{
				return null;
			}
			alignParam.left = item2.name;
			alignParam.center = item.val.ToString("N0");
			// Token items use "pts" as the unit; every other great-battle item type uses the same
			// count unit as dice.
			if (item2.type == GreatBattle.MasterData.ItemType.TokenItem)
			{
				alignParam.right = "pts";
			}
			else
			{
				alignParam.right = "個";
			}
			break;
		}
		case TreasureKind.greatbattle_dice:
		{
			GreatBattle.MasterData.Dice dice = DataManager.greatBattle.GetDice(item.id);
			if (dice == null)
			{
				return null;
			}
			alignParam.left = dice.name;
			alignParam.center = item.val.ToString("N0");
			alignParam.right = "個";
			break;
		}
		default:
			alignParam.left = "不明なアイテム";
			alignParam.center = item.val.ToString("N0");
			alignParam.right = "個";
			break;
		}
		return alignParam;
	}

	/// <summary>
	/// Builds the reward summary for a list. Nulls are skipped and repeated rewards are merged
	/// before rows are built, and rows whose lookup fails are dropped; a null list gives null.
	/// </summary>
	public static AlignWindow.AlignMessage GetRewardAlignMessage(List<ItemDetail> itemArr)
	{
		if (itemArr == null)
		{
			return null;
		}
		AlignWindow.AlignMessage alignMessage = new AlignWindow.AlignMessage();
		alignMessage.param = new List<AlignWindow.AlignParam>();
		List<ItemDetail> list = new List<ItemDetail>();
		List<string> list2 = new List<string>();
		foreach (ItemDetail item in itemArr)
		{
			if (item == null)
			{
				continue;
			}
			// The merge key is the kind name plus the id; for example, the item kind with id 5
			// gives "item5". list and list2 stay index-aligned, so IndexOf finds the matching
			// entry.
			string value = item.type.ToString() + item.id;
			// Card and weapon rewards are never merged: each one gets its own row even when kind
			// and id repeat.
			if (item.type == TreasureKind.card || item.type == TreasureKind.weapon)
			{
				list.Add(item);
				list2.Add(value);
			}
			else if (list2.Contains(value))
			{
				// Merging adds into the first ItemDetail object with that key, so the caller's
				// object in itemArr has its val changed. For example, two item-5 rewards of 3 and
				// 4 leave the first at 7 and produce one row.
				list[list2.IndexOf(value)].val += item.val;
			}
			else
			{
				list.Add(item);
				list2.Add(value);
			}
		}
		// The header count is itemArr.Count, taken before nulls are skipped and entries merged, so
		// it can exceed the number of rows.
		if (itemArr.Count > 1)
		{
			alignMessage.message = itemArr.Count + "個の報酬を\nまとめて受け取りました。\n";
		}
		else
		{
			alignMessage.message = "報酬を受け取りました。\n";
		}
		foreach (ItemDetail item2 in list)
		{
			AlignWindow.AlignParam rewardAlignMessage = GetRewardAlignMessage(item2);
			if (rewardAlignMessage != null)
			{
				alignMessage.param.Add(rewardAlignMessage);
			}
		}
		return alignMessage;
	}

	/// <summary>
	/// Applies the same merge and in-place val changes as the list overload, to an array. The
	/// header count comes from the num argument, not the array length.
	/// </summary>
	public static AlignWindow.AlignMessage GetRewardAlignMessage(ItemDetail[] itemArr, int num)
	{
		if (itemArr == null)
		{
			return null;
		}
		AlignWindow.AlignMessage alignMessage = new AlignWindow.AlignMessage();
		alignMessage.param = new List<AlignWindow.AlignParam>();
		List<ItemDetail> list = new List<ItemDetail>();
		List<string> list2 = new List<string>();
		ItemDetail[] array = itemArr;
		foreach (ItemDetail itemDetail in array)
		{
			if (itemDetail != null)
			{
				string value = itemDetail.type.ToString() + itemDetail.id;
				if (itemDetail.type == TreasureKind.card || itemDetail.type == TreasureKind.weapon)
				{
					list.Add(itemDetail);
					list2.Add(value);
				}
				else if (list2.Contains(value))
				{
					list[list2.IndexOf(value)].val += itemDetail.val;
				}
				else
				{
					list.Add(itemDetail);
					list2.Add(value);
				}
			}
		}
		alignMessage.message = num + "つのミッションクリアの報酬を、\nまとめてプレゼントボックスに送りました。\n";
		foreach (ItemDetail item in list)
		{
			AlignWindow.AlignParam rewardAlignMessage = GetRewardAlignMessage(item);
			if (rewardAlignMessage != null)
			{
				alignMessage.param.Add(rewardAlignMessage);
			}
		}
		return alignMessage;
	}
}
