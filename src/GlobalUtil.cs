/// <summary>
/// Static helpers shared across scenes. They build ability icon sprite names from type, size,
/// rarity and blank state, test party filter bit flags against a hero's rarity, area and weapon
/// type, and compute episode numbers. They also scale FOV by aspect ratio, map obtain flags to
/// location text, store party names in PlayerPrefs, and map scene enums to scene names. The filter
/// checks read flags through CheckArrayBitFlag, which packs 32 flags per int. The event-limited
/// icon path reads Great Battle singletons, so its result depends on the current event and screen
/// state.
/// </summary>
public static class GlobalUtil
{
	/// <summary>
	/// GetSceneName uses these values directly as indexes into s_sceneNameArr, so members must stay
	/// in the same order as that array, and None must stay 0, which maps to a null name.
	/// </summary>
	public enum SceneType : int
	{
		None = 0,
		Battle,
		BattleResult,
		EffectHeroQuestClear,
		EffectMainQuestClear,
		Event,
		Friend,
		GreatBattle,
		GreatBattleResult,
		Intro,
		Lottery,
		Map,
		Option,
		Party,
		Present,
		Reward,
		Shop,
		TitleTop,
		Weapon,
	};

	///<summary>
	///アビリティブランクのアイコン名
	///</summary>
	private const string kAbilityBlankIconName				= "btl_icon_ch_Ability06_Non";
    /// <summary>
    /// Base sprite names; the builders below append "_L" or "_S", then optionally "_Sp" and "_Non".
    /// </summary>
    private const string kAbilityAtkChangeIconName			= "btl_icon_ch_Ability01_AttackChange";
    private const string kAbilityAreaEffectIconName			= "btl_icon_ch_Ability02_AreaEffect";
    private const string kAbilityActionIconName				= "btl_icon_ch_Ability03_Action";
    private const string kAbilityAllTimeIconName			= "btl_icon_ch_Ability05_Alltime";
    private const string kAbilityOugiIconName				= "btl_icon_ch_Ability04_Ougi";
	/// <summary>
	/// Great Battle variants, chosen for event-limited abilities, and for the ougi icon when
	/// enableAwakening is false.
	/// </summary>
	private const string kAbilityAtkChangeGreatBattleIconName		= "Gbt_icon_ch_Ability01";
	private const string kAbilityAreaEffectGreatBattleIconName		= "Gbt_icon_ch_Ability02";
	private const string kAbilityActionGreatBattleIconName			= "Gbt_icon_ch_Ability03";
	private const string kAbilityOugiGreatBattleIconName			= "Gbt_icon_ch_Ability01_Ougi";
	private const string kAbilitySpecialIconName					= "btl_icon_ch_Ability07_SP";
	private const string kPotentialHpIconName						= "btl_icon_ch_Ability05_HpUp";
	private const string kPotentialAtkIconName						= "btl_icon_ch_Ability06_AttackUp";

	/// <summary>
	/// 獲得手段の一覧
	/// </summary>
	class obtainData {
		public OBTAIN_TYPE	_type;
		public string		_locate;
	};
	/// <summary>
	/// GetObtainLocation scans this array in order and returns the first entry whose flag is set,
	/// so the order decides which label wins when an obtain value carries several flags.
	/// </summary>
	private static obtainData[] obtainDataArray = {
		new obtainData { _type = OBTAIN_TYPE.LOT_NORM,	_locate = "ガチャ"},
		new obtainData { _type = OBTAIN_TYPE.LOT_STORY,	_locate = "ストーリー"},
		new obtainData { _type = OBTAIN_TYPE.BOSS_BTL,	_locate = "ボスバトル"},
		new obtainData { _type = OBTAIN_TYPE.RAID,		_locate = "襲来"},
		new obtainData { _type = OBTAIN_TYPE.EX_RAID,	_locate = "究極襲来"},
		new obtainData { _type = OBTAIN_TYPE.EVENT,		_locate = "イベント"},
		new obtainData { _type = OBTAIN_TYPE.TOWER,		_locate = "楼閣"},
    };

	#region public static method

	/// <summary>
	/// Shortcut for a large, non-blank icon with the Great Battle override off.
	/// </summary>
	public static string GetAbilityTypeSpName(abilityParameter param)
	{
		return GetAbilityTypeSpName(param, true, false, false);
	}

