/*
 * Calls Resurrection on the player with value, which Create always sets to 1. PlayAnimation plays
 * the resurrection effect with the event text, and on completion applies the last server response
 * before invoking the callback.
 */
using System;
using UnityEngine;

namespace GreatBattle
{
	public class RandomEventResurrection : RandomEvent
	{
		public int value;

		public static RandomEventResurrection Create(int id)
		{
			var random = new RandomEventResurrection();
			random.id = id;
			random.value = 1;
			return random;
		}

		public override void Occur()
		{
			base.Occur();
			GetPlayer().Resurrection(value);
		}

		public override void PlayAnimation(Action callback)
		{
			var effect = EffectView.PlayEffect(ResourceManager.Prefab.RandomEventResurrection, () =>
			{
				var response = MetaDataManager.GetInstance().lastResponse;
				response.Apply(GetPlayer());
				callback.Invoke();
			});

			var showEvent = effect.GetComponent<GreatBattleShowEventResurrection>();
			showEvent.SetText(GetText());
		}
	}
}
