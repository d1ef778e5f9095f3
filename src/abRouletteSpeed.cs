/*
 * Combines every RouletteSpeed effect in the party into one rate and one additive value for the
 * battle GUI's roulette. Helper summons count only when the effect's float 0 is at least 1. Rates
 * multiply as 1 - float 1, with a floor given by the strongest 1 - float 2. Additions sum float 3,
 * capped by the largest float 4.
 */
using System;

public class abRouletteSpeed
{
	public static void CalcParty()
	{
		var rate = 1f;
		var mrate = 1f;
		var add = 0f;
		var madd = 0f;

		var party = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
		foreach(var player in party)
		{
			foreach(var info in player._param.AbilityInfos)
			{
				foreach(var effect in info.Param.Effects)
				{
					if(effect == null) { continue; }
					if(effect.ability_effect_type != AbilitySkillType.RouletteSpeed) { continue; }
					
					if(!player.IsHelperSummon || effect.GetFloat(0) >= 1) {
						// Example: two effects with float 1 at 0.2 give rate 0.8 × 0.8 = 0.64;
						// with float 2 at 0.3 the floor is 0.7, so rate becomes 0.7.
						rate *= 1-effect.GetFloat(1);
						mrate = Math.Min(mrate, 1 - effect.GetFloat(2));
						
						add += effect.GetFloat(3);
						madd = Math.Max(madd, effect.GetFloat(4));
					}
				}
			}
		}
		
		//最低値を下回らない
		rate = Math.Max(rate, mrate);
		//最大値を超えない
		add = Math.Min(add, madd);
		
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().SetRoulette(rate, add);
	}
}
