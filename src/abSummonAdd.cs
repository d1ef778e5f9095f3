/// <summary>
/// Applies every SummonAdd effect held by party members. A player that is not a helper summon, with
/// a positive int 1, gets int 1 free summons through AddFreeSummon. Otherwise, meaning a helper
/// summon or an int 1 of 0 or less, the summon manager's count is increased by int 0 instead.
/// </summary>
public class abSummonAdd
{
	public static void CalcParty()
	{
		var party = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
		foreach(var player in party)
		{
			foreach(var info in player._param.AbilityInfos)
			{
				foreach(var effect in info.Param.Effects)
				{
					if(effect == null) { continue; }
					if(effect.ability_effect_type != AbilitySkillType.SummonAdd) { continue; }

					if(effect.GetInt(1) > 0 && !player.IsHelperSummon)
					{
                        for(int i = 0; i < effect.GetInt(1); ++ i)
                        {
						    SingletonMonoBehaviour<SummonManager>.Instance.AddFreeSummon(player);
						}
					}
					else
					{
						SingletonMonoBehaviour<SummonManager>.Instance.AddCount(effect.GetInt(0));
					}
				}
			}
		}
	}
}
