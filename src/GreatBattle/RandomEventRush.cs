/*
 * Gives the player a rush buff, then force-moves them by 10000. PlayAnimation applies the last
 * server response when the rush effect ends, then invokes the callback.
 */
using System;
using UnityEngine;

namespace GreatBattle
{
	public class RandomEventRush : RandomEvent
	{
		public static RandomEventRush Create(int id)
		{
			var random = new RandomEventRush();
			random.id = id;
			return random;
		}

		public override void Occur()
		{
			base.Occur();
			GetPlayer().AddRushBuff();
			GetPlayer().ForceMove(10000);
		}

		public override void PlayAnimation(Action callback)
		{
			var effect = EffectView.PlayEffect(ResourceManager.Prefab.RandomEventRush, () =>
			{
				var response = MetaDataManager.GetInstance().lastResponse;
				response.Apply(GetPlayer());
				callback.Invoke();
			});

			var showEvent = effect.GetComponent<GreatBattleShowEventRush>();
			showEvent.SetText(GetText());
		}
	}
}