	/// <summary>
	/// For example, enableAwakening false, small and blank gives
	/// "Gbt_icon_ch_Ability01_Ougi_S_Non"; this builder never adds the "_Sp" rarity suffix.
	/// </summary>
	public static string GetOugiIconName(bool enableAwakening, bool large, bool isBlank)
	{
		string name = enableAwakening ? kAbilityOugiIconName : kAbilityOugiGreatBattleIconName;  
		name += (large) ? "_L" : "_S";
		name += (isBlank) ? "_Non" : "";
		return name;
	}

	public static string GetAbilityTypeSpName(bool enableAwakening, abilityParameter param, bool large, bool isBlank, bool forceGBicon = false)
	{
		// Only Musou abilities use the enableAwakening choice; every other type, and a null param,
		// goes through the event-limited check in the next overload.
		if(param != null && param.ability_type == AbilityType.Musou)
		{
			return GetOugiIconName(enableAwakening, large, isBlank);
		}
		else
		{
			return GetAbilityTypeSpName(param, large, isBlank, forceGBicon);
		}
	}

	public static string GetAbilityTypeSpName(abilityParameter param, bool large, bool isBlank, bool forceGBicon = false)
	{
		// Event-limited abilities get Great Battle names with no rarity suffix. forceGBicon forces
		// a non-blank icon. Otherwise the icon is forced blank unless the ability is limited to
		// the current Great Battle and the transition manager reports party editing or battle;
		// only in that case is the caller's isBlank kept.
		if(param != null && param.IsEventLimited())
		{
			if(forceGBicon)
			{
				//強制的にGBのアイコンを表示する場合
				isBlank = false;
			}
			else if(!param.IsEventLimited(GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId(), AbilityCondition.GreatBattle)
					|| (!GreatBattle.TransitionManager.GetInstance().isEditParty 
						&& !GreatBattle.TransitionManager.GetInstance().isBattle)
			)
			{
				//GBイベント中のみ魔法書として判定する
				isBlank = true;
			}
			return GetGreateBattleAbilityTypeName(param.ability_type, large, isBlank);
		}
		else
		{
			// A null param yields the bare blank sprite name with no size or blank suffix, unlike
			// every other path.
			return (param != null) ? GetAbilityTypeSpName(param.ability_type, large, isBlank, param.rarity) : kAbilityBlankIconName;
		}
	}
	/// <summary>
	/// Types without a case, such as Always and the potential types, fall back to the blank base
	/// name; Musou uses the regular ougi sprite rather than a Great Battle one.
	/// </summary>
	private static string GetGreateBattleAbilityTypeName(AbilityType type, bool large, bool isBlank)
	{
		string name = kAbilityBlankIconName;
		switch (type) {
		case AbilityType.Action:
			name = kAbilityActionGreatBattleIconName;
			break;
		case AbilityType.Attack:
			name = kAbilityAtkChangeGreatBattleIconName;
			break;
		case AbilityType.Field:
			name = kAbilityAreaEffectGreatBattleIconName;
			break;
		case AbilityType.Musou:
			name = kAbilityOugiIconName;
			break;
		case AbilityType.Special:
			name = kAbilitySpecialIconName;
			break;
		default:
			name = kAbilityBlankIconName;
			break;
		}
		
		// For example, Action, small and blank gives "Gbt_icon_ch_Ability03_S_Non".
		name += (large) ? "_L" : "_S";
		name += (isBlank) ? "_Non" : "";
		return name;
	}

	public static string GetAbilityTypeSpName(AbilityType type, bool large = true, bool isBlank = false, int rarity = 0)
	{
		string name = kAbilityBlankIconName;
		
		switch (type) {
		case AbilityType.RewiterSkill:
			name = kAbilityBlankIconName;
			break;
		case AbilityType.Action:
			name = kAbilityActionIconName;
			break;
		case AbilityType.Always:
			name = kAbilityAllTimeIconName;
			break;
		case AbilityType.Attack:
			name = kAbilityAtkChangeIconName;
			break;
		case AbilityType.Field:
			name = kAbilityAreaEffectIconName;
			break;
		case AbilityType.Musou:
			name = kAbilityOugiIconName;
			break;
		case AbilityType.Special:
			name = kAbilitySpecialIconName;
			break;
		case AbilityType.PotentialHp:
			name = kPotentialHpIconName;
			break;
		case AbilityType.PotentialAtk:
			name = kPotentialAtkIconName;
			break;
		default:
			name = kAbilityBlankIconName;
			break;
		}

		// Suffixes are appended in the order size, rarity, blank. For example, Action, large,
		// rarity 2 and not blank gives "btl_icon_ch_Ability03_Action_L_Sp"; any positive rarity
		// adds the same "_Sp".
		name += (large) ? "_L" : "_S";
		name += (rarity > 0) ? "_Sp" : "";
		name += (isBlank) ? "_Non" : "";

		return name;
	}

