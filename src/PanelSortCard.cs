/*
 * Drives a card sort-and-filter panel. It loads the sort index and filter bit array that
 * PartyManager keeps for one list type and unpacks the array into one small bitmask per filter
 * group. Button clicks then toggle those masks, and on OK the masks are packed back and stored
 * only if something differs. Initialize (which records the owner and decides how age buttons
 * appear) must run before SetInfo, because SetInfo reads the age status table and the OK handler
 * does nothing without an owner. A static table of button parameters supplies the label, slot and
 * handler name for every button group. Closing is always reported to the owner by a
 * CloseCardSortPanelCB message that carries whether anything changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelSortCard : MonoBehaviour
{
	/// <summary>
	/// カード絞込みの配置情報
	/// </summary>
	private const int _cKindStart = 1; 
	/// <summary>
	/// Each filter group takes a consecutive run of bit positions in PartyManager's filter array,
	/// starting at position 1, in the order kind, type, rarity, age, ability, role, weapon, core,
	/// battle ability, other. With the current enum sizes the runs are 1–3, 4–6, 7–12, 13–20,
	/// 21–25, 26–32, 33–38, 39–46, 47–62 and 63–78. Changing any group's width or this order shifts
	/// every later group, so flags already held by PartyManager would be read into the wrong
	/// buttons.
	/// </summary>
	private const int _cKindEnd = _cKindStart + (int)FilterKind.Max;
	
	private const int _cTypeEnd = _cKindEnd + (int)FilterType.Max;
	
	private const int _cRarityEnd = _cTypeEnd + (int)FilterRarity.Max;
	
	private const int _cAgeEnd = _cRarityEnd + (int)FilterAge.Max;
	
	private const int _cAbiEnd = _cAgeEnd + (int)FilterAbility.Max;
	
	private const int _cRoleEnd = _cAbiEnd + (int)FilterRole.Max;
	
	private const int _cWeaponEnd = _cRoleEnd + (int)FilterWeapon.Max;
	
	/// <summary>
	/// FilterCore has no Max member, so its width is written out; 8 matches its eight values.
	/// </summary>
	private const int _cCoreEnd = _cWeaponEnd + 8;
	
	/// <summary>
	/// 16 matches the sixteen FilterBtlAbi values.
	/// </summary>
	private const int _cBtlAbiEnd = _cCoreEnd + 16;
	
	/// <summary>
	/// 16 matches the sixteen FilterBtlOther values, making 79 the exclusive end of every position
	/// this class reads or writes.
	/// </summary>
	private const int _cBtlOtherEnd = _cBtlAbiEnd + 16;
	
	/// <summary>
	/// ボタン開始位置
	/// </summary>
	public PartySortTypeBtn[] _sortTypeBtn;
	/// <summary>
	/// Sort type buttons are indexed by display slot; every other button array is indexed by its
	/// enum value, which is also that button's bit number in the group mask.
	/// </summary>
	public PartySortOrderBtn[] _sortOrderBtn;
	public PartyFilterKindBtn[] _filterKindBtn;
	public PartyFilterTypeBtn[] _filterTypeBtn;
	public PartyFilterRarityBtn[] _filterRarityBtn;
	public PartyFilterRoleBtn[] _filterRoleBtn;
	public PartyFilterAbilityBtn[] _filterAbilityBtn;
	public PartyFilterAgeBtn[] _filterAgeBtn;
	public PartyFilterWeaponBtn[] _filterWeaponBtn;
	public PartyFilterCoreBtn[] _filterCoreBtn;
	public PartyFilterBtlAbilityBtn[] _filterBtlAbiBtn;
	public PartyFilterBtlAbilityBtn[] _filterBtlOtherBtn;
	
	public UIEventTrigger _evTriggerOK;
	public UIEventTrigger _evTriggerReset;
	
	public UIScrollView _sortDragPanel;
	public UIScrollView _filterDragPanel;
	
	/// <summary>
	/// Container of the core filter section. SetInfo shows it only for Potential_Base and hides it
	/// for every other list type; it may be left unassigned.
	/// </summary>
	public GameObject _objFilterTypeNeedCore;
	
	/// <summary>
	/// Laid out again at the end of SetInfo, after the core section may have been shown or hidden.
	/// </summary>
	public UITable _uiTable;
	
	/// <summary>
	/// Set by Initialize; until then EventClickSelectOk returns without saving or notifying anyone.
	/// </summary>
	private GameObject _owner;
	private PartyManager.ListType 	_listType;
	/// <summary>
	/// Working copy changed by clicks; it reaches PartyManager only through EventClickSelectOk.
	/// </summary>
	private SortType	_curSortType;
	private SortOrder	_curSortOrder;
	/// <summary>
	/// Each _curFilter field is a group-local bitmask in which bit n means value n of that group's
	/// enum is selected; for example, a _curFilterRarity of 0b100001 selects One and Six.
	/// </summary>
	private int 		_curFilterKind;
	private int 		_curFilterType;
	private int 		_curFilterRarity;
	private int 		_curFilterRole;
	private int 		_curFilterAge;
	private int 		_curFilterAbility;
	private int 		_curFilterWeapon;
	private int 		_curFilterCore;
	private int 		_curFilterBtlAbi;
	private int 		_curFilterBtlOther;
		
	/// <summary>
	/// Indexed by FilterAge; created by SetAgeEnable and read by SetFilterAgeBtn.
	/// </summary>
	private BtnStatus[] _ageBtnStatus;
	
	/// <summary>
	/// One row of _btnParamTbl, describing which group a button belongs to and how SetInfo
	/// configures it.
	/// </summary>
	private class BtnParameter
	{
		public PanelSortCard.BtnType	_type;
		/// <summary>
		/// Passed through to each button's SetInfo; true for every filter row and false for every
		/// sort row.
		/// </summary>
		public bool 					_toggle;
		/// <summary>
		/// Slot in the button array, used only for sort type buttons; every other group places its
		/// buttons by _idx.
		/// </summary>
		public int			 			_dispOrder;
		/// <summary>
		/// Enum value of the button; for filter groups it is also the bit number within the group
		/// mask.
		/// </summary>
		public int 						_idx;
		public string 					_str;
		/// <summary>
		/// Name of the click handler in this class, handed to the button as a string.
		/// </summary>
		public string 					_func;
		public BtnParameter(PanelSortCard.BtnType type, bool toggle, int order, int idx, string str, string func)
		{
			_type		= type;
			_toggle		= toggle;
			_dispOrder	= order;
			_idx		= idx;
			_str		= str;
			_func		= func;
		}
	}

	/// <summary>
	/// Selects which button array a table row is applied to; its order has no link to the bit
	/// layout of the filter array.
	/// </summary>
	private enum BtnType
	{
		SortType,
		SortOrder,
		FilterKind,
		FilterType,
		FilterRarity,
		FilterRole,
		FilterAbility,
		FilterAge,
		FilterWeapon,
		FilterCore,
		FilterBtlAbi,
		FilterBtlOther,
	}
	
	/// <summary>
	/// 絞込の種類
	/// </summary>
	private enum FilterKind
	{
		Revenant,
		Reinforce,
		Limitbreak,
		
		/// <summary>
		/// Max is not a selectable value; it supplies the group width used by the layout constants
		/// at the top.
		/// </summary>
		Max,
	}

	/// <summary>
	/// 絞込みの属種
	/// </summary>
	private enum FilterType
	{
		Attack,
		Speed,
		Shot,
		Max,
	}
	/// <summary>
	/// 絞込みの角色タイプ
	/// </summary>
	private enum FilterRole
	{
		Mopup,
		Whack,
		Powerup,
		Heal,
		Defense,
		Disturb,
		Special,
		Max,
	}
	/// <summary>
	/// 絞込みのレアリティ
	/// </summary>
	private enum FilterRarity
	{
		One,
		Two,
		Three,
		Four,
		Five,
		Six,
		Max,
	}
	
	/// <summary>
	/// 絞込みの年代
	/// </summary>
	private enum FilterAge
	{
		Gunyuu,
		Ibunroku,
		Sengoku,
		Rome,
		ThreeKingdoms,
		HundredYearsWar,
		SpringAutumn,
		Bakumatsu,
		Max,
	}

	/// <summary>
	/// 絞込みの位置
	/// </summary>
	private enum FilterAbility
	{
		Attack,
		Field,
		Action,
		Musou,
		Always,
		Max,
	}
	
	/// <summary>
	/// 扱武器
	/// </summary>
	private enum FilterWeapon
	{
		Sword,
		Axe,
		Lance,
		Sickle,
		Bow,
		Rifle,
		Max,
	}
	
	/// <summary>
	/// 扱コア
	/// </summary>
	private enum FilterCore
	{
		Red,
		Blue,
		Yellow,
		White,
		Green,
		Purple,
		Orange,
		Face,
	}
	
	/// <summary>
	/// 扱バトル能力
	/// </summary>
	private enum FilterBtlAbi
	{
		Falling,
		FallingResist,
		Blow,
		BlowResist,
		Poison,
		PoisonResist,
		Slow,
		SlowResist,
		Blood,
		BloodResist,
		Swoon,
		SwoonResist,
		Dark,
		DarkResist,
		Stagger,
		StaggerResist,
	}
	/// <summary>
	/// 扱その他能力
	/// </summary>
	private enum FilterBtlOther
	{
		Heal,
		Regene,
		Rebirth,
		Mopup,
		Jump,
		BackStep,
		Dash,
		FixedDamage,	// 固定ダメージ
		RockCrash,		// 大剣
		Provoke,
		Wall,
		AtkUp,
		AtkDown,
		SpdUp,
		SpdDown,
		Accelerate,
	}
	
	/// <summary>
	/// 表示順序
	/// </summary>
	private enum SortType
	{
		Date,
		Party,
		Rare,
		Lv,
		Cost,
		Hp,
		Atk,
		Name,
		Num,
		LBNum,
		TotalPower,
		/// <summary>
		/// Combined with SortOrder into one index, two entries per type: SortType n paired with
		/// Desc is stored as 2n + 1.
		/// </summary>
		Max
	}
	
	/// <summary>
	/// 並び順
	/// </summary>
	private enum SortOrder
	{
		Asc,
		Desc,
		Max
	}
	
	
	// ボタンの設定値
	private static readonly BtnParameter[] _btnParamTbl = new BtnParameter[]
	{
		new BtnParameter( BtnType.SortType, false, 0, (int)SortType.Date,		"入手順",		"EventClickSortType" ),
		new BtnParameter( BtnType.SortType, false, 1, (int)SortType.Rare,		"レア順",		"EventClickSortType" ),
		new BtnParameter( BtnType.SortType, false, 2, (int)SortType.TotalPower,	"総合力順",		"EventClickSortType" ),
		new BtnParameter( BtnType.SortType, false, 3, (int)SortType.Lv, 		"レベル順",		"EventClickSortType" ),
		new BtnParameter( BtnType.SortType, false, 4, (int)SortType.Num,		"所持数順",		"EventClickSortType" ),
		new BtnParameter( BtnType.SortType, false, 5, (int)SortType.LBNum,		"限界突破数順",	"EventClickSortType" ),
		new BtnParameter( BtnType.SortType, false, 6, (int)SortType.Party,		"パーティ順",	"EventClickSortType" ),
		new BtnParameter( BtnType.SortType, false, 7, (int)SortType.Cost,		"コスト順",		"EventClickSortType" ),
		new BtnParameter( BtnType.SortType, false, 8, (int)SortType.Hp,			"HP順",			"EventClickSortType" ),
		new BtnParameter( BtnType.SortType, false, 9, (int)SortType.Atk,		"ATK順",		"EventClickSortType" ),
		new BtnParameter( BtnType.SortType, false, 10, (int)SortType.Name,		"五十音順",		"EventClickSortType" ),
		new BtnParameter( BtnType.SortOrder, false, 0, (int)SortOrder.Asc,		"昇順",			"EventClickSortOrder" ),
		new BtnParameter( BtnType.SortOrder, false, 1, (int)SortOrder.Desc,		"降順",			"EventClickSortOrder" ),

		new BtnParameter( BtnType.FilterKind, true, 0, (int)FilterKind.Revenant,		"レブナント",		"EventClickFilterKind" ),
		new BtnParameter( BtnType.FilterKind, true, 1, (int)FilterKind.Reinforce,		"成長素材",		"EventClickFilterKind" ),
		new BtnParameter( BtnType.FilterKind, true, 2, (int)FilterKind.Limitbreak,	"限界突破",		"EventClickFilterKind" ),

		new BtnParameter( BtnType.FilterType, true, 0, (int)FilterType.Attack,		"アタッカー",	"EventClickFilterType" ),
		new BtnParameter( BtnType.FilterType, true, 1, (int)FilterType.Speed,		"ライダー",	"EventClickFilterType" ),
		new BtnParameter( BtnType.FilterType, true, 2, (int)FilterType.Shot,		"シューター",	"EventClickFilterType" ),

		new BtnParameter( BtnType.FilterRarity, true, 0, (int)FilterRarity.One,		"１",		"EventClickFilterRarity" ),
		new BtnParameter( BtnType.FilterRarity, true, 1, (int)FilterRarity.Two,		"２",		"EventClickFilterRarity" ),
		new BtnParameter( BtnType.FilterRarity, true, 2, (int)FilterRarity.Three,	"３",		"EventClickFilterRarity" ),
		new BtnParameter( BtnType.FilterRarity, true, 3, (int)FilterRarity.Four,	"４",		"EventClickFilterRarity" ),
		new BtnParameter( BtnType.FilterRarity, true, 4, (int)FilterRarity.Five,	"５",		"EventClickFilterRarity" ),
		new BtnParameter( BtnType.FilterRarity, true, 5, (int)FilterRarity.Six,		"６",		"EventClickFilterRarity" ),

		new BtnParameter( BtnType.FilterRole, true, 0, (int)FilterRole.Mopup,		"掃討",		"EventClickFilterRole" ),
		new BtnParameter( BtnType.FilterRole, true, 1, (int)FilterRole.Whack,		"強撃",		"EventClickFilterRole" ),
		new BtnParameter( BtnType.FilterRole, true, 2, (int)FilterRole.Powerup,		"強化",		"EventClickFilterRole" ),
		new BtnParameter( BtnType.FilterRole, true, 3, (int)FilterRole.Heal,		"回復",		"EventClickFilterRole" ),
		new BtnParameter( BtnType.FilterRole, true, 4, (int)FilterRole.Defense,		"防衛",		"EventClickFilterRole" ),
		new BtnParameter( BtnType.FilterRole, true, 5, (int)FilterRole.Disturb,		"妨害",		"EventClickFilterRole" ),
		new BtnParameter( BtnType.FilterRole, true, 6, (int)FilterRole.Special,		"特殊",		"EventClickFilterRole" ),

		new BtnParameter( BtnType.FilterAbility, true, 0, (int)FilterAbility.Attack,	string.Empty,	"EventClickFilterAbility" ),
		new BtnParameter( BtnType.FilterAbility, true, 1, (int)FilterAbility.Field,		string.Empty,	"EventClickFilterAbility" ),
		new BtnParameter( BtnType.FilterAbility, true, 2, (int)FilterAbility.Action,	string.Empty,	"EventClickFilterAbility" ),
		new BtnParameter( BtnType.FilterAbility, true, 3, (int)FilterAbility.Musou,		string.Empty,	"EventClickFilterAbility" ),
		new BtnParameter( BtnType.FilterAbility, true, 4, (int)FilterAbility.Always,	string.Empty,	"EventClickFilterAbility" ),
		
		new BtnParameter( BtnType.FilterAge, true, 0, (int)FilterAge.Gunyuu,		"群雄",			"EventClickFilterAge" ),
		new BtnParameter( BtnType.FilterAge, true, 1, (int)FilterAge.Ibunroku,		"異聞録",		"EventClickFilterAge" ),
		new BtnParameter( BtnType.FilterAge, true, 2, (int)FilterAge.Sengoku,		"戦国",			"EventClickFilterAge" ),
		new BtnParameter( BtnType.FilterAge, true, 3, (int)FilterAge.Rome,			"ローマ\nエジプト","EventClickFilterAge" ),
		new BtnParameter( BtnType.FilterAge, true, 4, (int)FilterAge.ThreeKingdoms,	"三国",			"EventClickFilterAge" ),
		new BtnParameter( BtnType.FilterAge, true, 5, (int)FilterAge.HundredYearsWar,"百年戦争",	"EventClickFilterAge" ),
		new BtnParameter( BtnType.FilterAge, true, 6, (int)FilterAge.SpringAutumn,	"春秋戦国",		"EventClickFilterAge" ),
		new BtnParameter( BtnType.FilterAge, true, 7, (int)FilterAge.Bakumatsu,		"幕末",			"EventClickFilterAge" ),

		new BtnParameter( BtnType.FilterWeapon, true, 0, (int)FilterWeapon.Sword,		"刀剣",		"EventClickFilterWeapon" ),
		new BtnParameter( BtnType.FilterWeapon, true, 1, (int)FilterWeapon.Axe,			"斧鎚",		"EventClickFilterWeapon" ),
		new BtnParameter( BtnType.FilterWeapon, true, 2, (int)FilterWeapon.Lance,		"槍",		"EventClickFilterWeapon" ),
		new BtnParameter( BtnType.FilterWeapon, true, 3, (int)FilterWeapon.Sickle,		"薙刀",		"EventClickFilterWeapon" ),
		new BtnParameter( BtnType.FilterWeapon, true, 4, (int)FilterWeapon.Bow,			"弓",		"EventClickFilterWeapon" ),
		new BtnParameter( BtnType.FilterWeapon, true, 5, (int)FilterWeapon.Rifle,		"砲",		"EventClickFilterWeapon" ),

		new BtnParameter( BtnType.FilterCore, true, 0, (int)FilterCore.Red,				"戦士",		"EventClickFilterCore" ),
		new BtnParameter( BtnType.FilterCore, true, 1, (int)FilterCore.Blue,			"騎馬",		"EventClickFilterCore" ),
		new BtnParameter( BtnType.FilterCore, true, 2, (int)FilterCore.Yellow,			"弓砲",		"EventClickFilterCore" ),
		new BtnParameter( BtnType.FilterCore, true, 3, (int)FilterCore.White,			"襲来",		"EventClickFilterCore" ),
		new BtnParameter( BtnType.FilterCore, true, 4, (int)FilterCore.Green,			"祝祭",		"EventClickFilterCore" ),
		new BtnParameter( BtnType.FilterCore, true, 5, (int)FilterCore.Purple,			"喚起",		"EventClickFilterCore" ),
		new BtnParameter( BtnType.FilterCore, true, 6, (int)FilterCore.Orange,			"輝石",		"EventClickFilterCore" ),
		new BtnParameter( BtnType.FilterCore, true, 7, (int)FilterCore.Face,			"英雄",		"EventClickFilterCore" ),

		new BtnParameter( BtnType.FilterBtlAbi, true, 0, (int)FilterBtlAbi.Falling,			"転倒",			"EventClickFilterBtlAbi" ),
		new BtnParameter( BtnType.FilterBtlAbi, true, 1, (int)FilterBtlAbi.FallingResist,	"転倒耐性",		"EventClickFilterBtlAbi" ),
		new BtnParameter( BtnType.FilterBtlAbi, true, 2, (int)FilterBtlAbi.Blow,			"吹飛",			"EventClickFilterBtlAbi" ),
		new BtnParameter( BtnType.FilterBtlAbi, true, 3, (int)FilterBtlAbi.BlowResist,		"吹飛耐性",		"EventClickFilterBtlAbi" ),
		new BtnParameter( BtnType.FilterBtlAbi, true, 4, (int)FilterBtlAbi.Poison,			"毒",			"EventClickFilterBtlAbi" ),
		new BtnParameter( BtnType.FilterBtlAbi, true, 5, (int)FilterBtlAbi.PoisonResist,	"毒耐性",		"EventClickFilterBtlAbi" ),
		new BtnParameter( BtnType.FilterBtlAbi, true, 6, (int)FilterBtlAbi.Slow,			"スロウ",		"EventClickFilterBtlAbi" ),
		new BtnParameter( BtnType.FilterBtlAbi, true, 7, (int)FilterBtlAbi.SlowResist,		"スロウ耐性",	"EventClickFilterBtlAbi" ),
		new BtnParameter( BtnType.FilterBtlAbi, true, 8, (int)FilterBtlAbi.Blood,			"流血",			"EventClickFilterBtlAbi" ),
		new BtnParameter( BtnType.FilterBtlAbi, true, 9, (int)FilterBtlAbi.BloodResist,		"流血耐性",		"EventClickFilterBtlAbi" ),
		new BtnParameter( BtnType.FilterBtlAbi, true, 10, (int)FilterBtlAbi.Swoon,			"気絶",			"EventClickFilterBtlAbi" ),
		new BtnParameter( BtnType.FilterBtlAbi, true, 11, (int)FilterBtlAbi.SwoonResist,	"気絶耐性",		"EventClickFilterBtlAbi" ),
		new BtnParameter( BtnType.FilterBtlAbi, true, 12, (int)FilterBtlAbi.Dark,			"暗闇",			"EventClickFilterBtlAbi" ),
		new BtnParameter( BtnType.FilterBtlAbi, true, 13, (int)FilterBtlAbi.DarkResist,		"暗闇耐性",		"EventClickFilterBtlAbi" ),
		new BtnParameter( BtnType.FilterBtlAbi, true, 14, (int)FilterBtlAbi.Stagger,		"よろけ",		"EventClickFilterBtlAbi" ),
		new BtnParameter( BtnType.FilterBtlAbi, true, 15, (int)FilterBtlAbi.StaggerResist,	"よろけ耐性",	"EventClickFilterBtlAbi" ),

		new BtnParameter( BtnType.FilterBtlOther, true, 0, (int)FilterBtlOther.Heal,				"回復",					"EventClickFilterBtlOther" ),
		new BtnParameter( BtnType.FilterBtlOther, true, 1, (int)FilterBtlOther.Regene,				"継続回復",				"EventClickFilterBtlOther" ),
		new BtnParameter( BtnType.FilterBtlOther, true, 2, (int)FilterBtlOther.Rebirth,				"復活",					"EventClickFilterBtlOther" ),
		new BtnParameter( BtnType.FilterBtlOther, true, 3, (int)FilterBtlOther.Mopup,				"掃討",					"EventClickFilterBtlOther" ),
		new BtnParameter( BtnType.FilterBtlOther, true, 4, (int)FilterBtlOther.Jump,				"飛び込み",				"EventClickFilterBtlOther" ),
		new BtnParameter( BtnType.FilterBtlOther, true, 5, (int)FilterBtlOther.BackStep,			"飛び退き",				"EventClickFilterBtlOther" ),
		new BtnParameter( BtnType.FilterBtlOther, true, 6, (int)FilterBtlOther.Dash,				"踏み込み",				"EventClickFilterBtlOther" ),
		new BtnParameter( BtnType.FilterBtlOther, true, 7, (int)FilterBtlOther.FixedDamage,			"固定\nダメージ",		"EventClickFilterBtlOther" ),
		new BtnParameter( BtnType.FilterBtlOther, true, 8, (int)FilterBtlOther.RockCrash,			"大剣",					"EventClickFilterBtlOther" ),
		new BtnParameter( BtnType.FilterBtlOther, true, 9, (int)FilterBtlOther.Provoke,				"挑発",					"EventClickFilterBtlOther" ),
		new BtnParameter( BtnType.FilterBtlOther, true, 10, (int)FilterBtlOther.Wall,				"召喚防壁",				"EventClickFilterBtlOther" ),
		new BtnParameter( BtnType.FilterBtlOther, true, 11, (int)FilterBtlOther.AtkUp,				"ＡＴＫ\nアップ",		"EventClickFilterBtlOther" ),
		new BtnParameter( BtnType.FilterBtlOther, true, 12, (int)FilterBtlOther.AtkDown,			"ＡＴＫ\nダウン",		"EventClickFilterBtlOther" ),
		new BtnParameter( BtnType.FilterBtlOther, true, 13, (int)FilterBtlOther.SpdUp,				"ＳＰＤ\nアップ",		"EventClickFilterBtlOther" ),
		new BtnParameter( BtnType.FilterBtlOther, true, 14, (int)FilterBtlOther.SpdDown,			"ＳＰＤ\nダウン",		"EventClickFilterBtlOther" ),
		new BtnParameter( BtnType.FilterBtlOther, true, 15, (int)FilterBtlOther.Accelerate,			"体捌き",				"EventClickFilterBtlOther" ),
	};

	/// <summary>
	/// Hooks up the OK and Reset triggers once, when the component is created; the other buttons
	/// instead receive a handler name from the table in SetInfo.
	/// </summary>
	private void Awake()
	{
		_evTriggerOK.onClick.Add( new EventDelegate(EventClickSelectOk) );
		_evTriggerReset.onClick.Add( new EventDelegate(EventClickReset) );
	}
	
	/// <summary>
	/// Every frame, an Android back press acts exactly like the OK button, including saving any
	/// change and notifying the owner, but only while SequenceManager reports no block.
	/// </summary>
	void Update()
	{
		if(true == SequenceManager.IsAndroidBack(false))
		{
			if(false == SequenceManager.GetBlockFlag(false))	// ただし、シーケンス制御がブロック解除状態のときだけ
			{
				EventClickSelectOk();
			}
		}
	}
	
	/// <summary>
	/// Must run before SetInfo, because SetFilterAgeBtn indexes _ageBtnStatus and that table is
	/// only created here.
	/// </summary>
	public void Initialize( GameObject owner )
	{
		_owner 	= owner;
		SetAgeEnable();
	}
	
	/// <summary>
	/// Decides how each age button appears from the cards the player owns. The first five ages
	/// default to a locked button and the last three to hidden, and any owned card whose hero
	/// belongs to a matching area enables that age. For example, owning only Sengoku-area cards
	/// enables Sengoku, leaves Gunyuu, Ibunroku, Rome and ThreeKingdoms locked, and keeps
	/// HundredYearsWar, SpringAutumn and Bakumatsu hidden.
	/// </summary>
	private void SetAgeEnable()
	{
		_ageBtnStatus = new BtnStatus[]{
			BtnStatus.Disable,
			BtnStatus.Disable,
			BtnStatus.Disable,
			BtnStatus.Disable,
			BtnStatus.Disable,
			
			BtnStatus.Hide,
			BtnStatus.Hide,
			BtnStatus.Hide,
		};
		
		// A null card list, null cards and heroes that DataManager does not return are skipped,
		// leaving the defaults in place.
		List<OwnedCard> cards = DataManager.user.player.ownedCard;
		if(null != cards)
		{
			foreach(OwnedCard card in cards)
			{
				if(null != card)
				{
					heroCharaParameter c = DataManager.hero.get(card.ID);
					if(null != c)
					{
						// Area ids without a case here change nothing, and several cards from one
						// area just set the same entry again.
						switch(c.area_id)
						{
							case MapConstants.AreaID.Yorozu:
								_ageBtnStatus[(int)FilterAge.Gunyuu] = BtnStatus.Enabled;
								break;
							case MapConstants.AreaID.Ibunroku:
								_ageBtnStatus[(int)FilterAge.Ibunroku] = BtnStatus.Enabled;
								break;
							case MapConstants.AreaID.Sengoku:
								_ageBtnStatus[(int)FilterAge.Sengoku] = BtnStatus.Enabled;
								break;
							case MapConstants.AreaID.Roma:
								_ageBtnStatus[(int)FilterAge.Rome] = BtnStatus.Enabled;
								break;
							case MapConstants.AreaID.ThreeKingdoms:
								_ageBtnStatus[(int)FilterAge.ThreeKingdoms] = BtnStatus.Enabled;
								break;
							case MapConstants.AreaID.HundredYearsWar:
								_ageBtnStatus[(int)FilterAge.HundredYearsWar] = BtnStatus.Enabled;
								break;
							case MapConstants.AreaID.Syunjyu:
								_ageBtnStatus[(int)FilterAge.SpringAutumn] = BtnStatus.Enabled;
								break;
							case MapConstants.AreaID.Bakumatsu:
								_ageBtnStatus[(int)FilterAge.Bakumatsu] = BtnStatus.Enabled;
								break;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Enabled is a normal button; Disable shows the button with the label ？？？ and no handler name;
	/// Hide deactivates the button's GameObject.
	/// </summary>
	private enum BtnStatus
	{
		Enabled,
		Disable,
		Hide
	}
	
	/// <summary>
	/// Returns the field of `mask` bits starting at bit `offset`; mask is a bit count, not a bit
	/// pattern. Example: GetFlag(0b110100, 2, 3) shifts the value to 0b1101 and keeps the low three
	/// bits, giving 0b101 = 5.
	/// </summary>
	private int GetFlag( int filterFlag, int offset, int mask )
	{
		return (filterFlag >> offset) & ((1 << mask) - 1);
	}
	
	/// <summary>
	/// Copies array bit positions [min, max) into bits 0 and up of an int, so each group becomes a
	/// zero-based mask. Example: for the kind group (1, 4) with array bits 1 and 3 set, result bits
	/// 0 and 2 are set and the result is 5, meaning Revenant and Limitbreak.
	/// </summary>
	private int CreateBitFlag(int[] filterFlag, int min, int max)
	{
		int flag = 0;
		
		for(int i = min;i < max;++i)
		{
			if(true == GlobalUtil.CheckArrayBitFlag(filterFlag, i))
			{
				// The & 0x1f keeps the shift within 0–31; no group is wider than 16, so no bit is
				// folded onto another.
				flag |= (1 << ((i - min) & 0x1f));
			}
		}
		
		return flag;
	}
	
	/// <summary>
	/// Inverse of CreateBitFlag: bit (i - min) of flag becomes array bit i for each i in [min,
	/// max). Bits are cleared as well as set, so a deselected button is written as off.
	/// </summary>
	private void SetBitFlag(ref int[] array, int flag, int min, int max)
	{
		for(int i = min;i < max;++i)
		{
			int offset = i - min;
			if((flag & (1 << offset)) != 0)
			{
				GlobalUtil.SetArrayBitFlagOn(ref array, i);
			}
			else
			{
				GlobalUtil.SetArrayBitFlagOff(ref array, i);
			}
		}
	}
	/// <summary>
	/// Loads the stored state for one list type into the working fields and buttons, then adjusts
	/// the panel for that list type. The sort index packs type and order as type * 2 + order, so a
	/// stored 5 unpacks to SortType.Rare (5 &gt;&gt; 1 = 2) and SortOrder.Desc (5 % 2 = 1).
	/// </summary>
	public void SetInfo(PartyManager.ListType type)
	{
		_listType = type;
		
		int 	sortIndex = PartyManager.GetCardSortIndex(_listType);
		int[] 	filterFlag = PartyManager.GetCardFilterFlag(_listType);
		
		_curSortType 		= (SortType)(sortIndex >> 1);
		_curSortOrder 		= (SortOrder)(sortIndex % 2);
		// Each range here must match the one used for the same group in EventClickSelectOk, or a
		// group would read another group's bits.
		_curFilterKind 		= CreateBitFlag(filterFlag, _cKindStart, _cKindEnd);
		_curFilterType 		= CreateBitFlag(filterFlag, _cKindEnd, _cTypeEnd);
		_curFilterRarity 	= CreateBitFlag(filterFlag, _cTypeEnd, _cRarityEnd);
		_curFilterAge 		= CreateBitFlag(filterFlag, _cRarityEnd, _cAgeEnd);
		_curFilterAbility	= CreateBitFlag(filterFlag, _cAgeEnd, _cAbiEnd);
		_curFilterRole		= CreateBitFlag(filterFlag, _cAbiEnd, _cRoleEnd);
		_curFilterWeapon	= CreateBitFlag(filterFlag, _cRoleEnd, _cWeaponEnd);
		_curFilterCore		= CreateBitFlag(filterFlag, _cWeaponEnd, _cCoreEnd);
		_curFilterBtlAbi	= CreateBitFlag(filterFlag, _cCoreEnd, _cBtlAbiEnd);
		_curFilterBtlOther	= CreateBitFlag(filterFlag, _cBtlAbiEnd, _cBtlOtherEnd);

		// Core buttons are not set up here; only the Potential_Base case below does that, after
		// showing their section.
		SetSortTypeBtn( _curSortType );
		SetSortOrderBtn( _curSortOrder );
		SetFilterKindBtn( _curFilterKind );
		SetFilterTypeBtn( _curFilterType );
		SetFilterRarityBtn( _curFilterRarity );
		SetFilterAbilityBtn( _curFilterAbility );
		SetFilterAgeBtn( _curFilterAge );
		SetFilterRoleBtn( _curFilterRole );
		SetFilterWeaponBtn( _curFilterWeapon );
		SetFilterBtlAbiBtn( _curFilterBtlAbi );
		SetFilterBtlOtherBtn( _curFilterBtlOther );
		
		//////////////////////////////////////////////////////////////////
		//	選択画面に応じてUIを調整
		//
		switch( type )
		{
			default:
				if( _objFilterTypeNeedCore != null )
					_objFilterTypeNeedCore.SetActive(false);
				break;
			// For these list types the kind filter is forced to Revenant only: clearing the mask
			// and toggling bit 0 leaves _curFilterKind at 1 and marks that button selected,
			// whatever kind bits were stored.
			case PartyManager.ListType.Revenant_Select:
			case PartyManager.ListType.Compose_Base:
			case PartyManager.ListType.Equip_Base:
			case PartyManager.ListType.Weapon_Equip:
				//レブナントの絞込みのみ
				_curFilterKind = 0;
				SelectedFilterKind( (int)FilterKind.Revenant );
				// NotChange is passed true for the Revenant button and false for the other two
				// kind buttons.
				_filterKindBtn[(int)FilterKind.Revenant].NotChange( true );
				_filterKindBtn[(int)FilterKind.Reinforce].NotChange( false );
				_filterKindBtn[(int)FilterKind.Limitbreak].NotChange( false );
				//コアフィルターは存在しない
				if( _objFilterTypeNeedCore != null )
					_objFilterTypeNeedCore.SetActive(false);
				break;
			// Same Revenant forcing as above, but here the core section is shown and its buttons
			// are filled from the stored core bits.
			case PartyManager.ListType.Potential_Base:
				//レブナントの絞込みのみ
				_curFilterKind = 0;
				SelectedFilterKind( (int)FilterKind.Revenant );
				_filterKindBtn[(int)FilterKind.Revenant].NotChange( true );
				_filterKindBtn[(int)FilterKind.Reinforce].NotChange( false );
				_filterKindBtn[(int)FilterKind.Limitbreak].NotChange( false );
				//コアフィルター
				if( _objFilterTypeNeedCore != null )
				{
					_objFilterTypeNeedCore.SetActive(true);
					SetFilterCoreBtn( _curFilterCore );
				}
				break;
		}
		// Lays the table out again after the core section's visibility may have changed, then
		// scrolls both lists back to their start.
		if( _uiTable != null )
			_uiTable.Reposition();
		_sortDragPanel.ResetPosition();
		_filterDragPanel.ResetPosition();
	}
	

	/// <summary>
	/// Sort type buttons are placed by _dispOrder, not by enum value, because the two orders
	/// differ: TotalPower (value 10) sits in slot 2 and Name (value 7) in slot 10. Rows whose slot
	/// is beyond the array or unassigned are skipped.
	/// </summary>
	private void SetSortTypeBtn( SortType type )
	{
		//	表示ボタン数 = 表示限界数
		foreach( BtnParameter btnparam in _btnParamTbl )
		{
			if( btnparam._type == BtnType.SortType && btnparam._dispOrder < _sortTypeBtn.Length && _sortTypeBtn[ btnparam._dispOrder ] != null )
			{
				// Selection compares the enum value, so the highlighted slot number can differ
				// from the selected value's number.
				bool isselected = ( (int)type == btnparam._idx );
				_sortTypeBtn[ btnparam._dispOrder ].SetInfo( gameObject, btnparam._idx, btnparam._dispOrder, btnparam._str, btnparam._func, isselected, btnparam._toggle );
			}
		}
	}
	
	/// <summary>
	/// Sort order buttons are indexed by enum value, which SelectedSortOrder relies on when it
	/// compares slot with value.
	/// </summary>
	private void SetSortOrderBtn( SortOrder order )
	{
		//	表示ボタン数 = 表示限界数
		foreach( BtnParameter btnparam in _btnParamTbl )
		{
			if( btnparam._type == BtnType.SortOrder && btnparam._idx < _sortOrderBtn.Length && _sortOrderBtn[ btnparam._idx ] != null )
			{
				bool isselected = ( (int)order == btnparam._idx );
				_sortOrderBtn[ btnparam._idx ].SetInfo( gameObject, btnparam._idx, btnparam._str, btnparam._func, isselected, btnparam._toggle );
				// The Desc button (index 1) is drawn flipped vertically; the Asc button is not.
				if( btnparam._idx == 1 )
					_sortOrderBtn[ btnparam._idx ].SetFlip( UIBasicSprite.Flip.Vertically );
			}
		}
	}
	/// <summary>
	/// Each filter group setter places buttons by enum value and marks a button selected when bit
	/// _idx of the group mask is set; for example, a kind mask of 5 selects Revenant (bit 0) and
	/// Limitbreak (bit 2).
	/// </summary>
	private void SetFilterKindBtn( int kind )
	{
		//	表示ボタン数 = 表示限界数
		foreach( BtnParameter btnparam in _btnParamTbl )
		{
			if( btnparam._type == BtnType.FilterKind && btnparam._idx < _filterKindBtn.Length && _filterKindBtn[ btnparam._idx ] != null )
			{
				bool isselected = !( (kind & (1<<btnparam._idx)) == 0 );
				_filterKindBtn[ btnparam._idx ].SetInfo( gameObject, btnparam._idx, btnparam._str, btnparam._func, isselected, btnparam._toggle );
			}
		}
	}
	private void SetFilterTypeBtn( int type )
	{
		//	表示ボタン数 = 表示限界数
		foreach( BtnParameter btnparam in _btnParamTbl )
		{
			if( btnparam._type == BtnType.FilterType && btnparam._idx < _filterTypeBtn.Length && _filterTypeBtn[ btnparam._idx ] != null )
			{
				bool isselected = !( (type & (1<<btnparam._idx)) == 0 );
				_filterTypeBtn[ btnparam._idx ].SetInfo( gameObject, btnparam._idx, btnparam._str, btnparam._func, isselected, btnparam._toggle );
			}
		}
	}
	private void SetFilterRarityBtn( int rarity )
	{
		//	表示ボタン数 = 表示限界数
		foreach( BtnParameter btnparam in _btnParamTbl )
		{
			if( btnparam._type == BtnType.FilterRarity && btnparam._idx < _filterRarityBtn.Length && _filterRarityBtn[ btnparam._idx ] != null )
			{
				bool isselected = !( (rarity & (1<<btnparam._idx)) == 0 );
				_filterRarityBtn[ btnparam._idx ].SetInfo( gameObject, btnparam._idx, btnparam._str, btnparam._func, isselected, btnparam._toggle );
			}
		}
	}
	private void SetFilterAbilityBtn( int ability )
	{
		//	表示ボタン数 = 表示限界数
		foreach( BtnParameter btnparam in _btnParamTbl )
		{
			if( btnparam._type == BtnType.FilterAbility && btnparam._idx < _filterAbilityBtn.Length && _filterAbilityBtn[ btnparam._idx ] != null )
			{
				bool isselected = !( (ability & (1<<btnparam._idx)) == 0 );
				_filterAbilityBtn[ btnparam._idx ].SetInfo( gameObject, btnparam._idx, btnparam._str, btnparam._func, isselected, btnparam._toggle );
			}
		}
	}
	
	private void SetFilterRoleBtn( int role )
	{
		foreach( BtnParameter btnparam in _btnParamTbl )
		{
			if( btnparam._type == BtnType.FilterRole && btnparam._idx < _filterRoleBtn.Length && _filterRoleBtn[ btnparam._idx ] != null )
			{
				bool isselected = !( (role & (1<<btnparam._idx)) == 0 );
				_filterRoleBtn[ btnparam._idx ].SetInfo( gameObject, btnparam._idx, btnparam._str, btnparam._func, isselected, btnparam._toggle );
			}
		}
	}
	
	/// <summary>
	/// Enabled ages get their normal label and handler. Locked ages get the label ？？？, a null
	/// handler name and NotChange(false). Hidden ages only have their GameObject deactivated, so
	/// their selection state is not applied to the button.
	/// </summary>
	private void SetFilterAgeBtn( int age )
	{
		//	表示ボタン数 = 表示限界数
		foreach( BtnParameter btnparam in _btnParamTbl )
		{
			if( btnparam._type == BtnType.FilterAge && btnparam._idx < _filterAgeBtn.Length && _filterAgeBtn[ btnparam._idx ] != null )
			{
				bool isselected = !( (age & (1<<btnparam._idx)) == 0 );
				switch(_ageBtnStatus[btnparam._idx])
				{
					case BtnStatus.Enabled:    
						_filterAgeBtn[ btnparam._idx ].SetInfo( gameObject, btnparam._idx, btnparam._str, btnparam._func, isselected, btnparam._toggle );
						break;
					case BtnStatus.Disable:
						_filterAgeBtn[ btnparam._idx ].SetInfo( gameObject, btnparam._idx, "？？？", null, isselected, btnparam._toggle );
						_filterAgeBtn[ btnparam._idx ].NotChange(false);
						break;
					case BtnStatus.Hide:
						_filterAgeBtn[ btnparam._idx ].gameObject.SetActive( false );
						break;
				}
			}
		}
	}

	/// <summary>
	/// Unlike the groups above, the weapon, core and both battle groups check only the array
	/// length, so every slot that the table reaches must hold a button.
	/// </summary>
	private void SetFilterWeaponBtn( int type )
	{
		//	表示ボタン数 = 表示限界数
		foreach( BtnParameter btnparam in _btnParamTbl )
		{
			if( btnparam._type == BtnType.FilterWeapon && btnparam._idx < _filterWeaponBtn.Length )
			{
				bool isselected = !( (type & (1<<btnparam._idx)) == 0 );
				_filterWeaponBtn[ btnparam._idx ].SetInfo( gameObject, btnparam._idx, btnparam._str, btnparam._func, isselected, btnparam._toggle );
			}
		}
	}
	private void SetFilterCoreBtn( int type )
	{
		//	表示ボタン数 = 表示限界数
		foreach( BtnParameter btnparam in _btnParamTbl )
		{
			if( btnparam._type == BtnType.FilterCore && btnparam._idx < _filterCoreBtn.Length )
			{
				bool isselected = !( (type & (1<<btnparam._idx)) == 0 );
				_filterCoreBtn[ btnparam._idx ].SetInfo( gameObject, btnparam._idx, btnparam._str, btnparam._func, isselected, btnparam._toggle );
			}
		}
	}
	private void SetFilterBtlAbiBtn( int type )
	{
		//	表示ボタン数 = 表示限界数
		foreach( BtnParameter btnparam in _btnParamTbl )
		{
			if( btnparam._type == BtnType.FilterBtlAbi && btnparam._idx < _filterBtlAbiBtn.Length )
			{
				bool isselected = !( (type & (1<<btnparam._idx)) == 0 );
				_filterBtlAbiBtn[ btnparam._idx ].SetInfo( gameObject, btnparam._idx, btnparam._str, btnparam._func, isselected, btnparam._toggle );
			}
		}
	}
	private void SetFilterBtlOtherBtn( int type )
	{
		//	表示ボタン数 = 表示限界数
		foreach( BtnParameter btnparam in _btnParamTbl )
		{
			if( btnparam._type == BtnType.FilterBtlOther && btnparam._idx < _filterBtlOtherBtn.Length )
			{
				bool isselected = !( (type & (1<<btnparam._idx)) == 0 );
				_filterBtlOtherBtn[ btnparam._idx ].SetInfo( gameObject, btnparam._idx, btnparam._str, btnparam._func, isselected, btnparam._toggle );
			}
		}
	}
	
	
	
	/// <summary>
	/// Sort type is single choice. Every button is re-evaluated by its own BtnIdx, because its slot
	/// number is its display order, not its enum value.
	/// </summary>
	private void SelectedSortType( int index )
	{
		_curSortType = (SortType)index;
		for( int i = 0;i < _sortTypeBtn.Length;++i )
		{
			if( _sortTypeBtn[ i ] != null )
			{
				int idx = _sortTypeBtn[ i ].BtnIdx;
				_sortTypeBtn[ i ].ChangeSelected( idx == index );
			}
		}
	}
	/// <summary>
	/// Single choice by slot number, which matches the enum value because SetSortOrderBtn indexes
	/// by _idx; the slots are not null-checked here.
	/// </summary>
	private void SelectedSortOrder( int index )
	{
		_curSortOrder = (SortOrder)index;
		for( int i = 0;i < _sortOrderBtn.Length;++i )
			_sortOrderBtn[ i ].ChangeSelected( i == index );
	}
	/// <summary>
	/// Filter groups are multiple choice, so XOR flips one bit and a second click deselects it.
	/// Example: with a kind mask of 5, index 2 gives 5 ^ 4 = 1, leaving only Revenant. The &amp;
	/// 0x1f keeps the shift within 0–31.
	/// </summary>
	private void SelectedFilterKind( int index )
	{
		_curFilterKind ^= (1 << (index & 0x1f));
		bool isselected = !( (_curFilterKind & (1<<index)) == 0 );
		_filterKindBtn[ index ].ChangeSelected( isselected );
	}
	private void SelectedFilterType( int index )
	{
		_curFilterType ^= (1 << (index & 0x1f));
		bool isselected = !( (_curFilterType & (1<<index)) == 0 );
		_filterTypeBtn[ index ].ChangeSelected( isselected );
	}
	private void SelectedFilterRarity( int index )
	{
		_curFilterRarity ^= (1 << (index & 0x1f));
		bool isselected = !( (_curFilterRarity & (1<<index)) == 0 );
		_filterRarityBtn[ index ].ChangeSelected( isselected );
	}
	private void SelectedFilterRole( int index )
	{
		_curFilterRole ^= (1 << (index & 0x1f));
		bool isselected = !( (_curFilterRole & (1<<index)) == 0 );
		_filterRoleBtn[ index ].ChangeSelected( isselected );
	}
	private void SelectedFilterAbility( int index )
	{
		_curFilterAbility ^= (1 << (index & 0x1f));
		bool isselected = !( (_curFilterAbility & (1<<index)) == 0 );
		_filterAbilityBtn[ index ].ChangeSelected( isselected );
	}
	
	private void SelectedFilterAge( int index )
	{
		_curFilterAge ^= (1 << (index & 0x1f));
		bool isselected = !( (_curFilterAge & (1<<index)) == 0 );
		_filterAgeBtn[ index ].ChangeSelected( isselected );
	}
	
	private void SelectedFilterWeapon( int index )
	{
		_curFilterWeapon ^= (1 << (index & 0x1f));
		bool isselected = !( (_curFilterWeapon & (1<<index)) == 0 );
		_filterWeaponBtn[ index ].ChangeSelected( isselected );
	}
	private void SelectedFilterCore( int index )
	{
		_curFilterCore ^= (1 << (index & 0x1f));
		bool isselected = !( (_curFilterCore & (1<<index)) == 0 );
		_filterCoreBtn[ index ].ChangeSelected( isselected );
	}
	private void SelectedFilterBtlAbi( int index )
	{
		_curFilterBtlAbi ^= (1 << (index & 0x1f));
		bool isselected = !( (_curFilterBtlAbi & (1<<index)) == 0 );
		_filterBtlAbiBtn[ index ].ChangeSelected( isselected );
	}
	private void SelectedFilterBtlOther( int index )
	{
		_curFilterBtlOther ^= (1 << (index & 0x1f));
		bool isselected = !( (_curFilterBtlOther & (1<<index)) == 0 );
		_filterBtlOtherBtn[ index ].ChangeSelected( isselected );
	}
	
	/// <summary>
	/// OKボタンのイベント
	/// </summary>
	private void EventClickSelectOk()
	{
		// Without an owner from Initialize, nothing is saved and no close message is sent.
		if( _owner != null )
		{
			Sound.SE.PlaySE("SE_FIX", null);

			int curSortIndex = PartyManager.GetCardSortIndex(_listType);
			// Inverse of the unpacking in SetInfo: Rare (2) with Desc (1) gives 2 * 2 + 1 = 5.
			int newSortIndex = ((int)_curSortType * 2) + (int)_curSortOrder;
			
			int[] curFilterFlag = PartyManager.GetCardFilterFlag(_listType);
			// A fresh zeroed array of the current length is rebuilt from the working masks. Any
			// stored bit outside positions 1–78, such as bit 0, is not carried over, so a set bit
			// there counts as a change and is cleared when saved.
			int[] newFilterFlag = new int[curFilterFlag.Length];
			SetBitFlag(ref newFilterFlag, _curFilterKind, _cKindStart, _cKindEnd);
			SetBitFlag(ref newFilterFlag, _curFilterType, _cKindEnd, _cTypeEnd);
			SetBitFlag(ref newFilterFlag, _curFilterRarity, _cTypeEnd, _cRarityEnd);
			SetBitFlag(ref newFilterFlag, _curFilterAge, _cRarityEnd, _cAgeEnd);
			SetBitFlag(ref newFilterFlag, _curFilterAbility, _cAgeEnd, _cAbiEnd);
			SetBitFlag(ref newFilterFlag, _curFilterRole, _cAbiEnd, _cRoleEnd);
			SetBitFlag(ref newFilterFlag, _curFilterWeapon, _cRoleEnd, _cWeaponEnd);
			SetBitFlag(ref newFilterFlag, _curFilterCore, _cWeaponEnd, _cCoreEnd);
			SetBitFlag(ref newFilterFlag, _curFilterBtlAbi, _cCoreEnd, _cBtlAbiEnd);
			SetBitFlag(ref newFilterFlag, _curFilterBtlOther, _cBtlAbiEnd, _cBtlOtherEnd);
			
			bool change = false;
			
			// The flag arrays are compared only when the sort index is unchanged; a difference in
			// either one alone is enough to save.
			if(curSortIndex != newSortIndex)
			{
				change = true;
			}
			else
			{
				for(int i = 0;i < curFilterFlag.Length;++i)
				{
					if(curFilterFlag[i] != newFilterFlag[i])
					{
						change = true;
						break;
					}
				}
			}
			
			if(true == change)	// 入力変更があったら記録しておく
			{
				// Both values are written together, so an unchanged sort index is written again
				// alongside changed filters.
				PartyManager.SetCardSortIndex(_listType, newSortIndex);
				PartyManager.SetCardFilterFlag(_listType, newFilterFlag);
			}
			// Sent whether or not anything changed, with the change flag as its argument; Unity's
			// SendMessage calls CloseCardSortPanelCB on the owner's components.
			_owner.SendMessage("CloseCardSortPanelCB", change);
		}
	}
	
	/// <summary>
	/// Resetボタンのイベント
	/// </summary>
	private void EventClickReset()
	{
		// Clears every filter mask and button selection, including the Revenant kind forced by
		// SetInfo. The sort type and order stay as they are, and nothing is stored until OK.
		Sound.SE.PlaySE(PartyConstants.kSeCancel, null);

		_curFilterKind = 0;
		_curFilterType = 0;
		_curFilterRarity = 0;
		_curFilterAbility = 0;
		_curFilterAge = 0;
		_curFilterRole = 0;
		_curFilterWeapon = 0;
		_curFilterCore = 0;
		_curFilterBtlAbi = 0;
		_curFilterBtlOther = 0;
		
		for( int i = 0;i < _filterKindBtn.Length;++i )
		{
			if( _filterKindBtn[ i ] != null )
			{
				_filterKindBtn[ i ].ChangeSelected( false );
			}
		}
		for( int i = 0;i < _filterTypeBtn.Length;++i )
		{
			if( _filterTypeBtn[ i ] != null )
			{
				_filterTypeBtn[ i ].ChangeSelected( false );
			}
		}
		for( int i = 0;i < _filterRarityBtn.Length;++i )
		{
			if( _filterRarityBtn[ i ] != null )
			{
				_filterRarityBtn[ i ].ChangeSelected( false );
			}
		}
		for( int i = 0;i < _filterRoleBtn.Length;++i )
		{
			if( _filterRoleBtn[ i ] != null )
			{
				_filterRoleBtn[ i ].ChangeSelected( false );
			}
		}
		for( int i = 0;i < _filterAbilityBtn.Length;++i )
		{
			if( _filterAbilityBtn[ i ] != null )
			{
				_filterAbilityBtn[ i ].ChangeSelected( false );
			}
		}
		for( int i = 0;i < _filterAgeBtn.Length;++i )
		{
			if( _filterAgeBtn[ i ] != null )
			{
				_filterAgeBtn[ i ].ChangeSelected( false );
			}
		}
		for( int i = 0;i < _filterWeaponBtn.Length;++i )
		{
			if( _filterWeaponBtn[ i ] != null )
			{
				_filterWeaponBtn[ i ].ChangeSelected( false );
			}
		}
		for( int i = 0;i < _filterCoreBtn.Length;++i )
		{
			if( _filterCoreBtn[ i ] != null )
			{
				_filterCoreBtn[ i ].ChangeSelected( false );
			}
		}
		for( int i = 0;i < _filterBtlAbiBtn.Length;++i )
		{
			if( _filterBtlAbiBtn[ i ] != null )
			{
				_filterBtlAbiBtn[ i ].ChangeSelected( false );
			}
		}
		for( int i = 0;i < _filterBtlOtherBtn.Length;++i )
		{
			if( _filterBtlOtherBtn[ i ] != null )
			{
				_filterBtlOtherBtn[ i ].ChangeSelected( false );
			}
		}
	}
	
	/// <summary>
	/// 並び順タイプボタンのイベント
	/// </summary>
	/// <param name="btn"></param>
	private void EventClickSortType( PartySortTypeBtn btn )
	{
		// The _func strings in _btnParamTbl name these handlers and are passed to each button in
		// SetInfo. Each handler forwards the clicked button's BtnIdx, which is its enum value and
		// not its display slot.
		SelectedSortType( btn.BtnIdx );
	}
	
	private void EventClickSortOrder( PartySortOrderBtn btn )
	{
		SelectedSortOrder( btn.BtnIdx );
	}
	private void EventClickFilterKind( PartyFilterKindBtn btn )
	{
		SelectedFilterKind( btn.BtnIdx );
	}
	private void EventClickFilterType( PartyFilterTypeBtn btn )
	{
		SelectedFilterType( btn.BtnIdx );
	}
	private void EventClickFilterRarity( PartyFilterRarityBtn btn )
	{
		SelectedFilterRarity( btn.BtnIdx );
	}
	private void EventClickFilterRole( PartyFilterRoleBtn btn )
	{
		SelectedFilterRole( btn.BtnIdx );
	}
	private void EventClickFilterAbility( PartyFilterAbilityBtn btn )
	{
		SelectedFilterAbility( btn.BtnIdx );
	}
	private void EventClickFilterAge( PartyFilterAgeBtn btn )
	{
		SelectedFilterAge( btn.BtnIdx );
	}
	private void EventClickFilterWeapon( PartyFilterWeaponBtn btn )
	{
		SelectedFilterWeapon( btn.BtnIdx );
	}
	private void EventClickFilterCore( PartyFilterCoreBtn btn )
	{
		SelectedFilterCore( btn.BtnIdx );
	}
	private void EventClickFilterBtlAbi( PartyFilterBtlAbilityBtn btn )
	{
		SelectedFilterBtlAbi( btn.BtnIdx );
	}
	/// <summary>
	/// Uses the same button type as the battle ability group, but this handler updates the
	/// other-ability mask.
	/// </summary>
	private void EventClickFilterBtlOther( PartyFilterBtlAbilityBtn btn )
	{
		SelectedFilterBtlOther( btn.BtnIdx );
	}
}
