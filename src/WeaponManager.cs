/*
 * Keeps the player's owned weapons and known recipes as display lists, built from player data and
 * weapon master data, and hands sorted, filtered copies of them to list screens.
 * CreateUserWeaponList and CreateUserRecipeList must run before the getters; until then the
 * getters return null or zero. Sort order and filter bits for each screen are static, indexed by
 * ListType and saved to PlayerPrefs. Sell and base marks are stored on each WeaponMember and drive
 * the selling queries and bulk removal. A separate result record gathers the materials, source
 * weapon and new weapon of a make or recycle step for the result screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/*
 * 武器に関するパラメータをDataManager等から抽出して管理.
 * 
 */
public class WeaponManager : SingletonMonoBehaviour<WeaponManager>
{
	/*********************************************************
	* Nextで開かれる画面に渡すパラメータクラス 
	*********************************************************/
	public class RequestParam
	{
		/// <summary>
		/// Each field starts at -1, but the only constructor overwrites all three, so -1 only
		/// survives if a caller passes it in.
		/// </summary>
		private long _cidx = -1;	//キャラのInfo.idx
		private long _widx = -1;	//装備の武器Info.idx
		private int _sidx = -1;		//武器スロットのindex

		/// <summary>
		/// Stores the three indices exactly as given, with no validation; they can only be read
		/// back afterwards.
		/// </summary>
		public RequestParam(long cIdx, long wIdx, int slotIdx)
		{
			_cidx = cIdx;
			_widx = wIdx;
			_sidx = slotIdx;
		}

		public long Cidx
		{
			get { return _cidx; }
		}
		public long Widx
		{
			get { return _widx; }
		}
		public int Sidx
		{
			get { return _sidx; }
		}
	}
	//共通して引数で扱う場合はリクエストパラメータ情報を使ってください
	public static RequestParam reqParam = null;



	//リスト画面の種類 メニューから使われるのでToolのWeaponCtrlにも記述必要
	public enum ListType
	{
		Weapon_List = 0,	//武器一覧画面
		Weapon_Equip,		//装備選択画面
		Selling,			//売却選択画面
		Recipe_List,		//レシピ一覧画面
		Option,				//並べ方などの変更の
		Material_List,		//作成画面作成子武器

		Max,
	}

	/********************************
	* 武器の合成に関する状態
	********************************/
	public enum ComposeType
	{
		None = 0,	//通常
		Base,		//強化元
		Sell,		//売却
		Max,
	}



	/****************************************************
	* 表示用レシピクラス
	***************************************************/
	public class RecipeMember
	{
		public int _id;
		public int _wid;
		public int _hp;
		public int _atk;
		public string _name;
		public string _name_kana;
		public WeaponType _type;
		public WeaponRank _rarity;

		/// <summary>
		/// Resolves the recipe to its product weapon and copies that weapon's stats once, so recipe
		/// sorting reads plain fields instead of looking up master data on every comparison.
		/// </summary>
		public RecipeMember(int id)
		{
			_id = id;
			weaponRecipeParameter param = DataManager.weapon.getRecipe(id);
			// If the recipe or its weapon is missing, the numeric fields stay 0 and the strings
			// stay null. Such entries sort as rarity 0, and a null kana name orders before any
			// real name in string.Compare.
			if (param != null)
			{
				_wid = param.wid;
				weaponParameter weapon = DataManager.weapon.get(_wid);
				if (weapon != null)
				{
					_hp = weapon.hp;
					_atk = weapon.ap;
					_name = weapon.name;
					_name_kana = weapon.name_kana;
					_type = weapon.type;
					_rarity = weapon.rarity;
				}
			}
		}
	}

	/****************************************************
	* 表示用武器クラス
	***************************************************/
	public class WeaponMember
	{
		public WeaponInfo _weaponInfo;
		public int _id;
		public ComposeType _composeType;
		public WeaponType _type;
		public string _name;

		/// <summary>
		/// Keeps the owned WeaponInfo because the getters below and the idx-based comparers read it
		/// later.
		/// </summary>
		public WeaponMember(WeaponInfo info)
		{
			_weaponInfo = info;
			weaponParameter param = DataManager.weapon.get(info.ID);
			Set(param);
		}

		/// <summary>
		/// Sets only the copied fields and leaves _weaponInfo null, so the getters and idx
		/// comparers, which read _weaponInfo, cannot be used on a member built this way.
		/// </summary>
		public WeaponMember(weaponParameter weapon)
		{
			Set(weapon);
		}

		/// <summary>
		/// On a null parameter nothing is assigned, leaving _id at 0, _name null and _composeType
		/// at its default of None.
		/// </summary>
		public void Set(weaponParameter weapon)
		{
			if (weapon != null)
			{
				_id = weapon.id;
				// Any sell or base mark is cleared here, so a rebuilt member always starts
				// unmarked.
				_composeType = ComposeType.None;
				_type = weapon.type;
				_name = weapon.name ?? string.Empty;
			}
		}

		/// <summary>
		/// Looks up master data on every call instead of caching, so sorts repeat this lookup for
		/// each comparison. An unknown ID gives rarity 0.
		/// </summary>
		public int GetRarity()
		{
			weaponParameter weapon = DataManager.weapon.get(_weaponInfo.ID);
			if (weapon != null)
			{
				return (int)weapon.rarity;
			}
			return 0;
		}

