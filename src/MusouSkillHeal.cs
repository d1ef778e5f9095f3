/*
 * Heals every player able to act and raises their maximum HP. Both amounts are a rate of max HP
 * plus a flat value.
 */
using System.Collections.Generic;
using UnityEngine;

internal class MusouSkillHeal : MusouSkillBase
{
	public float HealHpRate
	{
		get;
		set;
	}

	public int HealHp
	{
		get;
		set;
	}

	public float HealHpRateMax
	{
		get;
		set;
	}

	public int HealHpMax
	{
		get;
		set;
	}

	public override void PowerUp(float rate, int count)
	{
		HealHpRate *= rate;
		HealHp = Mathf.FloorToInt((float)HealHp * rate);
		HealHpRateMax *= rate;
		HealHpMax = Mathf.FloorToInt((float)HealHpMax * rate);
	}

	protected override void StartSkill()
	{
		List<CharaBehavior> players = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
		foreach (CharaBehavior item in players)
		{
			if (!item.CanAction())
			{
				continue;
			}
			// With max HP 1000, a rate of 0.2 and a flat 50, the heal is 250.
			int num = Mathf.FloorToInt((float)item._param.hpMax * HealHpRate) + HealHp;
			int num2 = Mathf.FloorToInt((float)item._param.hpMax * HealHpRateMax) + HealHpMax;
			// A heal-rate ability scales only the heal, not the max-HP raise.
			AbilityEffect ability = item._ability.GetAbility(AbilitySkillType.ChangeHealRate);
			if (ability != null)
			{
				num = Mathf.FloorToInt((float)num * ability._param.GetFloat(1));
			}
			// When HP already exceeds max, the excess is added to the raise amount.
			if (item._param.hpMax < item._param.hp)
			{
				num2 = item._param.hp - item._param.hpMax + num2;
			}
			item.Heal(num, 0, null, num2);
			if (num > 0)
			{
				item._statusGauge.SetStatusText(CharaStatus.StatusType.Heal);
			}
			if (num2 > 0)
			{
				item._statusGauge.SetStatusText(CharaStatus.StatusType.HpUp);
			}
		}
	}

	protected override void StartEffect()
	{
		StartEffectImpl("be_jiai_a");
		Sound.SE.PlaySE("SE_BATTLE_SECRET_NAME_JIAI");
	}
}
