/*
 * Holds the stats of one battle character and builds them from master data in one of three ways: a
 * dungeon ally copied from a hero (CreateLive), a hero-room unit from a card (CreateHero), or an
 * enemy from an enemy record (CreateEnemy). Each Create method fills the fields and ends with
 * SetupParam, which fixes hp to hpMax and records baseAtk, baseHpMax and baseMoveSpeed.
 * CalcAbility later rebuilds atk, hpMax, defense, speed and the flag and down values from those
 * bases plus the active ability effects. AddAbility keeps the passive ability list, replacing
 * entries by group or type. Static helpers compute matching rates and card power, HP and ATK
 * outside battle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GreatBattle;
using static MemShuffle;

/// <summary>
/// バトルに出るキャラクターのパラメーター 
/// </summary>
public class BattleParam
{
	// AI行動設定
	public int[] aiPatterns;

	// AI変更条件
	public battleCondition changeAiCondition;

	// 武器タイプ
	public WeaponType weaponType;

	// モデルスケール
	public float modelScale;

	// ライブダンジョン
	public bool isLive = false;

	// 英雄の間
	public bool isHero = false;

	// 乱入
	public bool isHelper = false;

	// 強キャラフラグ
	public bool isStrong = false;

	// レベル
	public int level = 0;

	// 復活古戦場ボス（英霊側ID）
	public int revive_revenant_id = 0;

	// 復活古戦場ボス（記者側ID）
	public int revive_rewriter_id = 0;

	#region パラメーター

	/// <summary>
	/// Every stat in this region lives in a private ParamS_ wrapper and is reached only through its
	/// property, so outside code sees plain values.
	/// </summary>
	ParamS_long _cardIndex = new ParamS_long(0);
	public long cardIndex
	{
		get{ return _cardIndex.Value; }
		set{ _cardIndex.Value = value; }
	}

	ParamS_string _dispName = new ParamS_string(string.Empty);
	public string dispName
	{
		get{ return _dispName.Value; }
		set{ _dispName.Value = value; }
	}

	ParamS_string _titleName = new ParamS_string(string.Empty);
	public string titleName
	{
		get{ return _titleName.Value; }
		set{ _titleName.Value = value; }
	}

	ParamS_int _cid = new ParamS_int(0);
	public int cid
	{
		get{ return _cid.Value; }
		set{ _cid.Value = value; }
	}

	/// <summary>
	/// The hpMax setter writes both hpMax and its reciprocal, so hpRate can multiply instead of
	/// divide; setting inv_hpMax directly changes it without touching hpMax.
	/// </summary>
	ParamS_int _hpMax = new ParamS_int(0);
	ParamS_float _invhpMax = new ParamS_float(0f);
	public int hpMax
	{
		get{ return _hpMax.Value; }
		set
		{
			_hpMax.Value = value;
			_invhpMax.Value = 1f/value;
		}
	}

	public float inv_hpMax
	{
		get { return _invhpMax.Value; }
		set { _invhpMax.Value = value; }
	}


	ParamS_int _hp = new ParamS_int(0);
	public int hp
	{
		get{ return _hp.Value; }
		set{ _hp.Value = value; }
	}

	/// <summary>
	/// Floors the percentage, so hp 37 of hpMax 120 gives hpRate about 0.3083 and a result of 30.
	/// </summary>
	public int hpPercent
	{
		get
		{
			return Mathf.FloorToInt(100f * hpRate);
		}
	}

	/// <summary>
	/// Correct only while inv_hpMax matches hpMax, which holds whenever hpMax was last written
	/// through its setter.
	/// </summary>
	public float hpRate { get{ return hp * inv_hpMax; } }

	ParamS_int _atk = new ParamS_int(0);
	public int atk
	{
		get{ return _atk.Value; }
		set{ _atk.Value = value; }
	}

	ParamS_int _baseHpMax = new ParamS_int(0);
	public int baseHpMax
	{
		get { return _baseHpMax.Value; }
		set { _baseHpMax.Value = value; }
	}

	ParamS_int _baseAtk = new ParamS_int(0);
	public int baseAtk
	{
		get { return _baseAtk.Value; }
		set { _baseAtk.Value = value; }
	}

	ParamS_float _baseMoveSpeed = new ParamS_float(0f);
	public float baseMoveSpeed
	{
		get { return _baseMoveSpeed.Value; }
		set { _baseMoveSpeed.Value = value; }
	}

	ParamS_int _bossFlag = new ParamS_int(0);
	public BossFlag bossFlag
	{
		get{ return (BossFlag)_bossFlag.Value; }
		set{ _bossFlag.Value = (int)value; }
	}

	ParamS_int _jobType = new ParamS_int(0);
	public JobType jobType
	{
		get{ return (JobType)_jobType.Value; }
		set{ _jobType.Value = (int)value; }
	}

	ParamS_int _aiType = new ParamS_int(0);
	public AIType aiType
	{
		get{ return (AIType)_aiType.Value; }
		set{ _aiType.Value = (int)value; }
	}

	ParamS_int _changeAiType = new ParamS_int(0);
	public AIType changeAiType
	{
		get{ return (AIType)_changeAiType.Value; }
		set{ _changeAiType.Value = (int)value; }
	}

	ParamS_int _genderType = new ParamS_int(0);
	public GenderType genderType
	{
		get{ return (GenderType)_genderType.Value; }
		set{ _genderType.Value = (int)value; }
	}


	ParamS_float _attackSpeed = new ParamS_float(0f);
	public float attackSpeed
	{
		get{ return _attackSpeed.Value; }
		set{ _attackSpeed.Value = value; }
	}

	ParamS_float _attackCoolTime = new ParamS_float(0f);
	public float attackCoolTime
	{
		get{ return _attackCoolTime.Value; }
		set{ _attackCoolTime.Value = value; }
	}

	ParamS_float _moveSpeed = new ParamS_float(0f);
	public float moveSpeed
	{
		get{ return _moveSpeed.Value; }
		set{ _moveSpeed.Value = value; }
	}


	ParamS_float _attackShotSpeed = new ParamS_float(0f);
	public float attackShotSpeed
	{
		get{ return _attackShotSpeed.Value; }
		set{ _attackShotSpeed.Value = value; }
	}

	ParamS_float _attackShotCoolTime = new ParamS_float(0f);
	public float attackShotCoolTime
	{
		get{ return _attackShotCoolTime.Value; }
		set{ _attackShotCoolTime.Value = value; }
	}

	ParamS_float _shotSpeed = new ParamS_float(0f);
	public float shotSpeed
	{
		get{ return _shotSpeed.Value; }
		set{ _shotSpeed.Value = value; }
	}


	ParamS_float _defense = new ParamS_float(0f);
	public float defense
	{
		get{ return _defense.Value; }
		set{ _defense.Value = value; }
	}

	ParamS_float _bodyRadius = new ParamS_float(0f);
	public float bodyRadius
	{
		get{ return _bodyRadius.Value; }
		set{ _bodyRadius.Value = value; }
	}

	ParamS_float _attackRadius = new ParamS_float(0f);
	public float attackRadius
	{
		get{ return _attackRadius.Value; }
		set{ _attackRadius.Value = value; }
	}

	/// <summary>
	/// Starts at 1 rather than 0; CreateHero and InitializeEnemy may overwrite it from the weapon
	/// type's interval time.
	/// </summary>
	ParamS_float _attackerChainRate = new ParamS_float(1f);
	public float attackerChainRate
	{
		get { return _attackerChainRate.Value; }
		set { _attackerChainRate.Value = value; }
	}

	ParamS_float _rushDistance = new ParamS_float(0f);
	public float rushDistance
	{
		get { return _rushDistance.Value; }
		set { _rushDistance.Value = value; }
	}

	ParamS_int _attackFlag = new ParamS_int(0);
	public int attackFlag
	{
		get{ return _attackFlag.Value; }
		set{ _attackFlag.Value = value; }
	}

	ParamS_int _attackFlagState = new ParamS_int(0);
	public int attackFlagState
	{
		get{ return _attackFlagState.Value; }
		set{ _attackFlagState.Value = value; }
	}

	ParamS_int _guardFlag = new ParamS_int(0);
	public int guardFlag
	{
		get{ return _guardFlag.Value; }
		set{ _guardFlag.Value = value; }
	}

	ParamS_int _guardFlagState = new ParamS_int(0);
	public int guardFlagState
	{
		get{ return _guardFlagState.Value; }
		set{ _guardFlagState.Value = value; }
	}

	ParamS_float _searchRadius = new ParamS_float(0f);
	public float searchRadius
	{
		get{ return _searchRadius.Value; }
		set{ _searchRadius.Value = value; }
	}


	ParamS_int _down = new ParamS_int(0);
	public int down
	{
		get{ return _down.Value; }
		set{ _down.Value = value; }
	}


	ParamS_int _baseAttackDown = new ParamS_int(0);
	public int baseAttackDown
	{
		get{ return _baseAttackDown.Value; }
		set{ _baseAttackDown.Value = value; }
	}

	ParamS_int _attackDown = new ParamS_int(0);
	public int attackDown
	{
		get{ return _attackDown.Value; }
		set{ _attackDown.Value = value; }
	}

	ParamS_int _attackDownState = new ParamS_int(0);
	public int attackDownState
	{
		get{ return _attackDownState.Value; }
		set{ _attackDownState.Value = value; }
	}


	ParamS_int _baseGuardDown = new ParamS_int(0);
	public int baseGuardDown
	{
		get{ return _baseGuardDown.Value; }
		set{ _baseGuardDown.Value = value; }
	}

	ParamS_int _guardDown = new ParamS_int(0);
	public int guardDown
	{
		get{ return _guardDown.Value; }
		set{ _guardDown.Value = value; }
	}

	ParamS_int _guardDownState = new ParamS_int(0);
	public int guardDownState
	{
		get{ return _guardDownState.Value; }
		set{ _guardDownState.Value = value; }
	}

	ParamS_int _guardDownBonus = new ParamS_int(0);
	public int guardDownBonus
	{
		get{ return _guardDownBonus.Value; }
		set{ _guardDownBonus.Value = value; }
	}

	ParamS_float _guardPushPower = new ParamS_float(0f);
	public float guardPushPower
	{
		get{ return _guardPushPower.Value; }
		set{ _guardPushPower.Value = value; }
	}


	ParamS_int _weaponID = new ParamS_int(0);
	public int weaponID
	{
		get{ return _weaponID.Value; }
		set{ _weaponID.Value = value; }
	}

	ParamS_int _subWeaponID = new ParamS_int(0);
	public int subWeaponID
	{
		get{ return _subWeaponID.Value; }
		set{ _subWeaponID.Value = value; }
	}

	ParamS_int _motionID = new ParamS_int(0);
	public int motionID
	{
		get { return _motionID.Value; }
		set { _motionID.Value = value; }
	}

	ParamS_int _areaID = new ParamS_int(0);
	public MapConstants.AreaID areaID
	{
		get{ return (MapConstants.AreaID)_areaID.Value; }
		set{ _areaID.Value = (int)value; }
	}

	ParamS_int _horseID = new ParamS_int(0);
	public int horseID
	{
		get { return _horseID.Value; }
		set { _horseID.Value = value; }
	}

	/// <summary>
	/// Defaults to 1 for a fresh object; InitializeEnemy sets it to 0 and InitializeHero copies it
	/// from the hero master.
	/// </summary>
	ParamS_int _rarity = new ParamS_int(1);
	public int rarity
	{
		get{ return _rarity.Value; }
		set{ _rarity.Value = value; }
	}

	ParamS_float _summonTime = new ParamS_float(0f);
	public float summonTime
	{
		get{ return _summonTime.Value; }
		set{ _summonTime.Value = value; }
	}

	/// <summary>
	/// Defaults to 1; only InitializeHero and CreateLive assign a value from data.
	/// </summary>
	ParamS_int _summonCost = new ParamS_int(1);
	public int summonCost
	{
		get{ return _summonCost.Value; }
		set{ _summonCost.Value = value; }
	}

	ParamS_string _modelName = new ParamS_string(string.Empty);
	public string modelName
	{
		get{ return _modelName.Value; }
		set{ _modelName.Value = value; }
	}

	/// <summary>
	/// ライブダンジョンキャラか
	/// </summary>
	/// <returns></returns>
	public bool IsPlayer()
	{
		// True for objects built by CreateLive or CreateHero, because InitializeLive sets isLive
		// and InitializeHero sets isHero; helpers from CreateHero therefore count as players too.
		return isLive || isHero;
	}

	/// <summary>
	/// 敵キャラか
	/// </summary>
	/// <returns></returns>
	public bool IsEnemy()
	{
		// The exact negation of IsPlayer, so any object with neither isLive nor isHero set, such
		// as one built by CreateEnemy, counts as an enemy.
		return !IsPlayer();
	}

	// 乱入か?
	public bool IsHelper()
	{
		return isHelper;
	}

	// 召喚タイプの盗賊か?
	public bool IsSummonThief()
	{
		// A plain Thief counts as a summon thief only when cid is 4; IsGPThief takes every other
		// cid, so each plain Thief matches exactly one of the two checks.
		return (jobType == JobType.SummonThief || (jobType == JobType.Thief && cid == 4));
	}

	// GPタイプの盗賊か?
	public bool IsGPThief()
	{
		// Counterpart of IsSummonThief; InitializeEnemy uses the pair to choose a fixed hp of 1 or
		// a party-based hp.
		return (jobType == JobType.PointThief || (jobType == JobType.Thief && cid != 4));
	}

	// 復活ボスか
	public bool IsReviveBoss()
	{
		// Both revive ids must be positive; InitializeEnemy copies them from the enemy record.
		return (revive_revenant_id > 0 && revive_rewriter_id > 0);
	}

	/// <summary>
	/// The getter returns this list object itself, not a copy, so CreateLive can share one list
	/// between two characters.
	/// </summary>
	List<AbilityInfo> _abilityInfos = new List<AbilityInfo>();
	/// <summary>
	/// パッシブスキル一覧
	/// </summary>
	/// <value>The ability infos.</value>
	public List<AbilityInfo> AbilityInfos	{ get { return _abilityInfos;} }

	#endregion

	/// <summary>
	/// cardIndex stays -1 until a Create method assigns an index; defense starts at 1, the same
	/// neutral value CalcAbility starts from.
	/// </summary>
	public BattleParam()
	{
		cardIndex = -1L;
		defense = 1f;
	}

	/// <summary>
	/// スキルを追加
	/// </summary>
	/// <param name="ablityId">Ablity identifier.</param>
	public void AddAbility(int ablityId,AbilityAddType type ,abilityEffectParameter derived = null)
	{
		// Ids of 0 or below and ids with no ability record are ignored. The type picks a
		// replacement rule; if no replacement happens and the ability is not toggle-only, a new
		// AbilityInfo is appended.
		bool add = true;
		if( ablityId > 0 )
		{
			abilityParameter param = DataManager.ability.GetAbility(ablityId);
			if( param == null )
			{
				return;
			}

			switch( type )
			{
			case AbilityAddType.Weapon:
			{
				//グループ指定がある場合は上位スキルに置き換える
				int group =  param.ability_group;
				// A weapon ability with a group is swapped for the group's ability and only
				// replaces an existing entry of that group; add stays false, so with no match
				// nothing is added.
				if( group > 0 )
				{
					//スキル追加がないように設定
					add = false;
					//上位スキル
					param = DataManager.ability.GetAbility(group);
					if( param == null )
					{
						return;
					}


					//アビリティスロット
					foreach( AbilityInfo info in _abilityInfos )
					{
						//同効果の下位スキルと上位スキルがあった場合
						//上位スキルに置き換え
						if( (info.Param.ability_group == param.ability_group ) ||
						   (info.PotentialAbilityGroup > 0 && info.PotentialAbilityGroup == param.ability_group ) )
						{
							// Returning right after Remove keeps the foreach from going on over
							// the changed list. The replacement is inserted at the front with type
							// Hero.
							_abilityInfos.Remove(info);
							AbilityInfo add_info = new AbilityInfo();
							add_info.Initialize(param,AbilityAddType.Hero);
							_abilityInfos.Insert(0,add_info);
							return;
						}
					}
				}

				break;
			}
			case AbilityAddType.Potential:
				//ポテンシャル効果は、一つしか効果出ないので、同タイプは上書き。
				//違う効果はadd=trueのまま．
				foreach( AbilityInfo info in _abilityInfos )
				{
					// Potential effects of one ability_type replace the first existing entry of
					// that type, whatever its id, and remember the old group in
					// PotentialAbilityGroup so a later weapon group can still match it. With no
					// match the type becomes Hero and the ability is appended below.
					if( info.Param.ability_type == param.ability_type )
					{
						_abilityInfos.Remove(info);
						AbilityInfo add_info = new AbilityInfo();
						add_info.PotentialAbilityGroup = info.Param.ability_group;
						add_info.Initialize(param,AbilityAddType.Hero);
						_abilityInfos.Insert(0,add_info);
						return;
					}
				}

				//変更
				type = AbilityAddType.Hero;

				break;
			}

			//スキルがToggle変化と不変スキルのみで構成されているかどうか
			bool is_effect_toggle = param.Effects.Any(a=>a != null && (int)(a.ability_effect_type) >= 1000);
			bool is_effect_others = param.Effects.Any(a=>a != null && a.ability_effect_type != AbilitySkillType.None && (int)(a.ability_effect_type) < 1000);
			if( is_effect_toggle && !is_effect_others )
			{
				//トグルのみのスキルは追加しない
				add = false;
			}

			if( add )
			{
				AbilityInfo info = new AbilityInfo();
				info.Initialize(param,type,derived);
				_abilityInfos.Add(info);
			}
		}
	}

	/// <summary>
	/// スキル削除
	/// </summary>
	/// <param name="ablityId">Ablity identifier.</param>
	/// <param name="type">Type.</param>
	public void RemoveAbility(int abilityId,AbilityAddType type)
	{
		// Scans from the end and marks only the last entry with this id and type; the entry stays
		// in the list with Enable false and Remove true, and CalcAbility skips it through Enable.
		for( int i = _abilityInfos.Count - 1 ; i >= 0 ; i-- )
		{
			AbilityInfo info = _abilityInfos[i];
			if( info.Param.ability_id == abilityId && info.Type == type )
			{
				info.Enable = false;
				info.Remove = true;
				break;
			}
		}
	}

	void SetupParam()
	{
		// Must run after hp, hpMax and atk hold their final values; it sets current hp to full,
		// and hp is also set to 1 when hpMax is raised to 1.
		hp = hpMax;
		if( atk <= 0 )
		{
			atk = 1;
		}
		if( hpMax <= 0 )
		{
			hpMax = 1;
			hp = 1;
		}

		// These bases are the starting point of every CalcAbility call, so each recalculation
		// starts again from them instead of compounding earlier bonuses.
		baseAtk = atk;
		baseHpMax = hpMax;
		baseMoveSpeed = moveSpeed;
	}

	/// <summary>
	/// ライブダンジョンの英霊作成
	/// </summary>
	/// <param name="chara">Chara.</param>
	/// <param name="card">Card.</param>
	/// <param name="hero">Hero.</param>
	public void CreateLive(CharaInfo chara,CardInfo card,BattleParam hero)
	{
		// Takes names, gender and model from the dungeon character record and every combat stat
		// from an already built hero.
		InitializeLive(chara);

		// Shares the hero's ability list by reference, so abilities added or marked later on
		// either character appear on both.
		_abilityInfos = hero.AbilityInfos;

		cardIndex = chara.idx;
		weaponID = hero.weaponID;
		weaponType = hero.weaponType;
		jobType = hero.jobType;
		areaID = hero.areaID;
		horseID = hero.horseID;
		rarity = hero.rarity;
		summonCost = hero.summonCost;
		bodyRadius = hero.bodyRadius;
		shotSpeed = hero.shotSpeed;
		modelScale = hero.modelScale;
		moveSpeed = hero.moveSpeed;
		attackSpeed = hero.attackSpeed;
		attackCoolTime = hero.attackCoolTime;
		attackerChainRate = hero.attackerChainRate;
		rushDistance = hero.rushDistance;
		attackRadius = hero.attackRadius;
		attackShotSpeed = hero.attackShotSpeed;
		attackShotCoolTime = hero.attackShotCoolTime;
		level = hero.level;
		hp = hero.hp;
		hpMax = hero.hpMax;
		atk = hero.atk;
		// Computed here because weaponID and jobType were just copied from the hero.
		motionID = CharacterFactory.GetMotionID(weaponID,jobType);

		// The hp copied from the hero is replaced here by hpMax, so the new character always
		// starts at full health.
		SetupParam();
	}

	/// <summary>
	/// 英雄の間の同僚作成
	/// </summary>
	/// <param name="chara">Chara.</param>
	/// <param name="card">Card.</param>
	public void CreateHero(CharaInfo chara,CardInfo card,bool pvp = false)
	{
		// A null chara marks a helper; SetLiveAbility and the matching helpers then treat it as
		// having no dungeon character, with matching 100.
		isHelper = (chara == null);

		InitializeHero(card);

		//ライブスキルの追加
		SetLiveAbility(chara);
		SetHeroAbility(card);

		cardIndex = card.idx;

		//メイン武器の変更
		int weapon_id = this.weaponID;
		// The card's main weapon overrides the master weapon; this has to happen before GetHeroHp
		// and GetHeroAttack, which add the hp and ap of this.weaponID.
		int main_weapon = card.main_weapon;
		if( main_weapon > 0 )
		{
			weapon_id = main_weapon;
		}
		this.weaponID = weapon_id;

		//武器
		weaponParameter weapon = DataManager.weapon.get(weapon_id);
		if( weapon != null )
		{
			this.weaponType = weapon.type;
		}

		//弾速
		if( WeaponTypeExt.IsBow(this.weaponType) )
		{
			// Bows get a shot speed of 12, every other weapon type 20.
			shotSpeed = 12f;
		}
		else
		{
			shotSpeed = 20f;
		}

		// Near and far timings, chain rate and rush distance all come from the weapon type's
		// interval_time; with no weapon type the defaults stay.
		if( weaponType != WeaponType.None )
		{
			weaponTypeParameter weapon_type = DataManager.weapon.getType(weaponType);
			//通常の攻撃速度
			attackSpeed = AttackSpeedLevelExt.GetNearMotionTime(weapon_type.interval_time);
			//通常の攻撃後の硬直
			attackCoolTime = AttackSpeedLevelExt.GetNearCoolTime(weapon_type.interval_time);
			//同時押しのキャラが攻撃する時間
			attackerChainRate = AttackSpeedLevelExt.GetAttackerChainRate(weapon_type.interval_time);
			//騎兵ダッシュの距離
			rushDistance = AttackSpeedLevelExt.GetRiderRushDistance(weapon_type.interval_time);

			//遠距離攻撃
			//武器補正
			attackShotSpeed = AttackSpeedLevelExt.GetFarMotionTime(weapon_type.interval_time);
			attackShotCoolTime = AttackSpeedLevelExt.GetFarCoolTime(weapon_type.interval_time);

			// 射撃兵のリーチは固定
			if( JobTypeExt.IsShooter(this.jobType) )
			{
				// Shooters ignore the weapon's range level and always use the Middle near radius.
				var forceAttackRange = AttackRangeLevel.Middle;
				attackRadius =AttackRangeLevelExt.GetNearRadius(forceAttackRange);
			}
			else
			{
				attackRadius = AttackRangeLevelExt.GetNearRadius(weapon_type.range_level);
			}
		}

		// A motion id from the hero master wins; one is derived from weapon and job only when it
		// is 0 or below.
		if( motionID <= 0 )
		{
			//設定されていたらそちらを優先
			motionID = CharacterFactory.GetMotionID( weapon_id,jobType );
		}

		//伝説の装備
		SetWeaponAbility(card.GetWeapon(card.primary_widx));

		// The matching percent scales both stats with integer math: hp 1000 at matching 150 gives
		// 1000 * 150 / 100 = 1500, and hpMax takes the same value.
		int mat = GetMatching(chara,jobType,card.ID);
		hp = GetHeroHp(card,pvp) * mat / 100;
		hpMax = hp;
		atk = GetHeroAttack(card,pvp) * mat / 100;

		// Runs before SetupParam so the base values record whatever the battle settings applied.
		SingletonMonoBehaviour<BattleSettingManager>.Instance.SetSettingAbility(this);

		SetupParam();
	}

	/// <summary>
	/// 敵キャラを作成
	/// </summary>
	/// <param name="info">Info.</param>
	public void CreateEnemy(EnemyInfo info)
	{
		//敵キャラマスタ
		this.InitializeEnemy(info.eneid);

		//体力・攻撃力
		if( !JobTypeExt.IsThief(jobType) )
		{
			// Thieves keep the hp set in InitializeEnemy; other enemies scale the master hp and
			// atk, which InitializeEnemy must already have stored in this.hp and this.atk.
			hp = GetEnemyHp(info);
			hpMax = hp;
			atk = GetEnemyAttack(info);
		}

		//ボスフラグ
		bossFlag = info.boss_flag;

		// Set after InitializeEnemy so the record index is kept alongside the master data.
		cardIndex = info.enemyIdx;

		// ステータスアップ
		SingletonMonoBehaviour<BattleSettingManager>.Instance.SetSettingAbility(this);

		SetupParam();
	}

	/// <summary>
	/// ライブダンジョンキャラパラメーターセット
	/// </summary>
	void InitializeLive( CharaInfo chara )
	{
		int lid = chara.ID;
		liveCharaParameter param = DataManager.live.get(lid);

		cid = param.cid;

		// For cid 1 the display name is the player's own hero name; other characters use the name
		// from the live master.
		if( cid == 1 )
		{
			dispName = DataManager.user.player.heroName;
		}
		else
		{
			dispName = param.name;
		}
		titleName = string.Empty;

		genderType = param.sex;

		modelName = param.model_name;

		// Only identity fields are set here; CreateLive copies the combat stats from the hero
		// afterwards.
		isLive = true;
		isStrong = true;
	}

	/// <summary>
	/// 英雄の間キャラパラメーターセット
	/// </summary>
	/// <param name="hv">Hv.</param>
	void InitializeHero( CardInfo card )
	{
		// The local cid is the card id used for the lookup; this.cid is set from the master record
		// instead.
		int cid = card.ID;
		heroCharaParameter param =DataManager.hero.get(cid);

		dispName = param.name;
		titleName = param.title;
		this.cid = param.cid;
		jobType = param.job_type;

		genderType = param.sex;

		weaponID = param.main_weapon_id;
		subWeaponID = param.sub_weapon_id;
		horseID = param.horse_id;
		areaID = param.area_id;

		rarity = param.rarity;
		level = card.lv;

		//半径
		bodyRadius = 0.1f;

		//移動速度
		switch( jobType )
		{
		// Only Attacker, Rider and Shooter set a move speed; any other job keeps its current
		// moveSpeed, 0 on a new object.
		case JobType.Attacker:
			moveSpeed = 1.8000001f;
			break;
		case JobType.Rider:
			moveSpeed = 2f;
			break;
		case JobType.Shooter:
			moveSpeed = 1.6f;
			break;
		}

		//ガード値
		baseGuardDown = 1;

		modelName = param.model_name;

		//スケール
		modelScale = ( jobType == JobType.Rider ) ? 0.9f : 1f;
		// Riders end at 0.9 * 1.2 = 1.08 and every other job at 1.2.
		modelScale *= 1.2f;

		summonTime = param.summon_time;
		summonCost = param.summon_cost;
		motionID = param.motion_id;

		isHero = true;
		isStrong = true;
	}

	/// <summary>
	/// 敵キャラパラメーターセット
	/// </summary>
	/// <param name="chara_id">Chara id.</param>
	void InitializeEnemy( int chara_id )
	{
		// Fills every field from the enemy record. Abilities are added as it goes, and hp and atk
		// are set here for CreateEnemy to scale.
		enemyParameter param = DataManager.enemy.get(chara_id);
		dispName = param.name;
		titleName = string.Empty;

		cid = param.cid;
		jobType = param.job_type;
		//通常速度
		moveSpeed = param.move_speed;
		shotSpeed = param.shot_speed;

		bodyRadius = param.body_range;
		//通常攻撃
		attackSpeed = param.atk_speed;
		attackCoolTime = param.atk_cool_time;
		//遠距離攻撃
		attackShotSpeed = param.atk_speed;
		// Far attacks reuse the near speed and cool time from the record; enemies have no separate
		// values for them.
		attackShotCoolTime = param.atk_cool_time;

		//攻撃回数
		baseAttackDown = param.attack_down;
		//ガード値
		baseGuardDown = param.guard_down;

		//Enemyのリーチ
		attackRadius = param.atk_range;

		weaponID = param.main_weapon_id;
		weaponParameter weapon = DataManager.weapon.get(weaponID);
		if( weapon != null )
		{
			weaponType = weapon.type;
		}

		subWeaponID = param.sub_weapon_id;

		// Only chain rate and rush distance come from the weapon type; speeds and reach stay as
		// the enemy record gave them.
		if( weaponType != WeaponType.None )
		{
			weaponTypeParameter weapon_type = DataManager.weapon.getType(weaponType);
			if( weapon_type != null )
			{
				//同時押しのキャラが攻撃する時間
				attackerChainRate = AttackSpeedLevelExt.GetAttackerChainRate(weapon_type.interval_time);
				//騎兵ダッシュの距離
				rushDistance = AttackSpeedLevelExt.GetRiderRushDistance(weapon_type.interval_time);
			}
		}

		//指定があれば上書き
		motionID = param.motion_id;
		// A motion id of 0 in the record means none is set, so one is derived from main weapon and
		// job.
		if( motionID == 0 )
		{
			motionID = CharacterFactory.GetMotionID( param.main_weapon_id,param.job_type );
		}

		areaID = param.area_id;
		horseID = param.horse_id;
		rarity = 0;
		level = 0;
		searchRadius = param.search_radius;

		aiType = param.ai_type;

		hp = param.hp;
		// A summon thief always has 1 hp; a GP thief gets twice the party attack, floored, so
		// party attack 350 gives 700.
		if( IsSummonThief() )
		{
			hp = 1;
		}
		else if( IsGPThief() )
		{
			hp = Mathf.FloorToInt( SingletonMonoBehaviour<PlayerManager>.Instance.GetPartyAttack() * 2f );
		}
		hpMax = hp;
		atk = param.ap;
		
		modelName = param.model_name;
		modelScale = param.model_scale;
		// A rider's scale is 0.9 times the record scale, and every enemy is then scaled by 1.2:
		// record scale 1 gives 1.08 for a rider.
		if( jobType == JobType.Rider )
		{
			modelScale = 0.9f * param.model_scale;
		}
		modelScale *= 1.2f;

		isStrong = param.strong_flag;

		// Enemy abilities skip both replacement rules in AddAbility and are only checked for being
		// toggle-only.
		if( param.ability_id != null )
		{
			foreach( int ability in param.ability_id )
			{
				AddAbility(ability,AbilityAddType.Enemy);
			}
		}

		// AIパターン
		aiPatterns = param.ai_pattern;
		// 行動変更タイプ
		changeAiType = param.change_ai_type;
		// A condition is looked up only for positive ids; otherwise changeAiCondition keeps its
		// earlier value.
		if( param.change_ai_condition > 0 )
		{
			changeAiCondition = DataManager.ability.GetCondition(param.change_ai_condition);
		}

		// revive_live_id fills the rewriter id and revive_hero_id the revenant id; IsReviveBoss
		// needs both positive.
		revive_rewriter_id = param.revive_live_id;
		revive_revenant_id = param.revive_hero_id;
	}

	/// <summary>
	/// 相性取得
	/// </summary>
	/// <returns>The job matching.</returns>
	/// <param name="chara">Chara.</param>
	/// <param name="job">Job.</param>
	public static int GetJobMatching(CharaInfo chara, JobType job)
	{
		// A null chara gives the neutral 100. A job other than the three listed gives 0, and the
		// result is clamped to 0..200.
		if (chara == null)
		{
			return 100;
		}

		int job_matching = 0;
		switch (job)
		{
		case JobType.Attacker:
			job_matching = chara.attacker_param;
			break;
		case JobType.Rider:
			job_matching = chara.rider_param;
			break;
		case JobType.Shooter:
			job_matching = chara.shooter_param;
			break;
		}

		job_matching = WcMath.Clamp(job_matching,0,200);

		return job_matching;
	}

	/// <summary>
	/// 相性取得
	/// </summary>
	/// <returns>The matching.</returns>
	/// <param name="chara">Chara.</param>
	/// <param name="card">Card.</param>
	/// <param name="job">Job.</param>
	public static int GetMatching(CharaInfo chara,CardInfo card , JobType job)
	{
		// A null card gives the neutral 100 before any character data is read.
		if( card == null )
		{
			return 100;
		}
		
		return GetMatching(chara,job,card.ID);
	}

	/// <summary>
	/// 相性取得
	/// </summary>
	/// <returns>The matching.</returns>
	/// <param name="chara">Chara.</param>
	/// <param name="job">Job.</param>
	/// <param name="heroCid">Hero cid.</param>
	public static int GetMatching(CharaInfo chara, JobType job , int heroCid )
	{
		if( chara == null )
		{
			return 100;
		}

		// Any positive ancestor bonus is added to the best of the three job values, whatever the
		// job: bonus 20 with 80, 120 and 90 gives 140. Without a bonus the job's own value is
		// used.
		int matching = GetAncestorMatching(chara,heroCid);
		if( matching > 0)
		{
			matching += Mathf.Max(Mathf.Max(chara.attacker_param,chara.rider_param),chara.shooter_param);
		}
		else
		{
			matching = GetJobMatching(chara,job);
		}

		// Clamped to 0..200, so bonus 50 with a best job value of 180 gives 230 and then 200.
		matching = WcMath.Clamp(matching,0,200);
		
		return matching;
	}

	/// <summary>
	/// 祖先相性取得
	/// </summary>
	public static int GetAncestorMatching(CharaInfo chara, int heroCid)
	{
		// Sums the first int of every AncestorMatchingUp effect over abilities unlocked at a
		// positive level; returns 0 for a null chara or level array.
		int matching = 0;
		if (chara != null && chara.ability_lv != null)
		{
			for (int i = 0; i < chara.ability_lv.Length; i++)
			{
				if (chara.ability_lv[i] <= 0)
				{
					continue;
				}
				//アビリティID取得
				int abilityId = DataManager.liveAbility.GetAbilityId(chara.ID, i, chara.ability_lv[i]);
				if (abilityId > 0)
				{
					//アビリティ取得
					abilityParameter ability = DataManager.ability.GetAbility(abilityId);
					if(ability != null)
					{
						//条件チェック
						battleCondition condition = ability.ActiveCondition;
						// Each of the first two condition slots that names a revenant cid must
						// include heroCid, or the ability adds nothing.
						if(condition != null)
						{
							//英霊指定
							if(condition.condition_type[0] == AbilityCondition.RevenantCid)
							{
								if(!DataManager.ability.FindConditionScope(condition.param_i[0],0,heroCid))
								{
									continue;
								}
							}

							if(condition.condition_type[1] == AbilityCondition.RevenantCid)
							{
								if(!DataManager.ability.FindConditionScope(condition.param_i[1],0,heroCid))
								{
									continue;
								}
							}
						}
						
						foreach (abilityEffectParameter effect in ability.Effects)
						{
							if(effect == null)
								continue;
							//相性アップ
							if(effect.ability_effect_type == AbilitySkillType.AncestorMatchingUp)
							{
								matching += effect.GetInt(0);
							}
						}
					}
				}
			}
		}
		return matching;
	}

	/// <summary>
	/// 格付け用の戦闘力を計算
	/// </summary>
	/// <returns></returns>
	public static int GetTotalPower(CardInfo card, CharaInfo chara, JobType job, float addRate = 1f)
	{
		// Returns a ranking power as a weighted mix of HP and ATK, 40% and 60%, adjusted by job,
		// weapon and potential effects and matching, then truncated.
		float total = 0f;		//戦闘力を格納する変数
		float tmpHP = 0f;		//戦闘力の計算に使用する一時的なHPの変数
		float tmpATK = 0f;		//戦闘力の計算に使用する一時的なATKの変数
		float hpDef = 0.4f;		//HPの割合。あわせて1になる
		float atkDef = 0.6f;	//同上

		//加算ステータス値
		int hpAdd = 0;
		int atkAdd = 0;

		//乗算ステータス値
		float hpRate = 1.0f;
		float atkRate = 1.0f;

		//職補正
		//デフォルトは1f
		float jobHp = 1f;

		//職による攻撃力補正
		float synergyBonusAtk = 1.0f;

		//相性による補正率
		float matchingBonus = GetMatching(chara, card, job) / 100f;
		// Shooters divide HP by 0.6 and ATK by 1.1 and Riders divide HP by 0.8; Attackers and
		// other jobs keep 1.
		switch(job)
		{
			case JobType.Attacker:
				//アタッカー補正
				break;

			case JobType.Shooter:
				jobHp = 0.6f;
				synergyBonusAtk = 1.1f;
				break;

			case JobType.Rider:
				jobHp = 0.8f;
				break;
		}

		if (card != null)
		{
			//最大HP・攻撃力
			tmpHP = card.HP;
			tmpATK = card.ATK;

			//エフェクト込みのステータス計算
			GetWeaponEffectHPATK(card, ref hpAdd, ref hpRate, ref atkAdd, ref atkRate);
			
			//ポテンシャル分を加算
			int addHp = 0;
			int addAtk = 0;
			GetPotentialEffectHPATK(card, ref addHp, ref addAtk);
			
			tmpHP += addHp;
			tmpATK += addAtk;
		}

		//ステータスを合計
		atkRate *= addRate;
		// Potential values are added before the job division, weapon flat values after it. Shooter
		// with HP 1000, ATK 500, no effects and matching 100: 1000/0.6*0.4 + 500/1.1*0.6 ≈ 666.7 +
		// 272.7 = 939.4, returned as 939. addRate only scales ATK.
		total = ((tmpHP / jobHp + hpAdd) * hpRate * hpDef + (tmpATK / synergyBonusAtk + atkAdd) * atkRate * atkDef) * matchingBonus;

		if(card != null)
		{
			heroCharaParameter hero = DataManager.hero.get(card.ID);
			// Only heroes with bit 1 of obtain_type set and rarity 5 get the 1.1 factor: 939.4
			// becomes about 1033.
			if( hero != null && (hero.obtain_type & 1) != 0 && hero.rarity == 5)
			{
				//星５英雄は戦闘力10%アップ
				total *= 1.1f;
			}
		}
		
		return (int)total;
	}

	/// <summary>
	/// エフェクト込みのステータスを計算
	/// </summary>
	public static void GetHeroHPATK(CardInfo card, ref int hp, ref int atk)
	{
		//エフェクト分加算するもの
		int hpAdd = 0;
		// Card HP and ATK with weapon and potential effects, flat values first and then rates,
		// truncated; with a null card hp and atk are left unchanged.
		int atkAdd = 0;

		//エフェクト分乗算するもの
		float hpRate = 1.0f;
		float atkRate = 1.0f;

		//各エフェクト込みのステータス
		if (card != null)
		{
			GetEffectHPATK(card, ref hpAdd, ref hpRate, ref atkAdd, ref atkRate);
			
			float calcHP = (card.HP + hpAdd) * hpRate;
			float calcATK = (card.ATK + atkAdd) * atkRate;

			hp = (int)calcHP;
			atk = (int)calcATK;
		}
	}

	/// <summary>
	/// Same as the overload above, but starts from the given current values instead of card.HP and
	/// card.ATK.
	/// </summary>
	public static void GetHeroHPATK(CardInfo card, int currentHp, int currentAtk, ref int hp, ref int atk)
	{
		//エフェクト分加算するもの
		int hpAdd = 0;
		int atkAdd = 0;

		//エフェクト分乗算するもの
		float hpRate = 1.0f;
		float atkRate = 1.0f;

		//各エフェクト込みのステータス
		if (card != null)
		{
			GetEffectHPATK(card, ref hpAdd, ref hpRate, ref atkAdd, ref atkRate);

			float calcHP = (currentHp + hpAdd) * hpRate;
			float calcATK = (currentAtk + atkAdd) * atkRate;

			hp = (int)calcHP;
			atk = (int)calcATK;
		}
	}

	/// <summary>
	/// エフェクト込みの最終的なステータスを計算
	/// </summary>
	public static void GetEffectHPATK(CardInfo card, ref int hpAdd, ref float hpRate, ref int atkAdd, ref float atkRate)
	{
		//各ステータスを初期化
		hpAdd = 0;
		// The accumulators are reset first, so values the caller passed in are discarded; the
		// weapon and then the potential helpers add to them.
		atkAdd = 0;
		hpRate = 1.0f;
		atkRate = 1.0f;
		
		//武器のエフェクトからステータスを返す
		GetWeaponEffectHPATK(card, ref hpAdd, ref hpRate, ref atkAdd, ref atkRate);
		
		//ポテンシャルのエフェクトからステータスを返す
		GetPotentialEffectHPATK(card, ref hpAdd, ref atkAdd);
	}

	/// <summary>
	/// 武器のエフェクトを考慮したステータスを計算する
	/// </summary>
	private static void GetWeaponEffectHPATK(CardInfo card, ref int hpAdd, ref float hpRate, ref int atkAdd, ref float atkRate)
	{
		// Looks only at the weapon at primary_widx and adds to the accumulators without resetting
		// them.
		if (card != null)
		{
			if (card.weapons != null)
			{
				//装備中の武器一件の効果を反映
				CardInfo.WeaponData weapon = card.weapons[card.primary_widx];
				if (weapon != null)
				{
					//武器本体の効果を反映
					weaponParameter param = DataManager.weapon.get(weapon.wid);
					if (param != null)
					{
						atkAdd += param.ap;
						hpAdd += param.hp;
					}

					//武器スキルの効果を反映
					if (weapon.abilities != null)
					{
						foreach (int abilityID in weapon.abilities)
						{
							if (abilityID <= 0)
							{
								continue;
							}

							//スキル取得
							abilityParameter ability = DataManager.ability.GetAbility(abilityID);
							if (ability != null)
							{
								//パラメータアップ効果
								foreach (abilityEffectParameter effect in ability.Effects)
								{
									if (effect != null && effect.ability_effect_type == AbilitySkillType.ParamUp)
									{
										// Rates multiply per effect, so two ParamUp effects of 0.1
										// give atkRate 1.1 * 1.1 = 1.21. ATK uses float slot 0 and
										// HP float slot 3, while flat values use int slots 0 and
										// 1.
										atkRate *= 1.0f + effect.GetFloat(0);
										hpRate *= 1.0f + effect.GetFloat(3);

										atkAdd += effect.GetInt(0);
										hpAdd += effect.GetInt(1);
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// ポテンシャルを考慮したステータスを計算する
	/// </summary>
	private static void GetPotentialEffectHPATK(CardInfo card, ref int hpAdd, ref int atkAdd)
	{
		// Adds the card's potential ATK and HP to whatever the accumulators already hold.
		if (card != null)
		{
			//ポテンシャルの加算値
			atkAdd += card.GetPotentialAttack();
			hpAdd += card.GetPotentialHP();
		}
	}

	/// <summary>
	/// A null card gives 0. The card ATK is replaced in battle by the battle-side value, then
	/// weapon ap and potential attack are added.
	/// </summary>
	private int GetHeroAttack(CardInfo card, bool pvp)
	{
		if( card == null )
		{
			return 0;
		}

		//バトル中はバトル側の値で上書き
		int atk = card.ATK;
		if (TransitionManager.GetInstance().isBattle)
		{
			atk = BattleManagerBridge.GetInstance().GetHeroAttack(card.idx);
		}

		//武器アップ
		weaponParameter weapon = DataManager.weapon.get(weaponID);
		if( weapon != null )
		{
			atk += weapon.ap;
		}

		//ポテンシャル
		atk += card.GetPotentialAttack();

		//PVPだったら30%
		if (SingletonMonoBehaviour<BattleSettingManager>.Instance.PVP && pvp)
		{
			// Cut to 30% only when the battle setting is PVP and pvp is true: 1000 becomes 300.
			atk = Mathf.FloorToInt(atk * 0.3f);
		}

		return atk;
	}

	/// <summary>
	/// 敵の攻撃力を取得
	/// </summary>
	/// <returns>The enemy attack.</returns>
	/// <param name="info">Info.</param>
	private int GetEnemyAttack(EnemyInfo info)
	{
		// Scales the master atk already in this.atk by info.attack as a percent, truncated: atk
		// 200 at 150 gives 300.
		if( info == null )
		{
			return 0;
		}

		int atk = this.atk;
		//パラメータアップ
		atk = (int)(atk * (info.attack / 100f));
		
		return atk;
	}

	/// <summary>
	/// A null card gives 0. In battle the battle-side max hp replaces card.HP; weapon hp and
	/// potential hp are added after either source.
	/// </summary>
	private int GetHeroHp(CardInfo card, bool pvp = false)
	{
		if( card == null )
		{
			return 0;
		}

		//バトル中はバトル側の値で上書き
		int hp = card.HP;
		if (TransitionManager.GetInstance().isBattle)
		{
			hp = BattleManagerBridge.GetInstance().GetHeroHpMax(card.idx);
		}

		//装備品補正
		weaponParameter weapon = DataManager.weapon.get(weaponID);
		if( weapon != null )
		{
			hp += weapon.hp;
		}

		//ポテンシャル
		hp += card.GetPotentialHP();

		//PvPだったら3.3倍
		if (SingletonMonoBehaviour<BattleSettingManager>.Instance.PVP && pvp)
		{
			//マップギミックによる補正
			float gimmick_rate = (DataManager.battle.rule != null) ? DataManager.battle.rule.strength_hp : 1f;
			
			gimmick_rate *= 3.3f;

			// In PvP the map rule's strength_hp, or 1 without a rule, is multiplied by 3.3. The
			// product is taken in decimal and truncated by ToInt32, so hp 1000 at rule 1 gives
			// 3300.
			decimal param = new decimal(gimmick_rate);
			hp = decimal.ToInt32(new decimal(hp) * param);
		}
		
		return hp;
	}

	/// <summary>
	/// 敵のHPを取得
	/// </summary>
	/// <returns>The enemy hp.</returns>
	/// <param name="info">Info.</param>
	private int GetEnemyHp(EnemyInfo info)
	{
		// Scales the master hp in this.hp by info.hp as a percent, truncated, then by the map
		// rule's strength_hp: hp 1000 at 120 and rule 1.5 gives 1800.
		if( info == null )
		{
			return 0;
		}

		int hp = this.hp;
		//パラメータアップ
		hp = (int)(hp * (info.hp / 100f));

		//マップギミックによる補正
		float gimmick_rate = (DataManager.battle.rule != null) ? DataManager.battle.rule.strength_hp : 1f;
		decimal param = new decimal(gimmick_rate);
		hp = decimal.ToInt32(new decimal(hp) * param);

		
		return hp;
	}

	/// <summary>
	/// スキルをセット (ライブダンジョン)
	/// </summary>
	/// <param name="chara">Chara.</param>
	void SetLiveAbility(CharaInfo chara)
	{
		// Adds each unlocked dungeon ability, level above 0 and a resolved id, as a Live ability.
		if(chara == null || chara.ability_lv == null)
		{
			return;
		}

		for (int i = 0; i < chara.ability_lv.Length; i++)
		{
			if(chara.ability_lv[i] > 0 )
			{
				int abilityId = DataManager.liveAbility.GetAbilityId(chara.ID,i,chara.ability_lv[i]);
				if(abilityId > 0)
				{
					AddAbility(abilityId,AbilityAddType.Live);
				}
			}
		}
	}

	/// <summary>
	/// ユニット固有のスキル追加(個別バトル)
	/// </summary>
	/// <param name="card"></param>
	void SetHeroAbility(CardInfo card)
	{
		// Card skills are added as Hero abilities and event abilities during battle as GreatBattle
		// abilities.
		if( card == null )
		{
			return;
		}

		//カード持ちスキル
		if( card.skillid != null )
		{
			foreach( int ability in card.skillid )
			{
				AddAbility(ability,AbilityAddType.Hero);
			}
		}

		//ポテンシャル
		for( int i = 0 ; i < card.potentialSlotCount ; i++ )
		{
			int lv = card.GetPotentialLv(i);
			if( lv > 0 )
			{
				abilityParameter param = card.GetPotentialAbility(i);

				// Only slots with a positive level and an ability whose type does not pass
				// IsPotential go through AddAbility's Potential rule.
				if( param != null && !param.ability_type.IsPotential() )
				{
					AddAbility(param.ability_id,AbilityAddType.Potential);
				}
			}
		}

		//イベントスキル
		if( TransitionManager.GetInstance().isBattle )
		{
			BattleManagerBridge bm = BattleManagerBridge.GetInstance();
			List<int> eventAbilityList = bm.GetEventAbility();

			foreach( int abilityId in eventAbilityList )
			{
				AddAbility(abilityId,AbilityAddType.GreatBattle);
			}
		}
	}

	/// <summary>
	/// 武器固有アビリティ設定
	/// </summary>
	/// <param name="weapon"></param>
	void SetWeaponAbility( CardInfo.WeaponData weapon )
	{
		
		// Weapon abilities go through AddAbility's group rule, so they only upgrade an entry
		// already in the list.
		if( weapon != null )
		{
			if( weapon.abilities != null)
			{
				foreach( int ability in weapon.abilities )
				{
					AddAbility(ability,AbilityAddType.Weapon);
				}
			}
		}
	}

	/// <summary>
	/// スキルの支援を計算
	/// </summary>
	/// <param name="effects">Effects.</param>
	public void CalcAbility(List<AbilityEffect> effects)
	{
		//最終パラメータ
		int atk = this.baseAtk;
		// Starts from the SetupParam bases on every call, so calling it again with the same
		// effects gives the same result.
		int hp = this.baseHpMax;
		float speed = this.baseMoveSpeed;

		int attackDown = 0;
		int guardDown = 0;
		float defense = 1f;

		int attackFlag = 0;
		int guardFlag = 0;

		float abHP = 1f;
		float pushPower = 0f;
		float abAtk = 1f;

		//敵の数による補正
		float abEnemyAtk = 1f;
		float abEnemyDef = 1f;
		float abEnemySpeed = 1f;
		float abEnemyHP = 1f;

		//敵の数による補正の上限・下限
		float abEnemyAtkMax = 0f;
		float abEnemyDefMin = 0f;
		float abEnemySpeedMax = 0f;
		float abEnemyHPMax = 0f;

		bool is_start_atk_rate = false;
		float start_atk_rate = 0.5f;
		float start_atk_rate_min = 0.1f;
		float start_atk_rate_max = 0.9f;

		//パッシブ含めて全部回す
		for(int i=0;i<effects.Count;i++)
		{
			// Effects whose AbilityInfo is disabled, including ones marked by RemoveAbility, are
			// skipped.
			AbilityEffect effect = effects[i];

			//エフェクト無効化
			if(effect._info.Enable == false)
			{
				continue;
			}

			abilityEffectParameter param = effect._param;
			switch(param.ability_effect_type)
			{
			// Flat values add up and rates multiply: two effects with float slot 0 of 0.1 give
			// abAtk 1.21. Defense is multiplied by 1 minus float slot 1.
			case AbilitySkillType.ParamUp:
				atk += param.GetInt(0);
				hp += param.GetInt(1);
				abAtk *= 1f + param.GetFloat(0);
				defense *= 1f - param.GetFloat(1);
				speed *= 1f + param.GetFloat(2);
				abHP *= 1f + param.GetFloat(3);
				attackDown += param.attack_down;
				guardDown += param.guard_down;
				pushPower += param.push_power;
				break;
			// The count goes inside one factor: 3 targets at 0.1 give 1 + 0.3 = 1.3, not 1.1
			// cubed.
			case AbilitySkillType.ParamUpPartyTargetCount:
			{
				//対象キャラの数だけ効果
				int count = CharaAbility.GetTargetCount(param.target);
				atk += param.GetInt(0) * count;
				hp += param.GetInt(1) * count;
				abAtk *= 1f + param.GetFloat(0) * count;
				defense *= 1f - param.GetFloat(1) * count;
				speed *= 1f + param.GetFloat(2) * count;
				abHP *= 1f + param.GetFloat(3) * count;
				attackDown += param.attack_down * count;
				guardDown += param.guard_down * count;
				pushPower += param.push_power * count;
			}
				break;
			// Rates go into separate enemy-count factors that are capped after the loop. Atk,
			// speed and hp keep the largest non-zero cap; defense takes the first non-zero floor,
			// then the smallest.
			case AbilitySkillType.ParamUpEnemyCount:
			{
				//敵チーム全員の数だけ効果
				abEnemyCount ec = ((abEnemyCount)effect._ability);
				int count = ec.EnemyCount;
				atk += param.GetInt(0) * count;
				hp += param.GetInt(1) * count;
				abEnemyAtk *= 1f + param.GetFloat(0) * count;
				abEnemyDef *= 1f - param.GetFloat(1) * count;
				abEnemySpeed *= 1f + param.GetFloat(2) * count;
				abEnemyHP *= 1f + param.GetFloat(3) * count;

				float rate = param.GetFloat(4);
				float rate2 = param.GetFloat(5);
				float rate3 = param.GetFloat(6);
				float rate4 = param.GetFloat(7);

				if( rate != 0f )
				{
					abEnemyAtkMax = Mathf.Max(abEnemyAtkMax, rate);
				}
				if( rate2 != 0f )
				{
					if( abEnemyDefMin == 0f)
					{
						abEnemyDefMin = rate2;
					}
					else
					{
						abEnemyDefMin = Mathf.Min(abEnemyDefMin, rate2);
					}
				}
				if( rate3 != 0f )
				{
					abEnemySpeedMax = Mathf.Max(abEnemySpeedMax, rate3);
				}
				if( rate4 != 0f )
				{
					abEnemyHPMax = Mathf.Max(abEnemyHPMax, rate4);
				}

				attackDown += param.attack_down * count;
				guardDown += param.guard_down * count;
				pushPower += param.push_power * count;
			}
				break;
			case AbilitySkillType.AttackFlag:
				attackFlag |= param.attack_flag;
				break;
			case AbilitySkillType.GuardFlag:
				guardFlag |= param.guard_flag;
				break;
			// Every effect adds to a start rate of 0.5. The first sets the bounds; later ones can
			// only widen them, the minimum falling and the maximum rising.
			case AbilitySkillType.RewriterAttackRate:
			{
				start_atk_rate += param.GetFloat(0);
				if( is_start_atk_rate )
				{
					start_atk_rate_min = System.Math.Min( start_atk_rate_min , param.GetFloat(1));
					start_atk_rate_max = System.Math.Max( start_atk_rate_max , param.GetFloat(2));
				}
				else
				{
					start_atk_rate_min = param.GetFloat(1);
					start_atk_rate_max = param.GetFloat(2);
				}
				is_start_atk_rate = true;
			}
				break;
			}
		}

		//敵の数による補正の上限・下限
		if( abEnemyAtkMax != 0f )
		{
			// A zero cap means no cap: 5 enemies at 0.1 give 1.5, and a cap of 1.3 cuts it to 1.3.
			abEnemyAtk = Mathf.Min(abEnemyAtk, abEnemyAtkMax);
		}
		if( abEnemyDefMin != 0f )
		{
			abEnemyDef = Mathf.Max(abEnemyDef, abEnemyDefMin);
		}
		if( abEnemySpeedMax != 0f )
		{
			abEnemySpeed = Mathf.Min(abEnemySpeed, abEnemySpeedMax);
		}
		if( abEnemyHPMax != 0f )
		{
			abEnemyHP = Mathf.Min(abEnemyHP, abEnemyHPMax);
		}

		// The capped enemy-count factors join the normal ones only after all caps are applied.
		abAtk *= abEnemyAtk;
		defense *= abEnemyDef;
		speed *= abEnemySpeed;
		abHP *= abEnemyHP;

		// hpMax changes but current hp is not touched here; the hpMax setter keeps inv_hpMax in
		// step.
		hp = Mathf.FloorToInt(hp*abHP);
		this.atk = Mathf.FloorToInt(atk*abAtk);
		hpMax = hp;
		this.defense = defense;

		moveSpeed = speed;
		this.attackFlag = attackFlag;
		this.guardFlag = guardFlag;

		this.attackDown = attackDown;
		this.guardDown = guardDown;
		guardPushPower = pushPower;

		if(isLive)
		{
			// Only dungeon characters use the start rate. One effect of +0.2 with bounds 0.1 and
			// 0.6 gives 0.7, clamped to 0.6, so atk is multiplied by 0.6.
			start_atk_rate = WcMath.Clamp(start_atk_rate,start_atk_rate_min,start_atk_rate_max);
			this.atk = Mathf.FloorToInt(this.atk * start_atk_rate);
		}

		//桁溢れ対策
		if(this.atk <= 0)
		{
			// A floored result of 0 or below, or one that overflowed, is raised to 1, as
			// SetupParam does.
			this.atk = 1;
		}
		if( hpMax <= 0 )
		{
			hpMax = 1;
		}

		//PVPの移動速度は基礎移動速度以上にはならないように制限
		if (SingletonMonoBehaviour<BattleSettingManager>.Instance.PVP && IsEnemy())
		{
			// In PvP an enemy's speed is clamped to 0..1.5 times its base speed: base 2 gives a
			// ceiling of 3.
			this.moveSpeed = Mathf.Clamp(this.moveSpeed, 0.0f, this.baseMoveSpeed * 1.5f);
		}
	}
}