	/// <summary>
	/// 指定のキャラクターが指定のレアリティか調べる
	/// </summary>
	/// <returns><c>true</c>, if rarity was checked, <c>false</c> otherwise.</returns>
	/// <param name="filterFlag">Filter flag.</param>
	/// <param name="param">Parameter.</param>
	public static bool CheckRarity(int[] filterFlag, heroCharaParameter param)
	{
		// enable records whether any rarity flag is set, and js whether a set flag matches. A hero
		// passes when no rarity flag is set at all. For example, flags for rarity 1 and 3 give
		// false for a rarity 2 hero and true for a rarity 3 hero.
		bool enable = false;
		bool js = false;
		// Rarity flags are the filter ids from Rarity_01 up to, but not including, Age_Sengoku.
		for (int i=(int)PartyManager.FilterType.Rarity_01; i<(int)PartyManager.FilterType.Age_Sengoku; ++i)
		{
			if(GlobalUtil.CheckArrayBitFlag(filterFlag, i))
			{
				enable = true;

				// For example, Rarity_01 + 2 gives rarity 3.
				int rarityLv = i - (int)PartyManager.FilterType.Rarity_01 + 1;	//FilterType.Rarity_1は1に、Rarity_2は2になるように
				if(param.rarity == rarityLv)
				{
					js = true;
					break;
				}
			}
		}

		//全てfalseである場合除く
		return js || !enable;
	}

	/// <summary>
	/// 指定のキャラクターが指定の年代か調べる
	/// </summary>
	/// <returns><c>true</c>, if age was checked, <c>false</c> otherwise.</returns>
	/// <param name="filterFlag">Filter flag.</param>
	/// <param name="param">Parameter.</param>
	public static bool CheckAge(int[] filterFlag, heroCharaParameter param)
	{
		// Same pattern as CheckRarity over the inclusive age flag range: each set flag compares
		// the hero's area_id with one area, any match passes, and no age flag set also passes. The
		// loop has no break, but later iterations can only set js again.
		bool enable = false;
		bool js = false;
		for (int i=(int)PartyManager.FilterType.Age_Sengoku; i<=(int)PartyManager.FilterType.Age_Bakumatsu; ++i)
		{
			if(GlobalUtil.CheckArrayBitFlag(filterFlag, i))
			{
				enable = true;

				MapConstants.AreaID areaID = param.area_id;
				switch ((PartyManager.FilterType)i)
				{
				case PartyManager.FilterType.Age_Sengoku:
					if(areaID == MapConstants.AreaID.Sengoku) js = true;
					break;
				case PartyManager.FilterType.Age_Ibunroku:
					if(areaID == MapConstants.AreaID.Ibunroku) js = true;
					break;
				case PartyManager.FilterType.Age_Rome:
					if(areaID == MapConstants.AreaID.Roma) js = true;
					break;
				case PartyManager.FilterType.Age_ThreeKingdoms:
					if(areaID == MapConstants.AreaID.ThreeKingdoms) js = true;
					break;
				case PartyManager.FilterType.Rarity_Max:
					if(areaID == MapConstants.AreaID.Yorozu) js = true;
					break;
				case PartyManager.FilterType.Age_HundredYearsWar:
					if(areaID == MapConstants.AreaID.HundredYearsWar) js = true;
					break;
				case PartyManager.FilterType.Age_SpringAutumn:
					if(areaID == MapConstants.AreaID.Syunjyu) js = true;
					break;
				case PartyManager.FilterType.Age_Bakumatsu:
					if(areaID == MapConstants.AreaID.Bakumatsu) js = true;
					break;
				default:
					break;
				}
			}
		}

		//全てfalseである場合除く
		return js || !enable;
	}

