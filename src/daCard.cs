/*
 * Holds one character card and derives its levels, weapons, rarity and potential bonuses from hero
 * master data in DataManager. Attack, HP and id live in MemShuffle wrappers behind ATK, HP and ID.
 * The obsolete id, hp and atk fields receive raw values, and update moves those values into the
 * wrappers. Potential data and abilities are fetched from the hero's master entry on first use and
 * cached per card. The potential ATK and HP figures combine those caches with the card's
 * potentialLv array.
 */
using System;
using MiniJSON;

public class CardInfo
{
	public class WeaponData
	{
		public int wid;
		public int[] abilities = null;
	}

	public CardFlag flag;
	
	public CardType type;
	
	/// <summary>
	/// The value -1 marks a card the player does not own, which notOwnedCard checks.
	/// </summary>
	public long idx;
	
	[Obsolete("直接使っちゃダメです")]
	public int id;
	
	[Obsolete("直接使っちゃダメです")]
	public int hp;
	
	[Obsolete("直接使っちゃダメです")]
	public int atk;
	public int lv;

	public int maxlv;
	public int limit_break;

	public int exp;
	public int disp_exp;
	public int next_exp;
	
	public int[] skillid;
	public int[] potentialLv;

	public WeaponData[] weapons;
	public int primary_widx;
	public int main_weapon_id;

	public int sellPrice;
	
	public bool is_new;
	public bool locked;
	
	public daDrama drama;

	private MemShuffle.ParamS_int _Atk = new MemShuffle.ParamS_int();
	private MemShuffle.ParamS_int _Hp = new MemShuffle.ParamS_int();
	private MemShuffle.ParamS_int _ID = new MemShuffle.ParamS_int();

	public CardInfo() 
	{ 
	} 
	/// <summary>
	/// A Chara card takes its starting ATK, HP and max level from the hero master and gets three
	/// weapon slots: the first holds the hero's main weapon and the other two hold -1. A reinforce
	/// card has zero stats and max level 1, and a limit-break card sets only the shared fields
	/// below.
	/// </summary>
	public CardInfo(CardType cardType, int id)
	{
		if (cardType == CardType.Chara) {
			heroCharaParameter hero = DataManager.hero.get(id);
			this.ATK = hero.iniap;
			this.HP = hero.inihp;
			this.maxlv = hero.maxlv;
			
			// 開放されている武器を1つ開放しておく
			weapons = new WeaponData[3];
			weapons[ 0 ] = new WeaponData();
			weapons[ 0 ].wid = hero.main_weapon_id;
			weapons[ 1 ] = new WeaponData();
			weapons[ 1 ].wid = -1;			//	未解放
			weapons[ 2 ] = new WeaponData();
			weapons[ 2 ].wid = -1;			//	未解放
		}
		else if (cardType == CardType.CharaReinforce) {
			this.ATK = 0;
			this.HP = 0;
			this.maxlv = 1;
		}
		else if (cardType == CardType.CharaLimitBreak) {
		}
			
		// Every card made here starts at level 1, not owned (idx -1), unlocked, with next_exp
		// 10000 and slot 0 as the primary weapon.
		this.ID				= id;
		this.lv				= 1;
		this.idx			= -1;
		this.type			= cardType;		
		this.locked			= false;

		this.disp_exp		= 0;
		this.next_exp		= 10000;
		this.primary_widx	= 0;
	}

	public int ATK {
		get { return _Atk.Value; }
		set { _Atk.Value = value; }
	}

	public int HP {
		get { return _Hp.Value; }
		set { _Hp.Value = value; }
	}

	public int ID {
		get { return _ID.Value; }
		set { _ID.Value = value; }
	}

	/// <summary>
	/// Adds 5 levels for each limit break the hero master allows, while maxlv_now uses the card's
	/// own limit_break. Example: maxlv 50 with 4 allowed breaks gives 70 here, and with 2 breaks
	/// done maxlv_now gives 60. Both read the hero entry for ID directly, so ID must exist in the
	/// master.
	/// </summary>
	public int maxlv_limit {
		get {
			heroCharaParameter hero = DataManager.hero.get(this.ID);
			return hero.maxlv + hero.limit_break * 5;
		}
	}

