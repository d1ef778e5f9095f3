/*
 * Gathers every SummonCostDown effect in the party and lowers the summon cost of the characters it
 * targets. Helper summons contribute only when float 0 is at least 1. Each effect picks targets by
 * cid (int 2 or int 3) or by its target mask, and reductions accumulate per character in a map.
 * Characters that are not helper summons then get the reduced cost written into both their live
 * and hero battle params.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class abSummonCostDown
{
    /// <summary>
    /// Holds the accumulated reduction and the lowest floor for one character.
    /// </summary>
    private class SummonCostDown
    {
        public int minCost;
        public int downCost;
    }

	public static void CalcParty()
	{
		var targetMap = new Dictionary<CharaBehavior, SummonCostDown>();

		var party = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
		foreach(var player in party)
		{
			foreach(var info in player._param.AbilityInfos)
			{
				foreach(var effect in info.Param.Effects)
				{
					if(effect == null) { continue; }
					if(effect.ability_effect_type != AbilitySkillType.SummonCostDown) { continue; }

					if(!player.IsHelperSummon || effect.GetFloat(0) >= 1) {
					
						//自分相手は自身のアビリティでも効果があるようにしたいので、敵（味方）を一度洗い出す
						var targetJob = new[] { effect.GetInt(2), effect.GetInt(3) };
						foreach(var target in party)
						{
							var cid = target._heroWork._battleParam.cid;
						    if(targetJob.Contains(cid) || ((effect.target > 0) && CharaAbility.CheckTarget(effect.target, target, false)))
							{
								if(targetMap.ContainsKey(target))
								{
									var t = targetMap[target];
									// Reductions from several effects add up, while the floor
									// keeps the smallest int 1 seen.
									t.downCost += effect.GetInt(0);
									t.minCost   = Math.Min(t.minCost, effect.GetInt(1));
								}
								else
								{
									var t = new SummonCostDown();
									t.downCost = effect.GetInt(0);
									t.minCost  = effect.GetInt(1);
									targetMap[target] = t;
								}
							}
						}
					}
				}
			}
		}

		foreach(var pair in targetMap)
		{
		    var chara  = pair.Key;
		    var target = pair.Value;
		    if(!chara.IsHelperSummon)
		    {
                var cost = chara._heroWork._battleParam.summonCost;
                // Example: cost 10, total reduction 5 and floor 4 give 5; a cost of 4 with floor 4
                // is left unchanged, so a reduction never raises the cost.
                if(target.minCost < cost)
                {
                    cost -= target.downCost;
                    cost = Math.Max(cost, target.minCost);
                }
		        chara._liveWork._battleParam.summonCost = cost;
		        chara._heroWork._battleParam.summonCost = cost;
            }

		}
	}
}
