/*
 * Scales enemy parameters by odds as a random event. Occur clears all of the player's buffs before
 * adding the enemy-parameter buff. PlayAnimation picks the up or down effect by the sign of odds,
 * and applies the last server response when that effect ends, before invoking the callback.
 */
using System;
using UnityEngine;

namespace GreatBattle
{
	public class RandomEventEnemyParam : RandomEvent
	{
		public float odds;

		public static RandomEventEnemyParam Create(int id, float odds)
		{
			var random = new RandomEventEnemyParam();
			random.id = id;
			random.odds = odds;
			return random;
		}

		public override void Occur()
		{
			base.Occur();
			GetPlayer().ResetAllBuff();
			GetPlayer().AddEnemyParameterBuff(odds);
		}

		public override void PlayAnimation(Action callback)
		{
			var effectName = IsPositive() ? ResourceManager.Prefab.RandomEventEnemyParamUp : ResourceManager.Prefab.RandomEventEnemyParamDown;

			var effect = EffectView.PlayEffect(effectName, () =>
			{
				var response = MetaDataManager.GetInstance().lastResponse;
				response.Apply(GetPlayer());
				callback.Invoke();
			});

			var showEvent = effect.GetComponent<GreatBattleShowEventEnemyParam>();
			showEvent.SetText(GetText());
		}

	    /// <summary>
	    /// Never counted as good, whatever the sign of odds; IsPositive only chooses the effect.
	    /// </summary>
	    public override bool IsGoodEvent()
	    {
	        return false;
	    }

		public override bool IsContinuable()
		{
			return true;
		}

	    private bool IsPositive()
	    {
	        return odds > 0;
	    }
	}
}