	public int maxlv_now {
		get {
			heroCharaParameter hero = DataManager.hero.get(this.ID);
			return hero.maxlv + limit_break * 5;
		}
	}

	/// <summary>
	/// Returns -1 when there is no weapon array, when primary_widx points past it, or when it
	/// points to a null slot.
	/// </summary>
	public int main_weapon {
		get {
			if (weapons != null && weapons.Length > primary_widx && weapons[primary_widx] != null) {
				return weapons[primary_widx].wid;
			}
			return -1;
		}
	}

	public WeaponData GetWeapon(int slotId)
	{
		if (weapons != null && weapons.Length > slotId) {
			return weapons[slotId];
		}
		return null;
	}

	/// <summary>
	/// Always returns three entries. Slots missing from weapons get new placeholders with wid 0,
	/// while present slots are the card's own WeaponData objects, so editing them edits the card.
	/// </summary>
	public WeaponData[] GetEquipWeaponList()
	{
		WeaponData[] list = new WeaponData[3];
		for (int i=0; i<list.Length; ++i) {
			list[i] = new WeaponData();
			list[i].wid = 0;
		}
		if (weapons != null) {
			for (int i=0; i<weapons.Length; ++i) {
				if (list.Length > i && weapons[i] != null) {
					list[i] = weapons[i];
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Copies values and clones the skill, potential and weapon arrays, including each weapon's
	/// abilities. is_new, locked, drama and the potential caches are not copied. Every weapons
	/// entry must be non-null, since its wid is read directly.
	/// </summary>
	public CardInfo DeepCopy()
	{
		CardInfo copy = new CardInfo();
		copy.flag			= flag;
		copy.type			= type;
		copy.idx			= idx;
		copy.ID				= ID;
		copy.lv				= lv;
		copy.maxlv			= maxlv;
		copy.limit_break	= limit_break;
		copy.exp			= exp;
		copy.disp_exp		= disp_exp;
		copy.next_exp		= next_exp;
		copy.HP				= HP;
		copy.ATK			= ATK;
		copy.primary_widx	= primary_widx;
		copy.main_weapon_id	= main_weapon_id;
		copy.sellPrice		= sellPrice;
		if (skillid != null) {
			copy.skillid = new int[skillid.Length];
			for (int i=0; i<skillid.Length; ++i) {
				copy.skillid[i] = skillid[i];
			}
		}
		if (potentialLv != null) {
			copy.potentialLv = new int[potentialLv.Length];
			for (int i=0; i<potentialLv.Length; ++i) {
				copy.potentialLv[i] = potentialLv[i];
			}
		}
		if (weapons != null) {
			copy.weapons = new WeaponData[weapons.Length];
			for (int i=0; i<weapons.Length; ++i) {
				copy.weapons[i] = new WeaponData();
				copy.weapons[i].wid = weapons[i].wid;
				if (weapons[i].abilities != null) {
					copy.weapons[i].abilities = new int[weapons[i].abilities.Length];
					for (int j=0; j<weapons[i].abilities.Length; ++j) {
						copy.weapons[i].abilities[j] = weapons[i].abilities[j];
					}
				}
			}
		}
		return copy;
	}

	/// <summary>
	/// Moves the raw id, hp and atk into the wrappers and zeroes the raw fields. When id is already
	/// 0 it returns at once, so repeated calls keep the wrapped values.
	/// </summary>
	public void update()
	{
		if (id == 0) {
			return;
		}
		int rawId = id;
		id = 0;
		int rawHp = hp;
		hp = 0;
		int rawAtk = atk;
		atk = 0;
		this.ID = rawId;
		this.ATK = rawAtk;
		this.HP = rawHp;
	}

	public bool notOwnedCard {
		get { return idx == -1; }
	}

	/// <summary>
	/// レアリティのインデックスを取得
	/// </summary>
	public static int GetRarityIndex(int ratity)
	{
		// Rarity above 5 gives 3, rarity 4 or 5 gives 2, rarity 3 gives 1, and anything lower,
		// including zero or negative values, gives 0. Example: rarity 4 maps to 2.
		if     (ratity > 5) return 3;
		else if(ratity > 3) return 2;
		else if(ratity > 2) return 1;
		else                return 0;
	}

	/// <summary>
	/// キャラクターがマスタに存在するか
	/// </summary>
	public static bool Exists(int id)
	{
		// 現在の召喚キャラ
		heroCharaParameter baseInfo = DataManager.hero.get(id);
		if (baseInfo != null) return true;
		// 強化情報
		heroCharaReinParam reinInfo = DataManager.hero.getReinforce(id);
		if (reinInfo != null) return true;
		// 限界突破情報
		heroCharaLBParam lb = DataManager.hero.getLimitBreak(id);
		if (lb != null) return true;
		return false;
	}

	public int rarity {
		get {
			// Reads the master table that matches the card type; missing entries and other card
			// types give 0.
			switch (type) {
			case CardType.Chara:
				heroCharaParameter baseInfo = DataManager.hero.get(this.ID);
				return (baseInfo == null) ? 0 : baseInfo.rarity;
			case CardType.CharaReinforce:
				heroCharaReinParam reinInfo = DataManager.hero.getReinforce (this.ID);
				return (reinInfo == null) ? 0 : reinInfo.rarity;
			case CardType.CharaLimitBreak:
				heroCharaLBParam lb = DataManager.hero.getLimitBreak(this.ID);
				return (lb == null) ? 0 : lb.rarity;
			}
			return 0;
		}
	}

	public bool CanAwakening()
	{
		// The answer comes from the stored status only while the party is being edited and a
		// status exists for this idx; otherwise awakening is allowed.
		if (GreatBattle.TransitionManager.GetInstance().isEditParty) {
			var status = GreatBattle.PartyDataBridge.GetInstance().GetCharacterStatus(this.idx);
			if (status != null) {
				return status.canAwakening;
			}
		}
		return true;
	}
	
	public int potentialSlotCount
	{
		get { return (potentialLv != null) ? potentialLv.Length : 0; }
	}
	
	public int GetPotentialLv(int slotId)
	{
		if (potentialLv != null && slotId < potentialLv.Length) {
			return potentialLv[slotId];
		}
		return -1;
	}

	private potentialData[]		potentialDataCaches;
	private abilityParameter[]	potentialAbilityCaches;

	public potentialData GetPotentialData(int slotId)
	{
		// The list is fetched once from the hero master and is not refreshed if ID changes later.
		// If the hero is missing, the cache stays null and the Length read below throws, so ID
		// must exist.
		if (potentialDataCaches == null) {
			heroCharaParameter chara = DataManager.hero.get(this.ID);
			if (chara != null) {
				potentialDataCaches = chara.potentialDataList;
			}
		}
		if (slotId < potentialDataCaches.Length) {
			return potentialDataCaches[slotId];
		}
		return null;
	}

	public abilityParameter GetPotentialAbility(int slotId)
	{
		// With no potential levels nothing is cached and the single slot is looked up directly;
		// the later length check then returns null for the empty cache.
		if (potentialAbilityCaches == null) {
			if (potentialSlotCount == 0) {
				potentialData potentialData = GetPotentialData(slotId);
				if (potentialData != null) {
					return DataManager.ability.GetAbility(potentialData.ability_id);
				}
			} else {
				// The whole array is filled on the first call with one ability per slot; slots
				// without potential data stay null.
				potentialAbilityCaches = new abilityParameter[potentialSlotCount];
				for (int i=0; i<potentialSlotCount; ++i) {
					potentialData potentialData = GetPotentialData(i);
					if (potentialData != null) {
						potentialAbilityCaches[i] = DataManager.ability.GetAbility(potentialData.ability_id);
					}
				}
			}
		}
		if (potentialAbilityCaches != null && slotId < potentialAbilityCaches.Length) {
			return potentialAbilityCaches[slotId];
		}
		return null;
	}

	public int GetPotentialHP()
	{
		return GetPotentialUpgradeParam(1);
	}
	public int GetPotentialHP(int slotIdx, int lv)
	{
		return GetPotentialUpgradeParam(1, slotIdx, lv);
	}
	public int GetPotentialAttack()
	{
		return GetPotentialUpgradeParam(0);
	}
	public int GetPotentialAttack(int slotIdx, int lv)
	{
		return GetPotentialUpgradeParam(0, slotIdx, lv);
	}
	/// <summary>
	/// Sums one stat over all slots whose level is above 0; paramNo is 0 for attack and 1 for HP,
	/// as the wrappers above pass it. A slot counts only when its ability is a potential type whose
	/// first effect is ParamUp, and its base value grows by upgrade_param for each level past 1.
	/// Example: base 100, upgrade_param 20 and lv 3 give 100 + 20 * 2 = 140. Effects must hold a
	/// first entry.
	/// </summary>
	private int GetPotentialUpgradeParam(int paramNo)
	{
		int upgradeParam = 0;
		
		for (int i=0; i<potentialSlotCount; ++i) {
			int lv = GetPotentialLv(i);
			if (lv <= 0) {
				continue;
			}
			abilityParameter ability = GetPotentialAbility(i);
			if (ability != null && ability.ability_type.IsPotential()) {
				int param = 0;
				
				abilityEffectParameter effect = ability.Effects[0];
				if (effect != null && effect.ability_effect_type == AbilitySkillType.ParamUp) {
					param = effect.GetInt(paramNo);
				}
				
				if (param > 0) {
					potentialData potentialData = GetPotentialData(i);
					if (potentialData != null) {
						param += (potentialData.upgrade_param * (lv - 1));
					}
				}
				
				upgradeParam += param;
			}
		}
		
		return upgradeParam;
	}
	/// <summary>
	/// Computes one slot at a level the caller gives instead of the stored one. Unlike the sum
	/// above, a level of 0 or below still returns the base value instead of skipping the slot.
	/// </summary>
	private int GetPotentialUpgradeParam(int paramNo, int slotIdx, int lv)
	{
		int param = 0;
		
		abilityParameter ability = GetPotentialAbility(slotIdx);
		if (ability != null && ability.ability_type.IsPotential()) {
			abilityEffectParameter effect = ability.Effects[0];
			if (effect != null && effect.ability_effect_type == AbilitySkillType.ParamUp) {
				param = effect.GetInt(paramNo);
			}
			
			if (param > 0 && lv > 0) {
				potentialData potentialData = GetPotentialData(slotIdx);
				if (potentialData != null) {
					param += (potentialData.upgrade_param * (lv - 1));
				}
			}
		}
		
		return param;
	}

	/// <summary>
	/// ATK and HP potentials show as "ATK+140" or "HP+140" at the given level, and other potentials
	/// show the ability name. A slot with no ability gives an empty string.
	/// </summary>
	public string GetPotentialAbilityName(int slotIdx, int lv)
	{
		string result = string.Empty;
		var ability = this.GetPotentialAbility(slotIdx);
		if (ability != null) {
			switch (ability.icon_type_id) {
				case AbilityType.PotentialAtk: result = "ATK+" + this.GetPotentialAttack(slotIdx, lv); break;
				case AbilityType.PotentialHp: result = "HP+" + this.GetPotentialHP(slotIdx, lv); break;
				default: result = ability.name; break;
			}
		}
		return result;
	}
}

public class PresentCardInfo
{
	public int cid;
	public CardType type;
	public bool is_new;
	public int lv = 1;
	public int hp = 1;
	public int atk = 1;
}