	/// <summary>
	/// 指定のキャラクターが指定の武器種か調べる
	/// </summary>
	/// <returns><c>true</c>, if weapon was checked, <c>false</c> otherwise.</returns>
	/// <param name="filterFlag">Filter flag.</param>
	/// <param name="hero">Parameter.</param>
	public static bool CheckWeapon(int[] filterFlag, heroCharaParameter hero)
	{
		bool isOk = false;
		bool isWeaponIsSet = false;	//武器種が設定されているか
		int weaponType = hero.weapon_type;
		// Each set flag in this inclusive range becomes a fixed weapon_type code that is compared
		// with the hero's; one match is enough, and an empty selection passes every hero.
		for (int i=(int)PartyManager.FilterType.Role_Max; i<=(int)PartyManager.FilterType.Weapon_Rifle; ++i)
		{
			if(GlobalUtil.CheckArrayBitFlag(filterFlag, i))
			{
				isWeaponIsSet = true;	//武器種が設定された
				int weaponTypeForCheck = 0;
				switch ((PartyManager.FilterType)i)
				{
				case PartyManager.FilterType.Role_Max:
					weaponTypeForCheck = 10;
					break;
				case PartyManager.FilterType.Weapon_Axe:
					weaponTypeForCheck = 11;
					break;
				case PartyManager.FilterType.Weapon_Lance:
					weaponTypeForCheck = 20;
					break;
				case PartyManager.FilterType.Weapon_Sickle:
					weaponTypeForCheck = 21;
					break;
				case PartyManager.FilterType.Weapon_Bow:
					weaponTypeForCheck = 30;
					break;
				case PartyManager.FilterType.Weapon_Rifle:
					weaponTypeForCheck = 31;
					break;
				default:
					break;
				}

				if(weaponType == weaponTypeForCheck) isOk = true;
			}
		}

		//全てfalseである場合除く
		return isOk || !isWeaponIsSet;
	}

	/// <summary>
	/// クエストIDからその章内の話数番号を出す
	/// チャットストーリーの場合は最初のopen_chat_storyがあったかで1話ずれることがあるので、データから取る
	/// </summary>
	/// <returns>話数番号</returns>
	public static int CalcEpisodeNum(int qid, QuestType qtype, out string unit, int storyID = 0)
	{
		//episode_descからepisode_stepを取得する
		EpisodeDesc ed = DataManager.episode.getEpisodeDesc(qid);
		// Default unit; the chain quest types replace it with the chain story's unit.
		unit = "話";
		// The step is returned as stored when the source has an opening episode and shifted by one
		// otherwise. For example, step 3 shows as 3 with an opening and as 4 without one.
		if (qtype == QuestType.Chain || qtype == QuestType.ChainCollabo || qtype == QuestType.ChainEvent) {
			MstChainStoryInfo info = DataManager.chainStory.FindMstData(storyID);

			unit = info.unit;
			return (info.DoExistOpening())? ed.step : ed.step + 1;
		}
		else if (qtype == QuestType.GreatBattle) {
			// If the loader or its setting is missing, the Great Battle case falls back to step +
			// 1 like the other quest types.
			GreatBattle.DataLoader loader = GreatBattle.DataLoader.GetInstance();
			if (loader != null) {
				GreatBattle.MasterData.Setting setting = loader.GetSetting();
				if (setting != null) {
					return (setting.DoExistOpening()) ? ed.step : ed.step + 1;
				}
			}
			return ed.step + 1;
		}
		else
		return ed.step + 1;
	}

