/*
 * Damage skill that hits every targetable enemy once when it starts and applies the debuff values.
 * The blow-away variant also pushes eligible human enemies into a knock-back state. After that it
 * refreshes enemy status each frame and advances the knock-backs until each one reports done.
 */
using System.Collections.Generic;
using UnityEngine;

internal class MusouSkillAttack : MusouSkillBase
{
	public float DamageRate
	{
		get;
		set;
	}

	public int Damage
	{
		get;
		set;
	}

	public float AttackDown
	{
		get;
		set;
	}

	public float DefenseDown
	{
		get;
		set;
	}

	public float SpeedDown
	{
		get;
		set;
	}

	public float Time
	{
		get;
		set;
	}

	public bool BlowAway
	{
		get;
		set;
	}

	private List<exBlowAway> _blowAways;

	private PauseUpdater _pauseUpdater;

	public override void PowerUp(float rate, int count)
	{
		// Both parts scale by the summed rate. At 1.5, a rate of 0.8 and a flat 100 become 1.2 and
		// 150.
		DamageRate *= rate;
		Damage = Mathf.FloorToInt((float)Damage * rate);
	}

	protected override void StartSkill()
	{
		if (BlowAway)
		{
			_blowAways = new List<exBlowAway>();
			_pauseUpdater = new PauseUpdater();
			// One updater is created and handed to each launched enemy's motion, so their motions
			// share it.
			_pauseUpdater.Start(5f, 0f, 1f);
		}
		int num = Parent._heroWork._battleParam.baseAtk;
		// Base attack times the rate, floored, plus the flat value. 200 attack, rate 1.5 and flat
		// 50 give 350.
		num = Mathf.FloorToInt((float)num * DamageRate) + Damage;
		List<CharaBehavior> enemies = SingletonMonoBehaviour<CharacterManager>.Instance.GetEnemies();
		foreach (CharaBehavior item in enemies)
		{
			if (item.IsTargetable())
			{
				int mask = Constants.AddAttackFlag(0, AttackFlag.Musou);
				CharaBehavior.AttackOther(DamageType.Skill, item, num, 0f, 0, mask, 0);
				SoundUtil.PlaySE("SE_BATTLE_ATTACK_01", item._transform.position, 1f, loop: false);
				item._support.SetSupport(AttackDown, DefenseDown, SpeedDown, Time, null, -1, true);
				if (BlowAway && item.IsAlive() && JobTypeExt.IsHuman(item._param.jobType) && !Constants.GetGuardFlag(item.GetGuardFlag(), GuardFlag.GuardChabudai) && item.SetExBehaviorState(BehaviorState.exBlowAway) is exBlowAway exBlowAway)
				{
					exBlowAway.Initialize(0f);
					_blowAways.Add(exBlowAway);
					item._motion.SetPauseUpdater(_pauseUpdater);
				}
			}
		}
	}

	protected override void ExecuteSkill(float elapsed, float deltaTime)
	{
		List<CharaBehavior> enemies = SingletonMonoBehaviour<CharacterManager>.Instance.GetEnemies();
		foreach (CharaBehavior item in enemies)
		{
			if (item.IsTargetable())
			{
				item._status.Update();
			}
		}
		if (_blowAways != null)
		{
			// Walks backwards so RemoveAt does not skip the next entry when a knock-back ends.
			for (int num = _blowAways.Count - 1; num >= 0; num--)
			{
				if (_blowAways[num].ExecuteImpl(deltaTime))
				{
					_blowAways.RemoveAt(num);
				}
			}
		}
		if (_pauseUpdater != null)
		{
			_pauseUpdater.Update();
		}
	}

	protected override void StartEffect()
	{
		if (Ability != null)
		{
			switch (Ability.Param.GetMusouType())
			{
			case MusouType.Shiden:
				StartEffectImpl("be_shiden_a");
				Sound.SE.PlaySE("SE_BATTLE_SECRET_NAME_SHIDEN");
				return;
			case MusouType.Engoku:
				StartEffectImpl("be_engok_a");
				Sound.SE.PlaySE("SE_BATTLE_SECRET_NAME_ENGOKU");
				return;
			case MusouType.Gouran:
				StartEffectImpl("be_gouran_a");
				Sound.SE.PlaySE("SE_BATTLE_SECRET_NAME_GORAN");
				return;
			case MusouType.Meikai:
				StartEffectImpl("be_meikai_a");
				Sound.SE.PlaySE("SE_BATTLE_SECRET_NAME_MEIKAI");
				return;
			}
		}
		// A missing or unlisted type shows no effect and marks the skill finished.
		_isFinished = true;
	}
}
