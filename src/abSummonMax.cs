/*
 * Raises the party's summon count limit from the SummonMaxUp effects in every player's abilities,
 * and updates the summon gauge to match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class abSummonMax
{
	public static void CalcParty()
	{
		int totalAdd = 0;
		int totalMax = 0;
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
					if (p.ability_effect_type != AbilitySkillType.SummonMaxUp)
					{
						continue;
					}
					// Helper summons contribute only when GetFloat(0) is at least 1.
					if (player.IsHelperSummon && !(p.GetFloat(0) >= 1))
					{
						continue;
					}
					totalAdd += p.GetInt(0);
					totalMax = Math.Max(totalMax, p.GetInt(1));
				}
			}
		}

		// The sum of GetInt(0) values is capped by the largest GetInt(1) and then by 10; adds of 2
		// and 3 with caps of 4 and 6 give 5. The result is added to the current limit, so each
		// call raises it again.
		totalAdd = Math.Min(totalAdd, totalMax);
		totalAdd = Math.Min(totalAdd, 10);
		SummonManager.Instance.SummonCountMax += totalAdd;
		// Uses integer division: a limit of 5 gives 3.
		InterfaceManager.Instance.GetSummonGauge().SetLimitBreak((SummonManager.Instance.SummonCountMax + 1) / 2, totalAdd > 0);
	}
}