	/// <summary>
	/// 指定のFOVを縦横比に合わせて出す
	/// 1.775はもともとワールドマップで指定が有ったので持ってきてる
	/// </summary>
	/// <returns>The resolved FOV.</returns>
	/// <param name="currentFov">Current fov.</param>
	public static float GetResolvedFOV(float currentFov)
	{
		// At 1920x1080 the factor is 0.5625 * 1.775 ≈ 0.998, so the FOV is nearly unchanged;
		// 1024x768 gives about 1.33, turning 60 into about 79.9.
		return (float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width * 1.775f * currentFov;
	}

	/// <summary>
	/// 入手方法から入手場所の文字列を得る BASE_DEFINEを使用しているのでここに定義
	/// </summary>
	/// <returns>The obtain location.</returns>
	/// <param name="obtainType">Obtain type.</param>
	public static string GetObtainLocation(int obtainType)
	{
		// obtainType is treated as a bit set; zero, or a value with none of the listed flags,
		// returns an empty string.
		string location = string.Empty;
		foreach (obtainData data in obtainDataArray)
		{
			//該当フラグがあれば文字列を求め終了
			if ((obtainType & (int)data._type) != 0)
			{
				location = data._locate;
				break;
			}
		}
		return location;
	}

	/// <summary>
	/// パーティの保存された名前を得る
	/// </summary>
	/// <returns>The party name.</returns>
	/// <param name="idx">Index.</param>
	public static string GetPartyName(int idx)
	{
		// D2 pads the index, so idx 3 reads key "PartyName_03". The default label uses idx + 1, so
		// slot 0 gets a label ending in 1.
		string key = string.Format("PartyName_{0:D2}", idx);
		if(UnityEngine.PlayerPrefs.HasKey(key))
		{
			return UnityEngine.PlayerPrefs.GetString (key);
		}
		else
		{
			return "パーティ"+(idx+1).ToString();
		}
	}

	/// <summary>
	/// パーティの名前を保存する
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="name">Name.</param>
	public static void SavePartyName(int idx, string name)
	{
		// Uses the same key format as GetPartyName; Save writes PlayerPrefs to disk immediately.
		string key = string.Format("PartyName_{0:D2}", idx);
		UnityEngine.PlayerPrefs.SetString(key, name);
		UnityEngine.PlayerPrefs.Save();
	}
	
	/// <summary>
	/// パーティ名をセットするのみ
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="name">Name.</param>
	public static void SetPartyName(int idx, string name)
	{
		// Writes the same key without calling PlayerPrefs.Save, so persistence waits for a later
		// Save or Unity's own flush.
		string key = string.Format("PartyName_{0:D2}", idx);
		UnityEngine.PlayerPrefs.SetString(key, name);
	}
	
	#endregion

	/// <summary>
	/// シーン名を返す
	/// </summary>
	/// <returns>The scene name.</returns>
	/// <param name="e">The enum SceneType.</param>
	public static string GetSceneName(SceneType e)
	{
		int index = (int)e;
		// Casting the enum gives the array slot, so SceneType.None returns null.
		return s_sceneNameArr[index];
	}

	#region BitArray

	public static void SetArrayBitFlagOn(ref int[] array, int no)
	{
		// Flags are packed 32 per int, so no 37 lands in array[1], bit 5. A null array or an index
		// past its end is ignored.
		int arrayIndex = no / 32;
		int digit = no % 32;

		if(array != null && arrayIndex < array.Length)
			array[arrayIndex] |= (1 << (digit & 0x1f));

	}

	public static void SetArrayBitFlagOff(ref int[] array, int no)
	{
		// Clears the same bit position that SetArrayBitFlagOn sets, leaving the other 31 flags in
		// that int unchanged.
		int arrayIndex = no / 32;
		int digit = no % 32;
			
		if(array != null && arrayIndex < array.Length)
			array[arrayIndex] &= ~(1 << (digit & 0x1f));
	}

	public static bool CheckArrayBitFlag(int[] array, int no)
	{
		// Reads with the same packing. A null array or out-of-range index reports the flag as off,
		// which the filter checks treat as not selected.
		int arrayIndex = no / 32;
		int digit = no % 32;

		if(array != null && arrayIndex < array.Length)
			return (array[arrayIndex] & (1 << digit)) != 0;
		else
			return false;
	}

	#endregion


	// シーン名管理配列　enumと対
	private static readonly string[] s_sceneNameArr = new string[] {
		null,				// None
		"Battle",			// Battle
		"BattleResult",		// BattleResult
		"EffectHeroQuestClear",		// EffectHeroQuestClear
		"EffectMainQuestClear",		// EffectMainQuestClear
		"Event",			// Event
		"Friend",			// Friend
		"GreatBattle",		// GreatBattle
		"GreatBattleResult",// GreatBattleResult
		"Intro",			// Intro
		"Lottery",			// Lottery
		"Map",				// Map
		"Option",			// Option
		"Party",			// Party
		"Present",			// Present
		"Reward",			// Reward
		"Shop",				// Shop
		"TitleTop",			// TitleTop
		"Weapon",			// Weapon
	};
}
