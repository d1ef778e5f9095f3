/*
 * Runs the party-wide special-ability sequence in battle. Initialize records whether each player
 * hero may use the ability and collects the living heroes that hold one. UseMusou marks the
 * sequence finished, clears the per-hero flags and starts the cut-in. StartSkill builds one skill
 * object per ability, merges and orders them through MusouSkillUtil.Sort and applies any power-up
 * bonus. ExecSkill is then called each frame with a shared clock until every skill reports
 * finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MusouManager : SingletonMonoBehaviour<MusouManager>
{
	/// <summary>
	/// Per-hero record. awakening is 1 when the hero qualified in Initialize, and 0 otherwise or
	/// after UseMusou.
	/// </summary>
	public class MusouResult
	{
		public long heroIdx;

		public int awakening;
	}

	/// <summary>
	/// Heroes that qualified in Initialize. They are filtered by IsAlive at each use, so dead
	/// heroes stay listed but are skipped.
	/// </summary>
	private List<CharaBehavior> _musouPlayers = new List<CharaBehavior>();

	private List<MusouSkillBase> _skills = new List<MusouSkillBase>();

	private List<MusouResult> _results = new List<MusouResult>();

	private bool _isFinished;

	/// <summary>
	/// Clock shared by all skills. It is reset in StartSkill and advanced in ExecSkill, and each
	/// skill's timing is measured against it.
	/// </summary>
	private float _skillTime;

	public bool IsFinished => _isFinished;

	public List<MusouResult> Result => _results;

	public void Initialize()
	{
		List<CharaBehavior> players = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
		foreach (CharaBehavior item in players)
		{
			MusouResult musouResult = new MusouResult();
			musouResult.heroIdx = item._heroWork._battleParam.cardIndex;
			musouResult.awakening = 0;
			bool flag = true;
			if (GreatBattle.TransitionManager.GetInstance().isBattle)
			{
				flag = GreatBattle.BattleManagerBridge.GetInstance().CanAwakening(item);
			}
			if (flag && item.IsAlive())
			{
				// A hero with two special abilities is still added only once.
				foreach (AbilityInfo abilityInfo in item._heroWork._battleParam.AbilityInfos)
				{
					if (abilityInfo.Param.ability_type == AbilityType.Musou)
					{
						_musouPlayers.Add(item);
						musouResult.awakening = 1;
						break;
					}
				}
			}
			// A record is added for every player, qualified or not, so CanMusou(long) can look up
			// any hero.
			_results.Add(musouResult);
		}
		if (IsEnableMusou())
		{
			if (DataManager.battle.awake_flag)
			{
				InterfaceManager.Instance.GetMusouGauge().ForbidMusou();
				return;
			}
			InterfaceManager.Instance.GetMusouCutIn().Preload();
			Sound.SE.PlaySE("SE_BATTLE_SECRET_OK");
		}
	}

	public bool IsEnableMusou()
	{
		return _musouPlayers.Any((CharaBehavior pl) => pl.IsAlive());
	}

	/// <summary>
	/// Only the tutorial lock and the finished flag decide this; it does not check for a living
	/// eligible hero.
	/// </summary>
	public bool CanMusou()
	{
		if (SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsMusouDisable)
		{
			return false;
		}
		return !IsFinished;
	}

	public List<CharaBehavior> GetMusouPlayers()
	{
		return _musouPlayers.Where((CharaBehavior pl) => pl.IsAlive()).ToList();
	}

	public void PlayVoice()
	{
		List<CharaBehavior> list = (from pl in _musouPlayers
			where pl.IsAlive() && !pl.IsHelperSummon
			select pl).ToList();
		if (list.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, list.Count);
			int cid = list[index]._liveWork._battleParam.cid;
			Sound.Voice.PlayVoice(cid, "btl_awake");
		}
	}

	public bool CanMusou(long index)
	{
		foreach (MusouResult result in _results)
		{
			if (result.heroIdx == index)
			{
				return result.awakening > 0;
			}
		}
		return false;
	}

	public void UseMusou()
	{
		// With no qualified hero alive this returns early and IsFinished stays false.
		if (!IsEnableMusou())
		{
			return;
		}
		_isFinished = true;
		List<CharaBehavior> players = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
		foreach (CharaBehavior player in players)
		{
			if (player.IsAlive())
			{
				// Only living players have their flag cleared; dead heroes keep theirs.
				MusouResult musouResult = _results.Find((MusouResult a) => a.heroIdx == player._heroWork._battleParam.cardIndex);
				musouResult.awakening = 0;
			}
		}
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetMusouCutIn().StartCutIn();
		SingletonMonoBehaviour<RecordManager>.Instance.ExecMusou();
	}

	public void StartSkill()
	{
		_skillTime = 0f;
		_skills.Clear();
		foreach (CharaBehavior musouPlayer in _musouPlayers)
		{
			if (!musouPlayer.IsAlive())
			{
				continue;
			}
			// Unlike Initialize, every matching ability adds a skill here, so a hero with two such
			// abilities yields two skills.
			foreach (AbilityInfo abilityInfo in musouPlayer._heroWork._battleParam.AbilityInfos)
			{
				if (abilityInfo.Param.ability_type == AbilityType.Musou)
				{
					MusouSkillBase musouSkillBase = AddSkill(musouPlayer, abilityInfo);
					if (musouSkillBase != null)
					{
						musouSkillBase.Ability = abilityInfo;
						_skills.Add(musouSkillBase);
					}
				}
			}
		}
		MusouSkillUtil.Sort(_skills);
		IEnumerable<MusouSkillBase> source = from a in _skills
			where a.GetType() == typeof(MusouSkillPowerUp)
			select a;
		// Power-up rates add together. Blessings of 0.2 and 0.3 give 1.5, and every skill receives
		// PowerUp(1.5, 2).
		float powerUp = 1f + source.Sum((MusouSkillBase a) => ((MusouSkillPowerUp)a).PowerUpRate);
		int powerUpCount = source.Count();
		if (powerUp > 1f)
		{
			_skills.ForEach(delegate(MusouSkillBase a)
			{
				a.PowerUp(powerUp, powerUpCount);
			});
		}
	}

	private MusouSkillBase AddSkill(CharaBehavior player, AbilityInfo info)
	{
		MusouSkillBase musouSkillBase = null;
		if (info == null)
		{
			return musouSkillBase;
		}
		// Effect 0 supplies the main rate and flat value. Effect 1 feeds only the debuffs of the
		// three attack types.
		abilityEffectParameter abilityEffect = info.Param.Effects[0];
		abilityEffectParameter abilityEffect2 = info.Param.Effects[1];
		// Priority fixes the order after Sort: power-up, resurrection, heal, debuff attacks,
		// blow-away attack, then summon. An unlisted type returns null and StartSkill drops it.
		switch (info.Param.GetMusouType())
		{
		case MusouType.Syukuhuku:
			musouSkillBase = new MusouSkillPowerUp
			{
				Parent = player,
				Priority = 1,
				PowerUpRate = abilityEffect.GetFloat(0)
			};
			break;
		case MusouType.Saiki:
			musouSkillBase = new MusouSkillResurrection
			{
				Parent = player,
				Priority = 2,
				ResurrectHpRate = abilityEffect.GetFloat(0),
				ResurrectHp = abilityEffect.GetInt(0)
			};
			break;
		case MusouType.Jiai:
			musouSkillBase = new MusouSkillHeal
			{
				Parent = player,
				Priority = 3,
				HealHpRate = abilityEffect.GetFloat(0),
				HealHp = abilityEffect.GetInt(0),
				HealHpRateMax = abilityEffect.GetFloat(1),
				HealHpMax = abilityEffect.GetInt(1)
			};
			break;
		case MusouType.Meikai:
		case MusouType.Shiden:
		case MusouType.Engoku:
		{
			MusouSkillAttack obj = new MusouSkillAttack
			{
				Parent = player,
				Priority = 4,
				DamageRate = abilityEffect.GetFloat(0),
				Damage = abilityEffect.GetInt(0)
			};
			if (abilityEffect2 != null)
			{
				obj.AttackDown = abilityEffect2.GetFloat(0);
				obj.DefenseDown = abilityEffect2.GetFloat(1);
				obj.SpeedDown = abilityEffect2.GetFloat(2);
				obj.Time = abilityEffect2.GetFloat(3);
			}
			musouSkillBase = obj;
			break;
		}
		case MusouType.Gouran:
			musouSkillBase = new MusouSkillAttack
			{
				Parent = player,
				Priority = 5,
				DamageRate = abilityEffect.GetFloat(0),
				Damage = abilityEffect.GetInt(0),
				BlowAway = true
			};
			break;
		case MusouType.Kourin:
			musouSkillBase = new MusouSkillSummon
			{
				Parent = player,
				Priority = 6,
				StartSkillTime = 0.1f
			};
			break;
		}
		return musouSkillBase;
	}

	public bool ExecSkill()
	{
		_skillTime += PauseManager.GetDeltaTime();
		// Each skill gets its position and the total count so it can stagger its start and shorten
		// the last one's end.
		for (int i = 0; i < _skills.Count; i++)
		{
			_skills[i].Execute(i, _skills.Count, _skillTime);
		}
		// Finished only when all skills are; an empty list finishes at once.
		if (_skills.Any((MusouSkillBase a) => !a.IsFinished()))
		{
			return false;
		}
		return true;
	}

	public void SkipTime()
	{
		// Jumps to the next multiple of 2, the stagger step. 3.5 becomes 4, and an exact 4 becomes
		// 6.
		float num = _skillTime % 2f;
		_skillTime = _skillTime + 2f - num;
	}
}