		public int GetHp()
		{
			weaponParameter weapon = DataManager.weapon.get(_weaponInfo.ID);
			if (weapon != null)
			{
				return weapon.hp;
			}
			return 0;
		}
		public int GetAtk()
		{
			weaponParameter weapon = DataManager.weapon.get(_weaponInfo.ID);
			if (weapon != null)
			{
				return weapon.ap;
			}
			return 0;
		}
		/// <summary>
		/// Returns the master data's location field; 0 when the weapon ID is not in master data.
		/// </summary>
		public int GetAge()
		{
			weaponParameter weapon = DataManager.weapon.get(_weaponInfo.ID);
			if (weapon != null)
			{
				return weapon.location;
			}
			return 0;
		}

		public string GetNameKana()
		{
			weaponParameter weapon = DataManager.weapon.get(_weaponInfo.ID);
			if (weapon != null)
			{
				return weapon.name_kana;
			}
			return string.Empty;
		}

		public string GetName()
		{
			weaponParameter weapon = DataManager.weapon.get(_weaponInfo.ID);
			if (weapon != null)
			{
				return weapon.name;
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// 武器作成結果に使われている武器の情報を保持するクラス
	/// </summary>
	public class WeaponMakeInfo
	{
		//武器のインデックス
		public long _idx;
		//武器ID(マスターデータのもの)
		public int _wid;
		//武器が持つアビリティID
		public int[] _abilityId;

		/// <summary>
		/// Reads the weapon from the player's current inventory, so it must be called while that
		/// weapon index is still owned.
		/// </summary>
		public WeaponMakeInfo(long idx)
		{
			WeaponInfo info = DataManager.user.player.GetWeapon(idx);

			_idx = idx;
			if (info != null)
			{
				_wid = info.ID;
				_abilityId = info.abilities;
			}
			else
			{
				_wid = 0;
				_abilityId = null;
			}
		}
	}

	/// <summary>
	/// 武器作成結果画面に必要な情報を保持するクラス
	/// </summary>
	public class WeaponResultInfo
	{
		//今回素材として使われた武器達
		public NeedMaterial[] _material;
		//今手に入った武器
		public WeaponMakeInfo _now;
		//今回の素材となった武器(再生成の場合)
		public WeaponMakeInfo _prev;
	}

	//ListType毎の並び順
	private static WeaponUtil.SortType[] _weaponSortType =
	{
		WeaponUtil.SortType.GetOrder_Desc,	//武器一覧表示時の並び順タイプ
		WeaponUtil.SortType.GetOrder_Desc,	//装備選択時の並び順タイプ
		WeaponUtil.SortType.GetOrder_Desc,	//売却選択時の並び順タイプ
		WeaponUtil.SortType.Rarity_Desc,	//合成可能武器一覧時の並び順タイプ
		WeaponUtil.SortType.Name_Asc,		//オプション画面で保持される並び順(画面が違うので状態を戻したいため)
		WeaponUtil.SortType.GetOrder_Asc,	//武器の素材一覧表示時の並び順(素材武器の選択状態がある画面に切り替わったときに並びが変わらいように)
	};
	//ListType毎の武器のフィルター
	//武器の種類やレア度のフラグをビットで持たせている
	public static int[] _weaponFilterFlag = new int[(int)ListType.Max];

	/// <summary>
	/// ListType毎の並び順指定方法取得
	/// </summary>
	/// <param name="list_type"></param>
	/// <returns></returns>
	public static int GetWeaponSortIndex(ListType list_type)
	{
		// The key carries the ListType as a number; for example, Recipe_List (3) reads
		// "WeaponSort_3".
		string key = "WeaponSort_" + (int)list_type;
		if (PlayerPrefs.HasKey(key))
		{
			// A saved value replaces the built-in default in the static array, so later reads of
			// the array see the saved order.
			_weaponSortType[(int)list_type] = (WeaponUtil.SortType)PlayerPrefs.GetInt(key);
		}
		// Without a saved key, the default from the table above is returned; for Weapon_List that
		// is GetOrder_Desc.
		int rtn = (int)(_weaponSortType[(int)list_type]);
		return rtn;
	}

	/// <summary>
	/// ListType毎の並び順指定方法設定
	/// </summary>
	/// <param name="list_type"></param>
	/// <param name="index"></param>
	public static void SetWeaponSortIndex(ListType list_type, int index)
	{
		// Writes to PlayerPrefs and to the in-memory array together, so the next
		// GetWeaponSortIndex returns the same value either way.
		PlayerPrefs.SetInt("WeaponSort_" + (int)list_type, index);
		_weaponSortType[(int)list_type] = (WeaponUtil.SortType)index;
	}

	/// <summary>
	/// ListType毎のフィルター状態取得
	/// </summary>
	/// <param name="list_type"></param>
	/// <returns></returns>
	public static int GetWeaponFilterFlag(ListType list_type)
	{
		// The bits pack weapon type and rarity flags, which are checked by WeaponUtil.
		string key = "WeaponFilter_" + (int)list_type;
		if (PlayerPrefs.HasKey(key))
		{
			_weaponFilterFlag[(int)list_type] = PlayerPrefs.GetInt(key);
			return _weaponFilterFlag[(int)list_type];
		}
		// With no saved key, 0 is returned without reading _weaponFilterFlag. GetAll* treats 0 as
		// "no filter".
		return 0;
	}

	/// <summary>
	/// ListType毎のフィルター状態設定
	/// </summary>
	/// <param name="list_type"></param>
	/// <param name="flag"></param>
	public static void SetWeaponFilterFlag(ListType list_type, int flag)
	{
		string key = "WeaponFilter_" + (int)list_type;
		// Writes the same value to PlayerPrefs and to the static array, keeping both in step.
		PlayerPrefs.SetInt(key, flag);
		_weaponFilterFlag[(int)list_type] = flag;
	}


	//------------------------------------------------------
	//リスト
	private List<WeaponMember> _weaponList = null;

	//------------------------------------------------------
	//リスト
	private List<RecipeMember> _recipeList = null;

	//------------------------------------------------------
	//武器強化作成時の作成/再生成用結果リスト
	private WeaponResultInfo _resultInfo;

	/// <summary>
	/// 廃棄
	/// </summary>
	public void Destroy()
	{
		//リスト
		if (_weaponList != null)
		{
			// Clears before dropping the reference, so other holders of the same list object also
			// see it emptied.
			_weaponList.Clear();
			_weaponList = null;
		}
		//リスト
		if (_recipeList != null)
		{
			_recipeList.Clear();
			_recipeList = null;
		}
		//リザルト
		_resultInfo = null;
	}

	//---------------------------------
	//武器リスト
	public void CreateUserWeaponList()
	{
		// The list is rebuilt from scratch on each call, which also clears every sell or base
		// mark. If the player has no weapon array, the old list is left in place.
		WeaponInfo[] weapons = DataManager.user.player.weapon;
		if (weapons != null)
		{
			_weaponList = new List<WeaponMember>(weapons.Length);

			for (int i = 0; i < weapons.Length; ++i)
			{
				_weaponList.Add(new WeaponMember(weapons[i]));
			}
		}
	}

	//---------------------------------
	//レシピリスト
	public void CreateUserRecipeList()
	{
		WeaponRecipeInfo recipes = DataManager.user.player.weaponRecipe;
		if (recipes != null)
		{
			// Capacity is set to the recipe count so the list does not grow while being filled;
			// one RecipeMember is built per recipe ID.
			_recipeList = new List<RecipeMember>(recipes.recipe_id_ary.Length);

			for (int i = 0; i < recipes.recipe_id_ary.Length; ++i)
			{
				_recipeList.Add(new RecipeMember(recipes.recipe_id_ary[i]));
			}
		}
	}



	//---------------------------------------------------
	//武器カード再生成に使われた武器の情報の作成
	public void CreateRecycleResultInfo(long weaponIdx)
	{
		//結果情報の作成
		_resultInfo = new WeaponResultInfo();
		//今回素材となった武器情報
		_resultInfo._prev = new WeaponMakeInfo(weaponIdx);
		//再生成で発生する素材一覧もとっておく
		weaponRecycleParameter param = DataManager.weapon.getRecycle(_resultInfo._prev._wid);
		// When no recycle data exists for the weapon, _material stays null while _prev remains
		// set.
		if (param == null)
		{
			return;
		}
		_resultInfo._material = param.material_ary;
	}
	//-------------------------------------------------
	//武器強化作成時の結果情報を作成
	public void CreateMakeResultInfo(int recipeId)
	{
		//結果情報の作成
		_resultInfo = new WeaponResultInfo();
		// Making from a recipe has no source weapon, so a null _prev tells the result screen that
		// this was a make step, not a recycle.
		_resultInfo._prev = null;
		//作成で発生する素材一覧もとっておく
		weaponRecipeParameter param = DataManager.weapon.getRecipe(recipeId);
		if (param == null)
		{
			return;
		}
		_resultInfo._material = param.material_ary;
	}
	//-------------------------------------------------
	//武器作成結果にて、武器インデックスを登録
	public void AddResultInfo(long weaponIdx)
	{
		// This must follow CreateRecycleResultInfo or CreateMakeResultInfo; otherwise the new
		// index is dropped without notice.
		if (_resultInfo == null)
		{
			return;
		}
		_resultInfo._now = new WeaponMakeInfo(weaponIdx);
	}
	//-------------------------------------------------
	//結果オブジェクトの取得
	public WeaponResultInfo GetResultInfo()
	{
		// Null until one of the Create*ResultInfo methods runs, and again after Destroy.
		return _resultInfo;
	}

	//-------------------------------------------------
	//件数取得
	public int GetTotalRecipeNum()
	{
		if (_recipeList == null)
		{
			return 0;
		}
		return _recipeList.Count;
	}

	//-------------------------------------------------
	//武器の総所持数の取得
	public int GetTotalWeaponNum()
	{
		if (_weaponList == null)
		{
			return 0;
		}
		return _weaponList.Count;
	}

	//----------------------------------------------------
	//アビリティが装備できる武器か判定
	public static bool CheckEquipEnable(int equipType, int weaponId)
	{
		// Stays false unless some type in the equip definition matches the weapon's type.
		bool ret = false;

		//条件がない場合はTrue
		if (equipType < 0)
		{
			return true;
		}

		// An equip type that is not in master data, or a weapon ID that is not, blocks the weapon.
		weaponEquipParameter param = DataManager.weapon.getEquipType(equipType);
		if (param == null)
		{
			return false;
		}

		weaponParameter weapon = DataManager.weapon.get(weaponId);
		if (weapon == null)
		{
			return false;
		}

		if (param.type_list != null)
		{
			foreach (int val in param.type_list)
			{
				if (val == (int)weapon.type)
				{
					ret = true;
					break;
				}
			}
		}
		return ret;
	}

	//---------------------------------------------------
	//並び順とフィルター指定からレシピリストを取得
	public List<RecipeMember> GetAllRecipes(WeaponUtil.SortType sort, int filter)
	{
		if (_recipeList == null)
		{
			return null;
		}

		//選別
		List<RecipeMember> lis = new List<RecipeMember>();
		for (int i = 0; i < _recipeList.Count; ++i)
		{
			lis.Add(_recipeList[i]);
		}
		//フィルター
		if (filter != 0)
		{
			lis = FilterRecipes(ref lis, filter);
		}
		// An empty result comes back as null, not as an empty list, so callers must check for
		// null.
		if (lis.Count == 0)
		{
			return null;
		}
		//並び順
		SortRecipes(ref lis, sort);

		return lis;
	}
	//並び替え
	private void SortRecipes(ref List<RecipeMember> org, WeaponUtil.SortType type)
	{
		// Rarity_Desc and any type without its own case, such as the GetOrder types, fall to
		// rarity descending. The Num cases count the owned copies of each recipe's product weapon.
		switch (type)
		{
			case WeaponUtil.SortType.Num_Desc:
				org.Sort(CompareNumDescending);
				break;
			case WeaponUtil.SortType.Num_Asc:
				org.Sort(CompareNumAscending);
				break;
			case WeaponUtil.SortType.Name_Desc:
				org.Sort(CompareNameDescending);
				break;
			case WeaponUtil.SortType.Name_Asc:
				org.Sort(CompareNameAscending);
				break;
			case WeaponUtil.SortType.Atk_Desc:
				org.Sort(CompareAtkDescending);
				break;
			case WeaponUtil.SortType.Atk_Asc:
				org.Sort(CompareAtkAscending);
				break;
			case WeaponUtil.SortType.Rarity_Desc:
			default:
				org.Sort(CompareRarityDescending);
				break;
			case WeaponUtil.SortType.Rarity_Asc:
				org.Sort(CompareRarityAscending);
				break;
		}
	}

	//---------------------------------------------------
	//並び順とフィルター指定から武器リストを取得
	public List<WeaponMember> GetAllWeapons(WeaponUtil.SortType sort, int filter, out bool matchTypeExist, int equipType = -1)
	{
		if (_weaponList == null)
		{
			matchTypeExist = false;
			return null;
		}

		//選別
		List<WeaponMember> list = new List<WeaponMember>();
		// Only weapons that fit the equip condition are copied into a new list, so sorting never
		// reorders _weaponList itself.
		for (int i = 0; i < _weaponList.Count; ++i)
		{
			//対応している条件の武器ならリストに追加
			if (CheckEquipEnable(equipType, _weaponList[i]._id))
			{
				list.Add(_weaponList[i]);
			}
		}
		// This is measured before the user filter, so a caller can tell "no weapon of this equip
		// type" apart from "the filter hid every match"; in both cases null is returned.
		matchTypeExist = (list.Count != 0);
		//フィルター
		if (filter != 0)
		{
			list = FilterWeapons(ref list, filter);
		}
		if (list.Count == 0)
		{
			return null;
		}
		//並び順
		SortWeapons(ref list, sort);

		return list;
	}

	//-------------------------------------------
	//データ上の更新
	//売却した武器を削除
	//売却でデータベースに更新がないのでクライアント側で整合性を取る必要あり
	public void RemoveWeapon(long weaponIdx)
	{
		// Selling does not refresh the server data, so the local list must drop the sold weapon
		// itself. Only the first member with a matching index is removed.
		WeaponMember m = _weaponList.Find((data) =>
		{
			return (data._weaponInfo != null && data._weaponInfo.idx == weaponIdx);
		});

		if (m != null)
		{
			_weaponList.Remove(m);
		}
	}
	//複数削除
	public void RemoveWeaponArray(long[] weaponIdxArray)
	{
		// Each index is searched and removed one by one; indices that are not in the list are
		// skipped.
		foreach (long idx in weaponIdxArray)
		{
			WeaponMember m = _weaponList.Find((data) =>
			{
				return (data._weaponInfo != null && data._weaponInfo.idx == idx);
			});

			if (m != null)
			{
				_weaponList.Remove(m);
			}
		}
	}
	//idxから位置取得
	private int GetWeaponMemberIdx(long weaponIdx)
	{
		// Returns the position in _weaponList, or -1 when no member has that index.
		int index = 0;
		for (int i = 0; i < _weaponList.Count; ++i)
		{
			if (_weaponList[i]._weaponInfo.idx == weaponIdx)
			{
				return index;
			}
			++index;
		}
		return -1;
	}


	//------------------------------------------------
	//武器の種類を指定して選別する
	private List<RecipeMember> FilterRecipes(ref List<RecipeMember> org, int filterFlag)
	{
		// A zero filter returns the same list object rather than a copy.
		if (filterFlag == 0)
		{
			return org;
		}

		List<RecipeMember> list = new List<RecipeMember>(org.Count);
		foreach (RecipeMember data in org)
		{
			if (CheckFilterRecipe(filterFlag, data) == false)
			{
				continue;
			}
			list.Add(data);
		}
		return list;
	}
	//選別判定
	private bool CheckFilterRecipe(int filterFlag, RecipeMember recipe)
	{
		if (recipe == null)
		{
			return false;
		}
		//武器一致条件判定
		bool ret1 = WeaponUtil.CheckFilterWeaponType(filterFlag, recipe._type);
		//レア度判定
		bool ret2 = WeaponUtil.CheckFilterWeaponRarity(filterFlag, (int)recipe._rarity);

		// A recipe is kept only when both its type bit and its rarity bit pass.
		return (ret1 && ret2);
	}

	//------------------------------------------------
	//武器の種類を指定して選別する
	private List<WeaponMember> FilterWeapons(ref List<WeaponMember> org, int filterFlag)
	{
		if (filterFlag == 0)
		{
			return org;
		}

		List<WeaponMember> list = new List<WeaponMember>(org.Count);
		foreach (WeaponMember data in org)
		{
			if (CheckFilterWeapon(filterFlag, data) == false)
			{
				continue;
			}
			list.Add(data);
		}
		return list;
	}
	//選別判定
	private bool CheckFilterWeapon(int filterFlag, WeaponMember memData)
	{
		// Members without a WeaponInfo are always filtered out.
		if (memData == null || memData._weaponInfo == null)
		{
			return false;
		}
		// The type comes from master data here and the rarity from GetRarity, which looks the
		// weapon up again.
		weaponParameter param = DataManager.weapon.get(memData._weaponInfo.ID);
		//武器一致条件判定
		bool ret1 = WeaponUtil.CheckFilterWeaponType(filterFlag, param.type);
		//レア度判定
		bool ret2 = WeaponUtil.CheckFilterWeaponRarity(filterFlag, memData.GetRarity());

		return (ret1 && ret2);
	}

	//-----------------------------------------------------
	//作成素材武器リスト並び替え
	private void SortWeapons(ref List<WeaponMember> org, WeaponUtil.SortType type)
	{
		// Unlike SortRecipes, the fallback here is acquisition order ascending; for example,
		// indices 7, 2, 5 sort as 2, 5, 7.
		switch (type)
		{
			case WeaponUtil.SortType.Num_Desc:
				org.Sort(CompareNumDescending);
				break;
			case WeaponUtil.SortType.Num_Asc:
				org.Sort(CompareNumAscending);
				break;
			case WeaponUtil.SortType.Name_Desc:
				org.Sort(CompareNameDescending);
				break;
			case WeaponUtil.SortType.Name_Asc:
				org.Sort(CompareNameAscending);
				break;
			case WeaponUtil.SortType.Atk_Desc:
				org.Sort(CompareAtkDescending);
				break;
			case WeaponUtil.SortType.Atk_Asc:
				org.Sort(CompareAtkAscending);
				break;
			case WeaponUtil.SortType.Rarity_Desc:
				org.Sort(CompareRarityDescending);
				break;
			case WeaponUtil.SortType.Rarity_Asc:
				org.Sort(CompareRarityAscending);
				break;
			case WeaponUtil.SortType.GetOrder_Desc:
				org.Sort(CompareIdxDescending);
				break;
			case WeaponUtil.SortType.GetOrder_Asc:
			default:
				org.Sort(CompareIdxAscending);
				break;
		}
	}


	//------------------------------------------------------
	//何かのリストに対象が入っているか確認
	//どのリストに入っているかまでは判定できない
	//リストからのインデックスも取れない 
	private bool Exists(List<WeaponMember> list, WeaponMember tgt)
	{
		if (list == null)
		{
			return false;
		}
		for (int i = 0; i < list.Count; ++i)
		{
			// Members are matched by weapon index, not by reference, so a separate WeaponMember
			// for the same weapon also counts.
			if (list[i]._weaponInfo.idx == tgt._weaponInfo.idx)
			{
				return true;
			}
		}
		return false;
	}
	//リストからのidx取得
	private int FindWeaponMemberIdx(List<WeaponMember> list, long weaponIdx)
	{
		if (list == null)
		{
			return -1;
		}
		for (int i = 0; i < list.Count; ++i)
		{
			// Returns the position within the given list, which may be a filtered copy instead of
			// _weaponList.
			if (list[i]._weaponInfo.idx == weaponIdx)
			{
				return i;
			}
		}
		return -1;
	}


	//-------------------------------- Comp functions
	//武器HP比較
	private static int CompareHpDescending(WeaponMember a, WeaponMember b)
	{
		int a_hp = a.GetHp();
		int b_hp = b.GetHp();

		// Equal HP falls through to rarity, then ID, then index, so two distinct owned weapons
		// never compare equal.
		if (a_hp == b_hp)
		{
			return CompareRarityDescending(a, b);
		}

		return b_hp.CompareTo(a_hp);
	}
	//HP比較
	private static int CompareHpAscending(WeaponMember a, WeaponMember b)
	{
		int a_hp = a.GetHp();
		int b_hp = b.GetHp();

		if (a_hp == b_hp)
		{
			return CompareRarityAscending(a, b);
		}

		return a_hp.CompareTo(b_hp);
	}
	//武器ATK比較
	private static int CompareAtkDescending(WeaponMember a, WeaponMember b)
	{
		int a_atk = a.GetAtk();
		int b_atk = b.GetAtk();

		if (a_atk == b_atk)
		{
			return CompareRarityDescending(a, b);
		}

		return b_atk.CompareTo(a_atk);
	}
	//ATK比較
	private static int CompareAtkAscending(WeaponMember a, WeaponMember b)
	{
		int a_atk = a.GetAtk();
		int b_atk = b.GetAtk();

		if (a_atk == b_atk)
		{
			return CompareRarityAscending(a, b);
		}

		return a_atk.CompareTo(b_atk);
	}

	//レアリティ比較
	private static int CompareRarityDescending(WeaponMember a, WeaponMember b)
	{
		int a_rarity = a.GetRarity();
		int b_rarity = b.GetRarity();

		// The tie-break chain rarity → master ID → index gives List.Sort, which is not stable, a
		// fixed order. For example, two rarity-3 copies of ID 10 with indices 4 and 9 sort 9
		// before 4.
		if (a_rarity == b_rarity)
		{
			return CompareIDDescending(a, b);
		}

		return b_rarity.CompareTo(a_rarity);
	}
	//レア度比較
	private static int CompareRarityAscending(WeaponMember a, WeaponMember b)
	{
		int a_rarity = a.GetRarity();
		int b_rarity = b.GetRarity();

		if (a_rarity == b_rarity)
		{
			return CompareIDAscending(a, b);
		}

		return a_rarity.CompareTo(b_rarity);
	}

	//武器取得順比較
	private static int CompareIdxDescending(WeaponMember a, WeaponMember b)
	{
		// A larger index is taken to mean a weapon acquired later, so descending shows the newest
		// first.
		int ret = b._weaponInfo.idx.CompareTo(a._weaponInfo.idx);
		return ret;
	}

	//武器取得順比較
	private static int CompareIdxAscending(WeaponMember a, WeaponMember b)
	{
		int ret = a._weaponInfo.idx.CompareTo(b._weaponInfo.idx);
		return ret;
	}

	//武器ID比較
	private static int CompareIDDescending(WeaponMember a, WeaponMember b)
	{
		int a_val = a._id;
		int b_val = b._id;

		if (a_val == b_val)
		{
			return CompareIdxDescending(a, b);
		}
		return b_val.CompareTo(a_val);
	}

	//ID比較
	private static int CompareIDAscending(WeaponMember a, WeaponMember b)
	{
		int a_val = a._id;
		int b_val = b._id;

		if (a_val == b_val)
		{
			return CompareIdxAscending(a, b);
		}
		return a_val.CompareTo(b_val);
	}

	//武器名比較
	private static int CompareNameDescending(WeaponMember a, WeaponMember b)
	{
		// Sorts by the kana reading first and falls back to the display name when the kana is
		// empty.
		string a_name = a.GetNameKana();
		string b_name = b.GetNameKana();

		//カナが空の武器は名前を使う
		if (string.IsNullOrEmpty(a_name))
		{
			a_name = a.GetName();
		}
		if (string.IsNullOrEmpty(b_name))
		{
			b_name = b.GetName();
		}

		// Equal or null names fall back to ID order, so a null name is never passed to CompareTo.
		if (a_name == b_name || a_name == null || b_name == null)
		{
			return CompareIDDescending(a, b);
		}

		// The operands are swapped (b before a) to reverse the order; the comparison is
		// culture-sensitive.
		return b_name.CompareTo(a_name);
	}

	//名前比較
	private static int CompareNameAscending(WeaponMember a, WeaponMember b)
	{
		string a_name = a.GetNameKana();
		string b_name = b.GetNameKana();

		//カナが空の武器は名前を使う
		if (string.IsNullOrEmpty(a_name))
		{
			a_name = a.GetName();
		}
		if (string.IsNullOrEmpty(b_name))
		{
			b_name = b.GetName();
		}

		if (a_name == b_name || a_name == null || b_name == null)
		{
			return CompareIDAscending(a, b);
		}

		return a_name.CompareTo(b_name);
	}

	//個数比較
	private int CompareNumDescending(WeaponMember a, WeaponMember b)
	{
		// Counts the owned copies of each weapon ID by scanning the whole list on every
		// comparison, so sorting costs grow with list size squared.
		int a_num = GetSameWeaponNum(a._id);
		int b_num = GetSameWeaponNum(b._id);

		//ID順
		if (a_num == b_num)
		{
			return CompareIDDescending(a, b);
		}
		return b_num.CompareTo(a_num);
	}

	//個数比較
	private int CompareNumAscending(WeaponMember a, WeaponMember b)
	{
		int a_num = GetSameWeaponNum(a._id);
		int b_num = GetSameWeaponNum(b._id);

		//ID順
		if (a_num == b_num)
		{
			return CompareIDAscending(a, b);
		}
		return a_num.CompareTo(b_num);
	}

	//レシピ表示でのHP比較
	private static int CompareHpDescending(RecipeMember a, RecipeMember b)
	{
		int a_hp = a._hp;
		int b_hp = b._hp;

		if (a_hp == b_hp)
		{
			return CompareRarityDescending(a, b);
		}

		return b_hp.CompareTo(a_hp);
	}
	//レシピ表示でのHP比較
	private static int CompareHpAscending(RecipeMember a, RecipeMember b)
	{
		int a_hp = a._hp;
		int b_hp = b._hp;

		if (a_hp == b_hp)
		{
			return CompareRarityAscending(a, b);
		}

		return a_hp.CompareTo(b_hp);
	}

	//レシピ表示でのATK比較
	private static int CompareAtkDescending(RecipeMember a, RecipeMember b)
	{
		int a_atk = a._atk;
		int b_atk = b._atk;

		if (a_atk == b_atk)
		{
			return CompareRarityDescending(a, b);
		}

		return b_atk.CompareTo(a_atk);
	}
	//レシピ表示でのATK比較
	private static int CompareAtkAscending(RecipeMember a, RecipeMember b)
	{
		int a_atk = a._atk;
		int b_atk = b._atk;

		if (a_atk == b_atk)
		{
			return CompareRarityAscending(a, b);
		}

		return a_atk.CompareTo(b_atk);
	}

	/// <summary>
	/// Recipe ID order is the last tie-break for recipes, since recipes have no acquisition index.
	/// </summary>
	private static int CompareIdDescending(RecipeMember a, RecipeMember b)
	{
		int ret = b._id.CompareTo(a._id);
		return ret;
	}
	private static int CompareIdAscending(RecipeMember a, RecipeMember b)
	{
		int ret = a._id.CompareTo(b._id);
		return ret;
	}

	//レシピ表示でのレアリティ比較
	private static int CompareRarityDescending(RecipeMember a, RecipeMember b)
	{
		int a_rarity = (int)a._rarity;
		int b_rarity = (int)b._rarity;

		if (a_rarity == b_rarity)
		{
			return CompareIdDescending(a, b);
		}

		return b_rarity.CompareTo(a_rarity);
	}
	//レシピ表示でのレア度比較
	private static int CompareRarityAscending(RecipeMember a, RecipeMember b)
	{
		int a_rarity = (int)a._rarity;
		int b_rarity = (int)b._rarity;

		if (a_rarity == b_rarity)
		{
			return CompareIdAscending(a, b);
		}

		return a_rarity.CompareTo(b_rarity);
	}

	//レシピ表示での名前比較
	private static int CompareNameDescending(RecipeMember a, RecipeMember b)
	{
		string a_name = a._name_kana;
		string b_name = b._name_kana;

		// Equal kana, including both null, falls back to rarity and then recipe ID. Unlike the
		// weapon comparers, there is no fallback to the display name.
		if (a_name == b_name)
		{
			return CompareRarityDescending(a, b);
		}

		return string.Compare(b_name, a_name);
	}

	//レシピ表示での名前比較
	private static int CompareNameAscending(RecipeMember a, RecipeMember b)
	{
		string a_name = a._name_kana;
		string b_name = b._name_kana;

		if (a_name == b_name)
		{
			return CompareRarityAscending(a, b);
		}

		return string.Compare(a_name, b_name);
	}

	//レシピ表示での個数比較
	private int CompareNumDescending(RecipeMember a, RecipeMember b)
	{
		// Compares how many copies of each recipe's product weapon are owned; equal counts fall to
		// rarity order.
		int a_num = GetSameWeaponNum(a._wid);
		int b_num = GetSameWeaponNum(b._wid);

		//レアリティ順
		if (a_num == b_num)
		{
			return CompareRarityDescending(a, b);
		}
		return b_num.CompareTo(a_num);
	}

	//レシピ表示での個数比較
	private int CompareNumAscending(RecipeMember a, RecipeMember b)
	{
		int a_num = GetSameWeaponNum(a._wid);
		int b_num = GetSameWeaponNum(b._wid);

		//レアリティ順
		if (a_num == b_num)
		{
			return CompareRarityAscending(a, b);
		}
		return a_num.CompareTo(b_num);
	}

	//指定IDの武器の所持数を返す
	//ここでは数えるだけで合成されているのかは区別なし
	private int GetSameWeaponNum(int id)
	{
		// Compositions are not told apart; every member with the same master ID counts, whatever
		// its sell or base mark.
		List<WeaponMember> list = _weaponList.FindAll((data) =>
		{
			return (data._id == id);
		});

		if (list == null)
		{
			return 0;
		}

		return list.Count;
	}


	//所持武器の最新のインデックスを取得
	public long GetLatestWeaponIdx()
	{
		//一番大きいインデックスを探すだけ
		WeaponInfo[] weapons = DataManager.user.player.weapon;
		// Starts at 0, so with no weapons, or only non-positive indices, 0 is returned. For
		// indices 3, 9 and 5 the result is 9.
		long max_idx = 0;

		if (weapons != null)
		{
			foreach (WeaponInfo info in weapons)
			{
				if (info.idx > max_idx)
				{
					max_idx = info.idx;
				}
			}
		}
		return max_idx;
	}

	/// <summary>
	/// アビリティIDリストのレア度について一番大きいものを返す
	/// </summary>
	/// <param name="ids"></param>
	/// <returns></returns>
	public static int GetWeaponAbilityRarityMax(int[] ids)
	{
		// Returns the highest ability rarity found; an unknown ID is skipped, and a null or empty
		// array gives 0.
		int ret = 0;
		if (ids != null)
		{
			foreach (int id in ids)
			{
				abilityParameter item = DataManager.ability.GetAbility(id);
				if (item != null && item.rarity > ret)
				{
					ret = item.rarity;
				}
			}
		}
		return ret;
	}

	public static string GetWeaponAbilityName(int id)
	{
		string ret = string.Empty;
		abilityParameter item = DataManager.ability.GetAbility(id);
		if (item != null)
		{
			// Wraps the name in the rarity's color code and closes it with "[-]". An unknown ID
			// gives an empty string.
			ret = AbilityRarityExt.GetColorCode(item.rarity) + item.name + "[-]";
		}
		return ret;
	}

	public static string GetWeaponAbilityInst(int id)
	{
		string ret = string.Empty;
		abilityParameter item = DataManager.ability.GetAbility(id);
		if (item != null)
		{
			// Same color wrapping as the name, applied to the ability's description text.
			ret = AbilityRarityExt.GetColorCode(item.rarity) + item.text + "[-]";
		}
		return ret;
	}


	/// <summary>
	/// 武器タイプの取得
	/// </summary>
	/// <param name="wid">Parameter.id</param>
	/// <returns></returns>
	private static weaponTypeParameter GetWeaponTypeParam(int wid)
	{
		// Goes from the weapon ID to its weapon type, then to that type's parameters; null if the
		// weapon is unknown.
		weaponParameter weapon = DataManager.weapon.get(wid);
		if (weapon != null)
		{
			return DataManager.weapon.getType(weapon.type);
		}
		return null;
	}

	/// <summary>
	/// 攻撃できる範囲の取得
	/// </summary>
	/// <param name="wid"></param>
	/// <returns></returns>
	public static string GetAtkRangeText(int wid)
	{
		string ret = string.Empty;
		weaponTypeParameter t = GetWeaponTypeParam(wid);
		if (t != null)
		{
			// A range level not listed here leaves the empty string.
			switch (t.range_level)
			{
				case AttackRangeLevel.Small:
					ret = "短い";
					break;
				case AttackRangeLevel.Middle:
					ret = "普通";
					break;
				case AttackRangeLevel.Big:
					ret = "長い";
					break;
			}
		}
		return ret;
	}

	/// <summary>
	/// 攻撃できる間隔
	/// </summary>
	/// <param name="wid"></param>
	/// <returns></returns>
	public static string GetAtkIntervalText(int wid)
	{
		string ret = string.Empty;
		weaponTypeParameter t = GetWeaponTypeParam(wid);
		if (t != null)
		{
			// An interval level not listed here leaves the empty string.
			switch (t.interval_time)
			{
				case AttackSpeedLevel.Fast:
					ret = "早い";
					break;
				case AttackSpeedLevel.Normal:
					ret = "普通";
					break;
				case AttackSpeedLevel.Slow:
					ret = "遅い";
					break;
			}
		}
		return ret;
	}


	/// <summary>
	/// 所持数と最大数の文字列取得
	/// </summary>
	/// <returns></returns>
	public string GetOwnedWeaponNumString()
	{
		string ret = string.Empty;
		int owned = GetTotalWeaponNum();
		int num = DataManager.user.player.weaponMax;

		// The count turns red once it reaches the cap and is white below it. For example, 50 owned
		// of 100 gives "[ffffff]50[-]/100", and 100 of 100 gives "[ff0000]100[-]/100".
		ret = (owned < num) ? "[ffffff]" : "[ff0000]";
		ret += owned.ToString() + "[-]/" + num.ToString();

		return ret;
	}

	//---------------------------------------------------
	//売却する武器を返す
	public WeaponMember[] GetSellingWeapons()
	{
		// Collects every member marked Sell; null when none is marked.
		List<WeaponMember> list = new List<WeaponMember>();
		for (int i = 0; i < _weaponList.Count; ++i)
		{
			if (_weaponList[i]._composeType == ComposeType.Sell)
			{
				list.Add(_weaponList[i]);
			}
		}
		if (list.Count == 0)
		{
			return null;
		}
		return list.ToArray();
	}

	//売却する武器数を返す
	public int GetSellingWeaponNum()
	{
		int num = 0;
		for (int i = 0; i < _weaponList.Count; ++i)
		{
			if (_weaponList[i]._composeType == ComposeType.Sell)
			{
				++num;
			}
		}
		return num;
	}

	//売却する武器かどうか
	public bool IsSellingCard(long weaponIdx)
	{
		for (int i = 0; i < _weaponList.Count; ++i)
		{
			// The first member with a matching index decides the answer; an index not in the list
			// returns false.
			if (_weaponList[i]._weaponInfo.idx == weaponIdx)
			{
				if (_weaponList[i]._composeType == ComposeType.Sell)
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

	//ステータスのタイプ変更
	public void ChangeTypeCompose(long idx, ComposeType typeTo)
	{
		// An index not in the list is ignored.
		int index = GetWeaponMemberIdx(idx);
		if (index >= 0)
		{
			_weaponList[index]._composeType = typeTo;
		}
	}

	/// <summary>
	/// Clears every sell and base mark without rebuilding the list; does nothing when the list has
	/// not been built.
	/// </summary>
	public void ResetComposeState()
	{
		if (_weaponList != null)
		{
			foreach (WeaponMember m in _weaponList)
			{
				m._composeType = ComposeType.None;
			}
		}
	}

	//合成用状態の指定したものを全削除
	public void RemoveComposedWeapons(ComposeType type)
	{
		// Walks backward so that RemoveAt does not shift the elements still to be checked; a
		// forward loop would skip the element after each one removed.
		for (int i = _weaponList.Count - 1; i >= 0; --i)
		{
			if (_weaponList[i]._composeType == type)
			{
				_weaponList.RemoveAt(i);
			}
		}
	}
}
