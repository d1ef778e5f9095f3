/*
 * Extends summon time for players targeted by the SummonTimeAdd effects in any player's abilities.
 * An effect reaches each player whose cid is among its first four int values, or who passes
 * CharaAbility.CheckTarget when the effect has a target. For each target the added times are
 * summed and the smallest extra cap is kept. The result is then applied once per target, followed
 * by InitializeSummon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class abSummonTimeAdd
{
	class SummonTimeAdd
	{
		public float maxAdd;
		public float addTime;
	}

	public static void CalcParty()
	{
		var counts = new Dictionary<CharaBehavior, SummonTimeAdd>();

		List<CharaBehavior> players = CharacterManager.Instance.GetPlayers();
		for (int i = 0; i < players.Count; i++)
		{
			CharaBehavior player = players[i];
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
					if (p.ability_effect_type != AbilitySkillType.SummonTimeAdd)
					{
						continue;
					}
					if (player.IsHelperSummon && !(p.GetFloat(0) >= 1))
					{
						continue;
					}
					int[] cids = { p.GetInt(0), p.GetInt(1), p.GetInt(2), p.GetInt(3) };

					for (int l = 0; l < players.Count; l ++)
					{
						CharaBehavior target = players[l];
						int cid = target._heroWork._battleParam.cid;
						if (cids.Contains(cid) || (p.target > 0 && CharaAbility.CheckTarget(p.target, target, p.GetFloat(3) < 1)))
						{
							if (counts.ContainsKey(target))
							{
								SummonTimeAdd st = counts[target];
								st.addTime += p.GetFloat(1);
								// Keeps the smallest cap among all effects that reach this target,
								// while the added times accumulate.
								st.maxAdd = Math.Min(st.maxAdd, p.GetFloat(2));
							}
							else
							{
								var st = new SummonTimeAdd();
								st.addTime = p.GetFloat(1);
								st.maxAdd = p.GetFloat(2);
								counts[target] = st;
							}
						}
					}
				}
			}
		}

		foreach (var pair in counts)
		{
			var chara = pair.Key;
			var st = pair.Value;

			// The cap becomes the base time plus the smallest extra. Base 30 with adds of 5 and 4
			// and caps of 10 and 6 gives addTime 9, cap 36 and a result of min(39, 36) = 36. An
			// extra cap of zero or less leaves the time unchanged.
			st.maxAdd = st.maxAdd + chara._heroWork._battleParam.summonTime;

			float nextTime = chara._heroWork._battleParam.summonTime;
			if (nextTime < st.maxAdd)
			{
				nextTime += st.addTime;
				nextTime = Math.Min(nextTime, st.maxAdd);
			}
			chara._heroWork._battleParam.summonTime = nextTime;
			chara.InitializeSummon();
		}
	}
}
