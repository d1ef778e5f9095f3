/*
 * Holds battle-wide switches and applies rule and special-event data to characters. The switches
 * cover PVP, wave heal, heal and revive rates, battle points, treasure and support. Awake switches
 * to arena values when a great battle transition is active. InitRule loads rules from the battle's
 * rule set and applies any PVP rule. SetSummonRule and SetSettingAbility read the same _rules
 * list, so they rely on InitRule having run first. SetSettingAbility adds rule abilities filtered
 * by scope and regulation, then event abilities and HP and attack multipliers for player
 * characters.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using static MapConstants;

/// <summary>
/// バトル設定関連のマネージャー.
/// </summary>
public class BattleSettingManager : SingletonMonoBehaviour<BattleSettingManager>
{
	//PVPか？.
	public bool PVP = false;
	//波開始時のHP自動回復.
	public bool WaveHeal = true;
	//回復率.
	public float HealRate = 1f;
	//復活率.
	public float ResurrectRate = 1f;
	//バトルポイント.
	public bool BattlePoint = true;
	//宝箱.
	public bool Treasure = true;
	//サポート遊撃.
	public bool Support = true;
	//しまとらボーナス
	public int ShimatoraBonus = 3;

	/// <summary>
	/// Only InitRule fills this list, and each call appends to it without clearing it.
	/// </summary>
	List<battleRule> _rules = new List<battleRule>();

	void Awake()
	{
		// Arena settings turn off wave heal, battle points, treasure and support, and halve the
		// heal and revive rates.
		if (GreatBattle.TransitionManager.GetInstance().isBattle)
			SetGreatBattle();
	}

	/// <summary>
	/// 闘技場用の設定.
	/// </summary>
	void SetGreatBattle()
	{
		WaveHeal = false;
		HealRate = 0.5f;
		ResurrectRate = 0.5f;
		BattlePoint = false;
		Treasure = false;
		Support = false;
	}

	/// <summary>
	/// PVP用の設定.
	/// </summary>
	void SetPVP()
	{
		PVP = true;
		BattlePoint = false;
		Treasure = false;
		Support = false;
	}

	/// <summary>
	/// デモムービーバトル用の設定.
	/// </summary>
	public void SetDemoBattle()
	{
		BattlePoint = false;
		Treasure = false;
	}

	/// <summary>
	/// ルールの初期化.
	/// </summary>
	public void InitRule()
	{
		int ruleSetId = DataManager.battle.rule_set_id;
		// A rule set id of zero or below loads nothing, but the PVP pass still runs over the
		// current list.
		if(ruleSetId > 0)
		{
			battleRuleSet ruleSetData = DataManager.ability.GetRuleSet(ruleSetId);
			if(ruleSetData != null && ruleSetData.rule_ids != null)
			{
				foreach(int ruleId in ruleSetData.rule_ids)
				{
					// Non-positive ids and ids with no data are skipped without error.
					if(ruleId > 0)
					{
						battleRule ruleData = DataManager.ability.GetRule(ruleId);
						if(ruleData != null)
						{
							_rules.Add(ruleData);
						}
					}
				}
			}
		}

		SetPVRRule();
	}


	/// <summary>
	/// ルールの初期化.
	/// </summary>
	public void SetPVRRule()
	{
		if(_rules == null)
		{
			return;
		}

		foreach(battleRule rule in _rules)
		{
			// Only PVP rules act here. Each one found calls SetPVP and refreshes the interface
			// settings.
			switch(rule.type_id)
			{
			case RuleType.PVP:
				SetPVP();
				SingletonMonoBehaviour<InterfaceManager>.Instance.SetBattleSetting();
				break;		
			}

		}
	}

	/// <summary>
	/// ルールの初期化.
	/// </summary>
	public void SetSummonRule()
	{
		if(_rules == null)
		{
			return;
		}

		foreach(battleRule rule in _rules)
		{
			switch(rule.type_id)
			{
			// Each SummonAdd rule adds its first parameter to the summon count, so two such rules
			// stack.
			case RuleType.SummonAdd:
				SingletonMonoBehaviour<SummonManager>.Instance.AddCount(rule.GetParam(0));
				break;		
			}

		}
	}

	/// <summary>
	/// ルールに従ってボーナスをセットする.
	/// </summary>
	public void SetSettingAbility(BattleParam param)
	{
		// Rule abilities are added before special event abilities.
		SetRuleAbility(param);
		SetSpecialAbility(param);
	}

	/// <summary>
	/// Read from the hundreds digit of a rule scope for player characters. Values other than 1, 2
	/// or 3 leave the scope check false.
	/// </summary>
	enum PlayerScopeType
	{
		All = 1,			//全キャラ適用.
		IgnoreHelper,		//ヘルパー以外適用.
		Helper,				//ヘルパーのみ.
		None = 9,			//効果なし.
	}

	/// <summary>
	/// Read from the tens digit of a rule scope for enemies. 9, or any value not listed, gives
	/// false.
	/// </summary>
	enum EnemyScopeType
	{
		All = 1,			//全ての敵に適用.
		BigBoss,			//大ボスのみ.
		BigOrMiddleBoss,	//中ボス以上に適用.
		IgnoreBigBoss,		//大ボス以外に適用.
		None = 9,			//効果なし.
	}

	public enum RuleType
	{
		Ability = 1,
		BattleTime,
		SummonAdd,
		PVP,
	}

	/// <summary>
	/// ルール能力.
	/// </summary>
	void SetRuleAbility(BattleParam param)
	{
		if(_rules == null)
		{
			return;
		}

		foreach(battleRule rule in _rules)
		{
			if(rule.type_id != RuleType.Ability)
			{
				continue;
			}

			// Scope packs player and enemy targeting into decimal digits, decoded by CheckScope.
			// Zero or below disables the rule.
			int scope = rule.GetParam(0);
			battleRegulation regulation = rule.regulation;
			int aid = rule.ability_id;
			if(scope <= 0)
			{
				continue;
			}

			if(!CheckScope(scope, param))
			{
				continue;
			}

			if(!CheckRegulation(regulation, param))
			{
				continue;
			}

			// The ability is granted only when both the scope check and the regulation check pass.
			param.AddAbility(aid, AbilityAddType.Rule);
		}
	}

	/// <summary>
	/// 特殊イベント能力.
	/// </summary>
	void SetSpecialAbility(BattleParam param)
	{
		// Special event effects apply only to player-side characters that are not helpers.
		if(param.IsEnemy() || param.IsHelper())
		{
			return;
		}
		int eventId = -1;
		// This default is used when startInfo is missing or the map type is not listed. If
		// startInfo is missing, eventId also stays -1.
		DispTDEventInfo.EventType eventType = DispTDEventInfo.EventType.DailyBattle;
		if (DataManager.battle.startInfo != null) {
			eventId = DataManager.battle.startInfo.eventId;
			switch (DataManager.battle.startInfo.mapType) {
			case MapType.ChainStory: eventType = DispTDEventInfo.EventType.ChainStory; break;
			case MapType.Raid:
			case MapType.RaidBook: eventType = DispTDEventInfo.EventType.Raid; break;
			case MapType.GreatBattle:	eventType = DispTDEventInfo.EventType.GreatBattle; break;
			}
		}

		battleSpecialEffect data = DataManager.ability.FindSpecialEffect(eventType, eventId, param.cid);
		if(data == null)
		{
			return;
		}
		if(data.ability_id > 0)
		{
			param.AddAbility(data.ability_id, AbilityAddType.Special);
		}
		if(data.hp_rate != 1f)
		{
			// Scales current HP and resets max HP to the result, so 1000 HP at rate 1.5 gives 1500
			// for both. FloorToInt rounds down, so 999 at rate 0.5 gives 499.
			param.hp = Mathf.FloorToInt(param.hp * data.hp_rate);
			param.hpMax = param.hp;
		}
		if(data.atk_rate != 1f)
		{
			param.atk = Mathf.FloorToInt(param.atk * data.atk_rate);
		}
	}

	/// <summary>
	/// 対象範囲の確認.
	/// </summary>
	bool CheckScope(int scope, BattleParam param)
	{
		bool flag = false;
		if(param.IsPlayer())
		{
			// For scope 213, players read team 2 (IgnoreHelper) and enemies read (213 % 100) / 10
			// = 1 (All). The ones digit is not read.
			int team = scope / 100;
			PlayerScopeType pType = (PlayerScopeType)team;

			switch(pType)
			{
			case PlayerScopeType.All:		flag = true; break;
			case PlayerScopeType.IgnoreHelper:	flag = !param.IsHelper(); break;
			case PlayerScopeType.Helper:	flag = param.IsHelper(); break;
			}
		}
		else
		{
			int type = (scope % 100) / 10;
			EnemyScopeType eType = (EnemyScopeType)type;

			switch(eType)
			{
			case EnemyScopeType.All:		flag = true; break;
			case EnemyScopeType.BigBoss:	flag = (param.bossFlag == BossFlag.Big); break;
			case EnemyScopeType.BigOrMiddleBoss:	flag = (param.bossFlag == BossFlag.Middle || param.bossFlag == BossFlag.Big); break;
			case EnemyScopeType.IgnoreBigBoss:	flag = (param.bossFlag != BossFlag.Big); break;
			}
		}

		return flag;
	}

	/// <summary>
	/// 制限の確認.
	/// </summary>
	bool CheckRegulation(battleRegulation regulation, BattleParam param)
	{
		if(regulation == null)
		{
			return true;
		}

		// Each check passes when its entry is null or disabled, so only enabled entries restrict
		// the character.
		return (
			CheckRarity(regulation.rarity, param.rarity) &&
			CheckJob(regulation.job_type, param.jobType) &&
			CheckWeapon(regulation.weapon_type, param.weaponType) &&
			CheckGender(regulation.sex, param.genderType) &&
			CheckArea(regulation.area, param.areaID) &&
			CheckCid(regulation.hero_character, param.cid)
		);
	}

	/// <summary>
	/// レアリティ確認.
	/// </summary>
	bool CheckRarity(BattleRegulationData data, int rarity)
	{
		if(data == null || !data.IsEnable())
		{
			return true;
		}

		return data.IsValid(rarity);
	}

	/// <summary>
	/// 持ち味確認.
	/// </summary>
	bool CheckJob(BattleRegulationData data, JobType job)
	{
		if(data == null || !data.IsEnable())
		{
			return true;
		}

		bool chk = ((int)job == data.val);

		// IsOnly decides whether a match is required or excluded.
		return (data.IsOnly()) ? chk : !chk;
	}

	/// <summary>
	/// 種族確認.
	/// </summary>
	bool CheckWeapon(BattleRegulationData data, WeaponType weapon)
	{
		if(data == null || !data.IsEnable())
		{
			return true;
		}

		// The weapon matches when its numeric value appears in id_list.
		bool chk = Enumerable.Contains(data.id_list, (int)weapon);

		return (data.IsOnly()) ? chk : !chk;
	}

	/// <summary>
	/// 性別確認.
	/// </summary>
	bool CheckGender(BattleRegulationData data, GenderType gender)
	{
		if(data == null || !data.IsEnable())
		{
			return true;
		}

		// Unlike the other checks, gender ignores IsOnly and requires an exact match whenever the
		// entry is enabled.
		return ((int)gender == data.val);
	}

	/// <summary>
	/// 時代確認.
	/// </summary>
	bool CheckArea(BattleRegulationData data, AreaID area)
	{
		if(data == null || !data.IsEnable())
		{
			return true;
		}

		bool chk = ((int)area == data.val);

		return (data.IsOnly()) ? chk : !chk;
	}

	/// <summary>
	/// Cid確認.
	/// </summary>
	bool CheckCid(BattleRegulationData data, int cid)
	{
		if(data == null || !data.IsEnable())
		{
			return true;
		}

		bool chk = Enumerable.Contains(data.id_list, cid);

		return (data.IsOnly()) ? chk : !chk;
	}
}
