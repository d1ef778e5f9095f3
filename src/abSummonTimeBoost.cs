/*
 * Scales and extends each player's own summon time from the SummonTimeBoost effects in that
 * player's abilities.
 */
using System.Collections.Generic;
using UnityEngine;

public class abSummonTimeBoost
{
	public static void CalcParty()
	{
		List<CharaBehavior> players = CharacterManager.Instance.GetPlayers();
		for (int i = 0; i < players.Count; i++)
		{
			CharaBehavior player = players[i];

			float sumTime = 0;
			float mulTime = 1;
			for (int j = 0; j < player._param.AbilityInfos.Count; j++)
			{
				AbilityInfo info = player._param.AbilityInfos[j];
				for (int k = 0; k < info.Param.Effects.Length; k++)
				{
					abilityEffectParameter p = info.Param.Effects[k];
					if (p == null)
					{
						continue;
					}
					if (p.ability_effect_type != AbilitySkillType.SummonTimeBoost)
					{
						continue;
					}
					sumTime += p.GetFloat(0);
					mulTime *= 1 + p.GetFloat(1);
				}
			}

			// GetFloat(0) values add, and GetFloat(1) values compound as 1 + rate. Base 30 with
			// rates 0.1 and 0.2 and adds totalling 5 gives floor(30 × 1.32 + 5) = 44. Players with
			// no such effect are left untouched.
			if (sumTime != 0 || mulTime != 1)
			{
				float time = player._heroWork._battleParam.summonTime;
				time *= mulTime;
				time += sumTime;
				player._heroWork._battleParam.summonTime = Mathf.Floor(time);
				player.InitializeSummon();
			}
		}
	}
}
