/*
 * Heals or damages the player by a rate from master data, with the sign of odds choosing both the
 * effect and the matching animation.
 */
using System;
using UnityEngine;

namespace GreatBattle
{
	public class RandomEventHp : RandomEvent
	{
		public float odds;
		
		public static RandomEventHp Create(int id, float odds)
		{
			return new RandomEventHp
			{
				id = id,
				odds = odds
			};
		}

		public override void Occur()
		{
			base.Occur();

			// odds of exactly 0 is not positive, so it takes the ReduceLifebyRate branch; the
			// value is passed with its sign unchanged.
			if (IsPositive()) {
				GetPlayer().GainLifebyRate(odds);
			}
			else {
				GetPlayer().ReduceLifebyRate(odds);
			}
		}

		public override void PlayAnimation(Action callback)
		{
			string prefabName = IsPositive() ? ResourceManager.Prefab.RandomEventHpUp : ResourceManager.Prefab.RandomEventHpDown;
			GameObject fx = EffectView.PlayEffect(prefabName, () => {
				callback();
			});
			fx.GetComponent<GreatBattleShowEventHp>().SetText(GetText());
		}

		private bool IsPositive()
		{
			return odds > 0;
		}
	}
}
