/*
 * Holds an editable copy of the player's nine party decks and, for each deck, a list of every
 * owned card and character wrapped in MemberData, and builds the card list screens from them. List
 * queries read the deck chosen by _mainPartyIdx, drop entries by type or compose state, run
 * FilterCards (an AND across filter categories, an OR inside one) and then SortCards, whose
 * comparers read master data through DataManager and the static _partnerChara. Slot edits start
 * with SetChangeTarget and go through IsChangeRevenant or IsChangeLive, which move card and
 * character references between slots, compact them with MemberJustified and write the deck copy
 * back with ResetPartyMember. Sort and filter choices per list screen live in static arrays
 * mirrored to PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class PartyManager
{
	/// <summary>
	/// The constructor tags deck slots as Party, Chara cards and all characters in the member lists
	/// as None, and every other card type as SP.
	/// </summary>
	public enum CharacterType
	{
		/// <summary>
		/// 仲間
		/// </summary>
		Party,
		/// <summary>
		/// 復刻
		/// </summary>
		None,
		/// <summary>
		/// SP配布カード
		/// </summary>
		SP,
		Max,
	};

	/// <summary>
	/// Wraps one owned card, one character, or both (in a party slot), with names looked up from
	/// master data, a type, a compose state and a cached HP/ATK pair. Party slots keep the same
	/// MemberData for their whole life and only swap the CardInfo and CharaInfo inside it, so _idx
	/// keeps naming the slot.
	/// </summary>
	public class MemberData
	{
		/// <summary>
		/// Kept private so that changes go through SetCardInfo or SetCharaInfo, which also refresh
		/// the cached _cardName, _cardNameKana and _charaName.
		/// </summary>
		private CardInfo cardInfo;
		private CharaInfo charaInfo;

		/// <summary>
		/// Party for the four deck slots; None or SP for entries in a deck's member list, as the
		/// PartyManager constructor assigns them.
		/// </summary>
		public PartyManager.CharacterType _type;
		/// <summary>
		/// Selection state on the compose and sell screens; starts as None and is set per card idx
		/// across all decks by ChangeTypeCompose.
		/// </summary>
		public ComposeType _composeType;
		public string _cardName;
		/// <summary>
		/// Preferred key for name sorting; CompareNameAscending falls back to _cardName when this
		/// is empty.
		/// </summary>
		public string _cardNameKana;
		public string _charaName;
		/// <summary>
		/// Slot number 0 to 3 for party slots and -1 for member-list entries; ResetPartyMember
		/// matches slots to deck positions by this value.
		/// </summary>
		public int _idx;
		/// <summary>
		/// _heroTotalHp and _heroTotalAtk cache the last GetHeroHPATK result, and _bParamCalc says
		/// whether that cache can be returned without recalculating.
		/// </summary>
		public int _heroTotalHp;
		public int _heroTotalAtk;
		public bool _bParamCalc;
		/// <summary>
		/// Starts at -1; whenever the card's primary_widx differs from the value stored here,
		/// GetHeroHPATK drops the cached HP/ATK and recalculates.
		/// </summary>
		public int _mainWeaponIdx = -1;

		/// <summary>
		/// Used for party slots, where idx is the slot number; the compose state starts as None.
		/// </summary>
		public MemberData(CardInfo infoCard, CharaInfo infoChara, CharacterType type, int idx)
		{
			_type = type;
			_composeType = ComposeType.None;

			SetCardInfo(infoCard,infoChara,idx);
		}

		//通常時はidx=-1設定
		public MemberData(CardInfo infoCard, CharaInfo infoChara, CharacterType type, ComposeType composeType)
		{
			_type = type;
			_composeType = composeType;

			SetCardInfo(infoCard, infoChara, -1);
		}

		public CardInfo _cardInfo
		{
			get { return cardInfo; }
		}

		public CharaInfo _charaInfo
		{
			get { return charaInfo; }
		}

		/// <summary>
		/// Replaces both references and the slot index, then rebuilds all three cached names;
		/// passing null for either side leaves the matching name empty.
		/// </summary>
		public void SetCardInfo(CardInfo infoCard, CharaInfo infoChara, int idx)
		{
			this.cardInfo = infoCard;
			this.charaInfo = infoChara;
			_idx = idx;
			GetRevenantName( cardInfo, ref _cardName, ref _cardNameKana );
			GetRelaterName( charaInfo, ref _charaName );
		}

		/// <summary>
		/// Swaps the card only and refreshes its names; _idx and the character stay as they were.
		/// </summary>
		public void SetCardInfo(CardInfo infoCard)
		{
			this.cardInfo = infoCard;
			GetRevenantName( cardInfo, ref _cardName, ref _cardNameKana );
		}

		public void SetCharaInfo(CharaInfo infoChara)
		{
			this.charaInfo = infoChara;
			GetRelaterName( charaInfo, ref _charaName );
		}

		/// <summary>
		/// Looks the card up in the master table that matches its CardType. Returns -1 when there
		/// is no card, the type is another one, or the table has no row. CheckFilterCardRarity
		/// subtracts 1 from this value, so rarity 1 lines up with Rarity_01.
		/// </summary>
		public int GetCardRarity()
		{
			int rarity = -1;
			if (_cardInfo != null)
			{
				switch (_cardInfo.type)
				{
					case CardType.Chara:
						heroCharaParameter charaParam = DataManager.hero.get(_cardInfo.ID);
						if (charaParam != null)
						{
							rarity = charaParam.rarity;
						}
						break;
					case CardType.CharaReinforce:
						heroCharaReinParam charaReinParam = DataManager.hero.getReinforce(_cardInfo.ID);
						if (charaReinParam != null)
						{
							rarity = charaReinParam.rarity;
						}
						break;
					case CardType.CharaLimitBreak:
						heroCharaLBParam charaLBParam = DataManager.hero.getLimitBreak(_cardInfo.ID);
						if (charaLBParam != null)
						{
							rarity = charaLBParam.rarity;
						}
						break;
					default:
						break;
				}
			}

			return rarity;
		}

		/// <summary>
		/// Same lookup pattern as GetCardRarity; JobType.Max is the result when nothing is found.
		/// </summary>
		public JobType GetCardJob()
		{
			JobType jobType = JobType.Max;
			if (_cardInfo != null)
			{
				switch (_cardInfo.type)
				{
					case CardType.Chara:
						heroCharaParameter charaParam = DataManager.hero.get(_cardInfo.ID);
						if (charaParam != null)
						{
							jobType = charaParam.job_type;
						}
						break;
					case CardType.CharaReinforce:
						heroCharaReinParam charaReinParam = DataManager.hero.getReinforce(_cardInfo.ID);
						if (charaReinParam != null)
						{
							jobType = charaReinParam.jobtype;
						}
						break;
					case CardType.CharaLimitBreak:
						heroCharaLBParam charaLBParam = DataManager.hero.getLimitBreak(_cardInfo.ID);
						if (charaLBParam != null)
						{
							jobType = charaLBParam.jobtype;
						}
						break;
					default:
						break;
				}
			}

			return jobType;
		}

		/// <summary>
		/// Only Chara cards report their ID; other card types and empty entries give 0, which is
		/// what BattleParam.GetMatching receives from CalcHp and CalcAtk.
		/// </summary>
		public int GetCardID()
		{
			int cardID = 0;
			if (_cardInfo != null)
			{
				if (_cardInfo.type == CardType.Chara)
				{
					cardID = _cardInfo.ID;
				}
			}
			return cardID;
		}

		/// <summary>
		/// -1 for non-Chara cards or missing data, so it never equals a role offset in
		/// CheckFilterCardRole.
		/// </summary>
		public int GetCardRole()
		{
			int role = -1;
			if (_cardInfo != null)
			{
				if (_cardInfo.type == CardType.Chara)
				{
					heroCharaParameter charaParam = DataManager.hero.get(_cardInfo.ID);
					if (charaParam != null)
					{
						role = charaParam.role_id;
					}
				}
			}
			return role;
		}

		/// <summary>
		/// Returns the master area_id as an int, 0 when absent; CheckFilterCardAge compares it
		/// against fixed values.
		/// </summary>
		public int GetCardAge()
		{
			int age = 0;
			if (_cardInfo != null)
			{
				if (_cardInfo.type == CardType.Chara)
				{
					heroCharaParameter charaParam = DataManager.hero.get(_cardInfo.ID);
					if (charaParam != null)
					{
						age = (int)charaParam.area_id;
					}
				}
			}
			return age;
		}

		/// <summary>
		/// Empty entries cost 0, Chara cards cost their master cost, and every other card type
		/// reports 99; CheckPartyMember's cost total and the cost comparers both use this value.
		/// </summary>
		public int GetCardCost()
		{
			int cost = 0;
			if (_cardInfo != null)
			{
				if (_cardInfo.type == CardType.Chara)
				{
					heroCharaParameter charaParam = DataManager.hero.get(_cardInfo.ID);
					if (charaParam != null)
					{
						cost = charaParam.cost;
					}
				}
				else
				{
					cost = 99;
				}
			}
			return cost;
		}

		/// <summary>
		/// Master weapon_type for Chara cards and 0 otherwise; CheckFilterCardWeapon compares it
		/// with fixed codes.
		/// </summary>
		public int GetWeaponEquipType()
		{
			int weaponEquipType = 0;
			if (_cardInfo != null)
			{
				if (_cardInfo.type == CardType.Chara)
				{
					heroCharaParameter charaParam = DataManager.hero.get(_cardInfo.ID);
					if (charaParam != null)
					{
						weaponEquipType = charaParam.weapon_type;
					}
				}
			}
			return weaponEquipType;
		}

		/// <summary>
		/// Reads _cardInfo.type directly, so it expects a member with a card;
		/// CheckFilterCardAbility calls it only after CheckFilter has excluded cardless entries.
		/// Returns null for non-Chara cards.
		/// </summary>
		public int[] GetCardAbility()
		{
			int[] abilityId = null;
			if (_cardInfo.type == CardType.Chara)
			{
				heroCharaParameter charaParam = DataManager.hero.get(_cardInfo.ID);
				if (charaParam != null)
				{
					abilityId = charaParam.ability_id;
				}
			}
			return abilityId;
		}

		/// <summary>
		/// The master potential list for Chara cards, or null; CheckFilterCardCore treats null as
		/// passing every core filter.
		/// </summary>
		public potentialData[] GetPotentialData()
		{
			potentialData[] potentials = null;
			if (_cardInfo != null)
			{
				if (_cardInfo.type == CardType.Chara)
				{
					heroCharaParameter charaParam = DataManager.hero.get(_cardInfo.ID);
					if (charaParam != null)
					{
						potentials = charaParam.potentialDataList;
					}
				}
			}
			return potentials;
		}

		/// <summary>
		/// Starts both masks at 0, ORs in the card's own ability tags through GetAbilityTagFlag,
		/// then ORs ability_tag and ability_tag_cc from each potential whose level on this card is
		/// above 0. CheckFilterBtlAbility and CheckFilterBtlOther both call this and each reads one
		/// of the two masks.
		/// </summary>
		public void SetAllAbilityTagFlag(ref int tagFlag, ref int tagCCFlag)
		{
			tagFlag = 0;
			tagCCFlag = 0;
			if (_cardInfo != null)
			{
				if (_cardInfo.type == CardType.Chara)
				{
					heroCharaParameter charaParam = DataManager.hero.get(_cardInfo.ID);
					if (charaParam != null)
					{
						charaParam.GetAbilityTagFlag(ref tagFlag, ref tagCCFlag);
						potentialData[] potentials = charaParam.potentialDataList;
						if (potentials != null)
						{
							// Unlocked potentials only: GetPotentialLv(index) must be positive for
							// the potential to add its tags.
							var query = potentials.Where((potentialData name, int index) => name != null && index < potentials.Length && _cardInfo.GetPotentialLv(index) > 0);
							if (query != null)
							{
								foreach (potentialData potential in query)
								{
									abilityParameter abilityParam = DataManager.ability.GetAbility(potential.ability_id);
									if (abilityParam != null)
									{
										tagFlag |= abilityParam.ability_tag;
										tagCCFlag |= abilityParam.ability_tag_cc;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns HP and ATK through the refs and caches them on the member. A change of primary
		/// weapon drops the cache. In party-edit mode the values come from the revenant's current
		/// HP and _bParamCalc stays false, so each call recalculates; otherwise BattleParam
		/// computes the values once and later calls return the cache.
		/// </summary>
		public void GetHeroHPATK(ref int hp, ref int atk)
		{
			if (_cardInfo == null)
			{
				hp = 0;
				atk = 0;
				_heroTotalHp = 0;
				_heroTotalAtk = 0;
				_bParamCalc = false;
			}
			else
			{
				// Example: the cache was built with weapon 2; equipping weapon 5 stores 5 here and
				// forces a recalculation on this call.
				if (_mainWeaponIdx != _cardInfo.primary_widx)
				{
					_mainWeaponIdx = _cardInfo.primary_widx;
					_bParamCalc = false;
				}

				if (_bParamCalc == false)
				{
					if (GreatBattle.TransitionManager.GetInstance().isEditParty)
					{
						GreatBattle.DataLoader.Revenant revenant = GreatBattle.DataLoader.GetInstance().GetRevenant(_cardInfo.idx);
						if (revenant != null)
						{
							BattleParam.GetHeroHPATK(_cardInfo, revenant.hp_current, _cardInfo.ATK, ref hp, ref atk);
						}
					}
					else
					{
						BattleParam.GetHeroHPATK(_cardInfo, ref hp, ref atk);
						_bParamCalc = true;
					}
					// Stored after every recalculation, edit mode included, so the fields always
					// hold the latest computed pair.
					_heroTotalHp = hp;
					_heroTotalAtk = atk;
				}
				else
				{
					hp = _heroTotalHp;
					atk = _heroTotalAtk;
				}
			}
		}
	}

	/// <summary>
	/// Indexes _cardSortType and _cardFilterFlag and forms the PlayerPrefs keys; those arrays have
	/// one entry per value before Max, so Max is not a valid index.
	/// </summary>
	public enum ListType
	{
		Revenant_Select, //編成画面で表示
		Revenant_List, //手持ちリストから表示
		Compose_Base,
		Compose_Resource,
		Equip_Base,
		Selling,
		Option_RevnantList, //オプション画面
		TimeDriveBondQuest, //時空ドライブ精霊クエスト予約画面
		Weapon_Equip, //武器装備画面(仲間列)
		Potential_Base, //潜在強化開放画面(仲間列)
		Max,
	};

	/// <summary>
	/// ChangeTypeCompose sets it per card; ResetResourceList clears every state but Base,
	/// ResetComposeState clears all, and RemoveComposedCards deletes the members in a given state.
	/// </summary>
	public enum ComposeType
	{
		Base,
		Resource,
		Sell,
		None,
		Max,
	};

	/// <summary>
	/// Labels indexed by the integer value of SortType. Each Asc/Desc pair shares one label, so the
	/// order inside a pair doesn't matter, and the last entry pairs with ID_Asc.
	/// </summary>
	public static readonly string[] _sortTypeTxt =
	{
		"入手順", "入手順",			/*IdxDscending, IdxAscending*/
		"パーティ順", "パーティ順",		/*PartyDscending, PartyAscending*/
		"レア順", "レア順",			/*RarityDscending, RarityAscending*/
		"レベル順", "レベル順",		/*LvDscending, LvAscending*/
		"コスト順", "コスト順",		/*CostDscending, CostAscending*/
		"HP順", "HP順",			/*HpDscending, HpAscending*/
		"ATK順", "ATK順",			/*AtkDscending, AtkAscending*/
		"五十音順", "五十音順",		/*NameDscending, NameAscending*/
		"所持数順", "所持数順",		/*OwnedNumDscending, OwnedNumAscending*/
		"限界突破数順", "限界突破数順",	/*LBNumDscending, LBNumAscending*/
		"総合力順", "総合力順",		/*TotalPowerDscending, TotalPowerAscending*/
		"ID順"				/*ID_Asc*/
	};

	/// <summary>
	/// Example: Rarity_Desc is 5, which falls in the third pair; SortType.Max is 23, equal to the
	/// array length, so it gets String.Empty.
	/// </summary>
	public static string GetSortTypeString(SortType type)
	{
		return (short)type < _sortTypeTxt.Length ? _sortTypeTxt[(int)type] : String.Empty;
	}

	//並び替えタイプリスト
	public enum eSortListType
	{
		kNormal	= 0,		// 通常
	}

	//並び替えタイプリスト
	private static eSortListType _kSortListType = eSortListType.kNormal;

	/// <summary>
	/// Read-only from outside; FilterCards resets the backing field to kNormal each time it
	/// filters.
	/// </summary>
	public static eSortListType sortListType
	{
		get { return _kSortListType; }
		private set { }
	}

	//声優リスト
	private static string[] _sortVoiceActorList = null;
	/// <summary>
	/// Null until makeVoiceActorList runs, then a sorted array of distinct non-empty voice actor
	/// names.
	/// </summary>
	public static string[] sortVoiceActorList
	{
		get { return _sortVoiceActorList; }
		private set { }
	}

	//原画師リスト
	private static string[] _sortGraphicDesignerList = null;
	/// <summary>
	/// Null until makeGraphicDesignerList runs, then a sorted array of distinct non-empty
	/// illustrator names.
	/// </summary>
	public static string[] sortGraphicDesignerList
	{
		get { return _sortGraphicDesignerList; }
		private set { }
	}

	/// <summary>
	/// Number of ints in each stored filter array, and the number of PlayerPrefs sub-keys saved per
	/// list.
	/// </summary>
	public const int FilterTypeArraySize = 3;

	/// <summary>
	/// Number of decks; sizes _partyList and _memberList and bounds every loop over decks.
	/// </summary>
	public static readonly int _maxPartySetNum = 9;
	/// <summary>
	/// Default sort per ListType, overwritten by GetCardSortIndex from PlayerPrefs and by
	/// SetCardSortIndex; the entry order must follow ListType.
	/// </summary>
	private static PartyManager.SortType[] _cardSortType =
	{
		SortType.Lv_Desc,		//RevenantSelect
		SortType.Lv_Desc,		//RevenantList
		SortType.Party_Desc,		//ComposeBase
		SortType.Rarity_Asc,		//ComposeResource
		SortType.Party_Desc,		//EquipBase
		SortType.Rarity_Asc,		//Selling
		SortType.Rarity_Asc,		//OptionRevenantList
		SortType.Rarity_Asc,		//TimeDriveBondQuestRevenantList
		SortType.Rarity_Asc,		//WeaponEquip
		SortType.Rarity_Asc,		//PotentialRevenantList
	};

	/// <summary>
	/// Current filter flags per ListType, all zero (no filter) until loaded from PlayerPrefs or
	/// set.
	/// </summary>
	private static int[][] _cardFilterFlag =
	{
		new int[FilterTypeArraySize],		//RevenantSelect
		new int[FilterTypeArraySize],		//RevenantList
		new int[FilterTypeArraySize],		//ComposeBase
		new int[FilterTypeArraySize],		//ComposeResource
		new int[FilterTypeArraySize],		//EquipBase
		new int[FilterTypeArraySize],		//Selling
		new int[FilterTypeArraySize],		//OptionRevenantList
		new int[FilterTypeArraySize],		//TimeDriveBondQuestRevenantList
		new int[FilterTypeArraySize],		//WeaponEquip
		new int[FilterTypeArraySize],		//PotentialRevenantList
	};

	/// <summary>
	/// Returns the in-memory choice only: the first argument isn't read and PlayerPrefs isn't
	/// consulted, so it gives the default until the other overload or SetCardSortIndex has run for
	/// that list.
	/// </summary>
	public static int GetCardSortIndex(eSortListType sort_list_type, ListType list_type)
	{
		return (int)_cardSortType[(int)list_type];
	}

	/// <summary>
	/// Loads the saved choice into the static array before returning it. Example: ListType.Selling
	/// (5) reads key CardSortNormal_5. During the tutorial the saved value is skipped and the
	/// current in-memory value is returned.
	/// </summary>
	public static int GetCardSortIndex(ListType list_type)
	{
		string key = "CardSortNormal_" + (int)list_type;
		if (PlayerPrefs.HasKey(key) && !SequenceManager.IsTutorial())
		{
			_cardSortType[(int)list_type] = (SortType)PlayerPrefs.GetInt(key);
		}
		return (int)_cardSortType[(int)list_type];
	}

	/// <summary>
	/// Persists and caches the choice; the int is stored as is, so it has to be a valid SortType
	/// value.
	/// </summary>
	public static void SetCardSortIndex(ListType list_type, int index)
	{
		PlayerPrefs.SetInt("CardSortNormal_" + (int)list_type, index);
		_cardSortType[(int)list_type] = (SortType)index;
	}

	/// <summary>
	/// Each of the three ints is read from its own key; list 5, for example, uses
	/// CardFilterV170_5_0, _1 and _2. Returns the static array itself, so a caller that changes its
	/// contents changes the stored state for that list.
	/// </summary>
	public static int[] GetCardFilterFlag(ListType list_type)
	{
		string key = String.Concat("CardFilterV170_", (int)list_type);
		for (int i = 0; i < FilterTypeArraySize; i++)
		{
			string subKey = key + "_" + i.ToString();
			if (PlayerPrefs.HasKey(subKey) && !SequenceManager.IsTutorial())
			{
				_cardFilterFlag[(int)list_type][i] = PlayerPrefs.GetInt(subKey);
			}
		}
		return _cardFilterFlag[(int)list_type];
	}

	/// <summary>
	/// Keeps a reference to the caller's array rather than a copy and reads filterFlag[0] to [2],
	/// so the array needs at least three entries.
	/// </summary>
	public static void SetCardFilterFlag(ListType list_type, int[] filterFlag)
	{
		string key = String.Concat("CardFilterV170_", (int)list_type);
		for (int i = 0; i < FilterTypeArraySize; i++)
		{
			string subKey = key + "_" + i.ToString();
			PlayerPrefs.SetInt(subKey, filterFlag[i]);
		}
		_cardFilterFlag[(int)list_type] = filterFlag;
	}

	/// <summary>
	/// Results of CheckPartyMember, which returns the first failure found, checking CostOver, then
	/// SameCard, then Leader, Revenant and Relater.
	/// </summary>
	public enum SetupErrorType
	{
		None = 0,
		Leader,
		Revenant,
		Relater,
		SameCard,
		CostOver
	};

	/// <summary>
	/// Idx of the card most recently marked Base through ChangeTypeCompose; 0 after construction.
	/// </summary>
	public long CompBaseIdx
	{
		get { return _compBaseIdx; }
	}

	/// <summary>
	/// Set to true by ResetPartyMember and ResetMainPartyList; cleared here only by construction or
	/// through this setter.
	/// </summary>
	public bool NeedRegistParty
	{
		get { return _needRegistParty; }
		set { _needRegistParty = value; }
	}

	/// <summary>
	/// Deck whose member list the list queries, counts and compose or sell lookups read.
	/// </summary>
	public int MainPartyIdx
	{
		get { return _mainPartyIdx; }
	}

	public int ChangePartyNo
	{
		get { return _changePartyNo; }
	}

	/// <summary>
	/// Stored for callers only; nothing in this class computes it.
	/// </summary>
	public int CurTotalPower
	{
		get { return _curTotalPower; }
		set { _curTotalPower = value; }
	}

	//ソートタイプ
	public enum SortType
	{
		/// <summary>
		/// The integer values are saved in PlayerPrefs by SetCardSortIndex and index _sortTypeTxt,
		/// so inserting or reordering entries changes what saved settings mean.
		/// </summary>
		GetOrder_Asc, GetOrder_Desc,
		Party_Asc, Party_Desc,
		Rarity_Asc, Rarity_Desc,
		Lv_Asc, Lv_Desc,
		Cost_Asc, Cost_Desc,
		HP_Asc, HP_Desc,
		Atk_Asc, Atk_Desc,
		Name_Asc, Name_Desc,
		Num_Asc, Num_Desc,
		LBNum_Asc, LBNum_Desc,
		TotalPower_Asc, TotalPower_Desc,
		ID_Asc,
		Max,
	};

	/// <summary>
	/// Positions in the flag array that AutoEdit hands to GetAllCards as its filter, where
	/// position 1 is FilterType.Kind_Revenant; MAX sizes the array.
	/// </summary>
	public enum SortLockType
	{
		LOCKED,
		UN_LOCKED,
		MAX,
	}

	//絞り込みタイプ
	public enum FilterType
	{
		/// <summary>
		/// Each value is a flag position in a filter array. Every group's *_Max aliases the next
		/// group's first value, so the groups are contiguous and each CheckFilter* loop runs from
		/// the group's first value up to its *_Max, exclusive; positions run from 1 to 78, and None
		/// (0) is tested by no check.
		/// </summary>
		None = 0,
		//タイプ
		Kind_Revenant,		/*★被り(フィルター＆所持筐体数ソート用)*/
		Kind_Reinforce,		/*★強化に使う*/
		Kind_Limitbreak,	/*★限界突破に使う*/
		Kind_Max,
		Type_Attack = Kind_Max,
		Type_Speed,
		Type_Shot,
		Type_Max,
		//レア度
		Rarity_01 = Type_Max,	/*★☆☆☆☆☆*/
		Rarity_02,		/*★★☆☆☆☆*/
		Rarity_03,		/*★★★☆☆☆*/
		Rarity_04,		/*★★★★☆☆*/
		Rarity_05,		/*★★★★★☆*/
		Rarity_06,		/*★★★★★★*/
		Rarity_Max,
		//属性
		Age_Gunyuu = Rarity_Max,
		Age_Ibunroku,
		Age_Sengoku,
		Age_Rome,
		Age_ThreeKingdoms,
		Age_HundredYearsWar,
		Age_SpringAutumn,
		Age_Bakumatsu,
		Age_Max,
		//カード限定効果
		Ability_Attack = Age_Max,
		Ability_Field,
		Ability_Action,
		Ability_Musou,
		Ability_Always,	//初期
		Ability_Max,
		//役割
		Role_Mopup = Ability_Max,
		Role_Whack,
		Role_Powerup,
		Role_Heal,	//初期
		Role_Defense,
		Role_Disturb,
		Role_Special,
		Role_Max,

		//武器
		Weapon_Sword = Role_Max,
		Weapon_Axe,	/*ポール*/
		Weapon_Lance,
		Weapon_Sickle,	/*手裏剣*/
		Weapon_Bow,
		Weapon_Rifle,
		Weapon_Max,

		//潜在
		Core_Red = Weapon_Max,
		Core_Blue,
		Core_Yellow,
		Core_White,
		Core_Green,
		Core_Purple,
		Core_Orange,
		Core_Face,
		Core_Max,

		//戦闘時特殊状態
		BtlAbi_Falling = Core_Max,
		BtlAbi_FallingResist,
		BtlAbi_Blow,
		BtlAbi_BlowResist,
		BtlAbi_Poison,
		BtlAbi_PoisonResist,
		BtlAbi_Slow,
		BtlAbi_SlowResist,
		BtlAbi_Blood,
		BtlAbi_BloodResist,
		BtlAbi_Swoon,
		BtlAbi_SwoonResist,
		BtlAbi_Dark,
		BtlAbi_DarkResist,
		BtlAbi_Stagger,
		BtlAbi_StaggerResist,
		BtlAbi_Max,
		//戦闘時特殊状態以外
		BtlOther_Heal = BtlAbi_Max, ///回復
		BtlOther_Regene,			///回復持続(リジェネ)
		BtlOther_Rebirth,			///リバイブ
		BtlOther_Mopup,				///必殺ゲージ獲得量上昇
		BtlOther_Jump,				///ジャンプ
		BtlOther_BackStep,			///バクステップ
		BtlOther_Dash,				///ダッシュ
		BtlOther_FixedDamage,		///固定ダメージ
		BtlOther_RockCrash,			///岩崩し
		BtlOther_Provoke,			///挑発
		BtlOther_Wall,				///城壁
		BtlOther_AtkUp,				///攻撃力UP
		BtlOther_AtkDown,			///攻撃力DOWN
		BtlOther_SpdUp,				///移動力UP
		BtlOther_SpdDown,			///移動力DOWN
		BtlOther_Accelerate,		///加速
		BtlOther_Max,

		Max = BtlOther_Max,
	};

	/// <summary>
	/// Set by ResetPartyMember and ResetMainPartyList; cleared only by ClearChangedFlgParty or
	/// construction.
	/// </summary>
	public bool IsPartyMemberChanged()
	{
		return _isPartyMemberChanged;
	}

	public void ClearChangedFlgParty()
	{
		_isPartyMemberChanged = false;
	}

	/// <summary>
	/// Builds the per-deck state from SetUpper's card, character and deck data. Every deck gets its
	/// own MemberData objects, so compose state set in one deck is not seen by the others unless it
	/// is written to all of them, as ChangeTypeCompose does.
	/// </summary>
	public PartyManager()
	{
		SetUpper upper = SetUpper.Create();
		//・キャラ情報：仲間、転生者で共通
		CharaInfo[] charas = upper.GetAllCharacters();
		//・カード情報：仲間、SP配布、復刻で共通
		CardInfo[] heroes = upper.GetAllCards();

		_partyList = new List<MemberData>[_maxPartySetNum];
		_memberList = new List<MemberData>[_maxPartySetNum];

		for( int i = 0; i < _maxPartySetNum; i++ )
		{
			_partyList[i] = new List<MemberData>(4);	/*デフォルトパーティ小隊4人*/
			// The capacity fits all cards plus all characters, which is what the loops below add
			// to each deck.
			_memberList[i] = new List<MemberData>(heroes.Length + charas.Length);
		}

		CardInfo cardInfo = null;
		CharaInfo charaInfo = null;
		PartyDeck tmpPartyDeck = upper.GetDeck();

		//深いコピーをして保存する(元の編成情報をいじられるのを防止するため)
		_deck = tmpPartyDeck.DeepCopy();

		_changeWeaponList = null;
		// The deck that was active at load time becomes the one that every list query reads.
		_mainPartyIdx = _deck.nowDeckIdx;

		for( int deckidx = 0; deckidx < _maxPartySetNum; deckidx++ ) 
		{

			// Four slots per deck; each slot's MemberData gets its position as _idx and keeps it
			// for life.
			for( int i = 0; i < 4; i++ )
			{
				// CardInfo
				cardInfo = upper.GetCardInfoByIndex( _deck.getDeckStatus(deckidx).party[i].hero );
				// CharaInfo
				charaInfo = upper.GetCharaInfoByIndex( _deck.getDeckStatus(deckidx).party[i].live );
				_partyList[deckidx].Add( new MemberData( cardInfo, charaInfo, CharacterType.Party, i ) );
			}

			/// 復刻しているカード
			for( int i = 0; i < heroes.Length; i++ )
			{
				cardInfo = heroes[i];
				// Chara cards are listed as None and every other card type as SP, which is how
				// GetPartySelectCards and GetComposeBaseList later leave the SP ones out.
				if( cardInfo.type == CardType.Chara )	// オリカ
				{
					_memberList[deckidx].Add( new MemberData( cardInfo, null, CharacterType.None, -1 ) );
				}
				else	// SP配布
				{
					_memberList[deckidx].Add( new MemberData( cardInfo, null, CharacterType.SP, -1 ) );
				}
			}

			/// 復刻していないキャラ
			for( int i = 0; i < charas.Length; i++ )
			{
				charaInfo = charas[i];
				// Characters follow all cards as entries without a card; every deck's list is
				// built in this same order, so a list index found in one deck names the matching
				// entry in another.
				_memberList[deckidx].Add( new MemberData( null, charaInfo, CharacterType.None, -1 ) );
			}
		}

		// After construction no slot is selected for editing and no base card is chosen.
		_changeTarget	= null;
		_compBaseIdx	= 0;
		_isPartyMemberChanged = false;
		_needRegistParty = false;
	}

	/// <summary>
	/// ちょっと重たい処理なので使用するタイミングには注意(カードリストを取得してる時など)
	/// </summary>
	public void Destroy()
	{
		// Both list arrays end up null, so after this call the query and edit methods have no
		// lists to read.
		if( _memberList != null )
		{
			foreach( List<MemberData> memberList in _memberList )
			{
				memberList.Clear();
			}
			_memberList = null;
		}
		if( _partyList != null )
		{
			foreach( List<MemberData> partyList in _partyList )
			{
				partyList.Clear();
			}
			_partyList = null;
		}
		_changeTarget = null;
	}

	/// <summary>
	/// Groups members that have a card by the voice_actor field of their hero master row, skipping
	/// empty names, then stores the distinct names sorted with culture-aware string CompareTo. The
	/// grouped member lists are built, but only the keys are kept.
	/// </summary>
	private void makeVoiceActorList(List<MemberData> org)
	{
		Dictionary<string, List<MemberData>> voice_dic = new Dictionary<string, List<MemberData>>();
		foreach( MemberData member in org )
		{
			if( member._cardInfo == null ){ continue; }

			int heroId = member._cardInfo.ID;

			heroCharaParameter charaParam = DataManager.hero.get(heroId);
			if(charaParam != null)
			{
				string name = charaParam.voice_actor;
				if(name != null && name.Length > 0)
				{
					if(!voice_dic.ContainsKey(name))
					{
						voice_dic.Add(name, (new List<MemberData>()));
					}
					List<MemberData> mlist = voice_dic[name];
					if(mlist == null)
					{
						mlist = (new List<MemberData>());
						voice_dic.Add(name, mlist);
					}
					mlist.Add(member);
				}
			}
		}

		_sortVoiceActorList = new string[voice_dic.Keys.Count];
		int count = 0;
		foreach (string key in voice_dic.Keys)
		{
			_sortVoiceActorList[count] = key;
			count++;
		}
		System.Array.Sort(_sortVoiceActorList, (x, y) => x.CompareTo(y));
	}

	/// <summary>
	/// Same as makeVoiceActorList, using the illustrator field and filling
	/// _sortGraphicDesignerList.
	/// </summary>
	private void makeGraphicDesignerList(List<MemberData> org)
	{
		Dictionary<string, List<MemberData>> illust_dic = new Dictionary<string, List<MemberData>>();
		foreach( MemberData member in org )
		{
			if( member._cardInfo == null ){ continue; }

			int heroId = member._cardInfo.ID;

			heroCharaParameter charaParam = DataManager.hero.get(heroId);
			if(charaParam != null)
			{
				string name = charaParam.illustrator;
				if(name != null && name.Length > 0)
				{
					if(!illust_dic.ContainsKey(name))
					{
						illust_dic.Add(name, (new List<MemberData>()));
					}
					List<MemberData> mlist = illust_dic[name];
					if(mlist == null)
					{
						mlist = (new List<MemberData>());
						illust_dic.Add(name, mlist);
					}
					mlist.Add(member);
				}
			}
		}

		_sortGraphicDesignerList = new string[illust_dic.Keys.Count];
		int count = 0;
		foreach (string key in illust_dic.Keys)
		{
			_sortGraphicDesignerList[count] = key;
			count++;
		}
		System.Array.Sort(_sortGraphicDesignerList, (x, y) => x.CompareTo(y));
	}

	/// <summary>
	/// Counts character entries in the active deck's member list, leaving out party slots.
	/// </summary>
	public int GetTotalCharaNum()
	{
		int num = 0;
		foreach( MemberData member in _memberList[_mainPartyIdx] )
		{
			if( member._type != CharacterType.Party && member._charaInfo != null )
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Counts card entries in the active deck's member list, SP cards included.
	/// </summary>
	public int GetTotalCardNum()
	{
		int num = 0;
		foreach( MemberData member in _memberList[_mainPartyIdx] )
		{
			if( member._type != CharacterType.Party && member._cardInfo != null)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Main-deck cards of every type, filtered and sorted; returns null, not an empty list, when
	/// nothing is left, so callers have to check for null.
	/// </summary>
	public List<MemberData> GetAllCards(SortType sort, int[] filterFlag) //所有カード一覧を並び替えて返す
	{
		List<MemberData> org = new List<MemberData>();
		for( int i = 0; i < _memberList[_mainPartyIdx].Count; i++ )
		{
			if( _memberList[_mainPartyIdx][i]._cardInfo != null )
			{
				org.Add(_memberList[_mainPartyIdx][i]);
			}
		}

		// Any non-zero int means at least one filter flag is set; FilterCards repeats the same
		// check.
		bool isFilter = System.Array.Exists( filterFlag, p => p != 0 );
		if(isFilter) //フィルターによって必要なカードだけ取得する
		{
			org = FilterCards(ref org, filterFlag);
		}

		if(org.Count == 0)
		{
			return null;
		}

		SortCards( ref org, sort, _mainPartyIdx );
		return org;
	}

	/// <summary>
	/// Unlike the sorted queries, this returns an empty list when nothing matches and applies no
	/// filter or sort.
	/// </summary>
	public List<MemberData> GetCardsFromRarity( int rarity )
	{
		List<MemberData> cardsList = new List<MemberData>();
		for( int i = 0; i < _memberList[_mainPartyIdx].Count; i++ )
		{
			MemberData member = _memberList[_mainPartyIdx][i];
			if( member._cardInfo != null && member.GetCardRarity() == rarity )
			{
				cardsList.Add(member);
			}
		}
		return cardsList;
	}

	public List<MemberData> GetCardsFromJobtype( JobType jobtype )
	{
		List<MemberData> cardsList = new List<MemberData>();
		for( int i = 0; i < _memberList[_mainPartyIdx].Count; i++ )
		{
			MemberData member = _memberList[_mainPartyIdx][i];
			if( member._cardInfo != null && member.GetCardJob() == jobtype )
			{
				cardsList.Add(member);
			}
		}
		return cardsList;
	}

	/// <summary>
	/// Keeps only Chara cards whose master weapon_type WeaponManager.CheckEquipEnable accepts for
	/// weaponId, then applies the usual filter, null-on-empty rule and sort.
	/// </summary>
	public List<MemberData> GetCardsFromEquipWeaponEnable( SortType sort, int[] filterFlag, int weaponId )
	{
		List<MemberData> org = new List<MemberData>();
		if(_memberList[_mainPartyIdx] != null)
		{
			foreach(MemberData member in _memberList[_mainPartyIdx])
			{
				if(member._cardInfo != null && member._cardInfo.type == CardType.Chara)
				{
					heroCharaParameter charaParam = DataManager.hero.get(member._cardInfo.ID);
					if(charaParam != null && WeaponManager.CheckEquipEnable(charaParam.weapon_type, weaponId))
					{
						org.Add(member);
					}
				}
			}
		}

		bool isFilter = System.Array.Exists(filterFlag, p => p != 0);
		if(isFilter) //フィルターによって必要なカードだけ取得する
		{
			org = FilterCards(ref org, filterFlag);
		}

		if(org.Count == 0)
		{
			return null;
		}

		SortCards(ref org, sort, _mainPartyIdx);
		return org;
	}

	/// <summary>
	/// Looks up by idx, which tells apart copies that share an ID; null when the deck has no such
	/// card.
	/// </summary>
	public MemberData GetCard( int partyNo, long idx )
	{
		MemberData member = _memberList[partyNo].Find
		(
			(data) => data._cardInfo != null && data._cardInfo.idx == idx
		);
		return member;
	}

	// エージェント画面で使用している
	public List<MemberData> GetAllCharas()
	{
		// Character entries of the main deck, with no filter, sorted by character ID and then idx
		// through SortChara.
		List<MemberData> org = new List<MemberData>();
		for( int i = 0; i < _memberList[_mainPartyIdx].Count; i++ )
		{
			if( _memberList[_mainPartyIdx][i]._charaInfo != null && _memberList[_mainPartyIdx][i]._type != CharacterType.Party )
			{
				org.Add(_memberList[_mainPartyIdx][i]);
			}
		}

		SortChara( ref org, PartyManager.SortType.ID_Asc, _mainPartyIdx );
		return org;
	}

	/// <summary>
	/// Matches on the character's ID, not its idx, and returns the first hit.
	/// </summary>
	public MemberData GetChara( int partyNo, int id )
	{
		MemberData member = _memberList[partyNo].Find
		(
			(data) => data._charaInfo != null && data._charaInfo.ID == id
		);
		return member;
	}

	/// <summary>
	/// Returns a new list holding the same MemberData objects as the deck's slots, so changing an
	/// element changes the slot, while adding or removing elements doesn't.
	/// </summary>
	public List<MemberData> GetPartyMember(int partyIdx)
	{
		List<MemberData> partyMemList = new List<MemberData>();

		foreach( MemberData member in _partyList[partyIdx] )
		{
			partyMemList.Add(member);
		}

		if( partyMemList.Count == 0 )
		{
			return null;
		}

		return partyMemList;
	}

	/// <summary>
	/// Card idx per slot in slot order, with -1 for a slot without a card.
	/// </summary>
	public List<long> GetPartyMemberHeroIdx(int partyIdx)
	{
		List<long> partyMemList = new List<long>();

		foreach( MemberData member in _partyList[partyIdx] )
		{
			if( member._cardInfo == null )
			{
				partyMemList.Add(-1);
			}
			else
			{
				partyMemList.Add(member._cardInfo.idx);
			}
		}

		if( partyMemList.Count == 0 )
		{
			return null;
		}

		return partyMemList;
	}

	//仲間idxから編成しているパーティー内の低置情報が取得出来る(未編成の場合は-1が返ってくる)
	public int SearchCharaPartyOrder( int partyIdx, long charaIdx ){
		int ret = -1;

		for( int i = 0; i < _partyList[partyIdx].Count; i++ ){
			if(_partyList[partyIdx][i]._charaInfo != null && _partyList[partyIdx][i]._charaInfo.idx == charaIdx){
				ret = i;
				break;
			}
		}

		return ret;
	}

	//カードidxから編成しているパーティー内の低置情報が取得出来る(未編成の場合は-1が返ってくる)
	public int SearchHeroPartyOrder(int partyIdx, long heroIdx)
	{
		int ret = -1;

		for( int i = 0; i < _partyList[partyIdx].Count; i++ )
		{
			if( _partyList[partyIdx][i]._cardInfo != null && _partyList[partyIdx][i]._cardInfo.idx == heroIdx )
			{
				ret = i;
				break;
			}
		}

		return ret;
	}

	/// <summary>
	/// The party-select list: the given deck's cards except SP ones, filtered, and sorted with
	/// chara as the partner used by the HP, ATK and total power comparers. Returns null when
	/// nothing is left.
	/// </summary>
	public List<MemberData> GetPartySelectCards(int partyIdx, SortType sort, int[] filterFlag, CharaInfo chara = null) //パーティー選択画面のカード一覧を並び替え
	{
		List<MemberData> org = new List<MemberData>();
		for( int i = 0; i < _memberList[partyIdx].Count; i++ )
		{
			// SP配布は出さない
			if( _memberList[partyIdx][i]._cardInfo != null && _memberList[partyIdx][i]._type != CharacterType.SP )
			{
				org.Add(_memberList[partyIdx][i]);
			}
		}

		bool isFilter = System.Array.Exists( filterFlag, p => p != 0 );
		if( isFilter ) //フィルターによって必要なカードだけ取得する
		{
			org = FilterCards(ref org, filterFlag);
		}

		if(org.Count == 0)
		{
			return null;
		}

		// In party-edit mode a card whose bridge status is missing or has hp 0 or less counts as
		// fallen. Each group is sorted on its own and the living cards come first; sorting by
		// level, for example, gives the living cards by level and then the fallen cards by level.
		if( GreatBattle.TransitionManager.GetInstance().isEditParty )
		{
			List<MemberData> notDeadCards	= new List<MemberData>();
			List<MemberData> deadCards		= new List<MemberData>();
			foreach(var card in org)
			{
				GreatBattle.PartyDataBridge.Status cardStatus = GreatBattle.PartyDataBridge.GetInstance().GetCharacterStatus(card._cardInfo.idx);
				if(cardStatus != null && cardStatus.hp > 0)
				{
					notDeadCards.Add(card);
				}
				else
				{
					deadCards.Add(card);
				}
			}
			// 生存カードと戦死カードを別々にソートし、生存カードを先に並べる
			SortCards( ref notDeadCards, sort, partyIdx, chara );
			SortCards( ref deadCards, sort, partyIdx, chara );
			org.Clear();
			org.AddRange(notDeadCards);
			org.AddRange(deadCards);
		}
		else
		{
			SortCards( ref org, sort, partyIdx, chara );
		}

		return org;
	}

	// 合成選択画面のリスト
	public List<MemberData> GetComposeBaseList( SortType sort, int[] filterFlag )
	{
		// Same selection as the party-select list without the partner and edit-mode handling, read
		// from the main deck.
		List<MemberData> org = new List<MemberData>();
		for( int i = 0; i < _memberList[_mainPartyIdx].Count; i++ )
		{
			if( _memberList[_mainPartyIdx][i]._cardInfo != null && _memberList[_mainPartyIdx][i]._type != CharacterType.SP )
			{
				org.Add(_memberList[_mainPartyIdx][i]);
			}
		}

		bool isFilter = System.Array.Exists( filterFlag, p => p != 0 );
		if( isFilter ) //フィルターによって必要なカードだけ取得する
		{
			org = FilterCards(ref org, filterFlag);
		}

		if(org.Count == 0)
		{
			return null;
		}

		SortCards( ref org, sort, _mainPartyIdx );
		return org;
	}

	// 経験値合成の選択後のリスト
	public List<MemberData> GetComposeCardList( SortType sort, int[] filterFlag, int targetId = -1 )
	{
		// Leaves out the card marked Base; targetId lets the Kind_Limitbreak filter also accept
		// cards with that ID.
		List<MemberData> org = new List<MemberData>();
		for( int i = 0; i < _memberList[_mainPartyIdx].Count; i++ )
		{
			if( _memberList[_mainPartyIdx][i]._cardInfo != null && _memberList[_mainPartyIdx][i]._composeType != ComposeType.Base)
			{
				org.Add(_memberList[_mainPartyIdx][i]);
			}
		}

		bool isFilter = System.Array.Exists( filterFlag, p => p != 0 );
		if( isFilter ) //フィルターによって必要なカードだけ取得する
		{
			org = FilterCards(ref org, filterFlag, targetId);
		}

		if(org.Count == 0)
		{
			return null;
		}

		SortCards( ref org, sort, _mainPartyIdx );
		return org;
	}

	/// <summary>
	/// Arrays of the Resource-marked (here) or Sell-marked (below) members of the main deck; null
	/// when none are marked.
	/// </summary>
	public MemberData[] GetComposeResources()
	{
		List<MemberData> list = new List<MemberData>();
		for( int i = 0; i < _memberList[_mainPartyIdx].Count; i++ )
		{
			if( _memberList[_mainPartyIdx][i]._composeType == ComposeType.Resource )
			{
				list.Add(_memberList[_mainPartyIdx][i]);
			}
		}
		if( list.Count == 0 )
		{
			return null;
		}

		return list.ToArray();
	}

	public int GetComposeResourceNum()
	{
		int num = 0;
		for( int i = 0; i < _memberList[_mainPartyIdx].Count; i++ )
		{
			if( _memberList[_mainPartyIdx][i]._composeType == ComposeType.Resource )
			{
				num++;
			}
		}
		return num;
	}

	public MemberData[] GetSellingCards()
	{
		List<MemberData> list = new List<MemberData>();
		for( int i = 0; i < _memberList[_mainPartyIdx].Count; i++ )
		{
			if( _memberList[_mainPartyIdx][i]._composeType == ComposeType.Sell )
			{
				list.Add(_memberList[_mainPartyIdx][i]);
			}
		}
		if( list.Count == 0 )
		{
			return null;
		}

		return list.ToArray();
	}

	public int GetSellingCardNum()
	{
		int num = 0;
		for( int i = 0; i < _memberList[_mainPartyIdx].Count; i++ )
		{
			if( _memberList[_mainPartyIdx][i]._composeType == ComposeType.Sell )
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Clears selection state in every deck, since each deck holds its own MemberData for each
	/// card.
	/// </summary>
	public void ResetComposeState()
	{
		for( int j = 0; j < _maxPartySetNum; j++ )
		{
			for( int i = 0; i < _memberList[j].Count; i++ )
			{
				_memberList[j][i]._composeType = ComposeType.None;
			}
		}
	}

	/// <summary>
	/// Like ResetComposeState but keeps Base, so the base card stays chosen while the materials are
	/// cleared.
	/// </summary>
	public void ResetResourceList()
	{
		for( int j = 0; j < _maxPartySetNum; j++ )
		{
			for( int i = 0; i < _memberList[j].Count; i++ )
			{
				if( _memberList[j][i]._composeType == ComposeType.Base )
				{
					continue;
				}
				_memberList[j][i]._composeType = ComposeType.None;
			}
		}
	}

	/// <summary>
	/// Sums the master cost of slots that hold a card; a card for which hero.get finds no row adds
	/// nothing.
	/// </summary>
	public int GetTotalPartyCost(int partyIdx)
	{
		int ret = 0;

		foreach( MemberData mem in _partyList[partyIdx] )
		{
			if( mem._type == CharacterType.Party && mem._cardInfo != null )
			{
				heroCharaParameter param = DataManager.hero.get( mem._cardInfo.ID );
				if( param != null )
				{
					ret += param.cost;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Matches by card idx within one deck's slots.
	/// </summary>
	public bool ExistsInParty(int partyIdx, long idx)
	{
		foreach( MemberData mem in _partyList[partyIdx] )
		{
			if( mem._cardInfo != null && mem._cardInfo.idx == idx )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Checks every deck in turn and stops at the first hit.
	/// </summary>
	public bool ExistsInParty( long idx )
	{
		for( int i = 0; i < _partyList.Length; i++ )
		{
			if( ExistsInParty(i, idx) )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only the first main-deck entry with that idx decides the result.
	/// </summary>
	public bool IsComposeResource(long cardIdx)
	{
		for( int i = 0; i < _memberList[_mainPartyIdx].Count; i++ )
		{
			if( _memberList[_mainPartyIdx][i]._cardInfo.idx == cardIdx )
			{
				if( _memberList[_mainPartyIdx][i]._composeType == ComposeType.Resource )
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		return false;
	}

	public bool IsSellingCard(long cardIdx)
	{
		for( int i = 0; i < _memberList[_mainPartyIdx].Count; i++ )
		{
			if( _memberList[_mainPartyIdx][i]._cardInfo.idx == cardIdx )
			{
				if( _memberList[_mainPartyIdx][i]._composeType == ComposeType.Sell )
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		return false;
	}

	// 編成から指定カードがインデックス何番目かを取得
	public int GetMainPartyIdx(int partyIdx, long cardIdx)
	{
		// Counts the Party-typed entries in the deck's member list and returns the zero-based
		// position, among those, of the one holding this card idx, or -1.
		int metalBaseCount = -1;
		for(int i = 0; i < _memberList[partyIdx].Count; i++)
		{
			if(_memberList[partyIdx][i]._type == CharacterType.Party)
			{
				metalBaseCount++;
				if(_memberList[partyIdx][i]._cardInfo.idx == cardIdx)
				{
					return metalBaseCount;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// The first entry with this card idx decides; the fallback is None, which is also a real type,
	/// so None alone doesn't tell an absent card from a None entry.
	/// </summary>
	public CharacterType GetCharaType( int partyIdx, long cardIdx)
	{
		for(int i = 0; i < _memberList[partyIdx].Count; i++)
		{
			if(_memberList[partyIdx][i]._cardInfo.idx == cardIdx)
			{
				return _memberList[partyIdx][i]._type;
			}
		}
		return CharacterType.None;
	}

	/// <summary>
	/// For each deck only the first entry with this idx is examined: a Party type returns true, any
	/// other type ends that deck's scan and moves on to the next deck.
	/// </summary>
	public bool ExistInAnyPartyDeck(long cardIdx)
	{
		for( int i = 0; i < _memberList.Length; i++ )
		{
			for( int j = 0; j < _memberList[i].Count; j++ )
			{
				if( _memberList[i][j]._cardInfo.idx == cardIdx )
				{
					if( _memberList[i][j]._type == CharacterType.Party )
					{
						return true;
					}
					else
					{
						break;
					}
				}
			}
		}
		return false;
	}

	public bool ExistInAnyMainMember(long cardIdx)
	{
		for( int i = 0; i < _memberList.Length; i++ )
		{
			for( int j = 0; j < _memberList[i].Count; j++ )
			{
				if( _memberList[i][j]._cardInfo.idx == cardIdx )
				{
					if( _memberList[i][j]._type == CharacterType.Party )
					{
						return true;
					}
					else
					{
						break;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Records which deck and slot are being edited and the member in it; IsChangeRevenant and
	/// IsChangeLive act on these and return false while the target is null.
	/// </summary>
	public void SetChangeTarget( MemberData target, int changePartyNo, int changeIdx )
	{
		_changePartyNo	= changePartyNo;
		_changeIdx		= changeIdx;
		_changeTarget	= target;
	}

	public MemberData GetChangeTarget()
	{
		return _changeTarget;
	}

	public int GetChangePartyNo()
	{
		return _changePartyNo;
	}

	public int GetChangeMemberIdx()
	{
		return _changeIdx;
	}

	/// <summary>
	/// Writes the deck's slots into the deck copy: for each position 0 to 3 the slot whose _idx
	/// matches supplies the live and hero idx, -1 when empty. Also makes this deck the copy's
	/// current deck and raises both change flags.
	/// </summary>
	private void ResetPartyMember(int partyIdx)
	{
		_isPartyMemberChanged = true;
		_needRegistParty = true;

		PartyDeck.DeckStatus status = _deck.getDeckStatus(partyIdx);
		_deck.nowDeckIdx = partyIdx;

		for( int i = 0; i < 4; i++ )
		{
			foreach( MemberData mem in _partyList[partyIdx] )
			{
				if( mem._idx == i )
				{
					status.party[i].live = ( mem._charaInfo == null ) ? -1 : mem._charaInfo.idx;
					status.party[i].hero = ( mem._cardInfo == null ) ? -1 : mem._cardInfo.idx;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Switches the deck that queries read and writes the index into the player's deck data in
	/// DataManager, not into the copy in _deck.
	/// </summary>
	public void ResetMainPartyList(int partyIdx)
	{
		_mainPartyIdx = partyIdx;
		DataManager.user.player.deck.nowDeckIdx = partyIdx;


		_isPartyMemberChanged = true;
		_needRegistParty = true;

	}

	/// <summary>
	/// Position of the card in the deck's member list, or -1 when absent.
	/// </summary>
	private int GetMemberDataIdx(int partyIdx, long cardIdx)
	{
		int idx = 0;
		for( int i = 0; i < _memberList[partyIdx].Count; i++ )
		{
			if( _memberList[partyIdx][i]._cardInfo.idx == cardIdx )
			{
				return idx;
			}
			idx++;
		}
		return -1;
	}

	/// <summary>
	/// Exposes the deep copy that slot edits write to, not the deck SetUpper returned.
	/// </summary>
	public PartyDeck setDeck
	{
		get
		{
			return _deck;
		}
	}

	public int GetComposeTypeNum(ComposeType type)
	{
		int count = 0;
		foreach( MemberData data in _memberList[_mainPartyIdx] )
		{
			if( data._composeType == type )
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Marks the card in every deck, since each deck holds its own MemberData. Only a Base mark
	/// updates _compBaseIdx, and a later Base mark replaces the earlier one.
	/// </summary>
	public void ChangeTypeCompose(long cardIdx, ComposeType typeTo)
	{
		for( int j = 0; j < _maxPartySetNum; j++ )
		{
			int d = GetMemberDataIdx( j, cardIdx );
			if( d >= 0 )
			{
				_memberList[j][d]._composeType = typeTo;
			}
		}
		// 最後に設定した状態で上書きされる
		if( typeTo == ComposeType.Base )
		{
			_compBaseIdx = cardIdx;
		}
	}

	/// <summary>
	/// Deletes the members in the given state from every deck, walking each list backwards so
	/// RemoveAt doesn't shift entries not yet visited. Once a removed entry was Party-typed, the
	/// deck status is rewritten through ResetPartyMember.
	/// </summary>
	public void RemoveComposedCards( ComposeType type )
	{
		bool isPartyMember = false;
		for( int j = 0; j < _maxPartySetNum; j++ )
		{
			for( int i = _memberList[j].Count - 1; i >= 0; i-- )
			{
				if( _memberList[j][i]._composeType == type )
				{
					if( _memberList[j][i]._type == CharacterType.Party )
					{
						isPartyMember = true;
					}
					_memberList[j].RemoveAt( i );
				}
			}
			if( isPartyMember )
			{
				ResetPartyMember(j);
			}
		}
	}

	public static void InitSortType() //カードのソートタイプの初期化
	{
	}

	//-------------------------------------------------
	private System.Collections.Generic.List<changeWeapon> _changeWeaponList;

	/// <summary>
	/// One pending weapon choice: the card idx and the weapon index to make primary;
	/// makeChangeWeaponForm serialises these.
	/// </summary>
	public struct changeWeapon
	{
		public long card_idx;
		public int cur_weapon_idx;
	}
	/// <summary>
	/// Four slots per deck, indexed by deck number.
	/// </summary>
	private List<MemberData>[] _partyList;
	/// <summary>
	/// Per deck, every card followed by every character, each wrapped as a member.
	/// </summary>
	private List<MemberData>[] _memberList;

	private MemberData _changeTarget;
	private long _compBaseIdx;
	private bool _isPartyMemberChanged;
	private bool _needRegistParty;
	private int _mainPartyIdx;

	private int _changePartyNo;
	/// <summary>
	/// Slot position being edited; ChangeTargetJustified moves it after the slots have been
	/// compacted.
	/// </summary>
	private int _changeIdx;

	private int _curTotalPower;

	/// <summary>
	/// Deep copy of the deck data; slot edits and CheckPartyMember read and write this copy.
	/// </summary>
	private PartyDeck _deck;

	/// <summary>
	/// Partner character for the current sort. Comparison delegates take only two members, so
	/// SortCards stores the value here for CalcHp, CalcAtk and the total power comparers; being
	/// static, it is shared by every instance.
	/// </summary>
	private static CharaInfo _partnerChara;

	/// <summary>
	/// A member passes only if every category passes; inside a category one matching set flag is
	/// enough, and a category with no set flag passes. Members without a card never pass.
	/// </summary>
	private bool CheckFilter( int[] filterFlag, MemberData data, int targetId )
	{
		if( data == null || data._cardInfo == null )
		{
			return false;
		}
		//種別
		if( !CheckFilterCardKind( filterFlag, data, targetId ) )
		{
			return false;
		}
		//属性
		if( !CheckFilterCardJob( filterFlag, data ) )
		{
			return false;
		}
		//レアリティ
		if( !CheckFilterCardRarity( filterFlag, data ) )
		{
			return false;
		}
		//役割
		if( !CheckFilterCardRole( filterFlag, data ) )
		{
			return false;
		}
		//時代
		if( !CheckFilterCardAge( filterFlag, data ) )
		{
			return false;
		}
		//限定
		if( !CheckFilterCardAbility( filterFlag, data ) )
		{
			return false;
		}
		//武器
		if( !CheckFilterCardWeapon( filterFlag, data ) )
		{
			return false;
		}
		//潜在
		if( !CheckFilterCardCore( filterFlag, data ) )
		{
			return false;
		}
		//戦闘助勢
		if( !CheckFilterBtlAbility( filterFlag, data ) )
		{
			return false;
		}
		//戦闘助勢以外
		if( !CheckFilterBtlOther( filterFlag, data ) )
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// isFlag records that some flag of this category is set and isFilter that one of them matched;
	/// the return is isFilter || !isFlag, the pattern every category check shares. Example: with
	/// Kind_Reinforce and Kind_Limitbreak set, a CharaReinforce card passes and a Chara card fails.
	/// </summary>
	private bool CheckFilterCardKind( int[] filterFlag, MemberData data, int targetId )
	{
		bool isFilter = false;
		bool isFlag = false;
		CardType dataType = data._cardInfo.type;
		for( int i = (int)FilterType.Kind_Revenant; i < (int)FilterType.Kind_Max; i++ )
		{
			if( GlobalUtil.CheckArrayBitFlag( filterFlag, i ) )
			{
				isFlag = true;
				switch( (FilterType)i )
				{
					case FilterType.Kind_Revenant:
					{
						//被り
						if( dataType == CardType.Chara )
						{
							isFilter = true;
						}
						break;
					}
					case FilterType.Kind_Reinforce:
					{
						//強化
						if( dataType == CardType.CharaReinforce )
						{
							isFilter = true;
						}
						break;
					}
					// A targetId passed in from GetComposeCardList also lets cards with that ID
					// through this flag, whatever their type.
					case FilterType.Kind_Limitbreak:
					{
						//限界突破
						if( dataType == CardType.CharaLimitBreak || data._cardInfo.ID == targetId)
						{
							isFilter = true;
						}
						break;
					}
				}
			}
		}

		if( isFilter || !isFlag)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// JobType.All counts as every type, so such a card passes any set type flag.
	/// </summary>
	private bool CheckFilterCardJob( int[] filterFlag, MemberData data )
	{
		bool isFilter = false;
		bool isFlag = false;
		JobType dataType = data.GetCardJob();
		for( int i = (int)FilterType.Type_Attack; i < (int)FilterType.Type_Max; i++ )
		{
			if( GlobalUtil.CheckArrayBitFlag( filterFlag, i ) )
			{
				isFlag = true;
				switch( (FilterType)i )
				{
					case FilterType.Type_Attack:
					{
						if( dataType == JobType.Attacker || dataType == JobType.All )
						{
							isFilter = true;
						}
						break;
					}
					case FilterType.Type_Speed:
					{
						if( dataType == JobType.Rider || dataType == JobType.All )
						{
							isFilter = true;
						}
						break;
					}
					case FilterType.Type_Shot:
					{
						if( dataType == JobType.Shooter || dataType == JobType.All )
						{
							isFilter = true;
						}
						break;
					}
				}
			}
		}

		if( isFilter || !isFlag )
		{
			return true;
		}

		return false;
	}

	private bool CheckFilterCardRarity( int[] filterFlag, MemberData data )
	{
		bool isFilter = false;
		bool isFlag = false;
		// Example: rarity 3 becomes 2, which equals Rarity_03 minus Rarity_01. A missing rarity
		// (-1) becomes -2 and matches no flag.
		int dataRarity = data.GetCardRarity() - 1;// -1補正

		for( int i = (int)FilterType.Rarity_01; i < (int)FilterType.Rarity_Max; i++ )
		{
			if( GlobalUtil.CheckArrayBitFlag( filterFlag, i ) )
			{
				isFlag = true;
				if( dataRarity == i - (int)FilterType.Rarity_01 )
				{
					isFilter = true;
					break;
				}
			}
		}

		if( isFilter || !isFlag )
		{
			return true;
		}

		return false;
	}

	private bool CheckFilterCardRole( int[] filterFlag, MemberData data )
	{
		bool isFilter = false;
		bool isFlag = false;
		// Role offsets start at 0; the -1 that GetCardRole gives for non-Chara cards matches
		// nothing.
		int dataRole = data.GetCardRole();

		for( int i = (int)FilterType.Role_Mopup; i < (int)FilterType.Role_Max; i++ )
		{
			if( GlobalUtil.CheckArrayBitFlag( filterFlag, i ) )
			{
				isFlag = true;
				if( dataRole == i - (int)FilterType.Role_Mopup )
				{
					isFilter = true;
					break;
				}
			}
		}

		if( isFilter || !isFlag )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Each age flag is matched against one fixed area_id value; cards without a hero row report 0
	/// and so fail whenever an age flag is set.
	/// </summary>
	private bool CheckFilterCardAge( int[] filterFlag, MemberData data )
	{
		bool isFilter = false;
		bool isFlag = false;
		int dataAge = data.GetCardAge();

		for( int i = (int)FilterType.Age_Gunyuu; i < (int)FilterType.Age_Max; i++ )
		{
			if( GlobalUtil.CheckArrayBitFlag( filterFlag, i ) )
			{
				isFlag = true;
				switch((FilterType)i)
				{
					case FilterType.Age_Sengoku:
					{
						//戦国
						if(dataAge == 11)
						{
							isFilter = true;
						}
						break;
					}
					case FilterType.Age_Ibunroku:
					{
						//遺聞録
						if( dataAge == 2 )
						{
							isFilter = true;
						}
						break;
					}
					case FilterType.Age_Rome:
					{
						//ローマ史
						if( dataAge == 12 )
						{
							isFilter = true;
						}
						break;
					}
					case FilterType.Age_ThreeKingdoms:
					{
						//三国志
						if( dataAge == 13 )
						{
							isFilter = true;
						}
						break;
					}
					case FilterType.Age_Gunyuu:
					{
						//軍勇
						if( dataAge == 10 )
						{
							isFilter = true;
						}
						break;
					}
					case FilterType.Age_HundredYearsWar:
					{
						// 百年戦争
						if( dataAge == 14 )
						{
							isFilter = true;
						}
						break;
					}
					case FilterType.Age_SpringAutumn:
					{
						// 春秋戦国時代
						if( dataAge == 15 )
						{
							isFilter = true;
						}
						break;
					}
					case FilterType.Age_Bakumatsu:
					{
						// 幕末
						if( dataAge == 16 )
						{
							isFilter = true;
						}
						break;
					}
				}
			}
		}

		if( isFilter || !isFlag )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// For each set flag, looks first at the card's own abilities and then at potentials unlocked
	/// on this card, matching icon_type_id against the flag's offset plus 1.
	/// </summary>
	private bool CheckFilterCardAbility( int[] filterFlag, MemberData data )
	{
		bool isFilter = false;
		bool isFlag = false;
		abilityParameter abilityParam = null;
		int[] abilityIds = data.GetCardAbility();

		int[] levels = data._cardInfo.potentialLv;

		for( int i = (int)FilterType.Ability_Attack; i < (int)FilterType.Ability_Max; i++ )
		{
			if( GlobalUtil.CheckArrayBitFlag( filterFlag, i ) )
			{
				isFlag = true;

				//カード限定
				if( abilityIds != null )
				{
					for( int j = 0; j < abilityIds.Length; j++ )
					{
						abilityParam = DataManager.ability.GetAbility( abilityIds[j] );
						if( abilityParam != null )
						{
							if( (int)abilityParam.icon_type_id == (i + 1 - (int)FilterType.Ability_Attack))
							{
								isFilter = true;
								break;
							}
						}
					}
				}

				//潜在
				if( isFilter == false && levels != null )
				{
					for( int j = 0; j < levels.Length; j++ )
					{
						if(levels[j] > 0)
						{
							// Potential j's ability as the card resolves it; only potentials with
							// a level above 0 are considered.
							abilityParam = data._cardInfo.GetPotentialAbility(j);
							if( abilityParam != null )
							{
								if((int)abilityParam.icon_type_id == (i + 1 - (int)FilterType.Ability_Attack))
								{
									isFilter = true;
									break;
								}
							}
						}
					}
				}
			}
		}

		if(isFilter || !isFlag)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Each weapon flag maps to one fixed weapon_type code; non-Chara cards report 0, which matches
	/// none of them.
	/// </summary>
	private bool CheckFilterCardWeapon(int[] filterFlag, MemberData data)
	{
		bool isFilter = false;
		bool isFlag = false;
		int equipType = data.GetWeaponEquipType();

		for( int i = (int)FilterType.Weapon_Sword; i < (int)FilterType.Weapon_Max; i++ )
		{
			if( GlobalUtil.CheckArrayBitFlag(filterFlag, i) )
			{
				isFlag = true;
				int type = 0;
				switch( (FilterType)i )
				{
					case FilterType.Weapon_Sword:  type = 10; break;
					case FilterType.Weapon_Axe:    type = 11; break;
					case FilterType.Weapon_Lance:  type = 20; break;
					case FilterType.Weapon_Sickle: type = 21; break;
					case FilterType.Weapon_Bow:    type = 30; break;
					case FilterType.Weapon_Rifle:  type = 31; break;
				}
				if(type == equipType)
				{
					isFilter = true;
				}
			}
		}
		
		if(isFilter || !isFlag)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Passes at once when the card has no potential list, whatever flags are set. Otherwise a flag
	/// matches when a potential of that colour is still below its max_lv on this card.
	/// </summary>
	private bool CheckFilterCardCore(int[] filterFlag, MemberData data)
	{
		bool isFilter = false;
		bool isFlag = false;
		potentialData[] potentials = data.GetPotentialData();
		if(potentials == null){
			return true;
		}

		for(int i = (int)FilterType.Core_Red; i < (int)FilterType.Core_Max; i++)
		{
			if( GlobalUtil.CheckArrayBitFlag(filterFlag, i) )
			{
				isFlag = true;
				int col = 0;

				// 顔潜在は特別あつかい
				if(i == (int)FilterType.Core_Face)
				{
					// Face potentials are the ones with a color_id above 1000.
					var query = potentials.Where((potentialData name, int index) => name != null  && name.color_id > 1000 && index < potentials.Length && data._cardInfo.GetPotentialLv(index) < potentials[index].max_lv);
					if(query.Count() > 0)
					{
						isFilter = true;
					}
				}
				else
				{
					switch( (FilterType)i )
					{ 
						case FilterType.Core_Red:    col = 10; break;
						case FilterType.Core_Blue:   col = 20; break;
						case FilterType.Core_Yellow: col = 30; break;
						case FilterType.Core_White:  col = 40; break;
						case FilterType.Core_Green:  col = 50; break;
						case FilterType.Core_Purple: col = 60; break;
						case FilterType.Core_Orange: col = 70; break;
					}
					var query = potentials.Where((potentialData name, int index) => name != null && name.color_id == col && index < potentials.Length && data._cardInfo.GetPotentialLv(index) < potentials[index].max_lv);
					if(query.Count() > 0)
					{
						isFilter = true;
					}
				}
			}
		}
		
		if(isFilter || !isFlag)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Gets both masks from SetAllAbilityTagFlag and tests ability_tag_cc. Example: BtlAbi_Poison
	/// is offset 4, so it tests 1 &lt;&lt; 5 = 32.
	/// </summary>
	private bool CheckFilterBtlAbility( int[] filterFlag, MemberData data )
	{
		bool isFilter = false;
		bool isFlag = false;
		int tagFlag = 0;
		int tagCCFlag = 0;
		data.SetAllAbilityTagFlag(ref tagFlag, ref tagCCFlag);

		for( int i = (short)FilterType.BtlAbi_Falling; i < (short)FilterType.BtlAbi_Max; i++ )
		{
			if( GlobalUtil.CheckArrayBitFlag( filterFlag, i ) )
			{
				isFlag = true;
				int num = 1 << (1 + i - (short)FilterType.BtlAbi_Falling);
				if( (tagCCFlag & num) != 0 )
				{
					isFilter = true;
					break;
				}
			}
		}

		if( isFilter || !isFlag )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Tests ability_tag instead. Example: BtlOther_Jump is offset 4 from BtlOther_Heal, so it
	/// tests 1 &lt;&lt; 5 = 32.
	/// </summary>
	private bool CheckFilterBtlOther(int[] filterFlag, MemberData data)
	{
		bool isFilter = false;
		bool isFlag = false;
		int tagFlag = 0;
		int tagCCFlag = 0;
		data.SetAllAbilityTagFlag(ref tagFlag, ref tagCCFlag);

		for( int i = (int)FilterType.BtlOther_Heal; i < (int)FilterType.BtlOther_Max; i++ )
		{
			if( GlobalUtil.CheckArrayBitFlag( filterFlag, i ) )
			{
				isFlag = true;
				int num = 1 << ( 1 + i - (short)FilterType.BtlOther_Heal );
				if( (tagFlag & num) != 0 )
				{
					isFilter = true;
					break;
				}
			}
		}

		if( isFilter || !isFlag)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns the same list object when no flag is set, otherwise a new list of the members
	/// CheckFilter accepts, in their original order.
	/// </summary>
	private List<MemberData> FilterCards( ref List<MemberData> org, int[] filterFlag, int targetId = -1)
	{
		bool isFilter = System.Array.Exists( filterFlag, p => p != 0 );
		if( !isFilter ) //フィルターしない場合はそのままリストを返す
		{
			return org;
		}

		_kSortListType = eSortListType.kNormal;

		List<MemberData> ret = new List<MemberData>(org.Count);
		foreach(MemberData data in org)
		{
			if(CheckFilter(filterFlag, data, targetId))
			{
				ret.Add(data);
			}
		}

		return ret;
	}

	private void sort_voice_actor(ref List<MemberData> org, int index)
	{
	}

	private void sort_graphic_designer(ref List<MemberData> org, int index)
	{
	}

	/// <summary>
	/// Only ID_Asc is handled; any other type leaves the list as it is.
	/// </summary>
	private void SortChara(ref List<MemberData> org, SortType type, int partyIdx)
	{
		switch(type)
		{
			case SortType.ID_Asc:
				org.Sort( CompareIDAscending );
				break;
		}
	}

	/// <summary>
	/// Sets _partnerChara before sorting because the HP, ATK and total power comparers read it.
	/// Types without a case, ID_Asc included, fall back to idx ascending. List.Sort isn't stable,
	/// so each comparer's tie-breaks decide the final order.
	/// </summary>
	private void SortCards( ref List<MemberData> org, SortType type, int partyIdx, CharaInfo chara = null )
	{
		_partnerChara = chara;
		switch(type)
		{
			case SortType.Lv_Desc:			org.Sort( CompareLvDscending );			break;
			case SortType.Lv_Asc:			org.Sort( CompareLvAscending );			break;
			case SortType.HP_Desc:			org.Sort( CompareHpDescending );		break;
			case SortType.HP_Asc:			org.Sort( CompareHpAscending );			break;
			case SortType.Atk_Desc:			org.Sort( CompareAtkDescending );		break;
			case SortType.Atk_Asc:			org.Sort( CompareAtkAscending );		break;
			case SortType.Rarity_Desc:		org.Sort( CompareRarityDscending );		break;
			case SortType.Rarity_Asc:		org.Sort( CompareRarityAscending );		break;
			case SortType.Cost_Desc:		org.Sort( CompareCostDscending );		break;
			case SortType.Cost_Asc:			org.Sort( CompareCostAscending );		break;
			case SortType.GetOrder_Desc:	org.Sort( CompareIdxDescending );		break;
			case SortType.GetOrder_Asc:		org.Sort( CompareIdxAscending );		break;
			case SortType.Party_Desc:		org.Sort( ComparePartyDescending );		break;
			case SortType.Party_Asc:		org.Sort( ComparePartyAscending );		break;
			case SortType.Name_Desc:		org.Sort( CompareNameDescending );		break;
			case SortType.Name_Asc:			org.Sort( CompareNameAscending );		break;
			case SortType.Num_Desc:			org.Sort( CompareOwnedNumDescending );	break;
			case SortType.Num_Asc:			org.Sort( CompareOwnedNumAscending );	break;
			case SortType.LBNum_Desc:		org.Sort( CompareLBNumDescending );		break;
			case SortType.LBNum_Asc:		org.Sort( CompareLBNumAscending );		break;
			case SortType.TotalPower_Desc:	org.Sort( CompareTotalPowerDescending );break;
			case SortType.TotalPower_Asc:	org.Sort( CompareTotalPowerAscending );	break;
			default:						org.Sort( CompareIdxAscending );		break;
		}
	}

	/// <summary>
	/// Compares by card idx; a target without a card never counts as present.
	/// </summary>
	private bool Exists(List<MemberData> list, MemberData tgt)
	{
		if(list == null || tgt._cardInfo == null)
		{
			return false;
		}
		for( int i = 0; i < list.Count; i++ )
		{
			if( list[i]._cardInfo != null && list[i]._cardInfo.idx == tgt._cardInfo.idx )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Slot position of the card idx in the list, or -1 when absent or the list is null; the party
	/// comparers use it for slot order.
	/// </summary>
	private int FindMemberDataIdx(List<MemberData> list, long cardIdx)
	{
		if(list == null){ return -1; }

		for(int i = 0; i < list.Count; i++)
		{
			if(list[i]._cardInfo != null && list[i]._cardInfo.idx == cardIdx)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Scales HP by BattleParam.GetMatching as a percentage and truncates. Example: hp 2000 with
	/// matching 110 gives 2200. Goes through GetHeroHPATK, so a valid cached value is reused.
	/// </summary>
	private static int CalcHp(MemberData memData)
	{
		int hp  = 0;
		int atk = 0;
		memData.GetHeroHPATK(ref hp, ref atk);
		int matching = BattleParam.GetMatching(_partnerChara, memData.GetCardJob(), memData.GetCardID());
		return (int)(hp * matching / 100.0f);
	}

	/// <summary>
	/// Same scaling for ATK: atk 900 with matching 120 gives 1080.
	/// </summary>
	private static int CalcAtk(MemberData memData)
	{
		int hp  = 0;
		int atk = 0;
		memData.GetHeroHPATK(ref hp, ref atk);
		int matching = BattleParam.GetMatching(_partnerChara, memData.GetCardJob(), memData.GetCardID());
		return (int)(atk * matching / 100.0f);
	}

	/// <summary>
	/// Orders by character ID, then by idx when the IDs are equal.
	/// </summary>
	private static int CompareIDAscending( MemberData a, MemberData b )
	{
		if( a._charaInfo.ID == b._charaInfo.ID )
		{
			return (int)(a._charaInfo.idx - b._charaInfo.idx);
		}

		return a._charaInfo.ID - b._charaInfo.ID;
	}
	
	/// <summary>
	/// Higher level first; equal levels fall back to ascending card ID, the same tie-break the
	/// ascending version uses.
	/// </summary>
	private static int CompareLvDscending( MemberData a, MemberData b )
	{
		if( a._cardInfo.lv == b._cardInfo.lv )
		{
			return (a._cardInfo.ID - b._cardInfo.ID);
		}
		return -1 * (a._cardInfo.lv - b._cardInfo.lv);
	}

	private static int CompareLvAscending( MemberData a, MemberData b )
	{
		if( a._cardInfo.lv == b._cardInfo.lv )
		{
			return (a._cardInfo.ID - b._cardInfo.ID);
		}
		return (a._cardInfo.lv - b._cardInfo.lv);
	}

	/// <summary>
	/// Higher scaled HP first; ties use descending level. Each comparison calls CalcHp for both
	/// sides, so the master lookups repeat many times per sort.
	/// </summary>
	private static int CompareHpDescending( MemberData a, MemberData b )
	{
		int aHp = CalcHp(a);
		int bHp = CalcHp(b);

		if( aHp == bHp )
		{
			return CompareLvDscending( a, b );
		}
		return -1 * (aHp - bHp);
	}

	private static int CompareHpAscending( MemberData a, MemberData b )
	{
		int aHp = CalcHp(a);
		int bHp = CalcHp(b);

		if( aHp == bHp )
		{
			return CompareLvAscending( a, b );
		}
		return (aHp - bHp);
	}

	private static int CompareAtkDescending( MemberData a, MemberData b )
	{
		int aAtk = CalcAtk(a);
		int bAtk = CalcAtk(b);

		if( aAtk == bAtk )
		{
			return CompareLvDscending( a, b );
		}
		return -1 * (aAtk - bAtk);
	}

	private static int CompareAtkAscending( MemberData a, MemberData b )
	{
		int aAtk = CalcAtk(a);
		int bAtk = CalcAtk(b);

		if( aAtk == bAtk )
		{
			return CompareLvAscending( a, b );
		}
		return (aAtk - bAtk);
	}

	/// <summary>
	/// Ties use the level comparer of the same direction.
	/// </summary>
	private static int CompareRarityDscending( MemberData a, MemberData b )
	{
		int aRarity = a.GetCardRarity();
		int bRarity = b.GetCardRarity();

		if( aRarity == bRarity )
		{
			return CompareLvDscending( a, b );
		}
		return -1 * (aRarity - bRarity);
	}

	private static int CompareRarityAscending( MemberData a, MemberData b )
	{
		int aRarity = a.GetCardRarity();
		int bRarity = b.GetCardRarity();

		if( aRarity == bRarity )
		{
			return CompareLvAscending( a, b );
		}
		return (aRarity - bRarity);
	}

	/// <summary>
	/// Non-Chara cards report cost 99, so they sort as the most costly.
	/// </summary>
	private static int CompareCostDscending( MemberData a, MemberData b )
	{
		int aCost = a.GetCardCost();
		int bCost = b.GetCardCost();

		if( aCost == bCost )
		{
			return CompareLvDscending( a, b );
		}
		return -1 * (aCost - bCost);
	}

	private static int CompareCostAscending( MemberData a, MemberData b )
	{
		int aCost = a.GetCardCost();
		int bCost = b.GetCardCost();

		if( aCost == bCost )
		{
			return CompareLvAscending( a, b );
		}
		return (aCost - bCost);
	}

	/// <summary>
	/// Compares the long idx values directly rather than by subtraction, so no cast to int is
	/// involved.
	/// </summary>
	private static int CompareIdxAscending( MemberData a, MemberData b )
	{
		return a._cardInfo.idx.CompareTo( b._cardInfo.idx );
	}

	private static int CompareIdxDescending( MemberData a, MemberData b )
	{
		return b._cardInfo.idx.CompareTo( a._cardInfo.idx );
	}

	/// <summary>
	/// Orders by the first deck (lowest number) containing the card, then by slot within that deck;
	/// 100 stands for being in no party, so unplaced cards go last, ordered by idx. Example: a in
	/// deck 2 slot 1 and b in deck 0 slot 3 put b first.
	/// </summary>
	private int ComparePartyAscending( MemberData a, MemberData b )
	{
		int  aPartyNo = 100;
		int  bPartyNo = 100;
		int	 aIdx = -1;
		int	 bIdx = -1;

		for( int i = 0; i < _partyList.Length; i++ )
		{
			if( aPartyNo == 100 )
			{
				aIdx = FindMemberDataIdx(_partyList[i], a._cardInfo.idx);
				if(aIdx >= 0)
				{
					aPartyNo = i;
				}
			}
			if( bPartyNo == 100 )
			{
				bIdx = FindMemberDataIdx(_partyList[i], b._cardInfo.idx);
				if(bIdx >= 0)
				{
					bPartyNo = i;
				}
			}
		}

		if( aPartyNo == bPartyNo )
		{
			if(aPartyNo == 100)
			{
				return a._cardInfo.idx.CompareTo( b._cardInfo.idx );
			}
			return aIdx.CompareTo( bIdx );
		}

		return aPartyNo.CompareTo( bPartyNo );
	}

	/// <summary>
	/// Scans decks from the last, so each card gets the highest deck that contains it, and -1
	/// stands for being in no party. Higher deck first, later slot first; unplaced cards still go
	/// last, by descending idx.
	/// </summary>
	private int ComparePartyDescending( MemberData a, MemberData b )
	{
		int aPartyNo = -1;
		int bPartyNo = -1;
		int aIdx = -1;
		int bIdx = -1;

		for( int i = _partyList.Length - 1; i >= 0; i-- )
		{
			if( aPartyNo == -1 )
			{
				aIdx = FindMemberDataIdx(_partyList[i], a._cardInfo.idx);
				if(aIdx >= 0)
				{
					aPartyNo = i;
				}
			}
			if( bPartyNo == -1 )
			{
				bIdx = FindMemberDataIdx(_partyList[i], b._cardInfo.idx);
				if(bIdx >= 0)
				{
					bPartyNo = i;
				}
			}
		}

		if( aPartyNo == bPartyNo )
		{
			if(aPartyNo == -1)
			{
				return b._cardInfo.idx.CompareTo( a._cardInfo.idx );
			}
			return bIdx.CompareTo( aIdx );
		}

		return bPartyNo.CompareTo( aPartyNo );
	}

	/// <summary>
	/// Copies are counted by ID in the active deck's member list; equal counts fall back to name
	/// order.
	/// </summary>
	private int CompareOwnedNumAscending( MemberData a, MemberData b )
	{
		int aOwnedNum = GetSameCardNum( a._cardInfo.ID, _mainPartyIdx );
		int bOwnedNum = GetSameCardNum( b._cardInfo.ID, _mainPartyIdx );

		if( aOwnedNum == bOwnedNum )
		{
			return CompareNameAscending( a, b );
		}

		return aOwnedNum.CompareTo( bOwnedNum );
	}

	private int CompareOwnedNumDescending( MemberData a, MemberData b )
	{
		int aOwnedNum = GetSameCardNum( a._cardInfo.ID, _mainPartyIdx );
		int bOwnedNum = GetSameCardNum( b._cardInfo.ID, _mainPartyIdx );

		if( aOwnedNum == bOwnedNum )
		{
			return CompareNameDescending( a, b );
		}

		return bOwnedNum.CompareTo( aOwnedNum );
	}

	/// <summary>
	/// Uses the card's own limit_break count; ties fall back to name order in the same direction.
	/// </summary>
	private int CompareLBNumAscending( MemberData a, MemberData b )
	{
		int aLBNum = a._cardInfo.limit_break;
		int bLBNum = b._cardInfo.limit_break;

		if( aLBNum == bLBNum )
		{
			return CompareNameAscending( a, b );
		}

		return aLBNum.CompareTo( bLBNum );
	}

	private int CompareLBNumDescending( MemberData a, MemberData b )
	{
		int aLBNum = a._cardInfo.limit_break;
		int bLBNum = b._cardInfo.limit_break;

		if( aLBNum == bLBNum )
		{
			return CompareNameDescending( a, b );
		}

		return bLBNum.CompareTo( aLBNum );
	}

	/// <summary>
	/// Only Chara cards get a total power, computed with _partnerChara and factor 1.0; other cards
	/// count as 0.
	/// </summary>
	private int CompareTotalPowerAscending( MemberData a, MemberData b )
	{
		int aTotalNum = 0;
		if( a._cardInfo.type == CardType.Chara )
		{
			aTotalNum = BattleParam.GetTotalPower( a._cardInfo, _partnerChara, a.GetCardJob(), 1.0f );
		}
		int bTotalNum = 0;
		if( b._cardInfo.type == CardType.Chara )
		{
			bTotalNum = BattleParam.GetTotalPower( b._cardInfo, _partnerChara, b.GetCardJob(), 1.0f );
		}

		if( aTotalNum == bTotalNum )
		{
			return CompareNameAscending( a, b );
		}

		return aTotalNum.CompareTo( bTotalNum );
	}

	/// <summary>
	/// Larger power first, but ties use ascending name, unlike the other descending comparers.
	/// </summary>
	private int CompareTotalPowerDescending( MemberData a, MemberData b )
	{
		int aTotalNum = 0;
		if( a._cardInfo.type == CardType.Chara )
		{
			aTotalNum = BattleParam.GetTotalPower( a._cardInfo, _partnerChara, a.GetCardJob(), 1.0f );
		}
		int bTotalNum = 0;
		if( b._cardInfo.type == CardType.Chara )
		{
			bTotalNum = BattleParam.GetTotalPower( b._cardInfo, _partnerChara, b.GetCardJob(), 1.0f );
		}

		if( aTotalNum == bTotalNum )
		{
			return CompareNameAscending( a, b );
		}

		return bTotalNum.CompareTo( aTotalNum );
	}

	/// <summary>
	/// Prefers the kana reading and falls back to the display name when it is empty; equal or
	/// missing names fall back to idx ascending so ties still get a fixed order.
	/// </summary>
	private static int CompareNameAscending( MemberData a, MemberData b )
	{
		string aName = a._cardNameKana;
		string bName = b._cardNameKana;
		if(aName == null || aName.Length == 0)
		{
			aName = a._cardName;
		}
		if(bName == null || bName.Length == 0)
		{
			bName = b._cardName;
		}

		if( aName == bName || aName == null || bName == null)
		{
			return CompareIdxAscending( a, b );
		}

		return aName.CompareTo( bName );
	}

	private static int CompareNameDescending( MemberData a, MemberData b )
	{
		string aName = a._cardNameKana;
		string bName = b._cardNameKana;
		if(aName == null || aName.Length == 0)
		{
			aName = a._cardName;
		}
		if(bName == null || bName.Length == 0)
		{
			bName = b._cardName;
		}

		if( aName == bName || aName == null || bName == null)
		{
			return CompareIdxDescending( a, b );
		}

		return bName.CompareTo( aName );
	}

	/// <summary>
	/// Negates the price comparison, so a higher sellPrice sorts first; equal prices use
	/// CompareNameDescending.
	/// </summary>
	private static int CompareSellValueAscending( MemberData a, MemberData b )
	{
		int ret = -1 * a._cardInfo.sellPrice.CompareTo( b._cardInfo.sellPrice );
		if( ret == 0 )
		{
			ret = CompareNameDescending( a, b );
		}

		return ret;
	}

	/// <summary>
	/// Lower sellPrice first; equal prices also use CompareNameDescending.
	/// </summary>
	private static int CompareSellValueDescending( MemberData a, MemberData b )
	{
		int ret = a._cardInfo.sellPrice.CompareTo( b._cardInfo.sellPrice );
		if( ret == 0 )
		{
			ret = CompareNameDescending( a, b );
		}

		return ret;
	}


	/// <summary>
	/// Counts every entry in the deck's member list whose card shares this ID, that is, the copies
	/// of the same card.
	/// </summary>
	private int GetSameCardNum(int id, int partyIdx)
	{
		var ret = _memberList[partyIdx].FindAll
					(
						(data) => data._cardInfo != null && data._cardInfo.ID == id
					);
		return ret == null ? 0 : ret.Count;
	}

	/// <summary>
	/// Character ID 1 takes the player's own hero name from user data; others read the live master
	/// table, and a null input or missing row gives an empty string.
	/// </summary>
	private static void GetRelaterName(CharaInfo charaInfo, ref string name)
	{
		if( charaInfo == null )
		{
			name = String.Empty;
			return;
		}
		if( charaInfo.ID == 1 )
		{
			name = DataManager.user.player.heroName;
		}
		else
		{
			liveCharaParameter charaParam = DataManager.live.get(charaInfo.ID);
			name = (charaParam != null) ? charaParam.name : String.Empty;
		}
	}

	/// <summary>
	/// Clears both outputs first, so a null card or an unlisted type never leaves an old name
	/// behind; each card type reads its own master table.
	/// </summary>
	private static void GetRevenantName(CardInfo cardInfo, ref string name, ref string name_kana)
	{
		name    = String.Empty;
		name_kana = String.Empty;

		if( cardInfo == null )
		{
			return;
		}

		switch( cardInfo.type )
		{
			case CardType.Chara:
			{
				heroCharaParameter charaParam = DataManager.hero.get( cardInfo.ID );
				if( charaParam != null )
				{
					name	= charaParam.name;
					name_kana = charaParam.name_kana;
				}
				break;
			}
			case CardType.CharaReinforce:
			{
				heroCharaReinParam charaReinParam = DataManager.hero.getReinforce( cardInfo.ID );
				if( charaReinParam != null )
				{
					name	= charaReinParam.name;
					name_kana = charaReinParam.name_kana;
				}
				break;
			}
			case CardType.CharaLimitBreak:
			{
				heroCharaLBParam charaLBParam = DataManager.hero.getLimitBreak( cardInfo.ID );
				if( charaLBParam != null )
				{
					name	= charaLBParam.name;
					name_kana = charaLBParam.name_kana;
				}
				break;
			}
			default:
				break;
		}
	}

	/// <summary>
	/// After MemberJustified may have moved slots, points _changeIdx at the slot that now holds
	/// liveIdx, or -1 if none does.
	/// </summary>
	private void ChangeTargetJustified(long liveIdx)
	{
		if(_changeTarget == null){ return; }

		int partyListIdx = GetListIndexFromLiveIdx(_changePartyNo, liveIdx, CharacterType.Party);
		_changeIdx = partyListIdx;
	}

	/// <summary>
	/// Replaces deck deckNo's four slots with the auto-edit result: every slot is emptied first,
	/// then entry i fills slot i. Lookups search deck _changePartyNo's member list for None-typed
	/// entries, so SP cards are never found, and the index found is applied to deck deckNo's list,
	/// which the constructor built in the same order. An idx that isn't found leaves that half of
	/// the slot empty.
	/// </summary>
	public void SetAutoEditParty(int deckNo, List<AutoEditParty> partyList)
	{
		for( int i = 0; i < 4; i++)
		{
			_partyList[deckNo][i].SetCharaInfo(null);
			_partyList[deckNo][i].SetCardInfo(null);
			if(partyList.Count > i)
			{
				int ret = GetListIndexFromLiveIdx(_changePartyNo, partyList[i].liveIdx, CharacterType.None);
				if( ret >= 0 )
				{
					_partyList[deckNo][i].SetCharaInfo(_memberList[deckNo][ret]._charaInfo);
				}
				
				ret = GetListIndexFromCardIdx(_changePartyNo, partyList[i].heroIdx, CharacterType.None);
				if( ret >= 0 )
				{
					_partyList[deckNo][i].SetCardInfo(_memberList[deckNo][ret]._cardInfo);
				}
			}
		}
		// Writes the result into the deck copy and raises the change flags.
		ResetPartyMember(deckNo);
	}

	/// <summary>
	/// Puts card cardIdx into the target slot. Target slot without a card: a card already in
	/// another slot moves over, otherwise it comes from the member list. Target slot with a card:
	/// picking that same card empties the whole slot, a card from another slot swaps with it, and
	/// any other card replaces it. Every change compacts the slots and writes the deck copy; false
	/// means the idx wasn't found and nothing changed.
	/// </summary>
	public bool IsChangeRevenant(long cardIdx)
	{
		if(_changeTarget == null){ return false; }
		
		CardInfo cardInfo = _changeTarget._cardInfo;
		
		// Slot of the card within the party, and its entry among the None-typed members of the
		// same deck.
		int partyListIdx = GetListIndexFromCardIdx(_changePartyNo, cardIdx, CharacterType.Party);
		int retListIdx = GetListIndexFromCardIdx(_changePartyNo, cardIdx, CharacterType.None);
		
		if( cardInfo == null )
		{
			if( partyListIdx >= 0)
			{
				_partyList[_changePartyNo][_changeIdx].SetCardInfo(_memberList[_changePartyNo][retListIdx]._cardInfo);
				_partyList[_changePartyNo][partyListIdx].SetCardInfo(null);
				MemberJustified(_changePartyNo);
				ResetPartyMember(_changePartyNo);
				return true;
			}
			else if(retListIdx >= 0)
			{
				_partyList[_changePartyNo][_changeIdx].SetCardInfo(_memberList[_changePartyNo][retListIdx]._cardInfo);
				MemberJustified(_changePartyNo);
				ResetPartyMember(_changePartyNo);
				return true;
			}
		}
		else
		{
			if(cardInfo.idx == cardIdx)
			{
				_partyList[_changePartyNo][_changeIdx].SetCardInfo(null);
				_partyList[_changePartyNo][_changeIdx].SetCharaInfo(null);
				MemberJustified(_changePartyNo);
				ResetPartyMember(_changePartyNo);
				return true;
			}
			else if(partyListIdx >= 0)
			{
				CardInfo tmpCardInfo = _partyList[_changePartyNo][_changeIdx]._cardInfo;
				_partyList[_changePartyNo][_changeIdx].SetCardInfo(_memberList[_changePartyNo][retListIdx]._cardInfo);
				_partyList[_changePartyNo][partyListIdx].SetCardInfo(tmpCardInfo);
				MemberJustified(_changePartyNo);
				ResetPartyMember(_changePartyNo);
				return true;
			}
			else if(retListIdx >= 0)
			{
				_partyList[_changePartyNo][_changeIdx].SetCardInfo(_memberList[_changePartyNo][retListIdx]._cardInfo);
				MemberJustified(_changePartyNo);
				ResetPartyMember(_changePartyNo);
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Same flow for characters. Moving a character into an empty target slot also clears the
	/// source slot's card, while a swap exchanges the characters only. When a new character fills
	/// an empty target slot, ChangeTargetJustified keeps _changeIdx on it after compaction.
	/// </summary>
	public bool IsChangeLive(long liveIdx)
	{
		if(_changeTarget == null){ return false; }

		CharaInfo charaInfo = _changeTarget._charaInfo;
	
		int partyListIdx = GetListIndexFromLiveIdx(_changePartyNo, liveIdx, CharacterType.Party);
		int retListIdx   = GetListIndexFromLiveIdx(_changePartyNo, liveIdx, CharacterType.None);
	
		if( charaInfo == null )
		{
			if( partyListIdx >= 0)
			{
				_partyList[_changePartyNo][_changeIdx].SetCharaInfo(_memberList[_changePartyNo][retListIdx]._charaInfo);
				_partyList[_changePartyNo][partyListIdx].SetCharaInfo(null);
				_partyList[_changePartyNo][partyListIdx].SetCardInfo(null);
				MemberJustified(_changePartyNo);
				ResetPartyMember(_changePartyNo);
				return true;
			}
			else if(retListIdx >= 0)
			{
				_partyList[_changePartyNo][_changeIdx].SetCharaInfo(_memberList[_changePartyNo][retListIdx]._charaInfo);
				MemberJustified(_changePartyNo);
				ChangeTargetJustified(liveIdx);
				ResetPartyMember(_changePartyNo);
				return true;
			}
		}
		else
		{
			if(charaInfo.idx == liveIdx)
			{
				_partyList[_changePartyNo][_changeIdx].SetCharaInfo(null);
				_partyList[_changePartyNo][_changeIdx].SetCardInfo(null);
				MemberJustified(_changePartyNo);
				ResetPartyMember(_changePartyNo);
				return true;
			}
			else if(partyListIdx >= 0)
			{
				CharaInfo tmpCharaInfo = _partyList[_changePartyNo][_changeIdx]._charaInfo;
				_partyList[_changePartyNo][_changeIdx].SetCharaInfo(_memberList[_changePartyNo][retListIdx]._charaInfo);
				_partyList[_changePartyNo][partyListIdx].SetCharaInfo(tmpCharaInfo);
				MemberJustified(_changePartyNo);
				ResetPartyMember(_changePartyNo);
				return true;
			}
			else if(retListIdx >= 0)
			{
				_partyList[_changePartyNo][_changeIdx].SetCharaInfo(_memberList[_changePartyNo][retListIdx]._charaInfo);
				MemberJustified(_changePartyNo);
				ResetPartyMember(_changePartyNo);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Party searches the deck's four slots and returns a slot position; any other type searches
	/// the member list for entries of exactly that type and returns a list position, so None skips
	/// SP entries.
	/// </summary>
	public int GetListIndexFromLiveIdx(int partyIdx, long liveIdx, CharacterType type)
	{
		int changeIdx = -1;
		if( type == CharacterType.Party )
		{
			for(int i = 0; i < _partyList[partyIdx].Count; i++)
			{
				if( _partyList[partyIdx][i]._type != type){ continue; }
				CharaInfo _charaInfo = _partyList[partyIdx][i]._charaInfo;
				if(_charaInfo != null && _charaInfo.idx == liveIdx)
				{
					changeIdx = i;
					break;
				}
			}
		}
		else
		{
			for(int i = 0; i < _memberList[partyIdx].Count; i++)
			{
				if( _memberList[partyIdx][i]._type != type){ continue; }
				CharaInfo _charaInfo = _memberList[partyIdx][i]._charaInfo;
				if(_charaInfo != null && _charaInfo.idx == liveIdx)
				{
					changeIdx = i;
					break;
				}
			}
		}
		return changeIdx;
	}

	/// <summary>
	/// Card counterpart of GetListIndexFromLiveIdx, matching on _cardInfo.idx.
	/// </summary>
	public int GetListIndexFromCardIdx( int partyIdx, long idx, CharacterType type)
	{
		int ret = -1;
		if( type == CharacterType.Party )
		{
			for(int i = 0; i < _partyList[partyIdx].Count; i++)
			{
				if( _partyList[partyIdx][i]._type != type){ continue; }
				CardInfo _cardInfo = _partyList[partyIdx][i]._cardInfo;
				if(_cardInfo != null && _cardInfo.idx == idx)
				{
					ret = i;
					break;
				}
			}
		}
		else
		{
			for(int i = 0; i < _memberList[partyIdx].Count; i++)
			{
				if( _memberList[partyIdx][i]._type != type){ continue; }
				CardInfo _cardInfo = _memberList[partyIdx][i]._cardInfo;
				if(_cardInfo != null && _cardInfo.idx == idx)
				{
					ret = i;
					break;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Name of the character sharing a slot with the card; empty for a negative deck number or when
	/// the card isn't in that deck.
	/// </summary>
	public string GetEquipCharaName(int deckNo, long idx)
	{
		string tmpName = String.Empty;
		if(deckNo < 0){ return tmpName; }
	
		MemberData member = _partyList[deckNo].Find( (data) => data._cardInfo != null && data._cardInfo.idx == idx );
		if(member != null)
		{
			return member._charaName;
		}

		return tmpName;
	}

	/// <summary>
	/// Compacts the four slots toward the front: each empty slot among the first three takes the
	/// next non-empty slot after it, and that slot is emptied. Example: [A, -, -, D] becomes [A, D,
	/// -, -]. Only the info references move, so each MemberData keeps its _idx.
	/// </summary>
	public void MemberJustified(int partyIdx)
	{
		for(int i = 0; i < 3; i++)
		{
			if(_partyList[partyIdx][i]._cardInfo == null && _partyList[partyIdx][i]._charaInfo == null)
			{
				for( int j = i; j < 4; j++ )
				{
					if( _partyList[partyIdx][j]._cardInfo != null || _partyList[partyIdx][j]._charaInfo != null )
					{
						_partyList[partyIdx][i].SetCharaInfo(_partyList[partyIdx][j]._charaInfo);
						_partyList[partyIdx][i].SetCardInfo(_partyList[partyIdx][j]._cardInfo);
						_partyList[partyIdx][j].SetCharaInfo(null);
						_partyList[partyIdx][j].SetCardInfo(null);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// A leader exists when slot 0 holds both a card and a character.
	/// </summary>
	public bool IsLeaderExist(int partyIdx)
	{
		bool ret = false;
		List<MemberData> memberList = GetPartyMember(partyIdx);
		if(memberList[0]._cardInfo != null && memberList[0]._charaInfo != null)
		{
			ret = true;
		}

		return ret;
	}

	/// <summary>
	/// Makes curPartyIdx the copy's current deck, then checks all nine decks in three passes and
	/// returns the first error. Costs are summed with GetCardCost and fail as soon as a running
	/// total passes costMax: with costMax 50 and costs 20, 18 and 15, the third slot reaches 53 and
	/// gives CostOver. Then come duplicate card IDs inside a deck, the current deck's empty leader
	/// slot, and any slot filled on one side only.
	/// </summary>
	public SetupErrorType CheckPartyMember(int curPartyIdx)
	{
		SetupErrorType ret = SetupErrorType.None;
		_deck.nowDeckIdx = curPartyIdx;

		int costMax = DataManager.user.player.costMax;

		// cost over
		for(int i = 0; i < _maxPartySetNum; i++)
		{
			List<MemberData> memberList = GetPartyMember(i);
			int totalCost = 0;
			if(memberList != null)
			{
				for(int j = 0; j < memberList.Count; j++)
				{
					totalCost += memberList[j].GetCardCost();
					if(totalCost > costMax)
					{
						return SetupErrorType.CostOver;
					}
				}
			}
		}

		// 被り
		for(int i = 0; i < _maxPartySetNum; i++)
		{
			List<MemberData> memberList = GetPartyMember(i);
			if( memberList != null )
			{
				for( int j = 0; j < memberList.Count; j++ )
				{
					if(memberList[j]._cardInfo != null)
					{
						int id = memberList[j]._cardInfo.ID;
						long idx = memberList[j]._cardInfo.idx;

						// 自分自身以外で同一のIDがあったら
						MemberData sameData = memberList.Find
						(
							(data) => data._cardInfo != null && data._cardInfo.ID == id && data._cardInfo.idx != idx
						);
						if(sameData != null)
						{
							return SetupErrorType.SameCard;
						}
					}
				}
			}
		}

		// 転生者入れてない、転生者入れてるのに息子入れてない
		for(int i = 0; i < _maxPartySetNum; i++)
		{
			// Reads the deck status from _deck, so the slots must already have been written back
			// by ResetPartyMember.
			PartyDeck.DeckStatus status = _deck.getDeckStatus( i );
			// リーダーは必ず入れる
			if( i == curPartyIdx && status.party[0].hero == -1 && status.party[0].live == -1 )
			{
				return SetupErrorType.Leader;
			}
			
			for(int j = 0; j < 4; j++)
			{
				if(status.party[j].live != -1 && status.party[j].hero == -1)
				{
					return SetupErrorType.Revenant;
				}
				if(status.party[j].live == -1 && status.party[j].hero != -1)
				{
					return SetupErrorType.Relater;
				}
			}
		}
		
		// 全てクリア
		return ret;
	}

	/// <summary>
	/// Static total for a saved deck: loads cards and characters by idx through a fresh SetUpper
	/// and adds BattleParam.GetTotalPower for each slot whose live and hero idx are both positive
	/// and whose card has a hero row.
	/// </summary>
	public static int CalcTotalPower( PartyDeck.DeckStatus status )
	{
		SetUpper upper = SetUpper.Create();
		int totalPower = 0;
		if( status != null && status.party != null )
		{
			foreach( PartyDeck.DeckInfo deckInfo in status.party )
			{
				if( deckInfo.live > 0 && deckInfo.hero > 0 )
				{
					//オリカ
					CharaInfo charaInfo = upper.GetCharaInfoByIndex( deckInfo.live );
					//仲間
					CardInfo  cardInfo  = upper.GetCardInfoByIndex ( deckInfo.hero );
					if( charaInfo != null && cardInfo != null )
					{
						heroCharaParameter param = DataManager.hero.get( cardInfo.ID );
						if( param != null )
						{
							totalPower += BattleParam.GetTotalPower( cardInfo, charaInfo, param.job_type, 1.0f );
						}
					}
				}
			}
		}
		return totalPower;
	}

	// 武器チェンジ
	public void AddWeaponChangeList(long cardIdx, int weaponIdx)
	{
		// Keeps at most one entry per card: an earlier entry for the same idx is removed and the
		// new one appended at the end.
		if(_changeWeaponList == null)
		{
			_changeWeaponList = new List<changeWeapon>();
		}
		for(int i = 0; i < _changeWeaponList.Count; i++)
		{
			if(_changeWeaponList[i].card_idx == cardIdx)
			{
				//除外
				_changeWeaponList.RemoveAt(i);
				break;
			}
		}

		changeWeapon cw;
		cw.card_idx = cardIdx;
		cw.cur_weapon_idx = weaponIdx;
		_changeWeaponList.Add(cw);
	}

	/// <summary>
	/// Serialises pending weapon changes as a JSON array; cards 12 and 40 with weapons 3 and 0 give
	/// [{"idx":12,"primary_widx":3},{"idx":40,"primary_widx":0}]. Returns an empty string when the
	/// list is null or empty.
	/// </summary>
	public string makeChangeWeaponForm()
	{
		if(_changeWeaponList == null || _changeWeaponList.Count == 0)
		{
			return string.Empty;
		}
		
		StringBuilder sb = new StringBuilder();
		sb.Append("[");

		for(int i = 0; i < _changeWeaponList.Count; i++)
		{
			sb.Append("{");
			sb.Append("\"idx\":" + _changeWeaponList[i].card_idx);
			sb.Append(",");
			sb.Append("\"primary_widx\":" + _changeWeaponList[i].cur_weapon_idx);
			sb.Append("},");
		}
		// Drops the comma after the last object; the early return above ensures at least one
		// object was written.
		sb.Remove(sb.Length - 1, 1);
		
		sb.Append("]");

		return sb.ToString();
	}
	
	/// <summary>
	/// One auto-edit slot result; SetAutoEditParty reads liveIdx and heroIdx to fill the matching
	/// slot.
	/// </summary>
	public class AutoEditParty
	{
		public bool		valid;
		public long		liveIdx;
		public long		heroIdx;
		public int		heroID;
		public int		cost;
		public int		value;
	}
}
